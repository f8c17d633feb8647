/*
 * List entry for one shop category, showing its name on a toggle. Turning the toggle on plays a
 * click sound and raises item activation, and the selection state is mirrored onto the toggle.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ShopCategoryListItemController : ListItem<Shop.Category>
{
	public TextMeshProUGUI categoryName;
	public Toggle button;
	public ToggleGroup group;

	private void Start()
	{
		if (button != null)
		{
			button.onValueChanged.AddListener(isOn =>
				{
					if (isOn)
					{
						PlaySound("Sound/Common/ClickSound");
						RaiseOnItemActivated();
					}
				});
		}

		if (group != null)
		{
			button.group = group;
		}
	}

	protected override void OnSelectedStateChanged()
	{
		button.isOn = Selected;
	}

	protected override void OnDataSet(Shop.Category category)
	{
		categoryName.SetText(category.Name);
	}
}
