/*
 * Recolors UI images by tag to match the current brand, Classic or Coven. Awake parses the fixed
 * palette once. UpdateTintColors copies the brand's colors into the brand* fields and sends each
 * of five tags, with its color, to TintImages. TintImages searches either under a given parent or
 * across the whole scene. ResetTempTintColors puts the temporary tag back to the Classic wood
 * color, and GetBrandTextColor returns the matching text color, optionally white.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

using static ExtensionMethods;
using static GameRules;
using static GlobalServiceLocator;

public class TintController : MonoBehaviour
{
    private Color TINT_CLASSIC_WOOD;
    private Color TINT_COVEN_WOOD;

    private Color TINT_CLASSIC_PAPER;
    private Color TINT_COVEN_PAPER;

    private Color TINT_CLASSIC_WOOD_TRANSPARENT;
    private Color TINT_COVEN_WOOD_TRANSPARENT;

    // Brand Font Colors
    private Color DEFAULT_CLASSIC_TEXT_COLOR;
    private Color DEFAULT_COVEN_TEXT_COLOR;

    /// <summary>
    /// Hold the most recently applied brand palette; an invalid brand leaves them unchanged.
    /// </summary>
    private Color brandImageColor;
    private Color brandImagePaperColor;
    private Color brandImageTransparentColor;
    private Color brandReverseImageColor;

    /// <summary>
    /// The colors are only set here. A call to UpdateTintColors or GetBrandTextColor before Awake
    /// would use default Color values, with every component zero.
    /// </summary>
    private void Awake()
    {
        TINT_CLASSIC_WOOD = ExtensionMethods.ParseColor("#FF8800FF");
        TINT_COVEN_WOOD = ExtensionMethods.ParseColor("#75FFB3FF");

        TINT_CLASSIC_PAPER = ExtensionMethods.ParseColor("#DD852CFF");
        TINT_COVEN_PAPER = ExtensionMethods.ParseColor("#3F8788FF");

        TINT_CLASSIC_WOOD_TRANSPARENT = ExtensionMethods.ParseColor("#FF880044");
        TINT_COVEN_WOOD_TRANSPARENT = ExtensionMethods.ParseColor("#75FFB344");

        DEFAULT_CLASSIC_TEXT_COLOR = ExtensionMethods.ParseColor("#FDBF2DFF");
        DEFAULT_COVEN_TEXT_COLOR = ExtensionMethods.ParseColor("#35FD91FF");
    }

    public void UpdateTintColors(PermissionLevel brand = PermissionLevel.Unspecified, GameObject parent = null)
    {
        // An Unspecified argument means the brand is read from UserService.CurrentBrand.
        PermissionLevel currentBrand = (brand == PermissionLevel.Unspecified) ? GlobalServiceLocator.UserService.CurrentBrand : brand;
        switch (currentBrand)
        {
            case PermissionLevel.Classic:
                brandImageColor = TINT_CLASSIC_WOOD;
                brandImagePaperColor = TINT_CLASSIC_PAPER;
                brandImageTransparentColor = TINT_CLASSIC_WOOD_TRANSPARENT;
                // The reverse tint takes the other brand's wood color: Classic gets Coven wood,
                // and Coven gets Classic wood.
                brandReverseImageColor = TINT_COVEN_WOOD;
                break;

            case PermissionLevel.Coven:
                brandImageColor = TINT_COVEN_WOOD;
                brandImagePaperColor = TINT_COVEN_PAPER;
                brandImageTransparentColor = TINT_COVEN_WOOD_TRANSPARENT;
                brandReverseImageColor = TINT_CLASSIC_WOOD;
                break;

            default:
                Debug.LogWarningFormat("Current PermissionLevel (Brand) is invalid: {0}", currentBrand);
                return;
        }

        TintImages("GameModeTint", brandImageColor, parent);
        TintImages("GameModePaperTint", brandImagePaperColor, parent);
        TintImages("GameModeReverseTint", brandReverseImageColor, parent);
        // The temporary tag starts with the brand color. ResetTempTintColors later sets it to
        // Classic wood, whatever the brand.
        TintImages("GameModeTempTint", brandImageColor, parent);
        TintImages("GameModeSemiTransparentTint", brandImageTransparentColor, parent);
    }

    // In game, games have unique styling for different game modes that changes based
    // on the the default brand.
    public void TintImages(string tintTag, Color color, GameObject parent = null)
    {
        // With a parent, only objects in that parent's hierarchy are checked, the parent included.
        // Both the Image and the RawImage on one object can be tinted. GetComponentsInChildren
        // without arguments skips inactive objects.
        if (parent != null)
        {
            Image[] imagesInChildren = parent.GetComponentsInChildren<Image>();
            foreach (Image imageInChild in imagesInChildren)
            {
                Image image = imageInChild.GetComponent<Image>();
                if (image != null && image.CompareTag(tintTag))
                {
                    image.color = color;
                }
            }

            RawImage[] rawImagesInChildren = parent.GetComponentsInChildren<RawImage>();
            foreach (RawImage rawImageInChild in rawImagesInChildren)
            {
                RawImage image = rawImageInChild.GetComponent<RawImage>();
                if (image != null && image.CompareTag(tintTag))
                {
                    image.color = color;
                }
            }
        }
        else
        {
            // Without a parent, FindGameObjectsWithTag searches active objects across the loaded
            // scenes. On each object the Image is tinted if there is one, and the RawImage only
            // when there is no Image.
            GameObject[] gameTagObjects = GameObject.FindGameObjectsWithTag(tintTag);
            if (gameTagObjects != null)
            {
                foreach (GameObject gameObject in gameTagObjects)
                {
                    Image image = gameObject.GetComponent<Image>();
                    if (image != null)
                    {
                        image.color = color;
                    }
                    else
                    {
                        RawImage rawImage = gameObject.GetComponent<RawImage>();
                        if (rawImage != null)
                        {
                            rawImage.color = color;
                        }
                    }
                }
            }
        }
    }

    public void ResetTempTintColors(GameObject parent = null)
    {
        TintImages("GameModeTempTint", TINT_CLASSIC_WOOD, parent);
    }

    /// <summary>
    /// Falls back to Classic when the current brand is Unspecified, then defers to the overload.
    /// </summary>
    public Color GetBrandTextColor(bool overrideDefaultToWhite = false)
    {
        PermissionLevel brand = GlobalServiceLocator.UserService.CurrentBrand;
        if (brand == PermissionLevel.Unspecified)
        {
            Debug.LogWarningFormat("Current PermissionLevel (Brand) is invalid: {0}", GlobalServiceLocator.UserService.CurrentBrand);
            brand = PermissionLevel.Classic;
        }

        return GetBrandTextColor(brand, overrideDefaultToWhite);
    }

    /// <summary>
    /// Starts from the Classic text color, or white, and only Coven changes it.
    /// overrideDefaultToWhite yields white for both brands. Any other brand logs a warning and
    /// keeps the starting color.
    /// </summary>
    public Color GetBrandTextColor(PermissionLevel brand, bool overrideDefaultToWhite = false)
    {
        Color brandColor = overrideDefaultToWhite ? Color.white : DEFAULT_CLASSIC_TEXT_COLOR;
        switch (brand)
        {
            case PermissionLevel.Classic:
                break;

            case PermissionLevel.Coven:
                brandColor = overrideDefaultToWhite ? Color.white : DEFAULT_COVEN_TEXT_COLOR;
                break;

            default:
                Debug.LogWarningFormat("Current PermissionLevel (Brand) is invalid: {0}", GlobalServiceLocator.UserService.CurrentBrand);
                break;
        }

        return brandColor;
    }
}
