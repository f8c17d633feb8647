/*
 * Shows one role's name in its parsed colour, and on click plays the click sound and raises the
 * item's activation event.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class AchievementsRoleButton : ListItem<Achievements.Role>
{
	public TextMeshProUGUI roleName;

	void Start()
	{
		GetComponent<Button>().onClick.AddListener(() =>
		{
			PlaySound("Sound/Common/ClickSound");
			RaiseOnItemActivated();
		});
	}

	protected override void OnDataSet(Achievements.Role role)
	{
		roleName.SetText(role.name);
		roleName.color = role.color.ParseColor();
	}
}
