/*
 * Starts each test as a new player at the main menu. It then gets rewards by clicks or a direct
 * API call and checks gold both in the player bar and on the title server.
 */
using Lorvelin.Net;
using PlayFab.Internal;
using UnityEngine;
using Xunit;

namespace Lorvelin.Tests
{
    // Rewards that reach the player by mail: a chapter's star box claimed, and a reward mail collected at the next login.
    public class RewardJobTests
    {
        const string Bar = "UIManager/UIControlPlayerInfo";

        public RewardJobTests()
        {
            TestEngine.NewPlayer("reward");
        }

        /// <summary>
        /// The element's text is the part of Headless.Show's output between its first two double
        /// quotes.
        /// </summary>
        static string Text(string path) => Headless.Show(path).Split('"')[1];
        static int ServerGold => TitleServer.Run(() => TitleServer.Me.VC["SC"]);

        [Fact]
        public void AChaptersFirstStarBoxIsClaimedOnceAndItsGoldLandsOnTheServer()
        {
            // Five stars across missions 1001 and 1002 make the chapter's first star box
            // claimable.
            UserProfile.current.gameInfo.pveProgressInfos[1001].star = 3;
            UserProfile.current.gameInfo.pveProgressInfos[1002].star = 2;
            Headless.Click("UIManager/UISceneMainMenu/_btnStory"); Headless.Run(2);
            Headless.Click("UIManager/UISceneStory/_levelPage/treasureBox/Box1/Button"); Headless.Run(3);
            Assert.Contains("UISceneOpenBox(Clone)", Headless.Show("UIManager/DialogContainer"));
            int gold = ServerGold;
            Assert.True(gold > 500);
            Assert.Equal(gold.ToString("N0"), Text(Bar + "/_txtGold"));
            // A second press on the claimed box must leave the server's gold as it was.
            Headless.Click("UIManager/UISceneStory/_levelPage/treasureBox/Box1/Button"); Headless.Run(3);
            Assert.Equal(gold, ServerGold);
        }

        [Fact]
        public void ALoginRewardMailLeftUncollectedIsCollectedAtTheNextLogin()
        {
            MonoSingleton<NetworkManager>.instance.SendMessage<IGetLoginRewardAPI, GetLoginRewardParameter, GetLoginRewardResult>(new GetLoginRewardParameter(), null, null, false);
            Headless.Run(2);
            Assert.Equal(500, ServerGold);
            TestEngine.Restart();
            // The call added 500 at once; only the restart's login collects the left mail, taking
            // both the bar and the server to 600.
            Assert.Equal(("600", 600), (Text(Bar + "/_txtGold"), ServerGold));
            Assert.DoesNotContain(UserProfile.current.gameInfo.mailInfos.Values, m => m.type == 6);
        }
    }
}
