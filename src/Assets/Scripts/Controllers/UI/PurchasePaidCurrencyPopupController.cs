/*
 * Shows a popup listing paid-currency products when the player is short of that currency, and
 * passes the chosen product to the shop service for purchase. ShowPopup stores the shortfall,
 * fills the blurb and starts a coroutine. The coroutine clones a category controller into
 * ShopCategoryContainer, subscribes to its page and selection events, and one frame later sizes
 * the grid cells and loads the category. Selecting an item opens a PurchaseProductController on
 * the parent canvas, and its purchase click sends the product to the shop and destroys this popup.
 * Page events keep a row of toggle pips in step, and Update re-sizes the cells when the
 * container's size changes.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;

/**********************************************
 *  PurchasePaidCurrencyPopupController.cs
 *
 *  The PurchasePaidCurrencyPopupController class is the controller for the 
 *  purchasePaidCurrencyPopup canvas. It shows the products of the paid currency category
 *  and starts the purchase of the selected one.
 * 
 *************************************/
[System.Serializable]
public class PurchasePaidCurrencyPopupController : UIController
{
    /// <summary>
    /// Minimum cell width in pixels. When the container width divided by the category's column
    /// count falls below this value, CalculateGridSize lowers the column count.
    /// </summary>
    public float PreferredWidth = 368;

    /// <summary>
    /// Category that InitializeDisplay looks up from the shop service.
    /// </summary>
    private Shop.CategoryType defaultCategory = Shop.CategoryType.TownPoints;

    /// <summary>
    /// Prefab cloned to make the product grid. Its Rows and Columns are copied back to the clone
    /// each time CalculateGridSize runs, so they act as the starting layout.
    /// </summary>
    [SerializeField]
    public ShopCurrencyPopupCategoryController DefaultCategoryController;

    /// <summary>
    /// Prefab for the per-item purchase dialog that is spawned on the parent canvas when a product
    /// is selected.
    /// </summary>
    [SerializeField]
    public PurchaseProductController PurchasePrefab;

    [Header("Paging")]
    public RectTransform PagingContainer;

    public RectTransform PipContainer;

    public Toggle PipPrefab;

    [Header("Category")]
    public RectTransform ShopCategoryContainer;

    [Header("Text Fields")]
    public TextMeshProUGUI BlurbText;

    [Header("Other Controls")]
    public RectTransform popupRect;

    /* PRIVATE MEMBERS */
    private float gridWidth;  // width of the area that will be occupied by the items
    private float gridHeight; // height of the area that will be occupied by the items
    private Shop.Category currentCategory_;
    private ShopCurrencyPopupCategoryController currentCategoryController_;
    /// <summary>
    /// Shortfall given to ShowPopup and passed on to the category controller's Load.
    /// </summary>
    private int paidCurrencyNeeded_;

    /// <summary>
    /// Pip toggles indexed by page minus one. HandleOnPageCountChanged rebuilds them and
    /// HandleOnPageChanged reads them.
    /// </summary>
    private List<Toggle> pips_ = new List<Toggle>();

    /* METHODS */


    public void ShowPopup(int paidCurrencyNeeded)
    {
        // Stored before ShowCategory runs because the coroutine reads it a frame later, when it
        // loads the category.
        paidCurrencyNeeded_ = paidCurrencyNeeded;

		// The amount is wrapped in a TextMeshPro color tag and put in place of %amount%; for
		// example, 120 becomes <color=yellow>120</color>.
		string coloredCurrency = string.Format("<color=yellow>{0}</color>", paidCurrencyNeeded);
		string textToSet = l10n("GUI_NOT_ENOUGH_TOWN_POINTS_EXT").Replace("%amount%", coloredCurrency);
        BlurbText.SetText(textToSet);

		// The object is activated before ShowCategory because Unity cannot start a coroutine on an
		// inactive GameObject.
		gameObject.SetActive(true);

        ShowCategory();

        // On platforms other than mobile, the popup is drawn at half scale.
        if (!GlobalServiceLocator.ApplicationService.IsMobilePlatform)
        {
            popupRect.localScale = new Vector3(0.5f, 0.5f, 0.5f);
        }
    }


    public  IEnumerator Start()
    {
        yield return new WaitForServiceInitialization();
    }

    private void OnDestroy()
    {

    }

    public void ShowCategory()
    {
        StartCoroutine(InitializeDisplay());
    }

    /// <summary>
    /// Builds the category view: it fetches the category, clones the prefab under the container and
    /// wires its page and selection events. It then waits one frame before CalculateGridSize reads
    /// the container's rect and Load fills the grid. Load receives the page argument, which
    /// defaults to 1.
    /// </summary>
    private IEnumerator InitializeDisplay(int page = 1)
    {
        currentCategory_ = GlobalServiceLocator.ShopService.GetCategory(defaultCategory);
        currentCategoryController_ = Instantiate(DefaultCategoryController);

        // Passing false to SetParent keeps the clone's local values instead of its world position,
        // so it takes on the container's layout.
        currentCategoryController_.GetComponent<RectTransform>().SetParent(ShopCategoryContainer, false);
        currentCategoryController_.OnPageChanged += HandleOnPageChanged;
        currentCategoryController_.OnPageCountChanged += HandleOnPageCountChanged;

        // A selection passes the category type and item id straight to ShowPurchaseItemPopup.
        currentCategoryController_.OnItemSelected.AddListener((cat, id) =>
        {
            ShowPurchaseItemPopup(cat, id);
        });

        PagingContainer.gameObject.SetActive(true);

        yield return null;

        CalculateGridSize();
        currentCategoryController_.Load(paidCurrencyNeeded_, currentCategory_, page);
    }


    /// <summary>
    /// Opens a purchase dialog on the enclosing canvas for the selected item. Before SetData it
    /// copies the current category's fit behaviour, maximum quantity and item scale to the dialog,
    /// and its purchase click goes to HandlePurchaseClicked.
    /// </summary>
    private void ShowPurchaseItemPopup(Shop.CategoryType cat, int itemId)
    {
        PlaySound("Sound/Common/ClickSound");

        Shop.CommonItemData item = GlobalServiceLocator.ShopService.GetCommonData(cat, itemId);
        var canvas = GetComponentInParent<Canvas>();

        var purchaseItemPopup = Instantiate(PurchasePrefab);
        // The dialog is parented to the canvas, not to this popup, so it sits beside the grid
        // rather than inside it.
        purchaseItemPopup.GetComponent<RectTransform>().SetParent(canvas.transform, false);

        purchaseItemPopup.LWFFitBehavior = currentCategory_.FitBehavior;
        purchaseItemPopup.MaxQuantity = currentCategory_.MaxQuantity;
        purchaseItemPopup.ItemScale = currentCategory_.ItemScale;


        purchaseItemPopup.OnPurchaseClicked.AddListener(HandlePurchaseClicked);
        purchaseItemPopup.SetData(item);
    }

    /// <summary>
    /// Resets the clone's rows and columns from the prefab, then works out the cell size from the
    /// container rect. Example: a container 1000 wide with 4 category columns gives 250 &lt; 368,
    /// so the column count becomes max(1, floor(1000/368)) = 2. With spacing.x 10 and padding of 20
    /// on each side, the usable width is 1000 - 10 - 40 = 950, giving cells 475 wide.
    /// </summary>
    private void CalculateGridSize()
    {
        if (currentCategoryController_ != null)
        {
            GridLayoutGroup grid = currentCategoryController_.GetComponent<GridLayoutGroup>();
            currentCategoryController_.Rows = DefaultCategoryController.Rows;
            currentCategoryController_.Columns = DefaultCategoryController.Columns;

            if (grid != null)
            {
                float width = ShopCategoryContainer.rect.width;
                float height = ShopCategoryContainer.rect.height;
                gridWidth = width;
                gridHeight = height;

                // This first width check divides by the category's column count, not by the
                // controller's.
                float cellWidth = gridWidth / currentCategory_.Columns;
                float cellHeight = grid.cellSize.y;

                // if attempting to fit to many columns into the width change the column count

                Debug.LogFormat("Container Size = {0}", ShopCategoryContainer.rect.width);

                if (cellWidth < PreferredWidth)
                {
                    Debug.LogFormat("Cannot fit preferred amount of columns {0} into renderer at preferred width {1}", currentCategory_.Columns, PreferredWidth);
                    // Mathf.Max keeps at least one column when the container is narrower than
                    // PreferredWidth.
                    currentCategoryController_.Columns = Mathf.Max(1, Mathf.FloorToInt(gridWidth / PreferredWidth));
                }

                // now calculate our width based on our column count
                float actualWidth = gridWidth - ((currentCategoryController_.Columns - 1) * grid.spacing.x)
                                    - grid.padding.left - grid.padding.right;

                float actualHeight = gridHeight - ((currentCategoryController_.Rows - 1) * grid.spacing.y)
                                     - grid.padding.top - grid.padding.bottom;

                if (currentCategoryController_.Rows == 1)
                {
                    cellHeight = actualHeight;
                }

                cellWidth = actualWidth / currentCategoryController_.Columns;
                cellHeight = actualHeight / currentCategoryController_.Rows;

                // A container that has not been laid out yet can give zero or negative sizes; in
                // that case the previous cell size is kept.
                if (cellWidth > 0 && cellHeight > 0)
                {
                    grid.cellSize = new Vector2(cellWidth, cellHeight);
                }
            }
        }
    }

    private void OnDisable()
    {

    }

    private void OnEnable()
    {

    }

    /// <summary>
    /// Recalculates the grid when the container's sizeDelta, truncated to whole pixels, differs in
    /// either dimension from the size recorded by the last calculation.
    /// </summary>
    private void Update()
    {
        if ((int)gridWidth != (int)ShopCategoryContainer.sizeDelta.x)
        {
            CalculateGridSize();
        }
        else if ((int)gridHeight != (int)ShopCategoryContainer.sizeDelta.y)
        {
            CalculateGridSize();
        }
    }

    /// <summary>
    /// Pages count from 1 and pips from 0, so page 3 turns on pips_[2]. Pages beyond the pip count
    /// are ignored, and the isOn check avoids setting a toggle that is already on.
    /// </summary>
    protected void HandleOnPageChanged(int page)
    {
        int index = page - 1;

        if (index < pips_.Count)
        {
            if (!pips_[index].isOn)
            {
                pips_[index].isOn = true;
            }
        }
    }

    protected void HandleOnPageCountChanged(int count)
    {
        // clear all of pips
        foreach (Transform child in PipContainer)
        {
            // Destroy takes effect at the end of the frame, so the old pips remain children until
            // then.
            Destroy(child.gameObject);
        }

        // A count of one page or none creates no pips.
        if (count > 1)
        {
            PagingContainer.gameObject.SetActive(true);
            pips_.Clear();
            for (int i = 0; i < count; ++i)
            {
                Toggle pip = Instantiate(PipPrefab);
                pip.GetComponent<RectTransform>().SetParent(PipContainer, false);
                // All pips share the container's ToggleGroup, so only one of them is on at a time.
                pip.group = PipContainer.GetComponent<ToggleGroup>();

                // Copied into a local inside the loop so that each lambda captures its own page
                // number instead of the shared loop variable.
                int pageNum = i + 1;
                pip.onValueChanged.AddListener((bool isOn) =>
                {
                    // The page changes only when the pip turns on and shows a different page,
                    // which stops the update from echoing back after HandleOnPageChanged sets a
                    // pip.
                    if (isOn && currentCategoryController_.CurrentPage != pageNum)
                    {
                        currentCategoryController_.CurrentPage = pageNum;
                    }
                });
                pips_.Add(pip);
            }
        }

        // enable pagin container
        PagingContainer.gameObject.SetActive(currentCategoryController_.HasPages && count > 1);
    }

    public void HandleClickNextPage()
    {
        currentCategoryController_.NextPage();
    }

    public void HandleClickPreviousPage()
    {
        currentCategoryController_.PreviousPage();
    }

    /// <summary>
    /// The purchase request is sent only if the socket check passes, but the popup is destroyed
    /// either way.
    /// </summary>
    public void HandlePurchaseClicked(string productId, int quantity)
    {
        if (GlobalServiceLocator.NetworkService.VerifySocketConnection())
        {
            GlobalServiceLocator.ShopService.PurchaseStoreProduct(productId, quantity);
        }

        Close();
    }

    /// <summary>
    /// The off event is ignored; only the toggle being set changes the category controller's sort
    /// order.
    /// </summary>
    public void HandleToggleSortTypeChronological(bool isSet)
    {
        if (isSet)
        {
            PlaySound("Sound/Common/ClickSound");
            currentCategoryController_.Sorting = ShopCategoryController.SortOrder.Chronological;
        }
    }

    public void HandleToggleSortTypeAlphabetical(bool isSet)
    {
        if (isSet)
        {
            PlaySound("Sound/Common/ClickSound");
            currentCategoryController_.Sorting = ShopCategoryController.SortOrder.Alphabetical;
        }
    }

    public void HandleClickClose()
    {
        PlaySound("Sound/Common/ClickSound");
        Close();
    }

    /// <summary>
    /// The object is destroyed rather than deactivated, so this instance cannot be reopened with
    /// ShowPopup.
    /// </summary>
    private void Close()
    {
        Destroy(gameObject);
    }

}
