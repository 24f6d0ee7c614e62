/*
 * Downloads a remote XML settings file and keeps the child nodes of its rooms, lvls,
 * notifications, avatarPos, ads and players sections in lists, plus two single numeric flags.
 * Getters read and parse node attributes on each call rather than caching values. GetInstance
 * creates the component on a new GameObject on first access, and LoadXml starts the download
 * coroutine. That coroutine retries a second after any download error and sets IsLoaded only once
 * every section has parsed, so callers must wait for IsLoaded before using any getter. While
 * loading rooms it also makes one PurchaseHandler call per room, in room order.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Xml;
using System.Globalization;
using System.Collections.Generic;
public class GameSettings : MonoBehaviour {

    /// <summary>
    /// Set lazily by GetInstance and reused afterwards.
    /// </summary>
    private static GameSettings m_instance;

    private bool m_isLoaded;

    /// <summary>
    /// Version read from the forceUpdate node; ForceUpdate compares Global.version against it.
    /// </summary>
    private int m_forceUpdateVer;

    /// <summary>
    /// Raw integer from the vfx node's active attribute, returned unchanged by ShowVFX.
    /// </summary>
    private int m_showVFX;

    /// <summary>
    /// Each list keeps one section's child nodes in document order. Room, notification, avatar, ad
    /// and player getters take a zero-based index into their list, while level getters map level N
    /// to index N-1.
    /// </summary>
    private List<XmlNode> m_rooms = new List<XmlNode>();
    private List<XmlNode> m_lvls = new List<XmlNode>();
    private List<XmlNode> m_notifications = new List<XmlNode>();
    private List<XmlNode> m_avatarPos = new List<XmlNode>();
    private List<XmlNode> m_ads = new List<XmlNode>();
    private List<XmlNode> m_players = new List<XmlNode>();

    public static GameSettings GetInstance {
		get {
			if (m_instance == null) {
				GameObject go = new GameObject("GameSettings");
				m_instance = go.AddComponent <GameSettings>();
			}
			return m_instance;
		}
	}
    
    public void LoadXml()
    {
        StartCoroutine("XmlLoad");
    }

    IEnumerator XmlLoad()
    {
        // Appending Global.xmlVersion as a query value gives a distinct URL for each version.
        WWW xmlFile = new WWW(Global.gameSettingsUrl + "?v=" + Global.xmlVersion);
        yield return xmlFile;

        // A failed download is tried again a second later; the game waits for IsLoaded.
        if (!string.IsNullOrEmpty(xmlFile.error))
        {
            xmlFile.Dispose();
            yield return new WaitForSeconds(1f);
            // A new coroutine is started and this one ends, so retries continue with no limit
            // until a download succeeds.
            StartCoroutine("XmlLoad");
            yield break;
        }

        XmlDocument xml = new XmlDocument();
        // With no resolver the parser does not fetch external resources, such as DTDs, that the
        // document refers to.
        xml.XmlResolver = null;
        xml.LoadXml(xmlFile.text);
        xmlFile.Dispose();

        XmlNode root = xml.DocumentElement;
        //Add Rooms
        XmlNodeList nodes = root.SelectNodes("descendant::rooms");
        // Only the first rooms element is read. If there is none, nodes[0] is null, accessing
        // ChildNodes throws, the coroutine stops and IsLoaded stays false.
        nodes = nodes[0].ChildNodes;
        for (int i = 0; i < nodes.Count; i++)
        {
            m_rooms.Add(nodes[i]);
            // A room registers its unlock_purchase id only when it has both locked and
            // unlock_purchase attributes. Every other room registers null, so there is exactly one
            // entry per room.
            if (m_rooms[i].Attributes["locked"] != null && m_rooms[i].Attributes["unlock_purchase"] != null)
            {
                PurchaseHandler.GetInstance.AddRoomUnlockPurchaseIds(m_rooms[i].Attributes["unlock_purchase"].Value);
            }
            else
            {
                PurchaseHandler.GetInstance.AddRoomUnlockPurchaseIds(null);
            }
        }

        //Add Levels
        XmlNodeList nodesLvl = root.SelectNodes("descendant::lvls");
        // Levels come from the first lvls element in order; the node at index N-1 describes level
        // N.
        nodesLvl = nodesLvl[0].ChildNodes;
        for (int i = 0; i < nodesLvl.Count; i++)
        {
            m_lvls.Add(nodesLvl[i]);
        }

        //Add Notifications
        XmlNodeList nodesNotif = root.SelectNodes("descendant::notifications");
        nodesNotif = nodesNotif[0].ChildNodes;
        for (int i = 0; i < nodesNotif.Count; i++)
        {
            m_notifications.Add(nodesNotif[i]);
        }

        //Add Avatar Positions
        XmlNodeList nodesAvatar = root.SelectNodes("descendant::avatarPos");
        nodesAvatar = nodesAvatar[0].ChildNodes;
        for (int i = 0; i < nodesAvatar.Count; i++)
        {
            m_avatarPos.Add(nodesAvatar[i]);
        }

        //Ads
        XmlNodeList nodesAds = root.SelectNodes("descendant::ads");
        nodesAds = nodesAds[0].ChildNodes;
        for (int i = 0; i < nodesAds.Count; i++)
        {
            m_ads.Add(nodesAds[i]);
        }

        //ForceUpdate flag
        m_forceUpdateVer = int.Parse(root.SelectNodes("descendant::forceUpdate")[0].Attributes["ver"].Value);

        //Players
        XmlNodeList nodesPlayers = root.SelectNodes("descendant::players");
        nodesPlayers = nodesPlayers[0].ChildNodes;
        for (int i = 0; i < nodesPlayers.Count; i++)
        {
            m_players.Add(nodesPlayers[i]);
        }

        //VFX
        m_showVFX = int.Parse(root.SelectNodes("descendant::vfx")[0].Attributes["active"].Value);

        // Set last, so IsLoaded becomes true only after every section above has been read.
        m_isLoaded = true;
    }

    public bool IsLoaded
    {
        get
        {
            return m_isLoaded;
        }
    }

    public int TotalRooms
    {
        get
        {
            return m_rooms.Count;
        }
    }

    public int Notifications
    {
        get
        {
            return m_notifications.Count;
        }
    }

    public int GetRepeatNotification(int id)
    {
        // id is a position in the notifications list, not the notification's own id attribute;
        // GetNotificationId returns that attribute.
        return int.Parse(m_notifications[id].Attributes["repeat"].Value);
    }

    public int GetNotificationId(int id)
    {
        return int.Parse(m_notifications[id].Attributes["id"].Value);
    }

    public int GetNotificationTime(int id)
    {
        return int.Parse(m_notifications[id].Attributes["time"].Value);
    }

    public string GetNotificationTitle(int id)
    {
        return m_notifications[id].Attributes["title"].Value;
    }

    public string GetNotificationMsg(int id)
    {
        return m_notifications[id].Attributes["text"].Value;
    }

    public int GetAdsRwd
    {
        get
        {
            // Levels at or beyond the node count read the last node, and lower levels read node
            // level-1. E.g. with 10 nodes, level 3 reads index 2 and level 12 reads index 9.
            if (Global.level >= m_lvls.Count)
            {
                return int.Parse(m_lvls[m_lvls.Count-1].Attributes["adsRwd"].Value);
            }
            return int.Parse(m_lvls[Global.level - 1].Attributes["adsRwd"].Value);
        }
    }

    public int GetDailyBonus
    {
        get
        {
            // Same level clamping as GetAdsRwd, reading dailybonus.
            if (Global.level >= m_lvls.Count)
            {
                return int.Parse(m_lvls[m_lvls.Count-1].Attributes["dailybonus"].Value);
            }
            return int.Parse(m_lvls[Global.level - 1].Attributes["dailybonus"].Value);
        }
    }

    public int GetNextDailyBonusTime
    {
        get
        {
            // Same level clamping as GetAdsRwd, reading the level's time attribute.
            if (Global.level >= m_lvls.Count)
            {
                return int.Parse(m_lvls[m_lvls.Count-1].Attributes["time"].Value);
            }
            return int.Parse(m_lvls[Global.level - 1].Attributes["time"].Value);
        }
    }

    public string GetRoomIconUrlById(int id)
    {
        // Room getters index rooms from zero. A missing attribute makes the indexer return null,
        // so reading Value throws.
        return m_rooms[id].Attributes["img"].Value;
    }

    public string GetRoomTableUrlById(int id)
    {
        return m_rooms[id].Attributes["table"].Value;
    }

    public string GetRoomBGUrlById(int id)
    {
        return m_rooms[id].Attributes["bg"].Value;
    }

    public string GetRoomNameById(int id)
    {
        return m_rooms[id].Attributes["name"].Value;
    }

    public long GetMinBuyInForRoom(int id)
    {
        // Buy-in and bet amounts are parsed as long, unlike the XP values, which are int.
        return long.Parse(m_rooms[id].Attributes["min_buyin"].Value);
    }

    public long GetMaxBuyInForRoom(int id)
    {
        return long.Parse(m_rooms[id].Attributes["max_buyin"].Value);
    }

    public long GetMinBetForRoom(int id)
    {
        return long.Parse(m_rooms[id].Attributes["min_bet"].Value);
    }

    public int GetCallXPForRoom(int id)
    {
        return int.Parse(m_rooms[id].Attributes["call_xp"].Value);
    }

    public int GetCheckXPForRoom(int id)
    {
        return int.Parse(m_rooms[id].Attributes["check_xp"].Value);
    }

    public int GetRaiseXPForRoom(int id)
    {
        return int.Parse(m_rooms[id].Attributes["raise_xp"].Value);
    }

    public int GetFoldXPForRoom(int id)
    {
        return int.Parse(m_rooms[id].Attributes["fold_xp"].Value);
    }

    public float GetReqXPForLevel(int id)
    {
        // Same clamping as GetAdsRwd but on the given level. Invariant culture makes a dot the
        // decimal separator whatever the device locale is.
        if (id >= m_lvls.Count)
        {
            return float.Parse(m_lvls[m_lvls.Count-1].Attributes["req_xp"].Value, CultureInfo.InvariantCulture);
        }
        return float.Parse(m_lvls[id-1].Attributes["req_xp"].Value, CultureInfo.InvariantCulture);
    }

    public int GetRwdForLevel(int id)
    {
        if (id >= m_lvls.Count)
        {
            return int.Parse(m_lvls[m_lvls.Count-1].Attributes["rwd"].Value);
        }
        return int.Parse(m_lvls[id-1].Attributes["rwd"].Value);
    }

    public Vector3 GetAvatarPos(int id)
    {
        // Both coordinates are parsed with invariant culture, and z is always 0.
        return new Vector3(float.Parse(m_avatarPos[id].Attributes["x"].Value, CultureInfo.InvariantCulture), float.Parse(m_avatarPos[id].Attributes["y"].Value, CultureInfo.InvariantCulture), 0);
    }

    public Vector3 GetAvatarScale(int id)
    {
        float scale = float.Parse(m_avatarPos[id].Attributes["scale"].Value, CultureInfo.InvariantCulture);
        // Uniform scale on x and y; z is kept at 1.
        return new Vector3(scale, scale, 1.0f);
    }

    public string GetAdName(int id)
    {
        return m_ads[id].Attributes["name"].Value;
    }

    public int IsAdActive(int id)
    {
        // Returns the raw integer from the active attribute, not a bool.
        return int.Parse(m_ads[id].Attributes["active"].Value); 
    }

    public int ForceUpdate
    {
        get
        {
            // Returns 1 when the running version is at or below the file's version. E.g. ver 12
            // gives 1 for versions 1 through 12 and 0 for 13.
            if (Global.version <= m_forceUpdateVer)
            {
                return 1;
            }
            return 0;
        }
    }

    public int ShowVFX
    {
        get
        {
            return m_showVFX;
        }
    }

    public int GetProfPicIdByName(string name)
    {
        // Linear search on the name attribute: the first match wins, and an unknown name returns
        // 0.
        for (int i = 0; i < m_players.Count; i++)
        {
            if (m_players[i].Attributes["name"].Value == name)
            {
                return int.Parse(m_players[i].Attributes["picId"].Value);
            }
        }
        return 0;
    }

    public int GetIsRoomLockedById(int id)
    {
        // A room with no locked attribute counts as unlocked and returns 0.
        if (m_rooms[id].Attributes["locked"] != null)
        {
            return int.Parse(m_rooms[id].Attributes["locked"].Value);
        }
        return 0;
    }

    public string GetLockedRoomIconUrlById(int id)
    {
        return m_rooms[id].Attributes["locked_img"].Value;
    }

    public string GetLockedRoomChipsBtnUrlById(int id)
    {
        return m_rooms[id].Attributes["unlock_chips_btn"].Value;
    }

    public string GetLockedRoomPurchaseBtnUrlById(int id)
    {
        return m_rooms[id].Attributes["unlock_purchase_btn"].Value;
    }

    /// <summary>
    /// id is a level here. Rooms are scanned in order, and only the first room that qualifies is
    /// unlocked: it must be locked, not yet in Global.userUnlockedRooms, and have an unlock_lvl
    /// other than -1 that is at or below id. Its name is added to that list and true is returned.
    /// E.g. rooms with unlock_lvl 3 and 5 at level 5 need two calls. A locked room that is not yet
    /// unlocked must carry unlock_lvl, or the parse throws.
    /// </summary>
    public bool GetRoomUnlockByLvl(int id)
    {
        for (int i = 0; i < m_rooms.Count; i++)
        {
            if (GetIsRoomLockedById(i) == 1 && Global.userUnlockedRooms.IndexOf(GetRoomNameById(i)) == -1 && int.Parse(m_rooms[i].Attributes["unlock_lvl"].Value) != -1 && int.Parse(m_rooms[i].Attributes["unlock_lvl"].Value) <= id)
            {
                Global.userUnlockedRooms.Add(GetRoomNameById(i));
                return true;
            }
        }
        return false;
    }

    public long GetLockedRoomChipsById(int id)
    {
        return long.Parse(m_rooms[id].Attributes["unlock_chips"].Value);
    }

    public long GetRoomUnlockRwdByName(string roomName)
    {
        // Matches on the first room with that name; an unknown name returns 0.
        for (int i = 0; i < m_rooms.Count; i++)
        {
            if (m_rooms[i].Attributes["name"].Value == roomName)
            {
                return long.Parse(m_rooms[i].Attributes["unlock_purchase_rwd"].Value);
            }
        }
        return 0;
    }

    public int GetRoomIdByName(string roomName)
    {
        // Returns the zero-based index of the first room with that name, or 0 when no room
        // matches.
        for (int i = 0; i < m_rooms.Count; i++)
        {
            if (m_rooms[i].Attributes["name"].Value == roomName)
            {
                return i;
            }
        }
        return 0;
    }
}
