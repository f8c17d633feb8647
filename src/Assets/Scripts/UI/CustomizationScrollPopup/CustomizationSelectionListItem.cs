/*
 * Renders one selectable cell for a customization item; the scroll popup uses it for both of its
 * grids. After services are ready, Start shows a loading label and picks the toggle's sprites and
 * tint by whether data is a scroll. It then sets the header, footer, owned and odds text, and
 * loads either a static image or an LWF animation according to previewType. House and background
 * items add a second tile file. When one is present, both images load asynchronously, and
 * RotateImages cross-fades between them every four seconds once both have loaded. Start reads
 * data, so it has to be assigned before then.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static SalemLWF;
using UnityEngine.Events;

public class CustomizationSelectionListItem : UIController
{
    enum buttonStates { normal, highlighted, pressed, disabled }
    
    [Header("Text")]
    public TextMeshProUGUI                   	nameText;
    public TextMeshProUGUI                   	loadingText;
    public TextMeshProUGUI                   	ownedText;
    public TextMeshProUGUI                      oddsText;

    [Header("LWF")]
    public RectTransform                        LWFContainer;
    public FitBehavior                          LWFFitBehavior;

    [Header("Image")]
    public Image ItemImage;
    public Image ItemImageNight;
    
    [Header("Other")]
    public GameObject                           cellHeaderPanel;
    public GameObject                           cellFooterPanel;
    public GameObject                           cellHeaderContentPanel;
    public GameObject                           cellFooterContentPanel;

    /// <summary>
    /// Both arrays are indexed by buttonStates (normal, highlighted, pressed, disabled), so each
    /// needs at least four sprites.
    /// </summary>
    public Sprite[]                             scrollButtonSprites;
    public Sprite[]                             otherButtonSprites;
    
    public Toggle                               toggle;
    public Image                                toggleImage;

    [HideInInspector]
    public ICustomizationData data;

    private const float TRANSPARENT     = 0f;
    private const float OPAQUE          = 1f;
    private const float FADE_TIME       = 1f;
    private const float IMAGE_ROTATION_TIME = 4f; 

    /// <summary>
    /// Hold the child GameObject and loader created by SetLwf.
    /// </summary>
    private GameObject LWF;
    private LWFLoader loader;
    private string loading;

    /// <summary>
    /// Tile file paths. Index 0 is the day image and index 1, when present, is the night image.
    /// RotateImages cycles currentImageIndex_ over this list.
    /// </summary>
    private List<string> file_ = new List<string>();

    /// <summary>
    /// Set by the sprite-load callbacks; RotateImages fades only once both are true.
    /// </summary>
    private bool isDayImageLoaded;
    private bool isNightImageLoaded;

    private int currentImageIndex_;
    
    private IEnumerator Start()
    {
        yield return new WaitForServiceInitialization();
        
        loading = string.Format("{0}...", l10n("GUI_LOADING"));
        loadingText.SetText(loading);
        loadingText.gameObject.SetActive(true);

        if (data != null)
        {
            // Renames the GameObject after the item.
            name = data.Name;
        }
        
        // inactivate all prior to initializing any
        LWFContainer.gameObject.SetActive(false);
        ItemImage.gameObject.SetActive(false);

        if (data != null)
        {
            nameText.text = data.Name;
            SetBackground();

            // Setting up text fields
            if (data is CustomizationScrollData)
            {
                var scrollData = data as CustomizationScrollData;
                // The -2 entry, which the popup uses for an open slot, shows empty header and
                // footer panels with no quantity or odds.
                if (data.id != -2)
                {
                    var ownedQty = GlobalServiceLocator.UserService.Inventory.GetOwnedCountOfItem(UserItemType.Scroll, data.id);
                    ownedText.SetText(l10n("GUI_SCROLL_CELL_QUANTITY").Replace("%quantity%", ownedQty.ToString()));
                    oddsText.SetText(l10n("GUI_SCROLL_ODDS_DESCRIPTION").Replace("%odds%", scrollData.Odds.ToString()));
                    ownedText.gameObject.SetActive(true);
                    oddsText.gameObject.SetActive(true);
                    SetHeaderVisible(true, true);
                    SetFooterVisible(true, true);
                }
                else
                {
                    SetHeaderVisible(true, false);
                    SetFooterVisible(true, false);
                }
            }
            else
            {
                // Non-scroll items show header content but no footer.
                SetHeaderVisible(true, true);
                SetFooterVisible(false, false);
            }


            switch (data.previewType)
            {
                case PreviewType.Image:
	                SetImage();
                    break;
                case PreviewType.Lwf:
                    SetLwf();
                    break;
                default:
                    Debug.LogWarningFormat("Unexpected previewType in Start: {0}", data.previewType);
                    break;
            }
        }
    }

    /// <summary>
    /// Both images start transparent. The day image turns opaque and hides the loading text when
    /// its sprite arrives. The night image stays transparent until a fade changes it. RotateImages
    /// starts before either load finishes but fades nothing until both flags are set.
    /// </summary>
    private void SetImage()
    {
        file_.Add(data.TileFile);

        if (data is CustomizationHouseData)
        {
            file_.Add(((CustomizationHouseData)data).TileToggleFile);
        }
        else if (data is CustomizationBackgroundData)
        {
            file_.Add(((CustomizationBackgroundData)data).TileToggleFile);
        }

        // make this item hidden initially so as to fade them in as they load
        ItemImage.color = new Color(1, 1, 1, TRANSPARENT);
        ItemImage.gameObject.SetActive(true);
        ItemImage.type = Image.Type.Simple;
        ItemImage.preserveAspect = true;

        if (file_.Count > 1)
        {
            ItemImageNight.color = new Color(1, 1, 1, TRANSPARENT);
            ItemImageNight.gameObject.SetActive(true);
            ItemImageNight.type = Image.Type.Simple;
            ItemImageNight.preserveAspect = true;
            StartCoroutine(RotateImages());
        }

        CreateSprite(file_[0]).Then(sprite =>
        {
            ItemImage.sprite = sprite;
            ItemImage.color = Color.white;
            loadingText.gameObject.SetActive(false);
            isDayImageLoaded = true;
        });

        if (file_.Count > 1)
        {
            CreateSprite(file_[1]).Then(sprite =>
            {
                ItemImageNight.sprite = sprite;
                isNightImageLoaded = true;
            });
        }
    }

    /// <summary>
    /// Creates a RectTransform child under the container and loads the file through LWFLoader.
    /// Fitting to the container and hiding the loading text wait for the load promise to resolve.
    /// </summary>
    private void SetLwf()
    {
        file_.Add(data.TileFile);

        LWFContainer.gameObject.SetActive(true);
        LWF = new GameObject("LWF", typeof(RectTransform));
        LWF.GetComponent<RectTransform>().SetParent(LWFContainer, false);
        loader = LWF.AddComponent<LWFLoader>();
        loader.Load(file_[0], LWFObject.RendererType.Material, true, false, true);
        loader.GetPromise().Then(() =>
        {
            loader.LWF.FitToTransformBehavior = LWFFitBehavior;
            loader.LWF.FitToTransform = LWFContainer;
            loadingText.gameObject.SetActive(false);
        });
    }

    /// <summary>
    /// The panel and its content are set separately, so a panel can show empty.
    /// </summary>
    private void SetHeaderVisible(bool headerVisible, bool headerContentVisible)
    {
        cellHeaderPanel.SetActive(headerVisible);
        cellHeaderContentPanel.SetActive(headerContentVisible);
    }

    private void SetFooterVisible(bool footerVisible, bool footerContentVisible)
    {
        cellFooterPanel.SetActive(footerVisible);
        cellFooterContentPanel.SetActive(footerContentVisible);
    }

    /// <summary>
    /// Scroll items use scrollButtonSprites with a tint parsed from a hex string; others use
    /// otherButtonSprites untinted. The normal sprite goes on toggle.image because SpriteState
    /// holds only the other three states.
    /// </summary>
    private void SetBackground()
    {
        var buttonStateSprites = new SpriteState();
        var isScrollData = data is CustomizationScrollData;
        Sprite normalSprite;
        Sprite highlightedSprite;
        Sprite pressedSprite;
        Sprite disabledSprite;

        if (isScrollData)
        {
            normalSprite 			= scrollButtonSprites[(int)buttonStates.normal];
            highlightedSprite 		= scrollButtonSprites[(int)buttonStates.highlighted];
            pressedSprite 			= scrollButtonSprites[(int)buttonStates.pressed];
            disabledSprite 			= scrollButtonSprites[(int)buttonStates.disabled];
        }
        else
        {
            normalSprite 			= otherButtonSprites[(int)buttonStates.normal];
            highlightedSprite 		= otherButtonSprites[(int)buttonStates.highlighted];
            pressedSprite 			= otherButtonSprites[(int)buttonStates.pressed];
            disabledSprite 			= otherButtonSprites[(int)buttonStates.disabled];
        }

        buttonStateSprites.highlightedSprite 		= highlightedSprite;
        buttonStateSprites.pressedSprite 			= pressedSprite;
        buttonStateSprites.disabledSprite 			= disabledSprite;
        toggle.image.sprite 										= normalSprite;
        toggle.image.color 											= isScrollData ? ExtensionMethods.ParseColor("#FF8800FF") : Color.white;
        toggle.spriteState											= buttonStateSprites;
    }

    /// <summary>
    /// Loops until its coroutine is stopped. Every IMAGE_ROTATION_TIME seconds it advances
    /// currentImageIndex_, wrapping to 0 after the last file, so two files give 1, 0, 1, and so on.
    /// At a new index of 0 the day image fades out and the night image in; at 1 the reverse, with
    /// both fades running at once over FADE_TIME. The index advances even while the night image is
    /// loading.
    /// </summary>
    private IEnumerator RotateImages()
    {
        while (true)
        {
            yield return new WaitForSeconds(IMAGE_ROTATION_TIME);

            // only rotate to the next image if it is already loaded, the current image is guaranteed to already be loaded
            currentImageIndex_ = currentImageIndex_ == file_.Count - 1 ? 0 : ++currentImageIndex_;

            if (isDayAndNightImagesLoaded())
            {
                if (isDayImage())
                {
                    StartCoroutine(FadeImageTo(true, TRANSPARENT, FADE_TIME));
                    StartCoroutine(FadeImageTo(false, OPAQUE, FADE_TIME));
                }
                else
                {
                    StartCoroutine(FadeImageTo(true, OPAQUE, FADE_TIME));
                    StartCoroutine(FadeImageTo(false, TRANSPARENT, FADE_TIME));
                }
            }
        }
    }

    private bool isDayImage()
    {
        return currentImageIndex_ == 0; // day and night images should always be first and second respectively
    }

    private bool isDayAndNightImagesLoaded()
    {
        return isDayImageLoaded && isNightImageLoaded;
    }
    
    /// <summary>
    /// Interpolates from the image's current color to the same color with the target alpha, at
    /// elapsed time over duration. With duration 1 and 0.25 seconds elapsed, it is a quarter of the
    /// way. A duration of zero or less skips the loop and sets the final color at once.
    /// </summary>
    public IEnumerator FadeImageTo(bool targetIsDay, float alpha, float duration)
    {
        var totalTime = duration;
        var timeRemaining = duration;

        var fromColor = targetIsDay ? ItemImage.color : ItemImageNight.color;
        var toColor = targetIsDay ? ItemImage.color : ItemImageNight.color;
        toColor.a = alpha;

        while (timeRemaining > 0)
        {
            var color = Color.Lerp(fromColor, toColor, 1f - (timeRemaining / totalTime));
            if (targetIsDay)
            {
                ItemImage.color = color;
            }
            else
            {
                ItemImageNight.color = color;
            }
            yield return null;
            timeRemaining -= Time.deltaTime;
        }

        // Since this is a lerp, floats are likely to be imprecise and reach their destination.  Set the final value to ensure the proper outcome.
        if (targetIsDay)
        {
            ItemImage.color = toColor;
        }
        else
        {
            ItemImageNight.color = toColor;
        }
    }
    
    //--------------------------update---------------
    private void Update()
    {
    }

    /// <summary>
    /// Deactivation stops the object's coroutines, so rotation is restarted here, but only once
    /// both images are loaded. On the first enable the flags are still false, and SetImage starts
    /// the rotation instead.
    /// </summary>
    private void OnEnable()
    {
        if (isDayAndNightImagesLoaded())
        {
            StartCoroutine(RotateImages());
        }
    }

    private void OnDisable()
    {

    }
}
