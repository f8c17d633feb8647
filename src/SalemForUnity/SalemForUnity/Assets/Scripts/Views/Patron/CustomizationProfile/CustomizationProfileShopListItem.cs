/*
 * Shows one customization row: its name, how many the user owns, whether more can be bought, and a
 * preview that is either an LWF animation or a sprite. OnDataSet fills the texts, colors and buy
 * button from the inventory and the shop category, then prepares the preview. The preview itself
 * loads in OnVisible, at most once per row because of isLoadStarted. On mobile, Update polls
 * whether the row lies inside the scroll viewport and then calls OnVisible; on other platforms
 * image previews load immediately. The buy button sends restricted accounts to a Steam link or
 * premium popup, and otherwise opens a purchase dialog whose confirm asks the shop service to buy.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using static SalemLWF;
using TMPro;

public class CustomizationProfileShopListItem : ListItem<ICustomizationData>
{
    [Header("Text")]
    public TextMeshProUGUI nameText;
    public TextMeshProUGUI quantityText;
    
    [Header("LWF")]
    public RectTransform LWFContainer;
    public FitBehavior LWFFitBehavior;

    [Header("Image")]
    public Image ItemImage;

    [Header("Purchase")]
    public PurchaseProductController purchasePrefab;

    [Header("Other")]
    public Text buyButtonLabel;
    public Button buyButton;

    [HideInInspector]
    public ICustomizationData data_;

    private GameObject LWF;
    private LWFLoader loader;
    private string file;

    private bool isVisible = false;
    private bool isLoadStarted = false;
    private RectTransform viewport;
    private RectTransform cellRect;
    private int numOwned;

    protected override void OnDataSet(ICustomizationData data)
    {
        data_ = data;
        // Name color used when the user owns at least one of the item.
        Color BG_YELLOW = ExtensionMethods.ParseColor("#FDBF2DFF");

        // Takes the RectTransform two levels above this row as the viewport for Update's
        // visibility test.
        viewport = transform.parent.parent.GetComponent<RectTransform>();
        cellRect = GetComponent<RectTransform>();

        if (data_ != null)
        {
            name = data_.Name;
            nameText.SetText(data_.Name);

            LWFContainer.gameObject.SetActive(false);
            ItemImage.gameObject.SetActive(false);

            switch (data_.CustomizationUserItemType)
            {
                case UserItemType.Scroll:
                    numOwned = GlobalServiceLocator.UserService.Inventory.GetOwnedCountOfItem(UserItemType.Scroll, data_.id);
                    break;
                case UserItemType.Taunt:
                    numOwned = GlobalServiceLocator.UserService.Inventory.GetOwnedCountOfItem(UserItemType.Taunt, data_.id);
                    break;
                case UserItemType.Ticket:
                    numOwned = GlobalServiceLocator.UserService.Inventory.GetOwnedCountOfItem(UserItemType.Ticket, data_.id);
                    break;
                default:
                    Debug.LogWarningFormat("Unrecognized user item type: {0}", data_.CustomizationUserItemType);
                    break;
            }

            // A category missing from the shop leaves maxQuantity at 0, which means no cap, so
            // maxedCount stays false.
            int maxQuantity = 0;
            if (GlobalServiceLocator.ShopService.HasCategory((int)data_.ShopCategoryType))
            {
                maxQuantity = GlobalServiceLocator.ShopService.GetCategory(data_.ShopCategoryType).MaxQuantity;
            }

            bool ownsAtLeastOne = (numOwned > 0);
            // With MaxQuantity 3, owning 3 marks the row maxed: green count and a disabled button.
            // Owning 1 gives a yellow count, and owning 0 gives a red count and a white name.
            bool maxedCount = maxQuantity > 0 ? (numOwned >= maxQuantity) : false;

            nameText.color = ownsAtLeastOne ? BG_YELLOW : Color.white;
            quantityText.SetText(string.Format("{0}", numOwned));
            quantityText.color = maxedCount ? Color.green : ownsAtLeastOne ? Color.yellow : Color.red;

            // An item absent from the shop shows the unavailable text and a disabled button,
            // whatever the owned count.
            bool exists = GlobalServiceLocator.ShopService.ItemExists(data_.ShopCategoryType, data_.id);
            string msg = string.Empty;
            if(!exists)
            {
                msg = l10n("GUI_SHOP_UNAVAILABLE_ITEM");
            }
            else
            {
                msg = maxedCount ? l10n("GUI_SHOP_ITEM_MAXED") : l10n("GUI_SHOP_BUY_ITEM");
            }

            buyButtonLabel.text = msg;
            buyButtonLabel.color = (maxedCount || !exists) ? Color.gray : Color.white;
            buyButton.interactable = (!maxedCount && exists);

            // Toggle previews.
            if (isLwfPreview()) { SetLwf(); }
            else { SetImage(); }
        }
    }

    // Preview Type Function Helpers
    private bool isLwfPreview()
    {
        return data_.previewType == PreviewType.Lwf;
    }

    private void SetImage()
    {

        if (data_ != null && !string.IsNullOrEmpty(data_.PreviewFile))
        {
            file = data_.PreviewFile;
            // Starts fully transparent so nothing shows until OnVisible sets the color to white.
            ItemImage.color = new Color(1f, 1f, 1f, 0f);
            ItemImage.gameObject.SetActive( true );
            ItemImage.type = Image.Type.Simple;
            ItemImage.preserveAspect = true;
            // On mobile the load waits for Update's visibility check unless the row is already
            // marked visible. On other platforms it starts right away.
            if (GlobalServiceLocator.ApplicationService.IsMobilePlatform)
            {
                if (isVisible) OnVisible();
            }
            else
            {
                OnVisible();
            }
        }
    }

    private void SetLwf()
    {
        if (data_ != null && !string.IsNullOrEmpty(data_.PreviewFile))
        {
            file = data_.PreviewFile;
            LWFContainer.gameObject.SetActive(true);
            // Each call creates a new LWF object under the container. Loading is deferred to
            // OnVisible.
            LWF = new GameObject("LWF", new System.Type[] { typeof(RectTransform) });
            LWF.GetComponent<RectTransform>().SetParent(LWFContainer, false);
            loader = LWF.AddComponent<LWFLoader>();
        }
    }

    private void OnVisible()
    {
        Debug.LogFormat("Entered OnBecameVisible for {0}. LoadStarted: {1} | IsVisible: {2}", file, isLoadStarted, isVisible);

        if (!isVisible) isVisible = true;

        // isLoadStarted makes the load run once. Later calls for an image row only make the image
        // opaque again.
        if (!isLoadStarted && isVisible)
        {
            if (isLwfPreview())
            {
                isLoadStarted = true;
                loader.Load(file, LWFObject.RendererType.Expand, true, false, true);
                // Fit settings are applied in the promise callback, after the load finishes.
                loader.GetPromise().Then(() =>
                {
                    loader.LWF.FitToTransformBehavior = LWFFitBehavior;
                    loader.LWF.FitToTransform = LWFContainer;
                });
                
            }
            else
            {
                isLoadStarted = true;
                // The image turns opaque only once the loaded sprite is assigned.
                CreateSprite(file).Then(sprite =>
                {
                    ItemImage.sprite = sprite;
                    ItemImage.color = Color.white;
                });
            }
        }
        else if (isVisible && !isLwfPreview())
        {
            ItemImage.color = Color.white;
        }

    }

    private void Update() {
        // Use this for getting which items are visible because OnVisible from scroll list
        // not resolving 100% of the time causing items to fail to load artwork.
        // Only mobile for now because it's quite expensive and no point using on PC.
        if (GlobalServiceLocator.ApplicationService.IsMobilePlatform && !isLoadStarted && ! isVisible && viewport != null)
        {
            // The row counts as visible if its position, or a point 100 units above it, lies
            // inside the viewport's world rect.
            Rect viewportBounds = viewport.GetWorldRect(Vector2.one);                        
            Vector3 buttonOrgin = cellRect.position;
            Vector2 buttonTop = new Vector2(buttonOrgin.x, buttonOrgin.y + 100f);

            if (viewportBounds.Contains(buttonOrgin) || viewportBounds.Contains(buttonTop))
            {
                OnVisible();
            }
        }
    }

    // Buy Functions
    public void HandleOnButtonClick()
    {
        PlaySound("Sound/Common/ClickSound");

        // Restricted Steam accounts get the Steam link popup and return before the general
        // restricted check.
        if (ApplicationController.ApplicationContext.IsSteamPlatform() && GlobalServiceLocator.UserService.AccountFlags.IsRestricted)
        {
            GlobalServiceLocator.SteamService.ShowSteamLinkPopup(true);
            return;
        }

        // Other restricted accounts see the premium popup instead of the purchase dialog.
        if (GlobalServiceLocator.UserService.AccountFlags.IsRestricted)
        {
            GlobalServiceLocator.ShopService.ShowPremiumPopup();
        }
        else
        {
            ShowPurchasePrefab();
        }
    }

    private void ShowPurchasePrefab()
    {
        // The row's shop category supplies the dialog's fit behavior, cap and scale. The dialog is
        // parented to the nearest parent Canvas, and numOwned tells it how many the user already
        // holds.
        Shop.Category cat = GlobalServiceLocator.ShopService.GetCategory(data_.ShopCategoryType);

        Canvas canvas = GetComponentInParent<Canvas>();
        PurchaseProductController popup = GameObject.Instantiate(purchasePrefab);
        popup.GetComponent<RectTransform>().SetParent(canvas.transform, false);
        popup.LWFFitBehavior = cat.PreviewFitBehavior;        
        popup.MaxQuantity = cat.MaxQuantity;
        popup.ItemScale = cat.ItemScale;
        popup.CurrentQuantity = numOwned;
        Shop.CommonItemData commonItem = GlobalServiceLocator.ShopService.GetCommonData(data_.ShopCategoryType, data_.id);
        popup.SetData(commonItem);
        // Confirming in the dialog calls HandlePurchaseClicked. The list controller and the
        // profile popup listen to the shop service's OnProductPurchaseResult.
        popup.OnPurchaseClicked.AddListener(HandlePurchaseClicked);
    }

    public void HandlePurchaseClicked(string productId, int quantity)
    {
        // Nothing is sent if the socket check fails, and no message is shown here.
        if (GlobalServiceLocator.NetworkService.VerifySocketConnection())
        {
            GlobalServiceLocator.ShopService.PurchaseStoreProduct(productId, quantity);
        }
    }
}
