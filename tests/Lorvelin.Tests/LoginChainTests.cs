/*
 * End-to-end tests of the login chain, run on the headless engine against a local title server.
 * They cover device accounts, WelviNor sign-up, login and linking, the version check, the name
 * dialog, the login panel, a chosen channel, and Facebook. The constructor resets the engine and
 * the server, then starts the net API. Every wait goes through RunUntil, which steps frames and
 * returns whether its condition held, so the caller asserts the result. Restarts are simulated
 * with Headless.Reset followed by SceneTable.Register, or by Initialize for the SDK alone.
 */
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
    // The login chain (AnalyticsLogger, the channels, the main menu): WelviNor account, linking, login panel, a chosen channel, Facebook.
    public class LoginChainTests
    {
        /// <summary>
        /// Root of the WelviNor panels. The SignUp and LogIn helpers build their paths on it.
        /// </summary>
        const string UI = "WelviNorUI(Clone)/";

        public LoginChainTests()
        {
            TestEngine.Reset();
            TitleServer.Reset(Path.Combine(Path.GetTempPath(), "login-test-" + Environment.ProcessId + ".json"));
            NetAPI.Initialize();
        }

        static bool RunUntil(Func<bool> done)
        {
            // Allows up to 3000 frames, enough for chains of several requests and a scene load.
            for (int i = 0; i < 3000 && !done(); i++) Headless.Step();
            return done();
        }

        /// <summary>
        /// A new name on each call: "wn" followed by the first 8 hex digits of a new Guid.
        /// </summary>
        static string NewName() => "wn" + Guid.NewGuid().ToString("N").Substring(0, 8);

        // A device account logged in through the game's request chain, as the current profile.
        static string LoginNewDevice()
        {
            // A new Guid as the device id, so each call makes a separate account.
            var param = new LoginWithDeviceIdParameter { deviceId = Guid.NewGuid().ToString("N"), createAccount = true };
            var login = NetworkManager.instance.SendMessage<ILoginWithDeviceIdAPI, LoginWithDeviceIdParameter, LoginResult>(param);
            RunUntil(() => login.finished);
            UserProfile.current = new UserProfile();
            // Gives the current profile the new account's id and returns that id.
            return UserProfile.current.account.id = login.result.id;
        }

        static User SignUp(string name, string password)
        {
            User signedUp = null;
            MonoSingleton<WelviNorSDK>.instance.SignUp(u => signedUp = u, null, null);
            // One frame lets the sign-up panel appear before its fields are typed into.
            Headless.Step();
            Headless.Type(UI + "_uiSignUp/_iptEmail", name + "@mail.example");
            Headless.Type(UI + "_uiSignUp/_iptUsername", name);
            Headless.Type(UI + "_uiSignUp/_iptPassword", password);
            Headless.Click(UI + "_uiSignUp/_btnSignUp");
            Assert.True(RunUntil(() => signedUp != null));
            // Dismisses the confirmation that follows a sign-up, so a later panel can show.
            Headless.Click(UI + "_uiSignUpConfirm/_btnOK");
            Headless.Step();
            return signedUp;
        }

        // Logs in on the WelviNor panel that is showing.
        static void LogIn(string name, string password)
        {
            // The caller must already have opened the login panel, through Login or a link. This
            // frame lets it appear.
            Headless.Step();
            Headless.Type(UI + "_uiLogin/_iptUsername", name);
            Headless.Type(UI + "_uiLogin/_iptPassword", password);
            Headless.Click(UI + "_uiLogin/_btnLogin");
        }

        static void Start() { Headless.LoadScene("LoginScene"); Headless.Step(); }

        // The channel buttons show once the version check has passed.
        static void StartToButtons() { Start(); Assert.True(RunUntil(() => Headless.FindByPath("Canvas/UISceneLogin/Buttons", true) != null)); }

        /// <summary>
        /// The main menu counts as reached once the loaded level is "MainScenes".
        /// </summary>
        static bool InMainMenu() => Application.loadedLevelName == "MainScenes";

        static string TextAt(string path) => Headless.FindByPath(path).GetComponent<UnityEngine.UI.Text>().text;

        [Fact]
        public void AFirstStartMakesADeviceAccountAndShowsItsPlayerOnTheMainMenu_AndASecondStartFindsIt()
        {
            Start();
            Assert.True(RunUntil(InMainMenu));
            Headless.Run(1);
            string id = UserProfile.current.account.id;
            // The player info bar shows the profile's nickname.
            Assert.Equal(UserProfile.current.userInfo.nickname, TextAt("UIManager/UIControlPlayerInfo/_txtName"));
            // Gold is shown with group separators in the current culture's number format.
            Assert.Equal(string.Format("{0:n0}", UserProfile.current.gameInfo.gold), TextAt("UIManager/UIControlPlayerInfo/_txtGold"));
            Headless.Reset();
            // Reset and re-registering the scenes stand for a new start of the game. The same
            // device then finds the same account.
            SceneTable.Register();
            Start();
            Assert.True(RunUntil(InMainMenu));
            Assert.Equal(id, UserProfile.current.account.id);
        }

        [Fact]
        public void AHigherServerVersionShowsTheUpdateDialogInsteadOfLoggingIn_EvenWithAChannelTappedEarly()
        {
            // Sets the server's required version above the game's, so the version check fails.
            TitleServer.SetTitleData("AndroidAppVersion", "9.0.0");
            Start();
            Headless.Click("Canvas/UISceneLogin/Buttons/DeviceId");   // a channel tapped before the version check answers
            // Even with a channel tapped, only the update dialog appears and the scene stays
            // LoginScene.
            Assert.True(RunUntil(() => GameObject.Find("MessageBox") != null));
            Headless.Run(5);
            Assert.Equal("LoginScene", Application.loadedLevelName);
            Headless.Click("MessageBox/Option1");
            // Option1 on the update dialog asks the application to quit.
            Assert.True(Headless.QuitRequested);
        }

        [Fact]
        public void TheDeviceIdButtonLogsInThroughItsChannelAndGoesOnToTheMainMenu()
        {
            StartToButtons();
            Headless.Click("Canvas/UISceneLogin/Buttons/DeviceId");
            Assert.True(RunUntil(InMainMenu));
            Assert.Equal("deviceid", Lorvelin.Net.Channel.ChannelSDK.current.user.channel);
            // The login record stores the internal id of the account that just logged in.
            Assert.Equal(UserProfile.current.account.id, LoginRecordManager.instance.Load().internalId);
        }

        [Fact]
        public void ANameOfTwoCharactersIsRefusedAndOneOfFiveIsSavedAndShown()
        {
            const string Dialog = "UIManager/DialogContainer/UIDialogEditPlayerInfo/";
            string other = LoginNewDevice();
            // Gives another account the name "Bobby", so the server refuses that name later.
            TitleServer.Run(() => TitleServer.Player(other).DisplayName = "Bobby");
            Start();
            RunUntil(InMainMenu);
            Headless.Run(1);
            string old = UserProfile.current.userInfo.nickname;
            Headless.Click("UIManager/UIControlPlayerInfo/_imgPortrait");
            Headless.Type(Dialog + "_inputFieldOwnName", "ab");
            Headless.Click(Dialog + "_btnValidate");
            Headless.Run(2);
            // "ab", two characters, is refused before anything is saved, so the nickname is
            // unchanged.
            Assert.Equal(old, UserProfile.current.userInfo.nickname);
            // A name another account holds: the server's refusal is shown and the dialog stays open.
            Headless.Type(Dialog + "_inputFieldOwnName", "Bobby");
            Headless.Click(Dialog + "_btnValidate");
            Assert.True(RunUntil(() => GameObject.Find("MessageBox") != null));
            Headless.Click("MessageBox/Option1");
            Headless.Run(2);
            Assert.Equal(old, UserProfile.current.userInfo.nickname);
            // The validate button can still be found, so the dialog stayed open after the refusal.
            Assert.NotNull(Headless.FindByPath(Dialog + "_btnValidate"));
            Headless.Type(Dialog + "_inputFieldOwnName", "Alice");
            Headless.Click(Dialog + "_btnValidate");
            Assert.True(RunUntil(() => UserProfile.current.userInfo.nickname == "Alice"));
            Headless.Run(1);
            Assert.Equal("Alice", TextAt("UIManager/UIControlPlayerInfo/_txtName"));
            // The new name is saved both in the profile and on the server.
            Assert.Equal("Alice", TitleServer.Player(UserProfile.current.account.id).DisplayName);
        }

        [Fact]
        public void AWelviNorSignUpThenLogInIsKeptForTheNextStart_AndAWrongPasswordIsShown()
        {
            string name = NewName();
            User signedUp = SignUp(name, "secret1"), loggedIn = null;
            MonoSingleton<WelviNorSDK>.instance.Login(u => loggedIn = u, null, null);
            LogIn(name, "secret1");
            Assert.True(RunUntil(() => loggedIn != null));
            // The account logged into is the one just signed up.
            Assert.Equal(signedUp.userid, loggedIn.userid);
            Headless.Reset();
            MonoSingleton<WelviNorSDK>.instance.Initialize();
            // After a reset, Initialize restores the logged-in user, so the username outlives the
            // restart.
            Assert.Equal(name, WelviNorSDK.instance.user.username);

            MonoSingleton<WelviNorSDK>.instance.Login(null, null, null);
            Headless.Type(UI + "_uiLogin/_iptUsername", name);
            Headless.Type(UI + "_uiLogin/_iptPassword", "wrong");
            Headless.Click(UI + "_uiLogin/_btnLogin");
            // A wrong password leaves the panel open, with its status text containing "Invalid".
            Assert.True(RunUntil(() => Headless.FindByPath(UI + "_uiLogin/_txtStatus").GetComponent<UnityEngine.UI.Text>().text.Contains("Invalid")));
        }

        [Fact]
        public void LinkingAWelviNorAccountGivesThePlayerItsCustomId_AndASecondPlayerChoosesLocalOrCloud()
        {
            string first = LoginNewDevice(), name = NewName();
            User user = SignUp(name, "secret1");
            MonoSingleton<LinkAccountManager>.instance.LinkWelviNorAccount();
            LogIn(name, "secret1");
            string customId = WelviNorUtils.GetCustomId(user.userid);
            Assert.True(RunUntil(() => LinkedAccountInfo.welvinorId == user.userid));
            // Exactly one server player has the custom link built from the WelviNor user id, and
            // it is the first device's account.
            Assert.Equal(first, TitleServer.Run(() => TitleServer.State.Players.Values.Single(p => p.Link("custom") == customId).Id));

            LoginNewDevice();
            MonoSingleton<LinkAccountManager>.instance.LinkWelviNorAccount();
            LogIn(name, "secret1");
            // A second device linking the same WelviNor account gets a selection box instead of a
            // silent link.
            Assert.True(RunUntil(() => UnityEngine.Object.FindObjectOfType<LoginSelectBox>() != null));
            Headless.Click("LoginSelectBox(Clone)/BtnAir");
            Headless.Step();
            // After clicking BtnAir the game stays on the login scene.
            Assert.Equal("LoginScene", Application.loadedLevelName);
        }

        [Fact]
        public void TheLoginSceneRegistersAUserThatThenLogsInThroughItsPanel()
        {
            const string Panel = "Canvas/LoginPanel/";
            string name = NewName();
            new GameObject("LogManager").AddComponent<Lorvelin.Logs.LogManager>();
            Headless.LoadScene("login");
            Headless.Step();
            // The toggle switches the panel to registration, so the email field and register
            // button apply.
            Headless.Click(Panel + "registerToggle");
            Headless.Type(Panel + "username", name);
            Headless.Type(Panel + "password", "secret1");
            Headless.Type(Panel + "email", name + "@mail.example");
            Headless.Click(Panel + "registerButton");
            Assert.True(RunUntil(InMainMenu));
            string id = UserProfile.current.account.id;
            // Registering creates a server player whose username is the typed name, and it reaches
            // the main menu.
            Assert.Equal(name, TitleServer.Player(id).Username);

            Headless.LoadScene("login");
            Headless.Step();
            Headless.Type(Panel + "username", name);
            Headless.Type(Panel + "password", "secret1");
            Headless.Click(Panel + "LoginButton");
            Assert.True(RunUntil(InMainMenu));
            Assert.Equal(id, UserProfile.current.account.id);
            // Logging in again through the panel finds the same account, with the username as its
            // nickname.
            Assert.Equal(name, UserProfile.current.userInfo.nickname);
        }

        [Fact]
        public void AChosenChannelStopsTheAutomaticLogin_ACancelledOneShowsTheButtonsAgain()
        {
            StartToButtons();
            Headless.Click("Canvas/UISceneLogin/Buttons/Playground");
            Headless.Step();
            Headless.Click("Canvas/UIDialogLogin/_btnClose");
            // Thirty frames after the dialog is closed, the scene is still the login scene, so no
            // automatic login took over.
            Headless.Run(30);
            Assert.Equal("LoginScene", Application.loadedLevelName);
            // The channel buttons show again after the cancel.
            Assert.True(Headless.FindByPath("Canvas/UISceneLogin/Buttons").activeSelf);
        }

        [Fact]
        public void AFacebookLoginHoldsAcrossARestart()
        {
            StartToButtons();
            Headless.Click("Canvas/UISceneLogin/Buttons/Facebook");
            Assert.True(RunUntil(InMainMenu));
            string id = UserProfile.current.account.id;
            Headless.Reset();
            Lorvelin.Net.Channel.ChannelSDK.current = null;   // a new process has no channel chosen
            SceneTable.Register();
            Start();
            // The restart logs into the same account, so the Facebook login holds even with no
            // channel chosen.
            Assert.True(RunUntil(InMainMenu));
            Assert.Equal(id, UserProfile.current.account.id);
            // The debug tools' Logout ends the Facebook session: the next login is by device id.
            Headless.Run(1); Headless.Click("DBG"); Headless.Click("Logout"); Headless.Click("DBG");
            // The logout first leaves the main menu, then comes back to it. The new id shows that
            // the return used a different login.
            Assert.True(RunUntil(() => !InMainMenu()) && RunUntil(InMainMenu));
            Assert.NotEqual(id, UserProfile.current.account.id);
        }
    }
}
