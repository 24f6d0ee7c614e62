using UnityEngine;
using System;
using System.Collections.Generic;
/// <summary>
/// Game-wide settings and the signed-in player's session state, read and written as Global.x
/// from every script.
/// </summary>
public static class Global
{
    // Where the servers are: the backend/asset HTTP server and the game server.
    public static string appUrl = "http://127.0.0.1:18080/";
    public static string assetsUrl = appUrl + "assets/";
    public static string assetBundlesUrl = appUrl + "bundles/";
    public static string adminPopupUrl = appUrl + "bundles/";
    public static string gameSettingsUrl = appUrl + "data/gamesettings.xml";
    public static string msgSettingsUrl = appUrl + "data/msgsettings.xml";
    public static string sfsHost = "127.0.0.1";
    public static int sfsPort = 19933;

    // Build: the app version compared with the settings' forceUpdate ver, and the cache buster
    // of the two XML files.
    public static int version = 1;
    public static int xmlVersion = 1;
    public static string platform = "android";

    // Device; GameHandler.Start fills these.
    public static string deviceId = string.Empty;
    public static string macId = string.Empty;

    // Ad network ids.
    public static string AdmobId = "admob-interstitial";
    public static string UnityAdsId = "unity-ads-game";

    // Analytics event names.
    public static string ANALYTICS_ADS_FAILED = "ads_failed";
    public static string ANALYTICS_ADS_SUCCESS = "ads_success";
    public static string ANALYTICS_ENTER_LOBBY = "enter_lobby";
    public static string ANALYTICS_ENTER_ROOM = "enter_room";
    public static string ANALYTICS_ERROR_CLEANUP = "error_cleanup";
    public static string ANALYTICS_GAME_WHEEL_SPIN = "game_wheel_spin";
    public static string ANALYTICS_INVITE_FRIENDS = "invite_friends";
    public static string ANALYTICS_LEVEL_UP = "level_up";
    public static string ANALYTICS_PLAY_NOW = "play_now";
    public static string ANALYTICS_PURCHASE_FAILED = "purchase_failed";
    public static string ANALYTICS_PURCHASE_SUCCESS = "purchase_success";
    public static string ANALYTICS_SPECIAL_SALE_CLICK = "special_sale_click";
    public static string ANALYTICS_STORE_CLICK = "store_click";
    public static string ANALYTICS_UNLOCK_ROOM = "unlock_room";
    public static string ANALYTICS_UNLOCK_ROOM_ERROR = "unlock_room_error";
    public static string ANALYTICS_WINNER = "winner";

    // The player. Before the first getInitData.php reply the player is not known yet: userId "0"
    // (no record; the backend finds or creates the guest by dev_id), named "Guest" with no e-mail,
    // as after a Facebook sign-out. The reply then sets the real id (negative for guests).
    public static string userId = "0";
    public static string playerName = "Guest";
    public static string playerEmail = string.Empty;
    public static Sprite profPic;
    public static long chipBalance;
    public static int level = 1;
    public static int xp;
    public static int assetBundleVersion;

    // Stats; bestHand -1 = none yet (lower codes are better hands).
    public static int totalHands;
    public static int totalWins;
    public static int bestHand = -1;
    public static long bestBet;
    public static long bestWin;

    // Server clock (advanced by GameHandler.Update) and the times the daily and spin bonuses are due.
    public static DateTime serverTime;
    public static DateTime remainingTimeForLoginBonus;
    public static DateTime remainingTimeForSpinBonus;

    public static List<string> userUnlockedRooms = new List<string>();

    // Spin wheel.
    public static int spinRem;
    public static int spinCollectedDays;
    public static int spinMissedDays;
    public static bool canShowSpinWheel;

    // Room and hand; mySeatNo -1 = not seated; gameType "texas" or "omaha".
    public static int currentRoomIndx;
    public static int mySeatNo = -1;
    public static string gameType = "texas";
    public static int gameId;
    public static long roundRaise;
    public static bool isPreFlopBettingRound;
    public static bool foldClicked;
    public static bool canMakeRoomJoin;

    // Preferences kept in PlayerPrefs ("sfx_mute", "bg_mute", "ratingP"): 0 or 1.
    public static int sfxMute;
    public static int bgMute;
    public static int ratingPopupPref;
}
