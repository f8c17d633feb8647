/*
 * Routes in-app purchases through the game server on Steam: PurchaseProduct checks that the
 * service locator is ready, that the Steam service is supported and initialized with a client, and
 * that the product is known. It then flags the shop as purchasing and sends a purchase message
 * over the network. Each failed check logs an error and reports a failure reason through the shop
 * service instead of throwing. The remaining IStore members are trivial or do nothing.
 */
using UnityEngine;
using UnityEngine.Purchasing;

public class SteamStore : IStore
{
    private bool initialized_;

    public override void PurchaseProduct(string productId, int quantity)
    {
        Debug.LogFormat("SteamStore - PurchaseProduct {0} x {1}", productId, quantity);

        // && short-circuits, so IsReady is checked before SteamService is touched; if any of the
        // three is false the purchase fails with StoreNotInitialized.
        if (GlobalServiceLocator.IsReady && GlobalServiceLocator.SteamService.IsSupported && GlobalServiceLocator.SteamService.IsInitialized)
        {
            if (GlobalServiceLocator.SteamService.Client != null)
            {
                // Rejects only when the product has no common data and is also not a promo, so a
                // promo id without shop data still goes through.
                if (GlobalServiceLocator.ShopService.GetCommonData(productId) == null && !GlobalServiceLocator.ShopService.IsPromo(productId))
                {
                    Debug.LogError("SteamStore.PurchaseProduct: FAIL. Not purchasing product. Product not found.");
                    GlobalServiceLocator.ShopService.RaiseOnProductPurchaseFailedInternal(ProductPurchaseInternalFailureReason.ProductNotFound);
                    return;
                }

                // Set before the message is sent; nothing in this method clears it or waits for a
                // reply.
                GlobalServiceLocator.ShopService.IsActivelyPurchasing = true;

                // Send this message
                GlobalServiceLocator.NetworkService.SendMessage(new Client.Home.PurchaseProductMessage(productId, quantity));
            }
            else
            {
                Debug.LogError("PurchaseProduct FAIL. Steam Client is null.");
                GlobalServiceLocator.ShopService.RaiseOnProductPurchaseFailedInternal(ProductPurchaseInternalFailureReason.StoreNotInitialized);
            }
        }
        else
        {
            Debug.LogError("PurchaseProduct FAIL. Steam Service not initialized.");
            GlobalServiceLocator.ShopService.RaiseOnProductPurchaseFailedInternal(ProductPurchaseInternalFailureReason.StoreNotInitialized);
        }
    }

    public override void AddProduct(string productId, bool isConsumable)
    {
    }

    public override void Initialize()
    {
        Debug.Log("SteamStore - Initialize");
        // No Steam check happens here, so IsInitialized reports true after the first call even if
        // Steam never started; later calls change nothing.
        if (!initialized_)
        {
            // We can always be initialized for steam..
            initialized_ = true;
        }
    }

    public override bool IsInitialized()
    {
        return initialized_;
    }
    
    public override void SetUsername(string username)
    {
    }
    
    public override void SetEnvironment(string environment)
    {
    }
    
    public override void AddProductRuntime(
        string productId, 
        bool isConsumable, 
        System.Action onSuccess, 
        System.Action<InitializationFailureReason> onFail
    )
    {
    }
}
