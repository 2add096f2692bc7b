/*
 * Base of the analytics service connections the analytics manager adds to its GameObject. While
 * ProcessEvents is off (during a run) tracked events wait in a queue; turning it back on sends
 * them in order. A subclass initializes the service, begins its sessions and sends each event.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class OmniataImplementation : MonoBehaviour
{
    protected bool processEvents = true;
    protected List<KeyValuePair<string, Dictionary<string, string>>> pendingEvents = new List<KeyValuePair<string, Dictionary<string, string>>>();

    public bool ProcessEvents
    {
        get { return processEvents; }
        set
        {
            processEvents = value;
            if (value)
            {
                foreach (KeyValuePair<string, Dictionary<string, string>> e in pendingEvents)
                {
                    SendEvent(e.Key, e.Value);
                }
                pendingEvents.Clear();
            }
        }
    }

    public abstract void Initialize(string apiKey, string userId);

    public abstract void TrackSessionBegin();

    public void TrackEvent(string eventType, Dictionary<string, string> parameters)
    {
        if (processEvents)
        {
            SendEvent(eventType, parameters);
        }
        else
        {
            pendingEvents.Add(new KeyValuePair<string, Dictionary<string, string>>(eventType, parameters));
        }
    }

    protected abstract void SendEvent(string eventType, Dictionary<string, string> parameters);
}
