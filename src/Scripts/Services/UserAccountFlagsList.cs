/*
 * Builds a fixed list of four account items. Each item takes its ownership from UserAccountFlags
 * and gets a platform where it can be shown.
 */
using System.Collections.Generic;

/// <summary>
/// The account items listed in the customization screen, owned or not, from UserAccountFlags.
/// </summary>
public class UserAccountFlagsList
{
    public List<UserAccountFlag> Flags = new List<UserAccountFlag>();

    public UserAccountFlagsList(UserAccountFlags flags)
    {
        // The two premium item packs and Restricted are not listed. The list keeps the order of
        // these calls.
        Flags.Add(new UserAccountFlag(UserAccountFlags.ProductType.WebPremium, flags.OwnsWebPremium, UserAccountFlagPlatform.WebAndSteam));
        Flags.Add(new UserAccountFlag(UserAccountFlags.ProductType.Coven, flags.OwnsCoven, UserAccountFlagPlatform.All));
        Flags.Add(new UserAccountFlag(UserAccountFlags.ProductType.Steam, flags.OwnsSteam, UserAccountFlagPlatform.WebAndSteam));
        Flags.Add(new UserAccountFlag(UserAccountFlags.ProductType.MobilePremium, flags.OwnsMobilePremium, UserAccountFlagPlatform.Mobile));
    }
}
