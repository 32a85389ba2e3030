/*
 * Fades all child graphics from transparent to opaque over 0.25 s each time the menu is enabled.
 * Clear starts the reverse fade and records its start time on the menu's own clock. Update
 * deactivates the object once the fade time has passed.
 */
using UnityEngine;
using UnityEngine.UI;

public class ModalMenu : MonoBehaviour {
	
	public GameObject m_ButtonAccountSettings;
	public GameObject m_ButtonSignOut;
	
	private Graphic[] mGraphics;
	
	private float mCurrentTime;
	
	private const float FADE_DURATION = 0.25f;
	
	private float mFadeOutStartTime;
	
	void Start() {
		mCurrentTime = Time.time;
		mGraphics = GetComponentsInChildren<Graphic>();
	}
	
	void OnEnable () {
		if (mGraphics == null)
			mGraphics = GetComponentsInChildren<Graphic>();
		foreach (Graphic g in mGraphics) {
			g.canvasRenderer.SetAlpha(0.0f);
			g.CrossFadeAlpha(1.0f, FADE_DURATION, false);
		}
	}

	void Update () {
		mCurrentTime	+=	Time.deltaTime;

		// Zero means no fade-out is pending; it is reset after hiding so the menu is not
		// deactivated again.
		if (mFadeOutStartTime > 0.0f) {
			float fadeOutInterval = mCurrentTime - mFadeOutStartTime;
			if (fadeOutInterval >= FADE_DURATION) {
				gameObject.SetActive(false);		
				mFadeOutStartTime = 0.0f;
			}
		}
	}

	public void Clear() {
		mFadeOutStartTime = mCurrentTime;
		
		foreach (Graphic g in mGraphics) {
			g.canvasRenderer.SetAlpha(1.0f);
			g.CrossFadeAlpha(0.0f, FADE_DURATION, false);
		}
	}
}
