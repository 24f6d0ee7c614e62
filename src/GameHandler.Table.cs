/*
 * Builds the poker table screen from room state read through SFSHandler, and carries betting
 * actions both ways between the local buttons and the seat objects. CreateGameScreen lays out the
 * table, buttons, chat, bet slider, help meter and pot. It then creates a Player object for each
 * occupied seat, the community cards, the blind and dealer markers and the pot value, and finishes
 * with the action buttons disabled and m_canStartGame set. The Do* handlers disable the buttons
 * before sending an action through SFSHandler. The Player* methods apply reported actions to the
 * seat in m_playersInRoom and add that Player's UpdatedChips to m_potValue. OnRaiseChangeValue
 * turns the slider value into m_raiseChips, which DoRaise sends.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities.Data;
using System;
using Sfs2X.Requests;
using Sfs2X.Logging;
using Sfs2X.Util;
using DG.Tweening;

/// <summary>
/// This class is used for the following things:
/// - Create the game screen
/// - Control the game playing
/// - Interact with the SFSHandler to send the messages
/// </summary>
public partial class GameHandler : MonoBehaviour
{

    /**
     * Create the game screen
     */
    private void CreateGameScreen()
    {
        // Resets per-room flags on entry; foldClicked becomes true again only through DoFold.
        m_isInLobby = false;
        Global.foldClicked = false;

        //Change the BG
        GameObject.Find("BGHandler").GetComponent<BGHandler>().ChangeToGameBG(m_bgSpr[Global.currentRoomIndx]);

        /**
         *  Create the table
         */
        m_gsTable = Instantiate(m_uiElementPrefab, new Vector3(0, 0, 1), Quaternion.identity);
        // The table sprite and the background sprite both use Global.currentRoomIndx, so m_bgSpr
        // and m_tableSpr need an entry for every room index.
        m_gsTable.GetComponent<UIElement>().SetUI(m_tableSpr[Global.currentRoomIndx], string.Empty, new Vector3(), null, null, new Color(), 20, "center", 10);

        /**
         *  Create the help button
         */
        m_helpBtn.transform.localPosition = new Vector3(m_stageDimensions.x - m_helpBtnSpr.bounds.size.x - m_stageDimensions.x * 0.36f, m_stageDimensions.y - m_helpBtnSpr.bounds.size.y/2 - 30, 0);

        /**
         *  Create the store button
         */
        m_storeBtn.transform.localPosition = new Vector3(m_stageDimensions.x - m_storeBtnSpr.bounds.size.x - m_stageDimensions.x * 0.2f, m_stageDimensions.y - m_helpBtnSpr.bounds.size.y / 2 - 30, 0);

        /**
         *  Create the settings button
         */
        m_settingsBtn.transform.localPosition = new Vector3(m_stageDimensions.x - m_settingsBtnSpr.bounds.size.x - m_stageDimensions.x * 0.04f, m_stageDimensions.y - m_helpBtnSpr.bounds.size.y / 2 - 30, 0);

        /**
         *  Create the home button
         */
        m_homeBtn = Instantiate(m_btnPrefab, new Vector3(-(m_stageDimensions.x - m_homeBtnSpr.bounds.size.x - m_stageDimensions.x * 0.04f), m_settingsBtn.transform.localPosition.y, 0), Quaternion.identity);
        // Mirrors the settings button to the left edge by negating the same kind of x offset, and
        // reuses the settings button's y.
        m_homeBtn.GetComponent<ButtonHandler>().SetBtn(m_homeBtnSpr, true, GoToHome, null);

        /**
         *  Create the bottom containers
         */
        m_gsBGBottomPatch = Instantiate(m_uiElementPrefab, new Vector3(0, -(m_stageDimensions.y - m_gsBGBottomPatchSpr.bounds.size.y / 2), 2), Quaternion.identity);
        m_gsBGBottomPatch.GetComponent<UIElement>().SetUI(m_gsBGBottomPatchSpr, string.Empty, new Vector3(), null, null, new Color(), 20, "center", 10);

        // Takes the world position of the screen's top-right corner from the second camera, so at
        // least two cameras must exist.
        Vector3 wPoint = Camera.allCameras[1].ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0));

        // The patch is centred at x 0, so doubling the half-width wPoint.x covers the full screen.
        // For example, wPoint.x 10 and sprite width 5 give a scale of 4, and the sprite then spans
        // 20 units.
        m_gsBGBottomPatch.transform.localScale = new Vector3(wPoint.x / m_gsBGBottomPatchSpr.bounds.size.x * 2, 1, 1); //GS Bottom Patch should scale to max screen width

        // Right-aligns the button strip to the stage edge at the same height as the bottom patch.
        m_gsBtnsBottomPatch = Instantiate(m_uiElementPrefab, new Vector3(m_stageDimensions.x - m_gsBtnsBottomPatchSpr.bounds.size.x / 2, m_gsBGBottomPatch.transform.localPosition.y, 1), Quaternion.identity);
        m_gsBtnsBottomPatch.GetComponent<UIElement>().SetUI(m_gsBtnsBottomPatchSpr, string.Empty, new Vector3(), null, null, new Color(), 20, "center", 10);

        /**
         *  Create the chat btn
         */
        m_chatBtn = Instantiate(m_btnPrefab, new Vector3(-(m_stageDimensions.x - m_chatBtnSpr.bounds.size.x / 2 - 20), m_gsBtnsBottomPatch.transform.localPosition.y + 10, 0), Quaternion.identity);
        // Chat button sits at the left edge, 20 units in from the stage border; its callback is
        // ShowChat.
        m_chatBtn.GetComponent<ButtonHandler>().SetBtn(m_chatBtnSpr, true, ShowChat, null);

        /**
         *  Set the chat indicator
         */
        m_chatIndicator.transform.localPosition = new Vector3(m_chatBtn.transform.localPosition.x - m_chatBtnSpr.bounds.size.x/2, m_chatBtn.transform.localPosition.y + m_chatBtnSpr.bounds.size.y, 0);

        /**
         *  Create the chat texts list
         */
        if(m_chatTexts == null)
        {
            // The list is created only when absent, so an existing list is reused on later calls
            // instead of being replaced.
            m_chatTexts = new List<GameObject>();
        }

        // Places the chat input just above the chat button, aligned to the button's left edge.
        m_chatInputTxtField.gameObject.transform.localPosition = new Vector3(m_chatBtn.transform.localPosition.x - m_chatBtnSpr.bounds.size.x / 2 + 10, m_chatBtn.transform.localPosition.y + m_chatBtnSpr.bounds.size.y - 10, 0);
        // The chat panel's left edge lines up with the chat button's left edge, and the panel sits
        // 15 units above the input field.
        m_chat.transform.localPosition = new Vector3(m_chatBtn.transform.localPosition.x + m_chatSpr.bounds.size.x/2 - m_chatBtnSpr.bounds.size.x / 2, m_chatInputTxtField.transform.localPosition.y + m_chatSpr.bounds.size.y/2 + 15, 0);

        /**
         *  Create the raise button
         */
        m_raiseBtn = Instantiate(m_btnPrefab, new Vector3(m_stageDimensions.x - m_raiseBtnSpr.bounds.size.x/2 - 10, m_gsBtnsBottomPatch.transform.localPosition.y + 10, 0), Quaternion.identity);
        // The action buttons are laid out right to left: raise at the right edge, then fold, check
        // and call. Each is offset by its right neighbour's sprite width plus 10.
        m_raiseBtn.GetComponent<ButtonHandler>().SetBtn(m_raiseBtnSpr, true, DoRaise, null);

        /**
         *  Create the Fold button
         */
        m_foldBtn = Instantiate(m_btnPrefab, new Vector3(m_raiseBtn.transform.localPosition.x - m_raiseBtnSpr.bounds.size.x - 10, m_gsBtnsBottomPatch.transform.localPosition.y + 10, 0), Quaternion.identity);
        m_foldBtn.GetComponent<ButtonHandler>().SetBtn(m_foldBtnSpr, true, DoFold, null);

        /**
         *  Create the Check button
         */
        m_checkBtn = Instantiate(m_btnPrefab, new Vector3(m_foldBtn.transform.localPosition.x - m_foldBtnSpr.bounds.size.x - 10, m_gsBtnsBottomPatch.transform.localPosition.y + 10, 0), Quaternion.identity);
        m_checkBtn.GetComponent<ButtonHandler>().SetBtn(m_checkBtnSpr, true, DoCheck, null);

        /**
         *  Create the Call button
         */
        m_callBtn = Instantiate(m_btnPrefab, new Vector3(m_checkBtn.transform.localPosition.x - m_checkBtnSpr.bounds.size.x - 10, m_gsBtnsBottomPatch.transform.localPosition.y + 10, 0), Quaternion.identity);
        m_callBtn.GetComponent<ButtonHandler>().SetBtn(m_callBtnSpr, true, DoCall, null);

        /**
         *  Create the Bet txt
         */
        m_bet = Instantiate(m_uiElementPrefab, new Vector3(m_raiseBtn.transform.localPosition.x, m_raiseBtn.transform.localPosition.y + m_raiseBtnSpr.bounds.size.y / 2 + 20, 0), Quaternion.identity);
        // The bet label starts as "00" above the raise button; OnRaiseChangeValue rewrites its
        // text.
        m_bet.GetComponent<UIElement>().SetUI(m_betSpr, "00", new Vector3(0, 0, -1), m_font, m_fontMat, Color.white, 20, "center");

        // The slider goes above the bet label, using half of its RectTransform height plus 25 as
        // the gap.
        m_betSlider.transform.localPosition = new Vector3(m_bet.transform.localPosition.x + m_betSpr.bounds.size.x / 2 - 20, m_bet.transform.localPosition.y + m_betSlider.gameObject.GetComponent<RectTransform>().rect.height/2 + 25, 0);

        /**
         *  Create the Help Meter btn
         */
        m_helpMeterBtn = Instantiate(m_btnPrefab, new Vector3(m_chatBtn.transform.localPosition.x + m_chatBtnSpr.bounds.size.x/2 + m_helpMeterBtnSpr.bounds.size.x/2 + 20, m_chatBtn.transform.localPosition.y, 0), Quaternion.identity);
        // The help meter button is display-only: interaction is off and there is no callback.
        m_helpMeterBtn.GetComponent<SpriteRenderer>().sortingOrder = 0;
        m_helpMeterBtn.GetComponent<ButtonHandler>().SetBtn(m_helpMeterBtnBGSpr, false, null, null);

        m_helpMeterBarBG = Instantiate(m_uiElementPrefab, new Vector3(m_helpMeterBtn.transform.localPosition.x - m_helpMeterBtnSpr.bounds.size.x/2 + 30, m_helpMeterBtn.transform.localPosition.y - 15, -1), Quaternion.identity);
        m_helpMeterBarBG.GetComponent<UIElement>().SetUI(m_helpMeterBarBGSpr, string.Empty, new Vector3(), null, null, new Color(), 20, "center", 10);

        // The background bar starts at zero scale, so it stays invisible until something rescales
        // it.
        m_helpMeterBarBG.transform.localScale = new Vector3(0, 0, 0);

        m_helpMeterBarFG = Instantiate(m_uiElementPrefab, new Vector3(m_helpMeterBarBG.transform.localPosition.x - 5, m_helpMeterBarBG.transform.localPosition.y, -2), Quaternion.identity);
        m_helpMeterBarFG.GetComponent<UIElement>().SetUI(m_helpMeterBarFGSpr, string.Empty, new Vector3(), null, null, new Color(), 20, "center", 10);

        m_helpHand = Instantiate(m_uiElementPrefab, new Vector3(m_helpMeterBarBG.transform.localPosition.x + m_helpMeterBarBGSpr.bounds.size.x/2, m_helpMeterBarBG.transform.localPosition.y + 35, -2), Quaternion.identity);
        // A single space is used as the initial text with no sprite.
        m_helpHand.GetComponent<UIElement>().SetUI(null, " ", new Vector3(0, 0, -1), m_font, m_fontMat, Color.white, 20, "center");

        /**
         *  Create the pot chips placeholder 
         */
        m_potChips = Instantiate(m_uiElementPrefab, new Vector3(0, 114, 0), Quaternion.identity);
        // The pot shows message "25" from MsgSettings until UpdatePotChips changes it. An
        // AudioSource with playOnAwake off holds the chips-to-pot sound so that it plays only when
        // triggered.
        m_potChips.GetComponent<UIElement>().SetUI(m_potChipsSpr, MsgSettings.GetInstance.GetMsgById("25"), new Vector3(0, 0, -1), m_font, m_fontMat, Color.white, 20, "center");
        m_potChips.AddComponent<AudioSource>().playOnAwake = false;
        m_potChips.GetComponent<AudioSource>().clip = m_chipsToPotSnd;
        UpdatePotChips();

        /**
         *  Create the players
         */
        bool wIsPlayer = false;
        // m_playersInRoom must already hold one slot per seat; slot i is seat i. A returned index
        // of -1 marks an empty seat.
        int wPlayerIndx = -1;
        for (int i = 0; i < m_playersInRoom.Count; i++)
        {
            // wPlayerIndx is the index into SFSHandler's player data, not the seat number. Every
            // Get* call below reads by that index.
            wPlayerIndx = SFSHandler.GetInstance.GetPlayerIndxBySeatNo(i);

            if (wPlayerIndx != -1)
            {
                // Reset for each seat so that only the local user's seat gets the player sprites.
                wIsPlayer = false;

                m_playersInRoom[i] = Instantiate(m_playerPrefab, Settings.GetInstance.GetPlayerPos(i), Quaternion.identity);
                m_playersInRoom[i].GetComponent<Player>().seatNo = SFSHandler.GetInstance.GetPlayerSeatNo(wPlayerIndx);
                m_playersInRoom[i].GetComponent<Player>().name = SFSHandler.GetInstance.GetPlayerName(wPlayerIndx);
                m_playersInRoom[i].GetComponent<Player>().id = SFSHandler.GetInstance.GetPlayerId(wPlayerIndx);
                m_playersInRoom[i].GetComponent<Player>().status = SFSHandler.GetInstance.GetPlayerStatus(wPlayerIndx);
                m_playersInRoom[i].GetComponent<Player>().bigBlind = SFSHandler.GetInstance.GetPlayerBigBlind(wPlayerIndx);
                m_playersInRoom[i].GetComponent<Player>().smallBlind = SFSHandler.GetInstance.GetPlayerSmallBlind(wPlayerIndx);
                m_playersInRoom[i].GetComponent<Player>().bet = SFSHandler.GetInstance.GetPlayerBet(wPlayerIndx);
                m_playersInRoom[i].GetComponent<Player>().cards = SFSHandler.GetInstance.GetPlayerCards(wPlayerIndx);
                m_playersInRoom[i].GetComponent<Player>().chips = SFSHandler.GetInstance.GetPlayerChips(wPlayerIndx);

                // The seat whose id matches Global.userId is the local player and receives the
                // player slot and background sprites.
                if (m_playersInRoom[i].GetComponent<Player>().id == Global.userId)
                {
                    wIsPlayer = true;
                }

                // Omaha rooms use their own slot sprite set. Each seat also gets its own bet-chip
                // animation from m_betChipsAnim[i], so that array needs at least as many entries
                // as there are seats.
                if (Global.gameType == "omaha")
                {
                    m_playersInRoom[i].GetComponent<Player>().Init(wIsPlayer ? m_playerSlotSprOmaha : m_otherPlayerSlotSprOmaha, m_uiElementPrefab, m_font, m_fontMat,
                       wIsPlayer, m_timerSpr, m_betChipsAnim[i], wIsPlayer ? m_playerSlotBgSprOmaha : m_otherPlayerSlotBgSprOmaha);
                }
                else
                {
                    m_playersInRoom[i].GetComponent<Player>().Init(wIsPlayer ? m_playerSlotSpr : m_otherPlayerSlotSpr, m_uiElementPrefab, m_font, m_fontMat,
                       wIsPlayer, m_timerSpr, m_betChipsAnim[i], wIsPlayer ? m_playerSlotBgSpr : m_otherPlayerSlotBgSpr);
                }

                // Cards are dealt only when the seat has a non-empty card string, as when entering
                // a room mid-hand.
                if (m_playersInRoom[i].GetComponent<Player>().cards != string.Empty)
                {
                    if (Global.gameType == "omaha")
                    {
                        m_playersInRoom[i].GetComponent<Player>().DealCards(m_cardPrefab, m_cardHeartSprOmaha, m_cardDiamondSprOmaha,
                         m_cardSpadeSprOmaha, m_cardClubSprOmaha, m_cardBackSpr, -50f);
                    }
                    else
                    {
                        m_playersInRoom[i].GetComponent<Player>().DealCards(m_cardPrefab, m_cardHeartSpr, m_cardDiamondSpr,
                         m_cardSpadeSpr, m_cardClubSpr, m_cardBackSpr, -50f);
                    }       
                }
            }
            else
            {
                // An empty seat's slot is set to null; every Player* method checks for null before
                // using a seat.
                m_playersInRoom[i] = null;
            }
        }

        /**
         *  Create the cards on the table
         */
        m_gameCards = SFSHandler.GetInstance.GetGameCards();

        // An empty card string leaves m_cards as it was, with no list created here.
        if (m_gameCards != string.Empty)
        {
            // Entries are comma-separated, each in the form "rank-code". For example, "X-5" splits
            // into "X" and "5". Every entry needs a "-", or wCard[1] is out of range.
            string[] wCards = m_gameCards.Split(char.Parse(","));
            string[] wCard;

            // Placeholder sprite; a code outside 0 to 11 keeps the previous card's sprite, or this
            // placeholder for the first card.
            Sprite wCategory = new Sprite();

            m_cards = new List<GameObject>();
            for (int i = 0; i < wCards.Length; i++)
            {
                wCard = wCards[i].Split(char.Parse("-"));

                // Codes map by value modulo 4: 0 is heart, 1 diamond, 2 spade and 3 club. For
                // example, code "5" picks the diamond sprite. Community cards always use the
                // non-Omaha suit sprites.
                if (wCard[1] == "0" || wCard[1] == "4"
                    || wCard[1] == "8")
                {
                    wCategory = m_cardHeartSpr;
                }
                else if (wCard[1] == "1" || wCard[1] == "5"
                    || wCard[1] == "9")
                {
                    wCategory = m_cardDiamondSpr;
                }
                else if (wCard[1] == "2" || wCard[1] == "6"
                    || wCard[1] == "10")
                {
                    wCategory = m_cardSpadeSpr;
                }
                else if (wCard[1] == "3" || wCard[1] == "7"
                    || wCard[1] == "11")
                {
                    wCategory = m_cardClubSpr;
                }

                m_cards.Add(Instantiate(m_cardPrefab, Settings.GetInstance.GetGameCardsPos(i), Quaternion.identity));
                // The numeric code is passed on through int.Parse, so a non-numeric code throws
                // here. Position i comes from Settings.GetGameCardsPos.
                m_cards[i].GetComponent<Card>().SetCard(wCategory, wCard[0], null, int.Parse(wCard[1]), 1f, 1, 0f, true, "GameCard");
            }
        }

        /**
         *  Create the big blind indicator
         */
        int wBB = SFSHandler.GetInstance.GetBigBlind();
        // A value of -1 means there is no big blind yet. The marker is created once, reused on
        // later calls, and moved to the indicator position for that seat.
        if (wBB > -1)
        {
            if (m_bigBlind == null)
            {
                m_bigBlind = Instantiate(m_uiElementPrefab, new Vector3(), Quaternion.identity);
                m_bigBlind.GetComponent<UIElement>().SetUI(m_bigBlindSpr, string.Empty, new Vector3(), null, null, new Color(), 20, "center", 10);
            }
            m_bigBlind.transform.localPosition = Settings.GetInstance.GetIndicatorPos(wBB);
        }

        /**
         *  Create the small blind indicator
         */
        int wSB = SFSHandler.GetInstance.GetSmallBlind();
        // The small blind marker follows the same create-once, move-on-every-call pattern as the
        // big blind marker.
        if (wSB > -1)
        {
            if (m_smallBlind == null)
            {
                m_smallBlind = Instantiate(m_uiElementPrefab, new Vector3(), Quaternion.identity);
                m_smallBlind.GetComponent<UIElement>().SetUI(m_smallBlindSpr, string.Empty, new Vector3(), null, null, new Color(), 20, "center", 10);
            }
            m_smallBlind.transform.localPosition = Settings.GetInstance.GetIndicatorPos(wSB);
        }

        /**
         *  Create the dealer indicator
         */
        int wDealer = SFSHandler.GetInstance.GetDealer();
        // The dealer marker is likewise created only if missing and placed by seat number.
        if (wDealer > -1)
        {
            if (m_dealer == null)
            {
                m_dealer = Instantiate(m_uiElementPrefab, new Vector3(), Quaternion.identity);
                m_dealer.GetComponent<UIElement>().SetUI(m_dealerSpr, string.Empty, new Vector3(), null, null, new Color(), 20, "center", 10);
            }
            m_dealer.transform.localPosition = Settings.GetInstance.GetIndicatorPos(wDealer);
        }

        /**
         *  Get the pot value
         */
        long wPotVal = SFSHandler.GetInstance.GetPotVal();

        // Only a positive pot replaces m_potValue; zero or a negative value keeps the current
        // value and its display.
        if (wPotVal > 0)
        {
            m_potValue = wPotVal;
            UpdatePotChips();
        }

        // roundRaise is the bar that OnRaiseChangeValue compares against when enabling the raise
        // button.
        Global.roundRaise = SFSHandler.GetInstance.GetRoundRaise();

        UpdateHelpMeter();

        // The action buttons start disabled; other code must enable them when it is this player's
        // turn.
        DisableGamePlayBtns();

        // The transition patch is removed only after every element and seat is built.
        DisappearTransitionPatch();

        // Set last, so anything waiting on this flag sees a fully built screen.
        m_canStartGame = true;

        // Logs the room name for the current index joined with the game type, for example
        // "name_<room>_omaha".
        LogAnalytics(Global.ANALYTICS_ENTER_ROOM, "room", "name_" + GameSettings.GetInstance.GetRoomNameById(Global.currentRoomIndx) 
            + "_" + Global.gameType);
    }

    /**
     * Handle the call button clicked event
     */
    private void DoCall()
    {
        // Buttons are disabled before the request is sent, so a second tap cannot send a second
        // call.
        DisableGamePlayBtns();

        SFSHandler.GetInstance.DoCall();
    }

    /**
     * Called when another player pressed the call button
     */
    public void PlayerCall(int seatNo)
    {
        // An action for an empty seat is ignored. seatNo must be within the range of
        // m_playersInRoom.
        if (m_playersInRoom[seatNo] != null)
        {
            m_playersInRoom[seatNo].GetComponent<Player>().Call();

            // The Player computes UpdatedChips inside Call, so Call must run before the pot is
            // increased.
            m_potValue += m_playersInRoom[seatNo].GetComponent<Player>().UpdatedChips;
        }
    }

    /**
     * Handle the check button clicked event
     */
    private void DoCheck()
    {
        // Disabling first keeps a double tap from sending two checks.
        DisableGamePlayBtns();

        SFSHandler.GetInstance.DoCheck();
    }

    /**
     * Called when another player pressed the check button
     */
    public void PlayerCheck(int seatNo)
    {
        if (m_playersInRoom[seatNo] != null)
        {
            // A check moves no chips, so the pot is left unchanged.
            m_playersInRoom[seatNo].GetComponent<Player>().Check();
        }
    }

    /**
     * Handle the raise button clicked event
     */
    private void DoRaise()
    {
        // Disabling first prevents repeat raises while the request is pending.
        DisableGamePlayBtns();

        // The raise amount is the one OnRaiseChangeValue rounded and capped; the bet text may
        // show it abbreviated.
        SFSHandler.GetInstance.DoRaise(m_raiseChips);
    }

    /**
     * Slider Value Change
     */
    public void OnRaiseChangeValue(float val)
    {
        // Every branch scales a base amount by val and snaps it down to a step size, then the
        // result is capped at the player's chips.
        long wVal = 0;

        if (Global.gameType == "omaha")
        {
            if(Global.isPreFlopBettingRound)
            {
                // For an Omaha pre-flop round, the base is roundRaise*2 + pot - own bet and the
                // step is half the room's minimum bet. For example, roundRaise 200, pot 500 and
                // bet 100 give a base of 800. At val 0.5 with a minimum bet of 100, 400 snaps to a
                // step of 50 and stays 400.
                wVal = (long)(Mathf.Floor(Mathf.Round((Global.roundRaise * 2 
                + m_potValue - m_playersInRoom[Global.mySeatNo].GetComponent<Player>().bet) * val) 
                / (GameSettings.GetInstance.GetMinBetForRoom(Global.currentRoomIndx) / 2)) 
                * (GameSettings.GetInstance.GetMinBetForRoom(Global.currentRoomIndx) / 2)); //Get the corrected bet according to half the minbet of the room
            }
            else
            {
                // After the flop, Omaha's base is the number shown in the pot text minus this
                // round's bet, again snapped to half the minimum bet.
                wVal = (long)(Mathf.Floor(Mathf.Round((m_potChips.GetComponent<UIElement>().GetTxtValue() 
                    - m_playersInRoom[Global.mySeatNo].GetComponent<Player>().CurrentRoundBet) * val) 
                    / (GameSettings.GetInstance.GetMinBetForRoom(Global.currentRoomIndx) / 2)) 
                    * (GameSettings.GetInstance.GetMinBetForRoom(Global.currentRoomIndx) / 2));
            }          
        }
        else
        {
            // Other game types scale the player's whole stack and snap to the full minimum bet.
            // For example, chips 1234 at val 0.5 with a minimum bet of 100 give Round(617) = 617,
            // then Floor(6.17) = 6, which becomes 600.
            wVal = (long)(Mathf.Floor(Mathf.Round(m_playersInRoom[Global.mySeatNo].GetComponent<Player>().chips
                 * val) / GameSettings.GetInstance.GetMinBetForRoom(Global.currentRoomIndx)) * GameSettings.GetInstance.GetMinBetForRoom(Global.currentRoomIndx)); 
        }

        // The raise can never exceed the player's chips, so the maximum slider value is an all-in.
        if (wVal > m_playersInRoom[Global.mySeatNo].GetComponent<Player>().chips)
        {
            wVal = m_playersInRoom[Global.mySeatNo].GetComponent<Player>().chips;
        }

        // m_raiseChips keeps the exact value; only the label is abbreviated.
        m_raiseChips = wVal;
        float chips = wVal;
        string tempChips = string.Empty;

        // Amounts are abbreviated by magnitude and truncated, not rounded. For example, 25000
        // becomes "25K" and 1234567 becomes "1.234M" with three decimals kept. Below 10000 the
        // full number is shown.
        if (chips < 10000f) { tempChips = chips.ToString(); }
        else if (chips < 1e+06f) { tempChips = Mathf.Floor(chips / 1000f * 10f) / 10f + "K"; }
        else if (chips < 1e+09f) { tempChips = Mathf.Floor(chips / 1e+06f * 1000f) / 1000f + "M"; }
        else if (chips < 1e+12f) { tempChips = Mathf.Floor(chips / 1e+09f * 1000f) / 1000f + "B"; }
        else { tempChips = Mathf.Floor(chips / 1e+12f * 1000f) / 1000f + "T"; }

        m_bet.GetComponent<UIElement>().UpdateTxt(tempChips);

        // Raise is enabled only for a positive amount that lifts the total above roundRaise. For
        // example, roundRaise 200 with bet 100 and amount 100 gives a total of exactly 200, so the
        // button stays disabled.
        if (wVal > 0 && wVal + m_playersInRoom[Global.mySeatNo].GetComponent<Player>().bet > Global.roundRaise)
        {
            m_raiseBtn.GetComponent<SpriteRenderer>().sprite = m_raiseBtnSpr;
            m_raiseBtn.GetComponent<ButtonHandler>().Saturate(false);
        }
        else
        {
            m_raiseBtn.GetComponent<SpriteRenderer>().sprite = m_raiseBtnDisSpr;
            m_raiseBtn.GetComponent<ButtonHandler>().Desaturate();
        }
    }

    /**
     * Called when another player pressed the raise button
     */
    public void PlayerRaise(int seatNo, long chips)
    {
        // roundRaise is updated before the seat's Raise runs, so later slider checks compare
        // against the new bar.
        Global.roundRaise = chips;

        //remove auto call, check and fold if there is a player with such status
        for(int i = 0; i < m_playersInRoom.Count; i++)
        {
            if(m_playersInRoom[i] != null)
            {
                // Every seated player's status is cleared, including the raiser's, before the
                // raiser's Raise is applied.
                m_playersInRoom[i].GetComponent<Player>().UpdateStatusToNone();
            }
        }

        if (m_playersInRoom[seatNo] != null)
        {
            // Raise sets UpdatedChips, which is then added to the pot.
            m_playersInRoom[seatNo].GetComponent<Player>().Raise(chips);

            m_potValue += m_playersInRoom[seatNo].GetComponent<Player>().UpdatedChips;
        }
    }

    /**
     * Handle the fold button clicked event
     */
    private void DoFold()
    {
        // Marks that the local player folded; CreateGameScreen clears this flag.
        Global.foldClicked = true;

        DisableGamePlayBtns();

        SFSHandler.GetInstance.DoFold();
    }

    /**
     * Called when another player pressed the fold button
     */
    public void PlayerFold(int seatNo)
    {
        // A fold reported for the local seat also disables the buttons, covering folds that did
        // not come from DoFold.
        if(seatNo == Global.mySeatNo)
        {
            DisableGamePlayBtns();
        }

        if (m_playersInRoom[seatNo] != null)
        {
            // Folding moves no chips, so the pot is not changed.
            m_playersInRoom[seatNo].GetComponent<Player>().Fold();
        }
    }

    /**
     * Start Game Round
     */
    public void StartGameRound(ISFSArray data, int startSeatNo, int smallBlind, int bigBlind, int dealer)
    {
        // StartGame runs as a coroutine across frames; this call returns immediately after
        // starting it.
        StartCoroutine(StartGame(data, startSeatNo, smallBlind, bigBlind, dealer));
    }

}
