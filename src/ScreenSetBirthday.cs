using Garvavik;
using Garvavik.Threading;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

/// <summary>
/// Birthday picker made of two vertical scroll lists, day and month, each padded with a blank cap
/// entry at both ends. Each frame it eases the list toward the nearest real entry and records it.
/// </summary>
public class ScreenSetBirthday : ScreenRequiresNetwork
{
	// PUBLIC PROPS: Object references set up within the Unity Editor.
	public Transform m_ContentPanelDay;
	public Transform m_ContentPanelMonth;
	public GameObject m_DayScrollView;
	public GameObject m_MonthScrollView;
	public float m_SpeedSnapThreshold = 10;
	public float m_ForceMultiplier = 6000;
	
	// The ScroRect components of the two "selectors" on this screen.
	private ScrollRect m_DayScrollRect;
	private ScrollRect m_MonthScrollRect;
	
	// The prefabs to create buttons.
	public GameObject m_ButtonDayPrefab;
	public GameObject m_ButtonMonthPrefab;
	
	// The lists of days and months in a year.
	private List<GameObject> m_Days;
	/// <summary>
	/// Maps a day label ("1" to "31") to its index in m_Days. The caps are left out, so label "n"
	/// maps to index n.
	/// </summary>
	private Dictionary<string, int> m_DaysDictionary;
	
	/// <summary>
	/// Holds 14 entries: a blank cap, the twelve months at indexes 1 to 12, then another blank cap.
	/// </summary>
	private List<MonthItem> m_Months;
	private Dictionary<string, int> m_MonthsDictionary;	// Maps a month component string (eg: "January") to its index in the m_Months list.
	
	// Screen cycle.
	public SelectorResult m_SelectedDay;
	public SelectorResult m_SelectedMonth;
	
	private enum ScreenSubState
	{
		Unknown,
		Idle,
		TransitioningToNextScreen
	}
	
	private ScreenSubState m_ScreenSubState;
	
	public class MonthItem
	{
		public GameObject m_SelectorGameObject;		// The GameObject for the selector
		/// <summary>
		/// Only set once the list has been built in Start, where it matches the item's position in
		/// m_Months.
		/// </summary>
		public int m_SelectorIndex;					// The array index of the selection is easily derived from the label.
		public string m_SelectorLabel;				// The Inspector label of the selection. Which likely appears onscreen. (Eg: "January").
		public string m_StateName;					// The state name value of the selection. (Eg: "Jan").
		public int m_DaysInMonth;					// The number of days in the month, used to determine the last day of the month (not including leap year calculations).
		
		public MonthItem (string monthFullName, string stateName, int daysInMonth)
		{
			m_SelectorLabel = monthFullName;
			m_StateName = stateName;
			m_DaysInMonth = daysInMonth;
		}
	}
	
	/// <summary>
	/// m_ItemIndex is -1 until the first Idle frame has run. After that it is always clamped to the
	/// real entries, never a cap.
	/// </summary>
	public struct SelectorResult
	{
		public int m_ItemIndex;		// Represents the currently selected entry in the currently active selector.
		/// <summary>
		/// Set in GetSelectorResult as true when the speed is below m_SpeedSnapThreshold. That
		/// means the list is slow enough to count as settled, which is the opposite of what the
		/// name suggests.
		/// </summary>
		public bool m_IsMoving;		// Represents whether a given selector is moving.
		
		public SelectorResult(int itemIndex, bool isMoving)
		{
			m_ItemIndex = itemIndex;
			m_IsMoving = isMoving;
		}
	}
	
	#region Monobehavior Callback Methods
	
	protected override void Awake()
	{
		base.Awake();
		mScreenState = MasterController.ScreenState.SetBirthday;
	}
	
	protected override void Start()
	{
		base.Start();
		
		// Create the months and their respective buttons. Build a dictionary to map month names to indexes.
		m_Months = new List<MonthItem>();
		
		// The first and last items are "cap" blanks to account for the issue where only one item of a target selector can be in the middle.
		m_Months.Add(new MonthItem(" ", " ", 0));
		m_Months.Add(new MonthItem("January", "Jan", 31));
		// Set to 29 so that Feb 29 passes the check in ButtonDone.
		m_Months.Add(new MonthItem("February", "Feb", 29));		// No consideration for leap years in the base app.
		m_Months.Add(new MonthItem("March", "Mar", 31));
		m_Months.Add(new MonthItem("April", "Apr", 30));
		m_Months.Add(new MonthItem("May", "May", 31));
		m_Months.Add(new MonthItem("June", "Jun", 30));
		m_Months.Add(new MonthItem("July", "Jul", 31));
		m_Months.Add(new MonthItem("August", "Aug", 31));
		m_Months.Add(new MonthItem("September", "Sep", 30));
		m_Months.Add(new MonthItem("October", "Oct", 31));
		m_Months.Add(new MonthItem("November", "Nov", 30));
		m_Months.Add(new MonthItem("December", "Dec", 31));
		m_Months.Add(new MonthItem(" ", " ", 0));
		
		m_MonthsDictionary = new Dictionary<string, int>();
		for (int i = 0; i < m_Months.Count; i++)
		{
			GameObject monthButton = Instantiate(m_ButtonMonthPrefab);
			Text monthText = monthButton.GetComponentInChildren<Text>();
			monthText.text = m_Months[i].m_SelectorLabel;
			
			// Place the button on the list.
			monthButton.transform.SetParent(m_ContentPanelMonth, false);
			
			// Assign the button to the dictionary, for the month only.
			// Don't assign the "cap" blanks to the dictionary.
			if (i != 0 && i != m_Months.Count - 1)
				m_MonthsDictionary.Add(m_Months[i].m_StateName, i);
			
			// Assign the index and the game object to the month.
			m_Months[i].m_SelectorIndex = i;
			m_Months[i].m_SelectorGameObject = monthButton;
		}
		
		// Create the days and thier respective buttons. Build a dictionary to map day names to indexes.
		m_DaysDictionary = new Dictionary<string, int>();
		
		// Index 0 and index 32 are caps, and indexes 1 to 31 carry the labels "1" to "31".
		int numDays = 33;	// Enough to accomodate for 30-day and 31-day months, while still having two "cap" days for moving/stopping reasons.
		m_Days = new List<GameObject>();
		for (int i = 0; i < numDays; i++)
		{
			GameObject dayButton = Instantiate(m_ButtonDayPrefab);
			m_Days.Add(dayButton);
			
			Text dayText = dayButton.GetComponentInChildren<Text>();
			
			// The first and last items are "cap" blanks to account for the issue where only one item of a target selector can be in the middle.
			if (i == 0 || i == numDays - 1)
				dayText.text = " ";
			else
			{
				dayText.text = string.Format("{0}", i);
				m_DaysDictionary.Add(dayText.text, i);
			}
			
			// Place the button on the list.
			dayButton.transform.SetParent(m_ContentPanelDay, false);
		}

		// Get the scroll rect component for the month selector.
		m_MonthScrollRect = m_MonthScrollView.GetComponent<ScrollRect>();

		// Get the scroll rect component for the day selector.
		m_DayScrollRect = m_DayScrollView.GetComponent<ScrollRect>();
	}

	protected override void Update()
	{
		base.Update();
		
		switch (m_ScreenSubState)
		{
			case ScreenSubState.Unknown:
				break;
			
			case ScreenSubState.Idle:
				
				m_SelectedDay = GetSelectorResult(m_DayScrollRect, m_Days.Count);
				m_SelectedMonth = GetSelectorResult(m_MonthScrollRect, m_Months.Count);
			
				break;
			
			case ScreenSubState.TransitioningToNextScreen:
				break;
			
			default:
				break;
		}
	}
	#endregion

	/// <summary>
	/// Maps the scroll position to an entry and, while the screen is not being touched, pushes the
	/// velocity toward that entry's centre. Example with 33 days: there are 31 real entries, so
	/// position 0.5 gives Round(0.5*30)=15, which is item index 16 and centre 0.5.
	/// </summary>
	private SelectorResult GetSelectorResult(ScrollRect scrollRect, int numSelectorItems)
	{
		// Set defaults
		SelectorResult result = new SelectorResult(-1, true);
		
		// Gotta check for touchiness.
		bool touch = false;
		// Only counts whether any touch exists. While the user is dragging, the snapping force is
		// skipped so it does not fight the finger.
		foreach (Touch t in Input.touches)
			touch = true;
		
		// Grab some state data.
		Vector2 velocity = scrollRect.velocity;		// Either { x:0, y:?.?? } or { x:?.??, y:0 }
		// verticalNormalizedPosition is 1 at the top, so flipping it makes 0 mean the first real
		// entry.
		float position = 1 - scrollRect.verticalNormalizedPosition;
		
		// Determine if the selector is relatively stopped.
		float verticalSpeed = velocity.y;
		
		// Determine the nearest selectable entry.
		int realEntryCount = numSelectorItems - 2;
		// Math.Round uses banker's rounding, so a position exactly halfway between two entries
		// goes to the even index.
		int nearestEntry = (int)System.Math.Round(position * (realEntryCount - 1));
		
		float midPosition = (float)nearestEntry / (float)(realEntryCount - 1);
		result.m_ItemIndex  = nearestEntry + 1;
		
		if (result.m_ItemIndex < 1)
			result.m_ItemIndex = 1;
		if (result.m_ItemIndex > realEntryCount)
			result.m_ItemIndex = realEntryCount;
		
		if (touch == false)
		{
			// These can ride over from while a user is touching the screen. Don't overwrite them.
			float forceMultiplier = m_ForceMultiplier * numSelectorItems;
			
			float amountOverCenter = position - midPosition;
			float force = -forceMultiplier * amountOverCenter;
			// The force is a spring toward midPosition scaled by the frame time. With no damping
			// in this code, any damping comes from the ScrollRect's own deceleration.
			float verticalSpeedChange = force * Time.deltaTime;
			verticalSpeed += verticalSpeedChange;
			
			// Apply velocity.
			scrollRect.velocity = new Vector2(0, verticalSpeed);
		}
		
		result.m_IsMoving = (System.Math.Abs(verticalSpeed) < m_SpeedSnapThreshold);
		return result;
	}

	public void ButtonDone()
	{
		// Only acts from Idle, which blocks repeat taps during the dialog or the transition.
		if (m_ScreenSubState != ScreenSubState.Idle)
			return;
		
		m_ScreenSubState = ScreenSubState.TransitioningToNextScreen;
		
		// Validate the two fields.
		int day = m_SelectedDay.m_ItemIndex;
		// The month index is always 1 to 12 here, so the caps with 0 days are never looked up. Feb
		// 30 and Feb 31 fail this check, but Feb 29 passes.
		if (day > m_Months[m_SelectedMonth.m_ItemIndex].m_DaysInMonth)
		{
			// Display an error to the user.
			mMasterController.DisplayDialog("Birth Date is invalid!", "Please choose a date that falls within the month.", "OK", ButtonBirthdayInvalidOK);
		}
		else
		{
			// Saves the visible label, so the saved day is the plain number string that
			// m_DaysDictionary can look up on the next visit.
			mMasterController.m_BirthdaySettings.m_Day = m_Days[m_SelectedDay.m_ItemIndex].GetComponentInChildren<Text>().text;
			mMasterController.m_BirthdaySettings.m_Month = m_Months[m_SelectedMonth.m_ItemIndex].m_StateName;
			mMasterController.m_BirthdaySettings.m_TalkAboutBirthday = true;
			
			m_ScreenSubState = ScreenSubState.TransitioningToNextScreen;
			
			mMasterController.TransitionScreenStates(mScreenState, MasterController.ScreenState.ConversationSettings, MasterController.TransitionMode.Reverse);
		}
	}

	public void ButtonDontTalkAboutBirthday()
	{
		if (m_ScreenSubState != ScreenSubState.Idle)
			return;
		
		m_ScreenSubState = ScreenSubState.TransitioningToNextScreen;
		
		// "0" is not a key in either dictionary, so OnEnterScreenState falls back to the top of
		// both lists.
		mMasterController.m_BirthdaySettings.m_Day = "0";
		mMasterController.m_BirthdaySettings.m_Month = "0";
		mMasterController.m_BirthdaySettings.m_TalkAboutBirthday = false;
		
		m_ScreenSubState = ScreenSubState.TransitioningToNextScreen;
		
		mMasterController.TransitionScreenStates(mScreenState, MasterController.ScreenState.ConversationSettings, MasterController.TransitionMode.Reverse);
	}

	public void ButtonBirthdayInvalidOK()
	{
		mMasterController.m_ModalDialog.Clear();
		mMasterController.m_ModalDialog.gameObject.SetActive(false);
		m_ScreenSubState = ScreenSubState.Idle;
	}

	public override void OnEnterScreenState()
	{
		base.OnEnterScreenState();
		
		// Either scroll to the saved date, or snap ot the first day in each list.
		if (mMasterController.m_BirthdaySettings.m_TalkAboutBirthday &&
			m_MonthsDictionary.ContainsKey(mMasterController.m_BirthdaySettings.m_Month) &&
			m_DaysDictionary.ContainsKey(mMasterController.m_BirthdaySettings.m_Day))
		{
			int monthIndex = m_MonthsDictionary[mMasterController.m_BirthdaySettings.m_Month];
			// Real entries fill normalized range 0..1 over Count-2 entries, that is Count-3 gaps.
			// For example, "Mar" is index 3, giving (3-1)/11 ≈ 0.18.
			float monthPosition = (float)(monthIndex - 1) / (float)(m_Months.Count - 3);	// The magic number here comes from the insane need to accomodate for "cap" entries in the list.
			
			int dayIndex = m_DaysDictionary[mMasterController.m_BirthdaySettings.m_Day];
			float dayPosition = (float)(dayIndex - 1) / (float)(m_Days.Count - 3);
			
			// Clearing the velocity stops leftover motion from carrying the list past the restored
			// date.
			m_DayScrollRect.velocity = new Vector2(0, 0);
			m_DayScrollRect.verticalNormalizedPosition = 1 - dayPosition;
			
			m_MonthScrollRect.velocity = new Vector2(0, 0);
			m_MonthScrollRect.verticalNormalizedPosition = 1 - monthPosition;
		}
		else
		{
			m_DayScrollRect.velocity = new Vector2(0, 0);
			m_DayScrollRect.verticalNormalizedPosition = 1;
			
			m_MonthScrollRect.velocity = new Vector2(0, 0);
			m_MonthScrollRect.verticalNormalizedPosition = 1;
		}
		
		// Done.
		m_ScreenSubState = ScreenSubState.Idle;
	}
}
