/*
 * Handles the community-card stages of a hand, the local player's hand-strength meter, the
 * end-of-hand win animation chain, leaving for the lobby, and chat. Flop, Turn and River each
 * extend m_gameCards and m_cards, then call UpdateHelpMeter, sweep bets into the pot and reset
 * Global.roundRaise. Flop must run first, because it creates the m_cards list that Turn and River
 * append to at fixed indices 3 and 4. UpdateHelpMeter combines the local seat's hole cards with
 * m_gameCards and shows the best hand category as a bar width and a message. AfterWinAnim replays
 * GameEndAnim until m_gameEndWinAnimCnt reaches animLen, then returns chips and, after a
 * one-second tween, clears the table state that Flop built.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using SimpleJSON;
using UnityEngine.Purchasing;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using UnityEngine.UI;

public partial class GameHandler : MonoBehaviour 
{
	#region Private Functions

	/// <summary>
	/// Destroys the lose animation object if one exists and nulls the reference, so calling this
	/// again with nothing showing does nothing.
	/// </summary>
	private void RemoveLoseAnim()
	{
		if (m_loseAnim != null)
		{
			Destroy(m_loseAnim);
			m_loseAnim = null;
		}
	}

	/// <summary>
	/// Runs after each win animation. While m_gameEndWinAnimCnt is below animLen, it hands the same
	/// winner and hand data back to GameEndAnim for the next animation. Once the count reaches
	/// animLen, it moves every seated player's chips to their profile and schedules the table
	/// cleanup.
	/// </summary>
	private void AfterWinAnim(string winnersData, string handsData, int animLen)
	{
		// The finished win animation is removed before the next one starts, so only one win
		// animation object is held at a time.
		if (m_winAnim != null)
		{
			Destroy(m_winAnim);
			m_winAnim = null;
		}

		if (m_gameEndWinAnimCnt < animLen)
		{
			GameEndAnim(winnersData, handsData, null);
		}
		else
		{
			// Empty seats are null entries in m_playersInRoom, so each per-seat loop in this file
			// checks for null before using Player.
			for (int i = 0; i < m_playersInRoom.Count; i++)
			{
				if (m_playersInRoom[i] != null)
				{
					m_playersInRoom[i].GetComponent<Player>().MoveChipsToProfile();
				}
			}

			// The tween is used only as a delay: its OnComplete runs the cleanup about one second
			// after the chips start moving to the profiles.
			transform.DOMoveX(transform.localPosition.x, 1f).OnComplete(delegate() {
				// If the player has gone to the lobby during the delay, the table is not touched.
				if (!m_isInLobby)
				{
					// The table is reset here only when Global.gameId is zero or negative. Players
					// are reset, board card objects are destroyed, the board string is emptied,
					// the winning-hand display is removed, and the animation counter is zeroed so
					// the next hand's chain starts from the first animation.
					if (Global.gameId <= 0)
					{
						for (int i = 0; i < m_playersInRoom.Count; i++)
						{
							if (m_playersInRoom[i] != null)
							{
								m_playersInRoom[i].GetComponent<Player>().Reset();
							}
						}

						if (m_cards != null)
						{
							for (int i = 0; i < m_cards.Count; i++)
							{
								Destroy(m_cards[i]);
							}
							// Nulling m_cards leaves the next Flop to build a fresh list.
							m_cards = null;
						}

						m_gameCards = string.Empty;

						if (m_gameWinningHand != null)
						{
							Destroy(m_gameWinningHand);
							m_gameWinningHand = null;
						}

						m_gameEndWinAnimCnt = 0;
					}

					// This check runs whatever Global.gameId is. If the local player is seated and
					// holds fewer chips than the minimum bet for the current room, the buy-in
					// popup is offered.
					if (Global.mySeatNo > -1 && m_playersInRoom[Global.mySeatNo] != null && 
						m_playersInRoom[Global.mySeatNo].GetComponent<Player>().chips < GameSettings.GetInstance.GetMinBetForRoom(Global.currentRoomIndx))
					{
						ShowBuyInPopup();
					}
				}
			});
		}
	}

	/// <summary>
	/// Sums the rank values of comma-separated "rank-suit" cards and ignores suits. A counts 14, K
	/// 13, Q 12, J 11, and any other rank is parsed as an integer. For example, "A-0,10-3,J-5"
	/// gives 14 + 10 + 11 = 35. An empty string or a rank outside these forms makes int.Parse throw
	/// a FormatException.
	/// </summary>
	private int GetHandStrength(string cards)
	{
		string[] arrCards = cards.Split(char.Parse(","));
		int strength = 0;

		for (int i = 0; i < arrCards.Length; i++)
		{
			if (arrCards[i].Split(char.Parse("-"))[0] == "A")
			{
				strength += 14;
			}
			else if (arrCards[i].Split(char.Parse("-"))[0] == "K")
			{
				strength += 13;
			}
			else if (arrCards[i].Split(char.Parse("-"))[0] == "Q")
			{
				strength += 12;
			}
			else if (arrCards[i].Split(char.Parse("-"))[0] == "J")
			{
				strength += 11;
			}
			else
			{
				strength += int.Parse(arrCards[i].Split(char.Parse("-"))[0]);
			}
		}

		return strength;
	}

	#endregion

	#region Callbacks

	/// <summary>
	/// Adds the bought-in chips to the player at seatNo. An empty seat is ignored, but a seatNo
	/// outside the list's range throws.
	/// </summary>
	public void UpdateBuyIn(int seatNo, long chips)
	{
		if (m_playersInRoom[seatNo] != null)
		{
			m_playersInRoom[seatNo].GetComponent<Player>().AddChips(chips);
		}
	}
	
	/// <summary>
	/// Deals the flop from a comma-separated list of "rank-suit" cards. It leaves the pre-flop
	/// state, stores the board string, and creates the board card objects.
	/// </summary>
	public void Flop(string cards)
	{
		Global.isPreFlopBettingRound = false;

		// m_gameCards is replaced rather than appended to here. Turn and River add to it, and
		// UpdateHelpMeter reads it.
		m_gameCards = cards;

		// A new list is started for this hand's board. Turn and River write to m_cards[3] and
		// m_cards[4] right after adding, so the flop string needs exactly three cards for those
		// indices to hit the new objects.
		m_cards = new List<GameObject>();

		string[] arr = cards.Split(char.Parse(","));

		// The suit number is taken modulo 4 to pick the sprite: 0 is heart, 1 diamond, 2 spade, 3
		// club. Each suit has a separate Omaha sprite set. For example, "10-6" gives 6 mod 4 = 2,
		// a spade. A suit number outside 0 to 11 matches no branch and keeps the sprite chosen for
		// the previous card.
		Sprite spr = new Sprite();
		for (int i = 0; i < arr.Length; i++)
		{
			string[] card = arr[i].Split(char.Parse("-"));
			if (card[1] == "0" || card[1] == "4" || card[1] == "8")
			{
				spr = Global.gameType == "omaha" ? m_cardHeartSprOmaha : m_cardHeartSpr;
			}
			else if (card[1] == "1" || card[1] == "5" || card[1] == "9")
			{
				spr = Global.gameType == "omaha" ? m_cardDiamondSprOmaha : m_cardDiamondSpr;
			}
			else if (card[1] == "2" || card[1] == "6" || card[1] == "10")
			{
				spr = Global.gameType == "omaha" ? m_cardSpadeSprOmaha : m_cardSpadeSpr;
			}
			else if (card[1] == "3" || card[1] == "7" || card[1] == "11")
			{
				spr = Global.gameType == "omaha" ? m_cardClubSprOmaha : m_cardClubSpr;
			}

			// Each card is created at (0, 140, 0) and tweened to its board slot. The card at index
			// i is delayed by i * 0.1 seconds, so the third card (i = 2) starts 0.2 seconds after
			// the first. The same delay is passed to SetCard.
			m_cards.Add(Instantiate(m_cardPrefab, new Vector3(0f, 140f, 0f), Quaternion.identity));
			m_cards[i].GetComponent<Card>().SetCard(spr, card[0], null, int.Parse(card[1]), 1f, 2, i * 0.1f, true, "GameCard");
			m_cards[i].transform.DOMove(Settings.GetInstance.GetGameCardsPos(i), 0.5f).SetDelay(i * 0.1f);
		}

		// The meter is refreshed only after m_gameCards holds the new board cards, so the
		// evaluation includes them.
		UpdateHelpMeter();

		// The pot sound flag is reset each street, so the chip sound plays at most once per
		// street. It plays only when Global.sfxMute is 0 and at least one seated player's chips
		// are moved.
		m_potChipsSndPlayed = false;
		m_potChips.GetComponent<AudioSource>().Stop();
		for (int i = 0; i < m_playersInRoom.Count; i++)
		{
			if (m_playersInRoom[i] != null)
			{
				// Every seated player's status display is cleared for the new betting round,
				// whether or not chips move.
				m_playersInRoom[i].GetComponent<Player>().UpdateStatusToNone();

				// Bets are swept to the pot only if someone raised this round (Global.roundRaise >
				// 0). In that case every seated player's chips are moved.
				if (Global.roundRaise > 0)
				{
					m_playersInRoom[i].GetComponent<Player>().MoveChipsToPot(m_potChips.transform.localPosition);

					if (!m_potChipsSndPlayed)
					{
						if (Global.sfxMute == 0)
						{
							m_potChips.GetComponent<AudioSource>().Play();
							m_potChipsSndPlayed = true;
						}
					}
				}
			}
		}
		UpdatePotChips();
		// roundRaise is reset after the sweep so the next street starts with no raise recorded.
		Global.roundRaise = 0;
	}

	/// <summary>
	/// Adds the fourth board card. It relies on Flop having left three objects in m_cards, so the
	/// new card lands at index 3 and board slot 3. Suit selection, the meter refresh and the pot
	/// sweep follow the same steps as Flop.
	/// </summary>
	public void Turn(string card)
	{
		// Appending with a leading comma keeps m_gameCards in the same comma-separated form that
		// UpdateHelpMeter splits.
		m_gameCards += "," + card;
		
		Sprite spr = new Sprite();

		string[] arr = card.Split(char.Parse("-"));
		if (arr[1] == "0" || arr[1] == "4" || arr[1] == "8")
		{
			spr = Global.gameType == "omaha" ? m_cardHeartSprOmaha : m_cardHeartSpr;
		}
		else if (arr[1] == "1" || arr[1] == "5" || arr[1] == "9")
		{
			spr = Global.gameType == "omaha" ? m_cardDiamondSprOmaha : m_cardDiamondSpr;
		}
		else if (arr[1] == "2" || arr[1] == "6" || arr[1] == "10")
		{
			spr = Global.gameType == "omaha" ? m_cardSpadeSprOmaha : m_cardSpadeSpr;
		}
		else if (arr[1] == "3" || arr[1] == "7" || arr[1] == "11")
		{
			spr = Global.gameType == "omaha" ? m_cardClubSprOmaha : m_cardClubSpr;
		}

		m_cards.Add(Instantiate(m_cardPrefab, new Vector3(0f, 140f, 0f), Quaternion.identity));
		m_cards[3].GetComponent<Card>().SetCard(spr, arr[0], null, int.Parse(arr[1]), 1f, 2, 0f, true, "GameCard");
		m_cards[3].transform.DOMove(Settings.GetInstance.GetGameCardsPos(3), 0.5f);

		UpdateHelpMeter();

		m_potChipsSndPlayed = false;
		m_potChips.GetComponent<AudioSource>().Stop();
		for (int i = 0; i < m_playersInRoom.Count; i++)
		{
			if (m_playersInRoom[i] != null)
			{
				m_playersInRoom[i].GetComponent<Player>().UpdateStatusToNone();

				if (Global.roundRaise > 0)
				{
					m_playersInRoom[i].GetComponent<Player>().MoveChipsToPot(m_potChips.transform.localPosition);

					if (!m_potChipsSndPlayed)
					{
						if (Global.sfxMute == 0)
						{
							m_potChips.GetComponent<AudioSource>().Play();
							m_potChipsSndPlayed = true;
						}
					}
				}
			}
		}
		UpdatePotChips();
		Global.roundRaise = 0;
	}

	/// <summary>
	/// Adds the fifth board card at index 4 and board slot 4, after Turn has made m_cards hold four
	/// objects. The remaining steps match Turn.
	/// </summary>
	public void River(string card)
	{
		m_gameCards += "," + card;
		
		Sprite spr = new Sprite();

		string[] arr = card.Split(char.Parse("-"));
		if (arr[1] == "0" || arr[1] == "4" || arr[1] == "8")
		{
			spr = Global.gameType == "omaha" ? m_cardHeartSprOmaha : m_cardHeartSpr;
		}
		else if (arr[1] == "1" || arr[1] == "5" || arr[1] == "9")
		{
			spr = Global.gameType == "omaha" ? m_cardDiamondSprOmaha : m_cardDiamondSpr;
		}
		else if (arr[1] == "2" || arr[1] == "6" || arr[1] == "10")
		{
			spr = Global.gameType == "omaha" ? m_cardSpadeSprOmaha : m_cardSpadeSpr;
		}
		else if (arr[1] == "3" || arr[1] == "7" || arr[1] == "11")
		{
			spr = Global.gameType == "omaha" ? m_cardClubSprOmaha : m_cardClubSpr;
		}

		m_cards.Add(Instantiate(m_cardPrefab, new Vector3(0f, 140f, 0f), Quaternion.identity));
		m_cards[4].GetComponent<Card>().SetCard(spr, arr[0], null, int.Parse(arr[1]), 1f, 2, 0f, true, "GameCard");
		m_cards[4].transform.DOMove(Settings.GetInstance.GetGameCardsPos(4), 0.5f);
		
		UpdateHelpMeter();

		m_potChipsSndPlayed = false;
		m_potChips.GetComponent<AudioSource>().Stop();
		for (int i = 0; i < m_playersInRoom.Count; i++)
		{
			if (m_playersInRoom[i] != null)
			{
				m_playersInRoom[i].GetComponent<Player>().UpdateStatusToNone();

				if (Global.roundRaise > 0)
				{
					m_playersInRoom[i].GetComponent<Player>().MoveChipsToPot(m_potChips.transform.localPosition);

					if (!m_potChipsSndPlayed)
					{
						if (Global.sfxMute == 0)
						{
							m_potChips.GetComponent<AudioSource>().Play();
							m_potChipsSndPlayed = true;
						}
					}
				}
			}
		}
		UpdatePotChips();
		Global.roundRaise = 0;
	}

	/// <summary>
	/// Sets the help meter for the local player from the hole cards plus any board cards. The bar's
	/// x scale runs from 1.0 for a royal flush down by 0.1 per category to 0.1 for high card, and
	/// message ids run "40" through "49" in the same order. Nothing is updated when the player is
	/// not seated, has status 3 or higher, or holds no cards.
	/// </summary>
	private void UpdateHelpMeter()
	{
		if (Global.mySeatNo > -1 && m_playersInRoom[Global.mySeatNo].GetComponent<Player>().status < 3 && 
		    m_playersInRoom[Global.mySeatNo].GetComponent<Player>().cards != string.Empty)
		{
			// Builds one comma-separated string: the hole cards first, then the board when one
			// exists. For example, two hole cards plus the flop give five entries.
			string cards = m_playersInRoom[Global.mySeatNo].GetComponent<Player>().cards + 
				(m_gameCards != string.Empty ? ("," + m_gameCards) : string.Empty);

			// Before the flop an Omaha hand is read like any other, from the hole cards alone.
			if (Global.gameType == "omaha" && m_gameCards != string.Empty)
			{
				// In Omaha, indices 0 to 3 are the four hole cards and 4 to 8 are the board, so at
				// least seven entries are needed. The list holds 60 candidates: each of the six
				// hole-card pairs, in the order (0,1), (2,3), (0,2), (1,3), (0,3), (1,2), is
				// combined with each of the ten three-card groups from the five board slots.
				string[] cardOptions = cards.Split(char.Parse(","));
				List<string> hands = new List<string>();
				hands.Add(cardOptions[0] + "," + cardOptions[1] + "," + cardOptions[4] + "," + cardOptions[5] + "," + cardOptions[6]);
				// An entry whose board index has not been dealt yet is shortened instead of
				// skipped. On the flop (seven entries), only the first candidate of each group of
				// ten has five cards; the others have four or three. On the turn, more candidates
				// become full, and on the river all 60 have five cards.
				hands.Add(cardOptions[0] + "," + cardOptions[1] + "," + cardOptions[4] + "," + cardOptions[5] + (cardOptions.Length >= 8 ? ("," + cardOptions[7]) : string.Empty));
				hands.Add(cardOptions[0] + "," + cardOptions[1] + "," + cardOptions[4] + "," + cardOptions[5] + (cardOptions.Length >= 9 ? ("," + cardOptions[8]) : string.Empty));
				hands.Add(cardOptions[0] + "," + cardOptions[1] + "," + cardOptions[4] + "," + cardOptions[6] + (cardOptions.Length >= 8 ? ("," + cardOptions[7]) : string.Empty));
				hands.Add(cardOptions[0] + "," + cardOptions[1] + "," + cardOptions[4] + "," + cardOptions[6] + (cardOptions.Length >= 9 ? ("," + cardOptions[8]) : string.Empty));
				hands.Add(cardOptions[0] + "," + cardOptions[1] + "," + cardOptions[4] + (cardOptions.Length >= 9 ? ("," + cardOptions[7] + "," + cardOptions[8]) : string.Empty));
				hands.Add(cardOptions[0] + "," + cardOptions[1] + "," + cardOptions[5] + "," + cardOptions[6] + (cardOptions.Length >= 8 ? ("," + cardOptions[7]) : string.Empty));
				hands.Add(cardOptions[0] + "," + cardOptions[1] + "," + cardOptions[5] + "," + cardOptions[6] + (cardOptions.Length >= 9 ? ("," + cardOptions[8]) : string.Empty));
				hands.Add(cardOptions[0] + "," + cardOptions[1] + "," + cardOptions[5] + (cardOptions.Length >= 9 ? ("," + cardOptions[7] + "," + cardOptions[8]) : string.Empty));
				hands.Add(cardOptions[0] + "," + cardOptions[1] + "," + cardOptions[6] + (cardOptions.Length >= 9 ? ("," + cardOptions[7] + "," + cardOptions[8]) : string.Empty));
				hands.Add(cardOptions[2] + "," + cardOptions[3] + "," + cardOptions[4] + "," + cardOptions[5] + "," + cardOptions[6]);
				hands.Add(cardOptions[2] + "," + cardOptions[3] + "," + cardOptions[4] + "," + cardOptions[5] + (cardOptions.Length >= 8 ? ("," + cardOptions[7]) : string.Empty));
				hands.Add(cardOptions[2] + "," + cardOptions[3] + "," + cardOptions[4] + "," + cardOptions[5] + (cardOptions.Length >= 9 ? ("," + cardOptions[8]) : string.Empty));
				hands.Add(cardOptions[2] + "," + cardOptions[3] + "," + cardOptions[4] + "," + cardOptions[6] + (cardOptions.Length >= 8 ? ("," + cardOptions[7]) : string.Empty));
				hands.Add(cardOptions[2] + "," + cardOptions[3] + "," + cardOptions[4] + "," + cardOptions[6] + (cardOptions.Length >= 9 ? ("," + cardOptions[8]) : string.Empty));
				hands.Add(cardOptions[2] + "," + cardOptions[3] + "," + cardOptions[4] + (cardOptions.Length >= 9 ? ("," + cardOptions[7] + "," + cardOptions[8]) : string.Empty));
				hands.Add(cardOptions[2] + "," + cardOptions[3] + "," + cardOptions[5] + "," + cardOptions[6] + (cardOptions.Length >= 8 ? ("," + cardOptions[7]) : string.Empty));
				hands.Add(cardOptions[2] + "," + cardOptions[3] + "," + cardOptions[5] + "," + cardOptions[6] + (cardOptions.Length >= 9 ? ("," + cardOptions[8]) : string.Empty));
				hands.Add(cardOptions[2] + "," + cardOptions[3] + "," + cardOptions[5] + (cardOptions.Length >= 9 ? ("," + cardOptions[7] + "," + cardOptions[8]) : string.Empty));
				hands.Add(cardOptions[2] + "," + cardOptions[3] + "," + cardOptions[6] + (cardOptions.Length >= 9 ? ("," + cardOptions[7] + "," + cardOptions[8]) : string.Empty));
				hands.Add(cardOptions[0] + "," + cardOptions[2] + "," + cardOptions[4] + "," + cardOptions[5] + "," + cardOptions[6]);
				hands.Add(cardOptions[0] + "," + cardOptions[2] + "," + cardOptions[4] + "," + cardOptions[5] + (cardOptions.Length >= 8 ? ("," + cardOptions[7]) : string.Empty));
				hands.Add(cardOptions[0] + "," + cardOptions[2] + "," + cardOptions[4] + "," + cardOptions[5] + (cardOptions.Length >= 9 ? ("," + cardOptions[8]) : string.Empty));
				hands.Add(cardOptions[0] + "," + cardOptions[2] + "," + cardOptions[4] + "," + cardOptions[6] + (cardOptions.Length >= 8 ? ("," + cardOptions[7]) : string.Empty));
				hands.Add(cardOptions[0] + "," + cardOptions[2] + "," + cardOptions[4] + "," + cardOptions[6] + (cardOptions.Length >= 9 ? ("," + cardOptions[8]) : string.Empty));
				hands.Add(cardOptions[0] + "," + cardOptions[2] + "," + cardOptions[4] + (cardOptions.Length >= 9 ? ("," + cardOptions[7] + "," + cardOptions[8]) : string.Empty));
				hands.Add(cardOptions[0] + "," + cardOptions[2] + "," + cardOptions[5] + "," + cardOptions[6] + (cardOptions.Length >= 8 ? ("," + cardOptions[7]) : string.Empty));
				hands.Add(cardOptions[0] + "," + cardOptions[2] + "," + cardOptions[5] + "," + cardOptions[6] + (cardOptions.Length >= 9 ? ("," + cardOptions[8]) : string.Empty));
				hands.Add(cardOptions[0] + "," + cardOptions[2] + "," + cardOptions[5] + (cardOptions.Length >= 9 ? ("," + cardOptions[7] + "," + cardOptions[8]) : string.Empty));
				hands.Add(cardOptions[0] + "," + cardOptions[2] + "," + cardOptions[6] + (cardOptions.Length >= 9 ? ("," + cardOptions[7] + "," + cardOptions[8]) : string.Empty));
				hands.Add(cardOptions[1] + "," + cardOptions[3] + "," + cardOptions[4] + "," + cardOptions[5] + "," + cardOptions[6]);
				hands.Add(cardOptions[1] + "," + cardOptions[3] + "," + cardOptions[4] + "," + cardOptions[5] + (cardOptions.Length >= 8 ? ("," + cardOptions[7]) : string.Empty));
				hands.Add(cardOptions[1] + "," + cardOptions[3] + "," + cardOptions[4] + "," + cardOptions[5] + (cardOptions.Length >= 9 ? ("," + cardOptions[8]) : string.Empty));
				hands.Add(cardOptions[1] + "," + cardOptions[3] + "," + cardOptions[4] + "," + cardOptions[6] + (cardOptions.Length >= 8 ? ("," + cardOptions[7]) : string.Empty));
				hands.Add(cardOptions[1] + "," + cardOptions[3] + "," + cardOptions[4] + "," + cardOptions[6] + (cardOptions.Length >= 9 ? ("," + cardOptions[8]) : string.Empty));
				hands.Add(cardOptions[1] + "," + cardOptions[3] + "," + cardOptions[4] + (cardOptions.Length >= 9 ? ("," + cardOptions[7] + "," + cardOptions[8]) : string.Empty));
				hands.Add(cardOptions[1] + "," + cardOptions[3] + "," + cardOptions[5] + "," + cardOptions[6] + (cardOptions.Length >= 8 ? ("," + cardOptions[7]) : string.Empty));
				hands.Add(cardOptions[1] + "," + cardOptions[3] + "," + cardOptions[5] + "," + cardOptions[6] + (cardOptions.Length >= 9 ? ("," + cardOptions[8]) : string.Empty));
				hands.Add(cardOptions[1] + "," + cardOptions[3] + "," + cardOptions[5] + (cardOptions.Length >= 9 ? ("," + cardOptions[7] + "," + cardOptions[8]) : string.Empty));
				hands.Add(cardOptions[1] + "," + cardOptions[3] + "," + cardOptions[6] + (cardOptions.Length >= 9 ? ("," + cardOptions[7] + "," + cardOptions[8]) : string.Empty));
				hands.Add(cardOptions[0] + "," + cardOptions[3] + "," + cardOptions[4] + "," + cardOptions[5] + "," + cardOptions[6]);
				hands.Add(cardOptions[0] + "," + cardOptions[3] + "," + cardOptions[4] + "," + cardOptions[5] + (cardOptions.Length >= 8 ? ("," + cardOptions[7]) : string.Empty));
				hands.Add(cardOptions[0] + "," + cardOptions[3] + "," + cardOptions[4] + "," + cardOptions[5] + (cardOptions.Length >= 9 ? ("," + cardOptions[8]) : string.Empty));
				hands.Add(cardOptions[0] + "," + cardOptions[3] + "," + cardOptions[4] + "," + cardOptions[6] + (cardOptions.Length >= 8 ? ("," + cardOptions[7]) : string.Empty));
				hands.Add(cardOptions[0] + "," + cardOptions[3] + "," + cardOptions[4] + "," + cardOptions[6] + (cardOptions.Length >= 9 ? ("," + cardOptions[8]) : string.Empty));
				hands.Add(cardOptions[0] + "," + cardOptions[3] + "," + cardOptions[4] + (cardOptions.Length >= 9 ? ("," + cardOptions[7] + "," + cardOptions[8]) : string.Empty));
				hands.Add(cardOptions[0] + "," + cardOptions[3] + "," + cardOptions[5] + "," + cardOptions[6] + (cardOptions.Length >= 8 ? ("," + cardOptions[7]) : string.Empty));
				hands.Add(cardOptions[0] + "," + cardOptions[3] + "," + cardOptions[5] + "," + cardOptions[6] + (cardOptions.Length >= 9 ? ("," + cardOptions[8]) : string.Empty));
				hands.Add(cardOptions[0] + "," + cardOptions[3] + "," + cardOptions[5] + (cardOptions.Length >= 9 ? ("," + cardOptions[7] + "," + cardOptions[8]) : string.Empty));
				hands.Add(cardOptions[0] + "," + cardOptions[3] + "," + cardOptions[6] + (cardOptions.Length >= 9 ? ("," + cardOptions[7] + "," + cardOptions[8]) : string.Empty));
				hands.Add(cardOptions[1] + "," + cardOptions[2] + "," + cardOptions[4] + "," + cardOptions[5] + "," + cardOptions[6]);
				hands.Add(cardOptions[1] + "," + cardOptions[2] + "," + cardOptions[4] + "," + cardOptions[5] + (cardOptions.Length >= 8 ? ("," + cardOptions[7]) : string.Empty));
				hands.Add(cardOptions[1] + "," + cardOptions[2] + "," + cardOptions[4] + "," + cardOptions[5] + (cardOptions.Length >= 9 ? ("," + cardOptions[8]) : string.Empty));
				hands.Add(cardOptions[1] + "," + cardOptions[2] + "," + cardOptions[4] + "," + cardOptions[6] + (cardOptions.Length >= 8 ? ("," + cardOptions[7]) : string.Empty));
				hands.Add(cardOptions[1] + "," + cardOptions[2] + "," + cardOptions[4] + "," + cardOptions[6] + (cardOptions.Length >= 9 ? ("," + cardOptions[8]) : string.Empty));
				hands.Add(cardOptions[1] + "," + cardOptions[2] + "," + cardOptions[4] + (cardOptions.Length >= 9 ? ("," + cardOptions[7] + "," + cardOptions[8]) : string.Empty));
				hands.Add(cardOptions[1] + "," + cardOptions[2] + "," + cardOptions[5] + "," + cardOptions[6] + (cardOptions.Length >= 8 ? ("," + cardOptions[7]) : string.Empty));
				hands.Add(cardOptions[1] + "," + cardOptions[2] + "," + cardOptions[5] + "," + cardOptions[6] + (cardOptions.Length >= 9 ? ("," + cardOptions[8]) : string.Empty));
				hands.Add(cardOptions[1] + "," + cardOptions[2] + "," + cardOptions[5] + (cardOptions.Length >= 9 ? ("," + cardOptions[7] + "," + cardOptions[8]) : string.Empty));
				hands.Add(cardOptions[1] + "," + cardOptions[2] + "," + cardOptions[6] + (cardOptions.Length >= 9 ? ("," + cardOptions[7] + "," + cardOptions[8]) : string.Empty));

				// The categories are tested from highest to lowest. Each loop scans all 60
				// candidates, and a lower category is tried only when no candidate matched a
				// higher one, so the meter shows the best category any candidate reaches. Extra
				// matches within one loop just write the same scale and text again.
				bool isSet = false;

				for (int i = 0; i < hands.Count; i++)
				{
					if (isRoyalFlush(hands[i]))
					{
						m_helpMeterBarBG.transform.localScale = new Vector3(1f, 1f, 1f);
						m_helpHand.GetComponent<UIElement>().UpdateTxt(MsgSettings.GetInstance.GetMsgById("40"));
						isSet = true;
					}
				}
				if (!isSet)
				{
					for (int i = 0; i < hands.Count; i++)
					{
						if (isStraightFlush(hands[i]))
						{
							m_helpMeterBarBG.transform.localScale = new Vector3(.9f, 1f, 1f);
							m_helpHand.GetComponent<UIElement>().UpdateTxt(MsgSettings.GetInstance.GetMsgById("41"));
							isSet = true;
						}
					}
				}
				if (!isSet)
				{
					for (int i = 0; i < hands.Count; i++)
					{
						if (isFourOfAKind(hands[i]))
						{
							m_helpMeterBarBG.transform.localScale = new Vector3(.8f, 1f, 1f);
							m_helpHand.GetComponent<UIElement>().UpdateTxt(MsgSettings.GetInstance.GetMsgById("42"));
							isSet = true;
						}
					}
				}
				if (!isSet)
				{
					for (int i = 0; i < hands.Count; i++)
					{
						if (isFullHouse(hands[i]))
						{
							m_helpMeterBarBG.transform.localScale = new Vector3(.7f, 1f, 1f);
							m_helpHand.GetComponent<UIElement>().UpdateTxt(MsgSettings.GetInstance.GetMsgById("43"));
							isSet = true;
						}
					}
				}
				if (!isSet)
				{
					for (int i = 0; i < hands.Count; i++)
					{
						if (isFlush(hands[i]))
						{
							m_helpMeterBarBG.transform.localScale = new Vector3(.6f, 1f, 1f);
							m_helpHand.GetComponent<UIElement>().UpdateTxt(MsgSettings.GetInstance.GetMsgById("44"));
							isSet = true;
						}
					}
				}
				if (!isSet)
				{
					for (int i = 0; i < hands.Count; i++)
					{
						if (isStraight(hands[i]))
						{
							m_helpMeterBarBG.transform.localScale = new Vector3(.5f, 1f, 1f);
							m_helpHand.GetComponent<UIElement>().UpdateTxt(MsgSettings.GetInstance.GetMsgById("45"));
							isSet = true;
						}
					}
				}
				if (!isSet)
				{
					for (int i = 0; i < hands.Count; i++)
					{
						if (isThreeOfAKind(hands[i]))
						{
							m_helpMeterBarBG.transform.localScale = new Vector3(.4f, 1f, 1f);
							m_helpHand.GetComponent<UIElement>().UpdateTxt(MsgSettings.GetInstance.GetMsgById("46"));
							isSet = true;
						}
					}
				}
				if (!isSet)
				{
					for (int i = 0; i < hands.Count; i++)
					{
						if (isTwoPair(hands[i]))
						{
							m_helpMeterBarBG.transform.localScale = new Vector3(.3f, 1f, 1f);
							m_helpHand.GetComponent<UIElement>().UpdateTxt(MsgSettings.GetInstance.GetMsgById("47"));
							isSet = true;
						}
					}
				}
				if (!isSet)
				{
					for (int i = 0; i < hands.Count; i++)
					{
						if (isOnePair(hands[i]))
						{
							m_helpMeterBarBG.transform.localScale = new Vector3(.2f, 1f, 1f);
							m_helpHand.GetComponent<UIElement>().UpdateTxt(MsgSettings.GetInstance.GetMsgById("48"));
							isSet = true;
						}
					}
				}
				// No candidate matched any category, so the meter shows high card at 0.1 width.
				if (!isSet)
				{
					m_helpMeterBarBG.transform.localScale = new Vector3(.1f, 1f, 1f);
					m_helpHand.GetComponent<UIElement>().UpdateTxt(MsgSettings.GetInstance.GetMsgById("49"));
				}
			}
			else
			{
				// Royal Flush
				if (isRoyalFlush(cards))
				{
					m_helpMeterBarBG.transform.localScale = new Vector3(1f, 1f, 1f);
					m_helpHand.GetComponent<UIElement>().UpdateTxt(MsgSettings.GetInstance.GetMsgById("40"));
				}
				// Straight Flush
				else if (isStraightFlush(cards))
				{
					m_helpMeterBarBG.transform.localScale = new Vector3(.9f, 1f, 1f);
					m_helpHand.GetComponent<UIElement>().UpdateTxt(MsgSettings.GetInstance.GetMsgById("41"));
				}
				// Four of a Kind
				else if (isFourOfAKind(cards))
				{
					m_helpMeterBarBG.transform.localScale = new Vector3(.8f, 1f, 1f);
					m_helpHand.GetComponent<UIElement>().UpdateTxt(MsgSettings.GetInstance.GetMsgById("42"));
				}
				// Full House
				else if (isFullHouse(cards))
				{
					m_helpMeterBarBG.transform.localScale = new Vector3(.7f, 1f, 1f);
					m_helpHand.GetComponent<UIElement>().UpdateTxt(MsgSettings.GetInstance.GetMsgById("43"));
				}
				// Flush
				else if (isFlush(cards))
				{
					m_helpMeterBarBG.transform.localScale = new Vector3(.6f, 1f, 1f);
					m_helpHand.GetComponent<UIElement>().UpdateTxt(MsgSettings.GetInstance.GetMsgById("44"));
				}
				// Straight
				else if (isStraight(cards))
				{
					m_helpMeterBarBG.transform.localScale = new Vector3(.5f, 1f, 1f);
					m_helpHand.GetComponent<UIElement>().UpdateTxt(MsgSettings.GetInstance.GetMsgById("45"));
				}
				// Three of a Kind
				else if (isThreeOfAKind(cards))
				{
					m_helpMeterBarBG.transform.localScale = new Vector3(.4f, 1f, 1f);
					m_helpHand.GetComponent<UIElement>().UpdateTxt(MsgSettings.GetInstance.GetMsgById("46"));
				}
				// Two Pair
				else if (isTwoPair(cards))
				{
					m_helpMeterBarBG.transform.localScale = new Vector3(.3f, 1f, 1f);
					m_helpHand.GetComponent<UIElement>().UpdateTxt(MsgSettings.GetInstance.GetMsgById("47"));
				}
				// One Pair
				else if (isOnePair(cards))
				{
					m_helpMeterBarBG.transform.localScale = new Vector3(.2f, 1f, 1f);
					m_helpHand.GetComponent<UIElement>().UpdateTxt(MsgSettings.GetInstance.GetMsgById("48"));
				}
				// High Card
				else
				{
					m_helpMeterBarBG.transform.localScale = new Vector3(.1f, 1f, 1f);
					m_helpHand.GetComponent<UIElement>().UpdateTxt(MsgSettings.GetInstance.GetMsgById("49"));
				}
			}

		}
	}

	/// <summary>
	/// If the local player has chips bet in the current hand, a confirmation popup with message
	/// "71" is shown. Its confirm action is CloseInfoPopupAndGoToLobby and its other button closes
	/// the popup. Otherwise the player goes straight to the lobby.
	/// </summary>
	private void GoToHome()
	{
		if (Global.mySeatNo > -1 && m_playersInRoom[Global.mySeatNo] != null &&
			m_playersInRoom[Global.mySeatNo].GetComponent<Player>().bet > 0)
		{
			ShowInfoPopup(MsgSettings.GetInstance.GetMsgById("71"), CloseInfoPopupAndGoToLobby, MsgSettings.GetInstance.GetMsgById("4"), true, CloseInfoPopup);
		}
		else
		{
			GoToLobby();
		}
	}

	private void GoToLobby()
	{
		// All tweens are killed first, so pending callbacks, such as AfterWinAnim's delayed
		// cleanup or card moves, do not run against the table while leaving. Then the transition
		// overlay is shown and the server is asked to leave the room and join the lobby.
		DOTween.KillAll();
		ShowTransitionPatch(true);
		SFSHandler.GetInstance.LeaveRoomAndJoinLobby();
	}

	private void ShowChat()
	{
		// The chat button is rebound to HideChat with the disabled sprite, so the next press
		// closes the chat panel.
		m_chatBtn.GetComponent<ButtonHandler>().SetBtn(m_chatBtnDisabledSpr, false, HideChat);
		m_chat.gameObject.SetActive(true);
		m_chatInputTxtField.gameObject.SetActive(true);
		// The unread indicator's GAF clip is stopped and the indicator hidden, but only if it is
		// showing.
		if (m_chatIndicator.activeSelf)
		{
			m_chatIndicator.GetComponent<GAF.Core.GAFMovieClip>().stop();
			m_chatIndicator.SetActive(false);
		}
		// The canvas is rebuilt so the newly active chat content has its layout before the scroll
		// position is set. A normalized position of 0 is the bottom, where the newest messages are
		// shown, and the second rebuild applies that scroll.
		Canvas.ForceUpdateCanvases();
		m_chatScroll.verticalNormalizedPosition = 0;
		Canvas.ForceUpdateCanvases();
	}

	/// <summary>
	/// Reads the chat input field, sends its text if anything remains after trimming, and clears
	/// the field in every case.
	/// </summary>
	public void SendChatTxt()
	{
		// Leading spaces are removed one at a time so that an input made only of spaces ends up
		// empty and is not sent. For example, "   " becomes "" and nothing is sent, while "  hi "
		// becomes "hi " before Trim removes the trailing space and "hi" is sent.
		while (m_chatInputTxtField.text.IndexOf(" ") == 0)
		{
			m_chatInputTxtField.text = m_chatInputTxtField.text.Remove(0, 1);
		}

		if (m_chatInputTxtField.text != string.Empty)
		{
			m_chatInputTxtField.text = m_chatInputTxtField.text.Trim();
			SFSHandler.GetInstance.SendChatMessage(m_chatInputTxtField.text);
		}
		m_chatInputTxtField.text = string.Empty;
	}

	#endregion
}
