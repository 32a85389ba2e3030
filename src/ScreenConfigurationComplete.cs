using UnityEngine;
using System.Threading;

public class ScreenConfigurationComplete : ScreenConfiguresToys
{
    //-------------------
    // Initialize.
    //-------------------
    protected override void Awake()
    {
        base.Awake();
        mScreenState = MasterController.ScreenState.ConfigurationComplete;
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
                // should never be here
                break;
            case ScreenSubState.Idle:
                break;
            case ScreenSubState.ResolvingCreatedToy:
                //Wait for connectivity then pull the latest account info (so it knows about the toy we just registered)
                if (hasConnectivity() == false)
                {
                    break;
                }
                if (m_ResolveCreatedToyOK == true)
                {
                    mMasterController.m_ProgressIndicator.m_Text.text += "..";
                    // Flag is cleared before the toy-list worker starts so an earlier result
                    // cannot end the wait early.
                    mToyListUpdated = false;
                    mScreenSubState = ScreenSubState.WaitingForToyListUpdate;
                    m_CheckForToysCounter = 0;
                    m_ThreadCheckForToys =
                        Loom.StartSingleThread(TaskCheckForToys,
                        System.Threading.ThreadPriority.Normal, true);
                }
                break;
            case ScreenSubState.WaitingForToyListUpdate:
                if (hasConnectivity() == false)
                {
                    break;
                }
                if (mToyListUpdated == true)
                {
                    //Go back!
                    mScreenSubState = ScreenSubState.Idle;
                    // Once the refreshed list includes the new toy, the next pass of the connect
                    // screen takes the existing-toy branch and goes on to read WiFi settings.
                    mMasterController.m_ConfiguringToyState =
                        MasterController.ConfiguringToyState.ConfiguringExistingToy;
                    if (mMasterController.m_TargetPlatform ==
                        MasterController.TargetPlatform.IOS)
                    {
                        //If we're coming back from the ManageToys screen, transitioning will reconfigure
                        //the connected toy based on its toy id as we go back to ConnectedToToyIOS. Better
                        //than using the unreliable disconnect notification to pop back.
                        mMasterController.TransitionScreenStates(this.mScreenState,
                            MasterController.ScreenState.ConnectToToyIOS,
                            MasterController.TransitionMode.Normal);
                    }
                    else
                    {
                        mMasterController.TransitionScreenStates(this.mScreenState,
                            MasterController.ScreenState.AndroidDetectingToys,
                            MasterController.TransitionMode.Normal);
                    }
                }
                break;
            case ScreenSubState.TransitioningToNextScreen:
                break;
        }
    }

    //-------------------
    // Called when we transition to this state.
    //-------------------
    public override void OnEnterScreenState()
    {
        // Overrides without calling base, unlike the other screens' OnEnterScreenState.
        mScreenSubState = ScreenSubState.Idle;
    }

    //-------------------
    // Button to support page.
    //-------------------
    public void ButtonSupportPage()
    {
        Application.OpenURL("https://support.vendor.example");
    }

    //-------------------
    // Back to manage screen
    //-------------------
    public void ButtonBarbieConnected()
    {
        if (mScreenSubState != ScreenSubState.Idle)
            return;
        mScreenSubState = ScreenSubState.TransitioningToNextScreen;
        //Transitions back to Manage Toys. 
        mMasterController.TransitionScreenStates(mScreenState,
            MasterController.ScreenState.ManageToys,
            MasterController.TransitionMode.Normal);
    }

    //-------------------
    // Refresh toy list and go back to the toy connection screen
    //-------------------
    public void ButtonConfigureWiFiAgain()
    {
        // Ignored while a refresh or transition is already running.
        if (mScreenSubState != ScreenSubState.Idle)
            return;
        //Get the latest information about the user's account. This will include the created toy if 
        //everything went well during configuration (if not, we'll tag the toy later)
        mMasterController.m_ProgressIndicator.m_Text.text = "Updating your list of dolls ...";
        mMasterController.m_ProgressIndicator.gameObject.SetActive(true);
        mScreenSubState = ScreenSubState.ResolvingCreatedToy;
        // Reset before the worker starts so Update waits for this run's result.
        m_ResolveCreatedToyOK = false;
        m_ThreadResolveCreatedToy =
            Loom.StartSingleThread(TaskResolveCreatedToy,
            System.Threading.ThreadPriority.Normal, true);
    }

    private void DialogButtonOK()
    {
        mMasterController.m_ModalDialog.Clear();
    }
}
