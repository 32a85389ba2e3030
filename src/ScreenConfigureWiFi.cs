using UnityEngine;
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine.UI;
using System.Text;

/// <summary>
/// Screen that asks the toy for nearby WiFi networks and lists them as buttons, one per network, in
/// signal order; picking one moves on to the password screen.
/// </summary>
public class ScreenConfigureWiFi : ScreenBase 
{
	// MARK: Unity Properties
	public GameObject buttonWiFiNetworkPrefab;
	public GameObject macAddressLabel;
	public Transform contentPanel;

	// MARK: Private Member Data
	List<GameObject> mButtonList;
	ScreenSubState mScreenSubState;
	float mInterval, mElapsedTime;
	// Status of the toy MAC Address
	string macAddress;
	bool m_WaitingForMacAddress;
	// Thread trying to find the WiFi networks on the toy
	Thread m_ThreadGetWiFiNetworks;
	// Telling if the Wifi List has been queried
	bool m_GetWiFiNetworksFound;
	// number of time the app failed to get the WiFi list
	uint m_GetWiFiNetworksCounter;
	// Number maximum of trial for each come
	uint m_GetMacAddressMaxTry = 3;
	uint m_GetWiFiNetworksMaxTry = 3;

	// MARK: Unity Methods

	protected override void Awake() 
	{
		base.Awake();
		mScreenState = MasterController.ScreenState.ConfigureWiFi;
	}

	protected override void Start() 
	{
		base.Start();
		mButtonList = new List<GameObject>();
		mElapsedTime = 0.0f;		
		// Polling period for the worker flags: Update checks them once every 0.5 s, not every
		// frame.
		mInterval = 0.5f;

	}

	protected override void Update() 
	{
		base.Update();
		// run a little state machine
		switch (mScreenSubState) 
		{
		case ScreenSubState.Unknown:
			break;
			
		case ScreenSubState.Idle:
			break;

			// if we're here, then the thread to query the WiFi networks has been fired, and we're just waiting for it to return.  
		case ScreenSubState.WaitingForWiFiNetworks:
			mElapsedTime += Time.deltaTime;
			if (mElapsedTime > mInterval) 
			{
				// Subtracting rather than zeroing keeps the leftover time, so with 0.6 s elapsed
				// the next check comes after 0.4 s more.
				mElapsedTime -= mInterval;
				if (m_GetWiFiNetworksFound)
				{
					UpdateWiFiNetworkButtons();
					mScreenSubState = ScreenSubState.Idle;
					mMasterController.m_ProgressIndicator.m_Text.text = string.Empty;
					mMasterController.m_ProgressIndicator.gameObject.SetActive(false);
				}
				else
				{
					// Reached only once the worker has used up all its tries (3 by default); until
					// then the flag may still turn true, so nothing is shown.
					if (m_GetWiFiNetworksCounter >= m_GetWiFiNetworksMaxTry)
					{
						mMasterController.m_ProgressIndicator.m_Text.text = string.Empty;
						mMasterController.m_ProgressIndicator.gameObject.SetActive(false);
						
						mMasterController.DisplayDialog(
							"Unable to Load Networks from Hello Barbie™",
							"A connection error with Hello Barbie™ occured. Please try again.",
							"OK",
							DialogButtonDollConnectionErrorOK);
						
						mScreenSubState = ScreenSubState.Idle;
					}
				}
			}

			break;

		case ScreenSubState.TransitioningToNextScreen:
			break;
		}
	}

	// MARK: Utility Functions

	void SetMacAddressLabel()
	{
		macAddressLabel.GetComponent<Text>().text = "Hello Barbie™ MAC Address\n" + macAddress;
		m_WaitingForMacAddress = false;
	}

	void TaskUpdateMacAddressLabel()
	{
		// Getting the MAC address of the toy
		// First, we create a string Builder to send to IxvaRoLibAPI
		StringBuilder strBuilder = new StringBuilder(IxvaRoLibAPI.GetMaxStringLength());
		// then we get access to the toy, until we found a values 
		for (uint i = 0; ((macAddress == null) || (macAddress == string.Empty)) && (i < m_GetMacAddressMaxTry); i++)
		{
			IxvaRoLibAPI.GetToyMacAddress(strBuilder);
			macAddress = strBuilder.ToString();
		}
		// The label is a Unity UI object and must be set on the main thread, so the result is
		// handed back through Loom.
		Loom.DispatchToMainThread(SetMacAddressLabel);
	}

	// MARK: ScreenBase Methods

	public override void OnEnterScreenState()
	{
		base.OnEnterScreenState();

		macAddressLabel.GetComponent<Text>().text = "Getting MAC Address…";
		// Guards against starting a second MAC address thread when the screen is re-entered before
		// the first one has reported back.
		if (!m_WaitingForMacAddress)
		{
			m_WaitingForMacAddress = true;
			macAddress = null;
			Loom.StartSingleThread(TaskUpdateMacAddressLabel);
		}

		mMasterController.m_ProgressIndicator.m_Text.text = "Searching for WiFi Networks…";
		mMasterController.m_ProgressIndicator.gameObject.SetActive(true);
		// The sub-state is set before the worker starts, because the worker loop runs only while
		// the sub-state is WaitingForWiFiNetworks.
		mScreenSubState = ScreenSubState.WaitingForWiFiNetworks;
		// By default, the network list is not up to date
		m_GetWiFiNetworksFound = false;
		m_GetWiFiNetworksCounter = 0;
		// Let's get the networks !
		m_ThreadGetWiFiNetworks = Loom.StartSingleThread(TaskCheckForWiFiNetworks);
	}

	// MARK: Private Methods

	void UpdateWiFiNetworkButtons()
	{
		// Sort the networks based on signal strength
		mMasterController.SortWifiNetworks();

		// Clear any existing WiFi buttons
		foreach (GameObject o in mButtonList)
		{
			Destroy(o);
		}
		mButtonList.Clear();
		
		// Builds the buttons from MasterController.mNetworks after SortWifiNetworks, so button
		// order follows signal strength.
		foreach (MasterController.WiFiNetwork network in MasterController.mNetworks)
		{
			// WiFi button
			GameObject newWiFiButton = Instantiate(buttonWiFiNetworkPrefab);
			ButtonWiFiNetwork buttonScript = newWiFiButton.GetComponent<ButtonWiFiNetwork>();
			buttonScript.Initialize(network);
			buttonScript.selectWiFiNetworkDelegate = ButtonWiFiNetworkSelected;

			// Add the button to the panel
			newWiFiButton.transform.SetParent(contentPanel, false);

			// Add it to the list
			mButtonList.Add(newWiFiButton);
		}
	}

	// MARK: UI Callbacks

	public void ButtonCancel() 
	{
		// Cancel is ignored while a search is running or a transition has started.
		if (mScreenSubState != ScreenSubState.Idle)
		{
			return;
		}
		mMasterController.TransitionScreenStates(mScreenState, MasterController.ScreenState.WiFiNetworkSetup, MasterController.TransitionMode.Reverse);
		mScreenSubState = ScreenSubState.TransitioningToNextScreen;
	}

	public void ButtonWiFiNetworkSelected(MasterController.WiFiNetwork network) 
	{
		mMasterController.mSelectedNetwork = network;
		mMasterController.TransitionScreenStates(mScreenState, MasterController.ScreenState.ConfigureWiFiPassword, MasterController.TransitionMode.Normal);
		mScreenSubState = ScreenSubState.TransitioningToNextScreen;
	}

	void DialogButtonDollConnectionErrorOK()
	{
		mMasterController.m_ModalDialog.Clear();
		
		// On a connection error the toy leaves configuration mode and is disconnected before the
		// app returns to the toy list.
		IxvaRoLibAPI.ExitConfigurationMode();
		IxvaRoLibAPI.DisconnectFromToyAndroid();
		
		mMasterController.TransitionScreenStates(mScreenState, MasterController.ScreenState.ManageToys, MasterController.TransitionMode.Normal);
		mScreenSubState = ScreenSubState.TransitioningToNextScreen;
	}

	// MARK: Threads

	void TaskCheckForWiFiNetworks()
	{
		// Ends on success, after m_GetWiFiNetworksMaxTry tries, or as soon as the screen leaves
		// WaitingForWiFiNetworks, such as on a screen change.
		while (!m_GetWiFiNetworksFound && (mScreenSubState == ScreenSubState.WaitingForWiFiNetworks) && (m_GetWiFiNetworksCounter < m_GetWiFiNetworksMaxTry))
		{
			m_GetWiFiNetworksFound = mMasterController.RefreshWiFiNetworksFromToy();
			// Only a failed try counts, so Update can't take a late success for the last failure.
			if (!m_GetWiFiNetworksFound)
			{
				m_GetWiFiNetworksCounter++;
			}
			Loom.WaitForSeconds(0.1f);
		}
	}

	// MARK: Private Enums

	enum ScreenSubState
	{
		Unknown,
		Idle,
		WaitingForWiFiNetworks,
		TransitioningToNextScreen
	}

}
