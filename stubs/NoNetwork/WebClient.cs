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

    // The answer (or the failure) arrives on a later frame, as over a network.
    public event System.Action<object, DownloadDataCompletedEventArgs> DownloadDataCompleted;

    public void DownloadDataAsync(System.Uri address)
    {
        var done = new DownloadDataCompletedEventArgs();
        try { done.Result = DownloadData(address.OriginalString); }
        catch (WebException e) { done.Error = e; }
        StubLoop.Later(() => DownloadDataCompleted?.Invoke(this, done));
    }

    public void Dispose()
    {
    }
}

public class DownloadDataCompletedEventArgs : System.EventArgs
{
    public byte[] Result { get; internal set; }
    public System.Exception Error { get; internal set; }
    public bool Cancelled => false;
}
