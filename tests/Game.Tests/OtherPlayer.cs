// Another player at the table: a backend guest of his own, logged in to the game server on his own
// Sfs2X connection, whose events the engine's frames handle. While Plays is set he checks or calls at his turns.
using System;
using System.Collections.Generic;
using UnityEngine;
using Servers;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;

public class OtherPlayer : MonoBehaviour
{
	SmartFox m_sfs;
	public string Id, Name;
	public int Seat = -1;
	public bool LoggedIn, Plays;
	public bool Seated { get { return Seat >= 0; } }
	// The table chat lines he received, as "sender: message".
	public readonly List<string> Heard = new List<string>();

	public static OtherPlayer Connect(string name, int avatarId = 0)
	{
		// Each other player gets a backend guest record of its own. A new device id gives it a
		// fresh negative id, with 5000 chips and level 1.
		OtherPlayer o = new GameObject(name).AddComponent<OtherPlayer>();
		PlayerRecord r = Store.Add(new PlayerRecord { DeviceId = "other-player-" + Guid.NewGuid().ToString("N"), Chips = 5000, Level = 1, AvatarId = avatarId, BestHand = -1 });
		o.Id = r.Id;
		o.Name = r.Name = name;
		o.m_sfs = new SmartFox();
		// Login is a chain of events: connecting sends the zone login, the login reply sends
		// create-user with the record's id, and the create-user reply sets LoggedIn, which Connect
		// waits for.
		o.m_sfs.AddEventListener(SFSEvent.CONNECTION, e => o.m_sfs.Send(new LoginRequest(name, string.Empty, "Poker")));
		o.m_sfs.AddEventListener(SFSEvent.LOGIN, e => o.Send(SFSConstants.CMD_CREATE_USER, "id", o.Id, "name", name));
		o.m_sfs.AddEventListener(SFSEvent.PUBLIC_MESSAGE, e => o.Heard.Add(((User)e.Params["sender"]).Name + ": " + e.Params["message"]));
		o.m_sfs.AddEventListener(SFSEvent.EXTENSION_RESPONSE, e => o.OnReply((string)e.Params["cmd"], (ISFSObject)e.Params["params"]));
		o.m_sfs.Connect(Global.sfsHost, Global.sfsPort);
		Harness.StepUntil(() => o.LoggedIn, 30, name + "'s login");
		return o;
	}

	/// <summary>
	/// Queued connection events are handled only here, so they arrive while the harness steps
	/// frames.
	/// </summary>
	void Update() { m_sfs.ProcessEvents(); }

	/// <summary>
	/// kv alternates keys and values. Strings go out as UTF strings, and every other value as a
	/// long, like Join's buyIn.
	/// </summary>
	public void Send(string cmd, params object[] kv)
	{
		SFSObject o = new SFSObject();
		for (int i = 0; i < kv.Length; i += 2)
		{
			if (kv[i + 1] is string) o.PutUtfString((string)kv[i], (string)kv[i + 1]);
			else o.PutLong((string)kv[i], Convert.ToInt64(kv[i + 1]));
		}
		m_sfs.Send(new ExtensionRequest(cmd, o));
	}

	public void Join(long buyIn) { Send(SFSConstants.CMD_JOIN_ROOM, "room", "Rookie", "type", "texas", "buyIn", buyIn); }

	public void Say(string message) { m_sfs.Send(new PublicMessageRequest(message)); }

	void OnReply(string cmd, ISFSObject d)
	{
		if (cmd == SFSConstants.CMD_CREATE_USER)
			LoggedIn = true;
		else if (cmd == SFSConstants.CMD_JOIN_ROOM)
		{
			// The seat is found by matching this player's name at index 1 of each players row,
			// then reading a nested int from that row.
			ISFSArray players = d.GetSFSArray("players");
			for (int i = 0; i < players.Size(); i++)
				if (players.GetSFSArray(i).GetUtfString(1) == Name)
					Seat = players.GetSFSArray(i).GetSFSArray(4).GetSFSArray(4).GetInt(2);
		}
		else if (Plays && Seated && (cmd == SFSConstants.CMD_GAME_START && d.GetInt("startSeat") == Seat
			|| cmd == SFSConstants.CMD_GAME_CHANGE_PLAYER_TURN && d.GetInt("seat") == Seat))
			Send(SFSConstants.CMD_CHECK);
	}
}
