/*
 * Manages the player's friend list, friend requests and friend gifts for a Unity game. It talks to
 * the PlayFab client API directly and to the game's own server through
 * NetworkManager.instance.SendMessage. Two calling styles sit side by side. AddFriend,
 * DeleteFriend and GetFriends start their own coroutines and answer through the success and error
 * callbacks passed in. The public Run* methods return IEnumerator, so the caller must drive them
 * with StartCoroutine, and most report only through this class's events. Each network wait is a
 * coroutine step, and GetFriendList is the one place that merges several sources into one shared
 * list before reporting.
 */
using Lorvelin;
using Lorvelin.Net;
using Lorvelin.WelviNor;
using Lorvelin.Net.Channel;
using Facebook.Unity;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Text;
using System.Linq;
using LitJson;

/// <summary>
/// Reached through the MonoSingleton instance. Every coroutine here runs on this component, so in
/// Unity it stops if the GameObject is destroyed or deactivated, and then the pending callbacks and
/// events are never raised.
/// </summary>
public class FriendManager : MonoSingleton<FriendManager>
{
    //===================Events
    public event Callback<List<string>> onFinishDeleteFriends;
    /// <summary>
    /// Raised by the single-ID RunDeleteFriend with ErrorCode.None on success or the server's code
    /// on failure, together with the ID that was sent.
    /// </summary>
    public event Callback<ErrorCode, string> onFinishDeleteFriend;
    /// <summary>
    /// Arguments are the result code, the sender's gift count, the receiver's gift count and the
    /// target ID. On failure both counts are reported as 0.
    /// </summary>
    public event Callback<ErrorCode, int, int, string> onFinishSendGift;
    /// <summary>
    /// Same argument layout as onFinishSendGift, but raised by RunGetGift. Counts stay 0 when the
    /// call fails or when the server leaves that info block null.
    /// </summary>
    public event Callback<ErrorCode, int, int, string> onFinishGetGift;
    public event Callback onFinishSendAllGift;
    public event Callback onFinishGetAllGift;
    /// <summary>
    /// Receives the server's player list unchanged from RunRefreshRecommendFriend. It is not raised
    /// when the request fails.
    /// </summary>
    public event Callback<List<SimplifiedPlayerInfo>> onFinishRecommendFriends;
    /// <summary>
    /// The bool is true with the found account, or false with null when the lookup fails for any
    /// reason.
    /// </summary>
    public event Callback<bool, AccountInfo> onFinishSearch;
    /// <summary>
    /// Raised in both outcomes of RunAddFriend, so listeners must check the code against
    /// ErrorCode.None.
    /// </summary>
    public event Callback<ErrorCode, string> onFinishAddFriend;
    public event Callback<ErrorCode, string> onFinishAgree;
    public event Callback<ErrorCode, string> onFinishRefuse;
    /// <summary>
    /// Carries the requester IDs pulled from request mails by RunGetRequestMail. The list can be
    /// empty, and the event is skipped when the mail request itself fails.
    /// </summary>
    public event Callback<List<string>> onFinishGetRequest;
    /// <summary>
    /// Carries one sender ID per gift mail, in enumeration order. A sender with several mails
    /// appears several times.
    /// </summary>
    public event Callback<List<string>> onFinishGetGiftMailList;
    /// <summary>
    /// Arguments are the last timestamp seen, the send count, the receive count, and the IDs from
    /// send records whose count is above zero.
    /// </summary>
    public event Callback<long, int, int, List<string>> onFinishGetgiftRecord;

    public List<Friend> friends
    {
        get;
        set;
    }

    /// <summary>
    /// Sends a PlayFab friend link request. sucessHandle receives PlayFab's Created flag rather
    /// than a plain success signal.
    /// </summary>
    public void AddFriend(string playfabID, Callback<bool> sucessHandle, Callback<Error> errorHandle)
    {
        StartCoroutine(RunAddFriendProcess(playfabID, sucessHandle, errorHandle));
    }

    /// <summary>
    /// Removes a PlayFab friend link. Unlike the game-server RunDeleteFriend overloads, this raises
    /// no event and reports only through the two callbacks.
    /// </summary>
    public void DeleteFriend(string playfabID, Callback sucessHandle, Callback<Error> errorHandle)
    {
        StartCoroutine(RunDeleteFriendProcess(playfabID, sucessHandle, errorHandle));
    }

    private IEnumerator RunAddFriendProcess(string playfabID, Callback<bool> sucessHandle, Callback<Error> errorHandle)
    {
        Debugger.Log("[Message] Add friend ");
        var request = new AddFriendRequest()
        {
            FriendPlayFabId = playfabID
        };

        // Both locals start null. The PlayFab callbacks assign exactly one of them, and that is
        // what ends the polling loop below.
        PlayFab.ClientModels.AddFriendResult result = null;
        PlayFab.PlayFabError error = null;
        PlayFabClientAPI.AddFriend(request, r => result = r, e => error = e);
        // Polls once per frame until PlayFab invokes a callback. If neither callback ever fires,
        // the coroutine waits for as long as the component lives.
        while (result == null && error == null)
        {
            yield return null;
        }

        // The error branch ends the coroutine, so sucessHandle and errorHandle are never both
        // called for one request.
        if (error != null)
        {
            if (errorHandle != null)
            {
                // Only PlayFab's message text is kept. The PlayFab error code is not passed on in
                // the Error object.
                errorHandle(new Error(error.ErrorMessage));
            }
            yield break;
        }

        if (sucessHandle != null)
        {
            // Created comes from PlayFab's AddFriendResult. The caller gets that flag rather than
            // a plain true.
            sucessHandle(result.Created);
        }
    }

    private IEnumerator RunDeleteFriendProcess(string playfabID, Callback sucessHandle, Callback<Error> errorHandle)
    {
        Debugger.Log("[Message] delete friend ");
        var request = new RemoveFriendRequest()
        {
            FriendPlayFabId = playfabID
        };

        // Same polling pattern as RunAddFriendProcess: the first callback to fire sets its local
        // and releases the loop.
        PlayFab.ClientModels.RemoveFriendResult result = null;
        PlayFab.PlayFabError error = null;
        PlayFabClientAPI.RemoveFriend(request, r => result = r, e => error = e);
        while (result == null && error == null)
        {
            yield return null;
        }

        if (error != null)
        {
            if (errorHandle != null)
            {
                errorHandle(new Error(error.ErrorMessage));
            }
            yield break;
        }

        if (sucessHandle != null)
        {
            // The success callback carries no data, because RemoveFriendResult is not inspected.
            sucessHandle();
        }
    }

    /// <summary>
    /// The public entry point for the merged friend list. Each call starts an independent
    /// GetFriendList coroutine with its own local flags and list.
    /// </summary>
    public void GetFriends(Callback<List<Friend>> successHandle, Callback<NetError> errorHandle)
    {
        StartCoroutine(GetFriendList(successHandle, errorHandle));
    }

    /// <summary>
    /// Merges friends from up to three sources: WelviNor, Facebook via PlayFab, and the game server
    /// list. Each source sets its own done flag, and a source the player is not logged into counts
    /// as done at once. The success handler runs only after all three flags are true. If a source
    /// reports an error, its flag is never set, so the loop at the end keeps waiting and
    /// successHandle is never called. The error handler may therefore fire up to three times with
    /// no final result.
    /// </summary>
    private IEnumerator GetFriendList(Callback<List<Friend>> successHandle, Callback<NetError> errorHandle)
    {
        // The one list shared by all three source callbacks. Entries are keyed by internalId, and
        // later sources only add IDs that are not already present.
        List<Friend> result = new List<Friend>();
        bool fbResult = false;
        bool playfabResult = false;
        bool welvinorResult = false;

        // When WelviNor is not logged in, its flag is set at once in the else branch so the final
        // wait does not depend on it.
        if (WelviNorSDK.instance.isLogedIn)
        {
            WelviNorSDK.instance.GetFriends((results) =>
            {
                foreach (var item in results)
                {
                    Debugger.Log(string.Format("<color=green>[Message]WelviNor Friend:{0}</color>", item.internalId));
                    // Linear search by internalId. Merging n incoming friends into m existing ones
                    // costs about n times m comparisons.
                    if (result.Find(s => s.internalId == item.internalId) == null)
                    {
                        result.Add(item);
                    }

                    // The source bit is OR-ed in, so flags already on the item are kept. For
                    // example, an item already holding FaceBook ends up with FaceBook and
                    // WelviNor.
                    item.EfriendSouce = item.EfriendSouce | EFriendSource.WelviNor;
                }

                // An empty source skips the portrait lookup and marks itself done immediately.
                // Otherwise the done flag waits for the GetSimplifiedPlayerInfo callback.
                if (results.Count > 0)
                {
                    List<string> userIds = new List<string>();
                    userIds = results.Select(s => s.internalId).ToList();
                    UserPortraitManager.instance.GetSimplifiedPlayerInfo((infos) =>
                    {
                        // The flag is set before the loop copies details. The waiting coroutine
                        // only resumes on a later frame, after this synchronous callback has
                        // finished, so it still sees complete entries.
                        welvinorResult = true;
                        foreach (var item in infos)
                        {
                            // Matching uses each returned info's id against internalId. Infos with
                            // no matching entry are ignored, and entries with no info keep
                            // whatever name and icon their source gave them.
                            int index = result.FindIndex(s => s.internalId == item.id);
                            if (index != -1)
                            {
                                result[index].duelPoint = item.duelPoint;
                                result[index].icon = item.iconId;
                                result[index].name = item.nickName;
                            }
                        }
                    }, userIds.ToArray(), null);
                }
                else
                {
                    welvinorResult = true;
                }
            }, (e) =>
            {
                if (errorHandle != null)
                {
                    errorHandle(e);
                }
                Debugger.Log(string.Format("<color=green>[Message]Error:{0}</color>", e.message));
            });
        }
        else
        {
            welvinorResult = true;
        }

        // Facebook friends come through PlayFab's own friend list, filtered to entries linked to
        // Facebook. This branch is taken only when the Facebook SDK reports a login.
        if (FB.IsLoggedIn)
        {
            // Started as a separate coroutine and not yielded on, so all three sources run at the
            // same time and finish in any order.
            StartCoroutine(RunGetFaceBookFriendListProcess((results) =>
            {
                foreach (var item in results)
                {
                    if (result.Find(s => s.internalId == item.internalId) == null)
                    {
                        result.Add(item);
                    }
                    Debug.Log(string.Format("<color=green>FB Friend:{0}</color>", item.internalId));
                    item.EfriendSouce = item.EfriendSouce | EFriendSource.FaceBook;
                }

                if (results.Count > 0)
                {
                    List<string> userIds = new List<string>();
                    userIds = results.Select(s => s.internalId).ToList();
                    UserPortraitManager.instance.GetSimplifiedPlayerInfo((infos) =>
                    {
                        fbResult = true;
                        foreach (var item in infos)
                        {
                            int index = result.FindIndex(s => s.internalId == item.id);
                            if (index != -1)
                            {
                                result[index].duelPoint = item.duelPoint;
                                result[index].icon = item.iconId;
                                result[index].name = item.nickName;
                            }
                        }
                    }, userIds.ToArray(), null);
                }
                else
                {
                    fbResult = true;
                }
            }, (e) =>
            {
                if (errorHandle != null)
                {
                    errorHandle(e);
                }
                Debug.Log(string.Format("<color=green>Error:{0}</color>", e.message));
            }));
        }
        else
        {
            fbResult = true;
        }

        // The game-server list is always queried, whatever the login state, and this source has no
        // skip branch like the other two.
        StartCoroutine(RunGetPlayfabFriendList((results) =>
        {
            foreach (var item in results)
            {
                if (result.Find(s => s.internalId == item.internalId) == null)
                {
                    result.Add(item);
                }
                Debug.Log(string.Format("<color=green>Playfab Friend:{0}</color>", item.internalId));
                item.EfriendSouce = item.EfriendSouce | EFriendSource.PlayFab;
            }

            if (results.Count > 0)
            {
                List<string> userIds = new List<string>();
                userIds = results.Select(s => s.internalId).ToList();
                UserPortraitManager.instance.GetSimplifiedPlayerInfo((infos) =>
                {
                    playfabResult = true;
                    foreach (var item in infos)
                    {
                        int index = result.FindIndex(s => s.internalId == item.id);
                        if (index != -1)
                        {
                            result[index].duelPoint = item.duelPoint;
                            result[index].icon = item.iconId;
                            result[index].name = item.nickName;
                        }
                    }
                }, userIds.ToArray(), null);
            }
            else
            {
                playfabResult = true;
            }
        }, (e) =>
        {
            if (errorHandle != null)
            {
                errorHandle(e);
            }
            Debug.Log(string.Format("<color=green>Error:{0}</color>", e.message));
        }));

        // The join point: the coroutine resumes each frame until all three flags are true. The
        // order in which the sources finish does not affect the final set of IDs, only which
        // source's Friend object represents a duplicated ID.
        while (!(fbResult && playfabResult && welvinorResult))
        {
            yield return null;
        }

        if (successHandle != null)
        {
            successHandle(result);
        }
    }

    /// <summary>
    /// Reads the PlayFab friend list and keeps only entries that carry FacebookInfo. For those, the
    /// Facebook full name becomes the name and the Facebook ID becomes userid, while internalId
    /// stays the PlayFab ID.
    /// </summary>
    private IEnumerator RunGetFaceBookFriendListProcess(Callback<List<Friend>> successHandle, Callback<NetError> errorHandle)
    {
        Debugger.Log("[Message] Get friend list begin");
        var request = new GetFriendsListRequest();
        GetFriendsListResult result = null;
        PlayFab.PlayFabError error = null;
        PlayFabClientAPI.GetFriendsList(request, r =>
        {
            result = r;
            Debugger.Log(string.Format("[Message] GetFriendList result. friend count: {0}", r.Friends == null ? "Null" : r.Friends.Count.ToString()));
        }, e =>
        {
            error = e;
            Debugger.Log(string.Format("[Error] GetFriendList failed with error {0}", e.ErrorMessage));
        });

        while (result == null && error == null)
        {
            yield return null;
        }

        if (error != null)
        {
            Debugger.Log(string.Format("[Error] Get friend list failed with error {0}", error.ErrorMessage));
            if (errorHandle != null)
            {
                // Every PlayFab failure is turned into a NetError with ErrorCode.Unknown, so
                // callers cannot tell PlayFab error kinds apart.
                errorHandle(new NetError("Unknown", error.ErrorMessage, "Error", 200, ErrorCode.Unknown));
            }
            yield break;
        }

        Debugger.Log("[Message] Get friend list end");
        var friends = new List<Friend>();
        // A null or empty Friends collection yields an empty list, and the success handler is
        // still called with it.
        if (result.Friends != null && result.Friends.Count > 0)
        {
            for (var i = 0; i < result.Friends.Count; i++)
            {
                var info = result.Friends[i];
                if (info.FacebookInfo == null)
                {
                    // Friends not linked to Facebook are dropped here. Out of 5 PlayFab friends
                    // where 2 have FacebookInfo, the handler receives 2.
                    continue;
                }
                var friend = new Friend();
                friend.internalId = info.FriendPlayFabId;
                friend.name = info.FacebookInfo.FullName;
                friend.userid = info.FacebookInfo.FacebookId;
                friends.Add(friend);
            }
        }
        if (successHandle != null)
        {
            successHandle(friends);
        }
    }

    /// <summary>
    /// Makes the same PlayFab GetFriendsList request as the Facebook variant but keeps every entry.
    /// The PlayFab Username becomes the name and the PlayFab ID fills both internalId and userid.
    /// Logs go to both Debugger and Unity's Debug.
    /// </summary>
    private IEnumerator RunGetPlayfabFriendListProcess(Callback<List<Friend>> successHandle, Callback<NetError> errorHandle)
    {
        Debugger.Log("[Message] Get friend list begin");
        var request = new GetFriendsListRequest();
        GetFriendsListResult result = null;
        PlayFab.PlayFabError error = null;
        PlayFabClientAPI.GetFriendsList(request, r =>
        {
            result = r;
            Debugger.Log(string.Format("[Message] GetFriendList result. friend count: {0}", r.Friends == null ? "Null" : r.Friends.Count.ToString()));
            Debug.Log(string.Format("[Message] GetFriendList result. friend count: {0}", r.Friends == null ? "Null" : r.Friends.Count.ToString()));
        }, e =>
        {
            error = e;
            Debugger.Log(string.Format("[Error] GetFriendList failed with error {0}", e.ErrorMessage));
            Debug.Log(string.Format("[Error] GetFriendList failed with error {0}", e.ErrorMessage));
        });

        while (result == null && error == null)
        {
            yield return null;
        }

        if (error != null)
        {
            Debugger.Log(string.Format("[Error] Get friend list failed with error {0}", error.ErrorMessage));
            Debug.Log(string.Format("[Error] Get friend list failed with error {0}", error.ErrorMessage));
            if (errorHandle != null)
            {
                errorHandle(new NetError("Unknown", error.ErrorMessage, "Error", 200, ErrorCode.Unknown));
            }
            yield break;
        }

        Debugger.Log("[Message] Get friend list end");
        Debug.Log("[Message] Get friend list end");
        var friends = new List<Friend>();
        if (result.Friends != null && result.Friends.Count > 0)
        {
            for (var i = 0; i < result.Friends.Count; i++)
            {
                var info = result.Friends[i];
                // No FacebookInfo filter here, so entries without a Facebook link are included
                // too.
                var friend = new Friend();
                friend.internalId = info.FriendPlayFabId;
                friend.name = info.Username;
                friend.userid = info.FriendPlayFabId;
                friends.Add(friend);
            }
        }
        if (successHandle != null)
        {
            successHandle(friends);
        }
    }

    /// <summary>
    /// Despite its name, this asks the game server through IGetFriendListAPI and not PlayFab. The
    /// server returns bare ID strings, so each Friend carries only internalId until GetFriendList
    /// fills in name, icon and duelPoint from portrait data.
    /// </summary>
    private IEnumerator RunGetPlayfabFriendList(Callback<List<Friend>> successHandle, Callback<NetError> errorHandle)
    {
        var param = new GetFriendListParameter();
        // Yielding on StartCoroutine(asyncResult) below suspends this coroutine until the async
        // result has finished, after which hasError, error and result can be read.
        var asyncResult = NetworkManager.instance.SendMessage<IGetFriendListAPI, GetFriendListParameter, GetFriendListResult>(param, null, null, true, 0, false, (e) => false);
        yield return StartCoroutine(asyncResult);
        if (asyncResult.hasError)
        {
            Debug.Log(asyncResult.error.code);
            Debug.Log(string.Format("<color=red>Get Playfab FriendList failed with error: {0}</color>", asyncResult.error.message));
            if (errorHandle != null)
            {
                // The server's own error code is logged but replaced by ErrorCode.Unknown in the
                // NetError handed to the caller.
                errorHandle(new NetError("Unknown", asyncResult.error.message, "Error", 200, ErrorCode.Unknown));
            }
            yield break;
        }
        Debug.Log(string.Format("<color=green>Get Playfab FriendList success Friend Count: {0}</color>", asyncResult.result.friends.Count));
        List<Friend> friends = new List<Friend>();
        for (var i = 0; i < asyncResult.result.friends.Count; i++)
        {
            string friendId = asyncResult.result.friends[i];
            Debug.Log(string.Format("<color=green>{0}</color>", friendId));
            Friend friend = new Friend();
            friend.internalId = friendId;
            friends.Add(friend);
        }
        if (successHandle != null)
        {
            successHandle(friends);
        }
    }

    /// <summary>
    /// Fetches gift mails from the server, logs each one, and raises onFinishGetGiftMailList with
    /// the sender of every mail. On failure it only logs, and no event is raised.
    /// </summary>
    public IEnumerator RunGetFriendGiftMailList()
    {
        var param = new Lorvelin.Net.GetFriendGiftMailListParameter();
        var asyncResult = NetworkManager.instance.SendMessage<IGetFriendGiftMailListAPI, GetFriendGiftMailListParameter, Lorvelin.Net.GetFriendGiftMailListResult>(param, null, null, true, 0, false, (e) => false);
        yield return StartCoroutine(asyncResult);

        if (asyncResult.hasError)
        {
            Debug.Log(asyncResult.error.code);
            Debug.Log(string.Format("<color=red>GetFriendGiftMailList failed with error: {0}</color>", asyncResult.error.message));
            yield break;
        }

        List<string> PlayerIDs = new List<string>();

        Debug.Log(string.Format("<color=magenta>GetFriendGiftMailList success</color>"));
        // mails is enumerated as key/value pairs, and only the value is used. The output order
        // follows the collection's enumeration.
        foreach (var item in asyncResult.result.mails)
        {
            var mail = item.Value;
            var sb = new StringBuilder();
            sb.Append("<color=green>");
            sb.Append("MailInfo:\n");
            sb.Append(string.Format("id: {0}\n", mail.uniqueKey));
            sb.Append(string.Format("type: {0}\n", mail.type));
            sb.Append(string.Format("title: {0}\n", mail.title));
            sb.Append(string.Format("time: {0}\n", mail.time));
            sb.Append(string.Format("picked: {0}\n", mail.picked));
            sb.Append(string.Format("sender: {0}\n", mail.sender));
            sb.Append(string.Format("content: {0}\n", mail.content));
            // Attachments are optional. When present they are logged as type and count pairs on
            // one line.
            if (mail.attachements != null)
            {
                sb.Append("attachments:");
                for (var i = 0; i < mail.attachements.Count; i++)
                {
                    var info = mail.attachements[i];
                    sb.Append(string.Format(" [{0} x {1}] ", info.type, info.count));
                }
                sb.Append("\n");
            }
            sb.Append("</color>\n");
            Debug.Log(sb.ToString());
            PlayerIDs.Add(mail.sender);
        }

        if (onFinishGetGiftMailList != null)
        {
            onFinishGetGiftMailList(PlayerIDs);
        }
    }

    /// <summary>
    /// Reads the gift summary and reduces it to one timestamp, two counts and a list of IDs for
    /// onFinishGetgiftRecord. On failure it only logs, and no event is raised.
    /// </summary>
    public IEnumerator RunGetFriendGiftRecord()
    {
        var param = new Lorvelin.Net.GetFriendGiftRecordParameter();
        var asyncResult = NetworkManager.instance.SendMessage<IGetFriendGiftRecordAPI, GetFriendGiftRecordParameter, Lorvelin.Net.GetFriendGiftRecordResult>(param, null, null, true, 0, false, (e) => false);
        yield return StartCoroutine(asyncResult);

        if (asyncResult.hasError)
        {
            Debug.Log(asyncResult.error.code);
            Debug.Log(string.Format("<color=red>GetFriendGiftRecord failed with error: {0}</color>", asyncResult.error.message));
            yield break;
        }

        // Defaults reported when the server omits a block: timestamp 0, counts 0 and an empty ID
        // list.
        long timeStamp = 0L;
        int sendCount = 0;
        int receiveCount = 0;
        List<string> playerIDs = new List<string>();

        Debug.Log(string.Format("<color=magenta>GetFriendGiftRecord success</color>"));

        if (asyncResult.result.sendInfo != null)
        {
            // lastTime is divided by 1000 with integer division before conversion, so any
            // remainder is dropped. For example, 123456 becomes 123.
            var date = TimeUtility.ToDateTimeUTC(asyncResult.result.sendInfo.lastTime / 1000L);
            var sb = new StringBuilder();
            sb.Append("<color=green>");
            sb.Append("SendGiftInfo:\n");
            sb.Append(string.Format("count: {0}\n", asyncResult.result.sendInfo.count));
            sb.Append(string.Format("laststamp: {0}\n", asyncResult.result.sendInfo.lastTime));
            sb.Append(string.Format("lastdate: {0}\n", date.ToString("yyyy/MM/dd HH:mm:ss")));
            sb.Append("</color>");
            Debug.Log(sb.ToString());
            sendCount = asyncResult.result.sendInfo.count;
            timeStamp = asyncResult.result.sendInfo.lastTime;
        }

        if (asyncResult.result.receiveInfo != null)
        {
            var date = TimeUtility.ToDateTimeUTC(asyncResult.result.receiveInfo.lastTime / 1000L);
            var sb = new StringBuilder();
            sb.Append("<color=green>");
            sb.Append("ReceiveGiftInfo:\n");
            sb.Append(string.Format("count: {0}\n", asyncResult.result.receiveInfo.count));
            sb.Append(string.Format("laststamp: {0}\n", asyncResult.result.receiveInfo.lastTime));
            sb.Append(string.Format("lastdate: {0}\n", date.ToString("yyyy/MM/dd HH:mm:ss")));
            sb.Append("</color>");
            Debug.Log(sb.ToString());
            receiveCount = asyncResult.result.receiveInfo.count;
            // The receive block's time overwrites the send block's. If the send block's lastTime
            // is 100 and the receive block's is 200, the value is 200 at this point.
            timeStamp = asyncResult.result.receiveInfo.lastTime;
        }

        if (asyncResult.result.sendRecords != null)
        {
            foreach (var item in asyncResult.result.sendRecords)
            {
                var date = TimeUtility.ToDateTimeUTC(item.Value.lastTime / 1000L);
                var sb = new StringBuilder();
                sb.Append("<color=green>");
                sb.Append("SendGiftRecordInfo:");
                sb.Append(string.Format("userId: {0}\n", item.Value.userId));
                sb.Append(string.Format("count: {0}\n", item.Value.count));
                sb.Append(string.Format("laststamp: {0}\n", item.Value.lastTime));
                sb.Append(string.Format("lastdate: {0}\n", date.ToString("yyyy/MM/dd HH:mm:ss")));
                sb.Append("</color>");
                Debug.Log(sb.ToString());
                if (item.Value.count > 0)
                {
                    // Only records with a positive count contribute their userId. A record with
                    // count 0 is logged but not listed.
                    playerIDs.Add(item.Value.userId);
                }
                // The timestamp is overwritten once per record, so the reported value is that of
                // the last record enumerated, or of the last block before the records when there
                // are none.
                timeStamp = item.Value.lastTime;
            }
        }

        if (onFinishGetgiftRecord != null)
        {
            onFinishGetgiftRecord.Invoke(timeStamp, sendCount, receiveCount, playerIDs);
        }
    }

    /// <summary>
    /// Logs and ends at once, returning nothing. No onFinishSendAllGift event is raised here.
    /// </summary>
    public IEnumerator RunSendGiftAll(List<string> playfabIDs)
    {
        Debug.Log("send gift all");
        yield break;
    }

    /// <summary>
    /// Sends one gift to a friend through the game server and reports the resulting send and
    /// receive counts through onFinishSendGift. Send records are only logged.
    /// </summary>
    public IEnumerator RunSendGift(string playfabID)
    {
        Debug.Log("send gift");
        var param = new SendGiftToFriendParameter();
        param.userId = playfabID;
        // The predicate returns false only for SentRequestFriendAmountExceed and true for every
        // other code. The other calls here pass a predicate that returns false for every error, so
        // this code is singled out for NetworkManager.
        var asyncResult = NetworkManager.instance.SendMessage<ISendGiftToFriendAPI, SendGiftToFriendParameter, SendGiftToFriendResult>(param, null, null, true, 0, false, (e) =>
        {
            return e.code != ErrorCode.SentRequestFriendAmountExceed;
        });
        yield return StartCoroutine(asyncResult);

        int sendCount = 0;
        int receiveCount = 0;

        if (asyncResult.hasError)
        {
            Debug.Log(asyncResult.error.code);
            if (onFinishSendGift != null)
            {
                // The error code goes out with both counts still 0, and the method stops, so
                // listeners get exactly one event per call.
                onFinishSendGift(asyncResult.error.code, sendCount, receiveCount, playfabID);
            }
            Debug.Log(string.Format("<color=red>SendGiftToFriend failed with error: {0}</color>", asyncResult.error.message));
            yield break;
        }

        Debug.Log(string.Format("<color=green>SendGiftToFriend success</color>"));


        // Each info block is optional. A null block leaves its count at 0 in the success event.
        if (asyncResult.result.sendInfo != null)
        {
            var date = TimeUtility.ToDateTimeUTC(asyncResult.result.sendInfo.lastTime / 1000L);
            var sb = new StringBuilder();
            sb.Append("<color=green>");
            sb.Append("SendGiftInfo:\n");
            sb.Append(string.Format("count: {0}\n", asyncResult.result.sendInfo.count));
            sb.Append(string.Format("laststamp: {0}\n", asyncResult.result.sendInfo.lastTime));
            sb.Append(string.Format("lastdate: {0}\n", date.ToString("yyyy/MM/dd HH:mm:ss")));
            sb.Append("</color>");
            Debug.Log(sb.ToString());
            sendCount = asyncResult.result.sendInfo.count;
        }

        if (asyncResult.result.receiveInfo != null)
        {
            var date = TimeUtility.ToDateTimeUTC(asyncResult.result.receiveInfo.lastTime / 1000L);
            var sb = new StringBuilder();
            sb.Append("<color=green>");
            sb.Append("ReceiveGiftInfo:\n");
            sb.Append(string.Format("count: {0}\n", asyncResult.result.receiveInfo.count));
            sb.Append(string.Format("laststamp: {0}\n", asyncResult.result.receiveInfo.lastTime));
            sb.Append(string.Format("lastdate: {0}\n", date.ToString("yyyy/MM/dd HH:mm:ss")));
            sb.Append("</color>");
            Debug.Log(sb.ToString());
            receiveCount = asyncResult.result.receiveInfo.count;
        }

        // Per-friend send records are logged but not passed to listeners.
        if (asyncResult.result.sendRecords != null)
        {
            foreach (var item in asyncResult.result.sendRecords)
            {
                var date = TimeUtility.ToDateTimeUTC(item.Value.lastTime / 1000L);
                var sb = new StringBuilder();
                sb.Append("<color=green>");
                sb.Append("SendGiftRecordInfo:");
                sb.Append(string.Format("userId: {0}\n", item.Value.userId));
                sb.Append(string.Format("count: {0}\n", item.Value.count));
                sb.Append(string.Format("laststamp: {0}\n", item.Value.lastTime));
                sb.Append(string.Format("lastdate: {0}\n", date.ToString("yyyy/MM/dd HH:mm:ss")));
                sb.Append("</color>");
                Debug.Log(sb.ToString());
            }
        }

        if (onFinishSendGift != null)
        {
            onFinishSendGift(ErrorCode.None, sendCount, receiveCount, playfabID);
        }
    }

    /// <summary>
    /// Logs and ends at once, returning nothing. No onFinishGetAllGift event is raised here.
    /// </summary>
    public IEnumerator RunGetGiftAll(List<string> playfabIDs)
    {
        Debug.Log("get gift all");
        yield break;
    }

    /// <summary>
    /// Claims a gift from one friend through the game server. It mirrors RunSendGift, but every
    /// error code gets the same treatment and results go to onFinishGetGift.
    /// </summary>
    public IEnumerator RunGetGift(string playfabID)
    {
        Debug.Log("get gift");
        var param = new ReceiveGiftFromFriendParameter();
        param.userId = playfabID;
        var asyncResult = NetworkManager.instance.SendMessage<IReceiveGiftFromFriendAPI, ReceiveGiftFromFriendParameter, ReceiveGiftFromFriendResult>(param, null, null, true, 0, false, (e) => false);
        yield return StartCoroutine(asyncResult);

        int sendCount = 0;
        int receiveCount = 0;
        if (asyncResult.hasError)
        {
            Debug.Log(asyncResult.error.code);
            Debug.Log(string.Format("<color=red>ReceiveGiftFromFriend failed with error: {0}</color>", asyncResult.error.message));
            if (onFinishGetGift != null)
            {
                // Raised with the server's code and zero counts. The success event below is then
                // skipped.
                onFinishGetGift(asyncResult.error.code, sendCount, receiveCount, playfabID);
            }
            yield break;
        }

        Debug.Log(string.Format("<color=green>ReceiveGiftFromFriend success</color>"));

        if (asyncResult.result.sendInfo != null)
        {
            var date = TimeUtility.ToDateTimeUTC(asyncResult.result.sendInfo.lastTime / 1000L);
            var sb = new StringBuilder();
            sb.Append("<color=green>");
            sb.Append("SendGiftInfo:\n");
            sb.Append(string.Format("count: {0}\n", asyncResult.result.sendInfo.count));
            sb.Append(string.Format("laststamp: {0}\n", asyncResult.result.sendInfo.lastTime));
            sb.Append(string.Format("lastdate: {0}\n", date.ToString("yyyy/MM/dd HH:mm:ss")));
            sb.Append("</color>");
            Debug.Log(sb.ToString());
            sendCount = asyncResult.result.sendInfo.count;
        }

        if (asyncResult.result.receiveInfo != null)
        {
            var date = TimeUtility.ToDateTimeUTC(asyncResult.result.receiveInfo.lastTime / 1000L);
            var sb = new StringBuilder();
            sb.Append("<color=green>");
            sb.Append("ReceiveGiftInfo:\n");
            sb.Append(string.Format("count: {0}\n", asyncResult.result.receiveInfo.count));
            sb.Append(string.Format("laststamp: {0}\n", asyncResult.result.receiveInfo.lastTime));
            sb.Append(string.Format("lastdate: {0}\n", date.ToString("yyyy/MM/dd HH:mm:ss")));
            sb.Append("</color>");
            Debug.Log(sb.ToString());
            receiveCount = asyncResult.result.receiveInfo.count;
        }

        if (asyncResult.result.sendRecords != null)
        {
            foreach (var item in asyncResult.result.sendRecords)
            {
                var date = TimeUtility.ToDateTimeUTC(item.Value.lastTime / 1000L);
                var sb = new StringBuilder();
                sb.Append("<color=green>");
                sb.Append("SendGiftRecordInfo:");
                sb.Append(string.Format("userId: {0}\n", item.Value.userId));
                sb.Append(string.Format("count: {0}\n", item.Value.count));
                sb.Append(string.Format("laststamp: {0}\n", item.Value.lastTime));
                sb.Append(string.Format("lastdate: {0}\n", date.ToString("yyyy/MM/dd HH:mm:ss")));
                sb.Append("</color>");
                Debug.Log(sb.ToString());
            }
        }

        if (onFinishGetGift != null)
        {
            onFinishGetGift(ErrorCode.None, sendCount, receiveCount, playfabID);
        }
    }

    /// <summary>
    /// Removes several friends one at a time and raises onFinishDeleteFriends with the IDs that
    /// succeeded. With an empty input the loop does nothing and no event is raised.
    /// </summary>
    public IEnumerator RunDeleteFriend(List<string> playfabIDs)
    {
        Debug.Log("delete friend");
        var successDeleteIDs = new List<string>();
        // A single parameter object is reused, with userId overwritten per ID. Each request is
        // yielded on before the next overwrite.
        var param = new RemoveFriendParameter();
        int pointer = 0;
        foreach (var item in playfabIDs)
        {
            param.userId = item;
            var asyncResult = NetworkManager.instance.SendMessage<IRemoveFriendAPI, RemoveFriendParameter, Lorvelin.Net.RemoveFriendResult>(param, null, null, true, 0, false, (e) => {
                // InvalidRemoveFriendTime is singled out for NetworkManager in the same way as in
                // the single-ID overload.
                return e.code != ErrorCode.InvalidRemoveFriendTime;
            });
            yield return StartCoroutine(asyncResult);

            if (asyncResult.hasError)
            {
                Debug.Log(asyncResult.error.code);
                Debug.Log(string.Format("<color=red>RemoveFriend failed with error: {0}</color>", asyncResult.error.message));
                // The first failure ends the whole coroutine. onFinishDeleteFriends is then not
                // raised, not even for IDs removed before the failure, and the remaining IDs are
                // not attempted.
                yield break;
            }

            successDeleteIDs.Add(item);
            pointer++;
            Debug.Log(string.Format("<color=green>RemoveFriend success</color>"));
        }

        // The loop is reached only when every ID succeeded, so pointer equals playfabIDs.Count at
        // that point.
        while (pointer < playfabIDs.Count)
        {
            yield return null;
        }

        // Requires at least one success and a subscriber. With inputs A, B and C all removed,
        // listeners receive the list A, B, C.
        if (successDeleteIDs.Count > 0 && onFinishDeleteFriends != null)
        {
            onFinishDeleteFriends(successDeleteIDs);
        }
    }

    /// <summary>
    /// Removes one friend and raises onFinishDeleteFriend once, with ErrorCode.None or the server's
    /// code. Callers distinguish the outcomes by the code, not by separate events.
    /// </summary>
    public IEnumerator RunDeleteFriend(string playfabID)
    {
        Debug.Log("delete friend");

        var param = new RemoveFriendParameter();
        param.userId = playfabID;
        var asyncResult = NetworkManager.instance.SendMessage<IRemoveFriendAPI, RemoveFriendParameter, Lorvelin.Net.RemoveFriendResult>(param, null, null, true, 0, false, (e) => {
            return e.code != ErrorCode.InvalidRemoveFriendTime;
        });
        
        yield return StartCoroutine(asyncResult);

        if (asyncResult.hasError)
        {
            Debug.Log(asyncResult.error.code);
            Debug.Log(string.Format("<color=red>RemoveFriend failed with error: {0}</color>", asyncResult.error.message));
            if(onFinishDeleteFriend != null)
            {
                onFinishDeleteFriend(asyncResult.error.code, playfabID);
            }
            yield break;
        }

        if(onFinishDeleteFriend != null)
        {
            onFinishDeleteFriend(ErrorCode.None, playfabID);
        }

        Debug.Log(string.Format("<color=green>RemoveFriend success</color>"));
    }

    /// <summary>
    /// Asks the server for random active players as friend suggestions, logs each one, and hands
    /// the list to onFinishRecommendFriends.
    /// </summary>
    public IEnumerator RunRefreshRecommendFriend()
    {
        Debug.Log("recommend friend");
        var param = new Lorvelin.Net.GetRandomActivePlayersParameter();
        // Requests three players. The loop below uses the count the server actually returned.
        param.count = 3;
        var asyncResult = NetworkManager.instance.SendMessage<IGetRandomActivePlayersAPI, GetRandomActivePlayersParameter, GetRandomActivePlayersResult>(param, null, null, true, 0, false, (e) => false);
        yield return StartCoroutine(asyncResult);

        if (asyncResult.hasError)
        {
            Debug.Log(asyncResult.error.code);
            Debug.Log(string.Format("<color=red>GetRandomActivePlayers failed with error: {0}</color>", asyncResult.error.message));
            yield break;
        }

        Debug.Log(string.Format("<color=green>GetRandomActivePlayers success</color>"));
        for (var i = 0; i < asyncResult.result.players.Count; i++)
        {
            var info = asyncResult.result.players[i];
            var sb = new StringBuilder();
            sb.Append("<color=green>");
            sb.Append(string.Format("UserId: {0}\n", info.id));
            sb.Append(string.Format("NickName: {0}\n", info.nickName));
            sb.Append(string.Format("DuelPoint: {0}\n", info.duelPoint));
            // iconId and iconUrl may be null and are logged as the word null.
            sb.Append(string.Format("IconId: {0}\n", info.iconId == null ? "null" : info.iconId));
            sb.Append(string.Format("IconUrl: {0}\n", info.iconUrl == null ? "null" : info.iconUrl));
            sb.Append("</color>");
            Debug.Log(sb.ToString());
        }

        if (onFinishRecommendFriends != null)
        {
            onFinishRecommendFriends(asyncResult.result.players);
        }
    }

    /// <summary>
    /// Looks an account up by nickname and raises onFinishSearch with the outcome. Only the
    /// nickname field of the parameter is set.
    /// </summary>
    public IEnumerator RunSearchFriend(string name)
    {
        Debug.Log("search friend");
        var param = new Lorvelin.Net.GetAccountInfoParameter();
        param.nickName = name;
        var asyncResult = NetworkManager.instance.SendMessage<IGetAccountInfoAPI, GetAccountInfoParameter, global::GetAccountInfoResult>(param, null, null, true, 0, false, (e) =>
        {
            // AccountNotFound is singled out for NetworkManager. Every failure, including that
            // one, still ends up as onFinishSearch(false, null).
            return e.code != ErrorCode.AccountNotFound;
        });
        yield return StartCoroutine(asyncResult);

        if (asyncResult.hasError)
        {
            if (onFinishSearch != null)
            {
                onFinishSearch(false, null);
            }
            Debug.Log(asyncResult.error.code);
            Debug.Log(string.Format("<color=red>FindUserWithNickName failed with error: {0}</color>", asyncResult.error.message));
            yield break;
        }

        Debug.Log(string.Format("<color=green>FindUserWithNickName success</color>"));

        var sb = new StringBuilder();
        // The success branch reads accountInfo without a null check, so it relies on the server
        // returning an account whenever there is no error.
        var info = asyncResult.result.accountInfo;
        sb.Append("<color=green>");
        sb.Append(string.Format("userId: {0}\n", info.userId));
        sb.Append(string.Format("userName: {0}\n", info.userName));
        sb.Append(string.Format("nickName: {0}\n", info.nickName));
        sb.Append(string.Format("facebookId: {0}\n", info.facebookId));
        sb.Append(string.Format("facebookName: {0}\n", info.facebookName));
        sb.Append(string.Format("welvinorId: {0}\n", info.welvinorId));
        sb.Append(string.Format("welvinorName: {0}\n", info.welvinorName));
        sb.Append(string.Format("deviceId: {0}\n", info.deviceId));
        sb.Append(string.Format("deviceName: {0}\n", info.deviceName));
        sb.Append("</color>\n");
        Debug.Log(sb.ToString());

        if (onFinishSearch != null)
        {
            onFinishSearch(true, info);
        }
    }

    /// <summary>
    /// Sends a friend request through the game server. onFinishAddFriend is raised once with
    /// ErrorCode.None or the server's code.
    /// </summary>
    public IEnumerator RunAddFriend(string playfabID)
    {
        Debug.Log("add friend");
        var param = new Lorvelin.Net.AddFriendRequestParameter();
        param.userId = playfabID;
        var asyncResult = NetworkManager.instance.SendMessage<IAddFriendRequestAPI, AddFriendRequestParameter, AddFriendRequestResult>(param, null, null, true, 0, false, (e) => {
            // Three codes are singled out for NetworkManager: SendRequestFriendAlreadyExit,
            // SentRequsetFriendToOwn and AlreadyRequestMakeFriend. Each of them still reaches
            // listeners through onFinishAddFriend.
            return e.code != ErrorCode.SendRequestFriendAlreadyExit && e.code != ErrorCode.SentRequsetFriendToOwn && 
                e.code != ErrorCode.AlreadyRequestMakeFriend;
        });
        yield return StartCoroutine(asyncResult);

        if (asyncResult.hasError)
        {
            Debug.Log(asyncResult.error.code);
            Debug.Log(string.Format("<color=red>AddFriendRequest failed with error: {0}</color>", asyncResult.error.message));
            if (onFinishAddFriend != null)
            {
                onFinishAddFriend(asyncResult.error.code, playfabID);
            }
            yield break;
        }

        Debug.Log(string.Format("<color=green>AddFriendRequest success</color>"));
        if (onFinishAddFriend != null)
        {
            onFinishAddFriend(ErrorCode.None, playfabID);
        }
    }

    /// <summary>
    /// Accepts a pending request by calling ConfirmMakeFriend with agree set to true.
    /// RunRefuseRequest uses the same API with agree set to false.
    /// </summary>
    public IEnumerator RunAgreeRequest(string playfabID)
    {
        Debug.Log("agree request ");
        var param = new Lorvelin.Net.ConfirmMakeFriendParameter();
        param.userId = playfabID;
        param.agree = true;
        var asyncResult = NetworkManager.instance.SendMessage<IConfirmMakeFriendAPI, ConfirmMakeFriendParameter, ConfirmMakeFriendResult>(param, null, null, true, 0, false, (e) =>
        {
            // FriendListIsFull is the one code singled out here. Listeners receive it through
            // onFinishAgree.
            return e.code != ErrorCode.FriendListIsFull;
        });
        yield return StartCoroutine(asyncResult);
        if (asyncResult.hasError)
        {
            Debug.Log(asyncResult.error.code);
            Debug.Log(string.Format("<color=red>AgreeMakeFriend failed with error: {0}</color>", asyncResult.error.message));
            if (onFinishAgree != null)
            {
                onFinishAgree(asyncResult.error.code, playfabID);
            }
            yield break;
        }

        if (onFinishAgree != null)
        {
            onFinishAgree(ErrorCode.None, playfabID);
        }

        Debug.Log(string.Format("<color=green>AgreeMakeFriend success</color>"));
    }

    /// <summary>
    /// Declines a pending request. Every error code gets the same treatment, and the outcome goes
    /// to onFinishRefuse.
    /// </summary>
    public IEnumerator RunRefuseRequest(string playfabID)
    {
        Debug.Log("refuse request");
        var param = new ConfirmMakeFriendParameter();
        param.userId = playfabID;
        param.agree = false;
        var asyncResult = NetworkManager.instance.SendMessage<IConfirmMakeFriendAPI, ConfirmMakeFriendParameter, ConfirmMakeFriendResult>(param, null, null, true, 0, false, (e) => false);
        yield return StartCoroutine(asyncResult);
        if (asyncResult.hasError)
        {
            Debug.Log(asyncResult.error.code);
            Debug.Log(string.Format("<color=red>RefuseMakeFriend failed with error: {0}</color>", asyncResult.error.message));
            if (onFinishRefuse != null)
            {
                onFinishRefuse(asyncResult.error.code, playfabID);
            }
            yield break;
        }

        if (onFinishRefuse != null)
        {
            onFinishRefuse(ErrorCode.None, playfabID);
        }

        Debug.Log(string.Format("<color=green>RefuseMakeFriend success</color>"));
    }

    /// <summary>
    /// Reads the mailbox and extracts the IDs of players who sent friend requests. It raises
    /// onFinishGetRequest even when no request mails exist, but not when the mailbox request fails.
    /// </summary>
    public IEnumerator RunGetRequestMail()
    {
        var param = new Lorvelin.Net.GetMailListParameter();
        var asyncResult = NetworkManager.instance.SendMessage<IGetMailListAPI, GetMailListParameter, GetMailListResult>(param, null, null, true, 0, false, (e) => false);
        yield return StartCoroutine(asyncResult);

        if (asyncResult.hasError)
        {
            Debug.Log(asyncResult.error.code);
            Debug.Log(string.Format("<color=red>GetMailList failed with error: {0}</color>", asyncResult.error.message));
            yield break;
        }

        Debug.Log(string.Format("<color=green>GetMailList success</color>"));
        var requestIDs = new List<string>();
        foreach (var item in asyncResult.result.mails)
        {
            // Only mails whose type equals 10 are parsed and logged. All other mails are skipped
            // entirely.
            if (item.Value.type == 10)
            {
                // The content is parsed with LitJson, and a mail whose content is not valid JSON
                // makes parsing throw, which ends this coroutine.
                var data = JsonMapper.ToObject(item.Value.content);
                if (data.Keys.Contains("RequestPlayFabId"))
                {
                    // The explicit cast expects the RequestPlayFabId value to be a JSON string.
                    // Null or empty IDs are dropped, so a mail without a usable ID is logged but
                    // not listed.
                    string playfabID = (string)data["RequestPlayFabId"];
                    if (!string.IsNullOrEmpty(playfabID))
                    {
                        requestIDs.Add(playfabID);
                    }
                }

                var mail = item.Value;
                var sb = new StringBuilder();
                sb.Append("<color=green>");
                sb.Append(string.Format("id: {0}\n", mail.uniqueKey));
                sb.Append(string.Format("type: {0}\n", mail.type));
                sb.Append(string.Format("title: {0}\n", mail.title));
                sb.Append(string.Format("time: {0}\n", mail.time));
                sb.Append(string.Format("picked: {0}\n", mail.picked));
                sb.Append(string.Format("sender: {0}\n", mail.sender));
                sb.Append(string.Format("content: {0}\n", mail.content));
                sb.Append("</color>\n");
                Debug.Log(sb.ToString());
            }
        }

        // The list keeps mailbox enumeration order and is not de-duplicated. Two request mails
        // from the same player yield that ID twice.
        if (onFinishGetRequest != null)
        {
            onFinishGetRequest(requestIDs);
        }
    }
}
