/*
 * Signs a user in from an e-mail and password form and routes them to the next screen by account
 * status. ButtonLogin validates the input locally, calls LoginAccount and uses its result at once,
 * then picks ManageToys, ConversationSettings or CheckEmailAwaitConsent from the consent and toy
 * checks. The sub-state is WaitingForLogin for the whole attempt. Each failure puts it back to
 * Idle before showing a dialog whose OK handler clears and hides that dialog, while a success
 * leaves it until the next OnEnterScreenState.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;


public class ScreenLogin : ScreenRequiresNetwork {
	private enum ScreenSubState {
		Unknown,
		Idle,
		Transitioning,
		WaitingForLogin
	}
	private ScreenSubState mScreenSubState;

	public GameObject m_AccountId;
	public GameObject m_Password;
	
	protected override void Awake() {
		base.Awake ();
		
		mScreenState = MasterController.ScreenState.Login;
		mScreenSubState = ScreenSubState.Idle;
	}
	
	public override void OnEnterScreenState() {
		base.OnEnterScreenState ();
		mScreenSubState = ScreenSubState.Idle;
	}
	
	public void ButtonLogin() {
		// The connectivity check comes first, so with no network a tap does nothing at all, not
		// even show a dialog.
		if (!hasConnectivity ()) {
			return;
		}

		if (mScreenSubState != ScreenSubState.Idle) {
			return;
		}
		
		// Set before validation so that taps are dropped while LoginAccount runs or a dialog is
		// open; every failure branch below must reset it to Idle.
		mScreenSubState = ScreenSubState.WaitingForLogin;
		
		string account_id = m_AccountId.GetComponent<InputField> ().text;
		string password = m_Password.GetComponent<InputField> ().text;
		
		bool validEmail = mMasterController.ValidateEmail (account_id);
		if (!validEmail) {
			mScreenSubState = ScreenSubState.Idle;
			mMasterController.DisplayDialog (
				"Invalid E-mail Address",
				"Please enter a valid E-Mail address and try again.",
				"OK",
				new ModalDialog.buttonClickDelegate (DialogButtonFailOK)
			);
			
			return;
		}
		
		bool nonEmptyPassword = password.Length > 0;
		if (!nonEmptyPassword) {
			mScreenSubState = ScreenSubState.Idle;
			mMasterController.DisplayDialog (
				"Password is Empty",
				"Please provide a nonempty password.",
				"OK",
				new ModalDialog.buttonClickDelegate (DialogButtonFailOK)
			);
			
			return;
		}
		
		bool bSuccess = IxvaRoLibAPI.LoginAccount (account_id, password);
		if (!bSuccess) {
			mScreenSubState = ScreenSubState.Idle;
			mMasterController.DisplayDialog (
				"Unable To Sign In",
				"Please check your WiFi connection, E-mail address, and password, then try again.",
				"OK",
				new ModalDialog.buttonClickDelegate (DialogButtonFailOK)
			);
		}
		else {
			// Only the password is cleared; the account field keeps its text for the next visit to
			// this screen.
			m_Password.GetComponent<InputField>().text = string.Empty;

			if (IxvaRoLibAPI.CurrentAccountConsented()) {
				if (IxvaRoLibAPI.AccountHasConfiguredToys()) {
					mMasterController.TransitionScreenStates (mScreenState, MasterController.ScreenState.ManageToys, MasterController.TransitionMode.Normal);
					
				} else {
					// With a consented account and no toys, the user goes straight into setting up
					// a new toy. If creation fails, the configuring flag is put back and the user
					// lands on ManageToys instead.
					mMasterController.m_ConfiguringToyState = MasterController.ConfiguringToyState.ConfiguringNewToy;
					bool created = mMasterController.AccountCreateToy();
					
					if (created) {
						mMasterController.TransitionScreenStates (mScreenState, MasterController.ScreenState.ConversationSettings, MasterController.TransitionMode.Normal);
					}else {
						mMasterController.m_ConfiguringToyState = MasterController.ConfiguringToyState.NotConfiguringAToy;
						mMasterController.TransitionScreenStates (mScreenState, MasterController.ScreenState.ManageToys, MasterController.TransitionMode.Normal);
					}	
				}
			} else {
				mMasterController.TransitionScreenStates (mScreenState, MasterController.ScreenState.CheckEmailAwaitConsent, MasterController.TransitionMode.Normal);
			}
		}
	}

	public void ButtonForgotPassword() {

		if (mScreenSubState != ScreenSubState.Idle) {
			return;
		}
		
		Application.OpenURL("https://www.accounts.example/request_reset_password/");
	}

	
	/// <summary>
	/// Returns to Welcome with the Reverse transition without looking at the sub-state.
	/// </summary>
	public void ButtonCanel() {
		mMasterController.TransitionScreenStates (mScreenState, MasterController.ScreenState.Welcome, MasterController.TransitionMode.Reverse);
	}
	
	public void DialogButtonFailOK() {
		mMasterController.m_ModalDialog.Clear();
		mMasterController.m_ModalDialog.gameObject.SetActive(false);
	}
}
