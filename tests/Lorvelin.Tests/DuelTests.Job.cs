using System;
using System.IO;
using System.Linq;
using PlayFab.Internal;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Lorvelin.Tests
{
    // Duel jobs from the start: the MMR ranking, the lobby and a bot duel to its result; and the result dialog each outcome opens.
    public partial class DuelTests
    {
        // A start as the player of one device, with its own data folder, up to the main menu.
        static string StartAs(string device)
        {
            TestEngine.Reset();
            Environment.SetEnvironmentVariable("LORVELIN_DATA", Path.Combine(TestEngine.DataDir, device));
            Environment.SetEnvironmentVariable("LORVELIN_DEVICE_ID", device);
            Headless.RunInitializeOnLoadMethods(typeof(MonoSingleton<>).Assembly);
            Headless.LoadScene("LoginScene");
            for (int i = 0; i < 3000 && GameObject.Find("GameManager") == null; i++) Headless.Step();
            Headless.Run(2);
            UserProfile.current.gameInfo.pveProgressInfos[1016] = new PVEProgressInfo { missionId = 1016 };
            return UserProfile.current.account.id;
        }

        [Fact]
        public void ABotDuelFromTheLobbyEndsWithAResultAndNewDuelPoints()
        {
            TestEngine.Reset();
            TitleServer.Reset(Path.Combine(Path.GetTempPath(), "duel-test-" + Environment.ProcessId + ".json"));
            StartAs("duel-me");
            Assert.True(Headless.Click("UIManager/UISceneMainMenu/_btnDuel"));
            Headless.Run(3);
            Assert.NotNull(Headless.FindByPath("UIManager/UISceneDuel/uiControlduelMainPage", true));
            int before = UserProfile.current.gameInfo.duelpoint;

            Assert.True(Headless.Click("UIManager/UISceneDuel/_btnBotMatch"));
            Headless.Run(2);
            var info = FightToResult("UIManager/UISceneDuel/uiControlMatchBattlePage/_btnFight");
            Assert.Equal(PVPManager.BOT_BATTLE_ID, info.id);
            Assert.Equal(info.attackerScore > info.defenderScore ? UserProfile.current.account.id : info.attackerScore < info.defenderScore ? info.defenderId : "", info.winnerId ?? "");
            Assert.Equal(Math.Sign(info.attackerScore - info.defenderScore), Math.Sign(UserProfile.current.gameInfo.duelpoint - before));
        }

        // Fights the lobby's selected or matched battle until the result dialog shows.
        static PVPBattleInfo FightToResult(string fightButton)
        {
            Assert.True(Headless.Click(fightButton));
            for (int i = 0; i < 600 && !MonoSingleton<GameManager>.instance.uiDialogDuelGameResultVC.gameObject.activeSelf; i++) Headless.Run(1);
            Headless.Run(2);
            return MonoSingleton<PVPManager>.instance._info;
        }

        [Fact]
        public void AWeekLaterTheLobbyShowsTheWeeklyRankRewardAndCollectsIt()
        {
            TitleServer.Reset(Path.Combine(Path.GetTempPath(), "duel-reward-test-" + Environment.ProcessId + ".json"));
            long now = TitleServer.Now;
            TitleServer.Clock = () => now;
            try
            {
                StartAs("duel-me");
                now += 8L * 24 * 3600 * 1000;
                Assert.True(Headless.Click("UIManager/UISceneMainMenu/_btnDuel"));
                Headless.Run(3);
                Assert.True(Headless.Click("UIManager/DialogContainer/UIDialogDuelReward(Clone)/_btnCollect"));
                Headless.Run(3);
                Assert.Contains(UserProfile.current.gameInfo.mailInfos.Values, m => m.type == MailInfo.MailType.PVPReward && m.picked);
            }
            finally { TitleServer.Clock = () => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(); }
        }

        [Theory]
        [InlineData("me", 10, 5, typeof(UIDialogDuelResult))]
        [InlineData("rival", 5, 10, typeof(UIDialogDuelResultLose))]
        [InlineData("", 7, 7, typeof(UIDialogDuelResult))]            // a draw
        [InlineData("", 7, -1, typeof(UIDialogDuelResultUnknown))]    // the defender has not played yet
        public void TheResultDialogFollowsTheWinnerAndTheScores(string winner, int attackerScore, int defenderScore, Type dialog)
        {
            TestEngine.Reset();
            UserProfile.current = new UserProfile();
            UserProfile.current.account.id = "me";
            var menu = new GameObject("menu").AddComponent<UIDuelGameResultMenu>();
            menu.ShowGameResultMenu(new PVPBattleInfo { id = "b1", attackerId = "me", defenderId = "rival", rivalId = "rival",
                winnerId = winner, attackerScore = attackerScore, defenderScore = defenderScore });
            Assert.Contains(menu.GetComponentsInChildren<Component>(), c => c.GetType() == dialog);
        }
    }
}
