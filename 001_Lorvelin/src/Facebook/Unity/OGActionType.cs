/*
 * Three action kinds. SEND comes first, so it is the default zero value.
 */
namespace Facebook.Unity
{
    public enum OGActionType
    {
        SEND,
        ASKFOR,
        TURN
    }
}
