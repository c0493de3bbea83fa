// Stand-in for System.Net.WebClient in the game (a global type, so it is chosen over `using System.Net`): no run reaches an outside host.
// The exchange-rate service's USD rates (the address AnalyticsLogger names) are answered in process from rates.json kept here;
// any other address fails as when offline.
using System.IO;
using System.Net;

public class WebClient : System.IDisposable
{
    const string UsdRates = "http://api.fixer.io/latest?base=USD";

    public byte[] DownloadData(string address)
    {
        if (address != UsdRates) throw new WebException("No network: " + address, WebExceptionStatus.NameResolutionFailure);
        using (var rates = typeof(WebClient).Assembly.GetManifestResourceStream("NoNetwork.rates.json"))
        using (var bytes = new MemoryStream())
        {
            rates.CopyTo(bytes);
            return bytes.ToArray();
        }
    }

    public void Dispose()
    {
    }
}
