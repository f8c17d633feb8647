/*
 * Holds the logged-in user's name, account id, and currency totals and multipliers.
 */
using System.Collections.Generic;

/// <summary>
/// The logged-in user: name, account and currencies (UserInformationMessage, CurrencyMultiplierMessage).
/// </summary>
public class UserInformation
{
    public string Username = "";
    public int AccountId;
    /// <summary>
    /// Only TownPoints and MeritPoints have entries at first, both at zero. USD has none, so
    /// reading it by indexer throws.
    /// </summary>
    public Dictionary<CurrencyType, int> CurrencyTotal = new Dictionary<CurrencyType, int>
    {
        { CurrencyType.TownPoints, 0 }, { CurrencyType.MeritPoints, 0 }
    };
    public Dictionary<CurrencyType, float> CurrencyMultiplier = new Dictionary<CurrencyType, float>
    {
        { CurrencyType.TownPoints, 1f }, { CurrencyType.MeritPoints, 1f }
    };
}
