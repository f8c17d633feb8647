using System.Collections.Generic;

/// <summary>
/// The server's answer to a purchase (ProductPurchaseResultMessage): the product and quantity
/// bought, where the purchase came from, whether it went through, and, when it did, the items
/// it granted.
/// </summary>
public class ProductPurchaseResult
{
    /// <summary>
    /// Where the purchase was made from. A purchase from the shop has none of these (0).
    /// </summary>
    public enum ResultSource
    {
        Promo = 1
    }

    /// <summary>
    /// Whether the purchase went through. The failures are numbered for their messages,
    /// GUI_FAILURE_PURCHASE_{code}; _UNUSED_InvalidPrice keeps a number no longer sent.
    /// </summary>
    public enum ResultCode
    {
        Eligible = 0,
        UnknownProduct = 1,
        NotAvailable = 2,
        _UNUSED_InvalidPrice = 3,
        AlreadyOwned = 4,
        MaxQuantity = 5,
        InsufficientFunds = 6
    }

    /// <summary>
    /// What kind of product was bought. Single items have none of these (0).
    /// </summary>
    public enum ResultCategory
    {
        Pack = 1,
        Currency = 2,
        Promotion = 3
    }

    public int ProductId;
    public int Quantity;
    public ResultSource Source;
    public int SourceData;
    public ResultCode Code;
    public ResultCategory Category;
    public List<ProductItem> Items = new List<ProductItem>();
}
