/*
 * Finds, for a comma-separated list of "rank-suit" card codes, the positions of the cards that
 * make up each poker hand, and also handles lobby button locking and the purchase and daily-bonus
 * server calls. Each hand finder works alone and returns indices into the card list, or null when
 * that hand is absent. Purchases and bonus updates share m_phpCallQueue and m_phpCallQueueParam as
 * parallel lists: a tag and its URL are appended together, and each coroutine waits until its tag
 * reaches the head, sends that URL, then removes both heads. m_storeBtnId, m_specialSaleBtnId and
 * m_roomUnlockName choose the purchase path and are cleared once a result is applied.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

public partial class GameHandler : MonoBehaviour
{
	#region : MEMBER METHODS

	#region : UTILITY METHODS
		//CHECK FOR ROYAL FLUSH
		private List<int> GetCardIndxForRoyalFlush(string cards) {
			// Fewer than five cards can't hold this hand, so null comes back before any parsing.
			string[] temp = cards.Split(char.Parse(","));
			if (temp.Length < 5)
				return null;
			List<int> tempIndHeart = new List<int>();
			List<int> tempIndDiamond = new List<int>();
			List<int> tempIndSpade = new List<int>();
			List<int> tempIndClub = new List<int>();
			List<int> retVal = new List<int>();
			string suit = string.Empty;
			// These lists are indexed by card position instead of filled by Add. Slot i holds card
			// i's rank only if card i is in that suit group, so IndexOf on a rank gives the card's
			// position in the whole hand. The seven slots mean the hand can hold at most seven
			// cards.
			List<string> cardValuesHeart = new List<string>{null, null, null, null, null, null, null};
			List<string> cardValuesDiamond = new List<string>{null, null, null, null, null, null, null};
			List<string> cardValuesSpade = new List<string>{null, null, null, null, null, null, null};
			List<string> cardValuesClub = new List<string>{null, null, null, null, null, null, null};
			for(int i = 0; i < temp.Length; i++)
			{
				// Each entry must contain a dash, because index [1] after splitting on '-' throws
				// otherwise. The text before the dash is the rank and the text after is a numeric
				// suit code.
				suit = temp[i].Split(char.Parse("-"))[1];
				// Suit codes are grouped by their value mod 4: 0, 4 and 8 form one group, 1, 5 and
				// 9 the next, and so on. A code outside 0 to 11 puts the card in no group.
				if(suit.Equals("0") || suit.Equals("4") || suit.Equals("8")) {
					tempIndHeart.Add(i);
					cardValuesHeart[i] = temp[i].Split(char.Parse("-"))[0];
				} else if(suit.Equals("1") || suit.Equals("5") || suit.Equals("9")) {
					tempIndDiamond.Add(i);	
					cardValuesDiamond[i] = temp[i].Split(char.Parse("-"))[0];
				} else if(suit.Equals("2") || suit.Equals("6") || suit.Equals("10")) {
					tempIndSpade.Add(i);	
					cardValuesSpade[i] = temp[i].Split(char.Parse("-"))[0];
				} else if(suit.Equals("3") || suit.Equals("7") || suit.Equals("11")) {
					tempIndClub.Add(i);	
					cardValuesClub[i] = temp[i].Split(char.Parse("-"))[0];
				}
			}		
			// Only the first group with five or more cards is searched, in the order of this
			// else-if chain. With at most seven cards, no two groups can both reach five.
			if(tempIndHeart.Count >= 5) {
				if(cardValuesHeart.IndexOf("A") > -1) {
					// Positions are added in A, K, Q, J, 10 order, not seat order. Example:
					// "10-0,A-4,K-8,Q-0,J-4" yields 1, 2, 3, 4, 0.
					retVal.Add(cardValuesHeart.IndexOf("A"));
				} if(cardValuesHeart.IndexOf("K") > -1) {
					retVal.Add(cardValuesHeart.IndexOf("K"));
				} if(cardValuesHeart.IndexOf("Q") > -1) {
					retVal.Add(cardValuesHeart.IndexOf("Q"));
				} if(cardValuesHeart.IndexOf("J") > -1) {
					retVal.Add(cardValuesHeart.IndexOf("J"));
				} if(cardValuesHeart.IndexOf("10") > -1) {
					retVal.Add(cardValuesHeart.IndexOf("10"));
				} 			
			} else if(tempIndDiamond.Count >= 5) {
				if(cardValuesDiamond.IndexOf("A") > -1) {
					retVal.Add(cardValuesDiamond.IndexOf("A"));
				} if(cardValuesDiamond.IndexOf("K") > -1) {
					retVal.Add(cardValuesDiamond.IndexOf("K"));
				} if(cardValuesDiamond.IndexOf("Q") > -1) {
					retVal.Add(cardValuesDiamond.IndexOf("Q"));
				} if(cardValuesDiamond.IndexOf("J") > -1) {
					retVal.Add(cardValuesDiamond.IndexOf("J"));
				} if(cardValuesDiamond.IndexOf("10") > -1) {
					retVal.Add(cardValuesDiamond.IndexOf("10"));
				} 		
			} else if(tempIndSpade.Count >= 5) {
				if(cardValuesSpade.IndexOf("A") > -1) {
					retVal.Add(cardValuesSpade.IndexOf("A"));
				} if(cardValuesSpade.IndexOf("K") > -1) {
					retVal.Add(cardValuesSpade.IndexOf("K"));
				} if(cardValuesSpade.IndexOf("Q") > -1) {
					retVal.Add(cardValuesSpade.IndexOf("Q"));
				} if(cardValuesSpade.IndexOf("J") > -1) {
					retVal.Add(cardValuesSpade.IndexOf("J"));
				} if(cardValuesSpade.IndexOf("10") > -1) {
					retVal.Add(cardValuesSpade.IndexOf("10"));
				} 			
			} else if(tempIndClub.Count >= 5) {
				if(cardValuesClub.IndexOf("A") > -1) {
					retVal.Add(cardValuesClub.IndexOf("A"));
				} if(cardValuesClub.IndexOf("K") > -1) {
					retVal.Add(cardValuesClub.IndexOf("K"));
				} if(cardValuesClub.IndexOf("Q") > -1) {
					retVal.Add(cardValuesClub.IndexOf("Q"));
				} if(cardValuesClub.IndexOf("J") > -1) {
					retVal.Add(cardValuesClub.IndexOf("J"));
				} if(cardValuesClub.IndexOf("10") > -1) {
					retVal.Add(cardValuesClub.IndexOf("10"));
				} 		
			}
			// Any missing rank leaves fewer than five entries. For example, A, K, Q, J without the
			// 10 returns null.
			if(retVal.Count == 5)
				return retVal;			
			return null;
		}

		//CHECK FOR STRAIGHT FLUSH
		private List<int> GetCardIndxForStraightFlush(string cards) {
			string[] temp = cards.Split(char.Parse(","));
			if (temp.Length < 5)
				return null;
			List<int> tempIndHeart = new List<int>();
			List<int> tempIndDiamond = new List<int>();
			List<int> tempIndSpade = new List<int>();
			List<int> tempIndClub = new List<int>();
			string suit = string.Empty;
			// These lists grow by Add, so cardValuesHeart[k] is the rank of the card at position
			// tempIndHeart[k]. The pair stays parallel, and a found rank is mapped back to its
			// hand position through tempInd.
			List<string> cardValuesHeart = new List<string>();
			List<string> cardValuesDiamond = new List<string>();
			List<string> cardValuesSpade = new List<string>();
			List<string> cardValuesClub = new List<string>();
			List<int> retVal = new List<int>();
			for(int i = 0; i < temp.Length; i++)
			{
				suit = temp[i].Split(char.Parse("-"))[1];
				if(suit.Equals("0") || suit.Equals("4") || suit.Equals("8")) {
					tempIndHeart.Add(i);
					cardValuesHeart.Add(temp[i].Split(char.Parse("-"))[0]);
				} else if(suit.Equals("1") || suit.Equals("5") || suit.Equals("9")) {
					tempIndDiamond.Add(i);	
					cardValuesDiamond.Add(temp[i].Split(char.Parse("-"))[0]);
				} else if(suit.Equals("2") || suit.Equals("6") || suit.Equals("10")) {
					tempIndSpade.Add(i);	
					cardValuesSpade.Add(temp[i].Split(char.Parse("-"))[0]);
				} else if(suit.Equals("3") || suit.Equals("7") || suit.Equals("11")) {
					tempIndClub.Add(i);	
					cardValuesClub.Add(temp[i].Split(char.Parse("-"))[0]);
				}
			}

			// Ace sits at both ends, so both A-2-3-4-5 and 10-J-Q-K-A count as runs.
			string[] tempArray = {"A", "2", "3", "4", "5", "6", "7", "8", "9", "10", "J", "Q", "K", "A"};
		
			if(tempIndHeart.Count >= 5) {
				// The walk builds a run of consecutive ranks: a hit appends that card's position,
				// a miss starts over, and the first run to reach five is returned. Example: group
				// ranks 5, 6, 7, 8, 9 reset on A through 4, then grow from 5 and return at 9.
				// Walking upward, the lowest complete run in the group is the one returned.
				for(int i = 0; i < tempArray.Length; i++)
				{
					if(cardValuesHeart.IndexOf(tempArray[i]) > -1) {
						// IndexOf gives the first card of that rank in the group, so a repeated
						// rank contributes only one position.
						retVal.Add(tempIndHeart[cardValuesHeart.IndexOf(tempArray[i])]);
					} else
						retVal = new List<int>();
					if(retVal.Count == 5)
						return retVal;
				}
			} else if(tempIndDiamond.Count >= 5) {
				for(int i = 0; i < tempArray.Length; i++)
				{
					if(cardValuesDiamond.IndexOf(tempArray[i]) > -1) {
						retVal.Add(tempIndDiamond[cardValuesDiamond.IndexOf(tempArray[i])]);
					} else
						retVal = new List<int>();
					if(retVal.Count == 5)
						return retVal;
				}
			} else if(tempIndSpade.Count >= 5) {
				for(int i = 0; i < tempArray.Length; i++)
				{
					if(cardValuesSpade.IndexOf(tempArray[i]) > -1) {
						retVal.Add(tempIndSpade[cardValuesSpade.IndexOf(tempArray[i])]);
					} else
						retVal = new List<int>();
					if(retVal.Count == 5)
						return retVal;
				}
			} else if(tempIndClub.Count >= 5) {
				for(int i = 0; i < tempArray.Length; i++)
				{
					if(cardValuesClub.IndexOf(tempArray[i]) > -1) {
						retVal.Add(tempIndClub[cardValuesClub.IndexOf(tempArray[i])]);
					} else
						retVal = new List<int>();
					if(retVal.Count == 5)
						return retVal;
				}
			}
			// Reached when no group has five cards, or when the chosen group has no five-long run.
			return null;
		}

		//CHECK FOR 4 OF A KIND
		private List<int> GetCardIndxForFourOfAKind(string cards) {
			string[] cardArr = cards.Split(char.Parse(","));
			if (cardArr.Length < 5)
				return null;
			List<string> cardVal = new List<string>();
			for(int i = 0; i < cardArr.Length; i++)
			{
				// Only the rank part is kept; suits play no part in this check.
				cardVal.Add(cardArr[i].Split(char.Parse("-"))[0]);
			}

			string[] deckCards = {"A", "2", "3", "4", "5", "6", "7", "8", "9", "10", "J", "Q", "K"};
			// Ranks are tried as A, then 2 up to K, so aces are found first.
			for(int deckIdx = 0; deckIdx < deckCards.Length; deckIdx++) {
				if(cardVal.Where(temp => temp.Equals(deckCards[deckIdx])).Count() >= 4) {				
					// The inner Where(...).First() just yields the rank being tested. This
					// therefore selects every position holding that rank, in position order.
					return Enumerable.Range(0, cardVal.Count).Where(i => cardVal[i] == cardVal.Where(temp => temp.Equals(deckCards[deckIdx])).First()).ToList();			
				}
			}
			return null;
		}

		//CHECK FOR FULL HOUSE
		private List<int> GetCardIndxForFullHouse(string cards) {
			string[] cardArr = cards.Split(char.Parse(","));
			if (cardArr.Length < 5)
				return null;
			List<string> cardVal = new List<string>();
			for(int i = 0; i < cardArr.Length; i++)
			{
				cardVal.Add(cardArr[i].Split(char.Parse("-"))[0]);
			}

			string[] deckCards = {"A", "2", "3", "4", "5", "6", "7", "8", "9", "10", "J", "Q", "K"};
			List<int> cardIdx = new List<int>();
			// The three of a kind goes first, so the cut to five keeps it; pairs alone are no full house.
			bool hasThree = false;
			for(int deckIdx = 0; deckIdx < deckCards.Length; deckIdx++) {
				// hasThree lets only the first rank with three or more become the triple. A later
				// rank with three or more falls to the pair branch and is appended. Example: ranks
				// 3, 3, 3, 9, 9, 9 give the three 3 positions, then the 9s, which are trimmed to
				// two.
				if(!hasThree && cardVal.Where(temp => temp.Equals(deckCards[deckIdx])).Count() >= 3) {	
					hasThree = true;
					// InsertRange at 0 places the triple ahead of any pair already gathered from a
					// rank earlier in the walk. Example: K, K, K, 2, 2 collects the 2s first, then
					// puts the Ks in front, returning K, K, K, 2, 2 positions.
					cardIdx.InsertRange(0, Enumerable.Range(0, cardVal.Count).Where(i => cardVal[i] == cardVal.Where(temp => temp.Equals(deckCards[deckIdx])).First()).ToList());						
				} else if(cardVal.Where(temp => temp.Equals(deckCards[deckIdx])).Count() >= 2) {
					cardIdx.AddRange(Enumerable.Range(0, cardVal.Count).Where(i => cardVal[i] == cardVal.Where(temp => temp.Equals(deckCards[deckIdx])).First()).ToList());
				}
				// Trimming runs after every rank, so the list never exceeds five when the return
				// check runs.
				while(cardIdx.Count > 5)
					cardIdx.RemoveAt(cardIdx.Count - 1);
				if(cardIdx.Count == 5 && hasThree)
					return cardIdx;	
			}
			return null;
		}

		//CHECK FOR FLUSH
		private List<int> GetCardIndxForFlush(string cards) {
			string[] temp = cards.Split(char.Parse(","));
			if (temp.Length < 5)
				return null;
			List<int> tempIndHeart = new List<int>();
			List<int> tempIndDiamond = new List<int>();
			List<int> tempIndSpade = new List<int>();
			List<int> tempIndClub = new List<int>();
			string suit = string.Empty;
			for(int i = 0; i < temp.Length; i++)
			{
				// Suit is the only part read here, so the rank text is never examined.
				suit = temp[i].Split(char.Parse("-"))[1];
				if(suit.Equals("0") || suit.Equals("4") || suit.Equals("8")) {
					tempIndHeart.Add(i);
				} else if(suit.Equals("1") || suit.Equals("5") || suit.Equals("9")) {
					tempIndDiamond.Add(i);	
				} else if(suit.Equals("2") || suit.Equals("6") || suit.Equals("10")) {
					tempIndSpade.Add(i);	
				} else if(suit.Equals("3") || suit.Equals("7") || suit.Equals("11")) {
					tempIndClub.Add(i);	
				}		
				// The counts are checked after each card. The first group to hold five returns at
				// once with the first five positions of that group, and later cards of the same
				// group are left out.
				if(tempIndHeart.Count == 5)
					return tempIndHeart;
				if(tempIndDiamond.Count == 5)
					return tempIndDiamond;
				if(tempIndSpade.Count == 5)
					return tempIndSpade;
				if(tempIndClub.Count == 5)
					return tempIndClub;	
			}
			
			return null;
		}

		//CHECK FOR STRAIGHT
		private List<int> GetCardIndxForStraight(string cards) {
			string[] temp = cards.Split(char.Parse(","));
			if (temp.Length < 5)
				return null;
			List<int> retVal = new List<int>();
			List<string> cardValues = new List<string>();
			for(int i = 0; i < temp.Length; i++)
			{
				// Only the rank part is kept; suits play no part in a plain straight.
				cardValues.Add(temp[i].Split(char.Parse("-"))[0]);
			}

			string[] tempArray = {"A", "2", "3", "4", "5", "6", "7", "8", "9", "10", "J", "Q", "K", "A"};
		
			for(int i = 0; i < tempArray.Length; i++)
			{
				// IndexOf picks the first card of each rank, so the result has one position per
				// rank. Any missing rank resets the run, and the first run of five found walking
				// up from A is returned. Example: ranks 9, 10, J, Q, K return at K, with positions
				// in rank order.
				if(cardValues.IndexOf(tempArray[i]) >= 0) {
					retVal.Add(cardValues.IndexOf(tempArray[i]));
				} else
					retVal = new List<int>();
				if(retVal.Count == 5)
					return retVal;
			}
			return null;
		}

		//CHECK FOR 3 OF A KIND
		private List<int> GetCardIndxForThreeOfAKind(string cards) {
			string[] cardArr = cards.Split(char.Parse(","));
			if (cardArr.Length < 5)
				return null;
			List<string> cardVal = new List<string>();
			for(int i = 0; i < cardArr.Length; i++)
			{
				cardVal.Add(cardArr[i].Split(char.Parse("-"))[0]);
			}

			string[] deckCards = {"A", "2", "3", "4", "5", "6", "7", "8", "9", "10", "J", "Q", "K"};
			for(int deckIdx = 0; deckIdx < deckCards.Length; deckIdx++) {
				// The test is >= 3, so four of one rank also matches and all four positions come
				// back. The first rank in the A, 2..K order wins.
				if(cardVal.Where(temp => temp.Equals(deckCards[deckIdx])).Count() >= 3) {				
					return Enumerable.Range(0, cardVal.Count).Where(i => cardVal[i] == cardVal.Where(temp => temp.Equals(deckCards[deckIdx])).First()).ToList();
				}
			}
			return null;
		}

		//CHECK FOR 2 PAIRS
		private List<int> GetCardIndxForTwoPair(string cards) {
			string[] cardArr = cards.Split(char.Parse(","));
			if (cardArr.Length < 5)
				return null;
			List<string> cardVal = new List<string>();
			for(int i = 0; i < cardArr.Length; i++)
			{
				cardVal.Add(cardArr[i].Split(char.Parse("-"))[0]);
			}

			string[] deckCards = {"A", "2", "3", "4", "5", "6", "7", "8", "9", "10", "J", "Q", "K"};
			List<int> cardIdx = new List<int>();
			for(int deckIdx = 0; deckIdx < deckCards.Length; deckIdx++) {
				// Only ranks held exactly twice count, so a triple never supplies a pair. Pairs
				// are gathered in A, 2..K order, and the method returns at the second pair,
				// ignoring any third. Example: pairs of 4 and Q return the two 4 positions, then
				// the two Q positions.
				if(cardVal.Where(temp => temp.Equals(deckCards[deckIdx])).Count() == 2) {	
					cardIdx.AddRange(Enumerable.Range(0, cardVal.Count).Where(i => cardVal[i] == cardVal.Where(temp => temp.Equals(deckCards[deckIdx])).First()).ToList());		
					if(cardIdx.Count == 4) {
						return cardIdx;
					}	
				}
			}
			return null;
		}

		//CHECK FOR 1 PAIR
		private List<int> GetCardIndxForOnePair(string cards) {
			// With no five-card check, a hand of any size is searched. Only index [0] of each
			// split is read, so an entry without a dash just yields its whole text as the rank.
			string[] cardArr = cards.Split(char.Parse(","));
			List<string> cardVal = new List<string>();
			for(int i = 0; i < cardArr.Length; i++)
			{
				cardVal.Add(cardArr[i].Split(char.Parse("-"))[0]);
			}

			string[] deckCards = {"A", "2", "3", "4", "5", "6", "7", "8", "9", "10", "J", "Q", "K"};
			for(int deckIdx = 0; deckIdx < deckCards.Length; deckIdx++) {
				// Needs exactly two of a rank, so three or four of a kind don't count as a pair
				// here. The first such rank in A, 2..K order is used.
				if(cardVal.Where(temp => temp.Equals(deckCards[deckIdx])).Count() == 2) {				
					return Enumerable.Range(0, cardVal.Count).Where(i => cardVal[i] == cardVal.Where(temp => temp.Equals(deckCards[deckIdx])).First()).ToList();
				}
			}
			return null;
		}

		//GET HIGH CARD
		private List<int> GetCardIndxForHighCard(string cards) {
			string[] temp = cards.Split(char.Parse(","));
			List<string> cardVal = new List<string>();
			for(int i = 0; i < temp.Length; i++)
			{
				cardVal.Add(temp[i].Split(char.Parse("-"))[0]);
			}

			// This table runs from A down to 2, the reverse of the other tables, so the first rank
			// present is the highest.
			string[] deckCards = {"A", "K", "Q", "J", "10", "9", "8", "7", "6", "5", "4", "3", "2"};
			for(int i = 0; i < deckCards.Length; i++) {
				if(cardVal.IndexOf(deckCards[i]) > -1) {
					List<int> tempInd = new List<int>();
					// Only one position is returned: the first card holding that rank. Null
					// results only when no entry has a listed rank.
					tempInd.Add(cardVal.IndexOf(deckCards[i]));
					return tempInd;
				}
			}
			return null;
		}

		/// <summary>
		/// Every button is switched through its ButtonHandler component and skipped when its
		/// reference is null. The flag disables or enables each one alike, except the two game-type
		/// buttons.
		/// </summary>
		private void MakeBtnActive(bool active) {
			// Only the logo also checks that the ButtonHandler component exists; the other buttons
			// check just the object reference.
			if (m_gameLogoAnim != null && m_gameLogoAnim.GetComponent<ButtonHandler>() != null)
			{
				if (active == false)
				{                
					m_gameLogoAnim.GetComponent<ButtonHandler>().DisableBtn();
				} else
					m_gameLogoAnim.GetComponent<ButtonHandler>().EnableBtn();
			}

			if (m_chips != null)
			{
				if (active == false)
				{
					m_chips.GetComponent<ButtonHandler>().DisableBtn();
				} else
					m_chips.GetComponent<ButtonHandler>().EnableBtn();
            }

			if (m_helpBtn != null)
			{
				if (active == false)
				{
					m_helpBtn.GetComponent<ButtonHandler>().DisableBtn();
				} else
					m_helpBtn.GetComponent<ButtonHandler>().EnableBtn();
			}

			if (m_storeBtn != null)
			{
				if (active == false)
				{
					m_storeBtn.GetComponent<ButtonHandler>().DisableBtn();
				} else
					m_storeBtn.GetComponent<ButtonHandler>().EnableBtn();
			}

			if (m_settingsBtn != null)
			{
				if (active == false)
				{
					m_settingsBtn.GetComponent<ButtonHandler>().DisableBtn();
				} else
					m_settingsBtn.GetComponent<ButtonHandler>().EnableBtn();
			}

			if (m_soundBtn != null)
			{
				if (active == false)
				{
					m_soundBtn.GetComponent<ButtonHandler>().DisableBtn();
				} else
					m_soundBtn.GetComponent<ButtonHandler>().EnableBtn();
			}

            if (m_musicBtn != null)
			{
				if (active == false)
				{
					m_musicBtn.GetComponent<ButtonHandler>().DisableBtn();
				} else
					m_musicBtn.GetComponent<ButtonHandler>().EnableBtn();
			}

			if (m_texasHoldBtn != null)
			{
				if (active == false)
				{
					m_texasHoldBtn.GetComponent<ButtonHandler>().DisableBtn();
				} else {
					// On enable, a game-type button turns on only when the other game type is
					// current, so the button for the game already chosen is left as it was. On
					// disable, both turn off.
					if (Global.gameType.Equals("omaha"))
					{
						m_texasHoldBtn.GetComponent<ButtonHandler>().EnableBtn();
					}
				}
			}

			if (m_omahaBtn != null)
			{
				if (active == false)
				{
					m_omahaBtn.GetComponent<ButtonHandler>().DisableBtn();
				} else {
					if(Global.gameType.Equals("texas"))
					{
						m_omahaBtn.GetComponent<ButtonHandler>().EnableBtn();
					}
				}
			}

			if (m_fbLoginBtn != null)
			{
				if (active == false)
				{
					m_fbLoginBtn.GetComponent<ButtonHandler>().DisableBtn();
				} else
					m_fbLoginBtn.GetComponent<ButtonHandler>().EnableBtn();
			}

			if (m_inviteFrndBtn != null)
			{
				if (active == false)
				{
					m_inviteFrndBtn.GetComponent<ButtonHandler>().DisableBtn();
				} else
					m_inviteFrndBtn.GetComponent<ButtonHandler>().EnableBtn();
			}

			if (m_specialSaleBtn != null)
			{
				if (active == false) {
					m_specialSaleBtn.GetComponent<ButtonHandler>().DisableBtn();
				} else
					m_specialSaleBtn.GetComponent<ButtonHandler>().EnableBtn();
			}

			if (m_prevBtn != null)
			{
				if (active == false)
				{
					m_prevBtn.GetComponent<ButtonHandler>().DisableBtn();
				} else
					m_prevBtn.GetComponent<ButtonHandler>().EnableBtn();
			}

			if (m_nxtBtn != null)
			{
				if (active == false)
				{
					m_nxtBtn.GetComponent<ButtonHandler>().DisableBtn();
				} else
					m_nxtBtn.GetComponent<ButtonHandler>().EnableBtn();
			}

			if (m_playNowBtn != null)
			{
				if (active == false)
				{
					m_playNowBtn.GetComponent<ButtonHandler>().DisableBtn();
				} else
					m_playNowBtn.GetComponent<ButtonHandler>().EnableBtn();
			}

			if (m_spinWheelBtn != null)
			{
				if (active == false)
				{
					m_spinWheelBtn.GetComponent<ButtonHandler>().DisableBtn();
				} else
					m_spinWheelBtn.GetComponent<ButtonHandler>().EnableBtn();
			}

			if (m_roomIcons != null)
			{
				for(int i = 0; i < m_roomIcons.Count; i++)
				{
					if (active == false) {
						m_roomIcons[i].GetComponent<ButtonHandler>().DisableBtn();							
					} else	{
						m_roomIcons[i].GetComponent<ButtonHandler>().EnableBtn();
					}
				}
			}

			if (m_lockedRoomChipsBtn != null)
            {
                // The locked-room arrays are walked with m_roomIcons.Count as the bound, so they
                // share indices with the room icons. A null slot, which VerifyPurchase leaves
                // after a room is bought, is skipped.
                for (int i = 0; i < m_roomIcons.Count; i++)
                {
                    if (active == false)
                    {
                        if (m_lockedRoomChipsBtn[i] != null)
                        {
                            m_lockedRoomChipsBtn[i].GetComponent<ButtonHandler>().DisableBtn();
                            // The purchase button in the same slot is touched whenever the chips
                            // button there is non-null, so the two are created and cleared
                            // together.
                            m_lockedRoomPurchaseBtn[i].GetComponent<ButtonHandler>().DisableBtn();
                        }
                    }
                    else
                    {
                        if (m_lockedRoomChipsBtn[i] != null)
                        {
                            m_lockedRoomChipsBtn[i].GetComponent<ButtonHandler>().EnableBtn();
                            m_lockedRoomPurchaseBtn[i].GetComponent<ButtonHandler>().EnableBtn();
                        }
                    }
                }
            }
		}

		public void PurchaseSuccess(string recpt, string category) {
			// The receipt is nested JSON. The outer object gives Store and a Payload string,
			// Payload holds a json string and a signature, and that json string is parsed a third
			// time for the purchase fields.
			IDictionary<string, object> receipt = (IDictionary<string, object>)JsonOwn.Deserialize(recpt);		
			string purchaseStore = receipt["Store"].ToString();
			IDictionary<string, object> payLoad = (IDictionary<string, object>)JsonOwn.Deserialize(receipt["Payload"].ToString());		
			IDictionary<string, object> payLoadJson = (IDictionary<string, object>)JsonOwn.Deserialize(payLoad["json"].ToString());
			// The tag and its URL go into two parallel lists and must be added together, since the
			// coroutines read and remove both at the same head index.
			m_phpCallQueue.Add("purchase");
            // Both ids at -1 means the purchase came from a locked room rather than the store or
            // the special sale, so only this URL carries roomName.
            if (m_storeBtnId == -1 && m_specialSaleBtnId == -1)
            {
                m_phpCallQueueParam.Add(
				Global.appUrl + "processPurchase.php?pltfm=" + Global.platform + 
				"&uid=" + Global.userId +
				"&store=" + EscapeQueryValue(purchaseStore) +
				"&pkgName=" + EscapeQueryValue(payLoadJson["packageName"]) +
				"&sku=" + EscapeQueryValue(payLoadJson["productId"]) +
				"&pTime=" + EscapeQueryValue(payLoadJson["purchaseTime"]) +
				"&pState=" + EscapeQueryValue(payLoadJson["purchaseState"]) +
				"&pToken=" + EscapeQueryValue(payLoadJson["purchaseToken"]) +
				"&sig=" + EscapeQueryValue(payLoad["signature"]) + 
				"&cat=" + EscapeQueryValue(category) +
				"&roomName=" + WWW.EscapeURL(m_roomUnlockName)
			);
            }
            else
            {
                m_phpCallQueueParam.Add(
                Global.appUrl + "processPurchase.php?pltfm=" + Global.platform +
                "&uid=" + Global.userId +
                "&store=" + EscapeQueryValue(purchaseStore) +
                "&pkgName=" + EscapeQueryValue(payLoadJson["packageName"]) +
                "&sku=" + EscapeQueryValue(payLoadJson["productId"]) +
                "&pTime=" + EscapeQueryValue(payLoadJson["purchaseTime"]) +
                "&pState=" + EscapeQueryValue(payLoadJson["purchaseState"]) +
                "&pToken=" + EscapeQueryValue(payLoadJson["purchaseToken"]) +
                "&sig=" + EscapeQueryValue(payLoad["signature"]) +
                "&cat=" + EscapeQueryValue(category)
            );
            }
			
			// Started by name so the same string can stop it at the end of VerifyPurchase.
			StartCoroutine("VerifyPurchase");
		}

		private static string EscapeQueryValue(object value) {
			// Convert.ToString turns parsed JSON values of any type into text, with null becoming
			// an empty string, before URL escaping.
			return WWW.EscapeURL(Convert.ToString(value));
		}

		IEnumerator VerifyPurchase() {
			// Waits one frame at a time until the purchase tag is at the head, so calls queued
			// earlier finish first.
			while(!m_phpCallQueue[0].Equals("purchase"))	{
				yield return null;
			}
			WWW urlAccess = new WWW(m_phpCallQueueParam[0]);
			yield return urlAccess;
			// Both heads are removed together so the lists stay aligned for the next coroutine
			// reading index 0.
			m_phpCallQueue.RemoveAt(0);
			m_phpCallQueueParam.RemoveAt(0);
			// The loading popup is hidden only when no other call is still queued.
			if(m_phpCallQueue.Count == 0) {
				HideLoadingPopup();
			}
			// The reply counts as failed if it is empty or contains "Error" anywhere in its text.
			if(urlAccess.text.IndexOf("Error") > -1 || urlAccess.text == string.Empty) {
				//PURCHASE FAILED
				PurchaseFailed();
			} else {
				//PURCHASE SUCCESSFUL
				if(m_storeBtnId == -1 && m_specialSaleBtnId == -1) {
					// This branch is the room unlock. The room's reward is credited, the room is
					// recorded as unlocked, its icon gets its unlocked sprite with ShowBuyInPopup
					// as the click action, and its lock buttons are destroyed.
					long unlockRwd = GameSettings.GetInstance.GetRoomUnlockRwdByName(m_roomUnlockName);
					Global.chipBalance += unlockRwd;
					Global.userUnlockedRooms.Add(m_roomUnlockName);										
					// The room id from GameSettings indexes m_roomIcons, m_roomIconsSpr and both
					// locked-button arrays alike.
					int buttonId = GameSettings.GetInstance.GetRoomIdByName(m_roomUnlockName);
					m_roomIcons[buttonId].GetComponent<ButtonHandler>().SetBtn(m_roomIconsSpr[buttonId], false, ShowBuyInPopup);
					GameObject.Destroy(m_lockedRoomChipsBtn[buttonId]);
					// Nulling each slot after Destroy lets MakeBtnActive skip it later.
					m_lockedRoomChipsBtn[buttonId] = null;
					GameObject.Destroy(m_lockedRoomPurchaseBtn[buttonId]);
					m_lockedRoomPurchaseBtn[buttonId] = null;
					// Message 74 gets the room name in %r% and the reward in %n%. For example, a
					// reward of 5000 shows as "5000".
					ShowInfoPopup(MsgSettings.GetInstance.GetMsgById("74").Replace("%r%", m_roomUnlockName).Replace("%n%", unlockRwd.ToString()), CloseInfoPopup, MsgSettings.GetInstance.GetMsgById("52"), true);
                    // The last entry of userUnlockedRooms is the room added a few lines above.
                    LogAnalytics(Global.ANALYTICS_UNLOCK_ROOM, "room", Global.userUnlockedRooms[Global.userUnlockedRooms.Count - 1] + "_Purchase");
				} else if (m_storeBtnId > -1){
					// Rewards are stored as strings and parsed with int.Parse, so each entry must
					// be a plain integer. The same string fills %n% in message 64.
					Global.chipBalance += int.Parse(m_storeRwds[m_storeBtnId]);				
					ShowInfoPopup(MsgSettings.GetInstance.GetMsgById("64").Replace("%n%", m_storeRwds[m_storeBtnId]), CloseInfoPopup, MsgSettings.GetInstance.GetMsgById("52"), true);
                    LogAnalytics(Global.ANALYTICS_PURCHASE_SUCCESS, "purchase", "success_store_" + m_storeRwds[m_storeBtnId]);
				} else {
					Global.chipBalance += int.Parse(m_specialSaleRwds[m_specialSaleBtnId]);				
					ShowInfoPopup(MsgSettings.GetInstance.GetMsgById("64").Replace("%n%", m_specialSaleRwds[m_specialSaleBtnId]), CloseInfoPopup, MsgSettings.GetInstance.GetMsgById("52"), true);
                    LogAnalytics(Global.ANALYTICS_PURCHASE_SUCCESS, "purchase", "success_special_" + m_specialSaleRwds[m_specialSaleBtnId]);
				}
			}
            // The branch above reads these fields after the request returns, so they are cleared
            // only here, once the result has been applied.
            m_storeBtnId = -1;
            m_specialSaleBtnId = -1;
			m_roomUnlockName = string.Empty;
            StopCoroutine("VerifyPurchase");
			// Disposed only after its text has been read by the checks above.
			urlAccess.Dispose();         
		}

		/// <summary>
		/// Also run by VerifyPurchase on a failed reply. It clears the same selection fields, hides
		/// the loading popup only when the queue is empty, and shows message 65.
		/// </summary>
		public void PurchaseFailed() {
			m_storeBtnId = -1;
            m_specialSaleBtnId = -1;
			m_roomUnlockName = string.Empty;
			if(m_phpCallQueue.Count == 0) {
				HideLoadingPopup();
			}
			ShowInfoPopup(MsgSettings.GetInstance.GetMsgById("65"), CloseInfoPopup, MsgSettings.GetInstance.GetMsgById("52"), true);				
            LogAnalytics(Global.ANALYTICS_PURCHASE_FAILED, "purchase", "failed");
		}

		IEnumerator UpdateDailyBonusToServer() {
			// Waits for the bonus tag at the queue head, just as VerifyPurchase waits for its own
			// tag.
			while(!m_phpCallQueue[0].Equals("bonus"))	{
				yield return null;
			}
			WWW urlAccess = new WWW(m_phpCallQueueParam[0]);
			// The reply text is never read; the request is sent and its result dropped.
			yield return urlAccess;
            StopCoroutine("UpdateDailyBonusToServer");
			urlAccess.Dispose();
			m_phpCallQueue.RemoveAt(0);
			m_phpCallQueueParam.RemoveAt(0);
			// Unlike VerifyPurchase, the popup is hidden only if it is active as well as when no
			// call remains.
			if(m_phpCallQueue.Count == 0 && m_loadingPopup.activeSelf) {
				HideLoadingPopup();
			}
		}

	#endregion
	#endregion
}
