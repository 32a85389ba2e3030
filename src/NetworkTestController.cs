/*
 * Keeps a connected flag updated each frame from Unity's reachability check and the native network
 * status. hasConnectivity returns the latest value.
 */
using UnityEngine;

public class NetworkTestController : MonoBehaviour 
{
	private enum ENetworkStatus
	{
		NETWORK_STATUS_UNKNOWN					= 0,
		NETWORK_DOWN							= 1,
		NETWORK_MAX_FAILURES_EXCEEDED			= 2,
		NETWORK_UP								= 3
	};

	private bool m_isConnected = false;

	void Update()
	{
		if(Application.internetReachability == NetworkReachability.NotReachable)
		{
			m_isConnected = false;
		}
		else
		{
			// ask the native library for the network status
			ENetworkStatus networkStatus = (ENetworkStatus)IxvaRoLibAPI.GetNetworkStatus();
			// An unknown status or too many failures leaves the previous value unchanged.
			if(ENetworkStatus.NETWORK_DOWN == networkStatus)
			{
				m_isConnected = false;
			}
			else if(ENetworkStatus.NETWORK_UP == networkStatus)
			{
				m_isConnected = true;
			}
		}
	}

	public bool hasConnectivity()
	{
		return m_isConnected;
	}
}
