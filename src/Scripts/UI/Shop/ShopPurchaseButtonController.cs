using TMPro;

/// A purchase popup's button for one currency, showing the price.
public class ShopPurchaseButtonController : UIController
{
	public TextMeshProUGUI PriceLabel;

	private float price_;

	public float Price
	{
		get { return price_; }
		set
		{
			price_ = value;
			PriceLabel.SetText(value.ToString("0.##"));
		}
	}
}
