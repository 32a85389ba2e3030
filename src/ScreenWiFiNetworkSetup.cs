/*
 * Shows the toy's saved WiFi networks as three slot buttons and lets the user add or remove a
 * network, or finish. On entry, two Loom worker threads start. One reads the MAC address and
 * dispatches the label update to the main thread. The other polls
 * MasterController.RefreshWiFiSettings until it succeeds or the screen stops waiting. Update
 * checks the shared found flag every half second, then builds buttons from the static
 * MasterController.mWiFiSettings list. Leaving exits the toy's configuration mode, disconnects and
 * goes to ManageToys.
 */
using Garvavik;
using Garvavik.Threading;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Text;
using System.Threading;

public class ScreenWiFiNetworkSetup : ScreenBase
{
	public Transform m_ContentPanel;
	public GameObject buttonWiFiSettingPrefab;
	private List<GameObject> mButtonList;
	public GameObject m_WarningNoWiFi;
	public Text m_SubTitleText;
	public GameObject macAddressLabel;
	private string macAddress;
	
	/// <summary>
	/// Upper bound on native reads of the MAC address; the loop in UpdateMacAddressLabel stops
	/// earlier once a non-empty value arrives.
	/// </summary>
	private uint m_GetMacAddressMaxTry = 3;
	
	private enum ScreenSubState
	{
		Unknown,
		Idle,
		WaitingForWiFiSettings,
		TransitioningToNextScreen
	}
	
	private ScreenSubState mScreenSubState;
	private float mInterval;
	private float mElapsedTime;
	/// <summary>
	/// True while a MAC-address thread is running; it keeps a re-entry from starting a second one,
	/// and SetMacAddressLabel clears it on the main thread.
	/// </summary>
	private bool m_WaitingForMacAddress;
	
	private bool mWiFiSettingsFound;
	
	/// <summary>
	/// Held from the moment the remove dialog is shown until its Remove answer, which reads the id
	/// from it.
	/// </summary>
	private MasterController.WiFiSetting m_SettingToRemove;

	protected override void Awake()
	{
		base.Awake();
		mScreenState = MasterController.ScreenState.WiFiNetworkSetup;
	}

	protected override void Start()
	{
		base.Start();
		mButtonList = new List<GameObject>();
		mElapsedTime = 0.0f;
		mInterval = 0.5f;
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
		case ScreenSubState.WaitingForWiFiSettings:
			mElapsedTime += Time.deltaTime;
			// Checks at most every half second; subtracting keeps the remainder, so 0.6 s elapsed
			// leaves 0.1 s toward the next check.
			if (mElapsedTime > mInterval)
			{
				mElapsedTime -= mInterval;
				if (mWiFiSettingsFound)
				{
					UpdateWiFiSettingButtons();
					mScreenSubState = ScreenSubState.Idle;
					mMasterController.m_ProgressIndicator.m_Text.text = string.Empty;
					mMasterController.m_ProgressIndicator.gameObject.SetActive(false);
				}
			}
			break;
		case ScreenSubState.TransitioningToNextScreen:
			break;
		default:
			break;
		}
	}
	
	private void DialogButtonNo()
	{
		mMasterController.m_ModalDialog2.Clear();
		mMasterController.m_ModalDialog2.gameObject.SetActive(false);
		mScreenSubState = ScreenSubState.Idle;
	}
	
	private void DialogButtonYes()
	{
		mMasterController.m_ModalDialog2.Clear();
		mMasterController.m_ModalDialog2.gameObject.SetActive(false);
		ExitNetworkSetup();
	}
	
	private void ExitNetworkSetup()
	{
		// A false result is ignored; the disconnect and the transition happen either way.
		if (!IxvaRoLibAPI.ExitConfigurationMode())
		{
			// UNUSED error no behavior
		}
		IxvaRoLibAPI.DisconnectFromToyAndroid();
		mMasterController.TransitionScreenStates(mScreenState, MasterController.ScreenState.ManageToys, MasterController.TransitionMode.Normal);
		mScreenSubState = ScreenSubState.TransitioningToNextScreen;
	}
	
	
	//  =====================
	//  BUTTON FUNCTIONS
	//  =====================
	
	public void ButtonDone()
	{
		if (mScreenSubState != ScreenSubState.Idle)
			return;
		
		mScreenSubState = ScreenSubState.TransitioningToNextScreen;

		// With no saved network, the user is asked first instead of leaving at once.
		if (MasterController.mWiFiSettings.Count > 0)
		{
			ExitNetworkSetup();
		}
		else
		{
			// The handlers are passed in the same order as the labels, so the first button exits
			// setup anyway and the second returns to Idle so a slot can be chosen.
			mMasterController.DisplayTwoButtonDialog("Please Choose a WiFi Network", "Hello Barbie needs a WiFi connection to function.", "No Network", "Choose", DialogButtonYes, DialogButtonNo);
		}
	}
	
	private void ButtonAddWiFiSetting()
	{
		mScreenSubState = ScreenSubState.TransitioningToNextScreen;
		mMasterController.TransitionScreenStates(mScreenState, MasterController.ScreenState.ConfigureWiFi, MasterController.TransitionMode.Normal);
	}
	
	private void ButtonRemoveWiFiSetting(MasterController.WiFiSetting setting)
	{
		mMasterController.DisplayTwoButtonDialog("Remove WiFi Network", "Are you sure you want to remove this network?", "Cancel", "Remove", DialogRemoveNo, DialogRemoveYes);
		m_SettingToRemove = setting;
	}
	
	private void DialogRemoveNo()
	{
		mMasterController.m_ModalDialog2.Clear();
	}
	
	private void DialogRemoveYes()
	{
		mMasterController.m_ModalDialog2.Clear();
		// The local list changes only when the toy reports success; it is scanned from the end,
		// and only the first entry with a matching id is removed.
		bool removed = IxvaRoLibAPI.RemoveWifiSetting(m_SettingToRemove.id);
		if (removed)
		{
			for (int i = MasterController.mWiFiSettings.Count - 1; i >= 0; --i)
			{
				if (MasterController.mWiFiSettings[i].id == m_SettingToRemove.id)
				{
					MasterController.mWiFiSettings.RemoveAt(i);
					break;
				}
			}
			
			UpdateWiFiSettingButtons();
		}
	}
	
	private void SetMacAddressLabel() {
		macAddressLabel.GetComponent<Text>().text = "Hello Barbie\u2122 MAC Address\n" + macAddress;
		m_WaitingForMacAddress = false;
	}

	private void UpdateMacAddressLabel() {
		StringBuilder dest = new StringBuilder(IxvaRoLibAPI.GetMaxStringLength());
		// Stops once a non-empty address is read or after m_GetMacAddressMaxTry attempts; if every
		// try is empty, the label still shows its prefix followed by an empty address.
		for (int i=0; (macAddress == null || macAddress == string.Empty) && i < m_GetMacAddressMaxTry; i++) {
			IxvaRoLibAPI.GetToyMacAddress(dest);
			macAddress = dest.ToString();
		}
		// This runs on a worker thread, so the Unity Text component is updated through the
		// main-thread dispatch.
		Loom.DispatchToMainThread(SetMacAddressLabel, false, true);
	}

	public override void OnEnterScreenState()
	{
		base.OnEnterScreenState();

		macAddressLabel.GetComponent<Text>().text = "Getting MAC Address\u2026";
		if (!m_WaitingForMacAddress) {
			m_WaitingForMacAddress = true;
			macAddress = null;
			Loom.StartSingleThread(UpdateMacAddressLabel, System.Threading.ThreadPriority.Normal, true);
		}

		ClearAllWiFiSettingsButtons();
		
		mScreenSubState = ScreenSubState.WaitingForWiFiSettings;
		mWiFiSettingsFound = false;
		// Every saved setting is discarded and every id slot marked free before the toy is read
		// again.
		MasterController.mWiFiSettings.Clear();
		for (int i=0; i<MasterController.mMaxWiFiSettings; i++) {
			MasterController.mWiFiIdAvailable[i] = true;
		}
		mMasterController.m_ProgressIndicator.m_Text.text = "Reading Barbie's WiFi settings ...";
		mMasterController.m_ProgressIndicator.gameObject.SetActive(true);
		// Must start after the state is set to WaitingForWiFiSettings and the found flag is
		// cleared, because the polling loop exits as soon as either differs.
		Loom.StartSingleThread(CheckToyForWiFiSettings, System.Threading.ThreadPriority.Normal, true);
		m_WarningNoWiFi.SetActive(false);
	}

	public override void OnExitScreenState()
	{
		base.OnExitScreenState();
	}
	
	private void UpdateWiFiSettingButtons()
	{
		ClearAllWiFiSettingsButtons();
		
		for (int i = 0; i < MasterController.mWiFiSettings.Count; i++)
		{
			MasterController.WiFiSetting wifiSetting = MasterController.mWiFiSettings[i];

			GameObject wiFiSettingsButton = GameObject.Instantiate(buttonWiFiSettingPrefab);
			
			ButtonWiFiSetting buttonWiFiSetting = wiFiSettingsButton.GetComponent<ButtonWiFiSetting>();
			int buttonIndex = i + 1;
			buttonWiFiSetting.Initialize(buttonIndex, wifiSetting, false);

			buttonWiFiSetting.addWiFiDelegate = ButtonAddWiFiSetting;
			buttonWiFiSetting.removeWiFiDelegate = ButtonRemoveWiFiSetting;
			
			wiFiSettingsButton.transform.SetParent(m_ContentPanel, false);
			mButtonList.Add(wiFiSettingsButton);
		}

		MasterController.WiFiSetting emptyWiFiSetting;
		emptyWiFiSetting = new MasterController.WiFiSetting();
		emptyWiFiSetting.id = uint.MaxValue;
		emptyWiFiSetting.password = string.Empty;
		emptyWiFiSetting.ssid = string.Empty;
		
		// Fill remaining buttons, if any, with buttons offering adding new WiFi network
		for (int i = MasterController.mWiFiSettings.Count; i < 3; i++)
		{
			// Pads the list to three slots: with one saved network, indexes 1 and 2 become add
			// buttons; with three or more saved, none are added.
			GameObject wiFiSettingsButton = GameObject.Instantiate(buttonWiFiSettingPrefab);
			
			ButtonWiFiSetting buttonWiFiSetting = wiFiSettingsButton.GetComponent<ButtonWiFiSetting>();
			int buttonIndex = i + 1;
			buttonWiFiSetting.Initialize(buttonIndex, emptyWiFiSetting, true);

			buttonWiFiSetting.addWiFiDelegate = ButtonAddWiFiSetting;
			buttonWiFiSetting.removeWiFiDelegate = ButtonRemoveWiFiSetting;
			
			wiFiSettingsButton.transform.SetParent(m_ContentPanel, false);
			mButtonList.Add(wiFiSettingsButton);
		}

		// Display a warning if no settings are present
		if (MasterController.mWiFiSettings.Count == 0)
		{
			m_WarningNoWiFi.SetActive(true);
		}
		else
		{
			m_WarningNoWiFi.SetActive(false);
		}
	}
	
	private void ClearAllWiFiSettingsButtons()
	{
		foreach (GameObject button in mButtonList)
		{
			// Unity's Destroy takes effect at the end of the frame, but the list is cleared now so
			// new buttons can be added immediately.
			GameObject.Destroy(button);
		}

		mButtonList.Clear();
	}
	
	private void CheckToyForWiFiSettings()
	{
		// The loop ends when a refresh succeeds or when the screen's state is no longer
		// WaitingForWiFiSettings; between attempts it waits one second.
		while (!mWiFiSettingsFound && mScreenSubState == ScreenSubState.WaitingForWiFiSettings)
		{
			mWiFiSettingsFound = mMasterController.RefreshWiFiSettings();			
			Loom.WaitForSeconds(1f);
		}
	}
}
