// Stand-in for the Google Play billing plugin: unpaid, nothing is owned and every purchase fails.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class AndroidInAppPurchase
{
    // ProvideContent, RestoreContent and InAppValidation never fire: nothing is ever paid.
    public static event Action<string> BeginProcessing;
    public static event Action<string> ProvideContent;
    public static event Action<string> RestoreContent;
    public static event Action<bool> FinishTransaction;
    public static event Action<string, string> InAppValidation;

    // Names of the products the store says are owned: none.
    public static List<string> ownedProductsNames = new List<string>();

    // Store product id -> consumable.
    static Dictionary<string, bool> products = new Dictionary<string, bool>();

    public static void Init(Dictionary<string, bool> productIds)
    {
        products = productIds;
        Debug.Log("Billing: " + products.Count + " products, none owned");
    }

    /// <summary>
    /// Raises BeginProcessing with the product name, then FinishTransaction(false).
    /// </summary>
    public static void PurchaseProduct(string productId)
    {
        if (BeginProcessing != null)
        {
            BeginProcessing(InAppUtils.GetProductNameFromId(productId));
        }
        Debug.Log("Billing: purchase of " + productId + (products.ContainsKey(productId) ? "" : " (not a product)") + " failed: no payment on this machine");
        if (FinishTransaction != null)
        {
            FinishTransaction(false);
        }
    }
}
