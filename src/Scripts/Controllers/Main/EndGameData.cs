/*
 * Result of a finished game: the mode, outcome, party members, lobby time and awards, with lookups
 * of members by name or position.
 */
using System.Collections.Generic;
using UnityEngine;

public class EndGameData
{
    public int GameModeId;
    public EndGameResult GameResult;
    public List<EndGamePartyMemberInfo> PartyMemberList = new List<EndGamePartyMemberInfo>();

    public EndGamePartyMemberInfo GetPlayerInfo(string accountName)
    {
        // The match ignores case and surrounding spaces, and the last matching member wins.
        // Returns null when none match.
        EndGamePartyMemberInfo matchedPlayer = PartyMemberList.FindLast(f => f.AccountName.Trim().ToLower() == accountName.Trim().ToLower());
        return (matchedPlayer != null ? matchedPlayer : null);
    }
    public EndGamePartyMemberInfo GetPlayerInfo(int position)
    {
        // If several members share a position, the last one wins. Returns null when none match.
        EndGamePartyMemberInfo matchedPlayer = PartyMemberList.FindLast(f => f.Position == position);
        return (matchedPlayer != null ? matchedPlayer : null);
    }

    /// <summary>
    /// Defaults to -1 and 100 seconds until these fields are assigned.
    /// </summary>
    public int WinningGroup = -1;
    public int EndGameTimeSeconds = 100;
    public int ELOChange;
    public int MeritPointsAwarded;
    
}
