/*
 * Drives one menu button that previews the user's current selection for a customization type:
 * Background, House and LobbyIcon show a sprite in ItemImage, and Character, DeathAnimation and
 * Pet show an LWF animation built under LWFContainer. When collapsed, the preview is transparent
 * and the label visible; expanding fades the preview in, fades the label out and shows the golden
 * frame, and shrinking reverses this. Expand and Shrink animate over ANIM_DURATION through
 * coroutines that set isExpanded_ only when they finish, whereas SetButtonSizeFast switches state
 * at once. SetButton rebuilds the preview from the user's selections on enable and on Refresh.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections;

/// <summary>
/// A single button in the lefthand menu; usually starts out smaller than other UI elements, but grows when hovered. 
/// </summary>
public class CustomizationMenuButtonController : UIController
{
  public Customization.CustomizationType type;
  public TextMeshProUGUI label;
  public GameObject goldenFrame;
  /// <summary>
  /// This reports the state last committed by a finished fade or by SetButtonSizeFast, not a fade
  /// still in progress.
  /// </summary>
  public bool IsExpanded { get { return isExpanded_; } }

  /// <summary>
  /// If this is an ImageButton, this RectTransform is the container for the ItemImage.
  /// If not, it is the container for the LWF.
  /// Make sure to set LWFFitBehavior correctly if not ImageButton.
  /// </summary>
  [Header("LWF")]
  public RectTransform LWFContainer;
  public SalemLWF.FitBehavior LWFFitBehavior;

  [Header("Image")]
  public Image ItemImage;

  [HideInInspector]
  public int id;

  public Button button
  {
    get
    {
      // Unity's overloaded bool test also fetches the component again when the cached one has been
      // destroyed.
      if (!button_)
      {
        button_ = GetComponent<Button>();
      }

      return button_;
    }

    set
    {
      button_ = value;
    }
  }

  private bool isExpanded_ = false;
  private const float ANIM_DURATION = 0.2f;
  private const float TRANSPARENT = 0f;
  private const float OPAQUE = 1f;

  private GameObject lwf_;
  private string fileName_ = string.Empty;
  protected Button button_;
  private LWFLoader loader_;

  private IEnumerator Start()
  {
    yield return new WaitForServiceInitialization();

    SetLabel(type.GuiTag());
  }

  private void OnEnable()
  {
    // Passing the expanded state as isRefresh makes an expanded button come back opaque (and
    // playing, for LWF) and a collapsed one come back transparent.
    SetButton(isExpanded_);
  }

  private void OnDisable()
  {
    StopAllCoroutines();

    // The LWF object is destroyed on disable and rebuilt by SetButton on the next enable.
    if (lwf_ != null)
    {
      Destroy(lwf_);
    }
  }

  private void Update()
  {
  }

  public void Refresh(bool isRefresh = true)
  {
    SetButton(isRefresh);
  }

  private void SetButton(bool isRefresh = false)
  {
    // Both preview containers start hidden and the matching case re-activates the one it uses, so
    // when LobbyIcon or Pet data is missing neither preview shows.
    LWFContainer.gameObject.SetActive(false);
    ItemImage.gameObject.SetActive(false);

    switch (type)
    {
      case Customization.CustomizationType.Background:
        id = GlobalServiceLocator.UserService.Selections.background;
        fileName_ = GlobalServiceLocator.CustomizationService.GetBackgroundData(id).TileFile;
        SetImage(fileName_, isRefresh);
        break;
      case Customization.CustomizationType.Character:
        id = GlobalServiceLocator.UserService.Selections.character;
        fileName_ = GlobalServiceLocator.CustomizationService.GetCharacterData(id).TileFile;
        SetLwf(fileName_, isRefresh);
        break;
      case Customization.CustomizationType.DeathAnimation:
        id = GlobalServiceLocator.UserService.Selections.deathAnimation;
        int character = GlobalServiceLocator.UserService.Selections.character;
        // The death animation tile also depends on the selected character, which is why the list
        // controller refreshes this button after a character change.
        fileName_ = GlobalServiceLocator.CustomizationService.GetDeathAnimationData(id, character).TileFile;
        SetLwf(fileName_, isRefresh);
        break;
      case Customization.CustomizationType.House:
        int idCust = GlobalServiceLocator.UserService.Selections.house;
        fileName_ = GlobalServiceLocator.CustomizationService.GetHouseData(idCust).TileFile;
        SetImage(fileName_, isRefresh);
        break;
      case Customization.CustomizationType.LobbyIcon:
        id = GlobalServiceLocator.UserService.Selections.lobbyIcon;
        CustomizationLobbyIconData iconData = GlobalServiceLocator.CustomizationService.GetLobbyIconData(id);
        if (iconData != null)
        {
          fileName_ = iconData.TileFile;
          SetImage(fileName_, isRefresh);
        }

        break;
      case Customization.CustomizationType.Pet:
        id = GlobalServiceLocator.UserService.Selections.pet;
        CustomizationPetData data = GlobalServiceLocator.CustomizationService.GetPetData(id);
        if (data != null)
        {
          fileName_ = data.TileFile;
          SetLwf(fileName_, isRefresh);
        }

        break;
      default:
        Debug.LogWarningFormat("Unrecognized type in CustomizationListButton.Start: {0}", type);
        break;
    }

    // An expanded button keeps its label hidden after a rebuild.
    if (isExpanded_)
    {
      label.canvasRenderer.SetAlpha(0f);
    }
  }

  private void SetLabel(string entry)
  {
    string labelText = GlobalServiceLocator.LocalizationService.GetLocalizedString(entry);
    label.SetText(labelText);
  }

  private void SetImage(string file, bool isRefresh = false)
  {
    ItemImage.gameObject.SetActive(true);
    ItemImage.type = Image.Type.Simple;
    ItemImage.preserveAspect = true;

    // The sprite and its alpha are applied only when the CreateSprite promise resolves; alpha is
    // opaque on refresh and transparent otherwise.
    CreateSprite(file).Then(sprite => {
      ItemImage.sprite = sprite;

      Color newColor = ItemImage.color;
      if (!isRefresh)
        newColor.a = TRANSPARENT;
      else
        newColor.a = OPAQUE;
      ItemImage.color = newColor;
    });
  }

  private void SetLwf(string file, bool isRefresh = false)
  {
    LWFContainer.gameObject.SetActive(true);

    // Only one LWF child exists at a time, so the previous one is destroyed before a new one is
    // created.
    if (lwf_ != null)
    {
      Destroy(lwf_);
    }

    lwf_ = new GameObject("LWF", typeof(RectTransform));
    // Passing false for worldPositionStays lets the new object take its layout from LWFContainer
    // instead of keeping its world placement.
    lwf_.GetComponent<RectTransform>().SetParent(LWFContainer, false);
    loader_ = lwf_.AddComponent<LWFLoader>();
    loader_.Load(file, LWFObject.RendererType.Canvas, true, false, false);
    if (!isRefresh)
      loader_.LWF.SetAlpha(TRANSPARENT);
    else
      loader_.LWF.SetAlpha(OPAQUE);
    loader_.LWF.FitToTransformBehavior = LWFFitBehavior;
    loader_.LWF.FitToTransform = LWFContainer;

    // Only an expanded button on refresh plays; every other path leaves the animation stopped.
    if (!isRefresh)
      loader_.LWF.Stop();
    else
    {
      if (isExpanded_)
        loader_.LWF.Play(0, -1, 0, true);
      else
        loader_.LWF.Stop();
    }
  }
  
  /// <summary>
  /// Start the grow animation.
  /// </summary>
  public void Expand()
  {
    Animate(true);
  }

  /// <summary>
  /// Start the shrink animation.
  /// </summary>
  public void Shrink()
  {
    Animate(false);
  }

  /// <summary>
  /// Start the grow or shrink animation.
  /// </summary>
  private void Animate(bool expand)
  {
    bool isImage = IsImage();

    if (expand)
    {
      FadeOutLabel();
      if (isImage)
        StartCoroutine(FadeImageTo(true, ANIM_DURATION));
      else
        StartCoroutine(FadeLwfTo(true, ANIM_DURATION));
      // The frame toggles immediately, while the preview fade takes ANIM_DURATION.
      goldenFrame.SetActive(true);
    }
    else
    {
      FadeInLabel();
      if (isImage)
        StartCoroutine(FadeImageTo(false, ANIM_DURATION));
      else
        StartCoroutine(FadeLwfTo(false, ANIM_DURATION));
      goldenFrame.SetActive(false);
    }
  }

  public void SetButtonSizeFast(bool expand)
  {
    bool isImage = IsImage();

    if (expand)
    {
      if (isImage)
      {
        ItemImage.color = new Color(1, 1, 1, 1);
      }
      else
      {
        // The LWF branch uses loader_, so it relies on SetLwf having already run for this button.
        loader_.LWF.SetAlpha(1);
        loader_.LWF.Play(0, -1, 0, true);
      }
      label.CrossFadeAlpha(TRANSPARENT, 0, true);
    }
    else
    {
      if (isImage)
      {
        ItemImage.color = new Color(1, 1, 1, TRANSPARENT);
      }
      else
      {
        loader_.LWF.SetAlpha(TRANSPARENT);
        loader_.LWF.Stop();
      }
      label.CrossFadeAlpha(OPAQUE, 0, true);
    }

    // Unlike the fade coroutines, this commits the state immediately.
    isExpanded_ = expand;
    goldenFrame.SetActive(expand);
  }

  public IEnumerator FadeImageTo(bool toVisible, float duration)
  {
    float totalTime = duration;
    float timeRemaining = duration;

    Color fromColor = toVisible ? new Color(1, 1, 1, TRANSPARENT) : new Color(1, 1, 1, OPAQUE);
    Color toColor = toVisible ? new Color(1, 1, 1, OPAQUE) : new Color(1, 1, 1, TRANSPARENT);

    while (timeRemaining > TRANSPARENT)
    {
      // The lerp factor is the elapsed fraction: with duration 0.2 and 0.05 seconds elapsed, a
      // factor of 0.25 gives alpha 0.25 on a fade-in. The first frame uses factor 0, which is the
      // start color.
      Color nextColor = Color.Lerp(fromColor, toColor, OPAQUE - (timeRemaining / totalTime));
      ItemImage.color = nextColor;
      yield return null;
      timeRemaining -= Time.deltaTime;
    }

    // The loop stops once the remaining time reaches zero or below, possibly short of the end, so
    // this assignment lands exactly on the target.
    ItemImage.color = toColor;
    isExpanded_ = toVisible;
  }

  public IEnumerator FadeLwfTo(bool toVisible, float duration)
  {
    float totalTime = duration;
    float timeRemaining = duration;

    Color fromColor = toVisible ? new Color(1, 1, 1, TRANSPARENT) : new Color(1, 1, 1, OPAQUE);
    Color toColor = toVisible ? new Color(1, 1, 1, OPAQUE) : new Color(1, 1, 1, TRANSPARENT);

    loader_.LWF.SetAlpha(fromColor.a);

    while (timeRemaining > TRANSPARENT)
    {
      Color nextColor = Color.Lerp(fromColor, toColor, OPAQUE - (timeRemaining / totalTime));
      loader_.LWF.SetAlpha(nextColor.a);
      yield return null;
      timeRemaining -= Time.deltaTime;
    }

    // After the fade, a visible LWF loops its animation and a hidden one is stopped.
    loader_.LWF.SetAlpha(toVisible ? OPAQUE : TRANSPARENT);

    isExpanded_ = toVisible;
    if (isExpanded_)
      loader_.LWF.Play(0, -1, 0, true);
    else
      loader_.LWF.Stop();
  }

  public void FadeOutLabel()
  {
    label.CrossFadeAlpha(TRANSPARENT, ANIM_DURATION, true);
  }

  public void FadeInLabel()
  {
    label.CrossFadeAlpha(OPAQUE, ANIM_DURATION, true);
  }

  /// <summary>
  /// This must agree with SetButton: these three types go through SetImage, while the Character,
  /// DeathAnimation and Pet cases go through SetLwf.
  /// </summary>
  private bool IsImage()
  {
    return type == Customization.CustomizationType.Background ||
           type == Customization.CustomizationType.House ||
           type == Customization.CustomizationType.LobbyIcon;
  }
}
