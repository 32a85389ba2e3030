using UnityEngine;
using UnityEngine.UI;

public class ButtonConvo : MonoBehaviour {
    public GameObject m_CheckedImage; // check mark for when it's checked
    public Text m_Label;              // name of person in contact
    public Text m_Detail;             // description in conversation list

    private bool m_CheckedStatus = false;

    // delegate type
    public delegate void ButtonClickedDelegate();

	// reference to a delegate
	public ButtonClickedDelegate buttonClicked;

    public bool Checked {
        get { return m_CheckedStatus; }
        set {
            m_CheckedStatus = value;
            // Without a check mark image, the state is still stored.
            if (m_CheckedImage != null) {
                m_CheckedImage.SetActive(m_CheckedStatus);
            }
        }
    }

    public void OnClick() {
        // When a handler is assigned, clicking never toggles the checked state.
        if (buttonClicked != null) {
            // if the reference to the delegate is not empty, call it
			buttonClicked();
		}
		else {
			Checked = ! Checked;
		}
    }
}
