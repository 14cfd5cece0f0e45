using System;
using UnityEngine;

/// <summary>
/// TimedDestroy.
/// Child for GameObject to possess.
/// Adding this object forces an object to die after a specified amount of time.
/// </summary>
[Serializable]
public class TimedDestroy : MonoBehaviour
{
    /// -- Members --

    /// <summary>
    /// public timeToLive
    /// </summary>
    public float TTL;

    /// -- Methods --

    /// <summary>
    /// Sets the default time to live.
    /// </summary>
    public TimedDestroy()
    {
        TTL = 2f;
    }

    /// <summary>
    /// Schedules the destruction of this instance after TTL seconds.
    /// </summary>
    public virtual void Destroy()
    {
        // Kill is invoked by name once after TTL seconds, so renaming Kill breaks the timer.
        Invoke("Kill", TTL);
    }

    public virtual void Kill()
    {
        // Removes the whole GameObject, not only this component.
        UnityEngine.Object.Destroy(gameObject);
    }
}
