// Stand-in for the PlayFab client SDK's models: only the types and members the game touches.
using System.Collections.Generic;
using PlayFab.SharedModels;

namespace PlayFab.SharedModels
{
    /// <summary>
    /// PlayFab's PlayFabRequestCommon also carries an AuthenticationContext. This stub class
    /// carries nothing, so a request here holds only the fields the game sets.
    /// </summary>
    public class PlayFabRequestCommon { }
    /// <summary>
    /// PlayFab's PlayFabResultCommon also holds the Request that produced it and the caller's
    /// CustomData. This stub has neither.
    /// </summary>
    public class PlayFabResultCommon { }
}

namespace PlayFab.ProfilesModels { public class EntityProfileBody { } }
namespace PlayFab.MultiplayerModels { public class MatchmakingTicket { } }
namespace PlayFab.Json { public static class PlayFabSimpleJson { } }

namespace PlayFab.ClientModels
{
    /// <summary>
    /// PlayFab's GetPlayerCombinedInfoRequestParams has many more flags, for the inventory, virtual
    /// currency, user data, statistics and others. Only GetUserAccountInfo exists here.
    /// </summary>
    public class GetPlayerCombinedInfoRequestParams { public bool GetUserAccountInfo; }
    /// <summary>
    /// PlayFab's payload also has fields for the inventory, currencies, user data and statistics.
    /// This stub's payload can return only AccountInfo.
    /// </summary>
    public class GetPlayerCombinedInfoResultPayload { public UserAccountInfo AccountInfo; }

    public class LoginWithPlayFabRequest : PlayFabRequestCommon { public string TitleId, Username, Password; public GetPlayerCombinedInfoRequestParams InfoRequestParameters; }
    public class LoginWithAndroidDeviceIDRequest : PlayFabRequestCommon { public string TitleId, AndroidDeviceId, AndroidDevice, OS; public bool? CreateAccount; public GetPlayerCombinedInfoRequestParams InfoRequestParameters; }
    public class LoginWithCustomIDRequest : PlayFabRequestCommon { public string TitleId, CustomId; public bool? CreateAccount; public GetPlayerCombinedInfoRequestParams InfoRequestParameters; }
    public class LoginWithFacebookRequest : PlayFabRequestCommon { public string TitleId, AccessToken; public bool? CreateAccount; public GetPlayerCombinedInfoRequestParams InfoRequestParameters; }
    public class LoginResult : PlayFabResultCommon { public string PlayFabId, SessionTicket; public bool NewlyCreated; public GetPlayerCombinedInfoResultPayload InfoResultPayload; }
    public class RegisterPlayFabUserRequest : PlayFabRequestCommon { public string TitleId, Username, Password, Email; }
    public class RegisterPlayFabUserResult : PlayFabResultCommon { public string PlayFabId, Username; }

    public class ExecuteCloudScriptRequest : PlayFabRequestCommon { public string FunctionName; public object FunctionParameter; }
    /// <summary>
    /// PlayFab's ScriptExecutionError also has a StackTrace. This one keeps only the error code and
    /// the message.
    /// </summary>
    public class ScriptExecutionError { public string Error, Message; }
    /// <summary>
    /// PlayFab's ExecuteCloudScriptResult also reports Logs, the revision, execution time, memory
    /// used and the counts of API and HTTP requests issued. None of these exist here.
    /// </summary>
    public class ExecuteCloudScriptResult : PlayFabResultCommon { public string FunctionName; public object FunctionResult; public ScriptExecutionError Error; }
    public class RunCloudScriptRequest : PlayFabRequestCommon { public string ActionId; public object Params; }
    public class RunCloudScriptResult : PlayFabResultCommon { public string ActionId; public object Results; }

    public class GetSharedGroupDataRequest : PlayFabRequestCommon { public string SharedGroupId; public List<string> Keys; public bool? GetMembers; }
    public class SharedGroupDataRecord { public string Value; }
    public class GetSharedGroupDataResult : PlayFabResultCommon { public Dictionary<string, SharedGroupDataRecord> Data; public List<string> Members; }
    public class UpdateSharedGroupDataRequest : PlayFabRequestCommon { public string SharedGroupId; public Dictionary<string, string> Data; public List<string> KeysToRemove; }
    public class UpdateSharedGroupDataResult : PlayFabResultCommon { }

    public class GetUserDataRequest : PlayFabRequestCommon { public string PlayFabId; public List<string> Keys; }
    /// <summary>
    /// PlayFab's UserDataRecord also gives LastUpdated and Permission. Here only Value remains.
    /// </summary>
    public class UserDataRecord { public string Value; public override string ToString() { return Value; } }
    public class GetUserDataResult : PlayFabResultCommon { public Dictionary<string, UserDataRecord> Data; }
    public class UpdateUserDataRequest : PlayFabRequestCommon { public Dictionary<string, string> Data; public List<string> KeysToRemove; }
    public class UpdateUserDataResult : PlayFabResultCommon { }
    public class UpdateUserTitleDisplayNameRequest : PlayFabRequestCommon { public string DisplayName; }
    public class UpdateUserTitleDisplayNameResult : PlayFabResultCommon { public string DisplayName; }

    public class GetUserStatisticsRequest : PlayFabRequestCommon { }
    public class GetUserStatisticsResult : PlayFabResultCommon { public Dictionary<string, int> UserStatistics; }

    public class GetUserInventoryRequest : PlayFabRequestCommon { }
    public class VirtualCurrencyRechargeTime { public int SecondsToRecharge, RechargeMax; }
    /// <summary>
    /// PlayFab's ItemInstance also has purchase and expiry dates, CustomData, the catalog version,
    /// the unit price and more. Only these five fields exist here.
    /// </summary>
    public class ItemInstance { public string ItemId, ItemInstanceId, ItemClass, DisplayName; public int? RemainingUses; }
    public class GetUserInventoryResult : PlayFabResultCommon { public List<ItemInstance> Inventory; public Dictionary<string, int> VirtualCurrency; public Dictionary<string, VirtualCurrencyRechargeTime> VirtualCurrencyRechargeTimes; }
    public class AddUserVirtualCurrencyRequest : PlayFabRequestCommon { public string VirtualCurrency; public int Amount; }
    public class SubtractUserVirtualCurrencyRequest : PlayFabRequestCommon { public string VirtualCurrency; public int Amount; }
    public class ModifyUserVirtualCurrencyResult : PlayFabResultCommon { public string PlayFabId, VirtualCurrency; public int BalanceChange, Balance; }

    public class GetLeaderboardRequest : PlayFabRequestCommon { public string StatisticName; public int StartPosition; public int? MaxResultsCount; }
    public class GetLeaderboardAroundPlayerRequest : PlayFabRequestCommon { public string PlayFabId, StatisticName; public int? MaxResultsCount; }
    public class PlayerLeaderboardEntry { public string PlayFabId, DisplayName; public int StatValue, Position; }
    public class GetLeaderboardResult : PlayFabResultCommon { public List<PlayerLeaderboardEntry> Leaderboard; }
    public class GetLeaderboardAroundPlayerResult : PlayFabResultCommon { public List<PlayerLeaderboardEntry> Leaderboard; }

    public class GetTitleDataRequest : PlayFabRequestCommon { public List<string> Keys; }
    public class GetTitleDataResult : PlayFabResultCommon { public Dictionary<string, string> Data; }

    public class GetCatalogItemsRequest : PlayFabRequestCommon { public string CatalogVersion; }
    public class CatalogItemBundleInfo { public Dictionary<string, uint> BundledVirtualCurrencies; }
    public class CatalogItemConsumableInfo { public uint? UsageCount; }
    public class CatalogItem { public string ItemId, ItemClass, DisplayName, CustomData; public bool IsStackable; public Dictionary<string, uint> VirtualCurrencyPrices, RealCurrencyPrices; public CatalogItemBundleInfo Bundle; public CatalogItemConsumableInfo Consumable; }
    public class GetCatalogItemsResult : PlayFabResultCommon { public List<CatalogItem> Catalog; }
    public class GetStoreItemsRequest : PlayFabRequestCommon { public string StoreId; }
    public class StoreItem { public string ItemId; public Dictionary<string, uint> VirtualCurrencyPrices; }
    public class GetStoreItemsResult : PlayFabResultCommon { public List<StoreItem> Store; }
    public class PurchaseItemRequest : PlayFabRequestCommon { public string ItemId, VirtualCurrency, StoreId; public int Price; }
    public class PurchaseItemResult : PlayFabResultCommon { public List<ItemInstance> Items; }
    public class ConsumeItemRequest : PlayFabRequestCommon { public string ItemInstanceId; public int ConsumeCount; }
    public class ConsumeItemResult : PlayFabResultCommon { public string ItemInstanceId; public int RemainingUses; }

    public class UserTitleInfo { public string DisplayName; }
    public class UserFacebookInfo { public string FacebookId, FullName; }
    public class UserCustomIdInfo { public string CustomId; }
    public class UserAndroidDeviceInfo { public string AndroidDeviceId; }
    public class UserIosDeviceInfo { public string IosDeviceId; }
    public class UserAccountInfo { public string PlayFabId, Username; public UserTitleInfo TitleInfo; public UserFacebookInfo FacebookInfo; public UserCustomIdInfo CustomIdInfo; public UserAndroidDeviceInfo AndroidDeviceInfo; public UserIosDeviceInfo IosDeviceInfo; }
    public class GetAccountInfoRequest : PlayFabRequestCommon { public string PlayFabId, TitleDisplayName, Username; }
    public class GetAccountInfoResult : PlayFabResultCommon { public UserAccountInfo AccountInfo; }
    public class GetUserCombinedInfoRequest : PlayFabRequestCommon { public string PlayFabId; public bool? GetAccountInfo, GetVirtualCurrency, GetUserData; }
    public class GetUserCombinedInfoResult : PlayFabResultCommon { public string PlayFabId; public UserAccountInfo AccountInfo; public Dictionary<string, UserDataRecord> Data; public Dictionary<string, int> VirtualCurrency; }

    public class GetPlayFabIDsFromFacebookIDsRequest : PlayFabRequestCommon { public List<string> FacebookIDs; }
    public class FacebookPlayFabIdPair { public string FacebookId, PlayFabId; }
    public class GetPlayFabIDsFromFacebookIDsResult : PlayFabResultCommon { public List<FacebookPlayFabIdPair> Data; }
    public class GenericServiceId { public string ServiceName, UserId; }
    public class GetPlayFabIDsFromGenericIDsRequest : PlayFabRequestCommon { public List<GenericServiceId> GenericIDs; }
    public class GenericPlayFabIdPair { public GenericServiceId GenericId; public string PlayFabId; }
    public class GetPlayFabIDsFromGenericIDsResult : PlayFabResultCommon { public List<GenericPlayFabIdPair> Data; }
    public class AddGenericIDRequest : PlayFabRequestCommon { public GenericServiceId GenericId; }
    public class AddGenericIDResult : PlayFabResultCommon { }
    public class RemoveGenericIDRequest : PlayFabRequestCommon { public GenericServiceId GenericId; }
    public class RemoveGenericIDResult : PlayFabResultCommon { }

    public class LinkCustomIDRequest : PlayFabRequestCommon { public string CustomId; }
    public class LinkCustomIDResult : PlayFabResultCommon { }
    public class UnlinkCustomIDRequest : PlayFabRequestCommon { public string CustomId; }
    public class UnlinkCustomIDResult : PlayFabResultCommon { }
    public class LinkFacebookAccountRequest : PlayFabRequestCommon { public string AccessToken; }
    public class LinkFacebookAccountResult : PlayFabResultCommon { }
    public class UnlinkFacebookAccountRequest : PlayFabRequestCommon { }
    public class UnlinkFacebookAccountResult : PlayFabResultCommon { }
    public class LinkAndroidDeviceIDRequest : PlayFabRequestCommon { public string AndroidDeviceId, AndroidDevice, OS; }
    public class LinkAndroidDeviceIDResult : PlayFabResultCommon { }
    public class UnlinkAndroidDeviceIDRequest : PlayFabRequestCommon { public string AndroidDeviceId; }
    public class UnlinkAndroidDeviceIDResult : PlayFabResultCommon { }
    public class LinkIOSDeviceIDResult : PlayFabResultCommon { }
    public class UnlinkIOSDeviceIDResult : PlayFabResultCommon { }

    public class AddFriendRequest : PlayFabRequestCommon { public string FriendPlayFabId; }
    public class AddFriendResult : PlayFabResultCommon { public bool Created; }
    public class RemoveFriendRequest : PlayFabRequestCommon { public string FriendPlayFabId; }
    public class RemoveFriendResult : PlayFabResultCommon { }
    public class GetFriendsListRequest : PlayFabRequestCommon { }
    public class FriendInfo { public string FriendPlayFabId, Username, TitleDisplayName; public UserFacebookInfo FacebookInfo; }
    public class GetFriendsListResult : PlayFabResultCommon { public List<FriendInfo> Friends; }

    public class ValidateGooglePlayPurchaseRequest : PlayFabRequestCommon { public string ReceiptJson, Signature, CurrencyCode; public uint? PurchasePrice; }
    public class ValidateGooglePlayPurchaseResult : PlayFabResultCommon { }
    public class ValidateIOSReceiptRequest : PlayFabRequestCommon { public string ReceiptData, CurrencyCode; public int PurchasePrice; }
    public class ValidateIOSReceiptResult : PlayFabResultCommon { }
}
