/*
 * Plain data for one role: identity, colour, faction, attack and defense before and after
 * enhancement, note and single-target menu settings, tags and icons. The list, tag set and
 * dictionary fields start as empty instances, so a new Role can be filled by adding to them. Every
 * other field keeps its default unless set, and the three-argument constructor sets only Id, Name
 * and Color.
 */
using System.Collections.Generic;
using UnityEngine;

/// A role of the game, as GameRules.xml defines it (GameRulesService fills it).
public class Role
{
    public enum MurderNoteAvailability
    {
        Never,
        Always,
        WithNecronomicon
    }

    public enum SingleTargetMenuMode
    {
        Toggle,
        Instant,
        AutoSelect
    }

    public enum SingleTargetMenuTarget
    {
        Self,
        Fixed
    }

    /// The ids of the roles the code names.
    public static class ID
    {
        public const int Cleaned = 200;
        public const int Stoned = 201;
    }

    public int Id;
    public string Name;
    public Color Color;
    /// <summary>
    /// Holds a faction id that is compared with the constants in Faction, such as Mafia = 2.
    /// </summary>
    public int Faction;
    public string Type;
    public List<TargetBehavior> TargetBehaviors = new List<TargetBehavior>();
    public MurderNoteAvailability NoteAvailable;
    public DeathNoteType NoteType;
    public string AuxAbilityMenu;
    public string FullMoonNotice;
    public AttackType InitialAttackType;
    public AttackType AttackTypeWithEnhancement;
    public DefenseType InitialDefenseType;
    public DefenseType DefenseTypeWithEnhancement;
    public bool SingleTargetMenuEnabled;
    public SingleTargetMenuMode SingleTargetMode;
    public SingleTargetMenuTarget SingleTargetType;
    public TagSet<RoleTag> Tags = new TagSet<RoleTag>();
    public List<PlayerTag> InitialPlayerTags = new List<PlayerTag>();
    public Dictionary<string, string> Icons = new Dictionary<string, string>();

    public Role()
    {
    }

    public Role(int id, string name, Color color)
    {
        Id = id;
        Name = name;
        Color = color;
    }
}
