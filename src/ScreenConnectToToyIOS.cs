using UnityEngine;
using System;
using System.Text;
using System.Threading;

/// <summary>
/// Connects to the toy, reads the account and toy ids stored on it, checks them against the user's
/// toys, then reads the WiFi settings it holds to choose the next screen.
/// </summary>
public class ScreenConnectToToyIOS : ScreenBase 
{
	// MARK: Private Member Data
	ScreenSubState mScreenSubState;
	bool mWiFiSettingsFound;
	bool m_ConnectedToToy;
	Thread secondaryThread = null;

	// MARK: Unity Methods

	protected override void Awake() 
	{
		base.Awake();
		mScreenState = MasterController.ScreenState.ConnectToToyIOS;
	}

	protected override void Start() 
	{
		base.Start();
		mScreenSubState = ScreenSubState.Idle;
	}

	public override void OnEnterScreenState()
	{
		base.OnEnterScreenState();
		// Connection starts on the next Update, not here, so that the progress indicator is shown
		// from the main thread.
		mScreenSubState = ScreenSubState.InitiateConnectionToToy;
	}

	protected override void Update() 
	{
		base.Update();

		switch (mScreenSubState) 
		{
		case ScreenSubState.Unknown:
			break;
		case ScreenSubState.Idle:
			break;
		case ScreenSubState.InitiateConnectionToToy:
			mMasterController.m_ProgressIndicator.m_Text.text = "Connecting to Barbie…";
			mMasterController.m_ProgressIndicator.gameObject.SetActive(true);
			m_ConnectedToToy = false;
			// Set before the worker starts, because the worker polls only while in
			// WaitingForConnectionToToy.
			mScreenSubState = ScreenSubState.WaitingForConnectionToToy;
			secondaryThread = Loom.StartSingleThread(TaskCheckToyForAccountInfo);
			break;

		case ScreenSubState.WaitingForConnectionToToy:
			if (m_ConnectedToToy)
			{
				mScreenSubState = ScreenSubState.ConnectedToToy;
				mMasterController.m_ProgressIndicator.m_Text.text = string.Empty;
				mMasterController.m_ProgressIndicator.gameObject.SetActive(false);
			}
			break;

		case ScreenSubState.ConnectedToToy:
			// Now we really connected to something, is it a toy OR our toy?
			if (mMasterController.m_ConfiguringToyState == MasterController.ConfiguringToyState.ConfiguringNewToy)
			{ 
				// In this case, mCreatedToy is empty, but mConnectedToy is valid. We're configuring a new Barbie
				if (MasterController.mConnectedToy.id.Length > 0)
				{
					// Could be this same account. I.e. the user could have previously added this toy, but then deleted it from their account. Since toys remain associated with their old account until reset, this connected Barbie might actually be "this user's toy"
					// So, compare the connected toy's ID against the toys in this account, and give a special prompt for that
					int indexOfConnectedToy = -1;
					for (int i = 0; i < MasterController.mToys.Count; i++)
					{
						if (MasterController.mConnectedToy.id.Equals(MasterController.mToys[i].id, StringComparison.Ordinal))
						{
							indexOfConnectedToy = i;
						}
					}

					// -1 means the toy carries an id that is not among this account's toys, so it
					// belongs to another account; adding it needs the user's consent.
					if (indexOfConnectedToy == -1)
					{
						mMasterController.DisplayTwoButtonDialog(
							"This Hello Barbie™ was Previously Associated with an Account", 
							"That account may have been yours. By tapping 'add' all future data will be associated with your account.", 
							"Cancel", 
							"Add", 
							ButtonCancel,
							AddDollToThisAccount);
						mScreenSubState = ScreenSubState.Idle;
					}
					else
					{
						mMasterController.DisplayDialog("This Hello Barbie™ is Already in Your Account", string.Empty, "OK", ButtonCancel);
						mScreenSubState = ScreenSubState.Idle;
					}
				}
				else
				{
					AddDollToThisAccount();
				}
			}
			else
			{
				// A toy or nothing is connected, compare with the configured toy
				int indexConnectedToy = -1;
				for (int i=0; i<MasterController.mToys.Count; i++)
				{
					if (MasterController.mConnectedToy.id.Equals(MasterController.mToys[i].id, StringComparison.Ordinal))
					{
						indexConnectedToy = i;
					}
				}

				// When reconfiguring a known toy, the connected toy must be one of this account's
				// toys, matched by exact ordinal id.
				if (indexConnectedToy == -1)
				{
					mMasterController.DisplayDialog("This Hello Barbie™ is Not in Your Account", "Please add this Hello Barbie™ to your account and try again.", "OK", ButtonCancel);
					mScreenSubState = ScreenSubState.Idle;
				}
				else
				{
					mScreenSubState = ScreenSubState.QueryWiFiSettings;
				}
			}
			break;
		case ScreenSubState.QueryWiFiSettings:
			mMasterController.m_ProgressIndicator.m_Text.text = "Checking Barbie for WiFi Settings ...";
			mMasterController.m_ProgressIndicator.gameObject.SetActive(true);
			mScreenSubState = ScreenSubState.WaitingForWiFiSettings;
			// By default, the network list is not found 
			mWiFiSettingsFound = false;
			// clears any previous lingering wifi settings
			MasterController.mWiFiSettings.Clear();
			// Wifi ID is now considered available (the toy may have resended it empty)
			for (int i = 0; i < MasterController.mMaxWiFiSettings; i++)
			{
				MasterController.mWiFiIdAvailable[i] = true;
			}
			// Let's get the networks !
			secondaryThread = Loom.StartSingleThread(TaskCheckToyForWiFiSettings);
			break;
		case ScreenSubState.WaitingForWiFiSettings:
			if(mWiFiSettingsFound)
			{
				// our new screen is based on this value
				mScreenSubState = ScreenSubState.TransitioningToNextScreen;
				// A toy that already has settings goes to the network setup screen; one with none
				// goes straight to picking a network.
				if (MasterController.mWiFiSettings.Count > 0)
				{
					mMasterController.TransitionScreenStates(mScreenState, MasterController.ScreenState.WiFiNetworkSetup, MasterController.TransitionMode.Normal);
				}
				else
				{
					mMasterController.TransitionScreenStates(mScreenState, MasterController.ScreenState.ConfigureWiFi, MasterController.TransitionMode.Normal);
				}
			}
			break;
		case ScreenSubState.TransitioningToNextScreen:
			break;
		}
	}

	// MARK: UI Callbacks

	public void ButtonIOSSettings()
	{}

	public void ButtonCancel()
	{
		mMasterController.m_ProgressIndicator.gameObject.SetActive(false);
		mMasterController.m_ProgressIndicator.m_Text.text = string.Empty;
		mMasterController.m_ModalDialog2.Clear();
		mMasterController.m_ModalDialog2.gameObject.SetActive(false);
		mMasterController.m_ModalDialog.Clear();
		mMasterController.m_ModalDialog.gameObject.SetActive(false);
		// The toy leaves configuration mode but stays connected here, unlike on the WiFi screens.
		IxvaRoLibAPI.ExitConfigurationMode();
		// We come back to the manage toy screen, no mater what we have configured, no more toy configured
		mMasterController.m_ConfiguringToyState = MasterController.ConfiguringToyState.NotConfiguringAToy;
		mScreenSubState = ScreenSubState.TransitioningToNextScreen;
		mMasterController.TransitionScreenStates(mScreenState, MasterController.ScreenState.ManageToys, MasterController.TransitionMode.Reverse);
	}
	
	void AddDollToThisAccount()
	{
		mMasterController.m_ModalDialog2.Clear();
		mMasterController.m_ModalDialog2.gameObject.SetActive(false);
		mMasterController.m_ModalDialog.Clear();
		mMasterController.m_ModalDialog.gameObject.SetActive(false);
		
		// Send the account information to the toy!
		bool setAccountInformationOnToy = mMasterController.SetAccountInformationOnToy(mMasterController.CreatedToy.m_Id);
		if (setAccountInformationOnToy)
		{
			// If adding to account was successful, remove any prior wifi settings.
			for (uint i = 1; i < MasterController.mMaxWiFiSettings; i++)
			{
				IxvaRoLibAPI.RemoveWifiSetting(i);
			}
			mScreenSubState = ScreenSubState.QueryWiFiSettings;
		}
		else
		{
			mMasterController.DisplayDialog("Unable To Add Hello Barbie™ to Your Account", "There was a connection error. Please try again.", "OK", ButtonCancel);
			mScreenSubState = ScreenSubState.Idle;
		}
	}
	
	public void ButtonShowMeHow()
	{
		mScreenSubState = ScreenSubState.TransitioningToNextScreen;
		mMasterController.TransitionScreenStates(mScreenState, MasterController.ScreenState.IllustrateAPMode, MasterController.TransitionMode.Normal);
	}
	
	// MARK: Thread methods
	void TaskCheckToyForAccountInfo()
	{
		// Has no try limit: polls every 0.1 s until the toy answers or the sub-state changes, such
		// as on Cancel.
		while (!m_ConnectedToToy && (mScreenSubState == ScreenSubState.WaitingForConnectionToToy))
		{
			StringBuilder stringAccountId = new StringBuilder(IxvaRoLibAPI.GetMaxStringLength());
			StringBuilder stringToyId = new StringBuilder(IxvaRoLibAPI.GetMaxStringLength());
			bool status = IxvaRoLibAPI.GetAccountInformationOnToy(stringAccountId, stringToyId);
			if (status)
			{
				MasterController.mConnectedToy.id = stringToyId.ToString();
				MasterController.mConnectedToy.accountID = stringAccountId.ToString();
				m_ConnectedToToy = true;
			}
			Loom.WaitForSeconds(0.1f);
		}
	}
	
	void TaskCheckToyForWiFiSettings()
	{
		while (!mWiFiSettingsFound && (mScreenSubState == ScreenSubState.WaitingForWiFiSettings))
		{
			mWiFiSettingsFound = mMasterController.RefreshWiFiSettings();
			Loom.WaitForSeconds(0.1f);
		}
	}
	
	// MARK: Private Enums
	
	enum ScreenSubState
	{
		Unknown,
		Idle,
		InitiateConnectionToToy,
		WaitingForConnectionToToy,
		ConnectedToToy,
		QueryWiFiSettings,
		WaitingForWiFiSettings,
		TransitioningToNextScreen
	}
}
