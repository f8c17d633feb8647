using System.Collections.Generic;

/// <summary>
/// What the user owns: for each item type, item id -> quantity (1 for items owned once).
/// Filled by UserService from the Purchased* and TicketsOwned messages.
/// </summary>
public class UserInventory
{
    private Dictionary<UserItemType, Dictionary<int, int>> items_ = new Dictionary<UserItemType, Dictionary<int, int>>();

    /// <summary>
    /// Never returns null. A missing or null entry is replaced by an empty dictionary, so even a
    /// read adds an entry for the type.
    /// </summary>
    public Dictionary<int, int> this[UserItemType type]
    {
        get
        {
            Dictionary<int, int> items;
            if (!items_.TryGetValue(type, out items) || items == null)
            {
                items = new Dictionary<int, int>();
                items_[type] = items;
            }
            return items;
        }
        set
        {
            // Keeps the given dictionary itself, so later AddItem and RemoveItem calls change that
            // object. A null value is replaced by an empty one on the next read.
            items_[type] = value;
        }
    }

    public Dictionary<int, int> GetItems(UserItemType type)
    {
        return this[type];
    }

    public int GetOwnedCountOfItem(UserItemType type, int id)
    {
        int count;
        // An id that is not held leaves count at 0.
        this[type].TryGetValue(id, out count);
        return count;
    }

    public bool OwnsItem(UserItemType type, int id)
    {
        return GetOwnedCountOfItem(type, id) > 0;
    }

    public void AddItem(UserItemType type, int id, int quantity = 1)
    {
        // The quantity has no cap. Example: 2 held plus 3 gives 5.
        this[type][id] = GetOwnedCountOfItem(type, id) + quantity;
    }

    /// <summary>
    /// Removes one of the item; the item goes when none is left.
    /// </summary>
    public void RemoveItem(UserItemType type, int id)
    {
        // For an item that is not held this is -1, so the Remove below does nothing.
        int count = GetOwnedCountOfItem(type, id) - 1;
        if (count > 0)
        {
            this[type][id] = count;
        }
        else
        {
            this[type].Remove(id);
        }
    }

    public void ResetInventory()
    {
        // Later reads start each type empty again.
        items_.Clear();
    }
}
