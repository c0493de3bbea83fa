/*
 * Each test starts a new player on its own device and a fresh title server at the main menu. It
 * then drives the shop, energy, login-reward and collection screens by clicking paths. It compares
 * the player bar's text with the server's balances: HC for gems, SC for gold, AP for energy. Tests
 * that need owned characters, powers, boxes or a login-reward history write them to the server
 * first, then boot or restart so the login reads them.
 */
using System.Linq;
using Lorvelin.Net;
using PlayFab.Internal;
using UnityEngine;
using Xunit;

namespace Lorvelin.Tests
{
    // Shop jobs from the start, as the typed commands drive them: a fresh player on a fresh title server.
    public class ShopTests
    {
        const string Shop = "UIContextManager/UISceneShop", Bar = "UIManager/UIControlPlayerInfo", Energy = "UIManager/DialogContainer/UIDialogBuyEnergy",
            Dialogs = "UIManager/DialogContainer", Lorvelin = "UIManager/UISceneBag/_panelLorvelin";

        public ShopTests()
        {
            TestEngine.NewPlayer("shop");
        }

        /// <summary>
        /// Reads a virtual-currency balance of the session's player on the title server.
        /// </summary>
        static int Server(string currency) => TitleServer.Run(() => TitleServer.Me.VC[currency]);

        static string Text(string path) => Headless.Show(path).Split('"')[1];

        [Fact]
        public void GemsByMoneyStayUnpaidWhileGoldBoughtWithGemsChangesBothBalances()
        {
            // The bar's gem button opens the shop, which lists boxes and a first gem pack at
            // $0.99.
            Headless.Click(Bar + "/_btnAddGem"); Headless.Run(5);
            Assert.Contains("UIControlBoxItem", Headless.Show(Shop + "/_boxContainer"));
            Assert.Equal("$0.99", Text(Shop + "/_gemContainer/UIControlGemItem(Clone)/_txtCost"));
            // No store purchase is approved here, and both the bar and the server read 100 gems
            // afterwards.
            Headless.Click(Shop + "/_gemContainer/UIControlGemItem(Clone)/_buyBtn"); Headless.Run(5);
            Assert.Equal("100", Text(Bar + "/_txtGem"));
            Assert.Equal(100, Server("HC"));
            // Gold for gems goes through a confirm dialog. Gems then fall from 100 to 90 and gold
            // reads 1,000 in the bar, with digits grouped, and 1000 on the server.
            Headless.Click(Shop + "/_goldContainer/UIControlGoldItem(Clone)/_buyBtn"); Headless.Run(1);
            Headless.Click("UIManager/DialogContainer/DialogBuyGold(Clone)/_btnBuy"); Headless.Run(5);
            Assert.Equal("90", Text(Bar + "/_txtGem"));
            Assert.Equal("1,000", Text(Bar + "/_txtGold"));
            Assert.Equal((90, 1000), (Server("HC"), Server("SC")));
        }

        [Fact]
        public void APaidGemPackIsValidatedByTheServerWhichGrantsItsGems()
        {
            Headless.Click(Bar + "/_btnAddGem"); Headless.Run(5);
            // Lets the next store purchase succeed, unlike in the first test.
            UnityEngine.Purchasing.UnityPurchasing.ApproveNextPurchaseForTest();
            Headless.Click(Shop + "/_gemContainer/UIControlGemItem(Clone)/_buyBtn"); Headless.Run(5);
            // 200 gems, against the 100 left by the unpaid buy in the first test, and no item on
            // the server: the pack comes as currency only.
            Assert.Equal((200, 0), (Server("HC"), TitleServer.Run(() => TitleServer.Me.Items.Count)));
            Assert.Equal("200", Text(Bar + "/_txtGem"));
            // The loading overlay must be gone once the purchase is done.
            Assert.False(MonoSingleton<LoadingManager>.instance.isLoading);
        }

        [Fact]
        public void EnergyIsBoughtWithGemsAndByAVideo()
        {
            Headless.Click(Bar + "/_btnAddEnergy"); Headless.Run(1);
            // Picks the gem price, then confirms.
            Headless.Click(Energy + "/_btnGemBuy");
            Headless.Click(Energy + "/_btnConfirmBuy"); Headless.Run(5);
            // Energy 10 and gems 90 in the bar, matching AP and HC on the server.
            Assert.Equal(("10", "90"), (Text(Bar + "/_txtEnergy"), Text(Bar + "/_txtGem")));
            Assert.Equal((10, 90), (Server("AP"), Server("HC")));
            Headless.Click(Bar + "/_btnAddEnergy"); Headless.Run(1);
            // A video adds one energy: 10 to 11.
            Headless.Click(Energy + "/_btnVideo"); Headless.Run(5);
            Assert.Equal("11", Text(Bar + "/_txtEnergy"));
        }

        [Fact]
        public void ABoxDearerThanTheGemsHeldIsNotBought()
        {
            Headless.Click(Bar + "/_btnAddGem"); Headless.Run(5);
            // The same box is bought twice through its dialog, and the bar must end at 0 gems.
            Headless.Click(Shop + "/_boxContainer/UIControlBoxItem(Clone)/_buyBtn"); Headless.Run(1);
            Headless.Click("UIManager/DialogContainer/DialogBuyBox(Clone)/_btnBuy"); Headless.Run(1);
            Headless.Click(Shop + "/_boxContainer/UIControlBoxItem(Clone)/_buyBtn"); Headless.Run(1);
            Headless.Click("UIManager/DialogContainer/DialogBuyBox(Clone)/_btnBuy"); Headless.Run(5);
            Assert.Equal("0", Text(Bar + "/_txtGem"));
        }

        [Fact]
        public void ABoxBoughtIsOpenedAndItsCardsJoinTheCollection()
        {
            Headless.Click(Bar + "/_btnAddGem"); Headless.Run(5);
            Headless.Click(Shop + "/_boxContainer/UIControlBoxItem(Clone)/_buyBtn"); Headless.Run(1);
            Headless.Click(Dialogs + "/DialogBuyBox(Clone)/_btnBuy"); Headless.Run(8);
            Assert.Contains("uiControlCardItemPrefab(Clone)", Headless.Show(Dialogs + "/UISceneOpenBox(Clone)/_tfItemContainer"));
            // The silver box's template drops three cards.
            Assert.Equal(3, TitleServer.Run(() => TitleServer.Me.Items.Sum(i => i.Uses ?? 0)));
            // The local inventory counts the same three cards, summed over items whose id contains
            // Card.
            Assert.Equal(3, UserProfile.current.gameInfo.inventoryItems.Values.Where(i => i.id.Contains("Card")).Sum(i => i.count));
        }

        [Fact]
        public void EnergyComesBackOneARechargeTimeUpToTheCap()
        {
            // From 3 energy, Run(301) gives one point. A further Run(900), nearly three times as
            // long, adds only one more, so 5 is the cap here.
            UserProfile.current.gameInfo.energy = 3;
            Headless.Run(301);
            Assert.Equal("4", Text(Bar + "/_txtEnergy"));
            Headless.Run(900);
            Assert.Equal("5", Text(Bar + "/_txtEnergy"));
        }

        [Fact]
        public void TheLoginRewardIsTakenOnceADay()
        {
            // The dialog waits for mission 1016 and tutorial 16.
            UserProfile.current.gameInfo.pveProgressInfos[1016].locked = false;
            // Loading MainScenes again lets the login-reward dialog show once its conditions are
            // met.
            TutorialProgressRecorder.UpdateProgress(16, true);
            Headless.LoadScene("MainScenes"); Headless.Run(3);
            Headless.Click(Dialogs + "/UIDialogLoginReward/btnGetReward"); Headless.Run(3);
            // Claiming takes gold to 600 in the bar and on the server.
            Assert.Equal(("600", 600), (Text(Bar + "/_txtGold"), Server("SC")));
            // A second load on the same day shows no dialog, and a direct call for the reward
            // fails with gold unchanged.
            Headless.LoadScene("MainScenes"); Headless.Run(3);
            Assert.DoesNotContain("UIDialogLoginReward", Headless.Show(Dialogs));
            var again = MonoSingleton<NetworkManager>.instance.SendMessage<IGetLoginRewardAPI, GetLoginRewardParameter, GetLoginRewardResult>(new GetLoginRewardParameter(), null, null, false);
            Headless.Run(2);
            Assert.True(again.hasError);
            Assert.Equal(600, Server("SC"));
        }

        // Past the first week: day 7's box comes opened in its mail (its cards held on the server at once), day 8 shows the second week and claims.
        [Fact]
        public void TheSeventhDaysBoxComesOpenedAndTheEighthDayClaimsTheSecondWeeksFirst()
        {
            UserProfile.current.gameInfo.pveProgressInfos[1016].locked = false;
            TutorialProgressRecorder.UpdateProgress(16, true);
            // Card total on the server; an item with no Uses counts as one card.
            int Cards() => TitleServer.Run(() => TitleServer.Me.Items.Where(i => i.ItemId.Contains("Card")).Sum(i => i.Uses ?? 1));
            foreach (int taken in new[] { 6, 7 })
            {
                // Writes a login-reward record with 6 days taken, then 7, and restarts so the next
                // claim is day 7, then day 8.
                TitleServer.Run(() => TitleServer.Me.ReadOnly["LoginReward"] = "{\"continuedays\":" + taken + ",\"datetime\":0,\"nextdate\":0}");
                TestEngine.Restart();
                int gold = Server("SC"), gems = Server("HC"), cards = Cards();
                Assert.True(Headless.Click(Dialogs + "/UIDialogLoginReward/btnGetReward")); Headless.Run(3);
                if (taken == 6)
                {
                    // Day 7 gives twenty gems and six cards on the server, leaves no Bx item, and
                    // shows the open-box scene.
                    Assert.Equal((20, 6), (Server("HC") - gems, Cards() - cards));
                    Assert.DoesNotContain(TitleServer.Run(() => TitleServer.Me.Items.ToList()), i => i.ItemId.StartsWith("Bx"));
                    Assert.NotNull(Object.FindObjectOfType<UISceneOpenBox>());
                }
                else Assert.Equal((100, $"{gold + 100:n0}"), (Server("SC") - gold, Text(Bar + "/_txtGold")));
            }
        }

        // The player owns Lorvelin_1 and two of its cards, with the gold given, as a new install reads them from the server.
        static void OwnTheFirstCharacter(int gold)
        {
            // Writes into the server player Lorvelin_1 at level 1, a LorvelinCard_1 item with two
            // uses and the given gold. It then boots the login scene, opens the collections and
            // presses level-up.
            TitleServer.Run(() =>
            {
                var me = TitleServer.Me;
                me.ReadOnly["LorvelinCharacters"] = "{\"Lorvelin_1\":{\"id\":\"Lorvelin_1\",\"level\":1}}";
                me.Items.Add(new ItemRecord { ItemId = "LorvelinCard_1", InstanceId = "card1", Uses = 2 });
                return me.VC["SC"] = gold;
            });
            TestEngine.Boot("LoginScene");
            Headless.Run(10);
            Headless.Click("UIManager/UISceneMainMenu/_btnCollections"); Headless.Run(3);
            Headless.Click(Lorvelin + "/_btnLevelUp"); Headless.Run(5);
        }

        [Fact]
        public void ACharacterLevelsUpForItsCardsAndGold()
        {
            OwnTheFirstCharacter(500);
            // Level 1 to 2: the dialog shows 2, gold falls from 500 to 400, the server's character
            // is at level 2 and no item is left, so both cards were spent.
            Assert.Equal("2", Text(Dialogs + "/UIDialogLevelUp(Clone)/_txtLevel"));
            // Level 1 to 2 costs 100 gold and 2 cards.
            Assert.Equal(("400", 400), (Text(Bar + "/_txtGold"), Server("SC")));
            Assert.Equal((2, 0), TitleServer.Run(() => ((int)LitJson.JsonMapper.ToObject(TitleServer.Me.ReadOnly["LorvelinCharacters"])["Lorvelin_1"]["level"], TitleServer.Me.Items.Count)));
        }

        // An equipped power levelled up is equipped at its new level only, so the story footer builds its team.
        [Fact]
        public void AnEquippedPowerLevelledUpIsEquippedOnceAtItsNewLevel()
        {
            TitleServer.Run(() =>
            {
                TitleServer.Me.ReadOnly["Powers"] = "{\"Power_1\":{\"id\":\"Power_1\",\"level\":1}}";
                TitleServer.Me.Items.Add(new ItemRecord { ItemId = "PowerCard_1", InstanceId = "card1", Uses = 2 });
                return 0;
            });
            TestEngine.Boot("LoginScene");
            Headless.Run(10);
            // Debug on, the cheat that unlocks every character, then debug off, as in the last
            // test.
            Headless.Click("DBG"); Headless.Click("ActLorvelin"); Headless.Click("DBG");
            Headless.Click("UIManager/UISceneMainMenu/_btnCollections"); Headless.Run(3);
            Headless.Click("UIManager/UISceneBag/_panelPower/_btnLevelUp"); Headless.Run(5);
            Headless.Click("UIManager/UISceneBag/_btnBack"); Headless.Run(2);
            Headless.Click("UIManager/UISceneMainMenu/_btnStory"); Headless.Run(3);
            // Power 2001 must be equipped once only, at level 2, and be the only key in the
            // equipped character's skill slots.
            var equiped = MonoSingleton<LorvelinDataManager>.instance.lorvelinPowerUpDictionary.Values.Where(p => p.id == 2001 && p.isEquiped);
            Assert.Equal(2, equiped.Single().level);
            Assert.Single(MonoSingleton<LorvelinDataManager>.instance.GetEquiped().Single().skillIdSlotDic.Keys, 2001);
        }

        [Fact]
        public void ACharacterFromAnOpenedBoxIsUnlockedAndItsLevelUpHoldsOnTheServer()
        {
            // Boxes held are opened at login: sixty gold boxes (a lacking character each at the template's 0.4, six cards) hand out Lorvelin_1 and its cards.
            TitleServer.Run(() => TitleServer.GrantItem(TitleServer.Me, "Bx_Store_Gold", 60));
            TestEngine.Boot("LoginScene");
            // Run(60) gives the login time to open the boxes.
            Headless.Run(60);
            // Locally, Lorvelin_1 is unlocked at level 1; after the level-up, the server holds
            // level 2.
            Assert.Equal(1, UserProfile.current.gameInfo.lorvelinInfos["Lorvelin_1"].level);
            Headless.Click("UIManager/UISceneMainMenu/_btnCollections"); Headless.Run(3);
            Headless.Click(Lorvelin + "/_btnLevelUp"); Headless.Run(5);
            Assert.Equal(2, TitleServer.Run(() => (int)LitJson.JsonMapper.ToObject(TitleServer.Me.ReadOnly["LorvelinCharacters"])["Lorvelin_1"]["level"]));
        }

        [Fact]
        public void ALevelUpShortOfGoldShowsTheErrorAndSpendsNothing()
        {
            // Fifty gold against the 100 the first level costs: the error dialog shows, gold stays
            // at 50 and the card item keeps its two uses.
            OwnTheFirstCharacter(50);
            Assert.Equal("Not enough gold", Text(Dialogs + "/DialogLevelUpError(Clone)/_txtTitle"));
            Assert.Equal((50, 2), (Server("SC"), TitleServer.Run(() => TitleServer.Me.Items.Single().Uses.Value)));
        }

        [Fact]
        public void TheDebugToggleShowsTheCheatThatUnlocksEveryCharacter()
        {
            // ActLorvelin can't be clicked until DBG shows it. After the cheat, no gallery entry
            // is disabled, and DBG is pressed again to turn debug off.
            Assert.False(Headless.Click("ActLorvelin"));
            Assert.True(Headless.Click("DBG"));
            Assert.True(Headless.Click("ActLorvelin"));
            Headless.Click("UIManager/UISceneMainMenu/_btnCollections"); Headless.Run(3);
            Assert.DoesNotContain("_disable]", Headless.Show(Lorvelin + "/_uiControlCardGallery/_cardListContainer"));
            Headless.Click("DBG");
        }
    }
}
