/*
 * Drives the app through its account screens as a user would. It feeds player commands to an App
 * built on stored records and waits for the screen state each step should reach. The static
 * records give a consented account, a signed-in marker and one configured toy, and AccountRules
 * and DollJobs reuse them. The To... helpers chain the taps that reach a screen, so later tests
 * can start there. World reads back the stored records, Edit changes them mid-run to flip consent
 * or the phone's network, and Dialog, Output and the scene show what the user would see.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using State = MasterController.ScreenState;

/// <summary>The account jobs (start, intro, welcome, privacy, creating an account, consent, sign-in, the menu and its pages) with the network overlay and button feedback: one test a job, driven by the player's commands.</summary>
public class AccountJobs
{
	public const string Email = "pat@example.com";
	/// <summary>
	/// After the password come the consent flag and a count that the Resend button raises, as
	/// AwaitConsentMailsThenGoesOnOnceConsented checks.
	/// </summary>
	public static readonly string Account = App.Record("account", Email, "Good-Pass-123", 1, 1);
	public static readonly string SignedIn = App.Record("signedin", Email);
	public static readonly string Lucy = App.Record("toy", Email, "toy-1", 1, "Lucy", "-");

	[Fact]
	public void StartSignedOutWaitsThenShowsIntroVideo()
	{
		using App app = new App();
		// After two seconds the splash is still up; the signed-out route only reaches the intro
		// video later.
		app.Do("wait 2");
		Assert.Equal(State.Splash, app.Screen);
		app.Until(State.IntroVideo);
	}

	[Fact]
	public void GetStartedPlaysTheMovieThenWelcome()
	{
		using (App app = ToWelcome())
		{
			// The movie must be started exactly once.
			Assert.Single(app.Output.ToString().Split('\n'), line => line.Contains("PlayFullScreenMovie: Movie-Android-rotated.mp4"));
		}
		// Screen.dpi is static and shared with the other tests, so finally puts it back even if an
		// assert fails. At 120, no movie plays and a dialog says so.
		UnityEngine.Screen.dpi = 120f;
		try
		{
			using App lowDensity = new App();
			lowDensity.Until(State.IntroVideo);
			lowDensity.Do("tap ButtonGetStarted");
			Assert.Equal("Unable to Play Video", lowDensity.Dialog);
			lowDensity.Until(State.Welcome);
			Assert.DoesNotContain("PlayFullScreenMovie", lowDensity.Output.ToString());
		}
		finally
		{
			UnityEngine.Screen.dpi = 320f;
		}
	}

	[Fact]
	public void WelcomeLeadsToLoginOrHighlights()
	{
		using App app = ToWelcome();
		app.Do("tap ButtonExistingTTUser");
		app.Until(State.Login);
		app.Do("tap ButtonCanel");
		app.Until(State.Welcome);
		app.Do("tap ButtonNewUser");
		app.Until(State.Highlights);
	}

	[Fact]
	public void HighlightsOkLeadsToNewUserAndBackToWelcome()
	{
		using App app = ToNewUser();
		app.Do("tap ButtonCancel");
		app.Until(State.Welcome);
		app.Do("tap ButtonNewUser");
		app.Until(State.Highlights);
		app.Do("tap ButtonBack");
		app.Until(State.Welcome);
	}

	internal static App ToWelcome(params string[] records)
	{
		App app = new App(records);
		app.Until(State.IntroVideo);
		app.Do("tap ButtonGetStarted");
		app.Until(State.Welcome);
		return app;
	}

	internal static App ToNewUser(params string[] records)
	{
		App app = ToWelcome(records);
		app.Do("tap ButtonNewUser");
		app.Until(State.Highlights);
		app.Do("tap ButtonOK");
		app.Until(State.NewUser);
		return app;
	}

	internal static void TypeAccount(App app, string email, string password, string confirm)
	{
		app.Do("type m_AccountId " + email, "type m_Password " + password, "type m_PasswordConfirm " + confirm, "tap ButtonCreateAccount");
	}

	[Fact]
	public void CreateAccountSignsUpOnceThenSaysItExists()
	{
		using App app = ToNewUser();
		TypeAccount(app, "new@example.com", "Blue-Kettle-42", "Blue-Kettle-42");
		app.Until(State.CheckEmailAwaitConsent);
		// The new account is stored unconsented, with one mail counted.
		Assert.Equal(new[] { App.Record("account", "new@example.com", "Blue-Kettle-42", 0, 1) }, app.World("account"));
		// Start Over asks first; button 1 goes on and signs out.
		app.Do("tap ButtonStartOver", "tap OnButton1Click");
		app.Until(State.NewUser);
		TypeAccount(app, "new@example.com", "Other-Kettle-42", "Other-Kettle-42");
		Assert.Equal("Unable to Create Account", app.Dialog);
		Assert.Equal("An account with that email address already exists.", app.Find<ModalDialog>("ModalPanel").m_MessageText.text);
		app.Do("tap OnButtonClick", "tap ButtonCancel");
		app.Until(State.Welcome);
	}

	[Fact]
	public void AwaitConsentMailsThenGoesOnOnceConsented()
	{
		using App app = new App(App.Record("account", Email, "Good-Pass-123", 0, 0), SignedIn);
		app.Until(State.CheckEmailAwaitConsent);
		Assert.Contains(Email, app.Find<Text>("m_EmailLabel").text);
		// Reaching this screen sends one mail, and Resend adds a second.
		Assert.EndsWith("\t0\t1", app.World("account")[0]);
		app.Do("tap ButtonResend");
		Assert.Equal("Email Resent", app.Dialog);
		Assert.EndsWith("\t0\t2", app.World("account")[0]);
		// Three more seconds without consent keep the screen waiting. Flipping the stored consent
		// flag lets it go on and creates one toy to configure.
		app.Do("tap OnButtonClick", "wait 3");
		Assert.Equal(State.CheckEmailAwaitConsent, app.Screen);
		app.Edit("Good-Pass-123\t0", "Good-Pass-123\t1");
		app.Until(State.ConversationSettings);
		Assert.Single(app.World("toy"));
		Assert.Equal(MasterController.ConfiguringToyState.ConfiguringNewToy, app.Master.m_ConfiguringToyState);
		app.Do("tap ButtonDone");
		app.Until(State.IllustrateAPMode);
	}

	[Fact]
	public void StartOverSignsOut()
	{
		using App app = new App(App.Record("account", Email, "Good-Pass-123", 0, 1), SignedIn);
		app.Until(State.CheckEmailAwaitConsent);
		app.Do("tap ButtonStartOver");
		Assert.Equal("Starting Over Will Sign You Out of Your Account", app.Dialog);
		app.Do("tap OnButton1Click");
		app.Until(State.NewUser);
		// Signing out leaves the signed-in record holding -.
		Assert.Equal(new[] { "signedin\t-" }, app.World("signedin"));
	}

	internal static App ToLogin(params string[] records)
	{
		App app = ToWelcome(records);
		app.Do("tap ButtonExistingTTUser");
		app.Until(State.Login);
		return app;
	}

	[Fact]
	public void SignInChecksItsFieldsThenRoutes()
	{
		using App app = ToLogin(Account, Lucy);
		// Each attempt fails on a different check (email form, empty password, wrong password),
		// and closing the dialog leaves the Login screen up.
		foreach (string[] attempt in new[] { new[] { "pat.example.com", "x", "Invalid E-mail Address" }, new[] { Email, "", "Password is Empty" }, new[] { Email, "Wrong-Pass-123", "Unable To Sign In" } })
		{
			app.Do("type m_AccountId " + attempt[0], "type m_Password " + attempt[1], "tap ButtonLogin");
			Assert.Equal(attempt[2], app.Dialog);
			app.Do("tap OnButtonClick");
			Assert.Equal(State.Login, app.Screen);
		}
		app.Do("tap ButtonForgotPassword");
		Assert.Contains("OpenURL: https://www.accounts.example/request_reset_password/", app.Output.ToString());
		// m_AccountId still holds the email from the last attempt, so only the password is typed.
		// With a toy on the account, sign-in lands on ManageToys.
		app.Do("type m_Password Good-Pass-123", "tap ButtonLogin");
		app.Until(State.ManageToys);
		Assert.Equal(new[] { "signedin\t" + Email }, app.World("signedin"));
	}

	[Fact]
	public void MenuOpensItsPagesAndSignsOut()
	{
		using App app = new App(Account, SignedIn, Lucy);
		app.Until(State.ManageToys);
		// With false, the menu is hidden, so its sign-out label cannot be found.
		app.Do("tap DisplayMenu false");
		Assert.Null(GameObject.Find("m_ButtonSignOut"));
		app.Do("tap ButtonAccountSettings", "wait 0.5");
		// Tapping a menu item closes the menu within half a second.
		Assert.Null(GameObject.Find("ModalMenu"));
		app.Do("tap DisplayMenu true");
		Assert.Contains("OpenURL: https://www.account-portal.example/account/settings/", app.Output.ToString());
		app.Do("tap ButtonPlayVideo", "wait 0.5");
		Assert.Contains("PlayFullScreenMovie: Movie-Android-rotated.mp4", app.Output.ToString());
		app.Do("tap DisplayMenu true", "tap ButtonSignOut");
		Assert.Equal("Sign Out", app.Dialog);
		// Button 0 dismisses the sign-out dialog and keeps the user signed in. The next sign-out,
		// with button 1, clears the toys and the signed-in record.
		app.Do("tap OnButton0Click");
		Assert.Null(app.Dialog);
		app.Do("tap DisplayMenu true", "tap ButtonSignOut", "tap OnButton1Click");
		app.Until(State.Welcome);
		Assert.Null(GameObject.Find("ModalMenu"));
		Assert.Empty(MasterController.mToys);
		Assert.Equal(new[] { "signedin\t-" }, app.World("signedin"));
	}

	[Fact]
	public void PrivacyPolicyAndTermsReturnToTheirOpener()
	{
		using App app = ToLogin();
		app.Do("tap DisplayMenu", "tap ButtonPrivacyPolicy");
		app.Until(State.PrivacyPolicy);
		app.Do("tap ButtonBack");
		app.Until(State.Login);
		app.Do("tap DisplayMenu", "tap ButtonTermsOfUse");
		app.Until(State.TermsOfUse);
		app.Do("tap ButtonBack");
		app.Until(State.Login);
	}

	[Fact]
	public void NetworkErrorOverlayShowsWhileOffline()
	{
		using App app = ToLogin(Account);
		// The phone is taken off its network: the overlay is not up after half a second, only
		// later.
		app.Edit("phone\tHomeNet", "phone\t-");
		app.Do("wait 0.5");
		Assert.Null(GameObject.Find("NetworkErrorOverlay"));
		app.Until(() => GameObject.Find("NetworkErrorOverlay") != null, "the overlay");
		// Signing in while offline neither moves on nor opens a dialog.
		app.Do("type m_AccountId " + Email, "type m_Password Good-Pass-123", "tap ButtonLogin", "wait 0.5");
		Assert.Equal(State.Login, app.Screen);
		Assert.Null(app.Dialog);
		app.Edit("phone\t-", "phone\tHomeNet");
		app.Until(() => GameObject.Find("NetworkErrorOverlay") == null, "the overlay to clear");
	}

	[Fact]
	public void ProgressSpinsButtonsGiveFeedbackAndTheMenuFades()
	{
		using App app = new App(Account, SignedIn, Lucy);
		app.Until(State.ManageToys);
		app.Do("tap OnButtonSelectClick Lucy");
		app.Until(State.EditToy);
		app.Edit("phone\tHomeNet", "phone\t-");
		// A blank rename while offline still returns to ManageToys, where the progress indicator
		// shows and its image turns between frames.
		app.Do("type m_Rename", "tap ButtonDone");
		app.Until(State.ManageToys);
		ProgressIndicator progress = app.Find<ProgressIndicator>("ProgressIndicator");
		Assert.StartsWith("Updating your list of ", progress.m_Text.text);
		float angle = progress.m_Image.transform.rotation.eulerAngles.z;
		app.Do("wait 0.2");
		Assert.NotEqual(angle, progress.m_Image.transform.rotation.eulerAngles.z);
		app.Edit("phone\t-", "phone\tHomeNet");
		app.UntilIdle();

		// Toy buttons are clones of buttonToyPrefab; tap aims at the one whose label is Lucy.
		ButtonFeedback button = app.Find<ButtonFeedback>("buttonToyPrefab(Clone)");
		app.Do("tap OnPointerDown Lucy", "wait 0.3");
		// A press scales the button to 0.9 within 0.3 s, and release brings it back to 1.
		Assert.Equal(0.9f, button.transform.localScale.x, 3);
		app.Do("tap OnPointerUp Lucy", "wait 0.3");
		Assert.Equal(1f, button.transform.localScale.x, 3);

		app.Do("tap DisplayMenu true");
		Text label = app.Find<Text>("m_ButtonSignOut");
		// The menu label fades in from alpha 0 to 1 within 0.4 s. After an item is tapped it
		// starts fully opaque and fades while the menu closes.
		Assert.Equal(0f, label.canvasRenderer.GetAlpha());
		app.Do("wait 0.4");
		Assert.Equal(1f, label.canvasRenderer.GetAlpha());
		app.Do("tap ButtonAccountSettings");
		Assert.Equal(1f, label.canvasRenderer.GetAlpha());
		app.Until(() => GameObject.Find("ModalMenu") == null, "the menu to fade out");
		Assert.True(label.canvasRenderer.GetAlpha() < 1f);
	}
}
