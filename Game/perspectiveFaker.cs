/*
 * Slides this object's local x between -maxOffset and maxOffset as its parent's world x goes from
 * -maxPos to maxPos (clamped), e.g. parent at 512 with defaults gives t 0.75 and an offset of 25.
 */
using System;
using UnityEngine;
	
	

[Serializable]
public class perspectiveFaker : MonoBehaviour {
	
	public int maxOffset = 50;
	public float maxPos = 1024.0f;

	private Transform trans;
	
	public void Awake ()
	{
		trans = transform;
	}
	
	public void Update ()
	{
		
		float tx = trans.parent.position.x;
	
		float t = Mathf.InverseLerp(-maxPos, maxPos, tx); 
			
		float offX = Mathf.Lerp(-maxOffset, maxOffset, t);

		Vector3 p = trans.localPosition;
		p.x = offX;
		trans.localPosition = p;
		
	}
}
