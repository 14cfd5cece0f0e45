/*
 * Initializes on Start, then runs the frame update on every Update.
 */
using UnityEngine;
using System;

[Serializable]
public class RockSpawnPoint: SwarmItemManager
{

	public override void Start ()
	{
		Initialize();
	}
		
	public override void Update()
	{
		FrameUpdate();
	}
	
}
