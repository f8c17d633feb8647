/*
 * Builds a background from two textures cut into four sprites laid out edge to edge.
 * LoadBackground requests both textures, stores each with point filtering as it arrives, and once
 * both promises resolve OnTexturesReady creates one child SpriteRenderer per piece. The renderers
 * list is the shared state: the color and sorting setters, SetBackgroundActive and
 * AddMouseDetection all act on it, so before the textures are ready they affect no child. At the
 * end of OnTexturesReady the stored color and sorting values are reapplied so settings made
 * earlier reach the new renderers.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using RSG;

public class StitchedBackground : BaseBackground
{
    private List<SpriteRenderer> renderers = new List<SpriteRenderer>();

    /// <summary>
    /// Each setter runs the base setter, then copies the stored backing field onto every child
    /// renderer.
    /// </summary>
    public override int sortingOrder
    {
        set
        {
            base.sortingOrder = value;
            foreach (SpriteRenderer renderer in renderers)
            {
                renderer.sortingOrder = sortingOrder_;
            }
        }
    }

    public override string sortingLayerName
    {
        set
        {
            base.sortingLayerName = value;
            foreach (SpriteRenderer renderer in renderers)
            {
                renderer.sortingLayerName = sortingLayerName_;
            }
        }
    }

    public override Color color
    {
        set
        {
            base.color = value;
            foreach (SpriteRenderer renderer in renderers)
            {
                renderer.color = color_;
            }
        }
    }

    private string m_mainImagePath;
    private string m_secondaryImagePath;

    private Texture2D m_secondaryTexture;

    private const float kMainTextureSize = 2048;

    private const float kSecondaryTextureSize = 1024;
    private const float kMainTextureBottomOffset = 448;
    private const float kMainTextureRightOffset = 952;
    private const float kSecondaryTextureHeight = 704;
    private const float kSecondaryTextureWidth = 952;

    /// <summary>
    /// Runs the base Start as its own coroutine and then waits one frame.
    /// </summary>
    protected override IEnumerator Start()
    {
        base.StartCoroutine(base.Start());
        yield return null;
    }

    /// <summary>
    /// Toggles only the child piece objects, not this object.
    /// </summary>
    public override void SetBackgroundActive(bool active)
    {
        foreach (SpriteRenderer renderer in renderers)
        {
            renderer.gameObject.SetActive(active);
        }
    }

    public void LoadBackground(string main, string secondary)
    {
        // Both paths are required; if either is null or empty nothing loads and no pieces are
        // built.
        if (string.IsNullOrEmpty(main))
        {
            return;
        }

        if (string.IsNullOrEmpty(secondary))
        {
            return;
        }

        m_mainImagePath = main;
        m_secondaryImagePath = secondary;

        List<IPromise<Texture2D>> promiseList = new List<IPromise<Texture2D>>();

        Promise<Texture2D> mainPromise = GlobalServiceLocator.AssetService.GetNativeTexture2D(m_mainImagePath, this);
        Promise<Texture2D> secondaryPromise = GlobalServiceLocator.AssetService.GetNativeTexture2D(m_secondaryImagePath, this);

        mainPromise.Then(
            (t) => {
                m_mainTexture = t;
                m_mainTexture.filterMode = FilterMode.Point;
            }).Catch((e) => {
                Debug.LogWarningFormat("Failed to load asset: {0}, {1}", main, e.Message);
            });

        secondaryPromise.Then(
            (t) => {
                m_secondaryTexture = t;
                m_secondaryTexture.filterMode = FilterMode.Point;
            }).Catch((e) => {
                Debug.LogWarningFormat("Failed to load asset: {0}", secondary);
            });

        promiseList.Add(mainPromise);
        promiseList.Add(secondaryPromise);

        // OnTexturesReady reads m_mainTexture and m_secondaryTexture, not its argument, so the
        // handlers above must have stored both first.
        Promise<Texture2D>.All(promiseList).Then((textures) => {
            OnTexturesReady(textures);
        });
    }

    private void OnTexturesReady(IEnumerable<Texture2D> a)
    {
        // Create an object to hold the first top right piece, set its position, and assign its image.
        GameObject topRight = new GameObject("TopRight");
        topRight.transform.SetParent(transform, false);

        // Create objects to hold sprite renderer components
        SpriteRenderer topRightRenderer = topRight.AddComponent<SpriteRenderer>();
        // Sprites use 100 pixels per unit and a bottom-left pivot, so each position is the piece's
        // lower-left corner: this 952 by 448 piece spans 9.52 by 4.48 units, from y 3.52 up to 8.
        topRightRenderer.sprite = Sprite.Create(m_mainTexture, new Rect(0, 0, kMainTextureRightOffset, kMainTextureBottomOffset), Vector2.zero, 100f, 0, SpriteMeshType.FullRect);
        topRight.transform.SetParent(transform, false);
        topRight.transform.position = new Vector3(5.4799995f, 3.52f, 0);

        GameObject middleRight = new GameObject("MiddleRight");
        middleRight.transform.SetParent(transform, false);

        // Create objects to hold sprite renderer components
        SpriteRenderer middleRightRenderer = middleRight.AddComponent<SpriteRenderer>();
        // Same size, taken from x 952 of the main texture; starting at y -0.96 it reaches 3.52,
        // meeting the piece above.
        middleRightRenderer.sprite = Sprite.Create(m_mainTexture, new Rect(kMainTextureRightOffset, 0, kMainTextureRightOffset, kMainTextureBottomOffset), Vector2.zero, 100f, 0, SpriteMeshType.FullRect);
        middleRight.transform.SetParent(transform, false);
        middleRight.transform.position = new Vector3(5.4799995f, -0.96000004f, 0);

        GameObject bottomRight = new GameObject("BottomRight");
        bottomRight.transform.SetParent(transform, false);
        SpriteRenderer bottomRightRenderer = bottomRight.AddComponent<SpriteRenderer>();
        // Takes the top 704 rows of the 1024-pixel secondary texture, starting at y 1024 - 704 =
        // 320; placed at y -8 it reaches -0.96, closing the right column from -8 to 8.
        Rect bottomRightRect = new Rect(0, kSecondaryTextureSize - kSecondaryTextureHeight, kSecondaryTextureWidth, kSecondaryTextureHeight);
        bottomRightRenderer.sprite = Sprite.Create(m_secondaryTexture, bottomRightRect, Vector2.zero, 100f, 0, SpriteMeshType.FullRect);
        bottomRight.transform.SetParent(transform, false);
        bottomRight.transform.position = new Vector3(5.4799995f, -8, 0);

        GameObject left = new GameObject("Left");
        left.transform.SetParent(transform, false);
        SpriteRenderer leftRenderer = left.AddComponent<SpriteRenderer>();
        // The rest of the main texture above row 448, the full 2048 wide, so 20.48 units from x
        // -15 end at 5.48, where the right column starts.
        leftRenderer.sprite = Sprite.Create(this.m_mainTexture, new Rect(0, kMainTextureBottomOffset, kMainTextureSize, kTotalHeight), Vector2.zero, 100f, 0, SpriteMeshType.FullRect);
        left.transform.SetParent(transform, false);
        left.transform.position = new Vector3(-15, -8, 0);

        renderers.Add(topRightRenderer);
        renderers.Add(middleRightRenderer);
        renderers.Add(bottomRightRenderer);
        renderers.Add(leftRenderer);

        this.color = color_;
        this.sortingLayerName = sortingLayerName_;
        this.sortingOrder = sortingOrder_;
        this.sortingOrder = sortingOrder_;
    }

    /// <summary>
    /// Merges every piece's bounds into backgroundBounds before the base call; with no pieces yet,
    /// nothing is set up.
    /// </summary>
    public override void AddMouseDetection()
    {
        if (renderers != null && renderers.Count > 0)
        {
            if (renderers[0] != null)
            {
                backgroundBounds = renderers[0].bounds;

                for (int i = 1; i < renderers.Count; i++)
                {
                    backgroundBounds.Encapsulate(renderers[i].bounds.min);
                    backgroundBounds.Encapsulate(renderers[i].bounds.max);
                }

                base.AddMouseDetection();
            }
        }
    }
}
