/*
 * Sells two Google Play products through OpenIAB and records their effect in PlayerPrefs. OnEnable
 * and OnDisable pair every billing event subscription, so a disabled component receives no events.
 * Start configures and initializes billing, and the Purchase methods remember the requested
 * product in Pid. When a purchase succeeds, the handler grants according to Pid rather than the
 * purchase argument, then queries inventory. A successful query stores the inventory and consumes
 * the Pid purchase, while query and consume failures trigger a new query.
 */
using UnityEngine;

public class InappPurchases : MonoBehaviour
{
    /// <summary>
    /// Product id of the most recent purchase request; it decides what purchaseSucceededEvent
    /// grants and what the inventory handler consumes.
    /// </summary>
    private string Pid;
    private string PublicKey;
    private const string SKU = "sku";
    private OnePF.Inventory _inventory;

    /// <summary>
    /// Awake runs before Start, so this value is in place when Start copies it into storeKeys.
    /// </summary>
    private void Awake()
    {
        PublicKey =
            string.Empty;
    }

    private void OnEnable()
    {
        OpenIABEventManager.billingSupportedEvent += billingSupportedEvent;
        OpenIABEventManager.billingNotSupportedEvent += billingNotSupportedEvent;
        OpenIABEventManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
        OpenIABEventManager.queryInventoryFailedEvent += queryInventoryFailedEvent;
        OpenIABEventManager.purchaseSucceededEvent += purchaseSucceededEvent;
        OpenIABEventManager.purchaseFailedEvent += purchaseFailedEvent;
        OpenIABEventManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
        OpenIABEventManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;
    }

    private void OnDisable()
    {
        OpenIABEventManager.billingSupportedEvent -= billingSupportedEvent;
        OpenIABEventManager.billingNotSupportedEvent -= billingNotSupportedEvent;
        OpenIABEventManager.queryInventorySucceededEvent -= queryInventorySucceededEvent;
        OpenIABEventManager.queryInventoryFailedEvent -= queryInventoryFailedEvent;
        OpenIABEventManager.purchaseSucceededEvent -= purchaseSucceededEvent;
        OpenIABEventManager.purchaseFailedEvent -= purchaseFailedEvent;
        OpenIABEventManager.consumePurchaseSucceededEvent -= consumePurchaseSucceededEvent;
        OpenIABEventManager.consumePurchaseFailedEvent -= consumePurchaseFailedEvent;
    }

    private void Start()
    {
        OnePF.OpenIAB.mapSku(SKU, OnePF.OpenIAB_Android.STORE_GOOGLE, "removeadpurchased");
        OnePF.OpenIAB.mapSku(SKU, OnePF.OpenIAB_Android.STORE_GOOGLE, "unlocklevelspurchased");
        // Billing is limited to the Google store, with signature verification skipped and no
        // inventory check during setup; store discovery waits up to 10 s and inventory checks up
        // to 20 s.
        OnePF.Options options = new OnePF.Options
        {
            checkInventoryTimeoutMs = 20000,
            discoveryTimeoutMs = 10000,
            checkInventory = false,
            verifyMode = OnePF.OptionsVerifyMode.VERIFY_SKIP,
            prefferedStoreNames = new[] {OnePF.OpenIAB_Android.STORE_GOOGLE},
            availableStoreNames =
                new[] {OnePF.OpenIAB_Android.STORE_GOOGLE},
            storeKeys = new System.Collections.Generic.Dictionary<string, string>
            {
                {OnePF.OpenIAB_Android.STORE_GOOGLE, PublicKey}
            },
            storeSearchStrategy = OnePF.SearchStrategy.INSTALLER_THEN_BEST_FIT
        };
        OnePF.OpenIAB.init(options);
    }

    private void Update()
    {
    }

    public void PurchaseRemoveAds()
    {
        var sku = "removeadpurchased";
        OnePF.OpenIAB.purchaseProduct(sku, string.Empty);
        Pid = sku;
    }

    public void PurchaseLevelsUnlock()
    {
        var sku = "unlocklevelspurchased";
        OnePF.OpenIAB.purchaseProduct(sku, string.Empty);
        Pid = sku;
    }

    /// <summary>
    /// Does nothing until an inventory query has succeeded, or when the stored inventory holds no
    /// purchase for sku.
    /// </summary>
    public void Consume(string sku)
    {
        if (_inventory != null && _inventory.HasPurchase(sku))
        {
            OnePF.OpenIAB.consumeProduct(_inventory.GetPurchase(sku));
        }
    }

    private void billingSupportedEvent()
    {
        Debug.Log("billingSupportedEvent");
    }

    private void billingNotSupportedEvent(string error)
    {
        Debug.Log("billingNotSupportedEvent: " + error);
    }

    /// <summary>
    /// A null result keeps the last stored inventory, so Consume still works from older data.
    /// </summary>
    private void queryInventorySucceededEvent(OnePF.Inventory inventory)
    {
        Debug.Log("queryInventorySucceededEvent: " + inventory);
        if (inventory != null)
        {
            _inventory = inventory;
        }
        Consume(Pid);
    }

    private void queryInventoryFailedEvent(string error)
    {
        Debug.Log("queryInventoryFailedEvent: " + error);
        // Retries straight away, with no delay or retry count.
        query();
    }

    private void purchaseSucceededEvent(OnePF.Purchase purchase)
    {
        Debug.Log("purchaseSucceededEvent: " + purchase);
        // Ads are hidden before RemoveAD is set because every hide call is skipped once the key is
        // nonzero; in the other order, the banners would stay on screen.
        if (Pid == "removeadpurchased")
        {
            ADManager.HideAllADS();
            PlayerPrefs.SetInt("RemoveAD", 1);
        }
        if (Pid == "unlocklevelspurchased")
        {
            for (var i = 0; i < 15; i++)
            {
                PlayerPrefs.SetInt(string.Empty, i);
            }
        }

        query();
    }

    private void purchaseFailedEvent(int errorCode, string errorMessage)
    {
        Debug.Log("purchaseFailedEvent: " + errorMessage);
        query();
    }

    private void consumePurchaseSucceededEvent(OnePF.Purchase purchase)
    {
        Debug.Log("consumePurchaseSucceededEvent: " + purchase);
    }

    private void consumePurchaseFailedEvent(string error)
    {
        Debug.Log("consumePurchaseFailedEvent: " + error);
        query();
    }

    /// <summary>
    /// Queries inventory for the SKU constant; the result comes back through the succeeded or
    /// failed inventory event.
    /// </summary>
    public void query()
    {
        OnePF.OpenIAB.queryInventory(new[] {SKU});
    }
}
