namespace Lorvelin.Net.PlayFabImpl
{
    /// <summary>
    /// User statistics data keys.
    /// </summary>
    public static class UserStatisticsKeys
    {
        /// <summary>
        /// Daily solo point key.
        /// </summary>
        public const string DAILY_SOLO_POINT = "DailyIntervalChallengePoint";

        // PvP
        /// <summary>
        /// PvP '-' times.
        /// </summary>
        public const string PVP_LOSE_COUNT = "PVPLosing";

        /// <summary>
        /// PvP '+' times.
        /// </summary>
        public const string PVP_WIN_COUNT = "PVPWinning";

        // PVP_Duel
        /// <summary>
        /// Player's point.
        /// </summary>
        public const string DUEL_POINT = "DuelPoint";
        
        /// <summary>
        /// Player's Tournament point.
        /// </summary>
        public const string TOURNAMENT_POINT = "TournamentPoint_1";
    }
}
