/*
 * Handles Google Play purchases through Unity IAP. PurchaseProduct checks the store state, the
 * product and the username before asking the controller to start a purchase, and the store later
 * reports the outcome through ProcessPurchase. When the ShopService flag shows no purchase was
 * started through PurchaseProduct, ProcessPurchase closes out items the user already owns.
 * Otherwise it marks the purchase pending and starts the RedeemProduct coroutine on the host
 * MonoBehaviour. RedeemProduct unwraps the nested receipt JSON and posts it with the account name
 * and environment to the redeem URL. It confirms the pending purchase only when the server reply
 * contains the success text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GooglePlayStore : MobileStore
{
    public GooglePlayStore(MonoBehaviour context, string redeemURL, string environment) : base(context, redeemURL, environment)
    {
    }

    /// <summary>
    /// Stores the controller and extensions that IsInitialized checks; until this runs,
    /// PurchaseProduct reports StoreNotInitialized.
    /// </summary>
    public override void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("MobileStore Initialized");
        this.controller = controller;
        this.extensions = extensions;
    }

    public override void PurchaseProduct(string productId, int quantity)
    {
        if (IsInitialized())
        {
            // Set before the checks below so ProcessPurchase can tell a purchase started here from
            // one the store delivers on its own.
            GlobalServiceLocator.ShopService.IsActivelyPurchasing = true;

            Product product = controller.products.WithID(productId);

            if(product == null)
            {
                Debug.Log("PurchaseProduct: FAIL. Not purchasing product. Product was not found.");
                GlobalServiceLocator.ShopService.RaiseOnProductPurchaseFailedInternal(ProductPurchaseInternalFailureReason.ProductNotFound);
                return;
            }

            if (!product.availableToPurchase)
            {
                Debug.Log("PurchaseProduct: FAIL. Not purchasing product. Product is not available for purchase.");
                GlobalServiceLocator.ShopService.RaiseOnProductPurchaseFailedInternal(ProductPurchaseInternalFailureReason.ProductUnavailableForPurchase);
                return;
            }

            // A username of only whitespace also counts as empty; RedeemProduct posts this value
            // as accountName.
            if (string.IsNullOrEmpty(username_.Trim()))
            {
                Debug.LogFormat("PurchaseProduct: FAIL. Not purchasing product, username was empty. Product: {0}",product.definition.id);
                GlobalServiceLocator.ShopService.RaiseOnProductPurchaseFailedInternal(ProductPurchaseInternalFailureReason.UsernameEmpty);
                return;
            }
            
            Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
            // Returns at once; the outcome arrives later through ProcessPurchase or
            // OnPurchaseFailed.
            controller.InitiatePurchase(product);
        }
        else
        {
            Debug.Log("PurchaseProduct FAIL. Store not initialized.");
            GlobalServiceLocator.ShopService.RaiseOnProductPurchaseFailedInternal(ProductPurchaseInternalFailureReason.StoreNotInitialized);
        }
    }

    /// <summary>
    /// Complete tells Unity IAP the transaction is finished, while Pending keeps it open until
    /// ConfirmPendingPurchase is called after the server redeems it.
    /// </summary>
    public override PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        Debug.Log("Purchase OK: " + e.purchasedProduct.definition.id);
        Debug.Log("Receipt: " + e.purchasedProduct.receipt);
        Debug.LogFormat("Process purchase for store id: {0}|{1}", e.purchasedProduct.definition.id, e.purchasedProduct.metadata.localizedTitle);

        Shop.CommonItemData commonData = GlobalServiceLocator.ShopService.GetCommonData(e.purchasedProduct.definition.id);

        // Ids with no shop data are redeemed only when they are promo items; any other unknown id
        // is returned as Pending without being sent to the server.
        if (commonData == null)
        {
            if (GlobalServiceLocator.ShopService.IsPromo(e.purchasedProduct.definition.id))
            {
                GlobalServiceLocator.ShopService.RaiseOnProductPurchasePending();
                context_.StartCoroutine(RedeemProduct(e.purchasedProduct));
            }

            return PurchaseProcessingResult.Pending;
        }
        
        // Let's make sure user doesn't re-purchase an item they already own.
        if (!GlobalServiceLocator.ShopService.IsActivelyPurchasing)
        {
            // The ownership check covers only non-consumables that have a USD product id; anything
            // else without an id falls straight through to redemption.
            if(!commonData.IsConsumable && !string.IsNullOrEmpty(commonData.USDProductId))
            {
                // Only Pack and AccountItem types are checked below; every other type falls
                // through to redemption.
                UserItemType type = GlobalServiceLocator.UserService.ConvertShopCategoryTypeToUserItemType(commonData.ItemCategoryType);
                
                // Non-consumable
                switch (type)
                {
                    case UserItemType.Pack:
                        // Packs are looked up in the inventory by their shop id.
                        if(GlobalServiceLocator.UserService.Inventory.OwnsItem(type, commonData.id))
                        {
                            Debug.LogFormat("User already owns pack {0}. Skipping store refresh.", commonData.Name);
                            return PurchaseProcessingResult.Complete;
                        }
                        break;
                    case UserItemType.AccountItem:
                        // Account items are matched by product id against account flags or
                        // inventory; an id not listed here falls through to redemption.
                        switch (commonData.USDProductId)
                        {
                            case "29900200":
                                if (GlobalServiceLocator.UserService.AccountFlags.OwnsCoven)
                                {
                                    Debug.Log("User already owns Coven. Skipping store refresh.");
                                    return PurchaseProcessingResult.Complete;
                                }
                                break;
                            case "29900500":
                                if (GlobalServiceLocator.UserService.AccountFlags.OwnsMobilePremium)
                                {
                                    Debug.Log("User already owns Mobile Premium. Skipping store refresh.");
                                    return PurchaseProcessingResult.Complete;
                                }
                                break;
                            case "29900600":
                                // Both flags must be owned before this id is skipped; owning only
                                // one still redeems the purchase.
                                if (GlobalServiceLocator.UserService.AccountFlags.OwnsMobilePremium &&
                                    GlobalServiceLocator.UserService.AccountFlags.OwnsCoven)
                                {
                                    Debug.Log("User already owns Mobile Premium + Coven. Skipping store refresh.");
                                    return PurchaseProcessingResult.Complete;
                                }
                                break;
                            case "22300000":
                                // Looks up item id 0 under AccountItem, the same check the
                                // consumable branch below makes for this product id.
                                if (GlobalServiceLocator.UserService.Inventory.OwnsItem(type, 0))
                                {
                                    Debug.Log("User already owns Name Change. Skipping store refresh.");
                                    return PurchaseProcessingResult.Complete;
                                }
                                break;
                        }
                        break;
                }
            }
            // Consumable
            else if(commonData.IsConsumable && !string.IsNullOrEmpty(commonData.USDProductId))
            {
                // Name changes
                if (commonData.USDProductId == "22300000" && GlobalServiceLocator.UserService.Inventory.OwnsItem(UserItemType.AccountItem, 0))
                {
                    // Closes the transaction without sending it to the server when that item is
                    // already held.
                    return PurchaseProcessingResult.Complete;
                }
            }
        }
        
        // Reached for purchases started through PurchaseProduct and for items not already owned;
        // the transaction stays Pending until RedeemProduct confirms it.
        GlobalServiceLocator.ShopService.RaiseOnProductPurchasePending();
        
        // If all is well, redeem product
        context_.StartCoroutine(RedeemProduct(e.purchasedProduct));

        return PurchaseProcessingResult.Pending;
    }

    protected override IEnumerator RedeemProduct(Product product)
    {
        WWWForm redeemForm = new WWWForm();

        // A product without a receipt is posted with an empty productID and receipt.
        string receiptString = "";
        string productID = "";

        if (product.hasReceipt)
        {
            // The Unity receipt carries a Payload string, which is JSON with its own json field
            // holding the Play purchase data, so each layer is parsed separately: receipt, then
            // Payload, then json, then productId.
            MobileStoreReceiptData mappedReceiptData = JsonUtility.FromJson<MobileStoreReceiptData>(product.receipt);
            
            GooglePlayStoreReceiptData playStoreReceiptData = JsonUtility.FromJson<GooglePlayStoreReceiptData>(mappedReceiptData.Payload);
            GooglePlayStoreJsonData playStoreJsonData = JsonUtility.FromJson<GooglePlayStoreJsonData>(playStoreReceiptData.json);
            // Only the inner purchase data string, not the whole receipt, is sent as the receipt
            // field.
            receiptString = playStoreReceiptData.json;

            // productID stays empty when the purchase data has no productId.
            if (!string.IsNullOrEmpty(playStoreJsonData.productId))
            {
                productID = playStoreJsonData.productId;
            }
        }

        redeemForm.AddField("env", environment_);
        redeemForm.AddField("accountName", username_);
        redeemForm.AddField("productID", productID);
        redeemForm.AddField("receipt", receiptString);
        
        Debug.LogFormat("Receipt: {0}", receiptString);

        using (UnityWebRequest webRequest = UnityWebRequest.Post(redeemURL_, redeemForm))
        {
            Debug.LogFormat("Submitting : {0}", Encoding.UTF8.GetString(redeemForm.data));

            // The coroutine pauses here until the request finishes; the using block disposes the
            // request afterwards.
            yield return webRequest.SendWebRequest();

            if (webRequest.isNetworkError || webRequest.isHttpError)
            {
                Debug.Log(webRequest.error);
                GlobalServiceLocator.ShopService.RaiseOnProductPurchaseFailedAtBMGServer();
            }
            else
            {
                Debug.LogFormat("Redeem Result: {0}", webRequest.downloadHandler.text);

                string result = webRequest.downloadHandler.text;

                // Success is detected by a substring match on the body; any other text, including
                // an empty body, raises the server failure event and leaves the purchase pending.
                if (result.Contains("Successful purchase."))
                {
                    // Closes the pending transaction that ProcessPurchase left open.
                    controller.ConfirmPendingPurchase(product);
                }
                else
                {
                    Debug.LogFormat("Server error redeeming purchased product: {0}", result);

                    GlobalServiceLocator.ShopService.RaiseOnProductPurchaseFailedAtBMGServer();
                }
            }
        }
    }
}

/// <summary>
/// Middle receipt layer parsed from the Payload; JsonUtility fills fields by name, so these names
/// must match the JSON keys.
/// </summary>
[Serializable]
public class GooglePlayStoreReceiptData
{
    public string json;
    public string signature;
    public string Payload;
}

/// <summary>
/// Purchase data parsed from the json field; only productId is read in RedeemProduct.
/// </summary>
[Serializable]
public class GooglePlayStoreJsonData
{
    public bool autoRenewing;
    public string orderId;
    public string packageName;
    public string productId;
    public int purchaseState;
    public string purchaseToken;
}
