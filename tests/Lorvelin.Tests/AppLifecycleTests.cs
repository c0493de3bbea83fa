/*
 * Checks how the game reacts when the engine pauses, resumes and quits the app. The constructor
 * gives each test a new player named "life". Each test then drives the headless engine and reads
 * back the shown text, the scheduled notifications, the saved profile and the title server's VC
 * entry.
 */
using PlayFab.Internal;
using UnityEngine;
using Xunit;

namespace Lorvelin.Tests
{
    // The app leaving and coming back, and quitting, as the engine sends them to the game.
    public class AppLifecycleTests
    {
        const string Bar = "UIManager/UIControlPlayerInfo";

        public AppLifecycleTests()
        {
            TestEngine.NewPlayer("life");
        }

        /// <summary>
        /// Returns the part of Show's output between its first two double quotes; output with no
        /// quote in it makes the index throw.
        /// </summary>
        static string Text(string path) => Headless.Show(path).Split('"')[1];

        [Fact]
        public void TheEnergyFullNotificationIsScheduledOnPauseOnlyBelowTheMaximumAndCancelledOnResume()
        {
            Headless.Pause(true);
            Assert.False(LocalNotification.scheduled.ContainsKey(1001));
            MonoSingleton<EnergyManager>.instance.UseEnergy(2);
            Headless.Pause(true);
            // With a recharge rate of 300, two missing points give 600, so the delay must lie
            // between 585 and 600.
            int twoPoints = 2 * GameConfig.GetValue<int>("EnergyRechargeRate");
            Assert.InRange(LocalNotification.scheduled[1001].delay, twoPoints - 15, twoPoints);
            Headless.Pause(false);
            Assert.False(LocalNotification.scheduled.ContainsKey(1001));
        }

        [Fact]
        public void EnergyFromAFinishedVideoIsKeptAfterQuitAndRestart()
        {
            Headless.Click(Bar + "/_btnAddEnergy"); Headless.Run(1);
            Headless.Click("UIManager/DialogContainer/UIDialogBuyEnergy/_btnVideo"); Headless.Run(5);
            Assert.Equal("6", Text(Bar + "/_txtEnergy"));
            Headless.Quit();
            // The profile is read back by account id before any restart, so Quit alone must have
            // saved it.
            Assert.Equal(6, UserProfileManager.instance.Load(UserProfile.current.account.id).gameInfo.energy);
            TestEngine.Restart();
            Assert.Equal("6", Text(Bar + "/_txtEnergy"));
            Assert.Equal(6, TitleServer.Run(() => TitleServer.Me.VC["AP"]));
        }
    }
}
