/*
 * Offers a restricted user a rewarded ad, a premium purchase or a combo purchase. ShowPopup picks
 * mobile or web texts and shop ids, sets the buy buttons from what the user owns, and starts
 * WaitForAd. WaitForAd polls the ad service for up to 5 seconds and stores a ready ad on the home
 * scene controller. Watching the ad tags it with a verification id, raises onShowAd and closes the
 * popup. The buy handlers request a store purchase and close.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.Monetization;
using UnityEngine.UI;


public class RestrictedWithAdsPopupController : UIController
{
    [Header( "Game Objects" )]
    public GameObject DialogPanel             = null;
    public GameObject MainLoadingCircle       = null;
    public GameObject AdButtonLoadingCircle   = null;


    [Header( "Ad Controls" )]
    public TextMeshProUGUI AdPanelHeaderLabel = null;
    public TextMeshProUGUI AdPanelBlurbLabel  = null;

    public Button AdSubmitButton             = null;
    public TextMeshProUGUI AdSubmitButtonText = null;

    // Store event that will get called when the user clicks on the watch ad button
    public Action onShowAd = () => {};


    [Header( "Premium Panel" )]
    public TextMeshProUGUI PremiumPanelHeaderLabel  = null;
    public Button PremiumBuyButton                  = null;
    public TextMeshProUGUI PremiumBuyButtonText     = null;
    public TextMeshProUGUI BlurbLabel               = null;
    public TextMeshProUGUI StackLabel               = null;

    private GameObject lwfObjectPremium;


    [Header( "Combo Panel" )]
    public TextMeshProUGUI ComboPanelHeaderLabel  = null;
    public Button ComboBuyButton                  = null;
    public TextMeshProUGUI ComboBuyButtonText     = null;

    private GameObject LwfObjectCombo;

    [Header( "Other" )]
    public Button CloseButton            = null;

    // used on judge needed flags and not just mobile
    private bool isMobile_;

    // Start is called before the first frame update
    public IEnumerator Start()
    {
        yield return new WaitForServiceInitialization();
    }


    /// <summary>
    /// Account-category shop ids; the premium and combo products each have a web id and a mobile
    /// id, chosen by isMobile_.
    /// </summary>
    private const int SHOP_WEB_PREMIUM_ID = 1;
    private const int SHOP_MOBILE_PREMIUM_ID = 5;
    private const int SHOP_WEB_COMBO_ID = 4;
    private const int SHOP_MOBILE_COMBO_ID = 6;

    /// <summary>
    /// Placement polled and fetched by WaitForAd.
    /// </summary>
    private string placementId;

    private BaseHomeSceneController m_controller;

    public void ShowPopup( BaseHomeSceneController controller = null, bool forceShowMobile = false )
    {
        m_controller               = controller;
        // forceShowMobile gives a non-mobile client the mobile texts, prices and products.
        isMobile_                  = forceShowMobile || GlobalServiceLocator.ApplicationService.IsMobilePlatform;

        this.gameObject.SetActive( true );

        placementId = ApplicationController.ApplicationContext.RewardedVideo;

        // Strings
        string headerText = isMobile_ ? l10n( "ITEM_99_5" ) : l10n( "ITEM_99_1" );
        PremiumPanelHeaderLabel.SetText( headerText );

        string comboHeaderText    = isMobile_ ? l10n( "ITEM_99_6" ) : l10n( "ITEM_99_4" );
        ComboPanelHeaderLabel.SetText( comboHeaderText );

        string blurbText          = isMobile_ ? l10n( "GUI_PAYPAL_PREMIUM_MOBILE_PREMIUM_LIST" ) : l10n( "GUI_PAYPAL_PREMIUM_WEB_PREMIUM_LIST" );
        BlurbLabel.SetText( blurbText );

        string stackLabelText     = isMobile_ ? l10n( "GUI_PREMIUM_UPGRADE_POPUP_MOBILE_STACKING" ) : l10n( "GUI_PREMIUM_UPGRADE_POPUP_WEB_STACKING" );
        StackLabel.SetText( stackLabelText );


        // Buttons
        bool userHasPremium = ( isMobile_ ) ? GlobalServiceLocator.UserService.IsMobilePremiumUser() : GlobalServiceLocator.UserService.IsWebPremiumUser();
        bool userHasCoven = GlobalServiceLocator.UserService.AccountFlags.OwnsCoven;

        // The ad button stays disabled, with a loading text, until WaitForAd finds an ad.
        AdSubmitButton.interactable = false;
        AdSubmitButtonText.SetText( l10n( "GUI_RESTRICTED_W_AD_LOADING_AD" ) );
        AdPanelBlurbLabel.SetText( l10n( "GUI_RESTRICTED_W_AD_BLURB" ) );
        MainLoadingCircle.SetActive(false);
        AdButtonLoadingCircle.SetActive(true);

        string buyButtonText = string.Empty;

        if ( userHasPremium )
        {
            buyButtonText = l10n( "GUI_PAYPAL_PREMIUM_BUY_BUTTON_OWNED" );
        }
        else
        {
            int shopId = ( isMobile_ ) ? SHOP_MOBILE_PREMIUM_ID : SHOP_WEB_PREMIUM_ID;
            // The price text is the USD value of this platform's premium product.
            string priceString = GlobalServiceLocator.ShopService.GetCommonData( Shop.CategoryType.Account, shopId ).USD.ToString();
            buyButtonText = l10n( "GUI_PAYPAL_PREMIUM_BUY_BUTTON" ).Replace("%price%", priceString);
        }


        PremiumBuyButtonText.SetText( buyButtonText );
        PremiumBuyButton.interactable = userHasPremium == false;

        buyButtonText = String.Empty;

        // The combo is buyable only when the user owns neither coven nor premium. The owned text
        // appears only when both are owned, so owning just one shows the price on a disabled
        // button.
        bool buyEnabled = !(userHasCoven || userHasPremium);

        if(userHasCoven && userHasPremium)
            buyButtonText = l10n( "GUI_PAYPAL_PREMIUM_BUY_BUTTON_OWNED" );
        else
        {
            int comboShopId = isMobile_ ? SHOP_MOBILE_COMBO_ID : SHOP_WEB_COMBO_ID;
            string comboPriceString = GlobalServiceLocator.ShopService.GetCommonData( Shop.CategoryType.Account, comboShopId ).USD.ToString();
            buyButtonText = l10n("GUI_PAYPAL_PREMIUM_BUY_BUTTON").Replace("%price%", comboPriceString);
        }

        ComboBuyButtonText.SetText(buyButtonText);
        ComboBuyButton.interactable = buyEnabled;

        StartCoroutine( WaitForAd() );
    }

    public void Close()
    {
        GameObject.Destroy(this.gameObject);
    }

    private void OnDestroy()
    {
        // Stops WaitForAd if the popup is destroyed while it is still polling.
        StopAllCoroutines();
    }


    public void HandleCloseButtonClick()
    {
        PlaySound("Sound/Common/ClickSound");
        Close();
    }

    /// <summary>
    /// Disables the button and shows the main loading circle first. The ad is shown only when the
    /// socket check passes; otherwise the popup stays in that state.
    /// </summary>
    public void HandleAdSubmitButtonClick()
    {
        PlaySound("Sound/Common/ClickSound");
        Debug.Log( "HandleAdSubmitButtonClick - submitting request for Ad." );
        AdSubmitButton.interactable = false;
        MainLoadingCircle.SetActive(true);

        if ( GlobalServiceLocator.NetworkService.VerifySocketConnection() )
        {
            ShowAd();
        }
    }

    public void HandleBuyPremiumClick()
    {
        PlaySound("Sound/Common/ClickSound");
        Debug.Log( "HandleBuyPremiumClick - submitting request to purchase Premium." );

        int shopId = ( isMobile_ ) ? SHOP_MOBILE_PREMIUM_ID : SHOP_WEB_PREMIUM_ID;
        string productId = GlobalServiceLocator.ShopService.GetCommonData( Shop.CategoryType.Account, shopId ).USDProductId;

        if ( GlobalServiceLocator.NetworkService.VerifySocketConnection() )
        {
            GlobalServiceLocator.ShopService.PurchaseStoreProduct( productId, 1 );
        }
        // Closes whether or not the purchase request was sent.
        Close();
    }

    public void HandleBuyBothClick()
    {
        PlaySound("Sound/Common/ClickSound");

        Debug.Log("HandleBuyBothClick - submitting request to purchase both.");

        int comboShopId = (isMobile_) ? SHOP_MOBILE_COMBO_ID : SHOP_WEB_COMBO_ID;
        string productId = GlobalServiceLocator.ShopService.GetCommonData(Shop.CategoryType.Account, comboShopId).USDProductId;

        if (GlobalServiceLocator.NetworkService.VerifySocketConnection())
        {
            GlobalServiceLocator.ShopService.PurchaseStoreProduct( productId, 1 );
        }
        Close();
    }

    private IEnumerator WaitForAd()
    {
        // When monetization is unsupported, the else branch shows the unsupported texts instead of
        // polling.
        if ( Monetization.isSupported )
        {
            // initialize a 5 second timer to wait for monetization ad ready flag to be raised
            int counter = 0;
            bool isReady = true;
            while ( !Monetization.IsReady( placementId ) )
            {
                // Up to 20 polls 0.25 seconds apart, 20 × 0.25 = 5 seconds; the 21st failed check
                // gives up.
                if ( ++counter > 20 ) // 5 seconds
                {
                    isReady = false;
                    break;
                }

                yield return new WaitForSeconds( 0.25f );
            }

            AdButtonLoadingCircle.SetActive(false);
            // A missing controller is treated like an unready ad, because the ad is stored on it.
            if ( isReady && m_controller != null )
            {
                // A null result from the cast means the placement has no showable ad.
                m_controller.ad = Monetization.GetPlacementContent( placementId ) as ShowAdPlacementContent;
                if ( m_controller.ad != null )
                {
                    AdSubmitButton.interactable = true;
                    AdSubmitButtonText.SetText( l10n( "GUI_RESTRICTED_W_AD_WATCH_AD" ) );
                    AdPanelBlurbLabel.SetText( l10n( "GUI_RESTRICTED_W_AD_BLURB" ) );
                }
                else
                {
                    // no ad found for given string ID, don't let player watch ad and ask them to try again
                    SetToNoAdsAvailable();
                }
            }
            else
            {
                // could not connect to ad asset server, don't let player watch ad and ask them to try again
                SetToNoAdsAvailable();
            }
        }
        else
        {
            // ads are not supported, don't let player watch ad and ask them to try again
            AdSubmitButton.interactable = false;
            AdSubmitButtonText.SetText( l10n( "GUI_RESTRICTED_W_AD_NO_AD" ) );
            AdPanelBlurbLabel.SetText( l10n( "GUI_RESTRICTED_W_AD_BLURB_ADS_UNSUPPORTED" ) );
            AdButtonLoadingCircle.SetActive( false );
        }
    }


    /// <summary>
    /// WaitForAd has already hidden the ad loading circle before this runs.
    /// </summary>
    private void SetToNoAdsAvailable()
    {
        AdSubmitButton.interactable = false;
        AdSubmitButtonText.SetText( l10n( "GUI_RESTRICTED_W_AD_NO_AD" ) );
        AdPanelBlurbLabel.SetText( l10n( "GUI_RESTRICTED_W_AD_BLURB_NO_AD" ) );
    }


    /// <summary>
    /// The ad button is enabled only after WaitForAd stores an ad on a non-null controller, so the
    /// controller exists when this runs.
    /// </summary>
    private void ShowAd()
    {
        if ( m_controller.ad != null )
        {
            string userId = GlobalServiceLocator.UserService.UserInfo.AccountId.ToString();
            string rewardId = "1"; // Free Merit
            string environment = ApplicationController.ApplicationContext.Profile.Environment;

            // The verification id joins the account id, the reward id and the environment with
            // underscores, so account 1234 gives 1234_1_ followed by the environment name.
            string ssvID = string.Format( "{0}_{1}_{2}", userId, rewardId, environment );
            m_controller.ad.gamerSid = ssvID;

            // onShowAd runs before Close, while the popup still exists.
            onShowAd();
            Close();
        }
        else
        {
            // The popup closes when a button in the error dialog is pressed.
            ShowDialog( l10n( "GUI_FLUMMERY" ), l10n( "GUI_RESTRICTED_W_AD_FAILED" ), DialogDetails.IconType.ERROR, DialogDetails.Preset.OK ).AutoClose().OnButtonActivated += ( button ) =>
            { 
                Close();
            };
        }
    }
}
