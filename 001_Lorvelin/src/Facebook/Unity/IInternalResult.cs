/*
 * Internal extension of IResult that also carries a callback identifier string.
 */
namespace Facebook.Unity
{
    internal interface IInternalResult : IResult
    {
        string CallbackId { get; }
    }
}
