/*
 * An IStore that talks to no purchasing backend. Its purchase, setup and runtime product calls
 * only log, and Initialize just sets the flag that IsInitialized reports, so code that waits for
 * readiness can proceed.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;

public class NullStore : IStore
{
    private bool initialized_ = false;
    public override void PurchaseProduct(string productId, int quantity)
    {
        Debug.LogWarningFormat("NullStore - PurchaseProduct {0} x {1}", productId, quantity);
    }

    /// <summary>
    /// Products are ignored entirely and not logged.
    /// </summary>
    public override void AddProduct(string productId, bool isConsumable)
    {
    }

    public override void Initialize()
    {
        Debug.LogWarning("NullStore - Initialize");
        initialized_ = true;
    }

    public override bool IsInitialized()
    {
        return initialized_;
    }

    public override void SetUsername(string username)
    {
        Debug.LogFormat("NullStore - SetUsername: {0}", username);
    }

    public override void SetEnvironment(string environment)
    {
        Debug.LogFormat("NullStore - SetEnvironment: {0}", environment);
    }
    
    public override void AddProductRuntime(string productId, bool isConsumable, Action onSuccess, Action<InitializationFailureReason> onFail)
    {
        // Neither onSuccess nor onFail is invoked.
        Debug.LogWarning("NullStore - AddProductRuntime");
    }
}
