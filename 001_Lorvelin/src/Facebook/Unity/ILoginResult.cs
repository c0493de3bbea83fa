/*
 * Result contract that adds the access token obtained at login to IResult.
 */
namespace Facebook.Unity
{
    public interface ILoginResult : IResult
    {
        AccessToken AccessToken { get; }
    }
}
