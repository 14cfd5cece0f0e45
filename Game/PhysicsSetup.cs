/*
 * Copies the inspector-set center of mass onto the attached rigidbody once, at Start.
 */
using System;
using UnityEngine;

[Serializable]
public class PhysicsSetup : MonoBehaviour
{
	public Vector3 centerOfMass;
	
	public virtual void Start ()
	{
		if (rigidbody)
		{
			rigidbody.centerOfMass = centerOfMass;
		}
	}
	
	public virtual void Update ()
	{
	
	}
}
