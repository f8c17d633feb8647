/*
 * Row for one friend in the invite popup. It shows the name and toggles a coven icon from the
 * Friend data. Clicking the row's Button, if it has one, plays a click and raises the item
 * activation.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PartyMemberInviteableListItem : ListItem<Friend>
{
	public TextMeshProUGUI PlayerName;

	public Image OwnsCovenImage;

	private void Start()
	{
		Button component = GetComponent<Button>();
		if (component != null)
		{
			component.onClick.AddListener(delegate
			{
				PlaySound("Sound/Common/ClickSound");
				RaiseOnItemActivated();
			});
		}
	}

	protected override void OnDataSet(Friend data)
	{
		PlayerName.text = data.UserName;
		OwnsCovenImage.enabled = data.OwnsCoven;
	}
}
