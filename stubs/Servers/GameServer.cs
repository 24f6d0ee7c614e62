// Stand-in for the SmartFoxServer 2X game server and its poker extension (not the real server): network, login, lobby, rooms, chat.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;

namespace Servers
{
    /// <summary>
    /// Speaks the JSON-lines protocol of the Sfs2X client stand-in on 127.0.0.1. A room is a room
    /// name (spaces removed) plus the game type; it has seven seats. Extension parameters are
    /// SFSObjects written as key -> [type tag, value].
    /// </summary>
    public partial class GameServer
    {
        public float BotPause = 1f, HandPause = 3f;

        private const int SEATS = 7;

        private readonly string m_dataDir;
        private readonly object m_lock = new object();
        private readonly List<Session> m_sessions = new List<Session>();
        private readonly Dictionary<string, Room> m_rooms = new Dictionary<string, Room>();
        private readonly Dictionary<string, XmlElement> m_roomSettings = new Dictionary<string, XmlElement>();
        private readonly List<string> m_botNames = new List<string>();
        private readonly Random m_random = new Random();
        private TcpListener m_listener;
        private bool m_stopped;
        private int m_nextSessionId = 1;

        private class Session
        {
            public int Id;
            public string Name;
            public string Uid;
            public TcpClient Client;
            public StreamWriter Writer;
            public Room Room;
            public Seat Seat;
        }

        private class Seat
        {
            public int No;
            public Session Session;
            public string Name, Uid;
            public long Chips, Bet;
            public string Cards = string.Empty;
            public List<int> Hole = new List<int>();
            public int Status = -1;
            public bool InHand, Acted;
            public bool IsBot { get { return Session == null; } }
        }

        private class Room
        {
            public string Key, Name, Type;
            public long MinBet, BotBuyIn;
            public Seat[] Seats = new Seat[SEATS];
            public bool Playing, StartPending;
            public int Version, Actions;
            public List<int> Deck = new List<int>();
            public List<int> Board = new List<int>();
            public int Dealer = -1, SmallBlind = -1, BigBlind = -1, Turn = -1;
            public long Pot, RoundRaise, MaxBet, DeadMoney;

            public IEnumerable<Seat> Taken { get { return Seats.Where(s => s != null); } }
            public IEnumerable<Seat> Persons { get { return Taken.Where(s => !s.IsBot); } }
        }

        public GameServer(string dataDir)
        {
            m_dataDir = dataDir;
        }

        public int Start(int port)
        {
            LoadSettings();
            // Listens on the loopback address only, where SmartFoxServer 2X binds to the socket
            // addresses set in its server configuration.
            m_listener = new TcpListener(IPAddress.Loopback, port);
            m_listener.Start();
            Thread t = new Thread(AcceptLoop);
            t.IsBackground = true;
            t.Start();
            return ((IPEndPoint)m_listener.LocalEndpoint).Port;
        }

        public void Stop()
        {
            lock (m_lock)
            {
                m_stopped = true;
                m_listener.Stop();
                foreach (Session s in m_sessions)
                {
                    s.Client.Close();
                }
                m_sessions.Clear();
                m_rooms.Clear();
            }
        }

        /// <summary>Rooms (name without spaces -> its element) and bot names from gamesettings.xml.</summary>
        private void LoadSettings()
        {
            string path = Path.Combine(m_dataDir, "gamesettings.xml");
            if (!File.Exists(path))
            {
                return;
            }
            XmlDocument xml = new XmlDocument();
            xml.Load(path);
            m_roomSettings.Clear();
            m_botNames.Clear();
            foreach (XmlNode n in xml.DocumentElement.SelectSingleNode("descendant::rooms").ChildNodes)
            {
                if (n is XmlElement e && e.HasAttribute("name"))
                {
                    m_roomSettings[e.GetAttribute("name").Replace(" ", string.Empty)] = e;
                }
            }
            XmlNode players = xml.DocumentElement.SelectSingleNode("descendant::players");
            if (players != null)
            {
                foreach (XmlNode n in players.ChildNodes)
                {
                    if (n is XmlElement e && e.HasAttribute("name"))
                    {
                        m_botNames.Add(e.GetAttribute("name"));
                    }
                }
            }
        }

        private void AcceptLoop()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = m_listener.AcceptTcpClient();
                }
                catch (SocketException)
                {
                    return;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                catch (InvalidOperationException)
                {
                    // Stop came before this thread started accepting.
                    return;
                }
                Session s = new Session();
                s.Client = client;
                s.Writer = new StreamWriter(client.GetStream(), new UTF8Encoding(false));
                s.Writer.AutoFlush = true;
                s.Writer.NewLine = "\n";
                lock (m_lock)
                {
                    if (m_stopped)
                    {
                        client.Close();
                        return;
                    }
                    s.Id = m_nextSessionId++;
                    m_sessions.Add(s);
                }
                Thread t = new Thread(() => Serve(s));
                t.IsBackground = true;
                t.Start();
            }
        }

        private void Serve(Session s)
        {
            try
            {
                StreamReader reader = new StreamReader(s.Client.GetStream(), new UTF8Encoding(false));
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    lock (m_lock)
                    {
                        if (m_stopped)
                        {
                            break;
                        }
                        try
                        {
                            Handle(s, JsonNode.Parse(line).AsObject());
                        }
                        catch (Exception e)
                        {
                            Console.Error.WriteLine("game server: bad message " + line + ": " + e.Message);
                        }
                    }
                }
            }
            catch (IOException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
            lock (m_lock)
            {
                LeaveRoom(s);
                m_sessions.Remove(s);
            }
            s.Client.Close();
        }

        private void Handle(Session s, JsonObject msg)
        {
            string t = (string)msg["t"];
            if (t == "login")
            {
                string user = (string)msg["user"];
                if (string.IsNullOrEmpty(user))
                {
                    Send(s, new JsonObject { ["t"] = "loginError", ["msg"] = "empty user name" });
                    return;
                }
                s.Name = user;
                Send(s, new JsonObject { ["t"] = "login", ["id"] = s.Id, ["user"] = user });
            }
            else if (t == "pubmsg" && s.Room != null)
            {
                foreach (Seat p in s.Room.Persons)
                {
                    Send(p.Session, new JsonObject { ["t"] = "pubmsg", ["msg"] = (string)msg["msg"], ["id"] = s.Id, ["user"] = s.Name });
                }
            }
            else if (t == "ext" && s.Name != null)
            {
                HandleCommand(s, (string)msg["cmd"], msg["params"].AsObject());
            }
        }

        private void HandleCommand(Session s, string cmd, JsonObject prms)
        {
            switch (cmd)
            {
                case "cmd_create_user":
                    s.Uid = Utf(prms, "id");
                    s.Name = Utf(prms, "name");
                    PlayerRecord rec;
                    lock (Store.Lock)
                    {
                        rec = Store.Get(s.Uid);
                    }
                    Send(s, Ext(cmd, new JsonObject { ["id"] = U(s.Uid), ["name"] = U(s.Name), ["chips"] = L(rec != null ? rec.Chips : 0) }));
                    break;
                case "cmd_join_room":
                    JoinRoom(s, Utf(prms, "room"), Utf(prms, "type"), Long(prms, "buyIn"));
                    break;
                case "cmd_join_lobby":
                    LeaveRoom(s);
                    Send(s, Ext(cmd, new JsonObject()));
                    break;
                case "cmd_buyin":
                    BuyIn(s, Long(prms, "buyIn"));
                    break;
                case "cmd_call":
                case "cmd_check":
                case "cmd_fold":
                case "cmd_raise":
                    if (s.Seat != null && s.Room.Playing && s.Room.Turn == s.Seat.No)
                    {
                        Act(s.Room, s.Seat, cmd, cmd == "cmd_raise" ? Long(prms, "chips") : 0);
                    }
                    break;
            }
        }

        private void JoinRoom(Session s, string roomName, string type, long buyIn)
        {
            LeaveRoom(s);
            string name = roomName.Replace(" ", string.Empty);
            if (!m_roomSettings.ContainsKey(name))
            {
                LoadSettings();
            }
            XmlElement settings;
            if (!m_roomSettings.TryGetValue(name, out settings))
            {
                Console.Error.WriteLine("game server: unknown room " + roomName);
                return;
            }
            string key = name + "|" + type;
            Room r;
            if (!m_rooms.TryGetValue(key, out r))
            {
                r = new Room();
                r.Key = key;
                r.Name = name;
                r.Type = type;
                r.MinBet = long.Parse(settings.GetAttribute("min_bet"));
                r.BotBuyIn = settings.HasAttribute("max_buyin") ? long.Parse(settings.GetAttribute("max_buyin")) : r.MinBet * 100;
                m_rooms[key] = r;
            }
            int no = FreeSeat(r);
            if (no < 0)
            {
                Console.Error.WriteLine("game server: room " + key + " is full");
                return;
            }
            lock (Store.Lock)
            {
                PlayerRecord rec = Store.Get(s.Uid);
                if (rec != null)
                {
                    buyIn = Math.Min(buyIn, rec.Chips);
                }
            }
            Seat seat = new Seat { No = no, Session = s, Name = s.Name, Uid = s.Uid, Chips = buyIn };
            r.Seats[no] = seat;
            s.Room = r;
            s.Seat = seat;

            Send(s, Ext("cmd_join_room", RoomState(r)));
            Broadcast(r, "cmd_user_joined_room", new JsonObject { ["player"] = Entry(seat) }, s);
            if (r.Persons.Count() == 1 && r.Taken.Count() == 1)
            {
                AddBot(r);
            }
            ScheduleHand(r);
        }

        private int FreeSeat(Room r)
        {
            // The first person gets the bottom middle seat (3), then the seats around it.
            for (int i = 0; i < SEATS; i++)
            {
                if (r.Seats[(3 + i) % SEATS] == null)
                {
                    return (3 + i) % SEATS;
                }
            }
            return -1;
        }

        private void AddBot(Room r)
        {
            List<string> names = m_botNames.Where(n => !r.Taken.Any(p => p.Name == n)).ToList();
            Seat bot = new Seat { No = FreeSeat(r), Name = names.Count > 0 ? names[m_random.Next(names.Count)] : "Bot", Uid = "0", Chips = r.BotBuyIn };
            r.Seats[bot.No] = bot;
            Broadcast(r, "cmd_user_joined_room", new JsonObject { ["player"] = Entry(bot) });
        }

        /// <summary>
        /// Takes the player out of the room. His bets stay in the pot. A hand left with one player
        /// is called off (cmd_game_error_cleanup); a room left with one person gets a bot again.
        /// </summary>
        private void LeaveRoom(Session s)
        {
            Room r = s.Room;
            Seat seat = s.Seat;
            if (r == null)
            {
                return;
            }
            s.Room = null;
            s.Seat = null;
            r.Seats[seat.No] = null;
            Broadcast(r, "cmd_user_left_room", new JsonObject { ["seat"] = I(seat.No) });
            if (!r.Persons.Any())
            {
                m_rooms.Remove(r.Key);
                r.Version++;
                return;
            }
            if (r.Playing && seat.InHand)
            {
                r.DeadMoney += seat.Bet;
                if (InHand(r).Count() < 2)
                {
                    CallOffHand(r);
                }
                else if (r.Turn == seat.No)
                {
                    Proceed(r, seat.No);
                }
            }
            if (!r.Playing && r.Taken.Count() == 1)
            {
                AddBot(r);
                ScheduleHand(r);
            }
        }

        /// <summary>Adds chips to a seated player from the chips he holds off the table.</summary>
        private void BuyIn(Session s, long amount)
        {
            if (s.Seat == null)
            {
                return;
            }
            lock (Store.Lock)
            {
                PlayerRecord rec = Store.Get(s.Uid);
                if (rec != null)
                {
                    amount = Math.Min(amount, rec.Chips - s.Seat.Chips);
                }
            }
            if (amount <= 0)
            {
                return;
            }
            s.Seat.Chips += amount;
            Broadcast(s.Room, "cmd_buyin", new JsonObject { ["seat"] = I(s.Seat.No), ["chips"] = L(amount) });
            ScheduleHand(s.Room);
        }

        private JsonObject RoomState(Room r)
        {
            return new JsonObject
            {
                ["room"] = U(r.Name),
                ["players"] = A(r.Taken.Select(Entry)),
                ["gameCards"] = U(CardsText(r.Board)),
                ["bigBlind"] = I(r.Playing ? r.BigBlind : -1),
                ["smallBlind"] = I(r.Playing ? r.SmallBlind : -1),
                ["dealer"] = I(r.Playing ? r.Dealer : -1),
                ["pot"] = L(r.Pot),
                ["roundRaise"] = L(r.RoundRaise),
            };
        }

        /// <summary>
        /// A player as [id, name, privilege, playerId, variables]; each variable is [name, type, value]:
        /// 0 cards, 1 uid (the backend id, "0" for the bot), 2 chips, 3 bet, 4 seat, 5 status.
        /// </summary>
        private JsonArray Entry(Seat p)
        {
            JsonArray vars = A(new JsonNode[] {
                A(new JsonNode[] { U("cards"), U("utf"), U(p.Cards) }),
                A(new JsonNode[] { U("uid"), U("utf"), U(p.Uid) }),
                A(new JsonNode[] { U("chips"), U("long"), L(p.Chips) }),
                A(new JsonNode[] { U("bet"), U("long"), L(p.Bet) }),
                A(new JsonNode[] { U("seat"), U("int"), I(p.No) }),
                A(new JsonNode[] { U("status"), U("int"), I(p.Status) }),
            });
            return A(new JsonNode[] { I(p.IsBot ? 0 : p.Session.Id), U(p.Name), I(0), I(p.No), vars });
        }

        private void AddRecordChips(Seat p, long delta)
        {
            if (p.IsBot || delta == 0)
            {
                return;
            }
            lock (Store.Lock)
            {
                PlayerRecord rec = Store.Get(p.Uid);
                if (rec != null)
                {
                    rec.Chips += delta;
                }
            }
        }

        /// <summary>Runs the action on another thread after the pause, under the server lock.</summary>
        private void After(float seconds, Action action)
        {
            Task.Run(async () =>
            {
                await Task.Delay(TimeSpan.FromSeconds(Math.Max(0f, seconds)));
                lock (m_lock)
                {
                    try
                    {
                        if (!m_stopped)
                        {
                            action();
                        }
                    }
                    catch (Exception e)
                    {
                        Console.Error.WriteLine("game server: " + e);
                    }
                }
            });
        }

        private void Send(Session s, JsonObject msg)
        {
            try
            {
                s.Writer.WriteLine(msg.ToJsonString());
            }
            catch (IOException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
        }

        private void Broadcast(Room r, string cmd, JsonObject prms, Session except = null)
        {
            foreach (Seat p in r.Persons.ToList())
            {
                if (p.Session != except)
                {
                    Send(p.Session, Ext(cmd, (JsonObject)prms.DeepClone()));
                }
            }
        }

        private static JsonObject Ext(string cmd, JsonObject prms)
        {
            return new JsonObject { ["t"] = "ext", ["cmd"] = cmd, ["params"] = prms };
        }

        // Typed values of the wire format: [tag, value].
        private static JsonArray I(int v) { return new JsonArray("int", v); }
        private static JsonArray L(long v) { return new JsonArray("long", v); }
        private static JsonArray U(string v) { return new JsonArray("utf", v); }
        private static JsonArray A(IEnumerable<JsonNode> items) { return new JsonArray("arr", new JsonArray(items.ToArray())); }

        private static string Utf(JsonObject prms, string key) { return prms[key][1].GetValue<string>(); }
        private static long Long(JsonObject prms, string key) { return prms[key][1].GetValue<long>(); }
    }
}
