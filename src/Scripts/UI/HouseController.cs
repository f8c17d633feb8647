/*
 * Draws a house as two stacked sprites, one for day and one for night, and cross-fades between
 * them. Start creates both child renderers with only the day one active, so it must run before
 * LoadHouse. LoadHouse loads both images and sets their sorting order from the house position.
 * Both transitions fade only the day sprite, which draws one order above the night sprite: out to
 * reveal night, or back in to cover it.
 */
using System.Collections;
using UnityEngine;

public class HouseController : UIController
{
    /// <summary>
    /// Sorting order per house position, so positions 0 to 14 are valid. The values rise to 850 at
    /// positions 7 and 8 and fall again toward both ends.
    /// </summary>
    private int[] Sorting = new int[] {
             150,
             250,
             350,
             450,
             550,
             650,
             750,
             850,
             850,
             750,
             650,
             550,
             450,
             350,
             250,
            };

    private SpriteRenderer DaySpriteRenderer;
    private SpriteRenderer NightSpriteRenderer;

    void Start()
    {
        GameObject day = new GameObject ("Day");
        DaySpriteRenderer = day.AddComponent<SpriteRenderer> ();
        day.transform.SetParent(transform, false);
        
        GameObject night = new GameObject ("Night");
        NightSpriteRenderer = night.AddComponent<SpriteRenderer> ();
        night.transform.SetParent(transform, false);

        DaySpriteRenderer.gameObject.SetActive (true);
        NightSpriteRenderer.gameObject.SetActive (false);
    }

    public void LoadHouse (HouseData houseData) {
        CreateSprite (houseData.DayFile, new Vector2 (0, 1)).Then (delegate (Sprite sprite) {
            DaySpriteRenderer.sprite = sprite;
            DaySpriteRenderer.sortingLayerName = "CharHousePet";
            // The day sprite sorts one order above the night sprite, so it covers night until
            // faded: position 3 gives day 451 and night 450.
            DaySpriteRenderer.sortingOrder = Sorting [houseData.Position] + 1;
        });

        CreateSprite (houseData.NightFile, new Vector2 (0, 1)).Then (delegate (Sprite sprite) {
            NightSpriteRenderer.sprite = sprite;
            NightSpriteRenderer.sortingLayerName = "CharHousePet";
            NightSpriteRenderer.sortingOrder = Sorting [houseData.Position];
        });
    }

    protected IEnumerator TransitionToNightRoutine (float duration) {
        // Night is enabled under the day sprite first, so it shows through while the day sprite
        // fades to transparent.
        NightSpriteRenderer.gameObject.SetActive (true);

        yield return FadeSpriteTo(DaySpriteRenderer, 0f, duration);
        DaySpriteRenderer.gameObject.SetActive (false);
    }

    public void TransitionToNight (float duration) {
        StartCoroutine (TransitionToNightRoutine (duration));
    }

    protected IEnumerator TransitionToDayRoutine (float duration) {
        // The day sprite is re-enabled at its faded alpha and fades back in over night; only then
        // is night hidden.
        DaySpriteRenderer.gameObject.SetActive (true);

        yield return FadeSpriteTo(DaySpriteRenderer, 1f, duration);
        NightSpriteRenderer.gameObject.SetActive (false);
    }

    public void TransitionToDay (float duration) {
        StartCoroutine (TransitionToDayRoutine (duration));
    }

    public IEnumerator FadeSpriteTo(SpriteRenderer sprite, float alpha, float duration)
    {
        float totalTime = duration;
        float timeRemaining = duration;
        Color fromColor = sprite.color;
        Color toColor = sprite.color;
        toColor.a = alpha;

        // Progress is 1 minus remaining time over total time. With duration 2 and 0.5 seconds
        // gone, an alpha fading from 1 to 0 stands at 0.75. A duration of zero or less skips the
        // loop and leaves the color unchanged.
        while (timeRemaining > 0.0f)
        {
            Color colorLerp = Color.Lerp(fromColor, toColor, 1.0f - (timeRemaining / totalTime));
            sprite.color = colorLerp;

            yield return null;

            timeRemaining -= Time.deltaTime;
        }
    }
}
