/// <summary>
/// Serializable map from a category type to a purchase controller.
/// </summary>
public class ShopCustomPurchasePanelDictionary : SerializableDictionary <Shop.CategoryType, PurchaseProductController>
{
}
