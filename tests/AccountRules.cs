/*
 * Checks the rules behind account creation, the email form, routing from the splash and network
 * detection, each through an App built from stored records. The password attempts all run on one
 * NewUser screen, closing each dialog in turn. This also shows that the checks run in a fixed
 * order and stop at the first failure.
 */
using System.Linq;
using Xunit;
using State = MasterController.ScreenState;

/// <summary>The rules the account jobs rest on.</summary>
public class AccountRules
{
	[Fact]
	public void PasswordRulesRunInOrderAndStopAtTheFirstFailure()
	{
		using App app = AccountJobs.ToNewUser();
		// Each row breaks its own rule and all the rules after it, but passes those before it. The
		// first row's passwords differ too, yet only the email error is reported.
		string[][] attempts =
		{
			new[] { "pat.example.com", "1234567", "7654321", "Invalid E-mail Address" },
			new[] { "pat@example.com", "1234567", "7654321", "Passwords Must Match" },
			new[] { "pat@example.com", "1234567", "1234567", "Password is Too Short" },
			new[] { "pat@example.com", new string('1', 101), new string('1', 101), "Password is Too Long" },
			new[] { "pat@example.com", "12345678", "12345678", "Password Must Be Alphanumeric" },
			new[] { "pat@example.com", "pat@example.co", "pat@example.co", "Password Too Similar" },
			new[] { "pat@example.com", "PassWord", "PassWord", "Password Too Common" },
		};
		foreach (string[] attempt in attempts)
		{
			AccountJobs.TypeAccount(app, attempt[0], attempt[1], attempt[2]);
			Assert.Equal(attempt[3], app.Dialog);
			app.Do("tap OnButtonClick");
			Assert.Equal(State.NewUser, app.Screen);
		}
		Assert.Empty(app.World("account"));
		// Ten copies of a ten-character piece give exactly 100 characters, which is accepted,
		// while 101 was too long.
		string longest = string.Concat(Enumerable.Repeat("Kettle-42!", 10));
		AccountJobs.TypeAccount(app, "pat@example.com", longest, longest);
		app.Until(State.CheckEmailAwaitConsent);
	}

	[Fact]
	public void EmailPatternNeedsSomethingAtSomethingDotSomething()
	{
		using App app = new App();
		Assert.True(app.Master.ValidateEmail("a@b.c"));
		Assert.False(app.Master.ValidateEmail("a@b"));
		Assert.False(app.Master.ValidateEmail("@b.c"));
		Assert.False(app.Master.ValidateEmail("a@.c"));
		Assert.False(app.Master.ValidateEmail("a@b."));
	}

	[Fact]
	public void CreateAccountOfflineSaysItCantBeCreatedNow()
	{
		using App app = AccountJobs.ToNewUser();
		app.Edit("phone\tHomeNet", "phone\t-");
		AccountJobs.TypeAccount(app, "pat@example.com", "Blue-Kettle-42", "Blue-Kettle-42");
		Assert.Equal("Unable to Create Account", app.Dialog);
		Assert.Equal("Account couldn't be created at this time. Please try again later.", app.Find<ModalDialog>("ModalPanel").m_MessageText.text);
		app.Do("tap OnButtonClick", "wait 0.5");
		Assert.Equal(State.NewUser, app.Screen);
		Assert.Empty(app.World("account"));
	}

	[Theory]
	[InlineData(1, true, State.ManageToys)]
	[InlineData(1, false, State.IllustrateAPMode)]
	[InlineData(0, false, State.CheckEmailAwaitConsent)]
	public void SplashRoutesBySignInConsentAndDolls(int consented, bool configuredToy, State expected)
	{
		string account = App.Record("account", AccountJobs.Email, "Good-Pass-123", consented, 1);
		using App app = configuredToy ? new App(account, AccountJobs.SignedIn, AccountJobs.Lucy) : new App(account, AccountJobs.SignedIn);
		app.Until(expected);
		// A consented account with no toy gets one toy record from the splash; an unconsented one
		// gets none.
		Assert.Equal(configuredToy ? 1 : consented, app.World("toy").Length);
	}

	[Fact]
	public void SplashWaitsForTheNetwork()
	{
		using App app = new App(App.Record("phone", "-", "-"));
		// With the phone on no network, the splash is still waiting after five seconds; joining
		// HomeNet lets it go on.
		app.Do("wait 5");
		Assert.Equal(State.Splash, app.Screen);
		app.Edit("phone\t-", "phone\tHomeNet");
		app.Until(State.IntroVideo);
	}

	[Fact]
	public void NetworkStatusFollowsThePhonesNetwork()
	{
		using App app = new App(App.Record("phone", "Ralvovik_Q1W2E", "HomeNet"));
		NetworkTestController network = app.Master.m_NetworkTestController;
		// Connectivity is reported only while the phone is on HomeNet; the doll's network and no
		// network both count as none. Each change is seen within 0.2 s.
		app.Do("wait 0.2");
		Assert.False(network.hasConnectivity());
		app.Edit("phone\tRalvovik_Q1W2E", "phone\tHomeNet");
		app.Do("wait 0.2");
		Assert.True(network.hasConnectivity());
		app.Edit("phone\tHomeNet", "phone\t-");
		app.Do("wait 0.2");
		Assert.False(network.hasConnectivity());
	}
}
