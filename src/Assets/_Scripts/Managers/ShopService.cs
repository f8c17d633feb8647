/*
 * Builds an in-memory shop catalog from an XML document and sends purchases either to a platform
 * store or to the game server. Load parses the XML and turns each category entry into a
 * Shop.Category. It then runs one loader per item kind, which converts XML items into
 * Shop.CommonItemData, files them in commonData_ by category and id, and indexes them by product
 * id in productIdMap_. MapProductId also registers USD product ids with store_, so those products
 * are known to store_ before any purchase. Purchases look up the product id and go to store_ or to
 * the server, whose results return through callbacks registered in the constructor.
 */
using BMG;
using Server;
using System;
using System.Collections.Generic;
using System.Xml;
using Client.Home;

public class ShopService : IShopService
{
    private IServiceLogger Logger = null;

    private INetworkService networkService_ = null;

    /// <summary>
    /// Replaced with a new list on each Load, so a list returned earlier by GetCategory() keeps the
    /// old categories.
    /// </summary>
    List<Shop.Category> shopCategories_ = new List<Shop.Category>();
    /// <summary>
    /// The outer key is the category and the inner key is the item id from the XML. Each loader
    /// creates its own inner dictionary, and Dictionary.Add throws if two items in one category
    /// share an id.
    /// </summary>
    Dictionary<Shop.CategoryType, Dictionary<int, Shop.CommonItemData>> commonData_ =
        new Dictionary<Shop.CategoryType, Dictionary<int, Shop.CommonItemData>>();

    /// <summary>
    /// Maps every non-empty free, paid and USD product id to its item. When two items share a
    /// product id, the first item loaded keeps it.
    /// </summary>
    Dictionary<string, Shop.CommonItemData> productIdMap_ = new Dictionary<string, Shop.CommonItemData>();

    /// <summary>
    /// Parsed XML kept after Load so IsPromo can search its PromotionIds.
    /// </summary>
    ShopXML.Shop shop = null;
        
    /* constructor */
    public ShopService(INetworkService networkService, SharedInfoProfile profile, PlatformConfig config, IServiceLogger logger)
    {
        // store_ handles USD purchases, product registration, the username and the environment.
        store_ = config.Store;
        Logger = logger;

        // Logger is dereferenced here, so a null logger throws during construction.
        Logger.IsEnabled = profile.ShopDebugEnabled;

        networkService_ = networkService;
        // Purchase results from the server arrive at HandleServerProductPurchaseResult and user
        // information at OnUserInformation.
        networkService_.RegisterCallback(MessageType.ProductPurchaseResult, HandleServerProductPurchaseResult);
        networkService_.RegisterCallback(MessageType.UserInformation, OnUserInformation);
    }

    /// <summary>
    /// Rebuilds the whole catalog from doc, discarding earlier items and product-id mappings.
    /// Product ids already passed to store_.AddProduct are not removed here.
    /// </summary>
    public override void Load(XmlDocument doc)
    {
        // Clearing first lets each loader Add its category key again; without it a second Load
        // would throw on the duplicate key.
        commonData_.Clear();
        productIdMap_.Clear();
        shop = null;
        shop = ShopXML.Load(doc);
        Logger.Log("shop loaded " + shop);

        // Categories must exist before the loaders below run, because the character, pet, death
        // animation and taunt loaders read fit behaviors through GetCategory.
        shopCategories_ = new List<Shop.Category>();
        foreach (ShopXML.ShopCategory c in shop.categories)
        {
            Shop.Category cat = new Shop.Category((Shop.CategoryType)c.Type, c.Name);
            cat.ItemScale = c.ItemScale;
            cat.MaxQuantity = c.MaxQuantity;
            // A non-positive column or row count falls back to a 5 by 2 grid. For example, Columns
            // 0 and Rows 3 gives 5 columns and 3 rows.
            cat.Columns = c.Columns > 0 ? c.Columns : 5;
            cat.Rows = c.Rows > 0 ? c.Rows : 2;
            cat.ManualSort = c.ManualSort;
            cat.FitBehavior = (SalemLWF.FitBehavior)c.FitBehavior;
            cat.PreviewFitBehavior = (SalemLWF.FitBehavior)c.PreviewFitBehavior;
            shopCategories_.Add(cat);
        }

        // Each loader adds one category key. The order matters for MapProductId: when a product id
        // is shared, the item from the earlier loader wins, so characters take precedence over
        // pets, and so on down the list.
        LoadCharacterData(shop.shopCharacters.Characters);
        LoadPetData(shop.shopPets.Pets);
        LoadBackgroundData(shop.shopBackgrounds.Backgrounds);
        LoadHouseData(shop.shopHouses.Houses);
        LoadLobbyIconData(shop.shopLobbyIcons.LobbyIcons);
        LoadDeathAnimationData(shop.shopDeathAnimations.DeathAnimations);
        LoadScrollData(shop.shopScrolls.Scrolls);
        LoadTauntData(shop.shopTaunts.Taunts);
        LoadPackData(shop.shopPacks.Packs);
        LoadCurrencyData(shop.shopCurrencyItems.CurrencyItems);
        LoadAccountItems(shop.shopAccountItems.AccountItems);
        LoadPotionItems(shop.shopPotions.Potions);
        // Promotion ids are not catalog items; they are only registered with store_.
        LoadPromotionItems(shop.PromotionIds);
    }

    /// <summary>
    /// Copies the fields every item kind shares. The loaders then add kind-specific preview data,
    /// images and the category type.
    /// </summary>
    private Shop.CommonItemData CreateShopItem(ShopXML.ShopItem shopXmlItem)
    {
        return new Shop.CommonItemData
        {
            Name = shopXmlItem.Name.ToString(),
            id = shopXmlItem.id,
            ManualSortId = shopXmlItem.ManualSortId,
            FreeCurrency = shopXmlItem.FreeCurrency,
            PaidCurrency = shopXmlItem.PaidCurrency,
            FreeProductId = shopXmlItem.FreeProductId,
            PaidProductId = shopXmlItem.PaidProductId,
            USD = shopXmlItem.USD,
            USDProductId = shopXmlItem.USDProductId,
            IsReferAFriend = shopXmlItem.IsReferAFriend,
            ReferralsNeeded = shopXmlItem.ReferralsNeeded,
            IsPack = shopXmlItem.IsPack,
            PackId = shopXmlItem.PackId,
            IsConsumable = shopXmlItem.Consumable,
            PromotionalItemType = shopXmlItem.PromotionalItemType,
            XMLAssetList = shopXmlItem.XmlAssetList,
            ApplyXmlSizeAndPositioning = shopXmlItem.ApplyXmlSizeAndPositioning,
            IsHorizontalLayout = shopXmlItem.IsHorizontalLayout
        };
    }

    /// <summary>
    /// Houses and backgrounds store two images, day file first, so index 0 is day and index 1 is
    /// night.
    /// </summary>
    private void LoadHouseData(ShopXML.House[] houses)
    {
		commonData_.Add(Shop.CategoryType.House, new Dictionary<int, Shop.CommonItemData>());
        foreach (ShopXML.House house in houses)
        {
            Shop.CommonItemData HouseData = CreateShopItem(house);
			HouseData.Images.Add(house.DayFile);
			HouseData.Images.Add(house.NightFile);
			HouseData.ItemCategoryType = Shop.CategoryType.House;
            commonData_[Shop.CategoryType.House].Add(HouseData.id, HouseData);
            MapProductId(HouseData);
        }
        Logger.LogFormat("Loaded {0} Houses.", commonData_[Shop.CategoryType.House].Count);
    }

    /// <summary>
    /// Characters, pets, death animations and taunts share one shape: the XML File is both the
    /// preview and the full LWF name, and the category's fit behaviors are copied onto each item.
    /// </summary>
    private void LoadCharacterData(ShopXML.Character[] characters)
    {
        Shop.CategoryType category = Shop.CategoryType.Character;
        // Returns null if the XML defines no Character category. The loop then dereferences it, so
        // the XML must contain this category whenever it lists any characters.
        var categoryStat = GetCategory(category);

        commonData_.Add(category, new Dictionary<int, Shop.CommonItemData>());
        foreach (ShopXML.Character character in characters)
        {
            Shop.CommonItemData characterData = CreateShopItem(character);
            characterData.PreviewLWFName = character.File;
            // Characters use the same TopIdle animation for both preview and full display.
            characterData.PreviewLWFAnimation = "TopIdle";
            characterData.LWFName = character.File;
            characterData.LWFAnimation = "TopIdle";
            characterData.ItemCategoryType = category;
            characterData.FitBehavior = categoryStat.FitBehavior;
            characterData.PreviewFitBehavior = categoryStat.PreviewFitBehavior;
            commonData_[category].Add(characterData.id, characterData);
            MapProductId(characterData);
        }
        Logger.LogFormat("Loaded {0} Characters.", commonData_[category].Count);
    }

    private void LoadPetData(ShopXML.Pet[] pets)
    {
        Shop.CategoryType category = Shop.CategoryType.Pet;
        var categoryStat = GetCategory(category);

        commonData_.Add(category, new Dictionary<int, Shop.CommonItemData>());
        foreach (ShopXML.Pet pet in pets)
        {
            Shop.CommonItemData petData = CreateShopItem(pet);
            petData.PreviewLWFName = pet.File;
            petData.PreviewLWFAnimation = "TopIdle";
            petData.LWFName = pet.File;
            petData.LWFAnimation = "TopIdle";
            petData.ItemCategoryType = category;
            petData.FitBehavior = categoryStat.FitBehavior;
            petData.PreviewFitBehavior = categoryStat.PreviewFitBehavior;
            commonData_[category].Add(petData.id, petData);
            MapProductId(petData);
        }
        Logger.LogFormat("Loaded {0} Pets.", commonData_[category].Count);
    }

    private void LoadBackgroundData(ShopXML.Background[] backgrounds)
    {
		commonData_.Add(Shop.CategoryType.Background, new Dictionary<int, Shop.CommonItemData>());
        foreach (ShopXML.Background background in backgrounds)
        {
			Shop.CommonItemData backgroundData = CreateShopItem(background);
			backgroundData.Images.Add(background.DayFile);
			backgroundData.Images.Add(background.NightFile);
			backgroundData.ItemCategoryType = Shop.CategoryType.Background;
			commonData_[Shop.CategoryType.Background].Add(backgroundData.id, backgroundData);
            MapProductId(backgroundData);
        }
		Logger.LogFormat("Loaded {0} Backgrounds.", commonData_[Shop.CategoryType.Background].Count);
    }

    /// <summary>
    /// Lobby icons, like scrolls, store a single image taken from File.
    /// </summary>
    private void LoadLobbyIconData(ShopXML.LobbyIcon[] icons)
    {
		commonData_.Add(Shop.CategoryType.LobbyIcon, new Dictionary<int, Shop.CommonItemData>());
        foreach (ShopXML.LobbyIcon icon in icons)
        {
			Shop.CommonItemData iconData = CreateShopItem(icon);
			iconData.Images.Add(icon.File);
			iconData.ItemCategoryType = Shop.CategoryType.LobbyIcon;
			commonData_[Shop.CategoryType.LobbyIcon].Add(iconData.id, iconData);
            MapProductId(iconData);
        }
		Logger.LogFormat("Loaded {0} Icons.", commonData_[Shop.CategoryType.LobbyIcon].Count);
    }

    private void LoadDeathAnimationData(ShopXML.DeathAnimation[] deathAnimations)
    {
        Shop.CategoryType category = Shop.CategoryType.DeathAnimation;
        var categoryStat = GetCategory(category);

        commonData_.Add(category, new Dictionary<int, Shop.CommonItemData>());
        foreach (ShopXML.DeathAnimation deathAnimation in deathAnimations)
        {
            Shop.CommonItemData deathAnimationData = CreateShopItem(deathAnimation);
            deathAnimationData.PreviewLWFName = deathAnimation.File;
            // Unlike characters and pets, the animation name comes from each XML entry.
            deathAnimationData.PreviewLWFAnimation = deathAnimation.DeathAnimationName;
            deathAnimationData.LWFName = deathAnimation.File;
            deathAnimationData.LWFAnimation = deathAnimation.DeathAnimationName;
            deathAnimationData.ItemCategoryType = category;
            deathAnimationData.FitBehavior = categoryStat.FitBehavior;
            deathAnimationData.PreviewFitBehavior = categoryStat.PreviewFitBehavior;
            commonData_[category].Add(deathAnimationData.id, deathAnimationData);
            MapProductId(deathAnimationData);
        }
        Logger.LogFormat("Loaded {0} Death Animations.", commonData_[category].Count);
    }

    private void LoadScrollData(ShopXML.Scroll[] scrolls)
    {
		commonData_.Add(Shop.CategoryType.Scroll, new Dictionary<int, Shop.CommonItemData>());
        foreach (ShopXML.Scroll scroll in scrolls)
        {
			Shop.CommonItemData scrollData = CreateShopItem(scroll);
			scrollData.Images.Add(scroll.File);
			scrollData.ItemCategoryType = Shop.CategoryType.Scroll;
			commonData_[Shop.CategoryType.Scroll].Add(scrollData.id, scrollData);
            MapProductId(scrollData);
        }
		Logger.LogFormat("Loaded {0} Scrolls.", commonData_[Shop.CategoryType.Scroll].Count);
    }

    private void LoadTauntData(ShopXML.Taunt[] taunts)
    {
        Shop.CategoryType category = Shop.CategoryType.Taunt;
        var categoryStat = GetCategory(category);

        commonData_.Add(category, new Dictionary<int, Shop.CommonItemData>());
        foreach (ShopXML.Taunt taunt in taunts)
        {
            Shop.CommonItemData tauntData = CreateShopItem(taunt);
            tauntData.PreviewLWFName = taunt.File;
            // Taunts use different animations: Preview in the small preview and FullPreview in the
            // full view.
            tauntData.PreviewLWFAnimation = "Preview";
            tauntData.LWFName = taunt.File;
            tauntData.LWFAnimation = "FullPreview";
            tauntData.ItemCategoryType = category;
            tauntData.FitBehavior = categoryStat.FitBehavior;
            tauntData.PreviewFitBehavior = categoryStat.PreviewFitBehavior;
			commonData_[category].Add(tauntData.id, tauntData);
			MapProductId(tauntData);
        }
        Logger.LogFormat("Loaded {0} Taunts.", commonData_[category].Count);
    }
    
    /// <summary>
    /// Only entries flagged AvailableOnSteam are kept, so the logged count covers loaded items
    /// rather than XML entries; for example, 5 entries with 2 flagged logs 2.
    /// </summary>
    void LoadCurrencyData(ShopXML.CurrencyItem[] currencyItems)
    {
        commonData_.Add(Shop.CategoryType.TownPoints, new Dictionary<int, Shop.CommonItemData>());
        foreach (ShopXML.CurrencyItem currency in currencyItems)
        {
            if (currency.AvailableOnSteam)
            {
                Shop.CommonItemData currencyData = CreateShopItem(currency);
                currencyData.XMLAssetList = currency.XmlAssetList;
                currencyData.ItemCategoryType = Shop.CategoryType.TownPoints;
                // PaidCurrencyValue is set only for currency items; CreateShopItem does not copy
                // it.
                currencyData.PaidCurrencyValue = currency.PaidCurrencyValue;
                currencyData.AvailableOnSteam = currency.AvailableOnSteam;

                commonData_[Shop.CategoryType.TownPoints].Add(currencyData.id, currencyData);
                MapProductId(currencyData);
            }
        }
        Logger.LogFormat("Loaded {0} Currency Items.", commonData_[Shop.CategoryType.TownPoints].Count);

    }

	private void LoadPackData(ShopXML.Pack[] packs)
	{
		commonData_.Add(Shop.CategoryType.Pack, new Dictionary<int, Shop.CommonItemData>());
		foreach (ShopXML.Pack pack in packs)
		{
            Shop.CommonItemData packData = CreateShopItem(pack);
            packData.XMLAssetList = pack.XmlAssetList;
            packData.ItemCategoryType = Shop.CategoryType.Pack;
            commonData_[Shop.CategoryType.Pack].Add(packData.id, packData);
			MapProductId(packData);
		}
		Logger.LogFormat("Loaded {0} Packs.", commonData_[Shop.CategoryType.Pack].Count);
    }

    /// <summary>
    /// Filters on AvailableOnSteam the same way as LoadCurrencyData. Skipped entries add nothing to
    /// commonData_ or productIdMap_.
    /// </summary>
    void LoadAccountItems(ShopXML.AccountItem[] accountItems)
    {
        commonData_.Add(Shop.CategoryType.Account, new Dictionary<int, Shop.CommonItemData>());
        foreach (ShopXML.AccountItem account in accountItems)
        {
            if (account.AvailableOnSteam)
            {
                Shop.CommonItemData accountData = CreateShopItem(account);
                accountData.XMLAssetList = account.XmlAssetList;
                accountData.ItemCategoryType = Shop.CategoryType.Account;
                accountData.AvailableOnSteam = account.AvailableOnSteam;

                commonData_[Shop.CategoryType.Account].Add(accountData.id, accountData);
                MapProductId(accountData);
            }
        }
        Logger.LogFormat("Loaded {0} Account Items.", commonData_[Shop.CategoryType.Account].Count);
    }

    void LoadPotionItems(ShopXML.Potion[] potionItems)
    {
        commonData_.Add(Shop.CategoryType.Potion, new Dictionary<int, Shop.CommonItemData>());
        foreach (ShopXML.Potion potion in potionItems)
        {
            Shop.CommonItemData potionData = CreateShopItem(potion);
            potionData.XMLAssetList = potion.XmlAssetList;
            potionData.ItemCategoryType = Shop.CategoryType.Potion;
            commonData_[Shop.CategoryType.Potion].Add(potionData.id, potionData);
            MapProductId(potionData);
        }
        Logger.LogFormat("Loaded {0} Potion Items.", commonData_[Shop.CategoryType.Potion].Count);
    }

    /// <summary>
    /// Each promotion id goes to store_ as consumable but is not added to productIdMap_.
    /// PurchaseStoreProduct therefore rejects it unless some item also uses that id, so promotions
    /// are bought through PurchasePromo.
    /// </summary>
    void LoadPromotionItems(string[] promotionItems)
    {
        foreach (var productId in promotionItems) {
            store_.AddProduct(productId, true);
        }
        Logger.LogFormat("Loaded {0} Promotion Items.", promotionItems.Length);
    }

    /// <summary>
    /// The three product ids are checked independently, so one item can be reached under up to
    /// three keys.
    /// </summary>
    private void MapProductId(Shop.CommonItemData item)
    {
        if (!string.IsNullOrEmpty(item.FreeProductId) && !productIdMap_.ContainsKey(item.FreeProductId))
        {
            productIdMap_.Add(item.FreeProductId, item);
        }

        if (!string.IsNullOrEmpty(item.PaidProductId) && !productIdMap_.ContainsKey(item.PaidProductId))
        {
            productIdMap_.Add(item.PaidProductId, item);
        }

        // Only USD ids are registered with store_, and only on first mapping. A repeated USD id is
        // therefore registered once, with the first item's consumable flag.
        if (!string.IsNullOrEmpty(item.USDProductId) && !productIdMap_.ContainsKey(item.USDProductId))
        {
            productIdMap_.Add(item.USDProductId, item);
            store_.AddProduct(item.USDProductId, item.IsConsumable);
        }
    }

    /// <summary>
    /// Matches by substring: returns true if any promotion id contains productId, so productId
    /// "pack" matches a promotion id "starter_pack". shop is read here, so Load must have run.
    /// </summary>
    public override bool IsPromo(string productId)
    {
        if (!string.IsNullOrEmpty(productId))
        {
            if (Array.Exists(shop.PromotionIds, f => f.Contains(productId)))
            {
                return true;
            }
            return false;
        } else
        {
            Logger.LogWarningFormat("Unknown Product Id: {0}", productId);
            return false;
        }
    }

    /// <summary>
    /// No catalog lookup is made. The attempt event is raised with a null item and quantity 0
    /// before store_ is asked to buy the product.
    /// </summary>
    public override void PurchasePromo(string productId, int quantity)
    {
        if (!string.IsNullOrEmpty(productId))
        {
            RaiseOnProductPurchaseAttempt(null, 0);
            store_.PurchaseProduct(productId, quantity);
        } else
        {
            Logger.LogWarningFormat("Unknown Product Id: {0}", productId);
        }
    }

    /// <summary>
    /// The route depends on which product ids the item has, checked in order: USD first, then free
    /// or paid. An item that has both a USDProductId and a PaidProductId goes to store_ even when
    /// productId is its paid id, and that paid id is what store_ receives.
    /// </summary>
    public override void PurchaseStoreProduct(string productId, int quantity)
    {
        // Zero or negative quantities stop here, before any event is raised.
        if (quantity < 1)
        {
            Logger.LogWarningFormat("Quantity must be greater than zero. Quantity: {0}", quantity);
            return;
        }

        if (!productIdMap_.ContainsKey(productId))
        {
            Logger.LogErrorFormat("Unknown Product Id: {0}", productId);
            return;
        }

        Shop.CommonItemData item = productIdMap_[productId];
        if (!string.IsNullOrEmpty(item.USDProductId))
        {
            RaiseOnProductPurchaseAttempt(item, quantity);
            store_.PurchaseProduct(productId, quantity);
        }
        else if (!string.IsNullOrEmpty(item.FreeProductId) || !string.IsNullOrEmpty(item.PaidProductId))
        {
            // The flag is set on the service held by GlobalServiceLocator before the request is
            // sent. The server's reply arrives through HandleServerProductPurchaseResult.
            GlobalServiceLocator.ShopService.IsActivelyPurchasing = true;
            RaiseOnProductPurchaseAttempt(item, quantity);
            networkService_.SendMessage(new PurchaseProductMessage(productId, quantity));
        }
        else
        {
            Logger.LogErrorFormat("Product Id {0} is not correctly configured. It must have either a USDProductId, FreeProductId, or PaidProductId.", productId);
        }
    }

    /// <summary>
    /// Sends the code to the server unchanged, without local validation.
    /// </summary>
    public override void Redeem(string code)
    {
        networkService_.SendMessage(new RedeemCodeMessage(code));
    }
    
    /// <summary>
    /// The cast relies on only ProductPurchaseResult messages being routed here, which matches the
    /// registration in the constructor.
    /// </summary>
    protected void HandleServerProductPurchaseResult(Server.BaseMessage msg)
    {
        ProductPurchaseResultMessage typedMessage = (ProductPurchaseResultMessage)msg;
        RaiseOnProductPurchaseResult(typedMessage.Result);
    }

    /// <summary>
    /// Forwards the username from the server's user information message to store_.
    /// </summary>
    protected void OnUserInformation(BaseMessage msg)
    {
        UserInformationMessage userInfoMsg = (UserInformationMessage)msg;
        store_.SetUsername(userInfoMsg.Username);
    }

    public override void SetEnvironment(string environment)
    {
        store_.SetEnvironment(environment);
    }

	/// <summary>
	/// AccountFeature and AccountItem both map to Account, and Currency maps to TownPoints.
	/// Promotion has no category, so it shares the default branch, which logs a warning and returns
	/// Undefined.
	/// </summary>
	public override Shop.CategoryType ConvertProductItemTypeToShopCategoryType(ProductItem.ItemType productItemType)
	{
        switch (productItemType)
        {
            case ProductItem.ItemType.AccountFeature:
                return Shop.CategoryType.Account;
            case ProductItem.ItemType.AccountItem:
                return Shop.CategoryType.Account;
            case ProductItem.ItemType.Background:
                return Shop.CategoryType.Background;
            case ProductItem.ItemType.Character:
                return Shop.CategoryType.Character;
            case ProductItem.ItemType.DeathAnimation:
                return Shop.CategoryType.DeathAnimation;
            case ProductItem.ItemType.House:
                return Shop.CategoryType.House;
            case ProductItem.ItemType.LobbyIcon:
                return Shop.CategoryType.LobbyIcon;
            case ProductItem.ItemType.Pack:
                return Shop.CategoryType.Pack;
            case ProductItem.ItemType.Pet:
                return Shop.CategoryType.Pet;
            case ProductItem.ItemType.Potion:
                return Shop.CategoryType.Potion;
            case ProductItem.ItemType.Scroll:
                return Shop.CategoryType.Scroll;
            case ProductItem.ItemType.Taunt:
                return Shop.CategoryType.Taunt;
            case ProductItem.ItemType.Currency:
                return Shop.CategoryType.TownPoints;
            case ProductItem.ItemType.Promotion:
            default:
                UnityEngine.Debug.LogWarningFormat("Unrecognized ProductItem.ItemType: {0}", productItemType);
                return Shop.CategoryType.Undefined;
        }
    }
    
    /// <summary>
    /// Returns the live list, not a copy, so changes made by the caller affect this service until
    /// the next Load replaces it.
    /// </summary>
    public override List<Shop.Category> GetCategory()
    {
        return shopCategories_;
    }

    /// <summary>
    /// Returns the first category of that type, or null if there is none.
    /// </summary>
    public override Shop.Category GetCategory(Shop.CategoryType category)
    {
        return shopCategories_.Find(a => a.Type == category);
    }

    /// <summary>
    /// Compares against the integer value of each category type.
    /// </summary>
    public override bool HasCategory(int category)
    {
        return shopCategories_.Find(a => (int)a.Type == category) != null;
    }

    /// <summary>
    /// Uses the indexer directly, so a missing category or id throws KeyNotFoundException; call
    /// ItemExists first when unsure.
    /// </summary>
    public override Shop.CommonItemData GetCommonData(Shop.CategoryType cat, int id)
    {
        return commonData_[cat][id];
    }

    /// <summary>
    /// Returns null for an unknown product id; a null productId makes ContainsKey throw.
    /// </summary>
    public override Shop.CommonItemData GetCommonData(string productId)
    {
        if (productIdMap_.ContainsKey(productId))
        {
            return productIdMap_[productId];
        }
        return null;
    }

    /// <summary>
    /// Returns the stored dictionary itself, or null for a category that no loader added.
    /// </summary>
    public override Dictionary<int, Shop.CommonItemData> GetCommonData(Shop.CategoryType cat)
    {
        if (commonData_.ContainsKey(cat))
        {
            return commonData_[cat];
        }
        return null;
    }

    /// <summary>
    /// Checks both levels, so it returns false instead of throwing for an unknown category or id.
    /// </summary>
    public override bool ItemExists(Shop.CategoryType cat, int id)
    {
        return commonData_.ContainsKey(cat) && commonData_[cat].ContainsKey(id);
    }

    /// <summary>
    /// Only raises the event; showing the popup is left to its subscribers.
    /// </summary>
    public override void ShowPremiumPopup()
    {
        RaiseOnShowPremiumPopup();
    }
}
