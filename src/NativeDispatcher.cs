/*
 * Hands events from the native plugins to the game by name: the handler registered under an
 * event name gets the event's text. A handler may remove itself while it runs.
 */
using System;
using System.Collections.Generic;

public class NativeDispatcher : Manager<NativeDispatcher>
{
    protected Dictionary<string, Action<string>> handlers = new Dictionary<string, Action<string>>();

    public static NativeDispatcher Instance
    {
        get { return Get(); }
    }

    /// <summary>
    /// Registers the handler of an event, replacing an earlier one.
    /// </summary>
    public void RegisterEvent(string eventName, Action<string> handler)
    {
        handlers[eventName] = handler;
    }

    public void RemoveEvent(string eventName)
    {
        handlers.Remove(eventName);
    }

    /// <summary>
    /// Called by the native side: passes the text to the event's handler, if one is registered.
    /// </summary>
    public void DispatchEvent(string eventName, string text)
    {
        Action<string> handler;
        if (handlers.TryGetValue(eventName, out handler))
        {
            handler(text);
        }
    }
}
