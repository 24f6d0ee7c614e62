// Stand-in for the game's PHP web backend and asset server (not the real server).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Xml;

namespace Servers
{
	/// <summary>
	/// HTTP on 127.0.0.1: the *.php endpoints the game calls (player records in Store), the settings
	/// XML under /data/, bundle manifests under /bundles/NAME and blank PNGs for any .png/.jpg path.
	/// </summary>
	public class Backend
	{
		const long StartChips = 5000;
		const string DateFmt = "yyyy-MM-dd HH:mm:ss";
		// Products the billing stand-in sells: the five store packs (rewards as getInitData's field
		// 14 reports them), the special-sale packs (as specialSale.php reports them); room unlocks
		// come from the rooms' unlock_purchase attributes in gamesettings.xml.
		static readonly string[] StoreSkus = { "chips_pack_1", "chips_pack_2", "chips_pack_3", "chips_pack_4", "chips_pack_5" };
		static readonly long[] StoreRwds = { 10000, 25000, 60000, 150000, 400000 };
		static readonly string[] SaleSkus = { "special_sale_1", "special_sale_2" };
		static readonly long[] SaleRwds = { 30000, 80000 };
		const string SaleReply = "specialsale,1,2,420:270:0,-180:-200:0,180:-200:0,";
		// The spin wheel's prizes (SpinWheelHandler holds the same list).
		static readonly int[] WheelRwds = { 500, 1000, 1500, 2000, 2500, 3000, 3500, 4000, 4500, 5000 };
		// Image sizes by file-name prefix; other images are 100x100.
		static readonly (string prefix, int w, int h)[] Art = {
			("lobbybg", 1280, 800), ("bg_", 1280, 800), ("table_", 1000, 520), ("room_", 380, 300),
			("btn_", 150, 60), ("feedimgspin", 600, 315), ("fb_", 200, 200) };
		static readonly Dictionary<(int, int), byte[]> s_pngs = new Dictionary<(int, int), byte[]>();

		readonly string m_dataDir;
		readonly string m_bundleDir = Path.Combine(AppContext.BaseDirectory, "bundles");
		readonly List<XmlElement> m_rooms, m_lvls;
		readonly int m_avatarCount;
		HttpListener m_listener;

		public Backend(string dataDir)
		{
			m_dataDir = dataDir;
			XmlDocument xml = new XmlDocument();
			xml.XmlResolver = null;
			xml.Load(Path.Combine(dataDir, "gamesettings.xml"));
			m_rooms = xml.SelectSingleNode("//rooms").ChildNodes.OfType<XmlElement>().ToList();
			m_lvls = xml.SelectSingleNode("//lvls").ChildNodes.OfType<XmlElement>().ToList();
			m_avatarCount = xml.SelectSingleNode("//avatarPos").ChildNodes.OfType<XmlElement>().Count();
		}

		public int Start(int port)
		{
			if (port == 0)
			{
				TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
			}
			m_listener = new HttpListener();
			m_listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			m_listener.Start();
			HttpListener listener = m_listener;
			Task.Run(async () => {
				while (listener.IsListening)
				{
					HttpListenerContext ctx;
					try { ctx = await listener.GetContextAsync(); }
					catch (Exception) { break; }
					_ = Task.Run(() => Handle(ctx));
				}
			});
			return port;
		}

		public void Stop()
		{
			if (m_listener != null)
			{
				m_listener.Close();
				m_listener = null;
			}
		}

		void Handle(HttpListenerContext ctx)
		{
			string path = Uri.UnescapeDataString(ctx.Request.Url.AbsolutePath);
			string file = path.Substring(path.LastIndexOf('/') + 1);
			byte[] body = null;
			string type = "text/plain";
			try
			{
				if (path.EndsWith(".php"))
				{
					body = Encoding.UTF8.GetBytes(Php(file, Query(ctx.Request.Url.Query), ctx.Request.Url.Authority));
				}
				else if (path == "/data/" + file && file.EndsWith(".xml") && File.Exists(Path.Combine(m_dataDir, file)))
				{
					body = File.ReadAllBytes(Path.Combine(m_dataDir, file));
					type = "text/xml";
				}
				else if (path == "/bundles/" + file && file.All(c => char.IsLetterOrDigit(c) || c == '_') && File.Exists(Path.Combine(m_bundleDir, file + ".txt")))
				{
					// The manifest without its "//" header comment.
					body = Encoding.UTF8.GetBytes(string.Join("\n", File.ReadAllLines(Path.Combine(m_bundleDir, file + ".txt")).Where(l => !l.StartsWith("//"))));
				}
				else if (file.EndsWith(".png") || file.EndsWith(".jpg"))
				{
					string name = file.ToLowerInvariant();
					(string prefix, int w, int h) art = Art.FirstOrDefault(a => name.StartsWith(a.prefix));
					body = art.prefix != null ? Png(art.w, art.h) : Png(100, 100);
					type = "image/png";
				}
				ctx.Response.StatusCode = body != null ? 200 : 404;
				body = body ?? Encoding.UTF8.GetBytes("Not found");
				ctx.Response.ContentType = type;
				ctx.Response.ContentLength64 = body.Length;
				ctx.Response.OutputStream.Write(body, 0, body.Length);
				ctx.Response.Close();
			}
			catch (Exception)
			{
				ctx.Response.Abort();
			}
		}

		static Dictionary<string, string> Query(string query)
		{
			Dictionary<string, string> q = new Dictionary<string, string>();
			foreach (string pair in query.TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries))
			{
				int eq = pair.IndexOf('=');
				string key = eq < 0 ? pair : pair.Substring(0, eq);
				string val = eq < 0 ? string.Empty : pair.Substring(eq + 1);
				q[Uri.UnescapeDataString(key.Replace('+', ' '))] = Uri.UnescapeDataString(val.Replace('+', ' '));
			}
			return q;
		}

		string Php(string name, Dictionary<string, string> q, string host)
		{
			string Arg(string key) { string v; return q.TryGetValue(key, out v) ? v : string.Empty; }
			DateTime now = DateTime.Now;
			lock (Store.Lock)
			{
				if (name == "getInitData.php")
				{
					return InitData(Arg("uid"), Arg("dev_id"), Arg("un"), host, now);
				}
				if (name == "specialSale.php")
				{
					return SaleReply + string.Join(":", SaleSkus) + "," + string.Join(":", SaleRwds);
				}
				PlayerRecord r = Store.Get(Arg("uid"));
				if (r == null)
				{
					return "Error: unknown user";
				}
				long n;
				switch (name)
				{
					case "updateDailyBonus.php":
						if (!long.TryParse(Arg("chpBl"), out n)) return "Error: bad chpBl";
						if (now < r.LoginBonusAt) return "Error: bonus not due";
						r.Chips += LvlValue(r.Level, "dailybonus");
						r.LoginBonusAt = now.AddHours(LvlValue(r.Level, "time"));
						return "OK";
					case "updateEarnedChips.php":
						if (!long.TryParse(Arg("chpBl"), out n)) return "Error: bad chpBl";
						r.Chips += LvlValue(r.Level, "adsRwd");
						return "OK";
					case "updateUnlockRoom.php":
						XmlElement room = m_rooms.FirstOrDefault(e => e.GetAttribute("name") == Arg("roomName"));
						if (room == null || room.GetAttribute("locked") != "1" || !long.TryParse(room.GetAttribute("unlock_chips"), out n)) return "Error: room cannot be unlocked with chips";
						if (Unlocked(r).Contains(Arg("roomName"))) return "Error: room already unlocked";
						if (r.Chips < n) return "Error: not enough chips";
						r.Chips -= n;
						r.UnlockedRooms.Add(Arg("roomName"));
						return "OK";
					case "getProfPicId.php":
						// No avatar chosen: avatar 0, the same fallback as GameSettings.GetProfPicIdByName.
						return Math.Max(r.AvatarId, 0).ToString();
					case "updateProfPicId.php":
						int pic;
						if (!int.TryParse(Arg("picId"), out pic) || pic < 0 || pic >= m_avatarCount) return "Error: bad picId";
						r.AvatarId = pic;
						return "OK";
					case "updateSpinWheelBonus.php":
						int rwd;
						if (!int.TryParse(Arg("rwd"), out rwd) || Array.IndexOf(WheelRwds, rwd) < 0) return "Error: bad rwd";
						if (r.SpinRem <= 0) return "Error: no spins left";
						r.SpinRem--;
						r.Chips += rwd;
						return "OK";
					case "processPurchase.php":
						return Purchase(r, Arg("sku"), Arg("pToken"), Arg("sig"), Arg("roomName"));
				}
				return "Error: unknown call";
			}
		}

		string InitData(string uid, string dev, string un, string host, DateTime now)
		{
			long fbId;
			PlayerRecord r;
			string pic = "''";
			if (long.TryParse(uid, out fbId) && fbId > 0)
			{
				r = Store.Get(uid) ?? NewRecord(uid, null, now);
				r.Name = un.Trim() != string.Empty ? un.Trim() : (r.Name ?? "Player");
				pic = "http://" + host + "/assets/fb_" + uid + ".jpg";
			}
			else
			{
				if (dev == string.Empty) return "Error: no device id";
				r = Store.GetGuest(dev) ?? NewRecord(null, dev, now);
			}
			// A new spin day: the streak goes on when the day is claimed within a day of being due.
			if (now >= r.SpinBonusAt)
			{
				bool missed = now >= r.SpinBonusAt.AddHours(24);
				r.SpinMissed += missed ? 1 : 0;
				r.SpinDays = missed ? 1 : r.SpinDays % 7 + 1;
				r.SpinRem += r.SpinDays;
				r.SpinBonusAt = now.AddHours(24);
			}
			return string.Join(",", new object[] {
				r.Id, r.DeviceId != null ? "Guest" : r.Name, r.Chips, r.Xp, r.Level,
				r.LoginBonusAt.ToString(DateFmt, CultureInfo.InvariantCulture), now.ToString(DateFmt, CultureInfo.InvariantCulture),
				pic, 1, r.TotalHands, r.TotalWins, r.BestHand, r.BestBet, r.BestWin,
				string.Join("-", StoreRwds), r.AvatarId, string.Join("-", Unlocked(r)),
				r.SpinRem, r.SpinDays, r.SpinMissed, r.SpinBonusAt.ToString(DateFmt, CultureInfo.InvariantCulture) });
		}

		static PlayerRecord NewRecord(string id, string dev, DateTime now)
		{
			// A guest has no picture URL, so it starts with avatar 0 (the client indexes its avatars with
			// it and the avatar picker opens on it); a Facebook user keeps -1, its Facebook picture.
			PlayerRecord r = new PlayerRecord {
				Id = id, DeviceId = dev, Chips = StartChips, Level = 1, AvatarId = dev != null ? 0 : -1, BestHand = -1,
				LoginBonusAt = now, SpinBonusAt = now.AddHours(24), SpinRem = 1, SpinDays = 1 };
			r = Store.Add(r);
			if (dev != null)
			{
				r.Name = "Guest" + r.Id;
			}
			return r;
		}

		/// <summary>Rooms unlocked with chips or by purchase, plus locked rooms the record's level opens.</summary>
		List<string> Unlocked(PlayerRecord r)
		{
			List<string> rooms = new List<string>(r.UnlockedRooms);
			foreach (XmlElement e in m_rooms)
			{
				int lvl;
				if (e.GetAttribute("locked") == "1" && int.TryParse(e.GetAttribute("unlock_lvl"), out lvl) && lvl != -1 && lvl <= r.Level && !rooms.Contains(e.GetAttribute("name")))
				{
					rooms.Add(e.GetAttribute("name"));
				}
			}
			return rooms;
		}

		/// <summary>A level's value, the last level's beyond the table (as GameSettings reads it).</summary>
		int LvlValue(int level, string attr)
		{
			XmlElement e = m_lvls[Math.Clamp(level - 1, 0, m_lvls.Count - 1)];
			return int.Parse(e.GetAttribute(attr));
		}

		string Purchase(PlayerRecord r, string sku, string token, string sig, string roomName)
		{
			byte[] mac = HMACSHA256.HashData(Encoding.UTF8.GetBytes("billing-stand-in"), Encoding.UTF8.GetBytes(sku + "|" + token));
			if (sku == string.Empty || token == string.Empty || sig != Convert.ToHexString(mac).ToLowerInvariant())
			{
				return "Error: bad signature";
			}
			long rwd;
			XmlElement room = m_rooms.FirstOrDefault(e => e.GetAttribute("unlock_purchase") == sku);
			if (room != null)
			{
				if (roomName != room.GetAttribute("name") || Unlocked(r).Contains(roomName)) return "Error: bad room";
				rwd = long.Parse(room.GetAttribute("unlock_purchase_rwd"));
			}
			else if (Array.IndexOf(StoreSkus, sku) >= 0)
			{
				rwd = StoreRwds[Array.IndexOf(StoreSkus, sku)];
			}
			else if (Array.IndexOf(SaleSkus, sku) >= 0)
			{
				rwd = SaleRwds[Array.IndexOf(SaleSkus, sku)];
			}
			else
			{
				return "Error: unknown product";
			}
			if (!Store.UseToken(token))
			{
				return "Error: receipt already used";
			}
			if (room != null)
			{
				r.UnlockedRooms.Add(roomName);
			}
			r.Chips += rwd;
			r.Purchases.Add(sku + ":" + token);
			return "OK";
		}

		/// <summary>A valid blank (transparent) RGBA PNG of the given size.</summary>
		static byte[] Png(int w, int h)
		{
			lock (s_pngs)
			{
				byte[] png;
				if (s_pngs.TryGetValue((w, h), out png)) return png;
				MemoryStream z = new MemoryStream();
				using (ZLibStream zs = new ZLibStream(z, CompressionLevel.Optimal))
				{
					zs.Write(new byte[(w * 4 + 1) * h]);
				}
				MemoryStream o = new MemoryStream();
				o.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
				byte[] ihdr = new byte[13];
				BigEndian(ihdr, 0, (uint)w);
				BigEndian(ihdr, 4, (uint)h);
				ihdr[8] = 8;	// bit depth
				ihdr[9] = 6;	// RGBA
				Chunk(o, "IHDR", ihdr);
				Chunk(o, "IDAT", z.ToArray());
				Chunk(o, "IEND", new byte[0]);
				return s_pngs[(w, h)] = o.ToArray();
			}
		}

		static void Chunk(MemoryStream o, string type, byte[] data)
		{
			byte[] head = new byte[8];
			BigEndian(head, 0, (uint)data.Length);
			Encoding.ASCII.GetBytes(type, 0, 4, head, 4);
			uint crc = 0xFFFFFFFF;
			foreach (byte b in head.Skip(4).Concat(data))
			{
				crc ^= b;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			}
			byte[] tail = new byte[4];
			BigEndian(tail, 0, ~crc);
			o.Write(head);
			o.Write(data);
			o.Write(tail);
		}

		static void BigEndian(byte[] b, int at, uint v)
		{
			b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v;
		}
	}
}
