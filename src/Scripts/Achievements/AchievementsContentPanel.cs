/*
 * Displays achievements in a fixed order: earned ones first, then by genre, role name and id.
 */
using System.Collections.Generic;
using UnityEngine;

public class AchievementsContentPanel : ListController<Achievements.Achievement> {

  public AchievementsContentItem contentItemTemplate;

  private List<Achievements.Achievement> achievements_;

  void Start() {
    contentItemTemplate.gameObject.SetActive(false);
  }

  /// <summary>
  /// The list is kept by reference and sorted in place, so the caller's list is reordered too.
  /// </summary>
  public void ShowAchievements(List<Achievements.Achievement> achievements) {
    achievements_ = achievements;
    
    SortAchievements();

    SetListData(achievements_, contentItemTemplate);
  }

  private void SortAchievements() {
    // Negating the bool comparison puts true before false, so an earned achievement sorts above an
    // unearned one. Genre and role name are compared ignoring case.
    achievements_.Sort((Achievements.Achievement a, Achievements.Achievement b) => {
      // Sort earned achievements to the top
      // Then sort alphabetically by genre (Team, Role, Achievement #)

      int earnedCompare = -a.isEarned.CompareTo(b.isEarned);
      if (earnedCompare != 0) return earnedCompare;

      int genreCompare = string.Compare(a.genre, b.genre, true);
      if (genreCompare != 0) return genreCompare;

      int roleNameCompare = string.Compare(a.roleName, b.roleName, true);
      if (roleNameCompare != 0) return roleNameCompare;

      // Subtracting the ids gives ascending order, so id 3 comes before id 7 when all else is
      // equal.
      return a.id - b.id;
    });
  }
}
