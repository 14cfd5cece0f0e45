/*
 * Sends arriving vikings on to their next obstacle and makes some of them jump instead of queuing:
 * only vikings with no ram or vehicle whose state is listed in validVikingState.
 */
using UnityEngine;

[System.Serializable]
public class JumpObstacle : Obstacle
{
	public Viking.VikingState[] validVikingState;
	
	
	
	public override void OnVikingArrived (Viking viking)
	{
		viking.NextObstacle();
		
		if(!IsValidViking(viking))
			return;
		
		viking.StartJumping(true);
	}
	
	public override bool AcceptsViking (Viking viking)
	{
		return viking.ram == null && viking.vehicle == null;
	}
	
	public virtual bool IsValidViking (Viking viking)
	{
		// An empty validVikingState means no viking ever jumps.
		for(int i = 0; i < validVikingState.Length; i++)
			if(viking.state == validVikingState[i])
				return viking.ram == null && viking.vehicle == null;
				
		return false;
	}
}
