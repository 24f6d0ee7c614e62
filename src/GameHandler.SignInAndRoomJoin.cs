/*
 * Runs the lobby's sign-in and room-join flow: choosing Omaha, toggling Facebook login, loading
 * the player's data from the server, building the room icons, sending Facebook invites and loading
 * a room's assets before joining it through SFSHandler. FBLogin either logs out and reloads as a
 * guest, or asks Facebook for permissions; on success its callback fetches the user's details from
 * the Graph API. LoadData disconnects any open session, fills Global from the server's reply,
 * rebuilds the room icons, then logs in to SFS and waits for IsLoginDone. MakeSFSJoinRoomReq
 * starts the transition, then either runs LoadRoomAssets, which joins once the assets are in, or
 * joins after a half-second tween. Global.canMakeRoomJoin is checked after each download, so a
 * cancelled join stops before JoinRoom is called.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Facebook.MiniJSON;
using Facebook.Unity;
using GAF.Unity;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using HttpMethod = Facebook.Unity.HttpMethod;
using Vector3 = UnityEngine.Vector3;

#endregion

public partial class GameHandler : MonoBehaviour {
    /// <summary>
    /// Selecting Omaha disables the Omaha button so it can't be pressed again, and re-enables Texas
    /// Hold'em; both sprites are swapped to show which mode is selected.
    /// </summary>
    private void ShowOmahaLobby()
    {
        Global.gameType = "omaha";

        m_texasHoldBtn.GetComponent<ButtonHandler>().EnableBtn();
        m_omahaBtn.GetComponent<ButtonHandler>().DisableBtn();

        m_texasHoldBtn.GetComponent<SpriteRenderer>().sprite = m_texasHoldBtnNotSelctdSpr;
        m_omahaBtn.GetComponent<SpriteRenderer>().sprite = m_omahaBtnSelctdSpr;
    }

    /// <summary>
    /// Works as a toggle. The loading popup is shown first in both branches; LoadData or
    /// LobbyFBCallBack hides it later.
    /// </summary>
    private void FBLogin()
    {
        ShowLoadingPopup();

        if (FB.IsLoggedIn)
        {
            // The guest identity must be set before LoadData runs, because LoadData sends userId,
            // playerName and playerEmail to the server; the device id becomes the user id.
            FB.LogOut();
            Global.playerName = "Guest";
            Global.userId = Global.deviceId;
            Global.playerEmail = string.Empty;
            // Started by name so that LoadData can stop itself with StopCoroutine("LoadData").
            StartCoroutine("LoadData");
        }
        else
        {
            List<string> fbLoginParams = new List<string>();
            fbLoginParams.Add("public_profile");
            fbLoginParams.Add("email");
            fbLoginParams.Add("user_friends");
            FB.LogInWithReadPermissions(fbLoginParams, LobbyFBCallBack);
        }
    }

    /// <summary>
    /// Checks FB.IsLoggedIn rather than the result object. On success it requests the name, id and
    /// email fields and hands the reply to GetDetailsOfUserFromFB; on failure it hides any open
    /// loading popup and shows message 53 with button text 52.
    /// </summary>
    private void LobbyFBCallBack(ILoginResult res)
    {
        if (FB.IsLoggedIn)
        {
            FB.API("me?fields=name,id,email", HttpMethod.GET, GetDetailsOfUserFromFB);
        }
        else
        {
            if (m_loadingPopup.activeSelf)
            {
                HideLoadingPopup();
            }

            ShowInfoPopup(MsgSettings.GetInstance.GetMsgById("53"), CloseInfoPopup,
                          MsgSettings.GetInstance.GetMsgById("52"));
        }
    }

    private IEnumerator LoadData()
    {
        // Disconnecting first means the LoginUser call below opens a new session with whatever
        // identity this reload ends up with.
        if (SFSHandler.GetInstance.IsConnected)
        {
            SFSHandler.GetInstance.DisconnectUser(false);
        }

        // Name and email are URL-escaped because they can contain spaces and symbols. The access
        // token is sent empty when there is no current Facebook token, as for a guest.
        string callData = Global.appUrl + "getInitData.php?" +
                   "uid=" + Global.userId +
                   "&dev_id=" + Global.deviceId +
                   "&un=" + WWW.EscapeURL(Global.playerName) +
                   "&ue=" + WWW.EscapeURL(Global.playerEmail) +
                   "&actk=" + (AccessToken.CurrentAccessToken != null
                                   ? AccessToken.CurrentAccessToken.TokenString
                                   : string.Empty) +
                   "&ptfm=" + Global.platform +
                   "&macId=" + Global.macId;

        WWW userData = new WWW(callData);
        yield return userData;

        // A reply that is empty or contains "Error" skips all parsing and the room-icon rebuild,
        // but the picture, name text and SFS login below still run with the Global values already
        // held.
        if (userData != null && userData.text != string.Empty && userData.text.IndexOf("Error") == -1)
        {
            // The reply is one comma-separated record read by fixed position.
            string[] data = SplitInitData(userData.text);

            Global.userId = data[0];

            // The length test uses the untrimmed name. For example, "Jonathan Smithson" (17 chars)
            // has its first space at 8, below 10, so it becomes "Jonathan"; "Christopherson Lee"
            // has its first space at 14, so it is cut to its first 10 letters, "Christophe".
            if (data[1].Length > 10) // name is large, reduce it.
            {
                string shortname = data[1].Trim(); // Remove white spaces from beginning and end
                if (shortname != string.Empty)
                {
                    if (shortname.IndexOf(" ") > 0 && shortname.IndexOf(" ") < 10)
                    {
                        shortname = shortname.Substring(0, shortname.IndexOf(" ")); // To split name with firstname
                    }
                    else if (shortname.Length > 10) // Split name with 10 letters
                    {
                        shortname = shortname.Substring(0, 10);
                    }

                    data[1] = shortname;
                }
            }

            // A negative user id is appended to the name, so "Guest" with id "-42" becomes
            // "Guest-42". long.Parse throws if the id is not numeric.
            Global.playerName = data[1] + (long.Parse(Global.userId) < 0 ? Global.userId : string.Empty);
            Global.chipBalance = long.Parse(data[2]);
            // Field 4 holds the level and field 3 the xp, so the read order is not the field
            // order.
            Global.level = int.Parse(data[4]);
            Global.xp = int.Parse(data[3]);

            // Both times are parsed with DateTime.Parse under the device's current culture.
            Global.remainingTimeForLoginBonus = DateTime.Parse(data[5]);
            Global.serverTime = DateTime.Parse(data[6]);

            // "''" is treated as no URL. The downloaded texture becomes a sprite with a centred
            // pivot and 1 pixel per unit.
            if (data[7] != string.Empty && data[7] != "''")
            {
                WWW profPicUrl = new WWW(data[7]);
                yield return profPicUrl;

                Texture2D profPicTexture = profPicUrl.texture;
                Global.profPic = Sprite.Create(profPicTexture,
                                               new Rect(0.0f, 0.0f, profPicTexture.width, profPicTexture.height),
                                               new Vector2(0.5f, 0.5f), 1);
                profPicUrl.Dispose();
            }

            Global.assetBundleVersion = int.Parse(data[8]);
            Global.totalHands = int.Parse(data[9]);
            Global.totalWins = int.Parse(data[10]);
            Global.bestHand = int.Parse(data[11]);
            Global.bestBet = long.Parse(data[12]);
            Global.bestWin = long.Parse(data[13]);

            // Field 15 indexes m_guestProfPics; any value of 0 or more replaces the picture set
            // just above, and -1 keeps it. Field 14 is not read.
            if (int.Parse(data[15]) > -1)
            {
                Global.profPic = m_guestProfPics[int.Parse(data[15])];
            }

            Global.userUnlockedRooms = new List<string>();

            // Unlocked room names are dash-separated, for example "Room A-Room B" gives two
            // entries, later matched against GetRoomNameById.
            if (data[16] != string.Empty && data[16] != null)
            {
                string[] userUnlockedRooms = data[16].Split(char.Parse("-"));

                for (int i = 0; i < userUnlockedRooms.Length; i++)
                {
                    Global.userUnlockedRooms.Add(userUnlockedRooms[i]);
                }
            }

            Global.spinRem = int.Parse(data[17]);
            Global.spinCollectedDays = int.Parse(data[18]);
            Global.spinMissedDays = int.Parse(data[19]);
            Global.remainingTimeForSpinBonus = DateTime.Parse(data[20]);

            // Old icons are destroyed before the rebuild, so each reload, such as after every
            // login toggle, leaves no duplicate icons in the scene.
            if (m_roomIcons != null)
            {
                while (m_roomIcons.Count > 0)
                {
                    Destroy(m_roomIcons[0]);
                    m_roomIcons.RemoveAt(0);
                }

                m_roomIcons = null;
            }

            // The two locked-button lists hold null placeholders and are shrunk together; objects
            // are destroyed only when the chips entry is non-null.
            if (m_lockedRoomChipsBtn != null)
            {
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

            // The three lists stay index-aligned with m_roomIconsSpr: entry i of each belongs to
            // room i. This is why rooms without lock buttons get nulls, and why
            // m_lockedRoomChipsBtn[i] is valid right after Add.
            m_roomIcons = new List<GameObject>();
            m_lockedRoomChipsBtn = new List<GameObject>();
            m_lockedRoomPurchaseBtn = new List<GameObject>();

            for (int i = 0; i < m_roomIconsSpr.Count; i++)
            {
                m_roomIcons.Add(Instantiate(m_btnPrefab, new Vector3(15.0f, 5.0f, 0.0f), Quaternion.identity));

                // A room counts as locked only if settings flag it with 1 and its name is absent
                // from the user's unlocked list.
                if (GameSettings.GetInstance.GetIsRoomLockedById(i) == 1 &&
                    Global.userUnlockedRooms.IndexOf(GameSettings.GetInstance.GetRoomNameById(i)) == -1)
                {
                    // The locked icon gets no click handler of its own; its two child buttons pass
                    // the room index i to the unlock callbacks.
                    m_roomIcons[i].GetComponent<SpriteRenderer>().sprite = m_lockedRoomIconsSpr[i];

                    if (m_lockedRoomChipsBtnSpr[i] != null)
                    {
                        m_lockedRoomChipsBtn.Add(Instantiate(m_btnPrefab, new Vector3(-72.0f, -120.0f, -1.0f),
                                                             Quaternion.identity));
                        // Setting transform.parent keeps the world position given to Instantiate,
                        // and the buttons then move with their icon.
                        m_lockedRoomChipsBtn[i].transform.parent = m_roomIcons[i].transform;
                        m_lockedRoomChipsBtn[i].GetComponent<ButtonHandler>().SetBtn(m_lockedRoomChipsBtnSpr[i], true,
                                                                                     null, UnlockRoomWithChips, i, 1.0f,
                                                                                     string.Empty);

                        m_lockedRoomPurchaseBtn.Add(Instantiate(m_btnPrefab, new Vector3(83.0f, -120.0f, -1.0f),
                                                                Quaternion.identity));
                        m_lockedRoomPurchaseBtn[i].transform.parent = m_roomIcons[i].transform;
                        m_lockedRoomPurchaseBtn[i].GetComponent<ButtonHandler>().SetBtn(m_lockedRoomPurchaseBtnSpr[i],
                                                                                        true, null,
                                                                                        UnlockRoomWithPurchase,
                                                                                        i, 1.0f, string.Empty);
                    }
                    else
                    {
                        m_lockedRoomChipsBtn.Add(null);
                        m_lockedRoomPurchaseBtn.Add(null);
                    }
                }
                else
                {
                    // An unlocked room's icon opens the buy-in popup when clicked.
                    m_roomIcons[i].GetComponent<ButtonHandler>().SetBtn(m_roomIconsSpr[i], false, ShowBuyInPopup, null,
                                                                        0, 1.0f, string.Empty);
                    m_lockedRoomChipsBtn.Add(null);
                    m_lockedRoomPurchaseBtn.Add(null);
                }

                // Only the icon for Global.currentRoomIndx stays active; every other icon is
                // hidden.
                if (i != Global.currentRoomIndx)
                {
                    m_roomIcons[i].SetActive(false);
                }
            }
        }

        // Disposed whether or not the reply was parsed.
        userData.Dispose();

        // The picture goes into the Image on the first child of both the lobby and the profile
        // pictures.
        m_lobbyProfPic.gameObject.transform.GetChild(0).GetComponent<Image>().sprite = Global.profPic;
        m_profileProfPic.gameObject.transform.GetChild(0).GetComponent<Image>().sprite = Global.profPic;

        m_lobbyPlayerStatsBG.GetComponent<UIElement>().UpdateTxt(Global.playerName);

        SFSHandler.GetInstance.LoginUser();

        // Polls once per frame with no timeout, so the loading popup stays up until SFSHandler
        // reports that login is done.
        while (!SFSHandler.GetInstance.IsLoginDone)
        {
            yield return null;
        }

        // The rest of this step still runs after StopCoroutine, since no further yield follows.
        StopCoroutine("LoadData");

        if (FB.IsLoggedIn)
        {
            // The button text is message 9 when logged in and 8 otherwise.
            m_fbLoginBtn.GetComponent<ButtonHandler>().UpdateTxt(MsgSettings.GetInstance.GetMsgById("9"));
        }
        else
        {
            m_fbLoginBtn.GetComponent<ButtonHandler>().UpdateTxt(MsgSettings.GetInstance.GetMsgById("8"));
        }

        HideLoadingPopup();
    }

    private void ShowInviteFrnds()
    {
        if (FB.IsLoggedIn)
        {
            string title = MsgSettings.GetInstance.GetMsgById("70");
            List<object> filters = new List<object>();
            filters.Add("app_non_users");
            // The "app_non_users" filter limits the request to friends who do not use the app yet.
            FB.AppRequest(title, null, filters, null, null, null, null, AppInviteCallback);
        }
        else
        {
            // Without a Facebook login, message 61 is shown in place of the invite dialog.
            ShowInfoPopup(MsgSettings.GetInstance.GetMsgById("61"), CloseInfoPopup,
                          MsgSettings.GetInstance.GetMsgById("52"));
        }
    }

    private void AppInviteCallback(IAppRequestResult res)
    {
        // An error or a cancel counts as failure, and success needs a non-empty result dictionary;
        // a reply with neither shows no popup and logs nothing.
        if ((res.Error != string.Empty && res.Error != null) || res.Cancelled)
        {
            FBInviteFailed();
        }
        else if (res.ResultDictionary.Count > 0 && !res.Cancelled)
        {
            FBInviteSuccess();
        }
    }

    private void FBInviteSuccess()
    {
        ShowInfoPopup(MsgSettings.GetInstance.GetMsgById("68"), CloseInfoPopup,
                      MsgSettings.GetInstance.GetMsgById("52"));
        LogAnalytics(Global.ANALYTICS_INVITE_FRIENDS, "data", "success");
    }

    private void FBInviteFailed()
    {
        ShowInfoPopup(MsgSettings.GetInstance.GetMsgById("69"), CloseInfoPopup,
                      MsgSettings.GetInstance.GetMsgById("52"));
        LogAnalytics(Global.ANALYTICS_INVITE_FRIENDS, "data", "failed");
    }

    /// <summary>
    /// A null table sprite marks a room whose assets are not loaded: LoadRoomAssets sets it only
    /// after downloading and resets it to null when a join is cancelled, so that room is loaded
    /// again next time.
    /// </summary>
    private void MakeSFSJoinRoomReq(long buyIn)
    {
        ShowTransitionPatch(false);

        if (m_tableSpr[Global.currentRoomIndx] == null)
        {
            StartCoroutine(LoadRoomAssets(GameSettings.GetInstance.GetRoomNameById(Global.currentRoomIndx),
                                          Global.currentRoomIndx, buyIn));
        }
        else
        {
            // The tween's target is the object's own local x, so what matters here is its
            // OnComplete, which fires after 0.5 seconds, in step with the transition patch.
            gameObject.transform.DOMoveX(gameObject.transform.localPosition.x, 0.5f)
                .OnComplete(() =>
                {
                    // Spaces are removed from the room name, giving the same form that
                    // LoadRoomAssets passes to JoinRoom.
                    SFSHandler.GetInstance.JoinRoom(GameSettings.GetInstance.GetRoomNameById(Global.currentRoomIndx).Replace(" ", string.Empty),
                                                    Global.currentRoomIndx, buyIn);
                });
        }
    }

    /// <summary>
    /// Patch 1 moves to the origin and fades in; patch 2 follows 0.1 s later at z -1 and fades out.
    /// When it is done it clears the game screen (isRoom true) or the lobby, about 0.6 s in all.
    /// </summary>
    private void ShowTransitionPatch(bool isRoom)
    {
        if (!m_loadingPopup.activeSelf)
        {
            ShowLoadingPopup();
        }

        m_transitionPatch1.SetActive(true);
        m_transitionPatch1.transform.DOMove(new Vector3(0.0f, 0.0f, 0.0f), 0.5f);
        m_transitionPatch1.GetComponent<SpriteRenderer>().DOFade(1.0f, 0.5f);

        m_transitionPatch2.SetActive(true);
        m_transitionPatch2.transform.DOMove(new Vector3(0.0f, 0.0f, -1.0f), 0.5f).SetDelay(0.1f);

        if (isRoom)
        {
            m_transitionPatch2.GetComponent<SpriteRenderer>().DOFade(0.0f, 0.5f).SetDelay(0.1f).OnComplete(ClearGameScreen);
        }
        else
        {
            m_transitionPatch2.GetComponent<SpriteRenderer>().DOFade(0.0f, 0.5f).SetDelay(0.1f).OnComplete(ClearLobby);

            if (m_vfx.activeSelf)
            {
                m_vfx.SetActive(false);
            }
        }
    }

    /// <summary>
    /// roomName is not used; the game screen is built the same way for every room.
    /// </summary>
    public void EnterRoom(string roomName)
    {
        CreateGameScreen();
    }

    /// <summary>
    /// The background is kept even if the join is cancelled, but the table sprite is cleared, so a
    /// retry downloads again. The "?v=" query carries the asset version, so a new version gets a
    /// new URL.
    /// </summary>
    private IEnumerator LoadRoomAssets(string roomName, int id, long buyIn)
    {
        // For example, "High Rollers" becomes "HighRollers".
        while (roomName.IndexOf(" ") > -1)
        {
            roomName = roomName.Remove(roomName.IndexOf(" "), 1);
        }

        WWW bg = new WWW(Global.assetsUrl + GameSettings.GetInstance.GetRoomBGUrlById(id) +
                         "?v="       + Global.assetBundleVersion);
        yield return bg;

        Texture2D textr = bg.texture;
        m_bgSpr[id] = Sprite.Create(textr, new Rect(0.0f, 0.0f, textr.width, textr.height), new Vector2(0.5f, 0.5f),
                                     1);

        if (!Global.canMakeRoomJoin)
        {
            m_tableSpr[id] = null;
            StopCoroutine("LoadRoomAssets");

            yield break;
        }

        WWW table = new WWW(Global.assetsUrl + GameSettings.GetInstance.GetRoomTableUrlById(id) +
                            "?v="       + Global.assetBundleVersion);
        yield return table;
        Texture2D textrTable = table.texture;
        m_tableSpr[id] = Sprite.Create(textrTable, new Rect(0.0f, 0.0f, textrTable.width, textrTable.height),
                                        new Vector2(0.5f, 0.5f), 1);

        if (!Global.canMakeRoomJoin)
        {
            m_tableSpr[id] = null;
            StopCoroutine("LoadRoomAssets");

            yield break;
        }

        // The win and lose animations are shared by all rooms, so they are loaded once per
        // session; a join cancelled between the two loads both again.
        if (m_winAnimSpr == null || m_loseAnimSpr == null)
        {
            // Cached by bundle version, so a higher Global.assetBundleVersion forces a fresh
            // download.
            WWW winAnim = WWW.LoadFromCacheOrDownload(Global.assetBundlesUrl + "winanim", Global.assetBundleVersion);
            yield return winAnim;

            if (!Global.canMakeRoomJoin)
            {
                m_tableSpr[id] = null;
                StopCoroutine("LoadRoomAssets");

                yield break;
            }

            AssetBundle winAnimAssetBundle = winAnim.assetBundle;
            object[] winAnimAssets = winAnimAssetBundle.LoadAllAssets();
            // Unload(false) frees the bundle but keeps the assets already loaded from it.
            winAnimAssetBundle.Unload(false);
            winAnim.Dispose();
            // Asset 0 is skipped, so frames come from indices 1 to 40; the bundle needs at least
            // 41 assets, and each one read must be a Sprite, or this throws.
            m_winAnimSpr = new Sprite[40];

            for (int i = 0; i < m_winAnimSpr.Length; i++)
            {
                m_winAnimSpr[i] = (Sprite)winAnimAssets[i + 1];
            }

            WWW loseAnim = WWW.LoadFromCacheOrDownload(Global.assetBundlesUrl + "loseanim", Global.assetBundleVersion);
            yield return loseAnim;

            if (!Global.canMakeRoomJoin)
            {
                m_tableSpr[id] = null;
                StopCoroutine("LoadRoomAssets");

                yield break;
            }

            AssetBundle loseAnimAssetBundle = loseAnim.assetBundle;
            object[] loseAnimAssets = loseAnimAssetBundle.LoadAllAssets();
            loseAnimAssetBundle.Unload(false);
            loseAnim.Dispose();
            // As with the win frames, this reads indices 1 to 29, so at least 30 assets are
            // needed.
            m_loseAnimSpr = new Sprite[29];

            for (int i = 0; i < m_loseAnimSpr.Length; i++)
            {
                m_loseAnimSpr[i] = (Sprite)loseAnimAssets[i + 1];
            }
        }

        StopCoroutine("LoadRoomAssets");

        // Last cancellation check before joining under the space-stripped room name.
        if (!Global.canMakeRoomJoin)
        {
            m_tableSpr[id] = null;
            StopCoroutine("LoadRoomAssets");

            yield break;
        }

        SFSHandler.GetInstance.JoinRoom(roomName, id, buyIn);
    }
}
