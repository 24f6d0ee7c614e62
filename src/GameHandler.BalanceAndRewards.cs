/*
 * Formats and shows chip, pot, XP and level values, grants level-up, ad and spin-wheel rewards,
 * clears table state after a hand, and sends small updates to the game server. Server requests
 * share two parallel lists: m_phpCallQueue holds a tag and m_phpCallQueueParam holds the URL at
 * the same index. Each request coroutine polls until its tag reaches the head, blanks it, fetches
 * the URL, then removes the head pair so the next tag can go, so requests run one at a time in the
 * order they were added. Rewarded ads start in WatchAds, and provider callbacks lead to
 * OnAdsSuccess or OnAdsFailed; chips for an ad are credited only after the server request
 * succeeds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using DG.Tweening;
using GAF.Core;
using Facebook.Unity;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using ChartboostSDK;
using Supersonic;

public partial class GameHandler : MonoBehaviour
{

    //Public Methods.-----------------------------------------------------------------------
    public void UpdateChipBalance(long chips)
    {
        // The long is converted to float so the divisions below keep their fraction. Values under
        // 10000 print in full; larger ones are cut down, not rounded, to one decimal for K and
        // three for M, B and T. For example, 25678 gives 25.678 * 10 = 256.78, floor 256, then
        // 25.6K; 1234567 gives 1234.567, floor 1234, then 1.234M.
        float chp = chips;
        string chipsStr = string.Empty;
        if (chp < 10000)
        {
            chipsStr = chp.ToString();
        }
        else if (chp < 1000000)
        {
            chipsStr = (Mathf.Floor(chp / 1000 * 10) / 10).ToString()+"K";
        }
        else if (chp < 1000000000)
        {
            chipsStr = (Mathf.Floor(chp / 1000000 * 1000) / 1000).ToString() + "M";
        }
        else if (chp < 1000000000000)
        {
            chipsStr = (Mathf.Floor(chp / 1000000000 * 1000) / 1000).ToString() + "B";
        }
        else
        {
            chipsStr = (Mathf.Floor(chp / 1000000000000 * 1000) / 1000).ToString() + "T";
        }

        // The chip display may not exist in the current scene, so the text is only pushed when it
        // does.
        if (m_chips != null)
        {
            m_chips.GetComponent<ButtonHandler>().UpdateTxt(chipsStr);
        }
    }

    public void UpdateXP(int xp, bool canShowLevelUp=false)
    {
        if (m_lobbyLevelBar != null)
        {
            // The bar is scaled along x by the share of XP earned toward the current level's
            // requirement. The values come from Global, not from the parameters.
            m_lobbyLevelBar.transform.localScale = new Vector3(Global.xp / GameSettings.GetInstance.GetReqXPForLevel(Global.level), 1, 1);
        }

        // The active animation acts as a guard, so repeated calls while it plays do not stack more
        // texts or pay the reward twice.
        if (canShowLevelUp && !m_levelUpAnim.activeSelf)
        {
            m_levelUpTxt = Instantiate(m_uiElementPrefab, new Vector3(0, m_stageDimensions.y, 0), Quaternion.identity);
            m_levelUpTxt.GetComponent<SpriteRenderer>().sortingOrder = 51;
            m_levelUpTxt.GetComponent<UIElement>().SetUI(null, MsgSettings.GetInstance.GetMsgById("54").Replace("%n%", Global.level.ToString()), new Vector3(0, 0, -1), m_font, m_fontMat, new Color(0, 0, 0, 1), 30, "center", 10);

            m_levelUpRwdTxt = Instantiate(m_uiElementPrefab, new Vector3(0, m_stageDimensions.y - 50, 0), Quaternion.identity);
            m_levelUpRwdTxt.GetComponent<SpriteRenderer>().sortingOrder = 51;
            m_levelUpRwdTxt.GetComponent<UIElement>().SetUI(null, MsgSettings.GetInstance.GetMsgById("55").Replace("%n%", GameSettings.GetInstance.GetRwdForLevel(Global.level-1).ToString()), new Vector3(0, 0, -1), m_font, m_fontMat, new Color(0, 0, 0, 1), 20, "center", 10);

            m_levelUpAnim.SetActive(true);
            m_levelUpAnim.GetComponent<GAFMovieClip>().play();
            // The reward is looked up for Global.level - 1, the same value the reward text shows.
            Global.chipBalance += GameSettings.GetInstance.GetRwdForLevel(Global.level - 1);
            if (GameSettings.GetInstance.GetRoomUnlockByLvl(Global.level))
            {
                m_canShowRoomUnlockInfoPopup = true;
                // This reads the last entry of userUnlockedRooms, so that list must not be empty
                // when a level unlocks a room.
                LogAnalytics(Global.ANALYTICS_UNLOCK_ROOM, "room", Global.userUnlockedRooms[Global.userUnlockedRooms.Count - 1] + "_Level");
            }

            LogAnalytics(Global.ANALYTICS_LEVEL_UP, "level", Global.level.ToString());
        }
    }

    public void UpdateLevel(int level)
    {
        if (m_lobbyLevelTxt != null)
        {
            m_lobbyLevelTxt.GetComponent<UIElement>().UpdateTxt(Global.level.ToString());
        }
    }

    /// <summary>
    /// Uses the same K/M/B/T cut-down as UpdateChipBalance, applied to m_potValue and prefixed with
    /// message 25.
    /// </summary>
    private void UpdatePotChips()
    {
        float chp = m_potValue;
        string chipsStr = string.Empty;
        if (chp < 10000)
        {
            chipsStr = chp.ToString();
        }
        else if (chp < 1000000)
        {
            chipsStr = (Mathf.Floor(chp / 1000 * 10) / 10).ToString() + "K";
        }
        else if (chp < 1000000000)
        {
            chipsStr = (Mathf.Floor(chp / 1000000 * 1000) / 1000).ToString() + "M";
        }
        else if (chp < 1000000000000)
        {
            chipsStr = (Mathf.Floor(chp / 1000000000 * 1000) / 1000).ToString() + "B";
        }
        else
        {
            chipsStr = (Mathf.Floor(chp / 1000000000000 * 1000) / 1000).ToString() + "T";
        }

        if (m_potChips != null)
        {
            m_potChips.GetComponent<UIElement>().UpdateTxt(MsgSettings.GetInstance.GetMsgById("25") + chipsStr);
        }
    }

    /// <summary>
    /// Table state is only torn down outside the lobby. The analytics event is logged on every
    /// call.
    /// </summary>
    public void CleanUp()
    {
        if (!m_isInLobby)
        {
            if (Global.gameId > 0)
            {
                Global.gameId--;
            }
            // Passing false kills every active tween without jumping it to its end, so no
            // completion callbacks run.
            DOTween.KillAll(false);

            if (m_winAnim != null)
            {
                Destroy(m_winAnim);
                m_winAnim = null;
            }

            // Players are reset, not destroyed, so the seats stay in place for the next hand.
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
                m_cards = null;
            }
            m_gameCards = string.Empty;
            if (m_gameWinningHand != null)
            {
                Destroy(m_gameWinningHand);
                m_gameWinningHand = null;
            }
            m_gameEndWinAnimCnt = 0;

            // After clearing up, a seated player whose chips are below the room's minimum bet is
            // offered a buy-in. Global.mySeatNo must be a valid index into m_playersInRoom.
            if (Global.mySeatNo > -1 && m_playersInRoom[Global.mySeatNo] != null && m_playersInRoom[Global.mySeatNo].GetComponent<Player>().chips < GameSettings.GetInstance.GetMinBetForRoom(Global.currentRoomIndx))
            {
                ShowBuyInPopup();
            }
        }
        LogAnalytics(Global.ANALYTICS_ERROR_CLEANUP, "error", "cleanup");
    }

    /// <summary>
    /// Only Finished and Failed lead anywhere; any other result does nothing.
    /// </summary>
    private void AdsCallBack(ShowResult adsCBResult)
    {
        switch (adsCBResult)
        {
            case ShowResult.Finished:
                OnAdsSuccess();
                break;
            case ShowResult.Failed:
                OnAdsFailed();
                break;
        }
    }

    /// <summary>
    /// Up to four configured ad slots are tried in order. The first active provider that has a
    /// video ready shows it, and the loop stops there. adWatched stays true only when no slot
    /// showed a video, and that case is handled as a failure.
    /// </summary>
    public void WatchAds()
    {
        bool adWatched = true;
        for (int i = 0; i < 4; i++)
        {
            if (GameSettings.GetInstance.GetAdName(i) == "unity" && GameSettings.GetInstance.IsAdActive(i) == 1)
            {
                if (!Advertisement.isInitialized)
                {
                    Advertisement.Initialize(Global.UnityAdsId, false);
                }
                if (Advertisement.IsReady("rewardedVideo"))
                {
                    Advertisement.Show("rewardedVideo", m_options);
                    adWatched = false;
                    break;
                }
            }else if (GameSettings.GetInstance.GetAdName(i) == "chartboost" && GameSettings.GetInstance.IsAdActive(i) == 1)
            {
                // Chartboost is asked to cache a rewarded video before checking for one. If
                // nothing is cached yet, the check fails and the next slot is tried.
                if (Chartboost.isInitialized())
                {
                    Chartboost.cacheRewardedVideo(CBLocation.Default);
                }
                if (Chartboost.hasRewardedVideo(CBLocation.Default))
                {
                    Chartboost.showRewardedVideo(CBLocation.Default);
                    adWatched = false;
                    break;
                }
            }
            else if (GameSettings.GetInstance.GetAdName(i) == "supersonic" && GameSettings.GetInstance.IsAdActive(i) == 1)
            {
                if (Agent.isRewardedVideoAvailable())
                {
                    Agent.showRewardedVideo();
                    adWatched = false;
                    break;
                }
            }else if (GameSettings.GetInstance.GetAdName(i) == "vungle" && GameSettings.GetInstance.IsAdActive(i) == 1)
            {
                if (Vungle.isAdvertAvailable())
                {
                    Vungle.playAd(true, string.Empty, 6);
                    adWatched = false;
                    break;
                }
            }
        }

        if (adWatched)
        {
            OnAdsFailed();
        }
    }

    private void OnAdsSuccess()
    {
        // The tween targets the current local x, so its main job is to run the callback after half
        // a second.
        transform.DOMoveX(transform.localPosition.x, 0.5f).OnComplete(() => {
            ShowLoadingPopup();
            m_phpCallQueue.Add("ads");
            // The URL carries the current balance and user id. The reward amount itself is added
            // locally once the response arrives.
            m_phpCallQueueParam.Add(Global.appUrl + "updateEarnedChips.php?chpBl=" + Global.chipBalance + "&uid=" + Global.userId);
            StartCoroutine("UpdateEarnedChips");
        });
    }

    private void OnAdsSuccessCB(CBLocation location)
    {
        OnAdsSuccess();
    }

    private void OnAdsSuccessV(AdFinishedEventArgs args)
    {
        // Only a completed view earns the reward. Any other finished view is ignored.
        if (args.IsCompletedView)
        {
            OnAdsSuccess();
        }
    }

    IEnumerator UpdateEarnedChips()
    {
        while (m_phpCallQueue[0] != "ads")
        {
            yield return null;
        }
        // The head entry is taken, so another request of the same kind waits for its own entry.
        m_phpCallQueue[0] = string.Empty;

        WWW server = new WWW(m_phpCallQueueParam[0]);
        yield return server;

        m_phpCallQueue.RemoveAt(0);
        m_phpCallQueueParam.RemoveAt(0);
        if (m_phpCallQueue.Count == 0 && m_loadingPopup.activeSelf)
        {
            HideLoadingPopup();
        }

        // An empty response or one containing "Error" counts as a failed ad, so no chips are
        // credited.
        if (server.text.IndexOf("Error") > -1 || server.text == string.Empty)
        {
            OnAdsFailed();
        }
        else
        {
            int rwd = GameSettings.GetInstance.GetAdsRwd;
            Global.chipBalance += rwd;
            ShowInfoPopup(MsgSettings.GetInstance.GetMsgById("62").Replace("%n%", rwd.ToString()), CloseInfoPopup, MsgSettings.GetInstance.GetMsgById("52"), true, null);
            LogAnalytics(Global.ANALYTICS_ADS_SUCCESS, "ads", "success_" + rwd);
        }

        // Only when no other request of this kind waits: stopping by name stops them all.
        if (!m_phpCallQueue.Contains("ads"))
        {
            StopCoroutine("UpdateEarnedChips");
        }
        server.Dispose();
    }

    private void OnAdsFailed()
    {
        transform.DOMoveX(transform.localPosition.x, 0.5f).OnComplete(() => {
            ShowInfoPopup(MsgSettings.GetInstance.GetMsgById("63"), CloseInfoPopup, MsgSettings.GetInstance.GetMsgById("52"), true, null);
            LogAnalytics(Global.ANALYTICS_ADS_FAILED, "ads", "failed");
        });
    }

    /// <summary>
    /// An id of "0" takes a guest picture chosen by the given name with no server call. Any other
    /// id queues a request whose answer is the index of a guest picture.
    /// </summary>
    public void SetProfPic(GameObject profPic, string id, string name)
    {
        if (id == "0")
        {
            if (profPic != null)
            {
                profPic.GetComponent<UIElement>().SetUI(m_guestProfPics[GameSettings.GetInstance.GetProfPicIdByName(name)], string.Empty, default(Vector3), null, null, default(Color), 20, "center", 10);
            }
        }else
        {
            // The tag includes the id, so lookups for different users each wait for their own
            // entry.
            m_phpCallQueue.Add("profPic" + id);
            m_phpCallQueueParam.Add(Global.appUrl + "getProfPicId.php?uid=" + id);
            StartCoroutine(GetProfPicId(profPic, id));
        }
    }

    IEnumerator GetProfPicId(GameObject profPic, string id)
    {
        while (m_phpCallQueue[0] != "profPic" + id)
        {
            yield return null;
        }
        // The head entry is taken, so another request of the same kind waits for its own entry.
        m_phpCallQueue[0] = string.Empty;

        WWW server = new WWW(m_phpCallQueueParam[0]);
        yield return server;

        m_phpCallQueue.RemoveAt(0);
        m_phpCallQueueParam.RemoveAt(0);
        if (m_phpCallQueue.Count == 0 && m_loadingPopup.activeSelf)
        {
            HideLoadingPopup();
        }

        if (server.text.IndexOf("Error") <= -1 && server.text != string.Empty)
        {
            if (profPic != null)
            {
                // The response text is parsed as an index into m_guestProfPics, so it must be a
                // valid integer within that array's range.
                profPic.GetComponent<UIElement>().SetUI(m_guestProfPics[int.Parse(server.text)], string.Empty, default(Vector3), null, null, default(Color), 20, "center", 10);
            }
        }

        StopCoroutine("GetProfPicId");
        server.Dispose();
    }

    /// <summary>
    /// With updateBackend true, only the server is told and the sprites are left alone. With false,
    /// the chosen guest sprite is stored globally and shown on the lobby and profile images.
    /// </summary>
    public void UpdateProfPic(int id, bool updateBackend)
    {
        m_profPicId = id;
        if (updateBackend)
        {
            m_phpCallQueue.Add("profPicUpdate");
            m_phpCallQueueParam.Add(Global.appUrl + "updateProfPicId.php?uid=" + Global.userId + "&picId=" + id);
            StartCoroutine("UpdateProfPicId");
        }
        else
        {
            Global.profPic = m_guestProfPics[id];
            // The Image that shows the picture is the first child of each profile picture object.
            m_lobbyProfPic.gameObject.transform.GetChild(0).GetComponent<Image>().sprite = Global.profPic;
            m_profileProfPic.gameObject.transform.GetChild(0).GetComponent<Image>().sprite = Global.profPic;
        }
    }

    IEnumerator UpdateProfPicId()
    {
        while (m_phpCallQueue[0] != "profPicUpdate")
        {
            yield return null;
        }
        // The head entry is taken, so another request of the same kind waits for its own entry.
        m_phpCallQueue[0] = string.Empty;

        WWW server = new WWW(m_phpCallQueueParam[0]);
        yield return server;

        m_phpCallQueue.RemoveAt(0);
        m_phpCallQueueParam.RemoveAt(0);
        if (m_phpCallQueue.Count == 0 && m_loadingPopup.activeSelf)
        {
            HideLoadingPopup();
        }

        // Only when no other request of this kind waits: stopping by name stops them all.
        if (!m_phpCallQueue.Contains("profPicUpdate"))
        {
            StopCoroutine("UpdateProfPicId");
        }
        server.Dispose();

    }

    /// <summary>
    /// Every event carries the user id plus one key/value pair.
    /// </summary>
    void LogAnalytics(string eventName, string key, string data)
    {
        Amplitude.Instance.logEvent(eventName, new Dictionary<string, object>() {
                        {"user_id", Global.userId},
                        {key, data}
                    });
    }

    /// <summary>
    /// Skips if it is already waiting. While another popup is open it is queued instead, unless a
    /// wheel already exists. With no popup open it only opens in the lobby; outside the lobby the
    /// call does nothing.
    /// </summary>
    void ShowSpinWheel()
    {
        if (m_popupQueue.Contains(ShowSpinWheel))
        {
            return;
        }
        if (m_popupOpenCnt > 0)
        {
            if (m_spinWheel == null)
            {
                m_popupQueue.Add(ShowSpinWheel);
            }
        }
        else
        {
            if (m_isInLobby)
            {
                Global.canShowSpinWheel = false;
                // The open-popup count goes up here and back down in CloseSpinWheel, which Init
                // receives as the close callback.
                m_popupOpenCnt++;
                m_spinWheel = Instantiate(m_spinWheelPrefab, new Vector3(), Quaternion.identity);
                // Init is run after a 0.1 second tween rather than right after instantiation.
                m_spinWheel.transform.DOMoveX(m_spinWheel.transform.localPosition.x, 0.1f).OnComplete(()=> {
                    m_spinWheel.GetComponent<SpinWheelHandler>().Init(m_spinWheelSpr, m_uiElementPrefab, m_btnPrefab, CloseSpinWheel, m_font, m_fontMat, m_spinWheelCrossBtnSpr, m_wheelSpr, m_dayIndSpr, m_dayIndDoneSpr, m_spinBtnSpr, m_rwdTxts, m_wheelPinSpr, m_spinCounterSpr);
                });
            }
        }
    }

    /// <summary>
    /// Only reports the reward to the server; crediting it locally is done by
    /// CollectSpinWheelBonus.
    /// </summary>
    public void UpdateSpinWheelBonus(int rwd)
    {
        m_phpCallQueue.Add("spinBonus");
        m_phpCallQueueParam.Add(Global.appUrl + "updateSpinWheelBonus.php?uid=" + Global.userId+ "&rwd="+rwd);
        StartCoroutine("UpdateSpinBonusToServer");
    }

    public void CollectSpinWheelBonus(int rwd)
    {
        // The balance is raised before logging, so chip_bal in the event already includes this
        // reward.
        Global.chipBalance += rwd;
        LogAnalytics(Global.ANALYTICS_GAME_WHEEL_SPIN, "SpinWheel", "user_id=" + Global.userId + ";spin_bal=" + Global.spinRem + ";spin_rwd=" + rwd+ ";spin_day=" + Global.spinCollectedDays + ";spin_missed_days=" + Global.spinMissedDays + ";chip_bal=" + Global.chipBalance);
        // The feed share is only attempted for a logged-in Facebook user.
        if (FB.IsLoggedIn)
        {
            FB.FeedShare(string.Empty, new Uri("https://apps.facebook.com/gblpoker"), "Spin Wheel", "GBL Poker", "Get a Free Spin Everyday! Spin the Wheel to earn Free Chips!", new Uri(Global.assetsUrl + "feedImgSpin.jpg"), string.Empty, null);
        }
    }

    /// <summary>
    /// Must be paired with the count raised in ShowSpinWheel, or later popups would be queued
    /// forever.
    /// </summary>
    void CloseSpinWheel()
    {
        m_popupOpenCnt--;
        Destroy(m_spinWheel);
        m_spinWheel = null;
    }

    IEnumerator UpdateSpinBonusToServer()
    {
        while (m_phpCallQueue[0] != "spinBonus")
        {
            yield return null;
        }
        // The head entry is taken, so another request of the same kind waits for its own entry.
        m_phpCallQueue[0] = string.Empty;

        WWW server = new WWW(m_phpCallQueueParam[0]);
        yield return server;

        // Only when no other request of this kind waits: stopping by name stops them all.
        if (!m_phpCallQueue.Contains("spinBonus"))
        {
            StopCoroutine("UpdateSpinBonusToServer");
        }
        server.Dispose();

        // Here the head pair is removed after the fetch and the stop check, where the other
        // request coroutines remove it before acting on the response.
        m_phpCallQueue.RemoveAt(0);
        m_phpCallQueueParam.RemoveAt(0);
        if (m_phpCallQueue.Count == 0 && m_loadingPopup.activeSelf)
        {
            HideLoadingPopup();
        }
    }

    //-------------------------------------------------------------------------------------
}
