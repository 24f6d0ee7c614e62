// Others joining and leaving, seat pictures, table chat, leaving the table, rebuy, level up,
// and the chat wrapping rule. A second player is an OtherPlayer on his own connection.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SeatTests
{
	static GameHandler GH { get { return GameObject.Find("GameHandler").GetComponent<GameHandler>(); } }

	static bool Has(Transform t, Func<GameObject, bool> what)
	{
		if (what(t.gameObject)) return true;
		for (int i = 0; i < t.childCount; i++)
			if (Has(t.GetChild(i), what)) return true;
		return false;
	}

	static bool HasSprite(Player p, string name)
	{
		return p != null && Has(p.transform, go => go.GetComponent<SpriteRenderer>() != null && go.GetComponent<SpriteRenderer>().sprite != null && go.GetComponent<SpriteRenderer>().sprite.name == name);
	}

	static bool HasText(Player p, string text)
	{
		return p != null && Has(p.transform, go => go.GetComponent<TextMesh>() != null && go.GetComponent<TextMesh>().text == text);
	}

	// From a new start through the lobby, a click on the Rookie room and Play in its buy-in popup.
	static void ToTable()
	{
		Harness.ToLobby();
		FromLobbyToTable();
	}

	// From the lobby with its special sale open: close it and the spin wheel, then the Rookie room.
	static void FromLobbyToTable()
	{
		Harness.CloseSpecialSaleAndSpinWheel();
		Harness.OpenRookieBuyIn();
		Harness.Click("m_buyInPlayBtnSpr");
		Harness.StepUntil(() => Global.mySeatNo > -1 && Harness.Shown("m_homeBtnSpr") && Harness.Seat(p => p.id == "0") != null
			&& !Harness.Shown("m_playNowBtnSpr") && !Harness.Shown("TransitionPatch1"), 30, "the table with the bot");
	}

	[Fact]
	public void OthersJoinAndLeaveTheTableWithTheirPictures()
	{
		ToTable();
		Player bot = Harness.Seat(p => p.id == "0");
		Assert.True(HasSprite(bot, "m_guestProfPics_" + GameSettings.GetInstance.GetProfPicIdByName(bot.name)), "the bot's picture");

		OtherPlayer bob = OtherPlayer.Connect("Bob", 6);
		bob.Join(1000);
		Harness.StepUntil(() => bob.Seat > -1 && HasSprite(Harness.Seat(p => p.name == "Bob"), "m_guestProfPics_6"), 30, "Bob's seat with his avatar");
		Player seat = Harness.Seat(p => p.name == "Bob");
		Assert.Equal(bob.Seat, seat.seatNo);
		Assert.Equal(bob.Id, seat.id);
		Assert.True(Harness.Shown("Bob") && HasText(seat, "1000"));

		bob.Send(SFSConstants.CMD_JOIN_LOBBY);
		Harness.StepUntil(() => Harness.Seat(p => p.name == "Bob") == null && !Harness.Shown("Bob"), 30, "Bob's seat to go");
		Assert.NotNull(Harness.Seat(p => p.seatNo == Global.mySeatNo));
	}

	[Fact]
	public void TableChatSendsReceivesAndSignalsWhileHidden()
	{
		ToTable();
		GameHandler gh = GH;
		OtherPlayer bob = OtherPlayer.Connect("Bob", 2);
		bob.Join(1000);
		Harness.StepUntil(() => Harness.Seat(p => p.name == "Bob") != null, 30, "Bob at the table");

		Harness.Click("m_chatBtnSpr");
		Assert.True(gh.m_chat.gameObject.activeInHierarchy && gh.m_chatInputTxtField.gameObject.activeInHierarchy);
		Program.Run("type   hello table ");
		Assert.Equal(string.Empty, gh.m_chatInputTxtField.text);
		Harness.StepUntil(() => Harness.Shown("hello table") && bob.Heard.Contains(Global.playerName + ": hello table"), 30, "the chat line");
		Assert.True(Harness.Shown(Global.playerName + " : "));
		Assert.False(gh.m_chatIndicator.activeSelf);

		Harness.Click("m_chatBtnDisabledSpr");
		Assert.False(Harness.Shown("hello table") || gh.m_chatInputTxtField.gameObject.activeInHierarchy);
		bob.Say("this message is long enough to wrap");
		Harness.StepUntil(() => gh.m_chatIndicator.activeSelf, 30, "the chat indicator");

		Harness.Click("m_chatBtnSpr");
		Assert.False(gh.m_chatIndicator.activeSelf);
		Assert.True(Harness.Shown("this message is\\nlong enough to\\nwrap") && Harness.Shown("Bob : "));

		// An unread line does not follow us to the lobby.
		Harness.Click("m_chatBtnDisabledSpr");
		bob.Say("bye");
		bob.Plays = true;
		// Left on our turn: the server waits for us, so nothing is on its way while we leave.
		Harness.StepUntil(() => gh.m_chatIndicator.activeSelf && Harness.Shown("m_foldBtnSpr"), 30, "the chat indicator on our turn");
		Harness.Click("m_homeBtnSpr");
		if (Harness.Showing("Leave the table anyway?")) Harness.Click("Yes");
		Harness.StepUntil(() => Harness.Shown("m_playNowBtnSpr") && !Harness.Shown("table_green"), 30, "the lobby");
		Assert.False(gh.m_chatIndicator.activeInHierarchy || gh.m_chat.gameObject.activeInHierarchy);
	}

	[Fact]
	public void ChatLinesWrapWithinTheNamesBudgetAndStackByTheirHeight()
	{
		ToTable();
		GameHandler gh = GH;
		gh.UpdateChatTxt("Bob", "hi there", false);
		gh.UpdateChatTxt("Bob", "the quick brown fox jumps over the lazy dog", false);      // 16 characters a line
		gh.UpdateChatTxt("Alexandra", "abcdefghijklmnopqrstuvwx", false);                  // no space: cut after 9
		gh.UpdateChatTxt("Alexandra", "", false);                                          // nothing to post
		Transform content = gh.m_chatScroll.viewport.GetChild(0);
		Assert.Equal(3, content.childCount);
		string[] msgs = Enumerable.Range(0, 3).Select(i => content.GetChild(i).GetChild(1).GetComponent<Text>().text).ToArray();
		Assert.Equal(new[] { "hi there", "the quick brown\nfox jumps over\nthe lazy dog", "abcdefghi\njklmnopqr\nstuvwx" }, msgs);
		// A line of one row is 27 high, n breaks are 22n + 5.
		Assert.Equal(-27f, content.GetChild(1).localPosition.y - content.GetChild(0).localPosition.y, 3);
		Assert.Equal(-49f, content.GetChild(2).localPosition.y - content.GetChild(1).localPosition.y, 3);
	}

	[Fact]
	public void LeavingWithChipsInThePotAsksFirstAndReturnsToTheLobby()
	{
		ToTable();
		// On our turn with the blind in: the server waits for us, so nothing is on its way while we leave.
		Harness.StepUntil(() => Harness.Seat(p => p.seatNo == Global.mySeatNo).bet > 0 && Harness.Shown("m_foldBtnSpr"), 30, "our turn with the blind in");
		Harness.Click("m_homeBtnSpr");
		Harness.StepUntil(() => Harness.Showing("Leave the table anyway?"), 5, "the question");
		Harness.Click("No");
		Harness.StepUntil(() => !Harness.Showing("Leave the table anyway?"), 5, "the question to close");
		Assert.True(Harness.Shown("m_homeBtnSpr") && Global.mySeatNo > -1);

		Harness.Click("m_homeBtnSpr");
		Harness.StepUntil(() => Harness.Showing("Leave the table anyway?"), 5, "the question again");
		Harness.Click("Yes");
		Harness.StepUntil(() => Harness.Shown("m_playNowBtnSpr") && Harness.Shown("room_rookie") && !Harness.Shown("table_green"), 30, "the lobby");
		Assert.Equal(-1, Global.mySeatNo);
		Assert.Null(Harness.Seat(p => true));
		foreach (string gone in new[] { "m_homeBtnSpr", "m_chatBtnSpr", "m_foldBtnDisSpr", "m_potChipsSpr", "m_helpMeterBtnBGSpr", "m_gsBGBottomPatchSpr" })
			Assert.False(Harness.Shown(gone), gone + " is still on screen");

		// and the lobby takes us to a table again.
		Harness.StepUntil(() => Harness.Shown("m_specialSaleCloseBtnSpr"), 10, "the special sale");
		FromLobbyToTable();
		Harness.StepUntil(() => Harness.Seat(p => p.seatNo == Global.mySeatNo).bet > 0, 30, "the blinds");
	}

	[Fact]
	public void RebuyAtTheTableWhenChipsRunLowAndAnothersBuyInShows()
	{
		ToTable();
		int me = Global.mySeatNo;
		// Bob sits with less than the big blind, so the bot stays and he sits out.
		OtherPlayer bob = OtherPlayer.Connect("Bob", 3);
		bob.Join(10);
		Harness.StepUntil(() => HasText(Harness.Seat(p => p.name == "Bob"), "10"), 30, "Bob at the table");

		// We lose to the bot until less than the big blind (20) is left: with a stack that is no multiple
		// of 20 we raise all the multiples (bet slider at the top) and fold at our next turn, else we fold.
		bool raised = false;
		Harness.StepUntil(() => {
			if (Harness.Shown("m_foldBtnSpr"))
			{
				if (!raised && Harness.Seat(p => p.seatNo == me).chips % 20 != 0)
				{
					Program.Run("slide bet 1");
					Harness.Click("m_raiseBtnSpr");
					raised = true;
				}
				else Harness.Click("m_foldBtnSpr");
			}
			return Harness.Shown("m_buyInPlayBtnSpr");
		}, 30, "the buy-in popup at the table");
		Player mine = Harness.Seat(p => p.seatNo == me);
		Assert.Equal(10, mine.chips);

		// Our rebuy of the minimum goes on the seat (the next hand's blind may already be in).
		Harness.Click("m_buyInPlayBtnSpr");
		Harness.StepUntil(() => mine.chips + mine.bet == 210 && HasText(mine, mine.chips.ToString()), 30, "our rebuy on the seat");
		Assert.False(Harness.Shown("m_buyInPlayBtnSpr"));

		// Bob's buy-in shows on his seat (a hand with him may start at once).
		Player his = Harness.Seat(p => p.name == "Bob");
		bob.Send(SFSConstants.CMD_BUYIN, "buyIn", 500);
		Harness.StepUntil(() => his.chips + his.bet == 510 && HasText(his, his.chips.ToString()), 30, "Bob's buy-in");
	}

	[Fact]
	public void LevelUpGivesTheRewardAndNamesTheRoomItUnlocks()
	{
		ToTable();
		GameHandler gh = GH;
		// One point short of level 3, which unlocks Macau; our next move earns the point.
		Global.level = 2;
		Global.xp = 99;
		Harness.StepUntil(() => Harness.Shown("m_foldBtnSpr"), 30, "our turn");
		Player mine = Harness.Seat(p => p.seatNo == Global.mySeatNo);
		long chips = Global.chipBalance + mine.bet;
		// The bot waits, so nothing is on its way to the table while we leave it.
		Harness.GameServer.BotPause = 2f;
		Harness.Click(Harness.Shown("m_checkBtnSpr") ? "m_checkBtnSpr" : "m_callBtnSpr");
		Harness.StepUntil(() => Global.level == 3, 30, "the level up");
		Assert.Equal(chips + 1000, Global.chipBalance + mine.bet);
		Assert.True(gh.m_levelUpAnim.activeSelf && Harness.Shown("Level Up! You reached level 3") && Harness.Shown("Reward: 1000 chips"));
		Assert.Contains("Macau", Global.userUnlockedRooms);

		// Leaving while the animation plays; back in the lobby the notice names the room.
		Harness.Click("m_homeBtnSpr");
		Harness.StepUntil(() => Harness.Showing("Leave the table anyway?"), 5, "the question");
		Harness.Click("Yes");
		Harness.StepUntil(() => Harness.Showing("You unlocked the Macau room."), 30, "the room notice");
		Harness.Click("OK");
		Harness.StepUntil(() => Harness.Shown("m_specialSaleCloseBtnSpr"), 10, "the special sale after the notice");
		Harness.Click("m_specialSaleCloseBtnSpr");
		Harness.StepUntil(() => !gh.m_levelUpAnim.activeSelf && !Harness.Shown("Level Up! You reached level 3"), 5, "the level up to end");

		// The next level up (in the lobby) is not silent.
		chips = Global.chipBalance;
		Global.xp = 200;
		Harness.StepUntil(() => Global.level == 4, 5, "the next level up");
		Harness.Run(0.2f);
		Assert.True(gh.m_levelUpAnim.activeSelf && Harness.Shown("Level Up! You reached level 4"));
		Assert.Equal(chips + 1500, Global.chipBalance);
		// and neither is one after an animation that played to its end.
		Harness.StepUntil(() => !gh.m_levelUpAnim.activeSelf, 5, "the animation to end");
		Global.xp = 400;
		Harness.StepUntil(() => Global.level == 5, 5, "the third level up");
		Harness.Run(0.2f);
		Assert.True(gh.m_levelUpAnim.activeSelf && Harness.Shown("Level Up! You reached level 5"));
	}
}
