/*
 * Simulated toy whose constructor builds a random MAC address of six two-digit hex pairs joined by
 * colons. Its access point gets an SSID made of a fixed prefix plus five random characters, and a
 * small random negative signal strength. The toy starts out of AP mode with the id "Unknown" and
 * an empty list of WiFi settings.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class FakeToy {
    
    public string mToyID;
    public string mMacAddress;
    public bool isInAPMode = false;
    public MasterController.WiFiNetwork mWiFiAccessPoint;

    public List<MasterController.WiFiSetting> m_WiFiSettings = new List<MasterController.WiFiSetting>();

    public FakeToy ()
    {
        string possibleChars = "Q1W2E3R4A5S6D7F8Z9X0CVYUIOVBNMJKLODFGH";
        string hexString = "0123456789abcdef";

        System.Random rand = new System.Random ();
        mMacAddress = string.Empty;
        for (int i = 0; i < 5; ++i)
        {
            mMacAddress += hexString [rand.Next (hexString.Length)];
            mMacAddress += hexString [rand.Next (hexString.Length)];
            mMacAddress += ":";
        }
        mMacAddress += hexString [rand.Next (hexString.Length)];
        mMacAddress += hexString [rand.Next (hexString.Length)];

        mWiFiAccessPoint.ssid = "Ralvovik_Test";
        for (int i = 0; i < 5; ++i) {
            mWiFiAccessPoint.ssid += possibleChars [rand.Next (possibleChars.Length)];

        }
        // Next(15) returns 0 to 14, so rssi falls between -14 and 0.
        mWiFiAccessPoint.rssi = -(rand.Next(15));
        mWiFiAccessPoint.security = "NONE";

        isInAPMode = false;
        mToyID = "Unknown";
    }

}
