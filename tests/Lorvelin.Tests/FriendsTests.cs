/*
 * Tests friend requests, gifts and removal through FriendManager, with two players on one title
 * server. The constructor resets the engine and the server, whose file is named after the process
 * id. It also subscribes to FriendManager's finish events, which store the last error code, the
 * gift count received and the request ids. Login switches the acting player: whoever logged in
 * last is the one FriendManager acts for. Every wait steps the headless engine through Until,
 * which fails the test after 300 steps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Lorvelin.Net;
using Lorvelin.Net.Channel;
using PlayFab.Internal;
using UnityEngine;
using Xunit;

namespace Lorvelin.Tests
{
    // Friend requests, gifts and removal through FriendManager over engine frames: two players on one title server.
    public class FriendsTests
    {
        readonly FriendManager fm;
        /// <summary>
        /// Written by every finish handler, so it holds the code of the most recent friend
        /// operation.
        /// </summary>
        ErrorCode last;
        int received;
        List<string> requests;

        public FriendsTests()
        {
            TestEngine.Reset();
            TitleServer.Reset(Path.Combine(Path.GetTempPath(), "friends-test-" + Environment.ProcessId + ".json"));
            NetAPI.Initialize();
            fm = FriendManager.instance;
            fm.onFinishAddFriend += (e, id) => last = e;
            fm.onFinishAgree += (e, id) => last = e;
            fm.onFinishDeleteFriend += (e, id) => last = e;
            fm.onFinishSendGift += (e, s, r, id) => last = e;
            fm.onFinishGetGift += (e, s, r, id) => { last = e; received = r; };
            fm.onFinishGetRequest += ids => requests = ids;
        }

        /// <summary>
        /// Steps frames until done holds, at most 300 of them. The test fails if the condition is
        /// still false after that.
        /// </summary>
        static void Until(Func<bool> done) { for (int i = 0; i < 300 && !done(); i++) Headless.Step(); Assert.True(done()); }

        static R Send<A, P, R>(P param) where A : INetGameAPI<P, R, NetError> where P : NetParameter where R : NetResult
        {
            var async = NetworkManager.instance.SendMessage<A, P, R>(param);
            Until(() => async.finished);
            return async.result;
        }

        static string Login(string device, string name)
        {
            // createAccount is true, so the first call for a device makes the player. Later calls
            // with the same device log back into that player.
            var id = Send<ILoginWithDeviceIdAPI, LoginWithDeviceIdParameter, LoginResult>(new LoginWithDeviceIdParameter { deviceId = device, deviceModel = "test", os = "test", createAccount = true }).id;
            Send<IUploadTitleDisplayName, UploadTitleDisplayNameParameter, UploadTitleDisplayNameResult>(new UploadTitleDisplayNameParameter { displayName = name });
            return id;
        }

        // Runs one of FriendManager's coroutines to its end; answers the code its event gave.
        ErrorCode Do(IEnumerator co)
        {
            bool done = false;
            // Set to a code no event gives, so an operation that never raises its event is
            // returned as -1.
            last = (ErrorCode)(-1);
            // Wraps the coroutine, so done is set only once co itself has finished, not when it
            // first yields.
            IEnumerator Wait() { yield return fm.StartCoroutine(co); done = true; }
            fm.StartCoroutine(Wait());
            Until(() => done);
            return last;
        }

        List<string> Friends()
        {
            List<Friend> list = null;
            // The player list arrives through the callback, so this waits until it has been set.
            fm.GetFriends(l => list = l, null);
            Until(() => list != null);
            return list.Select(f => f.name).ToList();
        }

        // The friends screen's three panels as the screen opens them (Init), driven by clicks.
        static GameObject Open<T>() where T : MonoBehaviour
        {
            var panel = new GameObject(typeof(T).Name).AddComponent<T>();
            // Calls the panel's Init by reflection, as the screen does when it opens. Three frames
            // then let the panel load its rows.
            typeof(T).GetMethod("Init").Invoke(panel, null);
            Headless.Run(3);
            return panel.gameObject;
        }

        /// <summary>
        /// Path to a button in the panel's first friend cell.
        /// </summary>
        static string Cell(GameObject panel, string part) { return panel.name + "/_rtfContent/UIControlFriendCell(Clone)/" + part; }

        [Fact]
        public void ThroughThePanelsPlayersBefriendSendAndTakeAGiftAndPart()
        {
            // Ada logs in second, so the search and the friend request are hers.
            string b = Login("dev-b", "Bryn"), a = Login("dev-a", "Ada");
            var search = Open<UIPanelFriendSearch>();
            Headless.Type("UIPanelFriendSearch/_ipfSearchName", "Bryn");
            Headless.Click("UIPanelFriendSearch/_btnSearch");
            Headless.Run(3);
            Assert.Contains("_txtName [Text \"Bryn\"]", Headless.Show(search.name));
            Headless.Click(Cell(search, "_btnAdd"));
            Headless.Run(3);
            Assert.Equal(ErrorCode.None, last);

            // Logging in as Bryn again makes him the player who answers the request.
            Login("dev-b", "Bryn");
            var requests = Open<UIPanelFriendMessage>();
            Assert.Contains("_txtName [Text \"Ada\"]", Headless.Show(requests.name));
            Headless.Click(Cell(requests, "_btnAgree"));
            Headless.Run(3);
            // The agreed request disappears from the messages panel.
            Assert.DoesNotContain("UIControlFriendCell", Headless.Show(requests.name));
            Assert.Equal(new[] { "Ada" }, Friends());
            Do(fm.RunGetRequestMail());
            // After agreeing, Bryn has no pending request left.
            Assert.Empty(this.requests);

            Login("dev-a", "Ada");
            var list = Open<UIPanelFriendList>();
            Assert.Contains("_txtName [Text \"Bryn\"]", Headless.Show(list.name));
            Headless.Click(Cell(list, "_btnSendGift"));
            Headless.Run(3);
            Assert.Contains("_txtSendCount [Text \"1\"]", Headless.Show(list.name));
            // After one gift the send button stays disabled, so a second gift cannot be sent from
            // the cell.
            Assert.Contains("_btnSendGift [Button disabled]", Headless.Show(list.name));
            UnityEngine.Object.Destroy(list);

            Login("dev-b", "Bryn");
            list = Open<UIPanelFriendList>();
            // Bryn collects every waiting gift with the panel's button, not through a cell.
            Headless.Click(list.name + "/_btnGetAll");
            Headless.Run(3);
            Assert.Contains("_txtReceiveCount [Text \"1\"]", Headless.Show(list.name));
            Headless.Click(list.name + "/_btnDelete");
            // The first click puts the list into delete mode, and the cell's own delete button
            // then removes the friend.
            Headless.Click(Cell(list, "_btnDelete"));
            Headless.Run(3);
            Assert.DoesNotContain("UIControlFriendCell", Headless.Show(list.name));
            Assert.Empty(Friends());
            Login("dev-a", "Ada");
            // Removal holds on both sides, so Ada's list is empty too.
            Assert.Empty(Friends());
        }

        [Fact]
        public void AFullFriendListRefusesARequestAndKeepsIt()
        {
            string b = Login("dev-b", "Bryn"), a = Login("dev-a", "Ada");
            Do(fm.RunAddFriend(b));
            // The seed's FriendMax is 50.
            TitleServer.Run(() => { var list = TitleServer.Group("FriendList_" + b); for (int i = 0; i < 50; i++) list["p" + i] = "0"; return 0; });
            Login("dev-b", "Bryn");
            Assert.Equal(ErrorCode.FriendListIsFull, Do(fm.RunAgreeRequest(a)));
            Do(fm.RunGetRequestMail());
            // A refused agree leaves Ada's request waiting in Bryn's mail.
            Assert.Equal(new[] { a }, requests);
        }

        // Ada asks Bryn, who agrees and stays logged in; answers their ids.
        (string, string) Befriend()
        {
            string b = Login("dev-b", "Bryn"), a = Login("dev-a", "Ada");
            Do(fm.RunAddFriend(b));
            Login("dev-b", "Bryn");
            Do(fm.RunAgreeRequest(a));
            return (a, b);
        }

        [Fact]
        public void AGiftGoesOnceADayAndIsTakenOnce()
        {
            var (a, b) = Befriend();
            Assert.Equal(ErrorCode.None, Do(fm.RunSendGift(a)));
            // The second gift to the same friend on the same day is refused.
            Assert.Equal(ErrorCode.SentRequestFriendAmountExceed, Do(fm.RunSendGift(a)));
            Login("dev-a", "Ada");
            Assert.Equal(ErrorCode.None, Do(fm.RunGetGift(b)));
            Assert.Equal(1, received);
            // A gift already taken cannot be taken again; the second try answers InvalidParams.
            // The first try received 1.
            Assert.Equal(ErrorCode.InvalidParams, Do(fm.RunGetGift(b)));
        }

        [Fact]
        public void ACollectedGiftsEnergyShowsAndIsKeptAfterARestart()
        {
            // Item1 is Ada's id, so Bryn, still logged in, sends her the gift.
            Do(fm.RunSendGift(Befriend().Item1));
            // Ada starts the game on her device, takes the gift on the friends screen, and starts it again.
            Environment.SetEnvironmentVariable("LORVELIN_DEVICE_ID", "dev-a");
            Headless.LoadScene("LoginScene"); Headless.Run(10);
            Headless.Click("UIManager/UISceneMainMenu/_btnFriend"); Headless.Run(3);
            Headless.Click("UIContextManager/UISceneFriend(Clone)/uiPanelFriends/_rtfContent/UIControlFriendCell(Clone)/_btnGetGift"); Headless.Run(3);
            Assert.Contains("_txtEnergy [Text \"6\"]", Headless.Show("UIManager/UIControlPlayerInfo"));
            TestEngine.Restart();
            // After the restart, the local energy and the server's "AP" value both read 6, so the
            // collected energy was saved on the server.
            Assert.Equal((6, 6), (UserProfile.current.gameInfo.energy, TitleServer.Run(() => TitleServer.Me.VC["AP"])));
        }

        [Fact]
        public void ARequestToOneselfIsRefused()
        {
            string a = Login("dev-a", "Ada");
            // A request to oneself fails and leaves no request behind.
            Assert.Equal(ErrorCode.SentRequsetFriendToOwn, Do(fm.RunAddFriend(a)));
            Do(fm.RunGetRequestMail());
            Assert.Empty(requests);
        }
    }
}
