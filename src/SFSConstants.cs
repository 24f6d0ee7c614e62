/*
 * Gathers string command names as static readonly fields, covering user creation, room and lobby
 * joining, buy-in, game start, turn change and end, error cleanup, the betting actions call,
 * check, raise and fold, and the flop, turn and river steps.
 */
using UnityEngine;


public class SFSConstants : MonoBehaviour {
	public static readonly string CMD_CREATE_USER = "cmd_create_user";
	public static readonly string CMD_JOIN_ROOM = "cmd_join_room";
	public static readonly string CMD_USER_JOINED_ROOM = "cmd_user_joined_room";
	public static readonly string CMD_USER_LEFT_ROOM = "cmd_user_left_room";
	public static readonly string CMD_JOIN_LOBBY = "cmd_join_lobby";
	public static readonly string CMD_BUYIN = "cmd_buyin";
	public static readonly string CMD_GAME_START = "cmd_game_start";
	public static readonly string CMD_GAME_CHANGE_PLAYER_TURN = "cmd_game_change_player_turn";
	public static readonly string CMD_GAME_END = "cmd_game_end";
	public static readonly string CMD_GAME_ERROR_CLEANUP = "cmd_game_error_cleanup";
	/// <summary>
	/// Each value is its field name in lowercase.
	/// </summary>
	public static readonly string CMD_CALL = "cmd_call";
	public static readonly string CMD_CHECK = "cmd_check";
	public static readonly string CMD_RAISE = "cmd_raise";
	public static readonly string CMD_FOLD = "cmd_fold";
	public static readonly string CMD_FLOP = "cmd_flop";
	public static readonly string CMD_TURN = "cmd_turn";
	public static readonly string CMD_RIVER = "cmd_river";
}
