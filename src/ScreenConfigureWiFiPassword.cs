using UnityEngine;
using System;
using System.Text;
using System.Threading;
using UnityEngine.UI;

/// <summary>
/// Screen where the user confirms the SSID and enters the password; the setting is written to the
/// first free slot on the toy, and then the toy leaves configuration mode.
/// </summary>
public class ScreenConfigureWiFiPassword : ScreenBase 
{
	// MARK: Unity Properties
	public GameObject macAddressLabel;
	public GameObject m_SSIDInput;
	public GameObject m_PasswordInput;
	
	// MARK: Private Member Data
	ScreenSubState mScreenSubState;
	// Status of the toy MAC Address
	string macAddress;
	bool m_WaitingForMacAddress;
	// Thread trying to add the WiFi setting on the toy
	Thread m_ThreadAddWiFiSetting;
	// Telling if the WiFi setting has been added
	bool m_AddWiFiSettingOK;
	// number of time the app failed to add the WiFi setting
	uint m_AddWiFiSettingCounter;
	// available wifi setting storage
	uint m_AvailableWiFiSlot;
	// Wifi setting to add
	MasterController.WiFiSetting m_WiFiSettingToAdd;
	// Number maximum of trial for each come
	uint m_AddWiFiSettingMaxTry = 3;
	uint m_GetMacAddressMaxTry = 3;
	
	// MARK: Unity Methods
	
	protected override void Awake() 
	{
		base.Awake();
		mScreenState = MasterController.ScreenState.ConfigureWiFiPassword;
	}
	
	protected override void Start() 
	{
		base.Start();
		// Note : m_WiFiSettingToAdd is a structure, nothing to initialize (only in order to avoir warning)
		m_WiFiSettingToAdd = new MasterController.WiFiSetting();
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
			
			// if we're here, then the thread adding the wifi setting has been fired, and we're just waiting for it to return.  
		case ScreenSubState.SetWiFiSettingOnToy:
			if (m_AddWiFiSettingOK)
			{
				// the addition succeded, we set the wifi setting to be used
				MasterController.mWiFiIdAvailable[m_AvailableWiFiSlot] = false;
				mMasterController.m_ProgressIndicator.m_Text.text = string.Empty;
				mMasterController.m_ProgressIndicator.gameObject.SetActive(false);
				
				// The result of leaving configuration mode decides between the completion screen
				// and the error dialog; the disconnect happens either way.
				bool status = IxvaRoLibAPI.ExitConfigurationMode();
				IxvaRoLibAPI.DisconnectFromToyAndroid();
				
				if(status) {
					mMasterController.TransitionScreenStates(mScreenState, MasterController.ScreenState.ConfigurationComplete, MasterController.TransitionMode.Normal);
					mScreenSubState = ScreenSubState.TransitioningToNextScreen;
				}
				else {
					mMasterController.DisplayDialog(
						"Hello Barbie™ Didn't Exit Connection Mode.",
						"A connection error with Hello Barbie™ occured. Please try again.",
						"OK",
						DialogButtonDollConnectionErrorOK);
					mScreenSubState = ScreenSubState.Idle;
				}	
			}
			else
			{
				// If it's not the case, the thread keeps trying to add the wifi setting on the toy
				if (m_AddWiFiSettingCounter >= m_AddWiFiSettingMaxTry)
				{
					// We couldn't add the wifi setting after all the trials, we say it.
					mMasterController.m_ProgressIndicator.m_Text.text = string.Empty;
					mMasterController.m_ProgressIndicator.gameObject.SetActive(false);
					
					mMasterController.DisplayDialog(
						"Unable to Add WiFi Network to Hello Barbie™",
						"A connection error with Hello Barbie™ occured. Please try again.",
						"OK",
						DialogButtonDollConnectionErrorOK);
					
					mScreenSubState = ScreenSubState.Idle;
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
		// We init the string builder, it'll be filled by GetToyMacAddress
		StringBuilder strBuilder = new StringBuilder(IxvaRoLibAPI.GetMaxStringLength());
		// then we get access to the toy, until we found a values 
		for (uint i = 0; ((macAddress == null) || (macAddress == string.Empty)) && (i < m_GetMacAddressMaxTry); i++) 
		{
			IxvaRoLibAPI.GetToyMacAddress(strBuilder);
			macAddress = strBuilder.ToString();
		}
		Loom.DispatchToMainThread(SetMacAddressLabel);
	}
	
	// MARK: ScreenBase Methods
	
	public override void OnEnterScreenState()
	{
		base.OnEnterScreenState();
		// The SSID is prefilled from the network picked on the previous screen and can still be
		// edited; the password always starts empty.
		m_SSIDInput.GetComponent<InputField>().text = mMasterController.mSelectedNetwork.ssid;
		m_PasswordInput.GetComponent<InputField>().text = string.Empty;
		
		macAddressLabel.GetComponent<Text>().text = "Getting MAC Address…";
		if (!m_WaitingForMacAddress)
		{
			m_WaitingForMacAddress = true;
			macAddress = null;
			Loom.StartSingleThread(TaskUpdateMacAddressLabel);
		}
		
		// Waits in Idle until the user taps Connect.
		mScreenSubState = ScreenSubState.Idle;
	}
	
	// MARK: UI Callbacks
	public void ButtonConnect() 
	{
		if (mScreenSubState != ScreenSubState.Idle)
		{
			return;
		}
		
		int ssidLength = m_SSIDInput.GetComponent<InputField>().text.Length;
		int passwordLength = m_PasswordInput.GetComponent<InputField>().text.Length;
		if (ssidLength == 0)
		{
			mMasterController.DisplayDialog("SSID Field Cannot be Empty", string.Empty, "OK", DialogButtonSSIDEmpty);
			mScreenSubState = ScreenSubState.Idle;
		}
		else
		{
			// An empty password is allowed only through the 'No Password' button, so open networks
			// take an extra confirmation.
			if (passwordLength == 0)
			{
				mMasterController.DisplayTwoButtonDialog(
					"Please enter the password for this WiFi network",
					"If this network doesn't require a password, tap 'No Password'.",
					"No Password",
					"OK",
					DialogButtonNoPassword,
					DialogButtonOk);
			}
			else
			{
				// Get the value off the screen and put it in a temporary wifi structure, in order to test it on the toy
				// Then we search available wifi slot
				AddCurrentWifiToToy();
			}
		}
	}
	public void ButtonCancel() 
	{
		if (mScreenSubState != ScreenSubState.Idle)
		{
			return;
		}
		mMasterController.TransitionScreenStates(mScreenState, MasterController.ScreenState.ConfigureWiFi, MasterController.TransitionMode.Reverse);
		mScreenSubState = ScreenSubState.TransitioningToNextScreen;
	}
	
	void DialogButtonSSIDEmpty()
	{
		mMasterController.m_ModalDialog.Clear();	
	}
	
	void DialogButtonOk()
	{
		mMasterController.m_ModalDialog2.Clear();
	}
	
	void DialogButtonNoPassword()
	{
		mMasterController.m_ModalDialog2.Clear();
		// Get the value off the screen and put it in a temporary wifi structure, in order to test it on the toy
		// Then we search available wifi slot
		AddCurrentWifiToToy();
	}
	
	void DialogButtonDollConnectionErrorOK()
	{
		mMasterController.m_ModalDialog.Clear();
		
		IxvaRoLibAPI.ExitConfigurationMode();		
		IxvaRoLibAPI.DisconnectFromToyAndroid();		
		
		mMasterController.TransitionScreenStates(mScreenState, MasterController.ScreenState.ManageToys, MasterController.TransitionMode.Normal);
		mScreenSubState = ScreenSubState.TransitioningToNextScreen;
	}
	
	// MARK: Private Methods
	// Get the value off the screen and put it in a temporary wifi structure, in order to test it on the toy
	// Then we search available wifi slot
	void AddCurrentWifiToToy()
	{
		m_WiFiSettingToAdd.ssid = m_SSIDInput.GetComponent<InputField>().text;
		m_WiFiSettingToAdd.password = m_PasswordInput.GetComponent<InputField>().text;
		// uint.MaxValue means no free slot was found.
		m_AvailableWiFiSlot = uint.MaxValue;
		// Only slots 1 to 3 are searched; slot 0 is never used for a new setting.
		for (uint i = 1; i < MasterController.mMaxWiFiSettings; i++)
		{
			if (MasterController.mWiFiIdAvailable[i])
			{
				m_AvailableWiFiSlot = i;
				break;
			}
		}
		// If all three slots are taken nothing happens and the screen stays Idle with no message.
		if (m_AvailableWiFiSlot != uint.MaxValue)
		{
			// Found available wifi slot, we can save the mSelectedNetwork
			Debug.Log(string.Format("ScreenConfigureWiFiPassword.AddCurrentWifiToToy : Trying to add a wifi setting: id = {0} ssid = {1}",
				m_AvailableWiFiSlot,
				m_WiFiSettingToAdd.ssid));
			
			// Add the wifi setting to the toy
			mMasterController.m_ProgressIndicator.m_Text.text = "Placing WiFi Setting onto your Barbie ...";
			mMasterController.m_ProgressIndicator.gameObject.SetActive(true);
			// Must be set before the worker starts, since its loop runs only in this sub-state.
			mScreenSubState = ScreenSubState.SetWiFiSettingOnToy;
			// By default, the network is not added & no trial was made yet
			m_AddWiFiSettingOK = false;
			m_AddWiFiSettingCounter = 0;
			// Let's add the wifi setting !
			m_ThreadAddWiFiSetting = Loom.StartSingleThread(TaskAddWiFiSetting);
		}
	}
	
	// MARK: Threads
	
	void TaskAddWiFiSetting()
	{
		// Makes up to m_AddWiFiSettingMaxTry writes 0.1 s apart and stops early if the screen
		// leaves SetWiFiSettingOnToy.
		while (!m_AddWiFiSettingOK && (mScreenSubState == ScreenSubState.SetWiFiSettingOnToy) && (m_AddWiFiSettingCounter < m_AddWiFiSettingMaxTry))
		{
			m_AddWiFiSettingOK = IxvaRoLibAPI.AddWifiSetting(
				m_AvailableWiFiSlot, 
				m_WiFiSettingToAdd.ssid, 
				m_WiFiSettingToAdd.password);
			// Only a failed try counts, so Update can't take a late success for the last failure.
			if (!m_AddWiFiSettingOK)
			{
				m_AddWiFiSettingCounter++;
			}
			Loom.WaitForSeconds(0.1f);
		}
	}
	
	// MARK: Private Enums
	
	enum ScreenSubState
	{
		Unknown,
		Idle,
		SetWiFiSettingOnToy,
		TransitioningToNextScreen
	}
}
