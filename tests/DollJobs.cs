/*
 * Drives the doll screens through player commands, with the stored doll, toy and phone records
 * standing for the doll and the phone. The To... helpers reach a screen through the real flow and
 * wait until idle, so each test starts with its lists built. Doll and Settings build the stored
 * strings the app reads and writes, so tests can compare records exactly. Edit changes the world
 * mid-run, for example to take the doll out of connection mode or move the phone to another
 * network. The tests check both the screens reached and the records left behind.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using State = MasterController.ScreenState;

/// <summary>The doll jobs (managing dolls, their conversation settings and birthday, connecting a doll, its WiFi networks, the factory screen): one test a job, driven by the player's commands.</summary>
public class DollJobs
{
	public const string DollNetwork = "Ralvovik_Q1W2E";
	/// <summary>
	/// The topic keys, in the order Settings writes them.
	/// </summary>
	public static readonly string[] Keys = { "FLAG_HOLIDAY_HALLOWEEN", "FLAG_HOLIDAY_THANKSGIVING", "FLAG_HOLIDAY_CHRISTMAS", "FLAG_HOLIDAY_DIWALI", "FLAG_HOLIDAY_HANUKKAH", "FLAG_HOLIDAY_KWANZAA", "FLAG_HOLIDAY_NEW_YEARS", "FLAG_HOLIDAY_VALENTINES", "FLAG_HOLIDAY_RAMADAN", "FLAG_HOLIDAY_CHINESE_NEW_YEAR" };

	/// <summary>The sample's doll, in connection mode 1 or 0, with what is stored on it.</summary>
	public static string Doll(int mode, string account, string toy, params string[] slots)
	{
		// Slots are SSID and password pairs, padded with - to eight fields, so Doll(1, a, t,
		// "HomeNet", "pw1") ends with HomeNet, pw1 and six -. More than eight slots makes the
		// repeat count negative and throws.
		return App.Record("doll", "a4:5e:60:c1:22:07", DollNetwork, mode, account, toy, "1.0.3", "2.4.1", string.Join("\t", slots.Concat(Enumerable.Repeat("-", 8 - slots.Length))));
	}

	public static string Settings(string month, string day, params string[] on)
	{
		// Settings("0", "0", "FLAG_HOLIDAY_HALLOWEEN") gives
		// LABEL_BIRTH_MONTH,0:COUNTER_BIRTH_DAY,0 followed by every key in Keys order, Halloween
		// with 1 and the rest with 0.
		return "LABEL_BIRTH_MONTH," + month + ":COUNTER_BIRTH_DAY," + day + string.Concat(Keys.Select(k => ":" + k + "," + (on.Contains(k) ? 1 : 0)));
	}

	public static string[] Labels<T>(System.Func<T, Text> label) where T : Component
	{
		// Only active objects under Canvas are read, in hierarchy order.
		return GameObject.Find("Canvas").GetComponentsInChildren<T>().Select(b => label(b).text).ToArray();
	}

	public static ButtonConvo Convo(string label)
	{
		// First throws when no active conversation button has that label.
		return GameObject.Find("Canvas").GetComponentsInChildren<ButtonConvo>().First(b => b.m_Label.text == label);
	}

	internal static App ToManageToys(params string[] records)
	{
		App app = new App(new[] { AccountJobs.Account, AccountJobs.SignedIn, AccountJobs.Lucy }.Concat(records).ToArray());
		app.Until(State.ManageToys);
		// Waiting until idle means the toy list is built when a test reads it.
		app.UntilIdle();
		return app;
	}

	/// <summary>A consented account without dolls: the splash creates one, then the doll is looked for.</summary>
	internal static App ToDetecting(params string[] records)
	{
		App app = new App(new[] { AccountJobs.Account, AccountJobs.SignedIn }.Concat(records).ToArray());
		app.Until(State.IllustrateAPMode);
		app.Do("tap ButtonNext");
		app.Until(State.AndroidDetectingToys);
		app.UntilIdle();
		return app;
	}

	internal static App ToConfigureWiFi()
	{
		App app = ToDetecting();
		app.Do("tap OnButtonSelectClick " + DollNetwork);
		app.Until(State.ConfigureWiFi);
		app.UntilIdle();
		return app;
	}

	internal static App ToPassword()
	{
		App app = ToConfigureWiFi();
		app.Do("tap OnButtonSelectClick HomeNet");
		app.Until(State.ConfigureWiFiPassword);
		return app;
	}

	internal static App ToComplete()
	{
		App app = ToPassword();
		app.Do("type m_PasswordInput secret-pass", "tap ButtonConnect");
		app.Until(State.ConfigurationComplete);
		return app;
	}

	[Fact]
	public void ManageDollsListsAddsAndChangesWiFi()
	{
		using App app = ToManageToys();
		Assert.Equal(new[] { "Lucy" }, Labels<ButtonToy>(b => b.m_Label));
		Assert.Null(GameObject.Find("m_NoAvailableBarbies"));
		app.Do("tap ButtonAddNewToy");
		app.Until(State.ConversationSettings);
		// Adding a toy stores a second toy record at once; cancelling the search later removes it
		// again.
		Assert.Equal(2, app.World("toy").Length);
		app.Do("tap ButtonDone");
		app.Until(State.AndroidDetectingToys);
		app.Do("tap ButtonCancel");
		app.Until(State.ManageToys);
		app.UntilIdle();
		Assert.Equal(new[] { AccountJobs.Lucy }, app.World("toy"));
		app.Do("tap ButtonChangeWiFiSettings");
		// Changing WiFi first asks for connection mode; going on configures the existing toy.
		Assert.EndsWith(" Must Be In Connection Mode", app.Dialog);
		app.Do("tap OnButton1Click");
		app.Until(State.IllustrateAPMode);
		Assert.Equal(MasterController.ConfiguringToyState.ConfiguringExistingToy, app.Master.m_ConfiguringToyState);
	}

	[Fact]
	public void EditDollRenamesAndRemoves()
	{
		using App app = ToManageToys();
		app.Do("tap OnButtonSelectClick Lucy");
		app.Until(State.EditToy);
		Assert.Equal("Lucy", app.Find<InputField>("m_Rename").text);
		// A blank rename keeps the old name, since Lucy can still be selected afterwards.
		app.Do("type m_Rename", "tap ButtonDone");
		app.Until(State.ManageToys);
		app.UntilIdle();
		app.Do("tap OnButtonSelectClick Lucy");
		app.Until(State.EditToy);
		app.Do("type m_Rename Anna", "tap ButtonDone");
		app.Until(State.ManageToys);
		app.UntilIdle();
		Assert.Equal(new[] { App.Record("toy", AccountJobs.Email, "toy-1", 1, "Anna", "-") }, app.World("toy"));
		app.Do("tap OnButtonSelectClick Anna");
		app.Until(State.EditToy);
		app.Do("tap ButtonRemove");
		Assert.Equal("Remove this Hello Ralvovik™", app.Dialog);
		// Button 0 cancels the removal. The second try confirms with button 1, which empties the
		// toy records and shows the no-dolls note.
		app.Do("tap OnButton0Click", "tap ButtonRemove", "tap OnButton1Click");
		app.Until(State.ManageToys);
		app.UntilIdle();
		Assert.Empty(app.World("toy"));
		Assert.NotNull(GameObject.Find("m_NoAvailableBarbies"));
	}

	internal static App ToConversationSettings(string settings)
	{
		App app = ToManageToys();
		// The stored toy is rewritten with the given settings before the screen that reads them is
		// opened.
		app.Edit(AccountJobs.Lucy, App.Record("toy", AccountJobs.Email, "toy-1", 1, "Lucy", settings));
		app.Do("tap OnButtonSelectClick Lucy");
		app.Until(State.EditToy);
		app.Do("tap ButtonConversationSettings");
		app.Until(State.ConversationSettings);
		return app;
	}

	[Fact]
	public void ConversationSettingsShowAndStoreTheTopics()
	{
		using App app = ToConversationSettings(Settings("0", "0", "FLAG_HOLIDAY_HALLOWEEN"));
		Assert.True(Convo("Halloween").Checked);
		Assert.False(Convo("Christmas").Checked);
		// Tapping a checked topic clears it and tapping an unchecked one sets it, so Done stores
		// Christmas alone.
		app.Do("tap OnClick Christmas", "tap OnClick Halloween", "tap ButtonDone");
		app.Until(State.EditToy);
		Assert.EndsWith("\t" + Settings("0", "0", "FLAG_HOLIDAY_CHRISTMAS"), app.World("toy")[0]);
		// An entry without a comma is passed over; the topics after it still show.
		app.Edit(Settings("0", "0", "FLAG_HOLIDAY_CHRISTMAS"), "X:" + Settings("0", "0", "FLAG_HOLIDAY_DIWALI"));
		app.Do("tap ButtonConversationSettings");
		app.Until(State.ConversationSettings);
		Assert.True(Convo("Diwali").Checked);
	}

	[Fact]
	public void SetBirthdayPicksAValidDateOrNone()
	{
		using App app = ToConversationSettings("-");
		app.Do("tap OnClick Birthday");
		app.Until(State.SetBirthday);
		// Positions are normalized with 1 at the top. 0.8181818 is 9/11 and 0.5666667 is 17/30:
		// counted from the top, that is the third of twelve months and the fourteenth of 31 days,
		// hence Mar 14.
		app.Do("scroll m_MonthScrollView 0.8181818", "scroll m_DayScrollView 0.5666667", "wait 0.2", "tap ButtonDone");
		app.Until(State.ConversationSettings);
		Assert.Equal("Mar 14", Convo("Birthday").m_Detail.text);
		app.Do("tap OnClick Birthday");
		app.Until(State.SetBirthday);
		// 10/11 and 1/30 point at February 30, which is refused and keeps the screen up.
		app.Do("scroll m_MonthScrollView 0.9090909", "scroll m_DayScrollView 0.0333333", "wait 0.2", "tap ButtonDone");
		Assert.Equal("Birth Date is invalid!", app.Dialog);
		app.Do("tap OnButtonClick", "wait 0.5");
		Assert.Equal(State.SetBirthday, app.Screen);
		app.Do("tap ButtonDontTalkAboutBirthday");
		app.Until(State.ConversationSettings);
		Assert.Equal("Off", Convo("Birthday").m_Detail.text);
		// Choosing not to talk about the birthday shows Off and leaves the topic unchecked.
		Assert.False(Convo("Birthday").Checked);
	}

	[Fact]
	public void ConnectionModeExplanationLeadsOnOrBack()
	{
		using App app = new App(AccountJobs.Account, AccountJobs.SignedIn);
		app.Until(State.IllustrateAPMode);
		// Reached from the splash, the explanation has no back button; reached from ShowMeHow, it
		// has no next button.
		Assert.Null(GameObject.Find("m_BackButton"));
		app.Do("tap ButtonNext");
		app.Until(State.AndroidDetectingToys);
		app.Do("tap ButtonShowMeHow");
		app.Until(State.IllustrateAPMode);
		Assert.Null(GameObject.Find("m_NextButton"));
		app.Do("tap ButtonBack");
		app.Until(State.AndroidDetectingToys);
	}

	[Fact]
	public void AndroidSetupJoinsIdentifiesAndAddsTheBlankDoll()
	{
		using App app = ToDetecting();
		Assert.Equal(new[] { DollNetwork }, Labels<ButtonWiFiNetwork>(b => b.m_WiFiName));
		app.Do("tap OnButtonSelectClick " + DollNetwork);
		app.Until(State.ConfigureWiFi);
		// The toy id is generated, so it is read from the record and the other records are
		// compared against it.
		string toy = app.World("toy")[0].Split('\t')[2];
		Assert.Equal(new[] { App.Record("toy", AccountJobs.Email, toy, 1, "Doll 1", "-") }, app.World("toy"));
		Assert.Equal(new[] { Doll(1, AccountJobs.Email, toy) }, app.World("doll"));
		// The phone has joined the doll's network, keeping HomeNet as its second field.
		Assert.Equal(new[] { App.Record("phone", DollNetwork, "HomeNet") }, app.World("phone"));
	}

	[Fact]
	public void IOSConnectWaitsForThePhoneToJoinTheDoll()
	{
		using App app = new App(AccountJobs.Account, AccountJobs.SignedIn);
		app.Until(State.IllustrateAPMode);
		// The platform is switched before Next, so Next routes to the iOS connection screen.
		app.Master.m_TargetPlatform = MasterController.TargetPlatform.IOS;
		app.Do("tap ButtonNext");
		app.Until(State.ConnectToToyIOS);
		app.Do("wait 2");
		Assert.Equal(State.ConnectToToyIOS, app.Screen);
		Assert.StartsWith("Connecting to ", app.Find<ProgressIndicator>("ProgressIndicator").m_Text.text);
		// The app goes on only once the phone record shows the doll's network, and then binds the
		// doll to the account.
		app.Edit("phone\tHomeNet\t-", App.Record("phone", DollNetwork, "HomeNet"));
		app.Until(State.ConfigureWiFi);
		Assert.Contains("\t" + AccountJobs.Email + "\t", app.World("doll")[0]);
	}

	/// <summary>From ManageToys, through the connection mode explanation, to the dolls found.</summary>
	internal static void ChangeWiFi(App app)
	{
		app.Do("tap ButtonChangeWiFiSettings", "tap OnButton1Click");
		app.Until(State.IllustrateAPMode);
		app.Do("tap ButtonNext");
		app.Until(State.AndroidDetectingToys);
		app.UntilIdle();
	}

	/// <summary>Lucy's doll, with the given WiFi slots, gets a new WiFi setting from ManageToys.</summary>
	internal static App ToWiFiNetworkSetup(params string[] slots)
	{
		App app = ToManageToys(Doll(1, AccountJobs.Email, "toy-1", slots));
		ChangeWiFi(app);
		app.Do("tap OnButtonSelectClick " + DollNetwork);
		app.Until(State.WiFiNetworkSetup);
		app.UntilIdle();
		return app;
	}

	[Fact]
	public void SavedWiFiNetworksAreListedRemovedAndKept()
	{
		using App app = ToWiFiNetworkSetup("-", "-", "HomeNet", "pw1", "CoffeeShop", "pw2");
		app.Until(() => app.Find<Text>("macAddressLabel").text.EndsWith("a4:5e:60:c1:22:07"), "the MAC address");
		// The empty first pair is not listed. Saved networks are numbered, and one free entry
		// follows, which tap matches by its exact text.
		Assert.Equal(new[] { "1. HomeNet", "2. CoffeeShop", "3. (tap to configure)" }, Labels<ButtonWiFiSetting>(b => b.m_WiFiName));
		app.Do("tap ButtonClick (tap to configure)");
		app.Until(State.ConfigureWiFi);
		app.UntilIdle();
		app.Do("tap ButtonCancel");
		app.Until(State.WiFiNetworkSetup);
		app.UntilIdle();
		app.Do("tap ButtonClick CoffeeShop");
		Assert.Equal("Remove WiFi Network", app.Dialog);
		app.Do("tap OnButton1Click");
		// Removing CoffeeShop frees its pair, while HomeNet stays in the second pair.
		Assert.Equal(new[] { Doll(1, AccountJobs.Email, "toy-1", "-", "-", "HomeNet", "pw1") }, app.World("doll"));
		// The account gets a second doll, listed when ManageToys is entered again.
		app.Edit(AccountJobs.Lucy, AccountJobs.Lucy + "\n" + App.Record("toy", AccountJobs.Email, "toy-2", 1, "Mia", "-"));
		app.Do("tap ButtonDone");
		app.Until(State.ManageToys);
		// Done takes the doll out of connection mode and returns the phone to HomeNet.
		Assert.Equal(new[] { Doll(0, AccountJobs.Email, "toy-1", "-", "-", "HomeNet", "pw1") }, app.World("doll"));
		Assert.Equal(new[] { App.Record("phone", "HomeNet", "HomeNet") }, app.World("phone"));
		// A second doll in the same run shows its own MAC address, here and on ConfigureWiFi.
		app.Edit(AccountJobs.Lucy, AccountJobs.Lucy + "\n" + App.Record("doll", "d4:ca:6d:00:00:b2", "Ralvovik_M1A22", 1, AccountJobs.Email, "toy-2", "1.0.3", "2.4.1", "-", "-", "Library", "libpw", "-", "-", "-", "-"));
		app.UntilIdle();
		ChangeWiFi(app);
		app.Do("tap OnButtonSelectClick Ralvovik_M1A22");
		app.Until(State.WiFiNetworkSetup);
		app.Until(() => app.Find<Text>("macAddressLabel").text.EndsWith("d4:ca:6d:00:00:b2"), "the second MAC address");
		app.UntilIdle();
		app.Do("tap ButtonClick (tap to configure)");
		app.Until(State.ConfigureWiFi);
		app.Until(() => app.Find<Text>("macAddressLabel").text.EndsWith("d4:ca:6d:00:00:b2"), "the second MAC address");
	}

	[Fact]
	public void ChooseWiFiListsEachNetworkOnceStrongestFirst()
	{
		using App app = ToConfigureWiFi();
		// Networks seen more than once appear once, strongest signal first, with -40 at the top.
		Assert.Equal(new[] { "HomeNet", "CoffeeShop" }, Labels<ButtonWiFiNetwork>(b => b.m_WiFiName));
		Assert.Equal(-40, MasterController.mNetworks[0].rssi);
		app.Do("tap OnButtonSelectClick CoffeeShop");
		app.Until(State.ConfigureWiFiPassword);
		Assert.Equal("CoffeeShop", app.Find<InputField>("m_SSIDInput").text);
		app.Do("tap ButtonCancel");
		app.Until(State.ConfigureWiFi);
		app.UntilIdle();
		app.Do("tap ButtonCancel");
		app.Until(State.WiFiNetworkSetup);
		app.UntilIdle();
		// The doll leaves connection mode, so loading its networks fails, and closing the dialog
		// returns to ManageToys.
		app.Edit(DollNetwork + "\t1", DollNetwork + "\t0");
		app.Do("tap ButtonClick (tap to configure)");
		app.UntilDialog("Unable to Load Networks from");
		app.Do("tap OnButtonClick");
		app.Until(State.ManageToys);
	}

	[Fact]
	public void WiFiPasswordChecksItsFieldsThenStoresTheSetting()
	{
		using App app = ToPassword();
		// An empty SSID is refused before the password is looked at.
		app.Do("type m_SSIDInput", "tap ButtonConnect");
		Assert.Equal("SSID Field Cannot be Empty", app.Dialog);
		app.Do("tap OnButtonClick", "type m_SSIDInput HomeNet", "tap ButtonConnect");
		Assert.Equal("Please enter the password for this WiFi network", app.Dialog);
		// After button 1 closes the dialog and a password is typed, the doll stores HomeNet in its
		// second pair and leaves connection mode.
		app.Do("tap OnButton1Click", "type m_PasswordInput secret-pass", "tap ButtonConnect");
		app.Until(State.ConfigurationComplete);
		string toy = app.World("toy")[0].Split('\t')[2];
		Assert.Equal(new[] { Doll(0, AccountJobs.Email, toy, "-", "-", "HomeNet", "secret-pass") }, app.World("doll"));
		Assert.Equal(new[] { App.Record("phone", "HomeNet", "HomeNet") }, app.World("phone"));
	}

	[Fact]
	public void WiFiPasswordFailsWhenTheDollCantTakeIt()
	{
		using App app = ToPassword();
		app.Edit(DollNetwork + "\t1", DollNetwork + "\t0");
		// With no password typed, Connect asks about it. After button 0, adding the setting fails
		// because the doll is out of connection mode.
		app.Do("tap ButtonConnect", "tap OnButton0Click");
		app.UntilDialog("Unable to Add WiFi Network to");
		app.Do("tap OnButtonClick");
		app.Until(State.ManageToys);
	}

	[Fact]
	public void ConfigurationCompleteLeadsToTheDolls()
	{
		using App app = ToComplete();
		app.Do("tap ButtonSupportPage");
		Assert.Contains("OpenURL: https://support.vendor.example", app.Output.ToString());
		app.Do("tap ButtonBarbieConnected");
		app.Until(State.ManageToys);
		app.UntilIdle();
		// The toy created during setup is listed by its default name.
		Assert.Equal(new[] { "Doll 1" }, Labels<ButtonToy>(b => b.m_Label));
	}

	[Fact]
	public void ConfigureAgainRefreshesTheDollsThenLooksForTheDoll()
	{
		using App app = ToComplete();
		app.Do("tap ButtonConfigureWiFiAgain");
		app.Until(State.AndroidDetectingToys);
		// Configuring again keeps the new toy in the list and treats it as an existing toy.
		Assert.Equal(MasterController.ConfiguringToyState.ConfiguringExistingToy, app.Master.m_ConfiguringToyState);
		Assert.Equal(new[] { "Doll 1" }, MasterController.mToys.Select(t => t.nickname));
	}

	[Fact]
	public void FactorySetsTheDollAndKeepsTheNewestLogLines()
	{
		using App app = AccountJobs.ToWelcome();
		app.Do("tap ButtonFactorySetDoll");
		app.Until(State.FactorySetDoll);
		// The phone joins the doll's network before Set is tapped.
		app.Edit("phone\tHomeNet\t-", App.Record("phone", DollNetwork, "HomeNet"));
		app.Do("type m_WiFiSSID HomeNet", "type m_WiFiPassword secret-pass", "tap ButtonSet", "wait 0.3");
		string doll = app.World("doll")[0];
		string toy = doll.Split('\t')[5];
		Assert.Equal(Doll(1, "00000000-0000-0000-0000-000000000000", toy, "-", "-", "HomeNet", "secret-pass"), doll);
		// The toy id is eight hex digits, a dash and four more.
		Assert.Matches("^[0-9a-f]{8}-[0-9a-f]{4}$", toy);
		string log = app.Find<Text>("m_SystemInfo").text;
		Assert.Contains("   firmware : wififw_ver : 1.0.3", log);
		Assert.Contains("   MAC address : a4:5e:60:c1:22:07", log);
		app.Do("tap ButtonCheckFirmware", "tap ButtonCheckSystemInfo", "wait 0.3");
		Assert.Equal("1.0.3", app.Find<Text>("m_FirmwareVersion").text);
		Assert.Contains("   wifi setting found : slot = 1 , ssid = HomeNet , ", app.Find<Text>("m_SystemInfo").text);
		app.Do("tap ButtonQuitAPMode", "wait 0.3");
		Assert.Equal(Doll(0, "00000000-0000-0000-0000-000000000000", toy, "-", "-", "HomeNet", "secret-pass"), app.World("doll")[0]);
		// After quitting connection mode, firmware checks fail. The log keeps only its 40 newest
		// lines, and the last three are the final failed check.
		app.Do("tap ButtonCheckFirmware", "tap ButtonCheckFirmware", "tap ButtonCheckFirmware", "wait 0.3");
		string[] lines = app.Find<Text>("m_SystemInfo").text.Split('\n', System.StringSplitOptions.RemoveEmptyEntries);
		Assert.Equal(40, lines.Length);
		Assert.Equal("   toyID =            ", lines[0]);
		Assert.Equal(new[] { "::checking firmware version ...", "   error : could not get firmware version!", "::done" }, lines.Skip(37));
		app.Do("tap ButtonReturn");
		app.Until(State.Welcome);
	}
}
