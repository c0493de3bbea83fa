// Stand-in for the Adjust SDK (com.adjust.sdk): analytics, record only; tracked events stay in Adjust.trackedEvents.
using System.Collections.Generic;

namespace com.adjust.sdk
{
    public class AdjustEvent
    {
        public string eventToken;
        public double? revenue;
        public string currency;

        public AdjustEvent(string eventToken)
        {
            this.eventToken = eventToken;
        }

        public void setRevenue(double amount, string currency)
        {
            revenue = amount;
            this.currency = currency;
        }
    }

    public class Adjust
    {
        public static readonly List<AdjustEvent> trackedEvents = new List<AdjustEvent>();

        public static void trackEvent(AdjustEvent adjustEvent) => trackedEvents.Add(adjustEvent);
    }
}
