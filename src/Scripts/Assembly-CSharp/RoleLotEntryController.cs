/*
 * Pairs a role with its lot info and shows the pair as a row: the name in the role's color, the
 * odds as a whole percent, and lots over total lots.
 */
using System;
using TMPro;
using UnityEngine;

public class RoleLotEntry
{
    public Role LotRole;
    public RoleLotInfo LotRoleLotInfo;

    public RoleLotEntry(Role role, RoleLotInfo lotInfo)
    {
        LotRole = role;
        LotRoleLotInfo = lotInfo;
    }
}

public class RoleLotEntryController : ListItem<RoleLotEntry>
{
    public TextMeshProUGUI RoleNameLabel;
    public TextMeshProUGUI OddsLabel;
    public TextMeshProUGUI LotsLabel;

    protected override void OnDataSet(RoleLotEntry roleLot)
    {
        Role role = roleLot.LotRole;
        RoleLotInfo roleLotInfo = roleLot.LotRoleLotInfo;

        RoleNameLabel.SetText(role.Name);
        RoleNameLabel.color = role.Color;
        // The odds are Lots / TotalLots times 100, rounded, so 1 of 3 lots gives 33.33 and is
        // shown as 33%.
        OddsLabel.SetText(Mathf.RoundToInt((((float)roleLotInfo.Lots / (float)roleLotInfo.TotalLots) * 100f)) + "%");
        LotsLabel.SetText(String.Format("{0} / {1}", roleLotInfo.Lots, roleLotInfo.TotalLots));
    }
}
