/*
 * Lists the account's toys as buttons and starts either adding a new toy or reconfiguring WiFi.
 * Entering the screen clears the list, shows the progress indicator and starts
 * TaskResolveCreatedToy. Update then polls flags set by that work and by TaskCheckForToys, moving
 * from ResolvingCreatedToy to WaitingForToyListUpdate to Idle and rebuilding the buttons from
 * MasterController.mToys. Adding a toy runs TaskCreateNewToy the same way, with Update acting on
 * m_CreateNewToyOK. While hasConnectivity is false, Update advances none of the waiting states,
 * but flags set meanwhile are picked up once connectivity returns.
 */
using UnityEngine;
using System.Threading;
using System.Collections.Generic;

public class ScreenManageToys : ScreenConfiguresToys {
	public GameObject buttonToyPrefab;
	public GameObject m_AvailableBarbies;
	public GameObject m_NoAvailableBarbies;
	public GameObject m_AvailableBarbiesText;
	public Transform contentPanel;

	private List<GameObject> mButtonList;

	private Thread m_ThreadCreateNewToy;
	/// <summary>
	/// Written by TaskCreateNewToy, which runs through Loom.StartSingleThread, and read by Update
	/// to decide when to leave for ConversationSettings.
	/// </summary>
	private bool m_CreateNewToyOK;
	private uint m_CreateNewToyCounter = 0;
	private uint m_CreateNewToyMaxTry = 3;

	protected override void Awake() {
		base.Awake ();
		
		mScreenState = MasterController.ScreenState.ManageToys;
	}

	override
	protected void Start() {
		base.Start ();
		
		// ClearAllToyButtons and UpdateToyButtons both use this list, so it has to exist before
		// the screen is first entered.
		mButtonList = new List<GameObject> ();
	}

	protected override void Update() {
		base.Update ();
		
		
		switch (mScreenSubState) {
		case ScreenSubState.Unknown:
			break;
		case ScreenSubState.Idle:
			break;
		case ScreenSubState.ResolvingCreatedToy:
			if (!hasConnectivity ()) {
				break;
			}
			
			if (m_ResolveCreatedToyOK) {
				// Appends to the progress text to show the first step finished, then moves on to
				// refreshing the toy list.
				mMasterController.m_ProgressIndicator.m_Text.text += "..";
				
				// Assume that all of this screens toy buttons are outdated if we have to recheck them
				mToyListUpdated = false;
				mScreenSubState = ScreenSubState.WaitingForToyListUpdate;
				
				m_CheckForToysCounter = 0;
				m_ThreadCheckForToys = Loom.StartSingleThread( TaskCheckForToys, System.Threading.ThreadPriority.Normal, true );
			}
			break;
		case ScreenSubState.WaitingForToyListUpdate:
			if (!hasConnectivity ()) {
				break;
			}
			
			if (mToyListUpdated) {
				mMasterController.m_ProgressIndicator.m_Text.text = string.Empty;
				mMasterController.m_ProgressIndicator.gameObject.SetActive (false);

				// Buttons are rebuilt from MasterController.mToys. Then exactly one view is shown:
				// the list and its text when there is at least one toy, or the empty message when
				// there are none.
				UpdateToyButtons ();

				if (MasterController.mToys.Count > 0) {
					m_AvailableBarbies.SetActive(true);
					m_AvailableBarbiesText.SetActive(true);
					m_NoAvailableBarbies.SetActive(false);
				}
				else
				{
					m_AvailableBarbies.SetActive(false);
					m_AvailableBarbiesText.SetActive(false);
					m_NoAvailableBarbies.SetActive(true);
				}

				mScreenSubState = ScreenSubState.Idle;
			}
			break;
		case ScreenSubState.AddNewToy:
			// AddNewToy lasts a single frame: this branch shows the progress indicator, clears the
			// flag and counter, and moves on before starting the task. The state is set before the
			// task starts because the task's loop runs only while the state is
			// WaitingForAccountCreateNewToy.
			mMasterController.m_ProgressIndicator.m_Text.text = "Adding a new doll to this account…";
			mMasterController.m_ProgressIndicator.gameObject.SetActive (true);
			
			m_CreateNewToyOK = false;
			mScreenSubState = ScreenSubState.WaitingForAccountCreateNewToy;
			
			m_CreateNewToyCounter = 0;
			
			m_ThreadCheckForToys = Loom.StartSingleThread( TaskCreateNewToy, System.Threading.ThreadPriority.Normal, true );
			break;
			
		case ScreenSubState.WaitingForAccountCreateNewToy:
			if (!hasConnectivity ()) {
				break;
			}
			
			if (m_CreateNewToyOK) {
				// Network checking is turned off before leaving. The configuring state then tells
				// the next screen that a new toy is being set up.
				mMasterController.m_NetworkErrorOverlay.DisableNetworkChecking();
				mMasterController.m_ConfiguringToyState = MasterController.ConfiguringToyState.ConfiguringNewToy;
				mScreenSubState = ScreenSubState.TransitioningToNextScreen;
				mMasterController.TransitionScreenStates (mScreenState, MasterController.ScreenState.ConversationSettings, MasterController.TransitionMode.Normal);
			}
			break;
			
		case ScreenSubState.TransitioningToNextScreen:
			break;

		default:
			break;
		}
	}
	
	public override void OnEnterScreenState() {
		base.OnEnterScreenState ();

		// Old buttons, the ready flag and the shared mToys list are all reset, so stale toys
		// cannot be shown while the refresh runs.
		ClearAllToyButtons ();
		mToyListUpdated = false;
		MasterController.mToys.Clear ();

		mMasterController.m_ConfiguringToyState = MasterController.ConfiguringToyState.NotConfiguringAToy;
		
		mMasterController.m_ProgressIndicator.m_Text.text = "Updating your list of Barbies…";
		mMasterController.m_ProgressIndicator.gameObject.SetActive (true);
		
		mScreenSubState = ScreenSubState.ResolvingCreatedToy;
		
		m_ResolveCreatedToyOK = false;
		
		m_ThreadResolveCreatedToy = Loom.StartSingleThread( TaskResolveCreatedToy, System.Threading.ThreadPriority.Normal, true );
	}

	private void ClearAllToyButtons() {
		foreach (GameObject button in mButtonList) { 
			// Destroy removes each button at the end of the frame; the list is cleared afterwards
			// so it no longer refers to them.
			Destroy (button);
		}

		mButtonList.Clear();
	}

	private void UpdateToyButtons() {
		ClearAllToyButtons ();

		foreach (MasterController.Toy toy in MasterController.mToys) {
			GameObject button = Instantiate (buttonToyPrefab);
			ButtonToy newButton = button.GetComponent<ButtonToy>();
			newButton.Initialize(toy);
			newButton.selectToy = ButtonToySelected;
			
			// Passing false keeps the prefab's local layout values instead of preserving its world
			// position under the content panel.
			button.transform.SetParent(contentPanel, false);
			
			mButtonList.Add(button);
		}
	}

	private void ButtonToySelected(MasterController.Toy toy) {
		if (mScreenSubState != ScreenSubState.Idle) {
			return;
		}
		
		// The chosen toy's id, nickname and isConfigured are set field by field on
		// MasterController.mCurrentToy for the EditToy screen.
		MasterController.mCurrentToy.id = toy.id;
		MasterController.mCurrentToy.nickname = toy.nickname;
		MasterController.mCurrentToy.isConfigured = toy.isConfigured;
		
		mScreenSubState = ScreenSubState.TransitioningToNextScreen;
		mMasterController.TransitionScreenStates(mScreenState, MasterController.ScreenState.EditToy, MasterController.TransitionMode.Normal);
	}

	public void ButtonAddNewToy() {
		if (mScreenSubState != ScreenSubState.Idle) {
			return;
		}
		
		// Only sets the sub-state; the next Update does the work.
		mScreenSubState = ScreenSubState.AddNewToy;
	}


	private void DialogButtonCancel() {
		mMasterController.m_ModalDialog2.Clear();
	}
	
	private void DialogButtonOK() {
		mMasterController.m_ModalDialog.Clear();
	}

	public void ButtonChangeWiFiSettings() {
		if (mScreenSubState != ScreenSubState.Idle) {
			return;
		}

		// OK on this dialog calls DialogButtonConfigureExistingToy; Cancel only clears the dialog.
		mMasterController.DisplayTwoButtonDialog(
			"Hello Barbie™ Must Be In Connection Mode",
			"Hello Barbie™ must be in Connection Mode to change WiFi settings. The following screen will explain how to activate Connection Mode.",
			"Cancel",
			"OK",
			new ModalDialog2.buttonClickDelegate(DialogButtonCancel),
			new ModalDialog2.buttonClickDelegate(DialogButtonConfigureExistingToy)
		);	
	}

	public void DialogButtonConfigureExistingToy() {
		mMasterController.m_ModalDialog2.Clear();
		
		// Checked again because the sub-state can change while the dialog is open.
		// IllustrateAPMode then shows its Next button, since it is not reached from a connection
		// screen.
		if (mScreenSubState == ScreenSubState.Idle) {
			mMasterController.m_ConfiguringToyState = MasterController.ConfiguringToyState.ConfiguringExistingToy;
			mScreenSubState = ScreenSubState.TransitioningToNextScreen;
			mMasterController.TransitionScreenStates (mScreenState, MasterController.ScreenState.IllustrateAPMode, MasterController.TransitionMode.Normal);
		}
	}

	private void TaskCreateNewToy() {
		
		// Each pass makes one AccountCreateToy call and waits 0.1 s. The loop ends on success,
		// after m_CreateNewToyMaxTry attempts, or once the sub-state leaves
		// WaitingForAccountCreateNewToy. For example, three failed calls leave the counter at 3
		// and end the loop.
		while ( !m_CreateNewToyOK && (mScreenSubState == ScreenSubState.WaitingForAccountCreateNewToy) && (m_CreateNewToyCounter < m_CreateNewToyMaxTry) ) {
			m_CreateNewToyOK = mMasterController.AccountCreateToy();
			m_CreateNewToyCounter ++;
			Loom.WaitForSeconds(0.1f);
		}
		
		// After three failures it returns to Idle and hides the progress indicator on the main
		// thread; success is handled by Update.
		if (!m_CreateNewToyOK && m_CreateNewToyCounter >= m_CreateNewToyMaxTry) {
			Loom.DispatchToMainThread( () => {
				mScreenSubState = ScreenSubState.Idle;
				
				mMasterController.m_ProgressIndicator.m_Text.text = string.Empty;
				mMasterController.m_ProgressIndicator.gameObject.SetActive (false);
			} );
		}
	}

}
