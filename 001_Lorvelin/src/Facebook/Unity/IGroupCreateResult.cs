/*
 * Result contract that adds the identifier of a created group to IResult.
 */
namespace Facebook.Unity
{
    public interface IGroupCreateResult : IResult
    {
        string GroupId { get; }
    }
}
