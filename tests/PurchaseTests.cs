/*
 * Tests InappPurchases against OpenIAB events that print to the log, while an AdMob banner and
 * native banner M are showing. A purchase succeeds only for SKUs placed in OpenIAB.paid. Success
 * is consumed, and for the remove-ads SKU it sets RemoveAD and removes both banners.
 */
using admob;
using UnityEngine;
using Xunit;

public class PurchaseTests : SceneTest
{
    readonly GameObject shop;
    readonly InappPurchases purchases;

    public PurchaseTests()
    {
        shop = Make("InappPurchases");
        purchases = shop.AddComponent<InappPurchases>();
        ADManager.ShowBanner(2, AdSize.SmartBanner);
        ADManager.ShowNativeBanner_Medium(1);
        // Two frames let billing setup report billingSupportedEvent before any purchase.
        Host.Run(2 * Time.deltaTime);
    }

    [Fact]
    public void UnpaidPurchaseIsRefusedAndLeavesTheAdsOn()
    {
        Assert.Contains("billingSupportedEvent", log.ToString());
        // An unpaid SKU fails, the inventory query returns empty, and nothing is consumed, stored
        // or removed.
        purchases.PurchaseRemoveAds();
        Host.Run(Time.deltaTime);
        Assert.Contains("purchaseFailedEvent: not paid: removeadpurchased", log.ToString());
        Assert.Contains("queryInventorySucceededEvent: Inventory []", log.ToString());
        Assert.Equal(0, PlayerPrefs.GetInt("RemoveAD"));
        Assert.DoesNotContain("removed", log.ToString());
        Assert.DoesNotContain("consume", log.ToString());

        shop.SetActive(false);
        // With the shop object inactive, a second purchase adds no new failure, so the count stays
        // at 1.
        purchases.PurchaseRemoveAds();
        Host.Run(Time.deltaTime);
        Assert.Equal(1, Logged("purchaseFailedEvent"));
    }

    [Theory]
    [InlineData("removeadpurchased")]
    [InlineData("unlocklevelspurchased")]
    public void PaidPurchaseIsConsumedAndRemoveAdsTakesEveryBanner(string sku)
    {
        // Marking the SKU paid is what makes the purchase below succeed.
        OnePF.OpenIAB.paid.Add(sku);
        if (sku == "removeadpurchased") purchases.PurchaseRemoveAds();
        else purchases.PurchaseLevelsUnlock();
        Host.Run(Time.deltaTime);
        Assert.Contains("purchaseSucceededEvent: Purchase " + sku, log.ToString());
        Assert.Contains("consumePurchaseSucceededEvent: Purchase " + sku, log.ToString());
        bool removeAds = sku == "removeadpurchased";
        Assert.Equal(removeAds ? 1 : 0, PlayerPrefs.GetInt("RemoveAD"));
        // Only the remove-ads SKU takes down the default banner and native banner M; unlocking
        // levels leaves both up.
        Assert.Equal(removeAds, log.ToString().Contains("AdMob banner defaultBanner removed"));
        Assert.Equal(removeAds, log.ToString().Contains("AdMob native banner M removed"));
    }
}
