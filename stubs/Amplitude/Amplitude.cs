// Stand-in for the Amplitude analytics SDK: record only; logged events and revenue stay in Amplitude.Instance.events (one log line each)
// while not opted out. The opt-out is kept on the device between starts (in PlayerPrefs), as the SDK keeps it.
using System.Collections.Generic;
using UnityEngine;

public class Amplitude
{
    static Amplitude instance;
    public static Amplitude Instance => instance ?? (instance = new Amplitude());

    public bool logging;
    public string apiKey, userId;
    public bool sessionEvents;
    public bool optOut => PlayerPrefs.GetInt("Amplitude.optOut", 0) == 1;
    public Dictionary<string, object> userProperties = new Dictionary<string, object>();
    public readonly List<KeyValuePair<string, object>> events = new List<KeyValuePair<string, object>>();

    public void init(string apiKey) => this.apiKey = apiKey;
    public void trackSessionEvents(bool track) => sessionEvents = track;
    public void setUserId(string userId) => this.userId = userId;
    public void setOptOut(bool optOut) => PlayerPrefs.SetInt("Amplitude.optOut", optOut ? 1 : 0);
    public void setUserProperties(IDictionary<string, object> properties)
    {
        foreach (var p in properties) userProperties[p.Key] = p.Value;
    }

    public void logEvent(string eventType, IDictionary<string, object> properties) => Record(eventType, new Dictionary<string, object>(properties));
    public void logRevenue(string productId, int quantity, double price) => logRevenue(productId, quantity, price, null, null);
    public void logRevenue(string productId, int quantity, double price, string receipt, string receiptSignature) =>
        Record("revenue_amount", new Dictionary<string, object> { ["productId"] = productId, ["quantity"] = quantity, ["price"] = price, ["receipt"] = receipt });

    void Record(string eventType, object data)
    {
        if (optOut) return;
        events.Add(new KeyValuePair<string, object>(eventType, data));
        Debug.Log("[Amplitude] " + eventType);
    }
}
