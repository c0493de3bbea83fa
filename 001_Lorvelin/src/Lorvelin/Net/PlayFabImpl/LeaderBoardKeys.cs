/*
 * Leaderboard names as string constants, so every caller uses the same exact spelling.
 */
namespace Lorvelin.Net.PlayFabImpl
{
    public static class LeaderBoardKeys
    {
        /// <summary>
        /// Same value as UserStatisticsKeys.DAILY_SOLO_POINT. It differs from DAILY_SOLO below.
        /// </summary>
        public const string DAILY_INTERVAL_CHALLENGE_POINT = "DailyIntervalChallengePoint";
        public const string DAILY_SOLO = "DailySolo";
        public const string DUEL_POINT = "DuelPoint";
        public const string MMR = "MMR";
        public const string PVP_WIN = "PVPWinning";
        public const string PVP_LOSE = "PVPLosing";
        public const string PVP_LADDER_GOLD = "PVPRankGold";
        public const string PVP_LADDER_SILVER = "PVPRankSilver";
        public const string PVP_LADDER_BRONZE = "PVPRankBronze";
        /// <summary>
        /// Same value as UserStatisticsKeys.TOURNAMENT_POINT, so the two must change together.
        /// </summary>
        public const string TOURNAMENT_POINT_1 = "TournamentPoint_1";
    }
}
