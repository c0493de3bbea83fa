/*
 * Result contract that adds a numeric error code, stored as a long, to IResult.
 */
namespace Facebook.Unity
{
    public interface IPayResult : IResult
    {
        long ErrorCode { get; }
    }

}
