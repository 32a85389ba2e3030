using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Screen that searches for the toys' WiFi access points on Android and connects to the chosen one.
/// It then reads the toy's account information, adds the toy to the current account if needed,
/// and reads the WiFi settings stored on the toy.
/// </summary>
public class ScreenAndroidDetectToys : ScreenBase 
{
    /// <summary>
    /// Prefab instantiated once per detected toy network; each instance must carry a
    /// ButtonWiFiNetwork component or UpdateWiFiNetworkButtons throws.
    /// </summary>
    public GameObject buttonWiFiNetworkPrefab;
    public Transform contentPanel;
    /// <summary>
    /// Owns every button instantiated for the current scan, so a rescan can destroy them all before
    /// rebuilding the list.
    /// </summary>
    private List<GameObject> mButtonList;

    /// <summary>
    /// GetAPList increments m_SearchAttempts before the check and the check uses &lt;=, so an empty
    /// result allows four scans in all (counts 1, 2, 3 retry; count 4 gives up).
    /// </summary>
    private const int NUM_SEARCH_ATTEMPTS = 3;
    private int m_SearchAttempts;

    /// <summary> Sub-States for this screen. </summary>
    private enum ScreenSubState
    {
        Unknown,
        Idle,
        SearchingForBarbieWiFiAP,
        WaitingForConnectionToToy,
        IdentifyingConnectedToy,
        ConnectedToToy,
        SetInfoOnToy,
        QueryWiFiSettings,
        TransitioningToNextScreen,
        WaitingForWiFiSettings,
        NetworkOrConnectionError
    }
    private ScreenSubState mScreenSubState;

    private float m_TimeSpentWaitingForToy;
    /// <summary>
    /// Seconds of frame time to wait for the AP connection flag before showing the connect error.
    /// </summary>
    private float m_WaitingForToyTimeout = 7.0f; //Account for toy reconnect & query

    private Thread m_ThreadIdentifiedConnectedToy;
    private bool m_IdentifiedConnectedToy;
    private uint m_IdentifiedConnectedToyCounter;
    /// <summary>
    /// The identify, WiFi-settings and set-info workers each stop once their counter reaches its
    /// max; Update watches the same counter to report an error.
    /// </summary>
    private uint m_IdentifiedConnectedToyMaxTry = 10;

    private Thread m_ThreadCheckToyForWiFiSettings;
    private bool m_WiFiSettingsFoundOnConnectedToy;
    private uint m_WiFiSettingsFoundOnConnectedToyCounter;
    private uint m_WiFiSettingsFoundOnConnectedToyMaxTry = 3;

    private Thread m_ThreadSetInfoOnToy;
    private bool m_SetInfoOnToyOK;
    private uint m_SetInfoOnToyCounter;
    private uint m_SetInfoOnToyMaxTry = 3;

    //-------------------
    // Initialize.
    //-------------------
    protected override void Awake()
    {
        base.Awake();
        mScreenState = MasterController.ScreenState.AndroidDetectingToys;
    }

    //-------------------
    // Initialize.
    //-------------------
    protected override void Start()
    {
        base.Start();
        mButtonList = new List<GameObject>();
    }

    private void TryAgainButton()
    {
        mMasterController.m_ModalDialog.Clear();
        mMasterController.m_ModalDialog2.gameObject.SetActive(false);
        mMasterController.TransitionScreenStates(mScreenState,
            MasterController.ScreenState.IllustrateAPMode,
            MasterController.TransitionMode.Normal);
    }

    //-------------------
    // Runs every frame.
    //-------------------
    protected override void Update()
    {
        base.Update();

        switch (mScreenSubState)
        {
            case ScreenSubState.Unknown:
                break;
            case ScreenSubState.Idle:
                break;
            case ScreenSubState.NetworkOrConnectionError:
                mMasterController.m_ProgressIndicator.m_Text.text = string.Empty;
                mMasterController.m_ProgressIndicator.gameObject.SetActive(false);
                // Dialog is raised once; switching to Idle stops it being shown again every frame.
                mMasterController.DisplayDialog("A Network Error Occured",
                    "Unable to connect to Hello Barbie™. Please try again.", "OK", DialogButtonCancel);
                //Remain in Idle state until the button is pressed
                mScreenSubState = ScreenSubState.Idle;
                break;
            case ScreenSubState.SearchingForBarbieWiFiAP:
                if (MasterController.mAndroidWiFiNetworksReceived)
                {
                    bool networksFound = UpdateWiFiNetworkButtons();
                    if (networksFound == false)
                    {
                        //Keep trying for a few seconds before giving up
                        if (m_SearchAttempts <= NUM_SEARCH_ATTEMPTS)
                        {
                            GetAPList();
                        }
                        else
                        {
                            mScreenSubState = ScreenSubState.Idle;
                            mMasterController.m_ProgressIndicator.m_Text.text = string.Empty;
                            mMasterController.m_ProgressIndicator.gameObject.SetActive(false);
                            mMasterController.DisplayTwoButtonDialog("Unable to Detect Hello Barbie™",
                                "Please make sure your Hello Barbie™ is in Connection Mode and try again.", 
                                "Cancel", "Try Again", DialogButtonCancel, TryAgainButton);
                        }
                    }
                    else
                    {
                        mScreenSubState = ScreenSubState.Idle;
                        mMasterController.m_ProgressIndicator.m_Text.text = string.Empty;
                        mMasterController.m_ProgressIndicator.gameObject.SetActive(false);
                    }
                }
                break;
            case ScreenSubState.WaitingForConnectionToToy:
                if (mMasterController.establishedAPConnection)
                {
                    // Worker threads only poll while the sub-state matches their own, so the state
                    // must be set before the thread starts or it exits at once.
                    mMasterController.m_ProgressIndicator.m_Text.text += "..";
                    mScreenSubState = ScreenSubState.IdentifyingConnectedToy;
                    m_IdentifiedConnectedToy = false;
                    m_IdentifiedConnectedToyCounter = 0;
                    m_ThreadIdentifiedConnectedToy =
                        Loom.StartSingleThread(TaskCheckToyForAccountInfo,
                        System.Threading.ThreadPriority.Normal, true);
                }
                else
                {
                    //Keep trying for a little bit (takes time go get into managed WiFi mode)
                    m_TimeSpentWaitingForToy += Time.deltaTime;
                    if (m_TimeSpentWaitingForToy >= m_WaitingForToyTimeout)
                    {
                        mMasterController.DisplayDialog("Network Error!",
                            "Couldn't connect to doll. Try Again",
                            "OK", DialogButtonCancel);
                        mScreenSubState = ScreenSubState.Idle;
                    }
                }
                break;
            case ScreenSubState.IdentifyingConnectedToy:
                if (m_IdentifiedConnectedToy)
                {
                    mMasterController.m_ProgressIndicator.m_Text.text = string.Empty;
                    mMasterController.m_ProgressIndicator.gameObject.SetActive(false);
                    mScreenSubState = ScreenSubState.ConnectedToToy;
                }
                else if (m_IdentifiedConnectedToyCounter >= m_IdentifiedConnectedToyMaxTry)
                {
                    //We weren't able to determine whether the toy was connected
                    mScreenSubState = ScreenSubState.NetworkOrConnectionError;
                }
                break;
            case ScreenSubState.ConnectedToToy:
                //If we're connecting to a new toy for the first time, add it automatically and move on
                if (mMasterController.m_ConfiguringToyState == MasterController.ConfiguringToyState.ConfiguringNewToy)
                {
                    // A non-empty id read from the toy means it already belongs to some account;
                    // an empty id means it is blank and can be added straight away.
                    if (MasterController.mConnectedToy.id.Length > 0)
                    {
                        //We've found a previously fabd toy
                        int toyIndex = -1;
                        for (int ii = 0; ii < MasterController.mToys.Count; ii++)
                        {
                            if (MasterController.mConnectedToy.id.Equals(MasterController.mToys[ii].id, StringComparison.Ordinal))
                            {
                                toyIndex = ii;
                            }
                        }

                        // Only an ordinal id match counts as already in this account; with no
                        // match the user is asked before the toy is reassigned.
                        if (toyIndex == -1)
                        {
                            //If the connected toy isn't in our list of toys, ask if the user wants to add it
                            //We don't want to assume this toy should be added to this account, since it might have been associated with a new account we just created.
                            mMasterController.DisplayTwoButtonDialog("This Hello Barbie™ was Previously Associated with an Account", 
                                "That account may have been yours. By tapping 'add' all future data will be associated with your account.", 
                                "Cancel", "Add", DialogButtonCancel, AddDollToThisAccount);
                            mScreenSubState = ScreenSubState.Idle;
                        }
                        else
                        {
                            mMasterController.DisplayDialog("This Hello Barbie™ is Already in Your Account", string.Empty,
                                "OK", DialogButtonCancel);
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
                    //If we just added a toy (configured Barbie's WiFi settings, etc.), see if our current toy list contains the connected toy.
                    int toyIndex = -1;
                    for (int ii = 0; ii < MasterController.mToys.Count; ii++)
                    {
                        if (MasterController.mConnectedToy.id.Equals(MasterController.mToys[ii].id, StringComparison.Ordinal))
                        {
                            toyIndex = ii;
                        }
                    }

                    if (toyIndex == -1)
                    {
                        //If we haven't added the connected toy, tell the user to add it
                        mMasterController.DisplayDialog("This Hello Barbie™ is Not in Your Account",
                            "Please add this Hello Barbie™ to your account and try again.", "OK", DialogButtonCancel);
                        mScreenSubState = ScreenSubState.Idle;
                    }
                    else
                    {
                        //Otherwise this toy has already been added (or was already in the account)
                        mScreenSubState = ScreenSubState.QueryWiFiSettings;
                    }

                }
                break;
            case ScreenSubState.SetInfoOnToy:
                if (m_SetInfoOnToyOK)
                {
                    mMasterController.m_ProgressIndicator.m_Text.text = string.Empty;
                    mMasterController.m_ProgressIndicator.gameObject.SetActive(false);
                    mScreenSubState = ScreenSubState.QueryWiFiSettings;
                }
                else if (m_SetInfoOnToyCounter >= m_SetInfoOnToyMaxTry)
                {
                    mScreenSubState = ScreenSubState.NetworkOrConnectionError;
                }
                break;
            case ScreenSubState.QueryWiFiSettings:
                mMasterController.m_ProgressIndicator.m_Text.text = "Reading WiFi settings from Barbie ...";
                mScreenSubState = ScreenSubState.WaitingForWiFiSettings;
                MasterController.mWiFiSettings.Clear();
                // Marks all four WiFi slot ids as free before the refresh fills in what the toy
                // reports.
                for (int ii = 0; ii < MasterController.mMaxWiFiSettings; ii++)
                {
                    MasterController.mWiFiIdAvailable[ii] = true;
                }
                m_WiFiSettingsFoundOnConnectedToy = false;
                m_WiFiSettingsFoundOnConnectedToyCounter = 0;
                // Worker polls up to 3 times, 0.1 s apart, and exits as soon as the state leaves
                // WaitingForWiFiSettings.
                m_ThreadCheckToyForWiFiSettings =
                    Loom.StartSingleThread(TaskCheckToyForWiFiSettings,
                    System.Threading.ThreadPriority.Normal, true);
                break;
            case ScreenSubState.WaitingForWiFiSettings:
                if (m_WiFiSettingsFoundOnConnectedToy)
                {
                    mScreenSubState = ScreenSubState.TransitioningToNextScreen;
                    mMasterController.m_ProgressIndicator.m_Text.text = string.Empty;
                    mMasterController.m_ProgressIndicator.gameObject.SetActive(false);
                    // Zero stored networks skips the list screen and goes straight to configuring
                    // WiFi.
                    if (MasterController.mWiFiSettings.Count > 0)
                    {
                        mMasterController.TransitionScreenStates(mScreenState,
                            MasterController.ScreenState.WiFiNetworkSetup,
                            MasterController.TransitionMode.Normal);
                    }
                    else
                    {
                        //Go straight to the phone's WiFi settings if this barbie has nothing stored
                        mMasterController.TransitionScreenStates(mScreenState,
                            MasterController.ScreenState.ConfigureWiFi,
                            MasterController.TransitionMode.Normal);
                    }
                }
                else if (m_WiFiSettingsFoundOnConnectedToyCounter >= m_WiFiSettingsFoundOnConnectedToyMaxTry)
                {
                    //Network or Connection Error
                    mScreenSubState = ScreenSubState.NetworkOrConnectionError;
                }
                break;
            case ScreenSubState.TransitioningToNextScreen:
                break;
            default:
                break;
        }
    }

    //-------------------
    // Called when we transition to this state.
    //-------------------
    public override void OnEnterScreenState()
    {
        base.OnEnterScreenState();
        m_SearchAttempts = 0;
        GetAPList();
    }

    private void GetAPList()
    {
        //We're going to be talking to the barbie's AP so the network checker will fall over   
        mMasterController.m_NetworkErrorOverlay.DisableNetworkChecking();
        m_SearchAttempts++;
        ClearWifiNetworkButtons();
        // Flag is reset before the scan is requested so that stale results from an earlier scan
        // cannot end the wait in Update.
        MasterController.mAndroidWiFiNetworksReceived = false;
        mMasterController.ClearAndroidWifiNetworks(); //Prepare to receive new network data
        mMasterController.m_ProgressIndicator.m_Text.text = "Searching for Barbies…";
        mMasterController.m_ProgressIndicator.gameObject.SetActive(true);
        mMasterController.GetAPListAndroid(); //Get current list of networks
        mScreenSubState = ScreenSubState.SearchingForBarbieWiFiAP;
    }

    /// <summary>
    /// Removes existing wifi button prefabs
    /// </summary>
    private void ClearWifiNetworkButtons()
    {
        foreach (var button in mButtonList)
        {
            UnityEngine.Object.Destroy(button);
        }
        mButtonList.Clear();
    }

    /// <summary>
    /// Adds toy networks to the list, sorted by signal strength.
    /// </summary>
    /// <returns>Returns if any buttons were made (i.e. did we find at least one network)</returns>
    private bool UpdateWiFiNetworkButtons()
    {
        // Rebuilds from scratch on every result so repeated scans never leave duplicate buttons.
        ClearWifiNetworkButtons();
        mMasterController.SortAndroidWifiNetworks(); //sorting by signal strength
        foreach (MasterController.WiFiNetwork network in MasterController.mNetworksAndroid)
        {
            GameObject button = Instantiate(buttonWiFiNetworkPrefab);
            ButtonWiFiNetwork wifiButton = button.GetComponent<ButtonWiFiNetwork>();
            wifiButton.Initialize(network);
            wifiButton.selectWiFiNetworkDelegate = DelegateBarbieChosen;
            button.transform.SetParent(contentPanel, false);
            mButtonList.Add(button);
        }
        return mButtonList.Count > 0;
    }

    public void DelegateBarbieChosen(MasterController.WiFiNetwork network)
    {
        // Selections are ignored while a search or connection is already running.
        if (mScreenSubState != ScreenSubState.Idle)
            return;


        //This network is selected. See if we can connect to it.
        mMasterController.establishedAPConnection = false;
        bool bSuccess = IxvaRoLibAPI.ConnectToAPFromAndroid(network.ssid);

        if (bSuccess)
        {
            //We'll display a progress indicator until  toy broadcasting WiFi network (halyard mode) is discovered
            //gets into Managed WiFi mode. Then we'll show up a modal if no toys are detected in the account
            //upon completion
            mMasterController.m_ProgressIndicator.m_Text.text = "Connecting to Barbie…"; 
            mMasterController.m_ProgressIndicator.gameObject.SetActive(true);
            mScreenSubState = ScreenSubState.WaitingForConnectionToToy;
            m_TimeSpentWaitingForToy = 0.0f;
        }
        else
        {
            mMasterController.DisplayDialog("A Network Error Occured", 
                "Unable to connect to Hello Barbie™. Please try again.", "OK", DialogButtonCancel);
        }
    }

    private void TaskCheckToyForAccountInfo()
    {
        // Exits on success, once the screen leaves this state, or after 10 attempts; the counter
        // is shared with Update, which checks it against the same limit.
        while (m_IdentifiedConnectedToy == false && mScreenSubState == ScreenSubState.IdentifyingConnectedToy && m_IdentifiedConnectedToyCounter < m_IdentifiedConnectedToyMaxTry)
        {
            //First try to see if we're connected to a toy, and grab its toy id
            StringBuilder sbAccountId = new StringBuilder(IxvaRoLibAPI.GetMaxStringLength());
            StringBuilder sbUUID = new StringBuilder(IxvaRoLibAPI.GetMaxStringLength());

            bool identified =
                IxvaRoLibAPI.GetAccountInformationOnToy(sbAccountId, sbUUID);

            if (identified == true)
            {
                //We were able to register the toy, so store the relevant account info
                MasterController.mConnectedToy.id = sbUUID.ToString();
                MasterController.mConnectedToy.accountID = sbAccountId.ToString();
                // After a success the counter still ends at 1 (reset, then incremented), which
                // stays below the max, so Update sees the success flag rather than a timeout.
                m_IdentifiedConnectedToyCounter = 0;
                // Set only once the ids are stored, since Update reads them as soon as it sees the flag.
                m_IdentifiedConnectedToy = true;
            }
            m_IdentifiedConnectedToyCounter++;

            //long polling request, don't need to pound these so often
            Loom.WaitForSeconds(0.1f);
        }
    }

    private void TaskCheckToyForWiFiSettings()
    {
        while (m_WiFiSettingsFoundOnConnectedToy == false && mScreenSubState == ScreenSubState.WaitingForWiFiSettings && m_WiFiSettingsFoundOnConnectedToyCounter < m_WiFiSettingsFoundOnConnectedToyMaxTry)
        {
            m_WiFiSettingsFoundOnConnectedToy =
                mMasterController.RefreshWiFiSettings();
            // Only a failed try counts, so Update can't take a late success for the last failure.
            if (m_WiFiSettingsFoundOnConnectedToy == false)
            {
                m_WiFiSettingsFoundOnConnectedToyCounter++;
            }
            //long polling request, don't need to pound these so often
            Loom.WaitForSeconds(0.1f);
        }
    }

    private void TaskSetInfoOnToy()
    {
        // Each attempt first clears the stored WiFi slots 1 to 3, then writes the account info; at
        // most 3 attempts are made.
        while (m_SetInfoOnToyOK == false && mScreenSubState == ScreenSubState.SetInfoOnToy && m_SetInfoOnToyCounter < m_SetInfoOnToyMaxTry)
        {
            //Clear the WiFi settings stored on the toy before setting the account info
            for (uint ii = 1; ii < MasterController.mMaxWiFiSettings; ii++)
            {
                IxvaRoLibAPI.RemoveWifiSetting(ii);
            }

            //Set the info on the toy
            m_SetInfoOnToyOK = mMasterController.SetAccountInformationOnToy(mMasterController.CreatedToy.m_Id);       
            //If the result is false, loop around again until we time out
            // Only a failed try counts, so Update can't take a late success for the last failure.
            if (m_SetInfoOnToyOK == false)
            {
                m_SetInfoOnToyCounter++;
            }
            //long polling request, don't need to pound these so often
            Loom.WaitForSeconds(0.1f);
        }
    }

   
    /// <summary>
    /// Called when we're done, or when a cancel button is pushed. Stops our AP handling and makes sure we don't 
    /// return to this screen.
    /// </summary>
    public void CancelConfiguration()
    {
        // Leaves configuration mode before disconnecting so the phone can return to its previous
        // network.
        IxvaRoLibAPI.ExitConfigurationMode();
        IxvaRoLibAPI.DisconnectFromToyAndroid(); //Goes back to the previous network
    }

    //-------------------
    // Button to cancel.
    //-------------------
    public void ButtonCancel()
    {
        CancelConfiguration();
        mMasterController.m_ProgressIndicator.m_Text.text = string.Empty;
        mMasterController.m_ProgressIndicator.gameObject.SetActive(false);
        mScreenSubState = ScreenSubState.TransitioningToNextScreen;
        mMasterController.TransitionScreenStates(mScreenState,
            MasterController.ScreenState.ManageToys,
            MasterController.TransitionMode.Reverse);
    }

    public void DialogButtonCancel()
    {
        mMasterController.m_ModalDialog.Clear();
        mMasterController.m_ModalDialog2.Clear();
        CancelConfiguration();
        mMasterController.TransitionScreenStates(mScreenState,
            MasterController.ScreenState.ManageToys,
             MasterController.TransitionMode.Normal);
    }

    //-------------------
    // Button to show toy example.
    //-------------------
    public void ButtonShowMeHow()
    {
        mScreenSubState = ScreenSubState.TransitioningToNextScreen;
        mMasterController.TransitionScreenStates(mScreenState, 
            MasterController.ScreenState.IllustrateAPMode,
            MasterController.TransitionMode.Normal);
    }

    //-------------------
    // Button to confirm AddingDoll
    //-------------------
    private void AddDollToThisAccount()
    {
        mMasterController.m_ModalDialog2.Clear();
        mMasterController.m_ModalDialog2.gameObject.SetActive(false);
        mMasterController.m_ModalDialog.Clear();
        mMasterController.m_ModalDialog.gameObject.SetActive(false);
        mMasterController.m_ProgressIndicator.m_Text.text = "Configuring your Barbie ...";
        mMasterController.m_ProgressIndicator.gameObject.SetActive(true);
        //Try to fab
        mScreenSubState = ScreenSubState.SetInfoOnToy;
        // Flag and counter are reset before the worker starts; otherwise a leftover result would
        // end the loop at once.
        m_SetInfoOnToyOK = false;
        m_SetInfoOnToyCounter = 0;

        m_ThreadSetInfoOnToy =
            Loom.StartSingleThread(TaskSetInfoOnToy,
            System.Threading.ThreadPriority.Normal, true);  
    }

}
