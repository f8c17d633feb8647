/*
 * Slides a RectTransform's top anchor between its starting height and AnchorMax. Awake records
 * both anchor points. Toggle chooses Expand or Contract from isExpanded_, and each of them stops
 * any running slide before starting a new one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class VerticalPanelSizer : MonoBehaviour {
    public float SlideTime = 1f;
    public float AnchorMax = 1f;
    private float duration = 1f;

    private RectTransform rectTransform;
    private Vector2 normalAnchorMax;
    private Vector2 expandedAnchorMax;
    /// <summary>
    /// Starts true, so the first Toggle contracts the panel.
    /// </summary>
    private bool isExpanded_ = true;

    private float timeElapsed;

    public void Awake() {
        rectTransform = GetComponent<RectTransform>();
        
        normalAnchorMax = rectTransform.anchorMax;
        expandedAnchorMax = new Vector2(normalAnchorMax.x, AnchorMax);
    }

    /// <summary>
    /// Gets a value indicating if the panel is expanded
    /// </summary>
    public bool IsExpanded {
        get {
            return isExpanded_;
        }
    }

    /// <summary>
    /// Toggles the panel between being expanded and closed
    /// </summary>
    public void Toggle() {
        if (isExpanded_) {
            Contract();
        } else {
            Expand();
        }
    }

    /// <summary>
    /// Expands the panel
    /// </summary>
    public void Expand() {
        // Expands only when auto-expand is on in the user settings, and restarts the slide even if
        // the panel is already expanded.
        if (GlobalServiceLocator.UserService.Settings.AutoexpandEnabled) {
            isExpanded_ = true;
            StopAllCoroutines();
            StartCoroutine(Slide(normalAnchorMax, expandedAnchorMax));
        }
    }

    /// <summary>
    /// Contracts the panel to its default collapsed state
    /// </summary>
    public void Contract() {
        if (isExpanded_) {
            isExpanded_ = false;
            StopAllCoroutines();
            StartCoroutine(SlideClosed());
        }
    }

    private IEnumerator SlideClosed() {
        yield return StartCoroutine(Slide(expandedAnchorMax, normalAnchorMax));
    }

    private IEnumerator Slide(Vector2 from, Vector2 to) {
        // A slide interrupted part way gets a shorter duration. For example, with SlideTime 1
        // stopped at 0.3, duration is 0.7: the Lerp reaches its end at 0.7 and stays clamped there
        // until the loop stops at 1.
        if (timeElapsed >= SlideTime) {
            duration = SlideTime;
        } else {
            duration = SlideTime - timeElapsed;
        }

        timeElapsed = 0;

        do {
            timeElapsed += Time.deltaTime;
            rectTransform.anchorMax = Vector2.Lerp(from, to, timeElapsed / duration);

            yield return null;
        } while (timeElapsed < SlideTime);
    }
}
