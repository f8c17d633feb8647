/*
 * Fills one achievement row once its data is set. The title and description come from localization
 * keys built by appending the achievement id, so id 7 gives GUI_ACHIEVEMENT_TITLE7. Both images
 * come from the one sprite atlas.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.U2D;

/// <summary>
/// Controller for an achievement item.
/// </summary>
public class AchievementGameContentItem : ListItem<Achievements.Achievement>
{
    public SpriteAtlas imageAtlas;
    public Image leftImage;
    public Image rightImage;

    public TextMeshProUGUI titleText;
    public TextMeshProUGUI bodyText;

    /// <summary>
    /// Callback once the data is set.
    /// </summary>
    /// <param name="achievement">Achievement.</param>
    protected override void OnDataSet(Achievements.Achievement achievement)
    {
        titleText.SetText(l10n("GUI_ACHIEVEMENT_TITLE" + achievement.id));
        bodyText.SetText(l10n("GUI_ACHIEVEMENT_DESC" + achievement.id));
        this.leftImage.sprite = imageAtlas.GetSprite(achievement.icon);
        // The right image uses the sprite named by the achievement's points value, so the atlas
        // needs a sprite under that name as well as under the icon name.
        this.rightImage.sprite = this.imageAtlas.GetSprite(achievement.points);
        titleText.color = ExtensionMethods.ParseColor("#FDBF2DFF"); 
    }
}
