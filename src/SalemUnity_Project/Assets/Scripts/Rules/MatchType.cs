namespace Rules
{
    /// How a rule combines its parts: all true, at least one, exactly Count, or none.
    public enum MatchType
    {
        /// <summary>
        /// RuleSet.Combine handles All in its default branch, along with any unlisted value.
        /// </summary>
        All,
        Any,
        Some,
        None
    }
}
