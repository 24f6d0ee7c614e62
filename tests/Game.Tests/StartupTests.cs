// Start-up to the lobby and the rules it rests on: the sign-in reply, the settings, chip texts.
using System;
using UnityEngine;
using Xunit;

public class StartupTests
{
	[Fact]
	public void StartsUpToTheLobbyWithTheSpecialSale()
	{
		Harness.ToLobby();
		Servers.PlayerRecord record = Harness.Record;
		// The record's id starts with a minus sign, and the guest name is "Guest" followed by that
		// id, so an id of "-7" gives "Guest-7".
		Assert.StartsWith("-", record.Id);
		Assert.Equal("Guest" + record.Id, Global.playerName);
		// The list mixes shown texts with sprite names, and the message names the first label that
		// is missing.
		foreach (string label in new[] { Global.playerName, "1", "5000", "room_rookie", "m_prevBtnSpr", "m_nxtBtnSpr",
			"m_playNowBtnSpr", "m_texasHoldBtnSelctdSpr", "m_omahaBtnNotSelctdSpr", "m_specialSaleSpr" })
			Assert.True(Harness.Shown(label), label + " is not on screen");
		Assert.True(SFSHandler.GetInstance.IsLoginDone);

		Harness.Click("m_specialSaleCloseBtnSpr");
		// StepUntil uses its default time limit here; only the label is passed, by name.
		Harness.StepUntil(() => !Harness.Shown("m_specialSaleSpr"), what: "the special sale to close");
	}

	[Fact]
	public void SignInCutsALongNameAtItsFirstSpace()
	{
		Harness.NewGame();
		// The id and the two-word name are set before the lobby is reached, so the sign-in reply
		// replaces the name: "Alexander Smith" comes back as "Alexander".
		Global.userId = "900001";
		Global.playerName = "Alexander Smith";
		Harness.StepUntil(() => Harness.Shown("m_playNowBtnSpr"), what: "the lobby");
		Assert.Equal("Alexander", Global.playerName);

		// A name holding a comma comes back whole, and the fields after it keep their places.
		Harness.NewGame();
		Global.userId = "900002";
		Global.playerName = "Lee, Ann";
		Harness.StepUntil(() => Harness.Shown("m_playNowBtnSpr"), what: "the lobby");
		Assert.Equal("Lee, Ann", Global.playerName);
		Assert.Equal(5000, Global.chipBalance);
	}

	// While the settings or the messages cannot be downloaded the start waits; it goes on once they can.
	[Fact]
	public void AFailedSettingsDownloadIsTriedAgain()
	{
		Harness.NewGame();
		// Both URLs are kept so they can be put back once the failure has been seen.
		string messages = Global.msgSettingsUrl, settings = Global.gameSettingsUrl;
		Global.msgSettingsUrl = Global.appUrl + "data/missing.xml";
		Global.gameSettingsUrl = Global.appUrl + "data/missing.xml";
		int frames = 0;
		// Frames are counted until frames times Harness.Frame passes 2.5; with a Frame of 0.5 that
		// takes 6 steps, because 5 steps reach only 2.5.
		Harness.StepUntil(() => ++frames * Harness.Frame > 2.5f, what: "failed downloads");
		Assert.False(MsgSettings.GetInstance.IsLoaded || GameSettings.GetInstance.IsLoaded);
		Global.msgSettingsUrl = messages;
		Global.gameSettingsUrl = settings;
		Harness.StepUntil(() => Harness.Shown("m_playNowBtnSpr"), what: "the lobby");
	}

	[Fact]
	public void LevelsPastTheTableUseTheLastLevel()
	{
		Harness.NewGame();
		Harness.StepUntil(() => GameSettings.GetInstance.IsLoaded, what: "the settings");
		GameSettings settings = GameSettings.GetInstance;
		// Levels 10 and 25 both give 5000, and level 99 gets the reward of the last listed level.
		Assert.Equal(5000f, settings.GetReqXPForLevel(10));
		Assert.Equal(5000f, settings.GetReqXPForLevel(25));
		Assert.Equal(15000, settings.GetRwdForLevel(99));
		// GetDailyBonus is read after the level is set, so the bonus follows Global.level.
		Global.level = 40;
		Assert.Equal(8000, settings.GetDailyBonus);

		// Decimals in the settings read the same where the device's locale writes them with a comma.
		string file = "gamesettings-decimals.xml";
		string xml = System.IO.File.ReadAllText(System.IO.Path.Combine(Harness.DataDir, "gamesettings.xml"));
		System.IO.File.WriteAllText(System.IO.Path.Combine(Harness.DataDir, file),
			xml.Replace("<pos x=\"20\" y=\"90\" scale=\"1\"/>", "<pos x=\"20.5\" y=\"90\" scale=\"0.8\"/>").Replace("req_xp=\"50\"", "req_xp=\"50.5\""));
		// The culture is saved so that the finally block can restore it and delete the file, even
		// when an assertion fails.
		System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
		System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
		try
		{
			Harness.NewGame();
			Global.gameSettingsUrl = Global.appUrl + "data/" + file;
			Harness.StepUntil(() => GameSettings.GetInstance.IsLoaded, what: "the settings");
			Assert.Equal(new Vector3(20.5f, 90f, 0f), GameSettings.GetInstance.GetAvatarPos(0));
			// The single scale attribute becomes both x and y, and z stays 1.
			Assert.Equal(new Vector3(0.8f, 0.8f, 1f), GameSettings.GetInstance.GetAvatarScale(0));
			Assert.Equal(50.5f, GameSettings.GetInstance.GetReqXPForLevel(1));
		}
		finally
		{
			System.Globalization.CultureInfo.CurrentCulture = culture;
			System.IO.File.Delete(System.IO.Path.Combine(Harness.DataDir, file));
		}
	}

	[Fact]
	public void ChipTextsTurnBackIntoAmounts()
	{
		Harness.NewGame();
		GameObject go = UnityEngine.Object.Instantiate(GameObject.Find("GameHandler").GetComponent<GameHandler>().m_uiElementPrefab, Vector3.zero, Quaternion.identity);
		UIElement ui = go.GetComponent<UIElement>();
		ui.SetUI(null, "$1.5K");
		// K, M and B multiply by a thousand, a million and a billion, and text before the number
		// is skipped: "Pot Value $2.25M" gives 2250000.
		Assert.Equal(1500, ui.GetTxtValue());
		ui.UpdateTxt("Pot Value $2.25M");
		Assert.Equal(2250000, ui.GetTxtValue());
		ui.UpdateTxt("$300");
		Assert.Equal(300, ui.GetTxtValue());
		ui.UpdateTxt("1.2B");
		Assert.Equal(1200000000, ui.GetTxtValue());
	}
}
