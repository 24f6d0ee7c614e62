/*
 * Classifies poker hands from comma-separated card strings, wraps and lays out chat lines, and
 * tears down or builds the game and lobby screens. Each hand test splits the string on commas,
 * reads the part of each card before "-" as the rank and the part after it as a suit code, and
 * answers true or false on its own. The tests share no state. The screen methods share the
 * GameHandler fields. ClearGameScreen and ClearLobby destroy the scene objects and null the fields
 * that hold them. EnterLobby rebuilds the lobby and, after a half-second tween, hands off to
 * DisappearTransitionPatch. AddPlayerToRoom and RemovePlayerFromRoom fill and empty slots of
 * m_playersInRoom by seat slot, and ClearGameScreen empties those slots too.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using System.Linq;
using GAF.Core;
using System;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Sfs2X;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using Sfs2X.Core;
using Sfs2X.Util;
using Sfs2X.Logging;
using UnityEngine.Purchasing;
using UnityEngine.Advertisements;

public partial class GameHandler : MonoBehaviour
{
	/// <summary>
	/// Reports whether one suit holds A, K, Q, J and 10. Ranks are grouped into four lists by suit
	/// code, and presence is tested with IndexOf, so extra cards and duplicates do not matter.
	/// </summary>
	bool isRoyalFlush(string cards)
    {

        // Fewer than five entries returns false. An empty string also splits to one entry and
        // returns false here.
        string[] cardsArr = cards.Split(char.Parse(","));
        if(cardsArr.Length < 5)
        {
            return false;
        }
        string suit = string.Empty;
        List<string> heartRanks = new List<string>();
        List<string> diamondRanks = new List<string>();
        List<string> spadeRanks = new List<string>();
        List<string> clubRanks = new List<string>();

        for (int i = 0; i < cardsArr.Length; i++)
        {
            
            // Every card must contain "-", or indexing [1] throws. A suit code outside 0 to 11
            // matches no branch, so that card is ignored.
            suit = cardsArr[i].Split(char.Parse("-"))[1];
            if (suit == "0" || suit == "4" || suit == "8")
            {
                heartRanks.Add(cardsArr[i].Split(char.Parse("-"))[0]);
            }
            else if (suit == "1" || suit == "5" || suit == "9")
            {
                diamondRanks.Add(cardsArr[i].Split(char.Parse("-"))[0]);
            }
            else if (suit == "2" || suit == "6" || suit == "10")
            {
                spadeRanks.Add(cardsArr[i].Split(char.Parse("-"))[0]);
            }
            else if (suit == "3" || suit == "7" || suit == "11")
            {
                clubRanks.Add(cardsArr[i].Split(char.Parse("-"))[0]);
            }
        }
        // Only one suit list is examined: the first with five or more cards, checked in the order
        // hearts, diamonds, spades, clubs.
        if (heartRanks.Count >= 5)
        {
            if (heartRanks.IndexOf("A") > -1 && heartRanks.IndexOf("K") > -1 && heartRanks.IndexOf("Q") > -1 && heartRanks.IndexOf("J") > -1 && heartRanks.IndexOf("10") > -1)
            {
                return true;
            }
        }
        else if (diamondRanks.Count >= 5)
        {
            if (diamondRanks.IndexOf("A") > -1 && diamondRanks.IndexOf("K") > -1 && diamondRanks.IndexOf("Q") > -1 && diamondRanks.IndexOf("J") > -1 && diamondRanks.IndexOf("10") > -1)
            {
                return true;
            }
        }
        else if (spadeRanks.Count >= 5)
        {
            if (spadeRanks.IndexOf("A") > -1 && spadeRanks.IndexOf("K") > -1 && spadeRanks.IndexOf("Q") > -1 && spadeRanks.IndexOf("J") > -1 && spadeRanks.IndexOf("10") > -1)
            {
                return true;
            }
        }
        else if (clubRanks.Count >= 5)
        {
            if (clubRanks.IndexOf("A") > -1 && clubRanks.IndexOf("K") > -1 && clubRanks.IndexOf("Q") > -1 && clubRanks.IndexOf("J") > -1 && clubRanks.IndexOf("10") > -1)
            {
                return true;
            }
        }

        return false;
    }
    /// <summary>
    /// Looks for five consecutive ranks within one suit. The same grouping as isRoyalFlush is used,
    /// and the suit's ranks are walked in the order of deckCards.
    /// </summary>
    bool isStraightFlush(string cards)
    {
        string[] cardsArr = cards.Split(char.Parse(","));
        if(cardsArr.Length < 5)
        {
            return false;
        }
        string suit = string.Empty;
        List<string> heartRanks = new List<string>();
        List<string> diamondRanks = new List<string>();
        List<string> spadeRanks = new List<string>();
        List<string> clubRanks = new List<string>();

        for (int i = 0; i < cardsArr.Length; i++)
        {
            suit = cardsArr[i].Split(char.Parse("-"))[1];
            if (suit == "0" || suit == "4" || suit == "8")
            {
                heartRanks.Add(cardsArr[i].Split(char.Parse("-"))[0]);
            }
            else if (suit == "1" || suit == "5" || suit == "9")
            {
                diamondRanks.Add(cardsArr[i].Split(char.Parse("-"))[0]);
            }
            else if (suit == "2" || suit == "6" || suit == "10")
            {
                spadeRanks.Add(cardsArr[i].Split(char.Parse("-"))[0]);
            }
            else if (suit == "3" || suit == "7" || suit == "11")
            {
                clubRanks.Add(cardsArr[i].Split(char.Parse("-"))[0]);
            }
        }

        // Ace appears only at the low end, so A-2-3-4-5 is found but 10-J-Q-K-A is not;
        // isRoyalFlush covers that run.
        string[] deckCards = new string[] { "A", "2", "3", "4", "5", "6", "7", "8", "9", "10", "J", "Q", "K" };
        // Counts consecutive deck ranks present in the suit and resets to zero on a gap. For
        // example, hearts 5, 6, 7, 8, 9 reach 5 at "9" and return true.
        int cnt = 0;

        if (heartRanks.Count >= 5)
        {
            for (int i = 0; i < deckCards.Length; i++)
            {
                if (heartRanks.IndexOf(deckCards[i]) > -1)
                {
                    cnt++;
                }
                else
                {
                    cnt = 0;
                }
                if (cnt == 5)
                {
                    return true;
                }
            }
        }
        else if (diamondRanks.Count >= 5)
        {
            for (int i = 0; i < deckCards.Length; i++)
            {
                if (diamondRanks.IndexOf(deckCards[i]) > -1)
                {
                    cnt++;
                }
                else
                {
                    cnt = 0;
                }
                if (cnt == 5)
                {
                    return true;
                }
            }
        }
        else if (spadeRanks.Count >= 5)
        {
            for (int i = 0; i < deckCards.Length; i++)
            {
                if (spadeRanks.IndexOf(deckCards[i]) > -1)
                {
                    cnt++;
                }
                else
                {
                    cnt = 0;
                }
                if (cnt == 5)
                {
                    return true;
                }
            }
        }
        else if (clubRanks.Count >= 5)
        {
            for (int i = 0; i < deckCards.Length; i++)
            {
                if (clubRanks.IndexOf(deckCards[i]) > -1)
                {
                    cnt++;
                }
                else
                {
                    cnt = 0;
                }
                if (cnt == 5)
                {
                    return true;
                }
            }
        }

        return false;
    }
    /// <summary>
    /// True when any rank appears at least four times, regardless of suit. The ranks are taken from
    /// the part before "-".
    /// </summary>
    bool isFourOfAKind(string cards)
    {
        string[] cardsArr = cards.Split(char.Parse(","));
        if(cardsArr.Length < 5)
        {
            return false;
        }
        List<string> ranks = new List<string>();
        for (int i = 0; i < cardsArr.Length; i++)
        {
            ranks.Add(cardsArr[i].Split(char.Parse("-"))[0]);
        }

        string[] deckCards = new string[] { "A", "2", "3", "4", "5", "6", "7", "8", "9", "10", "J", "Q", "K" };
        for (int i = 0; i < deckCards.Length; i++)
        {
            // Where counts each rank over the whole list, so one call does at most 13 passes over
            // the cards.
            if (ranks.Where(temp => temp.Equals(deckCards[i])).Count() >= 4)
            {
                return true;
            }
        }

        return false;
    }
    /// <summary>
    /// Looks for one rank with three or more cards plus another rank with two or more. The ranks
    /// are scanned in deck order, A first.
    /// </summary>
    bool isFullHouse(string cards)
    {
        string[] cardsArr = cards.Split(char.Parse(","));
        if(cardsArr.Length < 5)
        {
            return false;
        }
        List<string> ranks = new List<string>();
        for (int i = 0; i < cardsArr.Length; i++)
        {
            ranks.Add(cardsArr[i].Split(char.Parse("-"))[0]);
        }

        string[] deckCards = new string[] { "A", "2", "3", "4", "5", "6", "7", "8", "9", "10", "J", "Q", "K" };
        bool firstThree = false;
        bool firstTwo = false;
        // Example: ranks 2,2,K,K,K. At "2" the count of 2 fails the three test but sets firstTwo.
        // At "K" the count of 3 sets firstThree, so the method returns true.
        for (int i = 0; i < deckCards.Length; i++)
        {
            // A rank that sets firstThree skips the pair test in the same pass, so it cannot also
            // count as the pair. Once firstThree is set, a second rank with three cards falls
            // through to the pair test and completes the hand.
            if (firstThree == false && ranks.Where(temp => temp.Equals(deckCards[i])).Count() >= 3)
            {
                firstThree = true;
            }
            else if (firstTwo == false && ranks.Where(temp => temp.Equals(deckCards[i])).Count() >= 2)
            {
                firstTwo = true;
            }
            if (firstThree && firstTwo)
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Counts cards per suit code group and returns true as soon as one group reaches exactly five.
    /// Cards after that point are not read.
    /// </summary>
    bool isFlush(string cards)
    {
        string[] cardsArr = cards.Split(char.Parse(","));
        if(cardsArr.Length < 5)
        {
            return false;
        }
        int heartsCnt = 0;
        int spadesCnt = 0;
        int diamondsCnt = 0;
        int clubsCnt = 0;

        string suit = string.Empty;
        for (int i = 0; i < cardsArr.Length; i++)
        {


            // As in the other suit tests, a card without "-" throws, and an unknown code counts
            // toward no suit.
            suit = cardsArr[i].Split(char.Parse("-"))[1];
            if (suit == "0" || suit == "4" || suit == "8")
            {
                heartsCnt++;
            }
            else if (suit == "1" || suit == "5" || suit == "9")
            {
                diamondsCnt++;
            }
            else if (suit == "2" || suit == "6" || suit == "10")
            {
                spadesCnt++;
            }
            else if (suit == "3" || suit == "7" || suit == "11")
            {
                clubsCnt++;
            }
            if (heartsCnt == 5 || diamondsCnt == 5 || spadesCnt == 5 || clubsCnt == 5)
            {
                return true;
            }
        }

        return false;
    }
    /// <summary>
    /// Finds five consecutive ranks in any suits. The suit part of each card is never read.
    /// </summary>
    bool isStraight(string cards)
    {
        string[] cardsArr = cards.Split(char.Parse(","));
        if(cardsArr.Length < 5)
        {
            return false;
        }
        int cnt = 0;

        List<string> numbers = new List<string>();
        for (int i = 0; i < cardsArr.Length; i++)
        {
            numbers.Add(cardsArr[i].Split(char.Parse("-"))[0]);
        }
        string[] deckCards = new string[] { "A", "2", "3", "4", "5", "6", "7", "8", "9", "10", "J", "Q", "K", "A" };

        // A sits below 2 and above K, so A-2-3-4-5 and 10-J-Q-K-A are both found here.
        for (int i = 0; i < deckCards.Length; i++)
        {
            // Example: 9, 10, J, Q, K are each present, so cnt climbs to 5 at "K". A duplicate
            // rank does not add to cnt, because each deck rank is tested once.
            if (numbers.IndexOf(deckCards[i]) >= 0)
            {
                cnt++;
            }
            else
            {
                cnt = 0;
            }
            if (cnt == 5)
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// True when any rank has three or more cards, so four of a kind also passes. Callers that rank
    /// hands need to test the stronger hands first.
    /// </summary>
    bool isThreeOfAKind(string cards)
    {
        string[] cardsArr = cards.Split(char.Parse(","));
        if(cardsArr.Length < 5)
        {
            return false;
        }
        List<string> ranks = new List<string>();
        for (int i = 0; i < cardsArr.Length; i++)
        {
            ranks.Add(cardsArr[i].Split(char.Parse("-"))[0]);
        }

        string[] deckCards = new string[] { "A", "2", "3", "4", "5", "6", "7", "8", "9", "10", "J", "Q", "K" };
        for (int i = 0; i < deckCards.Length; i++)
        {
            if (ranks.Where(temp => temp.Equals(deckCards[i])).Count() >= 3)
            {
                return true;
            }

        }

        return false;
    }
    /// <summary>
    /// Needs two different ranks with exactly two cards each. Ranks are scanned A to K, and the
    /// method returns when the second one is found.
    /// </summary>
    bool isTwoPair(string cards)
    {

        string[] cardsArr = cards.Split(char.Parse(","));
        if(cardsArr.Length < 5)
        {
            return false;
        }
        List<string> ranks = new List<string>();
        for (int i = 0; i < cardsArr.Length; i++)
        {
            ranks.Add(cardsArr[i].Split(char.Parse("-"))[0]);
        }

        string[] deckCards = new string[] { "A", "2", "3", "4", "5", "6", "7", "8", "9", "10", "J", "Q", "K" };
        bool firstPair = false;
        bool secondPair = false;
        for (int i = 0; i < deckCards.Length; i++)
        {
            // The test is == 2, so a rank with three or four cards does not count as a pair. For
            // example, K,K,K,4,4 gives only one pair and returns false.
            if (ranks.Where(temp => temp.Equals(deckCards[i])).Count() == 2)
            {
                if (!firstPair)
                {
                    firstPair = true;
                }
                else
                {
                    secondPair = true;
                }
            }
            if (firstPair && secondPair)
            {
                return true;

            }
        }
        return false;
    }
    /// <summary>
    /// True when any rank appears twice or more. This test has no five-card minimum, so two cards
    /// such as "A-0,A-3" return true.
    /// </summary>
    bool isOnePair(string cards)
    {
        string[] cardsArr = cards.Split(char.Parse(","));
        List<string> ranks = new List<string>();
        {
            // Only index [0] of each split is read, so a card without "-" does not throw here. An
            // empty string yields one empty rank and returns false.
            for (int i = 0; i < cardsArr.Length; i++)
            {
                ranks.Add(cardsArr[i].Split(char.Parse("-"))[0]);
            }

            string[] deckCards = new string[] { "A", "2", "3", "4", "5", "6", "7", "8", "9", "10", "J", "Q", "K" };
            for (int i = 0; i < deckCards.Length; i++)
            {
                if (ranks.Where(temp => temp.Equals(deckCards[i])).Count() >= 2)
                {
                    return true;

                }
            }
        }
      
        return false;
    }
    /// <summary>
    /// Adds one chat line to the scroll view. It wraps the message, places it below the previous
    /// line, and scrolls to the bottom. For messages from others it also flags unread chat while
    /// the panel is hidden.
    /// </summary>
    public void UpdateChatTxt(string name, string msg, bool isMe)
    {
        // Nothing is added when either the name or the message is empty.
        if (name != string.Empty && msg != string.Empty)
        {
            // The first line holds 19 characters of name plus message. Every later line gets the
            // same budget, 19 minus the name length, because charTakenCnt resets to zero after
            // each break.
            if (name.Length + msg.Length > 19)
            {
                // When the name is 19 characters or longer, this is zero or negative. charTakenCnt
                // starts at 1, so it never matches, and the message is left unwrapped.
                int firstChunkCnt = 19 - name.Length;
                char[] chars = msg.ToCharArray();
                int spaceOccurance = -1;
                int charTakenCnt = 0;
                for (int i = 0; i < chars.Length; i++)
                {
                    // Remembers the last space on the current line so the break can fall on a word
                    // boundary.
                    if (chars[i] == char.Parse(" "))
                    {
                        spaceOccurance = i;
                    }
                    charTakenCnt++;
                    // Example: for the name "Bob", the budget is 16. At the 16th character, if the
                    // last space was at index 10, that space becomes "\n". Scanning then resumes
                    // at index 11 with a fresh count.
                    if (charTakenCnt == firstChunkCnt)
                    {
                        if (spaceOccurance > -1)
                        {
                            // The space is swapped for a newline, so the message length stays the
                            // same. chars is rebuilt so the loop bound and contents follow the
                            // edited string.
                            msg = msg.Remove(spaceOccurance, 1);
                            msg = msg.Insert(spaceOccurance, "\n");
                            chars = msg.ToCharArray();
                            i = spaceOccurance;
                            spaceOccurance = -1;
                            charTakenCnt = 0;
                        }
                        else
                        {
                            // When the line has no space, a newline is pushed in before character
                            // i. That character moves to i+1, and the next iteration counts it as
                            // the first character of the new line.
                            msg = msg.Insert(i, "\n");
                            chars = msg.ToCharArray();
                            charTakenCnt = 0;
                        }
                    }
                }
            }

            // m_chatTexts must be a list at this point; ClearGameScreen sets it to null. The first
            // line sits 20 units down from the top, and its x is inset 15 units from the left edge
            // of m_chatSpr's bounds.
            if (m_chatTexts.Count == 0)
            {
                m_chatTexts.Add(Instantiate(m_chatTextPrefab, new Vector3(0, 0, 0), Quaternion.identity));
                m_chatTexts[m_chatTexts.Count - 1].transform.SetParent(m_chatScroll.viewport.GetChild(0).transform);
                m_chatTexts[m_chatTexts.Count - 1].transform.localPosition = new Vector3(-(m_chatSpr.bounds.size.x / 2f) + 15f, -20f, 0);
            }
            else
            {
                m_chatTexts.Add(Instantiate(m_chatTextPrefab, new Vector3(0, 0, 0), Quaternion.identity));
                m_chatTexts[m_chatTexts.Count - 1].transform.SetParent(m_chatScroll.viewport.GetChild(0).transform);
                // Each later line's y is the previous line's y minus that line's TextHeight, so
                // the lines stack downward without overlapping.
                m_chatTexts[m_chatTexts.Count - 1].transform.localPosition = new Vector3(-(m_chatSpr.bounds.size.x / 2f) + 15f, m_chatTexts[m_chatTexts.Count - 2].transform.localPosition.y - m_chatTexts[m_chatTexts.Count - 2].GetComponent<ChatTextHandler>().TextHeight, 0);
            }
            m_chatTexts[m_chatTexts.Count - 1].GetComponent<ChatTextHandler>().Init(name + " : ", msg, isMe);
            // After Init, one "\n" is appended to the Text component for each of TotalLines. Only
            // then is UpdatePos called.
            for (int i = 0; i < m_chatTexts[m_chatTexts.Count - 1].GetComponent<ChatTextHandler>().TotalLines; i++)
            {
                m_chatTexts[m_chatTexts.Count - 1].GetComponent<Text>().text += "\n";
            }
            m_chatTexts[m_chatTexts.Count - 1].GetComponent<ChatTextHandler>().UpdatePos();
            // Forcing a canvas rebuild lets the scroll rect see the new content size. A
            // verticalNormalizedPosition of 0 is the bottom, so the newest line stays visible.
            Canvas.ForceUpdateCanvases();
            m_chatScroll.verticalNormalizedPosition = 0f;
            Canvas.ForceUpdateCanvases();

            // Own messages, and any message while the chat panel is open, leave the indicator
            // unchanged.
            if (!isMe)
            {
                if (!m_chat.gameObject.activeSelf)
                {
                    if (!m_chatIndicator.activeSelf)
                    {
                        m_chatIndicator.SetActive(true);
                    }
                    // Stopping and then going to frame 1 restarts the indicator animation from the
                    // start, even when it is already playing.
                    m_chatIndicator.GetComponent<GAFMovieClip>().stop();
                    m_chatIndicator.GetComponent<GAFMovieClip>().gotoAndPlay(1);
                }
            }
        }
    }
    /// <summary>
    /// Rebinds the chat button to ShowChat, so the next tap reopens the panel, then hides both the
    /// panel and the input field.
    /// </summary>
    private void HideChat()
    {
        m_chatBtn.GetComponent<ButtonHandler>().SetBtn(m_chatBtnSpr, true, ShowChat, null);
        m_chat.gameObject.SetActive(false);
        m_chatInputTxtField.gameObject.SetActive(false);
    }

    /// <summary>
    /// Destroys every game-screen object and nulls its field, so the screen can be built again from
    /// scratch. Each destroy is guarded by a null check, so fields that were never created are
    /// skipped.
    /// </summary>
    private void ClearGameScreen()
    {
        // Sets the game id to zero and m_canStartGame to false.
        Global.gameId = 0;
        m_canStartGame = false;

        m_chatInputTxtField.gameObject.SetActive(false);
        m_betSlider.gameObject.SetActive(false);
        GameObject.Find("BGHandler").GetComponent<BGHandler>().ChangeBGToLobbyBG();
        if (m_levelUpAnim.activeSelf)
        {
            m_levelUpAnim.GetComponent<GAFMovieClip>().stop();
        }

        if (m_gsTable != null)
        {
            Destroy(m_gsTable);
            m_gsTable = null;
        }
        if (m_homeBtn != null)
        {
            Destroy(m_homeBtn);
            m_homeBtn = null;
        }
        if (m_gsBGBottomPatch != null)
        {
            Destroy(m_gsBGBottomPatch);
            m_gsBGBottomPatch = null;
        }
        if (m_gsBtnsBottomPatch != null)
        {
            Destroy(m_gsBtnsBottomPatch);
            m_gsBtnsBottomPatch = null;
        }
        if (m_chatBtn != null)
        {
            Destroy(m_chatBtn);
            m_chatBtn = null;
        }
        if (m_chatTexts != null)
        {
            for (int i = 0; i < m_chatTexts.Count; i++)
            {
                Destroy(m_chatTexts[i]);
                m_chatTexts[i] = null;
            }
            m_chatTexts = null;
        }
        // m_chat and m_chatIndicator are only deactivated, not destroyed, and they are not
        // null-checked, so they must exist when this runs.
        m_chat.gameObject.SetActive(false);
        m_chatIndicator.SetActive(false);
        if (m_callBtn != null)
        {
            Destroy(m_callBtn);
            m_callBtn = null;
        }
        if (m_checkBtn != null)
        {
            Destroy(m_checkBtn);
            m_checkBtn = null;
        }
        if (m_raiseBtn != null)
        {
            Destroy(m_raiseBtn);
            m_raiseBtn = null;
        }
        if (m_foldBtn != null)
        {
            Destroy(m_foldBtn);
            m_foldBtn = null;
        }
        if (m_bet != null)
        {
            Destroy(m_bet);
            m_bet = null;
        }
        // The list itself is kept and only its slots are nulled. The count stays the same, so
        // AddPlayerToRoom can still index it by seat slot. Kill runs on each Player before its
        // object is destroyed.
        for (int i = 0; i < m_playersInRoom.Count; i++)
        {
            if (m_playersInRoom[i] != null)
            {
                m_playersInRoom[i].GetComponent<Player>().Kill();
                Destroy(m_playersInRoom[i]);
                m_playersInRoom[i] = null;
            }
        }
        if (m_cards != null)
        {
            for (int i = 0; i < m_cards.Count; i++)
            {
                Destroy(m_cards[i]);
            }
            m_cards = null;
        }
        // Also removes child cards named "GameCard" that m_cards does not track. Unity's Destroy
        // takes effect at the end of the frame, so childCount stays stable while this loop walks
        // the children by index.
        for (int i = 0; i < gameObject.transform.childCount; i++)
        {
            if (gameObject.transform.GetChild(i).GetComponent<Card>() != null)
            {
                if (gameObject.transform.GetChild(i).gameObject.name == "GameCard")
                {
                    Destroy(gameObject.transform.GetChild(i).gameObject);
                }
            }
        }
        if (m_smallBlind != null)
        {
            Destroy(m_smallBlind);
            m_smallBlind = null;
        }
        if (m_bigBlind != null)
        {
            Destroy(m_bigBlind);
            m_bigBlind = null;
        }
        if (m_dealer != null)
        {
            Destroy(m_dealer);
            m_dealer = null;
        }
        // m_helpMeterBtn is destroyed only when m_helpMeterBarBG exists, so the two are treated as
        // created together.
        if (m_helpMeterBarBG != null)
        {
            Destroy(m_helpMeterBarBG);
            m_helpMeterBarBG = null;
            Destroy(m_helpMeterBtn);
            m_helpMeterBtn = null;
        }
        if (m_helpMeterBarFG != null)
        {
            Destroy(m_helpMeterBarFG);
            m_helpMeterBarFG = null;
        }
        if (m_helpHand != null)
        {
            Destroy(m_helpHand);
            m_helpHand = null;
        }
        if (m_winAnim != null)
        {
            Destroy(m_winAnim);
            m_winAnim = null;
        }
        if (m_loseAnim != null)
        {
            Destroy(m_loseAnim);
            m_loseAnim = null;
        }
        // Clears the stored game cards string and the win-animation counter, so the next hand
        // starts from empty values.
        m_gameCards = string.Empty;
        if (m_gameWinningHand != null)
        {
            Destroy(m_gameWinningHand);
            m_gameWinningHand = null;
        }
        m_gameEndWinAnimCnt = 0;
        if (m_potChips != null)
        {
            Destroy(m_potChips);
            m_potChips = null;
        }
    }
    /// <summary>
    /// Builds the lobby, its menu and the logo button, then starts a half-second tween whose
    /// completion calls DisappearTransitionPatch.
    /// </summary>
    public void EnterLobby()
    {
        // Sets the seat number to -1 when entering the lobby.
        Global.mySeatNo = -1;
        CreateLobby();
        AddMenu();

        // The logo is placed relative to m_stageDimensions: 108.8 units in from the left edge and
        // 92.16 down from the top. Its z of -1 puts it in front of objects at z 0. Tapping it
        // calls ShowProfile.
        m_gameLogoAnim = Instantiate(m_btnPrefab, new Vector3(-(m_stageDimensions.x - 108.8f), (m_stageDimensions.y - 92.16f), -1f), Quaternion.identity);
        m_gameLogoAnim.GetComponent<ButtonHandler>().SetBtn(m_gameLogoSpr, false, ShowProfile);
        m_gameLogoAnim.transform.localScale = new Vector3(0.63f, 0.63f, 1f);
        m_gameLogoAnim.GetComponent<SpriteRenderer>().sortingOrder = 0;

        m_lobbyProfPic.gameObject.SetActive(true);
        ShowPlayerStatsLobby();

        // The target is the object's own local x. With no parent offset this causes no motion, so
        // the tween acts as a 0.5-second delay before DisappearTransitionPatch.
        gameObject.transform.DOMoveX(gameObject.transform.localPosition.x, 0.5f).OnComplete(DisappearTransitionPatch);
    }
    /// <summary>
    /// Ends a screen transition. It hides any loading popup, parks both transition patches
    /// off-screen and, in the lobby, turns on the lobby extras.
    /// </summary>
    void DisappearTransitionPatch()
    {
        if (m_loadingPopup.activeSelf)
        {
            HideLoadingPopup();
        }
        m_transitionPatch1.SetActive(false);
        // The patches are moved 2.2 times the stage size to the right and below, which is outside
        // the view, and then deactivated.
        m_transitionPatch1.transform.localPosition = new Vector3((m_stageDimensions.x) * 2.2f, -((m_stageDimensions.y) * 2.2f), 0);

        // Alpha is set back to 1, so the next use of patch 2 starts fully opaque.
        m_transitionPatch2.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 1f);
        m_transitionPatch2.SetActive(false);
        m_transitionPatch2.transform.localPosition = new Vector3((m_stageDimensions.x) * 2.2f, -((m_stageDimensions.y) * 2.2f), -1);
        // VFX appear only when the ShowVFX setting is 1. m_canShowAd is set to true, and the
        // special sale popup is shown.
        if (m_isInLobby)
        {
            if (GameSettings.GetInstance.ShowVFX == 1)
            {
                m_vfx.SetActive(true);
            }
            m_canShowAd = true;
            ShowSpecialSalePopup();
        }
    }
    /// <summary>
    /// Destroys the lobby objects and nulls their fields. The profile picture is only deactivated,
    /// because EnterLobby turns it back on.
    /// </summary>
    private void ClearLobby()
    {
        if (m_gameLogoAnim != null)
        {
            Destroy(m_gameLogoAnim);
            m_gameLogoAnim = null;
        }
        if (m_roomIcons != null)
        {
            // Removes room icons from the front until the list is empty, then drops the list
            // itself.
            while (m_roomIcons.Count > 0)
            {
                Destroy(m_roomIcons[0]);
                m_roomIcons.RemoveAt(0);
            }
            m_roomIcons = null;
        }
        if (m_lockedRoomChipsBtn != null)
        {
            // m_lockedRoomChipsBtn and m_lockedRoomPurchaseBtn are walked in step, so they must
            // have the same length, or RemoveAt on the purchase list throws. A null chips entry
            // skips both destroys, but both entries are still removed.
            while (m_lockedRoomChipsBtn.Count > 0)
            {
                if (m_lockedRoomChipsBtn[0] != null)
                {
                    Destroy(m_lockedRoomChipsBtn[0]);
                    Destroy(m_lockedRoomPurchaseBtn[0]);
                }
                m_lockedRoomChipsBtn.RemoveAt(0);
                m_lockedRoomPurchaseBtn.RemoveAt(0);
            }
            m_lockedRoomChipsBtn = null;
            m_lockedRoomPurchaseBtn = null;
        }
        if (m_prevBtn != null)
        {
            Destroy(m_prevBtn);
            m_prevBtn = null;
        }
        if (m_nxtBtn != null)
        {
            Destroy(m_nxtBtn);
            m_nxtBtn = null;
        }
        if (m_lobbyTopBar != null)
        {
            Destroy(m_lobbyTopBar);
            m_lobbyTopBar = null;
        }
        if (m_lobbyCharacter != null)
        {
            Destroy(m_lobbyCharacter);
            m_lobbyCharacter = null;
        }
        if (m_lobbyTable != null)
        {
            Destroy(m_lobbyTable);
            m_lobbyTable = null;
        }
        if (m_chips != null)
        {
            Destroy(m_chips);
            m_chips = null;
        }
        if (m_specialSaleBtn != null)
        {
            Destroy(m_specialSaleBtn);
            m_specialSaleBtn = null;
            Destroy(m_specialSaleChipAnim);
            m_specialSaleChipAnim = null;
        }
        if (m_playNowBtn != null)
        {
            Destroy(m_playNowBtn);
            m_playNowBtn = null;
        }
        if (m_tournamentBtn != null)
        {
            Destroy(m_tournamentBtn);
            m_tournamentBtn = null;
        }
        if (m_texasHoldBtn != null)
        {
            Destroy(m_texasHoldBtn);
            m_texasHoldBtn = null;
        }
        if (m_omahaBtn != null)
        {
            Destroy(m_omahaBtn);
            m_omahaBtn = null;
        }
        if (m_fbLoginBtn != null)
        {
            Destroy(m_fbLoginBtn);
            m_fbLoginBtn = null;
        }
        if (m_inviteFrndBtn != null)
        {
            Destroy(m_inviteFrndBtn);
            m_inviteFrndBtn = null;
        }
        if (m_moreInBtn != null)
        {
            Destroy(m_moreInBtn);
            m_moreInBtn = null;
        }
        m_lobbyProfPic.gameObject.SetActive(false);
        // The level bar and level text are destroyed only when the stats background exists, so the
        // three are treated as created together.
        if (m_lobbyPlayerStatsBG != null)
        {
            Destroy(m_lobbyPlayerStatsBG);
            m_lobbyPlayerStatsBG = null;
            Destroy(m_lobbyLevelBar);
            m_lobbyLevelBar = null;
            Destroy(m_lobbyLevelTxt);
            m_lobbyLevelTxt = null;
        }
        if (m_spinWheelBtn != null)
        {
            Destroy(m_spinWheelBtn);
            m_spinWheelBtn = null;
        }
    }
    /// <summary>
    /// Creates the player object for seat slot id from the server data at playerIndx. id indexes
    /// m_playersInRoom, m_betChipsAnim and the seat positions, while playerIndx indexes
    /// SFSHandler's player data.
    /// </summary>
    public void AddPlayerToRoom(int id, int playerIndx)
    {
        // The slot is assigned directly; an object already held there is not killed or destroyed
        // here.
        m_playersInRoom[id] = Instantiate(m_playerPrefab, Settings.GetInstance.GetPlayerPos(id), Quaternion.identity);
        m_playersInRoom[id].GetComponent<Player>().seatNo = SFSHandler.GetInstance.GetPlayerSeatNo(playerIndx);
        m_playersInRoom[id].GetComponent<Player>().name = SFSHandler.GetInstance.GetPlayerName(playerIndx);
        m_playersInRoom[id].GetComponent<Player>().id = SFSHandler.GetInstance.GetPlayerId(playerIndx);
        m_playersInRoom[id].GetComponent<Player>().status = SFSHandler.GetInstance.GetPlayerStatus(playerIndx);
        m_playersInRoom[id].GetComponent<Player>().bigBlind = SFSHandler.GetInstance.GetPlayerBigBlind(playerIndx);
        m_playersInRoom[id].GetComponent<Player>().smallBlind = SFSHandler.GetInstance.GetPlayerSmallBlind(playerIndx);
        m_playersInRoom[id].GetComponent<Player>().bet = SFSHandler.GetInstance.GetPlayerBet(playerIndx);
        m_playersInRoom[id].GetComponent<Player>().cards = SFSHandler.GetInstance.GetPlayerCards(playerIndx);
        m_playersInRoom[id].GetComponent<Player>().chips = SFSHandler.GetInstance.GetPlayerChips(playerIndx);
        // Omaha games use the Omaha slot sprites, and every other game type uses the default ones.
        // The comparison is case-sensitive.
        if (Global.gameType == "omaha")
        {
            m_playersInRoom[id].GetComponent<Player>().Init(m_otherPlayerSlotSprOmaha, m_uiElementPrefab, m_font, m_fontMat, false, m_timerSpr, m_betChipsAnim[id],m_otherPlayerSlotBgSprOmaha);
        }
        else
        {
            m_playersInRoom[id].GetComponent<Player>().Init(m_otherPlayerSlotSpr, m_uiElementPrefab, m_font, m_fontMat, false, m_timerSpr, m_betChipsAnim[id], m_otherPlayerSlotBgSpr);
        }

    }
    /// <summary>
    /// Kills and destroys the player in seat slot id, then nulls the slot so it can be filled
    /// again. An empty slot is left unchanged.
    /// </summary>
    public void RemovePlayerFromRoom(int id)
    {
        if (m_playersInRoom[id] != null)
        {
            m_playersInRoom[id].GetComponent<Player>().Kill();
            Destroy(m_playersInRoom[id]);
            m_playersInRoom[id] = null;
        }
    }
}
