/*
 * Shows on/off buttons for a birthday setting and a fixed list of holiday flags, loads their state
 * for the current toy when the screen is entered, and writes them back when Done is pressed. Start
 * builds one ButtonConvo per key in m_Keys and keeps them in m_Buttons, and the same key order
 * later drives the upload string. Loading parses a colon-separated list of key,value pairs into
 * the buttons and into the birthday settings shared on mMasterController. Saving runs on a Loom
 * thread that retries until the toy accepts the string, while Update polls for success and picks
 * the next screen from the screen the user came from.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Text;
using System.Collections.Generic;

public class ScreenConversationSettings : ScreenRequiresNetwork
{
	
	public GameObject buttonPrefab;
	public GameObject detailButtonPrefab;
	
	public GameObject m_DoneButton;
	public GameObject m_NextButton;
	public Transform contentPanel;

	/// <summary>
	/// Screen that led here before any trip to SetBirthday. It is restored on return so the
	/// Done/Next choice and the exit route in Update still see the original screen.
	/// </summary>
	MasterController.ScreenState m_PreviousSettingsScreenState;

	/// <summary>
	/// Buttons by setting key, filled once in Start and looked up by key everywhere else, so every
	/// key used later must be one of m_Keys.
	/// </summary>
	Dictionary<string,ButtonConvo> m_Buttons;
	/// <summary>
	/// Order matters: ApplyConversationSettings emits one entry per key in this order.
	/// </summary>
	List<string> m_Keys;

	private enum ScreenSubState
	{
		Unknown = 0,
		Idle,

		TransitioningToNextScreen,

		WaitingForApplyConversationSettings,
	}
	/// <summary>
	/// Set by the Loom thread in TaskApplyConversationSettings and read by Update; cleared on each
	/// entry to the screen.
	/// </summary>
	bool m_ConversationSettingsApplied;
	ScreenSubState mScreenSubState;

	protected override void Awake()
	{
		base.Awake();
		mScreenState = MasterController.ScreenState.ConversationSettings;
	}

	protected override void Start()
	{
		base.Start();

		m_Buttons = new Dictionary<string, ButtonConvo>();
		m_Keys = new List<string>();
		m_Keys.Add("BIRTHDAY");
		m_Keys.Add("FLAG_HOLIDAY_HALLOWEEN");
		m_Keys.Add("FLAG_HOLIDAY_THANKSGIVING");
		m_Keys.Add("FLAG_HOLIDAY_CHRISTMAS");
		m_Keys.Add("FLAG_HOLIDAY_DIWALI");
		m_Keys.Add("FLAG_HOLIDAY_HANUKKAH");
		m_Keys.Add("FLAG_HOLIDAY_KWANZAA");
		m_Keys.Add("FLAG_HOLIDAY_NEW_YEARS");
		m_Keys.Add("FLAG_HOLIDAY_VALENTINES");
		m_Keys.Add("FLAG_HOLIDAY_RAMADAN");
		m_Keys.Add("FLAG_HOLIDAY_CHINESE_NEW_YEAR");
		
		for(var i=0; i<m_Keys.Count; i++)
		{
			// BIRTHDAY gets the detail prefab so it can show the chosen date; every other key gets
			// the plain prefab.
			bool isBirthday = m_Keys[i].Equals("BIRTHDAY",StringComparison.OrdinalIgnoreCase);
			GameObject go = Instantiate(isBirthday? detailButtonPrefab:buttonPrefab);
			ButtonConvo buttonConvo = go.GetComponent<ButtonConvo>();

			go.transform.SetParent( contentPanel, false ); // false because we don't want to do any more transforming of the instantiated ButtonPrefab transform.
			
			// Dictionary.Add throws on a duplicate key, so each entry in m_Keys must be unique.
			m_Buttons.Add( m_Keys[i], buttonConvo);
		}
		
		//Magic to assign custom behaviors outside of buttonPrefab, or when you want to change the label from what is in the list.
		m_Buttons["BIRTHDAY"].m_Label.text =  "Birthday";
		m_Buttons["BIRTHDAY"].m_Detail.text = "Off";
		// Clicks on the birthday button go through BirthdayButtonClicked, which moves to the
		// SetBirthday screen.
		m_Buttons["BIRTHDAY"].buttonClicked = BirthdayButtonClicked;
		
		m_Buttons["FLAG_HOLIDAY_HALLOWEEN"].m_Label.text = "Halloween";
		m_Buttons["FLAG_HOLIDAY_THANKSGIVING"].m_Label.text= "Thanksgiving";
		m_Buttons["FLAG_HOLIDAY_CHRISTMAS"].m_Label.text= "Christmas";
		m_Buttons["FLAG_HOLIDAY_DIWALI"].m_Label.text="Diwali";
		m_Buttons["FLAG_HOLIDAY_HANUKKAH"].m_Label.text="Hanukkah";
		m_Buttons["FLAG_HOLIDAY_KWANZAA"].m_Label.text="Kwanzaa";
		m_Buttons["FLAG_HOLIDAY_NEW_YEARS"].m_Label.text="New Year's Day";
		m_Buttons["FLAG_HOLIDAY_VALENTINES"].m_Label.text="Valentine's Day";
		m_Buttons["FLAG_HOLIDAY_RAMADAN"].m_Label.text="Ramadan";
		m_Buttons["FLAG_HOLIDAY_CHINESE_NEW_YEAR"].m_Label.text="Chinese New Year";
		
		// Starts every button off and resets the shared birthday month, day and flag before any
		// server data is read.
		ClearConversationSettings();
	}
	
	protected override void Update()
	{
		base.Update();

		switch ( mScreenSubState) 
		{
		case ScreenSubState.Unknown:
			break;

		case ScreenSubState.Idle:
			break;

		// Advances only when connectivity is present and the worker thread has reported success;
		// otherwise it waits here frame after frame.
		case ScreenSubState.WaitingForApplyConversationSettings:
			if ( !hasConnectivity() )
   			{
				break;
			}			
			
			if ( m_ConversationSettingsApplied ) 
			{							
				// Set before transitioning so later frames take the empty
				// TransitioningToNextScreen branch and do not transition twice; it also ends the
				// worker loop's condition.
				mScreenSubState = ScreenSubState.TransitioningToNextScreen;
				mMasterController.m_ProgressIndicator.m_Text.text = String.Empty;
				mMasterController.m_ProgressIndicator.gameObject.SetActive( false );

				// Route by where the user came from: CheckEmailAwaitConsent continues to
				// IllustrateAPMode, ManageToys continues to the platform's toy connection screen,
				// and anything else returns to EditToy.
				if(mMasterController.m_PreviousScreenState == MasterController.ScreenState.CheckEmailAwaitConsent)	{
					mMasterController.TransitionScreenStates( mScreenState, MasterController.ScreenState.IllustrateAPMode, MasterController.TransitionMode.Normal );	
				}	else if(mMasterController.m_PreviousScreenState == MasterController.ScreenState.ManageToys) {

					if ( mMasterController.m_TargetPlatform == MasterController.TargetPlatform.IOS )
					{
						mMasterController.TransitionScreenStates( mScreenState, MasterController.ScreenState.ConnectToToyIOS, MasterController.TransitionMode.Normal );
					}
					else
					{
						mMasterController.TransitionScreenStates( mScreenState, MasterController.ScreenState.AndroidDetectingToys, MasterController.TransitionMode.Normal );
					}
				}
				else	{
					mMasterController.TransitionScreenStates( mScreenState, MasterController.ScreenState.EditToy, MasterController.TransitionMode.Normal );
				}
	 		}	    
			break;

		case ScreenSubState.TransitioningToNextScreen:
			break;

		default:
			break;
		}		
	}	
	
	public override void OnEnterScreenState()
	{
		base.OnEnterScreenState();

		
		mScreenSubState = ScreenSubState.Idle;

		m_ConversationSettingsApplied = false;
		// Coming back from SetBirthday skips the refresh, because RefreshConversationSettings
		// clears the shared birthday settings that SetBirthday just filled in; only the birthday
		// button is updated from them.
		if(mMasterController.m_PreviousScreenState != MasterController.ScreenState.SetBirthday)
		{
			m_PreviousSettingsScreenState = mMasterController.m_PreviousScreenState;
			RefreshConversationSettings();
		}
		else
		{
			mMasterController.m_PreviousScreenState = m_PreviousSettingsScreenState;
			ButtonConvo bDay = m_Buttons["BIRTHDAY"];
			bDay.Checked = mMasterController.m_BirthdaySettings.m_TalkAboutBirthday;
			ApplyBirthdaySettings(bDay);
		}		
		
		ScrollRect sr = contentPanel.GetComponentInParent<ScrollRect>();
		// A value of 1 is the top of the ScrollRect, so the list starts at its first entry on
		// every visit.
		sr.verticalNormalizedPosition = 1.0f;

		// Same two previous screens that Update routes onward instead of back to EditToy.
		if(mMasterController.m_PreviousScreenState == MasterController.ScreenState.CheckEmailAwaitConsent || mMasterController.m_PreviousScreenState == MasterController.ScreenState.ManageToys)	{
			m_DoneButton.SetActive(false);
			m_NextButton.SetActive(true);
		} else {
			m_DoneButton.SetActive(true);
			m_NextButton.SetActive(false);
		}
		
	}

	
	/*****************
	 * CLICK HANDLERS
	 *****************/
	public void ButtonDone()
	{
		if ( mScreenSubState != ScreenSubState.Idle )
            return;
        
		// The sub-state blocks repeat presses and keeps the worker loop running; the progress
		// indicator stays up until Update sees success.
		mScreenSubState = ScreenSubState.WaitingForApplyConversationSettings;
		mMasterController.m_ProgressIndicator.m_Text.text = "Applying conversation settings…";
		mMasterController.m_ProgressIndicator.gameObject.SetActive( true );
		Loom.StartSingleThread( TaskApplyConversationSettings );

	}	
	//birthday button click handler.
	public void BirthdayButtonClicked()
	{
		if ( mScreenSubState != ScreenSubState.Idle )
            return;

		mScreenSubState = ScreenSubState.TransitioningToNextScreen;
		mMasterController.TransitionScreenStates( mScreenState, MasterController.ScreenState.SetBirthday, MasterController.TransitionMode.Normal );
	}

	//build the conversation setttings string to upload to the toy
	private bool ApplyConversationSettings()
	{
		// Example: birthday checked with month 5 and day 12, and only Halloween also checked,
		// gives
		// LABEL_BIRTH_MONTH,5:COUNTER_BIRTH_DAY,12:FLAG_HOLIDAY_HALLOWEEN,1:FLAG_HOLIDAY_THANKSGIVING,0
		// and so on up to FLAG_HOLIDAY_CHINESE_NEW_YEAR,0. An unchecked birthday sends month and
		// day as 0.
		string build = String.Empty; 
		
		for(int i=0; i<m_Keys.Count; i++)
		{
			if(m_Keys[i].Equals("BIRTHDAY",StringComparison.OrdinalIgnoreCase))
			{
				if(m_Buttons[m_Keys[i]].Checked)
				{
					build+="LABEL_BIRTH_MONTH,"+mMasterController.m_BirthdaySettings.m_Month;
					build+=":COUNTER_BIRTH_DAY,"+mMasterController.m_BirthdaySettings.m_Day;
				}
				else
				{
					build+="LABEL_BIRTH_MONTH,0:COUNTER_BIRTH_DAY,0";
				}
			}else{
				build+= m_Keys[i]+",";	
				if(m_Buttons[m_Keys[i]].Checked)
				{
					build+="1";
				}
				else
				{
					build+="0";
				}
			}
			// Colons go only between entries, so the string has no trailing separator.
			if(i!=m_Keys.Count-1)
				build+=":"; 
		}
		
		// This result is what TaskApplyConversationSettings loops on.
		return IxvaRoLibAPI.SetConversationSettings( MasterController.mCurrentToy.id, build );
	}
	
	void RefreshConversationSettings()
	{
		//get the settings
		StringBuilder sb = new StringBuilder(1024);
		// Fill sb for the current toy, then reset everything so keys missing from the reply read
		// as off.
		IxvaRoLibAPI.GetConversationSettings(MasterController.mCurrentToy.id,sb);
		ClearConversationSettings();

		//update the buttons to reflect the server side setting
		if ( sb.Length>0 )
		{
			// The last character of the reply is dropped before parsing.
			string conversationSettingsString = sb.ToString().Substring(0, sb.Length-1);
			ParseConversationSettings(conversationSettingsString);
		}
	}

	//set everything off
	void ClearConversationSettings()
	{
		for(int i=0; i<m_Keys.Count; i++)
		{
			m_Buttons[m_Keys[i]].Checked=false;
		}

		mMasterController.m_BirthdaySettings.m_Month = "0";
		mMasterController.m_BirthdaySettings.m_TalkAboutBirthday = false;
		mMasterController.m_BirthdaySettings.m_Day = "0";		
	}
	
	//parse the settings returned from the doll
	void ParseConversationSettings(string conversationSettings)
	{
		string[] entries = conversationSettings.Split(':');
		if(entries == null)
			return;
		
		for(int i=0; i<entries.Length; i++)
		{
			// Entries without a comma-separated value are skipped.
			string[] keyValue = entries[i].Split(',');
			if(keyValue.Length < 2)
				continue;
			
			// Month and day each set m_TalkAboutBirthday, so the later entry decides:
			// LABEL_BIRTH_MONTH,5 then COUNTER_BIRTH_DAY,0 keeps month 5 but turns birthday talk
			// off.
			if(keyValue[0].Equals("COUNTER_BIRTH_DAY",StringComparison.OrdinalIgnoreCase) )
			{
				if(keyValue[1].Length==0 || keyValue[1].Equals("0",StringComparison.OrdinalIgnoreCase))
				{
					mMasterController.m_BirthdaySettings.m_Day = "0";
					mMasterController.m_BirthdaySettings.m_TalkAboutBirthday = false;
				}else{
					mMasterController.m_BirthdaySettings.m_Day = keyValue[1];
					mMasterController.m_BirthdaySettings.m_TalkAboutBirthday = true;
				}
				
				m_Buttons["BIRTHDAY"].Checked = mMasterController.m_BirthdaySettings.m_TalkAboutBirthday;
				ApplyBirthdaySettings(m_Buttons["BIRTHDAY"]);
			}
			else if(keyValue[0].Equals("LABEL_BIRTH_MONTH",StringComparison.OrdinalIgnoreCase))
			{
				if(keyValue[1].Length==0 || keyValue[1].Equals("0",StringComparison.OrdinalIgnoreCase))
				{
					mMasterController.m_BirthdaySettings.m_Month = "0";
					mMasterController.m_BirthdaySettings.m_TalkAboutBirthday = false;
				}else{
					mMasterController.m_BirthdaySettings.m_Month = keyValue[1];
					mMasterController.m_BirthdaySettings.m_TalkAboutBirthday = true;
				}
				
				// ApplyBirthdaySettings below resets Checked from m_TalkAboutBirthday, so the
				// shared flag decides the final state.
				m_Buttons["BIRTHDAY"].Checked = keyValue[1].Equals("0",StringComparison.OrdinalIgnoreCase)==false;
				ApplyBirthdaySettings(m_Buttons["BIRTHDAY"]);
			}
			else if(keyValue[1].Equals("1",StringComparison.OrdinalIgnoreCase))
			{
				// Any other key whose value is 1 turns its button on; other values leave it off
				// from the earlier clear. The key must be in m_Buttons, or the lookup throws.
				m_Buttons[keyValue[0]].Checked = true;
			}
		}
	}
	
	/// <summary>
	/// Syncs the birthday button to the shared settings and shows month and day separated by a
	/// space, such as 5 12, or Off.
	/// </summary>
	void ApplyBirthdaySettings(ButtonConvo bDayButton)
	{
		bDayButton.Checked = mMasterController.m_BirthdaySettings.m_TalkAboutBirthday;
		if(bDayButton.Checked)
		{
			bDayButton.m_Detail.text = mMasterController.m_BirthdaySettings.m_Month + " " + mMasterController.m_BirthdaySettings.m_Day;	
		}else{
			bDayButton.m_Detail.text = "Off";	
		}
	}

	/// <summary>
	/// Runs on the Loom thread, calling ApplyConversationSettings every 0.1 seconds until it
	/// succeeds or the sub-state leaves WaitingForApplyConversationSettings.
	/// </summary>
	void TaskApplyConversationSettings()
	{
		while ( !m_ConversationSettingsApplied &&
			    mScreenSubState == ScreenSubState.WaitingForApplyConversationSettings )
		{
			m_ConversationSettingsApplied = ApplyConversationSettings();
			Loom.WaitForSeconds( 0.1f );
		}	
	}		
}
