/*
 * Runs the intro video and then moves on to the Welcome screen. ButtonGetStarted starts the
 * PlayVideo coroutine. That coroutine hands playback to the master controller with DialogDismissed
 * as its callback, waits for two frame ends and then starts the transition without waiting for
 * that callback.
 */
using UnityEngine;
using System.Collections;

public class ScreenIntroVideo : ScreenBase {
	private enum ScreenSubState {
		Unknown,
		Idle,
		Transitioning,
	}
	private ScreenSubState mScreenSubState;

	protected override void Awake() {
		base.Awake ();
		
		mScreenState = MasterController.ScreenState.IntroVideo;
		mScreenSubState = ScreenSubState.Idle;
	}

	public override void OnEnterScreenState() {
		base.OnEnterScreenState ();
		mScreenSubState = ScreenSubState.Idle;
	}

	private IEnumerator PlayVideo() {
		mMasterController.PlayVideo (new ModalDialog.buttonClickDelegate (DialogDismissed));
		// The two WaitForEndOfFrame yields let two frames render after playback is requested and
		// before the transition begins.
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();

		mScreenSubState = ScreenSubState.Transitioning;
		mMasterController.TransitionScreenStates (mScreenState, MasterController.ScreenState.Welcome, MasterController.TransitionMode.Normal);
	}
	
	public void ButtonGetStarted() {
		// Only Idle starts playback; leaving Idle here ignores a second tap before the coroutine
		// ends.
		if (mScreenSubState != ScreenSubState.Idle) {
			return;
		}

		mScreenSubState = ScreenSubState.Transitioning;
		StartCoroutine (PlayVideo ());
	}

	private void DialogDismissed() {
		mMasterController.m_ModalDialog.Clear();
	}
	
}
