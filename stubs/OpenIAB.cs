// Stand-in for the OpenIAB billing plug-in, a store service that is not rebuilt here, with only
// the members src/InappPurchases.cs calls. It answers unpaid: a purchase fails unless a test's own
// call has marked that product paid (OpenIAB.paid is internal, seen by the tests alone). Answers
// come a frame later through OpenIABEventManager, as the store's messages do.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace OnePF
{
    public static class OpenIAB_Android
    {
        public const string STORE_GOOGLE = "com.google.play";
    }

    public enum OptionsVerifyMode
    {
        VERIFY_SKIP
    }

    public enum SearchStrategy
    {
        INSTALLER_THEN_BEST_FIT
    }

    public class Options
    {
        public int checkInventoryTimeoutMs, discoveryTimeoutMs;
        public bool checkInventory;
        public OptionsVerifyMode verifyMode;
        public string[] prefferedStoreNames, availableStoreNames;
        public Dictionary<string, string> storeKeys;
        public SearchStrategy storeSearchStrategy;
    }

    public class Purchase
    {
        public string Sku { get; }

        public Purchase(string sku) => Sku = sku;

        public override string ToString() => "Purchase " + Sku;
    }

    /// <summary>What was bought and not consumed, when the inventory was queried.</summary>
    public class Inventory
    {
        readonly string[] skus;

        public Inventory(IEnumerable<string> owned) => skus = owned.ToArray();

        public bool HasPurchase(string sku) => skus.Contains(sku);
        public Purchase GetPurchase(string sku) => HasPurchase(sku) ? new Purchase(sku) : null;
        public override string ToString() => "Inventory [" + string.Join(", ", skus) + "]";
    }

    public static class OpenIAB
    {
        /// <summary>Products a test's own call has marked paid; nothing else adds to it.</summary>
        internal static readonly HashSet<string> paid = new();
        internal static readonly HashSet<string> owned = new();

        public static void mapSku(string sku, string storeName, string storeSku)
        {
            // The stand-in bills the SKU it is given, so there is nothing to translate.
        }

        public static void init(Options options) =>
            OpenIABEventManager.Answer(() => OpenIABEventManager.billingSupportedEvent?.Invoke());

        public static void purchaseProduct(string sku, string developerPayload = "")
        {
            if (!paid.Contains(sku))
            {
                OpenIABEventManager.Answer(() => OpenIABEventManager.purchaseFailedEvent?.Invoke(1, "not paid: " + sku));
                return;
            }
            owned.Add(sku);
            OpenIABEventManager.Answer(() => OpenIABEventManager.purchaseSucceededEvent?.Invoke(new Purchase(sku)));
        }

        public static void queryInventory(string[] skus) =>
            OpenIABEventManager.Answer(() => OpenIABEventManager.queryInventorySucceededEvent?.Invoke(new Inventory(owned)));

        public static void consumeProduct(Purchase purchase) => OpenIABEventManager.Answer(() =>
        {
            if (owned.Remove(purchase.Sku)) OpenIABEventManager.consumePurchaseSucceededEvent?.Invoke(purchase);
            else OpenIABEventManager.consumePurchaseFailedEvent?.Invoke("not owned: " + purchase.Sku);
        });
    }
}

/// <summary>Raises the store's answers on the next frame, from an object of its own.</summary>
public class OpenIABEventManager : MonoBehaviour
{
    public static Action billingSupportedEvent;
    public static Action<string> billingNotSupportedEvent;
    public static Action<OnePF.Inventory> queryInventorySucceededEvent;
    public static Action<string> queryInventoryFailedEvent;
    public static Action<OnePF.Purchase> purchaseSucceededEvent;
    public static Action<int, string> purchaseFailedEvent;
    public static Action<OnePF.Purchase> consumePurchaseSucceededEvent;
    public static Action<string> consumePurchaseFailedEvent;

    static OpenIABEventManager instance;
    readonly Queue<Action> answers = new();

    internal static void Answer(Action answer)
    {
        if (!instance) instance = new GameObject("OpenIABEventManager").AddComponent<OpenIABEventManager>();
        instance.answers.Enqueue(answer);
    }

    void Update()
    {
        while (answers.Count > 0) answers.Dequeue()();
    }
}
