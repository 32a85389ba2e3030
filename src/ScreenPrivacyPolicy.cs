/*
 * Shows the privacy policy with a single Back button guarded by the Idle sub-state. Back goes to
 * m_PreviousScreenState with a Reverse transition, so it returns to whichever screen opened the
 * policy.
 */
using UnityEngine;

public class ScreenPrivacyPolicy : ScreenBase {
	private enum ScreenSubState {
		Unknown,
		Idle,
		Transitioning,
	}
	private ScreenSubState mScreenSubState;

	protected override void Awake() {
		base.Awake ();
		
		mScreenState = MasterController.ScreenState.PrivacyPolicy;
		mScreenSubState = ScreenSubState.Idle;
	}

	public override void OnEnterScreenState() {
		base.OnEnterScreenState ();
		mScreenSubState = ScreenSubState.Idle;
	}

	public void ButtonBack() {
		if (mScreenSubState != ScreenSubState.Idle) {
			return;
		}
		
		mScreenSubState = ScreenSubState.Transitioning;
		mMasterController.TransitionScreenStates (mScreenState, mMasterController.m_PreviousScreenState, MasterController.TransitionMode.Reverse);
	}

}
