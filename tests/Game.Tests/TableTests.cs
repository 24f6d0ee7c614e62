// Joining a table from the buy-in popup and from Play Now, a hand, a hand called off,
// and the rules they rest on: hand names, raise amounts, Play Now's room choice, a split pot.
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

public class TableTests
{
	// Where the winning hand's name (under the pot) and the help meter's hand name are shown.
	const string WinLabel = "at (0, 69)", HelpLabel = "at (-330, -315)";

	// A deal "first seat | second seat | board": hole cards in seat order, then flop, turn and river.
	static void Deal(string cards)
	{
		Harness.GameServer.Deck = () => cards.Split(' ').Where(c => c != "|").ToList();
	}

	static void ToTable(string button)
	{
		Harness.Click(button);
		Harness.StepUntil(() => Me() != null && Harness.Seat(p => p.seatNo != Global.mySeatNo) != null, 30, "the table with another player");
	}

	// Play in the Rookie room's buy-in popup, until the table shows me and another player.
	static void Join()
	{
		Harness.OpenRookieBuyIn();
		ToTable("m_buyInPlayBtnSpr");
	}

	static Player Me() { return Global.mySeatNo < 0 ? null : Harness.Seat(p => p.seatNo == Global.mySeatNo); }
	static Player Bot() { return Harness.Seat(p => p.id == "0"); }

	static string[] ShowLines(string part) { return Harness.Show().Split('\n').Where(l => l.Contains(part)).ToArray(); }

	// The text of a `show` line (between its first and last quote).
	static string QuotedText(string line) { return line.Substring(line.IndexOf('"') + 1, line.LastIndexOf('"') - line.IndexOf('"') - 1); }

	// The text of the first object shown at the place, or null.
	static string TextAt(string at)
	{
		foreach (string line in ShowLines("\"  " + at))
			return QuotedText(line);
		return null;
	}

	static bool Named(string at) { string s = TextAt(at); return s != null && s.Trim() != string.Empty; }

	static string BetText() { return QuotedText(ShowLines("sprite m_betSpr  ").Single()); }

	static void MyTurn() { Harness.StepUntil(() => Harness.Shown("m_foldBtnSpr"), 30, "my turn"); }

	// At each of my turns: check when I may, else call; until done.
	static void CallOrCheckUntil(Func<bool> done, string what)
	{
		for (;;)
		{
			Harness.StepUntil(() => done() || Harness.Shown("m_callBtnSpr") || Harness.Shown("m_checkBtnSpr"), 30, what);
			if (done())
				return;
			Harness.Click(Harness.Shown("m_checkBtnSpr") ? "m_checkBtnSpr" : "m_callBtnSpr");
		}
	}

	static void SetChips(long chips)
	{
		Global.chipBalance = chips;
		Harness.SetRecordChips(chips);
	}

	[Fact]
	public void PlayInTheBuyInPopupSeatsMeWithTheChosenChips()
	{
		Harness.ToClearLobby("texas");
		Harness.OpenRookieBuyIn();
		Program.Run("slide buyin 0.5");
		Assert.True(Harness.Shown("$1100"));
		Harness.GameServer.HandPause = 3600;
		ToTable("m_buyInPlayBtnSpr");
		Assert.Equal(0, Global.currentRoomIndx);
		Assert.Equal(3, Global.mySeatNo);
		Assert.Equal(1100, Me().chips);
		Assert.Equal(2000, Bot().chips);
		foreach (string label in new[] { "bg_rookie", "table_green", Global.playerName, "1100", Bot().name, "2000", "m_playerSlotSpr", "m_otherPlayerSlotSpr" })
			Assert.True(Harness.Shown(label), label + " is not on screen");
	}

	[Fact]
	public void PlayNowJoinsTheRichestRoomTheChipsAfford()
	{
		Harness.ToClearLobby("texas");
		Harness.GameServer.HandPause = 3600;
		ToTable("m_playNowBtnSpr");
		Assert.Equal(2, Global.currentRoomIndx);
		Assert.Equal(4800, Me().chips);
		Assert.True(Harness.Shown("bg_pro") && Harness.Shown("table_blue") && Harness.Shown("4800"));
	}

	[Fact]
	public void PlayNowSkipsLockedRoomsAndSendsThePoorToTheStore()
	{
		Harness.ToClearLobby("texas");
		SetChips(150);
		Harness.Click("m_playNowBtnSpr");
		Harness.StepUntil(() => Harness.Shown("m_storePopupSpr"), 30, "the store");
		Harness.Click("m_storePopupCloseBtnSpr");
		Harness.StepUntil(() => !Harness.Shown("m_storePopupSpr"), 30, "the store to close");

		// Macau (20000) is locked; Vegas (10000, bet 1000) is unlocked: 25500 chips buy in for 25000 there.
		SetChips(25500);
		Global.userUnlockedRooms.Add("Vegas");
		Harness.GameServer.HandPause = 3600;
		ToTable("m_playNowBtnSpr");
		Assert.Equal(3, Global.currentRoomIndx);
		Assert.Equal(25000, Me().chips);
		Assert.True(Harness.Shown("table_red"));
	}

	[Fact]
	public void AHandCalledAndCheckedToTheShowdownPaysTheWinner()
	{
		Harness.ToClearLobby("texas");
		Deal("K-0 J-1 | 2-1 4-3 | K-2 J-3 7-0 9-1 3-2");
		Join();
		Harness.GameServer.HandPause = 3600;
		CallOrCheckUntil(() => Named(WinLabel), "the winning hand");
		Assert.Equal(5, ShowLines("GameCard").Length);
		Assert.Equal("Two Pair", TextAt(WinLabel));
		Assert.Equal("Two Pair", TextAt(HelpLabel));
		Harness.Run(0.5f);
		// The winning board cards rise, the others sink; the pot went to my seat.
		Assert.Equal("K J 9", string.Join(" ", ShowLines("GameCard").Where(l => l.EndsWith(", 10)")).Select(l => l.Split('"')[1])));
		Assert.True(Harness.Shown("40") && Harness.Shown("220") && Harness.Shown("1980"));
		Assert.Equal(220, Me().chips);
		Assert.Equal(5020, Global.chipBalance);
		Assert.Equal(5020, Harness.Record.Chips);
		Assert.Equal(new long[] { 1, 1, 7, 40, 20, 5 }, new long[] { Global.totalHands, Global.totalWins, Global.bestHand, Global.bestWin, Global.bestBet, Global.xp });
		Harness.StepUntil(() => Me().cards == string.Empty && ShowLines("GameCard").Length == 0 && !Named(WinLabel), 30, "the table to clear");
	}

	[Fact]
	public void ARaiseWithTheBetSliderThenAFold()
	{
		Harness.ToClearLobby("texas");
		Deal("2-1 7-3 | A-0 A-1 | K-2 J-3 9-0 5-1 3-2");
		Join();
		Harness.GameServer.HandPause = 3600;
		MyTurn();
		Program.Run("slide bet 0.5");
		Assert.Equal("80", BetText());
		Harness.Click("m_raiseBtnSpr");
		Harness.StepUntil(() => ShowLines("GameCard").Length == 3 && Harness.Shown("m_foldBtnSpr"), 30, "my turn on the flop");
		// The bot checked at once on the flop: the glow of its short turn brings no timer back.
		Harness.Run(0.5f);
		Assert.Single(ShowLines("m_timerSpr"));
		Assert.Equal(new long[] { 110, 1910 }, new[] { Me().chips, Bot().chips });
		Assert.True(Harness.Shown("Pot Value $180"));
		Harness.Click("m_foldBtnSpr");
		Harness.StepUntil(() => Named(WinLabel), 30, "the bot's winning hand");
		Assert.Equal("One Pair", TextAt(WinLabel));
		Assert.True(Harness.Shown("FOLD"));
		Assert.Equal(2090, Bot().chips);
		Assert.Equal(4910, Global.chipBalance);
		Assert.Equal(4910, Harness.Record.Chips);
		Assert.Equal(new long[] { 1, 0, 90, 3 }, new long[] { Global.totalHands, Global.totalWins, Global.bestBet, Global.xp });
	}

	[Fact]
	public void RaiseAmountsFollowTheStackInTexasAndThePotInOmaha()
	{
		// No-limit: the stack (190 after my small blind) times the slider, down to a whole min bet (20).
		Harness.ToClearLobby("texas");
		Join();
		MyTurn();
		Program.Run("slide bet 1");
		Assert.Equal("180", BetText());
		Assert.True(Harness.Shown("m_raiseBtnSpr"));
		Program.Run("slide bet 0.05");
		Assert.Equal("0", BetText());
		Assert.True(Harness.Shown("m_raiseBtnDisSpr"));

		// Omaha, pot limit in steps of half the min bet: before the flop twice the raise plus the pot
		// less my bet (40 + 30 - 10); after it the pot shown (40) less my bet this round.
		Harness.ToClearLobby("omaha");
		Join();
		MyTurn();
		Program.Run("slide bet 1");
		Assert.Equal("60", BetText());
		Program.Run("slide bet 0.5");
		Assert.Equal("30", BetText());
		Harness.Click("m_callBtnSpr");
		Harness.StepUntil(() => ShowLines("GameCard").Length == 3 && Harness.Shown("m_foldBtnSpr") && Me().CurrentRoundBet == 0, 30, "my turn on the flop, my bet in the pot");
		Program.Run("slide bet 1");
		Assert.Equal("40", BetText());
	}

	// One hand per deal, each from a new start (the next hand is held back while the names are read).
	static void AssertHandNames(string type, string[][] hands)
	{
		List<string> seen = new List<string>();
		foreach (string[] hand in hands)
		{
			Harness.ToClearLobby(type);
			Deal(hand[1]);
			Join();
			Harness.GameServer.HandPause = 3600;
			Harness.StepUntil(() => Global.gameId > 0, 30, "the deal");
			CallOrCheckUntil(() => Named(WinLabel) || Global.gameId == 0, "the end of the hand");
			seen.Add(TextAt(HelpLabel) + " / " + (Named(WinLabel) ? TextAt(WinLabel) : "no label") + "  (" + hand[1] + ")");
		}
		Assert.Equal(string.Join("\n", hands.Select(h => h[0] + " / " + h[0] + "  (" + h[1] + ")")), string.Join("\n", seen));
	}

	[Fact]
	public void TexasHandsAreNamedByTheHelpMeterAndTheWinningLabel()
	{
		AssertHandNames("texas", new[] {
			new[] { "Royal Flush", "A-0 K-0 | 2-1 7-3 | Q-0 J-0 10-0 3-2 5-1" },
			new[] { "Straight Flush", "9-0 8-0 | 2-1 3-3 | 7-0 6-0 5-0 K-2 J-1" },
			new[] { "Four of a Kind", "9-0 9-1 | 2-1 4-3 | 9-2 9-3 K-0 7-1 J-2" },
			new[] { "Full House", "K-0 K-1 | 2-3 4-1 | K-2 7-0 7-1 J-3 3-2" },
			new[] { "Flush", "A-0 9-0 | 2-1 4-3 | K-0 7-0 3-0 J-2 Q-1" },
			new[] { "Straight", "9-0 8-1 | 2-1 2-3 | 7-2 6-3 5-0 K-1 J-2" },
			new[] { "Straight", "A-0 K-1 | 2-1 3-3 | Q-2 J-3 10-0 4-1 7-2" },
			new[] { "Three of a Kind", "7-0 7-1 | 2-1 4-3 | 7-2 K-0 J-1 9-3 3-2" },
			new[] { "Two Pair", "K-0 J-1 | 2-1 4-3 | K-2 J-3 7-0 9-1 3-2" },
			new[] { "One Pair", "A-0 A-1 | 2-1 4-3 | K-2 J-3 7-0 9-1 3-2" },
			new[] { "High Card", "A-0 Q-1 | 2-1 4-3 | K-2 J-3 7-0 9-1 3-2" },
		});
	}

	[Fact]
	public void OmahaHandsAreNamedByTheHelpMeterAndTheWinningLabel()
	{
		AssertHandNames("omaha", new[] {
			new[] { "Royal Flush", "A-0 K-0 2-1 3-3 | 4-1 5-3 9-2 9-1 | Q-0 J-0 10-0 6-2 7-1" },
			new[] { "Straight Flush", "9-0 8-0 2-1 3-3 | 4-1 4-3 Q-2 K-1 | 7-0 6-0 5-0 K-2 J-1" },
			new[] { "Four of a Kind", "9-0 9-1 2-1 3-3 | 4-1 4-3 Q-2 Q-1 | 9-2 9-3 K-0 7-1 J-2" },
			new[] { "Full House", "K-0 K-1 2-1 3-3 | 5-1 6-3 Q-2 10-1 | K-2 7-0 7-1 J-3 4-2" },
			new[] { "Flush", "A-0 9-0 2-1 3-3 | 5-1 6-3 10-2 8-1 | K-0 7-0 4-0 J-2 Q-1" },
			new[] { "Straight", "9-0 8-1 2-1 2-3 | Q-2 A-1 4-3 10-3 | 7-2 6-3 5-0 K-1 J-2" },
			new[] { "Straight", "A-0 K-1 2-1 3-3 | 5-1 6-3 8-2 8-3 | Q-2 J-3 10-0 4-1 7-2" },
			new[] { "Three of a Kind", "7-0 7-1 2-1 3-3 | 5-1 6-3 Q-2 2-2 | 7-2 K-0 J-1 9-3 4-2" },
			new[] { "Two Pair", "K-0 J-1 2-1 3-3 | 5-1 6-3 Q-2 2-2 | K-2 J-3 7-0 9-1 4-2" },
			new[] { "One Pair", "A-0 A-1 2-1 3-3 | 5-1 6-3 Q-2 2-2 | K-2 J-3 7-0 9-1 4-2" },
			new[] { "High Card", "A-0 Q-1 2-1 3-3 | 5-1 6-3 8-2 2-2 | K-2 J-3 7-0 9-1 4-2" },
		});
	}

	// The board cards of my winning hand rise: a straight flush among other cards, a full house
	// whose pairs come before its three of a kind, and Omaha's best board cards beside two hole cards.
	[Fact]
	public void TheWinningHandsBoardCardsRise()
	{
		string[][] hands = {
			new[] { "texas", "9-0 K-1 | 2-1 3-3 | 8-0 7-0 6-0 5-0 J-2", "8 7 6 5" },
			new[] { "texas", "K-0 A-1 | 9-1 4-3 | A-0 5-0 5-1 K-1 K-2", "A K K" },
			new[] { "omaha", "A-0 Q-1 2-1 3-3 | 5-1 6-3 8-2 2-2 | K-2 J-3 7-0 9-1 4-2", "K J 9" },
		};
		foreach (string[] hand in hands)
		{
			Harness.ToClearLobby(hand[0]);
			Deal(hand[1]);
			Join();
			Harness.GameServer.HandPause = 3600;
			CallOrCheckUntil(() => Named(WinLabel), "the winning hand");
			Harness.Run(0.5f);
			Assert.Equal(hand[2], string.Join(" ", ShowLines("GameCard").Where(l => l.EndsWith(", 10)")).Select(l => l.Split('"')[1])));
		}
	}

	[Fact]
	public void ASplitPotPaysMeAsTheSecondWinner()
	{
		// Bob sits first (seat 3, the bot 4) and waits; I sit at 5; Bob leaves, his hand is called off and
		// the bot and I play. The board's straight ties: I am the second winner.
		Harness.ToClearLobby("texas");
		Deal("2-1 3-2 | 2-3 3-0 | 5-0 6-1 7-2 8-3 9-0");
		OtherPlayer bob = OtherPlayer.Connect("Bob");
		bob.Join(1000);
		Harness.StepUntil(() => bob.Seated, 30, "Bob seated");
		Join();
		bob.Send(SFSConstants.CMD_JOIN_LOBBY);
		Harness.StepUntil(() => Harness.Seat(p => p.name == "Bob") == null && Me().cards != string.Empty, 30, "my hand with the bot");
		Harness.GameServer.HandPause = 3600;
		CallOrCheckUntil(() => Named(WinLabel), "the winning hand");
		Assert.Equal(5, Global.mySeatNo);
		Assert.Equal("Straight", TextAt(WinLabel));
		Assert.Equal(new long[] { 200, 5000, 5000, 1, 5 }, new long[] { Me().chips, Global.chipBalance, Harness.Record.Chips, Global.totalWins, Global.bestHand });
	}

	[Fact]
	public void AHandCalledOffByTheServerClearsTheTable()
	{
		Harness.ToClearLobby("texas");
		Deal("A-0 A-1 | 2-1 7-3 | K-2 J-3 9-0 5-1 3-2");
		Join();
		OtherPlayer bob = OtherPlayer.Connect("Bob");
		bob.Plays = true;
		bob.Join(1000);
		Harness.StepUntil(() => Harness.Seat(p => p.name == "Bob") != null, 30, "Bob at the table");
		// I win this hand against the bot; the next is mine and Bob's: after its flop he leaves, so it cannot go on.
		CallOrCheckUntil(() => Bot() == null && ShowLines("GameCard").Length == 3 && Harness.Shown("m_foldBtnSpr"), "my turn on the flop with Bob");
		Harness.GameServer.HandPause = 3600;
		Assert.Equal(200, Me().chips);
		bob.Send(SFSConstants.CMD_JOIN_LOBBY);
		Harness.StepUntil(() => Harness.Seat(p => p.name == "Bob") == null && Me().cards == string.Empty, 30, "the cleanup");
		Assert.Empty(ShowLines("GameCard"));
		Assert.Empty(ShowLines("Card" + Global.mySeatNo + " "));
		Assert.Equal(0, Me().bet);
		Assert.Equal(220, Me().chips);
		Assert.Equal(5020, Global.chipBalance);
		Assert.Equal(5020, Harness.Record.Chips);
		Assert.True(Harness.Shown("220"));
	}
}
