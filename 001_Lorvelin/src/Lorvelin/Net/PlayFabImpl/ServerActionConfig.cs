/*
 * Action name strings for game operations, one constant per operation, so callers pick a constant
 * instead of spelling the name. The values mix camelCase and PascalCase and do not always follow
 * the constant names, so each must be copied exactly.
 */
namespace Lorvelin.Net.PlayFabImpl
{
    public static class ServerActionConfig
    {
        /// <summary>
        /// Values are case-sensitive strings. "login" and "Login" would not be the same action.
        /// </summary>
        public const string LOGIN = "login";
        public const string INIT_PLAYER = "initPlayer";
        public const string READ_ONLY_DATA = "ReadOnlyData";
        public const string BATTLE = "battle";
        public const string REGISTER = "registerWithPlayfabID";
        public const string WORLD_MATCH = "matchMaking";
        public const string PVP_ACTIVE_MATCH = "activeMatchMaking";
        public const string START_CHALLENGE = "startChallenge";
        /// <summary>
        /// Pairs with START_CHALLENGE. The bot versions below follow the same start and finish
        /// pattern with a Robot suffix.
        /// </summary>
        public const string FINISH_CHALLENGE = "finishChallenge";
        public const string UPDATE_USER_DATA = "updateUserData";
        public const string GET_USER_INVENTORY = "getUserInventory";
        public const string SYNC_USER_DATA = "syncData";
        public const string GTE_PVE_MISSION_REWARD_MAIL = "pveNormalServerReward";
        public const string GET_PVE_REWARD = "getReward";
        public const string GET_USER_STATISTICS = "getUserStatistics";
        public const string GET_PVE_CHAPTER_REWARD_MAIL = "pveAllStarReward";
        public const string GET_MAIL_LIST = "getMails";
        public const string GET_PLYAER_STATISTIC_VERSIONS = "getPlayerStatisticVersions";
        public const string UPDATE_REGULAR_DATA = "regularDataUpdate";
        public const string PVP_BOT_MATCH = "startChallengeRobot";
        public const string PVP_END_BOT_BATTLE = "finishChallengeRobot";
        public const string OPEN_BOX_REWARDS = "openBoxReward";
        public const string EVENT_UPDATE_DAILY_SOLO = "updateDailySolo";

        /// <summary>
        /// LORVELIN_LEVEL_UP and POWER_LEVEL_UP hold the identical string "levelUp", so the two
        /// cannot be told apart by value alone.
        /// </summary>
        public const string LORVELIN_LEVEL_UP = "levelUp";
        public const string POWER_LEVEL_UP = "levelUp";

        public const string GET_LOGIN_REWARD = "getLoginReward";
        public const string CONSUME_EVENT_ONLINE_ENERGY = "eventConsume";

        /// <summary>
        /// The constant name and its value differ: a profile reset is sent under the deletePlayers
        /// action name.
        /// </summary>
        public const string RESET_PROFILE = "deletePlayers";

        public const string GET_SIMPLIFIED_PLAYER_INFO = "queryPlayersInfo";
        public const string GET_PLAYER_BATTLE_LORVELIN_INFO = "getLatestBattleLorvelinInfo";

        public const string GET_CHEAT_MODIFY_ITEMS = "modifyItems";

        /// <summary>
        /// The energy purchase uses the AP string, the same value as
        /// UserVirtualCurrencyKeys.ENERGY.
        /// </summary>
        public const string BUY_ENERGY = "buyAP";
        public const string CONSUMEAPTICKET = "consumeAPTicket";

        //Friends
        public const string ADD_FRIEND_REQUEST = "AddFriendRequest";
        /// <summary>
        /// Friend actions use PascalCase values while the random-player and gift actions use
        /// camelCase, so none can be derived from the constant name.
        /// </summary>
        public const string CONFIRM_MAKE_FRIEND = "ConfirmMakeFriends";
        public const string GET_RANDOM_ACTIVE_PLAYERS = "getRandomActivePlayers";

        public const string REMOVE_FRIEND = "RemoveFriend";

        /// <summary>
        /// Sending and receiving gifts are separate actions, paired like the challenge start and
        /// finish entries.
        /// </summary>
        public const string SEND_FRIEND_GIFT = "sendGiftToFriend";
        public const string RECEIVE_FRIEND_GIFT = "receiveGiftFromFriend";
    }
}
