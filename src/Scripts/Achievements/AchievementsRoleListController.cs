/*
 * Builds role buttons from a template, and hides the template itself at start.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class AchievementsRoleListController : ListController<Achievements.Role>
{
	public AchievementsRoleButton roleButtonTemplate;

	void Start()
	{
		roleButtonTemplate.gameObject.SetActive(false);
	}

	public void SetRoles(List<Achievements.Role> roles)
	{
		SetListData(roles, roleButtonTemplate);
	}
}
