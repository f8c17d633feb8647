/*
 * Plain field set describing a moderator message result. Username and Message start as empty
 * strings rather than null.
 */
using UnityEngine;

public class ModeratorMessageInfo
{
    public int MessageId;
    public bool IsDeveloperModeOnly;
    public string Username = "";
    public string Message = "";
    public bool IsSuccess;
    public int AccountId;
    public int TownPoints;
    public int ELO;
    public int Suspensions;
    public int UserLevel;
    public int SteamId;

    public bool IsOn;
}
