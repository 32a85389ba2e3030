/*
 * Shows a privacy highlights screen that leads either back to Welcome or forward to NewUser
 * account creation. Both buttons act only from Idle and set Transitioning first. Repeated taps
 * during the transition are ignored until OnEnterScreenState resets the sub-state.
 */
using UnityEngine;

public class ScreenPrivacyHighlights : ScreenBase {
	private enum ScreenSubState {
		Unknown,
		Idle,
		Transitioning,
	}
	private ScreenSubState mScreenSubState;

	protected override void Awake() {
		base.Awake ();
		
		mScreenState = MasterController.ScreenState.Highlights;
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
		mMasterController.TransitionScreenStates (mScreenState, MasterController.ScreenState.Welcome, MasterController.TransitionMode.Reverse);
	}
	
	public void ButtonOK() {
		if (mScreenSubState != ScreenSubState.Idle) {
			return;
		}

		mScreenSubState = ScreenSubState.Transitioning;
		mMasterController.TransitionScreenStates (mScreenState, MasterController.ScreenState.NewUser, MasterController.TransitionMode.Normal);
	}

}
