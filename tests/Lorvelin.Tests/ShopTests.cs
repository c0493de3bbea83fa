using System;
using System.IO;
using PlayFab.Internal;
using UnityEngine;
using Xunit;

namespace Lorvelin.Tests
{
    // Shop jobs from the start, as the typed commands drive them: a fresh player on a fresh title server.
    public class ShopTests : IDisposable
    {
        const string Shop = "UIContextManager/UISceneShop", Bar = "UIManager/UIControlPlayerInfo", Energy = "UIManager/DialogContainer/UIDialogBuyEnergy";

        public ShopTests()
        {
            Environment.SetEnvironmentVariable("LORVELIN_DEVICE_ID", "shop-" + Guid.NewGuid().ToString("N"));
            TestEngine.Boot("LoginScene");
            TitleServer.Reset(Path.Combine(Path.GetTempPath(), "shop-test-" + Environment.ProcessId + ".json"));
            Headless.Run(10);
        }

        // The store stays set up for the process, as on a device; the next test's start sets it up again.
        public void Dispose() => IAPManager.m_StoreController = null;

        static int Server(string currency) => TitleServer.Run(() => TitleServer.Me.VC[currency]);

        static string Text(string path) => Headless.Show(path).Split('"')[1];

        [Fact]
        public void GemsByMoneyStayUnpaidWhileGoldBoughtWithGemsChangesBothBalances()
        {
            Headless.Click(Bar + "/_btnAddGem"); Headless.Run(5);
            Assert.Contains("UIControlBoxItem", Headless.Show(Shop + "/_boxContainer"));
            Assert.Equal("$0.99", Text(Shop + "/_gemContainer/UIControlGemItem(Clone)/_txtCost"));
            Headless.Click(Shop + "/_gemContainer/UIControlGemItem(Clone)/_buyBtn"); Headless.Run(5);
            Assert.Equal("100", Text(Bar + "/_txtGem"));
            Assert.Equal(100, Server("HC"));
            Headless.Click(Shop + "/_goldContainer/UIControlGoldItem(Clone)/_buyBtn"); Headless.Run(1);
            Headless.Click("UIManager/DialogContainer/DialogBuyGold(Clone)/_btnBuy"); Headless.Run(5);
            Assert.Equal("90", Text(Bar + "/_txtGem"));
            Assert.Equal("1,000", Text(Bar + "/_txtGold"));
            Assert.Equal((90, 1000), (Server("HC"), Server("SC")));
        }

        [Fact]
        public void EnergyIsBoughtWithGemsAndByAVideo()
        {
            Headless.Click(Bar + "/_btnAddEnergy"); Headless.Run(1);
            Headless.Click(Energy + "/_btnGemBuy");
            Headless.Click(Energy + "/_btnConfirmBuy"); Headless.Run(5);
            Assert.Equal(("10", "90"), (Text(Bar + "/_txtEnergy"), Text(Bar + "/_txtGem")));
            Assert.Equal((10, 90), (Server("AP"), Server("HC")));
            Headless.Click(Bar + "/_btnAddEnergy"); Headless.Run(1);
            Headless.Click(Energy + "/_btnVideo"); Headless.Run(5);
            Assert.Equal("11", Text(Bar + "/_txtEnergy"));
        }

        [Fact]
        public void ABoxDearerThanTheGemsHeldIsNotBought()
        {
            Headless.Click(Bar + "/_btnAddGem"); Headless.Run(5);
            Headless.Click(Shop + "/_boxContainer/UIControlBoxItem(Clone)/_buyBtn"); Headless.Run(1);
            Headless.Click("UIManager/DialogContainer/DialogBuyBox(Clone)/_btnBuy"); Headless.Run(1);
            Headless.Click(Shop + "/_boxContainer/UIControlBoxItem(Clone)/_buyBtn"); Headless.Run(1);
            Headless.Click("UIManager/DialogContainer/DialogBuyBox(Clone)/_btnBuy"); Headless.Run(5);
            Assert.Equal("0", Text(Bar + "/_txtGem"));
        }
    }
}
