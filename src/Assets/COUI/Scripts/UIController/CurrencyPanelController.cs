/*
 * Keeps two on-screen point totals, town points and merit points, in step with the user service,
 * and plays a dazzle animation over a label whenever its total changes. Start waits for services,
 * subscribes to user-information changes and applies the current totals, and only then builds the
 * two dazzle containers, so that first catch-up updates labels without animating. OnEnable
 * refreshes the cached counts and labels directly, bypassing the animation path.
 * UpdateCurrencyDisplay is where a change event moves a cached count, plays the dazzle and
 * rewrites the label, and it does nothing when the new total equals the cached one.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Provides update methods for the coin display.
/// </summary>
public class CurrencyPanelController : UIController
{
  /// <summary>
  /// Both containers stay null until the end of Start, and PlayTopCoinDazzle skips the animation
  /// while they are null.
  /// </summary>
  private GameObject topDazzleMpLwfContainer;
  private GameObject topDazzleTpLwfContainer;

  public TextMeshProUGUI MeritPointLabel;
  public TextMeshProUGUI TownPointLabel;

  /// <summary>
  /// These hold the last totals shown and are compared against incoming totals, so an unchanged
  /// value neither relabels nor replays the dazzle.
  /// </summary>
  private int tpCount;
  private int mpCount;

  private const string TOP_DAZZLE_MOVIEPATH = "ui/home/UICoinDazzle";
  private const string TOP_DAZZLE_NAME = "UICoinDazzle";

  private System.Collections.IEnumerator Start()
  {
    yield return new WaitForServiceInitialization();

    GlobalServiceLocator.UserService.OnUserInformationChanged += HandleOnUserInformationChanged;
    // This runs before the dazzle containers exist, so a total that differs from the cached count
    // updates its label here while the null checks in PlayTopCoinDazzle skip the dazzle.
    HandleOnUserInformationChanged(GlobalServiceLocator.UserService.UserInfo);

    topDazzleMpLwfContainer = InitializePointsDazzleAnimation(MeritPointLabel);
    topDazzleTpLwfContainer = InitializePointsDazzleAnimation(TownPointLabel);
  }

  private void OnDestroy()
  {
    GlobalServiceLocator.UserService.OnUserInformationChanged -= HandleOnUserInformationChanged;
  }

  private void OnEnable()
  {
    if (GlobalServiceLocator.IsReady)
    {
      // Caching the totals directly means changes made while the panel was disabled are shown
      // without a dazzle, and a later event carrying the same totals is ignored. This whole step
      // is skipped while services are not ready, which leaves Start to apply the first totals.
      tpCount = GlobalServiceLocator.UserService.UserInfo.CurrencyTotal[CurrencyType.TownPoints];
      mpCount = GlobalServiceLocator.UserService.UserInfo.CurrencyTotal[CurrencyType.MeritPoints];

      SetCurrencyLabel(CurrencyType.TownPoints, tpCount);
      SetCurrencyLabel(CurrencyType.MeritPoints, mpCount);
    }
  }

  private void HandleOnUserInformationChanged(UserInformation info)
  {
    if (mpCount != info.CurrencyTotal[CurrencyType.MeritPoints])
    {
      UpdateCurrencyDisplay(CurrencyType.MeritPoints, info.CurrencyTotal[CurrencyType.MeritPoints]);
    }

    if (tpCount != info.CurrencyTotal[CurrencyType.TownPoints])
    {
      UpdateCurrencyDisplay(CurrencyType.TownPoints, info.CurrencyTotal[CurrencyType.TownPoints]);
    }
  }

  /// <summary>
  /// Update display of the specified currency type with the given total.
  /// </summary>
  public void UpdateCurrencyDisplay(CurrencyType currencyType, int currencyTotal)
  {
    switch (currencyType)
    {
      case CurrencyType.TownPoints:
        // Example: with a cached 100 and a new 120, this stores 120, plays the town dazzle and
        // shows "120"; a second call with 120 changes nothing.
        if (tpCount != currencyTotal)
        {
          tpCount = currencyTotal;
          PlayTopCoinDazzle(CurrencyType.TownPoints);
          SetCurrencyLabel(currencyType, currencyTotal);
        }
        break;
      case CurrencyType.MeritPoints:
        if (mpCount != currencyTotal)
        {
          mpCount = currencyTotal;
          PlayTopCoinDazzle(CurrencyType.MeritPoints);
          SetCurrencyLabel(currencyType, currencyTotal);
        }
        break;
      default:
        Debug.LogFormat("Unrecognized currency type: {0}", currencyType);
        break;
    }
  }

  private void SetCurrencyLabel(CurrencyType currencyType, int currencyTotal)
  {
    switch (currencyType)
    {
      case CurrencyType.TownPoints:
        TownPointLabel.text = currencyTotal.ToString();
        break;
      case CurrencyType.MeritPoints:
        MeritPointLabel.text = currencyTotal.ToString();
        break;
      default:
        Debug.LogFormat("Unrecognized currency type: {0}", currencyType);
        break;
    }
  }

  /// <summary>
  /// Play the top coin dazzle of the specified type.
  /// </summary>
  public void PlayTopCoinDazzle(CurrencyType currencyType)
  {
    switch (currencyType)
    {
      case CurrencyType.TownPoints:
        if (topDazzleTpLwfContainer != null)
        {
          PlayDazzle(topDazzleTpLwfContainer);
        }
        break;
      case CurrencyType.MeritPoints:
        if (topDazzleMpLwfContainer != null)
        {
          PlayDazzle(topDazzleMpLwfContainer);
        }
        break;
    }
  }

  private void PlayDazzle(GameObject lwfContainer)
  {
    if (lwfContainer != null)
    {
      // Play one-shot animation.
      SalemLWF salemLwf = lwfContainer.GetComponent<SalemLWF>();
      if (salemLwf != null)
      {
        Debug.LogFormat("Playing Point Dazzle animation: {0}", TOP_DAZZLE_NAME);
        // This turns the container back on, since InitializePointsDazzleAnimation hides it once
        // loading completes.
        if (!lwfContainer.activeSelf)
          lwfContainer.SetActive(true);
        if (salemLwf.lwf != null)
        {
          salemLwf.lwf.interceptByNotAllowOrDenyButtons = false;
          salemLwf.Play(0, -1, 0, false);
        }
      }
    }
  }

  /// <summary>
  /// Create the lwf container and preload animation.
  /// </summary>
  public GameObject InitializePointsDazzleAnimation(TextMeshProUGUI label)
  {
    Debug.Log("Preloading Point Dazzle animation");
    // The container is created against the label's RectTransform, and the animation is set to fill
    // that rect so the dazzle overlays the label.
    GameObject container = CreateCanvasSalemLWF(TOP_DAZZLE_MOVIEPATH, label.GetComponent<RectTransform>(), false, true);
    // The container stays active while loading; the loader's promise hides it again once the movie
    // is ready, and PlayDazzle turns it back on.
    container.SetActive(true);
    SalemLWF salemLwf = container.GetComponent<SalemLWF>();
    if (salemLwf != null)
    {
      salemLwf.FitToTransform = label.GetComponent<RectTransform>();
      salemLwf.FitToTransformBehavior = SalemLWF.FitBehavior.Fill;
      // The CanvasGroup stops the overlay from taking raycasts or interaction, so clicks still
      // reach whatever sits under the label.
      CanvasGroup canvasGroup = container.AddComponent<CanvasGroup>();
      canvasGroup.blocksRaycasts = false;
      canvasGroup.interactable = false;

      LWFLoader lwfLoader = container.GetComponent<LWFLoader>();
      lwfLoader.GetPromise().Then(() => { container.SetActive(false); });
    }
    // If the container has no SalemLWF, it is returned still active, with no fit, overlay settings
    // or hide step.
    return container;
  }

  private void Update()
  {

  }
}
