/*
 * Groups a WebRequest, its WebResponse and an error message into one object, with the constructor
 * starting all three as null.
 */
using System.Net;

namespace Lorvelin.Network.WebExtension
{
    public class RequestState
    {
        public WebRequest webRequest;
        public WebResponse webResponse;
        public string errorMessage;

        public RequestState()
        {
            webRequest = null;
            webResponse = null;
            errorMessage = null;
        }
    }
}
