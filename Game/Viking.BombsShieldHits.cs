using System;
using UnityEngine;

// Viking members the other Viking files call but no file declares; they read the viking's own
// private state (bombCount, shield, ram), so they live in the class and not in Character.
public partial class Viking : Character
{
	/// <summary>Door damage of one melee blow.</summary>
	public float meleeAttackDamage = 1.0f;

	public virtual bool HasBombs()
	{
		return bombCount > 0;
	}

	/// <summary>
	/// The carried bombs fall (at death, or on landing from a catapult); a viking that lands with
	/// them keeps running afterwards.
	/// </summary>
	public virtual void OnBombDrop(bool landed = false)
	{
		bombCount = 0;
		if (landed && IsAlive())
			StartRunning();
	}

	/// <summary>The shield flies off the viking with the given push.</summary>
	public virtual void SpawnShield(Vector2 impactDir)
	{
		if (!shieldOn || !shield)
			return;
		shieldOn = false;
		int propType = (int)DynamicPropType.REGULAR_SHIELD_PROP;
		if (vikingType == VikingSpawnPoint.VikingType.FAST_WARRIOR)
			propType = (int)DynamicPropType.FAST_SHIELD_PROP;
		else if (vikingType == VikingSpawnPoint.VikingType.STRONG_WARRIOR || vikingType == VikingSpawnPoint.VikingType.RANGE_WARRIOR)
			propType = (int)DynamicPropType.STRONG_SHIELD_PROP;
		SpawnDynamicProp(null, propType, 1, shield, 1, new Vector3(impactDir.x, Mathf.Abs(impactDir.y) + 3, 0), false);
	}

	/// <summary>Leaves the ram this viking carries.</summary>
	public virtual void ClearRam(bool drop)
	{
		if (ram)
			ram.RemoveViking(this, drop);
		ram = null;
		ramIndex = -1;
	}

	/// <summary>The melee blow lands on the fortress door.</summary>
	public virtual void OnMeleeAttackHit()
	{
		if (!IsAlive() || !Fortress.instance)
			return;
		Fortress.instance.OnMeleeHit(meleeAttackDamage);
	}

	/// <summary>
	/// An arrow reaches the viking's collision sphere. Unless he is arrow-proof (the base bounces
	/// it off), it hurts him (Character.OnArrowHit, which counts the kill) and a sticky arrow stays
	/// in his arrow bone; an arrow that does him no harm glances off.
	/// </summary>
	public override bool OnArrowHit(Arrow arrow, SphereRayHit sphereHit)
	{
		if (!base.OnArrowHit(arrow, sphereHit))
			return false;
		AudioMgr.instance.PlayArrowImpactVsChar(trans.position.x);
		if (OnArrowHit(arrow)) {
			if (arrow.Sticky() && arrowBone)
				arrow.trans.parent = arrowBone;
			else
				arrow.StartRicochet(sphereHit.point, sphereHit.point);
			return true;
		}
		arrow.StartRicochet(sphereHit.point, sphereHit.point, false);
		return false;
	}
}
