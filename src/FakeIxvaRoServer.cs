/*
 * Plain data holders for a simulated account: its credentials, password and consent flags, and
 * per-toy id, nickname and string-keyed on/off conversation settings. The server component itself
 * has no members.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class FakeAccountToyData {
	public string id;
	public string nickname;
	public Dictionary<string, bool> m_ConversationSettings;
}

[Serializable]
public class FakeAccount {
	public string accountID;
	public string password;
	public bool hasPassword;
	public bool hasConsented;
	public List<FakeAccountToyData> mFakeToys = new List<FakeAccountToyData>();
}

public class FakeIxvaRoServer : MonoBehaviour {
    
}
