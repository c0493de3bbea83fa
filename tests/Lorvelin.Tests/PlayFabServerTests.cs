using System.Collections.Generic;
using System.IO;
using LitJson;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Internal;
using Xunit;

namespace Lorvelin.Tests
{
    // The title server's rules the jobs rest on.
    public class PlayFabServerTests
    {
        public PlayFabServerTests() { TitleServer.Reset(Path.Combine(Path.GetTempPath(), "pf-test-" + System.Environment.ProcessId + ".json")); }

        static string Login(string device) { return TitleServer.Run(() => TitleServer.Login("android", device, true, null)).PlayFabId; }

        static JsonData Cloud(string name, object parameter)
        {
            var r = TitleServer.Run(() => CloudScript.Run(name, parameter));
            return JsonMapper.ToObject((string)r.FunctionResult);
        }

        static int Balance(string code) { return TitleServer.Run(() => TitleServer.GetUserInventory()).VirtualCurrency[code]; }

        [Fact]
        public void CurrencyNeverGoesBelowZero()
        {
            Login("dev-a");
            int hc = Balance("HC");
            var e = Assert.Throws<PlayFabException>(() => TitleServer.Run(() => TitleServer.ModifyCurrency("HC", hc + 1, true)));
            Assert.Equal(PlayFabErrorCode.InsufficientFunds, e.Code);
            Assert.Equal(hc, Balance("HC"));
            // A purchase the balance cannot pay fails the same way and grants nothing.
            TitleServer.Run(() => TitleServer.ModifyCurrency("HC", hc, true));
            e = Assert.Throws<PlayFabException>(() => TitleServer.Run(() => TitleServer.PurchaseItem(new PurchaseItemRequest { ItemId = "GoldPack_1", VirtualCurrency = "HC", Price = 10 })));
            Assert.Equal(PlayFabErrorCode.InsufficientFunds, e.Code);
            Assert.Empty(TitleServer.Run(() => TitleServer.GetUserInventory()).Inventory);
            // Energy bought with gems the player lacks is a cloud error with PlayFab's code.
            Assert.Equal(1059, (int)Cloud("buyAP", null)["apiErrorInfo"]["apiError"]["errorCode"]);
        }

        [Fact]
        public void MailRewardIsTakenOnce()
        {
            Login("dev-a");
            int sc = Balance("SC");
            var mail = Cloud("pveNormalServerReward", new { data = new Dictionary<string, string> { { "pveCompleteChapterId", "1_1" }, { "pveMissionId", "1001" } } })["Result"]["data"];
            string key = null;
            foreach (string k in mail.Keys) key = k;
            var tokens = new { data = new Dictionary<string, string> { { "email_tokens", "[\"" + key + "\"]" } } };
            var first = Cloud("getReward", tokens)["Result"]["data"][key];
            Assert.Equal(sc + 50, (int)first["SpecialItems"]["SC"]);
            Assert.Equal(0, Cloud("getReward", tokens)["Result"]["data"][key].Count);
            Assert.Equal(sc + 50, Balance("SC"));
        }

        [Fact]
        public void LeaderboardOrdersByValueWithPositionsFromZero()
        {
            string a = Login("dev-a"), b = Login("dev-b"), c = Login("dev-c");
            TitleServer.Run(() => { TitleServer.Player(a).Stats["MMR"] = 5; TitleServer.Player(b).Stats["MMR"] = 30; TitleServer.Player(c).Stats["MMR"] = 12; return 0; });
            var board = TitleServer.Run(() => TitleServer.Leaderboard("MMR", 0, 10, null));
            Assert.Equal(new[] { b, c, a }, board.ConvertAll(x => x.PlayFabId));
            Assert.Equal(new[] { 0, 1, 2 }, board.ConvertAll(x => x.Position));
            var around = TitleServer.Run(() => TitleServer.Leaderboard("MMR", 0, 1, a));
            Assert.Equal(2, around[0].Position);
        }

        [Fact]
        public void FriendRequestRules()
        {
            string a = Login("dev-a"), b = Login("dev-b");
            var toSelf = Cloud("AddFriendRequest", new { data = new Dictionary<string, string> { { "TargetPlayFabId", b } } });
            Assert.Equal(2002, (int)toSelf["Error"]["errorCode"]);
            Login("dev-a");
            var req = new { data = new Dictionary<string, string> { { "TargetPlayFabId", b } } };
            Assert.True(Cloud("AddFriendRequest", req).Keys.Contains("Result"));
            Assert.Equal(2003, (int)Cloud("AddFriendRequest", req)["Error"]["errorCode"]);
            Login("dev-b");
            Cloud("ConfirmMakeFriends", new Dictionary<string, string> { { "RequestPlayFabId", a }, { "Agree", "true" } });
            Assert.True(TitleServer.Group("FriendList_" + a).ContainsKey(b));
            var gift = new Dictionary<string, string> { { "TargetPlayFabId", a } };
            Assert.True(Cloud("sendGiftToFriend", gift).Keys.Contains("Result"));
            Assert.Equal(2005, (int)Cloud("sendGiftToFriend", gift)["Error"]["errorCode"]);
        }

        [Fact]
        public void StateSurvivesARestart()
        {
            string a = Login("dev-a");
            TitleServer.Run(() => TitleServer.ModifyCurrency("SC", 7, false));
            TitleServer.State = null;
            Assert.Equal(a, Login("dev-a"));
            Assert.Equal(507, Balance("SC"));
        }
    }
}
