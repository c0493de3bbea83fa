using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Lorvelin.Net;
using Lorvelin.Net.PlayFabImpl.Game;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Internal;
using UnityEngine;
using Xunit;

namespace Lorvelin.Tests
{
    // A story mission's rewards held by the server, through the game's own API calls: the first clear's card, and the video's extra gold.
    public class MissionRewardTests
    {
        public MissionRewardTests()
        {
            TestEngine.Reset();
            TitleServer.Reset(Path.Combine(Path.GetTempPath(), "mission-reward-test-" + Environment.ProcessId + ".json"));
            bool done = false;
            PlayFabClientAPI.LoginWithAndroidDeviceID(new LoginWithAndroidDeviceIDRequest { AndroidDeviceId = "dev-a", CreateAccount = true }, r =>
            {
                UserProfile.current = new UserProfile();
                UserProfile.current.account.id = r.PlayFabId;
                done = true;
            }, null);
            for (int i = 0; i < 5 && !done; i++) Headless.Step();
        }

        static R Go<P, R>(AsyncResult<P, R, NetError> a) where R : class
        {
            for (int i = 0; i < 10 && !a.finished; i++) Headless.Step();
            Assert.True(a.finished);
            return a.result;
        }

        // What the battle's end syncs: a chapter 1 mission cleared with a star.
        static SyncDataParameter Cleared(int mission) => new SyncDataParameter { progresses = new Dictionary<int, PVEProgressInfo> { [mission] = new PVEProgressInfo { missionId = mission, chapter = 1, level = mission - 1000, star = 1, starRecord = 1 } } };

        [Fact]
        public void AFirstClearsCardIsHeldByTheServerOnce()
        {
            Go(new SyncDataAPIImpl().Execute(Cleared(1001)));
            Go(new SyncDataAPIImpl().Execute(Cleared(1001)));
            Assert.Equal(1, TitleServer.Player(UserProfile.current.account.id).Items.Single(i => i.ItemId == "LorvelinCard_2").Uses);
        }

        // The video's extra gold: refused before a clear, the first-clear gold after the first, the later gold after a repeat.
        [Fact]
        public void TheVideosRewardIsTheClearedMissionsOwnGold()
        {
            var ask = new GetPVEMissionRewardsParameter { chapterId = "1", levelId = "1", missionId = "1001" };
            Assert.Null(Go(new GetPVEMissionRewardsAPIImpl().Execute(ask)));
            Go(new SyncDataAPIImpl().Execute(Cleared(1001)));
            Assert.Equal(100, Go(new GetPVEMissionRewardsAPIImpl().Execute(ask)).mail.attachements.Single(i => i.id == "SC").count);
            Go(new SyncDataAPIImpl().Execute(Cleared(1001)));
            Assert.Equal(50, Go(new GetPVEMissionRewardsAPIImpl().Execute(ask)).mail.attachements.Single(i => i.id == "SC").count);
        }
    }
}
