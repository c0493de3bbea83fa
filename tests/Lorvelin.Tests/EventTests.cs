/*
 * Tests the daily solo event in two ways: by clicking through the game's screens, and by running
 * DailySoloEventController's coroutines directly. Each of those tests resets TitleServer to a temp
 * file, then seeds players and scores through TitleServer.Run. Headless steps engine frames until
 * each step's result shows. Where the day matters, TitleServer.Clock is fixed to a captured `now`.
 * Adding 86400000 ms to it closes the day, so the next refresh or login mails the ranked players
 * their rewards. Two tests skip the server: one sets the rank tiers by hand, the other reads the
 * reward bands from EventDataManager's loaded tables.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Lorvelin.Net;
using PlayFab.Internal;
using UnityEngine;
using Xunit;

namespace Lorvelin.Tests
{
    // The daily solo event from the start, then its rules through DailySoloEventController over engine frames.
    public class EventTests
    {
        [Fact]
        public void TheDaysBattleShowsItsResultRanksTheScoreAndASecondEntryWithoutEnergyIsRefused()
        {
            // The process id in the file name keeps concurrent test processes from sharing one
            // server state file.
            TitleServer.Reset(Path.Combine(Path.GetTempPath(), "event-job-test-" + Environment.ProcessId + ".json"));
            // StartAs returns the player's PlayFab id, which is used below to read the server-side
            // stat.
            string me = DuelTests.StartAs("event-me");
            UserProfile.current.gameInfo.pveProgressInfos[1031] = new PVEProgressInfo { missionId = 1031 };
            // With energy set to 1, the first entry can pay and the second cannot; the end of the
            // test checks that the second entry is refused.
            UserProfile.current.gameInfo.energy = 1;
            Assert.True(Headless.Click("UIManager/UISceneMainMenu/_btnEvents"));
            Headless.Run(3);
            Assert.True(Headless.Click("GameManager/uisceneEventMainVC/_uiFooter/_btnEnter"));
            Headless.Run(3);
            Assert.True(Headless.Click("UIManager/UISceneEventDailySolo/_uiFooter/_btnOK"));
            // The dialog object is taken before the battle so PlayUntil can poll its activeSelf
            // until the result appears.
            var result = MonoSingleton<GameManager>.instance.uiDialogDailySoloResult.gameObject;
            DuelTests.PlayUntil(() => result.activeSelf);
            Assert.Equal(0, UserProfile.current.gameInfo.energy);    // the entry's one energy, spent once
            // The dialog must show the server's stat formatted with `n0`, so a score of 1245 reads
            // "1,245" under a culture that uses commas.
            int score = TitleServer.Run(() => TitleServer.Player(me).Stats["DailyIntervalChallengePoint"]);
            Assert.Equal($"{score:n0}", result.transform.Find("_txtResultScore").GetComponent<UnityEngine.UI.Text>().text);

            Assert.True(Headless.Click("GameManager/uiDialogDailySoloResult/_btnLeaderBoard"));
            Headless.Run(2);
            // Child 0 is the list's top row, and _ownrankCell is the player's own row; both must
            // show the battle's score, and the own row must show rank 1.
            var first = Headless.FindByPath("GameManager/uiDialogEventRankingVC/mainContentRect").transform.GetChild(0);
            var own = Headless.FindByPath("GameManager/uiDialogEventRankingVC/_ownrankCell").transform;
            Assert.Equal(new[] { score + "", "1", score + "" }, new[] { first.Find("_txtValue"), own.Find("_txtRank"), own.Find("_txtValue") }.Select(t => t.GetComponent<UnityEngine.UI.Text>().text));

            Assert.True(Headless.Click("GameManager/uiDialogEventRankingVC/_btnClose"));
            Assert.True(Headless.Click("GameManager/uiDialogDailySoloResult/_btnClose"));
            Headless.Run(3);
            // The same OK button again, now with 0 energy.
            Assert.True(Headless.Click("UIManager/UISceneEventDailySolo/_uiFooter/_btnOK"));
            Headless.Run(3);
            Assert.True(Headless.FindByPath("UIManager/DialogContainer/UIDialogBuyEnergy").activeSelf);
            // The refusal opens the buy-energy dialog and never starts a battle session.
            Assert.False(MonoSingleton<GameManager>.instance.battleSession.activeSelf);
        }

        /// <summary>
        /// Steps at most 300 frames and stops early once `done` holds; the final assert fails the
        /// test instead of letting it hang.
        /// </summary>
        static void Until(Func<bool> done) { for (int i = 0; i < 300 && !done(); i++) Headless.Step(); Assert.True(done()); }

        /// <summary>
        /// Runs one of the controller's coroutines to its end: the controller's MonoBehaviour hosts
        /// it, and Until advances frames until it completes.
        /// </summary>
        static void Run(IEnumerator co)
        {
            bool done = false;
            var c = DailySoloEventController.instance;
            // Yielding the started coroutine waits for it and all its nested yields, so `done` is
            // set only after `co` has fully finished.
            IEnumerator Wait() { yield return c.StartCoroutine(co); done = true; }
            c.StartCoroutine(Wait());
            Until(() => done);
        }

        /// <summary>
        /// Logs in or creates a custom account named `name`, sets its display name, and writes the
        /// score stat only when it is positive, so a score of 0 leaves the player unranked; returns
        /// the PlayFab id.
        /// </summary>
        static string Player(string name, int score)
        {
            return TitleServer.Run(() =>
            {
                var id = TitleServer.Login("custom", name, true, null).PlayFabId;
                TitleServer.Player(id).DisplayName = name;
                if (score > 0) TitleServer.Player(id).Stats["DailyIntervalChallengePoint"] = score;
                return id;
            });
        }

        [Fact]
        public void TheDaysEventShowsItsMissionRanksThePlayersAndPaysTheRankRewardNextDay()
        {
            TestEngine.Reset();
            TitleServer.Reset(Path.Combine(Path.GetTempPath(), "event-test-" + Environment.ProcessId + ".json"));
            long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            // Every server time read in this test returns `now`, until it is advanced by hand
            // below.
            TitleServer.Clock = () => now;
            NetAPI.Initialize();
            UserProfile.current = new UserProfile();
            Player("Bryn", 300);
            // Ada holds 500 and Bryn 300, so `me` is the expected rank 1.
            string me = Player("Ada", 500);
            EventDataManager.instance.LoadXML();           // GameManager.Awake loads it with the other tables
            var c = DailySoloEventController.instance;

            Run(c.InitDailySoloInfo());
            Assert.Equal(StoryDataManager.EStoryDataState.READY_TO_SHOW, c.dataState);
            // The slot is the day index mod 2; for example, now = 1,728,000,000,000 ms is day
            // 20000, giving slot 0.
            Assert.Equal((int)(now / 86400000L % 2), c.dailySoloTimeSlot);
            // The slot must map to a mission whose battle data also exists.
            Assert.True(EventDataManager.instance.TryGetDailySoloMission(c.dailySoloTimeSlot, out DailySoloTemplateInfo mission));
            Assert.True(EventDataManager.instance.TryGetBattleData(mission.battleId, out BattleData battle));
            // Ada is at rank 1, so the score to beat is her own best, 500.
            Assert.Equal(500, c.GetCurrScoreToBeat());
            Assert.Equal(1, c.dailySoloOwnRankInfo.rank);
            Assert.Equal(500, c.dailySoloUserRanksDic[1].score);    // the top tier's score to beat
            // The next refresh is the start of the next UTC day: day 20000 gives 20001 × 86400000
            // ms.
            Assert.Equal((now / 86400000L + 1) * 86400000L, c.dailySoloNextTime);

            Run(c.InitRankInfo(1, 10));
            // The list comes back in score order, with ranks assigned 1 and 2.
            Assert.Equal(new[] { "Ada:500:1", "Bryn:300:2" }, c.dailySoloRankinfoList.Select(r => r.nickName + ":" + r.score + ":" + r.rank));

            now += 86400000L;                          // the day closes: the next refresh mails the ranked players
            Run(c.RefreshDailySoloInfoProcess());
            Assert.Equal(0, c.GetCurrScoreToBeat());   // a new day starts from nothing
            // Rank mails sit in the server group "emails_" + player id; Ada must have exactly one.
            var mails = TitleServer.Run(() => TitleServer.Group("emails_" + me).Values.ToList());
            Assert.Single(mails);
            // Only the mail's uniqueKey is taken from the stored JSON; the claim is made with a
            // MailInfo built around it.
            string key = LitJson.JsonMapper.ToObject(mails[0])["uniqueKey"].ToString();
            var mail = new MailInfo { uniqueKey = key, type = (int)MailType.DAILYSOLO };
            // HC is read before the claim, so the gem count after it shows just the reward.
            int hc = TitleServer.Run(() => TitleServer.Balance(TitleServer.Player(me), "HC"));
            Run(c.StartGetReward(mail, false, UIControlBox.EBoxType.Normal));   // the box's opening: the event screen's test below
            Assert.True(mail.picked);
            Assert.Equal(50, UserProfile.current.gameInfo.gem - hc);   // rank 1: HC 50 and the big event box
        }

        // The score to beat is the nearest filled tier above the own rank (unranked: the lowest filled tier); at rank 1, the own best.
        [Fact]
        public void TheScoreToBeatIsTheTierAboveTheOwnRank()
        {
            TestEngine.Reset();
            var c = DailySoloEventController.instance;
            c.dailySoloUserRanksDic = new Dictionary<int, UserEventRankInfo> { [1] = new UserEventRankInfo { rank = 1, score = 1245 }, [10] = new UserEventRankInfo { rank = 10, score = 800 } };
            // Tiers 1 (1245) and 10 (800) are filled. Rank 2's nearest filled tier above is 1, so
            // 1245. Unranked takes the lowest filled tier, so 800. Rank 1 with a best of 1300
            // takes its own 1300.
            foreach (var (rank, best, toBeat) in new[] { (2, 500, 1245), (0, 0, 800), (1, 1300, 1300) })
            {
                c.dailySoloOwnRankInfo = new UserEventRankInfo { rank = rank, score = best };
                Assert.Equal(toBeat, c.GetCurrScoreToBeat());
            }
        }

        [Fact]
        public void TheNextDayTheSecondRankClaimsItsRewardFromTheEventScreen()
        {
            TitleServer.Reset(Path.Combine(Path.GetTempPath(), "event-claim-test-" + Environment.ProcessId + ".json"));
            long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            TitleServer.Clock = () => now;
            try
            {
                string me = DuelTests.StartAs("event-me");
                // A second player with 500 keeps `me` at rank 2 once its own 300 is set.
                Player("Ada", 500);
                // Two days at rank 2: each day's box opens with its cards; a collected day's dialog does not come back.
                for (int day = 1; day <= 2; day++)
                {
                    TitleServer.Run(() => TitleServer.Player(me).Stats["DailyIntervalChallengePoint"] = 300);
                    // The only other player is found as the first key that is not `me`; its stat
                    // is reset to 500 each day.
                    TitleServer.Run(() => TitleServer.Player(TitleServer.State.Players.Keys.First(k => k != me)).Stats["DailyIntervalChallengePoint"] = 500);
                    now += 86400000L;
                    // Logging in again after the day moved brings the closed day's rank mail into
                    // the profile.
                    DuelTests.StartAs("event-me");
                    // Day 1's box holds a power the player lacks (as its roll may give): closing the box shows the new-unlock dialog.
                    if (day == 1) TitleServer.Run(() =>
                    {
                        var mails = TitleServer.Group("emails_" + me);
                        var key = mails.Keys.Single(k => (int)LitJson.JsonMapper.ToObject(mails[k])["emailType"] == (int)MailType.DAILYSOLO);
                        // Text replacement puts a Power_2 item at the front of the mail's
                        // attachment array and stores the JSON back under the same key.
                        return mails[key] = mails[key].Replace("\"attachements\":[", "\"attachements\":[{\"id\":\"Power_2\",\"count\":1},");
                    });
                    UserProfile.current.gameInfo.pveProgressInfos[1031] = new PVEProgressInfo { missionId = 1031 };
                    // A collected day's mail listed after the new one leaves the footer on Claim.
                    UserProfile.current.gameInfo.mailInfos = UserProfile.current.gameInfo.mailInfos.OrderBy(m => m.Value.picked).ToDictionary(m => m.Key, m => m.Value);
                    // Counts the player's cards, taking an item with no Uses value as one.
                    int cards = TitleServer.Run(() => TitleServer.Player(me).Items.Sum(i => i.Uses ?? 1));
                    Assert.True(Headless.Click("UIManager/UISceneMainMenu/_btnEvents"));
                    Headless.Run(3);
                    Assert.True(Headless.Click("GameManager/uisceneEventMainVC/_uiFooter/_btnEnter"));    // Claim
                    Headless.Run(2);
                    Assert.True(Headless.Click("UIManager/DialogContainer/UIDialogDailySoloReward(Clone)/_btnCollect"));
                    Headless.Run(3);
                    Assert.NotNull(UnityEngine.Object.FindObjectOfType<UISceneOpenBox>());
                    // On day 1, the callback requires the new-unlock dialog before the box closes.
                    DuelTests.CloseOpenedBox(() => Assert.True(day > 1 || UnityEngine.Object.FindObjectOfType<UIDialogNewUnlocked>() != null));
                    Assert.Null(UnityEngine.Object.FindObjectOfType<UISceneOpenBox>());
                    Assert.Null(UnityEngine.Object.FindObjectOfType<UIDialogDailySoloReward>());
                    // One more DAILYSOLO mail is marked picked each day.
                    Assert.Equal(day, UserProfile.current.gameInfo.mailInfos.Values.Count(m => m.type == (int)MailType.DAILYSOLO && m.picked));
                    // The box is opened on claim, so no "Bx" item stays in the inventory.
                    Assert.DoesNotContain(TitleServer.Player(me).Items, i => i.ItemId.StartsWith("Bx"));
                    Assert.True(TitleServer.Run(() => TitleServer.Player(me).Items.Sum(i => i.Uses ?? 1)) > cards);
                }
            }
            finally { TitleServer.Clock = () => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(); }
        }

        /// <summary>
        /// Ranks 1 and 10 mark the box bands' edges, 11 to 1000 get SC, and rank 1001 or an
        /// unranked 0 gets nothing.
        /// </summary>
        [Theory]
        [InlineData(1, "Bx_Event_L,HC")]
        [InlineData(10, "Bx_Event_M")]
        [InlineData(11, "SC")]
        [InlineData(1000, "SC")]
        [InlineData(1001, "")]
        [InlineData(0, "")]
        public void TheRewardComesFromTheRankBand(int rank, string items)
        {
            TestEngine.Reset();
            EventDataManager.instance.LoadXML();
            // The call's bool is ignored; a null list is treated as no items, so an unrewarded
            // rank compares as "".
            EventDataManager.instance.TryGetDailSoloRewardItems(1, rank, out List<ItemInfo> got);
            Assert.Equal(items, string.Join(",", (got ?? new List<ItemInfo>()).Select(i => i.id)));
        }
    }
}
