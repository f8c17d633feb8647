/*
 * Abstract wrapper over a purchasing store: register products, initialize, set a username and
 * environment, and buy by product id and quantity.
 */
using System;
using UnityEngine.Purchasing;

public abstract class IStore
{
    public abstract void AddProduct(string productId, bool isConsumable);
    public abstract void PurchaseProduct(string productId, int quantity);

    public abstract void Initialize();
    public abstract bool IsInitialized();
    public abstract void SetUsername(string username);
    public abstract void SetEnvironment(string environment);

    /// <summary>
    /// Registers a product after start-up, reporting through onSuccess or onFail.
    /// </summary>
    public abstract void AddProductRuntime(string productId, bool isConsumable, Action onSuccess, Action<InitializationFailureReason> onFail);
}
