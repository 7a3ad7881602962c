using System;
using UnityEngine;

// Base of the game's managers: one instance each, reachable through Singleton<T>.instance.
public class Singleton<T> : MonoBehaviour where T : Singleton<T>
{
    public static T instance;
    public static bool instance_Initialised
    {
        get { return instance != null; }
    }

    private static Action whenInitialized;

    // Runs the callback now if the instance is up, else as soon as it comes up.
    public static void WhenInitialized(Action callback)
    {
        if (instance_Initialised)
        {
            callback();
        }
        else
        {
            whenInitialized += callback;
        }
    }

    protected virtual void Awake()
    {
        PerformCommonAwakeFunctions();
    }

    // Takes the instance unless another copy holds it already, then runs the waiting callbacks.
    protected void PerformCommonAwakeFunctions()
    {
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }

        instance = (T)this;

        Action callbacks = whenInitialized;
        whenInitialized = null;
        if (callbacks != null)
        {
            callbacks();
        }
    }
}
