namespace Lorvelin.Net.PlayFabImpl
{
    /// <summary>
    /// User data keys. These data's ownership is user or client.
    /// </summary>
    public static class UserDataKeys
    {
        /// <summary>
        /// User's nick name.
        /// </summary>
        public const string NICK_NAME = "NickName";
        /// <summary>
        /// The icon identifier of user head icon.
        /// </summary>
        public const string ICON_ID = "IconId";
        /// <summary>
        /// The icon url of user head icon, if icon id is 0.
        /// </summary>
        public const string ICON_URL = "IconUrl";
        /// <summary>
        /// The tutorial progress.
        /// </summary>
        public const string TUTORIAL_PROGRESS = "TutorialProgress";        
        /// <summary>
        /// Whether player has rated.
        /// </summary>
        public const string HAS_RATED = "HasRated";
    }
}
