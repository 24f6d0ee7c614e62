// Jobs 6 (others joining and leaving, seat pictures), 7 (table chat), 8 (leaving the table), 9 (rebuy),
// 19 (level up), and the chat wrapping rule. A second player is a second Sfs2X connection driven here.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Servers;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using Xunit;

public class SeatTests
{
	// Another player: a backend guest of his own, logged in to the game server on his own connection.
	class Client
	{
		readonly SmartFox m_sfs = new SmartFox();
		public readonly string Id, Name;
		public int Seat = -1;
		public bool LoggedIn;
		public readonly List<string> Heard = new List<string>();

		public Client(string name, int avatarId)
		{
			PlayerRecord r = Store.Add(new PlayerRecord { DeviceId = "seat-test-" + Guid.NewGuid().ToString("N"), Chips = 5000, Level = 1, AvatarId = avatarId, BestHand = -1 });
			Id = r.Id;
			Name = r.Name = name;
			m_sfs.AddEventListener(SFSEvent.CONNECTION, e => m_sfs.Send(new LoginRequest(name, string.Empty, "Poker")));
			m_sfs.AddEventListener(SFSEvent.LOGIN, e => Send(SFSConstants.CMD_CREATE_USER, "id", Id, "name", name));
			m_sfs.AddEventListener(SFSEvent.PUBLIC_MESSAGE, e => Heard.Add(((User)e.Params["sender"]).Name + ": " + e.Params["message"]));
			m_sfs.AddEventListener(SFSEvent.EXTENSION_RESPONSE, e => OnReply((string)e.Params["cmd"], (ISFSObject)e.Params["params"]));
			m_sfs.Connect(Global.sfsHost, Global.sfsPort);
			Await(() => { Pump(); return LoggedIn; }, name + "'s login");
		}

		public void Pump() { m_sfs.ProcessEvents(); }

		public void Send(string cmd, params object[] kv)
		{
			SFSObject o = new SFSObject();
			for (int i = 0; i < kv.Length; i += 2)
			{
				if (kv[i + 1] is string) o.PutUtfString((string)kv[i], (string)kv[i + 1]);
				else o.PutLong((string)kv[i], Convert.ToInt64(kv[i + 1]));
			}
			m_sfs.Send(new ExtensionRequest(cmd, o));
		}

		public void Join(long buyIn) { Send(SFSConstants.CMD_JOIN_ROOM, "room", "Rookie", "type", "texas", "buyIn", buyIn); }
		public void Say(string msg) { m_sfs.Send(new PublicMessageRequest(msg)); }

		void OnReply(string cmd, ISFSObject d)
		{
			if (cmd == SFSConstants.CMD_CREATE_USER) LoggedIn = true;
			else if (cmd == SFSConstants.CMD_JOIN_ROOM)
			{
				ISFSArray players = d.GetSFSArray("players");
				for (int i = 0; i < players.Size(); i++)
					if (players.GetSFSArray(i).GetUtfString(1) == Name) Seat = players.GetSFSArray(i).GetSFSArray(4).GetSFSArray(4).GetInt(2);
			}
		}
	}

	static GameHandler GH { get { return GameObject.Find("GameHandler").GetComponent<GameHandler>(); } }

	// The seat objects at the table (Player.Init puts them under GameHandler).
	static Player Seat(Func<Player, bool> which)
	{
		Transform t = GameObject.Find("GameHandler").transform;
		for (int i = 0; i < t.childCount; i++)
		{
			Player p = t.GetChild(i).GetComponent<Player>();
			if (p != null && t.GetChild(i).gameObject.activeInHierarchy && which(p)) return p;
		}
		return null;
	}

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

	// Server replies come in real time, not in game time: steps frames until the condition holds,
	// failing after 30 s of real time or on a script error.
	static void Await(Func<bool> condition, string what)
	{
		System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
		while (clock.Elapsed.TotalSeconds < 30)
		{
			Harness.Run(Harness.Frame);
			if (condition()) return;
			Engine.WaitForDownloads(10000);
			System.Threading.Thread.Yield();
		}
		Assert.Fail("timed out waiting for " + what);
	}

	static bool Showing(string part) { return Harness.Show().Contains(part); }

	// From a new start through the lobby, a click on the Rookie room and Play in its buy-in popup.
	static void ToTable()
	{
		Harness.ToLobby();
		FromLobbyToTable();
	}

	// From the lobby with its special sale open: close it and the spin wheel, then the Rookie room.
	static void FromLobbyToTable()
	{
		Harness.Click("m_specialSaleCloseBtnSpr");
		Harness.StepUntil(() => Harness.Shown("m_spinWheelCrossBtnSpr"), 10, "the spin wheel");
		Harness.Run(1f);   // its opening tweens end first (closing within 0.3 s throws in SpinWheelHandler's day tween)
		Harness.Click("m_spinWheelCrossBtnSpr");
		Harness.StepUntil(() => !Harness.Shown("m_spinWheelCrossBtnSpr"), 10, "the spin wheel to close");
		Harness.Click("room_rookie");
		Harness.StepUntil(() => Harness.Shown("m_buyInPlayBtnSpr"), 10, "the buy-in popup");
		Harness.Click("m_buyInPlayBtnSpr");
		Await(() => Global.mySeatNo > -1 && Harness.Shown("m_homeBtnSpr") && Seat(p => p.id == "0") != null
			&& !Harness.Shown("m_playNowBtnSpr") && !Harness.Shown("TransitionPatch1"), "the table with the bot");
	}

	[Fact]
	public void OthersJoinAndLeaveTheTableWithTheirPictures()
	{
		ToTable();
		Player bot = Seat(p => p.id == "0");
		Assert.True(HasSprite(bot, "m_guestProfPics_" + GameSettings.GetInstance.GetProfPicIdByName(bot.name)), "the bot's picture");

		Client bob = new Client("Bob", 6);
		bob.Join(1000);
		Await(() => { bob.Pump(); return bob.Seat > -1 && HasSprite(Seat(p => p.name == "Bob"), "m_guestProfPics_6"); }, "Bob's seat with his avatar");
		Player seat = Seat(p => p.name == "Bob");
		Assert.Equal(bob.Seat, seat.seatNo);
		Assert.Equal(bob.Id, seat.id);
		Assert.True(Harness.Shown("Bob") && HasText(seat, "1000"));

		bob.Send(SFSConstants.CMD_JOIN_LOBBY);
		Await(() => { bob.Pump(); return Seat(p => p.name == "Bob") == null && !Harness.Shown("Bob"); }, "Bob's seat to go");
		Assert.NotNull(Seat(p => p.seatNo == Global.mySeatNo));
	}

	[Fact]
	public void TableChatSendsReceivesAndSignalsWhileHidden()
	{
		ToTable();
		GameHandler gh = GH;
		Client bob = new Client("Bob", 2);
		bob.Join(1000);
		Await(() => { bob.Pump(); return Seat(p => p.name == "Bob") != null; }, "Bob at the table");

		Harness.Click("m_chatBtnSpr");
		Assert.True(gh.m_chat.gameObject.activeInHierarchy && gh.m_chatInputTxtField.gameObject.activeInHierarchy);
		Program.Run("type   hello table ");
		Assert.Equal(string.Empty, gh.m_chatInputTxtField.text);
		Await(() => { bob.Pump(); return Harness.Shown("hello table") && bob.Heard.Contains(Global.playerName + ": hello table"); }, "the chat line");
		Assert.True(Harness.Shown(Global.playerName + " : "));
		Assert.False(gh.m_chatIndicator.activeSelf);

		Harness.Click("m_chatBtnDisabledSpr");
		Assert.False(Harness.Shown("hello table") || gh.m_chatInputTxtField.gameObject.activeInHierarchy);
		bob.Say("this message is long enough to wrap");
		Await(() => gh.m_chatIndicator.activeSelf, "the chat indicator");

		Harness.Click("m_chatBtnSpr");
		Assert.False(gh.m_chatIndicator.activeSelf);
		Assert.True(Harness.Shown("this message is\\nlong enough to\\nwrap") && Harness.Shown("Bob : "));

		// An unread line does not follow us to the lobby.
		Harness.Click("m_chatBtnDisabledSpr");
		bob.Say("bye");
		Await(() => gh.m_chatIndicator.activeSelf, "the chat indicator again");
		Harness.Click("m_homeBtnSpr");
		if (Showing("Leave the table anyway?")) Harness.Click("Yes");
		Await(() => Harness.Shown("m_playNowBtnSpr") && !Harness.Shown("table_green"), "the lobby");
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
		Await(() => Seat(p => p.seatNo == Global.mySeatNo).bet > 0, "the blinds");
		Harness.Click("m_homeBtnSpr");
		Harness.StepUntil(() => Showing("Leave the table anyway?"), 5, "the question");
		Harness.Click("No");
		Harness.StepUntil(() => !Showing("Leave the table anyway?"), 5, "the question to close");
		Assert.True(Harness.Shown("m_homeBtnSpr") && Global.mySeatNo > -1);

		Harness.Click("m_homeBtnSpr");
		Harness.StepUntil(() => Showing("Leave the table anyway?"), 5, "the question again");
		Harness.Click("Yes");
		Await(() => Harness.Shown("m_playNowBtnSpr") && Harness.Shown("room_rookie") && !Harness.Shown("table_green"), "the lobby");
		Assert.Equal(-1, Global.mySeatNo);
		Assert.Null(Seat(p => true));
		foreach (string gone in new[] { "m_homeBtnSpr", "m_chatBtnSpr", "m_foldBtnDisSpr", "m_potChipsSpr", "m_helpMeterBtnBGSpr", "m_gsBGBottomPatchSpr" })
			Assert.False(Harness.Shown(gone), gone + " is still on screen");

		// and the lobby takes us to a table again.
		Harness.StepUntil(() => Harness.Shown("m_specialSaleCloseBtnSpr"), 10, "the special sale");
		FromLobbyToTable();
		Await(() => Seat(p => p.seatNo == Global.mySeatNo).bet > 0, "the blinds");
	}

	[Fact]
	public void RebuyAtTheTableWhenChipsRunLowAndAnothersBuyInShows()
	{
		ToTable();
		int me = Global.mySeatNo;
		// Bob sits with less than the big blind, so the bot stays and he sits out.
		Client bob = new Client("Bob", 3);
		bob.Join(10);
		Await(() => { bob.Pump(); return HasText(Seat(p => p.name == "Bob"), "10"); }, "Bob at the table");

		// We lose to the bot until less than the big blind (20) is left: with a stack that is no multiple
		// of 20 we raise all the multiples (bet slider at the top) and fold at our next turn, else we fold.
		bool raised = false;
		Await(() => {
			if (Harness.Shown("m_foldBtnSpr"))
			{
				if (!raised && Seat(p => p.seatNo == me).chips % 20 != 0)
				{
					Program.Run("slide bet 1");
					Harness.Click("m_raiseBtnSpr");
					raised = true;
				}
				else Harness.Click("m_foldBtnSpr");
			}
			return Harness.Shown("m_buyInPlayBtnSpr");
		}, "the buy-in popup at the table");
		Player mine = Seat(p => p.seatNo == me);
		Assert.Equal(10, mine.chips);

		// Our rebuy of the minimum goes on the seat (the next hand's blind may already be in).
		Harness.Click("m_buyInPlayBtnSpr");
		Await(() => mine.chips + mine.bet == 210 && HasText(mine, mine.chips.ToString()), "our rebuy on the seat");
		Assert.False(Harness.Shown("m_buyInPlayBtnSpr"));

		// Bob's buy-in shows on his seat (a hand with him may start at once).
		Player his = Seat(p => p.name == "Bob");
		bob.Send(SFSConstants.CMD_BUYIN, "buyIn", 500);
		Await(() => { bob.Pump(); return his.chips + his.bet == 510 && HasText(his, his.chips.ToString()); }, "Bob's buy-in");
	}

	[Fact]
	public void LevelUpGivesTheRewardAndNamesTheRoomItUnlocks()
	{
		ToTable();
		GameHandler gh = GH;
		// One point short of level 3, which unlocks Macau; our next move earns the point.
		Global.level = 2;
		Global.xp = 99;
		Await(() => Harness.Shown("m_foldBtnSpr"), "our turn");
		Player mine = Seat(p => p.seatNo == Global.mySeatNo);
		long chips = Global.chipBalance + mine.bet;
		Harness.Click(Harness.Shown("m_checkBtnSpr") ? "m_checkBtnSpr" : "m_callBtnSpr");
		Await(() => Global.level == 3, "the level up");
		Assert.Equal(chips + 1000, Global.chipBalance + mine.bet);
		Assert.True(gh.m_levelUpAnim.activeSelf && Harness.Shown("Level Up! You reached level 3") && Harness.Shown("Reward: 1000 chips"));
		Assert.Contains("Macau", Global.userUnlockedRooms);

		// Leaving while the animation plays; back in the lobby the notice names the room.
		Harness.Click("m_homeBtnSpr");
		Harness.StepUntil(() => Showing("Leave the table anyway?"), 5, "the question");
		Harness.Click("Yes");
		Await(() => Showing("You unlocked the Macau room."), "the room notice");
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
