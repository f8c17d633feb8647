/// <summary>
/// One account item (its id is a UserAccountFlags.ProductType) and whether the user owns it.
/// </summary>
public class UserAccountFlag
{
    public int Id;
    public bool IsOwned;
    public UserAccountFlagPlatform UserAccountFlagPlatformAvailability;

    public UserAccountFlag(UserAccountFlags.ProductType id, bool isOwned, UserAccountFlagPlatform platform)
    {
        // Stored as an int so it can be compared with account item ids in the inventory and in
        // redeem messages.
        Id = (int)id;
        IsOwned = isOwned;
        UserAccountFlagPlatformAvailability = platform;
    }
}
