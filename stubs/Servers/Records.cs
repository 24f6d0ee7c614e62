// Stand-in for the game backend's player database: records kept in memory (not the real server).
using System;
using System.Collections.Generic;

namespace Servers
{
	/// <summary>One player's record, as getInitData.php reports it. Change it only under Store.Lock.</summary>
	public class PlayerRecord
	{
		public string Id, Name, DeviceId;
		public long Chips;
		public int Xp, Level, AvatarId;
		public int TotalHands, TotalWins, BestHand;
		public long BestBet, BestWin;
		public DateTime LoginBonusAt, SpinBonusAt;
		public int SpinRem, SpinDays, SpinMissed;
		public List<string> UnlockedRooms = new List<string>();
		public List<string> Purchases = new List<string>();
	}

	/// <summary>
	/// Player records by id: guests have negative ids ("-1", "-2", ...) and are found by device id,
	/// Facebook users have their positive Facebook id.
	/// </summary>
	public static class Store
	{
		public static readonly object Lock = new object();
		static readonly Dictionary<string, PlayerRecord> s_byId = new Dictionary<string, PlayerRecord>();
		static readonly Dictionary<string, PlayerRecord> s_byDevice = new Dictionary<string, PlayerRecord>();
		static readonly HashSet<string> s_tokens = new HashSet<string>();
		static long s_lastGuest;

		public static PlayerRecord Get(string id)
		{
			lock (Lock)
			{
				PlayerRecord r;
				return id != null && s_byId.TryGetValue(id, out r) ? r : null;
			}
		}

		public static PlayerRecord GetGuest(string deviceId)
		{
			lock (Lock)
			{
				PlayerRecord r;
				return s_byDevice.TryGetValue(deviceId, out r) ? r : null;
			}
		}

		/// <summary>Adds a record; a guest (DeviceId set, Id null) gets the next negative id.</summary>
		public static PlayerRecord Add(PlayerRecord r)
		{
			lock (Lock)
			{
				if (r.Id == null)
				{
					r.Id = (--s_lastGuest).ToString();
				}
				s_byId[r.Id] = r;
				if (r.DeviceId != null)
				{
					s_byDevice[r.DeviceId] = r;
				}
				return r;
			}
		}

		/// <summary>False when the purchase token was already used.</summary>
		public static bool UseToken(string token)
		{
			lock (Lock)
			{
				return s_tokens.Add(token);
			}
		}
	}
}
