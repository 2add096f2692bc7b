// Stand-in for the analytics service: nothing is sent, each event is written to Debug.Log.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Each event becomes one log line of its type and key=value pairs; Initialize ignores apiKey.
/// </summary>
public class VoidOmniataImplementation : OmniataImplementation
{
    public override void Initialize(string apiKey, string userId)
    {
        Debug.Log("Analytics init: user " + userId);
    }

    public override void TrackSessionBegin()
    {
        Debug.Log("Analytics session begin");
    }

    protected override void SendEvent(string eventType, Dictionary<string, string> parameters)
    {
        List<string> fields = new List<string>();
        foreach (KeyValuePair<string, string> pair in parameters)
        {
            fields.Add(pair.Key + "=" + pair.Value);
        }
        Debug.Log("Analytics event " + eventType + " {" + string.Join(", ", fields.ToArray()) + "}");
    }
}
