// The host's part: builds in code the scene Unity would load (cameras, background, GameHandler and its inspector references).
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using GAF.Core;

public static class SceneBuilder
{
	// Seat offsets of the seven pre-placed bet-chip clips (about 0.6 of the way from the table centre to each seat).
	static readonly Vector3[] s_chipPos = {
		new Vector3(128f, 144f, 0f), new Vector3(294f, 21f, 0f), new Vector3(181f, -96f, 0f), new Vector3(0f, -96f, 0f),
		new Vector3(-181f, -96f, 0f), new Vector3(-294f, 21f, 0f), new Vector3(-128f, 144f, 0f) };

	/// <summary>Builds the scene and returns its GameHandler. Nothing runs until the engine is stepped.</summary>
	public static GameHandler Build()
	{
		// Cameras: [0] background, [1] GUI. BGCameraHandler sizes both for the 1280x800 stage (1 unit = 1 pixel).
		Camera bgCam = NewObject("BGCamera", null).AddComponent<Camera>();
		// The MainCamera tag makes this camera Unity's Camera.main.
		bgCam.gameObject.tag = "MainCamera";
		bgCam.orthographic = true;
		Camera guiCam = NewObject("GUICamera", null).AddComponent<Camera>();
		guiCam.orthographic = true;
		bgCam.gameObject.AddComponent<BGCameraHandler>();

		GameObject bg = NewObject("BGHandler", null);
		// Components added to an inactive object don't wake, so BGHandler first runs after its
		// private sprite is set and the object is turned back on.
		bg.SetActive(false);
		bg.AddComponent<SpriteRenderer>();
		SetPrivate(bg.AddComponent<BGHandler>(), "m_preloaderBGSpr", Spr("PreloaderBG", 1280, 800));
		bg.SetActive(true);

		Font font = new Font("Arial");
		Material fontMat = new Material(Shader.Find("GUI/Text Shader")) { name = "FontMaterial" };

		// Prefabs live under an inactive holder: they never wake and are never found.
		Transform prefabs = NewObject("Prefabs", null).transform;
		prefabs.gameObject.SetActive(false);

		GameObject uiElement = NewObject("UIElement", prefabs);
		uiElement.AddComponent<SpriteRenderer>();
		uiElement.AddComponent<UIElement>();

		// Matches what ButtonHandler.SetBtn expects: a SpriteRenderer, a BoxCollider2D (which also
		// makes Program list it as clickable), and a label as child 0.
		GameObject btn = NewObject("Button", prefabs);
		btn.AddComponent<SpriteRenderer>();
		btn.AddComponent<BoxCollider2D>();
		btn.AddComponent<ButtonHandler>();
		AddLabel(btn);

		GameObject card = NewObject("Card", prefabs);
		card.AddComponent<SpriteRenderer>();
		// playOnAwake is off so clones of the card make no sound when they are created.
		card.AddComponent<AudioSource>().playOnAwake = false;
		// The sound field is private, so it is set by reflection.
		SetPrivate(card.AddComponent<Card>(), "m_tableCardSnd", Clip("TableCardSnd"));
		AddLabel(card);

		GameObject player = NewObject("Player", prefabs);
		player.AddComponent<SpriteRenderer>();
		// The timer sound is the AudioSource's own clip, while the chip sounds go into the
		// Player's private fields.
		AudioSource timerSnd = player.AddComponent<AudioSource>();
		timerSnd.playOnAwake = false;
		timerSnd.clip = Clip("TimerSnd");
		Player playerComp = player.AddComponent<Player>();
		SetPrivate(playerComp, "m_betChipsSnd", Clip("BetChipsSnd"));
		SetPrivate(playerComp, "m_rwdChipsSnd", Clip("RwdChipsSnd"));

		GameObject anim = NewObject("Anim", prefabs);
		anim.AddComponent<SpriteRenderer>();
		anim.AddComponent<Animator>();
		anim.AddComponent<AudioSource>().playOnAwake = false;
		anim.AddComponent<SpriteSheetAnimHandler>();

		GameObject uiText = NewObject("UIText", prefabs);
		uiText.AddComponent<Text>();
		GameObject chatText = NewObject("ChatText", prefabs);
		chatText.AddComponent<Text>();
		// Each chat line holds the UIText prefab it builds its text from.
		SetPrivate(chatText.AddComponent<ChatTextHandler>(), "m_uiTextPrefab", uiText);

		// 700x420 background with 200x70 button sprites. Popup puts it on the Popups sorting
		// layer.
		GameObject infoPopup = Popup("InfoPopup", prefabs, Spr("InfoPopupBG", 700, 420));
		InfoPopupHandler info = infoPopup.AddComponent<InfoPopupHandler>();
		SetPrivate(info, "m_okBtnSpr", Spr("InfoPopupOkBtn", 200, 70));
		SetPrivate(info, "m_noBtnSpr", Spr("InfoPopupNoBtn", 200, 70));

		GameObject quitPopup = Popup("QuitPopup", prefabs, Spr("QuitPopupBG", 700, 420));
		QuitPopupHandler quit = quitPopup.AddComponent<QuitPopupHandler>();
		SetPrivate(quit, "m_yesBtnSpr", Spr("QuitPopupYesBtn", 200, 70));
		SetPrivate(quit, "m_noBtnSpr", Spr("QuitPopupNoBtn", 200, 70));

		GameObject spinWheel = Popup("SpinWheel", prefabs, null);
		AudioSource spinSnd = spinWheel.AddComponent<AudioSource>();
		spinSnd.playOnAwake = false;
		spinSnd.clip = Clip("SpinWheelSnd");
		SpinWheelHandler spin = spinWheel.AddComponent<SpinWheelHandler>();
		// Only the material's name marks it; it uses the plain sprite shader.
		SetPrivate(spin, "m_desatBtnMat", new Material(Shader.Find("Sprites/Default")) { name = "DesaturateMaterial" });
		SetPrivate(spin, "m_rwdSnd", Clip("SpinRewardSnd"));

		// The scene's UI (a canvas at the stage centre).
		Transform canvas = NewObject("Canvas", null).transform;

		Image gameLogoBG = NewImage("GameLogoBG", canvas, Spr("GameLogoBG", 1280, 800));
		Image gameLogo = NewImage("GameLogo", canvas, Spr("GameLogo", 500, 250));
		gameLogo.transform.localPosition = new Vector3(0f, 60f, 0f);
		Image gameLogoLoader = NewImage("GameLogoLoader", canvas, Spr("GameLogoLoader", 400, 16));
		gameLogoLoader.transform.localPosition = new Vector3(0f, -150f, 0f);
		// The loader bar starts empty, and Program's show lists it as fill 0 until something fills
		// it.
		gameLogoLoader.fillAmount = 0f;

		// Background, Fill and Handle Images go to GameHandler's buy-in fields. The slider starts
		// hidden, and Run's slide refuses it until the game shows it.
		Slider buyInSlider = NewObject("BuyInSlider", canvas).AddComponent<Slider>();
		Image buyInBarBG = NewImage("Background", buyInSlider.transform, null);
		Image buyInBarFill = NewImage("Fill", buyInSlider.transform, null);
		Image buyInNav = NewImage("Handle", buyInSlider.transform, null);
		buyInSlider.transform.localPosition = new Vector3(0f, 70f, 0f);
		buyInSlider.gameObject.SetActive(false);

		Slider betSlider = NewObject("BetSlider", canvas).AddComponent<Slider>();
		// The bet slider is 40 wide and 300 tall.
		betSlider.GetComponent<RectTransform>().sizeDelta = new Vector2(40f, 300f);
		Image betBar = NewImage("Background", betSlider.transform, null);
		Image betBarNav = NewImage("Handle", betSlider.transform, null);
		betSlider.gameObject.SetActive(false);

		Image chat = NewImage("Chat", canvas, null);
		NewImage("ChatFrame", chat.transform, null);
		ScrollRect chatScroll = NewObject("ChatScroll", chat.transform).AddComponent<ScrollRect>();
		// The ScrollRect gets a Viewport with a Content child inside it.
		chatScroll.viewport = NewObject("Viewport", chatScroll.transform).AddComponent<RectTransform>();
		NewObject("Content", chatScroll.viewport).AddComponent<RectTransform>();
		chat.gameObject.SetActive(false);

		// The chat field starts hidden, so Run's type command refuses until the game shows it.
		InputField chatInput = NewObject("ChatInput", canvas).AddComponent<InputField>();
		chatInput.gameObject.SetActive(false);

		Image lobbyProfPic = NewImage("LobbyProfPic", canvas, Spr("ProfPicFrame", 120, 120));
		NewImage("Pic", lobbyProfPic.transform, null);
		lobbyProfPic.gameObject.SetActive(false);
		Image profileProfPic = NewImage("ProfileProfPic", canvas, null);
		NewImage("Pic", profileProfPic.transform, null);
		profileProfPic.gameObject.SetActive(false);

		// Scene objects drawn by the cameras.
		GameObject loadingPopup = NewSprite("LoadingPopup", null, Spr("LoadingPopup", 200, 200));
		loadingPopup.GetComponent<SpriteRenderer>().sortingLayerName = "Popups";
		// Order 50 on the Popups layer draws it above popups, which Popup puts at order 1.
		loadingPopup.GetComponent<SpriteRenderer>().sortingOrder = 50;
		loadingPopup.SetActive(false);
		GameObject patch1 = NewSprite("TransitionPatch1", null, Spr("TransitionPatch1", 1280, 800));
		// Both patches start hidden at (1408, -880). Patch 1 starts fully transparent, and patch 2
		// sits at z -1, in front of it.
		patch1.transform.localPosition = new Vector3(1408f, -880f, 0f);
		patch1.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 0f);
		patch1.SetActive(false);
		GameObject patch2 = NewSprite("TransitionPatch2", null, Spr("TransitionPatch2", 1280, 800));
		patch2.transform.localPosition = new Vector3(1408f, -880f, -1f);
		patch2.SetActive(false);
		GameObject vfx = NewObject("LobbyVFX", null);
		vfx.SetActive(false);
		GameObject chatIndicator = NewClip("ChatIndicator", null, Vector3.zero);
		chatIndicator.SetActive(false);
		GameObject levelUpAnim = NewClip("LevelUpAnim", null, Vector3.zero);
		levelUpAnim.SetActive(false);
		GameObject[] betChips = new GameObject[7];
		// Seven clips named BetChips0 to BetChips6, each with its mesh at the matching s_chipPos
		// offset, kept hidden until used.
		for (int i = 0; i < 7; i++)
		{
			betChips[i] = NewClip("BetChips" + i, null, s_chipPos[i]);
			betChips[i].SetActive(false);
		}

		// The GameHandler object: its fields are set before it wakes, as Unity's scene loading does.
		GameObject ghObj = NewObject("GameHandler", null);
		ghObj.SetActive(false);
		AudioSource music = ghObj.AddComponent<AudioSource>();
		music.playOnAwake = false;
		// Background music loops and waits to be started.
		music.loop = true;
		music.clip = Clip("BGMusic");
		GameHandler gh = ghObj.AddComponent<GameHandler>();
		gh.m_uiElementPrefab = uiElement;
		gh.m_btnPrefab = btn;
		gh.m_cardPrefab = card;
		gh.m_playerPrefab = player;
		gh.m_animPrefab = anim;
		gh.m_chatTextPrefab = chatText;
		// Popups with no inspector fields get only their handler component.
		gh.m_buyInPopupPrefab = Popup<BuyInPopupHandler>("BuyInPopup", prefabs);
		gh.m_profilePopupPrefab = Popup<ProfilePopupHandler>("ProfilePopup", prefabs);
		gh.m_avatarPopupPrefab = Popup<AvatarPopupHandler>("AvatarPopup", prefabs);
		gh.m_helpPopupPrefab = Popup<HelpPopupHandler>("HelpPopup", prefabs);
		gh.m_storePopupPrefab = Popup<StorePopupHandler>("StorePopup", prefabs);
		gh.m_specialSalePopupPrefab = Popup<SpecialSaleHandler>("SpecialSalePopup", prefabs);
		gh.m_spinWheelPrefab = spinWheel;
		gh.m_infoPopupPrefab = infoPopup;
		gh.m_quitPopupPrefab = quitPopup;
		gh.m_betSlider = betSlider;
		gh.m_betBarSpr = betBar;
		gh.m_betBarNavSpr = betBarNav;
		gh.m_buyInSlider = buyInSlider;
		gh.m_buyInBarBGSpr = buyInBarBG;
		gh.m_buyInBarFillSpr = buyInBarFill;
		gh.m_buyInNavSpr = buyInNav;
		gh.m_chat = chat;
		gh.m_chatInputTxtField = chatInput;
		gh.m_chatScroll = chatScroll;
		gh.m_chatIndicator = chatIndicator;
		gh.m_gameLogo = gameLogo;
		gh.m_gameLogoBG = gameLogoBG;
		gh.m_gameLogoLoader = gameLogoLoader;
		gh.m_gameLogoSpr = Spr("GameLogoBtn", 200, 200);
		gh.m_lobbyProfPic = lobbyProfPic;
		gh.m_profileProfPic = profileProfPic;
		gh.m_loadingPopup = loadingPopup;
		gh.m_transitionPatch1 = patch1;
		gh.m_transitionPatch2 = patch2;
		gh.m_vfx = vfx;
		gh.m_levelUpAnim = levelUpAnim;
		gh.m_betChipsAnim = betChips;
		gh.m_font = font;
		gh.m_fontMat = fontMat;
		gh.m_chipsToPotSnd = Clip("ChipsToPotSnd");
		gh.m_winSnd = Clip("WinSnd");
		// Controllers with only a name and no states.
		gh.m_gameLogoAnimCntrl = Controller("GameLogoAnim");
		gh.m_loseAnimCntrl = Controller("LoseAnim");
		gh.m_winAnimCntrl = Controller("WinAnim");

		// The inspector's event wiring.
		buyInSlider.onValueChanged.AddListener(gh.OnBuyInSlider);
		betSlider.onValueChanged.AddListener(gh.OnRaiseChangeValue);
		// The edited text is dropped, since SendChatTxt takes no parameter.
		chatInput.onEndEdit.AddListener(_ => gh.SendChatTxt());

		// Activation is the last step, after every field and listener is set.
		ghObj.SetActive(true);
		return gh;
	}

	static GameObject NewObject(string name, Transform parent)
	{
		GameObject go = new GameObject(name);
		if (parent != null)
			go.transform.SetParent(parent, false);
		return go;
	}

	static GameObject NewSprite(string name, Transform parent, Sprite spr)
	{
		GameObject go = NewObject(name, parent);
		go.AddComponent<SpriteRenderer>().sprite = spr;
		return go;
	}

	static Image NewImage(string name, Transform parent, Sprite spr)
	{
		Image img = NewObject(name, parent).AddComponent<Image>();
		img.sprite = spr;
		return img;
	}

	// A popup prefab: a sprite on the popup layer (its Init sets the sprite unless given here).
	static GameObject Popup(string name, Transform prefabs, Sprite spr)
	{
		GameObject go = NewSprite(name, prefabs, spr);
		go.GetComponent<SpriteRenderer>().sortingLayerName = "Popups";
		// Order 1 on the Popups layer puts these below the loading popup's 50.
		go.GetComponent<SpriteRenderer>().sortingOrder = 1;
		return go;
	}

	static GameObject Popup<T>(string name, Transform prefabs) where T : Component
	{
		GameObject go = Popup(name, prefabs, null);
		go.AddComponent<T>();
		return go;
	}

	// Child 0 "Text": the label of a button or card.
	static void AddLabel(GameObject go)
	{
		// ButtonHandler reads GetChild(0), so the label must be the first child, and
		// Program.Collect merges a child named "Text" into its parent's entry.
		GameObject txt = NewObject("Text", go.transform);
		txt.AddComponent<MeshRenderer>();
		txt.AddComponent<TextMesh>();
	}

	// A GAF clip; its child 0 carries the mesh whose colours hold the clip's alpha.
	static GameObject NewClip(string name, Transform parent, Vector3 meshPos)
	{
		GameObject go = NewObject(name, parent);
		GameObject mesh = NewObject("Mesh", go.transform);
		mesh.transform.localPosition = meshPos;
		mesh.AddComponent<MeshFilter>();
		go.AddComponent<GAFMovieClip>();
		return go;
	}

	static Sprite Spr(string name, int w, int h)
	{
		// A blank w by h texture with the pivot at its centre and 1 pixel per unit, so
		// Spr("GameLogo", 500, 250) is 500 by 250 units on the stage.
		return Sprite.Create(new Texture2D(w, h) { name = name }, new Rect(0, 0, w, h), new Vector2(.5f, .5f), 1f);
	}

	static AudioClip Clip(string name)
	{
		// 22050 samples at 22050 Hz on one channel make a silent one-second clip, not streamed.
		return AudioClip.Create(name, 22050, 1, 22050, false);
	}

	static RuntimeAnimatorController Controller(string name)
	{
		return new RuntimeAnimatorController { name = name };
	}

	// Sets a private [SerializeField] field, as the inspector does.
	static void SetPrivate(object target, string field, object value)
	{
		// Instance fields only, public or not. If the name doesn't match, GetField returns null
		// and SetValue throws, so Build fails at this call.
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
	}
}
