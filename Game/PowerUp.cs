/*
 * A pickup that changes the fortress's arrow type when collected. Awake maps the power-up kind to
 * its pick-object type. Start registers items that are not yet pool-managed, and release arcs the
 * item from the archer's position.
 */
using UnityEngine;
using UnityScript.Lang;

[System.Serializable]
public class PowerUp : PickObject {

	public enum PowerUpType
	{
		FLAK,
		FIRECRACKER,
		BERSERKER,
		DOUBLE_ARROW,
		TRIPLE_ARROW,
		POWER_ARROW,
		COUNT,
	}
	
	public PowerUpType powerUpType;
	[System.NonSerialized] public static  float powerUpSize = 0.75f;
	
	public override void OnPickObjPicked()
	{
		base.OnPickObjPicked();
		AudioMgr.instance.PlayClip(SoundType.USE_BOOSTER);
		Debug.Log("Power-up picked: " + powerUpType.ToString());
		// Each kind passes its own numbers to SelectArrow, and BERSERKER also passes a third
		// value. COUNT falls through and only triggers OnPowerUp.
		switch (powerUpType)
		{
			case PowerUpType.FLAK:
				Fortress.instance.SelectArrow(Arrow.ArrowType.FLAK, 5f);
				break;
			case PowerUpType.FIRECRACKER:
				Fortress.instance.SelectArrow(Arrow.ArrowType.FIRECRACKER, 3f);
				break;
			case PowerUpType.BERSERKER:
				Fortress.instance.SelectArrow(Arrow.ArrowType.BERSERKER, 0f, 7.999f);
				break;
			case PowerUpType.DOUBLE_ARROW:
				Fortress.instance.SelectArrow(Arrow.ArrowType.DOUBLE_ARROW, 40f);
				break;
			case PowerUpType.TRIPLE_ARROW:
				Fortress.instance.SelectArrow(Arrow.ArrowType.TRIPLE_ARROW, 60f);
				break;
			case PowerUpType.POWER_ARROW:
				Fortress.instance.SelectArrow(Arrow.ArrowType.POWER_ARROW, 15f);
				break;
			default:
				break;
		}
		Fortress.instance.OnPowerUp();
	}
	
	public override void Awake()
	{
		base.Awake();
		rotate = false;
		// COUNT and unknown values leave pickObjType unchanged.
		switch (powerUpType)		{
			case PowerUpType.FLAK:
				pickObjType = PickObjMgr.PickObjectPropType.PICK_OBJ_POWERUP_FLAK;
				break;
			case PowerUpType.FIRECRACKER:
				pickObjType = PickObjMgr.PickObjectPropType.PICK_OBJ_POWERUP_FIRECRACKER;
				break;
			case PowerUpType.BERSERKER:
				pickObjType = PickObjMgr.PickObjectPropType.PICK_OBJ_POWERUP_BERSERKER;
				break;
			case PowerUpType.DOUBLE_ARROW:
				pickObjType = PickObjMgr.PickObjectPropType.PICK_OBJ_POWERUP_DOUBLE_ARROW;
				break;
			case PowerUpType.TRIPLE_ARROW:
				pickObjType = PickObjMgr.PickObjectPropType.PICK_OBJ_POWERUP_TRIPLE_ARROW;
				break;
			case PowerUpType.POWER_ARROW:
				pickObjType = PickObjMgr.PickObjectPropType.PICK_OBJ_POWERUP_POWER_ARROW;
				break;
			default:
				break;
		}
	}
	
	public override void Start()
	{
		base.Start();
		// An item with no manager is registered here. Its transform and parent are captured before
		// registration and written back afterwards, so it keeps its scene placement.
		if (_swarmItemManager == null)
		{
			Vector3 curPos = transform.position;
			Quaternion curRot = transform.rotation;
			Vector3 curScale = transform.localScale;
			Transform curParent = transform.parent;
			_swarmItemManager = PickObjMgr.GetMgr();
			// The manager index is the prop type's number minus one.
			_swarmItemManager.AddExternalItem(gameObject, UnityBuiltins.parseInt((int)pickObjType) - 1);
			transform.position = curPos;
			transform.rotation = curRot;
			transform.localScale = curScale;
			transform.parent = curParent;
			ReInit();
		}
	}
	
	public override void ReInit()
	{
		gameObject.SetActive(true);
	}
	
	public override void Recycle()
	{
		base.Recycle();
		ReInit();
	}
	
	public override void StartReleased(Runner runner, float offset)
	{
		// Arcs from the archer with a base offset of 0.75 plus the given offset, under a downward
		// acceleration of 98.
		ComputeReleased(Fortress.instance.GetArcherPos(), 0.75f + offset, new Vector3(0, -98f, 0));
	}
}
