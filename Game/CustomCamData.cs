/*
 * Serializable record of a named camera setup: position, rotation, a free-camera flag and min/max
 * bounds.
 */
using UnityEngine;
using System;

[Serializable()] 
public class CustomCamData {

    public string name;
    public Vector3 camPos;
    public Vector3 camRot;
    
    public bool freeCam = true;
    
    public Vector3 camMin;
    public Vector3 camMax;

	public CustomCamData() {
	}
	/// <summary>
	/// Defaults to a free camera whose bounds sit at float's extremes, the widest range a Vector3
	/// can hold.
	/// </summary>
	public CustomCamData(string _name, Vector3 _camPos, Vector3 _camRot) {
		name = _name;
		camPos = _camPos;
		camRot = _camRot;
		freeCam = true;
		camMin = new Vector3(float.MinValue, float.MinValue, float.MinValue);
		camMax = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
	}
	public CustomCamData(string _name, Vector3 _camPos, Vector3 _camRot, bool _freeCam, Vector3 _camMin, Vector3 _camMax) {
		name = _name;
		camPos = _camPos;
		camRot = _camRot;
		freeCam = _freeCam;
		camMin = _camMin;
		camMax = _camMax;
	}
}
