/*
 * One numbered slot in a list of saved WiFi settings. It shows either as an empty "(tap to
 * configure)" row with an add icon, or as a filled row with the SSID and a remove icon. Initialize
 * picks the look, and ButtonClick uses the same empty flag to call the add delegate or the remove
 * delegate with the stored setting.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonWiFiSetting : MonoBehaviour {

    public delegate void AddWiFiSetting();
    public delegate void RemoveWiFiSetting(MasterController.WiFiSetting setting);

    public MasterController.WiFiSetting m_WiFiSetting;

    public int m_index = 0;

    public Text m_WiFiName;

    public GameObject m_ImageRemove;
    public GameObject m_ImageAddWiFi;

    public AddWiFiSetting addWiFiDelegate;
    public RemoveWiFiSetting removeWiFiDelegate;

    /// <summary>
    /// Set by Initialize; it decides both the row's look and which delegate ButtonClick fires.
    /// </summary>
    private bool m_IsEmpty = true;

    public void Initialize(int index, MasterController.WiFiSetting wiFiSetting, bool isEmpty) {
        m_index = index;
        m_IsEmpty = isEmpty;
        if (m_IsEmpty) {
            m_WiFiSetting = wiFiSetting;

            m_WiFiName.text = index.ToString() + ". " + "(tap to configure)";
            // Half-transparent white marks the slot as unused.
            m_WiFiName.color = new Color(1, 1, 1, .5f);

            m_ImageRemove.SetActive(false);
            m_ImageAddWiFi.SetActive(true);
        } else {
            m_WiFiSetting = wiFiSetting;
            m_WiFiName.text = index.ToString() + ". " + wiFiSetting.ssid;
            m_WiFiName.color = new Color(1, 1, 1, 1);

            m_ImageRemove.SetActive(true);
            m_ImageAddWiFi.SetActive(false);
        }
    }

    public void ButtonClick() {
        if (m_IsEmpty) {
            if (addWiFiDelegate != null)
                addWiFiDelegate();
        } else {
            if (removeWiFiDelegate != null)
                removeWiFiDelegate(m_WiFiSetting);
        }
    }
}
