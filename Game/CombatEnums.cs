using UnityEngine;
using System;

[Serializable]
public enum MeleeAttackType
{
	ATTACK_FAR,
	ATTACK_NEAR,
	
	/// <summary>
	/// ATTACK_COUNT stays last and equals 2, the number of melee attacks.
	/// </summary>
	ATTACK_COUNT
}

[Serializable]
public enum RangedAttackType
{
	ATTACK_01,
	ATTACK_02,
	
	/// <summary>
	/// ATTACK_COUNT equals 2, the number of ranged attacks.
	/// </summary>
	ATTACK_COUNT
}

[Serializable]
public enum MgrType
{
	ROCK_MGR,
	BOX_MGR,
	BEE_MGR,
	ARROW_MGR,
	SOLDIER_MGR,
	BOLT_MGR,
	POINTS_EVENT_MGR,
	
	/// <summary>
	/// MGR_COUNT is 7 and can size a per-manager array; new managers go just before it.
	/// </summary>
	MGR_COUNT
}

[Serializable]
public enum SoldierType
{
	SOLDIER_ARCHER,
	SOLDIER_GUNNER,
	SOLDIER_RUNNER,
	
	/// <summary>
	/// SOLDIER_TYPE_COUNT is 3, the number of soldier types before it.
	/// </summary>
	SOLDIER_TYPE_COUNT
}

[Serializable]
public enum SiegeType
{
	JUST_BUILD_TOWER,
	ATTACK_AND_BUILD,
	FORTRESS
}

/// <summary>
/// The values follow the listed order, but the shown code does not show whether the states are only
/// entered in that order.
/// </summary>
[Serializable]
public enum SlingshotState
{
	INITIALIZE,
	UNLOADED,
	LOADING,
	LOADED,
	AIMING_START,
	AIMING,
	RELEASED,
	KINEMATIC
}

[Serializable]
public enum TowerStep
{
	/// <summary>
	/// The VIKING_n_READY values are consecutive, so VIKING_n_READY is VIKING_0_READY plus n, for n
	/// from 0 to 3.
	/// </summary>
	EMPTY_TOWER,
	TOWER_START,
	VIKING_0_READY,
	VIKING_1_READY,
	VIKING_2_READY,
	VIKING_3_READY,
	// SiegeMgr's names: the step that starts once viking n-3 is ready (a ready callback only
	// counts before the next step has started), and the finished tower after the last one.
	TOWER_STEP3_START = VIKING_1_READY,
	TOWER_STEP4_START = VIKING_2_READY,
	TOWER_STEP5_START = VIKING_3_READY,
	TOWER_FINISHED
}

[Serializable]
public enum VehicleCategory
{
	TOWER_VEHICLE,
	WAR_MACHINE_VEHICLE,
	SHIELD_VEHICLE,
	RAM_VEHICLE_VEHICLE,
	TRANSPORT_VEHICLE,
	
	/// <summary>
	/// COUNT is 5, the number of categories before it.
	/// </summary>
	COUNT
}

[Serializable]
public enum VehicleState
{
	BALANCED,
	UNBALANCED,
	DESTROYED
}
