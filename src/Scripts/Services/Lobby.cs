/*
 * Plain lobby state: mode, users, custom roles, the local user, a host flag and optional counts.
 */
using System.Collections.Generic;

public class Lobby
{
    // Fields

    public GameMode GameMode;
    public List<LobbyUser> Users = new List<LobbyUser>();
    public List<Role> CustomRoles = new List<Role>();

    public LobbyUser Me;

    public bool IAmHost;

    public int? PlayerCount;
    public int? GameCount; 
}
