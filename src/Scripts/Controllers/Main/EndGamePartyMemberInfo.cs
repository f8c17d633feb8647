/*
 * Holds one end-game party member's names, position, status and role history. Roles starts empty.
 * BeginningRoleId returns its first entry and FinalRoleId its last, and both return -1 when it is
 * empty, e.g. Roles [4, 9] gives 4 and 9.
 */
using System.Collections.Generic;

public class EndGamePartyMemberInfo
{
    public string OriginalName;
    public string AccountName;
    public int Position;
    public List<int> Roles;
    public EndGamePartyMemberStatus UserStatus;

    public EndGamePartyMemberInfo(string originalName, string accountName, int position, EndGamePartyMemberStatus status)
    {
        OriginalName   = originalName;
        AccountName    = accountName;
        Position       = position;
        UserStatus     = status;
        Roles          = new List<int>();
    }

    public int FinalRoleId
    {
        get {
            if (Roles.Count > 0) {
                return Roles[Roles.Count - 1];
            }
            return -1;
        }
    }

    public int BeginningRoleId
    {
        get {
            if (Roles.Count > 0) {
                return Roles[0];
            }
            return -1;
        }
    }
}
