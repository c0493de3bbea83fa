/*
 * Drives TutorialManager directly with made-up tutorial configs. Start sets the config, clears the
 * current profile, loads MainScenes and hands back the manager; progress recorded in one start
 * carries into the next within a test. The first test checks trigger values, one tutorial at a
 * time and no repeats; the second checks a saved checkpoint.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Lorvelin.Tests
{
    public class TutorialTests
    {
        /// <summary>
        /// Each step is an empty Step, so a tutorial ends after that many skips.
        /// </summary>
        static TutorialConfig.Tutorial Tutorial(int id, string trigger, int value, int steps)
        {
            return new TutorialConfig.Tutorial { id = id, trigger = trigger, value = value,
                steps = Enumerable.Range(0, steps).Select(_ => new TutorialConfig.Step()).ToList() };
        }

        // A start of MainScenes with these tutorials and the progress saved on this device.
        static TutorialManager Start(params TutorialConfig.Tutorial[] tutorials)
        {
            TutorialProgressRecorder.LoadNotificationSetup();
            UserProfile.current = null;   // no player from an earlier test: its powers would trigger tutorials
            TutorialConfig.tutorials = tutorials.ToList();
            Headless.LoadScene("MainScenes");
            Headless.Step();
            return MonoSingleton<TutorialManager>.instance;
        }

        [Fact]
        public void ATriggerThatHoldsStartsItsTutorialOnce()
        {
            TestEngine.Reset();
            var tm = Start(Tutorial(40, "PowerCountTutorialTrigger", 1, 1), Tutorial(41, "PowerLevelUpTutorialTrigger", 1, 1));
            Assert.False(tm.IsInTutorial);
            Assert.False(GameObjectFinder.Find("UIManager/TutorialPanel").activeSelf);

            // Tutorial 40 wants value 1: 0 leaves it idle, while 1 starts it and shows the panel.
            tm.OnTrigger(typeof(PowerCountTutorialTrigger), 0, false);
            Assert.False(tm.IsInTutorial);
            tm.OnTrigger(typeof(PowerCountTutorialTrigger), 1, false);
            Assert.True(tm.IsInTutorial);
            Assert.True(GameObjectFinder.Find("UIManager/TutorialPanel").activeSelf);
            tm.OnTrigger(typeof(PowerLevelUpTutorialTrigger), true, false);   // waits: 40 is running

            tm.SkipCurrentStep();
            Assert.False(tm.IsInTutorial);
            Assert.True(TutorialProgressRecorder.IsTutorialCompleted(40));
            Assert.False(TutorialProgressRecorder.IsTutorialCompleted(41));
            // Once 40 is complete, its trigger starts nothing, and 41's trigger, ignored while 40
            // ran, now starts it.
            tm.OnTrigger(typeof(PowerCountTutorialTrigger), 1, false);
            Assert.False(tm.IsInTutorial);
            tm.OnTrigger(typeof(PowerLevelUpTutorialTrigger), true, false);
            Assert.True(tm.IsInTutorial);
        }

        [Fact]
        public void ACheckpointResumesOnTheNextStart()
        {
            TestEngine.Reset();
            // With an empty trigger, the tutorial is running right after the load.
            var tm = Start(Tutorial(1, "", 0, 3));
            Assert.True(tm.IsInTutorial);
            tm.SkipCurrentStep();
            // Saved after one of three steps, so the next start resumes with two left, and two
            // skips end it.
            tm.SaveCurrentProgress();

            tm = Start(Tutorial(1, "", 0, 3));
            Assert.True(tm.IsInTutorial);
            tm.SkipCurrentStep();
            Assert.True(tm.IsInTutorial);
            tm.SkipCurrentStep();
            Assert.False(tm.IsInTutorial);
            Assert.True(TutorialProgressRecorder.IsTutorialCompleted(1));

            // A completed tutorial is not started again.
            tm = Start(Tutorial(1, "", 0, 3));
            Assert.False(tm.IsInTutorial);
        }
    }
}
