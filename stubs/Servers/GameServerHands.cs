// Stand-in for the SmartFoxServer 2X poker extension's hands (not the real server): deal, blinds, turns, streets, showdown, bot.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace Servers
{
    public partial class GameServer
    {
        // A card is rank * 4 + suit: ranks 2..A are 0..12, suits 0..3 are heart, diamond, spade, club.
        private static readonly string[] RANKS = { "2", "3", "4", "5", "6", "7", "8", "9", "10", "J", "Q", "K", "A" };

        /// <summary>
        /// For tests: when set, each deal puts these cards ("rank-suit") on top of the shuffled deck, in the
        /// order they are dealt: each player's hole cards from the lowest seat up, then flop, turn and river.
        /// </summary>
        public Func<List<string>> Deck;

        private static bool CanAct(Seat p) { return p.InHand && p.Status != 3 && p.Chips > 0; }
        private static IEnumerable<Seat> InHand(Room r) { return r.Taken.Where(p => p.InHand && p.Status != 3); }
        private bool NeedsToAct(Room r, Seat p) { return CanAct(p) && (!p.Acted || p.Bet < r.MaxBet); }

        private void ScheduleHand(Room r)
        {
            if (r.Playing || r.StartPending)
            {
                return;
            }
            r.StartPending = true;
            After(HandPause, () =>
            {
                r.StartPending = false;
                Room now;
                if (m_rooms.TryGetValue(r.Key, out now) && now == r)
                {
                    StartHand(r);
                }
            });
        }

        /// <summary>
        /// Deals a hand to every seat holding at least the big blind, when there are two such.
        /// The bot leaves once two persons can play, and buys in again when short.
        /// </summary>
        private void StartHand(Room r)
        {
            if (r.Playing)
            {
                return;
            }
            if (!r.Taken.Any(p => p.IsBot) && r.Persons.Count() == 1)
            {
                AddBot(r);
            }
            foreach (Seat bot in r.Taken.Where(p => p.IsBot).ToList())
            {
                if (r.Persons.Count(p => p.Chips >= r.MinBet) >= 2)
                {
                    r.Seats[bot.No] = null;
                    Broadcast(r, "cmd_user_left_room", new JsonObject { ["seat"] = I(bot.No) });
                }
                else if (bot.Chips < r.MinBet)
                {
                    long add = r.BotBuyIn - bot.Chips;
                    bot.Chips += add;
                    Broadcast(r, "cmd_buyin", new JsonObject { ["seat"] = I(bot.No), ["chips"] = L(add) });
                }
            }
            List<Seat> dealt = r.Taken.Where(p => p.Chips >= r.MinBet).ToList();
            if (dealt.Count < 2)
            {
                return;
            }
            r.Playing = true;
            r.Version++;
            foreach (Seat p in r.Taken)
            {
                p.Bet = 0;
                p.Status = -1;
                p.Acted = false;
                p.InHand = dealt.Contains(p);
                p.Hole = new List<int>();
            }
            r.Deck = Enumerable.Range(0, 52).OrderBy(c => m_random.Next()).ToList();
            List<int> top = Deck == null ? new List<int>() : Deck().Select(c => Array.IndexOf(RANKS, c.Split('-')[0]) * 4 + int.Parse(c.Split('-')[1])).ToList();
            r.Deck = top.Concat(r.Deck.Except(top)).ToList();
            foreach (Seat p in dealt)
            {
                p.Hole = Draw(r, r.Type == "omaha" ? 4 : 2);
            }
            foreach (Seat p in r.Taken)
            {
                p.Cards = CardsText(p.Hole);
            }
            r.Dealer = NextSeat(r, r.Dealer, p => p.InHand);
            r.SmallBlind = dealt.Count == 2 ? r.Dealer : NextSeat(r, r.Dealer, p => p.InHand);
            r.BigBlind = NextSeat(r, r.SmallBlind, p => p.InHand);
            Pay(r, r.Seats[r.SmallBlind], r.MinBet / 2);
            Pay(r, r.Seats[r.BigBlind], r.MinBet);
            r.MaxBet = r.RoundRaise = r.MinBet;
            r.Turn = NextSeat(r, r.BigBlind, p => NeedsToAct(r, p));
            Broadcast(r, "cmd_game_start", new JsonObject
            {
                ["players"] = A(r.Taken.Select(Entry)),
                ["startSeat"] = I(r.Turn),
                ["smallBlind"] = I(r.SmallBlind),
                ["bigBlind"] = I(r.BigBlind),
                ["dealer"] = I(r.Dealer),
            });
            PromptBot(r);
        }

        /// <summary>
        /// Applies the move of the player in turn. A check facing a bet is a call, a call with
        /// nothing to call a check, and a raise that does not top the highest bet a call. The raise
        /// amount is what the player adds; cmd_raise tells his new bet, the new level to call.
        /// </summary>
        private void Act(Room r, Seat p, string cmd, long amount)
        {
            r.Actions++;
            if (cmd == "cmd_raise")
            {
                amount = Math.Min(amount, p.Chips);
                if (amount <= 0 || p.Bet + amount <= r.MaxBet)
                {
                    cmd = "cmd_call";
                }
            }
            if (cmd == "cmd_check" && p.Bet < r.MaxBet)
            {
                cmd = "cmd_call";
            }
            if (cmd == "cmd_call" && p.Bet >= r.MaxBet)
            {
                cmd = "cmd_check";
            }
            p.Acted = true;
            if (cmd == "cmd_fold")
            {
                p.Status = 3;
                Broadcast(r, cmd, new JsonObject { ["seat"] = I(p.No) });
            }
            else if (cmd == "cmd_check")
            {
                p.Status = 1;
                Broadcast(r, cmd, new JsonObject { ["seat"] = I(p.No) });
            }
            else
            {
                if (cmd == "cmd_call")
                {
                    Pay(r, p, Math.Min(r.MaxBet - p.Bet, p.Chips));
                    p.Status = 0;
                }
                else
                {
                    Pay(r, p, amount);
                    r.MaxBet = r.RoundRaise = p.Bet;
                    foreach (Seat q in r.Taken.Where(q => q != p))
                    {
                        q.Acted = false;
                        q.Status = q.Status == 3 ? 3 : -1;
                    }
                    p.Status = 2;
                }
                Broadcast(r, cmd, new JsonObject { ["seat"] = I(p.No), ["bet"] = L(p.Bet), ["chips"] = L(p.Chips), ["pot"] = L(r.Pot) });
            }
            Proceed(r, p.No);
        }

        /// <summary>After a move: the hand ends, the next street comes, or the next player's turn.</summary>
        private void Proceed(Room r, int fromSeat)
        {
            if (InHand(r).Count() < 2)
            {
                Showdown(r);
            }
            else if (RoundDone(r))
            {
                NextStreet(r);
            }
            else
            {
                r.Turn = NextSeat(r, fromSeat, p => NeedsToAct(r, p));
                Broadcast(r, "cmd_game_change_player_turn", new JsonObject { ["seat"] = I(r.Turn) });
                PromptBot(r);
            }
        }

        private bool RoundDone(Room r)
        {
            List<Seat> canAct = r.Taken.Where(CanAct).ToList();
            if (canAct.Count == 1 && canAct[0].Bet >= r.MaxBet)
            {
                return true;
            }
            return !canAct.Any(p => NeedsToAct(r, p));
        }

        private void NextStreet(Room r)
        {
            foreach (Seat p in r.Taken)
            {
                p.Acted = false;
                p.Status = p.Status == 3 ? 3 : -1;
            }
            r.RoundRaise = 0;
            if (r.Board.Count == 0)
            {
                r.Board.AddRange(Draw(r, 3));
                Broadcast(r, "cmd_flop", new JsonObject { ["cards"] = U(CardsText(r.Board)) });
            }
            else if (r.Board.Count < 5)
            {
                List<int> card = Draw(r, 1);
                r.Board.AddRange(card);
                Broadcast(r, r.Board.Count == 4 ? "cmd_turn" : "cmd_river", new JsonObject { ["card"] = U(CardsText(card)) });
            }
            else
            {
                Showdown(r);
                return;
            }
            if (RoundDone(r))
            {
                NextStreet(r);
                return;
            }
            r.Turn = NextSeat(r, r.Dealer, p => NeedsToAct(r, p));
            Broadcast(r, "cmd_game_change_player_turn", new JsonObject { ["seat"] = I(r.Turn) });
            PromptBot(r);
        }

        /// <summary>
        /// Splits the pot among the players still in (one left after folds takes it all). Each
        /// side pot goes to the best hand among those who paid into it. cmd_game_end names the
        /// winners of the main pot ("seat,seat"), their hand codes in the same order (0 royal
        /// flush ... 9 high card) and every payout as "seat-amount".
        /// </summary>
        private void Showdown(Room r)
        {
            List<Seat> contenders = InHand(r).ToList();
            Dictionary<Seat, long> scores = contenders.ToDictionary(p => p, p => BestScore(p.Hole, r.Board, r.Type == "omaha"));
            Dictionary<Seat, long> rewards = new Dictionary<Seat, long>();
            List<Seat> mainWinners = null, winners = null;
            long prev = 0, paid = 0;
            foreach (long level in contenders.Select(p => p.Bet).Distinct().OrderBy(b => b))
            {
                long slice = r.Taken.Where(p => p.InHand).Sum(p => Math.Min(p.Bet, level) - Math.Min(p.Bet, prev));
                if (mainWinners == null)
                {
                    slice += r.DeadMoney;
                }
                List<Seat> eligible = contenders.Where(p => p.Bet >= level).ToList();
                long best = eligible.Max(p => scores[p]);
                winners = eligible.Where(p => scores[p] == best).ToList();
                mainWinners = mainWinners ?? winners;
                Share(rewards, winners, slice);
                paid += slice;
                prev = level;
            }
            // Folded bets above the highest bet still in go to the last pot's winners.
            Share(rewards, winners, r.Pot - paid);
            foreach (KeyValuePair<Seat, long> kv in rewards)
            {
                kv.Key.Chips += kv.Value;
                AddRecordChips(kv.Key, kv.Value);
            }
            Broadcast(r, "cmd_game_end", new JsonObject
            {
                ["winners"] = U(string.Join(",", mainWinners.Select(p => p.No))),
                ["hands"] = U(string.Join(",", mainWinners.Select(p => HandCode(scores[p])))),
                ["rewards"] = A(rewards.Where(kv => kv.Value > 0).Select(kv => (JsonNode)U(kv.Key.No + "-" + kv.Value))),
            });
            EndHand(r);
        }

        private static void Share(Dictionary<Seat, long> rewards, List<Seat> winners, long amount)
        {
            for (int i = 0; i < winners.Count; i++)
            {
                long part = amount / winners.Count + (i == 0 ? amount % winners.Count : 0);
                rewards[winners[i]] = (rewards.ContainsKey(winners[i]) ? rewards[winners[i]] : 0) + part;
            }
        }

        /// <summary>A hand that cannot go on: everyone still seated gets his bets back.</summary>
        private void CallOffHand(Room r)
        {
            List<JsonNode> refunds = new List<JsonNode>();
            foreach (Seat p in r.Taken.Where(p => p.InHand && p.Bet > 0))
            {
                p.Chips += p.Bet;
                AddRecordChips(p, p.Bet);
                refunds.Add(U(p.No + "-" + p.Bet));
            }
            Broadcast(r, "cmd_game_error_cleanup", new JsonObject { ["rewards"] = A(refunds) });
            EndHand(r);
        }

        private void EndHand(Room r)
        {
            r.Playing = false;
            r.Version++;
            r.Turn = -1;
            foreach (Seat p in r.Taken)
            {
                p.Bet = 0;
                p.Cards = string.Empty;
                p.Hole = new List<int>();
                p.Status = -1;
                p.InHand = false;
                p.Acted = false;
            }
            r.Board.Clear();
            r.Pot = r.RoundRaise = r.MaxBet = r.DeadMoney = 0;
            ScheduleHand(r);
        }

        /// <summary>The bot checks when it may and calls otherwise, after BotPause.</summary>
        private void PromptBot(Room r)
        {
            Seat bot = r.Seats[r.Turn];
            if (bot == null || !bot.IsBot)
            {
                return;
            }
            int version = r.Version, actions = r.Actions;
            After(BotPause, () =>
            {
                if (r.Version == version && r.Actions == actions && r.Seats[bot.No] == bot && m_rooms.ContainsValue(r))
                {
                    Act(r, bot, bot.Bet >= r.MaxBet ? "cmd_check" : "cmd_call", 0);
                }
            });
        }

        private void Pay(Room r, Seat p, long amount)
        {
            p.Chips -= amount;
            p.Bet += amount;
            r.Pot += amount;
            AddRecordChips(p, -amount);
        }

        private static int NextSeat(Room r, int from, Func<Seat, bool> pred)
        {
            for (int i = 1; i <= SEATS; i++)
            {
                Seat p = r.Seats[((from + i) % SEATS + SEATS) % SEATS];
                if (p != null && pred(p))
                {
                    return p.No;
                }
            }
            return -1;
        }

        private static List<int> Draw(Room r, int n)
        {
            List<int> cards = r.Deck.Take(n).ToList();
            r.Deck.RemoveRange(0, cards.Count);
            return cards;
        }

        private static string CardsText(IEnumerable<int> cards)
        {
            return string.Join(",", cards.Select(c => RANKS[c / 4] + "-" + (c % 4)));
        }

        /// <summary>
        /// The best score of the cards known so far: Texas any five of hole and board, Omaha
        /// exactly two hole cards and three board cards (fewer before the flop or turn).
        /// </summary>
        private static long BestScore(List<int> hole, List<int> board, bool omaha)
        {
            IEnumerable<List<int>> hands;
            if (omaha)
            {
                hands = from pair in Subsets(hole, 2)
                        from three in Subsets(board, Math.Min(3, board.Count))
                        select pair.Concat(three).ToList();
            }
            else
            {
                List<int> all = hole.Concat(board).ToList();
                hands = Subsets(all, Math.Min(5, all.Count));
            }
            return hands.Max(h => Score(h));
        }

        private static IEnumerable<List<int>> Subsets(List<int> cards, int k, int start = 0)
        {
            if (k == 0)
            {
                yield return new List<int>();
                yield break;
            }
            for (int i = start; i <= cards.Count - k; i++)
            {
                foreach (List<int> rest in Subsets(cards, k - 1, i + 1))
                {
                    rest.Insert(0, cards[i]);
                    yield return rest;
                }
            }
        }

        private const long CODE_BASE = 14L * 14 * 14 * 14 * 14;

        /// <summary>
        /// Scores up to five cards, higher is better: (9 - hand code) then the ranks that break
        /// ties, five base-14 digits. Codes: 0 royal flush, 1 straight flush, 2 four of a kind,
        /// 3 full house, 4 flush, 5 straight, 6 three of a kind, 7 two pair, 8 one pair, 9 high card.
        /// </summary>
        private static long Score(List<int> cards)
        {
            int[] counts = new int[13];
            foreach (int c in cards)
            {
                counts[c / 4]++;
            }
            List<int> groups = Enumerable.Range(0, 13).Where(x => counts[x] > 0)
                .OrderByDescending(x => counts[x]).ThenByDescending(x => x).ToList();
            bool five = cards.Count == 5;
            bool flush = five && cards.All(c => c % 4 == cards[0] % 4);
            int straightHigh = -1;
            if (five && groups.Count == 5)
            {
                if (groups[0] - groups[4] == 4)
                {
                    straightHigh = groups[0];
                }
                else if (groups.SequenceEqual(new[] { 12, 3, 2, 1, 0 }))
                {
                    straightHigh = 3;
                }
            }
            int most = counts.Max();
            int pairs = counts.Count(x => x == 2);
            int code;
            if (straightHigh >= 0 && flush) code = straightHigh == 12 ? 0 : 1;
            else if (most == 4) code = 2;
            else if (most == 3 && pairs > 0) code = 3;
            else if (flush) code = 4;
            else if (straightHigh >= 0) code = 5;
            else if (most == 3) code = 6;
            else if (pairs == 2) code = 7;
            else if (pairs == 1) code = 8;
            else code = 9;
            List<int> ties = straightHigh >= 0 ? new List<int> { straightHigh } : groups;
            long score = 9 - code;
            for (int i = 0; i < 5; i++)
            {
                score = score * 14 + (i < ties.Count ? ties[i] + 1 : 0);
            }
            return score;
        }

        private static int HandCode(long score)
        {
            return 9 - (int)(score / CODE_BASE);
        }
    }
}
