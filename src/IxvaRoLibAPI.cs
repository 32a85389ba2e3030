/*
 * Declares managed entry points into the native "IxvaRo" library. They cover accounts, the
 * account's toys, per-toy conversation settings, screen and dialog statistics, data read from or
 * written to a connected toy, and Android access-point and WiFi-setting control. The class holds
 * no state: callers either pass StringBuilder buffers for native code to fill or pass callback
 * delegates.
 */
using UnityEngine;
using System;
using System.Text;
using System.Runtime.InteropServices;

/// <summary>
/// P/Invoke bindings to the native IxvaRo library. Every call blocks the calling thread, which is
/// why slow toy I/O is run on Loom worker threads.
/// </summary>
public class IxvaRoLibAPI {
	
	/// <summary>
	/// Callers use this value as the capacity of the StringBuilder buffers given to the Get*
	/// functions below, as the WiFi setup screen does before reading the toy's MAC address.
	/// </summary>
	[DllImport ("IxvaRo")]
	public static extern int GetMaxStringLength();

	[DllImport ("IxvaRo")]
	public static extern bool LoginAccount(string accountId, string password);
	
	/// <summary>
	/// With no CharSet given, strings and StringBuilder buffers marshal as ANSI; native code writes
	/// into the builder's buffer, so it must already have enough capacity.
	/// </summary>
	[DllImport ("IxvaRo")]
	public static extern void GetCurrentAccountId(StringBuilder accountId);
	
	[DllImport ("IxvaRo")]
	public static extern bool AccountExists(string accountId);
	
	[DllImport ("IxvaRo")]
	public static extern bool CurrentAccountConsented();
	
	[DllImport ("IxvaRo")]
	public static extern int CreateAccount(string accountId, string password);
	
	[DllImport ("IxvaRo")]
	public static extern void SendConsentRequiredEmail(bool always);
	
	[DllImport ("IxvaRo")]
	public static extern bool AccountHasConfiguredToys();
	
	// account info
	
	[DllImport ("IxvaRo")]
	public static extern bool IsLoggedIn();
	
	[DllImport ("IxvaRo")]
	public static extern void Logout();
	
	
	// other
	[DllImport ("IxvaRo")]
	public static extern void Initialize();
	
	[DllImport ("IxvaRo")]
	public static extern int GetNetworkStatus();


	// account toys

	[DllImport ("IxvaRo")]
	public static extern bool AccountCreateToy(StringBuilder id, StringBuilder nickname);
	
	[DllImport ("IxvaRo")]
	public static extern bool AccountRenameToy(string id, string nickname);
	
	[DllImport ("IxvaRo")]
	public static extern bool AccountRemoveToy(string toyIdToRemove);
	
	/// <summary>
	/// A delegate passed to native code stays alive only while managed code holds a reference to
	/// it, so the caller must keep one for as long as native code may invoke it.
	/// </summary>
	public delegate void AddToyCallback(IntPtr obj, string id, string nickname);
	
	[DllImport ("IxvaRo")]
	public static extern void UpdateToyList(System.IntPtr obj, AddToyCallback cb);
	
	
	// target toy account info
	
	[DllImport ("IxvaRo")]
	public static extern bool SetConversationSettings(string toyID, string conversationSettings);
	
	[DllImport ("IxvaRo")]
	public static extern bool GetConversationSettings(string toyID, StringBuilder conversationSettings);
	
	
	// statistics
	
	[DllImport ("IxvaRo")]
	public static extern void SendScreenEnterStatistic (string screenID);
	
	[DllImport ("IxvaRo")]
	public static extern void SendDisplayDialogStatistic (string screenID, string dialogID);
	
	
	// as the go-between for target toy communication
	
	[DllImport ("IxvaRo")]
	public static extern void GetToyMacAddress(StringBuilder dest);

	[DllImport ("IxvaRo")]
	public static extern void GetToyInfoString(StringBuilder dest);
	
	[DllImport ("IxvaRo")]
	public static extern void GetToyVersionString(StringBuilder dest);

	[DllImport ("IxvaRo")]
	public static extern bool SetAccountInformationOnToy(string toyID);
	
	[DllImport ("IxvaRo")]
	public static extern bool SetAllAccountInformationOnToy(string accountStateUUID, string toyID, string locale);
	
	[DllImport ("IxvaRo")]
	public static extern bool GetAccountInformationOnToy(StringBuilder destAccountID, StringBuilder destToyID);
	
	/// <summary>
	/// Callback types for the two Send*WhenConnected functions below, which use the same
	/// IntPtr-plus-delegate pattern as UpdateToyList.
	/// </summary>
	public delegate void AddNetworkCallback(System.IntPtr obj, string ssid, string security, int rssi);
	public delegate void AddWiFiSettingsCallback(System.IntPtr obj, string ssid, string password, uint id);
	
	[DllImport ("IxvaRo")]
	public static extern bool SendNetworksWhenConnected(System.IntPtr obj, AddNetworkCallback cb);

	[DllImport ("IxvaRo")]
	public static extern bool SendWiFiSettingsWhenConnected(System.IntPtr obj, AddWiFiSettingsCallback cb);
	
	// android
	
	[DllImport ("IxvaRo")]
	public static extern bool GetAPListAndroid();
	
	[DllImport ("IxvaRo")]
	public static extern bool ConnectToAPFromAndroid(string ssid);
	
	[DllImport ("IxvaRo")]
	public static extern bool DisconnectFromToyAndroid();
	
	/// <summary>
	/// The uint id names a WiFi slot; RemoveWifiSetting takes the same id, and the setup screen
	/// drops its local copy only when that call returns true.
	/// </summary>
	[DllImport ("IxvaRo")]
	public static extern bool AddWifiSetting(uint id, string ssid, string password);

	[DllImport ("IxvaRo")]
	public static extern bool RemoveWifiSetting(uint idToRemove);
	
	/// <summary>
	/// The setup screen calls this and then DisconnectFromToyAndroid when leaving network setup,
	/// and it ignores a false result.
	/// </summary>
	[DllImport ("IxvaRo")]
	public static extern bool ExitConfigurationMode();
}
