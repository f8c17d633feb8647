/*
 * Shows a store popup with three offers: a premium upgrade, a coven add-on and a combo of both.
 * Headers, prices and shop products are chosen for mobile or web. ShowPopup sets the platform flag
 * that LoadLWF and the buy handlers rely on, fills in the text, loads an animated preview into two
 * containers and pops the dialog panel in. Button states follow ownership: premium is buyable when
 * not owned, coven only when premium is owned and coven is not, and the combo only when neither is
 * owned. Each buy handler requests a purchase when the socket connection is verified, then
 * destroys the popup.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PremiumPopupController : UIController
{
    [Header("Dialog Panel")]
    public GameObject DialogPanel;

    [Header("Premium Panel")]
    public TextMeshProUGUI PremiumPanelHeaderLabel;
    public UnityEngine.UI.Button PremiumBuyButton;
    public TextMeshProUGUI PremiumBuyButtonText;
    public TextMeshProUGUI BlurbLabel;
    public TextMeshProUGUI StackLabel;
    private GameObject lwfObjectPremium;

    [Header("Coven Panel")]
    public UnityEngine.UI.Button CovenBuyButton;
    public TextMeshProUGUI CovenBuyButtonText;

    [Header("Both Panel")]
    public TextMeshProUGUI ComboPanelHeaderLabel;
    public UnityEngine.UI.Button ComboBuyButton;
    public TextMeshProUGUI ComboBuyButtonText;
    private GameObject LwfObjectCombo;

    [Header("LWF")]
    public RectTransform LWFContainerPremium;
    public RectTransform LWFContainerCombo;

    [Header("Other")]
    public UnityEngine.UI.Button CloseButton;

    /// <summary>
    /// Set by ShowPopup and read by LoadLWF and the premium and combo buy handlers, so ShowPopup
    /// must run before they do.
    /// </summary>
    private bool isMobile_;

    /// <summary>
    /// Shop ids for the Account category passed to GetCommonData; premium and combo have separate
    /// mobile and web ids, while the coven id is shared.
    /// </summary>
    private const int SHOP_WEB_PREMIUM_ID = 1;
    private const int SHOP_MOBILE_PREMIUM_ID = 5;
    private const int SHOP_COVEN_ID = 2;
    private const int SHOP_WEB_COMBO_ID = 4;
    private const int SHOP_MOBILE_COMBO_ID = 6;
    /// <summary>
    /// Pet data ids whose level 30 variant supplies the animation name for the previews.
    /// </summary>
    private const int WEB_ASSET_ID = 48;
    private const int MOBILE_ASSET_ID = 57;

    public IEnumerator Start()
    {
        yield return new WaitForServiceInitialization();

        // After services are ready, reverification is forced when the application context has a
        // custom controller for it.
        if (ApplicationController.ApplicationContext.CustomIRVController != null)
        {
            ApplicationController.ApplicationContext.CustomIRVController.forceReverification();
        }
    }

    private void OnEnable()
    {

    }

    private void OnDisable()
    {
    }

    public void ShowPopup(bool forceShowMobile = false)
    {
        // Callers can force the mobile texts, products and preview even on other platforms.
        isMobile_ = forceShowMobile || GlobalServiceLocator.ApplicationService.IsMobilePlatform;

        gameObject.SetActive(true);

        // Premium 
        var premiumItem = isMobile_ ? l10n("ITEM_99_5") : l10n("ITEM_99_1");
        PremiumPanelHeaderLabel.SetText(premiumItem);

        var comboHeader = isMobile_ ? l10n("ITEM_99_6") : l10n("ITEM_99_4");
        ComboPanelHeaderLabel.SetText(comboHeader);

        // Populate the description and stacking info lines
        string blurbMsg = isMobile_ ? l10n("GUI_PAYPAL_PREMIUM_MOBILE_PREMIUM_LIST") : l10n("GUI_PAYPAL_PREMIUM_WEB_PREMIUM_LIST");
        BlurbLabel.SetText(blurbMsg);

        string stackMsg = isMobile_ ? l10n("GUI_PREMIUM_UPGRADE_POPUP_MOBILE_STACKING") : l10n("GUI_PREMIUM_UPGRADE_POPUP_WEB_STACKING"); ;
        StackLabel.SetText(stackMsg);

        // LWF Assets 
        lwfObjectPremium = LoadLWF(lwfObjectPremium, LWFContainerPremium);
        LwfObjectCombo = LoadLWF(LwfObjectCombo, LWFContainerCombo);

        // Button text
        bool showPremium = isMobile_ ? GlobalServiceLocator.UserService.IsMobilePremiumUser() : GlobalServiceLocator.UserService.IsWebPremiumUser();
        bool showCoven = GlobalServiceLocator.UserService.AccountFlags.OwnsCoven;

        // Premium 
        string premiumText = string.Empty;
        if (showPremium)
        {
            premiumText = l10n("GUI_PAYPAL_PREMIUM_BUY_BUTTON_OWNED");
        }
        else
        {
            int premiumShopId = isMobile_ ? SHOP_MOBILE_PREMIUM_ID : SHOP_WEB_PREMIUM_ID;
            string premiumCost = GlobalServiceLocator.ShopService.GetCommonData(Shop.CategoryType.Account, premiumShopId).USD.ToString();
            premiumText = l10n("GUI_PAYPAL_PREMIUM_BUY_BUTTON").Replace("%price%", premiumCost);
        }
        PremiumBuyButtonText.SetText(premiumText);
        PremiumBuyButton.interactable = !showPremium;

        // Coven
        string covenText = string.Empty;
        // Without premium the coven button shows the locked text and stays disabled, even though
        // coven is not owned.
        bool covenInteractable = !showCoven && showPremium;
        if (showCoven)
        {
            covenText = l10n("GUI_PAYPAL_PREMIUM_BUY_BUTTON_OWNED");
        }
        else if (showPremium)
        {
            string covenCost = GlobalServiceLocator.ShopService.GetCommonData(Shop.CategoryType.Account, SHOP_COVEN_ID).USD.ToString();
            covenText = l10n("GUI_PAYPAL_PREMIUM_BUY_BUTTON").Replace("%price%", covenCost);
        }
        else
        {
            covenText = l10n("GUI_PAYPAL_PREMIUM_BUY_BUTTON_LOCKED");
        }
        CovenBuyButtonText.SetText(covenText);
        CovenBuyButton.interactable = covenInteractable;

        // Combo 
        string comboText = string.Empty;
        // With exactly one of the two owned, the combo button still shows its price but is
        // disabled.
        bool comboInteractable = !showCoven && !showPremium;
        if (showCoven && showPremium)
        {
            comboText = l10n("GUI_PAYPAL_PREMIUM_BUY_BUTTON_OWNED");
        }
        else
        {
            int comboShopId = isMobile_ ? SHOP_MOBILE_COMBO_ID : SHOP_WEB_COMBO_ID;
            string comboCost = GlobalServiceLocator.ShopService.GetCommonData(Shop.CategoryType.Account, comboShopId).USD.ToString();
            comboText = l10n("GUI_PAYPAL_PREMIUM_BUY_BUTTON").Replace("%price%", comboCost);
        }
        ComboBuyButtonText.SetText(comboText);
        ComboBuyButton.interactable = comboInteractable;

        // Pops the panel in with the default 0.2 second tween and no delay at the end.
        StartCoroutine(PopInPrefab(DialogPanel.transform));
    }

    /// <summary>
    /// Loads the platform's level 30 pet data, destroys the previous preview and creates its
    /// TopRightIdle animation fitted to the container. It returns null when there is no pet data,
    /// leaving any earlier object in place, or when the animation name is empty, in which case the
    /// earlier object has already been destroyed.
    /// </summary>
    private GameObject LoadLWF(GameObject lwfObject, RectTransform container)
    {
        int assetId = isMobile_ ? MOBILE_ASSET_ID : WEB_ASSET_ID;

        PetData premiumLivestockData = GlobalServiceLocator.PetService.GetPetData(assetId, PetVariant.LEVEL_30);

        if (premiumLivestockData != null)
        {
            string premiumLwf = premiumLivestockData.LWFName;
            if (lwfObject != null)
                Destroy(lwfObject);

            if (!string.IsNullOrEmpty(premiumLwf))
            {
                lwfObject = CreateCanvasSalemLWF(premiumLwf + "/TopRightIdle", container);

                SalemLWF lwf = lwfObject.GetComponent<SalemLWF>();
                if (lwf != null)
                {
                    lwf.FitToTransform = container;
                    lwf.FitToTransformBehavior = SalemLWF.FitBehavior.Fit;

                    // The preview is mirrored about the vertical axis and shown only after its
                    // loader's promise resolves; without a SalemLWF component this step is
                    // skipped.
                    lwfObject.GetComponent<LWFLoader>().GetPromise().Then(() =>
                    {
                        lwfObject.transform.rotation = Quaternion.Euler(0, 180f, 0);
                        lwfObject.SetActive(true);
                    });
                }
                return lwfObject;
            }
        }

        return null;
    }


    public void HandleCloseButtonClick()
    {
        PlaySound("Sound/Common/ClickSound");

        Close();
    }

    public void Close()
    {
        Destroy(gameObject);
    }

    public void HandleBuyPremiumClick()
    {
        PlaySound("Sound/Common/ClickSound");

        // Request a premium purchase
        int shopId = isMobile_ ? SHOP_MOBILE_PREMIUM_ID : SHOP_WEB_PREMIUM_ID;
        string productId = GlobalServiceLocator.ShopService.GetCommonData(Shop.CategoryType.Account, shopId).USDProductId;

        if (GlobalServiceLocator.NetworkService.VerifySocketConnection())
        {
            GlobalServiceLocator.ShopService.PurchaseStoreProduct(productId, 1);
        }

        // The popup is destroyed even when the connection check fails and no purchase is sent.
        Destroy(gameObject);
    }

    public void HandleBuyCovenClick()
    {
        PlaySound("Sound/Common/ClickSound");
        // On Steam the coven is offered through the Steam store page for downloadable content
        // instead of the shop service; the popup is destroyed in both cases.
        if (ApplicationController.ApplicationContext.IsSteamPlatform())
        {
            if (GlobalServiceLocator.IsReady && GlobalServiceLocator.SteamService.IsSupported && GlobalServiceLocator.SteamService.IsInitialized)
            {
                GlobalServiceLocator.SteamService.ShowSteamDLCStoreAppPage();
            }
            else
            {
                Debug.LogWarning("SteamService is not available.");
            }
        }
        else
        {
            // Request a premium purchase
            int shopId = SHOP_COVEN_ID;
            string productId = GlobalServiceLocator.ShopService.GetCommonData(Shop.CategoryType.Account, shopId).USDProductId;

            if (GlobalServiceLocator.NetworkService.VerifySocketConnection())
            {
                GlobalServiceLocator.ShopService.PurchaseStoreProduct(productId, 1);
            }
        }

        Destroy(gameObject);
    }

    public void HandleBuyBothClick()
    {
        PlaySound("Sound/Common/ClickSound");

        // Request a combo purchase
        int shopId = isMobile_ ? SHOP_MOBILE_COMBO_ID : SHOP_WEB_COMBO_ID;
        string productId = GlobalServiceLocator.ShopService.GetCommonData(Shop.CategoryType.Account, shopId).USDProductId;

        if (GlobalServiceLocator.NetworkService.VerifySocketConnection())
        {
            GlobalServiceLocator.ShopService.PurchaseStoreProduct(productId, 1);
        }

        Destroy(gameObject);
    }

    /// <summary>
    /// Adds a fresh CauldronBalloonPopController to the panel, activates the panel, optionally
    /// plays a sound, and waits for the tween to finish before any end delay; a null panel ends the
    /// coroutine at once.
    /// </summary>
    public IEnumerator PopInPrefab(Transform panel, float lerpTime= 0.2f, float delayTimeAtEnd=float.NaN, string sound = "")
    {
        if (panel != null)
        {
            // To pop in prefab we need to add the script
            CauldronBalloonPopController popController;
            if (panel.gameObject.GetComponent<CauldronBalloonPopController>() == null)
            {
                popController = panel.gameObject.AddComponent<CauldronBalloonPopController>();
            }
            else
            {
                // An existing controller is replaced instead of reused, so each pop starts from a
                // new component.
                Destroy(panel.gameObject.GetComponent<CauldronBalloonPopController>());
                popController = panel.gameObject.AddComponent<CauldronBalloonPopController>();
            }

            // Ensure Panel is on 
            panel.gameObject.SetActive(true);

            if (sound.Length > 0)
            {
                Debug.LogFormat("Playing sound {0}", sound);
                PlaySound(sound);
            }

            // Tween it in 
            yield return popController.StartCoroutine(popController.TweenIn(panel.name,lerpTime));

            // Delay  
            // Note that `float.IsNaN(delayTimeAtEnd)` will enable the function to have default vaule
            // when we don't want popping up panel to stay on until next request
            // otherwise, use this parameter to set a required delay 
            if (!float.IsNaN(delayTimeAtEnd))
            {
                yield return StartCoroutine(popController.TweenDelay(delayTimeAtEnd));
            }
        }
    }
}
