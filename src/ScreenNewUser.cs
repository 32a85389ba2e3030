/*
 * Creates a new account from an e-mail, password and confirmation form. ButtonCreateAccount runs
 * its checks in a fixed order and stops at the first failure with a dialog. The order is: e-mail
 * format, matching fields, length from 8 to 100, not all digits, not too similar to the e-mail,
 * and not in a common list. Only after every check passes does it enter WaitingForCreateAccount
 * and call CreateAccount, mapping the integer result onto EAccountResponseType. A failure returns
 * to Idle with a dialog, and success clears all three fields and moves to CheckEmailAwaitConsent.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Linq;
using System.Text.RegularExpressions;

public class ScreenNewUser : ScreenRequiresNetwork {
	/// <summary>
	/// Values follow declaration order, so the integer from CreateAccount maps 0 to SUCCESS, 2 to
	/// ERROR_ALREADY_EXISTS and 6 to ERROR_UNKNOWN. Reordering members changes how results are
	/// read.
	/// </summary>
	private enum EAccountResponseType {
		SUCCESS,
		ERROR_NOT_FOUND,
		ERROR_ALREADY_EXISTS,
		ERROR_CONFLICT,
		ERROR_AUTHORIZATION_FAILURE,
		ERROR_OFFLINE,
		ERROR_UNKNOWN
	};

	private enum ScreenSubState {
		Unknown,
		Idle,
		Transitioning,
		WaitingForCreateAccount
	}
	private ScreenSubState mScreenSubState;

	public GameObject m_AccountId;
	public GameObject m_Password;
	public GameObject m_PasswordConfirm;

    private int mMinimumPasswordLength = 8;
    private int mMaximumPasswordLength = 100;
    /// <summary>
    /// A password is rejected when 1 minus the edit distance divided by the longer length is above
    /// this value.
    /// </summary>
    private double mSimilarityThreshold = 0.7;
	
	protected override void Awake() {
		base.Awake ();
		
		mScreenState = MasterController.ScreenState.NewUser;
		mScreenSubState = ScreenSubState.Idle;
	}
	
	public override void OnEnterScreenState() {
		base.OnEnterScreenState ();
		mScreenSubState = ScreenSubState.Idle;
	}
	
	public void ButtonCreateAccount() {
		// The validation checks below do not change the sub-state, so a failed check leaves the
		// screen Idle for a retry.
		if (mScreenSubState != ScreenSubState.Idle) {
			return;
		}
		
		string account_id = m_AccountId.GetComponent<InputField> ().text;
		string password = m_Password.GetComponent<InputField> ().text;
		string password_confirm = m_PasswordConfirm.GetComponent<InputField> ().text;
		
		bool validEmail = mMasterController.ValidateEmail (account_id);
		if (!validEmail) {
			mMasterController.DisplayDialog (
				"Invalid E-mail Address",
				"Please enter a valid E-Mail address and try again.",
				"OK",
				new ModalDialog.buttonClickDelegate (DialogButton)
			);
			
			return;
		}
		
		// Ordinal comparison means the two fields must match character for character, including
		// case.
		bool passwordsMatch = password.Equals (password_confirm, StringComparison.Ordinal);
		if (!passwordsMatch) {
			mMasterController.DisplayDialog (
				"Passwords Must Match",
				"Please re-enter password in both fields.",
				"OK",
				new ModalDialog.buttonClickDelegate (DialogButton)
			);
			
			return;
		}
		
		bool meetsMinimumPasswordLength = password.Length >= mMinimumPasswordLength;
		if (!meetsMinimumPasswordLength) {
			mMasterController.DisplayDialog (
				"Password is Too Short",
				"Password must be at least " + mMinimumPasswordLength + " characters.",
				"OK",
				new ModalDialog.buttonClickDelegate (DialogButton)
			);
			
			return;
		}

        bool meetsMaximumPasswordLength = password.Length <= mMaximumPasswordLength;
        if (!meetsMaximumPasswordLength) {
            mMasterController.DisplayDialog (
                "Password is Too Long",
                "Password can be at most " + mMaximumPasswordLength + " characters.",
                "OK",
                new ModalDialog.buttonClickDelegate (DialogButton)
            );

            return;
        }

        // NumericPasswordValidator returns true when the rule is met, that is, when the password
        // has at least one non-digit.
        bool meetsNonNumericPasswordRule = NumericPasswordValidator(password);
        if (!meetsNonNumericPasswordRule) {
            mMasterController.DisplayDialog (
                "Password Must Be Alphanumeric",
                "Your password cannot be entirely numeric.",
                "OK",
                new ModalDialog.buttonClickDelegate (DialogButton)
            );

            return;
        }

        bool meetsUserAttributeSimilarityRule = PasswordSimilarityValidator(account_id, password);
        if (!meetsUserAttributeSimilarityRule) {
            mMasterController.DisplayDialog (
                "Password Too Similar",
                "Your password cannot be too similar to your E-mail address.",
                "OK",
                new ModalDialog.buttonClickDelegate (DialogButton)
            );

            return;
        }

        bool meetsCommonPasswordRule = CommonPasswordValidator(password);
        if (!meetsCommonPasswordRule) {
            mMasterController.DisplayDialog (
                "Password Too Common",
                "Your password cannot be a commonly used password.",
                "OK",
                new ModalDialog.buttonClickDelegate (DialogButton)
            );

            return;
        }
		
		mScreenSubState = ScreenSubState.WaitingForCreateAccount;
		// The result is used right away, so the sub-state is WaitingForCreateAccount only for the
		// duration of this call.
		EAccountResponseType result = (EAccountResponseType)IxvaRoLibAPI.CreateAccount (account_id, password);
		if (result == EAccountResponseType.ERROR_ALREADY_EXISTS) {
			mScreenSubState = ScreenSubState.Idle;
			mMasterController.DisplayDialog (
				"Unable to Create Account",
				"An account with that email address already exists.",
				"OK",
				new ModalDialog.buttonClickDelegate (DialogButton)
			);

            return;
		} 

		// Every result other than SUCCESS and ERROR_ALREADY_EXISTS, ERROR_OFFLINE included, gets
		// the same generic message.
		if (result != EAccountResponseType.SUCCESS) {
			mScreenSubState = ScreenSubState.Idle;
			mMasterController.DisplayDialog (
				"Unable to Create Account",
				"Account couldn't be created at this time. Please try again later.",
				"OK",
				new ModalDialog.buttonClickDelegate (DialogButton)
			);

            return;
		}
		
		// The fields are cleared only on success, so after a failed attempt the user can correct
		// what they typed.
		m_AccountId.GetComponent<InputField> ().text = string.Empty;
		m_Password.GetComponent<InputField> ().text = string.Empty;
		m_PasswordConfirm.GetComponent<InputField> ().text = string.Empty;
		
		mMasterController.TransitionScreenStates (mScreenState, MasterController.ScreenState.CheckEmailAwaitConsent, MasterController.TransitionMode.Normal);
	}
	
	public void ButtonCancel() {
		if (mScreenSubState != ScreenSubState.Idle) {
			return;
		}
		
		// Transitioning blocks both buttons until OnEnterScreenState sets Idle again.
		mScreenSubState = ScreenSubState.Transitioning;
		mMasterController.TransitionScreenStates (mScreenState, MasterController.ScreenState.Welcome, MasterController.TransitionMode.Reverse);
	}
	
	public void DialogButton() {
		mMasterController.m_ModalDialog.Clear();
		mMasterController.m_ModalDialog.gameObject.SetActive(false);
	}


	////////// password validation methods ///////////
    private bool CommonPasswordValidator(string password) {
        if (string.IsNullOrEmpty(password)) {
            return false;
        }

        string[] commonPasswords = {"11111111", "12345678", "123456789", "1q2w3e4r", "1qaz2wsx", "69696969", "87654321", "88888888", "aaaaaaaa", "abcd1234", "airborne", "airplane", "alexande", "american", "anderson", "asdfasdf", "asdfghjk", "babygirl", "baseball", "benjamin", "bigdaddy", "blink182", "bollocks", "brittany", "brooklyn", "budlight", "bulldogs", "bullshit", "butthead", "cardinal", "carolina", "caroline", "champion", "cherokee", "chevelle", "christin", "cocacola", "colorado", "computer", "corvette", "courtney", "creative", "danielle", "darkness", "december", "dickhead", "dolphins", "drowssap", "einstein", "electric", "elephant", "elizabet", "explorer", "football", "franklin", "freepass", "freeuser", "garfield", "godzilla", "guinness", "hardcore", "iloveyou", "infinity", "internet", "jennifer", "jonathan", "jordan23", "kawasaki", "kimberly", "lacrosse", "lasvegas", "lawrence", "letmein1", "lifehack", "liverpoo", "liverpool", "loverboy", "marlboro", "marshall", "maryjane", "maverick", "mercedes", "metallic", "michael1", "michelle", "michigan", "midnight", "mistress", "mitchell", "mountain", "ncc1701d", "nicholas", "nintendo", "november", "pakistan", "panthers", "paradise", "passport", "passw0rd", "password", "password1", "patricia", "patriots", "pearljam", "peekaboo", "platinum", "poohbear", "princess", "pussycat", "qwertyui", "redskins", "redwings", "remember", "rolltide", "rush2112", "samantha", "scarface", "scorpion", "scotland", "security", "semperfi", "shithead", "simpsons", "slipknot", "snickers", "snowball", "softball", "spiderma", "spitfire", "srinivas", "stargate", "startrek", "starwars", "steelers", "stingray", "sunshine", "superman", "swimming", "swordfis", "tarheels", "testtest", "trustno1", "veronica", "victoria", "virginia", "westside", "whatever", "wildcats", "williams", "wolfgang", "wolfpack", "wolverin", "xxxxxxxx"};
    
        // The password is lowercased before the lookup, so case variants of a listed entry are
        // rejected too.
        if (commonPasswords.Contains(password.ToLower())) {
            return false;
        }

        return true;
    }

    private bool NumericPasswordValidator(string password) {
        if (string.IsNullOrEmpty(password)) {
            return false;
        }

        // Returns true on the first non-digit, so "1234567a" passes and "12345678" fails;
        // char.IsDigit also counts other Unicode decimal digits.
        foreach (char c in password) {
            if (!char.IsDigit(c)) {
                return true;
            }
        }

        return false;
    }

    private bool PasswordSimilarityValidator(string accountId, string password) {
        if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(password)) {
            return false;
        }

        // Similarity is 1 minus the edit distance over the longer string's length. With a longest
        // length of 10, a distance of 2 gives 0.8 and is rejected. A distance of 3 gives exactly
        // 0.7, which is not above the threshold, so it passes.
        var distance = LevenshteinDistance(accountId, password);
        if (1 - ((double) distance / Math.Max(accountId.Length, password.Length)) > mSimilarityThreshold) {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Dynamic-programming edit distance: distances[i,j] holds the fewest single-character
    /// insertions, deletions or substitutions that turn the first i characters of s into the first
    /// j of t.
    /// </summary>
    private int LevenshteinDistance(string s, string t) {
        if (s == t) {
            return 0;
        }
        // An empty string needs one insertion for each character of the other.
        if (s.Length == 0) {
            return t.Length;
        }
        if (t.Length == 0) {
            return s.Length;
        }

        int[,] distances = new int[s.Length + 1, t.Length + 1];

        // The first column and row hold the cost of deleting or inserting every character of a
        // prefix.
        for (int i = 0; i <= s.Length; i++) {
            distances[i,0] = i;
        }
        for (int j = 0; j <= t.Length; j++) {
            distances[0,j] = j;
        }
        for (int i = 1; i <= s.Length; i++) {
            for (int j = 1; j <= t.Length; j++) {
                // For example, "abc" and "abd" agree until the last pair, where a substitution of
                // cost 1 gives a final distance of 1.
                int cost = (s[i - 1] == t[j - 1]) ? 0 : 1;
                distances[i,j]  = Math.Min(Math.Min(distances[i - 1,j] + 1, distances[i,j - 1] + 1), distances[i - 1,j - 1] + cost);
            }
        }

        return distances[s.Length,t.Length];
    }

}
