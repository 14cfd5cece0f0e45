/*
 * Declares the viking's state enums and the coroutines that carry out one melee, ranged or bomb
 * attack, an obstacle step-back and a run-to-idle slowdown. Each attack coroutine may first step
 * back to its attack spot, then plays its animation and waits. After every yield it checks that
 * `state` still matches and quits quietly if it has changed. When an attack finishes, it hands the
 * viking back to its siege manager through the matching ready callback, or falls back when no slot
 * is held.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class Viking : Character
{
	/// <summary>
	/// The coroutines compare `state` against these values after each yield, so changing state from
	/// elsewhere cancels a running attack.
	/// </summary>
	[System.Serializable]
	public enum VikingState {
		IDLE,
		RUNNING,
		JUMPING,
		PREPARE_MELEE_ATTACK,
		MELEE_ATTACK,
		RANGED_ATTACK,
		DELAYED_RANGED_ATTACK,
		BOMB_ATTACK,
		TOWER_WAIT,
		BUILD_TOWER,
		CLIMB_TOWER,
		DESTROY_DOORS,
		LOOTING,
		DEAD,
		AIRBORNE,
		CATAPULT_FETCH,
		CATAPULT_LOADED,
		CATAPULT_FLY,
		CATAPULT_GLIDE,
		DESTROYING_OBJ,
		OBSTACLE_STEP_BACK,
		OBSTACLE_WAIT,
		VEHICLE_IDLE,
		VEHICLE_PUSH,
		VEHICLE_INVADE,
		VEHICLE_JUMP_INVADE,
		MOVE_TO,
		WAIT,
		STEP_BACK,
		FOLLOW_PATH,
		KINEMATIC,
		SHELTER_RUN,
		SHELTER_WAIT,
		RETREAT,
		TO_ANGRY,
		ROCK_RELOAD,
		TAUNT,
	};

	[System.Serializable]
	public enum DeadState {
		DEAD_NORMAL,
		DEAD_LINK2ROCK,
		DEAD_FLY,
		DEAD_ROLL,
		DEAD_GROUND_MOVE,
		DEAD_SQUASH,
		DEAD_SQUASH_RUN,
		DEAD_FALL,
		DEAD_BURNT
	};

	public IEnumerator DoStartMeleeAttack()
	{
		// The animation name is zero-padded to two digits: type 0 gives "Attack_01" and type 10
		// gives "Attack_11".
		string animName = "Attack_";
		if( meleeAttackType + 1 < 10 )
			animName += "0";
		animName += ( meleeAttackType + 1 );

		float hitTime;
		switch( meleeAttackType )
		{
		case 0:
			hitTime = 0.3f;
			break;
		default:
			hitTime = 0.6666667f;
			break;
		}

		yield return StartCoroutine( CheckStepBack( siegeMgr.MeleeAttackDistance( meleeAttackType ) ) );
		if( state != VikingState.MELEE_ATTACK )
			yield break;

		if( meleeAttackType == 0 )
		{
			// Type 0 attacks are spaced from the last time any viking used this type, via the
			// timestamp on `siegeMgr`. With a 1.0 s clip and a last attack 0.2 s ago, the wait is
			// 0.5 - 0.2 = 0.3 s in the idle pose.
			float delay = anim.animation[animName].length * 0.5f - ( Time.time - siegeMgr.meleeAttackTime[meleeAttackType] );
			if( delay > 0 )
			{
				CrossFade( "Attack_01_Idle", 0.15f );
				yield return new WaitForSeconds( delay );
				if( state != VikingState.MELEE_ATTACK )
					yield break;
			}
		}

		if( state == VikingState.MELEE_ATTACK )
		{
			siegeMgr.meleeAttackTime[meleeAttackType] = Time.time;
			// The melee sound plays only when the counter reaches zero, and the counter then
			// resets to 2, so it plays on every second decrement.
			vikingMeleeAttackCount--;
			if( vikingMeleeAttackCount <= 0 )
			{
				vikingMeleeAttackCount = 2;
				AudioMgr.instance.PlayClip( SoundType.VIKING_MELEE_ATTACK, trans.position.x );
			}
			CrossFade( animName, 0.15f );
			// `OnMeleeAttackHit` is registered with `hitTime`: 0.3 for type 0 and 0.6666667 for
			// every other type.
			SetMainEvent( OnMeleeAttackHit, hitTime );
			yield return new WaitForSeconds( anim.animation[animName].length );
			if( state != VikingState.MELEE_ATTACK )
				yield break;
		}

		// A viking that holds no siege slot goes to tower wait instead of reporting ready.
		if( siegeMgr && siegeIndex >= 0 )
			siegeMgr.OnVikingReady( this );
		else
			StartTowerWait();
	}


	public IEnumerator DoStartRangedAttack()
	{
		System.Func<float, float> attack = null;
		// On a vehicle, `RangedAttack_02` is always used and no step-back happens. Otherwise type
		// 1 picks `RangedAttack_02` and any other type picks `RangedAttack_01`.
		if( vehicle != null )
		{
			attack = RangedAttack_02;
		}
		else
		{
			switch( rangedAttackType )
			{
			case 1:
				attack = RangedAttack_02;
				break;
			default:
				attack = RangedAttack_01;
				break;
			}

			float offset = rangedAttackPos - trans.position.x;
			// A step-back happens only when the viking stands more than 0.15 units to the right of
			// its attack position.
			if( offset < -0.15f )
			{
				yield return StartCoroutine( CheckRangedStepBack( rangedAttackPos ) );
				if( state != VikingState.RANGED_ATTACK )
					yield break;
			}
		}

		if( state == VikingState.RANGED_ATTACK )
		{
			// The attack delegate takes the crossfade time and returns how long to wait before the
			// next step.
			float duration = attack( 0.15f );
			yield return new WaitForSeconds( duration );
			if( state != VikingState.RANGED_ATTACK )
				yield break;
			CrossFade( "Attack_01_Idle", 0.15f );
		}

		// A delay from `SceneDefs` runs whenever a ranged siege manager is set, even if no slot
		// index is held.
		if( rangedSiegeMgr )
			yield return new WaitForSeconds( SceneDefs.instance.ComputeRangedAttackDelay() );

		if( rangedSiegeMgr && rangedSiegeIndex >= 0 )
		{
			rangedSiegeMgr.OnRangedVikingReady( this );
		}
		else
		{
			// Without a ranged siege slot, a range-attack obstacle takes over; if there is none,
			// `Decide` picks the next action.
			RangeAttackObstacle rangeObstacle = obstacle as RangeAttackObstacle;
			if( rangeObstacle )
				rangeObstacle.OnRangedVikingReady( this );
			else
				Decide();
		}
	}


	public IEnumerator DoStartBombAttack()
	{
		System.Func<float, float> throwBomb = null;
		switch( vikingType )
		{
		case VikingSpawnPoint.VikingType.BOMB_STRONG_WARRIOR:
			throwBomb = StrongThrow;
			break;
		case VikingSpawnPoint.VikingType.BOMB_REGULAR_WARRIOR:
			throwBomb = RegularThrow;
			break;
		default:
			throwBomb = RegularThrow;
			break;
		}

		float offset = bombAttackPos - trans.position.x;
		if( offset < -0.15f )
		{
			yield return StartCoroutine( CheckBombStepBack( bombAttackPos ) );
			if( state != VikingState.BOMB_ATTACK )
				yield break;
		}

		if( state == VikingState.BOMB_ATTACK )
		{
			float duration = throwBomb( 0.15f );
			yield return new WaitForSeconds( duration );
			if( state != VikingState.BOMB_ATTACK )
				yield break;
			CrossFade( "Attack_01_Idle", 0.15f );
		}

		// The extra random pause between the manager's minimum and maximum bomb delay applies only
		// to bomb attack type 0.
		if( bombAttackType == 0 && bombSiegeMgr )
			yield return new WaitForSeconds( Random.Range( bombSiegeMgr.minBombAttackDelay, bombSiegeMgr.maxBombAttackDelay ) );

		if( bombSiegeMgr && bombSiegeIndex >= 0 )
			bombSiegeMgr.OnBombVikingReady( this );
	}

	public IEnumerator ObstacleStepBack( Obstacle obstacle )
	{
		// With no next obstacle, control passes straight to `NextObstacle`.
		if( nextObstacle == null )
		{
			NextObstacle();
			yield break;
		}

		SetState( VikingState.OBSTACLE_STEP_BACK );
		CrossFade( "StepBack_Attack_01", 0.1f );
		Vector2 pos = Vector2.zero;
		pos.x = nextObstacle.GetPos();
		pos.y = SceneDefs.instance.GetFloorHeight( pos.x );

		float moveTime = anim.animation["StepBack_Attack_01"].length;
		Hashtable args = new Hashtable();
		args.Add( "x", pos.x );
		args.Add( "y", pos.y );
		args.Add( "easeType", "linear" );
		args.Add( "time", moveTime );
		iTween.MoveTo( gameObject, args );
		// The extra 0.05 s lets the linear tween finish before the state check. The tween is then
		// stopped and the obstacle notified only if the state and obstacle are still valid.
		yield return new WaitForSeconds( moveTime + 0.05f );

		if( state == VikingState.OBSTACLE_STEP_BACK && obstacle && obstacle.GetObstacleIndex() >= 0 )
		{
			iTween.Stop( gameObject );
			obstacle.OnVikingReady( this );
		}
	}

	public IEnumerator SlowDown( VikingState targetState )
	{
		float speed = lockedMovingSpeed == 0 ? movingSpeed : lockedMovingSpeed;
		if( speed == 0 )
			yield break;

		// Deceleration is linear over `run2IdleBlendTime`: a speed of 4 with a blend time of 0.2
		// gives -20 per second, reaching zero in 0.2 s. The loop also stops as soon as the state
		// leaves `targetState`.
		float deceleration = -speed / run2IdleBlendTime;
		lockedMovingSpeed = speed;
		while( state == targetState )
		{
			lockedMovingSpeed = lockedMovingSpeed + deceleration * Time.deltaTime;
			if( !( lockedMovingSpeed > 0 ) )
			{
				lockedMovingSpeed = 0;
				break;
			}
			UpdateRunning();
			yield return null;
		}
	}
}
