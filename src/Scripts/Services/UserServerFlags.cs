using System;
using System.Collections.Generic;

/// <summary>
/// The flags the server sets on the account (ServerFlagsMessage), by index; see ServerFlags.
/// </summary>
public class UserServerFlags
{
    public event Action<int, bool> OnServerFlagChanged;

    private List<bool> flags_ = new List<bool>();

    public bool CheckFlag(uint index)
    {
        // An index past the end of the list reads as false.
        return index < flags_.Count && flags_[(int)index];
    }

    /// <summary>
    /// Replaces the flags, raising OnServerFlagChanged for each flag whose value changed.
    /// </summary>
    public void SetFlags(List<bool> flags)
    {
        List<bool> previous = flags_;
        // Copies the list, so later changes to the caller's list do not reach this one. flags must
        // not be null.
        flags_ = new List<bool>(flags);
        // Runs over the longer of the two lists, so flags that vanish count as changed to false.
        // Example: [true, false] replaced by [true] raises nothing; [true] replaced by [] raises
        // (0, false).
        for (int i = 0; i < Math.Max(previous.Count, flags_.Count); ++i)
        {
            // flags_ already holds the new list here, so a handler that calls CheckFlag sees the
            // new values.
            bool value = CheckFlag((uint)i);
            if (value != (i < previous.Count && previous[i]) && OnServerFlagChanged != null)
            {
                OnServerFlagChanged(i, value);
            }
        }
    }
}
