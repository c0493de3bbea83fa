namespace Lorvelin.Net.PlayFabImpl
{
    /// <summary>
    /// User read only data keys. These data are read only data, only managed by server.
    /// Client can't modify it.
    /// </summary>
    /// <seealso cref="UserDataKeys"/>
    public static class UserReadOnlyDataKeys
    {
        /// <summary>
        /// The Level of user, as same as the player record level.
        /// </summary>
        public const string LEVEL = "Level";
       
        /// <summary>
        /// The experience of user, as same as the player record exp.
        /// </summary>
        public const string EXPERIENCE = "Experience";

        /// <summary>
        /// PVE progress information. Detail <see cref="PVEProgress"/>
        /// </summary>
        public const string PVE_PROGRESS = "PVEProgressInfo";

        /// <summary>
        /// Symbol collections. A Json of symbol id to acquired times.
        /// </summary>
        public const string SYMBOL_COLLECTION = "Symbols";

        /// <summary>
        /// Lorvelin collections. Format "Type.Level.Color"
        /// </summary>
        public const string LORVELIN_COLLECTION = "LorvelinCharacters";
        
        /// <summary>
        /// Power collections. Format, a Json of power id to power information json.
        /// </summary>
        public const string POWER_COLLECTION = "Powers";

        /// <summary>
        /// Box reward tracker.
        /// </summary>
        public const string BOX_REWARD_TRACKER = "BoxRewardTracker";

        /// <summary>
        /// Box reward track next pickup times.
        /// </summary>
        public const string BOX_REWARD_TRACKER_NEXT_PICK_TIMES = "BoxRewardTrackerNextPickTimes";

        /// <summary>
        /// PVE chapter reward record.
        /// </summary>
        public const string PVE_CHATER_REWARD_RECORD = "PVEAllStarRewardTrack";

        /// <summary>
        /// Login reward information.
        /// </summary>
        public const string LOGIN_REWARD_INFO = "LoginReward";

        /// <summary>
        /// The tutorial progress.
        /// </summary>
        public const string TUTORIAL_PROGRESS = "TutorialProgress";
        /// <summary>
        /// data key of gift send info , count
        /// </summary>
        public const string GIFT_SEND_INFO = "SendGiftCount";
        /// <summary>
        /// data key of gift receive infomation, count
        /// </summary>
        public const string GIFT_RECEIVE_INFO = "ReceiveGiftCount";
        /// <summary>
        /// data key speccity which giftes has been sent to friends
        /// </summary>
        public const string GIFT_SEND_RECORD_INFO = "SendGiftRecord";
    }
}
