using UnityEngine;
using System;


/// <summary>
/// Bobs the object around its start height and rocks it about one axis.
/// </summary>
[System.Serializable]
public class Drakkar : MonoBehaviour {
	
	public Transform trans; 
	public Vector3 initPos; 
	public float amplitude; 
	public float frequency; 
	public float phase;     
	public float rotAmplitude; 
	public float rotFrequency;  
	public float rotMax;    
	public float rotMin;    
	public float rotPhase;  
	public RotAxis axis;    
	public bool localRot;   
	
	/// <summary>
	/// Inspector values override these. With rotMax equal to rotMin the angle stays at 1.5 until
	/// one of them changes.
	/// </summary>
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
		// Only y is driven. Amplitude 0.75 and frequency 1.5 give ±0.75 around the start height,
		// one cycle about every 4.2 seconds.
		float y = this.initPos.y + this.amplitude * Mathf.Sin(this.frequency * Time.time + this.phase);
		Vector3 vector = this.trans.localPosition;
		float num;
		
		Vector3 vector2;
		
		Vector3 vector3;
		
		Vector3 vector4;
		vector.y = y;
		this.trans.localPosition = vector;
		RotAxis axis = this.axis;
		if (axis == RotAxis.ROT_X) {
			if (this.localRot) {
				// (sin+1)*0.5 runs from 0 to 1. Scaled by rotAmplitude 0.75, the angle moves from
				// rotMax three quarters of the way to rotMin.
				num = Mathf.Lerp(this.rotMax, this.rotMin, this.rotAmplitude * (Mathf.Sin(this.rotFrequency * Time.time + this.rotPhase) + 1f) * 0.5f);
				// Only this component is written; the other two angles keep their values.
				vector2 = this.trans.eulerAngles;
				vector2.x = num;
				this.trans.eulerAngles = vector2;
			} else {
				float num14 = Mathf.Lerp(this.rotMax, this.rotMin, this.rotAmplitude * (Mathf.Sin(this.rotFrequency * Time.time + this.rotPhase) + 1f) * 0.5f);
				Vector3 vector14 = this.trans.localEulerAngles;
				vector14.x = num14;
				this.trans.localEulerAngles = vector14;
			}
		} else if (axis == RotAxis.ROT_Y) {
			if (this.localRot) {
				num = Mathf.Lerp(this.rotMax, this.rotMin, this.rotAmplitude * (Mathf.Sin(this.rotFrequency * Time.time + this.rotPhase) + 1f) * 0.5f);
				vector3 = this.trans.eulerAngles;
				vector3.y = num;
				this.trans.eulerAngles = vector3;
			} else {
				float num15 = Mathf.Lerp(this.rotMax, this.rotMin, this.rotAmplitude * (Mathf.Sin(this.rotFrequency * Time.time + this.rotPhase) + 1f) * 0.5f);
				Vector3 vector15 = this.trans.localEulerAngles;
				vector15.y = num15;
				this.trans.localEulerAngles = vector15;
			}
		} else if (axis == RotAxis.ROT_Z) {
			if (this.localRot) {
				num = Mathf.Lerp(this.rotMax, this.rotMin, this.rotAmplitude * (Mathf.Sin(this.rotFrequency * Time.time + this.rotPhase) + 1f) * 0.5f);
				vector4 = this.trans.eulerAngles;
				vector4.z = num;
				this.trans.eulerAngles = vector4;
			} else {
				float num16 = Mathf.Lerp(this.rotMax, this.rotMin, this.rotAmplitude * (Mathf.Sin(this.rotFrequency * Time.time + this.rotPhase) + 1f) * 0.5f);
				Vector3 vector16 = this.trans.localEulerAngles;
				vector16.z = num16;
				this.trans.localEulerAngles = vector16;
			}
		} else {
		}
	}
	
	public virtual void  Main()  {
	}
}
