/*
 * Connects to the game server, logs the player in, and turns the server's extension replies into a
 * local copy of the joined table that GameHandler reads back. Login runs as a chain: LoginUser
 * connects if needed, OnConnection sends the login, OnLogin sends cmd_create_user, and the reply
 * to that calls LoginEnded. Every path that ends the attempt also goes through LoginEnded. The
 * player list is replaced on joining a room, added to when someone arrives, and shrunk when
 * someone leaves, while EndHand resets only the per-hand fields. Where a server message changes
 * the local copy, the change is made before GameHandler is called, so its reads already see the
 * new values. Listener callbacks run only while Update pumps the SmartFox queue.
 */
using UnityEngine;
using System.Collections.Generic;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
/// <summary>
/// Singleton SmartFox client. It connects to Global.sfsHost:Global.sfsPort, logs the player in,
/// sends the player's moves, keeps the state of the joined room and hands every server message to
/// GameHandler. Server events are dispatched in Update, on the main thread.
/// </summary>
public class SFSHandler : MonoBehaviour {

    /// <summary>
    /// Both login requests use this zone, with the player's name and an empty password.
    /// </summary>
    private const string ZONE = "Poker";

    /// <summary>
    /// Created lazily by GetInstance on its own GameObject.
    /// </summary>
    private static SFSHandler m_instance;

    /// <summary>
    /// Built once in LoginUser with its listeners and reused for later logins, so the listeners are
    /// never registered twice.
    /// </summary>
    private SmartFox m_sfs;
    /// <summary>
    /// Only Init sets this false and only LoginEnded sets it true, so it stays true after later
    /// logins and disconnects.
    /// </summary>
    private bool m_isInitDone;
    private bool m_isLoginDone;

    // The joined room: players in arrival order (the index GameHandler asks with), board, blind
    // and dealer seats (-1 = none), pot and the raise to call in the current betting round.
    private List<PlayerData> m_players = new List<PlayerData>();
    /// <summary>
    /// Board cards joined by commas as NewBettingRound appends them; empty between hands.
    /// </summary>
    private string m_gameCards = string.Empty;
    private int m_bigBlind = -1;
    private int m_smallBlind = -1;
    private int m_dealer = -1;
    private long m_potVal;
    /// <summary>
    /// Highest bet of the current betting round. GAME_START sets it to the largest dealt bet, a
    /// raise sets it to the raiser's bet, and a new street or EndHand sets it to 0.
    /// </summary>
    private long m_roundRaise;

    /// <summary>
    /// The status codes this class sets are -1 for no action yet this round, 0 for call, 1 for
    /// check, 2 for raise and 3 for fold. Codes below 3 are reset at each raise and each new
    /// street, so a fold lasts the whole hand.
    /// </summary>
    private class PlayerData
    {
        public int seatNo;
        public string name;
        public string id;
        public int status;
        public long bet;
        public string cards;
        public long chips;
    }

    public static SFSHandler GetInstance
    {
        get
        {
            if (m_instance == null)
            {
                GameObject go = new GameObject("SFSHandler");
                m_instance = go.AddComponent<SFSHandler>();
            }
            return m_instance;
        }
    }

    void Update()
    {
        if (m_sfs != null)
        {
            // Without this pump, no SmartFox listener runs, and login, room and game messages
            // never reach GameHandler.
            m_sfs.ProcessEvents();
        }
    }

    /// <summary>
    /// Connects and logs in. IsInitDone turns true when that attempt has ended, logged in or not,
    /// so the start-up goes on to the lobby even without the game server.
    /// </summary>
    public void Init()
    {
        // Reset before starting, so a caller polling IsInitDone waits for this attempt.
        m_isInitDone = false;
        LoginUser();
    }

    public bool IsInitDone
    {
        get
        {
            return m_isInitDone;
        }
    }

    public bool IsConnected
    {
        get
        {
            return m_sfs != null && m_sfs.IsConnected;
        }
    }

    /// <summary>
    /// Logs in as Global.playerName and registers Global.userId with cmd_create_user, connecting
    /// first when needed. IsLoginDone turns true when the server answers, or when the attempt fails.
    /// </summary>
    public void LoginUser()
    {
        m_isLoginDone = false;
        // The client and its six listeners are created only on the first call.
        if (m_sfs == null)
        {
            m_sfs = new SmartFox();
            m_sfs.AddEventListener(SFSEvent.CONNECTION, OnConnection);
            m_sfs.AddEventListener(SFSEvent.CONNECTION_LOST, OnConnectionLost);
            m_sfs.AddEventListener(SFSEvent.LOGIN, OnLogin);
            m_sfs.AddEventListener(SFSEvent.LOGIN_ERROR, OnLoginError);
            m_sfs.AddEventListener(SFSEvent.EXTENSION_RESPONSE, OnExtensionResponse);
            m_sfs.AddEventListener(SFSEvent.PUBLIC_MESSAGE, OnPublicMessage);
        }
        // An existing connection skips straight to the login; otherwise OnConnection sends it once
        // the connection succeeds.
        if (m_sfs.IsConnected)
        {
            m_sfs.Send(new LoginRequest(Global.playerName, string.Empty, ZONE));
        }
        else
        {
            m_sfs.Connect(Global.sfsHost, Global.sfsPort);
        }
    }

    public bool IsLoginDone
    {
        get
        {
            return m_isLoginDone;
        }
    }

    /// <summary>Closes the connection (the game always passes reconnect false).</summary>
    public void DisconnectUser(bool reconnect)
    {
        // The local table is emptied here because OnConnectionLost ignores the "manual" loss that
        // this disconnect causes.
        ClearRoom();
        m_isLoginDone = false;
        if (m_sfs != null)
        {
            m_sfs.Disconnect();
        }
    }

    /// <summary>
    /// Both callers pass the room name without its spaces; the server keeps one room per name and
    /// game type.
    /// </summary>
    public void JoinRoom(string roomName, int roomIndx, long buyIn)
    {
        // Stored when the request is sent, before the server confirms the join.
        Global.currentRoomIndx = roomIndx;
        ISFSObject data = new SFSObject();
        data.PutUtfString("room", roomName);
        data.PutUtfString("type", Global.gameType);
        data.PutLong("buyIn", buyIn);
        // The server replies with CMD_JOIN_ROOM, which rebuilds the local table.
        m_sfs.Send(new ExtensionRequest(SFSConstants.CMD_JOIN_ROOM, data));
    }

    public void LeaveRoomAndJoinLobby()
    {
        m_sfs.Send(new ExtensionRequest(SFSConstants.CMD_JOIN_LOBBY, new SFSObject()));
    }

    /// <summary>Re-buy at the table: buyIn chips more on the player's seat.</summary>
    public void UpdateBuyIn(long buyIn)
    {
        ISFSObject data = new SFSObject();
        data.PutLong("buyIn", buyIn);
        m_sfs.Send(new ExtensionRequest(SFSConstants.CMD_BUYIN, data));
    }

    public void DoCall()
    {
        m_sfs.Send(new ExtensionRequest(SFSConstants.CMD_CALL, new SFSObject()));
    }

    public void DoCheck()
    {
        m_sfs.Send(new ExtensionRequest(SFSConstants.CMD_CHECK, new SFSObject()));
    }

    public void DoFold()
    {
        m_sfs.Send(new ExtensionRequest(SFSConstants.CMD_FOLD, new SFSObject()));
    }

    /// <summary>chips: what the player adds to his bet; the server answers with his new bet.</summary>
    public void DoRaise(long chips)
    {
        ISFSObject data = new SFSObject();
        data.PutLong("chips", chips);
        m_sfs.Send(new ExtensionRequest(SFSConstants.CMD_RAISE, data));
    }

    public void SendChatMessage(string msg)
    {
        m_sfs.Send(new PublicMessageRequest(msg));
    }

    // Room state, read by GameHandler when it builds the table. playerIndx is the index of
    // GetPlayerIndxBySeatNo and of AddPlayerToRoom.
    public int GetPlayerIndxBySeatNo(int seatNo)
    {
        // Returns -1 when no player holds that seat, which is why every caller checks for an index
        // above -1.
        return m_players.FindIndex(p => p.seatNo == seatNo);
    }

    /// <summary>
    /// These getters index the list directly, so an index past its end throws. Indexes of later
    /// players move down by one when an earlier player leaves.
    /// </summary>
    public int GetPlayerSeatNo(int playerIndx) { return m_players[playerIndx].seatNo; }
    public string GetPlayerName(int playerIndx) { return m_players[playerIndx].name; }
    public string GetPlayerId(int playerIndx) { return m_players[playerIndx].id; }
    public int GetPlayerStatus(int playerIndx) { return m_players[playerIndx].status; }
    /// <summary>
    /// Returns 1 or 0 by comparing the seat with the blind seat. After EndHand both blinds are -1.
    /// </summary>
    public int GetPlayerBigBlind(int playerIndx) { return m_players[playerIndx].seatNo == m_bigBlind ? 1 : 0; }
    public int GetPlayerSmallBlind(int playerIndx) { return m_players[playerIndx].seatNo == m_smallBlind ? 1 : 0; }
    public long GetPlayerBet(int playerIndx) { return m_players[playerIndx].bet; }
    public string GetPlayerCards(int playerIndx) { return m_players[playerIndx].cards; }
    public long GetPlayerChips(int playerIndx) { return m_players[playerIndx].chips; }
    public string GetGameCards() { return m_gameCards; }
    public int GetBigBlind() { return m_bigBlind; }
    public int GetSmallBlind() { return m_smallBlind; }
    public int GetDealer() { return m_dealer; }
    public long GetPotVal() { return m_potVal; }
    public long GetRoundRaise() { return m_roundRaise; }

    private void OnConnection(BaseEvent evt)
    {
        // On failure the attempt still ends, so start-up is not left waiting on IsInitDone.
        if ((bool)evt.Params["success"])
        {
            m_sfs.Send(new LoginRequest(Global.playerName, string.Empty, ZONE));
        }
        else
        {
            LoginEnded();
        }
    }

    private void OnConnectionLost(BaseEvent evt)
    {
        // A "manual" loss is DisconnectUser's own; anything else ends the room and any login
        // still under way.
        if ((string)evt.Params["reason"] != "manual")
        {
            // Drops the players and the hand, because the room is gone with the connection.
            ClearRoom();
            LoginEnded();
        }
    }

    private void OnLogin(BaseEvent evt)
    {
        ISFSObject data = new SFSObject();
        // Registers the player's id and name with the server; its reply ends the login.
        data.PutUtfString("id", Global.userId);
        data.PutUtfString("name", Global.playerName);
        m_sfs.Send(new ExtensionRequest(SFSConstants.CMD_CREATE_USER, data));
    }

    private void OnLoginError(BaseEvent evt)
    {
        LoginEnded();
    }

    private void LoginEnded()
    {
        // Every path sets both flags here: the create_user reply, a failed connection, a login
        // error and an unexpected connection loss.
        m_isLoginDone = true;
        m_isInitDone = true;
    }

    private void OnPublicMessage(BaseEvent evt)
    {
        User sender = (User)evt.Params["sender"];
        // IsItMe lets GameHandler tell the player's own chat lines from the others'.
        GetGameHandler().UpdateChatTxt(sender.Name, (string)evt.Params["message"], sender.IsItMe);
    }

    private void OnExtensionResponse(BaseEvent evt)
    {
        string cmd = (string)evt.Params["cmd"];
        ISFSObject data = (ISFSObject)evt.Params["params"];

        if (cmd == SFSConstants.CMD_CREATE_USER)
        {
            // The reply's content is not read; its arrival alone ends the login.
            LoginEnded();
        }
        else if (cmd == SFSConstants.CMD_JOIN_ROOM)
        {
            // The join reply is a full snapshot, so the previous room's players and hand are
            // dropped first.
            ClearRoom();
            ISFSArray players = data.GetSFSArray("players");
            for (int i = 0; i < players.Size(); i++)
            {
                // Snapshot players come first in reply order, and later arrivals are appended
                // after them, which gives the arrival order GameHandler indexes by.
                m_players.Add(ReadPlayer(players.GetSFSArray(i)));
            }
            m_gameCards = data.GetUtfString("gameCards");
            m_bigBlind = data.GetInt("bigBlind");
            m_smallBlind = data.GetInt("smallBlind");
            m_dealer = data.GetInt("dealer");
            m_potVal = data.GetLong("pot");
            m_roundRaise = data.GetLong("roundRaise");
            // Called only after the players, board, blinds, dealer, pot and raise are all set.
            GetGameHandler().EnterRoom(data.GetUtfString("room"));
        }
        else if (cmd == SFSConstants.CMD_USER_JOINED_ROOM)
        {
            m_players.Add(ReadPlayer(data.GetSFSArray("player")));
            // The newcomer's index is always the last one in the list.
            GetGameHandler().AddPlayerToRoom(m_players[m_players.Count - 1].seatNo, m_players.Count - 1);
        }
        else if (cmd == SFSConstants.CMD_USER_LEFT_ROOM)
        {
            int seatNo = data.GetInt("seat");
            // Removes by seat, so the players after it move down one index.
            m_players.RemoveAll(p => p.seatNo == seatNo);
            GetGameHandler().RemovePlayerFromRoom(seatNo);
        }
        else if (cmd == SFSConstants.CMD_JOIN_LOBBY)
        {
            ClearRoom();
            GetGameHandler().EnterLobby();
        }
        else if (cmd == SFSConstants.CMD_BUYIN)
        {
            // The chips are added to what the seat already has, and GameHandler gets the same
            // added amount.
            AddChips(data.GetInt("seat"), data.GetLong("chips"));
            GetGameHandler().UpdateBuyIn(data.GetInt("seat"), data.GetLong("chips"));
        }
        else if (cmd == SFSConstants.CMD_GAME_START)
        {
            // Each entry is [id, name, privilege, playerId, variables]; the variables are
            // [name, type, value]: 0 cards, 1 uid, 2 chips, 3 bet, 4 seat, 5 status.
            ISFSArray players = data.GetSFSArray("players");
            // The pot and round raise are rebuilt from the dealt bets. For example, blinds of 50
            // and 100 give a pot of 150 and a round raise of 100.
            m_potVal = 0;
            m_roundRaise = 0;
            for (int i = 0; i < players.Size(); i++)
            {
                PlayerData dealt = ReadPlayer(players.GetSFSArray(i));
                int indx = GetPlayerIndxBySeatNo(dealt.seatNo);
                if (indx > -1)
                {
                    // A dealt player whose seat is not in the list is not stored, but that
                    // player's bet still counts toward the pot and round raise.
                    m_players[indx] = dealt;
                }
                m_potVal += dealt.bet;
                m_roundRaise = System.Math.Max(m_roundRaise, dealt.bet);
            }
            // A new hand starts with an empty board.
            m_gameCards = string.Empty;
            m_smallBlind = data.GetInt("smallBlind");
            m_bigBlind = data.GetInt("bigBlind");
            m_dealer = data.GetInt("dealer");
            GetGameHandler().StartGameRound(players, data.GetInt("startSeat"), m_smallBlind, m_bigBlind, m_dealer);
        }
        else if (cmd == SFSConstants.CMD_GAME_CHANGE_PLAYER_TURN)
        {
            GetGameHandler().ChangePlayerTurn(data.GetInt("seat"));
        }
        else if (cmd == SFSConstants.CMD_CALL)
        {
            // Status 0 marks a call; the seat's bet and chips and the pot come from the reply.
            UpdateBet(data, 0);
            GetGameHandler().PlayerCall(data.GetInt("seat"));
        }
        else if (cmd == SFSConstants.CMD_RAISE)
        {
            // A raise clears the other players' call and check marks, as GameHandler does.
            for (int i = 0; i < m_players.Count; i++)
            {
                // Codes below 3 cover no action, call, check and raise; folded players keep their
                // 3. The raiser then gets status 2 from UpdateBet.
                if (m_players[i].status < 3)
                {
                    m_players[i].status = -1;
                }
            }
            UpdateBet(data, 2);
            // The reply's bet is the raiser's total bet, which becomes the amount the others must
            // call.
            m_roundRaise = data.GetLong("bet");
            GetGameHandler().PlayerRaise(data.GetInt("seat"), data.GetLong("bet"));
        }
        else if (cmd == SFSConstants.CMD_CHECK)
        {
            SetStatus(data.GetInt("seat"), 1);
            GetGameHandler().PlayerCheck(data.GetInt("seat"));
        }
        else if (cmd == SFSConstants.CMD_FOLD)
        {
            SetStatus(data.GetInt("seat"), 3);
            GetGameHandler().PlayerFold(data.GetInt("seat"));
        }
        else if (cmd == SFSConstants.CMD_FLOP)
        {
            // The cards are appended and the round is reset before GameHandler shows them.
            NewBettingRound(data.GetUtfString("cards"));
            GetGameHandler().Flop(data.GetUtfString("cards"));
        }
        else if (cmd == SFSConstants.CMD_TURN)
        {
            NewBettingRound(data.GetUtfString("card"));
            GetGameHandler().Turn(data.GetUtfString("card"));
        }
        else if (cmd == SFSConstants.CMD_RIVER)
        {
            NewBettingRound(data.GetUtfString("card"));
            GetGameHandler().River(data.GetUtfString("card"));
        }
        else if (cmd == SFSConstants.CMD_GAME_END)
        {
            // Rewards are "seat-amount"; winners and hand codes are parallel comma lists.
            ISFSArray rwds = data.GetSFSArray("rewards");
            for (int i = 0; i < rwds.Size(); i++)
            {
                // Each reward splits into seat and amount; "3-500", for example, adds 500 chips to
                // seat 3.
                string[] rwd = rwds.GetUtfString(i).Split(char.Parse("-"));
                AddChips(int.Parse(rwd[0]), long.Parse(rwd[1]));
            }
            // Runs after the rewards are added, so the chips survive while cards, bets, statuses,
            // blinds and pot are cleared.
            EndHand();
            GetGameHandler().EndGameRound(data.GetUtfString("winners"), data.GetUtfString("hands"), rwds);
        }
        else if (cmd == SFSConstants.CMD_GAME_ERROR_CLEANUP)
        {
            // The hand is called off and the server gives the bets back ("seat-amount"). They are
            // added to the seats before CleanUp, which asks for a buy-in when the chips run short.
            ISFSArray refunds = data.GetSFSArray("rewards");
            for (int i = 0; i < refunds.Size(); i++)
            {
                string[] refund = refunds.GetUtfString(i).Split(char.Parse("-"));
                AddChips(int.Parse(refund[0]), long.Parse(refund[1]));
                // Only a refund to the player's own seat goes back to the player's balance as
                // well.
                if (int.Parse(refund[0]) == Global.mySeatNo)
                {
                    Global.chipBalance += long.Parse(refund[1]);
                }
                // GameHandler gets each seat's refunded amount, the same way as a table buy-in.
                GetGameHandler().UpdateBuyIn(int.Parse(refund[0]), long.Parse(refund[1]));
            }
            EndHand();
            GetGameHandler().CleanUp();
        }
    }

    private GameHandler GetGameHandler()
    {
        return GameObject.Find("GameHandler").GetComponent<GameHandler>();
    }

    private PlayerData ReadPlayer(ISFSArray entry)
    {
        // Each variable's value sits at position 2, read by fixed position, so the server's
        // variable order must match the indexes here.
        ISFSArray vars = entry.GetSFSArray(4);
        PlayerData p = new PlayerData();
        p.name = entry.GetUtfString(1);
        p.cards = vars.GetSFSArray(0).GetUtfString(2);
        p.id = vars.GetSFSArray(1).GetUtfString(2);
        p.chips = vars.GetSFSArray(2).GetLong(2);
        p.bet = vars.GetSFSArray(3).GetLong(2);
        p.seatNo = vars.GetSFSArray(4).GetInt(2);
        p.status = vars.GetSFSArray(5).GetInt(2);
        return p;
    }

    private void UpdateBet(ISFSObject data, int status)
    {
        // For an unknown seat only the pot changes.
        int indx = GetPlayerIndxBySeatNo(data.GetInt("seat"));
        if (indx > -1)
        {
            m_players[indx].bet = data.GetLong("bet");
            m_players[indx].chips = data.GetLong("chips");
            m_players[indx].status = status;
        }
        m_potVal = data.GetLong("pot");
    }

    private void SetStatus(int seatNo, int status)
    {
        int indx = GetPlayerIndxBySeatNo(seatNo);
        if (indx > -1)
        {
            m_players[indx].status = status;
        }
    }

    private void AddChips(int seatNo, long chips)
    {
        int indx = GetPlayerIndxBySeatNo(seatNo);
        if (indx > -1)
        {
            // Adds to the current stack instead of replacing it; unknown seats are ignored.
            m_players[indx].chips += chips;
        }
    }

    private void NewBettingRound(string cards)
    {
        // For example, flop cards "X,Y,Z" followed by turn card "W" give "X,Y,Z,W".
        m_gameCards = m_gameCards == string.Empty ? cards : m_gameCards + "," + cards;
        m_roundRaise = 0;
        for (int i = 0; i < m_players.Count; i++)
        {
            if (m_players[i].status < 3)
            {
                // A new street clears call, check and raise marks, while folds stay.
                m_players[i].status = -1;
            }
        }
    }

    private void EndHand()
    {
        for (int i = 0; i < m_players.Count; i++)
        {
            // Seat, name, id and chips are kept; only what belongs to one hand is reset.
            m_players[i].cards = string.Empty;
            m_players[i].bet = 0;
            m_players[i].status = -1;
        }
        m_gameCards = string.Empty;
        m_bigBlind = -1;
        m_smallBlind = -1;
        m_dealer = -1;
        m_potVal = 0;
        m_roundRaise = 0;
    }

    private void ClearRoom()
    {
        // Empties the players and then resets the hand, leaving no table at all.
        m_players.Clear();
        EndHand();
    }
}
