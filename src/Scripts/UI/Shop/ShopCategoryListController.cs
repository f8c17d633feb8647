/// <summary>
/// A list controller whose items are Shop.Category values; it adds no members.
/// </summary>
public class ShopCategoryListController : SimpleListController<Shop.Category>
{
}
