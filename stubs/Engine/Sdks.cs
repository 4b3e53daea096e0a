// Stand-in for the TalkingData analytics SDK, and empty namespaces for imports that the scripts
// name but use nothing of (Unity's Analytics, XR and WebCam, DOTween).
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

namespace UnityEngine.Analytics { internal static class Placeholder { } }
namespace UnityEngine.XR.iOS { internal static class Placeholder { } }
namespace UnityEngine.XR.WSA.WebCam { internal static class Placeholder { } }
namespace DG.Tweening { internal static class Placeholder { } }
