/*
 * Shows the achievement genres as a list once the global services are ready, and keeps at most one
 * genre item expanded. When a genre item is activated, every other expanded item is collapsed,
 * matching items by their Index. A role chosen inside any genre item is passed on to whoever
 * subscribed to onRoleSelect.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AchievementsCategoryPanel : ListController<Achievements.Genre> {

  public AchievementsGenreListItem genreListItemTemplate;

  public event System.Action<Achievements.Role> onRoleSelect;

  public IEnumerator Start() {
    yield return new WaitForServiceInitialization();
  }

  /// <summary>
  /// The template is hidden on every enable, so only its clones appear in the list. If the service
  /// locator is not ready yet, no genres are loaded during this enable.
  /// </summary>
  private void OnEnable() {
    genreListItemTemplate.gameObject.SetActive(false);

    if (!GlobalServiceLocator.IsReady) {
      return;
    }

    ShowGenres();
  }

  /// <summary>
  /// Both subscriptions cast the item to AchievementsGenreListItem, so the template handed to
  /// SetListData must be of that type.
  /// </summary>
  public override void AddListItem(ListItem<Achievements.Genre> listItem, Achievements.Genre data) {
    base.AddListItem(listItem, data);

    (listItem as AchievementsGenreListItem).OnItemActivated += onGenreSelected;
    (listItem as AchievementsGenreListItem).onRoleSelected += onListItemRoleSelected;
  }

  /// <summary>
  /// Items are compared by Index, not by reference, so the activated item is never collapsed by
  /// this loop.
  /// </summary>
  void onGenreSelected(ListItem<Achievements.Genre> genre) {
    foreach (ListItem<Achievements.Genre> listItem in listItems) {
      // If it's not the current genre and it's expanded, collapse it.
      if (listItem.Index != genre.Index && (listItem as AchievementsGenreListItem).Expanded) {
        (listItem as AchievementsGenreListItem).CollapseGenre();
      }
    }
  }

  void onListItemRoleSelected(Achievements.Role role) {
    if (onRoleSelect != null) {
      onRoleSelect(role);
    }
  }

  void ShowGenres() {
    var genres = GlobalServiceLocator.AchievementService.GetGenres();
    SetListData(genres, genreListItemTemplate);
  }
}
