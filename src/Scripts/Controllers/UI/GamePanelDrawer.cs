using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GamePanelDrawer : MonoBehaviour {
    // Animation time
    public float SlideTime = 1f;

    public enum Side { Left, Right }
    public Side DrawerSide;

    private RectTransform rectTransform;
    private Vector2 closedPosition;
    private Vector2 openPosition;

    /// <summary>
    /// Starts shown, because Awake treats the initial position as the open one.
    /// </summary>
    private bool shown = true;

    private float timeElapsed = 0f;
    private float duration = 1f;

    public void Awake() {
        // Cache our RectTransform, since that's what we manipulate
        rectTransform = GetComponent<RectTransform>();

        // Cache both the open (opened)position and the closed position
        openPosition = rectTransform.anchoredPosition;
        // The closed x is offset by the width plus an 11 px border, e.g. a 300 px-wide left drawer
        // closes at open x - 311.
        closedPosition = openPosition;

        switch (DrawerSide) {
            case Side.Left:
                //11px of slop to account for the decorative border
                closedPosition.x = openPosition.x - (rectTransform.sizeDelta.x + 11);
                break;
            case Side.Right:
                closedPosition.x = openPosition.x + (rectTransform.sizeDelta.x + 11);
                break;
            default:
                Debug.LogWarningFormat("Unsupported Drawer Side {0}", DrawerSide);
                break;
        }
    }

    public bool IsShown {
        get { return shown; }
    }

    public void Toggle() {
        if (shown) {
            Hide();
        } else {
            Show();
        }
    }

    public void Show() {
        // Set our status
        shown = true;

        // Stopping the running slide lets a new one start from wherever the panel currently is.
        StopAllCoroutines();
        StartCoroutine(Slide(rectTransform.anchoredPosition, openPosition));
    }

    public void Hide() {
        // Set our status
        shown = false;

        StopAllCoroutines();
        StartCoroutine(SlideClosed());
    }

    private IEnumerator SlideClosed() {
        // Hide's coroutine wraps Slide, so StopAllCoroutines in Show cancels both.
        yield return StartCoroutine(Slide(rectTransform.anchoredPosition, closedPosition));
    }

    private IEnumerator Slide(Vector2 from, Vector2 to) {
        // Check if we were already in the middle of animating, we want to make sure our
        // full animation is still played
        if (timeElapsed >= SlideTime) {
            // No leftover time, so just start from zero
            duration = SlideTime;
        } else {
            // We animating, so adjust the time it will take
            duration = SlideTime - timeElapsed;
        }

        // Lerp clamps t at 1, so the panel reaches `to` after the duration and holds there while
        // the loop runs on until SlideTime.
        timeElapsed = 0;

        // Animate while we still have time left in the duration
        do {
            // Increase time by delta
            timeElapsed += Time.deltaTime;

            // Move the menu smoothly from one position to another
            rectTransform.anchoredPosition = Vector2.Lerp(from, to,  timeElapsed / duration);
            yield return null;
        } while (timeElapsed < SlideTime);
    }
}
