/*
 * Bobs the object's local height along a sine wave and swings one Euler angle back and forth on
 * every frame. Start caches the transform and the starting local position, which Update relies on,
 * so Start must run first. Update rebuilds the height from that cached start and uses the axis
 * field to pick which angle to drive.
 */
using UnityEngine;
using System;


[System.Serializable]
public class Drakkar : MonoBehaviour {
	
	public Transform trans; 
	public Vector3 initPos; 
	/// <summary>
	/// Height swing in local units. With the defaults 0.75 and 1.5, y moves between initPos.y -
	/// 0.75 and initPos.y + 0.75, one cycle every 2π/1.5 ≈ 4.19 seconds.
	/// </summary>
	public float amplitude; 
	public float frequency; 
	public float phase;     
	public float rotAmplitude; 
	public float rotFrequency;  
	/// <summary>
	/// These are the two ends of the angle swing in degrees. Both default to 1.5, so unchanged
	/// defaults leave the angle fixed.
	/// </summary>
	public float rotMax;    
	public float rotMin;    
	public float rotPhase;  
	public RotAxis axis;    
	public bool localRot;   
	
	public Drakkar()  {
		this.amplitude = 0.75f;
		this.frequency = 1.5f;
		this.rotAmplitude = 0.75f;
		this.rotFrequency = 1.5f;
		this.rotMax = 1.5f;
		this.rotMin = 1.5f;
		this.axis = RotAxis.ROT_Z;
	}
	
	public virtual void  Start()  {
		this.trans = this.transform;
		this.initPos = this.trans.localPosition;
	}
	
	public virtual void  Update()  {
		// Computed from the cached start rather than the current position, so the bob never
		// drifts; x and z are left untouched.
		float y = this.initPos.y + this.amplitude * Mathf.Sin(this.frequency * Time.time + this.phase);
		Vector3 localPosition = this.trans.localPosition;
		float angle;
		
		Vector3 eulerAnglesX;
		
		Vector3 eulerAnglesY;
		
		Vector3 eulerAnglesZ;
		localPosition.y = y;
		this.trans.localPosition = localPosition;
		RotAxis axis = this.axis;
		if (axis == RotAxis.ROT_X) {
			if (this.localRot) {
				// The sine is mapped to 0..1 and scaled by rotAmplitude, so the angle runs from
				// rotMax toward rotMin. With rotMax 10, rotMin 20 and rotAmplitude 1, a sine of 1
				// gives 20 and a sine of -1 gives 10; with rotAmplitude 0.75 it stops at 17.5.
				angle = Mathf.Lerp(this.rotMax, this.rotMin, this.rotAmplitude * (Mathf.Sin(this.rotFrequency * Time.time + this.rotPhase) + 1f) * 0.5f);
				// Only the chosen component is replaced; the other two keep their current values.
				eulerAnglesX = this.trans.eulerAngles;
				eulerAnglesX.x = angle;
				this.trans.eulerAngles = eulerAnglesX;
			} else {
				float localAngle = Mathf.Lerp(this.rotMax, this.rotMin, this.rotAmplitude * (Mathf.Sin(this.rotFrequency * Time.time + this.rotPhase) + 1f) * 0.5f);
				Vector3 localEulerAngles = this.trans.localEulerAngles;
				localEulerAngles.x = localAngle;
				this.trans.localEulerAngles = localEulerAngles;
			}
		} else if (axis == RotAxis.ROT_Y) {
			if (this.localRot) {
				angle = Mathf.Lerp(this.rotMax, this.rotMin, this.rotAmplitude * (Mathf.Sin(this.rotFrequency * Time.time + this.rotPhase) + 1f) * 0.5f);
				eulerAnglesY = this.trans.eulerAngles;
				eulerAnglesY.y = angle;
				this.trans.eulerAngles = eulerAnglesY;
			} else {
				float localAngle = Mathf.Lerp(this.rotMax, this.rotMin, this.rotAmplitude * (Mathf.Sin(this.rotFrequency * Time.time + this.rotPhase) + 1f) * 0.5f);
				Vector3 localEulerAngles = this.trans.localEulerAngles;
				localEulerAngles.y = localAngle;
				this.trans.localEulerAngles = localEulerAngles;
			}
		} else if (axis == RotAxis.ROT_Z) {
			if (this.localRot) {
				angle = Mathf.Lerp(this.rotMax, this.rotMin, this.rotAmplitude * (Mathf.Sin(this.rotFrequency * Time.time + this.rotPhase) + 1f) * 0.5f);
				eulerAnglesZ = this.trans.eulerAngles;
				eulerAnglesZ.z = angle;
				this.trans.eulerAngles = eulerAnglesZ;
			} else {
				float localAngle = Mathf.Lerp(this.rotMax, this.rotMin, this.rotAmplitude * (Mathf.Sin(this.rotFrequency * Time.time + this.rotPhase) + 1f) * 0.5f);
				Vector3 localEulerAngles = this.trans.localEulerAngles;
				localEulerAngles.z = localAngle;
				this.trans.localEulerAngles = localEulerAngles;
			}
		} else {
		}
	}
	
	public virtual void  Main()  {
	}
}
