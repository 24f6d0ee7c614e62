// Store packs, watch-ad, special sale, room unlock by purchase.
using System.Text.Json;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class StoreTests
{
	static void OpenStore()
	{
		Harness.Click("m_storeBtnSpr");
		Harness.StepUntil(() => Harness.Shown("Watch Video"), what: "the store");
	}

	[Fact]
	public void StorePackIsBoughtOnlyWhenTheBillingPaysAndTheBackendAcceptsTheReceipt()
	{
		GameHandler gh = Harness.ToClearLobby();
		OpenStore();
		Assert.Equal(5, Harness.Show().Split("\"Buy\"").Length - 1);
		Harness.Click("Buy");
		Harness.CloseNotice("The purchase could not be completed.");
		Assert.Equal(5000, Harness.Record.Chips);

		// A receipt the billing stand-in did not sign: the backend answers Error, no chips.
		string json = JsonSerializer.Serialize(new { packageName = "com.example.poker", productId = "chips_pack_1",
			purchaseTime = 1, purchaseState = 0, purchaseToken = "forged" });
		string payload = JsonSerializer.Serialize(new { json = json, signature = "00" });
		gh.m_storeBtnId = 0;
		gh.PurchaseSuccess(JsonSerializer.Serialize(new { Store = "GooglePlay", TransactionID = "t1", Payload = payload }), "store");
		Harness.CloseNotice("The purchase could not be completed.");
		Assert.Equal(5000, Harness.Record.Chips);
		Assert.Equal(5000, Global.chipBalance);

		BillingStandIn.Paid = true;
		OpenStore();
		Harness.Click("Buy", 2);
		Harness.CloseNotice("25000 chips have been added.");
		Assert.Equal(30000, Harness.Record.Chips);
		Assert.Equal(30000, Global.chipBalance);
		Assert.True(Harness.Shown("30K"));
		Assert.Single(Harness.Record.Purchases);
	}

	[Fact]
	public void WatchingAnAdAddsTheLevelsAdReward()
	{
		Harness.ToClearLobby();
		OpenStore();
		Harness.Click("Watch Video");
		Harness.CloseNotice("You earned 200 chips.");
		Assert.Equal(5200, Harness.Record.Chips);
		Assert.Equal(5200, Global.chipBalance);
	}

	[Fact]
	public void SpecialSaleBuyAddsTheSaleChipsAndShowsNoAd()
	{
		Harness.ToLobby();
		int shown = GoogleMobileAds.Api.InterstitialAd.ShownCount;
		BillingStandIn.Paid = true;
		Harness.Click("m_specialSaleBuyBtnSpr_1");
		Harness.CloseNotice("80000 chips have been added.");
		Assert.Equal(85000, Harness.Record.Chips);
		Assert.Equal(85000, Global.chipBalance);
		Assert.True(Harness.Shown("85K"));
		Assert.Equal(shown, GoogleMobileAds.Api.InterstitialAd.ShownCount);
	}

	[Fact]
	public void RoomIsUnlockedByPurchase()
	{
		Harness.ToClearLobby();
		Harness.ClickRoomArrow("m_prevBtnSpr");
		Harness.ClickRoomArrow("m_prevBtnSpr");
		Assert.True(Harness.Shown("room_vegas_locked"));
		BillingStandIn.Paid = true;
		Harness.Click("btn_unlock_buy");
		Harness.CloseNotice("You unlocked the Vegas room");
		Assert.True(Harness.Shown("room_vegas") && !Harness.Shown("btn_unlock_buy") && !Harness.Shown("btn_unlock_chips"));
		Assert.Contains("Vegas", Harness.Record.UnlockedRooms);
		Assert.Contains("Vegas", Global.userUnlockedRooms);
		Assert.Equal(55000, Harness.Record.Chips);
		Assert.Equal(55000, Global.chipBalance);
	}

	// The first close only readies the ads (CloseSpecialSalePopup loads AdMob and caches Chartboost
	// when neither is there); the sale shown on coming back from a table, closed, shows the AdMob ad.
	[Fact]
	public void ClosingTheSaleWithoutPurchaseShowsAnInterstitial()
	{
		Harness.ToClearLobby();
		int shown = GoogleMobileAds.Api.InterstitialAd.ShownCount;
		Harness.OpenRookieBuyIn();
		Harness.Click("m_buyInPlayBtnSpr");
		// Left on the player's turn, while no new hand can start.
		Harness.StepUntil(() => Harness.Shown("m_foldBtnSpr"), what: "the player's turn at the table");
		Harness.Click("m_homeBtnSpr");
		// A blind is in on the player's first turn, so leaving asks first.
		Harness.StepUntil(() => Harness.Shown("Yes"), what: "the question before leaving");
		Harness.Click("Yes");
		Harness.StepUntil(() => Harness.Shown("m_specialSaleCloseBtnSpr"), what: "the special sale in the lobby");
		Assert.Equal(shown, GoogleMobileAds.Api.InterstitialAd.ShownCount);
		Harness.Click("m_specialSaleCloseBtnSpr");
		Harness.StepUntil(() => !Harness.Shown("m_specialSaleSpr"), what: "the special sale to close");
		Assert.Equal(shown + 1, GoogleMobileAds.Api.InterstitialAd.ShownCount);
	}

	// Settings where only Chartboost and Supersonic are active: neither has a video ready.
	[Fact]
	public void WithNoAdReadyTheFailureNoticeShows()
	{
		string file = "gamesettings-noads.xml";
		string xml = System.IO.File.ReadAllText(System.IO.Path.Combine(Harness.DataDir, "gamesettings.xml"));
		System.IO.File.WriteAllText(System.IO.Path.Combine(Harness.DataDir, file),
			xml.Replace("<ad name=\"unity\" active=\"1\"/>", "<ad name=\"unity\" active=\"0\"/>").Replace("<ad name=\"vungle\" active=\"1\"/>", "<ad name=\"vungle\" active=\"0\"/>"));
		Harness.ToClearLobby(settingsFile: file);
		System.IO.File.Delete(System.IO.Path.Combine(Harness.DataDir, file));
		OpenStore();
		Harness.Click("Watch Video");
		Harness.CloseNotice("No video is available right now.");
		Assert.Equal(5000, Harness.Record.Chips);
	}
}
