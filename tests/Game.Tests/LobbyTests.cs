// The lobby: rooms, the buy-in popup, daily bonus, spin wheel, room unlocks, profile, help, sound, quit popup,
// and the rules they rest on: the buy-in amount, the popup queue.
using System;
using System.Reflection;
using UnityEngine;
using Xunit;

public class LobbyTests
{
	[Fact]
	public void ArrowsBrowseTheRoomsWrappingAndTexasOrOmahaIsChosen()
	{
		Harness.ToClearLobby();
		// The lobby opens on room index 0, Rookie. The previous arrow wraps round to index 4, the
		// locked Macau room.
		Harness.ClickRoomArrow("m_prevBtnSpr");
		Assert.Equal(4, Global.currentRoomIndx);
		Assert.True(Harness.Shown("room_macau_locked") && !Harness.Shown("room_rookie"));
		// Two clicks forward go 4 → 0 → 1, so the wrap is checked in both directions.
		Harness.ClickRoomArrow("m_nxtBtnSpr");
		Harness.ClickRoomArrow("m_nxtBtnSpr");
		Assert.Equal(1, Global.currentRoomIndx);
		Assert.True(Harness.Shown("room_amateur") && !Harness.Shown("room_rookie") && !Harness.Shown("room_macau_locked"));

		// Choosing a game type disables its own selected button and enables the other type's
		// not-selected one. For that reason the test always clicks a not-selected sprite.
		Harness.Click("m_omahaBtnNotSelctdSpr");
		Assert.Equal("omaha", Global.gameType);
		Assert.True(Harness.Enabled("m_texasHoldBtnNotSelctdSpr") && Harness.Line("m_omahaBtnSelctdSpr").EndsWith("[disabled]"));
		Harness.Click("m_texasHoldBtnNotSelctdSpr");
		Assert.Equal("texas", Global.gameType);
		Assert.True(Harness.Enabled("m_omahaBtnNotSelctdSpr") && Harness.Line("m_texasHoldBtnSelctdSpr").EndsWith("[disabled]"));
	}

	[Fact]
	public void RoomIconOpensTheBuyInPopupAndTheStoreWhenChipsAreShort()
	{
		Harness.ToClearLobby();
		// When the popup's art cannot be downloaded the loading popup goes; the next click loads it.
		string bundles = Global.assetBundlesUrl;
		// Pointing the bundle URL at a folder the backend does not serve makes the popup's art
		// download fail. The loading popup must then go away without the buy-in popup opening.
		Global.assetBundlesUrl = Global.appUrl + "missing/";
		Harness.Click("room_rookie");
		Harness.StepUntil(() => !Harness.Shown("LoadingPopup"), 10, "the loading popup to go");
		Assert.False(Harness.Shown("m_buyInBGSpr"));
		// With the URL put back, the next click must open the popup, which shows that a failed
		// download does not block a retry.
		Global.assetBundlesUrl = bundles;
		Harness.OpenRookieBuyIn();
		foreach (string label in new[] { "$200", "Buy-In: $200 / $2000", "Min Bet: 20", "m_buyInBGSpr", "m_buyInNavSpr" })
			Assert.True(Harness.Shown(label), label);
		// In these expectations each plus or minus click moves the amount by 180, a tenth of the
		// 200..2000 span: 200 → 380 → 560, then back to 380.
		Harness.Click("m_buyInPlusBtnSpr");
		Harness.Click("m_buyInPlusBtnSpr");
		Assert.True(Harness.Shown("$560"));
		Harness.Click("m_buyInMinusBtnSpr");
		Assert.True(Harness.Shown("$380"));
		// At half the slider the amount is 200 + 0.5 × (2000 − 200) = 1100.
		Program.Run("slide buyin 0.5");
		Assert.True(Harness.Shown("$1100"));
		Harness.Click("m_buyInCloseBtnSpr");
		Harness.StepUntil(() => !Harness.Shown("m_buyInBGSpr") && !Harness.Shown("$1100"), 5, "the buy-in popup to close");
		// Once the popup is closed, its slider can no longer be found to move.
		Assert.Contains("not on screen", Program.Run("slide buyin 0.2"));

		// A balance of 199 is below the Rookie minimum of 200, so the room icon opens the store
		// instead of the buy-in popup.
		Global.chipBalance = 199;
		Harness.Click("room_rookie");
		Harness.StepUntil(() => Harness.Shown("m_storePopupSpr"), 10, "the store");
		Assert.False(Harness.Shown("m_buyInBGSpr"));
	}

	// Above the room's maximum the slider spans min..max; below it, min..balance; both in whole bet steps.
	[Fact]
	public void BuyInAmountFollowsTheSliderInBetStepsUpToTheMaximumOrTheBalance()
	{
		Harness.ToClearLobby();
		Harness.OpenRookieBuyIn();
		// With 5000 chips, which is above the 2000 maximum, slider 0.25 gives 200 + 0.25 × 1800 =
		// 650, brought down to 640, a multiple of the 20 bet. With 1010 chips the span is
		// 200..1010, so 0.25 gives 402.5 → 400, and 1 gives 1010 → 1000.
		string[] slides = { "1", "0.25", "0.5" };
		string[] rich = { "$2000", "$640", "$1100" };
		string[] poor = { "$1000", "$400", "$600" };
		foreach (long balance in new long[] { 5000, 1010 })
		{
			Global.chipBalance = balance;
			// The slider is moved back to the minimum after each balance change, so both runs
			// start from the same position.
			Program.Run("slide buyin 0");
			for (int i = 0; i < slides.Length; i++)
			{
				Program.Run("slide buyin " + slides[i]);
				string want = (balance == 5000 ? rich : poor)[i];
				Assert.True(Harness.Shown(want), "balance " + balance + ", slider " + slides[i] + ": want " + want);
			}
		}
	}

	[Fact]
	public void DailyBonusIsCollectedAndCountsDownToTheNext()
	{
		Harness.ToClearLobby();
		// A new guest's login bonus is due at once. Collecting it takes the record from 5000 to
		// 6000 chips.
		Assert.True(Harness.Enabled("m_moreInSpr"), "a new player's bonus is due");
		Harness.Click("m_moreInSpr");
		// The wait watches the backend record, since the bonus is granted there. The client
		// balance is then checked to agree with it.
		Harness.StepUntil(() => Harness.Record.Chips == 6000 && !Harness.Shown("LoadingPopup"), 10, "the bonus on the backend");
		Assert.Equal(6000, Global.chipBalance);
		Assert.True(Harness.Shown("6000"));
		// Just after collecting, the button shows a countdown near 24 hours (23:59:5x) and is
		// disabled.
		Assert.Matches("\"23:59:5\\d\".*\\[disabled\\]$", Harness.Line("m_moreInSpr"));

		// Moving the due time to 2 s past the server time lets the test see the countdown reach
		// 00:00:01. It then sees the button enabled again with a blank label, without waiting a
		// day.
		Global.remainingTimeForLoginBonus = Global.serverTime.AddSeconds(2);
		Harness.StepUntil(() => Harness.Line("m_moreInSpr").Contains("\"00:00:01\""), 5, "the countdown");
		Harness.StepUntil(() => Harness.Enabled("m_moreInSpr") && Harness.Line("m_moreInSpr").Contains("\" \""), 5, "the bonus to be due again");
	}

	[Fact]
	public void SpinWheelOpensOnTheLobbyAndFromItsButtonAndPaysTheSpin()
	{
		// ToLobby is used instead of ToClearLobby because this test needs the spin wheel that
		// opens after the sale is closed.
		Harness.ToLobby();
		Harness.Click("m_specialSaleCloseBtnSpr");
		Harness.StepUntil(() => Harness.Shown("m_spinBtnSpr"), 10, "the spin wheel");
		Assert.True(Harness.Shown("01"));
		// Half a second lets the wheel's opening tweens run before the spin is started.
		Harness.Run(0.5f);
		Harness.Click("m_spinBtnSpr");
		// The close button stays disabled while the wheel turns. The wait ends only once it is
		// enabled again and the backend has used up the spin.
		Assert.False(Harness.Enabled("m_spinWheelCrossBtnSpr"));
		Harness.StepUntil(() => Harness.Enabled("m_spinWheelCrossBtnSpr") && Harness.Record.SpinRem == 0, 30, "the spin to end");
		// The prize is the balance above the starting 5000. It must be one of ten multiples of
		// 500, and the record must hold the same total.
		long won = Global.chipBalance - 5000;
		Assert.Contains(won, new long[] { 500, 1000, 1500, 2000, 2500, 3000, 3500, 4000, 4500, 5000 });
		Assert.Equal(Global.chipBalance, Harness.Record.Chips);
		// The largest prize gives exactly 10000, which is expected to show as 10K.
		Assert.True(Harness.Shown(Global.chipBalance < 10000 ? Global.chipBalance.ToString() : "10K"));
		Assert.True(Harness.Line("m_spinBtnSpr").EndsWith("[disabled]"));
		Harness.Click("m_spinWheelCrossBtnSpr");
		Harness.StepUntil(() => !Harness.Shown("m_spinWheelSpr"), 5, "the wheel to close");

		// Reopened from its lobby button, the wheel keeps the spin button disabled, because the
		// record has no spins left.
		Harness.Click("m_spinWheelBtnSpr");
		Harness.StepUntil(() => Harness.Shown("m_spinBtnSpr"), 5, "the wheel from its button");
		Assert.True(Harness.Line("m_spinBtnSpr").EndsWith("[disabled]"));
	}

	[Fact]
	public void LockedRoomIsUnlockedWithChipsUnlessTheBackendRefuses()
	{
		Harness.ToClearLobby();
		// The client thinks it holds 13000 chips while the backend record holds 100. The first
		// unlock is therefore refused by the backend alone, and the client balance must not
		// change.
		Global.chipBalance = 13000;
		Harness.SetRecordChips(100);
		Harness.ClickRoomArrow("m_prevBtnSpr");
		Harness.ClickRoomArrow("m_prevBtnSpr");
		Assert.True(Harness.Shown("room_vegas_locked"));

		Harness.Click("btn_unlock_chips");
		Harness.CloseNotice("could not be unlocked");
		Assert.True(Harness.Shown("room_vegas_locked"));
		Assert.Equal(13000, Global.chipBalance);

		// With the record raised to 13000, the unlock costs 3000. The record and the client
		// balance both drop to 10000, and Vegas is added to the record's unlocked rooms.
		Harness.SetRecordChips(13000);
		Harness.Click("btn_unlock_chips");
		Harness.StepUntil(() => Harness.Showing("You unlocked the Vegas room"), 10, "the unlock notice");
		Assert.Equal(10000, Harness.Record.Chips);
		Assert.Equal(10000, Global.chipBalance);
		Assert.Contains("Vegas", Harness.Record.UnlockedRooms);
		Assert.True(Harness.Shown("room_vegas") && !Harness.Shown("btn_unlock_chips"));
		Harness.Click("OK");
		Harness.Click("room_vegas");
		// The unlocked room then opens its own buy-in, with a range of 10000 to 100000.
		Harness.StepUntil(() => Harness.Shown("Buy-In: $10000 / $100000"), 10, "the Vegas buy-in");
	}

	[Fact]
	public void ProfileShowsTheStatsTheSupportTabAndTheAvatarPicker()
	{
		Harness.ToClearLobby();
		// Setting bestHand to 2 checks that the profile shows it as the hand name Four of a Kind
		// below.
		Global.bestHand = 2;
		// The rating prompt count is compared against its value taken here, not against zero.
		int rated = MobileNativeRateUs.ShownCount;
		Harness.Click("GameLogoBtn");
		Harness.StepUntil(() => Harness.Shown("m_profilePopupSpr"), 10, "the profile");
		foreach (string label in new[] { Global.playerName, "Level 1", "m_profilePopupLevelBarFGSpr", "Chips: 5000", "Four of a Kind",
			"Hands Played: 0", "Win Ratio: 0%", "Biggest Bet: 0", "Biggest Win: 0", "m_editAvatarBtnSpr" })
			Assert.True(Harness.Shown(label), label);

		Harness.Click("m_supportTitleBtnSpr");
		Assert.False(Harness.Shown("Chips: 5000"));
		Harness.Click("Report");
		Harness.Click("Rate Us");
		Harness.Click("View");
		// After the three support buttons, three URLs are expected to have been opened, the last
		// one the privacy page. Rate Us also shows the native prompt once and stores ratingP as 1.
		Assert.Equal(3, Application.OpenedUrls.Count);
		Assert.Contains("privacy", Application.OpenedUrls[2]);
		Assert.Equal(rated + 1, MobileNativeRateUs.ShownCount);
		Assert.Equal(1, PlayerPrefs.GetInt("ratingP"));

		Harness.Click("m_profileTitleBtnSpr");
		Harness.Click("m_editAvatarBtnSpr");
		Harness.StepUntil(() => Harness.Shown("m_avatarPopupSpr"), 5, "the avatar picker");
		Harness.Click("m_guestProfPics_3");
		// The chosen picture shows at once, but the backend record keeps avatar 0 until the picker
		// is closed. The test then waits for the record to become 3.
		Assert.True(Harness.Showing("Pic  sprite m_guestProfPics_3"), "the pick shows at once");
		Assert.Equal(0, Harness.Record.AvatarId);
		Harness.Click("m_avatarPopupCloseBtnSpr");
		Harness.StepUntil(() => Harness.Record.AvatarId == 3, 10, "the avatar on the backend");
		Harness.Click("m_profilePopupCloseBtnSpr");
		Harness.StepUntil(() => !Harness.Shown("m_profilePopupSpr"), 5, "the profile to close");
	}

	[Fact]
	public void HelpOpensAndCloses()
	{
		Harness.ToClearLobby();
		Harness.Click("m_helpBtnSpr");
		Harness.StepUntil(() => Harness.Shown("m_helpPopupSpr"), 10, "the help");
		Harness.Click("m_helpPopupCloseBtnSpr");
		Harness.StepUntil(() => !Harness.Shown("m_helpPopupSpr"), 5, "the help to close");
	}

	[Fact]
	public void MusicAndSoundTogglesAreKeptAcrossStarts()
	{
		GameHandler gh = Harness.ToClearLobby();
		Assert.True(gh.GetComponent<AudioSource>().isPlaying);
		Harness.Click("m_settingsBtnSpr");
		Harness.Click("m_musicBtnSpr");
		Harness.Click("m_soundBtnSpr");
		Assert.True(Harness.Shown("m_musicBtnDisSpr") && Harness.Shown("m_soundBtnDisSpr"));
		Assert.False(gh.GetComponent<AudioSource>().isPlaying);
		Harness.Click("m_settingsBtnSpr");
		Assert.False(Harness.Shown("m_musicBtnDisSpr"));

		// NewGame points PlayerPrefs at a new temporary file. Setting the old path back before any
		// frame is stepped lets the restarted game read the saved toggles.
		string prefs = PlayerPrefs.FilePath;
		gh = Harness.NewGame();
		PlayerPrefs.FilePath = prefs;
		Harness.StepUntil(() => Harness.Shown("m_playNowBtnSpr"), what: "the lobby again");
		Assert.False(gh.GetComponent<AudioSource>().isPlaying);
		// After the restart, music is silent and sound effects are still muted, both read from the
		// kept prefs.
		Assert.Equal(1, Global.sfxMute);
		Harness.Click("m_settingsBtnSpr");
		Assert.True(Harness.Shown("m_musicBtnDisSpr") && Harness.Shown("m_soundBtnDisSpr"));
		Harness.Click("m_musicBtnDisSpr");
		Assert.True(gh.GetComponent<AudioSource>().isPlaying);
		// Turning music back on starts playback at once and stores 0 under bg_mute.
		Assert.Equal(0, PlayerPrefs.GetInt("bg_mute"));
	}

	[Fact]
	public void EscapeOpensTheQuitPopupNoClosesItYesQuits()
	{
		Harness.ToClearLobby();
		Program.Run("key escape");
		Harness.StepUntil(() => Harness.Shown("Do you really want to quit?"), 5, "the quit popup");
		Harness.Click("No");
		Harness.StepUntil(() => !Harness.Shown("Do you really want to quit?"), 5, "the quit popup to close");
		Assert.False(Application.QuitRequested);
		Program.Run("key escape");
		Harness.StepUntil(() => Harness.Shown("Yes"), 5, "the quit popup again");
		Harness.Click("Yes");
		Assert.True(Application.QuitRequested);
	}

	[Fact]
	public void PopupsOpenOneAtATimeAndQueuedOnesFollow()
	{
		GameHandler gh = Harness.ToClearLobby();
		Harness.Click("m_helpBtnSpr");
		Harness.StepUntil(() => Harness.Shown("m_helpPopupSpr"), 10, "the help");
		// With help open, Escape's quit popup is queued instead of shown, and it appears only
		// after help closes.
		Program.Run("key escape");
		Harness.Run(0.2f);
		Assert.False(Harness.Shown("Do you really want to quit?"));
		Harness.Click("m_helpPopupCloseBtnSpr");
		Harness.StepUntil(() => Harness.Shown("Do you really want to quit?"), 5, "the queued quit popup");

		// ShowInfoPopup is private, so it is called through reflection. Its arguments are the
		// text, the close action, the button label, and two more that the test passes as false and
		// null.
		MethodInfo show = typeof(GameHandler).GetMethod("ShowInfoPopup", BindingFlags.NonPublic | BindingFlags.Instance);
		Action close = (Action)Delegate.CreateDelegate(typeof(Action), gh, "CloseInfoPopup");
		show.Invoke(gh, new object[] { "first notice", close, "OK", false, null });
		show.Invoke(gh, new object[] { "second notice", close, "OK", false, null });
		Harness.Run(0.2f);
		// Both notices wait behind the quit popup that is still open. After No they follow in
		// order, each one only after the one before it closes.
		Assert.False(Harness.Shown("first notice"));
		Harness.Click("No");
		Harness.StepUntil(() => Harness.Shown("first notice"), 5, "the first notice");
		Assert.False(Harness.Shown("second notice"));
		Harness.Click("OK");
		Harness.StepUntil(() => Harness.Shown("second notice") && !Harness.Shown("first notice"), 5, "the second notice");
		Harness.Click("OK");
		Harness.StepUntil(() => !Harness.Shown("second notice"), 5, "the second notice to close");
	}
}
