/*
 * Keeps two labels showing the user's town point and merit point totals. After service
 * initialization, Start subscribes to the user service's information-changed and currency-updated
 * events and pushes the current user info through the same handler once. OnEnable also rewrites
 * both labels straight from the current totals once the locator is ready. Both handlers compare
 * against the cached tpCount and mpCount and rewrite a label only when its total differs. Every
 * label write goes through SetCurrencyLabel.
 */
using System.Collections;
using TMPro;
using UnityEngine;

public class CustomizationProfileCurrencyPanelController : UIController
{
    public TextMeshProUGUI MeritPointLabel;
    public TextMeshProUGUI TownPointLabel;

    /// <summary>
    /// Last totals written to the labels. Both start at 0, so a real total of 0 arriving through a
    /// handler is not written to its label until it differs from the cache.
    /// </summary>
    private int tpCount;
    private int mpCount;

    private IEnumerator Start()
    {
        // Everything after this yield runs only once service initialization is reported complete.
        yield return new WaitForServiceInitialization();
        GlobalServiceLocator.UserService.OnUserInformationChanged += HandleOnUserInformationChanged;
        GlobalServiceLocator.UserService.OnCurrencyUpdated += HandleOnCurrencyUpdated;

        // Applies the current totals through the same change check that later events use.
        HandleOnUserInformationChanged(GlobalServiceLocator.UserService.UserInfo);
    }

    private void OnDestroy()
    {
        // Removes both handlers so the service stops calling into a destroyed panel.
        GlobalServiceLocator.UserService.OnUserInformationChanged -= HandleOnUserInformationChanged;
        GlobalServiceLocator.UserService.OnCurrencyUpdated -= HandleOnCurrencyUpdated;
    }

    private void OnEnable()
    {
        // Before initialization the labels are left to Start. After it, every re-enable resets the
        // caches and rewrites both labels whether or not the totals changed.
        if (GlobalServiceLocator.IsReady)
        {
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
            mpCount = info.CurrencyTotal[CurrencyType.MeritPoints];
            SetCurrencyLabel(CurrencyType.MeritPoints, mpCount);
        }

        if (tpCount != info.CurrencyTotal[CurrencyType.TownPoints])
        {
            tpCount = info.CurrencyTotal[CurrencyType.TownPoints];
            SetCurrencyLabel(CurrencyType.TownPoints, tpCount);
        }
    }

    private void HandleOnCurrencyUpdated(CurrencyType currencyType, int currencyTotal)
    {
        // Each event carries one currency. For example, (TownPoints, 120) with tpCount at 100 sets
        // tpCount to 120 and rewrites TownPointLabel, and a second identical event changes
        // nothing.
        switch (currencyType)
        {
            case CurrencyType.TownPoints:
                if (tpCount != currencyTotal)
                {
                    tpCount = currencyTotal;
                    SetCurrencyLabel(currencyType, currencyTotal);
                }
                break;
            case CurrencyType.MeritPoints:
                if (mpCount != currencyTotal)
                {
                    mpCount = currencyTotal;
                    SetCurrencyLabel(currencyType, currencyTotal);
                }
                break;
            default:
                Debug.LogFormat("Unrecognized currency type: {0}", currencyType);
                break;
        }
    }

    /// <summary>
    /// Maps a currency to its label. Any other currency is only logged and no label changes.
    /// </summary>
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

    private void Update()
    {
    }
}
