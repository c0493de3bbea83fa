/*
 * Share dialog display modes. AUTOMATIC comes first, so it is the default zero value.
 */
namespace Facebook.Unity
{
    public enum ShareDialogMode
    {
        AUTOMATIC,
        NATIVE,
        WEB,
        FEED
    }
}
