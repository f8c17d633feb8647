using System.Collections.Generic;
using System.Linq;

/// A set of tags (of a player, a role or the game).
public class TagSet<T>
{
    private HashSet<T> tags_ = new HashSet<T>();

    public void Set(params T[] tags)
    {
        tags_.UnionWith(tags);
    }

    public void Unset(params T[] tags)
    {
        tags_.ExceptWith(tags);
    }

    public bool IsSet(T tag)
    {
        return tags_.Contains(tag);
    }

    /// True when every tag of `all` is set, at least one of `any` and none of `none`;
    /// a null list asks nothing.
    public bool Matches(IEnumerable<T> all, IEnumerable<T> any, IEnumerable<T> none)
    {
        // An empty any list fails the match, unlike null; an empty all or none list passes.
        return (all == null || all.All(IsSet))
            && (any == null || any.Any(IsSet))
            && (none == null || !none.Any(IsSet));
    }
}
