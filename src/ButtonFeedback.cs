/*
 * Shrinks a UI element to 0.9 scale while it is pressed and eases it back to 1.0 on release.
 * Pointer-down and pointer-up events pick the start and target scale, and Update drives the tween.
 * A release that arrives during the shrink is queued in mScaleUpLater, so the shrink finishes
 * first.
 */
using UnityEngine;
using UnityEngine.UI;

using UnityEngine.EventSystems;

public class ButtonFeedback : MonoBehaviour,IPointerDownHandler, IPointerUpHandler {
	
	private float FEEDBACK_DURATION = 0.1f;
	private float ORIGINAL_SCALE_SIZE = 1.0f;
	private float SCALED_DOWN_SIZE = 0.9f;
	
	private float mCurrentTime;
	
	/// <summary>
	/// Set on the first press and never cleared here, so Update changes no scale until the element
	/// has been pressed once.
	/// </summary>
	private bool mTouchBegan;
	
	private float mEaseStartTime;
	private float mStartingScale;
	private float mChangeInScale;
	
	private bool mIsAnimating;
	private bool mScaleUpLater;
	
	void Start() {
		mCurrentTime = Time.time;
		mTouchBegan = false;
		mIsAnimating = false;
		mScaleUpLater = false;

	}
	
	private void ScaleDown() {
		mIsAnimating = true;
		mEaseStartTime = mCurrentTime;
		mStartingScale = ORIGINAL_SCALE_SIZE;
		mChangeInScale = SCALED_DOWN_SIZE - ORIGINAL_SCALE_SIZE;
	}
	
	private void ScaleUp() {
		mIsAnimating = true;
		mEaseStartTime = mCurrentTime;
		mStartingScale = SCALED_DOWN_SIZE;
		mChangeInScale = ORIGINAL_SCALE_SIZE - SCALED_DOWN_SIZE;
	}

	public void OnPointerDown(PointerEventData eventData) {
		mTouchBegan = true;
		if (!mIsAnimating) {
			ScaleDown();
		}
	}
	
	public void OnPointerUp(PointerEventData eventData) {
		if (mIsAnimating) {
			mScaleUpLater = true;
		} else {
			ScaleUp();
		}
	}	
	
	void Update() {
		mCurrentTime	+=	Time.deltaTime;
		// Runs the queued scale-up only after the shrink has ended, so the grow always starts from
		// 0.9.
		if (mScaleUpLater && !mIsAnimating) {
			mScaleUpLater = false;
			ScaleUp();
		}
		if(mTouchBegan) {
			float easeT = (mCurrentTime - mEaseStartTime);
			if (easeT <= FEEDBACK_DURATION) {
				float newScale = (float) SineEaseInOut(easeT, mStartingScale, mChangeInScale, FEEDBACK_DURATION);
				transform.localScale = new Vector3(newScale, newScale, newScale);
			} else if (mIsAnimating) { // snap to end, stop animating
				float newScale = mStartingScale + mChangeInScale;
				transform.localScale = new Vector3(newScale, newScale, newScale);
				mIsAnimating = false;
			}
		}
	}
	
	
	/// <summary>
	/// Sine in-out from b to b+c over d, with t rescaled to half-durations; e.g. b=1, c=-0.1, d=0.1
	/// gives 1 at t=0, 0.95 at t=0.05 and 0.9 at t=0.1.
	/// </summary>
	public static double SineEaseInOut (double t, double b, double c, double d) {
		if ((t /= d / 2.0) < 1) {
			return c / 2.0 * System.Math.Sin (System.Math.PI * t / 2.0) + b;
		}
		return -c / 2.0 * (System.Math.Cos (System.Math.PI * --t / 2.0) - 2) + b;
	}
}
