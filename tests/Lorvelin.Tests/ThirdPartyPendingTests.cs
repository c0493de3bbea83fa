using System.Collections.Generic;
using PlayFab.ClientModels;
using UnityEngine;
using Xunit;

namespace Lorvelin.Tests
{
    // IAPManager over the billing stand-in: a purchase answered unpaid ends in the failed path.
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
    }
}
