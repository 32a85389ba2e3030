/*
 * One-button dialog: the owner fills in the texts and the click callback, and OnButtonClick runs
 * the callback only if one is set. Clear blanks every field, drops the callback and hides the
 * dialog.
 */
using UnityEngine;
using UnityEngine.UI;

public class ModalDialog : MonoBehaviour {
	
	public delegate void buttonClickDelegate();
	
	public Text m_Title;
	public Text m_MessageText;
	public Text m_ButtonText;
	
	public buttonClickDelegate m_ButtonClickDelegate;

	public void Clear() {
		m_Title.text = string.Empty;
		m_MessageText.text = string.Empty;
		m_ButtonText.text = string.Empty;
		m_ButtonClickDelegate = null;
		gameObject.SetActive(false);
	}
	
	public void OnButtonClick() {
		if (m_ButtonClickDelegate != null)
			m_ButtonClickDelegate ();
	}
}
