// Stand-in for Google Analytics v4 for Unity (GoogleAnalyticsV4, EventHitBuilder; global namespace):
// nothing is sent; every hit is recorded as a line in GoogleAnalyticsV4.Hits, e.g. "event|UI|OpenApp|IsByNotification|1".
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour
{
    /// <summary>The hits logged, in order, as kind|field|field...</summary>
    public static readonly List<string> Hits = new List<string>();

    static void Hit(params object[] parts)
    {
        var s = new string[parts.Length];
        // Parts are formatted in invariant culture, and a null becomes empty text, so a price of
        // 1.5 logs as 1.5 in any locale and an unset label logs as an empty field.
        for (int i = 0; i < parts.Length; i++) s[i] = System.Convert.ToString(parts[i], CultureInfo.InvariantCulture);
        Hits.Add(string.Join("|", s));
    }

    public void LogEvent(EventHitBuilder builder) => Hit("event", builder.Category, builder.Action, builder.Label, builder.Value);
    public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value) => Hit("event", eventCategory, eventAction, eventLabel, value);
    public void LogScreen(string title) => Hit("screen", title);
    public void LogException(string exceptionDescription, bool isFatal) => Hit("exception", exceptionDescription, isFatal);
    public void LogItem(string transID, string name, string sku, string category, double price, long quantity) => Hit("item", transID, name, sku, category, price, quantity);
    public void LogTransaction(string transID, string affiliation, double revenue, double tax, double shipping) => Hit("transaction", transID, affiliation, revenue, tax, shipping);
    public void StopSession() => Hit("session", "stop");
}

public class EventHitBuilder
{
    internal string Category, Action, Label;
    internal long Value;
    public EventHitBuilder SetEventCategory(string eventCategory) { Category = eventCategory; return this; }
    public EventHitBuilder SetEventAction(string eventAction) { Action = eventAction; return this; }
    public EventHitBuilder SetEventLabel(string eventLabel) { Label = eventLabel; return this; }
    public EventHitBuilder SetEventValue(long eventValue) { Value = eventValue; return this; }
}
