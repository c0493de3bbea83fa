using System;
using System.IO;
using PlayFab.Internal;
using UnityEngine;
using Xunit;

namespace Lorvelin.Tests
{
    // Shop jobs from the start, as the typed commands drive them: a fresh player on a fresh title server.
    public class ShopTests
    {
        const string Shop = "UIContextManager/UISceneShop", Bar = "UIManager/UIControlPlayerInfo";

        public ShopTests()
        {
            Environment.SetEnvironmentVariable("LORVELIN_DEVICE_ID", "shop-" + Guid.NewGuid().ToString("N"));
            TestEngine.Boot("LoginScene");
            TitleServer.Reset(Path.Combine(Path.GetTempPath(), "shop-test-" + Environment.ProcessId + ".json"));
            Headless.Run(10);
        }

        static string Text(string path) => Headless.Show(path).Split('"')[1];

        [Fact]
        public void GemsByMoneyStayUnpaidWhileGoldBoughtWithGemsChangesBothBalances()
        {
            Headless.Click(Bar + "/_btnAddGem"); Headless.Run(5);
            Assert.Contains("UIControlBoxItem", Headless.Show(Shop + "/_boxContainer"));
            Headless.Click(Shop + "/_gemContainer/UIControlGemItem(Clone)/_buyBtn"); Headless.Run(5);
            Assert.Equal("100", Text(Bar + "/_txtGem"));
            Headless.Click(Shop + "/_goldContainer/UIControlGoldItem(Clone)/_buyBtn"); Headless.Run(1);
            Headless.Click("UIManager/DialogContainer/DialogBuyGold(Clone)/_btnBuy"); Headless.Run(5);
            Assert.Equal("50", Text(Bar + "/_txtGem"));
            Assert.Equal("3,000", Text(Bar + "/_txtGold"));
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
