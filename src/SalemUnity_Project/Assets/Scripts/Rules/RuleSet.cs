/*
 * Validate evaluates each top-level rule, lists the names of failed ones and combines the results
 * by Type; each rule combines its nested rules and conditions, each condition calling the
 * validator set for its name.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rules
{
    /// Rules a role list must keep (GameRules.xml's RuleSets). Each condition is checked by
    /// the validator set for its name; the names of the rules that fail go to BrokenRules.
    public class RuleSet
    {
        public string Id;
        public string Name;
        public MatchType Type;
        public List<Rule> Rules = new List<Rule>();
        public List<string> BrokenRules = new List<string>();

        private Dictionary<string, Func<Dictionary<string, string>, bool>> validators_ = new Dictionary<string, Func<Dictionary<string, string>, bool>>();

        public void SetValidator(string condition, Func<Dictionary<string, string>, bool> validator)
        {
            // Setting the same name again replaces the earlier validator.
            validators_[condition] = validator;
        }

        public bool Validate()
        {
            List<bool> results = new List<bool>();
            foreach (Rule rule in Rules)
            {
                bool passed = Evaluate(rule);
                // Unnamed failing rules count in the result but are not listed.
                if (!passed && !string.IsNullOrEmpty(rule.Name))
                {
                    // BrokenRules is not cleared here, so a second Validate adds each broken name
                    // again.
                    BrokenRules.Add(rule.Name);
                }
                results.Add(passed);
            }
            // The set has no Count, so 0 is passed and MatchType.Some at this level holds only
            // when no rule passes.
            return Combine(Type, 0, results);
        }

        private bool Evaluate(Rule rule)
        {
            List<bool> results = rule.Rules.Select(Evaluate).ToList();
            // Nested rules and conditions are all evaluated without short-circuit; a condition
            // name with no validator set beforehand makes the indexer throw KeyNotFoundException.
            results.AddRange(rule.Conditions.Select(c => validators_[c.Key](c.Value)).ToList());
            return Combine(rule.Type, rule.Count, results);
        }

        private static bool Combine(MatchType type, int count, List<bool> results)
        {
            // With results [true,false,true], Any and Some with count 2 give true, All and None
            // give false; an empty list makes All and None true and Any false.
            int passed = results.Count(r => r);
            switch (type)
            {
                case MatchType.Any: return passed > 0;
                case MatchType.Some: return passed == count;
                case MatchType.None: return passed == 0;
                default: return passed == results.Count;
            }
        }
    }
}
