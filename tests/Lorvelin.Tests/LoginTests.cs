using System;
using System.IO;
using PlayFab.Internal;
using UnityEngine;
using Xunit;

namespace Lorvelin.Tests
{
    // Guest mode and the main menu's logout.
    public class LoginTests
    {
        public LoginTests()
        {
            TestEngine.Reset();
            TitleServer.Reset(Path.Combine(Path.GetTempPath(), "login-test-" + Environment.ProcessId + ".json"));
        }

        [Fact]
        public void GuestModePlaysTheDeviceProfileUnauthenticated_ANewPlayersProfile()
        {
            UserProfileManager.instance.Initialize("test");
            new GameObject("Guest").AddComponent<GuestMode>().GuestLogin();
            Headless.Step();
            Assert.Same(UserProfileManager.instance.deviceProfile, UserProfile.current);
            Assert.False(UserProfile.current.account.authenticated);
            Assert.Equal("MainScenes", Application.loadedLevelName);
            // A new player's profile: the first mission open, the next locked, full energy.
            Assert.False(UserProfile.current.gameInfo.pveProgressInfos[1001].locked);
            Assert.True(UserProfile.current.gameInfo.pveProgressInfos[1002].locked);
            Assert.Equal(GameConfig.GetValue<int>("EnergyMax"), UserProfile.current.gameInfo.energy);
        }

        // After the automatic login, the main menu's logout and guest mode: the guest wins mission 1001 offline, and the
        // account that logged out keeps its gold, energy and progress on the server; a login from the "login" scene is online.
        [Fact]
        public void AGuestsBattleLeavesTheServersAccountUnchanged()
        {
            string id = DuelTests.StartAs("guest-device");
            Func<string> account = () => TitleServer.Run(() =>
            {
                var p = TitleServer.Player(id);
                return p.ReadOnly["PVEProgressInfo"] + TitleServer.Balance(p, "SC") + "/" + TitleServer.Balance(p, "AP");
            });
            string before = account();
            Assert.True(Headless.Click("UIManager/UISceneMainMenu/BtnLogout"));
            Headless.Run(1);
            Assert.True(Headless.Click("Canvas/GuestMode/GuestButton"));
            Headless.Run(3);
            Assert.True(Headless.Click("UIManager/UISceneMainMenu/_btnStory"));
            for (int i = 0; i < 120 && UnityEngine.Object.FindObjectOfType<UIDialogPVEWin>() == null; i++)
            {
                Headless.Click("UIManager/TutorialPanel/TutorialCanvasGroup/TutorialMask");
                Headless.Click("UIContextManager/UIStoryDisplay(Clone)/Skip");
                var battle = BattleManager.Instance;
                if (battle != null && battle.gameState == BattleManager.EGameState.INGAME && battle.cardController != null)
                    Headless.Click("BattleSession/CardContainer/Card1/Symbol" + battle.cardController.matchIndex);
                Headless.Run(1);
            }
            Headless.Run(5);
            Assert.False(UserProfile.current.gameInfo.pveProgressInfos[1002].locked);   // the guest's own win
            Assert.Equal(before, account());

            new GameObject("quit").AddComponent<SimpleQuit>().LogOut();     // the main menu's logout
            Headless.Run(1);
            Assert.False(MonoSingleton<Lorvelin.Net.NetworkManager>.instance.offline);
        }

        [Fact]
        public void TheMainMenuLogoutButtonGoesBackToTheLoginScene()
        {
            UserProfile.current = new UserProfile();
            Headless.LoadScene("MainScenes");
            Headless.Step();
            Headless.Click("UIManager/UISceneMainMenu/BtnLogout");
            Headless.Step();
            Assert.Equal("login", Application.loadedLevelName);
        }
    }
}
