/*
 * Checks the doll-setup rules of MasterController and its screens by driving an App test harness
 * with scripted taps, scrolls and waits, then comparing the screen state, dialogs and the
 * tab-separated world records for toy, phone and doll. Each test starts from a prepared scene
 * built by DollJobs or AccountJobs and waits with Until or UntilDialog before asserting, so taps
 * always land on the screen that was reached.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Xunit;
using State = MasterController.ScreenState;
using Network = MasterController.WiFiNetwork;

/// <summary>The rules and branches the doll jobs rest on.</summary>
public class DollRules
{
	[Fact]
	public void NetworkListsKeepOnePerSsidStrongestFirstAndDollsOnly()
	{
		using App app = new App();
		app.Do("wait 0.1");
		// A and B each appear twice; only the entry with the strongest signal should survive, e.g.
		// A at -40 beats A at -70.
		MasterController.mNetworks = new List<Network> { new Network("A", "WPA2", -70), new Network("B", "WPA2", -50), new Network("A", "WPA2", -40), new Network("C", "NONE", -90), new Network("B", "WPA2", -60) };
		app.Master.SortWifiNetworks();
		// The result is ordered by rssi from highest to lowest, and C stays although its security
		// is NONE.
		Assert.Equal(new[] { "A -40", "B -50", "C -90" }, MasterController.mNetworks.Select(n => n.ssid + " " + n.rssi));
		MasterController.mNetworksAndroid = new List<Network> { new Network("HomeNet", "", 0), new Network("Ralvovik_B", "", 0), new Network("Cafe", "", 0), new Network("Ralvovik_A", "", 0) };
		app.Master.SortAndroidWifiNetworks();
		// Only names starting with Ralvovik_ are kept, and they keep their input order, so B stays
		// before A.
		Assert.Equal(new[] { "Ralvovik_B", "Ralvovik_A" }, MasterController.mNetworksAndroid.Select(n => n.ssid));
	}

	[Fact]
	public void ConversationSettingsStringIsParsedAndBuiltBack()
	{
		// The month and day set the birthday shown as "Mar 14", and the flags pick which holiday
		// buttons are checked.
		string on = DollJobs.Settings("Mar", "14", "FLAG_HOLIDAY_DIWALI", "FLAG_HOLIDAY_RAMADAN");
		using App app = DollJobs.ToConversationSettings(on);
		Assert.Equal("Mar 14", DollJobs.Convo("Birthday").m_Detail.text);
		Assert.Equal(new[] { "Birthday", "Diwali", "Ramadan" }, DollJobs.Labels<ButtonConvo>(b => b.m_Label).Where(l => DollJobs.Convo(l).Checked));
		app.Do("tap ButtonDone");
		app.Until(State.EditToy);
		// Saving writes the whole settings string as the last tab field of the toy record.
		Assert.EndsWith("\t" + on, app.World("toy")[0]);
		// A "0" month and day make the birthday read "Off".
		string off = DollJobs.Settings("0", "0", "FLAG_HOLIDAY_KWANZAA");
		app.Edit(on, off);
		app.Do("tap ButtonConversationSettings");
		app.Until(State.ConversationSettings);
		Assert.Equal("Off", DollJobs.Convo("Birthday").m_Detail.text);
		Assert.Equal(new[] { "Kwanzaa" }, DollJobs.Labels<ButtonConvo>(b => b.m_Label).Where(l => DollJobs.Convo(l).Checked));
		app.Do("tap ButtonDone");
		app.Until(State.EditToy);
		Assert.EndsWith("\t" + off, app.World("toy")[0]);
	}

	[Fact]
	public void BirthdayMustFallWithinTheMonth()
	{
		using App app = DollJobs.ToConversationSettings("-");
		app.Do("tap OnClick Birthday");
		app.Until(State.SetBirthday);
		app.Do("scroll m_MonthScrollView 0.9090909", "scroll m_DayScrollView 0.0666667", "wait 0.2", "tap ButtonDone");
		app.Until(State.ConversationSettings);
		Assert.Equal("Feb 29", DollJobs.Convo("Birthday").m_Detail.text);
		app.Do("tap OnClick Birthday");
		app.Until(State.SetBirthday);
		app.Do("scroll m_MonthScrollView 0.7272727", "scroll m_DayScrollView 0", "wait 0.2", "tap ButtonDone");
		Assert.Equal("Birth Date is invalid!", app.Dialog);
	}

	[Fact]
	public void ResolveCreatedToyRemovesOnlyAnUnverifiedToyWhileOnline()
	{
		using App app = DollJobs.ToManageToys();
		MasterController master = app.Master;
		Assert.True(master.AccountCreateToy());
		// A toy just created and not yet given account information is removed, leaving only Lucy,
		// and its m_Created flag is cleared.
		Assert.True(master.ResolveCreatedToy());
		Assert.Equal(new[] { AccountJobs.Lucy }, app.World("toy"));
		Assert.False(master.CreatedToy.m_Created);

		Assert.True(master.AccountCreateToy());
		string created = app.World("toy")[1];
		app.Edit("phone\tHomeNet", "phone\t-");
		app.Do("wait 0.2");
		// With the phone record's network set to "-", resolving fails and the created toy record
		// stays in the world.
		Assert.False(master.ResolveCreatedToy());
		Assert.Equal(2, app.World("toy").Length);

		app.Edit(created + "\n", "");
		app.Edit("phone\t-", "phone\tHomeNet");
		app.Do("wait 0.2");
		// Once the record is gone from the world, resolving still returns false and m_Created
		// stays set.
		Assert.False(master.ResolveCreatedToy());
		Assert.True(master.CreatedToy.m_Created);

		Assert.True(master.AccountCreateToy());
		app.Edit("phone\tHomeNet", "phone\t" + DollJobs.DollNetwork);
		// Account information is written while the phone is on the doll's network.
		Assert.True(master.SetAccountInformationOnToy(master.CreatedToy.m_Id));
		app.Edit("phone\t" + DollJobs.DollNetwork, "phone\tHomeNet");
		app.Do("wait 0.2");
		// A toy that got its account information is kept: two records remain and only the flag is
		// cleared.
		Assert.True(master.ResolveCreatedToy());
		Assert.Equal(2, app.World("toy").Length);
		Assert.False(master.CreatedToy.m_Created);
	}

	[Fact]
	public void NewWiFiSettingTakesTheFirstFreeSlotFromOne()
	{
		using App app = DollJobs.ToWiFiNetworkSetup("Office", "pw0", "HomeNet", "pw1");
		app.Do("tap ButtonClick (tap to configure)");
		app.Until(State.ConfigureWiFi);
		app.UntilIdle();
		app.Do("tap OnButtonSelectClick CoffeeShop");
		app.Until(State.ConfigureWiFiPassword);
		app.Do("type m_PasswordInput pw2", "tap ButtonConnect");
		app.Until(State.ConfigurationComplete);
		// Slots one and two already hold Office and HomeNet, so CoffeeShop with pw2 lands in the
		// third.
		Assert.Equal(new[] { DollJobs.Doll(0, AccountJobs.Email, "toy-1", "Office", "pw0", "HomeNet", "pw1", "CoffeeShop", "pw2") }, app.World("doll"));
	}

	[Fact]
	public void WiFiSetupAsksForANetworkWhenNoneIsSaved()
	{
		using App app = DollJobs.ToWiFiNetworkSetup("-", "-", "HomeNet", "pw1");
		app.Do("tap ButtonClick HomeNet", "tap OnButton1Click", "tap ButtonDone");
		// Finishing with no network chosen is refused with this dialog.
		Assert.Equal("Please Choose a WiFi Network", app.Dialog);
		app.Do("tap OnButton1Click", "tap ButtonDone", "tap OnButton0Click");
		app.Until(State.ManageToys);
		// Leaving through the dialog ends at ManageToys with a doll record that still has no WiFi
		// entries.
		Assert.Equal(new[] { DollJobs.Doll(0, AccountJobs.Email, "toy-1") }, app.World("doll"));
	}

	[Fact]
	public void NewSetupAsksBeforeTakingADollFromAnotherAccount()
	{
		using App app = DollJobs.ToDetecting(DollJobs.Doll(1, "other@example.com", "other-toy"));
		app.Do("tap OnButtonSelectClick " + DollJobs.DollNetwork);
		app.UntilDialog("was Previously Associated with an Account");
		app.Do("tap OnButton1Click");
		app.Until(State.ConfigureWiFi);
		// After confirming, the doll record carries flag 1, this account's email and the third
		// field of the new toy record.
		Assert.Contains("\t1\t" + AccountJobs.Email + "\t" + app.World("toy")[0].Split('\t')[2] + "\t", app.World("doll")[0]);
	}

	[Fact]
	public void NewSetupSaysWhenTheDollIsAlreadyInTheAccount()
	{
		using App app = DollJobs.ToManageToys(DollJobs.Doll(1, AccountJobs.Email, "toy-1"));
		app.Do("tap ButtonAddNewToy");
		app.Until(State.ConversationSettings);
		app.Do("tap ButtonDone");
		app.Until(State.AndroidDetectingToys);
		app.UntilIdle();
		app.Do("tap OnButtonSelectClick " + DollJobs.DollNetwork);
		app.UntilDialog("is Already in Your Account");
		app.Do("tap OnButtonClick");
		app.Until(State.ManageToys);
		// Backing out from the already-in-account dialog leaves the phone record unchanged.
		Assert.Equal(new[] { App.Record("phone", "HomeNet", "HomeNet") }, app.World("phone"));
	}

	[Fact]
	public void ChangingWiFiOfADollNotInTheAccountSaysSo()
	{
		using App app = DollJobs.ToManageToys();
		DollJobs.ChangeWiFi(app);
		app.Do("tap OnButtonSelectClick " + DollJobs.DollNetwork);
		app.UntilDialog("is Not in Your Account");
		app.Do("tap OnButtonClick");
		app.Until(State.ManageToys);
	}

	[Fact]
	public void DetectingGivesUpAfterFourScansWithoutADoll()
	{
		using App app = new App(AccountJobs.Account, AccountJobs.SignedIn, DollJobs.Doll(0, "-", "-"));
		app.Until(State.IllustrateAPMode);
		app.Do("tap ButtonNext");
		app.UntilDialog("Unable to Detect");
		ScreenAndroidDetectToys detect = app.Find<ScreenAndroidDetectToys>("ScreenAndroidDetectToys");
		// The private m_SearchAttempts counter shows four scans ran before the dialog appeared.
		Assert.Equal(4, typeof(ScreenAndroidDetectToys).GetField("m_SearchAttempts", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(detect));
		app.Do("tap OnButton1Click");
		app.Until(State.IllustrateAPMode);
		app.Do("tap ButtonNext");
		app.UntilDialog("Unable to Detect");
		// Button 1 returns to IllustrateAPMode for another try, while button 0 gives up and goes
		// to ManageToys.
		app.Do("tap OnButton0Click");
		app.Until(State.ManageToys);
	}
}
