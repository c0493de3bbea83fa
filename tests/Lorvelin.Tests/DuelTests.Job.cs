/*
 * Drives the game's duel features end to end in a headless engine, acting as one or more players
 * through clicks on scene paths and checking both the UI and the title server's stored data.
 * StartAs boots a player from the login scene with its own device id and data folder, so calling
 * it again switches the active player. The title server's store is reset to a per-test temp file
 * and survives each StartAs, which carries what one account sent to the next. FightToResult and
 * PlayUntil play a battle by tapping the matching symbol until a new result dialog shows, and
 * CloseOpenedBox clears the reward box chain. ShowResult builds the result menu alone, with no
 * scene or server, to check which dialog a PVPBattleInfo opens.
 */
using System;
using System.IO;
using System.Linq;
using Lorvelin.Net;
using PlayFab.Internal;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Lorvelin.Tests
{
    // Duel jobs from the start: the lobby and a bot duel to its result, a world match answered by the other account, the rankings,
    // the weekly reward; and the result dialog each outcome opens.
    public partial class DuelTests
    {
        // A start as the player of one device, with its own data folder, up to the main menu.
        internal static string StartAs(string device)
        {
            // The reset comes before the variables are set, so the game that boots below reads
            // this device's values. The title server's data is not cleared by it, which lets one
            // test play several accounts in turn.
            TestEngine.Reset();
            // Each device gets its own folder under TestEngine.DataDir, so a later StartAs with
            // the same name finds that player's saved data again (the bot test reads its earlier
            // bot record this way).
            Environment.SetEnvironmentVariable("LORVELIN_DATA", Path.Combine(TestEngine.DataDir, device));
            Environment.SetEnvironmentVariable("LORVELIN_DEVICE_ID", device);
            // Runs the RuntimeInitializeOnLoadMethod hooks of the assembly that holds
            // MonoSingleton<> before the first scene loads.
            Headless.RunInitializeOnLoadMethods(typeof(MonoSingleton<>).Assembly);
            Headless.LoadScene("LoginScene");
            // Waits up to 3000 frames for the login flow to create GameManager; the bound keeps a
            // stalled login from looping forever.
            for (int i = 0; i < 3000 && GameObject.Find("GameManager") == null; i++) Headless.Step();
            Headless.Run(2);
            // Every player started here gets a progress entry for mission 1016 in the live
            // profile.
            UserProfile.current.gameInfo.pveProgressInfos[1016] = new PVEProgressInfo { missionId = 1016 };
            // The title server keys players by this id (TitleServer.Player(id) below), so callers
            // keep it to seed or check that player's server data.
            return UserProfile.current.account.id;
        }

        [Fact]
        public void ABotDuelFromTheLobbyEndsWithAResultAndNewDuelPoints()
        {
            TestEngine.Reset();
            // The file name carries the process id, so test processes running at once do not share
            // one store; each test uses its own prefix.
            TitleServer.Reset(Path.Combine(Path.GetTempPath(), "duel-test-" + Environment.ProcessId + ".json"));
            StartAs("duel-me");
            Assert.True(Headless.Click("UIManager/UISceneMainMenu/_btnDuel"));
            Headless.Run(3);
            Assert.NotNull(Headless.FindByPath("UIManager/UISceneDuel/uiControlduelMainPage", true));
            // Read before the battle so that the sign of the change can be compared with the score
            // difference afterwards.
            int before = UserProfile.current.gameInfo.duelpoint;

            Assert.True(Headless.Click("UIManager/UISceneDuel/_btnBotMatch"));
            Headless.Run(2);
            // The matched bot's team, as the title server made it, is what its battle asks for as the rival's (PVPManager.StartBattle).
            var team = MonoSingleton<NetworkManager>.instance.SendMessage<IGetLastBattleLorvelinInfo, GetLastBattleLorvelinInfoParameter, GetLastBattleLorvelinInfoResult>(
                new GetLastBattleLorvelinInfoParameter { playfabId = TitleServer.Run(() => TitleServer.Group("Bots").Keys.Single()) });
            // The reply's result is read only after these frames have run.
            Headless.Run(1);
            Assert.Equal(new[] { "Lorvelin_1" }, team.result.dobbles);
            Assert.Equal(new[] { "Power_1" }, team.result.powers);
            var info = FightToResult("UIManager/UISceneDuel/uiControlMatchBattlePage/_btnFight");
            Assert.Equal(PVPManager.BOT_BATTLE_ID, info.id);
            // Winner rule, traced: if the attacker's score is higher, the winner is this account's
            // id; if it is lower, it is the defender's id; if they are equal, there is no winner.
            // A null winnerId and "" count alike, so 12 to 9 expects the own id and 7 to 7 expects
            // "".
            Assert.Equal(info.attackerScore > info.defenderScore ? UserProfile.current.account.id : info.attackerScore < info.defenderScore ? info.defenderId : "", info.winnerId ?? "");
            // Duel points move the way the score difference points: 12 to 9 gives a sign of +1, so
            // duelpoint must have risen; a draw must leave it unchanged.
            Assert.Equal(Math.Sign(info.attackerScore - info.defenderScore), Math.Sign(UserProfile.current.gameInfo.duelpoint - before));

            // A second player's bot battle (the same client id) is kept beside the first one's.
            string first = UserProfile.current.account.id, second = StartAs("duel-second");
            Assert.True(Headless.Click("UIManager/UISceneMainMenu/_btnDuel"));
            Headless.Run(3);
            Assert.True(Headless.Click("UIManager/UISceneDuel/_btnBotMatch"));
            Headless.Run(2);
            FightToResult("UIManager/UISceneDuel/uiControlMatchBattlePage/_btnFight");
            // Each stored PVPBattles entry is JSON; only its AttackerId is read, inside
            // TitleServer.Run.
            var attackers = TitleServer.Run(() => TitleServer.Group("PVPBattles").Values.Select(b => (string)LitJson.JsonMapper.ToObject(b)["AttackerId"]).ToList());
            // Compared after sorting, so the group's order does not matter. It must hold exactly
            // two battles, one for each player, with neither overwriting the other.
            Assert.Equal(new[] { first, second }.OrderBy(i => i), attackers.OrderBy(i => i));

            // Back as the first player: its own bot record, under the bot battle id, offers no rematch.
            StartAs("duel-me");
            // This profile comes back from the duel-me data folder and holds a single record,
            // keyed by the bot battle id.
            Assert.Equal(new[] { PVPManager.BOT_BATTLE_ID }, UserProfile.current.gameInfo.pvpBattleRecords.Values.Select(r => r.id));
            Assert.True(Headless.Click("UIManager/UISceneMainMenu/_btnDuel"));
            Headless.Run(3);
            // BOT001 is the object name of the bot record's row in the lobby's record list.
            Assert.True(Headless.Click("UIManager/UISceneDuel/uiControlduelMainPage/_uiInfoContainer/_rtfRecord/BOT001/_btnSelect"));
            Headless.Run(1);
            // The footer's OK stays non-interactable after the row is selected.
            Assert.False(Headless.FindByPath("UIManager/UISceneDuel/uiControlduelMainPage/_uiControlFooter/_btnOK", true).GetComponent<Button>().interactable);
        }

        // Fights the lobby's selected or matched battle until the result dialog shows.
        static PVPBattleInfo FightToResult(string fightButton)
        {
            Assert.True(Headless.Click(fightButton));
            // A result dialog is spawned as the first child of this container.
            var result = MonoSingleton<GameManager>.instance.uiDialogDuelGameResultVC.transform;
            // A dialog still shown from an earlier battle is remembered, so the wait needs a
            // different child; this matters when a rematch starts from an open result.
            var shown = result.childCount > 0 ? result.GetChild(0) : null;
            PlayUntil(() => result.childCount > 0 && result.GetChild(0) != shown);
            // Read after the dialog shows, so the scores and winner of the finished battle are
            // filled in.
            return MonoSingleton<PVPManager>.instance._info;
        }

        // Taps the bottom card's copy of the top card's symbol each second until done.
        internal static void PlayUntil(Func<bool> done)
        {
            // Up to 600 one-second rounds. A tap is made only while a battle is in game and has a
            // card controller, so rounds before the battle or after its end only let time run.
            for (int i = 0; i < 600 && !done(); i++)
            {
                var battle = BattleManager.Instance;
                if (battle.gameState == BattleManager.EGameState.INGAME && battle.cardController != null)
                    Headless.Click("BattleSession/CardContainer/Card1/Symbol" + battle.cardController.matchIndex);
                Headless.Run(1);
            }
            Headless.Run(2);
            // On failure the message carries the battle state and the card state, to show where
            // play stalled.
            Assert.True(done(), BattleManager.Instance.gameState + " " + BattleManager.Instance.cardController?.GetCardState());
        }

        [Fact]
        public void AWeekLaterTheLobbyShowsTheWeeklyRankRewardAndCollectsIt()
        {
            TitleServer.Reset(Path.Combine(Path.GetTempPath(), "duel-reward-test-" + Environment.ProcessId + ".json"));
            // The server clock is frozen at its current time in milliseconds (the restore in
            // finally uses Unix milliseconds), so only the test moves it.
            long now = TitleServer.Now;
            TitleServer.Clock = () => now;
            try
            {
                // Each week's reward box opens with its contents (gold among them); a collected week does not come back.
                for (int week = 1; week <= 2; week++)
                {
                    StartAs("duel-me");
                    // Moves the clock eight days (691,200,000 ms) after login, so each round
                    // starts past a new weekly boundary before the lobby opens.
                    now += 8L * 24 * 3600 * 1000;
                    // Gold is read before collecting, so the box's contents must raise it.
                    int gold = UserProfile.current.gameInfo.gold;
                    Assert.True(Headless.Click("UIManager/UISceneMainMenu/_btnDuel"));
                    Headless.Run(3);
                    Assert.True(Headless.Click("UIManager/DialogContainer/UIDialogDuelReward(Clone)/_btnCollect"));
                    Headless.Run(3);
                    CloseOpenedBox();
                    Assert.Null(UnityEngine.Object.FindObjectOfType<UISceneOpenBox>());
                    Assert.True(UserProfile.current.gameInfo.gold > gold);
                    // The count of picked PVPReward mails is 1 after the first round and 2 after
                    // the second, so each week yields one new mail rather than the first again.
                    Assert.Equal(week, UserProfile.current.gameInfo.mailInfos.Values.Count(m => m.type == MailInfo.MailType.PVPReward && m.picked));
                }
            }
            finally { TitleServer.Clock = () => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(); }
        }

        // Waits for the opened box's OK and taps it (afterOk checks what that shows), then the new-unlock dialogs it leaves (the first, then each next one's copy).
        internal static void CloseOpenedBox(Action afterOk = null)
        {
            const string Box = "UIManager/DialogContainer/UISceneOpenBox(Clone)/";
            // Click returns false while the OK button is not there, so this retries once a second
            // for up to 30 seconds.
            for (int i = 0; i < 30 && !Headless.Click(Box + "_goBtnOK"); i++) Headless.Run(1);
            afterOk?.Invoke();
            // Runs two seconds, then taps whichever unlock dialog is open: the first is named
            // uiDialogNewUnlockedPrefab(Clone) and later ones prefab(Clone). The loop ends when
            // neither is found, after at least one two-second run.
            do Headless.Run(2); while (Headless.Click(Box + "uiDialogNewUnlockedPrefab(Clone)/btnOk") || Headless.Click(Box + "prefab(Clone)/btnOk"));
        }

        /// <summary>
        /// ShowResult views each row as player "me", the attacker here; a defender score of -1
        /// marks a battle the defender has not yet played.
        /// </summary>
        [Theory]
        [InlineData("me", 10, 5, typeof(UIDialogDuelResult))]
        [InlineData("rival", 5, 10, typeof(UIDialogDuelResultLose))]
        [InlineData("", 7, 7, typeof(UIDialogDuelResult))]            // a draw
        [InlineData("", 7, -1, typeof(UIDialogDuelResultUnknown))]    // the defender has not played yet
        public void TheResultDialogFollowsTheWinnerAndTheScores(string winner, int attackerScore, int defenderScore, Type dialog)
        {
            // The rival is the defender, at level 4 against the attacker's level 2, so the rival's
            // level text must read "4" and not the player's own level.
            var shown = ShowResult(new PVPBattleInfo { id = "b1", attackerId = "me", defenderId = "rival", rivalId = "rival",
                winnerId = winner, attackerScore = attackerScore, defenderScore = defenderScore, attackerLevel = 2, defenderLevel = 4 }, dialog);
            Assert.Equal("4", ((Text)dialog.GetField("_txtRivalLevel").GetValue(shown)).text);    // the rival's level, beside its points
        }

        // The result menu shows the battle to player "me"; the dialog of the given type that it opened.
        static Component ShowResult(PVPBattleInfo info, Type dialog)
        {
            // No scene is loaded: a fresh engine and a bare profile whose account id is "me" are
            // enough for the menu to judge the battle from that side.
            TestEngine.Reset();
            UserProfile.current = new UserProfile();
            UserProfile.current.account.id = "me";
            var menu = new GameObject("menu").AddComponent<UIDuelGameResultMenu>();
            menu.ShowGameResultMenu(info);
            // Single needs exactly one component of the given type, so a menu that opened no such
            // dialog, or two of them, fails here.
            return menu.GetComponentsInChildren<Component>().Single(c => c.GetType() == dialog);
        }

        // A defender's result shows its own points' change, as the title server rates it: the weaker side's win gains much, its loss costs little.
        [Theory]
        [InlineData("me", typeof(UIDialogDuelResult), "_txtDualPointReward", "23")]
        [InlineData("rival", typeof(UIDialogDuelResultLose), "_txtDualPointLose", "-2")]
        public void ADefendersResultShowsItsOwnDuelPointChange(string winner, Type dialog, string field, string points)
        {
            // Here "me" defends with 1000 points against an attacker with 1400. The scores are
            // level, so only winnerId decides which dialog opens; the win shows +23 and the loss
            // shows -2.
            var shown = ShowResult(new PVPBattleInfo { id = "b1", attackerId = "rival", defenderId = "me", rivalId = "rival", winnerId = winner,
                attackerScore = 5, defenderScore = 5, attackerDuelPoint = 1400, defenderDuelPoint = 1000 }, dialog);
            Assert.Equal(points, ((Text)dialog.GetField(field).GetValue(shown)).text);
        }

        [Fact]
        public void TheMMRRankingListsTheAccountsInOrderAndTheOwnRow()
        {
            TitleServer.Reset(Path.Combine(Path.GetTempPath(), "duel-rank-test-" + Environment.ProcessId + ".json"));
            string rival = StartAs("duel-rival");
            string me = StartAs("duel-me");
            TitleServer.Run(() =>
            {
                // The MMR stats are set directly in the server's data; the lambda returns 0 only
                // because Run takes a function with a value.
                TitleServer.Player(rival).Stats["MMR"] = 40; TitleServer.Player(me).Stats["MMR"] = 15;
                TitleServer.Player(me).DisplayName = UserProfile.current.userInfo.nickname;    // as the name dialog uploads it
                return 0;
            });

            Assert.True(Headless.Click("UIManager/UISceneMainMenu/_btnDuel"));
            Headless.Run(3);
            Assert.True(Headless.Click("UIManager/UISceneDuel/_btnDuelRankBoard"));
            Assert.True(Headless.Click("GameManager/uiDialogDuelRankingVC/_btnMMR"));
            Headless.Run(2);
            var dialog = Headless.FindByPath("GameManager/uiDialogDuelRankingVC/_uiPWWRanking");
            var rows = dialog.GetComponentsInChildren<UIControlDuelRankCell>().Select(c => c.transform.Find("_txtValue").GetComponent<Text>().text).ToList();
            // Each shown value is the MMR stat plus 1000: 15 becomes 1015 and 40 becomes 1040.
            Assert.Equal(new[] { "1015", "1040", "1015" }, rows);    // the own row, then the ladder in order
        }

        [Fact]
        public void AWorldMatchChallengesTheOtherAccountWhichAnswersItThenTheLeaderTopsTheGoldLadder()
        {
            TitleServer.Reset(Path.Combine(Path.GetTempPath(), "duel-pvp-test-" + Environment.ProcessId + ".json"));
            string rival = StartAs("duel-rival");
            string me = StartAs("duel-me");
            Assert.True(Headless.Click("UIManager/UISceneMainMenu/_btnDuel"));
            Headless.Run(3);
            Assert.True(Headless.Click("UIManager/UISceneDuel/_btnWorldMatch"));
            Headless.Run(2);
            var sent = FightToResult("UIManager/UISceneDuel/uiControlMatchBattlePage/_btnFight");
            // With only two accounts on the server, the world match's defender must be the rival.
            Assert.Equal(rival, sent.defenderId);
            Assert.Contains(sent.id, UserProfile.current.gameInfo.pvpBattleInfos.Keys);

            // Switching to the rival's device: the battle "me" sent waits in its Your Turn list,
            // in a row named by the battle id.
            StartAs("duel-rival");
            Assert.True(Headless.Click("UIManager/UISceneMainMenu/_btnDuel"));
            Headless.Run(3);
            Assert.True(Headless.Click("UIManager/UISceneDuel/uiControlduelMainPage/_uiInfoContainer/_rtfYourTurn/" + sent.id + "/_btnSelect"));
            var answered = FightToResult("UIManager/UISceneDuel/uiControlduelMainPage/_uiControlFooter/_btnOK");
            Assert.Equal(sent.id, answered.id);
            // The same winner rule as the bot duel, with "me" as the attacker.
            Assert.Equal(answered.attackerScore > answered.defenderScore ? me : answered.attackerScore < answered.defenderScore ? rival : "", answered.winnerId ?? "");
            Assert.Contains(sent.id, UserProfile.current.gameInfo.pvpBattleRecords.Keys);

            // The result dialog's object name is taken from the container's first child, to build
            // the path to its OK button.
            var result = MonoSingleton<GameManager>.instance.uiDialogDuelGameResultVC.transform.GetChild(0).name;
            Assert.True(Headless.Click("GameManager/uiDialogDuelGameResultVC/" + result + "/_btnOk"));
            Assert.True(Headless.Click("UIManager/UISceneDuel/_btnDuelRankBoard"));
            Headless.Run(2);
            var ladder = MonoSingleton<GameManager>.instance.uiDialogDuelRankingVC.transform.Find("_rtfContent");
            var rows = Enumerable.Range(0, ladder.childCount).Select(i => ladder.GetChild(i).name).ToArray();
            // The gold ladder's first row is named by the account id of whichever account holds
            // more DuelPoint on the server.
            Assert.Equal(TitleServer.Player(me).Stats["DuelPoint"] > TitleServer.Player(rival).Stats["DuelPoint"] ? me : rival, rows[0]);    // gold: the leader first

            // The record in the lobby's history rematches the same rival.
            Assert.True(Headless.Click("GameManager/uiDialogDuelRankingVC/_btnClose"));
            Assert.True(Headless.Click("UIManager/UISceneDuel/uiControlduelMainPage/_uiInfoContainer/_rtfRecord/" + sent.id + "/_btnView"));
            // The rematch starts from the result dialog that the record's View button opens.
            var again = FightToResult("GameManager/uiDialogDuelGameResultVC/" + MonoSingleton<GameManager>.instance.uiDialogDuelGameResultVC.transform.GetChild(0).name + "/_btnRematch");
            // The rematch swaps the roles, so the rival now attacks "me".
            Assert.Equal(new[] { rival, me }, new[] { again.attackerId, again.defenderId });
            Assert.Equal(PVPBattleType.RepeatBattle, again.BattleType);
        }

        [Fact]
        public void EachPlayerIsOnTheGoldLadderAndTheLeagueLadderOfTheirRankBand_AndSeesItsOwnRank()
        {
            TitleServer.Reset(Path.Combine(Path.GetTempPath(), "duel-league-test-" + Environment.ProcessId + ".json"));
            string first = StartAs("duel-first"), second = StartAs("duel-second");
            // Gives first 50 DuelPoint more than second; the assignment's value serves as the
            // function's result.
            TitleServer.Run(() => TitleServer.Player(first).Stats["DuelPoint"] = TitleServer.Player(second).Stats["DuelPoint"] + 50);
            string third = StartAs("duel-third");    // a new player's points rank all three: PVPReward's bands 1, 10, 100
            Assert.True(Headless.Click("UIManager/UISceneMainMenu/_btnDuel"));
            Headless.Run(3);
            Assert.True(Headless.Click("UIManager/UISceneDuel/_btnDuelRankBoard"));
            Headless.Run(2);
            var ladder = MonoSingleton<GameManager>.instance.uiDialogDuelRankingVC.transform.Find("_rtfContent");
            Func<string[]> rows = () => Enumerable.Range(0, ladder.childCount).Select(i => ladder.GetChild(i).name).ToArray();
            // Rows are named by account id, and the gold ladder lists all three players in point
            // order.
            Assert.Equal(new[] { first, second, third }, rows());    // gold: the whole ranking
            // The third player, the one viewing the ladder, sees its own rank as 3.
            Assert.Equal("3", Headless.FindByPath("GameManager/uiDialogDuelRankingVC/_ownRankCell/_txtRank").GetComponent<Text>().text);
            Assert.True(Headless.Click("GameManager/uiDialogDuelRankingVC/_btnSilver"));
            Headless.Run(2);
            // The silver ladder lists the second and third players but not the first.
            Assert.Equal(new[] { second, third }, rows());
        }

        [Fact]
        public void AMatchedRivalCostsOneEnergyAndGetsThePassivePowersWithoutEnergyTheBuyDialogOpens()
        {
            TitleServer.Reset(Path.Combine(Path.GetTempPath(), "duel-energy-test-" + Environment.ProcessId + ".json"));
            StartAs("duel-rival");
            StartAs("duel-me");
            UserProfile.current.gameInfo.lorvelinInfos["Lorvelin_1"] = new LorvelinInfo("Lorvelin_1", 1);
            UserProfile.current.gameInfo.powerInfos["Power_1"] = new PowerInfo("Power_1");    // passive, equipped as the first power
            // The character and power are added straight into the profile; UpdateConfig is called
            // after the edit.
            MonoSingleton<LorvelinDataManager>.instance.UpdateConfig();
            Assert.True(Headless.Click("UIManager/UISceneMainMenu/_btnDuel"));
            Headless.Run(3);
            Assert.True(Headless.Click("UIManager/UISceneDuel/_btnWorldMatch"));
            Headless.Run(2);
            // Energy is emptied only after matching, so the match page opens and only the Fight
            // tap meets the empty energy.
            UserProfile.current.gameInfo.energy = 0;
            Assert.True(Headless.Click("UIManager/UISceneDuel/uiControlMatchBattlePage/_btnFight"));
            Assert.True(Headless.FindByPath("UIManager/DialogContainer/UIDialogBuyEnergy").activeSelf);
            Assert.False(MonoSingleton<GameManager>.instance.battleSession.activeSelf);

            UserProfile.current.gameInfo.energy = 1;
            Assert.True(Headless.Click("UIManager/UISceneDuel/uiControlMatchBattlePage/_btnFight"));
            // With one energy, Fight spends it, down to 0.
            Assert.Equal(0, UserProfile.current.gameInfo.energy);
            // The attacker's sent powers list the passive Power_1.
            Assert.Equal(new[] { "Power_1" }, MonoSingleton<PVPManager>.instance._info.attackerPowers);
        }

        [Fact]
        public void AFriendChallengeFightsTheCheckedFriendAsAFriendBattle()
        {
            TitleServer.Reset(Path.Combine(Path.GetTempPath(), "duel-friend-test-" + Environment.ProcessId + ".json"));
            string friend = StartAs("duel-friend");
            // The friend's nickname is taken while its profile is current; it names the friend's
            // row on the challenge page later.
            string name = UserProfile.current.userInfo.nickname;
            string me = StartAs("duel-me");
            // The chained assignment writes both friend lists, with "0" as the value, so each
            // account lists the other.
            TitleServer.Run(() => TitleServer.Group("FriendList_" + me)[friend] = TitleServer.Group("FriendList_" + friend)[me] = "0");
            Assert.True(Headless.Click("UIManager/UISceneMainMenu/_btnDuel"));
            Headless.Run(3);
            Assert.True(Headless.Click("UIManager/UISceneDuel/_btnFriendMatch"));
            Headless.Run(3);
            Assert.True(Headless.Click("UIManager/UISceneDuel/uiControlChallengeFriendPage/_rtfContent/" + name + "/_btnCheck"));
            // The challenge button fights the checked friend and returns the battle that was sent.
            var sent = FightToResult("UIManager/UISceneDuel/uiControlChallengeFriendPage/_btnChallenge");
            Assert.Equal(friend, sent.defenderId);
            Assert.Equal(PVPBattleType.FriendBattle, sent.BattleType);

            // The friend answers it, and its rematch is a friend battle too; the answered battle stays one.
            StartAs("duel-friend");
            Assert.True(Headless.Click("UIManager/UISceneMainMenu/_btnDuel"));
            Headless.Run(3);
            Assert.True(Headless.Click("UIManager/UISceneDuel/uiControlduelMainPage/_uiInfoContainer/_rtfYourTurn/" + sent.id + "/_btnSelect"));
            var answered = FightToResult("UIManager/UISceneDuel/uiControlduelMainPage/_uiControlFooter/_btnOK");
            // The rematch starts from the result dialog left open by the answered battle, which
            // FightToResult tells apart from the new one.
            var again = FightToResult("GameManager/uiDialogDuelGameResultVC/" + MonoSingleton<GameManager>.instance.uiDialogDuelGameResultVC.transform.GetChild(0).name + "/_btnRematch");
            // In the rematch the friend attacks "me".
            Assert.Equal(new[] { friend, me }, new[] { again.attackerId, again.defenderId });
            Assert.Equal(new[] { PVPBattleType.FriendBattle, PVPBattleType.FriendBattle }, new[] { answered.BattleType, again.BattleType });
        }
    }
}
