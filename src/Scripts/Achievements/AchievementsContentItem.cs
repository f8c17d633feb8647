/*
 * Fills one achievement row with its localized title and description, its icon and point sprites
 * from the atlas, and earned or unearned styling.
 */
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;
using TMPro;

public class AchievementsContentItem : ListItem<Achievements.Achievement> {
  public SpriteAtlas imageAtlas;

  public Image leftImage;
  public Image rightImage;
  public Image unearnedOverlay;

  public TextMeshProUGUI titleText;
  public TextMeshProUGUI bodyText;

  protected override void OnDataSet(Achievements.Achievement achievement) {
    // The key is the prefix with the id appended, so id 12 gives "GUI_ACHIEVEMENT_TITLE12".
    titleText.SetText(l10n("GUI_ACHIEVEMENT_TITLE" + achievement.id));
    bodyText.SetText(l10n("GUI_ACHIEVEMENT_DESC" + achievement.id));

    leftImage.sprite = imageAtlas.GetSprite(achievement.icon);
    // The points value is used as the sprite name in the same atlas as the icon.
    rightImage.sprite = imageAtlas.GetSprite(achievement.points);

    // The overlay is shown only for unearned achievements; the title colour below follows the same
    // flag.
    unearnedOverlay.gameObject.SetActive(!achievement.isEarned);

    if (achievement.isEarned) {
      titleText.color = "#FDBF2DFF".ParseColor();
    } else {
      titleText.color = Color.gray;
    }
  }
}
