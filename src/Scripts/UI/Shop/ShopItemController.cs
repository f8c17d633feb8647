using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// One cell of a shop category's grid: the item's name and its picture; the Button beside it is the click.
[RequireComponent(typeof(Button))]
public class ShopItemController : UIController
{
	public TextMeshProUGUI NameLabel;
	public Image ItemImage;
	public LWFLoader LWFContainer;

	public void Load(Shop.CommonItemData data)
	{
		NameLabel.SetText(data.Name);
		LWFContainer.gameObject.SetActive(false);
		ItemImage.gameObject.SetActive(false);

		if (!string.IsNullOrEmpty(data.PreviewLWFName))
		{
			LWFContainer.gameObject.SetActive(true);
			LWFContainer.Load(data.PreviewLWFName + "/" + data.PreviewLWFAnimation);
		}
		else if (data.Images.Count > 0)
		{
			ItemImage.gameObject.SetActive(true);
			CreateSprite(data.Images[0]).Then(sprite => { ItemImage.sprite = sprite; });
		}
	}

	public void Show()
	{
		gameObject.SetActive(true);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}
}
