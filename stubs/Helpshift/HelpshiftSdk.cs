// Stand-in for the Helpshift support SDK: install only records the configuration; there is no support desk.
namespace Helpshift
{
    public class HelpshiftSdk
    {
        static HelpshiftSdk instance;
        public string apiKey, domainName, appId;

        public static HelpshiftSdk getInstance() => instance ?? (instance = new HelpshiftSdk());

        public void install(string apiKey, string domainName, string appId)
        {
            this.apiKey = apiKey;
            this.domainName = domainName;
            this.appId = appId;
        }
    }
}
