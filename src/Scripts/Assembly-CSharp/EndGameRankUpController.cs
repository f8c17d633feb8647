/*
 * Plays a rank-up sequence that compares the tier of the player's previous season high with the
 * tier of their current season rating. PlayRankUp is a coroutine. It looks up the ranked info for
 * the game mode, resolves both tiers, and fills the title texts. It applies gradient presets built
 * by GetColorGradient and tints the effect images with the new tier colour. It then waits 12
 * seconds, plays the FadeOut animator state and waits 1 more second, so a caller yielding on it
 * waits about 13 seconds.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class EndGameRankUpController : UIController
{
    public TextMeshProUGUI rankUpText;
    public TextMeshProUGUI rankUpTitleText;
    public TextMeshProUGUI currentTitleText;
    public TextMeshProUGUI upgradedTitleText;
    public Animator rankUpAnimator;

    public Image  oldRankIcon;
    public Image  newRankIcon;
    public Image[] lazersGlowsAndSparkles;

    // Use this for initialization
    void Start()
    {
    }

    public IEnumerator PlayRankUp(EndGameData endGameData)
    {
        // Used the season's highest ever rating, not the current rating!
        RankedInformation rankedInfo = GlobalServiceLocator.UserService.RankedInfoMap[endGameData.GameModeId];
        int oldRating = rankedInfo.PreviousSeasonHigh;

        int newRating = rankedInfo.SeasonRating;
        RatingTier oldRatingTier = GlobalServiceLocator.GameRulesService.GetRatingTierForRating(oldRating);
        RatingTier newRatingTier = GlobalServiceLocator.GameRulesService.GetRatingTierForRating(newRating);

        var oldTierName = oldRatingTier.Name;
        var newTierName = newRatingTier.Name;

        var oldTierColorGradient = GetColorGradient(oldRatingTier);
        var newTierColorGradient = GetColorGradient(newRatingTier);

        string oldDivisionImageFileBase = oldRatingTier.Icon;
        // Icons load only when the tier's Icon name is not empty. Loading is asynchronous, so an
        // icon may appear after the texts below are already set.
        if (oldDivisionImageFileBase != string.Empty)
        {
            Debug.LogFormat("Attempting to load sprite {0}", oldDivisionImageFileBase);

            CreateSprite(oldDivisionImageFileBase).Then(sprite =>
            {
                oldRankIcon.sprite   = sprite;
                oldRankIcon.enabled  = true;
                oldRankIcon.preserveAspect = true;
            });
        }

        string newDivisionImageFileBase = newRatingTier.Icon;
        if (newDivisionImageFileBase != string.Empty)
        {
            Debug.LogFormat("Attempting to load sprite {0}", newDivisionImageFileBase);

            CreateSprite(newDivisionImageFileBase).Then(sprite =>
            {
                newRankIcon.sprite   = sprite;
                newRankIcon.enabled  = true;
                newRankIcon.preserveAspect = true;
            });
        }

        currentTitleText.SetText(oldTierName);
        upgradedTitleText.SetText(newTierName);

        // The rank-up heading, its title and the upgraded title use the new tier's gradient. Only
        // the current title uses the old tier's gradient.
        rankUpText.colorGradientPreset = newTierColorGradient;
        rankUpTitleText.colorGradientPreset = newTierColorGradient;
        currentTitleText.colorGradientPreset = oldTierColorGradient;
        upgradedTitleText.colorGradientPreset = newTierColorGradient;

        Color newTierColorWhole = newRatingTier.Color.ParseColor();
        // Every effect image gets the single whole colour of the new tier, not a gradient.
        foreach (Image img in lazersGlowsAndSparkles)
        {
            img.color = newTierColorWhole;
        }

        yield return new WaitForSeconds(12f);

        rankUpAnimator.Play("FadeOut");

        yield return new WaitForSeconds(1f);
    }

    /// <summary>
    /// Builds a TMP_ColorGradient from the tier's four corner colour strings. Each call creates a
    /// new ScriptableObject instance.
    /// </summary>
    private TMPro.TMP_ColorGradient GetColorGradient(RatingTier tier)
    {
        Color topLeft     = tier.GradientColorTL.ParseColor();
        Color topRight    = tier.GradientColorTR.ParseColor();
        Color botLeft     = tier.GradientColorBL.ParseColor();
        Color botRight    = tier.GradientColorBR.ParseColor();

        TMP_ColorGradient gradient = ScriptableObject.CreateInstance<TMP_ColorGradient>();

        gradient.topLeft     = topLeft;
        gradient.topRight    = topRight;
        gradient.bottomLeft  = botLeft;
        gradient.bottomRight = botRight;

        return gradient;
    }
}
