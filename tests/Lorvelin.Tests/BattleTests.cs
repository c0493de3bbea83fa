using System;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Lorvelin.Tests
{
    // Story missions played through BattleManager in MainScenes, over engine frames.
    public class BattleTests
    {
        static BattleManager battle => BattleManager.Instance;
        static CardController cards => battle.cardController;
        static readonly System.Reflection.MethodInfo Clone = typeof(object).GetMethod("MemberwiseClone", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
        static bool InputOn => MonoSingleton<GlobleStateController>.instance.currentState == GlobleStateController.GameStates.ENABLE_INPUT;

        // MainScenes with a new player; the mission (a copy changed by tweak, the shared data kept) is started
        // as the level page starts it, its intro story skipped and the 3-2-1 countdown run.
        internal static void StartMission(int missionId, Action<BattleData> tweak = null)
        {
            NewPlayer();
            battle.battleData = PVEDataManager.instance.chapterList.SelectMany(c => c).First(b => b.missionId == missionId);
            if (tweak != null) tweak(battle.battleData = (BattleData)Clone.Invoke(battle.battleData, null));
            MonoSingleton<GameManager>.instance.battleSession.SetActive(true);
            Headless.Step();
            battle.StartGame(battle.battleData.limitationTime > 0 ? EGameMode.TIME_CHALLENGE : EGameMode.STEP_BY_STEP, EBattleType.PVE_MISSION);
            Headless.Step();
            UnityEngine.Object.FindObjectOfType<UIStoryDisplay>()?.OnSkip();
            Headless.Run(4);
        }

        // MainScenes with a new player, who owns what owned gives.
        static void NewPlayer(Action<GameInfo> owned = null)
        {
            TestEngine.Reset();
            UnityEngine.Random.seed = 1;
            UserProfileManager.instance.Initialize("BattleTests");
            UserProfile.current = UserProfileManager.instance.CreateDefaultProfile();
            owned?.Invoke(UserProfile.current.gameInfo);
            new GameObject("AudioManager").AddComponent<AudioManager>();
            MonoSingleton<Lorvelin.Net.NetworkManager>.instance.offline = true;
            Headless.LoadScene("MainScenes");
            Headless.Step();
        }

        // Taps the bottom card's copy of the top card's symbol, as a finger would, and lets the turn run.
        internal static void TapMatch()
        {
            Assert.True(Headless.Click("BattleSession/CardContainer/Card1/Symbol" + cards.matchIndex));
            Headless.Run(1.5f);
        }

        [Fact]
        public void Mission_1001_played_to_the_end_gives_stars_reward_and_the_next_level()
        {
            StartMission(1001);
            var figure = UnityEngine.Object.FindObjectOfType<UILorvelinAnimatorCtrl>();    // jumped in to the idle it picked
            Assert.Equal(figure.idleType == UILorvelinAnimatorCtrl.EIdle.idle1, figure.animator.GetBool("idle1_or_idle2"));
            while (battle.gameState == BattleManager.EGameState.INGAME) TapMatch();
            Headless.Run(15);

            Assert.True(battle.gameResult.isWin);
            Assert.Equal(StarRank.ERankLevel.THREESTAR, battle.gameResult.rankLevel);
            var progress = UserProfile.current.gameInfo.pveProgressInfos;
            Assert.Equal(3, progress[1001].starRecord);
            Assert.False(progress[1002].locked);
            Assert.True(UIManagerForBattle.Instance.IsFirstTimeBattle);
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<UIDialogPVEWin>());
        }

        [Fact]
        public void A_match_scores_and_a_wrong_tap_does_not()
        {
            StartMission(1001);
            int idsOnTop(Symbol s) => cards.symbolListA.Count(a => a.GetComponent<Symbol>().symbolID == s.symbolID);
            var wrong = cards.symbolListB.Select(s => s.GetComponent<Symbol>()).First(s => idsOnTop(s) == 0);
            wrong.OnPointerDown(null);
            Assert.Equal(0, battle.scoreManager.GetTotalScore());
            Assert.False(InputOn);
            Headless.Run(1);
            Assert.True(InputOn);

            int topBefore = cards.symbolListA.Count;
            TapMatch();
            Assert.True(battle.scoreManager.GetTotalScore() > 0);
            Assert.Equal(topBefore, cards.symbolListA.Count);
            Assert.Contains(cards.symbolListB, s => s.GetComponent<Symbol>().symbolID == cards.matchIndex);
        }

        [Fact]
        public void Fury_fills_with_matches_fires_and_ends_when_drained()
        {
            StartMission(1001, d => { d.furyChargePerSymbol = 40; d.furyType = "FURY_EXTRA"; d.furyFurySpeed = 100; });
            Assert.Equal(EFuryState.FURY_CHARGING, battle.furyModeController.FuryState);
            for (int i = 0; i < 5 && battle.furyModeController.FuryState == EFuryState.FURY_CHARGING; i++) TapMatch();
            Assert.Equal(EFuryState.FURY_FURYING, battle.furyModeController.FuryState);
            TapMatch();
            Assert.Equal(EFuryState.FURY_CHARGING, battle.furyModeController.FuryState);
        }

        [Fact]
        public void A_trick_starts_and_ends()
        {
            StartMission(1001, d => { d.trickType = new[] { 2 }; d.trickChance = new[] { 1f }; d.noTrickChange = 0; d.trickStart = 2; d.trickLength = 3; });
            var tricks = battle.trickManager;
            for (int i = 0; i < 200 && tricks.trickState != TrickManager.ETrickSystemState.RUNING; i++) Headless.Step();
            Assert.Equal(TrickManager.ETrickSystemState.RUNING, tricks.trickState);
            Assert.Null(GameObject.Find("singgleVFX(Clone)"));    // the boss's cast VFX goes on its dark figure, here none
            Headless.Run(4);
            Assert.Equal(TrickManager.ETrickSystemState.BLOCKING, tricks.trickState);
            Assert.DoesNotContain(cards.symbolListA.Concat(cards.symbolListB), s => s.GetComponent<Symbol>().isColorTrick && s.GetComponent<Symbol>().SymbolDefaultColor != Color.white);
        }

        // Mission 1002's goal counts the matches of three symbols or more (its HUD row too); three of them win it.
        [Fact]
        public void A_combo_goal_counts_big_matches_and_wins_the_mission()
        {
            StartMission(1002);
            while (battle.gameState == BattleManager.EGameState.INGAME) TapMatch();
            var goal = (GoalData)battle.battleData.extraGoalDic[EExtraGoal.COMBO];
            Assert.Equal(battle.gameResult.gameplayComboStorage.Where(c => c.Key >= 3).Sum(c => c.Value), goal.currentCount);
            Assert.Equal(goal.currentCount + "/3", UnityEngine.Object.FindObjectOfType<UILootElementCombo>().GetComponentInChildren<UnityEngine.UI.Text>().text);
            Headless.Run(15);
            Assert.True(battle.gameResult.isWin);
        }

        // The last step ends the mission once, whatever the last hurrah and later taps do.
        [Fact]
        public void The_step_mode_ends_once_on_its_step_count()
        {
            StartMission(1001, d => { d.limitationTime = 0; d.limitationStep = 3; d.survivalIncreaseStepPerSymbol = 0; });
            int finished = 0;
            battle.onGameFinished += r => finished++;
            TapMatch();
            TapMatch();
            Assert.Equal(BattleManager.EGameState.INGAME, battle.gameState);
            TapMatch();
            Assert.Equal(BattleManager.EGameState.COMPLETE, battle.gameState);
            TapMatch();
            Headless.Run(20);
            Assert.Equal(1, finished);
        }

        // The battle has both powers chosen in the footer, each passive power with its icon beside the character's active one.
        [Fact]
        public void The_powers_chosen_in_the_story_footer_are_the_battles_with_their_icons()
        {
            StartWithBothPowers();
            Assert.Equal(new[] { 1001, 2001, 2002 }, MonoSingleton<LorvelinInBattle>.instance.lorvelinInBattleList.Single().equipedSkill.Select(k => k.SkillProperty.id).OrderBy(i => i));
            Assert.Equal(3, UIManagerForBattle.Instance.uiLorvelinInbattle.lorvelinSkillCtrlList.Count);
        }

        // Neither passive power acts at the start: the time power gives its seconds once, when under one second is left,
        // and the final power multiplies the score when the time is up (1.1 at level 1).
        [Fact]
        public void The_time_power_adds_its_seconds_once_near_the_end_and_the_final_power_multiplies_the_end_score()
        {
            StartWithBothPowers();
            UnityEngine.Object.FindObjectOfType<UIStoryDisplay>()?.OnSkip();
            Headless.Run(4);
            TapMatch();
            TapMatch();
            var timer = UnityEngine.Object.FindObjectOfType<LorvelinGameModeTimeChallenge>().timeCountDowner;
            int score = battle.scoreManager.GetTotalScore(), gains = 0;
            float left = timer.LeftTime;
            for (int i = 0; i < 900 && battle.scoreManager.GetTotalScore() == score; i++)
            {
                Headless.Run(0.1f);
                if (timer.LeftTime > left + 1)
                {
                    Assert.True(left < 1, "the seconds came at " + left);
                    gains++;
                }
                left = timer.LeftTime;
            }
            Assert.Equal(1, gains);
            Assert.Equal((int)Mathf.Round(score * 1.1f), battle.scoreManager.GetTotalScore());
        }

        // The character's power button casts its power once ready (Power 1001 puts two copies of a bottom card's symbol on the top card);
        // a tap while the power casts or cools does nothing.
        [Fact]
        public void A_tap_on_the_ready_power_button_casts_the_power_and_a_tap_while_it_cools_does_not()
        {
            StartWithBothPowers();
            UnityEngine.Object.FindObjectOfType<UIStoryDisplay>()?.OnSkip();
            const string Button = "UIManager/uiLorvelinInbattle/lorvelinSkillContainer/lorvelinSkillPrefab(Clone)/skillButton";
            var power = MonoSingleton<LorvelinInBattle>.instance.lorvelinInBattleList.Single().equipedSkill.Single(k => k.CurrSkillType == LorvelinSkill.ESkillType.ACTIVE);
            int onTop() => cards.symbolListB.Max(b => cards.symbolListA.Count(a => a.GetComponent<Symbol>().symbolID == b.GetComponent<Symbol>().symbolID));
            void ready() { for (int i = 0; i < 200 && power.CurrSkillState != LorvelinSkill.ESkillState.WAITING; i++) Headless.Run(0.1f); }
            void tapCasts()
            {
                Assert.True(Headless.Click(Button));
                Headless.Run(1.5f);
                Assert.Equal(LorvelinSkill.ESkillState.CASTING, power.CurrSkillState);
            }
            ready();
            Assert.Equal(1, onTop());
            tapCasts();
            Assert.Equal(2, onTop());
            for (int i = 0; i < 50 && power.CurrSkillState != LorvelinSkill.ESkillState.COOLING; i++) Headless.Run(0.1f);
            Assert.True(Headless.Click(Button));
            Headless.Run(1);
            Assert.Equal(LorvelinSkill.ESkillState.COOLING, power.CurrSkillState);
            ready();
            tapCasts();
        }

        // A player owning a character and two powers puts the first power in the story footer's second slot and the second
        // in the first, and starts mission 1001.
        static void StartWithBothPowers()
        {
            NewPlayer(g =>
            {
                g.pveProgressInfos[1001] = new PVEProgressInfo { missionId = 1001, chapter = 1, level = 1 };
                g.lorvelinInfos["Lorvelin_1"] = new LorvelinInfo("Lorvelin_1", 1);
                foreach (var p in new[] { "Power_1", "Power_2" }) g.powerInfos[p] = new PowerInfo(p, 1);
            });
            const string Footer = "UIManager/UISceneStory/_levelPage/_footer/", Powers = "UIManager/UISceneBag/_panelPower/";
            const string Card = Powers + "_uiControlCardGallery/_cardListContainer/UIControlCard(Clone)";
            foreach (var b in new[] { "UIManager/UISceneMainMenu/_btnStory", Footer + "_choosePowerItem1/_button", Card, Powers + "_btnEquip",
                Footer + "_choosePowerItem0/_button", Card + "#2", Powers + "_btnEquip", Footer + "_btnOK" })
            {
                Assert.True(Headless.Click(b), b);
                Headless.Run(2);
            }
            Headless.Run(5);
            Assert.Equal(BattleManager.EGameState.INGAME, battle.gameState);
        }

        // The story's level page opens on the latest level: a tap expands its row and collapses the one before, also when
        // the tap comes as the page opens or before the last collapse has ended; a chapter of another length shows its own rows.
        [Fact]
        public void The_level_page_expands_the_tapped_level_and_shows_each_chapters_levels()
        {
            UIControlLevelPage._isGoToLatestLevel = true;
            NewPlayer(g =>
            {
                foreach (var p in g.pveProgressInfos.Values) p.locked = p.missionId > 1003;
                TutorialProgressRecorder.UpdateProgress(1, true);    // the first mission's tutorial, done with it
            });
            const string List = "UIManager/UISceneStory/_levelPage/_levelItemScrollRect/Viewport/_levelItemContainer/";
            UIControlLevelItem row(int i) => Headless.FindByPath(List + "Level " + i, true).GetComponent<UIControlLevelItem>();
            Assert.True(Headless.Click("UIManager/UISceneMainMenu/_btnStory"));
            Assert.True(Headless.Click(List + "Level 2"));
            Headless.Run(2);
            Assert.True(row(2)._selected && row(2)._itemBgRecTransform.gameObject.activeSelf);
            Assert.True(Headless.Click(List + "Level 0"));
            Assert.True(Headless.Click(List + "Level 1"));
            Headless.Run(2);
            Assert.Equal(new[] { false, false, true }, new[] { 2, 0, 1 }.Select(i => row(i)._itemBgRecTransform.gameObject.activeSelf));
            Assert.Equal(178f, row(2)._itemBgRecTransform.sizeDelta.y);

            Assert.True(Headless.Click("UIManager/UISceneStory/_levelPage/_footer/_btnBack"));
            foreach (var p in UserProfile.current.gameInfo.pveProgressInfos.Values) p.locked = p.missionId > 1010;
            PVEDataManager.instance.chapterList[1].RemoveAt(8);
            Assert.True(Headless.Click("UIManager/UISceneMainMenu/_btnStory"));
            Headless.Run(2);
            Assert.Equal(8, Headless.FindByPath(List.TrimEnd('/')).transform.childCount);
        }

        // Untouched, mission 1002 ends lost: the last hurrah scores, but makes none of the three combos its goal asks.
        [Fact]
        public void The_time_mode_ends_on_its_time_and_a_loss_records_no_star()
        {
            StartMission(1002);
            Headless.Run(battle.battleData.limitationTime - 2);
            Assert.Equal(BattleManager.EGameState.INGAME, battle.gameState);
            Headless.Run(20);
            Assert.Equal(BattleManager.EGameState.COMPLETE, battle.gameState);
            Assert.False(battle.gameResult.isWin);
            Assert.Equal(0, UserProfile.current.gameInfo.pveProgressInfos[1002].starRecord);
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<UIDialogPVELose>());
        }

        [Fact]
        public void Pause_stops_the_time_resume_goes_on_and_quit_returns_to_the_story()
        {
            StartMission(1001);
            var timer = UnityEngine.Object.FindObjectOfType<LorvelinGameModeTimeChallenge>().timeCountDowner;
            Assert.True(Headless.Click("UIManager/uiGamePlayControl/menuButton"));
            Headless.Run(1);
            float left = timer.LeftTime;
            Headless.Run(3);
            Assert.Equal(left, timer.LeftTime);
            Assert.True(Headless.Click("UIManager/uiDialogPausePrefab(Clone)/btnResume"));
            Headless.Run(2);
            Assert.True(timer.LeftTime < left);

            Assert.True(Headless.Click("UIManager/uiGamePlayControl/menuButton"));
            Headless.Run(1);
            Assert.True(Headless.Click("UIManager/uiDialogPausePrefab(Clone)/btnQuit"));
            Headless.Run(2);
            Assert.True(MonoSingleton<GameManager>.instance.uisceneStory.activeSelf);
            Assert.False(MonoSingleton<GameManager>.instance.battleSession.activeSelf);
        }
    }
}
