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
    // The title server's rules the jobs rest on, through the client API and the game's Impls over engine frames.
    public class PlayFabServerTests
    {
        static readonly string ServerFile = Path.Combine(Path.GetTempPath(), "pf-test-" + Environment.ProcessId + ".json");

        public PlayFabServerTests()
        {
            TestEngine.Reset();
            TitleServer.Reset(ServerFile);
        }

        // Sends one call and runs frames until its reply; the reply never comes inside the call.
        static T Call<T>(Action<Action<T>, Action<PlayFabError>> send) where T : class
        {
            T result = null; PlayFabError error = null; bool inside = true;
            send(r => { Assert.False(inside); result = r; }, e => { Assert.False(inside); error = e; });
            inside = false;
            for (int i = 0; i < 5 && result == null && error == null; i++) Headless.Step();
            if (error != null) throw new PlayFabException(error.Error, error.ErrorMessage);
            return result;
        }

        static R Go<P, R>(AsyncResult<P, R, NetError> a) where R : class
        {
            for (int i = 0; i < 10 && !a.finished; i++) Headless.Step();
            Assert.True(a.finished);
            return a.result;
        }

        static string Login(string device)
        {
            var id = Call<PlayFab.ClientModels.LoginResult>((ok, err) => PlayFabClientAPI.LoginWithAndroidDeviceID(new LoginWithAndroidDeviceIDRequest { AndroidDeviceId = device, CreateAccount = true }, ok, err)).PlayFabId;
            UserProfile.current = new UserProfile();
            UserProfile.current.account.id = id;
            return id;
        }

        static int Balance(string code) { return Call<GetUserInventoryResult>((ok, err) => PlayFabClientAPI.GetUserInventory(new GetUserInventoryRequest(), ok, err)).VirtualCurrency[code]; }

        [Fact]
        public void NewPlayerIsSetUpAndReadBackByAnotherStart()
        {
            string id = Login("dev-a");
            Go(new InitPlayerAPIImpl().Execute(new InitPlayerParameter { nickname = "Ann", gold = 321 }));
            TitleServer.State = null; // a later start reads the file
            Assert.Equal(id, Login("dev-a"));
            var info = Go(new GetPlayerInfoAPIImpl().Execute(new GetPlayerInfoParameter()));
            Assert.Equal(321, info.gold);
            Assert.Equal("Ann", info.nickname);
            Assert.Equal(1000, info.duelPoint);
        }

        [Fact]
        public void CurrencyNeverGoesBelowZero()
        {
            Login("dev-a");
            int hc = Balance("HC");
            var e = Assert.Throws<PlayFabException>(() => Call<ModifyUserVirtualCurrencyResult>((ok, err) =>
                PlayFabClientAPI.SubtractUserVirtualCurrency(new SubtractUserVirtualCurrencyRequest { VirtualCurrency = "HC", Amount = hc + 1 }, ok, err)));
            Assert.Equal(PlayFabErrorCode.InsufficientFunds, e.Code);
            Assert.Equal(hc, Balance("HC"));
            Call<ModifyUserVirtualCurrencyResult>((ok, err) => PlayFabClientAPI.SubtractUserVirtualCurrency(new SubtractUserVirtualCurrencyRequest { VirtualCurrency = "HC", Amount = hc }, ok, err));
            // A purchase or a cloud function the balance cannot pay fails the same way and grants nothing.
            var buy = Go(new PurchaseItemAPIImpl().Execute(new PurchaseItemParameter { itemId = "GoldPack_1", price = 10, currency = ItemType.Gem }));
            Assert.Null(buy);
            var energy = new PurchaseEnergyAPIImpl().Execute(new PurchaseEnergyParameter());
            Go(energy);
            Assert.Equal(ErrorCode.InsufficientFunds, energy.error.code);
            Assert.Equal(0, Balance("HC"));
        }

        [Fact]
        public void MailRewardIsTakenOnce()
        {
            Login("dev-a");
            Go(new SyncDataAPIImpl().Execute(Cleared(1001)));
            int sc = Balance("SC");
            var mail = Go(new GetPVEMissionRewardsAPIImpl().Execute(new GetPVEMissionRewardsParameter { chapterId = "1", levelId = "1", missionId = "1001" })).mail;
            var take = new GetMailAttachmentsParameter { mailIds = new List<string> { mail.uniqueKey } };
            var first = Go(new GetMailAttachmentsAPIImpl().Execute(take));
            Assert.Equal(sc + mail.attachements[0].count, first.items.Find(i => i.id == "SC").count);
            Assert.Empty(Go(new GetMailAttachmentsAPIImpl().Execute(take)).items);
            Assert.Equal(sc + mail.attachements[0].count, Balance("SC"));
        }

        // What the battle's end syncs: a chapter 1 mission cleared with a star.
        static SyncDataParameter Cleared(int mission) => new SyncDataParameter { progresses = new Dictionary<int, PVEProgressInfo> { [mission] = new PVEProgressInfo { missionId = mission, chapter = 1, level = mission - 1000, star = 1, starRecord = 1 } } };

        [Fact]
        public void AFirstClearsCardIsHeldByTheServerOnce()
        {
            string id = Login("dev-a");
            Go(new SyncDataAPIImpl().Execute(Cleared(1001)));
            Go(new SyncDataAPIImpl().Execute(Cleared(1001)));
            Assert.Equal(1, TitleServer.Player(id).Items.Single(i => i.ItemId == "LorvelinCard_2").Uses);
        }

        // The video's extra gold: refused before a clear, the first-clear gold after the first, the later gold after a repeat.
        [Fact]
        public void TheVideosRewardIsTheClearedMissionsOwnGold()
        {
            Login("dev-a");
            var ask = new GetPVEMissionRewardsParameter { chapterId = "1", levelId = "1", missionId = "1001" };
            Assert.Null(Go(new GetPVEMissionRewardsAPIImpl().Execute(ask)));
            Go(new SyncDataAPIImpl().Execute(Cleared(1001)));
            Assert.Equal(100, Go(new GetPVEMissionRewardsAPIImpl().Execute(ask)).mail.attachements.Single(i => i.id == "SC").count);
            Go(new SyncDataAPIImpl().Execute(Cleared(1001)));
            Assert.Equal(50, Go(new GetPVEMissionRewardsAPIImpl().Execute(ask)).mail.attachements.Single(i => i.id == "SC").count);
        }

        [Fact]
        public void LeaderboardOrdersByValueWithPositionsFromZero()
        {
            string a = Login("dev-a"), b = Login("dev-b"), c = Login("dev-c");
            TitleServer.Run(() => { TitleServer.Player(a).Stats["MMR"] = 5; TitleServer.Player(b).Stats["MMR"] = 30; TitleServer.Player(c).Stats["MMR"] = 12; return 0; });
            var board = Call<GetLeaderboardResult>((ok, err) => PlayFabClientAPI.GetLeaderboard(new GetLeaderboardRequest { StatisticName = "MMR", MaxResultsCount = 10 }, ok, err)).Leaderboard;
            Assert.Equal(new[] { b, c, a }, board.ConvertAll(x => x.PlayFabId));
            Assert.Equal(new[] { 0, 1, 2 }, board.ConvertAll(x => x.Position));
            Login("dev-a");
            var around = Call<GetLeaderboardAroundPlayerResult>((ok, err) => PlayFabClientAPI.GetLeaderboardAroundPlayer(new GetLeaderboardAroundPlayerRequest { StatisticName = "MMR", MaxResultsCount = 1 }, ok, err));
            Assert.Equal(2, around.Leaderboard[0].Position);
        }

        [Fact]
        public void FriendRequestAndGiftRulesComeBackAsGameErrors()
        {
            string a = Login("dev-a"), b = Login("dev-b");
            var toSelf = new AddFriendRequestAPIImpl().Execute(new AddFriendRequestParameter { userId = b });
            Go(toSelf);
            Assert.Equal(ErrorCode.SentRequsetFriendToOwn, toSelf.error.code);
            Login("dev-a");
            Go(new AddFriendRequestAPIImpl().Execute(new AddFriendRequestParameter { userId = b }));
            var again = new AddFriendRequestAPIImpl().Execute(new AddFriendRequestParameter { userId = b });
            Go(again);
            Assert.Equal(ErrorCode.AlreadyRequestMakeFriend, again.error.code);
            Login("dev-b");
            Go(new ConfirmMakeFriendAPIImpl().Execute(new ConfirmMakeFriendParameter { userId = a, agree = true }));
            Assert.Equal(1, Go(new SendGiftToFriendAPIImpl().Execute(new SendGiftToFriendParameter { userId = a })).sendInfo.count);
            var second = new SendGiftToFriendAPIImpl().Execute(new SendGiftToFriendParameter { userId = a });
            Go(second);
            Assert.Equal(ErrorCode.SentRequestFriendAmountExceed, second.error.code);
        }
    }
}
