/*
 * A genre row that toggles open or closed when its button is clicked. When open, it fills the role
 * list on the same object with the genre's roles. When closed or without data, it passes null
 * instead. Role choices from that list are forwarded through onRoleSelected.
 */
using UnityEngine;
using UnityEngine.UI;

public class AchievementsGenreListItem : ListItem<Achievements.Genre>
{
	/// <summary>
	/// The empty default lambda lets the role handler call it even when nobody has subscribed.
	/// </summary>
	public System.Action<Achievements.Role> onRoleSelected = (Achievements.Role a) => { };
	public AchievementsGenreButton genreButton;

	public bool Expanded
	{
		get
		{
			return expanded_;
		}
	}

	private AchievementsRoleListController roleListController;
	private bool expanded_;

	private void Start()
	{
		roleListController = GetComponent<AchievementsRoleListController>();
		if(roleListController != null)
		{
			roleListController.OnItemChosen += (int index, Achievements.Role role) =>
			{
				if(onRoleSelected != null)
				{
					onRoleSelected(role);
				}
			};
		}
		genreButton.GetComponent<Button>().onClick.AddListener(OnGenreButtonClick);
	}

	private void OnGenreButtonClick()
	{
		expanded_ = !expanded_;
		// Activation is raised before the roles are refreshed.
		RaiseOnItemActivated();
		SetRoles();
	}

	protected override void OnDataSet(Achievements.Genre data)
	{
		genreButton.SetData(data);
		SetRoles();
	}

	public void CollapseGenre()
	{
		expanded_ = false;
		SetRoles();
	}

	private void SetRoles()
	{
		if(roleListController != null)
		{
			roleListController.SetRoles(expanded_ && Data != null ? Data.roles : null);
		}
	}
}
