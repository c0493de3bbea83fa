// Stand-in for System.Net.WebClient in the game (a global type, so it is chosen over `using System.Net`): no run reaches an outside host; a download fails as when offline.
using System.Net;

public class WebClient : System.IDisposable
{
    public byte[] DownloadData(string address) => throw new WebException("No network: " + address, WebExceptionStatus.NameResolutionFailure);

    public void Dispose()
    {
    }
}
