/*
 * Stacks two full-screen backgrounds, a day one and a night one, under this object and cross-fades
 * between them together with the day and night gallows sprites. Awake builds both children, and
 * Start shows day and hides night. LoadBackground fills both layers and puts day in front of night
 * in the same sorting layer, so fading only the day layer's alpha reveals or covers the night
 * layer beneath. Each transition coroutine activates the incoming layer first and runs three fades
 * in lockstep. It deactivates the outgoing layer only after all three fades have finished.
 */
using System.Collections;
using UnityEngine;

public class BigBackgroundController : BaseBackgroundController
{
    BigBackground m_NightBackground;
    public BigBackground DayBackground { get; private set; }

    protected override void Awake()
    {
        GameObject bgObject = new GameObject("DayBG");
        DayBackground = bgObject.AddComponent<BigBackground>();
        bgObject.transform.SetParent(transform, false);
        // Only the day layer relays mouse press and release to this controller; the night layer
        // created below gets no such handlers.
        DayBackground.onMousePress += () =>
        {
            onMousePress();
        };
        DayBackground.onMouseRelease += () =>
        {
            onMouseRelease();
        };

        GameObject bgObject2 = new GameObject("NightBG");
        m_NightBackground = bgObject2.AddComponent<BigBackground>();
        bgObject2.transform.SetParent(transform, false);

        base.Awake();
    }
    protected override void Start()
    {
        DayBackground.SetBackgroundActive(true);
        m_NightBackground.SetBackgroundActive(false);

        base.Start();
    }

    public override void LoadBackground(BackgroundData bgData)
    {
        m_backgroundData = bgData;

        DayBackground.LoadBackground(m_backgroundData.DayFile);
        m_NightBackground.LoadBackground(m_backgroundData.NightFile);

        // Configure sorting layers
        DayBackground.sortingLayerName = "Background";
        // Order 1 over the night layer's 0 is what lets the day layer's alpha alone decide which
        // scene shows.
        DayBackground.sortingOrder = 1;
        DayBackground.transform.Translate(new Vector3(0, 0, 1));

        m_NightBackground.sortingLayerName = "Background";
        m_NightBackground.sortingOrder = 0;
        m_NightBackground.transform.Translate(new Vector3(0, 0, 1));

        base.LoadBackground(bgData);
    }

    protected override IEnumerator TransitionToNightRoutine(float duration)
    {
        AddGallows();

        m_NightBackground.SetBackgroundActive(true);
        m_NightGallowsSpriteRenderer.gameObject.SetActive(true);    // show night gallow

        IEnumerator routine = FadeBackgroundTo(DayBackground, 0, duration);
        IEnumerator routine2 = FadeSpriteTo(m_DayGallowsSpriteRenderer, 0, duration);
        IEnumerator routine3 = FadeSpriteTo(m_NightGallowsSpriteRenderer, 1, duration);

        bool next1 = false;
        bool next2 = false;
        bool next3 = false;
        
        // Each pass advances every fade by one step and then yields once, so the three run side by
        // side, one step per frame; the loop stops only when all three report they are done.
        do
        {
            next1 = routine.MoveNext();
            next2 = routine2.MoveNext();
            next3 = routine3.MoveNext();
            yield return true;
        }
        while (next1 || next2 || next3);

        // Deactivated only after the fades end, so the day layer does not vanish while still
        // partly visible.
        DayBackground.SetBackgroundActive(false);
        m_DayGallowsSpriteRenderer.gameObject.SetActive(false);     // hide day gallow
    }

    protected override IEnumerator TransitionToDayRoutine(float duration)
    {
        DayBackground.SetBackgroundActive(true);
        m_DayGallowsSpriteRenderer.gameObject.SetActive(true);    // show day gallow

        // The night layer's alpha is never changed by either transition; only the day layer fades
        // in or out over it.
        IEnumerator routine = FadeBackgroundTo(DayBackground, 1, duration);
        IEnumerator routine2 = FadeSpriteTo(m_DayGallowsSpriteRenderer, 1, duration);
        IEnumerator routine3 = FadeSpriteTo(m_NightGallowsSpriteRenderer, 0, duration);

        bool next1 = false;
        bool next2 = false;
        bool next3 = false;

        do
        {
            next1 = routine.MoveNext();
            next2 = routine2.MoveNext();
            next3 = routine3.MoveNext();
            yield return true;
        }
        while (next1 || next2 || next3);

        m_NightBackground.SetBackgroundActive(false);
        m_NightGallowsSpriteRenderer.gameObject.SetActive(false);   // hide night gallow
    }

    /// <summary>
    /// Interpolates from the current color to the same color with the given alpha, using t = 1 -
    /// remaining/total; with duration 2, after 0.5 s remaining is 1.5 and t is 0.25. A duration of
    /// zero or less skips the loop and leaves the color unchanged.
    /// </summary>
    public IEnumerator FadeBackgroundTo(BigBackground background, float alpha, float duration)
    {
        var totalTime = duration;
        var timeRemaining = duration;
        var fromColor = background.color;
        var toColor = background.color;

        toColor.a = alpha;

        while (timeRemaining > 0)
        {
            var c = Color.Lerp(fromColor, toColor, 1.0f - (timeRemaining / totalTime));

            background.color = c;
            yield return null;
            
            // Time is subtracted after the yield, so the first frame always applies t = 0.
            timeRemaining -= Time.deltaTime;
        }
    }


}
