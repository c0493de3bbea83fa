using System;
using System.IO;
using PlayFab.Internal;
using UnityEngine;
using Xunit;

namespace Lorvelin.Tests
{
    // Duel jobs from the start: the lobby and its lists, a bot duel to its result; and the result dialog each outcome opens.
    public partial class DuelTests
    {
        static void StartGame()
        {
            Headless.RunInitializeOnLoadMethods(typeof(MonoSingleton<>).Assembly);
            Headless.LoadScene("LoginScene");
            for (int i = 0; i < 3000 && GameObject.Find("GameManager") == null; i++) Headless.Step();
            Headless.Run(2);
            UserProfile.current.gameInfo.pveProgressInfos[1016] = new PVEProgressInfo { missionId = 1016 };
        }

        [Fact]
        public void ABotDuelFromTheLobbyEndsWithAResultAndNewDuelPoints()
        {
            TestEngine.Reset();
            TitleServer.Reset(Path.Combine(Path.GetTempPath(), "duel-test-" + Environment.ProcessId + ".json"));
            StartGame();
            Assert.True(Headless.Click("UIManager/UISceneMainMenu/_btnDuel"));
            Headless.Run(3);
            Assert.NotNull(Headless.FindByPath("UIManager/UISceneDuel/uiControlduelMainPage", true));
            int before = UserProfile.current.gameInfo.duelpoint;

            Assert.True(Headless.Click("UIManager/UISceneDuel/_btnBotMatch"));
            Headless.Run(2);
            Assert.True(Headless.Click("UIManager/UISceneDuel/uiControlMatchBattlePage/_btnFight"));
            for (int i = 0; i < 600 && !MonoSingleton<GameManager>.instance.uiDialogDuelGameResultVC.gameObject.activeSelf; i++) Headless.Run(1);

            var info = MonoSingleton<PVPManager>.instance._info;
            Assert.Equal(PVPManager.BOT_BATTLE_ID, info.id);
            Assert.Equal(info.attackerScore > info.defenderScore ? UserProfile.current.account.id : info.attackerScore < info.defenderScore ? info.defenderId : "", info.winnerId ?? "");
            Assert.Equal(Math.Sign(info.attackerScore - info.defenderScore), Math.Sign(UserProfile.current.gameInfo.duelpoint - before));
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
            Assert.NotNull(menu.GetComponentInChildren(dialog));
        }
    }
}
