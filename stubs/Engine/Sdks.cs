// Stand-in for the TalkingData analytics SDK.
using System.Collections.Generic;
using UnityEngine;

public static class TalkingDataGA
{
    /// <summary>The events sent in this run, in order.</summary>
    public static readonly List<KeyValuePair<string, Dictionary<string, object>>> events = new List<KeyValuePair<string, Dictionary<string, object>>>();

    public static void OnEvent(string actionId, Dictionary<string, object> parameters)
    {
        events.Add(new KeyValuePair<string, Dictionary<string, object>>(actionId, parameters));
        var text = new List<string>();
        foreach (var p in parameters)
            text.Add(p.Key + "=" + p.Value);
        Debug.Log("TalkingDataGA.OnEvent: " + actionId + " {" + string.Join(", ", text) + "}");
    }
}
