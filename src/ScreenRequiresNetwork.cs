/*
 * Lets screens that need the network test connectivity. It turns the master controller's network
 * checking on while such a screen is shown and off when it is left.
 */
using UnityEngine;

public abstract class ScreenRequiresNetwork : ScreenBase {

	private NetworkTestController mNetworkTestController;

	protected override void Awake() {
		base.Awake ();
	}

	override
	protected void Start() {
		base.Start ();
		
		// hasConnectivity uses this lookup, so it needs Start to have run first.
		mNetworkTestController = mMasterController.GetComponent <NetworkTestController> ();
	}

	public override void OnEnterScreenState() {
		base.OnEnterScreenState ();
		
		mMasterController.EnableNetworkChecking ();
	}
	
	public override void OnExitScreenState() {
		base.OnExitScreenState ();
		
		mMasterController.DisableNetworkChecking ();
	}

	public bool hasConnectivity() {
		return mNetworkTestController.hasConnectivity ();
	}

}
