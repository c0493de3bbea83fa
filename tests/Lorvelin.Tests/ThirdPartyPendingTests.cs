using System.Collections.Generic;
using System.Net;
using PlayFab.ClientModels;
using UnityEngine;
using Xunit;

namespace Lorvelin.Tests
{
    // Callers of the billing and no-network stand-ins; AnalyticsLogger (and IAPManager through it) waits for Lorvelin.Logs and the battle classes.
    public class ThirdPartyPendingTests
    {
        [Fact]
        public void GemPurchaseThroughIAPManagerEndsInThePurchaseFailedPath()
        {
            TestEngine.Reset();
            var catalog = new CatalogItem { ItemId = "gem_pack_1", CustomData = "{\"GitRatio\":\"1\",\"google_productId\":\"com.example.gems1\"}" };
            MonoSingleton<ShopDataManager>.instance.gooaleCatalogItemDic["gem_pack_1"] = catalog;
            var iap = MonoSingleton<IAPManager>.instance;
            iap.InitializePurchasing(new List<StoreItem> { new StoreItem { ItemId = "gem_pack_1" } });
            Headless.Step();
            Headless.Step();
            Assert.Equal("com.example.gems1", iap.m_productDic["gem_pack_1"].definition.storeSpecificId);

            iap.BuyProductID("gem_pack_1");
            Assert.True(MonoSingleton<LoadingManager>.instance.isLoading);
            Headless.Step();
            Headless.Step();
            Assert.False(MonoSingleton<LoadingManager>.instance.isLoading);
            Assert.False(iap.m_productDic["gem_pack_1"].hasReceipt);
        }

        [Fact]
        public void ExchangeRateDownloadFailsWithoutReachingTheOutsideHost()
        {
            TestEngine.Reset();
            var go = new GameObject("Analytics");
            // Awake already tries the download; it fails there as on a device without network.
            Record.Exception(() => go.AddComponent<AnalyticsLogger>());
            Assert.Throws<WebException>(() => go.GetComponent<AnalyticsLogger>().DownloadUSDRate());
        }
    }
}
