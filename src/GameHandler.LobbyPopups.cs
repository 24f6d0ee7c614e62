/*
 * Builds and runs the lobby's overlay UI: the player stats strip, the buy-in, profile, avatar,
 * help and store popups, the music and sound toggles, and the room carousel. The buy-in, profile,
 * help and store popups follow one pattern. If m_popupOpenCnt is above zero, the Show method
 * queues itself in m_popupQueue. If its first sprite is still null, it starts a download
 * coroutine. Otherwise it increments the count and instantiates the prefab with close callbacks.
 * Each Load coroutine fills the sprite fields from a cached asset bundle and calls its Show method
 * again, and each Close method decrements the count, so every open needs exactly one matching
 * close.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using System;
using System.Collections.Generic;

public partial class GameHandler : MonoBehaviour {
	/// <summary>
	/// Lays out three UI elements from the same prefab, each placed relative to the one before.
	/// First comes a stats panel offset from the game logo showing the player name. Next is a level
	/// bar placed 10 units inside the panel's left edge and 12 below it. Last is the level number,
	/// 126 units right of the bar. The bar's x scale is the current XP over the XP required for the
	/// current level, so a scale of 1 means a full bar.
	/// </summary>
	private void ShowPlayerStatsLobby(){
		m_lobbyPlayerStatsBG = Instantiate (m_uiElementPrefab, new Vector3 (m_gameLogoAnim.transform.localPosition.x+160f, m_gameLogoAnim.transform.localPosition.y+7f, -1f), Quaternion.identity);
		m_lobbyPlayerStatsBG.GetComponent<UIElement> ().SetUI(m_lobbyPlayerStatsBGSpr, Global.playerName, new Vector3(-64f, 23f, -2f), m_font, m_fontMat, new Color(0.36f, 0.86f, 0.74f, 1f), 20, "left", 10);
		m_lobbyLevelBar = Instantiate (m_uiElementPrefab, new Vector3(m_lobbyPlayerStatsBG.transform.localPosition.x-(m_lobbyPlayerStatsBGSpr.bounds.size.x/2f)+10f, m_lobbyPlayerStatsBG.transform.localPosition.y-12f, -1f), Quaternion.identity);
		m_lobbyLevelBar.GetComponent<UIElement> ().SetUI(m_lobbyLevelBarSpr, string.Empty, new Vector3(), null, null, default(Color), 20, "center", 10);
		m_lobbyLevelBar.transform.localScale = new Vector3(Global.xp / GameSettings.GetInstance.GetReqXPForLevel(Global.level),1f,1f);
		m_lobbyLevelTxt = Instantiate (m_uiElementPrefab, new Vector3 (m_lobbyLevelBar.transform.localPosition.x + 126f, m_lobbyLevelBar.transform.localPosition.y + 10f, -2f), Quaternion.identity);
		m_lobbyLevelTxt.GetComponent<UIElement> ().SetUI(null, Global.level.ToString(), new Vector3(0f, 0f, -2f), m_font, m_fontMat, new Color(0.92f, 0.93f, 0.61f, 1f), 20, "left", 10);
	}

	private IEnumerator LoadBuyInPopup(){
		ShowLoadingPopup ();
		// The bundle is cached under Global.assetBundleVersion, so a later call with the same
		// version loads from the local cache instead of downloading.
		WWW buyIn = WWW.LoadFromCacheOrDownload (Global.assetBundlesUrl + "buyinpopup", Global.assetBundleVersion);
		yield return buyIn;
		AssetBundle buyInAssetBundle = buyIn.assetBundle;
		// A failed download leaves no bundle: the loading popup goes and a later click tries again.
		if (buyInAssetBundle == null) {
			buyIn.Dispose ();
			HideLoadingPopup ();
			yield break;
		}
		object[] buyInAssets = buyInAssetBundle.LoadAllAssets ();
		// Unloading with false frees the bundle itself but keeps the assets already loaded, which
		// the sprite fields below go on using.
		buyInAssetBundle.Unload (false);
		buyIn.Dispose ();
		// Sprites are taken by position in the loaded array, so these indices depend on the
		// bundle's asset order; m_buyInBGSpr is also the field ShowBuyInPopup tests to decide
		// whether loading is still needed.
		m_buyInBGSpr = (Sprite)buyInAssets [1];
		m_buyInCloseBtnSpr = (Sprite)buyInAssets [2];
		m_buyInBarBGSpr.sprite = (Sprite)buyInAssets [3];
		m_buyInBarFillSpr.sprite = (Sprite)buyInAssets [4];
		m_buyInPlusBtnSpr = (Sprite)buyInAssets [5];
		m_buyInMinusBtnSpr = (Sprite)buyInAssets [6];
		m_buyInPlayBtnSpr = (Sprite)buyInAssets [7];
		m_buyInNavSpr.sprite = (Sprite)buyInAssets [8];
		StopCoroutine ("LoadBuyInPopup");
		HideLoadingPopup ();
		// Re-enters ShowBuyInPopup, which now finds m_buyInBGSpr set and opens the popup, after
		// checking the balance and the open-popup count again.
		ShowBuyInPopup ();
	}

	private void ShowBuyInPopup(){
		// A balance below the room's minimum buy-in never opens the popup: in the lobby the store
		// opens instead, and at a table an info popup offers the way back to the lobby.
		if (m_isInLobby && Global.chipBalance < GameSettings.GetInstance.GetMinBuyInForRoom (Global.currentRoomIndx)) {
			ShowStore ();
			return;
		} else {
			if( Global.chipBalance < GameSettings.GetInstance.GetMinBuyInForRoom (Global.currentRoomIndx) ){
				ShowInfoPopup (MsgSettings.GetInstance.GetMsgById ("60"), () => { CloseInfoPopupAndGoToLobby (); }, MsgSettings.GetInstance.GetMsgById ("52"));
				return;
			}
		}
		// While another popup is open, the request is deferred as a closure in m_popupQueue rather
		// than stacking a second popup on top.
		if (m_popupOpenCnt > 0) {
			m_popupQueue.Add (() => {
				ShowBuyInPopup ();
			});
		} else {
			if (m_buyInBGSpr == null) {
				StartCoroutine ("LoadBuyInPopup");
			} else  {
				m_popupOpenCnt++;
				// The slider starts at 0, matching the minimum buy-in passed below as the popup's
				// initial chip text.
				m_buyInSlider.value = 0f;
				m_buyInSlider.gameObject.SetActive (true);
				m_buyInPopup = Instantiate (m_buyInPopupPrefab, Vector3.zero, Quaternion.identity);
				// The four callbacks are passed in the order play, close, plus, minus.
				m_buyInPopup.GetComponent<BuyInPopupHandler>().Init (() => {
					PlayFromBuyIn ();
				}, () => {
					CloseBuyInPopup ();
				}, () => {
					PlusFromBuyIn();
				}, () => {
					MinusFromBuyIn();
				}, m_uiElementPrefab, m_btnPrefab, m_buyInBGSpr, m_buyInCloseBtnSpr, m_buyInPlusBtnSpr, m_buyInMinusBtnSpr, m_buyInPlayBtnSpr, GameSettings.GetInstance.GetMinBuyInForRoom (Global.currentRoomIndx).ToString(), m_font, m_fontMat);
			}
		}
	}

	/// <summary>
	/// Maps the slider position val to a chip amount between the room's minimum buy-in and the
	/// lower of its maximum buy-in and the player's balance. The part above the minimum is snapped
	/// down to a multiple of the room's minimum bet. Example: min buy-in 100, max 1000, min bet 10,
	/// balance 5000, val 0.37 gives (1000-100)*0.37 = 333, then /10 = 33.3, floored to 33, times 10
	/// = 330, plus 100 = 430. Nothing happens when no popup exists.
	/// </summary>
	public void OnBuyInSlider(float val){
		if( m_buyInPopup != null ){
			long buyInVal = 0;
			if (Global.chipBalance >= GameSettings.GetInstance.GetMaxBuyInForRoom (Global.currentRoomIndx)) {
				buyInVal = (long)Mathf.Floor (Mathf.Round((GameSettings.GetInstance.GetMaxBuyInForRoom (Global.currentRoomIndx) - GameSettings.GetInstance.GetMinBuyInForRoom (Global.currentRoomIndx))*val)/GameSettings.GetInstance.GetMinBetForRoom(Global.currentRoomIndx))*GameSettings.GetInstance.GetMinBetForRoom(Global.currentRoomIndx)+GameSettings.GetInstance.GetMinBuyInForRoom (Global.currentRoomIndx);
			} else  {
				buyInVal = (long)Mathf.Floor (Mathf.Round((Global.chipBalance - GameSettings.GetInstance.GetMinBuyInForRoom (Global.currentRoomIndx))*val)/GameSettings.GetInstance.GetMinBetForRoom(Global.currentRoomIndx))*GameSettings.GetInstance.GetMinBetForRoom(Global.currentRoomIndx)+GameSettings.GetInstance.GetMinBuyInForRoom (Global.currentRoomIndx);
			}
			m_buyInPopup.GetComponent<BuyInPopupHandler> ().UpdateBuyInChips (buyInVal.ToString ());
		}
	}

	private void PlayFromBuyIn(){
		// The amount is read back from the popup handler, not the slider; if it exceeds the
		// balance, the click is ignored and the popup stays open.
		long buyInVal = m_buyInPopup.GetComponent<BuyInPopupHandler>().GetBuyInValue ();
		if (buyInVal > Global.chipBalance) {
			return;
		}
		Global.canMakeRoomJoin = true;
		// From the lobby the buy-in travels with a room join request; at a table it updates the
		// buy-in through the server handler.
		if (m_isInLobby) {
			MakeSFSJoinRoomReq (buyInVal);
		} else {
			SFSHandler.GetInstance.UpdateBuyIn (buyInVal);
		}
		CloseBuyInPopup ();
	}

	private void PlusFromBuyIn(){
		m_buyInSlider.value += 0.1f;
	}

	private void MinusFromBuyIn(){
		m_buyInSlider.value -= 0.1f;
	}

	private void CloseBuyInPopup(){
		m_popupOpenCnt--;
		// The slider is not part of the popup instance; it is reused across openings, so it is
		// hidden here rather than destroyed.
		m_buyInSlider.gameObject.SetActive (false);
		// Kill runs on the handler before Destroy, and the field is cleared so that
		// OnBuyInSlider's null check stops it updating a popup that no longer exists.
		m_buyInPopup.GetComponent<BuyInPopupHandler> ().Kill ();
		Destroy (m_buyInPopup);
		m_buyInPopup = null;
	}

	/// <summary>
	/// The move to the lobby happens only from a table while still connected; otherwise only the
	/// info popup closes.
	/// </summary>
	private void CloseInfoPopupAndGoToLobby(){
		CloseInfoPopup ();
		if (!m_isInLobby && SFSHandler.GetInstance.IsConnected) {
			GoToLobby ();
		}
	}

	private IEnumerator LoadProfilePopup(){
		ShowLoadingPopup ();
		WWW profilePopup = WWW.LoadFromCacheOrDownload (Global.assetBundlesUrl + "profilepopup", Global.assetBundleVersion);
		yield return profilePopup;
		AssetBundle profilePopupAssetBundle = profilePopup.assetBundle;
		// A failed download leaves no bundle: the loading popup goes and a later click tries again.
		if (profilePopupAssetBundle == null) {
			profilePopup.Dispose ();
			HideLoadingPopup ();
			yield break;
		}
		object[] profilePopupAssets = profilePopupAssetBundle.LoadAllAssets ();
		profilePopupAssetBundle.Unload (false);
		profilePopup.Dispose ();
		m_profilePopupSpr = (Sprite)profilePopupAssets [1];
		m_profilePopupCloseBtnSpr = (Sprite)profilePopupAssets [2];
		m_supportTitleBtnSpr = (Sprite)profilePopupAssets [3];
		m_supportTitleBtnDisSpr = (Sprite)profilePopupAssets [4];
		m_supportBtnSpr = (Sprite)profilePopupAssets [5];
		// The default profile picture goes straight onto the Image of m_profileProfPic rather than
		// into a sprite field.
		m_profileProfPic.GetComponent<UnityEngine.UI.Image>().sprite = (Sprite)profilePopupAssets [6];
		m_profilePopupLevelBarBGSpr = (Sprite)profilePopupAssets [7];
		m_profileTitleBtnSpr = (Sprite)profilePopupAssets [10];
		m_profileTitleBtnDisSpr = (Sprite)profilePopupAssets [11];
		m_profilePopupLevelBarFGSpr = (Sprite)profilePopupAssets [12];
		m_editAvatarBtnSpr = (Sprite)profilePopupAssets [13];
		StopCoroutine ("LoadProfilePopup");
		HideLoadingPopup ();
		// Re-enters ShowProfile, which now finds m_profilePopupSpr set and opens the popup, or
		// queues it if another popup opened meanwhile.
		ShowProfile ();
	}

	private void ShowProfile(){
		if (m_popupOpenCnt > 0) {
			m_popupQueue.Add (() => {
				ShowProfile();
			});
		} else {
			if (m_profilePopupSpr == null) {
				StartCoroutine ("LoadProfilePopup");
			} else  {
				m_popupOpenCnt++;
				m_profilePopup = Instantiate (m_profilePopupPrefab, Vector3.zero, Quaternion.identity);
				m_profilePopup.GetComponent<ProfilePopupHandler>().Init (m_profilePopupSpr, m_profilePopupCloseBtnSpr, m_btnPrefab, m_uiElementPrefab, () => {
					CloseProfilePopup ();
				}, m_font, m_fontMat, m_supportBtnSpr, m_cardPrefab, m_cardHeartSpr, m_cardDiamondSpr, m_cardSpadeSpr, m_cardClubSpr, m_profileTitleBtnSpr, m_profileTitleBtnDisSpr, m_supportTitleBtnSpr, m_supportTitleBtnDisSpr, m_profilePopupLevelBarBGSpr, m_profilePopupLevelBarFGSpr, m_editAvatarBtnSpr);
				// m_profileProfPic is a separate object shown alongside the popup;
				// CloseProfilePopup hides it again.
				m_profileProfPic.gameObject.SetActive (true);
			}
		}
	}

	private void CloseProfilePopup(){
		m_profileProfPic.gameObject.SetActive (false);
		m_popupOpenCnt--;
		Destroy (m_profilePopup);
		m_profilePopup = null;
	}

	/// <summary>
	/// Opens over the profile popup without touching m_popupOpenCnt or the queue, so it is not
	/// counted as a popup of its own; the current m_profPicId is passed so the handler knows the
	/// chosen picture.
	/// </summary>
	public void ShowAvatarPopup(){
		m_avatarPopup = Instantiate (m_avatarPopupPrefab, new Vector3(200f, 0f, 0f), Quaternion.identity);
		m_avatarPopup.GetComponent<AvatarPopupHandler> ().Init (m_avatarPopupSpr, m_avatarPopupCloseBtnSpr, m_guestProfPics, m_avatarPopupPicBorderSpr, m_btnPrefab, m_uiElementPrefab, () => {
			CloseAvatarPopup ();
		}, m_profPicId);
	}

	private void CloseAvatarPopup(){
		// Expects the profile popup to still be open, since its handler is told the avatar popup
		// closed before the instance is destroyed.
		m_profilePopup.GetComponent<ProfilePopupHandler> ().CloseAvatarPopup ();
		Destroy (m_avatarPopup);
		m_avatarPopup = null;
	}

	private IEnumerator LoadHelpPopup(){
		ShowLoadingPopup ();
		WWW helpPopup = WWW.LoadFromCacheOrDownload (Global.assetBundlesUrl + "helppopup", Global.assetBundleVersion);
		yield return helpPopup;
		AssetBundle helpPopupAssetBundle = helpPopup.assetBundle;
		// A failed download leaves no bundle: the loading popup goes and a later click tries again.
		if (helpPopupAssetBundle == null) {
			helpPopup.Dispose ();
			HideLoadingPopup ();
			yield break;
		}
		object[] helpPopupAssets = helpPopupAssetBundle.LoadAllAssets ();
		helpPopupAssetBundle.Unload (false);
		helpPopup.Dispose ();
		m_helpPopupSpr = (Sprite)helpPopupAssets [1];
		m_helpPopupCloseBtnSpr = (Sprite)helpPopupAssets [2];
		StopCoroutine ("LoadHelpPopup");
		HideLoadingPopup ();
		// Re-enters ShowHelp, which now finds m_helpPopupSpr set and opens the popup.
		ShowHelp ();
	}

	private void ShowHelp(){
		if (m_popupOpenCnt > 0) {
			m_popupQueue.Add (() => {
				ShowHelp();
			});
		} else {
			if (m_helpPopupSpr == null) {
				StartCoroutine ("LoadHelpPopup");
			} else  {
				m_popupOpenCnt++;
				m_helpPopup = Instantiate (m_helpPopupPrefab, Vector3.zero, Quaternion.identity);
				m_helpPopup.GetComponent<HelpPopupHandler>().Init (m_helpPopupSpr, m_helpPopupCloseBtnSpr, m_btnPrefab, () => {
					CloseHelpPopup ();
				}, m_uiElementPrefab, m_font, m_fontMat);
			}
		}
	}

	private void CloseHelpPopup(){
		m_popupOpenCnt--;
		Destroy (m_helpPopup);
		m_helpPopup = null;
	}

	private IEnumerator LoadStorePopup(){
		ShowLoadingPopup ();
		WWW storePopup = WWW.LoadFromCacheOrDownload (Global.assetBundlesUrl + "storepopup", Global.assetBundleVersion);
		yield return storePopup;
		AssetBundle storePopupAssetBundle = storePopup.assetBundle;
		// A failed download leaves no bundle: the loading popup goes and a later click tries again.
		if (storePopupAssetBundle == null) {
			storePopup.Dispose ();
			HideLoadingPopup ();
			yield break;
		}
		object[] storePopupAssets = storePopupAssetBundle.LoadAllAssets ();
		storePopupAssetBundle.Unload (false);
		storePopup.Dispose ();
		m_storePopupSpr = (Sprite)storePopupAssets [1];
		m_storePopupCloseBtnSpr = (Sprite)storePopupAssets [2];
		m_storePopupBuyBtnSpr = (Sprite)storePopupAssets [3];
		StopCoroutine ("LoadStorePopup");
		HideLoadingPopup ();
		// Re-enters ShowStore, which now finds m_storePopupSpr set and opens the popup.
		ShowStore ();
	}

	private void ShowStore(){
		if (m_popupOpenCnt > 0) {
			m_popupQueue.Add (() => {
				ShowStore();
			});
		} else {
			if (m_storePopupSpr == null) {
				StartCoroutine ("LoadStorePopup");
			} else  {
				m_popupOpenCnt++;
				m_storePopup = Instantiate (m_storePopupPrefab, Vector3.zero, Quaternion.identity);
				m_storePopup.GetComponent<StorePopupHandler>().Init (m_storePopupSpr, m_storePopupCloseBtnSpr, m_uiElementPrefab, m_btnPrefab, () => {
					CloseStorePopup ();
				}, m_storePopupBuyBtnSpr, m_font, m_fontMat);
				// The store click is logged only when the store actually opens, not when it is
				// queued or still loading.
				LogAnalytics (Global.ANALYTICS_STORE_CLICK, "data", "store");
			}
		}
	}

	private void CloseStorePopup(){
		m_popupOpenCnt--;
		Destroy (m_storePopup);
		m_storePopup = null;
	}

	/// <summary>
	/// Creates the music and sound buttons once, hidden, at the settings button's position, with
	/// the sound button one music-sprite height lower; later calls toggle them. Each button's
	/// sprite follows the saved mute flag, where 0 means not muted.
	/// </summary>
	private void ShowSettings(){
		if (m_musicBtn == null) {
			m_musicBtn = Instantiate (m_btnPrefab, m_settingsBtn.transform.localPosition, Quaternion.identity);
			m_musicBtn.GetComponent<ButtonHandler> ().SetBtn (Global.bgMute == 0 ? m_musicBtnSpr : m_musicBtnDisSpr, false, () => {
				ToggleMusic ();
			});
			m_musicBtn.SetActive (false);
			m_soundBtn = Instantiate (m_btnPrefab, new Vector3(m_settingsBtn.transform.localPosition.x, m_settingsBtn.transform.localPosition.y-m_musicBtnSpr.bounds.size.y), Quaternion.identity);
			m_soundBtn.GetComponent<ButtonHandler> ().SetBtn (Global.sfxMute == 0 ? m_soundBtnSpr : m_soundBtnDisSpr, false, () => {
				ToggleSound ();
			});
			m_soundBtn.SetActive (false);
		}
		if (!m_musicBtn.activeSelf) {
			m_musicBtn.SetActive (true);
			m_soundBtn.SetActive (true);
			// Opening slides both buttons down by one settings-button height over 0.2 s.
			m_musicBtn.transform.DOMoveY (m_musicBtn.transform.localPosition.y - m_settingsBtnSpr.bounds.size.y, 0.2f);
			m_soundBtn.transform.DOMoveY (m_soundBtn.transform.localPosition.y - m_settingsBtnSpr.bounds.size.y, 0.2f);
		} else {
			// Closing hides them and snaps them back to their starting positions, so the next
			// opening slides from the same place.
			m_musicBtn.SetActive (false);
			m_soundBtn.SetActive (false);
			m_musicBtn.transform.DOMoveY (m_settingsBtn.transform.localPosition.y, 0.01f);
			m_soundBtn.transform.DOMoveY (m_settingsBtn.transform.localPosition.y - m_musicBtnSpr.bounds.size.y, 0.01f);
		}
	}

	private void ToggleSound(){
		// The flag uses 0 for sound on and 1 for muted, and is saved to PlayerPrefs at once so the
		// choice survives a restart.
		if (Global.sfxMute == 0) {
			m_soundBtn.GetComponent<SpriteRenderer>().sprite = m_soundBtnDisSpr;
			Global.sfxMute = 1;
		} else {
			m_soundBtn.GetComponent<SpriteRenderer>().sprite = m_soundBtnSpr;
			Global.sfxMute = 0;
		}
		PlayerPrefs.SetInt ("sfx_mute", Global.sfxMute);
		PlayerPrefs.Save ();
	}

	private void ToggleMusic(){
		// Besides swapping the sprite and saving the flag, this pauses or plays the AudioSource on
		// this object, so the music itself follows the toggle.
		if (Global.bgMute == 0) {
			gameObject.GetComponent<AudioSource> ().Pause ();
			m_musicBtn.GetComponent<SpriteRenderer>().sprite = m_musicBtnDisSpr;
			Global.bgMute = 1;
		} else {
			gameObject.GetComponent<AudioSource> ().Play ();
			m_musicBtn.GetComponent<SpriteRenderer>().sprite = m_musicBtnSpr;
			Global.bgMute = 0;
		}
		PlayerPrefs.SetInt ("bg_mute", Global.bgMute);
		PlayerPrefs.Save ();
	}

	/// <summary>
	/// Moves the carousel back one room, wrapping from the first room to the last. Both arrows stay
	/// disabled until the incoming icon settles. This matters because the tween callbacks read
	/// Global.currentRoomIndx when they run, not when they are set up.
	/// </summary>
	private void ShowPrevRoom(){
		m_prevBtn.GetComponent<ButtonHandler> ().DisableBtn ();
		m_nxtBtn.GetComponent<ButtonHandler> ().DisableBtn ();
		Global.currentRoomIndx--;
		if (Global.currentRoomIndx < 0) {
			Global.currentRoomIndx = m_roomIcons.Count - 1;
		}
		m_roomIcons [Global.currentRoomIndx].SetActive (true);
		// The incoming icon starts transparent at x -20. After a 0.2 s delay it slides to 27 over
		// 0.3 s, then settles at 15 over 0.2 s, at which point the arrows come back.
		m_roomIcons [Global.currentRoomIndx].transform.localPosition = new Vector3(-20f, 5f, 0f);
		m_roomIcons [Global.currentRoomIndx].GetComponent<SpriteRenderer> ().color = new Color (1f, 1f, 1f, 0f);
		m_roomIcons [Global.currentRoomIndx].transform.DOMoveX (27f, 0.3f).SetDelay (0.2f).OnComplete (() => {
			m_roomIcons [Global.currentRoomIndx].transform.DOMoveX (15f, 0.2f).OnComplete (() => {
				m_prevBtn.GetComponent<ButtonHandler> ().EnableBtn ();
				m_nxtBtn.GetComponent<ButtonHandler> ().EnableBtn ();
			});
		});
		m_roomIcons [Global.currentRoomIndx].GetComponent<SpriteRenderer> ().DOFade (1f, 0.3f).SetDelay (0.2f);
		// Rooms with a locked-chips overlay fade it and the purchase overlay in with the icon; the
		// code expects both arrays to hold entries at the same index.
		if (m_lockedRoomChipsBtn [Global.currentRoomIndx] != null) {
			m_lockedRoomChipsBtn [Global.currentRoomIndx].GetComponent<SpriteRenderer> ().color = new Color (1f, 1f, 1f, 0f);
			m_lockedRoomPurchaseBtn [Global.currentRoomIndx].GetComponent<SpriteRenderer> ().color = new Color (1f, 1f, 1f, 0f);
			m_lockedRoomChipsBtn [Global.currentRoomIndx].GetComponent<SpriteRenderer> ().DOFade (1f, 0.3f).SetDelay (0.2f);
			m_lockedRoomPurchaseBtn [Global.currentRoomIndx].GetComponent<SpriteRenderer> ().DOFade (1f, 0.3f).SetDelay (0.2f);
		}
		// The room being left is the next index, or room 0 when the move wrapped to the last room;
		// it slides to -20, fades out and is then deactivated.
		if (Global.currentRoomIndx < m_roomIcons.Count - 1) {
			m_roomIcons [Global.currentRoomIndx + 1].transform.DOMoveX (-20, 0.3f);
			m_roomIcons [Global.currentRoomIndx + 1].GetComponent<SpriteRenderer> ().DOFade (0f, 0.3f).OnComplete (() => {
				m_roomIcons [Global.currentRoomIndx + 1].SetActive (false);
			});
			if (m_lockedRoomChipsBtn [Global.currentRoomIndx + 1] != null) {
				m_lockedRoomChipsBtn [Global.currentRoomIndx + 1].GetComponent<SpriteRenderer> ().DOFade (0f, 0.3f);
				m_lockedRoomPurchaseBtn [Global.currentRoomIndx + 1].GetComponent<SpriteRenderer> ().DOFade (0f, 0.3f);
			}
		} else  {
			m_roomIcons [0].transform.DOMoveX (-20, 0.3f);
			m_roomIcons [0].GetComponent<SpriteRenderer> ().DOFade (0f, 0.3f).OnComplete (() => {
				m_roomIcons [0].SetActive (false);
			});
			if (m_lockedRoomChipsBtn [0] != null) {
				m_lockedRoomChipsBtn [0].GetComponent<SpriteRenderer> ().DOFade (0f, 0.3f);
				m_lockedRoomPurchaseBtn [0].GetComponent<SpriteRenderer> ().DOFade (0f, 0.3f);
			}
		}
	}

	/// <summary>
	/// Works like ShowPrevRoom, moving forward instead. It wraps from the last room to 0 and brings
	/// the new icon in from x 50 through 3 to rest at 15. The room left behind, the previous index
	/// or the last room after a wrap, is sent to x 50 and faded out.
	/// </summary>
	private void ShowNxtRoom(){
		m_prevBtn.GetComponent<ButtonHandler> ().DisableBtn ();
		m_nxtBtn.GetComponent<ButtonHandler> ().DisableBtn ();
		Global.currentRoomIndx++;
		if (Global.currentRoomIndx == m_roomIcons.Count) {
			Global.currentRoomIndx = 0;
		}
		m_roomIcons [Global.currentRoomIndx].SetActive (true);
		m_roomIcons [Global.currentRoomIndx].transform.localPosition = new Vector3(50f, 5f, 0f);
		m_roomIcons [Global.currentRoomIndx].GetComponent<SpriteRenderer> ().color = new Color (1f, 1f, 1f, 0f);

		m_roomIcons [Global.currentRoomIndx].transform.DOMoveX (3f, 0.3f).SetDelay (0.2f).OnComplete (() => {
			m_roomIcons [Global.currentRoomIndx].transform.DOMoveX (15f, 0.2f).OnComplete (() => {
				m_prevBtn.GetComponent<ButtonHandler> ().EnableBtn ();
				m_nxtBtn.GetComponent<ButtonHandler> ().EnableBtn ();
			});
		});
		m_roomIcons [Global.currentRoomIndx].GetComponent<SpriteRenderer> ().DOFade (1f, 0.3f).SetDelay (0.2f);
		if (m_lockedRoomChipsBtn [Global.currentRoomIndx] != null) {
			m_lockedRoomChipsBtn [Global.currentRoomIndx].GetComponent<SpriteRenderer> ().color = new Color (1f, 1f, 1f, 0f);
			m_lockedRoomPurchaseBtn [Global.currentRoomIndx].GetComponent<SpriteRenderer> ().color = new Color (1f, 1f, 1f, 0f);
			m_lockedRoomChipsBtn [Global.currentRoomIndx].GetComponent<SpriteRenderer> ().DOFade (1f, 0.3f).SetDelay (0.2f);
			m_lockedRoomPurchaseBtn [Global.currentRoomIndx].GetComponent<SpriteRenderer> ().DOFade (1f, 0.3f).SetDelay (0.2f);
		}
		if (Global.currentRoomIndx > 0) {
			m_roomIcons [Global.currentRoomIndx - 1].transform.DOMoveX (50f, 0.3f);
			m_roomIcons [Global.currentRoomIndx - 1].GetComponent<SpriteRenderer> ().DOFade (0f, 0.3f).OnComplete (() => {
				m_roomIcons [Global.currentRoomIndx - 1].SetActive (false);
			});
			if (m_lockedRoomChipsBtn [Global.currentRoomIndx - 1] != null) {
				m_lockedRoomChipsBtn [Global.currentRoomIndx - 1].GetComponent<SpriteRenderer> ().DOFade (0f, 0.3f);
				m_lockedRoomPurchaseBtn [Global.currentRoomIndx - 1].GetComponent<SpriteRenderer> ().DOFade (0f, 0.3f);
			}
		} else {
			m_roomIcons [m_roomIcons.Count-1].transform.DOMoveX (50f, 0.3f);
			m_roomIcons [m_roomIcons.Count-1].GetComponent<SpriteRenderer> ().DOFade (0f, 0.3f).OnComplete (() => {
				m_roomIcons [m_roomIcons.Count-1].SetActive (false);
			});
			if (m_lockedRoomChipsBtn [m_roomIcons.Count-1] != null) {
				m_lockedRoomChipsBtn [m_roomIcons.Count-1].GetComponent<SpriteRenderer> ().DOFade (0f, 0.3f);
				m_lockedRoomPurchaseBtn [m_roomIcons.Count-1].GetComponent<SpriteRenderer> ().DOFade (0f, 0.3f);
			}
		}
	}

	private void EnterTournament(){
	}

	private void ShowTexasHoldLobby(){
		// Selecting Texas sets the global game type, disables its own button so it cannot be
		// picked again, re-enables Omaha, and swaps both sprites to show the choice.
		Global.gameType = "texas";
		m_texasHoldBtn.GetComponent<ButtonHandler> ().DisableBtn ();
		m_omahaBtn.GetComponent<ButtonHandler> ().EnableBtn ();
		m_texasHoldBtn.GetComponent<SpriteRenderer>().sprite = m_texasHoldBtnSelctdSpr;
		m_omahaBtn.GetComponent<SpriteRenderer>().sprite = m_omahaBtnNotSelctdSpr;
	}
}
