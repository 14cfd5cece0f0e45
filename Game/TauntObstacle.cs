/*
 * Vikings taunt at a random spot behind the obstacle's x; a viking that cannot taunt decides
 * again.
 */
using System;
using UnityEngine;

[Serializable]
public class TauntObstacle : BucketObstacle
{
	private float currentOffset;
	public Vector2 offsetRange = new Vector2 (0, 6);
	
	public override int AddViking (Viking viking)
	{
		int count = base.AddViking (viking);
		if (count >= 0)
			currentOffset = UnityEngine.Random.Range (offsetRange.x, offsetRange.y);
		return 0;
	}
	
	public override void OnVikingReady(Viking viking)
	{
		if (viking.StartTaunt(true) == false)
            viking.Decide();
	}
	
	public override float GetPos()
	{
		return trans.position.x - currentOffset;
	}
	
	public override float GetPos(int index)
	{
		return GetPos ();
	}
	
	public override bool IsVikingWaitingForObstacle (Viking viking)
	{
		return viking.state == Viking.VikingState.TAUNT;
	}
}
