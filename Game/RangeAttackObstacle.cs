using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

[Serializable]
public class RangeAttackObstacle : Obstacle
{
	public Vector3 attackPoint;						// Global world location to run
	public float maxTime = 10f;						// Time in seconds or fraction of seconds the obstacle will be active
	public float minWaitTime;                       // Minimum time to wait until being released
	// Variables for Catapult
	public Vector3 catapultTargetPoint;				// Global world location to throw the vikings to
	public float gravity = 9.8f;					// What to use as gravity when computing the catapult settings
	public float launchMinTime = 2;					// Minimum time the throw of the Viking will take
	public float launchMaxTime = 3;					// Maximum time the throw of the Viking will take
	
	/// <summary>
	/// A negative value means no timer is running, so the first Viking added starts it at maxTime
	/// and later ones leave it alone.
	/// </summary>
	private float timeLeft = -1;
	
	
	public override void OnDisabled ()
	{
		acceptsVikings = false;
		// This is re-enabled so the coroutine can run. ReleaseVikings disables it again at the end
		// unless it destroys the component.
		enabled = true;
		
		// Coroutines cannot be started on an inactive GameObject.
		if (gameObject.activeInHierarchy)
			StartCoroutine(ReleaseVikings(true));
	}
	
	public override void OnAddViking (Viking viking)
	{
		enabled = true;
		if (timeLeft < 0)
			timeLeft = maxTime;
	
		viking.OnAddedToObstacle (this);
	}
	
	public virtual IEnumerator ReleaseVikings (bool destroyAtEnd)
	{
		timeLeft = -1;
		
		int i;
		// The count and list are copied first because RemoveViking below shrinks vikingCount and
		// the vikings array.
		int vikingCountCopy = vikingCount;
		var vikingsCopy = new Viking[vikingCount];
		
		for (i = 0; i < vikingCount; i++)
			vikingsCopy[i] = vikings[i];
		
		// Removal runs from the last index down so earlier indices stay valid while the list
		// shrinks.
		for (i = vikingCount-1; i >= 0; i--)
			RemoveViking (vikings[i]);
			
		for (i = 0; i < vikingCountCopy; i++)
		{
			if (vikingsCopy[i] != null)
			{
				// Only Vikings still waiting get sent running. With minWaitTime above zero they
				// leave one at a time, spaced by that delay.
				if (vikingsCopy[i].state == Viking.VikingState.OBSTACLE_WAIT)
				{
					vikingsCopy[i].lockedMovingSpeed = 0;
					vikingsCopy[i].StartRunning();
                    if (minWaitTime > 0)
					    yield return new WaitForSeconds(minWaitTime);
				}
			}
		}
		
		if (destroyAtEnd)
			Destroy (this);	
		else
			enabled = false;
	}
	
	public override void OnVikingReady (Viking viking)
	{
		OnStartWait(viking);
	}
 
	public virtual void OnRangedVikingReady (Viking viking)
	{
		viking.MoveTo(trans.position.x);
	}
	
	public override bool AcceptsViking (Viking viking)
	{
		if (base.AcceptsViking(viking))
			return viking.vikingType == VikingSpawnPoint.VikingType.RANGE_WARRIOR;
		else
			return false;
	}

	public override void OnStartWait (Viking viking)
	{
		viking.rangedAttackPos = attackPoint.x;
		viking.StartDelayedRangedAttack(SceneDefs.instance.ComputeRangedAttackDelay());
	}
}
