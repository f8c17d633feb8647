/*
 * Once services are ready, each enable shows the first genre's achievements. It then subscribes to
 * genre and role choices from the category panel. Each choice fetches that genre's or role's
 * achievements and marks as earned those whose id is in the user's earned list. The list is shown
 * and the content scrollbar is set to 1f. Start only waits for service initialization, and
 * OnEnable returns early until GlobalServiceLocator.IsReady is true.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AchievementsViewController : HomeViewController
{
  public AchievementsCategoryPanel categoryPanel;
  public AchievementsContentPanel contentPanel;


  IEnumerator Start()
  {
    yield return new WaitForServiceInitialization();
  }

	void OnEnable()
  {
    if(!GlobalServiceLocator.IsReady)
    {
      return;
    }
    PopulateList();
  }

  // PRIVATE METHODS
  private void PopulateList()
  {
    ShowDefaultAchievements();
    categoryPanel.OnItemChosen += (int index, Achievements.Genre genre) =>
    {
      List<Achievements.Achievement> achievements = GlobalServiceLocator.AchievementService.GetAchievements(genre);
      foreach(Achievements.Achievement achievement in achievements)
      {
        // isEarned is written onto the fetched achievement objects before they are handed to the
        // content panel.
        achievement.isEarned = GlobalServiceLocator.UserService.EarnedAchievements.Contains(achievement.id);
      }

      // Only a genre choice resets the category panel's scrollbar; a role choice leaves it where
      // it is.
      categoryPanel.scrollBar.value = 1f;
      contentPanel.ShowAchievements(achievements);
      contentPanel.scrollBar.value = 1f;
    };

    categoryPanel.onRoleSelect += (Achievements.Role role) =>
    {
      List<Achievements.Achievement> achievements = GlobalServiceLocator.AchievementService.GetAchievements(role);
      foreach(Achievements.Achievement achievement in achievements) 
      {
        achievement.isEarned = GlobalServiceLocator.UserService.EarnedAchievements.Contains(achievement.id);
      }
      contentPanel.ShowAchievements(achievements);
      contentPanel.scrollBar.value = 1f;
    };
  }

  private void ShowDefaultAchievements()
  {
		// GetGenres must return at least one genre, or indexing [0] throws.
		Achievements.Genre genre = GlobalServiceLocator.AchievementService.GetGenres()[0];
		List<Achievements.Achievement> achievements = GlobalServiceLocator.AchievementService.GetAchievements(genre);
		foreach(Achievements.Achievement achievement in achievements)
		{
			achievement.isEarned = GlobalServiceLocator.UserService.EarnedAchievements.Contains(achievement.id);
		}
		contentPanel.ShowAchievements(achievements);
		contentPanel.scrollBar.value = 1f;
  }
}
