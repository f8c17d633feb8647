/// <summary>
/// The lots one role holds in the user's role draw (RoleLotsInfoMessage sends role id,
/// total lots, lots): Lots for this role out of TotalLots, all the lots in the draw, so the
/// role's odds are Lots / TotalLots. Scrolls the user equips add lots to their role.
/// </summary>
public class RoleLotInfo
{
    public int RoleId;
    public int TotalLots;
    /// <summary>
    /// Both are ints, so compute odds in floating point: 3 of 12 is 0.25, not 0.
    /// </summary>
    public int Lots;

    public RoleLotInfo(int roleId, int totalLots, int lots)
    {
        RoleId = roleId;
        TotalLots = totalLots;
        Lots = lots;
    }
}
