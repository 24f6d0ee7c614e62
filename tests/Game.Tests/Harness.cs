// Test harness: the servers in-process, the example's scene, and stepping the engine until a condition holds.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Servers;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Harness
{
	public const float Frame = 0.04f;
	static Backend s_backend;
	static int s_httpPort;
	static GameServer s_gameServer;
	static int s_device;
	// Global's starting values, put back for each new game (a type initializer runs only once).
	static readonly (FieldInfo field, object value)[] s_globalStart = typeof(Global).GetFields(BindingFlags.Public | BindingFlags.Static)
		.Select(f => (f, f.GetValue(null))).ToArray();

	public static string DataDir { get { return Path.Combine(AppContext.BaseDirectory, "data"); } }

	// A new start of the game: an empty scene, Global at its starting values pointed at the in-process
	// servers (a fresh game server, a new device so a new guest), the stand-ins' test switches off.
	public static GameHandler NewGame()
	{
		if (s_backend == null)
		{
			s_backend = new Backend(DataDir);
			s_httpPort = s_backend.Start(0);
		}
		if (s_gameServer != null) s_gameServer.Stop();
		s_gameServer = new GameServer(DataDir) { BotPause = 0, HandPause = 0 };
		int gamePort = s_gameServer.Start(0);

		Engine.Reset();
		foreach ((FieldInfo field, object value) in s_globalStart)
			field.SetValue(null, value is List<string> list ? new List<string>(list) : value);
		Global.appUrl = "http://127.0.0.1:" + s_httpPort + "/";
		Global.assetsUrl = Global.appUrl + "assets/";
		Global.assetBundlesUrl = Global.appUrl + "bundles/";
		Global.adminPopupUrl = Global.appUrl + "bundles/";
		Global.gameSettingsUrl = Global.appUrl + "data/gamesettings.xml";
		Global.msgSettingsUrl = Global.appUrl + "data/msgsettings.xml";
		Global.sfsPort = gamePort;
		SystemInfo.deviceUniqueIdentifier = "test-device-" + (++s_device) + "-" + Guid.NewGuid().ToString("N");
		PlayerPrefs.FilePath = Path.Combine(Path.GetTempPath(), "poker-test-prefs-" + Guid.NewGuid().ToString("N") + ".json");
		UnityEngine.Purchasing.BillingStandIn.Paid = false;
		if (Facebook.Unity.FB.IsLoggedIn) Facebook.Unity.FB.LogOut();
		return SceneBuilder.Build();
	}

	// The in-process game server (tests set its Deck).
	public static GameServer GameServer { get { return s_gameServer; } }

	// Steps frames until the condition holds; downloads in flight are waited for between frames.
	// Fails after timeoutSeconds of waiting (the servers answer on their own threads), or as soon as a script threw.
	public static void StepUntil(Func<bool> condition, float timeoutSeconds = 60f, string what = null)
	{
		System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
		while (clock.Elapsed.TotalSeconds < timeoutSeconds)
		{
			Engine.Step(Frame);
			Assert.True(Engine.Errors.Count == 0, "script error: " + (Engine.Errors.Count > 0 ? Engine.Errors[0].ToString() : ""));
			if (condition()) return;
			Engine.WaitForDownloads(10000);
			Thread.Yield();
		}
		Assert.Fail("timed out waiting for " + (what ?? "the condition"));
	}

	// Steps the given game time (animations, tweens), failing on a script error.
	public static void Run(float seconds)
	{
		for (float t = 0; t < seconds; t += Frame)
		{
			Engine.Step(Frame);
			Assert.True(Engine.Errors.Count == 0, "script error: " + (Engine.Errors.Count > 0 ? Engine.Errors[0].ToString() : ""));
		}
	}

	// From a new start to the built lobby (the special-sale popup open); with a settings file, the game
	// loads that file of the backend's data folder in place of gamesettings.xml.
	public static GameHandler ToLobby(string settingsFile = null)
	{
		GameHandler gh = NewGame();
		if (settingsFile != null)
			Global.gameSettingsUrl = Global.appUrl + "data/" + settingsFile;
		StepUntil(() => Shown("m_playNowBtnSpr") && Shown("m_specialSaleCloseBtnSpr"), what: "the lobby");
		return gh;
	}

	// From a new start to the lobby with the special sale and the spin wheel (which opens after it) closed;
	// with a game type, its tab is chosen and checked.
	public static GameHandler ToClearLobby(string gameType = null, string settingsFile = null)
	{
		GameHandler gh = ToLobby(settingsFile);
		CloseSpecialSaleAndSpinWheel();
		if (gameType == "omaha")
			Click("m_omahaBtnNotSelctdSpr");
		if (gameType != null)
			Assert.Equal(gameType, Global.gameType);
		return gh;
	}

	// In the lobby with the special sale open: closes it and the spin wheel that opens after it.
	public static void CloseSpecialSaleAndSpinWheel()
	{
		Click("m_specialSaleCloseBtnSpr");
		StepUntil(() => Shown("m_spinWheelCrossBtnSpr"), what: "the spin wheel after the sale");
		Run(1);   // its opening tweens end first (closing within 0.3 s throws in SpinWheelHandler's day tween)
		Click("m_spinWheelCrossBtnSpr");
		StepUntil(() => !Shown("m_spinWheelSpr") && !Shown("m_spinWheelCrossBtnSpr"), what: "the spin wheel to close");
	}

	// What the example's `show` prints; whether it lists a sprite name or a text.
	public static string Show() { return Program.Run("show"); }

	public static bool Shown(string label)
	{
		string s = Show();
		return s.Contains("sprite " + label + "  ") || s.Contains("\"" + label + "\"");
	}

	// The example's `click LABEL [N]`; the object must be there and enabled.
	public static void Click(string label, int n = 1)
	{
		string r = Program.Run("click " + label + (n > 1 ? " " + n : ""));
		Assert.True(r.StartsWith("clicked") && !r.Contains("(disabled)"), r);
	}

	// Whether any part of what `show` prints holds the text (a notice's words, part of a line).
	public static bool Showing(string part) { return Show().Contains(part); }

	// The `show` line of the object with this sprite name or text (null when not on screen).
	public static string Line(string label)
	{
		return Show().Split('\n').FirstOrDefault(l => l.Contains("sprite " + label + "  ") || l.Contains("\"" + label + "\""));
	}

	// Whether the object with this sprite name or text is on screen as an enabled button.
	public static bool Enabled(string label) { string l = Line(label); return l != null && l.EndsWith("[button]"); }

	// Waits for the notice holding the part, clicks its OK and waits for it to close.
	public static void CloseNotice(string part)
	{
		StepUntil(() => Showing(part), what: "the notice \"" + part + "\"");
		Click("OK");
		StepUntil(() => !Showing(part), what: "the notice to close");
	}

	// A click on a room arrow of the lobby, then the wait until both arrows are back after the slide.
	public static void ClickRoomArrow(string arrow)
	{
		Click(arrow);
		StepUntil(() => Enabled("m_prevBtnSpr") && Enabled("m_nxtBtnSpr"), what: "the room arrows after " + arrow);
	}

	// A click on the Rookie room in the lobby, then the wait for its buy-in popup.
	public static void OpenRookieBuyIn()
	{
		Click("room_rookie");
		StepUntil(() => Shown("m_buyInPlayBtnSpr"), what: "the buy-in popup");
	}

	// The seat object at the table that the condition picks (Player.Init puts them under GameHandler), or null.
	public static Player Seat(Func<Player, bool> which)
	{
		Transform t = GameObject.Find("GameHandler").transform;
		for (int i = 0; i < t.childCount; i++)
		{
			Player p = t.GetChild(i).GetComponent<Player>();
			if (p != null && t.GetChild(i).gameObject.activeInHierarchy && which(p))
				return p;
		}
		return null;
	}

	// The backend's record of this game's player.
	public static PlayerRecord Record { get { return Store.Get(Global.userId); } }

	public static void SetRecordChips(long chips) { lock (Store.Lock) Record.Chips = chips; }
}
