/*
 * Takes the panel's placed position as open and one width to the right as closed, and each frame
 * moves it toward whichever IsShown selects.
 */
using UnityEngine;

/// A panel that slides in from the side when shown and out by its width when hidden; it starts hidden.
public class Drawer : MonoBehaviour
{
    public float SlideTime = 0.25f;

    private RectTransform rectTransform_;
    private Vector2 openPosition_;
    private Vector2 closedPosition_;

    public bool IsShown { get; private set; }

    void Awake()
    {
        rectTransform_ = GetComponent<RectTransform>();
        openPosition_ = rectTransform_.anchoredPosition;
        closedPosition_ = openPosition_ + new Vector2(rectTransform_.sizeDelta.x, 0f);
        rectTransform_.anchoredPosition = closedPosition_;
    }

    void Update()
    {
        Vector2 target = IsShown ? openPosition_ : closedPosition_;
        // Speed is set so a full slide takes SlideTime; e.g. width 400 over 0.25 s moves 1600 per
        // second. Zero or less jumps straight there.
        float step = SlideTime > 0f ? Vector2.Distance(openPosition_, closedPosition_) * Time.deltaTime / SlideTime : float.MaxValue;
        rectTransform_.anchoredPosition = Vector2.MoveTowards(rectTransform_.anchoredPosition, target, step);
    }

    public void Show()
    {
        IsShown = true;
    }

    public void Hide()
    {
        IsShown = false;
    }

    public void Toggle()
    {
        IsShown = !IsShown;
    }
}
