/*
 * Drives the profile popup that shows the username, a name-change entry point and a tabbed area.
 * After services initialize, Start caches the customization and user services, subscribes to
 * purchase results and name-change results, and calls InvalidateView. OnEnable repeats that
 * refresh only once those cached services exist. InvalidateView chooses between the feather button
 * and the buy panel and hides one tab for some accounts. A purchase that includes the name-change
 * account item, or a successful name change, runs InvalidateView again so the controls and the
 * username update.
 */
using System;
using System.Collections;
using UnityEngine;
using TMPro;

public class CustomizationProfilePopupController : UIController
{
    public RectTransform SafeZone;
    public TextMeshProUGUI userName;
    public GameObject nameChangeFeatherButton;

    [Header("Purchase")]
    public GameObject nameChangeBuyButtonPanel;
    public PurchaseProductController purchasePrefab;

    [Header("RAFScrollsTaunts")]
    public TabViewController RAFScrollsTauntsTabViewController;

    [Header("Popup Prefabs")]    
    public NameChangePopupController nameChangePrefab;

    private ICustomizationService customizationService_;
    private IUserService userService_;

    /// <summary>
    /// Account item id checked both in the inventory and in purchase results to decide which
    /// name-change control is shown.
    /// </summary>
    private const int NAME_CHANGE_ID = 0;

    public IEnumerator Start()
    {
        yield return new WaitForServiceInitialization();
        customizationService_ = GlobalServiceLocator.CustomizationService;
        userService_ = GlobalServiceLocator.UserService;

        GlobalServiceLocator.ShopService.OnProductPurchaseResult += HandleOnProductPurchaseResult;
        GlobalServiceLocator.UserService.OnNameChangeResult += HandleOnNameChangeResult;
        InvalidateView();
    }

    private void OnEnable()
    {
        // Both fields are set only after Start's wait, so the enable that precedes initialization
        // skips the refresh and Start performs it instead.
        if (customizationService_ != null && userService_ != null)
        {
            InvalidateView();
        }
    }

    private void OnDestroy()
    {
        GlobalServiceLocator.UserService.OnNameChangeResult -= HandleOnNameChangeResult;
		GlobalServiceLocator.ShopService.OnProductPurchaseResult -= HandleOnProductPurchaseResult;
	}

	private void Update()
	{
	}

    public void ShowPopup()
    {
        gameObject.SetActive(true);
    }

    void InvalidateView()
    {
        bool isRestrictedUser = GlobalServiceLocator.UserService.IsRestrictedUser();
        bool ownsNcf = GlobalServiceLocator.UserService.Inventory.OwnsItem(UserItemType.AccountItem, NAME_CHANGE_ID);

        // Onclick opens either buy button pane or feather name could pane.
        nameChangeFeatherButton.SetActive(ownsNcf);
        // Owning the item shows the feather button regardless of restriction. A restricted user
        // without the item sees neither control.
        nameChangeBuyButtonPanel.SetActive(!ownsNcf && !isRestrictedUser);


        string username = userService_.UserInfo.Username;
        userName.SetText(username);

        // Hides tab index 3 only when the user is both premium and owns coven.
        if ((GlobalServiceLocator.UserService.IsPremiumUser() && GlobalServiceLocator.UserService.AccountFlags.OwnsCoven))
        {
            Debug.Log("Hiding Tickets tab as user doesn't need tickets.");
            RAFScrollsTauntsTabViewController.HideTab(3);
        }
    }

    public void OnClickOpenNameChangeButton()
    {
        PlaySound("Sound/Common/ClickSound");

        // Without a SafeZone assigned, a click only plays the sound. Otherwise the new popup is
        // parented under SafeZone.
        if (SafeZone != null)
        {
            NameChangePopupController popup = CreatePrefab(nameChangePrefab, SafeZone);
            if (popup != null)
            {
                popup.ShowPopup(false, false);
            }
            else
            {
                Debug.LogError("Unable to instantiate Name Change Popup.");
            }
        }
    }

    public void OnClickClose()
    {
        PlaySound("Sound/Common/ClickSound");

        Close();
    }



    private void HandleOnProductPurchaseResult(ProductPurchaseResult result)
    {
        // Finds the first purchase dialog under this popup's canvas and closes it only when the
        // result is Eligible.
        Canvas canvas = GetComponentInParent<Canvas>();
        if (canvas != null)
        {
            PurchaseProductController popup = canvas.GetComponentInChildren<PurchaseProductController>();
            if (popup != null && result.Code == ProductPurchaseResult.ResultCode.Eligible)
            {
                popup.Close();
            }
        }

        if (result.Code == ProductPurchaseResult.ResultCode.Eligible)
        {
            // Refreshes once for each matching name-change item in the result. Other items are
            // ignored.
            foreach (var item in result.Items)
            {
                if (item.Type == (int)UserItemType.AccountItem && item.Id == NAME_CHANGE_ID)
                {
                    InvalidateView();
                }
            }
        }
    }

    private void HandleOnNameChangeResult(NameChangeResultCode resultCode)
    {
        // Only a successful change refreshes, which re-reads the username from the user service.
        if (resultCode == NameChangeResultCode.Success)
        {
            InvalidateView();
        }
    }

    void Close()
    {
        // Closing only deactivates the object, so the subscriptions stay and the next OnEnable
        // refreshes the view.
        gameObject.SetActive(false);
    }
}
