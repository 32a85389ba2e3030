/*
 * Drives the screen flow and shared data for setting up a toy from a single MonoBehaviour. Start
 * registers every object tagged "Screen" by its ScreenState and hides the overlays; the first
 * Update shows Splash, and later moves go through TransitionScreenStates, which slides two screens
 * and runs the transition animation. Toy, Wi-Fi network and saved-setting lists are filled by
 * static callbacks that the native IxvaRoLibAPI calls during a refresh call, so they live in
 * static fields. The created-toy record is set up by AccountCreateToy and
 * SetAccountInformationOnToy and then settled by ResolveCreatedToy.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;

public class MasterController : MonoBehaviour
{
	/// <summary>
	/// Sets the length of mWiFiIdAvailable, so a setting id reported by native code must be below
	/// 4.
	/// </summary>
	public const uint mMaxWiFiSettings = 4u;
	/// <summary>
	/// Screen.dpi is divided by this to get a density; 160 dpi gives 1.0.
	/// </summary>
	private const float ANDROID_BASE_DPI = 160.0f;
	private const float ANDROID_BASELINE_DENSITY = 1.0f;

	public ScreenState m_CurrentScreenState;
	public ScreenState m_PreviousScreenState;
	public ModalDialog m_ModalDialog;
	public ModalDialog2 m_ModalDialog2;
	public ModalMenu m_ModalMenu;
	public ScreenNetworkConnectionError m_NetworkErrorOverlay;
	public NetworkTestController m_NetworkTestController;
	public ProgressIndicator m_ProgressIndicator;
	public float m_AnimationParameter;
	private Animator m_Animator;
	public TargetPlatform m_OverrideTargetPlatform;
	[HideInInspector]
	public TargetPlatform m_TargetPlatform;
	/// <summary>
	/// Keys are ScreenState values cast to int.
	/// </summary>
	private Dictionary<int, ScreenBase> mScreens;
	public WiFiNetwork mSelectedNetwork;
	/// <summary>
	/// Static because the static native callbacks below write to these lists.
	/// </summary>
	public static List<WiFiNetwork> mNetworks;
	public static List<WiFiNetwork> mNetworksAndroid;
	public static List<WiFiSetting> mWiFiSettings;
	public static List<Toy> mToys;
	public static Toy mCurrentToy;
	public ConfiguringToyState m_ConfiguringToyState;
	public static ConnectedToy mConnectedToy;
	public BirthdaySettings m_BirthdaySettings;
	public bool establishedAPConnection;
	private bool mIsReady;
	private TtCreatedToy m_CreatedToy;
	public static bool mAndroidWiFiNetworksReceived;
	private WiFiNetworkComparer mWiFiNetworkComparer = new WiFiNetworkComparer();
	/// <summary>
	/// Indexed by WiFiSetting.id; AddWiFiSetting sets an entry to false for each id it receives.
	/// </summary>
	public static bool[] mWiFiIdAvailable = new bool[mMaxWiFiSettings];

	void Awake()
	{
		// The native library is initialized here, before any Start method runs.
		IxvaRoLibAPI.Initialize();
		m_NetworkTestController = gameObject.AddComponent<NetworkTestController>();
		m_TargetPlatform = TargetPlatform.Android;
	}

	void Start()
	{
		// register all screens by their state
		mScreens = new Dictionary<int, ScreenBase>();
		// Each ScreenState may appear on only one tagged screen, because Dictionary.Add throws on
		// a repeated key.
		GameObject[] screenObjects = GameObject.FindGameObjectsWithTag("Screen");
		for(int i = 0; i < screenObjects.Length; ++i)
		{
			ScreenBase screen = screenObjects[i].GetComponent<ScreenBase>();
			int key = (int)screen.ScreenState;
			mScreens.Add(key, screen);
			// Both positions are set to Right so a registered screen starts off screen;
			// SetInitialScreen centres the first one.
			screen.positionAtZero = ScreenBase.Position.Right;
			screen.positionAtOne = ScreenBase.Position.Right;
		}

		// modal dialog
		GameObject modalPanel = GameObject.Find("ModalPanel");
		if(null != modalPanel)
		{
			RectTransform rect = modalPanel.GetComponent<RectTransform>();
			rect.anchoredPosition = Vector2.zero;
			m_ModalDialog = modalPanel.GetComponent<ModalDialog>();
			if(null != m_ModalDialog)
			{
				m_ModalDialog.gameObject.SetActive(false);
			}
		}

		// two button modal dialog
		GameObject modalPanel2 = GameObject.Find("ModalPanel2");
		if(null != modalPanel2)
		{
			RectTransform rect = modalPanel2.GetComponent<RectTransform>();
			rect.anchoredPosition = Vector2.zero;
			m_ModalDialog2 = modalPanel2.GetComponent<ModalDialog2>();
			if(null != m_ModalDialog2)
			{
				m_ModalDialog2.gameObject.SetActive(false);
			}
		}

		// modal menu
		GameObject modalMenu = GameObject.Find("ModalMenu");
		if(null != modalMenu)
		{
			RectTransform rect = modalMenu.GetComponent<RectTransform>();
			rect.anchoredPosition = Vector2.zero;
			m_ModalMenu = modalMenu.GetComponent<ModalMenu>();
			if(null != m_ModalMenu)
			{
				m_ModalMenu.gameObject.SetActive(false);
			}
		}

		// network error overlay
		GameObject networkError = GameObject.Find("NetworkConnectionError");
		if(null != networkError)
		{
			RectTransform rect = networkError.GetComponent<RectTransform>();
			rect.anchoredPosition = Vector2.zero;
			m_NetworkErrorOverlay = networkError.GetComponent<ScreenNetworkConnectionError>();
			if(null != m_NetworkErrorOverlay)
			{
				// Unlike the other overlays, the network error overlay stays active.
				m_NetworkErrorOverlay.gameObject.SetActive(true);
			}
		}

		// progress indicator
		GameObject progress = GameObject.Find("ProgressIndicator");
		if(null != progress)
		{
			m_ProgressIndicator = progress.GetComponent<ProgressIndicator>();
			if(null != m_ProgressIndicator)
			{
				m_ProgressIndicator.gameObject.SetActive(false);
			}
		}

		m_Animator = gameObject.GetComponent<Animator>();
		mNetworks = new List<WiFiNetwork>();
		mWiFiSettings = new List<WiFiSetting>();
		mToys = new List<Toy>();
		mNetworksAndroid = new List<WiFiNetwork>();
		m_ConfiguringToyState = ConfiguringToyState.NotConfiguringAToy;
	}

	void Update()
	{
		// This runs once, on the first frame. In Unity every Start of an object loaded with the
		// scene runs before any Update, so the screens are already registered here.
		if(!mIsReady)
		{
			mIsReady = true;
			foreach(ScreenBase screen in mScreens.Values)
			{
				screen.gameObject.SetActive(false);
			}
			SetInitialScreen(ScreenState.Splash);
		}
	}

	public void PlayVideo()
	{
		if(TargetPlatform.IOS == m_TargetPlatform)
		{
			Handheld.PlayFullScreenMovie("Movie-iOS-rotated.mp4", Color.black, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.AspectFill);
		}
		else
		{
			Handheld.PlayFullScreenMovie("Movie-Android-rotated.mp4", Color.black, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.AspectFill);
		}
	}

	public void PlayVideo(ModalDialog.buttonClickDelegate DialogButton)
	{
		// For example, 120 dpi gives 0.75, which is below the baseline, so the dialog is shown.
		// Unity reports a dpi of 0 when it can't read it, and that also leads to the dialog.
		float density = Screen.dpi / ANDROID_BASE_DPI;
		if(density >= ANDROID_BASELINE_DENSITY)
		{
			PlayVideo();
		}
		else
		{
			DisplayDialog("Unable to Play Video", "Unfortunately, we can't play a movie on this device, but you can still set up your Hello Ralvovik™", "OK", DialogButton);
		}
	}

	public void EnableNetworkChecking()
	{
		if(m_NetworkErrorOverlay)
		{
			m_NetworkErrorOverlay.EnableNetworkChecking();
		}
	}

	public void DisableNetworkChecking()
	{
		if(m_NetworkErrorOverlay)
		{
			m_NetworkErrorOverlay.DisableNetworkChecking();
		}
	}

	public void EstablishedAPConnection(string unused)
	{
		establishedAPConnection = true;
	}

	/// <summary>
	/// Shows a screen centred with no animation. It clears the previous state and turns the
	/// Animator off, so m_AnimationParameter stays at 0.
	/// </summary>
	private void SetInitialScreen(ScreenState screenState)
	{
		ScreenBase screen;
		mScreens.TryGetValue((int)screenState, out screen);
		screen.positionAtZero = ScreenBase.Position.Center;
		screen.positionAtOne = ScreenBase.Position.Center;
		screen.gameObject.SetActive(true);
		screen.OnEnterScreenState();
		IxvaRoLibAPI.SendScreenEnterStatistic(screenState.ToString());
		m_PreviousScreenState = ScreenState.Unknown;
		m_CurrentScreenState = screenState;
		m_Animator.enabled = false;
		m_AnimationParameter = 0.0f;
	}

	/// <summary>
	/// Returns without changing anything if either state has no registered screen. Normal mode
	/// moves the old screen out to the left and brings the new one in from the right; Reverse mode
	/// does the opposite.
	/// </summary>
	public void TransitionScreenStates(ScreenState stateFrom, ScreenState stateTo, TransitionMode transitionMode = TransitionMode.Normal)
	{
		ScreenBase screenFrom;
		mScreens.TryGetValue((int)stateFrom, out screenFrom);
		ScreenBase screenTo;
		mScreens.TryGetValue((int)stateTo, out screenTo);
		if(null == screenTo)
		{
			return;
		}
		if(null == screenFrom)
		{
			return;
		}

		// hide the progress indicator
		m_ProgressIndicator.m_Text.text = string.Empty;
		m_ProgressIndicator.gameObject.SetActive(false);

		// Both screens must be active during the transition because both are animated.
		screenFrom.gameObject.SetActive(true);
		screenTo.gameObject.SetActive(true);

		screenFrom.OnExitScreenState();
		if(TransitionMode.Normal == transitionMode)
		{
			screenFrom.DismissLeft();
		}
		else
		{
			screenFrom.DismissRight();
		}

		// The state fields are updated before screenTo.OnEnterScreenState, so code run from that
		// call sees the new current state.
		m_PreviousScreenState = stateFrom;
		m_CurrentScreenState = stateTo;

		if(TransitionMode.Normal == transitionMode)
		{
			screenTo.ShowFromRight();
		}
		else
		{
			screenTo.ShowFromLeft();
		}
		screenTo.OnEnterScreenState();
		IxvaRoLibAPI.SendScreenEnterStatistic(stateTo.ToString());

		m_Animator.enabled = true;
		m_AnimationParameter = 0.0f;
		// The transition clip restarts from time 0 on the default layer.
		m_Animator.Play("ScreenTransition1", -1, 0.0f);
	}

	/// <summary>
	/// The dialog keeps the delegate and calls it when its button is pressed. SetAsLastSibling
	/// draws the panel on top of the other UI under the same parent.
	/// </summary>
	public void DisplayDialog(string title, string message, string buttonText, ModalDialog.buttonClickDelegate DialogButton)
	{
		IxvaRoLibAPI.SendDisplayDialogStatistic(m_CurrentScreenState.ToString(), title);
		m_ModalDialog.m_Title.text = title;
		m_ModalDialog.m_MessageText.text = message;
		m_ModalDialog.m_ButtonText.text = buttonText;
		m_ModalDialog.m_ButtonClickDelegate = DialogButton;
		m_ModalDialog.gameObject.SetActive(true);
		m_ModalDialog.gameObject.transform.SetAsLastSibling();
	}

	/// <summary>
	/// In ButtonSignOut, button 0 is Cancel and button 1 confirms the sign-out.
	/// </summary>
	public void DisplayTwoButtonDialog(string title, string message, string buttonText0, string buttonText1, ModalDialog2.buttonClickDelegate DialogButton0, ModalDialog2.buttonClickDelegate DialogButton1)
	{
		IxvaRoLibAPI.SendDisplayDialogStatistic(m_CurrentScreenState.ToString(), title);
		m_ModalDialog2.m_Title.text = title;
		m_ModalDialog2.m_MessageText.text = message;
		m_ModalDialog2.m_ButtonText0.text = buttonText0;
		m_ModalDialog2.m_ButtonText1.text = buttonText1;
		m_ModalDialog2.m_ButtonClickDelegate0 = DialogButton0;
		m_ModalDialog2.m_ButtonClickDelegate1 = DialogButton1;
		m_ModalDialog2.gameObject.SetActive(true);
		m_ModalDialog2.gameObject.transform.SetAsLastSibling();
	}

	/// <summary>
	/// The account settings and sign-out entries appear only when showAccount is true.
	/// </summary>
	public void DisplayMenu(bool showAccount = false)
	{
		m_ModalMenu.m_ButtonAccountSettings.SetActive(showAccount);
		m_ModalMenu.m_ButtonSignOut.SetActive(showAccount);
		m_ModalMenu.gameObject.SetActive(true);
		m_ModalMenu.gameObject.transform.SetAsLastSibling();
	}

	public void ButtonPrivacyPolicy()
	{
		m_ModalMenu.Clear();
		TransitionScreenStates(m_CurrentScreenState, ScreenState.PrivacyPolicy, TransitionMode.Normal);
	}

	public void ButtonTermsOfUse()
	{
		m_ModalMenu.Clear();
		TransitionScreenStates(m_CurrentScreenState, ScreenState.TermsOfUse, TransitionMode.Normal);
	}

	public void ButtonAccountSettings()
	{
		m_ModalMenu.Clear();
		Application.OpenURL("https://www.account-portal.example/account/settings/");
	}

	private void DialogButtonCancel()
	{
		m_ModalDialog2.Clear();
	}

	/// <summary>
	/// Logging out also clears the toy list so the next account starts with no toys, then returns
	/// to Welcome.
	/// </summary>
	private void DialogButtonLogout()
	{
		m_ModalDialog2.Clear();
		IxvaRoLibAPI.Logout();
		mToys.Clear();
		TransitionScreenStates(m_CurrentScreenState, ScreenState.Welcome, TransitionMode.Normal);
	}

	public void ButtonSignOut()
	{
		m_ModalMenu.Clear();
		DisplayTwoButtonDialog("Sign Out", "Are you sure? You'll need to sign in again to manage Hello Ralvovik™.", "Cancel", "Sign Out", DialogButtonCancel, DialogButtonLogout);
	}

	private void DialogDismissed()
	{
		m_ModalDialog.Clear();
	}

	public void ButtonPlayVideo()
	{
		m_ModalMenu.Clear();
		PlayVideo(DialogDismissed);
	}

	/// <summary>
	/// Outside code can only read the struct. The methods below change its fields in place through
	/// m_CreatedToy.
	/// </summary>
	public TtCreatedToy CreatedToy
	{
		get
		{
			return m_CreatedToy;
		}
		private set
		{
			m_CreatedToy = value;
		}
	}

	/// <summary>
	/// The StringBuilders are buffers of the library's maximum string length for native code to
	/// fill. On success the toy is recorded as created but not yet verified, and its id also goes
	/// to mCurrentToy.
	/// </summary>
	public bool AccountCreateToy()
	{
		StringBuilder toyId = new StringBuilder(IxvaRoLibAPI.GetMaxStringLength());
		StringBuilder toyName = new StringBuilder(IxvaRoLibAPI.GetMaxStringLength());
		bool success = IxvaRoLibAPI.AccountCreateToy(toyId, toyName);
		if(success)
		{
			m_CreatedToy.m_Created = true;
			m_CreatedToy.m_Verified = false;
			m_CreatedToy.m_Id = toyId.ToString();
			mCurrentToy.id = m_CreatedToy.m_Id;
		}
		return success;
	}

	/// <summary>
	/// Marks the created toy as verified. ResolveCreatedToy then resets the record instead of
	/// removing the toy from the account.
	/// </summary>
	public bool SetAccountInformationOnToy(string toyID)
	{
		bool success = IxvaRoLibAPI.SetAccountInformationOnToy(toyID);
		if(success)
		{
			m_CreatedToy.m_Verified = true;
			m_CreatedToy.m_Id = null;
		}
		return success;
	}

	/// <summary>
	/// Returns false and changes nothing when there is no connectivity. A verified toy only has its
	/// record reset. An unverified toy is removed from the account, and its record is kept if the
	/// removal fails so a later call can retry. With no created toy it returns true.
	/// </summary>
	public bool ResolveCreatedToy()
	{
		bool success = true;
		if(!m_NetworkTestController.hasConnectivity())
		{
			return false;
		}
		if(m_CreatedToy.m_Created)
		{
			if(m_CreatedToy.m_Verified)
			{
				m_CreatedToy.m_Id = string.Empty;
				m_CreatedToy.m_Created = false;
				m_CreatedToy.m_Verified = false;
			}
			else
			{
				// remove the toy that was never verified
				success = IxvaRoLibAPI.AccountRemoveToy(m_CreatedToy.m_Id);
				if(success)
				{
					m_CreatedToy.m_Id = string.Empty;
					m_CreatedToy.m_Created = false;
					m_CreatedToy.m_Verified = false;
				}
			}
		}
		return success;
	}

	public void ClearAndroidWifiNetworks()
	{
		mNetworksAndroid.Clear();
	}

	/// <summary>
	/// Despite the name this only filters, keeping networks whose SSID contains "Ralvovik"; the
	/// order is unchanged.
	/// </summary>
	public void SortAndroidWifiNetworks()
	{
		// keep only the toy networks
		List<WiFiNetwork> toyNetworks = new List<WiFiNetwork>();
		for(int i = 0; i < mNetworksAndroid.Count; ++i)
		{
			string ssid = mNetworksAndroid[i].ssid;
			// For example, a network named "Ralvovik-1A" is kept and "HomeNet" is dropped.
			if(ssid.Contains("Ralvovik"))
			{
				toyNetworks.Add(mNetworksAndroid[i]);
			}
		}
		mNetworksAndroid = toyNetworks;
	}

	/// <summary>
	/// For example, entries "Home" at -70 and "Home" at -50 become one "Home" at -50. The list is
	/// then ordered strongest first, so -50 comes before -80.
	/// </summary>
	public void SortWifiNetworks()
	{
		// remove duplicate ssids, keeping the strongest signal
		Dictionary<string, WiFiNetwork> unique = new Dictionary<string, WiFiNetwork>();
		for(int i = 0; i < mNetworks.Count; ++i)
		{
			WiFiNetwork existing;
			bool found = unique.TryGetValue(mNetworks[i].ssid, out existing);
			if(found)
			{
				if(existing.rssi < mNetworks[i].rssi)
				{
					unique.Remove(existing.ssid);
					unique.Add(mNetworks[i].ssid, mNetworks[i]);
				}
			}
			else
			{
				unique.Add(mNetworks[i].ssid, mNetworks[i]);
			}
		}

		mNetworks.Clear();
		foreach(KeyValuePair<string, WiFiNetwork> pair in unique)
		{
			mNetworks.Add(pair.Value);
		}

		// strongest signal first
		mWiFiNetworkComparer.mSortAscending = false;
		mNetworks.Sort(mWiFiNetworkComparer);
	}

	/// <summary>
	/// Marked with MonoPInvokeCallback and made static so native code can call it under
	/// ahead-of-time compilation. The obj context is not read, so results go to the static list.
	/// </summary>
	[MonoPInvokeCallback(typeof(IxvaRoLibAPI.AddToyCallback))]
	private static void AddToy(IntPtr obj, string id, string nickname)
	{
		Toy toy = new Toy();
		toy.id = id;
		toy.nickname = nickname;
		toy.isConfigured = true;
		mToys.Add(toy);
	}

	public bool RefreshToys()
	{
		// The handle is passed to native code as the callback context; it is freed once the call
		// has made its callbacks.
		GCHandle handle = GCHandle.Alloc(this);
		IntPtr pointer = (IntPtr)handle;
		IxvaRoLibAPI.UpdateToyList(pointer, new IxvaRoLibAPI.AddToyCallback(AddToy));
		handle.Free();
		return true;
	}

	[MonoPInvokeCallback(typeof(IxvaRoLibAPI.AddNetworkCallback))]
	private static void AddWiFiNetwork(IntPtr obj, string ssid, string security, int rssi)
	{
		WiFiNetwork network = new WiFiNetwork();
		network.ssid = ssid;
		network.security = security;
		network.rssi = rssi;
		mNetworks.Add(network);
	}

	/// <summary>
	/// The list is cleared first so it holds only the networks reported by this call.
	/// </summary>
	public bool RefreshWiFiNetworksFromToy()
	{
		mNetworks.Clear();
		GCHandle handle = GCHandle.Alloc(this);
		IntPtr pointer = (IntPtr)handle;
		bool success = IxvaRoLibAPI.SendNetworksWhenConnected(pointer, new IxvaRoLibAPI.AddNetworkCallback(AddWiFiNetwork));
		handle.Free();
		return success;
	}

	public bool ValidateEmail(string email)
	{
		string pattern = ".+@.+\\..+";
		Regex regex = new Regex(pattern);
		return regex.IsMatch(email);
	}

	public void GetAPListAndroid()
	{
		// Cleared here and set again by AddToyWiFiNetworkAndroidCompleted, so callers can poll the
		// flag to know when the list is complete.
		mAndroidWiFiNetworksReceived = false;
		IxvaRoLibAPI.GetAPListAndroid();
	}

	/// <summary>
	/// Only the SSID arrives in msg, so security and rssi get fixed values.
	/// </summary>
	public void AddToyWiFiNetworkAndroid(string msg)
	{
		WiFiNetwork network = new WiFiNetwork();
		network.ssid = msg;
		network.security = "dont care";
		network.rssi = 0;
		mNetworksAndroid.Add(network);
	}

	public void AddToyWiFiNetworkAndroidCompleted(string msg)
	{
		mAndroidWiFiNetworksReceived = true;
	}

	[MonoPInvokeCallback(typeof(IxvaRoLibAPI.AddWiFiSettingsCallback))]
	private static void AddWiFiSetting(IntPtr obj, string ssid, string password, uint id)
	{
		WiFiSetting setting = new WiFiSetting();
		setting.id = id;
		setting.ssid = ssid;
		setting.password = password;
		mWiFiSettings.Add(setting);
		// An id of 4 or more throws IndexOutOfRangeException.
		mWiFiIdAvailable[id] = false;
	}

	public bool RefreshWiFiSettings()
	{
		mWiFiSettings.Clear();
		GCHandle handle = GCHandle.Alloc(this);
		IntPtr pointer = (IntPtr)handle;
		bool success = IxvaRoLibAPI.SendWiFiSettingsWhenConnected(pointer, new IxvaRoLibAPI.AddWiFiSettingsCallback(AddWiFiSetting));
		handle.Free();
		return success;
	}

	/// <summary>
	/// Subtracts the rssi values and negates the result for descending order. For example, x=-40
	/// and y=-70 give 30, and -30 when descending, so -40 sorts first.
	/// </summary>
	private class WiFiNetworkComparer : IComparer<WiFiNetwork>
	{
		public bool mSortAscending;

		public int Compare(WiFiNetwork x, WiFiNetwork y)
		{
			int result = x.rssi - y.rssi;
			if(!mSortAscending)
			{
				result = -result;
			}
			return result;
		}
	}

	public struct WiFiNetwork
	{
		public string ssid;
		public string security;
		public int rssi;

		public WiFiNetwork(string ssidIn, string securityIn, int rssiIn)
		{
			ssid = ssidIn;
			security = securityIn;
			rssi = rssiIn;
		}
	}

	public struct WiFiSetting : IEquatable<WiFiSetting>
	{
		public uint id;
		public string ssid;
		public string password;

		public WiFiSetting(uint idIn, string ssidIn, string passwordIn)
		{
			id = idIn;
			ssid = ssidIn;
			password = passwordIn;
		}

		/// <summary>
		/// Only id is compared, so List methods such as Contains and Remove treat settings with the
		/// same id as equal.
		/// </summary>
		public bool Equals(WiFiSetting other)
		{
			return id == other.id;
		}
	}

	public struct BirthdaySettings
	{
		public string m_Day;
		public string m_Month;
		public bool m_TalkAboutBirthday;
	}

	public enum ConfiguringToyState
	{
		Unknown = 0,
		NotConfiguringAToy = 1,
		ConfiguringNewToy = 2,
		ConfiguringExistingToy = 3
	}

	public struct ConnectedToy
	{
		public string id;
		public string accountID;
	}

	public enum ScreenState
	{
		Unknown = 0,
		IntroVideo = 1,
		VideoPlayer = 2,
		Welcome = 3,
		Login = 4,
		NewUser = 5,
		PrivacyPolicy = 6,
		TermsOfUse = 7,
		Highlights = 8,
		CheckEmailAwaitConsent = 9,
		IllustrateAPMode = 10,
		ManageToys = 11,
		ConnectToToyIOS = 12,
		AndroidDetectingToys = 13,
		AndroidChooseFromMultipleToys = 14,
		WiFiNetworkSetup = 15,
		ConfigureWiFi = 16,
		ConfigureWiFiPassword = 17,
		ConfigurationComplete = 18,
		EditToy = 19,
		ConversationSettings = 20,
		SetBirthday = 21,
		FactorySetDoll = 22,
		Splash = 23
	}

	public enum TargetPlatform
	{
		IOS = 0,
		Android = 1
	}

	public struct Toy
	{
		public string id;
		public string nickname;
		public bool isConfigured;
	}

	public enum TransitionMode
	{
		Normal = 0,
		Reverse = 1
	}

	public struct TtCreatedToy
	{
		public string m_Id;
		public bool m_Created;
		public bool m_Verified;
	}
}
