/*
 * Runs factory setup and diagnostics on a connected toy and writes a running log into a scrolling
 * text view. ButtonSet writes account data, reads the toy's WiFi slots through mMasterController,
 * stores the entered SSID and password in the first free slot from 1 up, then reports firmware,
 * system info and MAC address. Every step runs synchronously inside the click handler, and each
 * failed step logs an error and returns the sub-state to Idle. Log lines go into a fixed 40-entry
 * ring buffer; AddMessage redraws over the next frames from Update, while AddMessageAndUpdate
 * redraws at once.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Text;


public class ScreenFactorySetDoll : ScreenBase
{
	private enum ScreenSubState
	{
		Unknown = 0,
		Idle,
		
		ProcessingButtonPress,
		
		TransitioningToNextScreen,	
	}
	
	ScreenSubState m_ScreenSubState;
	
	/// <summary>
	/// Capacity of the log ring buffer; older lines are overwritten once it fills.
	/// </summary>
	const int m_MaxNumStrings = 40;
	
	/// <summary>
	/// Upper bound on RefreshWiFiSettings calls per WiFi check.
	/// </summary>
	const int m_WifiSettingsMaxAttempts = 2;

	public GameObject m_AccountStateUUID;
	public GameObject m_WiFiSSID;
	public GameObject m_WiFiPassword;
	public Text m_FirmwareVersion;
	
	public Text m_SystemInfo;
	ScrollRect m_SystemInfoScrollRect;
	
	string[] m_StringList;
	/// <summary>
	/// Slot the next log line goes into; m_Wrapping becomes true once writing has wrapped past the
	/// end.
	/// </summary>
	int m_CurrentStringIndex;
	bool m_Wrapping;
	/// <summary>
	/// Frames left in which Update redraws the log; AddMessage sets it to 5.
	/// </summary>
	int m_ScrollTextNeedsUpdate;
	
	bool m_WiFiSettingsFound;
	/// <summary>
	/// Attempts made in the current WiFi check; both callers reset it together with
	/// m_WiFiSettingsFound before calling TaskCheckToyForWiFiSettings.
	/// </summary>
	int m_WifiSettingsCounter;
	
	protected override void Awake()
	{
		base.Awake();
		mScreenState = MasterController.ScreenState.FactorySetDoll;
	}
	
	protected override void Start()
	{
		base.Start();
		
		m_StringList = new string[m_MaxNumStrings];
		
		m_Wrapping = false;
		m_CurrentStringIndex = 0;
		m_ScrollTextNeedsUpdate = 0;

		m_SystemInfoScrollRect = gameObject.GetComponentInChildren<ScrollRect>();
	}
	
	public override void OnEnterScreenState()
	{
		base.OnEnterScreenState();
		
		//specific for factory set doll
		m_AccountStateUUID.GetComponent<InputField>().text  = "00000000-0000-0000-0000-000000000000";
		m_WiFiSSID.GetComponent<InputField>().text = String.Empty;
		m_WiFiPassword.GetComponent<InputField>().text = String.Empty;
		m_FirmwareVersion.text = String.Empty;
		
		m_SystemInfo.text = String.Empty;

		m_CurrentStringIndex = 0;
		m_Wrapping = false;
		
		m_ScreenSubState = ScreenSubState.Idle;
	}

	protected override void Update()
	{
		base.Update();

		// Redraws on several consecutive frames after AddMessage, not just once.
		if ( m_ScrollTextNeedsUpdate > 0 )
		{
			m_ScrollTextNeedsUpdate--;
			UpdateSystemInfoText();
		}

		switch (m_ScreenSubState) 
		{
		case ScreenSubState.Unknown:
			break;

		case ScreenSubState.Idle:
			break;

		case ScreenSubState.ProcessingButtonPress:
			break;

		case ScreenSubState.TransitioningToNextScreen:
			break;

		default:
			break;
		}		
	}
	
	public void ButtonSet()
	{
		if ( m_ScreenSubState != ScreenSubState.Idle )
            return;
		
		m_ScreenSubState = ScreenSubState.ProcessingButtonPress;
		
		//let the user know what's going on
		AddMessage("::setting account data on toy ...");
		
		//generate a toy id
		string toyID = CreateToyID();
		
		//let the user know what we have
		AddMessage(string.Format("   accountStateUUID = {0}",m_AccountStateUUID.GetComponent<InputField>().text));
		AddMessage(string.Format("   toyID =            {0}",toyID));
		AddMessage(string.Format("   locale =           en_US"));
		
		// The toy id passed here is the empty string from CreateToyID.
		bool success = IxvaRoLibAPI.SetAllAccountInformationOnToy( m_AccountStateUUID.GetComponent<InputField>().text, toyID, "en_US" );
		
		if(!success)
		{
			AddMessage("   error : failed to set the account data onto the toy!!");
			m_ScreenSubState = ScreenSubState.Idle;
			return;
		}else{
			AddMessageAndUpdate("   checking toy wifi settings (before adding current ssid)...");
			
			//query the toy for the doll settings
			
			//reset everything
			m_WiFiSettingsFound = false;
			m_WifiSettingsCounter = 0;
			// Cleared, and every slot marked free, before the refresh so no slot state from an
			// earlier check carries over into this one.
			MasterController.mWiFiSettings.Clear();
			
			//mark all the toy "slots" as available.  This is connected to the view buttons.
			for(var slot = 0; slot < MasterController.mMaxWiFiSettings; slot++)
			{
				MasterController.mWiFiIdAvailable[slot] = true;
			}
			
			//check until success   
			TaskCheckToyForWiFiSettings();
			
			if(!m_WiFiSettingsFound)
			{
				AddMessage("   error : failed to query the wifi settings from the doll!!");
				m_ScreenSubState = ScreenSubState.Idle;
				return;
			}
			else{
				if(MasterController.mWiFiSettings.Count == 0)
				{
					AddMessage("   no wifi settings found on this toy.");
				}else{
					foreach(MasterController.WiFiSetting w in MasterController.mWiFiSettings)
					{
						AddMessage( string.Format("   wifi setting found : slot = {0} , ssid = {1} , ",w.id,w.ssid));
					}
				}
			}
			
			AddMessageAndUpdate("   copying wifi settings to toy ...");
			
			//associate the wifi
			uint slotToStoreInto = UInt32.MaxValue;
			// Slot 0 is never chosen; the search takes the lowest available index from 1, and
			// UInt32.MaxValue stays as the no-free-slot marker. Example: if slots 1 and 2 are
			// taken and 3 is free, slotToStoreInto becomes 3.
			for(uint x=1; x < MasterController.mMaxWiFiSettings; x++)
			{
				if(MasterController.mWiFiIdAvailable[x])
				{
					slotToStoreInto = x;
					break;
				}
			}
			
			if(slotToStoreInto != UInt32.MaxValue)
			{
				AddMessageAndUpdate( string.Format("   attempting to add the wifi setting : slot = {0} , ssid = {1} , password = ********",slotToStoreInto,m_WiFiSSID.GetComponent<InputField>().text));   
				
				bool stepAddWifiOK = IxvaRoLibAPI.AddWifiSetting(slotToStoreInto,m_WiFiSSID.GetComponent<InputField>().text,m_WiFiPassword.GetComponent<InputField>().text);
				
				if(stepAddWifiOK)
				{
					AddMessage("   success setting wifi to toy");
					// Marks the slot used so the in-memory table matches what was just written.
					MasterController.mWiFiIdAvailable[slotToStoreInto] = false;
				}
				else
				{
					AddMessage("   error : could not add the wifi setting to the toy!");
					m_ScreenSubState = ScreenSubState.Idle;
					return;
				}
				
			}
			else
			{
				AddMessage("   error : No slots available! Remove an existing WiFi Setting to make room.");
				m_ScreenSubState = ScreenSubState.Idle;
				return;
			}
			
			
			TaskQueryFirmwareInfo(); // firmware version
			TaskQuerySystemInfo(); //system info
			
			AddMessageAndUpdate("   getting MAC address from toy ...");
			StringBuilder sb = new StringBuilder(IxvaRoLibAPI.GetMaxStringLength());
			IxvaRoLibAPI.GetToyMacAddress(sb);
			
			AddMessage( string.Format("   MAC address : {0}",sb.ToString()));
			AddMessage("::done\n");

			m_ScreenSubState = ScreenSubState.Idle;
		}
	}

	public void ButtonCheckFirmware()
	{
		if ( m_ScreenSubState != ScreenSubState.Idle )
            return;
		
		m_ScreenSubState = ScreenSubState.ProcessingButtonPress;
		
		AddMessage("::checking firmware version ...");
		
		StringBuilder sb = new StringBuilder(IxvaRoLibAPI.GetMaxStringLength());
		IxvaRoLibAPI.GetToyVersionString(sb);
		// Split on double quotes: in text such as {"wififw_ver":"v1","k":"v2"} a piece equal to :
		// has its key just before it and its value just after it.
		string[] systemInfoList = sb.ToString().Split('"');
		
		// Stays ??? unless a wififw_ver key is found.
		m_FirmwareVersion.text = "???";
		
		if(sb.Length==0)
		{
			AddMessage("   error : could not get firmware version!");
		}else{
			// Starting at 1 and stopping before the last piece keeps i-1 and i+1 in range.
			for(int i=1; i<systemInfoList.Length-1; i++)
			{
				if(systemInfoList[i].Equals(":"))
				{
					AddMessage(string.Format("   firmware : {0} : {1}",systemInfoList[i-1],systemInfoList[i+1]));
					
					if(systemInfoList[i-1].Equals("wififw_ver"))
					{
						m_FirmwareVersion.text = systemInfoList[i+1];
					}
				}
			}
		}
		
		AddMessage("::done\n");
		m_ScreenSubState = ScreenSubState.Idle;
		
	}

	public void ButtonCheckSystemInfo()
	{
		if ( m_ScreenSubState != ScreenSubState.Idle )
            return;
		
		m_ScreenSubState = ScreenSubState.ProcessingButtonPress;
		
		AddMessageAndUpdate("::checking system info ...");
		
		TaskQueryFirmwareInfo(); // firmware version
		TaskQuerySystemInfo(); //system info
		
		AddMessageAndUpdate("   getting toy wifi settings ...");
		
		//reset everything
		m_WiFiSettingsFound = false;
		// Same reset as in ButtonSet, needed before each TaskCheckToyForWiFiSettings call.
		m_WifiSettingsCounter = 0;
		MasterController.mWiFiSettings.Clear();
		
		//mark all the toy "slots" as available.  This is connected to the view buttons.
		for(var slot = 0; slot < MasterController.mMaxWiFiSettings; slot++)
		{
			MasterController.mWiFiIdAvailable[slot] = true;
		}
		
		//check until success   
		TaskCheckToyForWiFiSettings();
		
		if(!m_WiFiSettingsFound)
		{
			AddMessage("   error : failed to query the wifi settings from the doll!!");
			m_ScreenSubState = ScreenSubState.Idle;
			return;
		}else{
			
			if(MasterController.mWiFiSettings.Count == 0)
			{
				AddMessage("   no wifi settings found on this toy.");
			}else{
				foreach(MasterController.WiFiSetting w in MasterController.mWiFiSettings)
				{
					AddMessage( string.Format("   wifi setting found : slot = {0} , ssid = {1} , ",w.id,w.ssid));
				}
			}
		}
		
		AddMessage("::done\n");
		m_ScreenSubState = ScreenSubState.Idle;
	}
	
	//this is a hack.  Only to be used to stop setting up the WiFi doll.  Doll should already be active and talking to http endpoint.
	public void ButtonQuitAPMode()
	{
		if ( m_ScreenSubState != ScreenSubState.Idle )
            return;
		
		m_ScreenSubState = ScreenSubState.ProcessingButtonPress;
		
		AddMessageAndUpdate("::quitting AP mode ...");
		
		bool stepSuccess = IxvaRoLibAPI.ExitConfigurationMode();
		// The result is only logged; the sub-state returns to Idle either way.
		if(stepSuccess)
		{
			AddMessage("   success exiting AP mode\n");
		}else{
			AddMessage("   failed to exit AP mode\n");
		}
		
		AddMessage("::done\n");
		m_ScreenSubState = ScreenSubState.Idle;
	}

	public void ButtonReturn()
	{
		if ( m_ScreenSubState != ScreenSubState.Idle )
            return;
		
		m_ScreenSubState = ScreenSubState.TransitioningToNextScreen;
		mMasterController.TransitionScreenStates( mScreenState, MasterController.ScreenState.Welcome, MasterController.TransitionMode.Normal );
	}

	
	public void ButtonDialogOK()
	{
		mMasterController.m_ModalDialog.Clear();
        mMasterController.m_ModalDialog.gameObject.SetActive( false );
	}
	
	void AddMessage(string s)
	{
		m_StringList[m_CurrentStringIndex] = s;
		m_CurrentStringIndex++;
		
		// Wraps after index 39, so the next write overwrites the oldest line.
		if(m_CurrentStringIndex>(m_MaxNumStrings-1))
		{
			m_CurrentStringIndex = 0;
			m_Wrapping = true;
		}
		
		m_ScrollTextNeedsUpdate = 5;
	}

	void AddMessageAndUpdate(string s)
	{
		m_StringList[m_CurrentStringIndex] = s;
		m_CurrentStringIndex++;
		
		if(m_CurrentStringIndex>(m_MaxNumStrings-1))
		{
			m_CurrentStringIndex = 0;
			m_Wrapping = true;
		}

		UpdateSystemInfoText();
	}

	
	void UpdateSystemInfoText()
	{
		string build = String.Empty;
		
		if(m_Wrapping)
		{
			// Oldest first: after 42 messages the index is 2, so slots 2 to 39 (messages 3 to 40)
			// print before slots 0 and 1 (messages 41 and 42).
			for(int i=m_CurrentStringIndex; i<m_MaxNumStrings; i++)
			{
				build+= m_StringList[i] + "\n";
			}
			for(int j=0; j<m_CurrentStringIndex; j++)
			{
				build+= m_StringList[j] + "\n";
			}
		}else{
			for(int i=0; i<m_CurrentStringIndex; i++)
			{
				build+= m_StringList[i] + "\n";
			}
		}
		
		m_SystemInfo.text = build;
		
		// Position 0 is the bottom of the ScrollRect, where the newest line is.
		m_SystemInfoScrollRect.verticalNormalizedPosition = 0.0f;
		m_SystemInfoScrollRect.velocity = new Vector2(0.0f,40.0f);
	}
	
	string CreateToyID()
	{
		//Blank toyids get automatically generated in the client.
		return String.Empty;
	}
	
	void TaskQueryFirmwareInfo()
	{
		AddMessageAndUpdate("   getting firmware version info from toy ...");
		
		StringBuilder sb = new StringBuilder(IxvaRoLibAPI.GetMaxStringLength());
		IxvaRoLibAPI.GetToyVersionString(sb);
		
		// Same parsing as ButtonCheckFirmware: each piece equal to : sits between a key and its
		// value.
		string[] systemInfoList = sb.ToString().Split('"');
		
		m_FirmwareVersion.text = "???";
		
		if(sb.Length==0)
		{
			AddMessage("   error : could not get firmware version!");
		}else{
			// Bounds keep i-1 and i+1 inside systemInfoList.
			for(int i=1; i<systemInfoList.Length-1; i++)
			{
				if(systemInfoList[i].Equals(":"))
				{
					AddMessage(string.Format("   firmware : {0} : {1}",systemInfoList[i-1],systemInfoList[i+1]));
					
					if(systemInfoList[i-1].Equals("wififw_ver"))
					{
						m_FirmwareVersion.text = systemInfoList[i+1];
					}
				}
			}
		}
	}
	
	void TaskQuerySystemInfo()
	{
		AddMessageAndUpdate("   getting system info from toy ...");
		StringBuilder sb = new StringBuilder(IxvaRoLibAPI.GetMaxStringLength());
		IxvaRoLibAPI.GetToyInfoString(sb);
		
		// The info string is logged as returned, without parsing.
		AddMessage( string.Format("   {0}",sb.ToString()));//just print raw.
	}
	
	void TaskCheckToyForWiFiSettings()
	{
		// Stops at the first successful refresh or after m_WifiSettingsMaxAttempts tries; it is
		// called directly, so the calling click handler waits for it.
		while ( !m_WiFiSettingsFound &&
			    m_WifiSettingsCounter < m_WifiSettingsMaxAttempts )
		{
			m_WiFiSettingsFound = mMasterController.RefreshWiFiSettings();
			m_WifiSettingsCounter++;
		}	
	}
}
