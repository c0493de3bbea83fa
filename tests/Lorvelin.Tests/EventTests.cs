using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Lorvelin.Net;
using Lorvelin.Net.PlayFabImpl.Game;
using PlayFab.Internal;
using UnityEngine;
using Xunit;

namespace Lorvelin.Tests
{
    // The daily solo event through DailySoloEventController over engine frames (its screens wait for BattleManager and GameManager).
    public class EventTests
    {
        // GameAPIClientImpl is still out of the build (it waits for SyncDataAPIImpl): the event's three APIs are handed over directly.
        class EventApis : INetGameAPIClient
        {
            public NetCallback onFinish { get; set; }
            public NetCallback onError { get; set; }
            public bool initialized { get { return true; } }
            public void Initialize() { }
            public T GetAPI<T>() where T : INetGameAPI
            {
                var impls = new INetGameAPI[] { new RefreshDailySoloInfoAPIImpl(), new GetDailySoloRanksAPIImpl(), new GetMailAttachmentsAPIImpl() };
                return (T)impls.First(a => a is T);
            }
        }

        static void Until(Func<bool> done) { for (int i = 0; i < 300 && !done(); i++) Headless.Step(); Assert.True(done()); }

        static void Run(IEnumerator co)
        {
            bool done = false;
            var c = DailySoloEventController.instance;
            IEnumerator Wait() { yield return c.StartCoroutine(co); done = true; }
            c.StartCoroutine(Wait());
            Until(() => done);
        }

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
            TitleServer.Clock = () => now;
            typeof(NetAPI).GetField("_gameApi", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, new EventApis());
            UserProfile.current = new UserProfile();
            Player("Bryn", 300);
            string me = Player("Ada", 500);
            EventDataManager.instance.LoadXML();           // GameManager.Awake loads it with the other tables
            var c = DailySoloEventController.instance;

            Run(c.InitDailySoloInfo());
            Assert.Equal(StoryDataManager.EStoryDataState.READY_TO_SHOW, c.dataState);
            Assert.Equal((int)(now / 86400000L % 2), c.dailySoloTimeSlot);
            Assert.True(EventDataManager.instance.TryGetDailySoloMission(c.dailySoloTimeSlot, out DailySoloTemplateInfo mission));
            Assert.True(EventDataManager.instance.TryGetBattleData(mission.battleId, out BattleData battle));
            Assert.Equal(500, c.GetCurrScoreToBeat());
            Assert.Equal(1, c.dailySoloOwnRankInfo.rank);
            Assert.Equal((now / 86400000L + 1) * 86400000L, c.dailySoloNextTime);

            Run(c.InitRankInfo(1, 10));
            Assert.Equal(new[] { "Ada:500:1", "Bryn:300:2" }, c.dailySoloRankinfoList.Select(r => r.nickName + ":" + r.score + ":" + r.rank));

            now += 86400000L;                          // the day closes: the next refresh mails the ranked players
            Run(c.RefreshDailySoloInfoProcess());
            Assert.Equal(0, c.GetCurrScoreToBeat());   // a new day starts from nothing
            var mails = TitleServer.Run(() => TitleServer.Group("emails_" + me).Values.ToList());
            Assert.Single(mails);
            string key = LitJson.JsonMapper.ToObject(mails[0])["uniqueKey"].ToString();
            var mail = new MailInfo { uniqueKey = key, type = (int)MailType.DAILYSOLO };
            int hc = TitleServer.Run(() => TitleServer.Balance(TitleServer.Player(me), "HC"));
            Run(c.StartGetReward(mail, true, UIControlBox.EBoxType.Normal));
            Assert.True(mail.picked);
            Assert.Equal(50, UserProfile.current.gameInfo.gem - hc);   // rank 1: HC 50 and the big event box
        }

        [Theory]
        [InlineData(1, "Bx_Event_L,HC")]
        [InlineData(2, "Bx_Event_M")]
        [InlineData(10, "Bx_Event_M")]
        [InlineData(11, "SC")]
        [InlineData(100, "SC")]
        [InlineData(1001, "")]
        [InlineData(0, "")]
        public void TheRewardComesFromTheRankBand(int rank, string items)
        {
            TestEngine.Reset();
            EventDataManager.instance.LoadXML();
            EventDataManager.instance.TryGetDailSoloRewardItems(1, rank, out List<ItemInfo> got);
            Assert.Equal(items, string.Join(",", (got ?? new List<ItemInfo>()).Select(i => i.id)));
        }
    }
}
