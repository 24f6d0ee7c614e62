/*
 * Builds and runs the lobby screen from sprite objects, each instantiated from a shared prefab,
 * configured through UIElement or ButtonHandler and usually faded in from transparent over half a
 * second. PlayLogoAnim flies the logo into the top-left corner, replaces it with a profile button
 * and then calls AddMenu, which builds one icon per room and shows only the current one. PlayNow
 * picks the unlocked room with the highest minimum buy-in that the balance can cover and asks to
 * join it. The daily bonus and chip unlocks push a tag and a URL onto the paired lists
 * m_phpCallQueue and m_phpCallQueueParam. The unlock coroutine waits until its tag reaches the
 * front, sends the request, and only then removes the front pair.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG;
using DG.Tweening;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using Facebook.Unity;
using Sfs2X;
using Sfs2X.Entities.Data;
using Sfs2X.Logging;
using Sfs2X.Requests;

public partial class GameHandler : MonoBehaviour
{
	/// <summary>
	/// Help, store and settings buttons are created only when m_helpBtn is null and are just
	/// repositioned on later calls. Every other element is instantiated anew on each call.
	/// </summary>
	private void CreateLobby ()
	{
		m_isInLobby = true;

		// White with zero alpha leaves the sprite's own colours untinted, so the DOFade(1f, 0.5f)
		// after each assignment animates only opacity, from 0 to 1.
		Color invisCol = new Color (1f, 1f, 1f, 0f);

		// m_stageDimensions holds half extents, as the negated values for left and bottom edges
		// show. The bar is centred at x 0, and its centre sits half its height below the top edge,
		// so its top touches the stage top. Example: half-height 320 and bar height 80 give y 280.
		m_lobbyTopBar = Instantiate (m_uiElementPrefab, new Vector3 (0f, m_stageDimensions.y - m_lobbyTopBarSpr.bounds.size.y / 2f, 0f), Quaternion.identity);
		m_lobbyTopBar.GetComponent<UIElement> ().SetUI (m_lobbyTopBarSpr, string.Empty, new Vector3 (), null, null, default(Color), 20, "center", 10);
		m_lobbyTopBar.GetComponent<SpriteRenderer> ().color = invisCol;
		m_lobbyTopBar.GetComponent<SpriteRenderer> ().DOFade (1f, 0.5f);

		// Camera.allCameras must hold at least two cameras here. The bar is scaled by the ratio of
		// their world-space top-right corners; for example, corners at x 480 and 512 give an x
		// scale of 512/480, about 1.067.
		Vector3 bgCamCorner = Camera.allCameras [0].ScreenToWorldPoint (new Vector3 (Screen.width, Screen.height, 0f));
		Vector3 guiCamCorner = Camera.allCameras [1].ScreenToWorldPoint (new Vector3 (Screen.width, Screen.height, 0f));
		m_lobbyTopBar.transform.localScale = new Vector3 (guiCamCorner.x / bgCamCorner.x, guiCamCorner.y / bgCamCorner.y, 1f);

		// Bottom-left corner: the centre is inset by half the sprite width and height from the
		// left and bottom edges, at z -1.
		m_lobbyCharacter = Instantiate (m_uiElementPrefab, new Vector3 (-(m_stageDimensions.x - m_lobbyCharacterSpr.bounds.size.x / 2f), -(m_stageDimensions.y - m_lobbyCharacterSpr.bounds.size.y / 2f), -1f), Quaternion.identity);
		m_lobbyCharacter.GetComponent<UIElement> ().SetUI (m_lobbyCharacterSpr, string.Empty, new Vector3 (), null, null, default(Color), 20, "center", 10);
		m_lobbyCharacter.GetComponent<SpriteRenderer> ().color = invisCol;
		m_lobbyCharacter.GetComponent<SpriteRenderer> ().DOFade (1f, 0.5f);

		m_lobbyTable = Instantiate (m_uiElementPrefab, new Vector3 (32f, -101f, 0f), Quaternion.identity);
		m_lobbyTable.GetComponent<UIElement> ().SetUI (m_lobbyTableSpr, string.Empty, new Vector3 (), null, null, default(Color), 20, "center", 10);
		m_lobbyTable.GetComponent<SpriteRenderer> ().color = invisCol;
		m_lobbyTable.GetComponent<SpriteRenderer> ().DOFade (1f, 0.5f);

		// Right edge minus the full sprite width minus 40% of the half-width, on the top bar's
		// row. The label starts as the current balance text.
		m_chips = Instantiate (m_btnPrefab, new Vector3 (m_stageDimensions.x - m_chipBalSpr.bounds.size.x - m_stageDimensions.x * 0.4f, m_lobbyTopBar.transform.localPosition.y, 0f), Quaternion.identity);
		m_chips.GetComponent<ButtonHandler> ().SetBtn (m_chipBalSpr, false, ShowStore, null, 0, 1f, Global.chipBalance.ToString (), m_font, m_fontMat, Color.white, 14, 0f, 1f, null, 0f, 0f, 0f);
		m_chips.GetComponent<SpriteRenderer> ().color = invisCol;
		m_chips.GetComponent<SpriteRenderer> ().DOFade (1f, 0.5f);
		UpdateChipBalance (Global.chipBalance);

		// The three reused buttons are all assigned in this branch. The else branch expects
		// m_storeBtn and m_settingsBtn to exist whenever m_helpBtn does.
		if (m_helpBtn == null) {
			m_helpBtn = Instantiate (m_btnPrefab, new Vector3 (m_stageDimensions.x - m_helpBtnSpr.bounds.size.x - m_stageDimensions.x * 0.36f, m_lobbyTopBar.transform.localPosition.y, 0f), Quaternion.identity);
			m_helpBtn.GetComponent<ButtonHandler> ().SetBtn (m_helpBtnSpr, true, ShowHelp, null, 0, 1f, string.Empty, null, null, default(Color), 20, 0f, 1f, null, 0f, 0f, 0f);
			m_helpBtn.GetComponent<SpriteRenderer> ().color = invisCol;
			m_helpBtn.GetComponent<SpriteRenderer> ().DOFade (1f, 0.5f);

			m_storeBtn = Instantiate (m_btnPrefab, new Vector3 (m_stageDimensions.x - m_storeBtnSpr.bounds.size.x - m_stageDimensions.x * 0.2f, m_lobbyTopBar.transform.localPosition.y, 0f), Quaternion.identity);
			m_storeBtn.GetComponent<ButtonHandler> ().SetBtn (m_storeBtnSpr, true, ShowStore, null, 0, 1f, string.Empty, null, null, default(Color), 20, 0f, 1f, null, 0f, 0f, 0f);
			m_storeBtn.GetComponent<SpriteRenderer> ().color = invisCol;
			m_storeBtn.GetComponent<SpriteRenderer> ().DOFade (1f, 0.5f);

			m_settingsBtn = Instantiate (m_btnPrefab, new Vector3 (m_stageDimensions.x - m_settingsBtnSpr.bounds.size.x - m_stageDimensions.x * 0.04f, m_lobbyTopBar.transform.localPosition.y, 0f), Quaternion.identity);
			m_settingsBtn.GetComponent<ButtonHandler> ().SetBtn (m_settingsBtnSpr, true, ShowSettings, null, 0, 1f, string.Empty, null, null, default(Color), 20, 0f, 1f, null, 0f, 0f, 0f);
			m_settingsBtn.GetComponent<SpriteRenderer> ().color = invisCol;
			m_settingsBtn.GetComponent<SpriteRenderer> ().DOFade (1f, 0.5f);
		} else {
			// Only moved, using the same formulas as on creation. The buttons keep their earlier
			// callbacks and colours and get no new fade.
			m_helpBtn.transform.localPosition = new Vector3 (m_stageDimensions.x - m_helpBtnSpr.bounds.size.x - m_stageDimensions.x * 0.36f, m_lobbyTopBar.transform.localPosition.y, 0f);
			m_storeBtn.transform.localPosition = new Vector3 (m_stageDimensions.x - m_storeBtnSpr.bounds.size.x - m_stageDimensions.x * 0.2f, m_lobbyTopBar.transform.localPosition.y, 0f);
			m_settingsBtn.transform.localPosition = new Vector3 (m_stageDimensions.x - m_settingsBtnSpr.bounds.size.x - m_stageDimensions.x * 0.04f, m_lobbyTopBar.transform.localPosition.y, 0f);
		}

		// Centred half its width in from the right edge at fixed y -80. The chip animation below
		// shares that row, 40 units further right.
		m_specialSaleBtn = Instantiate (m_btnPrefab, new Vector3 (m_stageDimensions.x - m_specialSaleBtnSpr.bounds.size.x / 2f, -80f, 0f), Quaternion.identity);
		m_specialSaleBtn.GetComponent<ButtonHandler> ().SetBtn (m_specialSaleBtnSpr, true, ShowSpecialSalePopup, null, 0, 1f, string.Empty, null, null, default(Color), 20, 0f, 1f, null, 0f, 0f, 0f);
		m_specialSaleBtn.GetComponent<SpriteRenderer> ().color = invisCol;
		m_specialSaleBtn.GetComponent<SpriteRenderer> ().DOFade (1f, 0.5f);

		m_specialSaleChipAnim = Instantiate (m_animPrefab, new Vector3 (m_specialSaleBtn.transform.localPosition.x + 40f, -80f, 0f), Quaternion.identity);
		m_specialSaleChipAnim.GetComponent<SpriteSheetAnimHandler> ().SetAnim (null, null, null, null, null, m_specialSaleChipAnimSpr, null, null, true, true);
		m_specialSaleChipAnim.GetComponent<SpriteRenderer> ().color = invisCol;
		m_specialSaleChipAnim.GetComponent<SpriteRenderer> ().DOFade (1f, 0.5f);

		m_playNowBtn = Instantiate (m_btnPrefab, new Vector3 (m_stageDimensions.x - m_playNowBtnSpr.bounds.size.x / 2f, -220f, 0f), Quaternion.identity);
		m_playNowBtn.GetComponent<ButtonHandler> ().SetBtn (m_playNowBtnSpr, true, PlayNow, null, 0, 1f, string.Empty, null, null, default(Color), 20, 0f, 1f, null, 0f, 0f, 0f);
		m_playNowBtn.GetComponent<SpriteRenderer> ().color = invisCol;
		m_playNowBtn.GetComponent<SpriteRenderer> ().DOFade (1f, 0.5f);

		// x = -(half-width - half-width * 0.5), so a half-width of 480 gives -240. y is the top
		// bar's bottom edge plus one full tab height. This tab starts with the selected sprite and
		// is disabled as the default choice.
		m_texasHoldBtn = Instantiate (m_btnPrefab, new Vector3 (- (m_stageDimensions.x - m_stageDimensions.x * 0.5f), m_lobbyTopBar.transform.localPosition.y - m_lobbyTopBarSpr.bounds.size.y / 2f + m_texasHoldBtnSelctdSpr.bounds.size.y, 0f), Quaternion.identity);
		m_texasHoldBtn.GetComponent<ButtonHandler> ().SetBtn (m_texasHoldBtnSelctdSpr, true, ShowTexasHoldLobby, null, 0, 1f, string.Empty, null, null, default(Color), 20, 0f, 1f, null, 0f, 0f, 0f);
		m_texasHoldBtn.GetComponent<SpriteRenderer> ().color = invisCol;
		m_texasHoldBtn.GetComponent<SpriteRenderer> ().DOFade (1f, 0.5f);
		m_texasHoldBtn.GetComponent<ButtonHandler> ().DisableBtn ();

		// Placed one selected-tab width to the right on the same row, using the not-selected
		// sprite.
		m_omahaBtn = Instantiate (m_btnPrefab, new Vector3 (m_texasHoldBtn.transform.localPosition.x + m_texasHoldBtnSelctdSpr.bounds.size.x, m_texasHoldBtn.transform.localPosition.y, 0f), Quaternion.identity);
		m_omahaBtn.GetComponent<ButtonHandler> ().SetBtn (m_omahaBtnNotSelctdSpr, true, ShowOmahaLobby, null, 0, 1f, string.Empty, null, null, default(Color), 20, 0f, 1f, null, 0f, 0f, 0f);
		m_omahaBtn.GetComponent<SpriteRenderer> ().color = invisCol;
		m_omahaBtn.GetComponent<SpriteRenderer> ().DOFade (1f, 0.5f);

		// The switch to the Omaha tab happens only after both tab objects exist.
		if (Global.gameType == "omaha") {
			ShowOmahaLobby ();
		}

		// The login button's x is the character's x plus the character's full width minus a
		// quarter of the button width, bottom-aligned. The invite, more-in (with a 30-unit gap)
		// and tournament buttons each chain rightwards from the previous button's position.
		m_fbLoginBtn = Instantiate (m_btnPrefab, new Vector3 (m_lobbyCharacter.transform.localPosition.x + m_lobbyCharacterSpr.bounds.size.x - m_fbLoginBtnSpr.bounds.size.x / 4f, - (m_stageDimensions.y - m_fbLoginBtnSpr.bounds.size.y / 2f), 0f), Quaternion.identity);
		m_fbLoginBtn.GetComponent<ButtonHandler> ().SetBtn (m_fbLoginBtnSpr, true, FBLogin, null, 0, 1f, MsgSettings.GetInstance.GetMsgById ("8"), m_font, m_fontMat, Color.white, 16, -10f, 1f, null, 0f, 0f, -35f);
		m_fbLoginBtn.GetComponent<SpriteRenderer> ().color = invisCol;
		m_fbLoginBtn.GetComponent<SpriteRenderer> ().DOFade (1f, 0.5f);

		m_inviteFrndBtn = Instantiate (m_btnPrefab, new Vector3 (m_fbLoginBtn.transform.localPosition.x + m_fbLoginBtnSpr.bounds.size.x, m_fbLoginBtn.transform.localPosition.y, 0f), Quaternion.identity);
		m_inviteFrndBtn.GetComponent<ButtonHandler> ().SetBtn (m_inviteFrndBtnSpr, true, ShowInviteFrnds, null, 0, 1f, string.Empty, null, null, default(Color), 20, 0f, 1f, null, 0f, 0f, 0f);
		m_inviteFrndBtn.GetComponent<SpriteRenderer> ().color = invisCol;
		m_inviteFrndBtn.GetComponent<SpriteRenderer> ().DOFade (1f, 0.5f);

		m_moreInBtn = Instantiate (m_btnPrefab, new Vector3 (m_inviteFrndBtn.transform.localPosition.x + m_inviteFrndBtnSpr.bounds.size.x + 30f, m_inviteFrndBtn.transform.localPosition.y, 0f), Quaternion.identity);
		// Starts with a one-space label and disabled. The next line reads a TextMesh from child 0,
		// which the button prefab must supply.
		m_moreInBtn.GetComponent<ButtonHandler> ().SetBtn (m_moreInSpr, true, CollectDailyBonus, null, 0, 1f, " ", m_font, m_fontMat, Color.white, 16, -12f, 1f, null, 0f, 0f, -20f);
		m_moreInBtn.GetComponent<SpriteRenderer> ().color = invisCol;
		m_moreInBtn.GetComponent<SpriteRenderer> ().DOFade (1f, 0.5f);
		m_moreInBtn.GetComponent<ButtonHandler> ().DisableBtn ();
		(m_moreInBtn.transform.GetChild (0).GetComponent<TextMesh> ()).lineSpacing = .8f;

		m_tournamentBtn = Instantiate (m_btnPrefab, new Vector3 (m_moreInBtn.transform.localPosition.x + m_moreInSpr.bounds.size.x, m_moreInBtn.transform.localPosition.y, 0f), Quaternion.identity);
		// Labelled "Coming Soon" and desaturated, though EnterTournament is still wired as its
		// handler.
		m_tournamentBtn.GetComponent<ButtonHandler> ().SetBtn (m_tournamentBtnSpr, true, EnterTournament, null, 0, 1f, "Coming Soon", m_font, m_fontMat, Color.white, 18, 40f, 1f, null, 0f, 0f, 0f);
		m_tournamentBtn.GetComponent<SpriteRenderer> ().color = invisCol;
		m_tournamentBtn.GetComponent<SpriteRenderer> ().DOFade (1f, 0.5f);
		m_tournamentBtn.GetComponent<ButtonHandler> ().Desaturate ();

		// Message id "9" replaces the id "8" label only when a Facebook session is already active.
		if (FB.IsLoggedIn) {
			m_fbLoginBtn.GetComponent<ButtonHandler> ().UpdateTxt (MsgSettings.GetInstance.GetMsgById ("9"));
		}

		// Right edge at y 100. Unlike the other elements it gets no transparent colour or fade, so
		// it shows at once.
		m_spinWheelBtn = Instantiate (m_btnPrefab, new Vector3 (m_stageDimensions.x - m_spinWheelBtnSpr.bounds.size.x / 2f, 100f, 0f), Quaternion.identity);
		m_spinWheelBtn.GetComponent<ButtonHandler> ().SetBtn (m_spinWheelBtnSpr, false, ShowSpinWheel, null, 0, 1f, string.Empty, null, null, default(Color), 20, 0f, 1f, null, 0f, 0f, 0f);
		LogAnalytics (Global.ANALYTICS_ENTER_LOBBY, "data", "enter_lobby");
	}

	/// <summary>
	/// The URL is built before the bonus is added, so the server receives the pre-bonus balance.
	/// Example: with a balance of 1000 and a bonus of 500, the URL sends chpBl=1000 and the local
	/// balance becomes 1500. The button is disabled afterwards so it cannot be pressed twice.
	/// </summary>
	private void CollectDailyBonus ()
	{
		ShowLoadingPopup ();
		m_phpCallQueue.Add ("bonus");
		m_phpCallQueueParam.Add (Global.appUrl + "updateDailyBonus.php?chpBl=" + Global.chipBalance + "&uid=" + Global.userId);
		StartCoroutine ("UpdateDailyBonusToServer");
		Global.chipBalance += GameSettings.GetInstance.GetDailyBonus;
		// The next bonus time counts from the server's time, not the device clock, plus the
		// configured number of hours.
		Global.remainingTimeForLoginBonus = Global.serverTime.AddHours (GameSettings.GetInstance.GetNextDailyBonusTime);
		m_moreInBtn.GetComponent<ButtonHandler> ().DisableBtn ();
	}

	/// <summary>
	/// The two DOMove tweens run back to back: the second is delayed 0.6 s, the first tween's
	/// length. The logo goes to (200, -100), then over 0.7 s to the top-left slot that
	/// m_lobbyProfPic occupies. AddMenu, the stats, ads and the sale popup all wait for this 1.3 s
	/// path to finish.
	/// </summary>
	private void PlayLogoAnim ()
	{
		m_gameLogo.gameObject.SetActive (false);
		m_gameLogoBG.gameObject.SetActive (false);
		m_gameLogoLoader.gameObject.SetActive (false);

		// Inset 108.8 and 92.16 from the left and top edges; the logo's final tween target and its
		// replacement button use the same point.
		m_lobbyProfPic.transform.localPosition = new Vector3 (-(m_stageDimensions.x - 108.8f), m_stageDimensions.y - 92.16f, -1f);
		m_lobbyProfPic.gameObject.transform.GetChild (0).GetComponent<Image> ().sprite = Global.profPic;

		m_profileProfPic.transform.localPosition = new Vector3 (-350f, 30f, 0f);
		m_profileProfPic.gameObject.transform.GetChild (0).GetComponent<Image> ().sprite = Global.profPic;

		m_gameLogoAnim = Instantiate (m_animPrefab, Vector3.zero, Quaternion.identity);
		m_gameLogoAnim.GetComponent<SpriteSheetAnimHandler> ().SetAnim (m_gameLogoAnimCntrl, null, null, null, null, null, null, null, false, true);
		m_gameLogoAnim.transform.DOMove (new Vector3 (200f, -100f, 0f), .6f);
		m_gameLogoAnim.transform.DOMove (new Vector3 (-(m_stageDimensions.x - 108.8f), m_stageDimensions.y - 92.16f, 0f), .7f).SetDelay (.6f).OnComplete (() => {
			Destroy (m_gameLogoAnim);
			// The field is reused: the animated object is destroyed and replaced by a button at
			// the same spot, slightly in front at z -1 and scaled to 0.63, that opens the profile.
			m_gameLogoAnim = Instantiate (m_btnPrefab, new Vector3 (- (m_stageDimensions.x - 108.8f), m_stageDimensions.y - 92.16f, -1f), Quaternion.identity);
			m_gameLogoAnim.GetComponent<ButtonHandler> ().SetBtn (m_gameLogoSpr, false, ShowProfile, null, 0, 1f, string.Empty, null, null, default(Color), 20, 0f, 1f, null, 0f, 0f, 0f);
			m_gameLogoAnim.transform.localScale = new Vector3 (0.63f, 0.63f, 1f);
			m_gameLogoAnim.GetComponent<SpriteRenderer> ().sortingOrder = 0;
			m_lobbyProfPic.gameObject.SetActive (true);
			AddMenu ();
			ShowPlayerStatsLobby ();
			m_canShowAd = true;
			ShowSpecialSalePopup ();
		});
	}

	/// <summary>
	/// Picks the room with the largest minimum buy-in that the balance, rounded down to that room's
	/// minimum bet, still covers. The strict &lt; keeps the lower index on ties. Example: with a
	/// balance of 2550, a room with a 2000 buy-in and 100 bet passes (2500 ≥ 2000), while a 5000
	/// buy-in fails.
	/// </summary>
	private void PlayNow ()
	{
		long totalChips = Global.chipBalance;
		long maxMinBuyIn = 0;
		int foundRoomIndx = -1;

		for (int i = 0; i < GameSettings.GetInstance.TotalRooms; i++) {
			// Locked rooms are skipped unless their name is in the user's unlocked list.
			if (GameSettings.GetInstance.GetIsRoomLockedById (i) == 1 && Global.userUnlockedRooms.IndexOf (GameSettings.GetInstance.GetRoomNameById (i)) == -1)
				continue;
			totalChips = Global.chipBalance;
			if (totalChips >= GameSettings.GetInstance.GetMinBuyInForRoom (i)) {
				// Rounds down to a whole multiple of the minimum bet, so each room's minimum bet
				// must be non-zero for % to work.
				totalChips -= totalChips % GameSettings.GetInstance.GetMinBetForRoom (i);
				if (totalChips >= GameSettings.GetInstance.GetMinBuyInForRoom (i) && maxMinBuyIn < GameSettings.GetInstance.GetMinBuyInForRoom (i)) {
					maxMinBuyIn = GameSettings.GetInstance.GetMinBuyInForRoom (i);
					foundRoomIndx = i;
				}
			}
		}

		// If no room qualifies, the store opens instead of joining.
		if (foundRoomIndx == -1) {
			ShowStore ();
		} else {
			Global.canMakeRoomJoin = true;
			Global.currentRoomIndx = foundRoomIndx;
			LogAnalytics (Global.ANALYTICS_PLAY_NOW, "data", "play_now");
			// The balance is taken afresh: the loop left it trimmed by the last room it looked at.
			totalChips = Global.chipBalance;
			// The join amount is the whole-bet part of the balance, for example 2550 with a 100
			// bet gives 2500.
			totalChips -= totalChips % GameSettings.GetInstance.GetMinBetForRoom (foundRoomIndx);
			MakeSFSJoinRoomReq (totalChips);
		}
	}

	/// <summary>
	/// Builds three lists indexed by room number. The chip-unlock and purchase lists get null
	/// entries for rooms without those buttons, so index i always means room i. UpdateUnlockRoom
	/// relies on this when indexing by id.
	/// </summary>
	private void AddMenu ()
	{
		m_roomIcons = new List<GameObject> ();
		m_lockedRoomChipsBtn = new List<GameObject> ();
		m_lockedRoomPurchaseBtn = new List<GameObject> ();
		for (int i = 0; i < m_roomIconsSpr.Count; i++) {
			m_roomIcons.Add (Instantiate (m_btnPrefab, new Vector3 (15f, 5f, 0f), Quaternion.identity));
			// A locked icon gets only its locked sprite and no SetBtn, so tapping it opens no
			// buy-in popup.
			if (GameSettings.GetInstance.GetIsRoomLockedById (i) == 1 && Global.userUnlockedRooms.IndexOf (GameSettings.GetInstance.GetRoomNameById (i)) == -1) {				// locked
				m_roomIcons [i].GetComponent<SpriteRenderer> ().sprite = m_lockedRoomIconsSpr [i];
				if (m_lockedRoomChipsBtnSpr [i] != null) {
					// The positions are world coordinates set before parenting. Assigning
					// transform.parent keeps the world position, and the button then hides along
					// with its icon.
					m_lockedRoomChipsBtn.Add (Instantiate (m_btnPrefab, new Vector3 (-72f, -120f, -1f), Quaternion.identity));
					m_lockedRoomChipsBtn [i].transform.parent = m_roomIcons [i].transform;
					// The int callback receives i, so each unlock button reports its own room id.
					m_lockedRoomChipsBtn [i].GetComponent<ButtonHandler> ().SetBtn (m_lockedRoomChipsBtnSpr [i], true, null, UnlockRoomWithChips, i, 1f, string.Empty, null, null, default(Color), 20, 0f, 1f, null, 0f, 0f, 0f);
					
					m_lockedRoomPurchaseBtn.Add (Instantiate (m_btnPrefab, new Vector3 (83f, -120f, -1f), Quaternion.identity));
					m_lockedRoomPurchaseBtn [i].transform.parent = m_roomIcons [i].transform;
					m_lockedRoomPurchaseBtn [i].GetComponent<ButtonHandler> ().SetBtn (m_lockedRoomPurchaseBtnSpr [i], true, null, UnlockRoomWithPurchase, i, 1f, string.Empty, null, null, default(Color), 20, 0f, 1f, null, 0f, 0f, 0f);
				} else {
					m_lockedRoomChipsBtn.Add (null);
					m_lockedRoomPurchaseBtn.Add (null);
				}
			} else {
				m_roomIcons [i].GetComponent<ButtonHandler> ().SetBtn (m_roomIconsSpr [i], false, ShowBuyInPopup, null, 0, 1f, string.Empty, null, null, default(Color), 20, 0f, 1f, null, 0f, 0f, 0f);	// unlocked
				m_lockedRoomChipsBtn.Add (null);
				m_lockedRoomPurchaseBtn.Add (null);
			}

			// Only the current room's icon stays active; the others are deactivated.
			if (i != Global.currentRoomIndx) {
				m_roomIcons [i].SetActive (false);
			}
		}

		Color invisCol = new Color (1f, 1f, 1f, 0f);
		m_prevBtn = Instantiate (m_btnPrefab, new Vector3 (-240f, 15f, 0f), Quaternion.identity);
		m_prevBtn.GetComponent<ButtonHandler> ().SetBtn (m_prevBtnSpr, true, ShowPrevRoom, null, 0, 1f, string.Empty, null, null, default(Color), 20, 0f, 1f, null, 0f, 0f, 0f);
		m_prevBtn.GetComponent<SpriteRenderer> ().color = invisCol;
		m_prevBtn.GetComponent<SpriteRenderer> ().DOFade (1f, 0.5f);

		m_nxtBtn = Instantiate (m_btnPrefab, new Vector3 (270f, 15f, 0f), Quaternion.identity);
		m_nxtBtn.GetComponent<ButtonHandler> ().SetBtn (m_nxtBtnSpr, true, ShowNxtRoom, null, 0, 1f, string.Empty, null, null, default(Color), 20, 0f, 1f, null, 0f, 0f, 0f);
		m_nxtBtn.GetComponent<SpriteRenderer> ().color = invisCol;
		m_nxtBtn.GetComponent<SpriteRenderer> ().DOFade (1f, 0.5f);

		// The spin wheel is flagged as showable only while no wheel object exists.
		if (m_spinWheel == null) {
			Global.canShowSpinWheel = true;
		}
	}

	/// <summary>
	/// The balance is checked locally first; if it is too low, the store opens and nothing is
	/// queued. The room name is URL-escaped before it goes into the query.
	/// </summary>
	private void UnlockRoomWithChips (int id)
	{
		if (Global.chipBalance < GameSettings.GetInstance.GetLockedRoomChipsById (id)) {
			ShowStore ();
			return;
		}

		ShowLoadingPopup ();

		m_phpCallQueue.Add ("unlockRoom");
		m_phpCallQueueParam.Add (Global.appUrl + "updateUnlockRoom.php?uid=" + Global.userId + "&roomName=" + WWW.EscapeURL (GameSettings.GetInstance.GetRoomNameById (id)));
		StartCoroutine (UpdateUnlockRoom (id));
	}

	/// <summary>
	/// The coroutine waits until its tag heads the shared queue, so calls queued earlier, such as
	/// the bonus, are sent first.
	/// </summary>
	private IEnumerator UpdateUnlockRoom (int id)
	{
		while (m_phpCallQueue [0] != "unlockRoom") {
			yield return null;
		}
		// Sends the URL paired with the front tag and waits for the response.
		WWW server = new WWW (m_phpCallQueueParam [0]);
		yield return server;
		
		// The front pair is removed only after the response arrives. The loading popup is hidden
		// only when no other queued call remains.
		m_phpCallQueue.RemoveAt (0);
		m_phpCallQueueParam.RemoveAt (0);
		if (m_phpCallQueue.Count == 0) {
			if (m_loadingPopup.activeSelf) {
				HideLoadingPopup ();
			}
		}

		// The call counts as failed if the response is empty or contains "Error" anywhere. In that
		// case no chips are deducted.
		if (server.text.IndexOf ("Error") > -1 || server.text == string.Empty) {
			ShowInfoPopup (MsgSettings.GetInstance.GetMsgById ("73"), CloseInfoPopup, MsgSettings.GetInstance.GetMsgById ("52"), true, null);
			LogAnalytics (Global.ANALYTICS_UNLOCK_ROOM_ERROR, "room", GameSettings.GetInstance.GetRoomNameById (id) + "_Chips");
		} else {
			// On success the cost is deducted and the room recorded locally. The icon becomes a
			// buy-in button, and both unlock buttons are destroyed with their slots set to null,
			// which keeps indices aligned.
			Global.chipBalance -= GameSettings.GetInstance.GetLockedRoomChipsById (id);
			string roomName = GameSettings.GetInstance.GetRoomNameById (id);
			Global.userUnlockedRooms.Add (roomName);
			m_roomIcons [id].GetComponent<ButtonHandler> ().SetBtn (m_roomIconsSpr [id], false, ShowBuyInPopup, null, 0, 1f, string.Empty, null, null, default(Color), 20, 0f, 1f, null, 0f, 0f, 0f);
			Destroy (m_lockedRoomChipsBtn [id]);
			m_lockedRoomChipsBtn [id] = null;
			Destroy (m_lockedRoomPurchaseBtn [id]);
			m_lockedRoomPurchaseBtn [id] = null;
			// Message "72" has %r% replaced by the room name.
			ShowInfoPopup (MsgSettings.GetInstance.GetMsgById ("72").Replace ("%r%", roomName), CloseInfoPopup, MsgSettings.GetInstance.GetMsgById ("52"), true, null);
			LogAnalytics (Global.ANALYTICS_UNLOCK_ROOM, "room", roomName + "_Chips");
		}

		StopCoroutine ("UpdateUnlockRoom");
		server.Dispose ();
	}

	/// <summary>
	/// The room name is kept in a field before the purchase starts, since BuyRoomUnlock receives
	/// only the id. No PHP queue entry is made on this path.
	/// </summary>
	private void UnlockRoomWithPurchase (int id)
	{
		ShowLoadingPopup ();
		m_roomUnlockName = GameSettings.GetInstance.GetRoomNameById (id);
		PurchaseHandler.GetInstance.BuyRoomUnlock (id);
	}
}
