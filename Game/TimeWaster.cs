using UnityEngine;

/// <summary>
/// Add this script to a GameObject and you can waste time, just adjust the property in Inspector, then it will
/// waste cpu time when the gameobject is enabled.
/// it's very convenient to simulate CPU fill rate.
/// </summary>
public class TimeWaster : MonoBehaviour
{
    /// <summary>
    /// Seconds, not milliseconds, since it is compared with realtimeSinceStartup.
    /// </summary>
    public float mSecs;

    // Use this for initialization
    void Start()
    {
    
    }
    
    // Update is called once per frame
    void Update()
    {
        if (mSecs > 0)
        {
            float start = Time.realtimeSinceStartup;

            // Busy-waits, blocking the main thread for mSecs seconds of real time every frame.
            while (Time.realtimeSinceStartup - start < mSecs)
            {
            }
        }
    }
}
