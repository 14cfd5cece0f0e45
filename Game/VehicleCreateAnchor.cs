/*
 * Calls CreateAnchor on a child Vehicle once the configured delay in seconds has elapsed after
 * Start.
 */
using System;
using UnityEngine;

[Serializable]
public class VehicleCreateAnchor : MonoBehaviour {
	public float delay;

	public void  Start (){
		Invoke("CreateAnchor", delay);
	}

	public void  CreateAnchor (){
		Vehicle v = (Vehicle)(gameObject.GetComponentInChildren(typeof(Vehicle)) as Vehicle); 
		v.CreateAnchor();
	}
}
