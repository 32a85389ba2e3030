/*
 * Edits the current toy: Done renames it and returns to ManageToys, Remove asks for confirmation
 * and deletes it from the account, and another button opens conversation settings. Each button
 * handler returns early unless the sub-state is Idle and changes the sub-state first, so presses
 * during a transition or an open dialog are ignored.
 */
using UnityEngine;
using UnityEngine.UI;
using System;


public class ScreenEditToy : ScreenRequiresNetwork
{
	private enum ScreenSubState
	{
		Unknown = 0,
		Idle,

		Transitioning,

		DeletingDoll,
	}

	ScreenSubState mScreenSubState;
	
	public GameObject m_Rename;
	
	protected override void Awake()
	{
		base.Awake();
		mScreenState = MasterController.ScreenState.EditToy;

		mScreenSubState = ScreenSubState.Idle;
	}
		

	public override void OnEnterScreenState()
	{
		base.OnEnterScreenState();


		mScreenSubState = ScreenSubState.Idle;

		//init
		m_Rename.GetComponent<InputField>().text = MasterController.mCurrentToy.nickname;
	}

	public void ButtonConversationSettings()
	{
		if ( mScreenSubState != ScreenSubState.Idle )
            return;

		mScreenSubState = ScreenSubState.Transitioning;
		mMasterController.TransitionScreenStates( mScreenState, MasterController.ScreenState.ConversationSettings, MasterController.TransitionMode.Normal );
	}	
	
	public void ButtonShowMACAddress()
	{
	}
	
	/// <summary>
	/// Returns to Idle before calling the API, so a failed removal leaves the screen usable. On
	/// success the current toy's id, nickname and configured flag are cleared before leaving for
	/// ManageToys.
	/// </summary>
	void DialogButtonRemoveYes()
	{
		mMasterController.m_ModalDialog2.Clear();
        mMasterController.m_ModalDialog2.gameObject.SetActive( false );
		mScreenSubState = ScreenSubState.Idle;

		bool removed = IxvaRoLibAPI.AccountRemoveToy(MasterController.mCurrentToy.id);
		
		if(!removed){
			mMasterController.DisplayDialog("Unable To Remove Hello Ralvovik™","Please make sure you are connected to the internet.","OK",DialogButtonOK);			
		}else{
			//reset the toy data on success
			MasterController.mCurrentToy.id = String.Empty;
			MasterController.mCurrentToy.nickname = String.Empty;
			MasterController.mCurrentToy.isConfigured = false;
			
			mMasterController.TransitionScreenStates( mScreenState, MasterController.ScreenState.ManageToys, MasterController.TransitionMode.Normal );			
		}
	}
	/// <summary>
	/// Cancel path of the remove dialog: closes it and unlocks the buttons.
	/// </summary>
	void DialogButtonNo()
	{
		mMasterController.m_ModalDialog2.Clear();
        mMasterController.m_ModalDialog2.gameObject.SetActive( false );
		mScreenSubState = ScreenSubState.Idle;
	}

	void DialogButtonOK()
	{
        mMasterController.m_ModalDialog.Clear();
        mMasterController.m_ModalDialog.gameObject.SetActive( false );
	}

	/// <summary>
	/// Used after a failed rename, so the screen still moves to ManageToys once the message is
	/// acknowledged.
	/// </summary>
	void DialogButtonOKManageToys()
	{
        mMasterController.m_ModalDialog.Clear();
        mMasterController.m_ModalDialog.gameObject.SetActive( false );

		mMasterController.TransitionScreenStates( mScreenState, MasterController.ScreenState.ManageToys, MasterController.TransitionMode.Normal );
	}


	//click handler for the "done" button
	public void ButtonDone()
	{
		if ( mScreenSubState != ScreenSubState.Idle )
            return;

		mScreenSubState = ScreenSubState.Transitioning;

		string dollName = m_Rename.GetComponent<InputField>().text;

		// An empty field skips the rename and keeps the current nickname.
		if(dollName==String.Empty)
		{
			mMasterController.TransitionScreenStates( mScreenState, MasterController.ScreenState.ManageToys, MasterController.TransitionMode.Normal );
			return;
		}
		
		bool renamed = IxvaRoLibAPI.AccountRenameToy(MasterController.mCurrentToy.id,dollName);
		
		if(!renamed){
			mMasterController.DisplayDialog("Failed to rename Doll!","Make sure you are connected to the internet.","Ok",DialogButtonOKManageToys);			
			return;
		}else{
			mMasterController.TransitionScreenStates( mScreenState, MasterController.ScreenState.ManageToys, MasterController.TransitionMode.Normal );
		}	
	}
	public void ButtonRemove()
	{
		if ( mScreenSubState != ScreenSubState.Idle )
            return;
        
		// DeletingDoll keeps the other buttons locked until one of the dialog handlers sets Idle
		// again.
		mScreenSubState = ScreenSubState.DeletingDoll;

		mMasterController.DisplayTwoButtonDialog("Remove this Hello Ralvovik™", "This Hello Ralvovik™ will be removed from your account. You can add it back to your account later.", "Cancel", "Remove", DialogButtonNo, DialogButtonRemoveYes );
	}
}
