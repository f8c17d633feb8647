/*
 * Abstract base for the shop. Subclasses load the catalogue from XML, answer category and item
 * queries, and run purchases through the IStore they keep in store_. Each stage of a purchase,
 * from attempt and pending through result, store, internal or server failure and ask-to-buy
 * approval, is reported by invoking a delegate field through its Raise method.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using UnityEngine.Purchasing;



public abstract class IShopService : ILoaded<XmlDocument> {
    protected IStore store_;

    public IStore Store { get { return store_; } }

    /// <summary>
    /// Backed by a protected field that the public setter also writes, so outside code can set it
    /// too.
    /// </summary>
    protected bool isActivelyPurchasing;
    public bool IsActivelyPurchasing { get { return isActivelyPurchasing; } set { isActivelyPurchasing = value; } }
    
    /// <summary>
    /// These are public delegate fields, not events: any code can invoke them, or overwrite them
    /// with =, which drops every handler added before. Add handlers with += instead. The empty
    /// defaults let the Raise methods call them without a null check.
    /// </summary>
    public System.Action<Shop.CommonItemData, int> OnProductPurchaseAttempt = (Shop.CommonItemData a, int b) => { };
    public System.Action OnProductPurchasePending = () => { };
    public System.Action<ProductPurchaseResult> OnProductPurchaseResult = (ProductPurchaseResult a) => { };
    public System.Action<Product, PurchaseFailureReason> OnProductPurchaseFailedAtStore = (Product a, PurchaseFailureReason b) => { };
    public System.Action<ProductPurchaseInternalFailureReason> OnProductPurchaseFailedInternal = (ProductPurchaseInternalFailureReason a) => { };
    public System.Action OnProductPurchaseFailedAtBMGServer = () => { };
    public System.Action OnProductPurchaseAskToBuyPendingApproval = () => { };
    public System.Action OnShowPremiumPopup = () => { };

    public abstract void Load(XmlDocument data);
    public abstract bool IsPromo(string productId);
    public abstract void PurchaseStoreProduct(string productId, int quantity);
    public abstract void PurchasePromo(string productId, int quantity);

    public abstract List<Shop.Category> GetCategory();
    public abstract Shop.Category GetCategory(Shop.CategoryType category);

    public abstract bool HasCategory(int category);

    public abstract Shop.CommonItemData GetCommonData(Shop.CategoryType cat, int id);
    public abstract Shop.CommonItemData GetCommonData(string productId);
    /// <summary>
    /// Returns all items of one category keyed by an int, instead of a single item.
    /// </summary>
    public abstract Dictionary<int, Shop.CommonItemData> GetCommonData(Shop.CategoryType cat);
    public abstract bool ItemExists(Shop.CategoryType cat, int id);

    public abstract void Redeem(string code);
    public abstract void SetEnvironment(string environment);
    public abstract Shop.CategoryType ConvertProductItemTypeToShopCategoryType(ProductItem.ItemType productItemType);

    public abstract void ShowPremiumPopup();

    /// <summary>
    /// Protected, so only a subclass reports attempts and results; the failure, pending, approval
    /// and popup raisers below are public and callable from anywhere.
    /// </summary>
    protected void RaiseOnProductPurchaseAttempt(Shop.CommonItemData data, int quantity) {
        OnProductPurchaseAttempt(data, quantity);
    }

    public void RaiseOnProductPurchasePending() {
        OnProductPurchasePending();
    }

    protected void RaiseOnProductPurchaseResult(ProductPurchaseResult info) {
        OnProductPurchaseResult(info);
    }

    public void RaiseOnProductPurchaseFailedAtStore(Product product, PurchaseFailureReason failureReason) {
        OnProductPurchaseFailedAtStore(product, failureReason);
    }

    public void RaiseOnProductPurchaseFailedInternal(ProductPurchaseInternalFailureReason failureReason) {
        OnProductPurchaseFailedInternal(failureReason);
    }

    public void RaiseOnProductPurchaseFailedAtBMGServer() {
        OnProductPurchaseFailedAtBMGServer();
    }

    public void RaiseOnProductPurchaseAskToBuyPendingApproval() {
        OnProductPurchaseAskToBuyPendingApproval();
    }

    public void RaiseOnShowPremiumPopup() {
        OnShowPremiumPopup();
    }
}
