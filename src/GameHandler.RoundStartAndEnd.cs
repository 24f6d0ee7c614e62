/*
 * Runs the client side of one poker round on GameHandler: a coroutine waits for permission to
 * start, clears the previous round's table objects, deals seated players' cards from server data,
 * places the blind and dealer markers, posts blinds and starts the first turn timer. Turn changes
 * end every timer and start one, unlocking the local action buttons when the turn is the local
 * seat's. Ending a round locks the buttons, updates the local win statistics, sweeps bets to the
 * pot and resets pot state. It then animates winners one at a time, with m_gameEndWinAnimCnt as
 * the shared cursor that StartGame resets to zero.
 */
using DG.Tweening;
using Sfs2X.Core;
using Sfs2X.Entities.Data;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public partial class GameHandler : MonoBehaviour
{
    /// <summary>
    /// Coroutine; each element of data is one player's entry, and card dealing is staggered by
    /// 1/data.Count seconds per occupied seat, e.g. with 4 entries the third occupied seat
    /// (dealPlayerCnt 2) starts after 0.5 s.
    /// </summary>
    IEnumerator StartGame(ISFSArray data, int startSeatNo, int smallBlind, int bigBlind, int dealer)
    {

        // Polls once per frame with no timeout until m_canStartGame is set elsewhere.
        while (!m_canStartGame)
        {
            yield return null;
        }

        // Destroys last round's card objects and nulls the list so later code sees that no cards
        // exist yet.
        if (m_cards != null)
        {
            for (int i = 0; i < m_cards.Count; i++)
            {
                Destroy(m_cards[i]);
            }
            m_cards = null;
        }
        m_gameCards = string.Empty;

        if (m_gameWinningHand != null)
        {
            Destroy(m_gameWinningHand);
            m_gameWinningHand = null;
        }

        m_gameEndWinAnimCnt = 0;
        // Incremented once per started round; EndGameRound decrements it again, never below zero.
        Global.gameId++;
        Global.isPreFlopBettingRound = true;
        UpdatePotChips();

        // Starts at -1 so the first occupied seat gets index 0 and deals with no delay; every
        // non-null seat advances it, whether or not it receives cards.
        int dealPlayerCnt = -1;
        for (int i = 0; i < m_playersInRoom.Count; i++)
        {
            if (m_playersInRoom[i] == null)
                continue;
            dealPlayerCnt++;
            for (int j = 0; j < data.Count; j++)
            {
                // Matches the seat number nested at entry[4][4] int 2 against the player's seat,
                // and skips entries whose card string at entry[4][0] string 2 is empty, so those
                // players are dealt nothing.
                if (m_playersInRoom[i].GetComponent<Player>().seatNo == data.GetSFSArray(j).GetSFSArray(4).GetSFSArray(4).GetInt(2) && data.GetSFSArray(j).GetSFSArray(4).GetSFSArray(0).GetUtfString(2) != string.Empty)
                {
                    m_playersInRoom[i].GetComponent<Player>().cards = data.GetSFSArray(j).GetSFSArray(4).GetSFSArray(0).GetUtfString(2);
                    // Omaha uses its own suit sprite set; every other game type uses the default
                    // one.
                    if (Global.gameType == "omaha")
                    {
                        m_playersInRoom[i].GetComponent<Player>().DealCards(m_cardPrefab, m_cardHeartSprOmaha, m_cardDiamondSprOmaha, m_cardSpadeSprOmaha, m_cardClubSprOmaha, m_cardBackSpr,
                        1.0f / data.Count * dealPlayerCnt);
                    }
                    else
                    {
                        m_playersInRoom[i].GetComponent<Player>().DealCards(m_cardPrefab, m_cardHeartSpr, m_cardDiamondSpr, m_cardSpadeSpr, m_cardClubSpr, m_cardBackSpr,
                        1.0f / data.Count * dealPlayerCnt);
                    }
                }
            }
        }

        // Blind and dealer markers are created on the first round only and reused afterwards, just
        // moved each round.
        if (m_smallBlind == null)
        {
            m_smallBlind = Instantiate(m_uiElementPrefab, new Vector3(), Quaternion.identity);
            m_smallBlind.GetComponent<UIElement>().SetUI(m_smallBlindSpr, string.Empty, new Vector3(), null, null, new Color(), 20, "center", 10);
        }
        if (m_bigBlind == null)
        {
            m_bigBlind = Instantiate(m_uiElementPrefab, new Vector3(), Quaternion.identity);
            m_bigBlind.GetComponent<UIElement>().SetUI(m_bigBlindSpr, string.Empty, new Vector3(), null, null, new Color(), 20, "center", 10);
        }
        if (m_dealer == null)
        {
            m_dealer = Instantiate(m_uiElementPrefab, new Vector3(), Quaternion.identity);
            m_dealer.GetComponent<UIElement>().SetUI(m_dealerSpr, string.Empty, new Vector3(), null, null, new Color(), 20, "center", 10);
        }

        m_smallBlind.transform.DOMove(Settings.GetInstance.GetIndicatorPos(smallBlind), 0.5f);
        m_bigBlind.transform.DOMove(Settings.GetInstance.GetIndicatorPos(bigBlind), 0.5f);
        // When the dealer seat equals a blind seat the dealer marker is hidden, so two markers
        // never stack on one seat.
        if (dealer != bigBlind && dealer != smallBlind)
        {
            m_dealer.SetActive(true);
            m_dealer.transform.DOMove(Settings.GetInstance.GetIndicatorPos(dealer), 0.5f);
        }
        else
        {
            m_dealer.SetActive(false);
        }

        // Big blind posts the room minimum and small blind half of it, so the pot starts at 1.5
        // times that: minimum 100 gives 100 + 50 = 150. The pot value is set even when a blind
        // seat is empty.
        Global.roundRaise = GameSettings.GetInstance.GetMinBetForRoom(Global.currentRoomIndx);
        if (m_playersInRoom[bigBlind] != null)
            m_playersInRoom[bigBlind].GetComponent<Player>().InitBet(Global.roundRaise);
        if (m_playersInRoom[smallBlind])
            m_playersInRoom[smallBlind].GetComponent<Player>().InitBet(Global.roundRaise / 2);
        m_potValue = (long)(Global.roundRaise * 1.5);

        if (m_playersInRoom[startSeatNo] != null)
        {
            // Tweening x to its current value changes nothing visible and only serves as a 2
            // second delay before the first player's timer starts.
            transform.DOMoveX(transform.localPosition.x, 2.0f)
                .OnComplete(() =>
                {
                    m_playersInRoom[startSeatNo].GetComponent<Player>().StartTimer();
                    if (startSeatNo == Global.mySeatNo)
                    {
                        EnableRequiredGamePlayBtns();
                    }
                });
        }

        // The hint meter applies only to a seated local player holding cards: a pair fills it to
        // 0.2 with message 48, anything else to 0.1 with message 49.
        if (Global.mySeatNo > -1 && m_playersInRoom[Global.mySeatNo].GetComponent<Player>().cards != string.Empty)
        {
            if (isOnePair(m_playersInRoom[Global.mySeatNo].GetComponent<Player>().cards))
            {
                m_helpMeterBarBG.transform.localScale = new Vector3(0.2f, 1.0f, 1.0f);
                m_helpHand.GetComponent<UIElement>().UpdateTxt(MsgSettings.GetInstance.GetMsgById("48"));
            }
            else
            {
                m_helpMeterBarBG.transform.localScale = new Vector3(0.1f, 1.0f, 1.0f);
                m_helpHand.GetComponent<UIElement>().UpdateTxt(MsgSettings.GetInstance.GetMsgById("49"));
            }
        }
        StopCoroutine("StartGame");
    }

    /// <summary>
    /// Every timer is ended first, so only the new player's timer runs; the local seat's buttons
    /// are enabled before its timer starts.
    /// </summary>
    public void ChangePlayerTurn(int seatNo)
    {
        for (int i = 0; i < m_playersInRoom.Count; i++)
        {
            if (m_playersInRoom[i] != null)
                m_playersInRoom[i].GetComponent<Player>().EndTimer(false);
        }
        if (m_playersInRoom[seatNo] != null)
        {
            if (seatNo == Global.mySeatNo)
            {
                EnableRequiredGamePlayBtns();
            }
            m_playersInRoom[seatNo].GetComponent<Player>().StartTimer();
        }
    }

    /// <summary>
    /// Each control is unlocked by its own rule. The bet slider appears only when chips exceed the
    /// amount still owed: with roundRaise 200 and bet 50 the player owes 150, so 150 chips shows no
    /// slider. Call unlocks when the bet is below roundRaise; check unlocks when nothing is raised
    /// or the bet already matches. Fold always unlocks.
    /// </summary>
    private void EnableRequiredGamePlayBtns()
    {
        if (m_playersInRoom[Global.mySeatNo].GetComponent<Player>().chips > (Global.roundRaise - m_playersInRoom[Global.mySeatNo].GetComponent<Player>().bet))
        {
            m_betSlider.value = 0.0f;
            m_bet.SetActive(true);
            m_betSlider.gameObject.SetActive(true);
        }

        if (m_playersInRoom[Global.mySeatNo].GetComponent<Player>().bet < Global.roundRaise)
        {
            m_callBtn.GetComponent<SpriteRenderer>().sprite = m_callBtnSpr;
            m_callBtn.GetComponent<ButtonHandler>().Saturate(false);
        }
        if (Global.roundRaise == 0 || Global.roundRaise == m_playersInRoom[Global.mySeatNo].GetComponent<Player>().bet)
        {
            m_checkBtn.GetComponent<SpriteRenderer>().sprite = m_checkBtnSpr;
            m_checkBtn.GetComponent<ButtonHandler>().Saturate(false);
        }
        m_foldBtn.GetComponent<SpriteRenderer>().sprite = m_foldBtnSpr;
        m_foldBtn.GetComponent<ButtonHandler>().Saturate(false);
        m_gsBtnsBottomPatch.GetComponent<SpriteRenderer>().sprite = m_gsBtnsBottomPatchSpr;
    }

    /// <summary>
    /// Swaps every action button to its disabled sprite and desaturates it, then ends the local
    /// player's timer with true, unlike the false passed in ChangePlayerTurn.
    /// </summary>
    private void DisableGamePlayBtns()
    {
        m_bet.SetActive(false);
        m_betSlider.gameObject.SetActive(false);
        m_callBtn.GetComponent<SpriteRenderer>().sprite = m_callBtnDisSpr;
        m_checkBtn.GetComponent<SpriteRenderer>().sprite = m_checkBtnDisSpr;
        m_raiseBtn.GetComponent<SpriteRenderer>().sprite = m_raiseBtnDisSpr;
        m_foldBtn.GetComponent<SpriteRenderer>().sprite = m_foldBtnDisSpr;
        m_gsBtnsBottomPatch.GetComponent<SpriteRenderer>().sprite = m_gsBtnsBottomPatchDisSpr;
        m_callBtn.GetComponent<ButtonHandler>().Desaturate();
        m_checkBtn.GetComponent<ButtonHandler>().Desaturate();
        m_raiseBtn.GetComponent<ButtonHandler>().Desaturate();
        m_foldBtn.GetComponent<ButtonHandler>().Desaturate();
        if (m_playersInRoom[Global.mySeatNo] != null)
            m_playersInRoom[Global.mySeatNo].GetComponent<Player>().EndTimer(true);
    }

    /// <summary>
    /// winnersData is a comma list of seat numbers and handsData a parallel list of hand values;
    /// each rwds entry is a "seat-amount" string.
    /// </summary>
    public void EndGameRound(string winnersData, string handsData, ISFSArray rwds)
    {
        if (Global.gameId > 0)
            Global.gameId--;
        DisableGamePlayBtns();

        // The lose animation plays only for a seated local player whose seat number text is absent
        // from winnersData and whose status is 0, 1 or 2.
        if (Global.mySeatNo >= 0
            && winnersData.Contains(Global.mySeatNo.ToString()) == false
            && m_playersInRoom[Global.mySeatNo].GetComponent<Player>().status > -1
            && m_playersInRoom[Global.mySeatNo].GetComponent<Player>().status < 3)
        {
            m_loseAnim = Instantiate(m_animPrefab, m_playersInRoom[Global.mySeatNo].transform.localPosition, Quaternion.identity);
            m_loseAnim.GetComponent<SpriteSheetAnimHandler>().SetAnim(m_loseAnimCntrl, RemoveLoseAnim,
            null, null, null, m_loseAnimSpr, null, null, false, true);
        }

        // Global.bestHand keeps the lowest hand value seen, with -1 meaning none yet: winners
        // "2,5" and hands "3,7" give local seat 5 index 1 and value 7, which replaces the stored
        // value only if that is -1 or above 7.
        if (winnersData.Contains(Global.mySeatNo.ToString()))
        {
            Global.totalWins++;

            string[] winners = winnersData.Split(char.Parse(","));
            string[] hands = handsData.Split(char.Parse(","));
            int myIndex = -1;
            for (int i = 0; i < winners.Length; i++)
            {
                if (int.Parse(winners[i]) == Global.mySeatNo)
                {
                    myIndex = i;
                    break;
                }
            }
            if (Global.bestHand == -1 || (Global.bestHand > Int32.Parse(hands[myIndex])))
            {
                Global.bestHand = Int32.Parse(hands[myIndex]);
            }

            for (int i = 0; i < rwds.Size(); i++)
            {
                // Entry "5-1200" yields seat 5 and amount 1200; only the first entry for the local
                // seat is compared with bestWin.
                if (int.Parse(rwds.GetUtfString(i).Split(char.Parse("-"))[0]) == Global.mySeatNo)
                {
                    long winAmount = long.Parse(rwds.GetUtfString(i).Split(char.Parse("-"))[1]);
                    if (Global.bestWin < winAmount)
                    {
                        Global.bestWin = winAmount;
                    }
                    break;
                }
            }
        }

        // The flag makes the pot chip sound play once per sweep even though every seated player's
        // chips move, and only when a bet was made this round and sound effects are not muted.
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
                    if (m_potChipsSndPlayed == false && Global.sfxMute == 0)
                    {
                        m_potChips.GetComponent<AudioSource>().Play();
                        m_potChipsSndPlayed = true;
                    }
                }
            }
        }

        // roundRaise is cleared only after the sweep loop, because that loop reads it to decide
        // whether chips move.
        m_potValue = 0;
        UpdatePotChips();
        Global.roundRaise = 0;

        // Winner animations start only when the server named at least one winner.
        if (winnersData != string.Empty)
        {
            GameEndAnim(winnersData, handsData, rwds);
        }

        // Rewards are rejoined with commas, e.g. "2-500,5-500", for the analytics payload of
        // winners, hands and rewards joined by underscores.
        string resultChipsData = string.Empty;
        if (rwds != null)
        {
            for (int i = 0; i < rwds.Size(); i++)
            {
                resultChipsData += rwds.GetUtfString(i) + ((i < rwds.Size() - 1) ? "," : string.Empty);
            }
        }

        LogAnalytics(Global.ANALYTICS_WINNER, "winner_hands_rwds", winnersData + "_" + handsData + "_" + resultChipsData);
    }

    /// <summary>
    /// Each call handles the winner at m_gameEndWinAnimCnt and then advances the cursor. An empty
    /// winner seat skips the animation and calls AfterWinAnim at once; otherwise AfterWinAnim runs
    /// when the win animation completes.
    /// </summary>
    private void GameEndAnim(string winnersData, string handsData, ISFSArray rwds = null)
    {
        string[] winners = winnersData.Split(char.Parse(","));
        // Once the cursor reaches the winner count, the call does nothing.
        if (winners.Length > m_gameEndWinAnimCnt)
        {
            if (m_playersInRoom[int.Parse(winners[m_gameEndWinAnimCnt])] == null)
            {
                m_gameEndWinAnimCnt++;
                AfterWinAnim(winnersData, handsData, winners.Length);
                return;
            }
            m_winAnim = Instantiate(m_animPrefab, m_playersInRoom[int.Parse(winners[m_gameEndWinAnimCnt])].transform.localPosition, Quaternion.identity);
            m_winAnim.GetComponent<SpriteSheetAnimHandler>().SetAnim(m_winAnimCntrl, () => { AfterWinAnim(winnersData, handsData, winners.Length); },
            null, m_winSnd, null, m_winAnimSpr, null, null, false, true);
            // In Texas games other winners' cards are turned face up; the local player's own cards
            // are left as they are.
            if (Global.gameType == "texas" && int.Parse(winners[m_gameEndWinAnimCnt]) != Global.mySeatNo)
            {
                m_playersInRoom[int.Parse(winners[m_gameEndWinAnimCnt])].GetComponent<Player>().FlipCards();
            }

            // Reward labels are set for every rewarded seat still occupied; message 30 is attached
            // when the seat's text is not found in winnersData.
            if (rwds != null)
            {
                for (int i = 0; i < rwds.Size(); i++)
                {
                    if (m_playersInRoom[int.Parse(rwds.GetUtfString(i).Split(char.Parse("-"))[0])] != null)
                    {
                        m_playersInRoom[int.Parse(rwds.GetUtfString(i).Split(char.Parse("-"))[0])].GetComponent<Player>()
                           .InitRwd(long.Parse(rwds.GetUtfString(i).Split(char.Parse("-"))[1]),
                           winnersData.IndexOf(rwds.GetUtfString(i).Split(char.Parse("-"))[0]) == -1 ? MsgSettings.GetInstance.GetMsgById("30") : string.Empty);

                    }
                }
            }
            // The hand value at the same index as the winner selects which of that seat's cards
            // are highlighted.
            HighLightWinningCards(int.Parse(handsData.Split(char.Parse(","))[m_gameEndWinAnimCnt]), int.Parse(winners[m_gameEndWinAnimCnt]));
            m_gameEndWinAnimCnt++;
        }
    }
}
