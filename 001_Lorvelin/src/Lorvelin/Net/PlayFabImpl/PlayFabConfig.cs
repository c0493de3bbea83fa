/*
 * Holds the PlayFab title id as one static read-only string.
 */
namespace Lorvelin.Net.PlayFabImpl
{
    public static class PlayFabConfig
    {
        public static readonly string TitleID = "YOUR_TITLE_ID";
    }
}
