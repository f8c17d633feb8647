/*
 * Builds the shared GameRules object from an XML document and answers lookups against it. The
 * constructor creates an empty GameRules plus fixed tables that turn XML text into lobby types,
 * role tags, player tags and target behavior types. Load then clears the rules and fills them
 * section by section. The order of sections matters: rule sets and roles come first because role
 * lists, catalogs, modes, conversions and random lists refer to them by id. Timing profiles
 * precede modes, and modes precede game types. The rating-tier queries read the RatingTiers
 * dictionary that Load fills.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using Rules;

public class GameRulesService : IGameRulesService {
  private GameRules gameRules_;

  /// <summary>
  /// Text-to-enum tables built in the constructor. Unknown tag names are skipped during Load, but a
  /// lobby type is read with the indexer, so an unknown name raises KeyNotFoundException.
  /// </summary>
  private Dictionary<string, LobbyType> lobbyTypes;
  private Dictionary<string, RoleTag> roleTags;
  private Dictionary<string, PlayerTag> playerTags;

  private Type defaultTargetBehavior;
  /// <summary>
  /// The table holds Type objects rather than instances, so each role gets its own freshly created
  /// behavior.
  /// </summary>
  private Dictionary<string, Type> targetBehaviors;

  public override GameRules GetGameRules() {
    return gameRules_;
  }

  /// <summary>
  /// An unknown name falls back to the base TargetBehavior type. Activator.CreateInstance needs
  /// each mapped type to have a public parameterless constructor.
  /// </summary>
  public override TargetBehavior GetTargetBehavior(string targetBehaviorName) {
    if (targetBehaviors.ContainsKey(targetBehaviorName)) {
      return (TargetBehavior)Activator.CreateInstance(targetBehaviors[targetBehaviorName]);
    } else {
      return (TargetBehavior)Activator.CreateInstance(defaultTargetBehavior);
    }
  }

  /// <summary>
  /// Returns the first tier, in the order the Values are enumerated, whose inclusive range contains
  /// the rating. Example: with tiers 0–99 and 100–199, a rating of 100 gives the second tier. A
  /// rating outside every range gives null.
  /// </summary>
  public override RatingTier GetRatingTierForRating(int rating) {
    if (gameRules_ != null && gameRules_.RatingTiers != null) {
      foreach (RatingTier tier in gameRules_.RatingTiers.Values) {
        if (rating >= tier.MinimumRating && rating <= tier.MaximumRating) {
          return tier;
        }
      }
    }
    return null;
  }

  /// <summary>
  /// The next tier is the one whose Id is the current Id plus one, so a rank-up is only found
  /// across consecutive tier ids. The result is null at the top tier or when the rating fits no
  /// tier.
  /// </summary>
  public override RatingTier GetNextRankUpTierForRating(int rating) {
    RatingTier currentTier = GetRatingTierForRating(rating);
    if (currentTier != null) {
      int nextId = currentTier.Id + 1;
      if (gameRules_.RatingTiers.ContainsKey(nextId)) {
        return gameRules_.RatingTiers[nextId];
      }
    }
    return null;
  }

  /// <summary>
  /// Looks up the tier whose Id equals the tier count minus one; with five tiers, that is Id 4.
  /// </summary>
  public override RatingTier GetHighestPossibleRatingTier() {
    int size = gameRules_.RatingTiers.Count;
    return gameRules_.RatingTiers[size - 1];
  }

  /// <summary>
  /// Most attribute and element reads, and every int.Parse here, are unguarded, so a missing
  /// required field or non-numeric text stops Load partway through and leaves the earlier sections
  /// already filled.
  /// </summary>
  public override void Load(XmlDocument xmlData) {
    gameRules_.ClearRules();

    // Role nodes are selected now but processed only after the rule sets are built.
    XmlNodeList roleNodes = xmlData.SelectNodes("/GameRules/Roles/Role");

    XmlNodeList ruleSetNodes = xmlData.SelectNodes("/GameRules/RuleSets/RuleSet");
    RuleSetXMLBuilder builder = new RuleSetXMLBuilder();
    foreach (XmlNode ruleSetNode in ruleSetNodes) {
      // Rule sets are keyed by their "id" text, which modes later use to look them up.
      gameRules_.RuleSets.Add(ruleSetNode.Attributes["id"].Value, builder.FromXML(ruleSetNode));
    }

    foreach (XmlNode roleNode in roleNodes) {
      Role role = new Role();
      role.Id = int.Parse(roleNode.Attributes["id"].Value);
      role.Name = roleNode["Name"].InnerText;

      role.Color = new Color();
      // The TryParseHtmlString result is ignored, so color text that cannot be parsed is not
      // reported.
      ColorUtility.TryParseHtmlString(roleNode["Color"].InnerText, out role.Color);

      // Behaviors are indexed by their 1-based "target" attribute, which defaults to 1. The list
      // is padded with nulls up to that index. Example: a single behavior with target="3" produces
      // [null, null, behavior].
      foreach (XmlNode behaviorNode in roleNode.SelectNodes("TargetBehavior")) {
        int targetId = 1;
        if (behaviorNode.HasAttribute("target")) {
          targetId = Int32.Parse(behaviorNode.Attributes["target"].Value);
        }

        while (targetId > role.TargetBehaviors.Count) {
          role.TargetBehaviors.Add(null);
        }
        role.TargetBehaviors[targetId - 1] = GetTargetBehavior(behaviorNode.InnerText);
      }

      // A note is only enabled with the necronomicon when the attribute is exactly "1". NoteType
      // is set only when a DeathNote element exists.
      if (roleNode["DeathNote"] != null) {
        if (roleNode["DeathNote"].HasAttribute("with_necronomicon")
          && roleNode["DeathNote"].Attributes["with_necronomicon"].Value == "1") {
          role.NoteAvailable = Role.MurderNoteAvailability.WithNecronomicon;
        } else {
          role.NoteAvailable = Role.MurderNoteAvailability.Always;
        }

        if (roleNode["DeathNote"].HasAttribute("type")
          && roleNode["DeathNote"].Attributes["type"].Value == "jailor") {
          role.NoteType = DeathNoteType.Jailor;
        } else {
          role.NoteType = DeathNoteType.Default;
        }

      } else {
        role.NoteAvailable = Role.MurderNoteAvailability.Never;
      }

      if (roleNode["AuxAbilityMenu"] != null) {
        role.AuxAbilityMenu = roleNode["AuxAbilityMenu"].InnerText;
      }

      if (roleNode["Faction"] != null) {
        role.Faction = int.Parse(roleNode["Faction"].InnerText);
      }

      if (roleNode["Type"] != null) {
        role.Type = roleNode["Type"].InnerText;
      }

      if (roleNode["Attack"] != null) {
        role.InitialAttackType = (AttackType)int.Parse(roleNode["Attack"].InnerText);
      }

      if (roleNode["Defense"] != null) {
        role.InitialDefenseType = (DefenseType)int.Parse(roleNode["Defense"].InnerText);
      }

      // The enhanced attack prefers "with_necronomicon", then "after_attack", and otherwise uses
      // the base value. Example: <Attack with_necronomicon="2">1</Attack> gives an initial attack
      // of 1 and an enhanced attack of 2.
      if (roleNode["Attack"] != null && roleNode["Attack"].HasAttribute("with_necronomicon")) {
        role.AttackTypeWithEnhancement = (AttackType)int.Parse(roleNode["Attack"].GetAttribute("with_necronomicon"));
      } else if (roleNode["Attack"] != null && roleNode["Attack"].HasAttribute("after_attack")) {
        role.AttackTypeWithEnhancement = (AttackType)int.Parse(roleNode["Attack"].GetAttribute("after_attack"));
      } else if (roleNode["Attack"] != null) {
        role.AttackTypeWithEnhancement = (AttackType)int.Parse(roleNode["Attack"].InnerText);
      }

      // Defense follows the same precedence as attack.
      if (roleNode["Defense"] != null && roleNode["Defense"].HasAttribute("with_necronomicon")) {
        role.DefenseTypeWithEnhancement = (DefenseType)int.Parse(roleNode["Defense"].GetAttribute("with_necronomicon"));
      } else if (roleNode["Defense"] != null && roleNode["Defense"].HasAttribute("after_attack")) {
        role.DefenseTypeWithEnhancement = (DefenseType)int.Parse(roleNode["Defense"].GetAttribute("after_attack"));
      } else if (roleNode["Defense"] != null) {
        role.DefenseTypeWithEnhancement = (DefenseType)int.Parse(roleNode["Defense"].InnerText);
      }

      if (roleNode["FullMoonNotice"] != null) {
        role.FullMoonNotice = roleNode["FullMoonNotice"].InnerText;
      }

      if (roleNode["SingleTargetMenu"] != null) {
        role.SingleTargetMenuEnabled = true;
        // The mode is AutoSelect only for "instant" and Toggle otherwise; the target is Fixed only
        // for "fixed" and Self otherwise.
        if (roleNode["SingleTargetMenu"].HasAttribute("mode")
          && roleNode["SingleTargetMenu"].Attributes["mode"].Value == "instant") {
          role.SingleTargetMode = Role.SingleTargetMenuMode.AutoSelect;
        } else {
          role.SingleTargetMode = Role.SingleTargetMenuMode.Toggle;
        }

        if (roleNode["SingleTargetMenu"].HasAttribute("target")
          && roleNode["SingleTargetMenu"].Attributes["target"].Value == "fixed") {
          role.SingleTargetType = Role.SingleTargetMenuTarget.Fixed;
        } else {
          role.SingleTargetType = Role.SingleTargetMenuTarget.Self;
        }
      } else {
        role.SingleTargetMenuEnabled = false;
      }

      if (roleNode["Tags"] != null) {
        foreach (XmlNode tagNode in roleNode["Tags"].ChildNodes) {
          // Child names are compared in lower case. Names missing from the roleTags table are
          // skipped without a log entry.
          if (tagNode.Name.ToLower() == "tag") {
            string tagName = tagNode.InnerText;
            if (roleTags.ContainsKey(tagName)) {
              role.Tags.Set(roleTags[tagName]);
            }
          }
        }
      }

      if (roleNode["PlayerTags"] != null) {
        foreach (XmlNode tagNode in roleNode["PlayerTags"].ChildNodes) {
          if (tagNode.Name.ToLower() == "playertag") {
            string tagName = tagNode.InnerText;
            if (playerTags.ContainsKey(tagName)) {
              role.InitialPlayerTags.Add(playerTags[tagName]);
            }
          }
        }
      }

      if (roleNode["Icons"] != null) {
        foreach (XmlNode iconNode in roleNode["Icons"].ChildNodes) {
          // Any other child, including an XML comment, logs an error and is skipped.
          if (iconNode.Name.ToLower() == "icon" && iconNode.HasAttribute("id")) {
            role.Icons.Add(iconNode.Attributes["id"].Value, iconNode.InnerText);
          } else {
            Debug.LogErrorFormat("[GameRulesService] Invalid Icon Node for role (id attribute required) {0}", role.Id);
          }
        }
      }

      gameRules_.Roles.Add(role.Id, role);
    }

    XmlNodeList roleListNodes = xmlData.SelectNodes("/GameRules/RoleLists/RoleList");
    foreach (XmlNode roleListNode in roleListNodes) {
      string id = roleListNode.Attributes["id"].Value;
      List<Role> roleList = new List<Role>();
      // Undefined role ids are logged and left out, so the list can be shorter than the XML.
      foreach (XmlNode roleNode in roleListNode.SelectNodes("Role")) {
        int roleId = int.Parse(roleNode.Attributes["id"].Value);
        if (gameRules_.Roles.ContainsKey(roleId)) {
          roleList.Add(gameRules_.Roles[roleId]);
        } else {
          Debug.LogErrorFormat("GameRules Data Error. Role List {0} references undefined role {1}", id, roleId);
        }
      }
      gameRules_.RoleLists.Add(id, roleList);
    }

    XmlNodeList catalogNodes = xmlData.SelectNodes("/GameRules/Catalogs/Catalog");
    foreach (XmlNode catalogNode in catalogNodes) {
      Catalog catalog = new Catalog();
      catalog.Id = catalogNode.Attributes["id"].Value;

      foreach (XmlNode entryNode in catalogNode.SelectNodes("Entry")) {
        Catalog.Entry entry = new Catalog.Entry();
        entry.Id = int.Parse(entryNode.Attributes["id"].Value);
        entry.Label = entryNode.Attributes["label"].Value;
        // The "color" attribute is required here; the parse result is ignored.
        ColorUtility.TryParseHtmlString(entryNode.Attributes["color"].Value, out entry.Color);
        foreach (XmlNode roleNode in entryNode.SelectNodes("Role")) {
          RoleConfig roleConfig = new RoleConfig();
          int roleId = int.Parse(roleNode.Attributes["id"].Value);
          roleConfig.Role = gameRules_.Roles.GetValue(roleId, null);
          // A role without a "limit" attribute gets a limit of 0.
          roleConfig.Limit = roleNode.HasAttribute("limit") ? int.Parse(roleNode.Attributes["limit"].Value) : 0;
          entry.RoleConfigs.Add(roleConfig);
        }
        catalog.Entries.Add(entry);
      }
      gameRules_.Catalogs.Add(catalog.Id, catalog);
    }

    XmlNodeList timingProfileNodes = xmlData.SelectNodes("/GameRules/TimingProfiles/TimingProfile");
    foreach (XmlNode timingNode in timingProfileNodes) {
      string id = timingNode.Attributes["id"].Value;
      Dictionary<string, int> timingProfile = new Dictionary<string, int>();
      foreach (XmlNode setTimingNode in timingNode.SelectNodes("Timing")) {
        // Each Timing entry maps an id to an integer value. A mode counts as rapid when its
        // profile has a "rapid" entry.
        timingProfile.Add(setTimingNode.Attributes["id"].Value, int.Parse(setTimingNode.Attributes["value"].Value));
      }
      gameRules_.TimingProfiles.Add(id, timingProfile);
    }

    XmlNodeList modeNodes = xmlData.SelectNodes("/GameRules/Modes/Mode");
    foreach (XmlNode modeNode in modeNodes) {
      GameMode gm = new GameMode();
      gm.Id = int.Parse(modeNode.Attributes["id"].Value);
      gm.Name = modeNode["Name"].InnerText;
      gm.Label = modeNode["Label"].InnerText;
      gm.Summary = modeNode["Summary"].InnerText;
      gm.PermissionLevel = (PermissionLevel)int.Parse(modeNode["PermissionLevel"].InnerText);
      gm.LobbyType = lobbyTypes[modeNode["LobbyType"].InnerText];
      // The player counts are clamped: a minimum of 1 becomes 2, and a maximum of 20 becomes 15. A
      // mode without MaximumPlayers gets 15.
      gm.MinimumPlayers = Math.Max(int.Parse(modeNode["MinimumPlayers"].InnerText), 2);
      // The referenced timing profile must already exist, which is why profiles are loaded before
      // modes.
      gm.TimingProfile = gameRules_.TimingProfiles[modeNode["TimingProfile"].Attributes["id"].Value];
      gm.IsRapid = gm.TimingProfile.ContainsKey("rapid");

      if (modeNode["DefaultForBrand"] != null) {
        gm.DefaultForBrand = int.Parse(modeNode["DefaultForBrand"].InnerText);
      }

      if (modeNode["MaximumPlayers"] != null) {
        gm.MaximumPlayers = Math.Min(int.Parse(modeNode["MaximumPlayers"].InnerText), 15);
      } else {
        gm.MaximumPlayers = 15;
      }

      if (modeNode["RoleListRuleSets"] != null) {
        gm.RoleListRuleSets = new List<RuleSet>();
        // Each child node's text is used as a rule set id, so the ids must match RuleSet "id"
        // values loaded earlier.
        foreach (XmlNode ruleSetNode in modeNode["RoleListRuleSets"]) {
          gm.RoleListRuleSets.Add(gameRules_.RuleSets[ruleSetNode.InnerText]);
        }
      }

      if (modeNode["Catalog"] != null) {
        string catalogId = modeNode["Catalog"].Attributes["id"].Value;
        if (gameRules_.Catalogs.ContainsKey(catalogId)) {
          gm.Catalog = gameRules_.Catalogs[catalogId];
        } else {
          Debug.LogErrorFormat("[GameRulesService] Unknown Catalog {0}", catalogId);
        }
      }

      if (modeNode["RoleList"] != null) {
        string roleListId = modeNode["RoleList"].Attributes["id"].Value;
        if (gameRules_.RoleLists.ContainsKey(roleListId)) {
          gm.RoleList = gameRules_.RoleLists[roleListId];
        } else {
          Debug.LogErrorFormat("[GameRulesService] Unknown RoleList {0}", roleListId);
        }
      }

      if (modeNode["Flags"] != null) {
        gm.Flags = new List<string>();
        foreach (XmlNode flagNode in modeNode["Flags"]) {
          gm.Flags.Add(flagNode.InnerText);
        }
      }

      if (modeNode["TrialCount"] != null) {
        gm.TrialCount = int.Parse(modeNode["TrialCount"].InnerText);
      }

      gameRules_.GameModes.Add(gm.Id, gm);
    }

    XmlNodeList typeNodes = xmlData.SelectNodes("/GameRules/Types/Type");
    foreach (XmlNode typeNode in typeNodes) {
      GameType gt = new GameType();
      gt.Name = typeNode["Name"].InnerText;
      gt.Summary = typeNode["Summary"].InnerText;
      // Unknown mode ids only log a warning, and the type keeps the modes it did find.
      foreach (XmlNode modeNode in typeNode.SelectNodes("Modes/Mode")) {
        int modeId = int.Parse(modeNode.Attributes["id"].Value);
        if (gameRules_.GameModes.ContainsKey(modeId)) {
          gt.GameModes.Add(gameRules_.GameModes[modeId]);
        } else {
          Debug.LogWarningFormat("[GameRulesService] Unknown GameMode {0}", modeId);
        }
      }
      gameRules_.GameTypes.Add(gt);
    }


    XmlNodeList ratingTierNodes = xmlData.SelectNodes("/GameRules/RatingTiers/RatingTier");
    foreach (XmlNode tierNode in ratingTierNodes) {
      string id = tierNode.Attributes["id"].Value;
      RatingTier tier = new RatingTier();
      // The tier Id is the key GetNextRankUpTierForRating steps through with Id + 1.
      tier.Id = int.Parse(id);
      tier.Name = tierNode["Name"].InnerText;
      tier.Icon = tierNode["Icon"].InnerText;

      tier.MinimumRating = int.Parse(tierNode["MinimumRating"].InnerText);
      tier.MaximumRating = int.Parse(tierNode["MaximumRating"].InnerText);

      tier.Color = tierNode["Color"].InnerText;

      tier.GradientColorTL = tierNode["GradientColorTL"].InnerText;
      tier.GradientColorTR = tierNode["GradientColorTR"].InnerText;
      tier.GradientColorBL = tierNode["GradientColorBL"].InnerText;
      tier.GradientColorBR = tierNode["GradientColorBR"].InnerText;

      gameRules_.RatingTiers.Add(tier.Id, tier);
    }

    XmlNodeList winningGroupNodes = xmlData.SelectNodes("/GameRules/WinningGroups/WinningGroup");
    foreach (XmlNode winningGroupNode in winningGroupNodes) {
      string id = winningGroupNode.Attributes["id"].Value;
      WinningGroup winningGroup = new WinningGroup();
      winningGroup.Id = int.Parse(id);
      winningGroup.Name = winningGroupNode["Name"].InnerText;
      // Defaults are a non-draw result and white. Convert.ToBoolean accepts "true" or "false" in
      // any case, and other text throws FormatException.
      winningGroup.IsDraw = false;
      if (winningGroupNode["Color"] != null) {
        winningGroup.Color = winningGroupNode["Color"].InnerText;
      }
      else {
        winningGroup.Color = "#FFFFFF";
      }
      if(winningGroupNode.HasAttribute("isDraw")) {
        winningGroup.IsDraw = Convert.ToBoolean(winningGroupNode.Attributes["isDraw"].Value);
      }
      gameRules_.WinningGroups.Add(winningGroup);
    }

    XmlNodeList factionNodes = xmlData.SelectNodes("/GameRules/Factions/Faction");
    foreach (XmlNode factionNode in factionNodes) {
      GameRules.Faction faction = new GameRules.Faction();
      int id = int.Parse(factionNode.Attributes["id"].Value);
      faction.Id = id;
      
      if(factionNode["Name"] != null) {
        faction.Name = factionNode["Name"].InnerText;
      }
      
      if (factionNode["Icon"] != null) {
        faction.Icon = factionNode["Icon"].InnerText;
      }

      gameRules_.Factions.Add(id, faction);
    }

    XmlNodeList killerNodes = xmlData.SelectNodes("/GameRules/Killers/Killer");
    foreach (XmlNode killerNode in killerNodes) {
      int id = int.Parse(killerNode.Attributes["id"].Value);
      var killer = new Killer();
      if (killerNode["Color"] != null) {
        // NameColor stays white when there is no Color element.
        ColorUtility.TryParseHtmlString(killerNode["Color"].InnerText, out killer.NameColor);
      }
      if (killerNode["Name"] != null) {
        killer.Name = killerNode["Name"].InnerText;
      }
      if (killerNode["Icon"] != null) {
        killer.IconName = killerNode["Icon"].InnerText;
      }
      gameRules_.Killers.Add(id, killer);
    }

    XmlNodeList roleConversionNodes = xmlData.SelectNodes("/GameRules/RoleConversions/RoleConversion");
    foreach (XmlNode roleConversionNode in roleConversionNodes) {
      int fromId = int.Parse(roleConversionNode.Attributes["id"].Value);
      int toId = int.Parse(roleConversionNode.Attributes["to"].Value);
      // Maps a role id to the target Role object. The target is read directly from Roles, unlike
      // the random lists below, which check ContainsKey first.
      gameRules_.RoleConversions.Add(fromId, gameRules_.Roles[toId]);
    }

    XmlNodeList randomListNodes = xmlData.SelectNodes("/GameRules/RandomLists/RandomList");
    foreach (XmlNode randomListNode in randomListNodes) {
      int id = int.Parse(randomListNode.Attributes["id"].Value);
      List<Role> roleList = new List<Role>();
      foreach (XmlNode roleNode in randomListNode.SelectNodes("Role")) {
        // Random list entries carry the role id as element text, not as an "id" attribute like
        // role lists do.
        int roleId = int.Parse(roleNode.InnerText);
        if (gameRules_.Roles.ContainsKey(roleId)) {
          Role roll = gameRules_.Roles[roleId];
          roleList.Add(roll);
        } else {
          Debug.LogErrorFormat("GameRules Data Error. Random Role List {0} references undefined role {1}", id, roleId);
        }
      }
      gameRules_.RandomRoles.Add(id, roleList);
    }
  }

  /// <summary>
  /// XML uses the string keys below. Note that "RoleBlockImmune" in the data maps to
  /// RoleTag.RoleblockImmune.
  /// </summary>
  public GameRulesService() : base() {
    gameRules_ = new GameRules();

    lobbyTypes = new Dictionary<string, LobbyType>() {
      { "Classic", LobbyType.Classic },
      { "Custom", LobbyType.Custom },
      { "Ranked", LobbyType.Ranked }
    };

    roleTags = new Dictionary<string, RoleTag>() {
      { "DayAbility", RoleTag.DayAbility },
      { "DayExpandedAbility", RoleTag.DayExpandedAbility },
      { "NightAbility", RoleTag.NightAbility },
      { "NightAbilityIsSilent", RoleTag.NightAbilityIsSilent },
      { "Forgettable", RoleTag.Forgettable },
      { "RestfulDead", RoleTag.RestfulDead },
      { "GoalTargetIsFixedTarget", RoleTag.GoalTargetIsFixedTarget },
      { "IndependentWinCondition", RoleTag.IndependentWinCondition },
      { "RoleBlockImmune", RoleTag.RoleblockImmune },
      { "DeferredAbilityUse", RoleTag.DeferredAbilityUse },
      { "SafeZombie", RoleTag.SafeZombie },
      { "ClientSideTargetTracking", RoleTag.ClientSideTargetTracking },
      { "PostDeathDayAbility", RoleTag.PostDeathDayAbility },
      { "PostDeathDayExpandedAbility", RoleTag.PostDeathDayExpandedAbility },
      { "PostDeathNightAbility", RoleTag.PostDeathNightAbility },
    };

    playerTags = new Dictionary<string, PlayerTag>() {
      { "Cleaned", PlayerTag.Cleaned },
      { "Stoned", PlayerTag.Stoned },
      { "FullmoonAttack", PlayerTag.FullmoonAttack },
    };

    // The base type is instantiated for any behavior name missing from the table.
    defaultTargetBehavior = typeof(TargetBehavior);
    targetBehaviors = new Dictionary<string, Type>() {
      { "AnyAlive", typeof(AnyAliveTargetBehavior) },
      { "AnyAliveConnected", typeof(AnyAliveConnectedTargetBehavior) },
      { "DistinctAlive", typeof(DistinctAliveTargetBehavior) },
      { "Doctor", typeof(DoctorTargetBehavior) },
      { "Necromancer", typeof(NecromancerTargetBehavior) },
      { "NecroSecondary", typeof(NecroSecondaryTargetBehavior) },
      { "NonFactionAlive", typeof(NonFactionAliveTargetBehavior) },
      { "NonFactionAliveConnected", typeof(NonFactionAliveConnectedTargetBehavior) },
      { "OtherAlive", typeof(OtherAliveTargetBehavior) },
      { "OtherAliveConnected", typeof(OtherAliveConnectedTargetBehavior) },
      { "Retributionist", typeof(RetributionistTargetBehavior) },
      { "Self", typeof(SelfTargetBehavior) },
      { "Jailor", typeof(JailorTargetBehavior) },
      { "Trapper", typeof(TrapperTargetBehavior) },
      { "GuardianAngel", typeof(GuardianAngelTargetBehavior) },
      { "Vigilante", typeof(VigilanteTargetBehavior) },
      { "DeadToAlive", typeof(DeadToAliveTargetBehavior) },
      { "AnyAliveLimitedSelf", typeof(AnyAliveLimitedSelfTargetBehavior) },
      { "NonForgettableDead", typeof(NonForgettableDeadTargetBehavior) },
      { "Convert", typeof(ConvertTargetBehavior) },
      { "Medusa", typeof(MedusaTargetBehavior) },
      { "Plaguebearer", typeof(PlaguebearerTargetBehavior) },
      { "Pirate", typeof(PirateTargetBehavior) },
      { "Jester", typeof(JesterTargetBehavior) },
    };
  }
}
