using UnityEngine;

public partial class Viking : Character
{
	/// <summary>
	/// Runs the warrior once per frame; VikingSpawnPoint.LateUpdate drives it through the pool.
	/// Animation events fire first, then the current state's update runs. DEAD hands its
	/// sub-states (roll, ground move, squash run) on from UpdateDead. States worked by a
	/// coroutine, a tween, an obstacle, the catapult or an animation have no update here. After
	/// the state come the follow step (a tower viking on the shield below), the fade, the root
	/// motion and the collision sector. Last, the frame's move feeds meanVelocity (the momentum a
	/// drop from the catapult keeps and the climb's terminal velocity uses) and prevPos (the
	/// position UpdateDeadGroundMove steps back to).
	/// </summary>
	public override void FrameLateUpdate()
	{
		Vector3 framePos = trans.position;

		UpdateMainAnimEvents();
		switch (state)
		{
		case VikingState.RUNNING:
			UpdateRunning();
			break;
		case VikingState.JUMPING:
			UpdateJumping();
			break;
		case VikingState.RANGED_ATTACK:
			UpdateRangedAttack();
			break;
		case VikingState.DELAYED_RANGED_ATTACK:
			UpdateDelayedRangedAttack();
			break;
		case VikingState.TOWER_WAIT:
			UpdateTowerWait();
			break;
		case VikingState.BUILD_TOWER:
			UpdateBuildTower();
			break;
		case VikingState.CLIMB_TOWER:
			UpdateClimbTower();
			break;
		case VikingState.DESTROY_DOORS:
			UpdateDestroyDoors();
			break;
		case VikingState.LOOTING:
			UpdateLooting();
			break;
		case VikingState.DEAD:
			UpdateDead();
			break;
		case VikingState.AIRBORNE:
			UpdateAirborne();
			break;
		case VikingState.CATAPULT_FLY:
			UpdateCatapultLaunch();
			break;
		case VikingState.CATAPULT_GLIDE:
			UpdateGlide();
			break;
		case VikingState.VEHICLE_IDLE:
			UpdateVehicleIdle();
			break;
		case VikingState.VEHICLE_PUSH:
			UpdateVehiclePush();
			break;
		case VikingState.VEHICLE_INVADE:
			UpdateVehicleInvade();
			break;
		case VikingState.VEHICLE_JUMP_INVADE:
			UpdateVehicleJumpInvade();
			break;
		case VikingState.MOVE_TO:
			UpdateMoveTo();
			break;
		case VikingState.WAIT:
			UpdateWait();
			break;
		case VikingState.STEP_BACK:
			UpdateStepBack();
			break;
		case VikingState.FOLLOW_PATH:
			UpdateFollowPath();
			break;
		case VikingState.SHELTER_RUN:
			UpdateShelterRun();
			break;
		case VikingState.SHELTER_WAIT:
			UpdateShelterWait();
			break;
		case VikingState.RETREAT:
			UpdateRetreat();
			break;
		case VikingState.TO_ANGRY:
			UpdateToAngry();
			break;
		case VikingState.ROCK_RELOAD:
			UpdateReloadVehicle();
			break;
		case VikingState.TAUNT:
			UpdateTaunt();
			break;
		}
		UpdatePosParent();
		if (matMgr != null)
			matMgr.Update();
		UpdateRoot();
		if (collision)
			UpdateColSector(collision.position);

		AddMeanVelocity(trans.position - framePos);
		prevPos = framePos;
	}
}
