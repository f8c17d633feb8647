using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class TextOverlayController : MonoBehaviour {

    /// <summary>
    /// The amount of time that the intro will take
    /// </summary>
    public float introAnimationTime = .25f;
    /// <summary>
    /// Both timers are reset from the public durations at the start of each run.
    /// </summary>
    float introTimeRemaining = .25f;

    /// <summary>
    /// The amount of time the panel animation will take after the intro
    /// </summary>
    public float panelAnimationTime = 1f;

    /// <summary>
    /// The height of the winning/losing text panel at the end of the animation
    /// </summary>
    public int endPanelHeight = 250;

    /// <summary>
    /// The height of the winning/losing text panel at the start of the animation
    /// </summary>
    public int startPanelHeight;

    /// <summary>
    /// The panel that will actually be animated
    /// </summary>
    public GameObject CenterPanel;

    /// <summary>
    /// The animation curve that the panel will use
    /// </summary>
    public AnimationCurve panelCurve;

    float panelTimeRemaining = 1f;

    #region Events
    public Action OnAnimatedIn = delegate { };
    public Action OnAnimatedOut = delegate { };
    #endregion

    private void OnEnable()
    {
        // Runs on every enable, so reactivating the overlay replays the whole animation.
        StartCoroutine(AnimateIn());
    }

    /// <summary>
    /// Animation for when this component is animating in
    /// </summary>
    public IEnumerator AnimateIn()
    {
        RectTransform panelRectTransform = CenterPanel.GetComponent<RectTransform>();
        // Snap the panel to its start height before the frame opens, so it never shows at its old
        // size.
        panelRectTransform.sizeDelta = new Vector2(panelRectTransform.rect.width, startPanelHeight);

        panelTimeRemaining = panelAnimationTime;
        introTimeRemaining = introAnimationTime;

        RectTransform rectTransform = GetComponent<RectTransform>();

        Vector2 startFrameSize = new Vector2(0, rectTransform.rect.height);
        // The frame grows from zero width to twice the screen width, over-covering the screen.
        Vector2 endFrameSize = new Vector2(Screen.width * 2, rectTransform.rect.height);

        Vector2 startPanelSize = new Vector2(panelRectTransform.rect.width, startPanelHeight);
        Vector2 finalPanelSize = new Vector2(panelRectTransform.rect.width, endPanelHeight);

        // First extend out the frame
        while (introTimeRemaining > 0)
        {
            // Clamping the step keeps the remaining time from going below zero, so the last frame
            // lands exactly on t = 1. A zero duration skips the loop and never divides by zero.
            introTimeRemaining -= Mathf.Min(Time.deltaTime, introTimeRemaining);
            rectTransform.sizeDelta = Vector3.Lerp(startFrameSize, endFrameSize, (introAnimationTime - introTimeRemaining) / introAnimationTime);
            yield return null;
        }

        // Then stretch the panel to its final height
        while (panelTimeRemaining > 0)
        {
            panelTimeRemaining -= Mathf.Min(Time.deltaTime, panelTimeRemaining);

            RectTransform panel = CenterPanel.GetComponent<RectTransform>();

            // The curve shapes progress; Vector2.Lerp clamps t, so curve values outside 0..1 stop
            // at the start or final size.
            float t = panelCurve.Evaluate((panelAnimationTime - panelTimeRemaining) / panelAnimationTime);

            Vector2 newSize = Vector2.Lerp(startPanelSize, finalPanelSize, t);
            panel.sizeDelta = newSize;
            yield return null;
        }

        OnAnimatedIn();
    }

    /// <summary>
    /// Animation for when this component is animating out
    /// </summary>
    public IEnumerator AnimateOut()
    {
        // There is no outro animation; listeners are told at once.
        OnAnimatedOut();
        yield return null;
    }
}
