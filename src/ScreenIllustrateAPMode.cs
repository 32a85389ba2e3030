/*
 * Shows a step screen that sits between toy management and the platform-specific toy connection
 * screens, and lets the user move only one way from it. On entry it picks which single button to
 * show, based on the screen it was reached from. The Idle sub-state guards both buttons, so a
 * second tap during a transition is ignored. Next chooses the connection screen by target
 * platform, and Back returns to whatever screen came before.
 */
using UnityEngine;

public class ScreenIllustrateAPMode : ScreenBase {
	private enum ScreenSubState {
		Unknown,
		Idle,
		Transitioning,
		WaitingForLogin
	}
	private ScreenSubState mScreenSubState;

	public GameObject m_BackButton = null;
	public GameObject m_NextButton = null;

	protected override void Awake() {
		base.Awake ();
		
		mScreenState = MasterController.ScreenState.IllustrateAPMode;
		mScreenSubState = ScreenSubState.Idle;
	}

	public override void OnEnterScreenState() {
		base.OnEnterScreenState ();
		mScreenSubState = ScreenSubState.Idle;
		
		// Arriving from either connection screen means the user stepped back, so only Back is
		// offered. From anywhere else, such as ManageToys, only Next is shown.
		if ((mMasterController.m_PreviousScreenState == MasterController.ScreenState.ConnectToToyIOS) ||
			(mMasterController.m_PreviousScreenState == MasterController.ScreenState.AndroidDetectingToys)) {
			m_BackButton.SetActive (true);
			m_NextButton.SetActive (false);
		} else {
			m_BackButton.SetActive (false);
			m_NextButton.SetActive (true);
		}
	}

	public void ButtonBack() {
		if (mScreenSubState != ScreenSubState.Idle) {
			return;
		}
		
		mScreenSubState = ScreenSubState.Transitioning;
		mMasterController.TransitionScreenStates (mScreenState, mMasterController.m_PreviousScreenState, MasterController.TransitionMode.Reverse);
	}
	
	public void ButtonNext() {
		if (mScreenSubState != ScreenSubState.Idle) {
			return;
		}

		mScreenSubState = ScreenSubState.Transitioning;

		if (mMasterController.m_TargetPlatform == MasterController.TargetPlatform.IOS) { 
			mMasterController.TransitionScreenStates (mScreenState, MasterController.ScreenState.ConnectToToyIOS , MasterController.TransitionMode.Normal);
		} else {
			mMasterController.TransitionScreenStates (mScreenState, MasterController.ScreenState.AndroidDetectingToys, MasterController.TransitionMode.Normal);
		}
	}

}
