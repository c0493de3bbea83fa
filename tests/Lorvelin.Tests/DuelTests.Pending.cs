using System;
using System.IO;
using System.Linq;
using PlayFab.Internal;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Lorvelin.Tests
{
    // Duel jobs still failing (out of the test build): the MMR ranking rows, the world match between two accounts.
    public partial class DuelTests
    {
        [Fact]
        public void TheMMRRankingListsTheAccountsInOrderAndTheOwnRow()
        {
            TitleServer.Reset(Path.Combine(Path.GetTempPath(), "duel-rank-test-" + Environment.ProcessId + ".json"));
            string rival = StartAs("duel-rival");
            string me = StartAs("duel-me");
            TitleServer.Run(() => { TitleServer.Player(rival).Stats["MMR"] = 40; TitleServer.Player(me).Stats["MMR"] = 15; return 0; });

            var dialog = new GameObject("UIDialogPWWRanking").AddComponent<UIDialogPWWRanking>();
            Headless.Run(2);
            var rows = dialog.GetComponentsInChildren<UIControlDuelRankCell>().Select(c => c.transform.Find("_txtValue").GetComponent<Text>().text).ToList();
            Assert.Equal(new[] { "1015", "1040", "1015" }, rows);    // the own row, then the ladder in order
        }

        [Fact]
        public void AWorldMatchChallengesTheOtherAccountWhichAnswersItThenTheLadderRanksBoth()
        {
            TitleServer.Reset(Path.Combine(Path.GetTempPath(), "duel-pvp-test-" + Environment.ProcessId + ".json"));
            string rival = StartAs("duel-rival");
            string me = StartAs("duel-me");
            Assert.True(Headless.Click("UIManager/UISceneMainMenu/_btnDuel"));
            Headless.Run(3);
            Assert.True(Headless.Click("UIManager/UISceneDuel/_btnWorldMatch"));
            Headless.Run(2);
            var sent = FightToResult("UIManager/UISceneDuel/uiControlMatchBattlePage/_btnFight");
            Assert.Equal(rival, sent.defenderId);
            Assert.Contains(sent.id, UserProfile.current.gameInfo.pvpBattleInfos.Keys);

            StartAs("duel-rival");
            Assert.True(Headless.Click("UIManager/UISceneMainMenu/_btnDuel"));
            Headless.Run(3);
            Assert.True(Headless.Click("UIManager/UISceneDuel/uiControlduelMainPage/_uiInfoContainer/_rtfYourTurn/" + sent.id + "/_btnSelect"));
            var answered = FightToResult("UIManager/UISceneDuel/uiControlduelMainPage/_uiControlFooter/_btnOK");
            Assert.Equal(sent.id, answered.id);
            Assert.Equal(answered.attackerScore > answered.defenderScore ? me : answered.attackerScore < answered.defenderScore ? rival : "", answered.winnerId ?? "");
            Assert.Contains(sent.id, UserProfile.current.gameInfo.pvpBattleRecords.Keys);

            var result = MonoSingleton<GameManager>.instance.uiDialogDuelGameResultVC.transform.GetChild(0).name;
            Assert.True(Headless.Click("GameManager/uiDialogDuelGameResultVC/" + result + "/_btnOk"));
            Assert.True(Headless.Click("UIManager/UISceneDuel/_btnDuelRankBoard"));
            Headless.Run(2);
            var ladder = MonoSingleton<GameManager>.instance.uiDialogDuelRankingVC.transform.Find("_rtfContent");
            var byPoints = new[] { me, rival }.OrderByDescending(id => TitleServer.Player(id).Stats["DuelPoint"]).ToArray();
            Assert.Equal(byPoints, Enumerable.Range(0, ladder.childCount).Select(i => ladder.GetChild(i).name).ToArray());
        }
    }
}
