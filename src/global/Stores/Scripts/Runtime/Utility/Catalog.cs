/*
 * Game rule data: GameRules holds lookup tables of rule sets, roles, catalogs, timing profiles,
 * game modes and related records, keyed by id or name, while Catalog and GameMode describe single
 * entries. ClearRules empties every table, and IsDraw reads WinningGroups and Roles to decide
 * whether a role's result counts as a draw.
 */
using System.Collections.Generic;
using UnityEngine;

public class Catalog
{
    public string Id;
    public List<Entry> Entries = new List<Entry>();

    public class Entry
    {
        public int Id;
        public string Label;
        public Color Color;
        public List<RoleConfig> RoleConfigs = new List<RoleConfig>();
    }
}

public class GameMode
{
	public const string RESTRICTION_NoParty = "NoParty";
	public const string RESTRICTION_RankedPlay = "RankedPlay";

	public int Id;
	public string Name;
	public string Label;
	public string Summary;
	public LobbyType LobbyType;
	public bool IsRapid;
	public int MinimumPlayers;
	public int MaximumPlayers;

	public Catalog Catalog;
	public PermissionLevel PermissionLevel;
	public List<Role> RoleList;
	public List<string> Flags;
	public Dictionary<string, int> TimingProfile;
	public List<Rules.RuleSet> RoleListRuleSets;
	public int DefaultForBrand;
	public int TrialCount;
}

public class GameRules
{
    public Dictionary<string, Rules.RuleSet> RuleSets = new Dictionary<string, Rules.RuleSet>();
    public Dictionary<int, Role> Roles = new Dictionary<int, Role>();
    public Dictionary<string, List<Role>> RoleLists = new Dictionary<string, List<Role>>();
    public Dictionary<string, Catalog> Catalogs = new Dictionary<string, Catalog>();
    public Dictionary<string, Dictionary<string, int>> TimingProfiles = new Dictionary<string, Dictionary<string, int>>();
    public Dictionary<int, GameMode> GameModes = new Dictionary<int, GameMode>();
    public List<GameType> GameTypes = new List<GameType>();
    public Dictionary<int, RatingTier> RatingTiers = new Dictionary<int, RatingTier>();
    public List<WinningGroup> WinningGroups = new List<WinningGroup>();

    public Dictionary<int, Faction> Factions = new Dictionary<int, Faction>();

    public class Faction
	{
		public int Id;
		public string Name;
		public string Icon;
    }

    public Dictionary<int, Killer> Killers = new Dictionary<int, Killer>();

    public Dictionary<int, Role> RoleConversions = new Dictionary<int, Role>();
    public Dictionary<int, List<Role>> RandomRoles = new Dictionary<int, List<Role>>();

    /// <summary>
    /// Empties each collection in place rather than replacing it, so any code still holding one of
    /// these dictionaries or lists sees it empty.
    /// </summary>
    public void ClearRules()
    {
		RuleSets.Clear();
		Roles.Clear();
		RoleLists.Clear();
		Catalogs.Clear();
		TimingProfiles.Clear();
		GameModes.Clear();
		GameTypes.Clear();
		RatingTiers.Clear();
		WinningGroups.Clear();
		Factions.Clear();
		Killers.Clear();
		RoleConversions.Clear();
		RandomRoles.Clear();
	}

    public bool IsDraw(int winningGroupId, int roleId)
    {
        bool result = false;

        // Takes the first group flagged as a draw; if there is none, drawWinnerGroup is null,
        // comparing winningGroupId with the null id is false, and the method returns false.
        var drawWinnerGroup = WinningGroups.Find(x => x.IsDraw);
        if (winningGroupId == drawWinnerGroup?.Id)
        {
            // Roles that do not have an independent win condition get a draw on a draw
            var role = Roles[roleId];
            if (role != null && !role.Tags.IsSet(RoleTag.IndependentWinCondition))
                result = true;
        }

        return result;
    }
}
