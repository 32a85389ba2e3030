/*
 * Initialize stores a network and shows its SSID; a click hands that stored network to
 * selectWiFiNetworkDelegate, and is ignored when no delegate is assigned.
 */
using UnityEngine;
using UnityEngine.UI;

// A WiFiNetwork button item, assigned to the select -> wifi list page.
public class ButtonWiFiNetwork : MonoBehaviour {

    public delegate void SelectWiFiNetwork(MasterController.WiFiNetwork selectedNetwork);

    /// <summary>
    /// Kept so that a click reports the struct given to Initialize rather than the label text.
    /// </summary>
    private MasterController.WiFiNetwork mWiFiNetwork;

    public Text m_WiFiName;

    public SelectWiFiNetwork selectWiFiNetworkDelegate;

    public void Initialize(MasterController.WiFiNetwork wiFiNetwork) {
        mWiFiNetwork = wiFiNetwork;
        m_WiFiName.text = wiFiNetwork.ssid;
    }

    public void OnButtonSelectClick() {
        if (selectWiFiNetworkDelegate != null)
            selectWiFiNetworkDelegate(mWiFiNetwork);
    }
}
