/*
 * Base contract that the other result interfaces extend: error text, a parsed dictionary, the raw
 * response string and a cancelled flag.
 */
namespace Facebook.Unity
{
    using System.Collections.Generic;

    public interface IResult
    {
        string Error { get; }

        IDictionary<string, object> ResultDictionary { get; }

        string RawResult { get; }

        bool Cancelled { get; }
    }
}
