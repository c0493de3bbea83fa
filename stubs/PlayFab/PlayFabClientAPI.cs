// Stand-in for the PlayFab client SDK: the called API, answered by the in-memory TitleServer on a later frame.
using System;
using System.Collections.Generic;
using PlayFab.ClientModels;
using PlayFab.Internal;
using UnityEngine;

namespace PlayFab
{
    public enum WebRequestType { UnityWww, HttpWebRequest }

    public enum PlayFabErrorCode
    {
        Success = 0, Unknown = 1, ConnectionError = 2,
        InvalidParams = 1000, AccountNotFound = 1001, AccountBanned = 1002, InvalidUsernameOrPassword = 1003,
        InvalidTitleId = 1004, InvalidEmailAddress = 1005, EmailAddressNotAvailable = 1006, InvalidUsername = 1007,
        InvalidPassword = 1008, UsernameNotAvailable = 1009, AccountAlreadyLinked = 1011, LinkedAccountAlreadyClaimed = 1012,
        InvalidFacebookToken = 1013, AccountNotLinked = 1014, ItemNotFound = 1047, ItemNotOwned = 1048,
        WrongVirtualCurrency = 1052, WrongPrice = 1053, NameNotAvailable = 1058, InsufficientFunds = 1059,
        NoRemainingUses = 1062, NotAuthenticated = 1074, APINotEnabledForGameClientAccess = 1082,
        InvalidSharedGroupId = 1088, JavascriptException = 1099, InvalidSessionTicket = 1100,
        LinkedDeviceAlreadyClaimed = 1118, DeviceAlreadyLinked = 1119, DeviceNotLinked = 1120,
        CloudScriptNotFound = 1136, UsersAlreadyFriends = 1183, CustomIdNotLinked = 1185,
        InvalidPartnerResponse = 1193, APIClientRequestRateLimitExceeded = 1199, ProfaneDisplayName = 1234,
        // No public number known for these three: distinct values outside PlayFab's range.
        RequestTimeout = 9001, RequestProcessDidNotComplete = 9002, EntityAttemptingToPostToALockedSubscriptionGroup = 9003
    }

    public delegate void ErrorCallback(PlayFabError error);

    public class PlayFabError
    {
        public int HttpCode;
        public string HttpStatus, ErrorMessage;
        public PlayFabErrorCode Error;
        public override string ToString() { return string.Format("PlayFabError({0}, {1}, {2} {3})", Error, ErrorMessage, HttpCode, HttpStatus); }
    }

    public static class PlayFabSettings
    {
        public static string TitleId { get; set; }
        public static WebRequestType RequestType { get; set; }
        public static int RequestTimeout { get; set; }
        public static string DeviceUniqueIdentifier { get { return SystemInfo.deviceUniqueIdentifier; } }
    }

    public static class PlayFabClientAPI
    {
        public static bool IsClientLoggedIn() { return TitleServer.Session != null; }

        static void Send<T>(Action<T> ok, Action<PlayFabError> err, Func<T> call, bool login = false)
        {
            PlayFabPump.Post(() =>
            {
                T result;
                try
                {
                    // A call made without a session fails here through the error callback, on a
                    // later frame, with NotAuthenticated. The PlayFab SDK instead throws at once
                    // from the calling method, before any request is sent.
                    if (!login && TitleServer.Session == null) throw new PlayFabException(PlayFabErrorCode.NotAuthenticated, "Must be logged in to call this method");
                    result = TitleServer.Run(call);
                }
                catch (Exception e)
                {
                    // A server file that can't be read or written is a server out of reach.
                    var pe = e as PlayFabException ?? (e is System.IO.IOException ? TitleServer.Fail(PlayFabErrorCode.ConnectionError, e.Message) : null);
                    if (pe == null) Debug.LogError(e);
                    if (err != null) err(new PlayFabError { Error = pe != null ? pe.Code : PlayFabErrorCode.Unknown, ErrorMessage = e.Message, HttpCode = pe != null ? 400 : 500, HttpStatus = pe != null ? "BadRequest" : "InternalServerError" });
                    return;
                }
                if (ok != null) ok(result);
            });
        }

        /// <summary>
        /// Every method in this stub ignores customData, while the PlayFab SDK hands it back on the
        /// result's CustomData field.
        /// </summary>
        public static void LoginWithPlayFab(LoginWithPlayFabRequest r, Action<LoginResult> ok, Action<PlayFabError> err, object customData = null) { Send(ok, err, () => TitleServer.LoginWithPlayFab(r), true); }
        public static void LoginWithAndroidDeviceID(LoginWithAndroidDeviceIDRequest r, Action<LoginResult> ok, Action<PlayFabError> err, object customData = null) { Send(ok, err, () => TitleServer.Login("android", r.AndroidDeviceId, r.CreateAccount == true, r.InfoRequestParameters), true); }
        public static void LoginWithCustomID(LoginWithCustomIDRequest r, Action<LoginResult> ok, Action<PlayFabError> err, object customData = null) { Send(ok, err, () => TitleServer.Login("custom", r.CustomId, r.CreateAccount == true, r.InfoRequestParameters), true); }
        public static void LoginWithFacebook(LoginWithFacebookRequest r, Action<LoginResult> ok, Action<PlayFabError> err, object customData = null) { Send(ok, err, () => TitleServer.Login("facebook", r.AccessToken, r.CreateAccount == true, r.InfoRequestParameters), true); }
        public static void RegisterPlayFabUser(RegisterPlayFabUserRequest r, Action<RegisterPlayFabUserResult> ok, Action<PlayFabError> err, object customData = null) { Send(ok, err, () => TitleServer.Register(r), true); }

        public static void ExecuteCloudScript(ExecuteCloudScriptRequest r, Action<ExecuteCloudScriptResult> ok, Action<PlayFabError> err, object customData = null) { Send(ok, err, () => CloudScript.Run(r.FunctionName, r.FunctionParameter)); }
        public static void RunCloudScript(RunCloudScriptRequest r, Action<RunCloudScriptResult> ok, Action<PlayFabError> err, object customData = null) { Send(ok, err, () => new RunCloudScriptResult { ActionId = r.ActionId, Results = CloudScript.Run(r.ActionId, r.Params).FunctionResult }); }

        public static void GetSharedGroupData(GetSharedGroupDataRequest r, Action<GetSharedGroupDataResult> ok, Action<PlayFabError> err, object customData = null) { Send(ok, err, () => TitleServer.GetSharedGroupData(r)); }
        public static void UpdateSharedGroupData(UpdateSharedGroupDataRequest r, Action<UpdateSharedGroupDataResult> ok, Action<PlayFabError> err, object customData = null) { Send(ok, err, () => TitleServer.UpdateSharedGroupData(r)); }
        public static void GetUserData(GetUserDataRequest r, Action<GetUserDataResult> ok, Action<PlayFabError> err, object customData = null) { Send(ok, err, () => TitleServer.GetUserData(r, false)); }
        public static void GetUserReadOnlyData(GetUserDataRequest r, Action<GetUserDataResult> ok, Action<PlayFabError> err, object customData = null) { Send(ok, err, () => TitleServer.GetUserData(r, true)); }
        public static void UpdateUserData(UpdateUserDataRequest r, Action<UpdateUserDataResult> ok, Action<PlayFabError> err, object customData = null) { Send(ok, err, () => TitleServer.UpdateUserData(r)); }
        public static void UpdateUserTitleDisplayName(UpdateUserTitleDisplayNameRequest r, Action<UpdateUserTitleDisplayNameResult> ok, Action<PlayFabError> err, object customData = null) { Send(ok, err, () => TitleServer.UpdateDisplayName(r)); }
        public static void GetUserStatistics(GetUserStatisticsRequest r, Action<GetUserStatisticsResult> ok, Action<PlayFabError> err, object customData = null) { Send(ok, err, () => new GetUserStatisticsResult { UserStatistics = new Dictionary<string, int>(TitleServer.Me.Stats) }); }
        public static void GetUserInventory(GetUserInventoryRequest r, Action<GetUserInventoryResult> ok, Action<PlayFabError> err, object customData = null) { Send(ok, err, () => TitleServer.GetUserInventory()); }
        public static void AddUserVirtualCurrency(AddUserVirtualCurrencyRequest r, Action<ModifyUserVirtualCurrencyResult> ok, Action<PlayFabError> err, object customData = null) { Send(ok, err, () => TitleServer.ModifyCurrency(r.VirtualCurrency, r.Amount, false)); }
        public static void SubtractUserVirtualCurrency(SubtractUserVirtualCurrencyRequest r, Action<ModifyUserVirtualCurrencyResult> ok, Action<PlayFabError> err, object customData = null) { Send(ok, err, () => TitleServer.ModifyCurrency(r.VirtualCurrency, r.Amount, true)); }
        public static void GetLeaderboard(GetLeaderboardRequest r, Action<GetLeaderboardResult> ok, Action<PlayFabError> err, object customData = null) { Send(ok, err, () => new GetLeaderboardResult { Leaderboard = TitleServer.Leaderboard(r.StatisticName, r.StartPosition, r.MaxResultsCount ?? 10, null) }); }
        public static void GetLeaderboardAroundPlayer(GetLeaderboardAroundPlayerRequest r, Action<GetLeaderboardAroundPlayerResult> ok, Action<PlayFabError> err, object customData = null) { Send(ok, err, () => new GetLeaderboardAroundPlayerResult { Leaderboard = TitleServer.Leaderboard(r.StatisticName, 0, r.MaxResultsCount ?? 10, r.PlayFabId ?? TitleServer.Session) }); }
        public static void GetTitleData(GetTitleDataRequest r, Action<GetTitleDataResult> ok, Action<PlayFabError> err, object customData = null) { Send(ok, err, () => TitleServer.GetTitleData(r)); }
        public static void GetCatalogItems(GetCatalogItemsRequest r, Action<GetCatalogItemsResult> ok, Action<PlayFabError> err, object customData = null) { Send(ok, err, () => new GetCatalogItemsResult { Catalog = TitleServer.Catalog() }); }
        public static void GetStoreItems(GetStoreItemsRequest r, Action<GetStoreItemsResult> ok, Action<PlayFabError> err, object customData = null) { Send(ok, err, () => new GetStoreItemsResult { Store = TitleServer.Store(r.StoreId) }); }
        public static void PurchaseItem(PurchaseItemRequest r, Action<PurchaseItemResult> ok, Action<PlayFabError> err, object customData = null) { Send(ok, err, () => TitleServer.PurchaseItem(r)); }
        public static void ConsumeItem(ConsumeItemRequest r, Action<ConsumeItemResult> ok, Action<PlayFabError> err, object customData = null) { Send(ok, err, () => TitleServer.ConsumeItem(r)); }
        public static void GetAccountInfo(GetAccountInfoRequest r, Action<GetAccountInfoResult> ok, Action<PlayFabError> err, object customData = null) { Send(ok, err, () => TitleServer.GetAccountInfo(r)); }
        public static void GetUserCombinedInfo(GetUserCombinedInfoRequest r, Action<GetUserCombinedInfoResult> ok, Action<PlayFabError> err, object customData = null) { Send(ok, err, () => TitleServer.GetUserCombinedInfo(r)); }
        public static void GetPlayFabIDsFromFacebookIDs(GetPlayFabIDsFromFacebookIDsRequest r, Action<GetPlayFabIDsFromFacebookIDsResult> ok, Action<PlayFabError> err, object customData = null) { Send(ok, err, () => TitleServer.GetIdsFromFacebook(r)); }
        public static void GetPlayFabIDsFromGenericIDs(GetPlayFabIDsFromGenericIDsRequest r, Action<GetPlayFabIDsFromGenericIDsResult> ok, Action<PlayFabError> err, object customData = null) { Send(ok, err, () => TitleServer.GetIdsFromGeneric(r)); }
        public static void AddGenericID(AddGenericIDRequest r, Action<AddGenericIDResult> ok, Action<PlayFabError> err, object customData = null) { Send(ok, err, () => { TitleServer.Link("generic", r.GenericId == null ? null : r.GenericId.ServiceName + "/" + r.GenericId.UserId, true); return new AddGenericIDResult(); }); }
        public static void RemoveGenericID(RemoveGenericIDRequest r, Action<RemoveGenericIDResult> ok, Action<PlayFabError> err, object customData = null) { Send(ok, err, () => { TitleServer.Link("generic", r.GenericId == null ? null : r.GenericId.ServiceName + "/" + r.GenericId.UserId, false); return new RemoveGenericIDResult(); }); }
        public static void LinkCustomID(LinkCustomIDRequest r, Action<LinkCustomIDResult> ok, Action<PlayFabError> err, object customData = null) { Send(ok, err, () => { TitleServer.Link("custom", r.CustomId, true); return new LinkCustomIDResult(); }); }
        public static void UnlinkCustomID(UnlinkCustomIDRequest r, Action<UnlinkCustomIDResult> ok, Action<PlayFabError> err, object customData = null) { Send(ok, err, () => { TitleServer.Link("custom", r.CustomId, false); return new UnlinkCustomIDResult(); }); }
        public static void LinkFacebookAccount(LinkFacebookAccountRequest r, Action<LinkFacebookAccountResult> ok, Action<PlayFabError> err, object customData = null) { Send(ok, err, () => { TitleServer.Link("facebook", r.AccessToken, true); return new LinkFacebookAccountResult(); }); }
        public static void UnlinkFacebookAccount(UnlinkFacebookAccountRequest r, Action<UnlinkFacebookAccountResult> ok, Action<PlayFabError> err, object customData = null) { Send(ok, err, () => { TitleServer.Link("facebook", null, false); return new UnlinkFacebookAccountResult(); }); }
        public static void LinkAndroidDeviceID(LinkAndroidDeviceIDRequest r, Action<LinkAndroidDeviceIDResult> ok, Action<PlayFabError> err, object customData = null) { Send(ok, err, () => { TitleServer.Link("android", r.AndroidDeviceId, true); return new LinkAndroidDeviceIDResult(); }); }
        public static void UnlinkAndroidDeviceID(UnlinkAndroidDeviceIDRequest r, Action<UnlinkAndroidDeviceIDResult> ok, Action<PlayFabError> err, object customData = null) { Send(ok, err, () => { TitleServer.Link("android", r.AndroidDeviceId, false); return new UnlinkAndroidDeviceIDResult(); }); }
        public static void AddFriend(AddFriendRequest r, Action<AddFriendResult> ok, Action<PlayFabError> err, object customData = null) { Send(ok, err, () => TitleServer.AddFriend(r.FriendPlayFabId)); }
        public static void RemoveFriend(RemoveFriendRequest r, Action<RemoveFriendResult> ok, Action<PlayFabError> err, object customData = null) { Send(ok, err, () => { TitleServer.Me.Friends.Remove(r.FriendPlayFabId); return new RemoveFriendResult(); }); }
        public static void GetFriendsList(GetFriendsListRequest r, Action<GetFriendsListResult> ok, Action<PlayFabError> err, object customData = null) { Send(ok, err, () => TitleServer.GetFriendsList()); }
        public static void ValidateGooglePlayPurchase(ValidateGooglePlayPurchaseRequest r, Action<ValidateGooglePlayPurchaseResult> ok, Action<PlayFabError> err, object customData = null) { Send(ok, err, () => { TitleServer.ValidateReceipt(r.ReceiptJson, r.Signature, true); return new ValidateGooglePlayPurchaseResult(); }); }
        public static void ValidateIOSReceipt(ValidateIOSReceiptRequest r, Action<ValidateIOSReceiptResult> ok, Action<PlayFabError> err, object customData = null) { Send(ok, err, () => { TitleServer.ValidateReceipt(r.ReceiptData, null, false); return new ValidateIOSReceiptResult(); }); }
    }
}

namespace PlayFab.Internal
{
    public class PlayFabException : Exception
    {
        public readonly PlayFabErrorCode Code;
        public PlayFabException(PlayFabErrorCode code, string message) : base(message) { Code = code; }
    }

    // Delivers queued replies from Update on a frame after the call's, as the SDK's HTTP layer does.
    public class PlayFabPump : MonoBehaviour
    {
        static PlayFabPump instance;
        static readonly Queue<KeyValuePair<int, Action>> queue = new Queue<KeyValuePair<int, Action>>();

        public static void Post(Action reply)
        {
            if (instance == null)
            {
                queue.Clear(); // replies of a world the engine has reset
                var go = new GameObject("PlayFabPump");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<PlayFabPump>();
            }
            queue.Enqueue(new KeyValuePair<int, Action>(Time.frameCount, reply));
        }

        void Update()
        {
            while (queue.Count > 0 && queue.Peek().Key < Time.frameCount)
            {
                try { queue.Dequeue().Value(); }
                catch (Exception e) { Debug.LogError(e); }
            }
        }
    }
}
