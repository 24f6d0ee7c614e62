/*
 * Builds and runs a player profile popup with two tabs, one for player stats and one for support
 * links, all drawn as sprite objects on the "Popups" sorting layer. Init creates every child
 * object once, fills the stats from Global, MsgSettings and GameSettings, and leaves the profile
 * tab showing. ShowProfile and ShowSupport switch between the tabs by toggling which objects are
 * active and which tab button is clickable. ShowAvatarPopup and CloseAvatarPopup lock and unlock
 * the popup's buttons around the GameHandler avatar popup. Kill destroys everything Init created
 * and then invokes the close callback, so it must be the last call made on this handler.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Facebook;
using Facebook.Unity;


/// <summary>
/// Every m_ field below is null until Init runs, so Init must be called before any Show, avatar or
/// Kill method, and no method other than Kill should be called after Kill.
/// </summary>
public class ProfilePopupHandler : MonoBehaviour {

	/// <summary>
	/// Each of these holds an object instantiated in Init from the button or UI element prefab;
	/// Kill destroys them and sets them back to null.
	/// </summary>
	private GameObject m_closeBtn;
	private GameObject m_profileBtn;
	private GameObject m_supportBtn;
	private GameObject m_name;
	private GameObject m_bestHand;
	private GameObject m_totalHands;
	private GameObject m_totalWins;
	private GameObject m_bestBet;
	private GameObject m_bestWin;
	private GameObject m_levelTxt;
	private GameObject m_levelBarBG;
	private GameObject m_levelBarFG;
	private GameObject m_chipBalance;
	private GameObject m_handName;
	private GameObject m_reportIssue;
	private GameObject m_rateUs;
	private GameObject m_privacyPolicy;
	private GameObject m_reportIssueBtn;
	private GameObject m_rateUsBtn;
	private GameObject m_privacyPolicyBtn;

	/// <summary>
	/// Enabled and disabled artwork for the two tab buttons; the tab being shown gets its disabled
	/// sprite and a disabled button, and the other tab keeps its normal sprite.
	/// </summary>
	private Sprite m_profileTitleBtnSpr;
	private Sprite m_profileTitleBtnDisSpr;
	private Sprite m_supportTitleBtnSpr;
	private Sprite m_supportTitleBtnDisSpr;

	/// <summary>
	/// Invoked as the last step of Kill; it must be non-null, because Kill calls Invoke on it
	/// directly.
	/// </summary>
	private Action m_closeCallBack;

	/// <summary>
	/// Filled only when Global.bestHand is above -1, so either all five slots hold card objects or
	/// none do; the other methods test slot 0 alone for that reason.
	/// </summary>
	private GameObject[] m_cards = new GameObject[5];

	/// <summary>
	/// Built in Init with the title and body texts from MsgSettings; RateUs shows it.
	/// </summary>
	private MobileNativeRateUs m_ratePopup;

	/// <summary>
	/// Stays null when FB.IsLoggedIn is true at Init time, which is why every use of it is guarded
	/// by a null check.
	/// </summary>
	private GameObject m_editAvatarBtn;

	// Use this for initialization
	void Awake() {
		// parent popup screens to game handler so they'll sort together
		gameObject.transform.parent = GameObject.Find("GameHandler").transform;
	}

	/// <summary>
	/// Lays out the whole popup in one pass: the close and tab buttons, the profile stats, the
	/// best-hand cards, and the support rows, which start hidden. Positions are fixed world
	/// coordinates, and each SpriteRenderer is put on the "Popups" layer so it sorts with the
	/// parent GameHandler. The profile tab is left active, matching its disabled tab button.
	/// </summary>
	public void Init (Sprite spr, Sprite closeBtnSpr, GameObject btnPrefab, GameObject uiElementPrefab, Action closeCB, Font fnt, Material fntMat, Sprite supportBtnSpr, GameObject cardPrefab, Sprite cardHeartSpr, Sprite cardDiamondSpr, Sprite cardSpadeSpr, Sprite cardClubSpr, Sprite profileTitleBtnSpr, Sprite profileTitleBtnDisSpr, Sprite supportTitleBtnSpr, Sprite supportTitleBtnDisSpr, Sprite levelBarBGSpr, Sprite levelBarSpr, Sprite editBtnSpr)
	{
		// all poker hands that'll be used for assignment
		string[][] allHands = new string[10][];
		// Parallel to allHands: colors[h][i] is the suit code for card i of hand h, and
		// Global.bestHand indexes both tables, so it must be -1 or 0 to 9.
		int[][] colors = new int[10][];

		allHands[0] = new string[]{"A","K","Q","J","10"};
		allHands[1] = new string[]{"Q","J","10","9","8"};
		allHands[2] = new string[]{"A","A","A","A","3"};
		allHands[3] = new string[]{"K","K","8","8","8"};
		allHands[4] = new string[]{"K","J","5","3","8"};
		allHands[5] = new string[]{"9","8","7","6","5"};
		allHands[6] = new string[]{"J","J","J","3","8"};
		allHands[7] = new string[]{"Q","Q","8","8","2"};
		allHands[8] = new string[]{"A","A","3","5","2"};
		allHands[9] = new string[]{"K","6","5","3","2"};

		// Suit codes used in the card loop: 0 heart, 1 diamond, 2 spade, and any other value club.
		colors[0] = new int[]{0,0,0,0,0};
		colors[1] = new int[]{0,0,0,0,0};
		colors[2] = new int[]{0,1,3,2,3};
		colors[3] = new int[]{1,3,0,3,1};
		colors[4] = new int[]{3,3,3,3,3};
		colors[5] = new int[]{0,2,1,1,0};
		colors[6] = new int[]{1,0,3,3,0};
		colors[7] = new int[]{1,0,3,1,2};
		colors[8] = new int[]{3,3,1,0,1};
		colors[9] = new int[]{0,3,0,3,2};

		m_profileTitleBtnSpr = profileTitleBtnSpr;
		m_profileTitleBtnDisSpr = profileTitleBtnDisSpr;
		m_supportTitleBtnSpr = supportTitleBtnSpr;
		m_supportTitleBtnDisSpr = supportTitleBtnDisSpr;


		GetComponent<SpriteRenderer>().sprite = spr;

		// Created on every Init, while the store URL and close handler are set only when
		// Global.ratingPopupPref is 0.
		m_ratePopup = new MobileNativeRateUs(MsgSettings.GetInstance.GetMsgById("36"),MsgSettings.GetInstance.GetMsgById("37"));

		m_closeCallBack = closeCB;

		// close btn
		m_closeBtn = Instantiate(btnPrefab, new Vector3(495, 276, 0), Quaternion.identity);
		// Order 2 in the "Popups" layer is used for almost every element here; the edit avatar
		// button uses 3 so it draws above the order-2 elements.
		m_closeBtn.GetComponent<SpriteRenderer> ().sortingLayerName = "Popups";
		m_closeBtn.GetComponent<SpriteRenderer> ().sortingOrder = 2;
		// The close button is the only path to Kill, which tears down the popup and notifies the
		// owner.
		m_closeBtn.GetComponent<ButtonHandler>().SetBtn(closeBtnSpr, false, Kill);

		// profile btn
		m_profileBtn = Instantiate(btnPrefab, new Vector3(-417, 260, 0), Quaternion.identity);
		m_profileBtn.GetComponent<SpriteRenderer> ().sortingLayerName = "Popups";
		m_profileBtn.GetComponent<SpriteRenderer> ().sortingOrder = 2;
		// The profile tab is shown first, so its button starts with the disabled sprite and is
		// disabled; the support button is the one that can be clicked.
		m_profileBtn.GetComponent<ButtonHandler>().SetBtn(m_profileTitleBtnDisSpr, false, ShowProfile);
		m_profileBtn.GetComponent<ButtonHandler>().DisableBtn();
		// support btn
		m_supportBtn = Instantiate(btnPrefab, new Vector3(-200, 260, 0), Quaternion.identity);
		m_supportBtn.GetComponent<SpriteRenderer> ().sortingLayerName = "Popups";
		m_supportBtn.GetComponent<SpriteRenderer> ().sortingOrder = 2;
		m_supportBtn.GetComponent<ButtonHandler>().SetBtn(m_supportTitleBtnSpr, false, ShowSupport);
		
		// Name
		m_name = Instantiate(uiElementPrefab, new Vector3(-350, 180, 0), Quaternion.identity);
		m_name.GetComponent<SpriteRenderer> ().sortingLayerName = "Popups";
		m_name.GetComponent<SpriteRenderer> ().sortingOrder = 2;
		// The player name is set once here from Global.playerName and is not refreshed while the
		// popup is open.
		m_name.GetComponent<UIElement>().SetUI(null,Global.playerName,new Vector3(0f,0f,-1f),fnt,fntMat,new Color(107f/255f, 111f/255f, 1,1),20,"center",15);

		// edit avatar btn
		if(!FB.IsLoggedIn){
			// Shown only to players not logged in via FB; clicking it opens the avatar popup
			// through ShowAvatarPopup.
			m_editAvatarBtn = Instantiate(btnPrefab, new Vector3(-270, -50, 0), Quaternion.identity);
			m_editAvatarBtn.GetComponent<SpriteRenderer> ().sortingLayerName = "Popups";
			m_editAvatarBtn.GetComponent<SpriteRenderer> ().sortingOrder = 3;
			m_editAvatarBtn.GetComponent<ButtonHandler>().SetBtn(editBtnSpr, false, ShowAvatarPopup);
		}

		// level
		m_levelTxt = Instantiate(uiElementPrefab, new Vector3(-350, -105, 0), Quaternion.identity);
		m_levelTxt.GetComponent<SpriteRenderer> ().sortingLayerName = "Popups";
		m_levelTxt.GetComponent<SpriteRenderer> ().sortingOrder = 2;
		// Text is the level label from MsgSettings followed by Global.level.
		m_levelTxt.GetComponent<UIElement>().SetUI(null,MsgSettings.GetInstance.GetMsgById("38") + Global.level.ToString(),new Vector3(0f,0f,-1f),fnt,fntMat,new Color(107f/255f, 111f/255f, 1,1),20,"center",12);

		// level progress bar bg
		m_levelBarBG = Instantiate(uiElementPrefab, new Vector3(-430, -135, 0), Quaternion.identity);
		m_levelBarBG.GetComponent<SpriteRenderer> ().sortingLayerName = "Popups";
		m_levelBarBG.GetComponent<SpriteRenderer> ().sortingOrder = 2;
		m_levelBarBG.GetComponent<UIElement>().SetUI(levelBarBGSpr,string.Empty,new Vector3(),null,null,new Color(),20,"center", 10);
		// level progress bar fg
		m_levelBarFG = Instantiate(uiElementPrefab, new Vector3(-430, -135, -1), Quaternion.identity);
		// The foreground bar sits at z -1 in front of the background bar and is then scaled on x
		// by Global.xp divided by the XP needed for Global.level, so the filled part grows with
		// progress through the current level.
		m_levelBarFG.GetComponent<SpriteRenderer> ().sortingLayerName = "Popups";
		m_levelBarFG.GetComponent<SpriteRenderer> ().sortingOrder = 2;
		m_levelBarFG.GetComponent<UIElement>().SetUI(levelBarSpr,string.Empty,new Vector3(),null,null,new Color(),20,"center", 10);
		// calculate and set pb amt
		m_levelBarFG.transform.localScale = new Vector3( Global.xp / GameSettings.GetInstance.GetReqXPForLevel( Global.level ), 1f,1f);

		// chip count
		m_chipBalance = Instantiate(uiElementPrefab, new Vector3(-350, -170, 0), Quaternion.identity);
		m_chipBalance.GetComponent<SpriteRenderer> ().sortingLayerName = "Popups";
		m_chipBalance.GetComponent<SpriteRenderer> ().sortingOrder = 2;
		// Created with a single space, then given its real text by UpdateTxt once the balance
		// string is formatted below.
		m_chipBalance.GetComponent<UIElement>().SetUI(null," ",new Vector3(0f,0f,-1f),fnt,fntMat,new Color(107f/255f, 111f/255f, 1,1),20,"center",12);
		// chip balance add KMBT
		float availableCoins = Global.chipBalance;
		// Abbreviates the balance with K, M, B or T; K keeps one decimal and the larger units keep
		// three, always rounded down, never up.
		string coins;
		// Below 10,000 the raw number is shown, so 9,999 prints as "9999" while 10,000 becomes
		// "10K".
		if (availableCoins < 10000) {
			coins = availableCoins.ToString();
		} else if (availableCoins < 1000000) {
			// For 25,560: 25,560 / 1000 = 25.56, times 10 = 255.6, floored to 255, divided by 10
			// gives "25.5K".
			coins = Mathf.Floor(availableCoins/1000 * 10) / 10 + "K";
		} else if (availableCoins < 1000000000) {
			// For 1,234,567: 1.234567 times 1000 = 1234.567, floored to 1234, divided by 1000
			// gives "1.234M".
			coins = Mathf.Floor(availableCoins/1000000 * 1000) / 1000 + "M";
		} else if (availableCoins < 1000000000000) {
			coins = Mathf.Floor(availableCoins/1000000000 * 1000) / 1000 + "B";
		} else {
			coins  = Mathf.Floor(availableCoins/1000000000000 * 1000) / 1000 + "T";
		} 
		// The final text is the balance label from MsgSettings followed by the abbreviated amount.
		m_chipBalance.GetComponent<UIElement>().UpdateTxt(MsgSettings.GetInstance.GetMsgById("39") + coins);

		// best hand label
		m_bestHand = Instantiate(uiElementPrefab, new Vector3(-100, 120, 0), Quaternion.identity);
		m_bestHand.GetComponent<SpriteRenderer> ().sortingLayerName = "Popups";
		m_bestHand.GetComponent<SpriteRenderer> ().sortingOrder = 2;
		m_bestHand.GetComponent<UIElement>().SetUI(null,MsgSettings.GetInstance.GetMsgById("31"),new Vector3(0f,0f,-1f),fnt,fntMat,new Color(107f/255f, 111f/255f, 1,1),20,"left",15);
		// best hand name
		m_handName = Instantiate(uiElementPrefab, new Vector3(320, 160, 0), Quaternion.identity);
		m_handName.GetComponent<SpriteRenderer> ().sortingLayerName = "Popups";
		m_handName.GetComponent<SpriteRenderer> ().sortingOrder = 2;

		// A bestHand of -1 means no best hand yet: the else branch shows a fallback message
		// instead and creates no cards. Otherwise the hand name uses message id 40 plus the index,
		// so a bestHand of 3 reads message "43".
		if (Global.bestHand > -1) {
			m_handName.GetComponent<UIElement> ().SetUI (null, 
				MsgSettings.GetInstance.GetMsgById ((40 + Global.bestHand).ToString ()), 
				new Vector3 (0f, 0f, -1f), fnt, fntMat, 
				new Color (107f / 255f, 111f / 255f, 1, 1), 
				20, "center", 15);
			// best hand cards
			for (int i = 0; i < m_cards.Length; i++) {
				// Cards are spaced 60 apart starting at x 200, so they land at 200, 260, 320, 380
				// and 440.
				m_cards [i] = Instantiate (cardPrefab, new Vector3 (i * 60 + 200, 100, 0), Quaternion.identity);
				m_cards [i].GetComponent<SpriteRenderer> ().sortingLayerName = "Popups";
				m_cards [i].GetComponent<SpriteRenderer> ().sortingOrder = 2;
				// The suit code picks the sprite and is also passed on to SetCard, while the rank
				// text comes from the same row of allHands.
				m_cards [i].GetComponent<Card> ().SetCard (
					colors [Global.bestHand] [i] == 0 ? cardHeartSpr : 
					colors [Global.bestHand] [i] == 1 ? cardDiamondSpr :
					colors [Global.bestHand] [i] == 2 ? cardSpadeSpr : cardClubSpr, allHands [Global.bestHand] [i],
					null,
					colors [Global.bestHand] [i],
					1f);

			}
		}else{
			// With no cards to show, the fallback text is moved to x 300, y 120, where the card
			// row would have been.
			m_handName.transform.localPosition = new Vector3(300,120,0);
			m_handName.GetComponent<UIElement> ().SetUI (null, 
				MsgSettings.GetInstance.GetMsgById ("50"), 
				new Vector3 (0f, 0f, -1f), fnt, fntMat, 
				new Color (107f / 255f, 111f / 255f, 1, 1), 
				20, "center", 15);
		}

		// total hands played
		m_totalHands = Instantiate(uiElementPrefab, new Vector3(-100, 50, 0), Quaternion.identity);
		m_totalHands.GetComponent<SpriteRenderer> ().sortingLayerName = "Popups";
		m_totalHands.GetComponent<SpriteRenderer> ().sortingOrder = 2;
		m_totalHands.GetComponent<UIElement>().SetUI(null,MsgSettings.GetInstance.GetMsgById("32") + Global.totalHands,new Vector3(0f,0f,-1f),fnt,fntMat,new Color(107f/255f, 111f/255f, 1,1),20,"left",15);

		// total wins
		m_totalWins = Instantiate(uiElementPrefab, new Vector3(-100, -20, 0), Quaternion.identity);
		m_totalWins.GetComponent<SpriteRenderer> ().sortingLayerName = "Popups";
		m_totalWins.GetComponent<SpriteRenderer> ().sortingOrder = 2;
		// Win rate is rounded to a whole percent, and the totalHands check avoids dividing by
		// zero; for 7 wins in 20 hands, 7 / 20 * 100 = 35, shown as "35%".
		m_totalWins.GetComponent<UIElement>().SetUI(null,MsgSettings.GetInstance.GetMsgById("33") + (Global.totalHands > 0 ? Mathf.Round((float)Global.totalWins / Global.totalHands * 100) : 0).ToString() + "%",new Vector3(0f,0f,-1f),fnt,fntMat,new Color(107f/255f, 111f/255f, 1,1),20,"left",15);

		// best bet
		m_bestBet = Instantiate(uiElementPrefab, new Vector3(-100, -90, 0), Quaternion.identity);
		m_bestBet.GetComponent<SpriteRenderer> ().sortingLayerName = "Popups";
		m_bestBet.GetComponent<SpriteRenderer> ().sortingOrder = 2;
		m_bestBet.GetComponent<UIElement>().SetUI(null,MsgSettings.GetInstance.GetMsgById("34") + Global.bestBet,new Vector3(0f,0f,-1f),fnt,fntMat,new Color(107f/255f, 111f/255f, 1,1),20,"left",15);
		// best win
		m_bestWin = Instantiate(uiElementPrefab, new Vector3(-100, -160, 0), Quaternion.identity);
		m_bestWin.GetComponent<SpriteRenderer> ().sortingLayerName = "Popups";
		m_bestWin.GetComponent<SpriteRenderer> ().sortingOrder = 2;
		m_bestWin.GetComponent<UIElement>().SetUI(null,MsgSettings.GetInstance.GetMsgById("35") + Global.bestWin,new Vector3(0f,0f,-1f),fnt,fntMat,new Color(107f/255f, 111f/255f, 1,1),20,"left",15);


		// support contents
		// report issue
		m_reportIssue = Instantiate(uiElementPrefab, new Vector3(-200, 120, 0), Quaternion.identity);
		m_reportIssue.GetComponent<SpriteRenderer> ().sortingLayerName = "Popups";
		m_reportIssue.GetComponent<SpriteRenderer> ().sortingOrder = 2;
		m_reportIssue.GetComponent<UIElement>().SetUI(null,MsgSettings.GetInstance.GetMsgById("17"),new Vector3(0f,0f,-1f),fnt,fntMat,new Color(107f/255f, 111f/255f, 1,1),20,"center",15);
		// All six support items start inactive because the popup opens on the profile tab;
		// ShowSupport turns them on.
		m_reportIssue.SetActive(false);
		// rate
		m_rateUs = Instantiate(uiElementPrefab, new Vector3(-200, 50, 0), Quaternion.identity);
		m_rateUs.GetComponent<SpriteRenderer> ().sortingLayerName = "Popups";
		m_rateUs.GetComponent<SpriteRenderer> ().sortingOrder = 2;
		m_rateUs.GetComponent<UIElement>().SetUI(null,MsgSettings.GetInstance.GetMsgById("19"),new Vector3(0f,0f,-1f),fnt,fntMat,new Color(107f/255f, 111f/255f, 1,1),20,"center",15);
		m_rateUs.SetActive(false);
		// privacy policy
		m_privacyPolicy = Instantiate(uiElementPrefab, new Vector3(-200, -20, 0), Quaternion.identity);
		m_privacyPolicy.GetComponent<SpriteRenderer> ().sortingLayerName = "Popups";
		m_privacyPolicy.GetComponent<SpriteRenderer> ().sortingOrder = 2;
		m_privacyPolicy.GetComponent<UIElement>().SetUI(null,MsgSettings.GetInstance.GetMsgById("23"),new Vector3(0f,0f,-1f),fnt,fntMat,new Color(107f/255f, 111f/255f, 1,1),20,"center",15);
		m_privacyPolicy.SetActive(false);
		// report issue btn
		m_reportIssueBtn = Instantiate(btnPrefab, new Vector3(200, 120, 0), Quaternion.identity);
		m_reportIssueBtn.GetComponent<SpriteRenderer> ().sortingLayerName = "Popups";
		m_reportIssueBtn.GetComponent<SpriteRenderer> ().sortingOrder = 2;
		// These rows use the variant of SetBtn that also draws a text label on the button, using a
		// dark green colour.
		m_reportIssueBtn.GetComponent<ButtonHandler>().SetBtn(supportBtnSpr, true, ReportIssue,null,0,1f,MsgSettings.GetInstance.GetMsgById("18"),fnt,fntMat,new Color(0f, 81f/255f, 28f/255f,1));
		m_reportIssueBtn.SetActive(false);
		// rate btn
		m_rateUsBtn = Instantiate(btnPrefab, new Vector3(200, 50, 0), Quaternion.identity);
		m_rateUsBtn.GetComponent<SpriteRenderer> ().sortingLayerName = "Popups";
		m_rateUsBtn.GetComponent<SpriteRenderer> ().sortingOrder = 2;
		m_rateUsBtn.GetComponent<ButtonHandler>().SetBtn(supportBtnSpr, true, RateUs,null,0,1f,MsgSettings.GetInstance.GetMsgById("20"),fnt,fntMat,new Color(0f, 81f/255f, 28f/255f,1));
		m_rateUsBtn.SetActive(false);
		// privacy policy btn
		m_privacyPolicyBtn = Instantiate(btnPrefab, new Vector3(200, -20, 0), Quaternion.identity);
		m_privacyPolicyBtn.GetComponent<SpriteRenderer> ().sortingLayerName = "Popups";
		m_privacyPolicyBtn.GetComponent<SpriteRenderer> ().sortingOrder = 2;
		m_privacyPolicyBtn.GetComponent<ButtonHandler>().SetBtn(supportBtnSpr, true, Privacy,null,0,1f,MsgSettings.GetInstance.GetMsgById("24"),fnt,fntMat,new Color(0f, 81f/255f, 28f/255f,1));
		m_privacyPolicyBtn.SetActive(false);
	
		// The store URL and the completion handler are attached only when the stored preference is
		// 0; when it is not 0, RateUs still shows the dialog, but OnRatePopUpClose is never
		// called.
		if (Global.ratingPopupPref == 0) {
			m_ratePopup.SetAndroidAppUrl("https://play.google.com/store/apps/details?id=com.nordavik.belbedex");
			m_ratePopup.OnComplete+=OnRatePopUpClose;
		}
	}

	/// <summary>
	/// Maps the dialog result to a preference: rated or declined give 1, and remind-me-later gives
	/// 0, so the handler is attached again on a later Init. Any other result leaves the current
	/// value as it is.
	/// </summary>
	void OnRatePopUpClose (MNDialogResult result) {

		switch(result) {
		case MNDialogResult.RATED:
			Global.ratingPopupPref = 1;
			break;
		case MNDialogResult.REMIND_ME_LATER:
			Global.ratingPopupPref = 0;
			break;
		case MNDialogResult.NO:
			Global.ratingPopupPref = 1;
			break;
		}
		// The mapped value is written to PlayerPrefs under "ratingP" and saved at once, so it
		// lasts beyond this session.
		PlayerPrefs.SetInt("ratingP", Global.ratingPopupPref);
		PlayerPrefs.Save ();
		// After saving, the in-memory value is set to 1 whatever the result, so later Init calls
		// in this session skip attaching the handler.
		Global.ratingPopupPref = 1;
	}

	/// <summary>
	/// Mirror of ShowSupport: hides the six support items, reactivates the profile objects and the
	/// GameHandler profile picture, then makes support the clickable tab.
	/// </summary>
	void ShowProfile () {
		// hide support items
		m_reportIssue.SetActive(false);
		m_rateUs.SetActive(false);
		m_privacyPolicy.SetActive(false);
		m_reportIssueBtn.SetActive(false);
		m_rateUsBtn.SetActive(false);
		m_privacyPolicyBtn.SetActive(false);
		// show profile items
		GameObject.Find("GameHandler").GetComponent<GameHandler>().m_profileProfPic.gameObject.SetActive(true);
		m_name.SetActive(true);
		if(m_editAvatarBtn != null){
			m_editAvatarBtn.SetActive(true);
		}
		m_levelTxt.SetActive(true);
		m_levelBarBG.SetActive(true);
		m_levelBarFG.SetActive(true);
		m_chipBalance.SetActive(true);
		m_bestHand.SetActive(true);
		m_handName.SetActive(true);
		m_totalHands.SetActive(true);
		m_totalWins.SetActive(true);
		m_bestBet.SetActive(true);
		m_bestWin.SetActive(true);
		// Slot 0 stands in for all five cards, because Init fills either every slot or none.
		if (m_cards [0] != null) {
			for (int i = 0; i < m_cards.Length; i++)
				m_cards [i].SetActive (true);
		}
		// update tabs
		m_profileBtn.GetComponent<ButtonHandler>().DisableBtn();
		m_supportBtn.GetComponent<ButtonHandler>().EnableBtn();
		// Sprites are swapped by hand alongside Enable and Disable so the tab art matches which
		// tab is showing.
		m_profileBtn.GetComponent<SpriteRenderer>().sprite = m_profileTitleBtnDisSpr;
		m_supportBtn.GetComponent<SpriteRenderer>().sprite = m_supportTitleBtnSpr;
	}

	/// <summary>
	/// Hides every profile object, the GameHandler profile picture included, then shows the support
	/// rows and makes the profile tab the clickable one.
	/// </summary>
	void ShowSupport () {
		// hide profile contents
		GameObject.Find("GameHandler").GetComponent<GameHandler>().m_profileProfPic.gameObject.SetActive(false);
		m_name.SetActive(false);
		if(m_editAvatarBtn != null){
			m_editAvatarBtn.SetActive(false);
		}
		m_levelTxt.SetActive(false);
		m_levelBarBG.SetActive(false);
		m_levelBarFG.SetActive(false);
		m_chipBalance.SetActive(false);
		m_bestHand.SetActive(false);
		m_handName.SetActive(false);
		m_totalHands.SetActive(false);
		m_totalWins.SetActive(false);
		m_bestBet.SetActive(false);
		m_bestWin.SetActive(false);
		if (m_cards [0] != null) {
			for (int i = 0; i < m_cards.Length; i++)
				m_cards [i].SetActive (false);
		}
		// show support items
		m_reportIssue.SetActive(true);
		m_rateUs.SetActive(true);
		m_privacyPolicy.SetActive(true);
		m_reportIssueBtn.SetActive(true);
		m_rateUsBtn.SetActive(true);
		m_privacyPolicyBtn.SetActive(true);
		// update tabs
		m_profileBtn.GetComponent<ButtonHandler>().EnableBtn();
		m_supportBtn.GetComponent<ButtonHandler>().DisableBtn();
		m_profileBtn.GetComponent<SpriteRenderer>().sprite = m_profileTitleBtnSpr;
		m_supportBtn.GetComponent<SpriteRenderer>().sprite = m_supportTitleBtnDisSpr;
	}

	/// <summary>
	/// Disables every button on this popup before GameHandler shows the avatar popup, so clicks
	/// cannot close the popup or switch tabs underneath it.
	/// </summary>
	void ShowAvatarPopup () {

		m_closeBtn.GetComponent<ButtonHandler>().DisableBtn();
		m_profileBtn.GetComponent<ButtonHandler>().DisableBtn();
		m_supportBtn.GetComponent<ButtonHandler>().DisableBtn();
		if(m_editAvatarBtn != null){
			m_editAvatarBtn.GetComponent<ButtonHandler>().DisableBtn();
		}
		// Looks GameHandler up by name on each call, as ShowProfile and ShowSupport do.
		GameObject.Find("GameHandler").GetComponent<GameHandler>().ShowAvatarPopup();

	}

	/// <summary>
	/// Counterpart of ShowAvatarPopup; it enables both tab buttons, including the one for the tab
	/// currently shown, whose button Init and the tab methods otherwise keep disabled.
	/// </summary>
	public void CloseAvatarPopup () {

		m_closeBtn.GetComponent<ButtonHandler>().EnableBtn();
		m_profileBtn.GetComponent<ButtonHandler>().EnableBtn();
		m_supportBtn.GetComponent<ButtonHandler>().EnableBtn();
		if(m_editAvatarBtn != null){
			m_editAvatarBtn.GetComponent<ButtonHandler>().EnableBtn();
		}
	}

	void ReportIssue () {
		Application.OpenURL("https://nordavik.com/contact.php");
	}
	/// <summary>
	/// Shows the native rating dialog created in Init; its result reaches OnRatePopUpClose only if
	/// the handler was attached there.
	/// </summary>
	void RateUs () {
		m_ratePopup.Start();
	}
	void Privacy () {
		Application.OpenURL("https://nordavik.com/privacypolicy.html");
	}

	/// <summary>
	/// Destroys every object Init created and nulls its field, then invokes the close callback as
	/// the very last step; the popup's own GameObject is not destroyed here.
	/// </summary>
	void Kill(){
		Destroy(m_closeBtn);
		m_closeBtn = null;
		Destroy(m_profileBtn);
		m_profileBtn = null;
		Destroy(m_supportBtn);
		m_supportBtn = null;
		Destroy(m_name);
		m_name = null;
		if(m_editAvatarBtn != null){
			Destroy (m_editAvatarBtn);
			m_editAvatarBtn = null;
		}
		Destroy (m_levelTxt);
		m_levelTxt = null;
		Destroy (m_levelBarBG);
		m_levelBarBG = null;
		Destroy (m_levelBarFG);
		m_levelBarFG = null;
		Destroy (m_chipBalance);
		m_chipBalance = null;
		Destroy (m_bestHand);
		m_bestHand = null;
		Destroy (m_handName);
		m_handName = null;
		// Cards exist only when a best hand was shown, so slot 0 decides whether there are any to
		// destroy.
		if (m_cards [0] != null) {
			for (int i = 0; i < m_cards.Length; i++) {
				Destroy (m_cards [i]);
				m_cards [i] = null;
			}
		}
		// The array itself is dropped, so ShowProfile, ShowSupport or another Kill after this
		// point would fail on m_cards.
		m_cards = null;
		Destroy (m_totalHands);
		m_totalHands = null;
		Destroy (m_totalWins);
		m_totalWins = null;
		Destroy (m_bestBet);
		m_bestBet = null;
		Destroy (m_bestWin);
		m_bestWin = null;
		Destroy (m_reportIssue);
		m_reportIssue = null;
		Destroy (m_reportIssueBtn);
		m_reportIssueBtn = null;
		Destroy (m_rateUs);
		m_rateUs = null;
		Destroy (m_rateUsBtn);
		m_rateUsBtn = null;
		Destroy (m_privacyPolicy);
		m_privacyPolicy = null;
		Destroy (m_privacyPolicyBtn);
		m_privacyPolicyBtn = null;

		// Runs after the teardown above has finished.
		m_closeCallBack.Invoke();
	}
}
