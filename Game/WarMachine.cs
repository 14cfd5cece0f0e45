/*
 * Runs a war machine vehicle as a state machine: FrameUpdate dispatches on state to a per-state
 * update, and each Start method switches the state. WAIT counts down before entering MOVE, and
 * DESTROYED runs no update.
 */
using System;
using UnityEngine;

[Serializable]
public class WarMachine : Vehicle {

	public WarMachineState state;
	private float waitTimer;
	public float delay;

	[Serializable]
	public enum WarMachineState{
		WAIT,
		MOVE,
		UNBALANCED,
		ARRIVED,
		DESTROYED,
	}

	public virtual void FrameUpdate(){
		switch (state) {
			case WarMachineState.WAIT:
				UpdateWait();
				break;
			case WarMachineState.MOVE:
				UpdateMove();
				break;
			case WarMachineState.UNBALANCED:
				UpdateUnbalanced();
				break;
			case WarMachineState.ARRIVED:
				UpdateArrived();
				break;
			case WarMachineState.DESTROYED:
				return;
		}
	}
	
	public virtual void StartWait(){
		state = WarMachineState.WAIT;
		waitTimer = delay;
	}
	
	public virtual void UpdateWait(){
		// This decrements delay itself, so a delay of 0.5 reaches MOVE after about half a second
		// of updates, and zero or below moves on at the first update.
		delay -= Time.deltaTime;
		if(delay <= 0)
			StartMove();
	}
	
	public virtual void StartMove(){
		state = WarMachineState.MOVE;
	}

	public virtual void UpdateMove(){
		
	}
	
	public override void StartUnbalanced(){
		state = WarMachineState.UNBALANCED;
	}

	public override void UpdateUnbalanced(){

	}

	public virtual void StartArrived(){
		state = WarMachineState.ARRIVED;
	}

	public virtual void UpdateArrived(){
		
	}
	
	public virtual void StartDestroyed(){
		state = WarMachineState.DESTROYED;
	}
}
