/*
 * Runs the game from its login scene as a real start would, on a fresh data folder and title
 * server. The first test follows tutorial 1 by clicks and checks its localized texts. It also
 * checks that the completion is kept locally and in the server's TutorialProgress data, and that a
 * second start skips the welcome. The second test plays the duel tutorial's bot battle and checks
 * that the player wins while the server's player record serializes unchanged.
 */
using System;
using System.IO;
using System.Text.Json;
using PlayFab.Internal;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Lorvelin.Tests
{
    // The first tutorial from the start: a new player follows it by clicks; a second start does not repeat it.
    public class TutorialJobTests
    {
        /// <summary>
        /// The tutorial panel's text element, read to tell which step is showing.
        /// </summary>
        const string Content = "UIManager/TutorialPanel/TutorialCanvasGroup/TutorialFG/Content";

        static void StartGame()
        {
            // Runs the start-up hooks of the game's assembly first, then steps up to 3000 frames
            // until GameManager exists, and runs two frames more.
            Headless.RunInitializeOnLoadMethods(typeof(MonoSingleton<>).Assembly);
            Headless.LoadScene("LoginScene");
            for (int i = 0; i < 3000 && GameObject.Find("GameManager") == null; i++) Headless.Step();
            Headless.Run(2);
        }

        [Fact]
        public void ANewPlayerFollowsTheFirstTutorialAndItIsSavedAndSynced()
        {
            TestEngine.Reset();
            TitleServer.Reset(Path.Combine(Path.GetTempPath(), "tutorial-test-" + Environment.ProcessId + ".json"));
            StartGame();
            Assert.True(MonoSingleton<TutorialManager>.instance.IsInTutorial);
            Assert.Equal(LocalizationManager.Get("LOC_TUTORIAL_WELCOME"), GameObjectFinder.Find(Content).GetComponent<Text>().text);

            Assert.True(Headless.Click("UIManager/UISceneMainMenu/_btnStory"));
            Headless.Run(1);
            Assert.Equal(AnalyticsLogger.EScreenType.STORY, MonoSingleton<UIContextManager>.instance.TopScreenType);
            Assert.Equal(LocalizationManager.Get("LOC_TUTORIAL_MISSION1"), GameObjectFinder.Find(Content).GetComponent<Text>().text);

            Assert.True(Headless.Click("UIManager/TutorialPanel/TutorialCanvasGroup/TutorialMask"));
            Headless.Run(2);
            Assert.True(TutorialProgressRecorder.IsTutorialCompleted(1));
            // The server's TutorialProgress entry must begin with 1:1.
            Assert.StartsWith("1:1", TitleServer.Player(TitleServer.Session).Data["TutorialProgress"]);

            // No reset in between: the second start keeps the data folder and the server, like a
            // relaunch.
            StartGame();
            Assert.True(TutorialProgressRecorder.IsTutorialCompleted(1));
            Assert.NotEqual(LocalizationManager.Get("LOC_TUTORIAL_WELCOME"), GameObjectFinder.Find(Content).GetComponent<Text>().text);
        }

        [Fact]
        public void TheDuelTutorialsBotBattleEndsAsAWinWithNothingSent()
        {
            const string Page = "UIManager/UISceneDuel/uiControlduelMainPage/";
            TestEngine.Reset();
            TitleServer.Reset(Path.Combine(Path.GetTempPath(), "duel-tutorial-test-" + Environment.ProcessId + ".json"));
            StartGame();
            UserProfile.current.gameInfo.pveProgressInfos[1016] = new PVEProgressInfo { missionId = 1016 };
            TutorialActions.SetupBotForDuelTutorial();
            Assert.True(Headless.Click("UIManager/UISceneMainMenu/_btnDuel"));
            Headless.Run(3);
            Assert.True(Headless.Click(Page + "_uiInfoContainer/_rtfYourTurn/BOT001/_btnSelect"));
            Assert.True(Headless.Click(Page + "_uiControlFooter/_btnOK"));
            Headless.Run(5);
            // The server's player as JSON before the battle, compared after it to show that
            // nothing was sent.
            string server = JsonSerializer.Serialize(TitleServer.Player(TitleServer.Session));

            const string Result = "GameManager/uiDialogDuelGameResultVC/UIDialogDuelResult(Clone)";
            // Up to 200 runs for the result dialog to appear.
            for (int i = 0; i < 200 && Headless.FindByPath(Result, true) == null; i++) Headless.Run(1);
            Assert.NotNull(Headless.FindByPath(Result, true));
            Assert.Equal(UserProfile.current.account.id, MonoSingleton<PVPManager>.instance._info.winnerId);
            Assert.Equal(server, JsonSerializer.Serialize(TitleServer.Player(TitleServer.Session)));
        }
    }
}
