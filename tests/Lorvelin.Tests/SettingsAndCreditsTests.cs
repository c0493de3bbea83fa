/*
 * Each test builds its own world. The first logs a new device into a fresh title server, names the
 * player, then works the settings dialog's toggles and reset. The second opens and closes the
 * credits and watches the top screen type.
 */
using System;
using System.IO;
using System.Linq;
using Lorvelin.Net;
using PlayFab.Internal;
using UnityEngine;
using Xunit;

namespace Lorvelin.Tests
{
    // The settings dialog and the credits, over the main menu.
    public class SettingsAndCreditsTests
    {
        /// <summary>
        /// Steps up to 300 frames until the condition holds, then asserts it, so a stall fails the
        /// test instead of hanging.
        /// </summary>
        static void Wait(Func<bool> done)
        {
            for (int i = 0; i < 300 && !done(); i++) Headless.Step();
            Assert.True(done());
        }

        /// <summary>
        /// Sends through NetworkManager with no callbacks, waits on the returned handle and gives
        /// back its result.
        /// </summary>
        static R Send<A, P, R>(P param) where A : INetGameAPI<P, R, NetError> where P : NetParameter where R : NetResult
        {
            var async = NetworkManager.instance.SendMessage<A, P, R>(param, null, null, false);
            Wait(() => async.finished);
            return async.result;
        }

        [Fact]
        public void SettingsMuteMusicOptOutOfAnalyticsAndResetStartsAgainAsANewPlayer()
        {
            TestEngine.Reset();
            TitleServer.Reset(Path.Combine(Path.GetTempPath(), "services-test-" + Environment.ProcessId + ".json"));
            NetAPI.Initialize();
            UserProfileManager.instance.Initialize(Lorvelin.Net.PlayFabImpl.PlayFabConfig.TitleID);
            // A scene holding only the login scene's AudioManager object, so the dialog opens
            // beside it and nothing else from that scene.
            Headless.RegisterScene("Settings", () => SceneTable.Build(SceneTable.Scenes["LoginScene"].Where(o => o.Path == "AudioManager")));
            Headless.LoadScene("Settings");
            // A new GUID in the device id makes a new account on each run.
            var login = Send<ILoginWithDeviceIdAPI, LoginWithDeviceIdParameter, LoginResult>(new LoginWithDeviceIdParameter { deviceId = "svc-" + Guid.NewGuid().ToString("N"), createAccount = true });
            UserProfile.current = new UserProfile();
            UserProfile.current.account.id = login.id;
            Send<IUploadNicknameAPI, UploadNicknameParameter, UploadNicknameResult>(new UploadNicknameParameter { nickname = "Nessa" });

            UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/UIDialogResetProgress"));
            Headless.Step();
            Headless.Click("UIDialogResetProgress(Clone)/_tglMusic");
            Headless.Click("UIDialogResetProgress(Clone)/_tglAnalytics");
            Headless.Step();
            // Music off writes -80 to BGMVolume, while SFXVolume must still read 0.
            Assert.Equal(-80f, PlayerPrefs.GetFloat("BGMVolume"));
            Assert.Equal(0f, PlayerPrefs.GetFloat("SFXVolume"));
            Assert.True(Amplitude.Instance.optOut);

            Headless.Click("UIDialogResetProgress(Clone)/_btnReset");
            Headless.Click("MessageBox/Option1");
            Wait(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "LoginScene");
            // After the reset, the locally stored profile is flagged for sync and the server's
            // nickname is empty again.
            Assert.True(UserProfileManager.instance.Load(login.id).profileInfo.needSync);
            Assert.True(string.IsNullOrEmpty(Send<IGetPlayerInfoAPI, GetPlayerInfoParameter, GetPlayerInfoResult>(new GetPlayerInfoParameter()).nickname));
        }

        [Fact]
        public void CreditsCloseOnTheirButtonAndTheMainMenuIsTheTopScreenAgain()
        {
            TestEngine.Reset();
            var credits = UnityEngine.Object.Instantiate(Resources.Load<UIDialogCredits>("Prefabs/UIDialogCredits"));
            // Credits is set as the top screen so that the close can be seen restoring MAIN_MENU.
            MonoSingleton<UIContextManager>.instance.TopScreenType = AnalyticsLogger.EScreenType.CREDITS;
            Headless.Step();
            Headless.Click("UIDialogCredits(Clone)/btnClose");
            Headless.Step();
            // Unity's == reports a destroyed object as null, so this checks that the dialog was
            // destroyed.
            Assert.True(credits == null);
            Assert.Equal(AnalyticsLogger.EScreenType.MAIN_MENU, MonoSingleton<UIContextManager>.instance.TopScreenType);
        }
    }
}
