using System;
using UnityEngine;

// Viking members that the animation events (Viking.ObstaclesAndAnimEvents), the ram, the dragon, the siege manager and
// the rock call, which no file declares.
public partial class Viking : Character
{
	// Dying clips: LastBreath may play only from this point of the clip on.
	public virtual void OnLastBreathEnabled()
	{
		lastBreathEnabled = true;
	}

	// Shield tower: the vikings are drawn again from the lowest up, so the climber is in front of
	// the one it steps on.
	public virtual void OnVikingTowerSlotReorder()
	{
		if (siegeMgr)
			siegeMgr.TowerReorder();
	}

	public virtual void OnStartBuildTowerStep2()
	{
		if (siegeMgr)
			siegeMgr.OnStartBuildTowerStep2();
	}

	public virtual void OnStartBuildTowerStep3()
	{
		if (siegeMgr)
			siegeMgr.OnStartBuildTowerStep3();
	}

	// The climber lands on tower viking 0, 1 or 2, which reacts to the step.
	public virtual void OnStepOnViking0() { OnStepOnTowerViking(0); }
	public virtual void OnStepOnViking1() { OnStepOnTowerViking(1); }
	public virtual void OnStepOnViking2() { OnStepOnTowerViking(2); }

	public virtual void OnStepOnTowerViking(int index)
	{
		if (!siegeMgr || index >= siegeMgr.towerViking.Length)
			return;
		Viking viking = siegeMgr.towerViking[index];
		if (viking && viking != this)
			viking.OnStepOnViking();
	}

	// Squashed from above: the body is flat and stops, then the squashed run starts when the
	// clip ends.
	public virtual void OnSquashLimit()
	{
		movingSpeed = 0;
		currentSpeed = 0;
	}

	public virtual void OnSquashEnd()
	{
		if (deadState == DeadState.DEAD_SQUASH)
			StartDeadSquashedRun();
	}

	// Falling forward, the viking loses its shield.
	public virtual void OnSpawnShield()
	{
		SpawnShield(Vector2.zero);
	}

	// The throw leaves the hand: an axe, or one of the carried bombs, flies to the fortress
	// (Rock.UpdateCatapultAttack hits the door with rangeAttackDamage or bombAttackDamage).
	public virtual void OnRangedAttack()
	{
		if (state == VikingState.RANGED_ATTACK && IsAlive())
			ThrowProjectile(Rock.RockType.ENEMY_AXE);
	}

	public virtual void OnBombAttack()
	{
		if (state == VikingState.BOMB_ATTACK && IsAlive() && bombCount > 0)
		{
			bombCount--;
			ThrowProjectile(Rock.RockType.ENEMY_BOMB);
		}
	}

	public virtual Rock ThrowProjectile(Rock.RockType type)
	{
		if (!Fortress.instance)
			return null;
		Rock rock = SceneDefs.instance.GetMgr((int)MgrType.ROCK_MGR).ActivateItem((int)type) as Rock;
		if (rock)
		{
			Vector3 from = foreArm_R ? foreArm_R.position : trans.position + Vector3.up;
			rock.trans.position = from;
			rock.StartCatapultAttack(from, Fortress.instance.airborneAttackPos);
		}
		return rock;
	}

	// A bomb carrier that reaches the door blows up there (SiegeMgr.CheckVikingClimbingCandidate).
	public virtual void OnBombExplode()
	{
		if (!IsAlive())
			return;
		bombCount = 0;
		if (Fortress.instance)
			Fortress.instance.OnMeleeHit(ConstData.instance.bombAttackDamage, DoorOpenType.DESTROY_BOMB);
		SwarmItem fx = GlobalObj.instance.mgr[(int)GlobalMgrType.FX_MGR].ActivateItem((int)FX_Type.EXPLOSION);
		if (fx)
			fx.transform.position = trans.position;
		AudioMgr.instance.PlayClip(SoundType.BARREL_EXPLOSION, trans.position.x);
		StartDead(new Vector2(0, 5), null, Character.DamageType.NUKE);
	}

	// The ram is dropped: the carrier lets go of it (the ram keeps its list of carriers).
	public virtual void OnDropRam()
	{
		ram = null;
		ramIndex = -1;
	}

	// The dragon carrying this viking is down: the rider lets go and falls.
	public virtual void OnAirborneDown()
	{
		if (airborne && trans.parent == airborne.trans)
			trans.parent = null;
		airborne = null;
		airborneIndex = -1;
		if (IsAlive())
			StartJumping(false);
	}

	// A flying rock catches this viking: it dies and flies stuck to the rock along dir.
	public virtual void Link2Rock(Rock rock, Vector3 dir)
	{
		StartDeadCommon();
		deadState = DeadState.DEAD_FLY;
		updateGravity = false;
		onGround = false;
		if (dir.x > 0)
			FaceRight();
		else if (dir.x < 0)
			FaceLeft();
		trans.parent = rock.trans;
	}

	// The rock has hit something: the viking comes off it and falls on with the rock's speed.
	public virtual void UnlinkFromRock(Rock rock)
	{
		if (trans.parent == rock.trans)
			trans.parent = null;
		Vector2 vel = rock.rigidbody ? (Vector2)rock.rigidbody.velocity : Vector2.zero;
		StartDeadFly(vel);
	}
}
