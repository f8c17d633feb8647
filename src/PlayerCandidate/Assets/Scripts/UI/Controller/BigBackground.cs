/*
 * Draws the background through a SpriteRenderer that is added to the same object on first use. The
 * overridden sorting and colour setters store the value through the base class, then copy the
 * stored field onto the renderer. LoadBackground fetches a texture asynchronously and builds a
 * sprite from the whole texture.
 */
using UnityEngine;

/// The desktop game background: one picture.
public class BigBackground : BaseBackground
{
    private SpriteRenderer m_renderer;

    private SpriteRenderer Renderer
    {
        get
        {
            if (m_renderer == null)
            {
                // Created lazily, so the first setter, SetBackgroundActive or sprite assignment
                // adds the renderer.
                m_renderer = gameObject.AddComponent<SpriteRenderer>();
            }
            return m_renderer;
        }
    }

    public override int sortingOrder
    {
        set
        {
            base.sortingOrder = value;
            // Reads back sortingOrder_ after the base setter, so the value the base stores, not
            // the raw argument, reaches the renderer.
            Renderer.sortingOrder = sortingOrder_;
        }
    }

    public override string sortingLayerName
    {
        set
        {
            base.sortingLayerName = value;
            Renderer.sortingLayerName = sortingLayerName_;
        }
    }

    public override Color color
    {
        set
        {
            base.color = value;
            Renderer.color = color_;
        }
    }

    public override void SetBackgroundActive(bool active)
    {
        Renderer.enabled = active;
    }

    public void LoadBackground(string file)
    {
        if (string.IsNullOrEmpty(file))
        {
            // An empty or null file name leaves the current sprite untouched.
            return;
        }

        GlobalServiceLocator.AssetService.GetNativeTexture2D(file, this).Then((t) =>
        {
            m_mainTexture = t;
            m_mainTexture.filterMode = FilterMode.Point;
            // The sprite uses 100 pixels per unit with a centred pivot, so a 1920x1080 texture
            // becomes a 19.2 by 10.8 unit sprite centred on the object.
            Renderer.sprite = Sprite.Create(m_mainTexture, new Rect(0, 0, t.width, t.height), new Vector2(0.5f, 0.5f), 100f);
        }).Catch((e) =>
        {
            Debug.LogWarningFormat("Failed to load asset: {0}, {1}", file, e.Message);
        });
    }

    public override void AddMouseDetection()
    {
        // backgroundBounds is set before the base call, so the base class sees this renderer's
        // bounds.
        backgroundBounds = Renderer.bounds;
        base.AddMouseDetection();
    }
}
