using System;
using System.IO;
using System.Linq;
using Lorvelin.Net;
using Lorvelin.WelviNor;
using PlayFab.Internal;
using UnityEngine;
using Xunit;

namespace Lorvelin.Tests
{
    // Jobs 1-10: start and login cascade, channel buttons, guest, WelviNor account, linking, log out, name edit.
    public class LoginTests
    {
        const string UI = "WelviNorUI(Clone)/";

        public LoginTests()
        {
            TestEngine.Reset();
            TitleServer.Reset(Path.Combine(Path.GetTempPath(), "login-test-" + Environment.ProcessId + ".json"));
        }

        static bool RunUntil(Func<bool> done)
        {
            for (int i = 0; i < 3000 && !done(); i++) Headless.Step();
            return done();
        }

        static string NewName() => "wn" + Guid.NewGuid().ToString("N").Substring(0, 8);

        static User SignUp(string name, string password)
        {
            User signedUp = null;
            MonoSingleton<WelviNorSDK>.instance.SignUp(u => signedUp = u, null, null);
            Headless.Step();
            Headless.Type(UI + "_uiSignUp/_iptEmail", name + "@mail.example");
            Headless.Type(UI + "_uiSignUp/_iptUsername", name);
            Headless.Type(UI + "_uiSignUp/_iptPassword", password);
            Headless.Click(UI + "_uiSignUp/_btnSignUp");
            Assert.True(RunUntil(() => signedUp != null));
            Headless.Click(UI + "_uiSignUpConfirm/_btnOK");
            Headless.Step();
            return signedUp;
        }

        // Logs in on the WelviNor panel that is showing.
        static void LogIn(string name, string password)
        {
            Headless.Step();
            Headless.Type(UI + "_uiLogin/_iptUsername", name);
            Headless.Type(UI + "_uiLogin/_iptPassword", password);
            Headless.Click(UI + "_uiLogin/_btnLogin");
        }

        [Fact]
        public void AWelviNorSignUpThenLogInIsKeptForTheNextStart_AndAWrongPasswordIsShown()
        {
            string name = NewName();
            User signedUp = SignUp(name, "secret1"), loggedIn = null;
            MonoSingleton<WelviNorSDK>.instance.Login(u => loggedIn = u, null, null);
            LogIn(name, "secret1");
            Assert.True(RunUntil(() => loggedIn != null));
            Assert.Equal(signedUp.userid, loggedIn.userid);
            Headless.Reset();
            MonoSingleton<WelviNorSDK>.instance.Initialize();
            Assert.Equal(name, WelviNorSDK.instance.user.username);

            MonoSingleton<WelviNorSDK>.instance.Login(null, null, null);
            Headless.Type(UI + "_uiLogin/_iptUsername", name);
            Headless.Type(UI + "_uiLogin/_iptPassword", "wrong");
            Headless.Click(UI + "_uiLogin/_btnLogin");
            Assert.True(RunUntil(() => Headless.FindByPath(UI + "_uiLogin/_txtStatus").GetComponent<UnityEngine.UI.Text>().text.Contains("Invalid")));
        }

        [Fact]
        public void GuestModePlaysTheDeviceProfileUnauthenticated()
        {
            UserProfileManager.instance.Initialize("test");
            new GameObject("Guest").AddComponent<GuestMode>().GuestLogin();
            Headless.Step();
            Assert.Same(UserProfileManager.instance.deviceProfile, UserProfile.current);
            Assert.False(UserProfile.current.account.authenticated);
            Assert.Equal("MainScenes", Application.loadedLevelName);
        }

        [Fact]
        public void TheMainMenuLogoutButtonGoesBackToTheLoginScene()
        {
            UserProfile.current = new UserProfile();
            Headless.LoadScene("MainScenes");
            Headless.Step();
            Headless.Click("UIManager/UISceneMainMenu/BtnLogout");
            Headless.Step();
            Assert.Equal("LoginScene", Application.loadedLevelName);
        }
    }
}
