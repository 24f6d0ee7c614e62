// Job 18: Facebook sign-in and sign-out from the lobby, and invite friends.
using System;
using Facebook.Unity;
using UnityEngine;
using Xunit;

public class FacebookTests
{
	// The lobby with the special sale and the spin wheel closed. Harness.NewGame's re-run of Global's
	// type initializer leaves the fields as they are, so the player's fields are set back here.
	static void ClearLobby()
	{
		Harness.NewGame();
		Global.userId = "0";
		Global.playerName = "Guest";
		Global.playerEmail = string.Empty;
		Global.userUnlockedRooms = new System.Collections.Generic.List<string>();
		Global.currentRoomIndx = 0;
		Global.mySeatNo = -1;
		Global.gameType = "texas";
		Harness.StepUntil(() => Harness.Shown("m_specialSaleCloseBtnSpr"), what: "the lobby");
		Harness.Click("m_specialSaleCloseBtnSpr");
		Harness.StepUntil(() => Harness.Shown("m_spinWheelCrossBtnSpr"), what: "the spin wheel");
		Harness.Run(1);   // its opening tweens end first (a close during them breaks their callbacks)
		Harness.Click("m_spinWheelCrossBtnSpr");
		Harness.StepUntil(() => !Harness.Shown("m_spinWheelSpr"), what: "the spin wheel to close");
	}

	static void Notice(string part)
	{
		Harness.StepUntil(() => Harness.Show().Contains(part), what: "the notice \"" + part + "\"");
		Harness.Click("OK");
		Harness.StepUntil(() => !Harness.Show().Contains(part), what: "the notice to close");
	}

	[Fact]
	public void SignsInWithFacebookAndOutAgain()
	{
		ClearLobby();
		string guestId = Global.userId;
		string guestName = Global.playerName;
		Assert.True(Harness.Shown("Login"));

		Harness.Click("Login");
		Harness.StepUntil(() => Harness.Shown("Logout"), what: "the Facebook sign-in");
		Assert.Equal(FB.TestUserId, Global.userId);
		Assert.Equal(FB.TestUserName, Global.playerName);
		Assert.Equal(FB.TestUserEmail, Global.playerEmail);
		Assert.True(Harness.Shown(FB.TestUserName) && Harness.Shown("fb_" + FB.TestUserId));
		Assert.Equal(FB.TestUserName, Harness.Record.Name);
		Assert.True(SFSHandler.GetInstance.IsLoginDone && SFSHandler.GetInstance.IsConnected);

		Harness.Click("Logout");
		Harness.StepUntil(() => Harness.Shown("Login"), what: "the Facebook sign-out");
		Assert.False(FB.IsLoggedIn);
		Assert.Equal(guestId, Global.userId);
		Assert.Equal(guestName, Global.playerName);
		Assert.True(Harness.Shown(guestName));
		Assert.False(Harness.Shown("fb_" + FB.TestUserId));
		Assert.True(SFSHandler.GetInstance.IsLoginDone && SFSHandler.GetInstance.IsConnected);
	}

	[Fact]
	public void InvitesFriendsOnlyWhenSignedIn()
	{
		ClearLobby();
		Harness.Click("m_inviteFrndBtnSpr");
		Notice("Please login with Facebook");

		Harness.Click("Login");
		Harness.StepUntil(() => Harness.Shown("Logout"), what: "the Facebook sign-in");
		Harness.Click("m_inviteFrndBtnSpr");
		Notice("Your invitations have been sent!");
	}
}
