/*
 * Builds Unity UI objects from an XML-described asset list (images, TextMeshPro text, scrolling
 * text and LWF animations), counts loads and failures, and raises UnityEvents. Load dispatches
 * each asset by its runtime type to a loader. Each loader first calls CreateChildObject, which
 * records the asset-to-GameObject pair in assetToObjectMap_, then adds components and reports
 * through OnAssetLoaded or OnAssetFailed; images and LWF report from promise callbacks.
 * ScaleAndPositionElements measures whatever is in that map, so it belongs after loading, and it
 * leaves a coroutine refitting the layout when the screen size changes. Text loaders also register
 * {token} placeholders for later substitution by UpdateTextToken.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using RSG;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Sprite = UnityEngine.Sprite;

public class XmlAssetLoader : UIController
{
    /// <summary>
    /// Payload for OnLoad, OnFail and OnActivate; type holds one of the three constants below, and
    /// assetEvent is filled only for activation.
    /// </summary>
    public class XmlAssetEventData
    {
        public string type;
        public XmlAsset.Asset asset;
        public XmlAsset.Event assetEvent;

        public static readonly string kLoaded = "load";
        public static readonly string kFailed = "failed";
        public static readonly string kActivate = "activate";
    }

    /// <summary>
    /// Token bookkeeping for one text asset that contains at least one {token}: originalText is
    /// kept so replacement can restart from it, while workingText accumulates replacements.
    /// </summary>
    public class XmlTokenReplacementGroup
    {
        public string originalText;
        public string workingText;
        public XmlAsset.Asset textAsset;
        public List<string> tokenList;
    }
    
    /// <summary>
    /// Non-greedy, so "Win {amt} {cur}" yields the two matches "{amt}" and "{cur}", braces
    /// included; callers of UpdateTextToken must pass tokens with their braces.
    /// </summary>
    private static readonly Regex curlyBracePattern_ = new Regex(@"\{(.*?)\}");
    /// <summary>
    /// Keyed by exact runtime type, so a subclass of a registered asset type finds no loader unless
    /// it is registered itself.
    /// </summary>
    private Dictionary<System.Type, System.Action<XmlAsset.Asset>> assetFactory = new Dictionary<System.Type, System.Action<XmlAsset.Asset>>();
    /// <summary>
    /// Alignment names accepted from XML; an unknown name falls back to the enum's default value
    /// where it is read.
    /// </summary>
    private Dictionary<string, TextAlignmentOptions> tmpAlignmentMap_ = new Dictionary<string, TextAlignmentOptions>();    
    /// <summary>
    /// Stretch names accepted from XML; an unknown name gives AnchorPresets.None, which skips
    /// re-anchoring in LoadTextAsset.
    /// </summary>
    private Dictionary<string, ExtensionMethods.AnchorPresets> tmpStretchType_ = new Dictionary<string, ExtensionMethods.AnchorPresets>();
    /// <summary>
    /// Keys are "&lt;count&gt;:&lt;text&gt;", so two assets with identical text still get separate
    /// groups.
    /// </summary>
    private Dictionary<string, XmlTokenReplacementGroup> textToTokenAssetMap_ = new Dictionary<string, XmlTokenReplacementGroup>();
    
    [System.Serializable] public class AssetEvent : UnityEvent<XmlAssetEventData> { }
    /// <summary>
    /// Area the laid-out content is fitted into by PositionChildElements.
    /// </summary>
    public RectTransform referenceTransform;
    /// <summary>
    /// Parent of every created child and the transform that gets scaled and offset; if unset,
    /// children go under this object's own RectTransform, but positioning still writes to this
    /// field.
    /// </summary>
    public RectTransform targetTransform;
    public ScrollingTextController scrollingTextPrefab;
    
    [SerializeField] public AssetEvent OnLoad;
    [SerializeField] public AssetEvent OnFail;
    [SerializeField] public AssetEvent OnActivate;
    
    /// <summary>
    /// Filled by CreateChildObject before any component is added, so image and LWF assets have an
    /// entry even while their data is still loading or after it fails.
    /// </summary>
    protected Dictionary<XmlAsset.Asset, GameObject> assetToObjectMap_ = new Dictionary<XmlAsset.Asset, GameObject>();
    /// <summary>
    /// Last screen size seen by PositioningUpdate; both start at zero, so the coroutine's first
    /// pass always repositions.
    /// </summary>
    private int resolutionX;
    private int resolutionY;
    protected XmlAsset.AssetList assetList_;
    private int nLoaded_;
    private int nFailed_;
    /// <summary>
    /// Counts every asset in the list, including ones no loader handles.
    /// </summary>
    private int nTotal_;
    /// <summary>
    /// Bounding box of all children in a y-down space, the reference rect last applied, and the
    /// fill fraction, all shared between ScaleAndPositionElements and the repositioning coroutine.
    /// </summary>
    private Rect totalChildRect;
    private Rect referenceRect;
    private float percentFill;
    
    /// <summary>
    /// Registers the four loaders and the name tables; Dictionary.Add would throw if a key were
    /// repeated.
    /// </summary>
    public XmlAssetLoader()
    {
        assetFactory.Add(typeof(XmlAsset.ImageAsset), LoadImageAsset);
        assetFactory.Add(typeof(XmlAsset.TextAsset), LoadTextAsset);
        assetFactory.Add(typeof(XmlAsset.ScrollingTextAsset), LoadScrollingTextAsset);
        assetFactory.Add(typeof(XmlAsset.LwfAsset), LoadLwfAsset);

        tmpAlignmentMap_.Add("Top", TextAlignmentOptions.Top);
        tmpAlignmentMap_.Add("TopLeft", TextAlignmentOptions.TopLeft);
        tmpAlignmentMap_.Add("TopRight", TextAlignmentOptions.TopRight);
        tmpAlignmentMap_.Add("Center", TextAlignmentOptions.Center);
        tmpAlignmentMap_.Add("Left", TextAlignmentOptions.Left);
        tmpAlignmentMap_.Add("Right", TextAlignmentOptions.Right);
        tmpAlignmentMap_.Add("Bottom", TextAlignmentOptions.Bottom);
        tmpAlignmentMap_.Add("BottomLeft", TextAlignmentOptions.BottomLeft);
        tmpAlignmentMap_.Add("BottomRight", TextAlignmentOptions.BottomRight);

        tmpStretchType_.Add("HorizStretchTop", ExtensionMethods.AnchorPresets.HorizStretchTop);
        tmpStretchType_.Add("HorizStretchMiddle", ExtensionMethods.AnchorPresets.HorizStretchMiddle);
        tmpStretchType_.Add("HorizStretchBottom", ExtensionMethods.AnchorPresets.HorizStretchBottom);
        tmpStretchType_.Add("VertStretchLeft", ExtensionMethods.AnchorPresets.VertStretchLeft);
        tmpStretchType_.Add("VertStretchCenter", ExtensionMethods.AnchorPresets.VertStretchCenter);
        tmpStretchType_.Add("VertStretchRight", ExtensionMethods.AnchorPresets.VertStretchRight);
        tmpStretchType_.Add("StretchAll", ExtensionMethods.AnchorPresets.StretchAll);
    }

    public int LoadedCount { get { return nLoaded_; } }
    public int FailedCount { get { return nFailed_; } }
    public int TotalCount { get { return nTotal_; } }

    public void Load(XmlAsset.AssetList assetList)
    {
        // Clears the bookkeeping only; objects built by an earlier Load are not destroyed here.
        assetToObjectMap_.Clear();
        textToTokenAssetMap_.Clear();
        assetList_ = assetList;
        nLoaded_ = 0;
        nTotal_ = assetList_.Assets.Count;
        
        foreach (var asset in this.assetList_.Assets)
        {
            System.Action<XmlAsset.Asset> factory = null;
            // An asset with no loader is only logged, not counted as failed, so LoadedCount plus
            // FailedCount can stay below TotalCount.
            assetFactory.TryGetValue(asset.GetType(), out factory);
            
            if (factory != null)
            {
                // Text loaders finish before this returns; image and LWF loaders report from
                // promise callbacks, which can run later.
                factory(asset);
            }
            else
            {
                Debug.LogErrorFormat("Unable to retrieve builder for {0}.", asset.name);
            }
        }
    }

    public GameObject GetGameObject(XmlAsset.Asset byAsset)
    {
        return assetToObjectMap_.GetValue(byAsset);
    }

    protected void OnAssetLoaded(XmlAsset.Asset asset, GameObject gameObject)
    {
        // Counted before the event fires so listeners read the updated LoadedCount.
        ++nLoaded_;

        if(OnLoad != null)
        {
            OnLoad.Invoke(new XmlAssetEventData
                {
                    type = XmlAssetEventData.kLoaded,
                    asset = asset
                }
            );
        }
    }

    protected void OnAssetFailed(XmlAsset.Asset asset)
    {
        // Counted before the event fires so listeners read the updated FailedCount.
        ++nFailed_;

        if (OnFail != null)
        {
            OnFail.Invoke(new XmlAssetEventData
                {
                    type = XmlAssetEventData.kFailed,
                    asset = asset
                }
            );
        }
    }

    /// <summary>
    /// Loaders leave their objects inactive; this activates every mapped object, including image
    /// and LWF objects whose data has not arrived yet.
    /// </summary>
    public void ShowAllAssets()
    {
        foreach (KeyValuePair<XmlAsset.Asset, GameObject> entry in this.assetToObjectMap_)
        {
            entry.Value.SetActive(true);
        }
    }

    public void DestroyAllAssets()
    {
        foreach (KeyValuePair<XmlAsset.Asset, GameObject> entry in this.assetToObjectMap_)
        {
            Object.Destroy(entry.Value);
        }
    }

    /// <summary>
    /// Measures each mapped child that has a RectTransform, unions their bounds, then fits
    /// targetTransform into referenceTransform at the given fill fraction. Sizes come from the
    /// objects as they are now, so images whose sprites have not loaded are measured before
    /// SetNativeSize runs.
    /// </summary>
    public void ScaleAndPositionElements(float percentFill, bool allowForPopupTime = false)
    {
        this.percentFill = percentFill;
        
        totalChildRect = new Rect();
        // Resetting referenceRect makes the next PositionChildElements apply even when the
        // reference rect has not changed.
        referenceRect = new Rect();

        List<Rect> childRects = new List<Rect>(assetToObjectMap_.Count);
        
        foreach (var pair in assetToObjectMap_)
        {
            RectTransform elementRectTransform = pair.Value.GetComponent<RectTransform>();
            
            if (elementRectTransform != null)
            {
                Vector2 pivot = elementRectTransform.pivot;
                Rect elementRect = new Rect();
                // Sizes include the scale applied from the asset's scaleX and scaleY.
                float width = elementRectTransform.rect.width * elementRectTransform.localScale.x;
                float height = elementRectTransform.rect.height * elementRectTransform.localScale.y;

                // Converts anchored position to a top-left corner in a y-down space. Example:
                // anchoredPosition (100, -50), 200x80, pivot (0,1) gives x 100, y 50; with pivot
                // (0.5,0.5) it gives x 0, y 10.
                elementRect.x = elementRectTransform.anchoredPosition.x - width * pivot.x;
                elementRect.y = -elementRectTransform.anchoredPosition.y - height * (1-pivot.y);
                elementRect.width = width;
                elementRect.height = height;

                childRects.Add(elementRect);
            }
        }

        totalChildRect = UnionRects(childRects);

        //do scaling of the rects
        PositionChildElements();
        StartCoroutine(PositioningUpdate(allowForPopupTime));
    }

    /// <summary>
    /// Starts from a zero Rect at the origin, so the result always contains (0,0) and an empty list
    /// gives a zero-size rect. Example: (10,10,20,20) and (50,5,10,10) union to xMin 0, yMin 0,
    /// xMax 60, yMax 30. Setting xMin or yMin keeps the opposite edge fixed, so the assignment
    /// order is not significant.
    /// </summary>
    private static Rect UnionRects(List<Rect> otherRects)
    {
        Rect r = new Rect();
        
        foreach (Rect other in otherRects)
        {
            r.xMin = Mathf.Min(r.xMin, other.xMin);
            r.yMin = Mathf.Min(r.yMin, other.yMin);
            r.xMax = Mathf.Max(r.xMax, other.xMax);
            r.yMax = Mathf.Max(r.yMax, other.yMax);
        }

        return r;
    }

    /// <summary>
    /// Skips the work when the reference rect equals the one last applied; both paths return true,
    /// which the coroutine yields.
    /// </summary>
    private bool PositionChildElements()
    {
        if (referenceRect.Equals(referenceTransform.rect))
        {
            return true;
        }

        referenceRect = referenceTransform.rect;

        float horizRatio = referenceRect.width / totalChildRect.width;
        float vertRatio = referenceRect.height / totalChildRect.height;
        // Uniform scale: the tighter of the two fits, times percentFill. Example: reference
        // 800x600, content 400x200, fill 0.9 gives ratios 2 and 3, so ratio 1.8.
        float ratio = Mathf.Min(horizRatio, vertRatio) * percentFill;
        // Centers the scaled content and shifts by its minimum corner, which is at most zero.
        // Continuing the example with xMin and yMin 0: x = (800-720)/2 = 40, y = (600-360)/-2 =
        // -120, where negative moves down.
        Vector2 origin = new Vector2(
                                     (referenceRect.width - totalChildRect.width * ratio) / 2 + totalChildRect.xMin * -ratio,
                                     (referenceRect.height - totalChildRect.height * ratio) / -2 + totalChildRect.yMin * ratio
                                    );

        targetTransform.localScale = new Vector3(ratio, ratio, 1);
        // Equal offsets leave the target with no size beyond its anchors while moving it by
        // origin.
        targetTransform.offsetMin = new Vector2(origin.x, origin.y);
        targetTransform.offsetMax = new Vector2(origin.x, origin.y);
        return true;
    }

    /// <summary>
    /// Runs until the object is destroyed or the coroutine stopped, polling every 0.25 s and
    /// repositioning when Screen.width or Screen.height changes. With allowForPopupTime, for about
    /// two seconds it zeroes resolutionX every frame to force a pass and skips the wait;
    /// PositionChildElements still returns early unless the reference rect has changed.
    /// </summary>
    private IEnumerator PositioningUpdate(bool allowForPopupTime = false)
    {
        float timer = 2;
        while(true)
        {
            if (allowForPopupTime && timer > 0)
            {
                resolutionX = 0;
                timer -= Time.deltaTime;
            }
            
            if(resolutionX != System.Convert.ToInt32(Screen.width) || resolutionY != System.Convert.ToInt32(Screen.height))
            {
                resolutionX = System.Convert.ToInt32(Screen.width);
                resolutionY = System.Convert.ToInt32(Screen.height);

                // Yielding the bool result waits one frame, as Unity does for any yielded value
                // that is not a yield instruction.
                yield return PositionChildElements();
            }

            //skip the delay while we are waiting for a popup
            if (!allowForPopupTime || timer < 0)
            {
                yield return new WaitForSeconds(0.25f);
            }
        }
    }

    /// <summary>
    /// Anchors at the parent's top-left, so asset x and y are offsets from that corner with y
    /// pointing down. Dictionary.Add throws if the same asset object is built twice.
    /// </summary>
    private GameObject CreateChildObject(XmlAsset.Asset asset, Vector2 pivot, bool active = false, bool interactable = true)
    {
        string objectName = string.IsNullOrEmpty(asset.name) ? "Asset" : asset.name;
        GameObject childObject = new GameObject(objectName);
        this.assetToObjectMap_.Add(asset, childObject);

        RectTransform childRect = childObject.AddComponent<RectTransform>();
        childRect.anchorMin = childRect.anchorMax = new Vector2(0, 1);
        childRect.pivot = pivot;

        // The CanvasGroup is used only for LWF; a non-blocking image relies on Image.raycastTarget
        // instead.
        if (!interactable && asset is XmlAsset.LwfAsset)
        {
			// Since this asset doesn't need to be interacted with, let raycasts pass through it
			var canvGroup = childObject.AddComponent<CanvasGroup>();
			canvGroup.blocksRaycasts = false;
			canvGroup.interactable = false;
		}

        RectTransform targetRect = this.targetTransform != null ? this.targetTransform : GetComponent<RectTransform>();

        // Passing false keeps the local values set below from being adjusted to preserve world
        // position.
        childRect.SetParent(targetRect, false);
        // Negated so a positive asset rotation turns clockwise on screen, since positive Z
        // rotation in Unity's UI is counter-clockwise.
        childRect.Rotate(new Vector3(0, 0, -asset.rotation));
        childRect.anchoredPosition = new Vector2(asset.x, -asset.y);
        childRect.localScale = new Vector3(asset.scaleX, asset.scaleY, 1);
        childObject.SetActive(active);

        return childObject;
    }

    /// <summary>
    /// Creates a group only when the text holds at least one token and lists each distinct token
    /// once. Example: "Win {amt} of {amt} {cur}" with an empty map stores key "0:Win..." with
    /// tokens "{amt}" and "{cur}".
    /// </summary>
    private void AddTextAssetToTokenMap(XmlAsset.TextAsset asset)
    {
        var text = asset.text;
        var tokens = curlyBracePattern_.Matches(text);
        var key = textToTokenAssetMap_.Count + ":" + text;

        foreach(Match token in tokens)
        {
            if (!textToTokenAssetMap_.ContainsKey(key))
            {
                textToTokenAssetMap_.Add(key, new XmlTokenReplacementGroup() { workingText = text, originalText = text, textAsset = asset, tokenList = new List<string>() });
                textToTokenAssetMap_.GetValue(key).tokenList.Add(token.Value);
            }
            else
            {
                var group = textToTokenAssetMap_.GetValue(key);

                if(!group.tokenList.Contains(token.Value))
                {
                    group.tokenList.Add(token.Value);
                }
            }
        }
    }

    /// <summary>
    /// By default replaces inside workingText, so once a token has been replaced it is no longer in
    /// the text and later calls for it change nothing. With alwaysUpdateFromOriginalText the
    /// replacement starts over from the original and drops earlier substitutions: original "{a}
    /// {b}", then {a}-&gt;1 gives "1 {b}", then {b}-&gt;2 from the original gives "{a} 2".
    /// </summary>
    public void UpdateTextToken(string token, string text, bool alwaysUpdateFromOriginalText = false)
    {
        foreach(var group in textToTokenAssetMap_.Values)
        {
            if(group.tokenList.Contains(token))
            {
                var textObject = GetGameObject(group.textAsset);

                if(textObject != null)
                {
                    // Searches inactive children too, because objects stay inactive until shown
                    // and the scrolling-text TMP component sits inside a prefab child.
                    var textMesh = textObject.GetComponentInChildren<TMP_Text>(true);

                    if(alwaysUpdateFromOriginalText)
                    {
                        group.workingText = group.originalText.Replace(token, text);
                    }
                    else
                    {
                        group.workingText = group.workingText.Replace(token, text);
                    }

                    textMesh.SetText(group.workingText);

                    var blitter = textMesh.GetComponent<TextBlitter>();

                    if (blitter != null)
                    {
                        // Keeps the blit animation playing the new text rather than the text
                        // captured at load.
                        blitter.textToBlit = textMesh.text;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Creates the inactive child at once, requests a sprite for every file, and builds the Image
    /// only after all requests settle. A file that fails is only logged by its own Catch and is
    /// then missing from spritesByFilename; reading it by key throws, which the final Catch reports
    /// as a failure for the whole asset.
    /// </summary>
    private void LoadImageAsset(XmlAsset.Asset asset)
    {
        var imageAsset = asset as XmlAsset.ImageAsset;
        bool bInteractable = imageAsset.blocksRaycast;
        bool bFillToParent = imageAsset.fillToParent;
        bool preserveAspect = imageAsset.preserveAspect;
        bool useSliced = imageAsset.useSliced;
        float transparency = imageAsset.Transparency;
        
        GameObject imageObject = CreateChildObject(asset, new Vector2(0, 1), false, bInteractable);
        var spritesByFilename = new Dictionary<string, Sprite>();
        var files = imageAsset.GetFiles();
        var promises = new List<IPromise<Sprite>>();
        
        foreach (var file in files)
        {
            var promise = this.CreateSprite(file, new Vector2(0, 1))
                .Then(sprite => {
                    spritesByFilename.Add(file, sprite);
                })
                .Catch(e => {
                    Debug.LogWarning(e.Message);
                });

            promises.Add(promise);
        }

        Promise<Sprite>.All(promises).Then(_ => {
            // Unity's null check is also true for a destroyed object, for example after
            // DestroyAllAssets runs before the sprites arrive.
            if (imageObject != null)
            {
                var image = imageObject.AddComponent<Image>();
                // Transparency becomes the alpha of a white tint.
                image.color = new Color(Color.white.r, Color.white.g, Color.white.b, transparency);
                image.sprite = spritesByFilename[imageAsset.GetFile("default")];
                image.SetNativeSize();
                image.raycastTarget = bInteractable;
                image.preserveAspect = preserveAspect;
                
                if (useSliced)
                {
                    image.type = Image.Type.Sliced;
                    
                    float borderL = imageAsset.BorderL;
                    float borderB = imageAsset.BorderB;
                    float borderR = imageAsset.BorderR;
                    float borderT = imageAsset.BorderT;
                    var border = new Vector4(borderL, borderB, borderR, borderT);
                    float pivotX = 0.5f;
                    float pivotY = 0.5f;
                    float pixelsPerUnit = 100;
                    // Rebuilds the sprite over the whole texture at 100 pixels per unit; the
                    // Vector4 order (left, bottom, right, top) is the border order Sprite.Create
                    // expects.
                    var rect = new Rect(0, 0, image.sprite.texture.width, image.sprite.texture.height);
                    var newSprite = Sprite.Create(image.sprite.texture, rect, new Vector2(pivotX, pivotY), pixelsPerUnit, 1, SpriteMeshType.FullRect, border);

                    image.sprite = newSprite;
                }

                var height = imageAsset.Height;
                var width = imageAsset.Width;
                
                // Casting to int means values under 1, such as 0.7, count as zero and keep the
                // native size from SetNativeSize.
                if ((int)height != 0 && (int)width != 0)
                {
                    image.rectTransform.sizeDelta = new Vector2(width, height);
                }

                string tooltipLookup = imageAsset.Tooltip;

                if (tooltipLookup != "")
                {
                    TooltipTrigger tooltipTrigger = imageObject.AddComponent<TooltipTrigger>();
                    tooltipTrigger.LookupKey = tooltipLookup;
                }

                // Stretching to the parent overrides the position and size set above.
                if (bFillToParent)
                {
                    RectTransform rect = image.GetComponent<RectTransform>();

                    rect.SetAnchor(ExtensionMethods.AnchorPresets.StretchAll, 0, 0);
                    rect.offsetMin = new Vector2(0, 0);
                    rect.offsetMax = new Vector2(0, 0);
                    rect.SetPivot(ExtensionMethods.PivotPresets.MiddleCenter);
                }

                // More than one file turns the image into a button whose state sprites come from
                // the "over", "down" and "disabled" file keys; any state without a file is left
                // unset.
                if (imageAsset.files.Length > 1)
                {
                    // Without an event trigger, button won't work
                    imageObject.AddComponent<EventTrigger>();

                    var imageController = imageObject.AddComponent<XmlImageController>();
                    imageController.ImageAsset = imageAsset;

                    var overImageFile = imageAsset.GetFile("over");
                    var downImageFile = imageAsset.GetFile("down");
                    var disabledImageFile = imageAsset.GetFile("disabled");

                    if (!string.IsNullOrEmpty(overImageFile))
                    {
                        Sprite overImage = spritesByFilename[overImageFile];
                        if (useSliced)
                        {
                            overImage = GetSlicedSprite(imageAsset, overImage);
                        }
                        imageController.OverImage = overImage;
                    }
                    if (!string.IsNullOrEmpty(downImageFile))
                    {
                        Sprite downImage = spritesByFilename[downImageFile];
                        if (useSliced)
                        {
                            downImage = GetSlicedSprite(imageAsset, downImage);
                        }
                        imageController.DownImage = downImage;
                    }
                    if (!string.IsNullOrEmpty(disabledImageFile))
                    {
                        Sprite disabledImage = spritesByFilename[disabledImageFile];
                        if (useSliced)
                        {
                            disabledImage = GetSlicedSprite(imageAsset, disabledImage);
                        }
                        imageController.DisabledImage = disabledImage;
                    }
                    
                    imageController.OnActivate += this.OnActivateAsset;
                }

                this.OnAssetLoaded(asset, imageObject);
            }
            else
            {
                // Throwing inside Then sends control to the Catch below, so the asset is counted
                // as failed.
                throw new System.Exception("imageObject has been destroyed. Loading terminated.");
            }
        }).Catch(e => {
            var message = e.Message;

            if(asset != null)
            {
                message += string.Format(" Asset Name: {0}", asset.name);
            }

            Debug.LogWarning(message);
            this.OnAssetFailed(asset);
        });
    }

    /// <summary>
    /// Same border rebuild as the inline sliced branch, used for the button state sprites.
    /// </summary>
    private Sprite GetSlicedSprite(XmlAsset.ImageAsset imageAsset, Sprite sprite)
    {
        float borderL = imageAsset.BorderL;
        float borderB = imageAsset.BorderB;
        float borderR = imageAsset.BorderR;
        float borderT = imageAsset.BorderT;
        var border = new Vector4(borderL, borderB, borderR, borderT);
        float pivotX = 0.5f;
        float pivotY = 0.5f;
        float pixelsPerUnit = 100;
        var rect = new Rect(0, 0, sprite.texture.width, sprite.texture.height);

        return Sprite.Create(sprite.texture, rect, new Vector2(pivotX, pivotY), pixelsPerUnit, 1, SpriteMeshType.FullRect, border);
    }

    /// <summary>
    /// Forwards XmlImageController activations as OnActivate events; it is the only event that
    /// carries assetEvent. Subclasses may override it.
    /// </summary>
    protected virtual void OnActivateAsset(XmlAsset.Asset asset, XmlAsset.Event assetEvent)
    {
        if(this.OnActivate != null)
        {
            var eventData = new XmlAssetEventData()
            {
                type = XmlAssetEventData.kActivate,
                asset = asset,
                assetEvent = assetEvent
            };

            this.OnActivate.Invoke(eventData);
        }
    }
    
    /// <summary>
    /// Runs synchronously from the HideOnPlatform strip to OnAssetLoaded.
    /// </summary>
    private void LoadTextAsset(XmlAsset.Asset asset)
    {
        var textAsset = asset as XmlAsset.TextAsset;

        if (textAsset.text.Contains("HideOnPlatform", System.StringComparison.OrdinalIgnoreCase))
        {
            string platformToRemove = string.Empty;

            textAsset.text = RemoveHideOnPlatformText(textAsset.text, platformToRemove);
        }

        // Registered after stripping, so tokens inside removed HideOnPlatform blocks are never
        // listed.
        AddTextAssetToTokenMap(textAsset);

        // Built active, configured, then deactivated at the end; passing false for interactable
        // only matters for LWF assets.
        GameObject textObject = CreateChildObject(asset, new Vector2(0, 1), true, false);
        var textMesh = textObject.AddComponent<TextMeshProUGUI>();
        var textRect = textObject.GetComponent<RectTransform>();
        
        var tmpStretchType = this.tmpStretchType_.GetValue(textAsset.stretchType, ExtensionMethods.AnchorPresets.None);
        if (tmpStretchType != ExtensionMethods.AnchorPresets.None)
        {
            textRect.SetAnchor(tmpStretchType, textAsset.x, textAsset.y);
        }
        // With point anchors sizeDelta is the actual size; after a stretch preset it is relative
        // to the parent along the stretched axis.
        textRect.sizeDelta = new Vector2(textAsset.textWidth, textAsset.textHeight);

        textMesh.text = textAsset.text;
        textMesh.font = Fonts.LoadByName(textAsset.font);
        if(!string.IsNullOrEmpty(textAsset.materialPreset))
        {
            var material = Resources.Load<Material>(string.Format("Fonts/{0}", textAsset.materialPreset));
            if(material != null)
            {
                textMesh.fontSharedMaterial = material;
            }
            else
            {
                Debug.LogErrorFormat("Unable to load material preset referenced in XML: '{0}'. Check the spelling and casing and ensure it exactly matches an actual material.",
                    textAsset.materialPreset);
            }
        }

        if(textAsset.bold)
        {
            textMesh.fontStyle |= FontStyles.Bold;
        }

        if (textAsset.underline)
        {
            textMesh.fontStyle |= FontStyles.Underline;
        }

        var mat = new SdfMobileFontMaterial(textMesh);

        if (textAsset.textOutline != null)
        {
            mat.OUTLINE_ON = true;
            mat.OutlineWidth = ExtensionMethods.ParseFloat(textAsset.textOutline.width, float.NaN);
            mat.OutlineColor = ExtensionMethods.ParseColor(textAsset.textOutline.color);
        }

        //setup text curve
        if (textAsset.curveInfo != null)
        {
            var textWarper = textObject.AddComponent<TextWarper>();
            // TextWarper is added whenever curveInfo exists, but it gets a curve only if there are
            // keyframes.
            if (textAsset.curveInfo.keyframes.Count > 0)
            {
                AnimationCurve curve = new AnimationCurve();
                foreach(var keyframe in textAsset.curveInfo.keyframes)
                {
                    curve.AddKey(new Keyframe(keyframe.time, keyframe.value, keyframe.inTangent, keyframe.outTangent));
                }

                textWarper.SetVertexCurve(curve);
            }
        }

        if (textAsset.spacing != null)
        {
            textMesh.characterSpacing = textAsset.spacing.character;
            textMesh.lineSpacing = textAsset.spacing.line;
            textMesh.wordSpacing = textAsset.spacing.word;
            textMesh.paragraphSpacing = textAsset.spacing.paragraph;
        }

        if (textAsset.useGradient)
        {
            textMesh.enableVertexGradient = true;

            var startColorTL = textAsset.gradientColorTL;
            var startColorTR = textAsset.gradientColorTR;
            var startColorBL = textAsset.gradientColorBL;
            var startColorBR = textAsset.gradientColorBR;

            // A new gradient object is created for each text asset that uses one.
            var gradient = ScriptableObject.CreateInstance<TMP_ColorGradient>();

            gradient.topLeft = startColorTL;
            gradient.topRight = startColorTR;
            gradient.bottomLeft = startColorBL;
            gradient.bottomRight = startColorBR;

            textMesh.colorGradientPreset = gradient;
        }
        else
        {
            textMesh.color = textAsset.fontColor;
        }

        textMesh.fontSize = textAsset.fontSize;

        if (textAsset.autosize)
        {
            textMesh.enableAutoSizing = true;
            textMesh.fontSizeMax = textAsset.maxFontSize;
            textMesh.fontSizeMin = textAsset.minFontSize;

            // Keeps min at or below max: min 40 with max 30 becomes 30.
            if (textMesh.fontSizeMin > textAsset.maxFontSize)
            {
                textMesh.fontSizeMin = textAsset.maxFontSize;
            }
        }

        textMesh.enableWordWrapping = textAsset.allowWordWrapping;
        textMesh.alignment = this.tmpAlignmentMap_.GetValue(textAsset.alignment, default(TextAlignmentOptions));

        if (textAsset.shadow)
        {
            mat.UNDERLAY_ON = true;
            mat.UnderlayColor = Color.black;
            mat.UnderlayOffsetX = 0.8f;
            mat.UnderlayOffsetY = -0.8f;
            mat.UnderlaySoftness = 0.1f;

            textMesh.extraPadding = true;
        }

        textMesh.raycastTarget = textAsset.blocksRaycast;

        if (textAsset.blitInfo != null)
        {
            TextBlitter blitter = textObject.AddComponent<TextBlitter>();

            blitter.delay = textAsset.blitInfo.delay;
            blitter.duration = textAsset.blitInfo.duration;
            blitter.interval = textAsset.blitInfo.interval;
            // Holds the load-time text; UpdateTextToken refreshes it after substitutions.
            blitter.textToBlit = textAsset.text;
        }

        // Left inactive for ShowAllAssets to reveal.
        textObject.SetActive(false);

        this.OnAssetLoaded(asset, textObject);
    }

    /// <summary>
    /// Like LoadTextAsset, but the TMP component comes from an instance of scrollingTextPrefab
    /// placed under the child, and gradient, autosize, curve, word wrapping and blit settings are
    /// not applied; a missing material preset is silently ignored here.
    /// </summary>
    private void LoadScrollingTextAsset(XmlAsset.Asset asset)
    {
        var textAsset = asset as XmlAsset.ScrollingTextAsset;

        if (textAsset.text.Contains("HideOnPlatform", System.StringComparison.OrdinalIgnoreCase))
        {
            string platformToRemove = string.Empty;

            textAsset.text = RemoveHideOnPlatformText(textAsset.text, platformToRemove);
        }

        AddTextAssetToTokenMap(textAsset);

        GameObject textObject = CreateChildObject(asset, new Vector2(0, 1), true);
        var textMesh = CreatePrefab(this.scrollingTextPrefab, textObject.GetComponent<RectTransform>()).scrollingText;

        var textRect = textObject.GetComponent<RectTransform>();
        // The size is set on the child wrapper, not on the prefab instance.
        textRect.sizeDelta = new Vector2(textAsset.textWidth, textAsset.textHeight);

        textMesh.richText = true;
        textMesh.SetText(textAsset.text);
        textMesh.font = Fonts.LoadByName(textAsset.font);

        if (!string.IsNullOrEmpty(textAsset.materialPreset))
        {
            var material = Resources.Load<Material>(string.Format("Fonts/{0}", textAsset.materialPreset));
            if (material != null)
            {
                textMesh.fontSharedMaterial = material;
            }
        }

        if (textAsset.bold)
        {
            textMesh.fontStyle |= FontStyles.Bold;
        }

        if (textAsset.underline)
        {
            textMesh.fontStyle |= FontStyles.Underline;
        }

        var mat = new SdfMobileFontMaterial(textMesh);

        if (textAsset.textOutline != null)
        {
            mat.OUTLINE_ON = true;
            mat.OutlineWidth = ExtensionMethods.ParseFloat(textAsset.textOutline.width, float.NaN);
            mat.OutlineColor = ExtensionMethods.ParseColor(textAsset.textOutline.color);
        }

        if (textAsset.spacing != null)
        {
            textMesh.characterSpacing = textAsset.spacing.character;
            textMesh.lineSpacing = textAsset.spacing.line;
            textMesh.wordSpacing = textAsset.spacing.word;
            textMesh.paragraphSpacing = textAsset.spacing.paragraph;
        }

        textMesh.color = textAsset.fontColor;
        textMesh.fontSize = textAsset.fontSize;
        textMesh.alignment = this.tmpAlignmentMap_.GetValue(textAsset.alignment, default(TextAlignmentOptions));

        if (textAsset.shadow)
        {
            mat.UNDERLAY_ON = true;
            mat.UnderlayOffsetX = 0.8f;
            mat.UnderlayOffsetY = -0.8f;
            mat.UnderlayColor = Color.black;
            mat.UnderlaySoftness = 0.1f;
        }        

        textObject.SetActive(false);

        this.OnAssetLoaded(asset, textObject);
    }

    /// <summary>
    /// A centered pivot makes asset x and y place the animation's center. Loop frames are set
    /// before the data arrives; OnAssetLoaded runs only after LoadLWF succeeds, and any error
    /// counts the asset as failed.
    /// </summary>
    private void LoadLwfAsset(XmlAsset.Asset asset)
    {
        var lwfAsset = asset as XmlAsset.LwfAsset;

        GameObject lwfObject = CreateChildObject(asset, new Vector2(0.5f, 0.5f), false, false);
        
        var lwf = lwfObject.AddComponent<SalemLWF>();

        lwf.rendererType = LWFObject.RendererType.CanvasRenderer;

        if (lwfAsset.looping != null)
        {
            lwf.StartFrame = lwfAsset.looping.start;
            lwf.LoopTo = lwfAsset.looping.from;
            lwf.EndFrame = lwfAsset.looping.to;
            lwf.Looping = true;
        }

        var fileName = lwfAsset.GetFile("default");

        this.GetLWFData(fileName)
            .Then(lwfData => {
                lwf.LoadLWF(fileName, lwfData);
                OnAssetLoaded(asset, lwfObject);
            })
            .Catch(e => {
                Debug.LogWarningFormat("Unable to load filename: {0}", fileName);
                Debug.LogWarning(e.Message);
                this.OnAssetFailed(asset);
            });
    }

    /// <summary>
    /// Each pass takes the first opening and first closing tag. If the opening tag's text, up to
    /// its '&gt;', contains platformToFind (case-sensitive), the whole block is removed; otherwise
    /// only the two tags are removed and the inner text is kept. Example: "A&lt;HideOnPlatform
    /// ios&gt;B&lt;/HideOnPlatform&gt;C" becomes "AC" for "ios" and "ABC" otherwise.
    /// </summary>
    private string RemoveHideOnPlatformText(string text, string platformToFind)
    {
        string workingText = text;

        while (workingText.Contains("<HideOnPlatform", System.StringComparison.OrdinalIgnoreCase) && workingText.Contains("</HideOnPlatform>", System.StringComparison.OrdinalIgnoreCase))
        {
            bool found = false;

            int tagStart = workingText.IndexOf("<HideOnPlatform", System.StringComparison.OrdinalIgnoreCase);
            int tagEnd = workingText.IndexOf("</HideOnPlatform>", System.StringComparison.OrdinalIgnoreCase);
            int tagValuesEnd = 0;
            string subText = workingText.Substring(tagStart, tagEnd - tagStart);
            tagValuesEnd = subText.IndexOf('>');

            string tagValues = subText.Substring(0, tagValuesEnd + 1);

            if (tagValues.Contains(platformToFind))
            {
                found = true;
            }

            if (found)
            {
                //remove the tags and the text
                workingText = workingText.Remove(tagStart, tagEnd - tagStart + "</HideOnPlatform>".Length);
            }
            else
            {
                //remove the tags but keep the text
                workingText = workingText.Remove(tagEnd, "</HideOnPlatform>".Length).Remove(tagStart, tagValuesEnd + 1);
            }
        }

        return workingText;
    }
}
