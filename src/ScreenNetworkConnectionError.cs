/*
 * Shows a network error overlay when connectivity is lost, but only after a grace period. Each
 * frame while checking is on, it adds the frame time to m_Elapsed. It shows the overlay once that
 * sum reaches INITIAL_DELAY and NetworkTestController reports no connectivity, and hides it on
 * every other such frame.
 */
using UnityEngine;


public class ScreenNetworkConnectionError : MonoBehaviour {
	private GameObject m_Overlay;
	private float INITIAL_DELAY = 2f;
	private float m_Elapsed;
	private bool m_checkNetwork = true;
	
	private NetworkTestController mNetworkTestController;

	// Use this for initialization
	void Start () {
		m_Overlay = GameObject.Find ("NetworkErrorOverlay");
		if(m_Overlay != null) {
			m_Overlay.SetActive(false);
		}

		GameObject masterController = GameObject.Find ("MasterController");
		mNetworkTestController = masterController.GetComponent <NetworkTestController> ();
	}
	
	// Update is called once per frame
	void Update () {
		if (m_checkNetwork) {
			m_Elapsed += Time.deltaTime;
			// For example, losing the network right after EnableNetworkChecking shows the overlay
			// only once about 2 seconds of frames have passed.
			if (m_Elapsed >= INITIAL_DELAY && !mNetworkTestController.hasConnectivity ()) {
				DisplayNetworkErrorOverlay();
			}else {
				Clear();
			}
		}
	}
	
	public void DisableNetworkChecking() {
		m_checkNetwork = false;
		Clear();
	}
	
	public void EnableNetworkChecking() {
		m_checkNetwork = true;
		m_Elapsed = 0;
	}
	
	public void Clear() {
		m_Overlay.SetActive(false);
	}
	
	public void DisplayNetworkErrorOverlay() {
		m_Overlay.SetActive(true);
		// Moving this object to the last sibling draws it after its siblings, on top of them.
		this.transform.SetAsLastSibling ();
	}
}
