using System;
using System.IO;
using PlayFab.Internal;
using UnityEngine;
using Xunit;

namespace Lorvelin.Tests
{
    // Jobs 6 and 9: guest mode and the main menu's logout.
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
