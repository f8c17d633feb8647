/// The currency packs offered when the balance falls short of a price.
public class ShopCurrencyPopupCategoryController : ShopCommonCategoryController
{
	public void Load(int paidCurrencyNeeded, Shop.Category category, int page = 1)
	{
		Load(category, page);
	}
}
