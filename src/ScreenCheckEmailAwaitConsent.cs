/*
 * Shows the signed-in account's address, has a consent email sent, and waits for that account to
 * be marked as consented before creating a new toy and moving to the conversation settings screen.
 * Entering the screen starts a background loop that asks every two seconds whether the account has
 * consented and stores the answer in a shared flag. Update reads that flag on the main thread
 * every half second and, once it is set, creates the toy and changes screens. Leaving the screen
 * clears a second flag that ends the loop. The start-over and resend buttons only act while the
 * screen is idle or waiting.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text;
using System.Threading;

public class ScreenCheckEmailAwaitConsent : ScreenRequiresNetwork
{
    public GameObject m_EmailLabel;

    //Sub-States for this screen.
    enum ScreenSubState
    {
        Unknown,
        Idle,
        /// <summary>
        /// The only sub-state in which Update does any work.
        /// </summary>
        WaitingForConsent,
        /// <summary>
        /// Set before a screen change or toy creation so that Update stops reading the flag and the
        /// resend and start-over buttons return early.
        /// </summary>
        Transitioning
    }
    private ScreenSubState mScreenSubState;

    //Timers.
    private float m_Interval;
    private float m_ElapsedTime;

    /// <summary>
    /// Written by the polling thread and read by Update; Update only checks it every m_Interval
    /// seconds.
    /// </summary>
    private bool m_CheckConsentVerified;
    /// <summary>
    /// Cleared by OnExitScreenState to end the polling loop. The loop tests it only at the top, so
    /// it may still finish its current query and two-second wait after the screen is left.
    /// </summary>
    private bool m_ShouldCheckConsent;
    /// <summary>
    /// Holds the current account id, which is shown as the email address both in the label and in
    /// the resend dialog.
    /// </summary>
    private string m_EmailAddress;
    //-------------------
    // Initialize.
    //-------------------
    protected override void Awake()
    {
        base.Awake();
        mScreenState = MasterController.ScreenState.CheckEmailAwaitConsent;
        mScreenSubState = ScreenSubState.Idle;
    }

    //-------------------
    // Initialize.
    //-------------------
    protected override void Start()
    {
        base.Start();
        m_ElapsedTime = 0.0f;
        m_Interval = 0.5f;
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
            case ScreenSubState.WaitingForConsent:
                m_ElapsedTime += Time.deltaTime;
                // With frames of 0.2 s, elapsed goes 0.2, 0.4, 0.6, so the flag is read on the
                // third frame and the timer restarts from zero, dropping the extra 0.1 s.
                if (m_ElapsedTime > m_Interval)
                {
                    m_ElapsedTime = 0.0f;
                    if (m_CheckConsentVerified)
                    {
                        m_CheckConsentVerified = true;
                        mMasterController.m_ProgressIndicator.m_Text.text = string.Empty;
                        mMasterController.m_ProgressIndicator.gameObject.SetActive(false);
                        mScreenSubState = ScreenSubState.Transitioning;
                        //Immediately add the new barbie that the user created as part of this process
                        mMasterController.m_ConfiguringToyState = MasterController.ConfiguringToyState.ConfiguringNewToy;

                        // The sub-state is already Transitioning, so a failed creation is not
                        // retried on later frames; the dialog's OK leads to ManageToys through
                        // DialogButtonCouldntAddBarbie.
                        bool bFabSuccess = mMasterController.AccountCreateToy();
                        if (bFabSuccess)
                        {
                            mMasterController.TransitionScreenStates(mScreenState, MasterController.ScreenState.ConversationSettings,
                                MasterController.TransitionMode.Normal);
                        }
                        else
                        {
                            //If the fab fails, go to the manage toys screen
                            mMasterController.DisplayDialog("A Network Error Occured",
                                "Please make sure you are connected to the internet and try again.",
                                "OK", DialogButtonCouldntAddBarbie);
                            mMasterController.m_ConfiguringToyState = MasterController.ConfiguringToyState.NotConfiguringAToy;
                        }
                    }
                }
                break;
            case ScreenSubState.Idle:
                break;
            case ScreenSubState.Transitioning:
                break;
        }
    }

   
    public override void OnEnterScreenState()
    {
        base.OnEnterScreenState();
        mScreenSubState = ScreenSubState.Idle;
        // If no one is logged in, the screen stays Idle: no email is sent and no polling thread
        // starts.
        if (IxvaRoLibAPI.IsLoggedIn())
        {
            StringBuilder sbAccountId = new StringBuilder(IxvaRoLibAPI.GetMaxStringLength());
            IxvaRoLibAPI.GetCurrentAccountId(sbAccountId);
            m_EmailAddress = sbAccountId.ToString();
            mScreenSubState = ScreenSubState.WaitingForConsent;
            StringBuilder sbEmailText = new StringBuilder("We just sent an email to\n");
            sbEmailText.Append("<color=#ffffffff>");
            sbEmailText.Append(sbAccountId.ToString());
            sbEmailText.Append("</color>");
            sbEmailText.Append("\n");
            sbEmailText.Append("with instructions on how to complete the sign up process.");
            m_EmailLabel.GetComponent<Text>().text = sbEmailText.ToString();
            //Call SendConsentRequiredEmail whenever we get to this state so that an email will get sent.
            IxvaRoLibAPI.SendConsentRequiredEmail(false);
            // Both flags are reset before the thread starts, so a true result left from an earlier
            // visit can't be taken by Update or end the new loop at once.
            m_CheckConsentVerified = false;
            m_ShouldCheckConsent = true;
            Loom.StartSingleThread(TaskCheckConsent, System.Threading.ThreadPriority.Normal, true);
        }
    }

    private void TaskCheckConsent()
    {
        while (m_CheckConsentVerified == false && m_ShouldCheckConsent==true)
        {
            m_CheckConsentVerified = IxvaRoLibAPI.CurrentAccountConsented();
            // After consent is given, the loop sees it on its next query, which comes within about
            // two seconds, and Update acts on it within about another half second.
            Loom.WaitForSeconds(2.0f);
        }
    }

    //-------------------
    // Button to Start Over.
    //-------------------
    public void ButtonStartOver()
    {
        if (mScreenSubState != ScreenSubState.Idle && mScreenSubState != ScreenSubState.WaitingForConsent)
            return;
        mMasterController.DisplayTwoButtonDialog("Starting Over Will Sign You Out of Your Account",
            "You can sign in again using the same account, a different account, or create a new account.",
            "Cancel", "Start Over", DialogButtonCancel, DialogButtonStartOver);
    }

    public void DialogButtonStartOver()
    {
        // Set first so that Update and the guarded buttons ignore input while the logout and
        // transition run.
        mScreenSubState = ScreenSubState.Transitioning;
        mMasterController.m_ModalDialog2.Clear();
        mMasterController.m_ModalDialog2.gameObject.SetActive(false);
        IxvaRoLibAPI.Logout();
        mMasterController.TransitionScreenStates(mScreenState,
            MasterController.ScreenState.NewUser,
            MasterController.TransitionMode.Reverse);
    }

    public void ButtonResend()
    {
        if (mScreenSubState != ScreenSubState.Idle && mScreenSubState != ScreenSubState.WaitingForConsent)
            return;
        IxvaRoLibAPI.SendConsentRequiredEmail(true);
        mMasterController.DisplayDialog("Email Resent", 
            "We resent the confirmation email to "+ m_EmailAddress+".",
            "OK", DialogButtonCancel);
    }

    public void DialogButtonCouldntAddBarbie()
    {
        mMasterController.m_ModalDialog.Clear();
        mMasterController.m_ModalDialog.gameObject.SetActive(false);
        mMasterController.TransitionScreenStates(mScreenState,
           MasterController.ScreenState.ManageToys,
           MasterController.TransitionMode.Normal);
    }

    private void DialogButtonCancel()
    {
        mMasterController.m_ModalDialog.Clear();
        mMasterController.m_ModalDialog.gameObject.SetActive(false);
        mMasterController.m_ModalDialog2.Clear();
        mMasterController.m_ModalDialog2.gameObject.SetActive(false);
        // Closes the resend dialog and the start-over prompt's cancel, and puts the screen back
        // into the waiting sub-state.
        mScreenSubState = ScreenSubState.WaitingForConsent;
    }

    public override void OnExitScreenState()
    {
        base.OnExitScreenState();
        m_ShouldCheckConsent = false;
    }
}
