/*
 * Service tests drive the game headlessly, one static engine at a time. Each test first resets
 * that engine through TestEngine, then either builds chosen objects of the login scene or starts a
 * new player, steps frames, and checks saved files, inventory or profile flags. Build filters the
 * login scene's table down to the given object paths and loads the result as its own scene. Player
 * installs a fresh current profile with an account id, and the log test expects that id in the
 * stored folder and the device log file name.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Lorvelin.Logs;
using UnityEngine;
using Xunit;

namespace Lorvelin.Tests
{
    public class ServicesTests
    {
        // Builds the named objects of the login scene as the start does (with their inspector values).
        static void Build(params string[] paths)
        {
            // Keeps only the LoginScene entries whose Path is one of the given paths, so
            // Build("LogManager") loads a scene holding just that object; no match gives an empty
            // scene.
            Headless.RegisterScene("ServicesTest", () => SceneTable.Build(SceneTable.Scenes["LoginScene"].Where(o => paths.Contains(o.Path))));
            Headless.LoadScene("ServicesTest");
        }

        static void Player(string id)
        {
            UserProfile.current = new UserProfile();
            UserProfile.current.account.id = id;
        }

        [Fact]
        public void UploadedLogsLandInTheS3StoreAndAreClearedOnTheDevice()
        {
            TestEngine.Reset();
            S3Store.Install();
            Build("LogManager");
            Player("P1");
            // The count is static, so it is zeroed here so that earlier tests cannot change what
            // the messages below flush.
            LogService.currentLogCount = 0;
            LogManager.Instance.LogMessage("win", new Dictionary<string, string> { ["score"] = "10" });
            LogManager.Instance.LogMessage("lose", new Dictionary<string, string>());
            LogManager.Instance.LogMessage("buy", new Dictionary<string, string> { ["item"] = "gem" });
            LogManager.Instance.OnUploadLogButton();
            // Two frames are stepped before checking, and the assertions below expect the upload
            // to be done by then.
            Headless.Step();
            Headless.Step();

            // Single() fails the test unless exactly one file was stored under the bucket folder
            // for player P1.
            var stored = Directory.GetFiles(Path.Combine(S3Store.Root, "lorvelin-logs.s3.example", "P1")).Single();
            Assert.StartsWith("Log_", Path.GetFileName(stored));
            // Memory first, then what the second message flushed to the file.
            Assert.Equal("buy\n- item : gem\n\nwin\n- score : 10\n\nlose\n\n", File.ReadAllText(stored));
            Assert.Equal("", File.ReadAllText(Path.Combine(Application.persistentDataPath, "LOGSERVICE_P1.log")));

            // An upload that fails keeps its logs (memory first, then the file, as sent) on the device for the next one.
            LogManager.Instance.simpleS3Client.url = "https://offline.example";
            LogManager.Instance.LogMessage("win", new Dictionary<string, string>());
            LogManager.Instance.LogMessage("lose", new Dictionary<string, string>());
            LogManager.Instance.OnUploadLogButton();
            Headless.Step();
            Headless.Step();
            Assert.Equal("lose\n\nwin\n\n", File.ReadAllText(Path.Combine(Application.persistentDataPath, "LOGSERVICE_P1.log")));
        }

        [Fact]
        public void MutedMusicIsKeptAfterARestart()
        {
            TestEngine.Reset();
            Build("AudioManager");
            Headless.Step();
            AudioManager.Instance.BGMVolume = -80f;
            Headless.Step();

            // Only Headless.Reset is called, not TestEngine.Reset, so the player-data folder that
            // TestEngine.Reset deletes survives, as on a real restart.
            Headless.Reset();
            Build("AudioManager");
            Headless.Step();
            Assert.Equal(-80f, AudioManager.Instance.BGMVolume);
            // Muting the music must leave the effects volume at 0.
            Assert.Equal(0f, AudioManager.Instance.SFXVolume);
        }

        [Fact]
        public void TappingTheMenuBackgroundWakesTheBigCharacterUntilItDozesOff()
        {
            TestEngine.Reset();
            var lorvelin = Object.Instantiate(Resources.Load<GameObject>("Prefabs/UIBigLorvelinController")).GetComponent<UIBigLorvelinController>();
            new GameObject("Bg").AddComponent<UISceneMainMenuBgClick>().bigLorvelin = lorvelin;
            Headless.Step();
            Assert.False(lorvelin.IsAwake);

            Headless.Click("Bg");
            Assert.True(lorvelin.IsAwake);
            // The first click wakes it; after a second click 8 runs later it is still awake 16
            // runs after the first, and asleep 3 runs after that.
            Headless.Run(8);
            Headless.Click("Bg");
            Headless.Run(8);
            Assert.True(lorvelin.IsAwake);
            Headless.Run(3);
            Assert.False(lorvelin.IsAwake);

            // Keeps it awake for 20 runs, well past the point where it dozed off above.
            lorvelin.AlwaysAwake(true);
            Headless.Run(20);
            Assert.True(lorvelin.IsAwake);
        }

        [Fact]
        public void AFirstClearGivesItsCardAndAsksForARatingThatRateNowKeepsAfterARestart()
        {
            TestEngine.NewPlayer("rate");
            // The first tutorial leads a new player into mission 1001.
            Headless.Click("UIManager/UISceneMainMenu/_btnStory"); Headless.Run(2);
            Headless.Click("UIManager/TutorialPanel/TutorialCanvasGroup/TutorialMask"); Headless.Run(3);
            Headless.Click("UIContextManager/UIStoryDisplay(Clone)/Skip"); Headless.Run(5);
            while (BattleManager.Instance.gameState == BattleManager.EGameState.INGAME) BattleTests.TapMatch();
            Headless.Run(15);
            // Mission 1001's first-clear reward is one LorvelinCard_2.
            Assert.Equal(1, UserProfile.current.gameInfo.inventoryItems.Values.Single(i => i.id == "LorvelinCard_2").count);
            // Asserting the click result checks that the rating dialog's first option could be
            // pressed.
            Assert.True(Headless.Click("UIManager/DialogContainer/UIDialogRateMe(Clone)/btnOption1"));
            Headless.Run(1);
            // Restart reloads the login scene without clearing data, so the flag must come back
            // from what was saved.
            TestEngine.Restart();
            Assert.True(UserProfile.current.gameInfo.hasRatedGame);
        }
    }
}
