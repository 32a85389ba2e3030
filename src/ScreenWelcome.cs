/*
 * Entry screen offering three routes: an existing user goes to Login, a new user to Highlights,
 * and the factory option to FactorySetDoll, each with a normal transition.
 */
using UnityEngine;

public class ScreenWelcome : ScreenBase 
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
		
		mScreenState = MasterController.ScreenState.Welcome;
		
		// Idle is set here and again on every entry, so the buttons work after returning to this
		// screen.
		mScreenSubState = ScreenSubState.Idle;
	} 

	public override void OnEnterScreenState()
	{
		base.OnEnterScreenState();
		mScreenSubState = ScreenSubState.Idle;
	}

	public void ButtonExistingTTUser()
	{
		if (mScreenSubState != ScreenSubState.Idle)
		{
			return;
		}
		
		// Leaving Idle first turns any further button press into a no-op until the screen is
		// entered again, so only one transition starts.
		mScreenSubState = ScreenSubState.Transitioning;

		mMasterController.TransitionScreenStates(mScreenState, MasterController.ScreenState.Login,
		                                         MasterController.TransitionMode.Normal);
	}

	public void ButtonNewUser()
	{
		if (mScreenSubState != ScreenSubState.Idle)
		{
			return;
		}

		mScreenSubState = ScreenSubState.Transitioning;

		mMasterController.TransitionScreenStates(mScreenState, MasterController.ScreenState.Highlights,
		                                         MasterController.TransitionMode.Normal);
	}

	public void ButtonFactorySetDoll()
	{
		if (mScreenSubState != ScreenSubState.Idle)
		{
			return;
		}

		mScreenSubState = ScreenSubState.Transitioning;

		mMasterController.TransitionScreenStates(mScreenState, MasterController.ScreenState.FactorySetDoll,
		                                         MasterController.TransitionMode.Normal);
	}
}
