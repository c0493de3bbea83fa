/*
 * Tests the shared game frame: profile save and load, item and inventory updates, message boxes,
 * the event dispatcher and localization. Most tests build a fresh current profile through
 * NewCurrentProfile, each under its own account id. The event tests hook listeners onto the
 * process-wide EventDispatcher.Instance. Events are delivered only on OnTick, so tests tick before
 * checking what arrived. Listeners are removed again so they do not receive later tests' events.
 */
using System.Collections.Generic;
using MemoryDispatcher;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Lorvelin.Tests
{
    public class FrameTests
    {
        private static UserProfile NewCurrentProfile(string id)
        {
            // Resets the engine, then makes a default profile the current one. The given id is the
            // key that Save and Load use.
            TestEngine.Reset();
            UserProfileManager.instance.Initialize("FrameTests");
            UserProfile.current = UserProfileManager.instance.CreateDefaultProfile();
            UserProfile.current.account.id = id;
            return UserProfile.current;
        }

        [Fact]
        public void ProfileSavedIsLoadedBackByItsId()
        {
            UserProfile profile = NewCurrentProfile("player-1");
            profile.userInfo.nickname = "Ann";
            profile.gameInfo.gold = 1234;
            profile.gameInfo.lastEnergyRechargeTime = 99L;
            profile.gameInfo.pveProgressInfos[1001] = new PVEProgressInfo { chapter = 1, level = 1, missionId = 1001, star = 3, locked = false };
            profile.gameInfo.lorvelinInfos["Lorvelin_1"] = new LorvelinInfo("Lorvelin_1", 2);
            profile.gameInfo.powerInfos["Power_1"] = new PowerInfo("Power_1", 3);
            profile.gameInfo.powerEquipedInfos.powers[0] = 7;
            // Saves the current profile; it is later found by its account id, here "player-1".
            UserProfileManager.instance.Save();

            UserProfile loaded = UserProfileManager.instance.Load("player-1");

            // Load builds a new object, so the equal values below were read back from storage, not
            // shared by reference.
            Assert.NotSame(profile, loaded);
            Assert.Equal("Ann", loaded.userInfo.nickname);
            Assert.Equal(1234, loaded.gameInfo.gold);
            Assert.Equal(99L, loaded.gameInfo.lastEnergyRechargeTime);
            Assert.Equal(3, loaded.gameInfo.pveProgressInfos[1001].star);
            Assert.Equal(2, loaded.gameInfo.lorvelinInfos["Lorvelin_1"].level);
            Assert.Equal(3, loaded.gameInfo.powerInfos["Power_1"].level);
            Assert.Equal(7, loaded.gameInfo.powerEquipedInfos.powers[0]);
            // An id that was never saved loads as null rather than as a default profile.
            Assert.Null(UserProfileManager.instance.Load("nobody"));
        }

        [Fact]
        public void ServerItemsSetTotalsLocalItemsAddAndANewLorvelinIsUnlockedOnce()
        {
            GameInfo info = NewCurrentProfile("player-2").gameInfo;
            info.gold = 100;
            var unlocked = new List<object>();
            EventDispatcher.EventCallback onUnlock = e => unlocked.Add(e.eventValue);
            EventDispatcher.Instance.RegistEventListener("LorvelinUnlocked", onUnlock);
            try
            {
                var lorvelin = new ItemInfo { id = "Lorvelin_9", type = ItemType.Lorvelin, count = 1 };
                // UpdateItems applies server totals, so gold is set to 500 and the earlier 100 is
                // replaced.
                UserProfileManager.instance.UpdateItems(new List<ItemInfo> { new ItemInfo { id = "SC", type = ItemType.Gold, count = 500 }, lorvelin });
                // ModifyItems adds, so 500 + 20 gives 520. The same Lorvelin comes again here, yet
                // it is unlocked only once, at level 1.
                UserProfileManager.instance.ModifyItems(new List<ItemInfo> { new ItemInfo { id = "SC", type = ItemType.Gold, count = 20 }, lorvelin });
                // The unlock event is queued, so a tick is needed before the listener sees it.
                EventDispatcher.Instance.OnTick();
            }
            finally
            {
                // Removed in finally so a failing step does not leave this listener on the shared
                // dispatcher.
                EventDispatcher.Instance.RemoveEventListener("LorvelinUnlocked", onUnlock);
            }

            Assert.Equal(520, info.gold);
            Assert.Equal(1, info.lorvelinInfos["Lorvelin_9"].level);
            Assert.True(info.hasNewLorvelin);
            Assert.Equal(new object[] { "Lorvelin_9" }, unlocked);
        }

        [Fact]
        public void InventoryEntryWithNoCountLeft_IsRemoved()
        {
            GameInfo info = NewCurrentProfile("player-3").gameInfo;
            UserProfileManager.instance.UpdateInventory(new List<InventoryItem> { new InventoryItem { uid = "u1", id = "Card_1", count = 2 } });
            // An inventory entry is keyed by uid, not by item id.
            Assert.Equal(2, info.inventoryItems["u1"].count);

            UserProfileManager.instance.UpdateInventory(new List<InventoryItem> { new InventoryItem { uid = "u1", id = "Card_1", count = 0 } });
            // An update with count 0 removes the entry instead of keeping it at zero.
            Assert.False(info.inventoryItems.ContainsKey("u1"));
        }

        [Fact]
        public void MessageBoxButtonClickAnswersTheWaitingResultAndClosesTheBox()
        {
            TestEngine.Reset();
            var result = new AsyncDialogResult();
            MessageBox box = MessageBox.Show("Title", "Leave?", MBButtonStyle.Ok_Cancel, "OK", "Cancel");
            box.onResult = (b, button) => result.clicked = button;
            // MoveNext answers true while the box is still waiting for a button.
            Assert.True(result.MoveNext());

            Assert.Equal("Cancel", box.transform.Find("Option2").GetComponentInChildren<Text>().text);
            // With Ok_Cancel, Option2 carries the second label, "Cancel".
            Assert.True(Headless.Click("MessageBox/Option2"));

            // After the click the result stops waiting, and the box's onResult has reported which
            // button was pressed.
            Assert.False(result.MoveNext());
            Assert.Equal(MBButton.Option2, result.clicked);
        }

        [Fact]
        public void EventReachesItsListenerOnTheNextTickAndNotAfterRemoval()
        {
            var received = new List<object>();
            EventDispatcher.EventCallback listener = e => received.Add(e.eventValue);
            EventDispatcher.Instance.RegistEventListener("FrameTestEvent", listener);

            EventDispatcher.Instance.DispatchEvent("FrameTestEvent", 1);
            // DispatchEvent only queues, so nothing arrives before OnTick.
            Assert.Empty(received);
            EventDispatcher.Instance.OnTick();
            Assert.Equal(new object[] { 1 }, received);
            EventDispatcher.Instance.OnTick();
            // A second tick does not deliver the same event again.
            Assert.Single(received);

            EventDispatcher.Instance.DispatchEvent("FrameTestEvent", 2);
            EventDispatcher.Instance.RemoveEventListener("FrameTestEvent", listener);
            // Event 2 was still queued when the listener was removed, so it never reaches that
            // listener.
            EventDispatcher.Instance.OnTick();
            Assert.Single(received);
        }

        [Fact]
        public void LocalizationGivesTheTableTextAndTheKeyWhenNotInTheTable()
        {
            TestEngine.Reset();
            Assert.Equal("Retry", LocalizationManager.Get("LOC_RETRY"));
            // A key missing from the table comes back as itself, while a null key gives null.
            Assert.Equal("LOC_NOT_IN_TABLE", LocalizationManager.Get("LOC_NOT_IN_TABLE"));
            Assert.Null(LocalizationManager.Get(null));
        }
    }
}
