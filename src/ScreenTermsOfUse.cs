/*
 * Shows the terms of use; its only action, Back, returns to whichever screen MasterController
 * recorded as previous, using a reverse transition.
 */
using UnityEngine;

public class ScreenTermsOfUse : ScreenBase 
{
	private enum ScreenSubState
	{
		Unknown,
		Idle,
		Transitioning
	}

	private ScreenSubState mScreenSubState;

	protected override void Awake()
	{
		base.Awake();
		
		mScreenState = MasterController.ScreenState.TermsOfUse;
		
		mScreenSubState = ScreenSubState.Idle;
	} 

	public override void OnEnterScreenState()
	{
		base.OnEnterScreenState();
		mScreenSubState = ScreenSubState.Idle;
	}

	public void ButtonBack()
	{
		if (mScreenSubState != ScreenSubState.Idle)
		{
			return;
		}

		// Set before transitioning so that repeated taps during the transition are ignored.
		mScreenSubState = ScreenSubState.Transitioning;

		mMasterController.TransitionScreenStates(mScreenState, mMasterController.m_PreviousScreenState,
		                                         MasterController.TransitionMode.Reverse);
	}
}
