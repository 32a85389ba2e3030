/*
 * Two-button dialog in which each button has its own text and callback. OnButton0Click or
 * OnButton1Click runs that callback only when it is assigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class ModalDialog2 : MonoBehaviour {

	public delegate void buttonClickDelegate();

	public Text m_Title;
	public Text m_MessageText;
	public Text m_ButtonText0;
	public Text m_ButtonText1;
	
	public buttonClickDelegate m_ButtonClickDelegate0;
	public buttonClickDelegate m_ButtonClickDelegate1;

	public void Clear() {
		m_Title.text = string.Empty;
		m_MessageText.text = string.Empty;
		m_ButtonText0.text = string.Empty;
		m_ButtonText1.text = string.Empty;
		// Dropping both callbacks keeps a later reuse of the dialog from firing the previous
		// owner's actions.
		m_ButtonClickDelegate0 = null;
		m_ButtonClickDelegate1 = null;
		gameObject.SetActive(false);
	}
	
	public void OnButton0Click () {
		if (m_ButtonClickDelegate0 != null)
			m_ButtonClickDelegate0 ();
	}

	public void OnButton1Click () {
		if (m_ButtonClickDelegate1 != null)
			m_ButtonClickDelegate1 ();
	}
}
