/*
 * Shows a dialog for upgrading the account. It has panels for trial state, a referral-code entry
 * and two purchase options: premium alone or a combo. ShowPopup chooses mobile or web shop items
 * and text keys, then reads ownership and trial status from the user service to decide which
 * panels show and which buy buttons are enabled. It finishes by popping the dialog panel in with a
 * tween. A referral code is sent to the server once it is 20 characters long, and either buy
 * button asks the shop service for the matching product and then destroys the popup.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;

public class RestrictedPopupController : UIController {

    /* STATIC */
    private const int SHOP_WEB_PREMIUM_ID  = 1;
    /// <summary>
    /// Account-category shop ids. Premium and combo each have a web and a mobile entry, chosen by
    /// isMobile_ in ShowPopup and in the buy handlers.
    /// </summary>
    private const int SHOP_MOBILE_PREMIUM_ID  = 5;
    private const int SHOP_WEB_COMBO_ID  = 4;
    private const int SHOP_MOBILE_COMBO_ID  = 6;

    /* INSTANCE VARIABLES */

    [Header("Dialog Panel")]
    public GameObject DialogPanel;

    [Header("Referral Panels")]
    public GameObject TrialUserPanel;
    public GameObject ExpiredTrialUserPanel;
    public GameObject NonTrialUserPanel;
    public GameObject NonApplePanel;
    public GameObject ApplePanel;

    [Header("Referral Controls")]
    public TextMeshProUGUI ReferralCodeInputPanelHeaderLabel;
    public TextMeshProUGUI ReferralCodeInputPanelTextLabel;
    public UnityEngine.UI.Button ReferralCodeSubmitButton;
    public TextMeshProUGUI ReferralCodeSubmitButtonText;
    public TMP_InputField ReferralCodeInputField;

    [Header("Premium Panel")]
    public TextMeshProUGUI PremiumPanelHeaderLabel;
    public UnityEngine.UI.Button PremiumBuyButton;
    public TextMeshProUGUI PremiumBuyButtonText;

	public TextMeshProUGUI BlurbLabel;
	public TextMeshProUGUI StackLabel;
	private GameObject lwfObjectPremium;
	
    
    [Header("Combo Panel")]
    public TextMeshProUGUI ComboPanelHeaderLabel;
    public UnityEngine.UI.Button ComboBuyButton;
    public TextMeshProUGUI ComboBuyButtonText;
    private GameObject LwfObjectCombo;
    
    [Header("Other")]
    public UnityEngine.UI.Button CloseButton;

    /// <summary>
    /// Set by ShowPopup and reused by both buy handlers, so they buy the same platform's product
    /// whose price was shown.
    /// </summary>
    private bool isMobile_;
	/// <summary>
	/// Sent as 1 or 0 after the referral code; see HandleTrialInputCodeButtonClick.
	/// </summary>
	public bool overrideExistingRAF = false;
	/// <summary>
	/// Worked out in ShowPopup only for users the user service does not report as premium. Premium
	/// users count as NotTrialUser.
	/// </summary>
	private enum UserTrialState{
		NotTrialUser,
		IsCurrentTrialUser,
		IsExpiredTrialUser
	}
	
    public IEnumerator Start()
    {
        yield return new WaitForServiceInitialization();
    }

    private void OnEnable()
    {
        
    }

    private void OnDisable()
    {   

    }

    public void ShowPopup(bool forceShowMobile = false)
    {   
        // forceShowMobile lets the caller show mobile items and prices on any platform.
        isMobile_ = forceShowMobile || GlobalServiceLocator.ApplicationService.IsMobilePlatform;
        gameObject.SetActive(true);

        // data setup
		ReferralCodeInputField.interactable = true;
		// Submit stays disabled until OnInputFieldValueChanged sees a 20-character code.
		ReferralCodeSubmitButton.interactable = false;
		ReferralCodeSubmitButton.onClick.AddListener(() => HandleTrialInputCodeButtonClick());

        string premiumHeaderStr = isMobile_ ? l10n("ITEM_99_5") : l10n("ITEM_99_1");
        PremiumPanelHeaderLabel.SetText(premiumHeaderStr);

        string comboHeaderStr = isMobile_ ? l10n("ITEM_99_6") : l10n("ITEM_99_4");
        ComboPanelHeaderLabel.SetText(comboHeaderStr);

		string blurb = isMobile_ ? l10n("GUI_PAYPAL_PREMIUM_MOBILE_PREMIUM_LIST") :  l10n("GUI_PAYPAL_PREMIUM_WEB_PREMIUM_LIST");
		BlurbLabel.SetText(blurb);
		
		string stackKey = isMobile_ ? l10n("GUI_PREMIUM_UPGRADE_POPUP_MOBILE_STACKING") :  l10n("GUI_PREMIUM_UPGRADE_POPUP_WEB_STACKING");
		StackLabel.SetText(stackKey);

		// See if user owns premium or the Coven (which gives them premium).
		bool userOwnsPremium = isMobile_ ? GlobalServiceLocator.UserService.IsMobilePremiumUser() : GlobalServiceLocator.UserService.IsWebPremiumUser();
		bool userOwnsCoven = GlobalServiceLocator.UserService.AccountFlags.OwnsCoven;

		// See if user is a trial user or not. Because this dialog is shown to both
		//  trial and non-trial users, we need to tweak the display.
		UserTrialState currentTrialState = UserTrialState.NotTrialUser;
		// Trial state is checked only for users who are not premium, and a current trial takes
		// precedence over an expired one.
		if(!GlobalServiceLocator.UserService.IsPremiumUser())
		{
			bool isTrialUser = GlobalServiceLocator.UserService.IsTrialUser();
			bool wasTrialUser = GlobalServiceLocator.UserService.WasTrialUser();
			if(isTrialUser)
				currentTrialState = UserTrialState.IsCurrentTrialUser;
			else if (wasTrialUser)
				currentTrialState = UserTrialState.IsExpiredTrialUser;
		}
		
		// Exactly one of the three trial panels is active.
		TrialUserPanel.SetActive(currentTrialState == UserTrialState.IsCurrentTrialUser);
		ExpiredTrialUserPanel.SetActive(currentTrialState == UserTrialState.IsExpiredTrialUser);
		NonTrialUserPanel.SetActive(currentTrialState == UserTrialState.NotTrialUser);
		
		if(currentTrialState == UserTrialState.NotTrialUser)
		{
			bool isApplePlatform = false;
			
			NonApplePanel.SetActive(!isApplePlatform);
			ApplePanel.SetActive(isApplePlatform);
		}
		
        string textToSet = string.Empty;
		// If premium is owned, the button shows the owned label and is disabled. Otherwise the
		// button text gets the Account item's USD price in place of %price%.
		if(userOwnsPremium)
        {
            textToSet = l10n("GUI_PAYPAL_PREMIUM_BUY_BUTTON_OWNED");
        } 
        else
        {
            int id = isMobile_ ? SHOP_MOBILE_PREMIUM_ID  : SHOP_WEB_PREMIUM_ID ;
            string item =  GlobalServiceLocator.ShopService.GetCommonData(Shop.CategoryType.Account, id).USD.ToString();
            textToSet = l10n("GUI_PAYPAL_PREMIUM_BUY_BUTTON").Replace("%price%", item);
        }

        PremiumBuyButtonText.SetText(textToSet);
        
        PremiumBuyButton.interactable = !userOwnsPremium;

        // combo
        // developer.apple.com/in-app-purchase/Checklist_Buybutton.pdf
        // Bars for available combos shouldn't change color, text, or action when tapped by the player.
		string comboBuyKey = "";
		// The combo can be bought only when the user owns neither Coven nor premium. The owned
		// label appears only when both are owned, so owning just one shows the price on a disabled
		// button.
		bool isComboEnabled = !userOwnsCoven && !userOwnsPremium;
		
        if(userOwnsCoven && userOwnsPremium)
        {
            comboBuyKey = l10n("GUI_PAYPAL_PREMIUM_BUY_BUTTON_OWNED");
        }
        else
        {
            int id = isMobile_ ? SHOP_MOBILE_COMBO_ID  : SHOP_WEB_COMBO_ID;
            string item =  GlobalServiceLocator.ShopService.GetCommonData(Shop.CategoryType.Account, id).USD.ToString();
            comboBuyKey = l10n("GUI_PAYPAL_PREMIUM_BUY_BUTTON").Replace("%price%", item);
        }
        
        ComboBuyButtonText.SetText(comboBuyKey);
        ComboBuyButton.interactable = isComboEnabled;

        // The dialog pops in through PopInPrefab with the default tween time and no delay at the
        // end.
        StartCoroutine(PopInPrefab(DialogPanel.transform));
    }

    public void Close()
    {
        Destroy(gameObject);
    }

    public void HandleCloseButtonClick()
    {
        PlaySound("Sound/Common/ClickSound");
        Close();
    }

    public void HandleTrialInputCodeButtonClick()
    {
        Debug.Log("HandleTrialInputCodeButtonClick: " + ReferralCodeInputField.text);
		if (GlobalServiceLocator.NetworkService.VerifySocketConnection())
		{
			// The message body is the code, a comma, then 1 or 0 from overrideExistingRAF; for
			// example, the code followed by ,0 when not overriding. Nothing is sent unless the
			// socket check passes, and the popup stays open.
			GlobalServiceLocator.NetworkService.SendMessage(new Client.Home.SendReferralCodeMessage(ReferralCodeInputField.text + "," + Convert.ToInt32(overrideExistingRAF))); 
		}
    }

    public void HandleBuyPremiumClick()
    {
        PlaySound("Sound/Common/ClickSound");

        int id = isMobile_ ? SHOP_MOBILE_PREMIUM_ID  : SHOP_WEB_PREMIUM_ID;
        // Fetches the store product id of the platform's premium item. As in HandleBuyBothClick,
        // the purchase starts only after the socket check, but the popup closes regardless.
        string storeId = GlobalServiceLocator.ShopService.GetCommonData(Shop.CategoryType.Account, id).USDProductId;

        if (GlobalServiceLocator.NetworkService.VerifySocketConnection())
        {
            GlobalServiceLocator.ShopService.PurchaseStoreProduct(storeId, 1);
        }
        
        Destroy(gameObject);
    }

    public void HandleBuyBothClick()
    {
        PlaySound("Sound/Common/ClickSound");
        
        int id = isMobile_ ? SHOP_MOBILE_COMBO_ID  : SHOP_WEB_COMBO_ID;
        string storeId = GlobalServiceLocator.ShopService.GetCommonData(Shop.CategoryType.Account, id).USDProductId;
        if (GlobalServiceLocator.NetworkService.VerifySocketConnection())
        {
            GlobalServiceLocator.ShopService.PurchaseStoreProduct(storeId, 1);
        }
        
        Destroy(gameObject);
    }
    
    public void OnInputFieldValueChanged(string value)
    {
        // Reads the field's current text rather than the value argument. Exactly 20 characters
        // enables submit, and any other length disables it.
        if (ReferralCodeInputField.text.Length == 20)
        {
            ReferralCodeSubmitButton.interactable = true;
            Debug.Log (ReferralCodeInputField.text);
        }
        else
        {
            ReferralCodeSubmitButton.interactable = false;
        }
    }
    
    /// <summary>
    /// Replaces any CauldronBalloonPopController already on the panel with a new one, activates the
    /// panel and plays the sound if one is named. It then waits for TweenIn to finish. A NaN
    /// delayTimeAtEnd, which is the default, skips the final TweenDelay.
    /// </summary>
    public System.Collections.IEnumerator PopInPrefab(Transform panel, float lerpTime = 0.2f, float delayTimeAtEnd = float.NaN, string sound = "")
    {
        if (panel != null)
        {
            CauldronBalloonPopController popController;
			//If already have popController, destroy it, then add a new popController
			if(panel.gameObject.GetComponent<CauldronBalloonPopController>() == null)
			{
				popController = panel.gameObject.AddComponent<CauldronBalloonPopController>();
			}else
			{
				Destroy(panel.gameObject.GetComponent<CauldronBalloonPopController>());
				popController = panel.gameObject.AddComponent<CauldronBalloonPopController>();			
            }
            panel.gameObject.SetActive (true);
            
            if(sound.Length > 0){
                Debug.LogFormat ("Playing sound {0}",sound);
                PlaySound (sound);
            }
			// TweenIn runs as a coroutine hosted by the pop controller, and this coroutine waits
			// for it to complete.
			yield return popController.StartCoroutine(popController.TweenIn(panel.name, lerpTime));
            
            if(!float.IsNaN(delayTimeAtEnd)){
                yield return StartCoroutine(popController.TweenDelay(delayTimeAtEnd));
            }
        }
    }
}
