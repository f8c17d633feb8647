/*
 * Fills a role card's attack, defense, alignment, abilities, attributes and goal texts from
 * localization keys built from the role id. SetRoleDetails reads attack and defense from a live
 * player and puts the goal target's name into the attributes, while SetRoleDetailsForPopup reads a
 * role's initial values and fills a fixed placeholder. Both run abilities and attributes through
 * LinkText, which turns %GUI_ROLE_CARD_...% tokens into tooltip links, then mark the layout for
 * rebuild.
 */
using System;
using TMPro;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Text.RegularExpressions;

public class RoleCardController : UIController
{
    //Serialized Variables
    public TextMeshProUGUI AttackText;
    public TextMeshProUGUI DefenseText;
    public TextMeshProUGUI AlignmentText;
    public TextMeshProUGUI AbilitiesText;
    public TextMeshProUGUI AttributesText;
    public TextMeshProUGUI GoalText;

    //Public Variables
    public Color RoleTypeColor;

    [HideInInspector]
    public string RoleName;

    // Attack/Defend Var
    Dictionary<AttackType, string> RoleAttackKeys = new Dictionary<AttackType, string> {
        {AttackType.None, "GUI_ROLE_CARD_NONE_ATTACK"},
        {AttackType.Basic, "GUI_ROLE_CARD_BASIC_ATTACK"},
        {AttackType.Powerful,"GUI_ROLE_CARD_POWERFUL_ATTACK"},
        {AttackType.Unstoppabled, "GUI_ROLE_CARD_UNSTOPPABLE_ATTACK"},
        {AttackType.Astral, "GUI_ROLE_CARD_ASTRAL_ATTACK"},
    };
    Dictionary<DefenseType, string> RoleDefenseKeys = new Dictionary<DefenseType, string> {
        {DefenseType.None, "GUI_ROLE_CARD_NONE_DEFENSE"},
        {DefenseType.Basic, "GUI_ROLE_CARD_BASIC_DEFENSE"},
        {DefenseType.Powerful,"GUI_ROLE_CARD_POWERFUL_DEFENSE"},
        {DefenseType.Invincible, "GUI_ROLE_CARD_INVINCIBLE_DEFENSE"},
    };

    public void SetRoleDetails(Player player, int? version = null)
    {
        var role = player.CurrentRole;

        RoleName = player.CurrentRole.Name;

        // A level missing from the map leaves the previous call's text in place.
        if (RoleAttackKeys.ContainsKey(player.AttackType))
        {
            string linkedDefenseText = string.Format("<link=\"tooltip:{0}_TOOLTIP\">{1}</link>", RoleAttackKeys[player.AttackType], l10n(RoleAttackKeys[player.AttackType]));
            AttackText.SetText(linkedDefenseText);
        }
        if (RoleDefenseKeys.ContainsKey(player.DefenseType))
        {
            string linkedDefenseText = string.Format("<link=\"tooltip:{0}_TOOLTIP\">{1}</link>", RoleDefenseKeys[player.DefenseType], l10n(RoleDefenseKeys[player.DefenseType]));
            DefenseText.SetText(linkedDefenseText);
        }

        // Role color and RoleTypeColor become six-digit RGB hex, e.g. pure red gives
        // color=#FF0000; the localized alignment name is followed by the role type in parentheses.
        string alignment = string.Format("<color=#{2}>{0} (<color=#{3}>{1}</color>)",
            l10n("GUI_ROLE_CARD_ALIGNMENT_" + role.Id),
            role.Type,
            ColorUtility.ToHtmlStringRGB(role.Color),
            ColorUtility.ToHtmlStringRGB(RoleTypeColor)
        );

        // With version 2 and role id 5 the key is GUI_ROLE_CARD_ABILITY_5_2; without a version,
        // GUI_ROLE_CARD_ABILITY_5. The attributes key follows the same pattern.
        string ability = version.HasValue
            ? string.Format("GUI_ROLE_CARD_ABILITY_{0}_{1}", role.Id.ToString(), version.Value.ToString())
            : string.Format("GUI_ROLE_CARD_ABILITY_{0}", role.Id.ToString());

        string attributes = version.HasValue
            ? string.Format("GUI_ROLE_CARD_ATTRIBUTE_{0}_{1}", role.Id.ToString(), version.Value.ToString())
            : string.Format("GUI_ROLE_CARD_ATTRIBUTE_{0}", role.Id.ToString());

        AlignmentText.SetText(alignment);
        AbilitiesText.SetText(LinkText(l10n(ability)));

        var content = l10n(attributes);
        // Without a goal target, %name% stays in the text.
        if (player.GoalTarget != null)
        {
            content = content.Replace("%name%", string.Format("<color=yellow>{0}</color>", StringUtils.GetPlayerSpriteTagIfEnabled(player.GoalTarget.Position) + player.GoalTarget.Name));
        }

        AttributesText.SetText(LinkText(content));
        GoalText.SetText(l10n("GUI_ROLE_CARD_GOAL_" + role.Id));

        LayoutRebuilder.MarkLayoutForRebuild(GetComponent<RectTransform>());
    }

    public void SetRoleDetailsForPopup(Role role, int? version = null)
    {
        if (RoleAttackKeys.ContainsKey(role.InitialAttackType))
        {
            string linkedDefenseText = string.Format("<link=\"tooltip:{0}_TOOLTIP\">{1}</link>", RoleAttackKeys[role.InitialAttackType], l10n(RoleAttackKeys[role.InitialAttackType]));
            AttackText.SetText(linkedDefenseText);
        }
        if (RoleDefenseKeys.ContainsKey(role.InitialDefenseType))
        {
            string linkedDefenseText = string.Format("<link=\"tooltip:{0}_TOOLTIP\">{1}</link>", RoleDefenseKeys[role.InitialDefenseType], l10n(RoleDefenseKeys[role.InitialDefenseType]));
            DefenseText.SetText(linkedDefenseText);
        }

        string alignment = string.Format("<color=#{2}>{0} (<color=#{3}>{1}</color>)",
            l10n("GUI_ROLE_CARD_ALIGNMENT_" + role.Id),
            role.Type,
            ColorUtility.ToHtmlStringRGB(role.Color),
            ColorUtility.ToHtmlStringRGB(RoleTypeColor)
        );

        string ability = version.HasValue
            ? string.Format("GUI_ROLE_CARD_ABILITY_{0}_{1}", role.Id.ToString(), version.Value.ToString())
            : string.Format("GUI_ROLE_CARD_ABILITY_{0}", role.Id.ToString());

        string attributes = version.HasValue
            ? string.Format("GUI_ROLE_CARD_ATTRIBUTE_{0}_{1}", role.Id.ToString(), version.Value.ToString())
            : string.Format("GUI_ROLE_CARD_ATTRIBUTE_{0}", role.Id.ToString());

        AlignmentText.SetText(alignment);
        AbilitiesText.SetText(LinkText(l10n(ability)));

        var content = l10n(attributes);
        // A role alone has no goal target, so %name% becomes a fixed yellow XXXXXXX.
        content = content.Replace("%name%", "<color=yellow>XXXXXXX</color>");

        AttributesText.SetText(LinkText(content));
        GoalText.SetText(l10n("GUI_ROLE_CARD_GOAL_" + role.Id));

        LayoutRebuilder.MarkLayoutForRebuild(GetComponent<RectTransform>());
    }

    public string LinkText(string text)
    {
        // Tokens are percent-wrapped keys starting with GUI_ROLE_CARD_ in capitals and
        // underscores, e.g. %GUI_ROLE_CARD_FOO% becomes a rolecardlink-styled link to
        // tooltip:GUI_ROLE_CARD_FOO_TOOLTIP around the localized GUI_ROLE_CARD_FOO.
        Regex linkReg = new Regex(@"%(GUI_ROLE_CARD_[A-Z_]+)%");

        // Matches come from the text as it was before any replacement, and Replace swaps every
        // copy, so a repeated token is fully handled at its first match.
        foreach (Match match in linkReg.Matches(text))
        {
            // Group 0 is the whole match with its percent signs, so the search string built from
            // it has doubled percent signs and usually finds nothing; the replacement comes from
            // group 1.
            for (var i = 0; i < match.Groups.Count; i++)
            {
                var linkPiece = match.Groups[i].Value;
                text = text.Replace("%" + linkPiece + "%", GetLinkMarkup("tooltip", linkPiece + "_TOOLTIP", l10n(linkPiece)));
            }
        }
        return text;
    }

    public string GetLinkMarkup(string type, string id, string data)
    {
        // Type and id form the link target as type:id, e.g. tooltip:X_TOOLTIP, and data is the
        // visible text.
        return string.Format("<style=\"rolecardlink\"><link=\"{0}:{1}\">{2}</link></style>", type, id, data);
    }
}
