// Job 1 (start-up to the lobby) and the rules it rests on: the sign-in reply, the settings, chip texts.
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
		Assert.StartsWith("-", record.Id);
		Assert.Equal("Guest" + record.Id, Global.playerName);
		foreach (string label in new[] { Global.playerName, "1", "5000", "room_rookie", "m_prevBtnSpr", "m_nxtBtnSpr",
			"m_playNowBtnSpr", "m_texasHoldBtnSelctdSpr", "m_omahaBtnNotSelctdSpr", "m_specialSaleSpr" })
			Assert.True(Harness.Shown(label), label + " is not on screen");
		Assert.True(SFSHandler.GetInstance.IsLoginDone);

		Harness.Click("m_specialSaleCloseBtnSpr");
		Harness.StepUntil(() => !Harness.Shown("m_specialSaleSpr"), what: "the special sale to close");
	}

	[Fact]
	public void SignInCutsALongNameAtItsFirstSpace()
	{
		Harness.NewGame();
		Global.userId = "900001";
		Global.playerName = "Alexander Smith";
		Harness.StepUntil(() => Harness.Shown("m_playNowBtnSpr"), what: "the lobby");
		Assert.Equal("Alexander", Global.playerName);
	}

	[Fact]
	public void LevelsPastTheTableUseTheLastLevel()
	{
		Harness.NewGame();
		Harness.StepUntil(() => GameSettings.GetInstance.IsLoaded, what: "the settings");
		GameSettings settings = GameSettings.GetInstance;
		Assert.Equal(5000f, settings.GetReqXPForLevel(10));
		Assert.Equal(5000f, settings.GetReqXPForLevel(25));
		Assert.Equal(15000, settings.GetRwdForLevel(99));
		Global.level = 40;
		Assert.Equal(8000, settings.GetDailyBonus);
	}

	[Fact]
	public void ChipTextsTurnBackIntoAmounts()
	{
		Harness.NewGame();
		GameObject go = UnityEngine.Object.Instantiate(GameObject.Find("GameHandler").GetComponent<GameHandler>().m_uiElementPrefab, Vector3.zero, Quaternion.identity);
		UIElement ui = go.GetComponent<UIElement>();
		ui.SetUI(null, "$1.5K");
		Assert.Equal(1500, ui.GetTxtValue());
		ui.UpdateTxt("Pot Value $2.25M");
		Assert.Equal(2250000, ui.GetTxtValue());
		ui.UpdateTxt("$300");
		Assert.Equal(300, ui.GetTxtValue());
		ui.UpdateTxt("1.2B");
		Assert.Equal(1200000000, ui.GetTxtValue());
	}
}
