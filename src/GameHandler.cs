/*
 * Boots the game client and runs its lobby-level plumbing. Start reads saved preferences, creates
 * the shared lists, hooks ad and animation events and loads two XML settings sets; WaitForSettings
 * then starts LoadInit by name. LoadInit signs the player in over HTTP and parses the reply into
 * Global. It waits for SFSHandler to initialize, downloads the lobby background, room icons and
 * several asset bundles while advancing the logo loader bar, and then builds the lobby. Popups
 * share one counter, m_popupOpenCnt, and one queue, m_popupQueue: a Show method that finds a popup
 * already open queues itself, and Update replays one queued entry per frame once the counter is
 * zero and the loading popup is hidden. Update also advances the local server clock, refreshes the
 * daily-bonus countdown and chip label, opens the spin wheel in the lobby and applies level-ups.
 */
using UnityEngine;
using System.Collections;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Logging;
using Sfs2X.Requests;
using Sfs2X.Util;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;
using GAF.Core;
using UnityEngine.Advertisements;
using GameDevWare.Serialization;
using UnityEngine.SocialPlatforms;
using Facebook.Unity;
using UnityEngine.EventSystems;
using GAF.Scripts.CustomEvents;
using GAF.Object;
using GAF.Core.Base.Objects;
using GoogleMobileAds.Api;
using ChartboostSDK;
using Purchasing;
using UnityEngine.Purchasing;

#pragma warning disable 0219

public partial class GameHandler : MonoBehaviour
{
	#region Fields
	// Scene references set in the inspector.
	public GameObject m_animPrefab;
	public GameObject m_avatarPopupPrefab;
	public Image m_betBarNavSpr;
	public Image m_betBarSpr;
	public GameObject[] m_betChipsAnim;
	public Slider m_betSlider;
	public GameObject m_btnPrefab;
	public Image m_buyInBarBGSpr;
	public Image m_buyInBarFillSpr;
	public Image m_buyInNavSpr;
	public GameObject m_buyInPopupPrefab;
	public Slider m_buyInSlider;
	public GameObject m_cardPrefab;
	public Image m_chat;
	public GameObject m_chatIndicator;
	public InputField m_chatInputTxtField;
	public ScrollRect m_chatScroll;
	public GameObject m_chatTextPrefab;
	public AudioClip m_chipsToPotSnd;
	public Font m_font;
	public Material m_fontMat;
	public Image m_gameLogo;
	public RuntimeAnimatorController m_gameLogoAnimCntrl;
	public Image m_gameLogoBG;
	public Image m_gameLogoLoader;
	public Sprite m_gameLogoSpr;
	public GameObject m_helpPopupPrefab;
	public GameObject m_levelUpAnim;
	public GameObject m_loadingPopup;
	public Image m_lobbyProfPic;
	public RuntimeAnimatorController m_loseAnimCntrl;
	public GameObject m_playerPrefab;
	public GameObject m_profilePopupPrefab;
	public Image m_profileProfPic;
	public GameObject m_specialSalePopupPrefab;
	public GameObject m_spinWheelPrefab;
	public GameObject m_storePopupPrefab;
	public GameObject m_transitionPatch1;
	public GameObject m_transitionPatch2;
	public GameObject m_uiElementPrefab;
	public GameObject m_vfx;
	public RuntimeAnimatorController m_winAnimCntrl;
	public AudioClip m_winSnd;
	public GameObject m_infoPopupPrefab;
	public GameObject m_quitPopupPrefab;

	// Lists, queues and sizes created in Start.
	private List<Sprite> m_lockedRoomChipsBtnSpr;
	/// <summary>
	/// LoadInit adds exactly one entry per room to this list, to m_roomIconsSpr and to the two
	/// locked-button lists, with null where a room has no such art. A room id can therefore index
	/// all four lists alike, and adding to one list without the others would shift every later
	/// room.
	/// </summary>
	private List<Sprite> m_lockedRoomIconsSpr;
	private List<Sprite> m_lockedRoomPurchaseBtnSpr;
	private ShowOptions m_options;
	private List<string> m_phpCallQueue;
	private List<string> m_phpCallQueueParam;
	/// <summary>
	/// Holds one slot per seat index. Start fills it with seven nulls, so seat lookups by index
	/// work before any player arrives.
	/// </summary>
	private List<GameObject> m_playersInRoom;
	/// <summary>
	/// Holds deferred Show calls in the order they were refused. Update removes and runs the head
	/// only when no counted popup is open and the loading popup is hidden.
	/// </summary>
	private List<Action> m_popupQueue;
	private List<Sprite> m_roomIconsSpr;
	private Vector3 m_stageDimensions;

	// Session state.
	private bool m_canShowAd;
	private bool m_canShowRoomUnlockInfoPopup;
	private bool m_canStartGame;
	private InterstitialAd m_gad;
	private string m_gameCards;
	private int m_gameEndWinAnimCnt;
	private bool m_isInLobby;
	/// <summary>
	/// Counts counted popups that are currently open. Every Show that opens one increments it and
	/// its matching Close decrements it, so an unpaired increment would block the popup queue for
	/// good.
	/// </summary>
	private int m_popupOpenCnt;
	private bool m_potChipsSndPlayed;
	private long m_potValue;
	/// <summary>
	/// Start sets this to -1, meaning no preset avatar. Otherwise it is an index into
	/// m_guestProfPics taken from the sign-in reply.
	/// </summary>
	private int m_profPicId;
	private long m_raiseChips;
	private string m_roomUnlockName;
	public int m_specialSaleBtnId;
	/// <summary>
	/// The special-sale reply sizes this array, with one position per buy button, in the same order
	/// as m_specialSaleBuyBtnSpr.
	/// </summary>
	private Vector3[] m_specialSaleBuyBtnPos;
	private Vector3 m_specialSaleCloseBtnPos;
	private string[] m_specialSaleProductId;
	private string[] m_specialSaleRwds;
	public int m_storeBtnId;
	/// <summary>
	/// Taken from field 14 of the sign-in reply, split on "-".
	/// </summary>
	private string[] m_storeRwds;

	// Objects created at run time.
	private GameObject m_avatarPopup;
	private GameObject m_bet;
	private GameObject m_bigBlind;
	private GameObject m_buyInPopup;
	private GameObject m_callBtn;
	private List<GameObject> m_cards;
	private GameObject m_chatBtn;
	private List<GameObject> m_chatTexts;
	private GameObject m_checkBtn;
	private GameObject m_chips;
	private GameObject m_dealer;
	private GameObject m_fbLoginBtn;
	private GameObject m_foldBtn;
	private GameObject m_gameLogoAnim;
	private GameObject m_gameWinningHand;
	private GameObject m_gsBGBottomPatch;
	private GameObject m_gsBtnsBottomPatch;
	private GameObject m_gsTable;
	private GameObject m_helpBtn;
	private GameObject m_helpHand;
	private GameObject m_helpMeterBarBG;
	private GameObject m_helpMeterBarFG;
	private GameObject m_helpMeterBtn;
	private GameObject m_helpPopup;
	private GameObject m_homeBtn;
	private GameObject m_inviteFrndBtn;
	private GameObject m_levelUpRwdTxt;
	private GameObject m_levelUpTxt;
	private GameObject m_lobbyCharacter;
	private GameObject m_lobbyLevelBar;
	private GameObject m_lobbyLevelTxt;
	private GameObject m_lobbyPlayerStatsBG;
	private GameObject m_lobbyTable;
	private GameObject m_lobbyTopBar;
	private List<GameObject> m_lockedRoomChipsBtn;
	private List<GameObject> m_lockedRoomPurchaseBtn;
	private GameObject m_loseAnim;
	private GameObject m_moreInBtn;
	private GameObject m_musicBtn;
	private GameObject m_nxtBtn;
	private GameObject m_omahaBtn;
	private GameObject m_playNowBtn;
	private GameObject m_potChips;
	private GameObject m_prevBtn;
	private GameObject m_profilePopup;
	private GameObject m_raiseBtn;
	private List<GameObject> m_roomIcons;
	private GameObject m_settingsBtn;
	private GameObject m_smallBlind;
	private GameObject m_soundBtn;
	private GameObject m_specialSaleBtn;
	private GameObject m_specialSaleChipAnim;
	private GameObject m_specialSalePopup;
	private GameObject m_spinWheel;
	private GameObject m_spinWheelBtn;
	private GameObject m_storeBtn;
	private GameObject m_storePopup;
	private GameObject m_texasHoldBtn;
	private GameObject m_tournamentBtn;
	private GameObject m_winAnim;
	private GameObject m_infoPopup;
	/// <summary>
	/// Remembers the canClear flag of the info popup that is open now, so that CloseInfoPopup knows
	/// whether it must still call Kill.
	/// </summary>
	private bool m_infoPopupCanClear;
	private GameObject m_quitPopup;

	// Art loaded from bundles and downloads; a null popup sprite means its bundle is not loaded yet.
	private Sprite m_avatarPopupCloseBtnSpr;
	private Sprite m_avatarPopupPicBorderSpr;
	private Sprite m_avatarPopupSpr;
	private Sprite m_betSpr;
	private Sprite[] m_bgSpr;
	private Sprite m_bigBlindSpr;
	private Sprite m_buyInBGSpr;
	private Sprite m_buyInCloseBtnSpr;
	private Sprite m_buyInMinusBtnSpr;
	private Sprite m_buyInPlayBtnSpr;
	private Sprite m_buyInPlusBtnSpr;
	private Sprite m_callBtnDisSpr;
	private Sprite m_callBtnSpr;
	private Sprite m_cardBackSpr;
	private Sprite m_cardClubSpr;
	private Sprite m_cardClubSprOmaha;
	private Sprite m_cardDiamondSpr;
	private Sprite m_cardDiamondSprOmaha;
	private Sprite m_cardHeartSpr;
	private Sprite m_cardHeartSprOmaha;
	private Sprite m_cardSpadeSpr;
	private Sprite m_cardSpadeSprOmaha;
	private Sprite m_chatBtnDisabledSpr;
	private Sprite m_chatBtnSpr;
	private Sprite m_chatSpr;
	private Sprite m_checkBtnDisSpr;
	private Sprite m_checkBtnSpr;
	private Sprite m_chipBalSpr;
	private Sprite m_dayIndDoneSpr;
	private Sprite m_dayIndSpr;
	private Sprite m_dealerSpr;
	private Sprite m_editAvatarBtnSpr;
	private Sprite m_fbLoginBtnSpr;
	private Sprite m_foldBtnDisSpr;
	private Sprite m_foldBtnSpr;
	private Sprite m_giftSpr;
	private Sprite m_gsBGBottomPatchSpr;
	private Sprite m_gsBtnsBottomPatchDisSpr;
	private Sprite m_gsBtnsBottomPatchSpr;
	/// <summary>
	/// Holds every avatar-bundle asset from index 4 onwards. m_profPicId selects one of them.
	/// </summary>
	private Sprite[] m_guestProfPics;
	private Sprite m_helpBtnSpr;
	private Sprite m_helpMeterBarBGSpr;
	private Sprite m_helpMeterBarFGSpr;
	private Sprite m_helpMeterBtnBGSpr;
	private Sprite m_helpMeterBtnSpr;
	private Sprite m_helpMeterInfoCloseBtnSpr;
	private Sprite m_helpMeterInfoSpr;
	private Sprite m_helpMeterOffBtnSpr;
	private Sprite m_helpMeterOnBtnSpr;
	private Sprite m_helpPopupCloseBtnSpr;
	private Sprite m_helpPopupSpr;
	private Sprite m_homeBtnSpr;
	private Sprite m_inviteFrndBtnSpr;
	private Sprite m_lobbyCharacterSpr;
	private Sprite m_lobbyLevelBarSpr;
	private Sprite m_lobbyPlayerStatsBGSpr;
	private Sprite m_lobbyTableSpr;
	private Sprite m_lobbyTopBarSpr;
	private Sprite[] m_loseAnimSpr;
	private Sprite m_moreInSpr;
	private Sprite m_musicBtnDisSpr;
	private Sprite m_musicBtnSpr;
	private Sprite m_nxtBtnSpr;
	private Sprite m_omahaBtnNotSelctdSpr;
	private Sprite m_omahaBtnSelctdSpr;
	private Sprite m_otherPlayerSlotBgSpr;
	private Sprite m_otherPlayerSlotBgSprOmaha;
	private Sprite m_otherPlayerSlotSpr;
	private Sprite m_otherPlayerSlotSprOmaha;
	private Sprite m_playerSlotBgSpr;
	private Sprite m_playerSlotBgSprOmaha;
	private Sprite m_playerSlotSpr;
	private Sprite m_playerSlotSprOmaha;
	private Sprite m_playNowBtnSpr;
	private Sprite m_potChipsSpr;
	private Sprite m_prevBtnSpr;
	private Sprite m_profilePopupCloseBtnSpr;
	private Sprite m_profilePopupLevelBarBGSpr;
	private Sprite m_profilePopupLevelBarFGSpr;
	private Sprite m_profilePopupSpr;
	private Sprite m_profileTitleBtnDisSpr;
	private Sprite m_profileTitleBtnSpr;
	private Sprite m_raiseBtnDisSpr;
	private Sprite m_raiseBtnSpr;
	/// <summary>
	/// Has ten slots filled from the spin bundle in a fixed order that is not the bundle's own
	/// order.
	/// </summary>
	private Sprite[] m_rwdTxts;
	private Sprite m_settingsBtnSpr;
	private Sprite m_smallBlindSpr;
	private Sprite m_soundBtnDisSpr;
	private Sprite m_soundBtnSpr;
	private Sprite m_specialSaleBtnSpr;
	/// <summary>
	/// Holds the special-sale bundle's assets from index 3 onwards, one per buy button.
	/// </summary>
	private Sprite[] m_specialSaleBuyBtnSpr;
	private Sprite[] m_specialSaleChipAnimSpr;
	private Sprite m_specialSaleCloseBtnSpr;
	private Sprite m_specialSaleSpr;
	private Sprite m_spinBtnSpr;
	private Sprite m_spinCounterSpr;
	private Sprite m_spinWheelBtnSpr;
	private Sprite m_spinWheelCrossBtnSpr;
	private Sprite m_spinWheelSpr;
	private Sprite m_storeBtnSpr;
	private Sprite m_storePopupBuyBtnSpr;
	private Sprite m_storePopupCloseBtnSpr;
	private Sprite m_storePopupSpr;
	private Sprite m_supportBtnSpr;
	private Sprite m_supportTitleBtnDisSpr;
	private Sprite m_supportTitleBtnSpr;
	private Sprite[] m_tableSpr;
	private Sprite m_texasHoldBtnNotSelctdSpr;
	private Sprite m_texasHoldBtnSelctdSpr;
	private Sprite m_timerSpr;
	private Sprite m_tournamentBtnSpr;
	private Sprite m_wheelPinSpr;
	private Sprite m_wheelSpr;
	private Sprite[] m_winAnimSpr;
	#endregion

	/// <summary>
	/// The sign-in reply's 21 comma-separated fields. A name holding commas spans several fields, so
	/// the 19 fields after it are counted from the end.
	/// </summary>
	private static string[] SplitInitData(string reply)
	{
		// A comma inside the name makes Split return more than 21 pieces. Example: with 22 pieces,
		// field 1 joins pieces 1 and 2 (count 22 - 20 = 2), and the 19 pieces from index 3 (22 -
		// 19) fill fields 2 to 20.
		string[] data = reply.Split(char.Parse(","));
		// A reply of 21 pieces or fewer is returned exactly as split.
		if (data.Length > 21)
		{
			string[] fields = new string[21];
			fields[0] = data[0];
			// Join puts back the commas that Split removed, so the name comes out as it was sent.
			fields[1] = string.Join(",", data, 1, data.Length - 20);
			Array.Copy(data, data.Length - 19, fields, 2, 19);
			data = fields;
		}
		return data;
	}

	/// <summary>
	/// Runs once per launch, started by name from WaitForSettings. It stops early and leaves the
	/// loader bar where it was if the sign-in reply is empty or contains "Error". Each later step
	/// yields until its download finishes, so the lobby is only created after every bundle below
	/// has been read.
	/// </summary>
	IEnumerator LoadInit()
	{
		// The Facebook access token is sent only when one exists; otherwise the actk parameter is
		// empty. Name and e-mail are URL-escaped because they are free text.
		string callData = Global.appUrl + "getInitData.php?uid=" + Global.userId + "&dev_id=" + Global.deviceId + "&un=" + WWW.EscapeURL(Global.playerName) + "&ue=" + WWW.EscapeURL(Global.playerEmail) + "&actk=" + ((AccessToken.CurrentAccessToken != null) ? AccessToken.CurrentAccessToken.TokenString : string.Empty) + "&ptfm=" + Global.platform + "&mac_id=" + Global.macId;
		WWW userData = new WWW(callData);
		yield return userData;

		// The reply counts as valid only when it is non-empty and nowhere contains "Error".
		if (userData != null && userData.text != string.Empty && userData.text.IndexOf ("Error") == -1)
		{
			string[] data = SplitInitData(userData.text);
			Global.userId = data[0];
			// Names longer than 10 characters are shortened. "John Smithson" (13) has its first
			// space at index 4, so it becomes "John". "Christopher Lee" has its first space at 11,
			// which is not below 10, so it is cut to "Christophe".
			if(data[1].Length > 10)
			{
				string name = data[1].Trim();
				if(name != string.Empty){
					if(name.IndexOf(" ") > 0 && name.IndexOf(" ") < 10){
						name = name.Substring(0, name.IndexOf(" "));
					}else if(name.Length > 10){
						name = name.Substring(0, 10);
					}
					data[1] = name;
				}
			}
			// A negative user id is appended to the name, so name "Abc" with id "-42" becomes
			// "Abc-42"; a positive id adds nothing.
			Global.playerName = data[1] + (long.Parse(Global.userId) < 0 ? Global.userId : string.Empty);
			Global.chipBalance = long.Parse(data[2]);
			Global.level = int.Parse(data[4]);
			Global.xp = int.Parse(data[3]);
			Global.remainingTimeForLoginBonus = DateTime.Parse(data[5]);
			Global.serverTime = DateTime.Parse(data[6]);
			// Field 7 holds a picture URL. An empty value or the literal '' means there is no
			// downloaded picture.
			if(data[7] != string.Empty && data[7] != "''"){
				WWW profPicUrl = new WWW(data[7]);
				yield return profPicUrl;
				Texture2D profPicTexture = profPicUrl.texture;
				Global.profPic = Sprite.Create(profPicTexture,new Rect(0.0f,0.0f,profPicTexture.width,profPicTexture.height), new Vector2(0.5f,0.5f), 1.0f);
				profPicUrl.Dispose();
			}
			Global.assetBundleVersion = int.Parse(data[8]);
			Global.totalHands = int.Parse(data[9]);
			Global.totalWins = int.Parse(data[10]);
			Global.bestHand = int.Parse(data[11]);
			Global.bestBet = long.Parse(data[12]);
			Global.bestWin = long.Parse(data[13]);
			m_storeRwds = data[14].Split(char.Parse("-"));
			// Only a non-negative value replaces the -1 that Start set. The guest avatar chosen
			// later then overrides any picture downloaded above.
			if(int.Parse(data[15]) > -1){
				m_profPicId = int.Parse(data[15]);			
			}
			// Field 16 lists unlocked rooms joined by "-". The names are appended to
			// Global.userUnlockedRooms, whose last entry ShowSpecialSalePopup names.
			if(data[16] != string.Empty && data[16] != null){
				string[] unlockedRms = data[16].Split(char.Parse("-"));
				for(int i = 0; i < unlockedRms.Length; i++){
					Global.userUnlockedRooms.Add(unlockedRms[i]);
				}
			}
			Global.spinRem = int.Parse(data[17]);
			Global.spinCollectedDays = int.Parse(data[18]);
			Global.spinMissedDays = int.Parse(data[19]);
			Global.remainingTimeForSpinBonus = DateTime.Parse(data[20]);
		}
		else
		{
			userData.Dispose();
			// StopCoroutine by name matches the StartCoroutine("LoadInit") in WaitForSettings. The
			// yield break that follows ends this run either way.
			StopCoroutine("LoadInit");
			yield break;
		}

		userData.Dispose();
		m_gameLogoLoader.fillAmount = 0.3f;

		SFSHandler.GetInstance.Init();

		// Polls once per frame until the socket handler reports that its init is done. The loader
		// stays at 0.3 until then.
		while (!SFSHandler.GetInstance.IsInitDone)
		{
			yield return null;	
		}

		m_gameLogoLoader.fillAmount = 0.4f;

		// bg
		WWW lobbyBG = new WWW(Global.assetsUrl + "LobbyBG.jpg?v=" + Global.assetBundleVersion);
		yield return lobbyBG;
		Texture2D textr = lobbyBG.texture;
		Sprite spr = Sprite.Create(textr,new Rect(0.0f,0.0f,textr.width,textr.height), new Vector2(0.5f,0.5f), 1.0f);
		lobbyBG.Dispose();

		m_gameLogoLoader.fillAmount = 0.6f;

		// lobby
		WWW lobby = WWW.LoadFromCacheOrDownload (Global.assetBundlesUrl + "lobby", Global.assetBundleVersion);
		yield return lobby;
		AssetBundle lobbyAssetBundle = lobby.assetBundle;
		object[] lobbyAssets = lobbyAssetBundle.LoadAllAssets();
		lobbyAssetBundle.Unload(false);
		lobby.Dispose();

		m_gameLogoLoader.fillAmount = 0.7f;

		// The indices follow the order in which LoadAllAssets returns the bundle's contents. Index
		// 0 and index 23 are not read here, and reordering the bundle breaks these casts.
		m_texasHoldBtnSelctdSpr = (Sprite)lobbyAssets[1];
		m_texasHoldBtnNotSelctdSpr = (Sprite)lobbyAssets[2];
		m_omahaBtnNotSelctdSpr = (Sprite)lobbyAssets[3];
		m_omahaBtnSelctdSpr = (Sprite)lobbyAssets[4];
		m_chipBalSpr = (Sprite)lobbyAssets[5];
		m_helpBtnSpr = (Sprite)lobbyAssets[6];
		m_storeBtnSpr = (Sprite)lobbyAssets[7];
		m_settingsBtnSpr = (Sprite)lobbyAssets[8];
		m_musicBtnSpr = (Sprite)lobbyAssets[9];
		m_soundBtnSpr = (Sprite)lobbyAssets[10];
		m_homeBtnSpr = (Sprite)lobbyAssets[11];
		m_nxtBtnSpr = (Sprite)lobbyAssets[12];
		m_prevBtnSpr = (Sprite)lobbyAssets[13];
		m_specialSaleBtnSpr = (Sprite)lobbyAssets[14];
		m_tournamentBtnSpr = (Sprite)lobbyAssets[15];
		m_lobbyTopBarSpr = (Sprite)lobbyAssets[16];
		m_lobbyTableSpr = (Sprite)lobbyAssets[17];
		m_musicBtnDisSpr = (Sprite)lobbyAssets[18];
		m_lobbyCharacterSpr = (Sprite)lobbyAssets[19];
		m_fbLoginBtnSpr = (Sprite)lobbyAssets[20];
		m_inviteFrndBtnSpr = (Sprite)lobbyAssets[21];
		m_moreInSpr = (Sprite)lobbyAssets[22];
		m_soundBtnDisSpr = (Sprite)lobbyAssets[24];
		m_lobbyPlayerStatsBGSpr = (Sprite)lobbyAssets[25];
		m_lobbyLevelBarSpr = (Sprite)lobbyAssets[26];
		m_playNowBtnSpr = (Sprite)lobbyAssets[27];

		// For each room the open icon is always fetched. A locked room (flag 1) also gets its
		// locked icon, and, when a chips-button URL is set, both its chips and purchase buttons.
		// Every other case adds null so that the lists stay aligned.
		for(int i = 0; i < GameSettings.GetInstance.TotalRooms; i++){
			WWW roomIcon = new WWW(Global.assetsUrl + GameSettings.GetInstance.GetRoomIconUrlById(i) + "?v=" + Global.assetBundleVersion);
			yield return roomIcon;
			Texture2D texture = roomIcon.texture;
			Sprite rmIcn = Sprite.Create(texture,new Rect(0.0f, 0.0f,texture.width,texture.height), new Vector2(0.5f,0.5f), 1.0f);
			m_roomIconsSpr.Add (rmIcn);
			// Before reusing the variable, the previous WWW is disposed, so each request is freed
			// before the next one starts.
			if(GameSettings.GetInstance.GetIsRoomLockedById(i) == 1){
				roomIcon.Dispose();
				roomIcon = new WWW(Global.assetsUrl + GameSettings.GetInstance.GetLockedRoomIconUrlById(i) + "?v=" + Global.assetBundleVersion);
				yield return roomIcon;
				texture = roomIcon.texture;
				rmIcn = Sprite.Create(texture,new Rect(0.0f, 0.0f,texture.width,texture.height), new Vector2(0.5f,0.5f), 1.0f);
				m_lockedRoomIconsSpr.Add (rmIcn);
				if(GameSettings.GetInstance.GetLockedRoomChipsBtnUrlById(i) != string.Empty){
					roomIcon.Dispose();
					roomIcon = new WWW(Global.assetsUrl + GameSettings.GetInstance.GetLockedRoomChipsBtnUrlById(i) + "?v=" + Global.assetBundleVersion);
					yield return roomIcon;
					texture = roomIcon.texture;
					rmIcn = Sprite.Create(texture,new Rect(0.0f, 0.0f,texture.width,texture.height), new Vector2(0.5f,0.5f), 1.0f);
					m_lockedRoomChipsBtnSpr.Add (rmIcn);
					roomIcon.Dispose();
					roomIcon = new WWW(Global.assetsUrl + GameSettings.GetInstance.GetLockedRoomPurchaseBtnUrlById(i) + "?v=" + Global.assetBundleVersion);
					yield return roomIcon;
					texture = roomIcon.texture;
					rmIcn = Sprite.Create(texture,new Rect(0.0f, 0.0f,texture.width,texture.height), new Vector2(0.5f,0.5f), 1.0f);
					m_lockedRoomPurchaseBtnSpr.Add (rmIcn);
				}else{
					m_lockedRoomChipsBtnSpr.Add (null);
					m_lockedRoomPurchaseBtnSpr.Add (null);
				}
			}else{
				m_lockedRoomIconsSpr.Add (null);
				m_lockedRoomChipsBtnSpr.Add (null);
				m_lockedRoomPurchaseBtnSpr.Add (null);
			}
			roomIcon.Dispose();
		}

		// These arrays are only sized to the room count here, and LoadInit does not fill them.
		m_tableSpr = new Sprite[GameSettings.GetInstance.TotalRooms];
		m_bgSpr = new Sprite[GameSettings.GetInstance.TotalRooms];
		
		WWW chip = WWW.LoadFromCacheOrDownload(Global.assetBundlesUrl + "spcsalechipanim", Global.assetBundleVersion);
		yield return chip;
		AssetBundle chipBundle = chip.assetBundle;
		object[] chipAssets = chipBundle.LoadAllAssets();
		chipBundle.Unload(false);
		chip.Dispose();

		// Fourteen animation frames are taken from chip-bundle assets 1 to 14.
		m_specialSaleChipAnimSpr = new Sprite[14];

		for(int i = 0; i < m_specialSaleChipAnimSpr.Length; i++){
			m_specialSaleChipAnimSpr[i] = (Sprite)chipAssets[i + 1];
		}

		m_gameLogoLoader.fillAmount = 0.8f;

		// avatar
		WWW avatar = WWW.LoadFromCacheOrDownload(Global.assetBundlesUrl + "avatarpopup", Global.assetBundleVersion);
		yield return avatar;
		AssetBundle avatarBundle = avatar.assetBundle;
		object[] avatarAssets = avatarBundle.LoadAllAssets();
		avatarBundle.Unload(false);
		avatar.Dispose();

		m_avatarPopupSpr = (Sprite)avatarAssets[1];
		m_avatarPopupCloseBtnSpr = (Sprite)avatarAssets[2];
		m_avatarPopupPicBorderSpr = (Sprite)avatarAssets[3];

		// Every asset after the first four is a guest avatar. For example, 20 assets give 16
		// pictures, indexed 0 to 15.
		m_guestProfPics = new Sprite[avatarAssets.Length - 4];
		
		for(int i = 0; i < m_guestProfPics.Length; i++){
			m_guestProfPics[i] = (Sprite)avatarAssets[i + 4];
		}
		
		if(m_profPicId > -1){
			Global.profPic = m_guestProfPics[m_profPicId];
		}
		
		// The reply is comma-separated. Field 0 is the bundle name, field 1 its version and field
		// 2 the button count N. Field 3 is the close-button "x:y:z", fields 4 to 3+N are the
		// buy-button positions, field 4+N the product ids and field 5+N the rewards. With N = 2,
		// ids sit in field 6 and rewards in field 7.
		WWW server = new WWW(Global.appUrl + "specialSale.php?pltfm=" + Global.platform);
		yield return server;

		if (server != null && server.text != string.Empty && server.text.IndexOf ("Error") == -1)
		{
			string[] specsale = server.text.Split(char.Parse(","));
			string[] pos = specsale[3].Split(char.Parse(":"));	//for special sale close button
			// InvariantCulture makes "." the decimal point whatever the device locale, so "1.5"
			// parses the same everywhere.
			m_specialSaleCloseBtnPos.x = float.Parse(pos[0], System.Globalization.CultureInfo.InvariantCulture);
			m_specialSaleCloseBtnPos.y = float.Parse(pos[1], System.Globalization.CultureInfo.InvariantCulture);
			m_specialSaleCloseBtnPos.z = float.Parse(pos[2], System.Globalization.CultureInfo.InvariantCulture);
			m_specialSaleBuyBtnPos = new Vector3[int.Parse(specsale[2])];

			for(int i = 0; i < int.Parse(specsale[2]); i++){
				pos = specsale[i + 4].Split(char.Parse(":"));	//for special sale buy buttons
				m_specialSaleBuyBtnPos[i].x = float.Parse(pos[0], System.Globalization.CultureInfo.InvariantCulture);
				m_specialSaleBuyBtnPos[i].y = float.Parse(pos[1], System.Globalization.CultureInfo.InvariantCulture);
				m_specialSaleBuyBtnPos[i].z = float.Parse(pos[2], System.Globalization.CultureInfo.InvariantCulture);
			}

			m_specialSaleProductId = specsale[4 + int.Parse(specsale[2])].Split(char.Parse(":"));
			m_specialSaleRwds = specsale[5 + int.Parse(specsale[2])].Split(char.Parse(":"));
			// The product ids reach the purchase handler before InitializePurchasing is called
			// below.
			PurchaseHandler.GetInstance.SetSpecialSaleProductIds(m_specialSaleProductId);

			WWW ssAsset = WWW.LoadFromCacheOrDownload(Global.adminPopupUrl + specsale[0], int.Parse(specsale[1]));
			yield return ssAsset;
			AssetBundle ssAssetBundle = ssAsset.assetBundle;
			object[] ssAssetAssets = ssAssetBundle.LoadAllAssets();
			ssAssetBundle.Unload(false);
			m_specialSaleSpr = (Sprite)ssAssetAssets[1];
			m_specialSaleCloseBtnSpr = (Sprite)ssAssetAssets[2];
			m_specialSaleBuyBtnSpr = new Sprite[ssAssetAssets.Length - 3];
			for(int i = 3; i < ssAssetAssets.Length; i++){
				m_specialSaleBuyBtnSpr[i - 3] = (Sprite)ssAssetAssets[i];
			}
			ssAsset.Dispose();

			// lucky spin
			WWW spin = WWW.LoadFromCacheOrDownload(Global.assetBundlesUrl + "spinwheel", Global.assetBundleVersion);
			yield return spin;
			AssetBundle spinBundle = spin.assetBundle;
			object[] spinAssets = spinBundle.LoadAllAssets();
			spinBundle.Unload(false);
			spin.Dispose();

			m_spinWheelSpr = (Sprite)spinAssets[1];
			m_dayIndDoneSpr = (Sprite)spinAssets[2];
			m_wheelPinSpr = (Sprite)spinAssets[3];
			m_spinCounterSpr = (Sprite)spinAssets[4];
			m_dayIndSpr = (Sprite)spinAssets[5];
			m_wheelSpr = (Sprite)spinAssets[6];
			m_spinBtnSpr = (Sprite)spinAssets[7];
			m_spinWheelBtnSpr = (Sprite)spinAssets[8];

			m_rwdTxts = new Sprite[10];
			// Each slot takes a specific asset. For example, slot 0 takes asset 11 and slot 5
			// takes asset 9, so the slot order matches the wheel and not the bundle.
			m_rwdTxts[0] = (Sprite)spinAssets[11];
			m_rwdTxts[1] = (Sprite)spinAssets[15];
			m_rwdTxts[2] = (Sprite)spinAssets[10];
			m_rwdTxts[3] = (Sprite)spinAssets[14];
			m_rwdTxts[4] = (Sprite)spinAssets[17];
			m_rwdTxts[5] = (Sprite)spinAssets[9];
			m_rwdTxts[6] = (Sprite)spinAssets[12];
			m_rwdTxts[7] = (Sprite)spinAssets[16];
			m_rwdTxts[8] = (Sprite)spinAssets[18];
			m_rwdTxts[9] = (Sprite)spinAssets[13];

			m_spinWheelCrossBtnSpr = (Sprite)spinAssets[19];
		}
		
		server.Dispose();
		// Runs whether or not the special-sale reply succeeded.
		PurchaseHandler.GetInstance.InitializePurchasing ();
		m_gameLogoLoader.fillAmount = 0.9f;

		//gs
		WWW gs = WWW.LoadFromCacheOrDownload(Global.assetBundlesUrl + "gamescreen", Global.assetBundleVersion);
		yield return gs;
		AssetBundle gsAssetBundle = gs.assetBundle;
		object[] gsAssets = gsAssetBundle.LoadAllAssets();
		gsAssetBundle.Unload(false);
		gs.Dispose();
		
		m_helpMeterInfoSpr = (Sprite)gsAssets[1];
		m_chatBtnSpr = (Sprite)gsAssets[2];
		m_chatBtnDisabledSpr = (Sprite)gsAssets[3];
		m_helpMeterInfoCloseBtnSpr = (Sprite)gsAssets[4];
		m_helpMeterOffBtnSpr = (Sprite)gsAssets[5];
		m_gsBGBottomPatchSpr = (Sprite)gsAssets[6];
		m_helpMeterOnBtnSpr = (Sprite)gsAssets[7];
		m_helpMeterBarBGSpr = (Sprite)gsAssets[8];
		m_helpMeterBarFGSpr = (Sprite)gsAssets[9];
		// Some art goes straight onto scene images instead of into fields. The chat panel and its
		// first child share one sprite.
		m_betBarSpr.sprite = (Sprite)gsAssets[10];
		m_chatSpr = (Sprite)gsAssets[11];
		m_chat.GetComponent<Image>().sprite = m_chatSpr;
		m_chat.gameObject.transform.GetChild(0).GetComponent<Image>().sprite = m_chatSpr;
		m_playerSlotSpr = (Sprite)gsAssets[12];
		m_otherPlayerSlotSpr = (Sprite)gsAssets[13];
		m_checkBtnSpr = (Sprite)gsAssets[14];
		m_giftSpr = (Sprite)gsAssets[15];
		m_betBarNavSpr.sprite = (Sprite)gsAssets[16];
		m_betSpr = (Sprite)gsAssets[17];
		m_dealerSpr = (Sprite)gsAssets[18];
		m_cardDiamondSpr = (Sprite)gsAssets[19];
		m_cardSpadeSpr = (Sprite)gsAssets[20];
		m_cardHeartSpr = (Sprite)gsAssets[21];
		m_cardClubSpr = (Sprite)gsAssets[22];
		m_cardBackSpr = (Sprite)gsAssets[23];
		m_bigBlindSpr = (Sprite)gsAssets[24];
		m_smallBlindSpr = (Sprite)gsAssets[25];
		m_timerSpr = (Sprite)gsAssets[26];
		m_potChipsSpr = (Sprite)gsAssets[28];
		m_checkBtnDisSpr = (Sprite)gsAssets[29];
		m_foldBtnSpr = (Sprite)gsAssets[30];
		m_foldBtnDisSpr = (Sprite)gsAssets[31];
		m_callBtnSpr = (Sprite)gsAssets[32];
		m_callBtnDisSpr = (Sprite)gsAssets[33];
		m_raiseBtnSpr = (Sprite)gsAssets[34];
		m_raiseBtnDisSpr = (Sprite)gsAssets[35];
		m_gsBtnsBottomPatchDisSpr = (Sprite)gsAssets[36];
		m_gsBtnsBottomPatchSpr = (Sprite)gsAssets[37];
		m_helpMeterBtnBGSpr = (Sprite)gsAssets[38];
		m_helpMeterBtnSpr = (Sprite)gsAssets[39];
		m_playerSlotBgSpr = (Sprite)gsAssets[41];
		m_otherPlayerSlotBgSpr = (Sprite)gsAssets[42];
		
		//gso
		WWW gso = WWW.LoadFromCacheOrDownload(Global.assetBundlesUrl + "gamescreenomaha", Global.assetBundleVersion + 100);
		yield return gso;
		AssetBundle gsAssetBundleO = gso.assetBundle;
		object[] gsAssetsO = gsAssetBundleO.LoadAllAssets();
		gsAssetBundleO.Unload(false);
		gso.Dispose();
		
		m_cardDiamondSprOmaha = (Sprite)gsAssetsO[1];
		m_cardSpadeSprOmaha = (Sprite)gsAssetsO[2];
		m_cardHeartSprOmaha = (Sprite)gsAssetsO[3];
		m_cardClubSprOmaha = (Sprite)gsAssetsO[4];
		m_playerSlotSprOmaha = (Sprite)gsAssetsO[5];
		m_playerSlotBgSprOmaha = (Sprite)gsAssetsO[6];
		m_otherPlayerSlotSprOmaha = (Sprite)gsAssetsO[7];
		m_otherPlayerSlotBgSprOmaha = (Sprite)gsAssetsO[8];
		
		// After the loader reaches full, a half-second pause lets the full bar show before the
		// background is swapped and the lobby is built.
		m_gameLogoLoader.fillAmount = 1.0f;
		yield return new WaitForSeconds(0.5f);
		
		GameObject.Find ("BGHandler").GetComponent<BGHandler> ().ChangePreLoaderBGToLobbyBG(spr);
		CreateLobby();
		
		yield return new WaitForSeconds(0.5f);
		
		StopCoroutine("LoadInit");
		PlayLogoAnim();

		// Effects and background music start only after the lobby exists. A bgMute of 0, which is
		// also the default when no preference is saved, means the music plays.
		if(GameSettings.GetInstance.ShowVFX == 1){
			m_vfx.SetActive(true);
		}

		if(Global.bgMute == 0){
			this.gameObject.GetComponent<AudioSource>().Play();
		}
	}

	// this function will check whether a popup is being open or not
	// if yes then this will be added to a queue
	// if not then this popup will be shown directly
	private void ShowSpecialSalePopup(){ 
		if(m_canShowRoomUnlockInfoPopup){
			// Message 72 has its %r% placeholder replaced by the most recently unlocked room.
			ShowInfoPopup(MsgSettings.GetInstance.GetMsgById("72").Replace("%r%", (Global.userUnlockedRooms[Global.userUnlockedRooms.Count - 1])), new Action(CloseInfoPopup), MsgSettings.GetInstance.GetMsgById("52"), true, null);
			m_canShowRoomUnlockInfoPopup = false;
		}
		
		if(m_popupOpenCnt > 0){
			m_popupQueue.Add(new Action(ShowSpecialSalePopup));
			return;
		}
		m_popupOpenCnt ++;

		m_specialSalePopup = Instantiate(m_specialSalePopupPrefab, Vector3.zero, Quaternion.identity);
		m_specialSalePopup.GetComponent<SpecialSaleHandler>().SetPopup(m_specialSaleSpr, m_btnPrefab, new Action<bool>(CloseSpecialSalePopup), m_specialSaleCloseBtnSpr, m_specialSaleBuyBtnSpr, m_specialSaleCloseBtnPos, m_specialSaleBuyBtnPos, m_canShowAd);
	
		LogAnalytics(Global.ANALYTICS_SPECIAL_SALE_CLICK, "data", "special_sale");
	}

	// canShowAd is false only if any purchase is made
	private void CloseSpecialSalePopup(bool canShowAd){
		m_popupOpenCnt --;
		Destroy(m_specialSalePopup);

		m_specialSalePopup = null;
		
		if(canShowAd){
			if(m_gad != null && m_gad.IsLoaded()){
				m_gad.Show();
			} else if(Chartboost.hasInterstitial(CBLocation.Default)){
				Chartboost.showInterstitial(CBLocation.Default);
			}
			
			if(!Chartboost.hasInterstitial(CBLocation.Default)){
				Chartboost.cacheInterstitial(CBLocation.Default);
			}

			// since only 1 ad will be prepared so preparing for ads on the spot
			if(m_gad == null || ((m_gad != null ) && !m_gad.IsLoaded()))
			{
				if(m_gad != null){
					m_gad.Destroy();
				}
				m_gad = new InterstitialAd(Global.AdmobId);
				var request = new AdRequest.Builder().Build();
				m_gad.LoadAd(request);
			}
		}
		m_canShowAd = false;
	}

	#region Start, Update and popups
	void Start()
	{
		// PlayerPrefs.GetInt returns 0 for a missing key, so on first launch sound and music are
		// on and the rating preference is 0.
		Global.sfxMute = PlayerPrefs.GetInt("sfx_mute");
		Global.bgMute = PlayerPrefs.GetInt("bg_mute");
		Global.ratingPopupPref = PlayerPrefs.GetInt("ratingP");
		Global.deviceId = SystemInfo.deviceUniqueIdentifier;
		Global.macId = GetMacId();
		// Global.platform keeps the value the app is built for.

		// Seven seats, all empty.
		m_playersInRoom = new List<GameObject>{null, null, null, null, null, null, null};
		m_phpCallQueue = new List<string>();
		m_phpCallQueueParam = new List<string>();
		m_popupQueue = new List<Action>();
		m_roomIconsSpr = new List<Sprite>();
		m_lockedRoomIconsSpr = new List<Sprite>();
		m_lockedRoomChipsBtnSpr = new List<Sprite>();
		m_lockedRoomPurchaseBtnSpr = new List<Sprite>();

		// The GUI camera is centred on the origin, so its top-right corner is half the stage size.
		m_stageDimensions = Camera.allCameras[1].ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0f));

		// -1 marks "none" for the avatar index and the store and special-sale button ids. The
		// empty strings mark no cards and no pending room unlock.
		m_profPicId = -1;
		m_storeBtnId = -1;
		m_specialSaleBtnId = -1;
		m_gameCards = string.Empty;
		m_roomUnlockName = string.Empty;

		m_options = new ShowOptions { resultCallback = AdsCallBack };
		// These two handlers are removed again in OnDestroy, so a destroyed handler is not called
		// back by the ad SDKs.
		Chartboost.didCompleteRewardedVideo += OnAdsSuccessCB;
		Vungle.onAdFinishedEvent += OnAdsSuccessV;
		m_levelUpAnim.GetComponent<GAFMovieClip>().on_stop_play += OnLevelUpAnimStop;

		MsgSettings.GetInstance.LoadXml();
		GameSettings.GetInstance.LoadXml();
		// Both XML loads must report IsLoaded before LoadInit can read room and message settings.
		StartCoroutine(WaitForSettings());
	}

	void OnDestroy()
	{
		Chartboost.didCompleteRewardedVideo -= OnAdsSuccessCB;
		Vungle.onAdFinishedEvent -= OnAdsSuccessV;
	}

	private IEnumerator WaitForSettings()
	{
		// Polls once per frame until both settings sets are loaded, then hands over.
		while (!MsgSettings.GetInstance.IsLoaded || !GameSettings.GetInstance.IsLoaded)
		{
			yield return null;
		}
		// By name, because LoadInit stops itself by name.
		StartCoroutine("LoadInit");
	}

	private static string GetMacId()
	{
		// Returns the hex address of the first non-loopback interface that has one, or an empty
		// string when no interface qualifies.
		foreach (System.Net.NetworkInformation.NetworkInterface nic in System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces())
		{
			string mac = nic.GetPhysicalAddress().ToString();
			if (nic.NetworkInterfaceType != System.Net.NetworkInformation.NetworkInterfaceType.Loopback && mac != string.Empty)
			{
				return mac;
			}
		}
		return string.Empty;
	}

	void Update()
	{
		// Queued popups open one at a time, in order, once none is open and nothing is loading.
		// The entry is removed before it runs; a Show that still cannot open queues itself again.
		if (m_popupOpenCnt == 0 && m_popupQueue.Count > 0 && !m_loadingPopup.activeSelf)
		{
			Action nextPopup = m_popupQueue[0];
			m_popupQueue.RemoveAt(0);
			nextPopup();
		}

		// The server time sent at sign-in is advanced by each frame's duration, so the bonus
		// countdowns follow server time without asking the server again.
		Global.serverTime = Global.serverTime.AddSeconds(Time.deltaTime);

		UpdateDailyBonusBtn();

		// The lobby's chip label follows the balance (bonus, spin, store, ads and unlocks change it).
		if (m_chips != null)
		{
			UpdateChipBalance(Global.chipBalance);
		}

		// On the lobby only: its room menu is up (ClearLobby drops it on the way into a room, while
		// m_isInLobby stays true until the table is built).
		if (Global.canShowSpinWheel && Global.spinRem > 0 && m_spinWheel == null && !m_loadingPopup.activeSelf && m_isInLobby && m_roomIcons != null)
		{
			ShowSpinWheel();
		}

		// XP counts within the level: reaching the requirement moves the rest on to the next level.
		if (GameSettings.GetInstance.IsLoaded && Global.xp >= GameSettings.GetInstance.GetReqXPForLevel(Global.level))
		{
			Global.xp -= (int)GameSettings.GetInstance.GetReqXPForLevel(Global.level);
			Global.level++;
			UpdateXP(Global.xp, true);
			UpdateLevel(Global.level);
		}

		if (Input.GetKeyDown(KeyCode.Escape))
		{
			// ShowQuitPopup drops repeats, so holding or re-pressing Escape opens at most one quit
			// popup.
			ShowQuitPopup();
		}
	}

	/// <summary>
	/// In the lobby the daily-bonus button counts down to the bonus and is enabled once it is due
	/// and no popup or loading is showing.
	/// </summary>
	private void UpdateDailyBonusBtn()
	{
		// Does nothing outside the lobby or before the button exists, so the timer only runs while
		// the lobby is shown.
		if (!m_isInLobby || m_moreInBtn == null)
		{
			return;
		}
		ButtonHandler moreIn = m_moreInBtn.GetComponent<ButtonHandler>();
		TimeSpan left = Global.remainingTimeForLoginBonus - Global.serverTime;
		if (left.TotalSeconds > 0)
		{
			// TotalHours is used, so times beyond a day keep counting hours. One day, 2 h, 5 min
			// and 9 s shows as 26:05:09.
			moreIn.UpdateTxt(string.Format("{0:00}:{1:00}:{2:00}", (int)left.TotalHours, left.Minutes, left.Seconds));
		}
		else
		{
			moreIn.UpdateTxt(" ");
			// The button is only enabled when it is disabled and nothing else is open, so a popup
			// or the loading screen holds the claim back until it closes.
			if (moreIn.IsDisabled && m_popupOpenCnt == 0 && !m_loadingPopup.activeSelf)
			{
				moreIn.EnableBtn();
			}
		}
	}

	/// <summary>
	/// Runs when the level-up movie stops. It hides the movie and destroys the level and reward
	/// labels made for it, nulling them so that later checks see them gone.
	/// </summary>
	private void OnLevelUpAnimStop(GAF.Core.IGAFMovieClip clip)
	{
		m_levelUpAnim.SetActive(false);
		if (m_levelUpTxt != null)
		{
			Destroy(m_levelUpTxt);
			m_levelUpTxt = null;
		}
		if (m_levelUpRwdTxt != null)
		{
			Destroy(m_levelUpRwdTxt);
			m_levelUpRwdTxt = null;
		}
	}

	public void ShowLoadingPopup()
	{
		// Buttons are switched off while loading, and an active loading popup also holds back the
		// popup queue and the spin wheel in Update.
		m_loadingPopup.SetActive(true);
		MakeBtnActive(false);
	}

	private void HideLoadingPopup()
	{
		m_loadingPopup.SetActive(false);
		MakeBtnActive(true);
	}

	/// <summary>
	/// One counted popup at a time: while another is open the message is queued. canClear: the
	/// popup removes its own buttons when OK is pressed; otherwise CloseInfoPopup does.
	/// </summary>
	private void ShowInfoPopup(string msg, Action okCallback, string btnTxt, bool canClear = false, Action noCallback = null)
	{
		if (m_popupOpenCnt > 0)
		{
			// The lambda captures every argument, so the queued call replays the same message,
			// callbacks and flags.
			m_popupQueue.Add(() => {
				ShowInfoPopup(msg, okCallback, btnTxt, canClear, noCallback);
			});
			return;
		}
		m_popupOpenCnt++;
		m_infoPopupCanClear = canClear;
		m_infoPopup = Instantiate(m_infoPopupPrefab, Vector3.zero, Quaternion.identity);
		m_infoPopup.GetComponent<InfoPopupHandler>().Init(m_uiElementPrefab, msg, m_btnPrefab, okCallback, btnTxt, m_font, m_fontMat, canClear, noCallback);
	}

	private void CloseInfoPopup()
	{
		// A repeated close returns here before the counter is decremented, so the count cannot
		// drop twice for one popup.
		if (m_infoPopup == null)
		{
			return;
		}
		// A popup that clears its own buttons on OK has already done so. Only the others need Kill
		// before the object is destroyed.
		if (!m_infoPopupCanClear)
		{
			m_infoPopup.GetComponent<InfoPopupHandler>().Kill();
		}
		Destroy(m_infoPopup);
		m_infoPopup = null;
		m_popupOpenCnt--;
	}

	private void ShowQuitPopup()
	{
		// Delegates for the same method on the same instance compare equal, so both an open quit
		// popup and one already waiting in the queue block a repeat.
		if (m_quitPopup != null || m_popupQueue.Contains(ShowQuitPopup))
		{
			return;
		}
		if (m_popupOpenCnt > 0)
		{
			m_popupQueue.Add(ShowQuitPopup);
			return;
		}
		m_popupOpenCnt++;
		m_quitPopup = Instantiate(m_quitPopupPrefab, Vector3.zero, Quaternion.identity);
		m_quitPopup.GetComponent<QuitPopupHandler>().Init(CloseQuitPopup, m_uiElementPrefab, m_btnPrefab, m_font, m_fontMat);
	}

	private void CloseQuitPopup()
	{
		// Passed to the quit popup as its close callback, this undoes ShowQuitPopup's object and
		// increment.
		Destroy(m_quitPopup);
		m_quitPopup = null;
		m_popupOpenCnt--;
	}

	private void GetDetailsOfUserFromFB(IGraphResult res)
	{
		// The graph result must contain name and id, since the indexer is used on them without a
		// key check; only email is looked up with ContainsKey.
		Global.playerName = res.ResultDictionary["name"].ToString();
		Global.userId = res.ResultDictionary["id"].ToString();
		// E-mail is only there when the user granted it.
		Global.playerEmail = res.ResultDictionary.ContainsKey("email") ? res.ResultDictionary["email"].ToString() : string.Empty;
		// Started by name after the user details are stored in Global.
		StartCoroutine("LoadData");
	}
	#endregion
}
