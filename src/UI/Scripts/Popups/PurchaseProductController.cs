/*
 * Shows a shop item's purchase popup. SetData fills the labels, shows a button for each currency
 * the item has both a product id and a price for, loads one kind of preview, and hides the buttons
 * once the item is at its ownership limit. Typing in the quantity field goes through
 * HandleOnValueChanged, which clamps the value and writes it through Quantity, and that reprices
 * every button. A purchase click checks the merit balance, raises OnPurchaseClicked with that
 * currency's product id and the quantity, then destroys the popup. SetData must run before
 * Quantity is set, because repricing reads the stored item data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using static SalemLWF;
using UnityEngine.UI;

/// <summary>
/// Closed, non-generic dictionary type marked Serializable so Unity can serialize the
/// PurchaseButtons field, which maps each currency to the button showing its price.
/// </summary>
[Serializable]
public class CurrencyPurchaseButtonDictionary : SerializableDictionary<CurrencyType, ShopPurchaseButtonController> { }

/// <summary>
/// Carries the product id and the chosen quantity to listeners when a purchase goes ahead.
/// </summary>
public class PurchaseItemEvent : UnityEngine.Events.UnityEvent<string, int> { }

public class PurchaseProductController : UIController
{
    [Header("Loaders")]
    public LWFLoader LWFContainer           = null;
    public XmlAssetLoader XMLAssetLoader    = null;


    [Header("UI")]
    public TextMeshProUGUI NameLabel        = null;
    public FitBehavior LWFFitBehavior;
    public Image ItemImage                  = null;
    public RectTransform DialogPanel        = null;

    public RectTransform QuantityPanel      = null;
    public TMP_InputField QuantityInput     = null;
	public TextMeshProUGUI OwnedLabel       = null;

	public GameObject ButtonsPanel          = null;
	public TextMeshProUGUI AlreadyOwnedLabel  = null;

    public GameObject ThemeFlag             = null;

    /// <summary>
    /// Uniform scale applied to the LWF preview on both axes after it loads.
    /// </summary>
    public float ItemScale = 1;
    /// <summary>
    /// A value above 1 turns on the quantity panel and the owned-count lookup. A value of 1 hides
    /// the panel and leaves the quantity at its default of 1.
    /// </summary>
    public int MaxQuantity  = 1;

    public RectTransform CloseButtonRect = null;

	/// <summary>
	/// Filled from the inventory in SetData only when MaxQuantity is above 1, and stays 0
	/// otherwise. HandleOnValueChanged subtracts it from MaxQuantity to cap the input.
	/// </summary>
	public int CurrentQuantity = 0;

    public PurchaseItemEvent OnPurchaseClicked = new PurchaseItemEvent();

	[SerializeField] public CurrencyPurchaseButtonDictionary PurchaseButtons = null;

    /// <summary>
    /// SetData adds one entry per currency whose button it shows, and a click on a currency with no
    /// entry does nothing. Add throws on a key that is already present, so SetData expects a fresh
    /// popup instance.
    /// </summary>
    public Dictionary<CurrencyType, string> ProductIds = new Dictionary<CurrencyType, string>();


    private List<string> images_;
    private Shop.CommonItemData data_;

    /// <summary>
    /// Setting the quantity reprices all three buttons. Reading it gives the last value written,
    /// which is 1 until the input changes.
    /// </summary>
    public int Quantity
    {
        get { return quantity_; }
        set
        {
            quantity_ = value;
            UpdateButtonPrices();
        }
    }
    private int quantity_ = 1;


    public void SetData( Shop.CommonItemData itemData )
    {
        data_ = itemData;

        // The horizontal layout resizes the dialog to a fixed 1800 by 1200 around its current
        // anchors.
        if ( itemData.IsHorizontalLayout )
        {
            Vector2 size = new Vector2( 1800f, 1200f );
            RectTransform dialogPanelTransform = DialogPanel.GetComponent<RectTransform>();
            dialogPanelTransform.SetSizeWithCurrentAnchors( RectTransform.Axis.Horizontal, size.x );
            dialogPanelTransform.SetSizeWithCurrentAnchors( RectTransform.Axis.Vertical, size.y );
        }

        AlreadyOwnedLabel.gameObject.SetActive( false );

        ThemeFlag.SetActive( data_.IsPack );

        NameLabel.SetText( data_.Name );


        // Free currency maps to the merit points button and paid currency to the town points
        // button. Each button appears only when the item has a non-empty product id and a non-zero
        // price for it.
        if ( string.IsNullOrEmpty( data_.FreeProductId ) == false &&
             data_.FreeCurrency != 0 )
        {
            PurchaseButtons[CurrencyType.MeritPoints].gameObject.SetActive( true );
            ProductIds.Add( CurrencyType.MeritPoints, itemData.FreeProductId );
        }
        else
        {
            PurchaseButtons[CurrencyType.MeritPoints].gameObject.SetActive( false );
        }


        if ( string.IsNullOrEmpty( data_.PaidProductId ) == false &&
             data_.PaidCurrency != 0 )
        {
            PurchaseButtons[CurrencyType.TownPoints].gameObject.SetActive( true );
            ProductIds.Add( CurrencyType.TownPoints, itemData.PaidProductId );
        }
        else
        {
            PurchaseButtons[CurrencyType.TownPoints].gameObject.SetActive( false );
        }


        // The USD button needs a price above zero, not just a non-zero one.
        if ( string.IsNullOrEmpty( data_.USDProductId ) == false &&
             data_.USD > 0 )
        {
            PurchaseButtons[CurrencyType.USD].gameObject.SetActive( true );
            ProductIds.Add( CurrencyType.USD, itemData.USDProductId );
        }
        else
        {
            PurchaseButtons[CurrencyType.USD].gameObject.SetActive( false );
        }

        // Sets unit prices for the default quantity of 1 before any input is typed.
        UpdateButtonPrices();


        if ( MaxQuantity > 1 )
        {
            UserItemType userItemType = GlobalServiceLocator.UserService.ConvertShopCategoryTypeToUserItemType( data_.ItemCategoryType );
            CurrentQuantity = GlobalServiceLocator.UserService.Inventory.GetOwnedCountOfItem( userItemType, data_.id );

            QuantityPanel.gameObject.SetActive( true );
            // Fills the %x% and %y% placeholders. For example, owning 2 of a maximum of 5 puts 2
            // and 5 into the localized text.
            OwnedLabel.SetText( l10n( "GUI_SHOP_OWNED_XOF_Y" ).Replace( "%x%", CurrentQuantity.ToString() ).Replace( "%y%", MaxQuantity.ToString() ) );
        }
        else
        {
            QuantityPanel.gameObject.SetActive( false );
        }


        // All three preview hosts start hidden, then at most one is turned on. The LWF preview
        // wins if PreviewLWFName is set, then the images if there are any, then the XML asset list
        // if it is present.
        LWFContainer.gameObject.SetActive( false );
        ItemImage.gameObject.SetActive( false );
        XMLAssetLoader.gameObject.SetActive( false );

        if ( string.IsNullOrEmpty( itemData.PreviewLWFName ) == false )
        {
            LWFContainer.gameObject.SetActive( true );
            // The animation path comes from LWFName and LWFAnimation; PreviewLWFName only selects
            // this branch.
            LWFContainer.Load( itemData.LWFName + "/" + itemData.LWFAnimation, LWFObject.RendererType.UIVertexRenderer, true, true, true );
            LWFContainer.LWF.FitToTransform = LWFContainer.GetComponent<RectTransform>();
            LWFContainer.LWF.FitToTransformBehavior = LWFFitBehavior;
            LWFContainer.LWF.Scale( ItemScale, ItemScale );
        }
        else if ( itemData.Images.Count > 0 )
        {
            ItemImage.gameObject.SetActive( true );
            ItemImage.type = Image.Type.Simple;
            ItemImage.preserveAspect = true;

            images_ = itemData.Images;

            LWFContainer.gameObject.SetActive( false );
            ItemImage.gameObject.SetActive( true );

            // The first image loads asynchronously. Rotation starts only after it arrives and only
            // when there is more than one image, so a single image stays still.
            CreateSprite( itemData.Images[0] ).Then( ( sprite ) =>
            {
                ItemImage.sprite = sprite;
                if ( itemData.Images.Count > 1 )
                {
                    StartCoroutine( RotateImages() );
                }
            } );
        }
        else if ( itemData.XMLAssetList != null )
        {
            // Activation events from the XML layout go to HandleXmlAssetActivation.
            XMLAssetLoader.OnActivate.AddListener( HandleXmlAssetActivation );
            XMLAssetLoader.gameObject.SetActive( true );

            XMLAssetLoader.OnLoad.AddListener( ( eventData ) => {
                // The layout is shown once every asset has either loaded or failed, so one failed
                // asset does not hold back the rest. OnLoad calls before that point do nothing.
                if ( XMLAssetLoader.LoadedCount + XMLAssetLoader.FailedCount == XMLAssetLoader.TotalCount )
                {
                    XMLAssetLoader.ShowAllAssets();

                    // With XML sizing, the elements keep their own sizes and positions at scale 1.
                    // Otherwise the panel is stretched over its parent with zero offsets.
                    if ( itemData.ApplyXmlSizeAndPositioning )
                    {
                        XMLAssetLoader.ScaleAndPositionElements(1f);
                        XMLAssetLoader.gameObject.GetComponent<RectTransform>().SetPivot( ExtensionMethods.PivotPresets.TopLeft );
                    }
                    else
                    {
                        RectTransform panelRectTransform = XMLAssetLoader.GetComponent<RectTransform>();
                        panelRectTransform.SetAnchor( ExtensionMethods.AnchorPresets.StretchAll );
                        panelRectTransform.offsetMin = new Vector2( 0.0f, 0.0f );
                        panelRectTransform.offsetMax = new Vector2( 0.0f, 0.0f );
                        panelRectTransform.SetPivot( ExtensionMethods.PivotPresets.TopLeft );
                    }
                }
            } );

            XMLAssetLoader.Load( itemData.XMLAssetList );
        }

        // At the ownership limit, the already-owned label takes the place of the buttons.
        if ( IsMaxOwned() )
        {
            SetMaxOwned( true );
        }


        // Runs after the quantity panel's visibility is set, because it only acts while that panel
        // is active.
        SetButtonStates();


        // On mobile the close button is 125 units square; on other platforms it is 80.
        bool isMobile = GlobalServiceLocator.ApplicationService.IsMobilePlatform;
        CloseButtonRect.SetSizeWithCurrentAnchors( RectTransform.Axis.Horizontal, isMobile ? 125 : 80 );
        CloseButtonRect.SetSizeWithCurrentAnchors( RectTransform.Axis.Vertical, isMobile ? 125 : 80 );
    }

    private int currentImageIndex_;

    /// <summary>
    /// Every 3 seconds it moves to the next image and wraps back to the first. With 3 images the
    /// index runs 1, 2, 0, 1, starting from 0 because the first image is already showing. The loop
    /// ends only when the coroutine stops, for example when the popup object is destroyed.
    /// </summary>
    private IEnumerator RotateImages()
    {
        while ( true )
        {
            yield return new WaitForSeconds( 3.0f );

            if ( currentImageIndex_ == images_.Count - 1 )
            {
                currentImageIndex_ = 0;
            }
            else
            {
                ++currentImageIndex_;
            }

            CreateSprite( images_[currentImageIndex_] ).Then( ( sprite ) =>
            {
                ItemImage.sprite = sprite;
            } );
        }
    }


    /// <summary>
    /// currencyType arrives as an int and is cast back to CurrencyType. Merit points are checked
    /// against the balance for the whole cost: a price of 50 at quantity 3 needs 150. A shortfall
    /// shows an error dialog and keeps the popup open. Other currencies are not checked here.
    /// </summary>
    public void HandleClickPurchaseButton( int currencyType )
    {
        PlaySound("Sound/Common/ClickSound");

        if ( (CurrencyType)currencyType == CurrencyType.MeritPoints )
        {
            int meritCost = data_.FreeCurrency * quantity_;

            if ( GlobalServiceLocator.UserService.UserInfo.CurrencyTotal[CurrencyType.MeritPoints] < meritCost )
            {
                string title = l10n("GUI_NOT_ENOUGH_MERIT_POINTS");
                string message = l10n("GUI_NOT_ENOUGH_MERIT_POINTS_EXT");
                PlaySound("Sound/Common/Error");
                ShowDialog( title, message, DialogDetails.IconType.ERROR, DialogDetails.Preset.OK ).AutoClose();
                return;
            }
        }

        // With no product id registered for this currency, nothing is raised and the popup stays
        // open.
        if ( ProductIds.ContainsKey( (CurrencyType)currencyType ) )
        {
            OnPurchaseClicked.Invoke( ProductIds[(CurrencyType)currencyType], quantity_ );
            Close();
        }
    }

    public void HandleClickClose()
    {
        PlaySound("Sound/Common/ClickSound");
        Close();
    }

    public void Close()
    {
        GameObject.Destroy(this.gameObject);
    }


    /// <summary>
    /// For stackable items, the total owned after purchase may not exceed MaxQuantity. Owning 3 of
    /// 5 and typing 4 rewrites the field to 2. Non-numeric text makes TryParse yield 0, which, like
    /// any value below 1, is reset to 1. Empty text leaves Quantity unchanged and only refreshes
    /// the button states.
    /// </summary>
    public void HandleOnValueChanged( string value )
    {
        if ( string.IsNullOrEmpty( value ) == false )
        {
            int quantity = 1;
            int.TryParse( value, out quantity );

            if (quantity >= 1 && MaxQuantity > 1 )
            {
                if ( (quantity + CurrentQuantity) > MaxQuantity )
                {
                    quantity = MaxQuantity - CurrentQuantity;
                    QuantityInput.text = quantity.ToString();
                }

                Quantity = quantity;
            }
            else if ( quantity >= 1 )
            {
                Quantity = quantity;
            }
            else if ( quantity < 1 )
            {
                quantity = 1;
                Quantity = quantity;
                QuantityInput.text = quantity.ToString();
            }
        }

        SetButtonStates();
    }


    /// <summary>
    /// Acts only while the quantity panel is shown. Each purchase button that is itself active
    /// becomes interactable exactly when the quantity text is non-empty; hidden buttons are left as
    /// they are.
    /// </summary>
    private void SetButtonStates()
    {
        // Enable purchase buttons when a valid quantity is entered
        if ( QuantityPanel.gameObject.activeInHierarchy && QuantityPanel.gameObject.activeSelf )
        {
            bool enableButtons = string.IsNullOrEmpty( QuantityInput.text ) == false;

            foreach ( ShopPurchaseButtonController purchaseButton in PurchaseButtons.Values )
            {
                Button button = purchaseButton.gameObject.GetComponent<Button>();

                if ( button != null && button.gameObject.activeInHierarchy && button.gameObject.activeSelf )
                {
                    button.interactable = enableButtons;
                }
            }
        }
    }


    /// <summary>
    /// Each price is the unit price times quantity_. A town point price of 40 at quantity 3 shows
    /// 120.
    /// </summary>
    private void UpdateButtonPrices()
    {
        int meritCost = data_.FreeCurrency * quantity_;
        int townCost = data_.PaidCurrency * quantity_;

        PurchaseButtons[CurrencyType.MeritPoints].Price = meritCost;
        PurchaseButtons[CurrencyType.TownPoints].Price = townCost;
        PurchaseButtons[CurrencyType.USD].Price = data_.USD * quantity_;
    }


    /// <summary>
    /// true shows the already-owned label and hides the button panel; false does the reverse.
    /// </summary>
    private void SetMaxOwned( bool isMaxOwned )
    {
        AlreadyOwnedLabel.gameObject.SetActive( isMaxOwned );
        ButtonsPanel.SetActive( isMaxOwned == false );
    }


    /// <summary>
    /// Looks up the shop category for the item's category type, then asks the user service whether
    /// this item id has reached its ownership limit.
    /// </summary>
    private bool IsMaxOwned()
    {
        Shop.Category category = GlobalServiceLocator.ShopService.GetCategory( data_.ItemCategoryType );
        return GlobalServiceLocator.UserService.IsMaxOwned( category, data_.ItemCategoryType, data_.id );
    }


	/// <summary>
	/// Every action is logged, but only "openPremiumPopup" acts: it plays a click sound, opens the
	/// premium popup and closes this one.
	/// </summary>
	public void HandleXmlAssetActivation( XmlAssetLoader.XmlAssetEventData eventData )
	{
		string action = eventData.assetEvent.action;
		string data = eventData.assetEvent.data;

        Debug.LogFormat( "Purchase Product Popup : Handle event '{0}'", action );

        if ( action == "openPremiumPopup" )
        {
            PlaySound("Sound/Common/ClickSound");
            GlobalServiceLocator.ShopService.ShowPremiumPopup();
            Close();
        }
	}
}
