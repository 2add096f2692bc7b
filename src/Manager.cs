/*
 * Base of the scene's singleton managers: the instance registers itself in Awake and Get()
 * returns it while it lives; OnDestroy forgets it.
 */
using UnityEngine;

public class Manager<T> : MonoBehaviour where T : Manager<T>
{
    private static T instance;

    /// <summary>
    /// The awake, live instance, or null when none is awake or it was destroyed.
    /// </summary>
    public static T Get()
    {
        return instance != null ? instance : null;
    }

    protected virtual void Awake()
    {
        instance = (T)this;
    }

    protected virtual void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }
}
