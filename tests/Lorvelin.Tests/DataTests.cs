/*
 * Loads the game's data tables and checks what each loader exposes: missions by chapter with their
 * rewards and chests, gameplay item templates, and the duel, event, config, colour, login-reward
 * and audio tables. Every test calls TestEngine.Reset first, then the loader's LoadXml or
 * LoadData, and reads the results through the same managers the game uses. One test runs the duel
 * and event loaders under a comma-decimal culture. The last test feeds malformed text straight to
 * each Load, expects false, and checks that the earlier good tables are still in place.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Lorvelin.Tests
{
    // The loaders read 001_Lorvelin/Resources through the engine stand-in's Resources.
    public partial class DataTests
    {
        [Fact]
        public void Missions_load_by_chapter_with_their_rewards_and_chests()
        {
            TestEngine.Reset();
            var pve = PVEDataManager.instance;
            Assert.True(pve.LoadXml());
            Assert.Equal(4, pve.chapterList.Count);
            // Four chapters of nine levels each make 36 missions.
            Assert.All(pve.chapterList, levels => Assert.Equal(9, levels.Count));
            // The ids the code names: the tutorial's first mission, the duel and event unlocks.
            Assert.Equal(1001, pve.chapterList[0][0].missionId);
            // The asserted ids fit 1001 plus nine per chapter plus the level index: [1][6] is 1001
            // + 9 + 6 = 1016, and [3][3] is 1001 + 27 + 3 = 1031.
            Assert.Equal(1016, pve.chapterList[1][6].missionId);
            Assert.Equal(1031, pve.chapterList[3][3].missionId);
            var step = pve.chapterList[0][3];
            // Chapter and level are 1-based while the lists are 0-based, so [0][3] is chapter 1,
            // level 4. Its limitationTime of 0 makes BattleTests.StartMission pick step mode, here
            // with 20 steps.
            Assert.Equal(new[] { 1, 4, 0, 20 }, new[] { step.chapter, step.level, step.limitationTime, step.limitationStep });
            Assert.Equal("SymbolTheme1", step.symbolTheme);
            // A mission without tricks must give an empty array, not null, since Assert.Empty
            // throws on null.
            Assert.Empty(step.trickType);
            Assert.Equal(new[] { 1, 3 }, pve.chapterList[0][8].trickType);
            Assert.Equal("101", pve.chapterList[0][0].intro);
            Assert.Equal(3, ((GoalData)pve.chapterList[0][1].extraGoalDic[EExtraGoal.COMBO]).goalCount);
            Assert.Equal(new List<int> { 5, 10, 15 }, pve.chapterBoxInfos[2].starNumList);
            Assert.Equal("Bx_PVE_2_03", pve.chapterBoxInfos[2].itemIdList[2]);

            var first = pve.GenerateMissionReward(1001, true);
            var again = pve.GenerateMissionReward(1001, false);
            // The second argument picks the first-clear reward: 100 SC and a card, against 50 SC
            // on a repeat clear.
            Assert.Equal(new Dictionary<string, int> { { "SC", 100 }, { "LorvelinCard_2", 1 } }, first);
            Assert.Equal(new Dictionary<string, int> { { "SC", 50 } }, again);
            // An unknown mission id yields an empty dictionary rather than null or an exception.
            Assert.Empty(pve.GenerateMissionReward(999, true));
        }

        [Fact]
        public void Every_reward_item_resolves_to_its_template()
        {
            TestEngine.Reset();
            Assert.True(GamePlayDataManager.instance.LoadData());
            Assert.True(PVEDataManager.instance.LoadXml());
            // ShopDataManager.LoadXml returns nothing to check, so its success shows through the
            // GetBoxID lookups below.
            ShopDataManager.instance.LoadXml();
            var data = GamePlayDataManager.instance;
            Assert.Equal("Lorvelin_1", data.lorvelinCardInfos["LorvelinCard_1"].lorvelinId);
            Assert.Equal("Power_2", data.powerCardInfos["PowerCard_2"].powerId);
            Assert.Equal(50, data.symbolInfos["Symbol_1"].value);
            // Every box the game hands out is found through its chapter-1 shop detail.
            foreach (var box in new[] { "Bx_Store_Silver", "Bx_Store_Gold", "Bx_PVP_S", "Bx_PVP_M", "Bx_PVP_L", "Bx_Event_M", "Bx_Event_L" })
                Assert.Equal(box, data.rewardBoxInfos[ShopDataManager.instance.GetBoxID(box)].id);
            // Every item id named in any mission's reward must classify as something other than
            // Unknown.
            foreach (var item in PVEDataManager.instance.missionRewardInfos.Values.SelectMany(r => r.Keys).Distinct())
                Assert.NotEqual(ItemType.Unknown, ItemTypeUtilty.GetType(item));
            Assert.Equal(ItemType.LorvelinCard, ItemTypeUtilty.GetType("LorvelinCard_2"));
            Assert.Equal(ItemType.Power, ItemTypeUtilty.GetType("Power_1"));
            // Default is a separate result from Unknown, so an id like this one still passes the
            // loop above.
            Assert.Equal(ItemType.Default, ItemTypeUtilty.GetType("gacha_gold_1"));
        }

        [Fact]
        public void Duel_event_and_config_tables_load()
        {
            TestEngine.Reset();
            PVPDataManager.instance.LoadXml();
            var duel = PVPDataManager.instance.GetInfoByGameId(1001);
            Assert.Equal(60, duel.limitationTime);
            Assert.Equal(600, duel.threeStarScore);
            Assert.Empty(duel.trickType);
            Assert.Equal(20, PVPDataManager.instance.GetInfoByGameId(1002).limitationStep);
            Assert.Equal("Bx_PVP_M", PVPDataManager.instance.GetPVPRewardItem(5).id);
            Assert.Equal(150, PVPDataManager.instance.PvpGoldRewards[3].winGet);
            Assert.Equal("SymbolTheme1", PVPDataManager.instance.GetThemeInfoByID(2).symbolName);

            EventDataManager.instance.LoadXML();
            DailySoloTemplateInfo solo;
            BattleData battle;
            Assert.True(EventDataManager.instance.TryGetDailySoloMission(1, out solo));
            // The daily solo template reaches its battle only through battleId, so both lookups
            // must succeed before the opponent can be checked.
            Assert.True(EventDataManager.instance.TryGetBattleData(solo.battleId, out battle));
            Assert.Equal("Lorvelin_2", battle.opponentLorvelinID);
            List<ItemInfo> items;
            Assert.True(EventDataManager.instance.TryGetDailSoloRewardItems(0, 1, out items));
            // The sequence compare also checks the order in which the items come back.
            Assert.Equal(new[] { "Bx_Event_L", "HC" }, items.Select(i => i.id));
            Assert.True(EventDataManager.instance.TryGetDailSoloRewardItems(0, 7, out items));
            Assert.Equal("Bx_Event_M", items.Single().id);

            Assert.True(GameConfig.LoadXml());
            Assert.True(BattleConfigs.LoadXml());
            Assert.True(SymbolColorConfigs.LoadXml());
            Assert.True(LoginRewardDataManager.LoadXml());
            // The audio table loads through a component, so it needs a GameObject, unlike the
            // static loaders above.
            Assert.True(new UnityEngine.GameObject("Audio").AddComponent<AudioManager>().LoadXml());
            // This same rate gives AppLifecycleTests its 600-second figure for two energy points.
            Assert.Equal(300, GameConfig.GetValue<int>("EnergyRechargeRate"));
            Assert.Contains(30, BattleConfigs.symbolIDList);
            // Colours are keyed first by theme, then by symbol id.
            Assert.Equal(ESymbolColor.BLUE, SymbolColorConfigs.symbolColorMatchDic["SymbolTheme1"][2]);
            for (int day = 1; day <= 35; day++)    // the five weeks the dialog shows
                Assert.NotEmpty(LoginRewardDataManager.GetLoginReward(day));
            Assert.Contains(LoginRewardDataManager.GetLoginReward(7), r => r.ItemId.StartsWith("Bx"));
        }

        // On a device whose locale writes a decimal comma, the duel and event battles read the tables' decimals as written.
        [Fact]
        public void Battle_decimals_read_the_same_under_a_comma_locale()
        {
            var culture = System.Globalization.CultureInfo.CurrentCulture;
            // German formatting writes decimals with a comma, so a parse under the current culture
            // would read the tables' dotted decimals differently.
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                TestEngine.Reset();
                PVPDataManager.instance.LoadXml();
                var duel = PVPDataManager.instance.GetInfoByGameId(1001);
                // The tuple compare is exact, so each value must parse to the same float as the
                // 0.3f and 0.8f literals.
                Assert.Equal((0.3f, 0.8f), (duel.percentRefillForDuplication, duel.difficultSizeMin));
                EventDataManager.instance.LoadXML();
                DailySoloTemplateInfo solo;
                BattleData battle;
                Assert.True(EventDataManager.instance.TryGetDailySoloMission(1, out solo));
                Assert.True(EventDataManager.instance.TryGetBattleData(solo.battleId, out battle));
                Assert.Equal((0.3f, 0.8f), (battle.percentRefillForDuplication, battle.difficultSizeMin));
            }
            finally
            {
                // The culture is restored in finally so that a failed assert does not leave later
                // tests running under de-DE.
                System.Globalization.CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void Surplus_symbol_cards_turn_into_gold()
        {
            TestEngine.Reset();
            GamePlayDataManager.instance.LoadData();
            var rewards = new Dictionary<string, int> { { "Symbol_1", 3 }, { "Symbol_2", 2 }, { "SC", 10 } };
            // Only Symbol_1 counts as owned, and its template value of 50, checked above, prices
            // each surplus copy.
            var owned = new Dictionary<string, SymbolInfo> { { "Symbol_1", new SymbolInfo() } };
            Dictionary<string, int> symbols;
            int gold;
            GameDataHelper.ExchangeExtraSymbolCardsWithGold(rewards, owned, out symbols, out gold);
            // Owned: all 3 copies at 50; new: one kept, the other at 50.
            Assert.Equal(200, gold);
            // The rewards dictionary is changed in place. Symbol_1's 3 copies sell for 150 and one
            // of Symbol_2's 2 sells for 50, and the 200 gold joins the 10 SC to make 210.
            Assert.Equal(new Dictionary<string, int> { { "Symbol_2", 1 }, { "SC", 210 } }, rewards);
            // symbols lists only the new cards that were kept, not the owned ones that were sold.
            Assert.Equal(new[] { "Symbol_2" }, symbols.Keys);
        }

        [Fact]
        public void A_malformed_table_makes_its_loader_report_failure()
        {
            TestEngine.Reset();
            var pve = PVEDataManager.instance;
            Assert.True(pve.LoadXml());
            // A non-numeric mission id fails the load, and so does a duplicated id on the next
            // line.
            Assert.False(pve.Load("<PVEBasic><Chapter><Mission missionId=\"x\"/></Chapter></PVEBasic>"));
            Assert.False(pve.Load("<PVEBasic><Chapter><Mission missionId=\"1\"/><Mission missionId=\"1\"/></Chapter></PVEBasic>"));
            Assert.Equal(1031, pve.chapterList[3][3].missionId); // the last good tables stay
            Assert.True(GamePlayDataManager.instance.LoadData());
            // The gameplay loader rejects both a duplicate symbol id and a non-numeric value, and
            // the symbol value of 50 from the real table remains.
            Assert.False(GamePlayDataManager.instance.Load("<GamePlayData><Symbol id=\"Symbol_1\"/><Symbol id=\"Symbol_1\"/></GamePlayData>"));
            Assert.False(GamePlayDataManager.instance.Load("<GamePlayData><Symbol id=\"Symbol_1\" value=\"many\"/></GamePlayData>"));
            Assert.Equal(50, GamePlayDataManager.instance.symbolInfos["Symbol_1"].value);

            // Each static loader returns false on a bad table: a config with no Value, a duplicate
            // theme and id pair, or a non-numeric login day.
            Assert.False(GameConfig.Load("<GameConfig><Config Key=\"EnergyMax\"/></GameConfig>"));
            Assert.False(BattleConfigs.Load("<BattleConfigs><Config Key=\"HintTime\" Value=\"5\"/></BattleConfigs>"));
            Assert.False(SymbolColorConfigs.Load("<S><Symbol Theme=\"T\" ID=\"1\" Color=\"RED\"/><Symbol Theme=\"T\" ID=\"1\" Color=\"RED\"/></S>"));
            Assert.False(LoginRewardDataManager.Load("<L><R><LoginDayNum>one</LoginDayNum></R></L>"));
            // The real files still load after the failed Load calls.
            Assert.True(GameConfig.LoadXml() && BattleConfigs.LoadXml() && SymbolColorConfigs.LoadXml() && LoginRewardDataManager.LoadXml());
        }
    }
}
