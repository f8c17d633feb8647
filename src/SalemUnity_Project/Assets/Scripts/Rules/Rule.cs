using System.Collections.Generic;

namespace Rules
{
    /// One rule of a RuleSet: conditions (name and attributes, e.g. role id="3") and nested
    /// rules, combined as Type says.
    public class Rule
    {
        public string Name;
        public MatchType Type;
        /// <summary>
        /// This is read only when Type is Some, where exactly this many parts must pass.
        /// </summary>
        public int Count;
        public List<Rule> Rules = new List<Rule>();
        public List<KeyValuePair<string, Dictionary<string, string>>> Conditions = new List<KeyValuePair<string, Dictionary<string, string>>>();
    }
}
