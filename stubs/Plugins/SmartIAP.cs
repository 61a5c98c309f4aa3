// Stand-in for the SmartIAP store plugin (in-app billing): it answers unpaid. A purchase asked for is logged and
// never completes; nothing is reported owned unless the host (a test's own call) reports it.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum SmartIAPStoreSelection
{
    GooglePlay = 0,
    AmazonAppstore = 1,
    SamsungApps = 2
}

public class SmartIAPItem
{
    public string price;
    public string currency;

    internal SmartIAPItem()
    {
    }
}

public class SmartIAPReceipt
{
    public string sku;

    public SmartIAPReceipt()
    {
    }
}

public class SmartIAP
{
    private static SmartIAP _one;
    // Host: the store's item data by SKU, and every SKU a purchase was asked for.
    internal static readonly Dictionary<string, SmartIAPItem> Items = new Dictionary<string, SmartIAPItem>();
    internal static readonly List<string> PurchaseRequests = new List<string>();

    static SmartIAP()
    {
        UnityEngine.EngineHost.ResetHooks.Add(() => { Items.Clear(); PurchaseRequests.Clear(); });
    }

    private SmartIAP()
    {
    }

    internal static void SetItem(string sku, string price, string currency)
    {
        Items[sku] = new SmartIAPItem { price = price, currency = currency };
    }

    public static SmartIAP Instance()
    {
        return _one ?? (_one = new SmartIAP());
    }

    public void Purchase(string sku)
    {
        PurchaseRequests.Add(sku);
        Debug.Log("SmartIAP stand-in: purchase of " + sku + " asked; the store answers unpaid");
    }

    // Only for a SKU the agent was given and the store has data for; null otherwise.
    public SmartIAPItem GetItemInfo(string sku)
    {
        SmartIAPAgent agent = SmartIAPAgent.Current;
        SmartIAPItem item;
        if (agent == null || agent.nonconsumableProductSkus == null || Array.IndexOf(agent.nonconsumableProductSkus, sku) < 0)
        {
            return null;
        }
        return Items.TryGetValue(sku, out item) ? item : null;
    }
}

public class SmartIAPAgent : MonoBehaviour
{
    public delegate void OnPurchaseCompleted_Delegate(SmartIAPReceipt receipt);
    public delegate void OnItemAlreadyOwned_Delegate(string sku);
    public delegate void OnOwnedItemReported_Delegate(string sku);

    public static event OnPurchaseCompleted_Delegate OnPurchaseCompleted;
    public static event OnItemAlreadyOwned_Delegate OnItemAlreadyOwned;
    public static event OnOwnedItemReported_Delegate OnOwnedItemReported;

    public SmartIAPStoreSelection store;
    public string googlePlayPublicKey;
    public string samsungGroupId;
    public string[] nonconsumableProductSkus;
    public string[] samsungSkusMap;
    public bool testMode;

    internal static SmartIAPAgent Current { get; private set; }

    private void Awake()
    {
        Current = this;
    }

    // Host: a test's own report of a completed purchase, of an item the store says is owned, of an
    // owned item found when asking for it.
    internal static void ReportPurchase(string sku)
    {
        if (OnPurchaseCompleted != null)
        {
            OnPurchaseCompleted(new SmartIAPReceipt { sku = sku });
        }
    }

    internal static void ReportOwned(string sku)
    {
        if (OnOwnedItemReported != null)
        {
            OnOwnedItemReported(sku);
        }
    }

    internal static void ReportAlreadyOwned(string sku)
    {
        if (OnItemAlreadyOwned != null)
        {
            OnItemAlreadyOwned(sku);
        }
    }
}

public class SmartIAPListener : MonoBehaviour
{
}
