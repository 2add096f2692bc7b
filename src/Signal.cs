/*
 * A list of (GameObject, method name) targets. Send calls the named method on every target
 * through SendMessage with the given argument; renaming a target method breaks the hook.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Signal
{
    [Serializable]
    private struct Target
    {
        public GameObject gameObject;
        public string method;
    }

    private List<Target> targets = new List<Target>();

    public void AddTarget(GameObject target, string method)
    {
        targets.Add(new Target { gameObject = target, method = method });
    }

    /// <summary>
    /// Removes one registration of that target and method; nothing happens when there is none.
    /// </summary>
    public void RemoveTarget(GameObject target, string method)
    {
        int index = targets.FindIndex(t => t.gameObject == target && t.method == method);
        if (index >= 0)
        {
            targets.RemoveAt(index);
        }
    }

    /// <summary>
    /// Sends to a copy of the list, so handlers may add or remove targets; destroyed targets are skipped.
    /// </summary>
    public void Send(object arg)
    {
        foreach (Target t in targets.ToArray())
        {
            if (t.gameObject != null)
            {
                t.gameObject.SendMessage(t.method, arg);
            }
        }
    }
}
