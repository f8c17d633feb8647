/*
 * Shared base for store implementations built on Unity IAP. It collects product definitions in a
 * ConfigurationBuilder and passes itself as the listener to UnityPurchasing.Initialize. It keeps
 * the controller, username, environment and redeem URL that subclasses use when processing and
 * redeeming purchases. AddProduct must run before Initialize, which hands the builder over, while
 * AddProductRuntime needs the controller that a subclass's OnInitialized stores.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;
using Object = UnityEngine.Object;

public abstract class MobileStore : IStore, IStoreListener
{
    protected ConfigurationBuilder configBuilder_;
    protected IStoreController controller;
    protected IExtensionProvider extensions;
    /// <summary>
    /// Starts empty, so the subclass purchase check rejects purchases until SetUsername is called.
    /// </summary>
    protected string username_ = "";
    protected string redeemURL_;

    protected MonoBehaviour context_;
    protected string environment_ = "";

    public MobileStore(MonoBehaviour context, string redeemURL, string environment)
    {
        context_ = context;

        environment_ = environment;

        redeemURL_ = redeemURL;

        // Products added through AddProduct are held in this builder until Initialize passes it to
        // Unity IAP.
        configBuilder_ = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
    }

    public override void AddProduct(string productId, bool isConsumable)
    {
        Debug.LogFormat("Adding Product {0}, Consumable: {1}", productId, isConsumable);
        configBuilder_.AddProduct(productId, isConsumable ? ProductType.Consumable : ProductType.NonConsumable);
    }
    
    /// <summary>
    /// Adds one product through the live controller, so it requires the controller set by
    /// OnInitialized; the product's id is used as its store id as well.
    /// </summary>
    public override void AddProductRuntime(string productId, bool isConsumable, Action onSuccess, Action<InitializationFailureReason> onFail)
    {
        HashSet<ProductDefinition> productDefs = new HashSet<ProductDefinition>
        {
            new ProductDefinition(productId, productId, isConsumable ? ProductType.Consumable : ProductType.NonConsumable)
        };

        controller.FetchAdditionalProducts(productDefs,onSuccess, onFail);
    }

    public override void Initialize()
    {
        UnityPurchasing.Initialize(this, configBuilder_);
    }

    public override void SetUsername(string username)
    {
        username_ = username;
    }

    public override void SetEnvironment(string environment)
    {
        environment_ = environment;
    }

    public override bool IsInitialized()
    {
        // Both are set together only by a subclass's OnInitialized.
        return controller != null && extensions != null;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // The failure is only logged, and IsInitialized stays false.
        Debug.LogErrorFormat("MobileStore Initialization Failed: {0}", error);
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // A failure reported with no product raises no event.
        if (product != null)
        {
            Debug.LogErrorFormat("Purchase of {0} Failed: {1}", product.metadata.localizedTitle, failureReason.ToString());
            
            GlobalServiceLocator.ShopService.RaiseOnProductPurchaseFailedAtStore(product, failureReason);
        }
    }

    public abstract void OnInitialized(IStoreController controller, IExtensionProvider extensions);

    protected abstract IEnumerator RedeemProduct(Product product);

    public abstract PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
}

/// <summary>
/// Outer receipt layer; Payload holds the store-specific receipt JSON that subclasses parse.
/// </summary>
[Serializable]
public class MobileStoreReceiptData
{
    public string Store;
    public string TransactionID;
    public string Payload;
}
