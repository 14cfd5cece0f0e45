/*
 * Drifts the child transforms of this object across the sky as reusable clouds. Each child index i
 * has a slot in cloudSpeed and in cloudReady, and a ready slot is free to respawn. Start runs a
 * random warmup so clouds are already spread out. Update spawns a free child after a random delay,
 * and UpdateCloud moves each active child toward negative x until it passes maxX and is freed.
 */
using UnityEngine;

[System.Serializable]
public class CloudMgr : MonoBehaviour
{	
	public Transform[] clouds;
	public float[] cloudSpeed;
	public bool[] cloudReady;
	public Transform trans;

	public float maxHeight = 20f;
	public float minHeight = -30f;
	
	public float maxSpeed = 1f;
	public float minSpeed = 0.33f;
	
	public float minScale = 0.5f;
	public float maxScale = 1.7f;
	
	public float minSpawnTime = 1f;
	public float maxpawnTime = 5f;
	public float minX;
	public float maxX = -536.2524f;
	
	public float minWarmupTime = 5f;
	public float maxWarmupTime = 15f;
	
	private float nextSpawnDelay = 0f;
	
	public virtual void Start()
	{
		trans = transform;
		cloudSpeed = new float[trans.childCount];
		cloudReady = new bool[trans.childCount];
		for (var i = 0; i < trans.childCount; ++i){
			cloudReady[i] = true;
			cloudSpeed[i] = 0;
		}
		
		// Each cloud spawned during warmup is advanced by the warmup time still left, e.g. a 10 s
		// warmup with gaps of 3 and 4 s advances three clouds by 10, 7 and 3 s.
		float warmupTime = Random.Range( minWarmupTime, maxWarmupTime );
		float totalTime = 0;
		while ( totalTime < warmupTime )
		{
			float ttime = Random.Range( minSpawnTime, maxpawnTime );
			var newIndex = OnSpawnNewCloud();
			// Warmup stops once every child is already in flight.
			if ( newIndex < 0 ) return;
			UpdateCloud( newIndex, warmupTime - totalTime );
			totalTime += ttime;
		}
	}
	
	public virtual void Update()
	{
		var dTime = Time.deltaTime;
		if ( nextSpawnDelay > 0 )
			nextSpawnDelay -= dTime;
		// When no child is free the delay stays at or below zero, so spawning is retried every
		// frame.
		if ( nextSpawnDelay <= 0 && OnSpawnNewCloud() >= 0 )
			nextSpawnDelay = Random.Range( minSpawnTime, maxpawnTime );
		UpdateClouds( dTime );
	}
	
	public virtual int OnSpawnNewCloud()
	{
		for ( var i = 0; i < cloudReady.Length; ++i )
			if ( cloudReady[i] )
			{
				SetupCloud( i );
				return i;
			}
		return -1;
	}
	
	public virtual void SetupCloud( int i )
	{
		Transform cloud = trans.GetChild(i);
		cloudReady[i] = false;
		
		// random en position inside the bounds
		
		var x = minX;
		Vector3 pos = cloud.localPosition;
		pos.x = x;
		cloud.localPosition = pos;
		var y = Random.Range(minHeight, maxHeight);
		pos = cloud.localPosition;
		pos.y = y;
		cloud.localPosition = pos;
		
		// give it an artificial random scale
		var scale = Random.Range(minScale, maxScale);
		cloud.localScale = new Vector3(scale,1,scale);
		cloudSpeed[i] = Random.Range(minSpeed, maxSpeed);
	}
	
	public virtual void UpdateClouds( float dTime )
	{
		for ( var i = 0; i < cloudReady.Length; ++i )
			if ( !cloudReady[i] )
				UpdateCloud( i, dTime );
	}
	
	public virtual void UpdateCloud( int i, float dTime )
	{
		Transform cloud = trans.GetChild(i);
		var x = cloud.localPosition.x - dTime * cloudSpeed[i];
		Vector3 pos = cloud.localPosition;
		pos.x = x;
		cloud.localPosition = pos;
		
		// Passing maxX frees the slot, but the cloud stays where it is until SetupCloud moves it
		// back to minX.
		if ( x <= maxX ) cloudReady[i] = true;
	}
}
