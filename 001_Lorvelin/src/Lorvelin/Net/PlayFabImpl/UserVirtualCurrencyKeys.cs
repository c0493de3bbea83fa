namespace Lorvelin.Net.PlayFabImpl
{
    /// <summary>
    /// User virtual currency keys.
    /// </summary>
    public static class UserVirtualCurrencyKeys
    {
        /// <summary>
        /// Gold key.
        /// </summary>
        public const string GOLD = "SC";

        /// <summary>
        /// Gem key.
        /// </summary>
        public const string GEM = "HC";

        /// <summary>
        /// Energy key.
        /// </summary>
        public const string ENERGY = "AP";

        /// <summary>
        /// Like the others, a two-letter currency code, separate from the ENERGY balance.
        /// </summary>
        public const string ONLINE_ENERGY = "OE";
    }
}
