/*
 * Checks a proposed role list against a set of rule sets and collects readable messages for every
 * rule that fails. Validate registers three callbacks on each RuleSet: ValidateRole,
 * ValidateFaction and ValidateLimit. Before each rule set runs, it stores the list in roles_,
 * which the callbacks read when the rule set calls them back, so they are only meaningful during a
 * Validate call. ValidateLimit writes its own localized messages straight into BrokenRules, and
 * Validate then adds the BrokenRules of each rule set that failed.
 */
using System;
using System.Collections.Generic;
using Rules;

public class RoleListValidator {
    /// <summary>
    /// The role list under test; Validate assigns it before each rule set runs, and all three
    /// callbacks search it.
    /// </summary>
    List<RuleSet> ruleSets_;
    List<Role> roles_;
    ILocalizationService localizationService_;
    GameRules gameRules_;

    /// <summary>
    /// Cleared at the start of every Validate call, so it only holds failures from the most recent
    /// check.
    /// </summary>
    public List<string> BrokenRules = new List<string>();

    public RoleListValidator(List<RuleSet> ruleSets, ILocalizationService localizationService, GameRules gameRules) {
        ruleSets_ = ruleSets;
        localizationService_ = localizationService;
        gameRules_ = gameRules;
    }

    /// <summary>
    /// Returns true only when every rule set passes, so an empty ruleSets_ gives true. The loop
    /// keeps going after a failure, so messages from all failing rule sets are gathered.
    /// </summary>
    public bool Validate(List<Role> roles) {
        // Each rule set's own list is cleared too, so stale failures from an earlier call are not
        // copied in again at the AddRange below.
        BrokenRules.Clear();
        foreach (RuleSet ruleSet in ruleSets_) {
            ruleSet.BrokenRules.Clear();
        }
        bool forceStart = true;
        foreach (RuleSet ruleSet in ruleSets_) {
            bool validRuleSet = true;
            roles_ = roles;
            // The callbacks are registered under the keys "role", "faction" and "limit" on every
            // pass, right before that rule set validates.
            ruleSet.SetValidator("role", ValidateRole);
            ruleSet.SetValidator("faction", ValidateFaction);
            ruleSet.SetValidator("limit", ValidateLimit);
            validRuleSet = ruleSet.Validate();
            if (!validRuleSet) {
                BrokenRules.AddRange(ruleSet.BrokenRules);
            }
            // With &= the result stays false once any rule set has failed.
            forceStart &= validRuleSet;
        }
        return forceStart;
    }

    /// <summary>
    /// Passes when at least one role in roles_ has the Id given by the "id" attribute. A missing or
    /// non-numeric id is logged and treated as a failed rule.
    /// </summary>
    private bool ValidateRole(Dictionary<string, string> attribs) {
        try {
            int roleId = int.Parse(attribs["id"]);
            return roles_.Find(r => r.Id == roleId) != null;
        } catch (Exception e) {
            UnityEngine.Debug.LogException(e);
        }
        return false;
    }

    /// <summary>
    /// The id is parsed inside the lambda, once per role tried. With an empty roles_, the lambda
    /// never runs, so the result is false and a bad id is not logged.
    /// </summary>
    private bool ValidateFaction(Dictionary<string, string> attribs) {
        bool valid = false;
        try {
            valid = roles_.Find(r => r.Faction == int.Parse(attribs["id"])) != null;
        } catch (Exception e) {
            UnityEngine.Debug.LogException(e);
        }
        return valid;
    }

    /// <summary>
    /// Counts the roles matching either a "role" id or, if there is none, a "faction" id, then
    /// checks the count against the optional "min" and "max" bounds. The result stays false when
    /// neither key exists or neither bound is given. Parse errors are not caught here.
    /// </summary>
    private bool ValidateLimit(Dictionary<string, string> attribs) {
        bool valid = false;

        string roleName = "";

        int? maxLimit = null;
        int? minLimit = null;

        if (attribs.ContainsKey("max") == true) {
            maxLimit = Convert.ToInt32(attribs["max"]);
        }

        if (attribs.ContainsKey("min") == true) {
            minLimit = Convert.ToInt32(attribs["min"]);
        }

        if (attribs.ContainsKey("role") == true) {
            int roleId = int.Parse(attribs["role"]);
            // The name only fills %role% in the message; for a faction limit roleName stays empty.
            roleName = gameRules_.Roles[roleId].Name;
            List<Role> matches = roles_.FindAll(r => r.Id == roleId);

            if (maxLimit.HasValue == true) {
                valid = matches.Count <= maxLimit.Value;
            }

            if (minLimit.HasValue == true) {
                // This folds the max result into the min check. Example: max 1, min 1, two matches
                // gives 2<=1 false, then (false)&&2>=1, which is false. With min 2 alone and three
                // matches, it gives true&&3>=2, which is true.
                valid = (!maxLimit.HasValue || valid) && matches.Count >= minLimit.Value;
            }
        } else if (attribs.ContainsKey("faction") == true) {
            int factionId = int.Parse(attribs["faction"]);
            List<Role> matches = roles_.FindAll(r => r.Faction == factionId);

            if (maxLimit.HasValue == true) {
                valid = matches.Count <= maxLimit.Value;
            }

            if (minLimit.HasValue == true) {
                valid = (!maxLimit.HasValue || valid) && matches.Count >= minLimit.Value;
            }
        }

        // A failure is only reported when the rule has a "description" key. The localized text has
        // %role%, %max% and %min% replaced by the values that were checked.
        if (!valid && attribs.ContainsKey("description") == true) {
            string brokenLimit = localizationService_.GetLocalizedString(attribs["description"]).Replace("%role%", roleName);
            if (maxLimit.HasValue == true) {
                brokenLimit = brokenLimit.Replace("%max%", maxLimit.Value.ToString());
            }

            if (minLimit.HasValue == true) {
                brokenLimit = brokenLimit.Replace("%min%", minLimit.Value.ToString());
            }
            BrokenRules.Add(brokenLimit);
        }

        return valid;
    }
}

public class Killer {
  public string Name;
  public string IconName;
  public UnityEngine.Color NameColor = UnityEngine.Color.white;
}

public class GameType {
  public string Name;
  public string Summary;

  public List<GameMode> GameModes = new List<GameMode>();
}

public class RatingTier {
  public int Id;
  public string Name;
  public string Icon;

  public int MinimumRating;
  public int MaximumRating;

  public string Color;
  public string GradientColorTL;
  public string GradientColorTR;
  public string GradientColorBL;
  public string GradientColorBR;
}

public class WinningGroup {
  public int Id;
  public string Name;
  public bool IsDraw;
  public string Color;
}

public class RoleConfig {
  public Role Role;
  public int Limit;
  public RuleSet RuleSet;
  public RoleConfig() { }
  public RoleConfig(Role role, int limit) {
    this.Role = role;
    Limit = limit;
  }
}

public class FactionTargetInfo {
  public int Position;
  public int Target;
  public int TargetBehavior;
  public int Info;
  public int Role = -1;
  public int AdditionalInfo = -1;
}
