// Stand-in for the in-app billing plugin. It answers unpaid and restores nothing; only a test's
// own call may make it answer paid, and then it restores what was bought.
using System;
using System.Linq;
using UnityEngine;

public static class IAP
{
    /// <summary>Set by a test's own call: purchases go through.</summary>
    public static bool paid;

    private static string[] owned = new string[0];

    public static void purchaseConsumableProduct(string productId, Action<bool> completion)
    {
        Debug.Log("IAP: buy " + productId + (paid ? ": paid" : ": not paid"));
        completion(paid);
    }

    public static void purchaseNonconsumableProduct(string productId, Action<bool> completion)
    {
        if (paid) owned = owned.Append(productId).ToArray();
        purchaseConsumableProduct(productId, completion);
    }

    /// <summary>Hands back each product that was bought once and for all.</summary>
    public static void restoreCompletedTransactions(Action<string> restored)
    {
        Debug.Log("IAP: restore " + owned.Length + " products");
        foreach (string productId in owned) restored(productId);
    }
}
