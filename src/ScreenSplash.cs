using UnityEngine;

/// <summary>
/// Startup router. After 3 seconds with connectivity it sends the user on by login, consent and toy
/// state.
/// </summary>
public class ScreenSplash : ScreenRequiresNetwork 
{
	private float mElapsedTime;
	private bool mNeedsTransition;

	protected override void Awake()
	{
		base.Awake();
		mScreenState = MasterController.ScreenState.Splash;
	}

	public override void OnEnterScreenState()
	{
		base.OnEnterScreenState();
		mElapsedTime = 0.0f;
		mNeedsTransition = true;
	}

	protected override void Update()
	{
		base.Update();

		// The timer keeps running while offline, so the route is taken straight away once the
		// connection returns.
		mElapsedTime += Time.deltaTime;
		
		// If there is no connection, modal dialog is displayed above in base. Don't do anything.
		if (!hasConnectivity()) {
			return;
		}
		
		// Now we can proceed.
		if (mElapsedTime > 3.0f && mNeedsTransition)
		{
			// Cleared before routing so that only one transition starts per entry to this screen.
			mNeedsTransition = false;
			
			if (IxvaRoLibAPI.IsLoggedIn()) // token exists in case of crash and restart [checked now]
			{
				// The consent call comes before the second connectivity check. If connectivity is
				// lost at that point, the routing is tried again once it returns.
				bool consent = IxvaRoLibAPI.CurrentAccountConsented();
				
				// Some behavior requires internet connectivity, we need to check before proceeding, and modal dialog is displayed above in base.
				if (!hasConnectivity()) {
					mNeedsTransition = true;
					return;
				}
				
				if (consent) // the account is already verified and consented.
				{
					if (IxvaRoLibAPI.AccountHasConfiguredToys()) // can offer to choose an existing toy
					{
						mMasterController.TransitionScreenStates(mScreenState, MasterController.ScreenState.ManageToys,
						                                         MasterController.TransitionMode.Normal);
					}
					else if (mMasterController.AccountCreateToy()) // must create a toy
					{
						mMasterController.m_ConfiguringToyState = MasterController.ConfiguringToyState.ConfiguringNewToy;
						
						mMasterController.TransitionScreenStates(mScreenState, MasterController.ScreenState.IllustrateAPMode,
						                                         MasterController.TransitionMode.Normal);
					}
					else // unable to create a toy, present the normal manage toys screen
					{
						mMasterController.TransitionScreenStates(mScreenState, MasterController.ScreenState.ManageToys,
						                                         MasterController.TransitionMode.Normal);
					}
				}
				else // account is logged in, but unverified.
				{
					mMasterController.TransitionScreenStates(mScreenState, MasterController.ScreenState.CheckEmailAwaitConsent,
					                                         MasterController.TransitionMode.Normal);
				}
			}
			else // need to log in or create an account
			{
				mMasterController.TransitionScreenStates(mScreenState, MasterController.ScreenState.IntroVideo,
				                                         MasterController.TransitionMode.Normal);
			}
		}
	}
}
