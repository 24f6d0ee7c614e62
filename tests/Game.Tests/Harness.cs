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

	// A second client of the same game server (its own connection), for other players at the table.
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

	// From a new start to the built lobby (the special-sale popup open).
	public static GameHandler ToLobby()
	{
		GameHandler gh = NewGame();
		StepUntil(() => Shown("m_playNowBtnSpr") && Shown("m_specialSaleCloseBtnSpr"), what: "the lobby");
		return gh;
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

	// The backend's record of this game's player.
	public static PlayerRecord Record { get { return Store.Get(Global.userId); } }
}
