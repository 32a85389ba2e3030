using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base for screens that refresh the account's toy list and resolve a newly created toy on worker
/// threads, polling shared flags.
/// </summary>
public abstract class ScreenConfiguresToys : ScreenRequiresNetwork
{
	// MARK: Private Member Data
	protected ScreenSubState mScreenSubState;
	// The thread retrieving all the toy information
	protected Thread m_ThreadCheckForToys;
	// Telling if the Toys List has been queried
	protected bool mToyListUpdated;
	// number of time the app try to get the Toy list
	protected uint m_CheckForToysCounter;
	// The Thread resolving the just created toy
	protected Thread m_ThreadResolveCreatedToy;
	// Telling if the Created toy is resolved
	protected bool m_ResolveCreatedToyOK;
	// Number maximum of trial for each come
	protected uint m_CheckForToysMaxTry = 5;
	
	// MARK: Threads
	protected void TaskCheckForToys()
	{
		// Gives up after m_CheckForToysMaxTry refreshes (5 by default); the caller tells a failure
		// apart by seeing the counter at the limit.
		while (!mToyListUpdated && (mScreenSubState == ScreenSubState.WaitingForToyListUpdate) && (m_CheckForToysCounter < m_CheckForToysMaxTry))
		{
			mToyListUpdated = mMasterController.RefreshToys();
			m_CheckForToysCounter++;
			Loom.WaitForSeconds(0.1f);
		}
	}
	
	protected void TaskResolveCreatedToy()
	{
		// Has no try limit: retries every second until it succeeds or the sub-state moves away
		// from ResolvingCreatedToy.
		while (!m_ResolveCreatedToyOK)
		{
			if (mScreenSubState != ScreenSubState.ResolvingCreatedToy)
			{
				break;
			}

			m_ResolveCreatedToyOK = mMasterController.ResolveCreatedToy();

			if (m_ResolveCreatedToyOK)
			{
				Loom.WaitForSeconds(0.1f);
			}
			else
			{
				Loom.WaitForSeconds(1.0f);
			}
		}
	}
	
	// MARK: Private Enums
	protected enum ScreenSubState
	{
		Unknown,
		Idle,
		ResolvingCreatedToy,
		WaitingForToyListUpdate,
		AddNewToy,
		WaitingForAccountCreateNewToy,
		TransitioningToNextScreen
	}	
}
