/*
 * Holds shared background state for subclasses to draw with: the sorting and colour properties
 * only store values here, while activation is left to each subclass. After AddMouseDetection,
 * Update checks the left button every frame against backgroundBounds, which the base never sets
 * itself. A press inside raises onMousePress, and the next release raises onMouseRelease only when
 * that press began inside.
 */
using System;
using System.Collections;
using UnityEngine;

/// A game background made of sprites: its color and sorting apply to every sprite it holds,
/// and once mouse detection is added a press inside its bounds is reported.
public abstract class BaseBackground : MonoBehaviour
{
    protected const float kTotalHeight = 1600f;

    /// <summary>
    /// Empty defaults let Update call these without a null check.
    /// </summary>
    public Action onMousePress = () => { };
    public Action onMouseRelease = () => { };

    protected int sortingOrder_;
    protected string sortingLayerName_ = "Default";
    protected Color color_ = Color.white;
    protected Texture2D m_mainTexture;
    protected Bounds backgroundBounds;

    private bool m_mouseDetection;
    /// <summary>
    /// Set only by a press inside the bounds, so releases after outside presses are ignored.
    /// </summary>
    private bool m_pressed;

    public virtual int sortingOrder
    {
        get { return sortingOrder_; }
        set { sortingOrder_ = value; }
    }

    public virtual string sortingLayerName
    {
        get { return sortingLayerName_; }
        set { sortingLayerName_ = value; }
    }

    public virtual Color color
    {
        get { return color_; }
        set { color_ = value; }
    }

    protected virtual IEnumerator Start()
    {
        yield break;
    }

    public abstract void SetBackgroundActive(bool active);

    public virtual void AddMouseDetection()
    {
        m_mouseDetection = true;
    }

    protected virtual void Update()
    {
        if (!m_mouseDetection)
        {
            return;
        }

        if (Input.GetMouseButtonDown(0) && Camera.main != null)
        {
            Vector3 point = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            // Only x and y are tested, so the depth ScreenToWorldPoint gives the point does not
            // matter.
            if (point.x >= backgroundBounds.min.x && point.x <= backgroundBounds.max.x && point.y >= backgroundBounds.min.y && point.y <= backgroundBounds.max.y)
            {
                m_pressed = true;
                onMousePress();
            }
        }
        else if (Input.GetMouseButtonUp(0) && m_pressed)
        {
            m_pressed = false;
            onMouseRelease();
        }
    }
}
