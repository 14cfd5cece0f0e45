/*
 * Manager for pickup items that defines the pickup kinds and maps scoring kinds to points. It also
 * animates three shared coin materials by stepping a "_TimeIndex" property through a 16-frame
 * cycle. Awake zeroes the per-slot timers, and FrameUpdate advances them before running the base
 * update.
 */
using UnityEngine;
using System;

[Serializable]
public class PickObjMgr: SwarmItemManager
{
	[Serializable]
	public enum PickObjectPropType
	{
		PICK_OBJ_NONE,

		PICK_OBJ_COIN_SILVER,
		PICK_OBJ_COIN_GOLD,
		PICK_OBJ_RUBY,
			
		PICK_OBJ_POWERUP_FLAK,
		PICK_OBJ_POWERUP_FIRECRACKER,
		PICK_OBJ_POWERUP_BERSERKER,
		PICK_OBJ_POWERUP_DOUBLE_ARROW,
		PICK_OBJ_POWERUP_TRIPLE_ARROW,
		PICK_OBJ_POWERUP_POWER_ARROW,
		
		PICK_OBJ_SHEEP,
		
		PICK_OBJ_REGULAR_HELMET_TROPHY,
		PICK_OBJ_FAST_HELMET_TROPHY,
		PICK_OBJ_RAM_TROPHY,
		PICK_OBJ_CAMOUFLAGE_TROPHY,
		PICK_OBJ_GOLDEN_AXE_TROPHY,
		PICK_OBJ_BOMBER_TROPHY,
		
		PICK_OBJ_AVIATOR_HELMET_TROPHY,
		PICK_OBJ_AVIATOR_MEDAL_TROPHY,
		PICK_OBJ_DRAGON_EGG_TROPHY,	
		PICK_OBJ_BULL_HELMET_TROPHY,
		PICK_OBJ_GIANT_HAMMER_TROPHY,
		PICK_OBJ_STUNTMAN_TROPHY,
		PICK_OBJ_CHICKEN_TROPHY,
		PICK_OBJ_PARAGLIDER_TROPHY,
		PICK_OBJ_SKATER_TROPHY,
		PICK_OBJ_HORN_TROPHY,
		PICK_OBJ_THOR_HAMMER_TROPHY,
		PICK_OBJ_FLOAT_TROPHY,
		PICK_OBJ_GOLD_TROPHY,
		PICK_OBJ_DISCO_HELMET_TROPHY,
		PICK_OBJ_BRAID_HELMET_TROPHY,
		PICK_OBJ_THUNDER_HELMET_TROPHY,
		PICK_OBJ_TENTACLE_HELMET_TROPHY,
		PICK_OBJ_UMBRELLA_HELMET_TROPHY,
		
		PICK_OBJ_ENGLISH_CAP_TROPHY,
		PICK_OBJ_CANDLE_HELMET_TROPHY,
		PICK_OBJ_BUCKET_HELMET_TROPHY,
		PICK_OBJ_SNAIL_HELMET_TROPHY,
		PICK_OBJ_BRAIN_HELMET_TROPHY,
		PICK_OBJ_GIANT_SHIELD_TROPHY,
		PICK_OBJ_PROPELLERHEAD_TROPHY,
		PICK_OBJ_OWL_HELMET_TROPHY,
		PICK_OBJ_KAMIKAZEE_HELMET_TROPHY,
		PICK_OBJ_CHEF_HELMET_TROPHY,
		PICK_OBJ_FOOTBALL_HELMET_TROPHY,
		PICK_OBJ_HUGS_HELMET_TROPHY,
		PICK_OBJ_CUTE_HELMET_TROPHY,
		PICK_OBJ_FRUIT_HELMET_TROPHY,
		PICK_OBJ_DRUMS_TROPHY,
		PICK_OBJ_CLOWN_HELMET_TROPHY,
		
	};
	
	public static Material coinGlowMaterial = null;
	/// <summary>
	/// These arrays are static, so every instance shares them. FrameUpdate skips a slot whose main
	/// material is null, and it updates the char-layer and fake variants only together with a
	/// non-null main material.
	/// </summary>
	public static Material[] coinMaterial = new Material[3];
	public static Material[] coinFakeMaterial = new Material[3];
	public static Material[] coinCharLayerMaterial = new Material[3];
	
	/// <summary>
	/// These hold per-slot animation state: the accumulated time in frames and the last whole frame
	/// written to the materials.
	/// </summary>
	int[] coinMaterialIndex;
	float[] coinMaterialTime; 	
	float[] coinMaterialDiscreteTime; 
	
	public static float coinOffset = 0;
	public static float coinOffsetDelta = 0.05f;
	public static float coinMatSpeed = 15;
	
	public PickObjMgr()
	{
		coinMaterialIndex = new int[3];
		coinMaterialTime = new float[3];
		coinMaterialDiscreteTime = new float[3];
	}
	
	new public static PickObjMgr GetMgr()
	{
		return GlobalObj.instance.mgr[(int)GlobalMgrType.PICK_OBJ_MGR] as PickObjMgr;
	}

	/// <summary>
	/// The point value comes back cast into the enum type, so callers must cast it back to int.
	/// Only silver, gold, ruby and sheep score. Any other kind yields PICK_OBJ_NONE, which is 0.
	/// </summary>
	public static PickObjectPropType GetPoints(PickObjectPropType pickObjType)
	{
		PickObjectPropType points = new PickObjectPropType();
		
		switch(pickObjType)
		{
		case PickObjectPropType.PICK_OBJ_COIN_SILVER:
			points = (PickObjMgr.PickObjectPropType)ConstData.instance.coinValue[0];
			break;
		case PickObjectPropType.PICK_OBJ_COIN_GOLD:
			points = (PickObjMgr.PickObjectPropType)ConstData.instance.coinValue[1];
			break;
		case PickObjectPropType.PICK_OBJ_RUBY:
			points = (PickObjMgr.PickObjectPropType)ConstData.instance.coinValue[2];
			break;
		case PickObjectPropType.PICK_OBJ_SHEEP:
			points = (PickObjMgr.PickObjectPropType)ConstData.instance.sheepPoints;
			break;
					
		default:
			points = PickObjectPropType.PICK_OBJ_NONE;
			break;
		}
		
		return points;
	}
	
	/// <summary>
	/// Each call returns the current offset, then advances it by coinOffsetDelta and wraps to 0
	/// once it reaches 1. With a delta of 0.05, calls return 0, 0.05, 0.1 and so on, giving roughly
	/// twenty values before wrapping.
	/// </summary>
	public static float GetCoinOffset()
	{
		float offset = coinOffset;
		
		coinOffset += coinOffsetDelta;
		if(coinOffset >= 1) coinOffset = 0;
		
		return offset;
	}
	
	public override void Awake()
	{
		for(int i=0; i<3; i++)
		{
			coinMaterialIndex[i] = 0;
			coinMaterialTime[i] = 0;
			coinMaterialDiscreteTime[i] = 0;			
		}
	}
	
	public override void FrameUpdate()
	{
		if(Time.timeScale != 0)
		{
			for(int i=0; i<3; i++)
			{
				if(coinMaterial[i] != null)
				{
					// At a coinMatSpeed of 15, the time grows by 15 frames per second.
					coinMaterialTime[i] += Time.deltaTime * coinMatSpeed;
					
					// The time wraps to a 16-frame cycle. For example, 37.4 floors to 37, giving
					// frame 5.
					int frame = (int)(Mathf.Floor(coinMaterialTime[i]) % 16); 
					
					// Materials are written only when the whole frame changes, not on every
					// update.
					if(frame!=coinMaterialDiscreteTime[i])
					{
						coinMaterialDiscreteTime[i] = frame;
						
						coinMaterial[i].SetFloat("_TimeIndex", coinMaterialDiscreteTime[i]);
						
						// These use Unity's object truth test, so null or destroyed materials are
						// skipped.
						if (coinCharLayerMaterial[i])
							coinCharLayerMaterial[i].SetFloat("_TimeIndex", coinMaterialDiscreteTime[i]);						
						
						if (coinFakeMaterial[i])
							coinFakeMaterial[i].SetFloat("_TimeIndex", coinMaterialDiscreteTime[i]);						
					}
				}
			}
		}
		
		// This runs every frame, including while time scale is zero.
		base.FrameUpdate();
	}
	
}
