using System;
using UnityEngine;
using Boo.Lang.Runtime;

/// <summary>
/// Shows an average frame rate per interval instead of per-frame values.
/// </summary>
[Serializable]
public class FPS : MonoBehaviour {
     // Attach this to a GUIText to make a frames/second indicator.
     //
     // It calculates frames/second over each updateInterval,
     // so the display does not keep changing wildly.

	public float updateInterval = 0.5f;

	float accum = 0.0f; // FPS accumulated over the interval
	int frames = 0; // Frames drawn over the interval
	float timeleft; // Left time for current interval

	public virtual void Start()
	{
		if( !GetComponent<GUIText>() )
		{
			print ("FramesPerSecond needs a GUIText component!");
			enabled = false;
			return;
		}
		timeleft = updateInterval;
	}

	public virtual void Update()
	{
		timeleft -= Time.deltaTime;
		// Adds the instantaneous rate scaled by timeScale; averaging over frames smooths spikes,
		// e.g. 30 frames each at 60 fps show 60.00.
		accum += Time.timeScale/Time.deltaTime;
		++frames;

		// Interval ended - update GUI text and start new interval
		if( timeleft <= 0.0 )
		{
			// display two fractional digits (f2 format)
			guiText.text = RuntimeServices.op_Addition(string.Empty, (accum/frames).ToString("f2"));
			timeleft = updateInterval;
			accum = 0.0f;
			frames = 0;
		}
	}
}
