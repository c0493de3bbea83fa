/*
 * Acts as the registry that maps each game API interface to its PlayFab-backed class, and
 * configures the PlayFab client. Initialize must run first: it fills the table, sets the title id,
 * request transport and timeout, and then fires onFinish. GetAPI looks up the requested interface
 * and builds a fresh instance by reflection on every call, so callback properties set on one
 * instance do not carry over to the next. The static userId is shared across the whole app and
 * reads back as null whenever the client is not logged in.
 */
namespace Lorvelin.Net.PlayFabImpl.Game
{
    using PlayFab;
    using PlayFab.ClientModels;
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;

    public class GameAPIClientImpl : INetGameAPIClient
    {
        /// <summary>
        /// This is the backing store for userId. Reading the field directly skips the logged-in
        /// check that the property applies.
        /// </summary>
        public static string _userId = null;
        /// <summary>
        /// Keys are interface types and values are concrete classes. Each concrete class needs a
        /// public parameterless constructor, because Activator.CreateInstance uses it.
        /// </summary>
        private Dictionary<Type, Type> _apis = new Dictionary<Type, Type>();

        public T GetAPI<T>() where T: INetGameAPI
        {
            Type type = null;
            // An interface with no entry throws NotImplementedException naming the type. This
            // includes any request made before Initialize has filled the table.
            if (!this._apis.TryGetValue(typeof(T), out type))
            {
                throw new NotImplementedException(typeof(T).ToString());
            }
            // The cast succeeds only if the registered class implements T. A wrong pairing in
            // Initialize is not caught at registration; it appears here as an
            // InvalidCastException.
            return (T) Activator.CreateInstance(type);
        }

        /// <summary>
        /// Entries are written through the indexer, so running Initialize again overwrites the same
        /// keys instead of throwing on duplicates.
        /// </summary>
        public void Initialize()
        {
            this._apis[typeof(ILoginAPI)] = typeof(LoginAPIImpl);
            this._apis[typeof(ILoginWithDeviceIdAPI)] = typeof(LoginWithDeviceIdAPIImpl);
            this._apis[typeof(IRegisterAPI)] = typeof(RegisterAPIImpl);
            this._apis[typeof(IInitPlayerAPI)] = typeof(InitPlayerAPIImpl);
            this._apis[typeof(IGetMailListAPI)] = typeof(GetMailListAPIImpl);
            this._apis[typeof(IGetMailAttachmentsAPI)] = typeof(GetMailAttachmentsAPIImpl);
            this._apis[typeof(IPVPWorldMatchAPI)] = typeof(PVPWorldMatchAPIImpl);
            this._apis[typeof(IBeginPVPBattleAPI)] = typeof(BeginPVPBattleAPIImpl);
            this._apis[typeof(IEndPVPBattleAPI)] = typeof(EndPVPBattleAPIImpl);
            this._apis[typeof(ISyncDataAPI)] = typeof(SyncDataAPIImpl);
            this._apis[typeof(IGetPVEChapterRewardsAPI)] = typeof(GetPVEChapterRewardsAPIImpl);
            this._apis[typeof(IGetPVEMissionRewardsAPI)] = typeof(GetPVEMissionRewardsAPIImpl);
            this._apis[typeof(IGetPlayerInfoAPI)] = typeof(GetPlayerInfoAPIImpl);
            this._apis[typeof(IUpdateRegularDataAPI)] = typeof(UpdateRegularDataAPIImpl);
            this._apis[typeof(IGetEnergyAPI)] = typeof(GetEnergyAPIImpl);
            this._apis[typeof(IReduceEnergyAPI)] = typeof(ReduceEnergyAPIImpl);
            this._apis[typeof(IPVPBotMatchAPI)] = typeof(PVPBotMatchAPIImpl);
            this._apis[typeof(IEndPVPBotBattleAPI)] = typeof(EndPVPBotBattleAPIImpl);
            this._apis[typeof(IGetGoldLadderAPI)] = typeof(GetGoldLadderAPIImpl);
            this._apis[typeof(IGetSilverLadderAPI)] = typeof(GetSilverLadderAPIImpl);
            this._apis[typeof(IGetBronzeLadderAPI)] = typeof(GetBronzeLadderAPIImpl);
            this._apis[typeof(IGetMMRLadderAPI)] = typeof(GetMMRLadderAPIImpl);
            this._apis[typeof(IPurchaseItemAPI)] = typeof(PurchaseItemAPIImpl);
            this._apis[typeof(IPurchaseGemAPI)] = typeof(PurchaseGemAPIImpl);
            this._apis[typeof(IConsumeItemAPI)] = typeof(ConsumeItemAPIImpl);
            this._apis[typeof(IOpenBoxAPI)] = typeof(OpenBoxAPIImpl);
            this._apis[typeof(IGetOnlineEnergyAPI)] = typeof(GetOnlineEnergyAPIImpl);
            this._apis[typeof(ISubstractOnlineEnergyAPI)] = typeof(SubstractOnlineEnergyAPIImpl);
            this._apis[typeof(IRefreshDailySoloInfoAPI)] = typeof(RefreshDailySoloInfoAPIImpl);
            this._apis[typeof(IGetDailySoloRanksAPI)] = typeof(GetDailySoloRanksAPIImpl);
            this._apis[typeof(ILorvelinLevelUpAPI)] = typeof(LorvelinLevelUpAPIImpl);
            this._apis[typeof(IPowerLevelUpAPI)] = typeof(PowerLevelUpAPIImpl);
            this._apis[typeof(IGetLoginRewardAPI)] = typeof(GetLoginRewardAPIImpl);
            this._apis[typeof(IConsumeEventOnlineEnergyAPI)] = typeof(ConsumeEventOnlineEnergyAPIImpl);
            this._apis[typeof(IResetProfileAPI)] = typeof(ResetProfileAPIImpl);
            this._apis[typeof(IUploadNicknameAPI)] = typeof(UploadNicknameAPIImpl);
            this._apis[typeof(IGetSimplifiedPlayerInfo)] = typeof(GetSimplifiedPlayerInfoAPIImpl);
            this._apis[typeof(IUploadSimplifiedPlayerInfo)] = typeof(UploadSimplifiedPlayerInfoAPIImpl);
            this._apis[typeof(IGetLastBattleLorvelinInfo)] = typeof(GetLastBattleLorvelinInfoAPIImpl);
            this._apis[typeof(IPVPActiveMatchAPI)] = typeof(PVPActiveMatchAPIImpl);
            this._apis[typeof(IGetInventoryAPI)] = typeof(GetInventoryAPIImpl);
            this._apis[typeof(ICheatAPI)] = typeof(CheatAPIImpl);
            this._apis[typeof(IGetCharacterRankAPI)] = typeof(GetCharacterRankImpl);
            this._apis[typeof(IUploadTitleDisplayName)] = typeof(UploadTitleDisplayNameImpl);
            this._apis[typeof(IGetServerDataAPI)] = typeof(GetServerDataAPIImpl);
            this._apis[typeof(IPurchaseEnergyAPI)] = typeof(PurchaseEnergyAPIImpl);
            this._apis[typeof(IConsumeTicketAPI)] = typeof(ConsumeTicketAPIImpl);
            this._apis[typeof(ILoginWithCustomIdAPI)] = typeof(LoginWithCustomIdAPIImpl);
            this._apis[typeof(ILoginWithFacebookAPI)] = typeof(LoginWithFacebookAPIImpl);
            this._apis[typeof(IAddGenericIdAPI)] = typeof(AddGenericIdAPIImpl);
            this._apis[typeof(IRemoveGenericIdAPI)] = typeof(RemoveGenericIdAPIImpl);
            this._apis[typeof(IGetUserIdsWithGenericIdsAPI)] = typeof(GetUserIdsWithGenericIdsAPIImpl);
            this._apis[typeof(IGetAccountInfoAPI)] = typeof(GetAccountInfoAPIImpl);
            this._apis[typeof(IGetUserStatisticsAPI)] = typeof(GetUserStatisticsAPIImpl);
            this._apis[typeof(IGetCatalogItemsAPI)] = typeof(GetCatalogItemsAPIImpl);
            this._apis[typeof(IGetStoreItemsAPI)] = typeof(GetStoreItemsAPIImpl);
            this._apis[typeof(ILinkCustomIdAPI)] = typeof(LinkCustomIdAPIImpl);
            this._apis[typeof(IUnlinkCustomIdAPI)] = typeof(UnlinkCustomIdAPIImpl);
            this._apis[typeof(ILinkFacebookAccountAPI)] = typeof(LinkFacebookAccountAPIImpl);
            this._apis[typeof(IGetUserCombinedInfoAPI)] = typeof(GetUserCombinedInfoAPIImpl);
            this._apis[typeof(IGetUserIdsWithFacebookIdsAPI)] = typeof(GetUserIdsWithFacebookIdsAPIImpl);
            this._apis[typeof(IUnlinkFacebookAccountAPI)] = typeof(UnlinkFacebookAccountAPIImpl);
            this._apis[typeof(ILinkDeviceIdAPI)] = typeof(LinkDeviceIdAPIImpl);
            this._apis[typeof(IUnlinkDeviceIdAPI)] = typeof(UnlinkDeviceIdAPIImpl);
            this._apis[typeof(IAddFriendRequestAPI)] = typeof(AddFriendRequestAPIImpl);
            this._apis[typeof(IConfirmMakeFriendAPI)] = typeof(ConfirmMakeFriendAPIImpl);
            this._apis[typeof(IAddFriendAPI)] = typeof(AddFriendAPIImpl);
            this._apis[typeof(IRemoveFriendAPI)] = typeof(RemoveFriendAPIImpl);
            this._apis[typeof(IGetFriendListAPI)] = typeof(GetFriendListAPIImpl);
            this._apis[typeof(IRemoveMailAPI)] = typeof(RemoveMailAPIImpl);
            this._apis[typeof(IGetRandomActivePlayersAPI)] = typeof(GetRandomActivePlayersAPIImpl);
            this._apis[typeof(IGetFriendGiftMailListAPI)] = typeof(GetFriendGiftMailListAPIImpl);
            this._apis[typeof(IGetFriendGiftRecordAPI)] = typeof(GetFriendGiftRecordAPIImpl);
            this._apis[typeof(ISendGiftToFriendAPI)] = typeof(SendGiftToFriendAPIImpl);
            this._apis[typeof(IReceiveGiftFromFriendAPI)] = typeof(ReceiveGiftFromFriendAPIImpl);
            // The settings are applied after the table is built and before onFinish, so a listener
            // that starts requests from onFinish already sees the title id. Note that 0x186a0 is
            // 100000.
            PlayFabSettings.TitleId = PlayFabConfig.TitleID;
            PlayFabSettings.RequestType = WebRequestType.UnityWww;
            PlayFabSettings.RequestTimeout = 0x186a0;
            // onFinish runs synchronously inside Initialize, so it must be assigned before
            // Initialize is called or it will not be seen.
            if (this.onFinish != null)
            {
                this.onFinish();
            }
        }

        public NetCallback onError { get; set; }

        public NetCallback onFinish { get; set; }

        /// <summary>
        /// The internal setter means only code in this assembly can change this flag.
        /// </summary>
        public bool initialized { get; internal set; }

        /// <summary>
        /// Reading the id clears the cached value whenever PlayFab reports no logged-in client, so
        /// an id from an earlier session is not returned after logout. The setter stores its value
        /// without that check, so an id set while logged out still reads back as null.
        /// </summary>
        public static string userId
        {
            get
            {
                if (!PlayFabClientAPI.IsClientLoggedIn())
                {
                    _userId = null;
                }
                return _userId;
            }
            set
            {
                _userId = value;
            }
        }
    }
}
