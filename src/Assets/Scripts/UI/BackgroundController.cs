/*
 * Builds the day and night stitched backgrounds and cross-fades between them. Awake creates both
 * as child objects and forwards only the day background's mouse press and release to the base
 * handlers. Start shows day and hides night. LoadBackground gives each background its two mobile
 * files and layers day above night before the base loads the rest. Each transition routine enables
 * the incoming layer, steps three fades together one frame at a time, and hides the outgoing layer
 * only after all three fades finish.
 */
using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// Controller for the background UI.
/// </summary>
public class BackgroundController : BaseBackgroundController
{
    public StitchedBackground DayBackground { get; private set; }
    private StitchedBackground m_NightBackground;

    /// <summary>
    /// Unity's Awake function.
    /// This is always invoked before Start is.
    /// </summary>
    protected override void Awake()
    {
        GameObject go = new GameObject("DayBG");
        DayBackground = go.AddComponent<StitchedBackground>();

        go.transform.SetParent(transform, false);
        // Only the day background forwards input. The night one gets no handlers and sits below
        // the day layer.
        DayBackground.onMousePress += () => { onMousePress(); };
        DayBackground.onMouseRelease += () => { onMouseRelease(); };

        go = new GameObject("NightBG");
        m_NightBackground = go.AddComponent<StitchedBackground>();
        go.transform.SetParent(transform, false);

        // Invoke the base implementation since we have one.
        base.Awake();
    }

    /// <summary>
    /// Unity Callback invoked after Awake.
    /// </summary>
    protected override void Start()
    {
        // Night starts hidden and is enabled only when a transition to night begins.
        DayBackground.SetBackgroundActive(true);
        m_NightBackground.SetBackgroundActive(false);

        base.Start();
    }

    public override void LoadBackground(BackgroundData bgData)
    {
        m_backgroundData = bgData;

        DayBackground.LoadBackground(m_backgroundData.DayFileMobile1, m_backgroundData.DayFileMobile2);
        m_NightBackground.LoadBackground(m_backgroundData.NightFileMobile1, m_backgroundData.NightFileMobile2);

        DayBackground.sortingLayerName = "Background";
        // Day sorts above night on the same layer (order 1 versus 0). Fading day's alpha to 0
        // therefore reveals night beneath it, and night's alpha is never changed.
        DayBackground.sortingOrder = 1;

        // We want to move it back so we can see the sprite on top.
        DayBackground.transform.Translate(new Vector3(0.0f, 0.0f, 1.0f));

        m_NightBackground.sortingLayerName = "Background";
        m_NightBackground.sortingOrder = 0;

        // We want to move it back so we can see the sprite on top.
        m_NightBackground.transform.Translate(new Vector3(0.0f, 0.0f, 1.0f));

        base.LoadBackground(bgData);
    }

    protected override System.Collections.IEnumerator TransitionToNightRoutine(float duration)
    {
        // The night gallows renderer is used right after this call, so AddGallows runs first.
        AddGallows();

        m_NightBackground.SetBackgroundActive(true);
        m_NightGallowsSpriteRenderer.gameObject.SetActive(true);

        System.Collections.IEnumerator dayBGFadeRoutine = FadeBackgroundTo(DayBackground, 0.0f, duration);
        System.Collections.IEnumerator dayGallowsFadeRoutine = FadeSpriteTo(m_DayGallowsSpriteRenderer, 0.0f, duration);
        System.Collections.IEnumerator nightGallowsFadeRoutine = FadeSpriteTo(m_NightGallowsSpriteRenderer, 1.0f, duration);

        bool check1 = false;
        bool check2 = false;
        bool check3 = false;

        // Each pass advances all three fades by one step and then yields once, so they run in
        // lockstep. The loop ends when every fade reports finished, and the do-while yields at
        // least once even if all are already done.
        do
        {
            check1 = dayBGFadeRoutine.MoveNext();
            check2 = dayGallowsFadeRoutine.MoveNext();
            check3 = nightGallowsFadeRoutine.MoveNext();

            yield return true;
        } while (check1 || check2 || check3);

        // Day is disabled only after all fades end, so it stays drawn while its alpha drops.
        DayBackground.SetBackgroundActive(false);
        m_DayGallowsSpriteRenderer.gameObject.SetActive(false);
    }

    protected override System.Collections.IEnumerator TransitionToDayRoutine(float duration)
    {
        // Day is re-enabled first, and its alpha then rises from its current value to 1.
        DayBackground.SetBackgroundActive(true);
        m_DayGallowsSpriteRenderer.gameObject.SetActive(true);


        System.Collections.IEnumerator dayBGFadeRoutine = FadeBackgroundTo(DayBackground, 1.0f, duration);
        System.Collections.IEnumerator dayGallowsFadeRoutine = FadeSpriteTo(m_DayGallowsSpriteRenderer, 1.0f, duration);
        System.Collections.IEnumerator nightGallowsFadeRoutine = FadeSpriteTo(m_NightGallowsSpriteRenderer, 0.0f, duration);

        bool check1 = false;
        bool check2 = false;
        bool check3 = false;

        do
        {
            check1 = dayBGFadeRoutine.MoveNext();
            check2 = dayGallowsFadeRoutine.MoveNext();
            check3 = nightGallowsFadeRoutine.MoveNext();

            yield return true;
        } while (check1 || check2 || check3);

        // Night is disabled only once day is fully faded in, because until then it shows through
        // the day layer.
        m_NightBackground.SetBackgroundActive(false);
        m_NightGallowsSpriteRenderer.gameObject.SetActive(false);
    }

    /// <summary>
    /// Fades only the alpha, linearly, from the color seen at the first MoveNext, over duration
    /// seconds of Time.deltaTime. With duration 2 and 0.5 s elapsed, t = 1 - 1.5/2 = 0.25. If
    /// duration is 0 or less, the loop never runs and the color is untouched.
    /// </summary>
    public System.Collections.IEnumerator FadeBackgroundTo(StitchedBackground background, float alpha, float duration)
    {
        float totalTime = duration;
        float timeRemaining = duration;
        Color fromColor = background.color;
        Color toColor = background.color;
        toColor.a = alpha;

        while (timeRemaining > 0)
        {
            Color toColorWithAlpha = Color.Lerp(fromColor, toColor, (1.0f - (timeRemaining / totalTime)));
            background.color = toColorWithAlpha;
            yield return null;
            timeRemaining -= Time.deltaTime;
        }
    }
}
