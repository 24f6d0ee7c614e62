/*
 * Picks out and highlights the cards that make up a player's winning poker hand, then labels the
 * hand and moves the pot chips to that player. The player's cards and the board (m_gameCards) are
 * joined into one comma-separated list in which the hole cards come first, so every card has one
 * combined index. In Omaha the method scores each two-hole-card, three-board-card combination of
 * the requested hand type and keeps the strongest. Other game types ask one of the
 * GetCardIndxFor... helpers for the indices. Both paths pad the selection with the highest
 * remaining ranks, raise and whiten the chosen cards, and lower and grey the rest. Finally it
 * shows the hand name and starts a one-second tween whose completion moves the chips.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using DG.Tweening;

public partial class GameHandler: UnityEngine.MonoBehaviour
{
 /// <summary>
 /// hand selects the hand type to look for: 0 royal flush, 1 straight flush, 2 four of a kind, 3
 /// full house, 4 flush, 5 straight, 6 three of a kind, 7 two pair, 8 one pair, and any other value
 /// high card. seatNo indexes m_playersInRoom to find the winner. Both paths set handName, but the
 /// non-Omaha path returns early, without a label or chip move, when its helper gives null.
 /// </summary>
 private void HighLightWinningCards(int hand, int seatNo)
 {
	 string handName = "";
	 // Omaha needs its own search because a hand there must use exactly two of the four hole cards
	 // plus three board cards. The other path lets any cards from the combined list count.
	 if (Global.gameType == "omaha")
     {
        // Joins the hole cards and the board into one string. In Omaha, indices 0 to 3 are hole
        // cards and 4 to 8 are board cards in deal order. With an empty board the comma is left
        // out, so the string holds only the hole cards.
        string playerUnFmtCrds = m_playersInRoom[seatNo].GetComponent<Player>().cards + (m_gameCards != string.Empty ? "," + m_gameCards : string.Empty);
        // The length of this array tells how much of the board is out. It is 4 with no board, 7
        // after the flop, 8 after the turn and 9 after the river. The guards in the combo table
        // below test exactly these lengths.
        string[] playerUnFmtCrdsArr = playerUnFmtCrds.Split(char.Parse(","));
        // Builds 60 candidate hands: each of the six hole-card pairs (0,1), (2,3), (0,2), (1,3),
        // (0,3) and (1,2), joined with each of the ten three-card picks from board indices 4 to 8.
        // A board index is appended only if the array reaches it. After the flop (length 7), the
        // entry for 0,1,4,5,7 becomes just cards 0, 1, 4 and 5, and the entry for 0,1,6,7,8
        // becomes cards 0, 1 and 6. Entries can therefore hold fewer than five cards before the
        // river.
        List<string> UnsortedCombOfCrds = new List<string>() {
            playerUnFmtCrdsArr[0] + "," + playerUnFmtCrdsArr[1] + (playerUnFmtCrdsArr.Length >=5 ? "," + playerUnFmtCrdsArr[4] : string.Empty) + (playerUnFmtCrdsArr.Length >=6 ? "," + playerUnFmtCrdsArr[5] : string.Empty) + (playerUnFmtCrdsArr.Length >=7 ? "," + playerUnFmtCrdsArr[6] : string.Empty),
            playerUnFmtCrdsArr[0] + "," + playerUnFmtCrdsArr[1] + (playerUnFmtCrdsArr.Length >=5 ? "," + playerUnFmtCrdsArr[4] : string.Empty) + (playerUnFmtCrdsArr.Length >=6 ? "," + playerUnFmtCrdsArr[5] : string.Empty) + (playerUnFmtCrdsArr.Length >=8 ? "," + playerUnFmtCrdsArr[7] : string.Empty),
            playerUnFmtCrdsArr[0] + "," + playerUnFmtCrdsArr[1] + (playerUnFmtCrdsArr.Length >=5 ? "," + playerUnFmtCrdsArr[4] : string.Empty) + (playerUnFmtCrdsArr.Length >=6 ? "," + playerUnFmtCrdsArr[5] : string.Empty) + (playerUnFmtCrdsArr.Length >=9 ? "," + playerUnFmtCrdsArr[8] : string.Empty),
            playerUnFmtCrdsArr[0] + "," + playerUnFmtCrdsArr[1] + (playerUnFmtCrdsArr.Length >=5 ? "," + playerUnFmtCrdsArr[4] : string.Empty) + (playerUnFmtCrdsArr.Length >=7 ? "," + playerUnFmtCrdsArr[6] : string.Empty) + (playerUnFmtCrdsArr.Length >=8 ? "," + playerUnFmtCrdsArr[7] : string.Empty),
            playerUnFmtCrdsArr[0] + "," + playerUnFmtCrdsArr[1] + (playerUnFmtCrdsArr.Length >=5 ? "," + playerUnFmtCrdsArr[4] : string.Empty) + (playerUnFmtCrdsArr.Length >=7 ? "," + playerUnFmtCrdsArr[6] : string.Empty) + (playerUnFmtCrdsArr.Length >=9 ? "," + playerUnFmtCrdsArr[8] : string.Empty),
            playerUnFmtCrdsArr[0] + "," + playerUnFmtCrdsArr[1] + (playerUnFmtCrdsArr.Length >=5 ? "," + playerUnFmtCrdsArr[4] : string.Empty) + (playerUnFmtCrdsArr.Length >=8 ? "," + playerUnFmtCrdsArr[7] : string.Empty) + (playerUnFmtCrdsArr.Length >=9 ? "," + playerUnFmtCrdsArr[8] : string.Empty),
            playerUnFmtCrdsArr[0] + "," + playerUnFmtCrdsArr[1] + (playerUnFmtCrdsArr.Length >=6 ? "," + playerUnFmtCrdsArr[5] : string.Empty) + (playerUnFmtCrdsArr.Length >=7 ? "," + playerUnFmtCrdsArr[6] : string.Empty) + (playerUnFmtCrdsArr.Length >=8 ? "," + playerUnFmtCrdsArr[7] : string.Empty),
            playerUnFmtCrdsArr[0] + "," + playerUnFmtCrdsArr[1] + (playerUnFmtCrdsArr.Length >=6 ? "," + playerUnFmtCrdsArr[5] : string.Empty) + (playerUnFmtCrdsArr.Length >=7 ? "," + playerUnFmtCrdsArr[6] : string.Empty) + (playerUnFmtCrdsArr.Length >=9 ? "," + playerUnFmtCrdsArr[8] : string.Empty),
            playerUnFmtCrdsArr[0] + "," + playerUnFmtCrdsArr[1] + (playerUnFmtCrdsArr.Length >=6 ? "," + playerUnFmtCrdsArr[5] : string.Empty) + (playerUnFmtCrdsArr.Length >=8 ? "," + playerUnFmtCrdsArr[7] : string.Empty) + (playerUnFmtCrdsArr.Length >=9 ? "," + playerUnFmtCrdsArr[8] : string.Empty),
            playerUnFmtCrdsArr[0] + "," + playerUnFmtCrdsArr[1] + (playerUnFmtCrdsArr.Length >=7 ? "," + playerUnFmtCrdsArr[6] : string.Empty) + (playerUnFmtCrdsArr.Length >=8 ? "," + playerUnFmtCrdsArr[7] : string.Empty) + (playerUnFmtCrdsArr.Length >=9 ? "," + playerUnFmtCrdsArr[8] : string.Empty),
            playerUnFmtCrdsArr[2] + "," + playerUnFmtCrdsArr[3] + (playerUnFmtCrdsArr.Length >=5 ? "," + playerUnFmtCrdsArr[4] : string.Empty) + (playerUnFmtCrdsArr.Length >=6 ? "," + playerUnFmtCrdsArr[5] : string.Empty) + (playerUnFmtCrdsArr.Length >=7 ? "," + playerUnFmtCrdsArr[6] : string.Empty),
            playerUnFmtCrdsArr[2] + "," + playerUnFmtCrdsArr[3] + (playerUnFmtCrdsArr.Length >=5 ? "," + playerUnFmtCrdsArr[4] : string.Empty) + (playerUnFmtCrdsArr.Length >=6 ? "," + playerUnFmtCrdsArr[5] : string.Empty) + (playerUnFmtCrdsArr.Length >=8 ? "," + playerUnFmtCrdsArr[7] : string.Empty),
            playerUnFmtCrdsArr[2] + "," + playerUnFmtCrdsArr[3] + (playerUnFmtCrdsArr.Length >=5 ? "," + playerUnFmtCrdsArr[4] : string.Empty) + (playerUnFmtCrdsArr.Length >=6 ? "," + playerUnFmtCrdsArr[5] : string.Empty) + (playerUnFmtCrdsArr.Length >=9 ? "," + playerUnFmtCrdsArr[8] : string.Empty),
            playerUnFmtCrdsArr[2] + "," + playerUnFmtCrdsArr[3] + (playerUnFmtCrdsArr.Length >=5 ? "," + playerUnFmtCrdsArr[4] : string.Empty) + (playerUnFmtCrdsArr.Length >=7 ? "," + playerUnFmtCrdsArr[6] : string.Empty) + (playerUnFmtCrdsArr.Length >=8 ? "," + playerUnFmtCrdsArr[7] : string.Empty),
            playerUnFmtCrdsArr[2] + "," + playerUnFmtCrdsArr[3] + (playerUnFmtCrdsArr.Length >=5 ? "," + playerUnFmtCrdsArr[4] : string.Empty) + (playerUnFmtCrdsArr.Length >=7 ? "," + playerUnFmtCrdsArr[6] : string.Empty) + (playerUnFmtCrdsArr.Length >=9 ? "," + playerUnFmtCrdsArr[8] : string.Empty),
            playerUnFmtCrdsArr[2] + "," + playerUnFmtCrdsArr[3] + (playerUnFmtCrdsArr.Length >=5 ? "," + playerUnFmtCrdsArr[4] : string.Empty) + (playerUnFmtCrdsArr.Length >=8 ? "," + playerUnFmtCrdsArr[7] : string.Empty) + (playerUnFmtCrdsArr.Length >=9 ? "," + playerUnFmtCrdsArr[8] : string.Empty),
            playerUnFmtCrdsArr[2] + "," + playerUnFmtCrdsArr[3] + (playerUnFmtCrdsArr.Length >=6 ? "," + playerUnFmtCrdsArr[5] : string.Empty) + (playerUnFmtCrdsArr.Length >=7 ? "," + playerUnFmtCrdsArr[6] : string.Empty) + (playerUnFmtCrdsArr.Length >=8 ? "," + playerUnFmtCrdsArr[7] : string.Empty),
            playerUnFmtCrdsArr[2] + "," + playerUnFmtCrdsArr[3] + (playerUnFmtCrdsArr.Length >=6 ? "," + playerUnFmtCrdsArr[5] : string.Empty) + (playerUnFmtCrdsArr.Length >=7 ? "," + playerUnFmtCrdsArr[6] : string.Empty) + (playerUnFmtCrdsArr.Length >=9 ? "," + playerUnFmtCrdsArr[8] : string.Empty),
            playerUnFmtCrdsArr[2] + "," + playerUnFmtCrdsArr[3] + (playerUnFmtCrdsArr.Length >=6 ? "," + playerUnFmtCrdsArr[5] : string.Empty) + (playerUnFmtCrdsArr.Length >=8 ? "," + playerUnFmtCrdsArr[7] : string.Empty) + (playerUnFmtCrdsArr.Length >=9 ? "," + playerUnFmtCrdsArr[8] : string.Empty),
            playerUnFmtCrdsArr[2] + "," + playerUnFmtCrdsArr[3] + (playerUnFmtCrdsArr.Length >=7 ? "," + playerUnFmtCrdsArr[6] : string.Empty) + (playerUnFmtCrdsArr.Length >=8 ? "," + playerUnFmtCrdsArr[7] : string.Empty) + (playerUnFmtCrdsArr.Length >=9 ? "," + playerUnFmtCrdsArr[8] : string.Empty),
            playerUnFmtCrdsArr[0] + "," + playerUnFmtCrdsArr[2] + (playerUnFmtCrdsArr.Length >=5 ? "," + playerUnFmtCrdsArr[4] : string.Empty) + (playerUnFmtCrdsArr.Length >=6 ? "," + playerUnFmtCrdsArr[5] : string.Empty) + (playerUnFmtCrdsArr.Length >=7 ? "," + playerUnFmtCrdsArr[6] : string.Empty),
            playerUnFmtCrdsArr[0] + "," + playerUnFmtCrdsArr[2] + (playerUnFmtCrdsArr.Length >=5 ? "," + playerUnFmtCrdsArr[4] : string.Empty) + (playerUnFmtCrdsArr.Length >=6 ? "," + playerUnFmtCrdsArr[5] : string.Empty) + (playerUnFmtCrdsArr.Length >=8 ? "," + playerUnFmtCrdsArr[7] : string.Empty),
            playerUnFmtCrdsArr[0] + "," + playerUnFmtCrdsArr[2] + (playerUnFmtCrdsArr.Length >=5 ? "," + playerUnFmtCrdsArr[4] : string.Empty) + (playerUnFmtCrdsArr.Length >=6 ? "," + playerUnFmtCrdsArr[5] : string.Empty) + (playerUnFmtCrdsArr.Length >=9 ? "," + playerUnFmtCrdsArr[8] : string.Empty),
            playerUnFmtCrdsArr[0] + "," + playerUnFmtCrdsArr[2] + (playerUnFmtCrdsArr.Length >=5 ? "," + playerUnFmtCrdsArr[4] : string.Empty) + (playerUnFmtCrdsArr.Length >=7 ? "," + playerUnFmtCrdsArr[6] : string.Empty) + (playerUnFmtCrdsArr.Length >=8 ? "," + playerUnFmtCrdsArr[7] : string.Empty),
            playerUnFmtCrdsArr[0] + "," + playerUnFmtCrdsArr[2] + (playerUnFmtCrdsArr.Length >=5 ? "," + playerUnFmtCrdsArr[4] : string.Empty) + (playerUnFmtCrdsArr.Length >=7 ? "," + playerUnFmtCrdsArr[6] : string.Empty) + (playerUnFmtCrdsArr.Length >=9 ? "," + playerUnFmtCrdsArr[8] : string.Empty),
            playerUnFmtCrdsArr[0] + "," + playerUnFmtCrdsArr[2] + (playerUnFmtCrdsArr.Length >=5 ? "," + playerUnFmtCrdsArr[4] : string.Empty) + (playerUnFmtCrdsArr.Length >=8 ? "," + playerUnFmtCrdsArr[7] : string.Empty) + (playerUnFmtCrdsArr.Length >=9 ? "," + playerUnFmtCrdsArr[8] : string.Empty),
            playerUnFmtCrdsArr[0] + "," + playerUnFmtCrdsArr[2] + (playerUnFmtCrdsArr.Length >=6 ? "," + playerUnFmtCrdsArr[5] : string.Empty) + (playerUnFmtCrdsArr.Length >=7 ? "," + playerUnFmtCrdsArr[6] : string.Empty) + (playerUnFmtCrdsArr.Length >=8 ? "," + playerUnFmtCrdsArr[7] : string.Empty),
            playerUnFmtCrdsArr[0] + "," + playerUnFmtCrdsArr[2] + (playerUnFmtCrdsArr.Length >=6 ? "," + playerUnFmtCrdsArr[5] : string.Empty) + (playerUnFmtCrdsArr.Length >=7 ? "," + playerUnFmtCrdsArr[6] : string.Empty) + (playerUnFmtCrdsArr.Length >=9 ? "," + playerUnFmtCrdsArr[8] : string.Empty),
            playerUnFmtCrdsArr[0] + "," + playerUnFmtCrdsArr[2] + (playerUnFmtCrdsArr.Length >=6 ? "," + playerUnFmtCrdsArr[5] : string.Empty) + (playerUnFmtCrdsArr.Length >=8 ? "," + playerUnFmtCrdsArr[7] : string.Empty) + (playerUnFmtCrdsArr.Length >=9 ? "," + playerUnFmtCrdsArr[8] : string.Empty),
            playerUnFmtCrdsArr[0] + "," + playerUnFmtCrdsArr[2] + (playerUnFmtCrdsArr.Length >=7 ? "," + playerUnFmtCrdsArr[6] : string.Empty) + (playerUnFmtCrdsArr.Length >=8 ? "," + playerUnFmtCrdsArr[7] : string.Empty) + (playerUnFmtCrdsArr.Length >=9 ? "," + playerUnFmtCrdsArr[8] : string.Empty),
            playerUnFmtCrdsArr[1] + "," + playerUnFmtCrdsArr[3] + (playerUnFmtCrdsArr.Length >=5 ? "," + playerUnFmtCrdsArr[4] : string.Empty) + (playerUnFmtCrdsArr.Length >=6 ? "," + playerUnFmtCrdsArr[5] : string.Empty) + (playerUnFmtCrdsArr.Length >=7 ? "," + playerUnFmtCrdsArr[6] : string.Empty),
            playerUnFmtCrdsArr[1] + "," + playerUnFmtCrdsArr[3] + (playerUnFmtCrdsArr.Length >=5 ? "," + playerUnFmtCrdsArr[4] : string.Empty) + (playerUnFmtCrdsArr.Length >=6 ? "," + playerUnFmtCrdsArr[5] : string.Empty) + (playerUnFmtCrdsArr.Length >=8 ? "," + playerUnFmtCrdsArr[7] : string.Empty),
            playerUnFmtCrdsArr[1] + "," + playerUnFmtCrdsArr[3] + (playerUnFmtCrdsArr.Length >=5 ? "," + playerUnFmtCrdsArr[4] : string.Empty) + (playerUnFmtCrdsArr.Length >=6 ? "," + playerUnFmtCrdsArr[5] : string.Empty) + (playerUnFmtCrdsArr.Length >=9 ? "," + playerUnFmtCrdsArr[8] : string.Empty),
            playerUnFmtCrdsArr[1] + "," + playerUnFmtCrdsArr[3] + (playerUnFmtCrdsArr.Length >=5 ? "," + playerUnFmtCrdsArr[4] : string.Empty) + (playerUnFmtCrdsArr.Length >=7 ? "," + playerUnFmtCrdsArr[6] : string.Empty) + (playerUnFmtCrdsArr.Length >=8 ? "," + playerUnFmtCrdsArr[7] : string.Empty),
            playerUnFmtCrdsArr[1] + "," + playerUnFmtCrdsArr[3] + (playerUnFmtCrdsArr.Length >=5 ? "," + playerUnFmtCrdsArr[4] : string.Empty) + (playerUnFmtCrdsArr.Length >=7 ? "," + playerUnFmtCrdsArr[6] : string.Empty) + (playerUnFmtCrdsArr.Length >=9 ? "," + playerUnFmtCrdsArr[8] : string.Empty),
            playerUnFmtCrdsArr[1] + "," + playerUnFmtCrdsArr[3] + (playerUnFmtCrdsArr.Length >=5 ? "," + playerUnFmtCrdsArr[4] : string.Empty) + (playerUnFmtCrdsArr.Length >=8 ? "," + playerUnFmtCrdsArr[7] : string.Empty) + (playerUnFmtCrdsArr.Length >=9 ? "," + playerUnFmtCrdsArr[8] : string.Empty),
            playerUnFmtCrdsArr[1] + "," + playerUnFmtCrdsArr[3] + (playerUnFmtCrdsArr.Length >=6 ? "," + playerUnFmtCrdsArr[5] : string.Empty) + (playerUnFmtCrdsArr.Length >=7 ? "," + playerUnFmtCrdsArr[6] : string.Empty) + (playerUnFmtCrdsArr.Length >=8 ? "," + playerUnFmtCrdsArr[7] : string.Empty),
            playerUnFmtCrdsArr[1] + "," + playerUnFmtCrdsArr[3] + (playerUnFmtCrdsArr.Length >=6 ? "," + playerUnFmtCrdsArr[5] : string.Empty) + (playerUnFmtCrdsArr.Length >=7 ? "," + playerUnFmtCrdsArr[6] : string.Empty) + (playerUnFmtCrdsArr.Length >=9 ? "," + playerUnFmtCrdsArr[8] : string.Empty),
            playerUnFmtCrdsArr[1] + "," + playerUnFmtCrdsArr[3] + (playerUnFmtCrdsArr.Length >=6 ? "," + playerUnFmtCrdsArr[5] : string.Empty) + (playerUnFmtCrdsArr.Length >=8 ? "," + playerUnFmtCrdsArr[7] : string.Empty) + (playerUnFmtCrdsArr.Length >=9 ? "," + playerUnFmtCrdsArr[8] : string.Empty),
            playerUnFmtCrdsArr[1] + "," + playerUnFmtCrdsArr[3] + (playerUnFmtCrdsArr.Length >=7 ? "," + playerUnFmtCrdsArr[6] : string.Empty) + (playerUnFmtCrdsArr.Length >=8 ? "," + playerUnFmtCrdsArr[7] : string.Empty) + (playerUnFmtCrdsArr.Length >=9 ? "," + playerUnFmtCrdsArr[8] : string.Empty),
            playerUnFmtCrdsArr[0] + "," + playerUnFmtCrdsArr[3] + (playerUnFmtCrdsArr.Length >=5 ? "," + playerUnFmtCrdsArr[4] : string.Empty) + (playerUnFmtCrdsArr.Length >=6 ? "," + playerUnFmtCrdsArr[5] : string.Empty) + (playerUnFmtCrdsArr.Length >=7 ? "," + playerUnFmtCrdsArr[6] : string.Empty),
            playerUnFmtCrdsArr[0] + "," + playerUnFmtCrdsArr[3] + (playerUnFmtCrdsArr.Length >=5 ? "," + playerUnFmtCrdsArr[4] : string.Empty) + (playerUnFmtCrdsArr.Length >=6 ? "," + playerUnFmtCrdsArr[5] : string.Empty) + (playerUnFmtCrdsArr.Length >=8 ? "," + playerUnFmtCrdsArr[7] : string.Empty),
            playerUnFmtCrdsArr[0] + "," + playerUnFmtCrdsArr[3] + (playerUnFmtCrdsArr.Length >=5 ? "," + playerUnFmtCrdsArr[4] : string.Empty) + (playerUnFmtCrdsArr.Length >=6 ? "," + playerUnFmtCrdsArr[5] : string.Empty) + (playerUnFmtCrdsArr.Length >=9 ? "," + playerUnFmtCrdsArr[8] : string.Empty),
            playerUnFmtCrdsArr[0] + "," + playerUnFmtCrdsArr[3] + (playerUnFmtCrdsArr.Length >=5 ? "," + playerUnFmtCrdsArr[4] : string.Empty) + (playerUnFmtCrdsArr.Length >=7 ? "," + playerUnFmtCrdsArr[6] : string.Empty) + (playerUnFmtCrdsArr.Length >=8 ? "," + playerUnFmtCrdsArr[7] : string.Empty),
            playerUnFmtCrdsArr[0] + "," + playerUnFmtCrdsArr[3] + (playerUnFmtCrdsArr.Length >=5 ? "," + playerUnFmtCrdsArr[4] : string.Empty) + (playerUnFmtCrdsArr.Length >=7 ? "," + playerUnFmtCrdsArr[6] : string.Empty) + (playerUnFmtCrdsArr.Length >=9 ? "," + playerUnFmtCrdsArr[8] : string.Empty),
            playerUnFmtCrdsArr[0] + "," + playerUnFmtCrdsArr[3] + (playerUnFmtCrdsArr.Length >=5 ? "," + playerUnFmtCrdsArr[4] : string.Empty) + (playerUnFmtCrdsArr.Length >=8 ? "," + playerUnFmtCrdsArr[7] : string.Empty) + (playerUnFmtCrdsArr.Length >=9 ? "," + playerUnFmtCrdsArr[8] : string.Empty),
            playerUnFmtCrdsArr[0] + "," + playerUnFmtCrdsArr[3] + (playerUnFmtCrdsArr.Length >=6 ? "," + playerUnFmtCrdsArr[5] : string.Empty) + (playerUnFmtCrdsArr.Length >=7 ? "," + playerUnFmtCrdsArr[6] : string.Empty) + (playerUnFmtCrdsArr.Length >=8 ? "," + playerUnFmtCrdsArr[7] : string.Empty),
            playerUnFmtCrdsArr[0] + "," + playerUnFmtCrdsArr[3] + (playerUnFmtCrdsArr.Length >=6 ? "," + playerUnFmtCrdsArr[5] : string.Empty) + (playerUnFmtCrdsArr.Length >=7 ? "," + playerUnFmtCrdsArr[6] : string.Empty) + (playerUnFmtCrdsArr.Length >=9 ? "," + playerUnFmtCrdsArr[8] : string.Empty),
            playerUnFmtCrdsArr[0] + "," + playerUnFmtCrdsArr[3] + (playerUnFmtCrdsArr.Length >=6 ? "," + playerUnFmtCrdsArr[5] : string.Empty) + (playerUnFmtCrdsArr.Length >=8 ? "," + playerUnFmtCrdsArr[7] : string.Empty) + (playerUnFmtCrdsArr.Length >=9 ? "," + playerUnFmtCrdsArr[8] : string.Empty),
            playerUnFmtCrdsArr[0] + "," + playerUnFmtCrdsArr[3] + (playerUnFmtCrdsArr.Length >=7 ? "," + playerUnFmtCrdsArr[6] : string.Empty) + (playerUnFmtCrdsArr.Length >=8 ? "," + playerUnFmtCrdsArr[7] : string.Empty) + (playerUnFmtCrdsArr.Length >=9 ? "," + playerUnFmtCrdsArr[8] : string.Empty),
            playerUnFmtCrdsArr[1] + "," + playerUnFmtCrdsArr[2] + (playerUnFmtCrdsArr.Length >=5 ? "," + playerUnFmtCrdsArr[4] : string.Empty) + (playerUnFmtCrdsArr.Length >=6 ? "," + playerUnFmtCrdsArr[5] : string.Empty) + (playerUnFmtCrdsArr.Length >=7 ? "," + playerUnFmtCrdsArr[6] : string.Empty),
            playerUnFmtCrdsArr[1] + "," + playerUnFmtCrdsArr[2] + (playerUnFmtCrdsArr.Length >=5 ? "," + playerUnFmtCrdsArr[4] : string.Empty) + (playerUnFmtCrdsArr.Length >=6 ? "," + playerUnFmtCrdsArr[5] : string.Empty) + (playerUnFmtCrdsArr.Length >=8 ? "," + playerUnFmtCrdsArr[7] : string.Empty),
            playerUnFmtCrdsArr[1] + "," + playerUnFmtCrdsArr[2] + (playerUnFmtCrdsArr.Length >=5 ? "," + playerUnFmtCrdsArr[4] : string.Empty) + (playerUnFmtCrdsArr.Length >=6 ? "," + playerUnFmtCrdsArr[5] : string.Empty) + (playerUnFmtCrdsArr.Length >=9 ? "," + playerUnFmtCrdsArr[8] : string.Empty),
            playerUnFmtCrdsArr[1] + "," + playerUnFmtCrdsArr[2] + (playerUnFmtCrdsArr.Length >=5 ? "," + playerUnFmtCrdsArr[4] : string.Empty) + (playerUnFmtCrdsArr.Length >=7 ? "," + playerUnFmtCrdsArr[6] : string.Empty) + (playerUnFmtCrdsArr.Length >=8 ? "," + playerUnFmtCrdsArr[7] : string.Empty),
            playerUnFmtCrdsArr[1] + "," + playerUnFmtCrdsArr[2] + (playerUnFmtCrdsArr.Length >=5 ? "," + playerUnFmtCrdsArr[4] : string.Empty) + (playerUnFmtCrdsArr.Length >=7 ? "," + playerUnFmtCrdsArr[6] : string.Empty) + (playerUnFmtCrdsArr.Length >=9 ? "," + playerUnFmtCrdsArr[8] : string.Empty),
            playerUnFmtCrdsArr[1] + "," + playerUnFmtCrdsArr[2] + (playerUnFmtCrdsArr.Length >=5 ? "," + playerUnFmtCrdsArr[4] : string.Empty) + (playerUnFmtCrdsArr.Length >=8 ? "," + playerUnFmtCrdsArr[7] : string.Empty) + (playerUnFmtCrdsArr.Length >=9 ? "," + playerUnFmtCrdsArr[8] : string.Empty),
            playerUnFmtCrdsArr[1] + "," + playerUnFmtCrdsArr[2] + (playerUnFmtCrdsArr.Length >=6 ? "," + playerUnFmtCrdsArr[5] : string.Empty) + (playerUnFmtCrdsArr.Length >=7 ? "," + playerUnFmtCrdsArr[6] : string.Empty) + (playerUnFmtCrdsArr.Length >=8 ? "," + playerUnFmtCrdsArr[7] : string.Empty),
            playerUnFmtCrdsArr[1] + "," + playerUnFmtCrdsArr[2] + (playerUnFmtCrdsArr.Length >=6 ? "," + playerUnFmtCrdsArr[5] : string.Empty) + (playerUnFmtCrdsArr.Length >=7 ? "," + playerUnFmtCrdsArr[6] : string.Empty) + (playerUnFmtCrdsArr.Length >=9 ? "," + playerUnFmtCrdsArr[8] : string.Empty),
            playerUnFmtCrdsArr[1] + "," + playerUnFmtCrdsArr[2] + (playerUnFmtCrdsArr.Length >=6 ? "," + playerUnFmtCrdsArr[5] : string.Empty) + (playerUnFmtCrdsArr.Length >=8 ? "," + playerUnFmtCrdsArr[7] : string.Empty) + (playerUnFmtCrdsArr.Length >=9 ? "," + playerUnFmtCrdsArr[8] : string.Empty),
            playerUnFmtCrdsArr[1] + "," + playerUnFmtCrdsArr[2] + (playerUnFmtCrdsArr.Length >=7 ? "," + playerUnFmtCrdsArr[6] : string.Empty) + (playerUnFmtCrdsArr.Length >=8 ? "," + playerUnFmtCrdsArr[7] : string.Empty) + (playerUnFmtCrdsArr.Length >=9 ? "," + playerUnFmtCrdsArr[8] : string.Empty),
        };
        // Parallel to UnsortedCombOfCrds: entry i lists the combined indices that the string at
        // position i was built from, in the same order. Each list is ascending, and its first two
        // values are always hole-card indices. Both orders have to stay in step with the string
        // table.
        List<List<int>> cardsActiveIdx = new List<List<int>>() {
            new List<int>() { 0, 1, 4, 5, 6 },
            new List<int>() { 0, 1, 4, 5, 7 },
            new List<int>() { 0, 1, 4, 5, 8 },
            new List<int>() { 0, 1, 4, 6, 7 },
            new List<int>() { 0, 1, 4, 6, 8 },
            new List<int>() { 0, 1, 4, 7, 8 },
            new List<int>() { 0, 1, 5, 6, 7 },
            new List<int>() { 0, 1, 5, 6, 8 },
            new List<int>() { 0, 1, 5, 7, 8 },
            new List<int>() { 0, 1, 6, 7, 8 },
            new List<int>() { 2, 3, 4, 5, 6 },
            new List<int>() { 2, 3, 4, 5, 7 },
            new List<int>() { 2, 3, 4, 5, 8 },
            new List<int>() { 2, 3, 4, 6, 7 },
            new List<int>() { 2, 3, 4, 6, 8 },
            new List<int>() { 2, 3, 4, 7, 8 },
            new List<int>() { 2, 3, 5, 6, 7 },
            new List<int>() { 2, 3, 5, 6, 8 },
            new List<int>() { 2, 3, 5, 7, 8 },
            new List<int>() { 2, 3, 6, 7, 8 },
            new List<int>() { 0, 2, 4, 5, 6 },
            new List<int>() { 0, 2, 4, 5, 7 },
            new List<int>() { 0, 2, 4, 5, 8 },
            new List<int>() { 0, 2, 4, 6, 7 },
            new List<int>() { 0, 2, 4, 6, 8 },
            new List<int>() { 0, 2, 4, 7, 8 },
            new List<int>() { 0, 2, 5, 6, 7 },
            new List<int>() { 0, 2, 5, 6, 8 },
            new List<int>() { 0, 2, 5, 7, 8 },
            new List<int>() { 0, 2, 6, 7, 8 },        
            new List<int>() { 1, 3, 4, 5, 6 },
            new List<int>() { 1, 3, 4, 5, 7 },
            new List<int>() { 1, 3, 4, 5, 8 },
            new List<int>() { 1, 3, 4, 6, 7 },
            new List<int>() { 1, 3, 4, 6, 8 },
            new List<int>() { 1, 3, 4, 7, 8 },
            new List<int>() { 1, 3, 5, 6, 7 },
            new List<int>() { 1, 3, 5, 6, 8 },
            new List<int>() { 1, 3, 5, 7, 8 },
            new List<int>() { 1, 3, 6, 7, 8 },
            new List<int>() { 0, 3, 4, 5, 6 },
            new List<int>() { 0, 3, 4, 5, 7 },
            new List<int>() { 0, 3, 4, 5, 8 },
            new List<int>() { 0, 3, 4, 6, 7 },
            new List<int>() { 0, 3, 4, 6, 8 },
            new List<int>() { 0, 3, 4, 7, 8 },
            new List<int>() { 0, 3, 5, 6, 7 },
            new List<int>() { 0, 3, 5, 6, 8 },
            new List<int>() { 0, 3, 5, 7, 8 },
            new List<int>() { 0, 3, 6, 7, 8 },
            new List<int>() { 1, 2, 4, 5, 6 },
            new List<int>() { 1, 2, 4, 5, 7 },
            new List<int>() { 1, 2, 4, 5, 8 },
            new List<int>() { 1, 2, 4, 6, 7 },
            new List<int>() { 1, 2, 4, 6, 8 },
            new List<int>() { 1, 2, 4, 7, 8 },
            new List<int>() { 1, 2, 5, 6, 7 },
            new List<int>() { 1, 2, 5, 6, 8 },
            new List<int>() { 1, 2, 5, 7, 8 },
            new List<int>() { 1, 2, 6, 7, 8 }
        };
        // Collects the combined indices of the chosen cards. It stays empty if no combo of the
        // requested type is found.
        List<int> activeCombo = new List<int>();
        // Every hand-type branch below follows one pattern. It tests each combo with that type's
        // check, scores the ones that pass with GetHandStrength, and keeps the indices of the
        // highest score. Only the check function differs between branches.
        if (hand == 0) // To find winning combo for royal flush
        {
            // Starting from 0 means a combo must score above 0 to be chosen. The strict comparison
            // further down keeps the first combo in table order when two combos tie.
            var maxHandStrength = 0;
            for (var i = 0; i < UnsortedCombOfCrds.Count; i++)
            {
                // isRoyalFlush decides which combos take part at all; a combo that fails it is
                // never scored.
                if (isRoyalFlush(UnsortedCombOfCrds[i]))
                {
                    // The score only ranks combos that already passed the type check; it is not
                    // compared across hand types.
                    var curHandStrength = GetHandStrength(UnsortedCombOfCrds[i]);
                    if (curHandStrength > maxHandStrength)
                    {
                        maxHandStrength = curHandStrength;
                        // activeCombo becomes the same list object as the table entry, so the trim
                        // below changes that entry too. The table is a local that is rebuilt on
                        // every call.
                        activeCombo = cardsActiveIdx[i];
                        // A combo string can be shorter than five cards before the river. The
                        // index list must then be cut to match the number of cards the string
                        // actually holds.
                        if (UnsortedCombOfCrds[i].Split(char.Parse(",")).Length < 5)
                        {
                            // Because the index lists are ascending and cards that have not been
                            // dealt always have the highest indices, dropping the tail leaves
                            // exactly the cards in the string. Example after the flop: entry
                            // 0,1,4,6,7 yields a 4-card string, so RemoveRange(4, 1) leaves
                            // 0,1,4,6.
                            activeCombo.RemoveRange(UnsortedCombOfCrds[i].Split(char.Parse(",")).Length, 5 - UnsortedCombOfCrds[i].Split(char.Parse(",")).Length);
                        }
                    }
                }
            }
        }
        else if (hand == 1) // To find winning combo for Straight flush
        {
            var maxHandStrength = 0;
            for (var i = 0; i < UnsortedCombOfCrds.Count; i++)
            {
                // Same selection as the royal-flush branch, but the filter is isStraightFlush.
                if (isStraightFlush(UnsortedCombOfCrds[i]))
                {
                    var curHandStrength = GetHandStrength(UnsortedCombOfCrds[i]);
                    if (curHandStrength > maxHandStrength)
                    {
                        maxHandStrength = curHandStrength;
                        // Like every branch, this shares the table's list and is trimmed in place
                        // when the combo is short.
                        activeCombo = cardsActiveIdx[i];
                        if (UnsortedCombOfCrds[i].Split(char.Parse(",")).Length < 5)
                        {
                            activeCombo.RemoveRange(UnsortedCombOfCrds[i].Split(char.Parse(",")).Length, 5 - UnsortedCombOfCrds[i].Split(char.Parse(",")).Length);
                        }
                    }
                }
            }
        }
        else if (hand == 2) // To find winning combo for four of a kind
        {
            var maxHandStrength = 0;
            for (var i = 0; i < UnsortedCombOfCrds.Count; i++)
            {
                // Only combos that pass isFourOfAKind are scored; the strongest one wins.
                if (isFourOfAKind(UnsortedCombOfCrds[i]))
                {
                    var curHandStrength = GetHandStrength(UnsortedCombOfCrds[i]);
                    if (curHandStrength > maxHandStrength)
                    {
                        maxHandStrength = curHandStrength;
                        activeCombo = cardsActiveIdx[i];
                        if (UnsortedCombOfCrds[i].Split(char.Parse(",")).Length < 5)
                        {
                            activeCombo.RemoveRange(UnsortedCombOfCrds[i].Split(char.Parse(",")).Length, 5 - UnsortedCombOfCrds[i].Split(char.Parse(",")).Length);
                        }
                    }
                }
            }
        }
        else if (hand == 3) // To find winning combo for full house
        {
            var maxHandStrength = 0;
            for (var i = 0; i < UnsortedCombOfCrds.Count; i++)
            {
                // Combos are filtered with isFullHouse, then ranked by GetHandStrength.
                if (isFullHouse(UnsortedCombOfCrds[i]))
                {
                    var curHandStrength = GetHandStrength(UnsortedCombOfCrds[i]);
                    if (curHandStrength > maxHandStrength)
                    {
                        maxHandStrength = curHandStrength;
                        activeCombo = cardsActiveIdx[i];
                        if (UnsortedCombOfCrds[i].Split(char.Parse(",")).Length < 5)
                        {
                            activeCombo.RemoveRange(UnsortedCombOfCrds[i].Split(char.Parse(",")).Length, 5 - UnsortedCombOfCrds[i].Split(char.Parse(",")).Length);
                        }
                    }
                }
            }
        }
        else if (hand == 4) // To find winning combo for flush
        {
            var maxHandStrength = 0;
            for (var i = 0; i < UnsortedCombOfCrds.Count; i++)
            {
                // Combos are filtered with isFlush. Because exactly two hole cards are used, a
                // flush needs two hole cards of the board's suit.
                if (isFlush(UnsortedCombOfCrds[i]))
                {
                    var curHandStrength = GetHandStrength(UnsortedCombOfCrds[i]);
                    if (curHandStrength > maxHandStrength)
                    {
                        maxHandStrength = curHandStrength;
                        activeCombo = cardsActiveIdx[i];
                        if (UnsortedCombOfCrds[i].Split(char.Parse(",")).Length < 5)
                        {
                            activeCombo.RemoveRange(UnsortedCombOfCrds[i].Split(char.Parse(",")).Length, 5 - UnsortedCombOfCrds[i].Split(char.Parse(",")).Length);
                        }
                    }
                }
            }
        }
        else if (hand == 5) // To find winning combo for straight
        {
            var maxHandStrength = 0;
            for (var i = 0; i < UnsortedCombOfCrds.Count; i++)
            {
                // Only combos that isStraight accepts are scored.
                if (isStraight(UnsortedCombOfCrds[i]))
                {
                    var curHandStrength = GetHandStrength(UnsortedCombOfCrds[i]);
                    if (curHandStrength > maxHandStrength)
                    {
                        maxHandStrength = curHandStrength;
                        activeCombo = cardsActiveIdx[i];
                        if (UnsortedCombOfCrds[i].Split(char.Parse(",")).Length < 5)
                        {
                            activeCombo.RemoveRange(UnsortedCombOfCrds[i].Split(char.Parse(",")).Length, 5 - UnsortedCombOfCrds[i].Split(char.Parse(",")).Length);
                        }
                    }
                }
            }
        }
        else if (hand == 6) // To find winning combo for three of a kind
        {
            var maxHandStrength = 0;
            for (var i = 0; i < UnsortedCombOfCrds.Count; i++)
            {
                // Combos are filtered with isThreeOfAKind and ranked by strength.
                if (isThreeOfAKind(UnsortedCombOfCrds[i]))
                {
                    var curHandStrength = GetHandStrength(UnsortedCombOfCrds[i]);
                    if (curHandStrength > maxHandStrength)
                    {
                        maxHandStrength = curHandStrength;
                        activeCombo = cardsActiveIdx[i];
                        if (UnsortedCombOfCrds[i].Split(char.Parse(",")).Length < 5)
                        {
                            activeCombo.RemoveRange(UnsortedCombOfCrds[i].Split(char.Parse(",")).Length, 5 - UnsortedCombOfCrds[i].Split(char.Parse(",")).Length);
                        }
                    }
                }
            }
        }
        else if (hand == 7) // To find winning combo for two pair
        {
            var maxHandStrength = 0;
            for (var i = 0; i < UnsortedCombOfCrds.Count; i++)
            {
                // Only combos that isTwoPair accepts are scored.
                if (isTwoPair(UnsortedCombOfCrds[i]))
                {
                    var curHandStrength = GetHandStrength(UnsortedCombOfCrds[i]);
                    if (curHandStrength > maxHandStrength)
                    {
                        maxHandStrength = curHandStrength;
                        activeCombo = cardsActiveIdx[i];
                        if (UnsortedCombOfCrds[i].Split(char.Parse(",")).Length < 5)
                        {
                            activeCombo.RemoveRange(UnsortedCombOfCrds[i].Split(char.Parse(",")).Length, 5 - UnsortedCombOfCrds[i].Split(char.Parse(",")).Length);
                        }
                    }
                }
            }
        }
        else if (hand == 8) // To find winning combo for one pair
        {
            var maxHandStrength = 0;
            for (var i = 0; i < UnsortedCombOfCrds.Count; i++)
            {
                // Combos are filtered with isOnePair; the strongest such combo supplies the
                // highlighted indices.
                if (isOnePair(UnsortedCombOfCrds[i]))
                {
                    var curHandStrength = GetHandStrength(UnsortedCombOfCrds[i]);
                    if (curHandStrength > maxHandStrength)
                    {
                        maxHandStrength = curHandStrength;
                        activeCombo = cardsActiveIdx[i];
                        if (UnsortedCombOfCrds[i].Split(char.Parse(",")).Length < 5)
                        {
                            activeCombo.RemoveRange(UnsortedCombOfCrds[i].Split(char.Parse(",")).Length, 5 - UnsortedCombOfCrds[i].Split(char.Parse(",")).Length);
                        }
                    }
                }
            }
        }
        else // To find winning combo for High Card
        {
            // For high card no combo is scored. The code simply takes the two highest-ranked hole
            // cards, and board cards are added later by the padding step.
            var playerCardNo = new List<string>();
            for (var i = 0; i < 4; i++)
            {
                // The rank is the text before the first '-' in each card, so "10" stays a
                // two-character rank. Only the four hole cards, indices 0 to 3, are read here.
                playerCardNo.Add(playerUnFmtCrdsArr[i].Split(char.Parse("-"))[0]);
            }
            // Ranks from highest to lowest. Walking this array picks the highest ranks first.
            var CardNo = new string[] {
                "A", "K", "Q", "J", "10", "9", "8", "7", "6", "5", "4", "3", "2"
            };
            for (var i = 0; i < CardNo.Length; i++)
            {
                // Skips any rank that no hole card has.
                if (playerCardNo.IndexOf(CardNo[i]) >= 0)
                {
                    for (var j = 0; j < playerCardNo.Count; j++)
                    {
                        // Only the first hole card with this rank can be added, since IndexOf
                        // returns its position. Example: hole ranks K, 9, K, 4. A is skipped; K
                        // adds index 0 but not 2; 9 adds 1. The result is 0,1.
                        if (!activeCombo.Contains(j) && playerCardNo.IndexOf(CardNo[i]) == j)
                        {
                            activeCombo.Add(j);
                        }
                        // Two hole cards is all Omaha allows, so the inner scan stops as soon as
                        // there are two.
                        if (activeCombo.Count >= 2)
                        {     
                            break;
                        }
                    }
                }
                // Ends the rank walk once two hole cards are chosen.
                if (activeCombo.Count >= 2)
                {     
                    break;
                }
            }
        }
        // Hand names are message ids offset by 40. For example, hand 3 looks up id "43".
        handName = MsgSettings.GetInstance.GetMsgById((40 + hand).ToString());
		// Pads a selection shorter than five cards with board cards, highest ranks first. This
		// covers high card, and combos cut short before the river. With no board there is nothing
		// to pad with.
		if (m_gameCards != string.Empty && activeCombo.Count < 5)
		{
			// Board positions here are 0-based, so board card j has combined index j + 4.
			var communityCardNo = new List<string>();
			var communityCardNoArr = m_gameCards.Split(char.Parse(","));
			for (var i = 0; i < communityCardNoArr.Length; i++)
			{
				communityCardNo.Add(communityCardNoArr[i].Split(char.Parse("-"))[0]);
			}
			// Same descending rank order as the hole-card pick above.
			var CardNo = new string[] {
				"A", "K", "Q", "J", "10", "9", "8", "7", "6", "5", "4", "3", "2"
			};
			for (var i = 0; i < CardNo.Length; i++)
			{
				// Ranks missing from the board are skipped.
				if (communityCardNo.IndexOf(CardNo[i]) >= 0)
				{
					for (var j = 0; j < communityCardNo.Count; j++)
					{
						// j + 4 converts a board position into the combined index space used by
						// activeCombo; each board card of this rank is taken.
						if (!activeCombo.Contains(j + 4) && communityCardNo[j] == CardNo[i])
						{
							activeCombo.Add(j + 4);
						}
						// Stops adding once five cards are chosen, even if more board cards share
						// the current rank.
						if (activeCombo.Count >= 5)
						{     
							break;
						}
					}
				}
				// Example for high card with hole picks 0,1 and board ranks A, 7, 7, 2, 3: A adds
				// 4, then 7 adds 5 and 6, reaching five, so the walk ends here.
				if (activeCombo.Count >= 5)
				{     
					break;
				}
			}
		}
		// Moves and tints every dealt board card, chosen or not, so cards left out are visibly
		// dimmed.
		if (m_gameCards != string.Empty)
		{
			var communityCardNoArr = m_gameCards.Split(char.Parse(","));
			for (var i = 0; i < communityCardNoArr.Length; i++)
			{
				// Board card i is chosen when its combined index i + 4 is in activeCombo.
				if (activeCombo.IndexOf(i + 4) > -1)
				{
					// The target is the base position from Settings plus 10, not the current
					// position plus 10. Calling this again therefore does not keep raising the
					// card. The lift and the white tint both take 0.2 seconds.
					m_cards[i].transform.DOMoveY(Settings.GetInstance.GetGameCardsPos(i).y + 10, 0.2f);
					m_cards[i].GetComponent<SpriteRenderer>().DOColor(Color.white, 0.2f);
				}
				else
				{
					// Unchosen board cards go to 10 below their base position and fade to grey.
					m_cards[i].transform.DOMoveY(Settings.GetInstance.GetGameCardsPos(i).y - 10, 0.2f);
					m_cards[i].GetComponent<SpriteRenderer>().DOColor(Color.gray, 0.2f);
				}
			}
		}
		// The first two entries are always the two hole-card indices: each table row starts with
		// them, and the high-card pick adds them before any board card. The player object
		// highlights those two of its four cards.
		m_playersInRoom[seatNo].GetComponent<Player>().FlipAndHighLightCardsOmaha(activeCombo[0], activeCombo[1]);
     }
     else 
     {
        // Joins hole and board cards for the other game types. Here indices 0 and 1 are the two
        // hole cards, and board card k sits at index k + 2.
        var playerUnFmtCrds = m_playersInRoom[seatNo].GetComponent<Player>().cards + (m_gameCards != string.Empty ? "," + m_gameCards : string.Empty);
        // The helper for the hand type fills this with combined indices, or returns null.
        List<int> activeCardsIdx = new List<int>();
        if (hand == 0) // To find winning combo for royal flush
        {
            // Each helper gets the whole combined string and returns indices into it.
            activeCardsIdx = GetCardIndxForRoyalFlush(playerUnFmtCrds);
        }
        else if (hand == 1) // To find winning combo for straight flush
        {
            activeCardsIdx = GetCardIndxForStraightFlush(playerUnFmtCrds);
        }
        else if (hand == 2) // To find winning combo for four of a kind
        {
            activeCardsIdx = GetCardIndxForFourOfAKind(playerUnFmtCrds);
        }
        else if (hand == 3) // To find winning combo for full house
        {
            activeCardsIdx = GetCardIndxForFullHouse(playerUnFmtCrds);
        }
        else if (hand == 4) // To find winning combo for flush
        {
            activeCardsIdx = GetCardIndxForFlush(playerUnFmtCrds);
        }
        else if (hand == 5) // To find winning combo for straight
        {
            activeCardsIdx = GetCardIndxForStraight(playerUnFmtCrds);
        }
        else if (hand == 6) // To find winning combo for three of a kind
        {
            activeCardsIdx = GetCardIndxForThreeOfAKind(playerUnFmtCrds);
        }
        else if (hand == 7) // To find winning combo for two pair
        {
            activeCardsIdx = GetCardIndxForTwoPair(playerUnFmtCrds);
        }
        else if (hand == 8) // To find winning combo for one pair
        {
            activeCardsIdx = GetCardIndxForOnePair(playerUnFmtCrds);
        }
        else // To find winning combo for High Card
        {
            // Any hand value outside 0 to 8 is treated as high card.
            activeCardsIdx = GetCardIndxForHighCard(playerUnFmtCrds);
        }
        // A null result stops the method before any highlight, label or chip movement happens.
        if (activeCardsIdx == null)
        {
            return;
        }
        // Same message-id scheme as the Omaha path: 40 plus the hand code.
        handName = MsgSettings.GetInstance.GetMsgById((40 + hand).ToString());
        // Split again so ranks can be read for padding and the loop can visit every card.
        var playerUnFmtCrdsArr = playerUnFmtCrds.Split(char.Parse(","));
        var playerCardNo = new List<string>();
        for (var i = 0; i < playerUnFmtCrdsArr.Length; i++)
        {
            // The rank is the text before the first '-', taken for both hole and board cards.
            playerCardNo.Add(playerUnFmtCrdsArr[i].Split(char.Parse("-"))[0]);
        }
        var CardNo = new string[] {
            "A", "K", "Q", "J", "10", "9", "8", "7", "6", "5", "4", "3", "2"
        };
        // Pads to five cards with kickers, walking ranks from highest to lowest.
        if (activeCardsIdx.Count < 5)
        {
            for (var i = 0; i < CardNo.Length; i++)
            {
                if (playerCardNo.IndexOf(CardNo[i]) >= 0)
                {
                    for (var j = 0; j < playerCardNo.Count; j++)
                    {
                        // Only the first card of each rank is ever a candidate. If that card is
                        // already chosen, the rank adds nothing. Example: one pair of 9s at
                        // indices 2 and 5 is chosen and the other ranks are K at 0, 4 at 1, Q at 3
                        // and 3 at 4. K adds 0, Q adds 3, 9 adds nothing because index 2 is taken,
                        // and 4 adds 1, giving five cards.
                        if (!activeCardsIdx.Contains(j) && playerCardNo.IndexOf(CardNo[i]) == j)
                        {
                            activeCardsIdx.Add(j);
                            // Break after one card, so each rank adds at most one kicker.
                            break;
                        }
                    }
                }
                // Stops the rank walk as soon as five cards are chosen.
                if (activeCardsIdx.Count >= 5)
                {     
                    break;
                }
            }
        }
        // A helper may return more than five indices. The ones at the end of its list are dropped
        // until five remain.
        if (activeCardsIdx.Count > 5)
        {
            while (activeCardsIdx.Count > 5)
            {
                activeCardsIdx.RemoveAt(activeCardsIdx.Count - 1);
            }
        }
        // Visits every dealt card, hole and board, so each one ends up either highlighted or
        // dimmed.
        for (var i = 0; i < playerUnFmtCrdsArr.Length; i++)
        {
            if (activeCardsIdx.IndexOf(i) > -1)
            {
                // Indices 0 and 1 are this player's hole cards and are handled by the Player
                // component.
                if (i < 2)
                {
                    // Highlights hole card i on the winner's Player component.
                    m_playersInRoom[seatNo].GetComponent<Player> ().HighLightCard(i);
                }
                else
                {
                    // Combined index i maps to board card i - 2. The card moves to 10 above its
                    // Settings base position and turns white over 0.2 seconds.
                    m_cards[i-2].transform.DOMoveY(Settings.GetInstance.GetGameCardsPos(i-2).y + 10, 0.2f);
                    m_cards[i-2].GetComponent<SpriteRenderer>().DOColor(Color.white, 0.2f);
                }
            }
            else
            {
                if (i < 2)
                {
                     // Hole cards that are not part of the hand are disabled on the Player
                     // component rather than moved.
                     m_playersInRoom[seatNo].GetComponent<Player> ().DisableCard(i);
                }
                else
                {
                    // Unchosen board cards drop to 10 below their base position and turn grey.
                    m_cards[i-2].transform.DOMoveY(Settings.GetInstance.GetGameCardsPos(i-2).y - 10, 0.2f);
                    m_cards[i-2].GetComponent<SpriteRenderer>().DOColor(Color.gray, 0.2f);
                }
            }
        }
     }
     // The label object is created only once and reused on later calls; only its text changes.
     if (m_gameWinningHand == null)
     {
        // Placed 45 units below the pot chips' local y, at x 0.
        m_gameWinningHand = Instantiate(m_uiElementPrefab, new Vector3(0, 
        m_potChips.transform.localPosition.y -  45
        , 0),
        Quaternion.identity);

        // Sets the label up once with a blank text, white colour, size 26 and centred alignment.
        // The hand name is set by the next call.
        m_gameWinningHand.GetComponent<UIElement>().SetUI(null/* atlas */, " " /* txt */ , 
        new Vector3(0f, 0f, -1f) /* pos */, m_font, 
        m_fontMat, Color.white, 26, "center", 10
        );
     }
     // Shows the hand name picked above.
     m_gameWinningHand.GetComponent<UIElement>().UpdateTxt(handName);

     // This tween's target is the object's current local x, and it runs for one second. Its
     // completion callback is what moves the chips, so the chips move only after that second has
     // passed.
     transform.DOMoveX(transform.localPosition.x, 1f).OnComplete(() =>
     {
        // Hands the pot to the winner's seat once the tween completes.
        m_playersInRoom[seatNo].GetComponent<Player>().MoveChipsToProfile();
     });
 }
}
