/*
 * One lobby member. LobbyService keeps Position equal to the user's index in the lobby list.
 */
using UnityEngine;

public class LobbyUser
{
    public int Position;
    public int LobbyIconId;
    public string Username;
    public bool IsHost;

}
