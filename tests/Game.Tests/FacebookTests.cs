// Facebook sign-in and sign-out from the lobby, and invite friends.
using System;
using Facebook.Unity;
using UnityEngine;
using Xunit;

public class FacebookTests
{
	[Fact]
	public void SignsInWithFacebookAndOutAgain()
	{
		// The guest's id and name are kept so that the sign-out can be checked to bring back this
		// same guest and not a new one.
		Harness.ToClearLobby();
		string guestId = Global.userId;
		string guestName = Global.playerName;
		Assert.True(Harness.Shown("Login"));

		Harness.Click("Login");
		Harness.StepUntil(() => Harness.Shown("Logout"), what: "the Facebook sign-in");
		// After sign-in the game takes the Facebook test user's id, name and email, the backend
		// record is renamed to that user, and the game server login is done again.
		Assert.Equal(FB.TestUserId, Global.userId);
		Assert.Equal(FB.TestUserName, Global.playerName);
		Assert.Equal(FB.TestUserEmail, Global.playerEmail);
		Assert.True(Harness.Shown(FB.TestUserName) && Harness.Shown("fb_" + FB.TestUserId));
		Assert.Equal(FB.TestUserName, Harness.Record.Name);
		Assert.True(SFSHandler.GetInstance.IsLoginDone && SFSHandler.GetInstance.IsConnected);

		Harness.Click("Logout");
		// Sign-out is checked to be complete: the Facebook session is closed, the saved guest
		// identity is shown again, the fb_ picture is gone, and the game server is connected
		// again.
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
		Harness.ToClearLobby();
		// As a guest, the invite button only brings up a notice asking for Facebook sign-in. Once
		// signed in, the same button reports that the invitations were sent.
		Harness.Click("m_inviteFrndBtnSpr");
		Harness.CloseNotice("Please login with Facebook");

		Harness.Click("Login");
		Harness.StepUntil(() => Harness.Shown("Logout"), what: "the Facebook sign-in");
		Harness.Click("m_inviteFrndBtnSpr");
		Harness.CloseNotice("Your invitations have been sent!");
	}
}
