/*
 * Moves a single projectile through a state machine driven by an external FrameUpdate call:
 * hand-integrated arcs while being picked, dropped or reloaded, physics flight once launched, and
 * straight-line or ballistic enemy attacks, ending in Explode or ForceDetonate. While RELEASED,
 * FLYING or ROLLING, each frame sweeps a sphere from prevPos to the current position against layer
 * 0 of ColSphereMgr and sends hits to OnObjTriggerEnter. The static per-type tables are all
 * indexed by (int)rockType or by RockSoundType, and they pick the FX, tint, scale, sounds, HUD
 * message and radius. Kills within rockComboMaxTime of each other build a combo that is reported
 * to GlobalObj. A small time-stamped list keeps the same object from being crushed twice within
 * damageTime. Recycle and Clear reset the per-use state so a pooled instance can be reused.
 */
using UnityEngine;

[System.Serializable]
public class Rock : ColObject
{
	/// <summary>
	/// FrameUpdate dispatches on this value. IDLE, CARRIED, FETCHED, EXPLODED and LOADED have no
	/// per-frame work here, and RockCanExplode refuses to explode a rock that is RELOADING, LOADED
	/// or RELEASED.
	/// </summary>
	public enum RockState
	{
		IDLE,
		PICKED, 
		CARRIED, 
		DROPPED, 
		RELOADING, 
		LOADED,
		RELEASED,
		FLYING,
		ROLLING,
		AIRBORNE_ATTACK,
		FETCHED,
		CATAPULT_ATTACK,
		EXPLODED,
		RELOADING_VEHICLE
	};

	/// <summary>
	/// The integer value of each member is the index into every per-type table below, so inserting
	/// a member shifts every table entry after it. ROCK_TYPE_COUNT is 25, one past BUCKET.
	/// </summary>
	public enum RockType
	{
		STANDARD_ROCK,	// 00
		WEAK_ROCK,		// 01
		BOUNCY_ROCK,	// 02
		CRUSHER_ROCK,	// 03
		HIVE_ROCK,		// 04
		ROLLING_ROCK,	// 05
		AIRBORNE_ROCK,	// 06
		EXPLOSIVE_ROCK,	// 07
		PIG_ROCK,		// 08		
		RUBBLE_ROCK,	// 09
		SUB_ROCK,		// 10		
		ENEMY_AXE,		// 11
		ENEMY_BOMB,		// 12
		BURNING_ROCK,	// 13
		ANVIL,			// 14
		BALL,			// 15
		BELL,			// 16
		CACTUS,			// 17
		CAKE,			// 18
		EGG,			// 19
		STATUE,			// 20
		TOMATOE,		// 21
		SUB_ROCK_02,// 22
		SUB_ROCK_03,// 23
		BUCKET,			// 24
		ROCK_TYPE_COUNT,
		// Other names the files use for the count.
		COUNT = ROCK_TYPE_COUNT,
		ROCK_COUNT = ROCK_TYPE_COUNT
	};
	
	public enum RockOwner
	{
		PLAYER,
		ENEMY
	};
	
	/// <summary>
	/// Indexes ExplodeSound2AudioID, RockSound2AudioID, VehicleSound2AudioID and
	/// GroundSound2AudioID. Rock2Sound maps a RockType onto one of these values.
	/// </summary>
	public enum RockSoundType
	{
		PIG_ROCK_SOUND,
		SOFT_ROCK_SOUND,
		METAL_ROCK_SOUND,
		NORMAL_ROCK_SOUND,
		SLIMY_ROCK_SOUND,
		CAKE_ROCK_SOUND,
		TOMATOE_ROCK_SOUND,
		BALL_ROCK_SOUND,
		BELL_ROCK_SOUND,
		ROCK_SOUND_COUNT
	};

	private static int g_uDebrisUID;
	/// <summary>
	/// Gravity for the hand-integrated DROPPED motion. UpdateDropped and the DROPPED branch of
	/// PredictPos use it instead of Physics.gravity.
	/// </summary>
	private static float simpleGravity = -19.6f;
	/// <summary>
	/// Radius that ForceDetonate passes to SceneDefs.ExplosionEvent.
	/// </summary>
	public static float explosionRadius = 10f;
	/// <summary>
	/// Seconds allowed between two kills for them to chain. AddKill restarts the count at 1 past
	/// this gap, and UpdateKillCount ends a running combo once the gap is exceeded.
	/// </summary>
	public static float rockComboMaxTime = 1.5f;
	/// <summary>
	/// Lifetime given by Launch and SetupSubrock. OnCrush extends ttl but never above this value.
	/// </summary>
	public static float projectileTTL = 8f;

	/// <summary>
	/// Indexed by (int)RockType. Entry 25 sits at the ROCK_TYPE_COUNT position.
	/// </summary>
	public static Profile.Stat[] rockTypeStat = new Profile.Stat[] {
		Profile.Stat.standardRockKills,			// 00 RockType.STANDARD_ROCK			
		Profile.Stat.housePartKills,			// 01 RockType.WEAK_ROCK			
		Profile.Stat.housePartKills,			// 02 RockType.BOUNCY_ROCK		
		Profile.Stat.crusherRockKills,			// 03 RockType.CRUSHER_ROCK		
		Profile.Stat.hiveRockKills,				// 04 RockType.HIVE_ROCK			
		Profile.Stat.rollingRockKills,			// 05 RockType.ROLLING_ROCK		
		Profile.Stat.housePartKills,			// 06 RockType.AIRBORNE_ROCK		
		Profile.Stat.explosiveRockKills,		// 07 RockType.EXPLOSIVE_ROCK	
		Profile.Stat.pigRockKills,				// 08 RockType.PIG_ROCK			
		Profile.Stat.rubbleRockKills,			// 09 RockType.RUBBLE_ROCK		
		Profile.Stat.rubbleRockKills,			// 10 RockType.SUB_ROCK			
		Profile.Stat.housePartKills,			// 11 RockType.ENEMY_AXE		
		Profile.Stat.housePartKills,			// 12 RockType.ENEMY_BOMB		
		Profile.Stat.burningRockKills,			// 13 RockType.BURNING_ROCK		
		Profile.Stat.anvilRockKills,			// 14 RockType.ANVIL			
		Profile.Stat.ballRockKills,				// 15 RockType.BALL				
		Profile.Stat.bellRockKills,				// 16 RockType.BELL				
		Profile.Stat.cactusRockKills,			// 17 RockType.CACTUS			
		Profile.Stat.cakeRockKills,				// 18 RockType.CAKE				
		Profile.Stat.eggRockKills,				// 19 RockType.EGG				
		Profile.Stat.statueRockKills,			// 20 RockType.STATUE			
		Profile.Stat.tomatoeRockKills,			// 21 RockType.TOMATOE	
		Profile.Stat.rubbleRockKills,			// 22 RockType.SUB_ROCK_02	
		Profile.Stat.rubbleRockKills,			// 23 RockType.SUB_ROCK_03	
		Profile.Stat.rubbleRockKills,			// 24 RockType.BUCKET			
		Profile.Stat.rubbleRockKills,			// 25
	};
	
	/// <summary>
	/// Chosen by Explode(true). CAKE, EGG and TOMATOE use their own hit effects, and every other
	/// type uses ROCK_EXPLODE, which is spawned from the FX manager pool.
	/// </summary>
	public static FX_Type[] explodeRockFxType = new FX_Type[] {
		FX_Type.ROCK_EXPLODE	,	// 00		
		FX_Type.ROCK_EXPLODE	,	// 01		
		FX_Type.ROCK_EXPLODE	,	// 02		
		FX_Type.ROCK_EXPLODE	,	// 03		
		FX_Type.ROCK_EXPLODE	,	// 04		
		FX_Type.ROCK_EXPLODE	,	// 05		
		FX_Type.ROCK_EXPLODE	,	// 06		
		FX_Type.ROCK_EXPLODE	,	// 07		
		FX_Type.ROCK_EXPLODE	,	// 08		
		FX_Type.ROCK_EXPLODE	,	// 09		
		FX_Type.ROCK_EXPLODE	,	// 10		
		FX_Type.ROCK_EXPLODE	,	// 11		
		FX_Type.ROCK_EXPLODE	,	// 12		
		FX_Type.ROCK_EXPLODE	,	// 13		
		FX_Type.ROCK_EXPLODE	,	// 14		
		FX_Type.ROCK_EXPLODE	,	// 15
		FX_Type.ROCK_EXPLODE	,	// 16	
		FX_Type.ROCK_EXPLODE	,	// 17	
		FX_Type.CAKE_HIT		,	// 18	
		FX_Type.EGG_HIT			,	// 19	
		FX_Type.ROCK_EXPLODE	,	// 20		
		FX_Type.TOMATOE_HIT		,	// 21	
		FX_Type.ROCK_EXPLODE	,	// 22		
		FX_Type.ROCK_EXPLODE	,	// 23		
		FX_Type.ROCK_EXPLODE	,	// 24		
		FX_Type.ROCK_EXPLODE	,	// 25
	};
	
	/// <summary>
	/// Chosen by Explode(false). DISSAPEAR_01 entries go through GlobalObj.SpawnDissapearFX with
	/// rockFxScale and rockFxTint. The three hit effects go through the FX pool like explosions do.
	/// </summary>
	public static FX_Type[] dissapearRockFxType = new FX_Type[] {
		FX_Type.DISSAPEAR_01,		// 00		
		FX_Type.DISSAPEAR_01,		// 01		
		FX_Type.DISSAPEAR_01,		// 02		
		FX_Type.DISSAPEAR_01,		// 03		
		FX_Type.DISSAPEAR_01,		// 04		
		FX_Type.DISSAPEAR_01,		// 05		
		FX_Type.DISSAPEAR_01,		// 06		
		FX_Type.DISSAPEAR_01,		// 07		
		FX_Type.DISSAPEAR_01,		// 08		
		FX_Type.DISSAPEAR_01,		// 09		
		FX_Type.DISSAPEAR_01,		// 10		
		FX_Type.DISSAPEAR_01,		// 11		
		FX_Type.DISSAPEAR_01,		// 12		
		FX_Type.DISSAPEAR_01,		// 13		
		FX_Type.DISSAPEAR_01,		// 14		
		FX_Type.DISSAPEAR_01,		// 15
		FX_Type.DISSAPEAR_01,		// 16	
		FX_Type.DISSAPEAR_01,		// 17	
		FX_Type.CAKE_HIT		,	// 18	
		FX_Type.EGG_HIT			,	// 19	
		FX_Type.DISSAPEAR_01,		// 20		
		FX_Type.TOMATOE_HIT		,	// 21	
		FX_Type.DISSAPEAR_01,		// 22		
		FX_Type.DISSAPEAR_01,		// 23
		FX_Type.DISSAPEAR_01,		// 24
		FX_Type.DISSAPEAR_01,		// 25
	};
	
	/// <summary>
	/// Read only when the effect chosen in Explode(FX_Type) is DISSAPEAR_01. Custom colours are
	/// 0–255 channel values divided by 255, and HIVE_ROCK uses yellow.
	/// </summary>
	public static Color[] rockFxTint = new Color[] {
		Color.white,									// 00		
		Color.white,									// 01		
		Color.white,									// 02		
		Color.white,									// 03		
		Color.yellow,									// 04		
		Color.white,									// 05		
		Color.white,									// 06		 
		Color.white,									// 07		 
		Color.white,									// 08		 
		Color.white,									// 09		 
		Color.white,									// 10		 
		Color.white,									// 11		 
		Color.white,									// 12		 
		Color.white,									// 13		 
		Color.white,									// 14		
		Color.white,									// 15
		Color.white,									// 16			 
		new Color(61.0f/255, 155.0f/255, 49.0f/255),	// 17			 
		new Color(255.0f/255, 147.0f/255, 241.0f/255),	// 18			 
		new Color(243.0f/255, 255.0f/255, 147.0f/255),	// 19			 
		Color.white,									// 20			 
		new Color(194.0f/255, 11.0f/255, 11.0f/255),	// 21			 
		Color.white,									// 22			 
		Color.white,									// 23			 
		Color.white,									// 24			 
		Color.white,									// 25
	};
	
	/// <summary>
	/// Scale passed to SpawnDissapearFX, again only for DISSAPEAR_01.
	/// </summary>
	public static float[] rockFxScale = new float[] {
		3.0f,							// 00		
		3.0f,							// 01		
		3.0f,							// 02		
		3.5f,							// 03		
		3.0f,							// 04		
		3.0f,							// 05		
		3.0f,							// 06		
		3.25f,							// 07		
		3.0f,							// 08		
		3.0f,							// 09		
		2.5f,							// 10		
		3.0f,							// 11		
		3.25f,							// 12		
		3.0f,							// 13		
		3.25f,							// 14		
		3.0f,							// 15
		3.5f,							// 16	
		3.5f,							// 17	
		3.5f,							// 18	
		3.5f,							// 19
		3.75f,							// 20		
		3.5f,							// 21
		2.5f,							// 22		
		2.5f,							// 23
		2.5f,							// 24
		3.0f,							// 25
	};
	
	/// <summary>
	/// Seconds during which an object recorded by AddDamagedObj is rejected by ValidCrushObj.
	/// </summary>
	public static float damageTime = 5.0f;
	/// <summary>
	/// Flight time of the arc from the rock's position to a vehicle catapult anchor, in
	/// ReloadVehicle and UpdateReloadingVehicle.
	/// </summary>
	public static float reloadVehicleTime = 0.25f;
	public static float[] rock2EaMaxChance = new float[] {
		0.0f,			// 00
		0.0f,			// 01
		0.0f,			// 02
		0.02f,			// 03
		0.02f,			// 04
		0.02f,			// 05
		0.0f,			// 06
		0.01f,			// 07
		0.02f,			// 08
		0.02f,			// 09
		0.0f,			// 10
		0.0f,			// 11
		0.0f,			// 12
		0.02f,			// 13
		0.02f,			// 14
		0.0f,			// 15
		0.02f,			// 16
		0.02f,			// 17
		0.0f,			// 18
		0.0f,			// 19
		0.02f,			// 20
		0.0f,			// 21
		0.0f,			// 22
		0.0f,			// 23
		0.0f, 			// 24
		0.0f,			// 25
	};
	
	/// <summary>
	/// Read through ComboEnabled, indexed by (int)RockType.
	/// </summary>
	public static bool[] comboEnabled = new bool[] {
		true,			// 00		
		false,			// 01		
		false,			// 02		
		true,			// 03		
		false,			// 04		
		true,			// 05		
		false,			// 06		
		false,			// 07		
		true,			// 08		
		true,			// 09		
		true,			// 10		
		false,			// 11		
		false,			// 12		
		true,			// 13		
		true,			// 14		
		false,			// 15		
		true,			// 16		
		false,			// 17		
		false,			// 18		
		false,			// 19		
		true,			// 20		
		false,			// 21		
		true,			// 22		
		true,			// 23		
		true,			// 24
		false,			// 25
	};
	
	/// <summary>
	/// ShowHud bounds-checks the index against this array. HUD_MSG_COUNT means the type has no
	/// message to scale in or out.
	/// </summary>
	public static HUD_Message[] rock2HUD = {
		HUD_Message.STANDARD_ROCK,		// 00		
		HUD_Message.HUD_MSG_COUNT,		// 01		
		HUD_Message.HUD_MSG_COUNT,		// 02		
		HUD_Message.CRUSHER_ROCK,		// 03		
		HUD_Message.HIVE_ROCK,			// 04		
		HUD_Message.ROLLING_ROCK,		// 05		
		HUD_Message.HUD_MSG_COUNT,		// 06		
		HUD_Message.EXPLOSIVE_ROCK,		// 07		
		HUD_Message.PIG_ROCK,			// 08		
		HUD_Message.RUBBLE_ROCK,		// 09		
		HUD_Message.HUD_MSG_COUNT,		// 10		
		HUD_Message.HUD_MSG_COUNT,		// 11		
		HUD_Message.HUD_MSG_COUNT,		// 12		
		HUD_Message.BURNING_ROCK,		// 13		
		HUD_Message.ANVIL_ROCK,			// 14		
		HUD_Message.BALL_ROCK,			// 15		
		HUD_Message.BELL_ROCK,			// 16		
		HUD_Message.CACTUS_ROCK,		// 17		
		HUD_Message.CAKE_ROCK,			// 18		
		HUD_Message.EGG_ROCK,			// 19		
		HUD_Message.STATUE_ROCK,		// 20		
		HUD_Message.TOMATOE_ROCK,		// 21		
		HUD_Message.HUD_MSG_COUNT,		// 22		
		HUD_Message.HUD_MSG_COUNT,		// 23		
		HUD_Message.HUD_MSG_COUNT,		// 24		
		HUD_Message.HUD_MSG_COUNT	,	// 25
	};
	
	/// <summary>
	/// Indexed by RockSoundType and played by Explode(bool). The SLIMY, CAKE and TOMATOE kinds get
	/// their own impact sounds.
	/// </summary>
	public static SoundType[] ExplodeSound2AudioID = new SoundType[] {
		SoundType.ROCK_EXPLOSION,		// PIG_			
		SoundType.ROCK_EXPLOSION,		// SOFT_ROCK	
		SoundType.ROCK_EXPLOSION,		// METAL_ROCK	
		SoundType.ROCK_EXPLOSION,		// NORMAL_ROCK	
		SoundType.SLIMY_ROCK_IMPACT,	// SLIMY_ROCK	
		SoundType.CAKE_ROCK_IMPACT,		// CAKE_ROCK	
		SoundType.TOMATOE_ROCK_IMPACT,	// TOMATOE_ROCK	
		SoundType.ROCK_EXPLOSION,		// BALL_ROCK	
		SoundType.ROCK_EXPLOSION,		// BELL_ROCK	
		
	};
	
	/// <summary>
	/// Rock-against-rock sounds indexed by RockSoundType. SOUND_COUNT means silence, so the SLIMY,
	/// CAKE and TOMATOE kinds play nothing here.
	/// </summary>
	public static SoundType[] RockSound2AudioID = new SoundType[] {
		SoundType.PIG_ROCK_IMPACT,		// PIG_ROCK		
		SoundType.SOFT_ROCK_IMPACT,		// SOFT_ROCK	
		SoundType.METAL_ROCK_IMPACT,	// METAL_ROCK	
		SoundType.ROCK_VS_ROCK,			// NORMAL_ROCK	
		SoundType.SOUND_COUNT,			// SLIMY_ROCK	
		SoundType.SOUND_COUNT,			// CAKE_ROCK	
		SoundType.SOUND_COUNT,			// TOMATOE_ROCK	
		SoundType.BALL_ROCK_IMPACT,		// BALL_ROCK	
		SoundType.BELL_ROCK_IMPACT,		// BELL_ROCK	
		
	};
	
	/// <summary>
	/// Played when a rock hits a vehicle it is allowed to crush. SOUND_COUNT entries are skipped.
	/// </summary>
	static public SoundType[] VehicleSound2AudioID = new SoundType[] {
		SoundType.ROCK_VS_VEHICLE		,		// PIG_ROCK				
		SoundType.ROCK_VS_VEHICLE		,		// SOFT_ROCK			
		SoundType.ROCK_VS_VEHICLE		,		// METAL_ROCK			
		SoundType.ROCK_VS_VEHICLE		,		// NORMAL_ROCK			
		SoundType.SOUND_COUNT			,		// SLIMY_ROCK			
		SoundType.SOUND_COUNT			,		// CAKE_ROCK			
		SoundType.SOUND_COUNT			,		// TOMATOE_ROCK			
		SoundType.ROCK_VS_VEHICLE		,		// BALL_ROCK			
		SoundType.ROCK_VS_VEHICLE		,		// BELL_ROCK			
		
	};
	
	/// <summary>
	/// Played when a rock hits anything that is neither a rock nor a vehicle. The volume scales
	/// with the squared impact speed in OnCollisionEnter.
	/// </summary>
	public static SoundType[] GroundSound2AudioID = new SoundType[] {
		SoundType.PIG_ROCK_IMPACT		,		// PIG_ROCK				
		SoundType.ROCK_VS_GROUND			,		// SOFT_ROCK			
		SoundType.ROCK_VS_GROUND			,		// METAL_ROCK			
		SoundType.ROCK_VS_GROUND			,		// NORMAL_ROCK			
		SoundType.SOUND_COUNT			,		// SLIMY_ROCK			
		SoundType.SOUND_COUNT			,		// CAKE_ROCK			
		SoundType.SOUND_COUNT			,		// TOMATOE_ROCK			
		SoundType.BALL_ROCK_IMPACT		,		// BALL_ROCK			
		SoundType.BELL_ROCK_IMPACT		,		// BELL_ROCK			
		
	};
	
	/// <summary>
	/// Maps each RockType to its RockSoundType, which then selects the entry in the four sound
	/// tables. It has 25 entries, ending at BUCKET.
	/// </summary>
	public static RockSoundType[] Rock2Sound = new RockSoundType[] {
		RockSoundType.NORMAL_ROCK_SOUND	,		// 00		
		RockSoundType.NORMAL_ROCK_SOUND	,		// 01		
		RockSoundType.NORMAL_ROCK_SOUND	,		// 02			
		RockSoundType.METAL_ROCK_SOUND	,		// 03		
		RockSoundType.SOFT_ROCK_SOUND	,		// 04			
		RockSoundType.NORMAL_ROCK_SOUND	,		// 05		
		RockSoundType.NORMAL_ROCK_SOUND	,		// 06		 
		RockSoundType.NORMAL_ROCK_SOUND	,		// 07		 
		RockSoundType.PIG_ROCK_SOUND	,		// 08		 
		RockSoundType.NORMAL_ROCK_SOUND	,		// 09		 
		RockSoundType.NORMAL_ROCK_SOUND	,		// 10		 
		RockSoundType.NORMAL_ROCK_SOUND	,		// 11		 
		RockSoundType.NORMAL_ROCK_SOUND	,		// 12		 
		RockSoundType.SOFT_ROCK_SOUND	,		// 13		 
		RockSoundType.METAL_ROCK_SOUND	,		// 14		
		RockSoundType.BALL_ROCK_SOUND	,		// 15		
		RockSoundType.BELL_ROCK_SOUND	,		// 16		
		RockSoundType.SOFT_ROCK_SOUND	,		// 17		
		RockSoundType.CAKE_ROCK_SOUND	,		// 18		
		RockSoundType.SLIMY_ROCK_SOUND	,		// 19		
		RockSoundType.NORMAL_ROCK_SOUND	,		// 20		
		RockSoundType.TOMATOE_ROCK_SOUND,		// 21		
		RockSoundType.NORMAL_ROCK_SOUND	,		// 22		
		RockSoundType.NORMAL_ROCK_SOUND	,		// 23
		RockSoundType.METAL_ROCK_SOUND	,		// 24		
	};
	
	/// <summary>
	/// Capacity of damagedObj and damagedObjTime. Each instance sizes those arrays from this value
	/// when it is constructed, so a later change only affects newly created rocks.
	/// </summary>
	public static int maxDamageList = 4;
	/// <summary>
	/// Awake copies the entry for the serialized rockType into sphereRadius. For STATUE and CACTUS,
	/// InitializeSweepData may then replace it with the capsule radius.
	/// </summary>
	public static float[] g_RockRadius = new float[] {
			0.5f,		// 00		
			0.5f,		// 01		
			0.5f,		// 02		
			0.5f,		// 03		
			0.5f,		// 04		
			0.5f,		// 05		
			0.5f,		// 06		
			0.5f,		// 07		
			0.5f,		// 08		
			0.5f,		// 09		
			0.5f,		// 10		
			0.5f,		// 11		
			0.5f,		// 12		
			0.5f,		// 13		
			0.5f,		// 14		
			0.5f,		// 15		
			1.25f,		// 16		
			1.0f,		// 17		
			0.5f,		// 18		
			0.5f,		// 19		
			1.0f,		// 20		
			0.5f,		// 21		
			0.5f,		// 22		
			0.5f,		// 23		
			0.5f,		// 24	
	};

	/// <summary>
	/// Index into the BeesMgr material arrays. SetProjectileLayer swaps materials only for values
	/// 0, 1 and 2.
	/// </summary>
	public int matID;
	/// <summary>
	/// When an arrow strikes, OnRockIntercepted sends a deflectable rock along the arrow's
	/// direction at its own speed and hands it to the player, instead of breaking it.
	/// </summary>
	public bool deflectable;
	public bool canSquash = true;
	/// <summary>
	/// A weak rock vanishes with the disappear effect at the end of any OnCollisionEnter, unless it
	/// has already exploded or detonated.
	/// </summary>
	public bool weak;
	public bool heavy;
	/// <summary>
	/// Gates UpdateLink2Rock. Vikings can only attach while the rock is RELEASED and kinematic and
	/// has fewer than two children.
	/// </summary>
	public bool vikingCanLink = true;
	/// <summary>
	/// Makes Launch split the rock into sub rocks right away.
	/// </summary>
	public bool explodeOnRelease;
	public bool burning;
	public bool enraging;
	public Color tintColor = new Color(0, 0, 0, 0);
	public Gunner.MeshType gunnerType = Gunner.MeshType.STANDARD;
	/// <summary>
	/// Sub-rock types are used in order and wrap around. For example, two types with subRockCount 3
	/// give type0, type1, type0.
	/// </summary>
	public RockType[] subRockType;
	public int subRockCount = 2;
	public SphereCollider sphere;
	private float maxHeight = float.MinValue;
	[HideInInspector]
	public int killCount;
	/// <summary>Set once the rock has hit a character (ROCKS_HIT counts each rock once).</summary>
	[HideInInspector]
	public bool hitCounted;
	/// <summary>
	/// Value returned by SceneDefs.OnRockKill for the running combo. -1 means no combo, and
	/// OnComboEnd resets to -1.
	/// </summary>
	[HideInInspector]
	public int comboIndex = -1;
	[HideInInspector]
	public int jumpCount;
	private Vector3 lastKillPos;
	/// <summary>
	/// The viking, airborne and large-viking counters grow with every such kill and are only reset
	/// in ClearRock. Each is reported through its own SetCombo slot.
	/// </summary>
	private int vikingKillCount;
	private int airborneKillCount;
	private int largeVikingKillCount;
	/// <summary>
	/// Last sampled position, projected to z = 0. UpdateCollision sweeps from here to the current
	/// position, so it must be refreshed whenever the rock is teleported or reused.
	/// </summary>
	protected Vector3 prevPos = Vector3.zero;
	private int groundColCount;
	/// <summary>
	/// Counts rock-against-rock collisions. The next crush above slow speed fires BILLIARD_SHOT and
	/// resets this count to 0.
	/// </summary>
	private int caromShotCount;
	[HideInInspector]
	public bool linkedViking;
	private float linkedFlyTime;
	[HideInInspector]
	public Transform trans;
	[HideInInspector]
	public Renderer render;
	public RockState state;
	public RockType rockType = RockType.BOUNCY_ROCK;
	public RockOwner rockOwner = RockOwner.PLAYER;
	/// <summary>
	/// Countdown in seconds. A value of zero or below means no countdown. When FrameUpdate drives
	/// it down to zero or below, the material fade starts.
	/// </summary>
	public float ttl = -1;
	/// <summary>
	/// Set by ForceDetonate so the blast happens once. It also stops weak rocks from exploding a
	/// second time.
	/// </summary>
	protected bool detonated;
	protected Transform sweepTrans;
	/// <summary>
	/// -1 means collision data is not yet set up, 0 means a single sphere, and 1 or more is the
	/// number of spheres swept along the mesh axis.
	/// </summary>
	protected int sweepStepCount = -1;
	protected float sweepHeight;
	private float lastKillTime;
	/// <summary>
	/// Vertical velocity from the previous UpdateLinkedViking call, used to detect the top of the
	/// arc. Starting at -1 keeps the first call from reporting an apex.
	/// </summary>
	private float rockLastVel = -1f;
	private float pickTime;
	private Gunner pickTarget;
	/// <summary>
	/// Hand-integrated velocity for the PICKED, DROPPED, RELOADING and RELOADING_VEHICLE arcs. It
	/// is separate from the rigidbody velocity.
	/// </summary>
	private Vector3 velocity = new Vector3(0, 0, 0);
	/// <summary>
	/// Clock for the reload arcs. It starts at the caller's time offset, so rocks that start late
	/// arrive together.
	/// </summary>
	private float reloadTime;
	/// <summary>
	/// The airborne attack moves along attackInitPos + targetAttackDir * currentAttackDist. The
	/// direction has unit length and the distance grows by currentAttackSpeed per second.
	/// </summary>
	private Vector3 attackInitPos;
	private Vector3 targetAttackDir;
	private float targetAttackDist;
	private float currentAttackDist;
	private float currentAttackSpeed;
	private float attackRotSpeed;
	public Vector3 catapultAttackTarget;
	/// <summary>
	/// An unordered list with damagedObjCount live entries. Expired entries are removed by swapping
	/// in the last live entry.
	/// </summary>
	private GameObject[] damagedObj = new GameObject[maxDamageList];
	private float[] damagedObjTime = new float[maxDamageList];
	private int damagedObjCount;
	public float vehicleDamageMultiplier = 1f;
	public float charDamageMultiplier = 1f;
	private Vehicle targetVehicle;
	private int targetCatapultIndex;

	/// <summary>
	/// sphereRadius must be set before RecycleRock, because RecycleRock calls InitializeColData,
	/// which may replace it for STATUE or CACTUS. The rock starts LOADED, kinematic and with
	/// collisions off. The radius comes from the serialized rockType, and SetRockType does not
	/// refresh it later.
	/// </summary>
	public virtual void Awake()
	{
		sphereRadius = g_RockRadius[(int)rockType];
		trans = transform;
		rigidbody.detectCollisions = false;
		rigidbody.isKinematic = true;
		RecycleRock();
		sphere = GetComponent<SphereCollider>();
		state = RockState.LOADED;
	}

	/// <summary>
	/// Calling InitializeColData again is harmless, because it only does work while sweepStepCount
	/// is still negative.
	/// </summary>
	public override void Start()
	{
		base.Start();
		InitializeColData();
	}

	public override void Clear()
	{
		base.Clear();
		ClearRock();
	}

	/// <summary>
	/// Runs OnComboEnd first so a running combo is reported with its real kill count before the
	/// counters are zeroed. It also releases attached swarm items and linked vikings, and restores
	/// the projectile material.
	/// </summary>
	public virtual void ClearRock()
	{
		OnComboEnd();
		DetachItems();
		pickTarget = null;
		transform.parent = null;
		ttl = -1;
		linkedFlyTime = 0;
		caromShotCount = 0;
		killCount = 0;
		hitCounted = false;
		comboIndex = -1;
		jumpCount = 0;
		vikingKillCount = 0;
		airborneKillCount = 0;
		largeVikingKillCount = 0;
		UnlinkVikings();
		SetProjectileLayer(true);
	}

	/// <summary>
	/// Ends only combos of two or more kills whose last kill is older than rockComboMaxTime. A
	/// single stale kill is left alone, and the next AddKill restarts at 1.
	/// </summary>
	public virtual void UpdateKillCount()
	{
		if (killCount > 1 && comboIndex >= 0 && Time.time - lastKillTime > rockComboMaxTime)
			OnComboEnd();
	}

	/// <summary>
	/// Still resets killCount and comboIndex when GlobalObj has no instance.
	/// </summary>
	public virtual void OnComboEnd()
	{
		if (GlobalObj.instance)
			GlobalObj.instance.OnComboEventEnd(comboIndex, ComboEventType.ROCK_COMBO, killCount, lastKillPos);
		killCount = 0;
		comboIndex = -1;
	}

	/// <summary>
	/// The listed types keep their own material and return early. Other types switch their shared
	/// material between the projectile set and the character set for their matID.
	/// </summary>
	public virtual void SetProjectileLayer(bool projectileLayer)
	{
		switch (rockType)
		{
			case RockType.ENEMY_AXE:
			case RockType.ANVIL:
			case RockType.BALL:
			case RockType.BELL:
			case RockType.CACTUS:
			case RockType.CAKE:
			case RockType.EGG:
			case RockType.STATUE:
			case RockType.TOMATOE:
				return;
		}

		if (render && BeesMgr.instance && matID >= 0 && matID < 3)
			render.sharedMaterial = projectileLayer ? BeesMgr.instance.projectileLayerMat[matID] : BeesMgr.instance.charLayerMat[matID];
	}

	/// <summary>
	/// Walks the children from last to first, so an item leaving the hierarchy during the loop does
	/// not shift the indices still to be visited.
	/// </summary>
	public virtual void DetachItems()
	{
		for (int i = trans.childCount - 1; i >= 0; i--)
		{
			SwarmItem item = trans.GetChild(i).gameObject.GetComponent<SwarmItem>();
			if (item)
				item.RequestKill();
		}
	}

	public override void Recycle()
	{
		base.Recycle();
		RecycleRock();
	}

	/// <summary>
	/// Setting prevPos to the current position keeps the first sweep after reuse from spanning from
	/// the rock's previous location. The renderer is looked up only while it is still unset.
	/// </summary>
	public virtual void RecycleRock()
	{
		InitializeColData();
		maxHeight = float.MinValue;
		detonated = false;
		prevPos = transform.position;
		velocity = new Vector3(0, 0, 0);
		InitMatMgr();
		if (render == null)
			render = gameObject.GetComponentInChildren<Renderer>();
	}

	/// <summary>
	/// onGround is cleared every frame so that only a fresh static collision in OnCollisionEnter
	/// sets it. RELEASED rocks only sweep for hits. FLYING and ROLLING rocks also track height,
	/// mark sectors ahead, rest on the floor, age the combo and watch for a linked viking's apex.
	/// </summary>
	public override void FrameUpdate()
	{
		onGround = false;
		switch (state)
		{
			case RockState.DROPPED:
				UpdateDropped();
				break;
			case RockState.RELOADING:
				UpdateReloading();
				break;
			case RockState.PICKED:
				UpdatePicked();
				break;
			case RockState.LOADED:
				break;
			case RockState.RELEASED:
				UpdateCollision();
				UpdateColSector(trans.position);
				break;
			case RockState.ROLLING:
			case RockState.FLYING:
				// A rock more than one unit outside the scene's x range is killed, and the frame
				// skips the ttl handling entirely.
				if (CheckOutside())
				{
					RequestKill();
					base.FrameUpdate();
					return;
				}
				if (trans.position.y > maxHeight)
					maxHeight = trans.position.y;
				UpdateCollision();
				MarkDangerousSectors();
				UpdateColSector(trans.position);
				UpdateGroundCollision();
				UpdateKillCount();
				if (linkedViking)
					UpdateLinkedViking();
				break;
			case RockState.AIRBORNE_ATTACK:
				UpdateAirborneAttack();
				UpdateColSector(trans.position);
				break;
			case RockState.CATAPULT_ATTACK:
				UpdateCatapultAttack();
				UpdateColSector(trans.position);
				break;
			case RockState.RELOADING_VEHICLE:
				UpdateReloadingVehicle();
				break;
		}

		// For example, Launch sets ttl to 8. After 8 seconds of frames it reaches zero or below,
		// the fade starts and _lifeSpanLeft gets the fade duration. While the countdown runs,
		// matMgr.Update is not called.
		if (ttl > 0)
		{
			ttl -= Time.deltaTime;
			if (ttl <= 0)
			{
				matMgr.StartFadeOut();
				_lifeSpanLeft = MaterialFadeMgr.fadeOutTime;
			}
		}
		else
			matMgr.Update();

		base.FrameUpdate();
	}

	/// <summary>
	/// Wind pushes only FLYING rocks. ROLLING rocks and catapult shots, which switch to
	/// CATAPULT_ATTACK after Launch, get no wind.
	/// </summary>
	public virtual void FixedUpdate()
	{
		if (state == RockState.FLYING)
			UpdateWindForce();
	}

	/// <summary>
	/// Acts only while the rock is not rising and is below the floor by at most sphereRadius. A
	/// rock with a SphereCollider is lifted to rest on the floor. For example, with floor 2, y 1.7
	/// and radius 0.5, the depth is 0.3 and y becomes 2.5. A rock without a SphereCollider
	/// disappears instead, and deeper penetrations are ignored.
	/// </summary>
	public virtual void UpdateGroundCollision()
	{
		if (rigidbody.velocity.y <= 0)
		{
			float floorHeight = SceneDefs.instance.GetFloorHeight(trans.position.x);
			if (floorHeight >= trans.position.y)
			{
				float depth = floorHeight - trans.position.y;
				if (depth <= sphereRadius)
				{
					if (sphere)
					{
						Vector3 pos = trans.position;
						pos.y = floorHeight + sphereRadius;
						trans.position = pos;
					}
					else
						Explode(false);
				}
			}
		}
	}

	/// <summary>
	/// Stamps the current frame on every layer-0 sector from the current x to where the rock will
	/// be 0.15 s later. For example, at vx = 20 that reaches 3 units ahead. When both x values fall
	/// in the same sector, the loop body is skipped and only the final line stamps it.
	/// </summary>
	public virtual void MarkDangerousSectors()
	{
		float posX = trans.position.x;
		float nextPosX = posX + rigidbody.velocity.x * 0.15f;
		ColSphereMgr.ColSphereLayer layer = ColSphereMgr.instance.colLayer[0];
		int firstSector = (int)layer.Pos2SectorIndex(posX);
		int lastSector = (int)layer.Pos2SectorIndex(nextPosX);
		int step = lastSector <= firstSector ? -1 : 1;
		for (int n = firstSector; n != lastSector; n += step)
			layer.sectors[n].lastFrame = Time.frameCount;
		layer.sectors[lastSector].lastFrame = Time.frameCount;
	}

	/// <summary>
	/// The position is projected onto the z = 0 plane before sweeping. A stationary CACTUS still
	/// sweeps, with a zero-length move along +x, so overlaps are caught while it is still. Rocks
	/// with sweep data test several spheres, and the rest test one sphere of half their radius
	/// after an optional, wider viking-link test.
	/// </summary>
	public virtual void UpdateCollision()
	{
		Vector3 pos = trans.position;
		if (pos.z != 0)
			pos = InputMgr.instance.GetProjectedPos(trans.position, 0);
		Vector3 movDir = pos - prevPos;
		float magnitude = movDir.magnitude;
		if (magnitude != 0 || rockType == RockType.CACTUS)
		{
			if (magnitude != 0)
				movDir /= magnitude;
			else
				movDir = new Vector3(1, 0, 0);
			prevPos = pos;
			if (sweepStepCount >= 1)
				UpdateSweepCollision(movDir, magnitude);
			else
			{
				if (state == RockState.RELEASED && vikingCanLink && trans.childCount < 2 && rigidbody.isKinematic)
					UpdateLink2Rock(pos, movDir, magnitude, sphereRadius * 1.25f);
				UpdateSphereCollision(pos, movDir, magnitude, sphereRadius * 0.5f);
			}
		}
	}

	/// <summary>
	/// Runs its setup only while sweepStepCount is negative. STATUE and CACTUS stay at -1 if no
	/// usable capsule is found, so they retry on the next call and use the single-sphere path until
	/// then.
	/// </summary>
	public virtual void InitializeColData()
	{
		if (sweepStepCount < 0)
		{
			if (rockType == RockType.STATUE || rockType == RockType.CACTUS)
				InitializeSweepData();
			else
				sweepStepCount = 0;
		}
	}

	/// <summary>
	/// The capsule's height and radius define the sweep. For example, height 3 and radius 0.5 give
	/// 3 / 0.5 + 1 = 7 spheres, and the capsule radius replaces the table radius.
	/// </summary>
	public virtual void InitializeSweepData()
	{
		MeshRenderer mesh = gameObject.GetComponentInChildren<MeshRenderer>();
		if (mesh)
		{
			CapsuleCollider capsule = gameObject.GetComponentInChildren<CapsuleCollider>();
			if (capsule && capsule.radius > 0)
			{
				sweepHeight = Mathf.Abs(capsule.height);
				sphereRadius = capsule.radius;
				sweepTrans = mesh.transform;
				sweepStepCount = (int)(sweepHeight / capsule.radius) + 1;
			}
		}
	}

	/// <summary>
	/// Spheres start at the mesh's bottom end along its up axis and step by height / count. For
	/// height 3 and 7 steps the offsets run from -1.5 to about +1.07. Every sphere uses the same
	/// movement vector.
	/// </summary>
	public virtual void UpdateSweepCollision(Vector3 movDir, float magnitude)
	{
		float stepHeight = sweepHeight / sweepStepCount;
		Vector3 pos = sweepTrans.position - sweepTrans.up * sweepHeight * 0.5f;
		for (int i = 0; i < sweepStepCount; i++)
		{
			UpdateSphereCollision(pos, movDir, magnitude, sphereRadius);
			pos += sweepTrans.up * stepHeight;
		}
	}

	/// <summary>
	/// Only the first hit along the sweep is reported, and only when the hit carries an object.
	/// </summary>
	public virtual void UpdateSphereCollision(Vector3 initPos, Vector3 movDir, float magnitude, float radius)
	{
		SphereRayHit hit = new SphereRayHit();
		if (ColSphereMgr.instance.colLayer[0].Raycast(initPos, movDir, hit, magnitude, radius) && hit.obj)
			OnObjTriggerEnter(hit.obj.gameObject);
	}

	/// <summary>
	/// Filter for the link sweep. It accepts only an airborne Viking whose object is not blocked by
	/// the recent-damage list.
	/// </summary>
	public virtual bool ValidLinkChar(SphereRayHit sphereHit)
	{
		MovingObject movingObj = sphereHit.obj as MovingObject;
		if (movingObj && ValidCrushObj(movingObj.gameObject))
		{
			Viking viking = sphereHit.obj as Viking;
			if (viking != null && !viking.IsOnGround())
				return true;
		}
		return false;
	}

	public virtual void UpdateLink2Rock(Vector3 initPos, Vector3 movDir, float magnitude, float radius)
	{
		SphereRayHit hit = new SphereRayHit();
		if (ColSphereMgr.instance.colLayer[0].Raycast(initPos, movDir, hit, magnitude, radius, ValidLinkChar) && hit.obj)
			OnObjLink2Rock(hit.obj.gameObject);
	}

	/// <summary>
	/// Velocity is applied as given. The position is flattened to z = 0 and a random spin between
	/// -15 and 15 is added. A linked viking gets angular drag 1 to damp the spin. isKinematic must
	/// be cleared before SpawnSubRocks, because SpawnSubRocks refuses kinematic rocks.
	/// </summary>
	public virtual void Launch(Vector3 vel)
	{
		ttl = projectileTTL;
		rigidbody.isKinematic = false;
		rigidbody.detectCollisions = true;
		Vector3 pos = rigidbody.transform.position;
		pos.z = 0;
		rigidbody.transform.position = pos;
		rigidbody.velocity = vel;
		rigidbody.angularVelocity = new Vector3(0, 0, Random.Range(-15f, 15f));
		rigidbody.angularDrag = linkedViking ? 1f : 0;
		state = RockState.FLYING;
		prevPos = trans.position;
		if (explodeOnRelease)
			SpawnSubRocks();
	}

	/// <summary>
	/// Counts jumps per launch, and ClearRock resets the count. The total goes to GlobalObj under a
	/// fixed combo slot.
	/// </summary>
	public virtual void OnJumpOver()
	{
		jumpCount++;
		GlobalObj.instance.SetCombo(61, jumpCount);
	}

	/// <summary>
	/// Each kill variant first runs AddKill for the shared combo count, then bumps and reports its
	/// own counter.
	/// </summary>
	public virtual void AddVikingKill()
	{
		AddKill();
		vikingKillCount++;
		GlobalObj.instance.SetCombo(1, vikingKillCount);
	}

	public virtual void AddAirborneKill()
	{
		AddKill();
		airborneKillCount++;
		GlobalObj.instance.SetCombo(3, airborneKillCount);
	}

	public virtual void AddLargeVikingKill()
	{
		AddKill();
		largeVikingKillCount++;
		GlobalObj.instance.SetCombo(2, largeVikingKillCount);
	}

	/// <summary>
	/// The gap is measured from the previous kill, not from the first one. For example, kills at t
	/// = 1.0, 2.0 and 4.0 give counts 1, 2 and 1. Each kill records its position for OnComboEnd and
	/// takes a new comboIndex from SceneDefs.
	/// </summary>
	public virtual void AddKill()
	{
		if (Time.time - lastKillTime > rockComboMaxTime)
			killCount = 1;
		else
			killCount++;
		lastKillTime = Time.time;
		SaveData.instance.AddComboStat(killCount);
		GlobalObj.instance.SetCombo(0, killCount);
		lastKillPos = trans.position;
		comboIndex = SceneDefs.instance.OnRockKill(this);
	}

	public virtual bool ComboEnabled()
	{
		return comboEnabled[(int)rockType];
	}

	/// <summary>
	/// When vertical velocity goes from positive to zero or below, the rock is at its apex. The
	/// height registered is (int)(y - slingshot centre y + 8), so an apex at 20 with the centre at
	/// 5 registers 23.
	/// </summary>
	public virtual void UpdateLinkedViking()
	{
		linkedFlyTime += Time.deltaTime;
		if (!rigidbody.isKinematic)
		{
			if (rigidbody.velocity.y <= 0 && rockLastVel > 0)
				GlobalObj.instance.RegisterHeightRecord((int)(trans.position.y - SlingShot.instance.vSlingshotCenter.position.y + 8f), trans.position);
			rockLastVel = rigidbody.velocity.y;
		}
	}

	/// <summary>
	/// Returning -1 while RELEASED makes any speed count as fast in OnObjTriggerEnter, because a
	/// magnitude is never below zero.
	/// </summary>
	public virtual float GetSlowRockSpeed()
	{
		return state != RockState.RELEASED ? ConstData.instance.slowRockSpeed : -1f;
	}

	/// <summary>
	/// Every Viking child is unlinked and has its tint rechecked, then the flag is cleared. Calls
	/// without a link do nothing.
	/// </summary>
	public virtual void UnlinkVikings()
	{
		if (linkedViking)
		{
			for (int i = 0; i < trans.childCount; i++)
			{
				Viking viking = trans.GetChild(i).GetComponent<Viking>();
				if (viking)
				{
					viking.UnlinkFromRock(this);
					viking.CheckTint(this);
				}
			}
			linkedViking = false;
		}
	}

	/// <summary>
	/// Any contact unlinks vikings. Bomb-like types detonate on contact. Enemy rocks that hit the
	/// fortress wall deal bomb damage and explode. Otherwise the rock plays a sound chosen by what
	/// it struck: another rock, a vehicle or the ground.
	/// </summary>
	public virtual void OnCollisionEnter(Collision collision)
	{
		if (collision.gameObject.isStatic)
			onGround = true;
		UnlinkVikings();

		if (rockType == RockType.EXPLOSIVE_ROCK || rockType == RockType.ENEMY_BOMB || rockType == RockType.BURNING_ROCK)
			Detonate();
		else if (rockOwner != RockOwner.PLAYER && collision.collider == Fortress.instance.fortressWall)
		{
			Fortress.instance.OnMeleeHit(ConstData.instance.bombAttackDamage, DoorOpenType.DESTROY_BOMB);
			Explode();
		}
		else
		{
			Rock otherRock = collision.gameObject.GetComponent<Rock>();
			if (otherRock)
			{
				Crush(collision);
				if (rigidbody.velocity.magnitude > ConstData.instance.slowRockSpeed)
				{
					// Each sound kind involved plays once. Two rocks of the same kind play one
					// clip, and a METAL and a NORMAL rock play both clips.
					for (int i = 0; i < (int)RockSoundType.ROCK_SOUND_COUNT; i++)
					{
						if ((int)Rock2Sound[(int)rockType] == i || (int)Rock2Sound[(int)otherRock.rockType] == i)
						{
							if (RockSound2AudioID[i] != SoundType.SOUND_COUNT)
								AudioMgr.instance.PlayClip(RockSound2AudioID[i], trans.position.x);
						}
					}
				}
			}
			else
			{
				Vehicle vehicle = Vehicle.GetVehicleComponentInAncestors(collision.gameObject);
				if (vehicle)
				{
					if (ValidCrushObj(vehicle.gameObject))
					{
						AddDamagedObj(vehicle.gameObject);
						OnCrush();
						vehicle.OnRockHit(this, collision.gameObject.transform);
						SoundType sound = VehicleSound2AudioID[(int)Rock2Sound[(int)rockType]];
						if (sound != SoundType.SOUND_COUNT)
							AudioMgr.instance.PlayClip(sound, trans.position.x);
					}
				}
				else
				{
					// The squared speed maps to volume between 0.06 and 25, then the result is
					// halved. For example, 12.53 maps to about 0.5, so the volume is 0.25.
					float sqrSpeed = rigidbody.velocity.sqrMagnitude;
					if (sqrSpeed > 0.06f)
					{
						float volume = Mathf.Clamp01(Mathf.InverseLerp(0.06f, 25f, sqrSpeed));
						SoundType sound = GroundSound2AudioID[(int)Rock2Sound[(int)rockType]];
						if (sound != SoundType.SOUND_COUNT)
							AudioMgr.instance.PlayClipEx(sound, trans.position.x, volume * 0.5f, AudioMgr.soundFrameDelay);
					}
				}
			}
		}

		// Weak rocks disappear only after the hit has been handled, so the collision still deals
		// damage and plays its sound.
		if (weak && state != RockState.EXPLODED && !detonated)
			Explode(false);
		maxHeight = trans.position.y;
	}

	/// <summary>
	/// Called for each collision with another rock. The count feeds the billiard-shot event in
	/// OnObjTriggerEnter.
	/// </summary>
	public virtual void Crush(Collision col)
	{
		caromShotCount++;
	}

	/// <summary>
	/// Works only on a non-kinematic rock with sub-rock types and a positive count. The parent
	/// stops colliding, and the first sub rock keeps the parent's heading. The next upCount fan
	/// upward and the rest fan downward, in cumulative steps of angleStep ± 5 degrees. For example,
	/// with count 3, angleStep is 10 and the angles are 0, 5–15 and -5 to -15. An empty pool
	/// explodes the parent with the sub rocks spawned so far, and still returns true.
	/// </summary>
	public virtual bool SpawnSubRocks()
	{
		if (subRockType.Length > 0 && subRockCount > 0 && rigidbody && !rigidbody.isKinematic)
		{
			UnlinkVikings();
			rigidbody.detectCollisions = false;

			float angleStep = 30f / subRockCount;
			int upCount = (subRockCount - 1) / 2;
			float upAngle = 0;
			float downAngle = 0;
			int typeIndex = 0;

			for (int i = 0; i < subRockCount; i++)
			{
				Rock subRock = SceneDefs.instance.GetMgr((int)MgrType.ROCK_MGR).ActivateItem((int)subRockType[typeIndex]) as Rock;
				if (!subRock)
				{
					Debug.Log("Out of sub-rocks!!!!!!!!!!!!!!!!!!!!!!!!!!");
					Explode();
					return true;
				}

				typeIndex++;
				if (typeIndex >= subRockType.Length)
					typeIndex = 0;

				float angle;
				if (i == 0)
					angle = 0;
				else if (i <= upCount)
				{
					upAngle += Random.Range(angleStep - 5, angleStep + 5);
					angle = upAngle;
				}
				else
				{
					downAngle -= Random.Range(angleStep - 5, angleStep + 5);
					angle = downAngle;
				}
				SetupSubrock(subRock, angle);
			}

			Explode(true);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Places the clone a tiny random xy offset from the parent. The clone takes the parent's owner
	/// and velocity, rotated about z by angleVariation and scaled by 0.85–1.15, and gets a fresh
	/// ttl and a random spin.
	/// </summary>
	public virtual void SetupSubrock(Rock rockClone, float angleVariation)
	{
		Vector3 offset = Random.onUnitSphere * 0.015f;
		rockClone.transform.position = trans.position + new Vector3(offset.x, offset.y, 0);
		rockClone.state = RockState.FLYING;
		rockClone.ttl = projectileTTL;
		rockClone.rigidbody.isKinematic = false;
		rockClone.rigidbody.detectCollisions = true;
		rockClone.prevPos = rockClone.transform.position;
		rockClone.killCount = 0;
		rockClone.InitializeCol(rockClone.trans);
		rockClone.rockOwner = rockOwner;
		rockClone.rigidbody.isKinematic = false;
		rockClone.rigidbody.velocity = rigidbody.velocity;
		rockClone.rigidbody.angularVelocity = new Vector3(0, 0, Random.Range(-30f, 30f));
		rockClone.rigidbody.velocity = Quaternion.Euler(0, 0, angleVariation) * rockClone.rigidbody.velocity;
		float speedScale = Random.Range(0.85f, 1.15f);
		rockClone.rigidbody.velocity = rockClone.rigidbody.velocity * speedScale;
	}

	public virtual void OnTriggerEnter(Collider other)
	{
		OnObjTriggerEnter(other.gameObject);
	}

	/// <summary>
	/// A kinematic rock reacts only if it is the slingshot's current rock and the slingshot is
	/// RELEASED. The struck object is recorded before anything else, so repeat triggers within
	/// damageTime are ignored. The object is crushed at any speed, but events and ttl extension
	/// need more than slow speed.
	/// </summary>
	public virtual void OnObjTriggerEnter(GameObject other)
	{
		if (!rigidbody)
			return;
		if (rigidbody.isKinematic && (SlingShot.instance.pNewRockBody != rigidbody || SlingShot.instance.slingshotState != SlingshotState.RELEASED))
			return;

		MovingObject movingObj = MovingObject.GetMovingObjectComponentInAncestors(other);
		if (movingObj && ValidCrushObj(movingObj.gameObject))
		{
			AddDamagedObj(movingObj.gameObject);
			if (rockType == RockType.EXPLOSIVE_ROCK || rockType == RockType.BURNING_ROCK)
			{
				// A character the blast kills before the strike lands still counts the rock's hit.
				Character struck = movingObj as Character;
				bool struckAlive = struck && struck.IsAlive();
				Detonate();
				if (struckAlive && !struck.IsAlive())
					struck.CountRockHit(this);
			}
			if (!rigidbody.isKinematic)
				rigidbody.angularVelocity = new Vector3(0, 0, Random.Range(-15f, 15f));
			if (rigidbody.velocity.magnitude > GetSlowRockSpeed())
			{
				if (caromShotCount >= 1)
				{
					caromShotCount = 0;
					GlobalObj.instance.SpecialEvent(SpecialEventType.BILLIARD_SHOT, trans.position);
				}
				if (linkedViking && linkedFlyTime > 0.1f)
					GlobalObj.instance.SpecialEvent(SpecialEventType.VIKING_PROJECTILE, trans.position);
				OnCrush();
			}
			movingObj.Crush(this, rigidbody.velocity);
			UnlinkVikings();
		}
		maxHeight = trans.position.y;
	}

	/// <summary>
	/// Airborne vikings link when the rock is kinematic or RELEASED. At other times they link only
	/// while within link2RockDistance of the slingshot centre. Unlike a crush, a link does not
	/// record the object in the damage list.
	/// </summary>
	public virtual void OnObjLink2Rock(GameObject other)
	{
		if (!rigidbody)
			return;
		if (rigidbody.isKinematic && (SlingShot.instance.pNewRockBody != rigidbody || SlingShot.instance.slingshotState != SlingshotState.RELEASED))
			return;

		MovingObject movingObj = MovingObject.GetMovingObjectComponentInAncestors(other);
		if (movingObj && ValidCrushObj(movingObj.gameObject))
		{
			Viking viking = Viking.GetVikingComponentInAncestors(other);
			bool link = false;
			if (viking != null && !viking.IsOnGround())
			{
				link = rigidbody.isKinematic || state == RockState.RELEASED;
				if (!link)
				{
					Vector2 offset = movingObj.collision.transform.position - SlingShot.instance.vSlingshotCenter.position;
					if (offset.magnitude < ConstData.instance.link2RockDistance)
						link = true;
				}
			}
			if (link)
				OnLink(viking);
		}
	}

	/// <summary>
	/// The viking is attached along the rock's direction of travel. A rock that is not moving uses
	/// the slingshot's swing axis. Spin is then cut to within ±0.33.
	/// </summary>
	public virtual void OnLink(Viking viking)
	{
		GlobalObj.instance.SpecialEvent(SpecialEventType.VIKING_CATAPULTED, trans.position);
		OnCrush();
		Vector3 dir;
		Vector3 vel = rigidbody.velocity;
		if (vel.x != 0 || vel.y != 0 || vel.z != 0)
			dir = rigidbody.velocity.normalized;
		else
			dir = SlingShot.instance.vSwingAxis.normalized;
		SlingShot.instance.rockTorque = new Vector3(0, 0, Random.Range(-15f, 15f));
		viking.Link2Rock(this, new Vector3(dir.x, dir.y, 0));
		linkedViking = true;
		if (!rigidbody.isKinematic)
			rigidbody.angularVelocity = new Vector3(0, 0, Random.Range(-0.33f, 0.33f));
	}

	/// <summary>
	/// Reflect runs first, then x is negated. A BOUNCY_ROCK at (4, -6) becomes (4, 6) and then (-4,
	/// 6). Types that Reflect leaves unchanged still get their x flipped.
	/// </summary>
	public virtual void ReflectX()
	{
		if (rigidbody.isKinematic)
			return;
		Reflect();
		Vector3 vel = rigidbody.velocity;
		vel.x = vel.x * -1f;
		rigidbody.velocity = vel;
	}

	/// <summary>
	/// Vector3.Reflect about Vector3.up only negates y. STANDARD and HIVE rocks keep half their x
	/// speed, and y becomes a quarter of the flipped value only when it exceeds 9.8 in size. For
	/// example, vy = -12 becomes 3, while vy = -5 is left falling. BALL bounces at a random ±45
	/// degree tilt with 66–100% speed. Types not listed are left unchanged.
	/// </summary>
	public virtual void Reflect()
	{
		if (rigidbody.isKinematic)
			return;

		switch (rockType)
		{
			case RockType.CACTUS:
				return;

			case RockType.STANDARD_ROCK:
			case RockType.HIVE_ROCK:
			{
				Vector3 reflected = Vector3.Reflect(rigidbody.velocity, Vector3.up);
				Vector3 vel = rigidbody.velocity;
				vel.x = reflected.x * 0.5f;
				rigidbody.velocity = vel;
				if (Mathf.Abs(reflected.y) > 9.8f)
				{
					vel = rigidbody.velocity;
					vel.y = reflected.y * 0.25f;
					rigidbody.velocity = vel;
				}
				break;
			}

			case RockType.WEAK_ROCK:
			case RockType.SUB_ROCK:
			case RockType.SUB_ROCK_02:
			case RockType.SUB_ROCK_03:
			case RockType.BUCKET:
			case RockType.CAKE:
			case RockType.EGG:
			case RockType.TOMATOE:
				return;

			case RockType.BOUNCY_ROCK:
				rigidbody.velocity = Vector3.Reflect(rigidbody.velocity, Vector3.up);
				break;

			case RockType.BALL:
			{
				Quaternion rot = Quaternion.AngleAxis(Random.Range(-45, 45), Vector3.forward);
				rigidbody.velocity = rot * Vector3.Reflect(rigidbody.velocity, Vector3.up) * Random.Range(0.66f, 1f);
				break;
			}

			case RockType.CRUSHER_ROCK:
			case RockType.ANVIL:
			case RockType.BELL:
			case RockType.STATUE:
			{
				Vector3 vel = rigidbody.velocity;
				vel.x = vel.x * 0.85f;
				rigidbody.velocity = vel;
				break;
			}

			case RockType.ROLLING_ROCK:
			{
				Vector3 vel = rigidbody.velocity;
				vel.x = vel.x * 0.95f;
				rigidbody.velocity = vel;
				break;
			}
		}
	}

	/// <summary>
	/// Changes only the field. Radius, sweep data and material stay as they were set for the
	/// previous type.
	/// </summary>
	public virtual void SetRockType(RockType type)
	{
		rockType = type;
	}

	public virtual void FrameLateUpdate()
	{
		if (state == RockState.FLYING || state == RockState.ROLLING)
			UpdateColSector(trans.position);
	}

	/// <summary>
	/// Solves a ballistic arc that reaches the gunner after rockHeapTime under rockHeapGravity: vy
	/// = (dy - ½gt²) / t and vx = dx / t. For example, dy = 2, g = -20 and t = 1 give vy = 12, and
	/// 12 - 10 = 2.
	/// </summary>
	public virtual void StartPicked(Gunner _target)
	{
		state = RockState.PICKED;
		trans.parent = null;
		trans.position = Fortress.instance.rockHeapPos;
		pickTarget = _target;
		Vector2 from = trans.position;
		Vector2 to = _target.trans.position;
		float time = Fortress.instance.rockHeapTime;
		velocity.y = (to.y - from.y - 0.5f * Fortress.instance.rockHeapGravity * time * time) / time;
		velocity.x = (to.x - from.x) / time;
		pickTime = 0;
		rigidbody.isKinematic = true;
		SetProjectileLayer(false);
	}

	/// <summary>
	/// The step-wise integration lands only near the exact arc. StartCarried then snaps the rock to
	/// the gunner's local origin.
	/// </summary>
	public virtual void UpdatePicked()
	{
		float dt = Time.deltaTime;
		pickTime += dt;
		if (pickTime >= Fortress.instance.rockHeapTime)
			StartCarried();
		else
		{
			velocity.y += Fortress.instance.rockHeapGravity * dt;
			trans.position = trans.position + velocity * dt;
		}
	}

	/// <summary>
	/// The gunner is notified before pickTarget is cleared, so OnRockCarried sees this rock while
	/// it is still carried by that gunner.
	/// </summary>
	public virtual void StartCarried()
	{
		state = RockState.CARRIED;
		trans.parent = pickTarget.objTrans;
		trans.localPosition = Vector3.zero;
		pickTarget.OnRockCarried(this);
		pickTarget = null;
		rigidbody.isKinematic = true;
	}

	/// <summary>
	/// Pops the rock upward at 10–15 with a sideways speed between -5 and 5, and gives it 1.5 s
	/// before its lifespan runs out.
	/// </summary>
	public virtual void StartDropped()
	{
		state = RockState.DROPPED;
		velocity = new Vector3(Random.Range(-5f, 5f), Random.Range(10f, 15f), 0);
		_lifeSpanLeft = 1.5f;
		trans.parent = null;
		SetProjectileLayer(true);
	}

	public virtual void UpdateDropped()
	{
		float dt = Time.smoothDeltaTime;
		velocity.y += simpleGravity * dt;
		trans.position = trans.position + velocity * dt;
	}

	/// <summary>
	/// The target is half a unit along the slingshot's up axis plus half a unit up in world space.
	/// Flight time is fSwingTime minus the offset, so timeOffset must stay below fSwingTime for the
	/// time to be positive.
	/// </summary>
	public virtual void ReloadSlingshot(float timeOffset)
	{
		state = RockState.RELOADING;
		trans.parent = null;
		trans.localScale = Vector3.one;
		reloadTime = timeOffset;
		Vector2 target = SlingShot.instance.vSlingshotCenter.position;
		target += (Vector2)(SlingShot.instance.vSlingshotCenter.up * 0.5f);
		target.y += 0.5f;
		Vector2 from = trans.position;
		float time = SlingShot.instance.fSwingTime - reloadTime;
		velocity.y = (target.y - from.y - 0.5f * Fortress.instance.slingshotReloadGravity * time * time) / time;
		velocity.x = (target.x - from.x) / time;
		SetProjectileLayer(true);
	}

	public virtual void UpdateReloading()
	{
		float dt = Time.deltaTime;
		reloadTime += dt;
		if (reloadTime >= SlingShot.instance.fSwingTime)
			StartLoaded();
		else
		{
			velocity.y += Fortress.instance.slingshotReloadGravity * dt;
			trans.position = trans.position + velocity * dt;
		}
	}

	/// <summary>
	/// The slingshot is told about the rock as soon as it is loaded. The hand velocity is zeroed so
	/// nothing carries over to the next hand-driven arc.
	/// </summary>
	public virtual void StartLoaded()
	{
		state = RockState.LOADED;
		SlingShot.instance.OnNewRock(this);
		velocity = Vector3.zero;
	}

	/// <summary>
	/// Only the six listed types can be hit by arrows once fired. The rock always becomes the
	/// player's, joins the projectile layer and hides its HUD message.
	/// </summary>
	public virtual void StartReleased()
	{
		state = RockState.RELEASED;
		Vector3 pos = trans.position;
		if (pos.z != 0)
			pos = InputMgr.instance.GetProjectedPos(trans.position, 0);
		prevPos = pos;
		InitializeCol(trans);

		switch (rockType)
		{
			case RockType.EXPLOSIVE_ROCK:
			case RockType.RUBBLE_ROCK:
			case RockType.STANDARD_ROCK:
			case RockType.EGG:
			case RockType.CAKE:
			case RockType.TOMATOE:
				arrowProof = false;
				break;
			default:
				arrowProof = true;
				break;
		}

		rockOwner = RockOwner.PLAYER;
		gameObject.layer = GlobalObj.instance.projectilesLayer;
		PlayRockReleaseSound();
		ShowHud(false);
	}

	/// <summary>
	/// The rock flies in a straight line at a fixed 8 units per second, so a target 16 units away
	/// takes 2 s. A target with no xy offset kills the rock at once.
	/// </summary>
	public virtual void StartAirborneAttack(Vector3 initPos, Vector3 targetPos, float timeToCollide)
	{
		rigidbody.detectCollisions = false;
		rigidbody.isKinematic = true;
		initPos = InputMgr.instance.GetProjectedPos(initPos, 0);
		trans.position = initPos;
		attackInitPos = initPos;
		targetAttackDir = targetPos - initPos;
		if (targetAttackDir.x != 0 || targetAttackDir.y != 0)
		{
			state = RockState.AIRBORNE_ATTACK;
			targetAttackDist = targetAttackDir.magnitude;
			targetAttackDir /= targetAttackDist;
			currentAttackDist = 0;
			currentAttackSpeed = 8f;
			attackRotSpeed = Random.Range(100f, 300f);
			InitializeCol(trans);
			arrowProof = false;
			rockOwner = RockOwner.ENEMY;
		}
		else
			RequestKill();
	}

	/// <summary>
	/// A hit counts only while the fortress doors stand. Otherwise the rock keeps going past the
	/// target along the same line until it reaches the floor and counts as a miss.
	/// </summary>
	public virtual void UpdateAirborneAttack()
	{
		float dt = Time.deltaTime;
		currentAttackDist += currentAttackSpeed * dt;
		if (currentAttackDist >= targetAttackDist && !Fortress.instance.DoorsDestroyed())
			OnAirborneAttackHit();
		trans.position = attackInitPos + targetAttackDir * currentAttackDist;
		trans.Rotate(new Vector3(0, 0, attackRotSpeed * dt));
		float floorHeight = SceneDefs.instance.GetFloorHeight(trans.position.x);
		if (floorHeight >= trans.position.y)
			OnAirborneAttackMiss();
	}

	public virtual void OnAirborneAttackHit()
	{
		if (rockType == RockType.ENEMY_BOMB)
		{
			Fortress.instance.OnMeleeHit(ConstData.instance.airborneBombAttackDamage, DoorOpenType.DESTROY_BOMB);
			Detonate();
		}
		else
		{
			Fortress.instance.OnMeleeHit(ConstData.instance.airborneAttackDamage, DoorOpenType.DESTROY_ROCK);
			Explode();
		}
	}

	public virtual void OnAirborneAttackMiss()
	{
		Explode();
	}

	/// <summary>
	/// The default direction pushes the rock left at 1–5 and up at 3–10.
	/// </summary>
	public virtual void StartAirborneDrop(Vector3 initPos)
	{
		StartAirborneDrop(initPos, new Vector3(Random.Range(-1f, -5f), Random.Range(3f, 10f), 0));
	}

	/// <summary>
	/// Goes through Launch, so the rock ends up FLYING with a full ttl and wind, unlike the other
	/// enemy attacks.
	/// </summary>
	public virtual void StartAirborneDrop(Vector3 initPos, Vector3 dropDir)
	{
		trans.position = InputMgr.instance.GetProjectedPos(initPos, 0);
		InitializeCol(trans);
		arrowProof = false;
		rockOwner = RockOwner.ENEMY;
		gameObject.layer = GlobalObj.instance.projectilesLayer;
		Launch(dropDir);
	}

	/// <summary>
	/// The rock is parented to the fetcher at its origin with reset rotation and scale, and moved
	/// to the debris layer.
	/// </summary>
	public virtual void StartFetched(Transform fetchTrans)
	{
		state = RockState.FETCHED;
		if (rigidbody)
			rigidbody.isKinematic = true;
		arrowProof = false;
		rockOwner = RockOwner.ENEMY;
		trans.parent = fetchTrans;
		trans.localPosition = Vector3.zero;
		trans.localRotation = Quaternion.identity;
		trans.localScale = Vector3.one;
		gameObject.layer = GlobalObj.instance.debrisLayer;
	}

	/// <summary>
	/// The random value is used as a speed by the overload below.
	/// </summary>
	public virtual void StartCatapultAttack(Vector3 initPos, Vector3 attackPos)
	{
		StartCatapultAttack(initPos, attackPos, Random.Range(ConstData.instance.catapultRockMinSpeed, ConstData.instance.catapultRockMaxSpeed));
	}

	/// <summary>
	/// The third argument divides the distance, so it acts as a speed and the flight time is dist /
	/// value. The +4.9t² term solves for gravity -9.8. For example, dist 20 and value 10 give t =
	/// 2, and with no height change vy = 9.8. Launch sets FLYING, then the state is overwritten to
	/// CATAPULT_ATTACK.
	/// </summary>
	public virtual void StartCatapultAttack(Vector3 initPos, Vector3 attackPos, float flyTime)
	{
		catapultAttackTarget = attackPos;
		attackPos.y += Random.Range(0f, 1.25f);
		trans.parent = null;
		InitializeCol(trans);
		Vector2 launchVel = new Vector2();
		Vector2 from = initPos;
		float dist = (from - (Vector2)catapultAttackTarget).magnitude;
		float time = dist / flyTime;
		launchVel.y = (catapultAttackTarget.y - from.y + 4.9f * time * time) / time;
		launchVel.x = (catapultAttackTarget.x - from.x) / time;
		Launch(launchVel);
		state = RockState.CATAPULT_ATTACK;
		rockOwner = RockOwner.ENEMY;
	}

	/// <summary>
	/// Same solve, but the flight time is given directly.
	/// </summary>
	public virtual void StartCatapultAttackEx(Vector3 initPos, Vector3 attackPos, float time)
	{
		catapultAttackTarget = attackPos;
		attackPos.y += Random.Range(0f, 1.25f);
		trans.parent = null;
		InitializeCol(trans);
		Vector2 launchVel = new Vector2();
		Vector2 from = initPos;
		launchVel.y = (catapultAttackTarget.y - from.y + 4.9f * time * time) / time;
		launchVel.x = (catapultAttackTarget.x - from.x) / time;
		Launch(launchVel);
		state = RockState.CATAPULT_ATTACK;
		rockOwner = RockOwner.ENEMY;
	}

	/// <summary>
	/// The hit triggers when x reaches the target x, whatever the height, so it expects the shot to
	/// travel toward larger x. Bombs deal bomb damage and detonate. Axes deal range damage. Other
	/// types deal airborne damage.
	/// </summary>
	public virtual void UpdateCatapultAttack()
	{
		if (trans.position.x >= catapultAttackTarget.x)
		{
			switch (rockType)
			{
				case RockType.ENEMY_BOMB:
				case RockType.EXPLOSIVE_ROCK:
					Fortress.instance.OnMeleeHit(ConstData.instance.bombAttackDamage, DoorOpenType.DESTROY_BOMB);
					Detonate();
					break;
				case RockType.ENEMY_AXE:
					Fortress.instance.OnMeleeHit(ConstData.instance.rangeAttackDamage, DoorOpenType.DESTROY_NORMAL);
					Explode();
					break;
				case RockType.AIRBORNE_ROCK:
					Fortress.instance.OnMeleeHit(ConstData.instance.airborneAttackDamage, DoorOpenType.DESTROY_ROCK);
					Explode();
					break;
				default:
					Fortress.instance.OnMeleeHit(ConstData.instance.airborneAttackDamage, DoorOpenType.DESTROY_NORMAL);
					Explode();
					break;
			}
		}
	}

	public virtual bool RockCanExplode()
	{
		return !(state == RockState.RELOADING || state == RockState.LOADED || state == RockState.RELEASED);
	}

	public virtual bool Explode()
	{
		Explode(true);
		return false;
	}

	/// <summary>
	/// The sound plays before the state check in Explode(FX_Type). regularFx selects the explode
	/// table and false selects the disappear table. For example, EGG gives EGG_HIT in both cases.
	/// </summary>
	public virtual bool Explode(bool regularFx)
	{
		if (!RockCanExplode())
			return false;
		SoundType sound = ExplodeSound2AudioID[(int)Rock2Sound[(int)rockType]];
		if (sound != SoundType.SOUND_COUNT)
			AudioMgr.instance.PlayClip(sound, trans.position.x);
		return Explode(regularFx ? explodeRockFxType[(int)rockType] : dissapearRockFxType[(int)rockType]);
	}

	/// <summary>
	/// Vikings are unlinked and collisions disabled before the state becomes EXPLODED. The effect
	/// spawns half a unit higher for disappear effects and at the rock's position otherwise.
	/// </summary>
	public virtual bool Explode(FX_Type fxType)
	{
		if (!RockCanExplode())
			return false;
		UnlinkVikings();
		if (rigidbody)
			rigidbody.detectCollisions = false;
		state = RockState.EXPLODED;
		if (fxType == FX_Type.DISSAPEAR_01)
			GlobalObj.SpawnDissapearFX(new Vector3(trans.position.x, trans.position.y + 0.5f, trans.position.z), trans.up, rockFxScale[(int)rockType], rockFxTint[(int)rockType]);
		else
		{
			SwarmItem fx = GlobalObj.instance.mgr[(int)GlobalMgrType.FX_MGR].ActivateItem((int)fxType);
			if (fx)
				fx.transform.position = trans.position;
		}
		RequestKill();
		return true;
	}

	/// <summary>
	/// Unlike ForceDetonate, it refuses rocks in RELOADING, LOADED or RELEASED.
	/// </summary>
	public virtual bool Detonate()
	{
		if (!RockCanExplode())
			return false;
		ForceDetonate();
		return false;
	}

	/// <summary>
	/// Skips the state gate. For a LOADED rock, Explode(FX_Type) still refuses, so no effect
	/// appears and the rock is not killed, but the blast sound and ExplosionEvent still happen.
	/// Player rocks pass 0.65 instead of 1 and mark the blast as the player's.
	/// </summary>
	public virtual bool ForceDetonate()
	{
		if (!detonated)
		{
			detonated = true;
			Explode(FX_Type.EXPLOSION);
			AudioMgr.instance.PlayClip(SoundType.BARREL_EXPLOSION, trans.position.x);
			bool playerRock = rockOwner != RockOwner.ENEMY;
			SceneDefs.instance.ExplosionEvent(trans.position, explosionRadius, false, playerRock ? 0.65f : 1f, playerRock);
		}
		return true;
	}

	public virtual bool MovingRock()
	{
		return state == RockState.FLYING || state == RockState.ROLLING;
	}

	/// <summary>
	/// Three kinds of statistic are counted first. Bomb-like rocks detonate. Deflectable rocks
	/// bounce along the arrow's direction when they are moving and an arrow exists, and otherwise
	/// explode. Everything else splits into sub rocks if it can, or explodes. A null arrow comes
	/// from explosions and bolts.
	/// </summary>
	public virtual void OnRockIntercepted(Arrow arrow)
	{
		if (rockType == RockType.ENEMY_AXE)
		{
			SaveData.instance.CurrentProfile().AddStat(58, 1);
			AudioMgr.instance.PlayClip(SoundType.AXE_DEFLECT);
		}
		else if (rockType == RockType.AIRBORNE_ROCK)
			SaveData.instance.CurrentProfile().AddStat(59, 1);

		if (rockOwner == RockOwner.ENEMY)
			SaveData.instance.CurrentProfile().AddStat(62, 1);

		if (rockType == RockType.EXPLOSIVE_ROCK || rockType == RockType.ENEMY_BOMB || rockType == RockType.BURNING_ROCK)
		{
			Detonate();
			if (arrow)
				arrow.RequestKill();
		}
		else if (deflectable)
		{
			if (rigidbody.isKinematic || !arrow)
			{
				Explode();
				if (arrow)
					arrow.RequestKill();
			}
			else
			{
				float speed = rigidbody.velocity.magnitude;
				rigidbody.velocity = (Vector3)(arrow.velocity.normalized * speed);
				rockOwner = RockOwner.PLAYER;
				state = RockState.FLYING;
				gameObject.layer = GlobalObj.instance.projectilesLayer;
				arrow.StartRicochet(transform.position, arrow.transform.position);
			}
		}
		else
		{
			if (SpawnSubRocks())
				SaveData.instance.CurrentProfile().AddStat(60, 1);
			else
				Explode();
			if (arrow)
				arrow.RequestKill();
		}
	}

	/// <summary>
	/// Uses 2D distance, with z dropped by the Vector2 conversion, against the squared radius.
	/// </summary>
	public virtual void ProcessExplosion(ExplosionData data)
	{
		Vector2 offset = trans.position - data.pos;
		if (offset.sqrMagnitude < data.sqrRadius)
			OnRockIntercepted(null);
	}

	/// <summary>
	/// Only the horizontal distance matters. The position is recorded only while data.target has
	/// room, but the rock is intercepted either way.
	/// </summary>
	public virtual void ProcessBolt(BoltData data)
	{
		float dist = Mathf.Abs(trans.position.x - data.pos.x);
		if (dist < data.radius)
		{
			if (data.targetCount < data.target.Length)
			{
				data.target[data.targetCount] = trans.position;
				data.targetCount++;
			}
			OnRockIntercepted(null);
		}
	}

	public virtual bool IgnoreArrow(Arrow arrow)
	{
		return rockOwner == RockOwner.PLAYER;
	}

	/// <summary>
	/// Player rocks let the arrow pass, with the arrow set back to FLYING and false returned.
	/// </summary>
	public override bool OnArrowHit(Arrow arrow, SphereRayHit sphereHit)
	{
		if (arrow != null && IgnoreArrow(arrow))
		{
			arrow.state = Arrow.ArrowState.FLYING;
			return false;
		}
		return ForceOnArrowHit(arrow, sphereHit);
	}

	/// <summary>
	/// When the base hit test succeeds, the rock is intercepted and the arrow removed. Otherwise a
	/// moving rock is pushed along the arrow's direction.
	/// </summary>
	public virtual bool ForceOnArrowHit(Arrow arrow, SphereRayHit sphereHit)
	{
		AudioMgr.instance.PlayClip(SoundType.ARROW_VS_ROCK);
		if (base.OnArrowHit(arrow, sphereHit))
		{
			OnRockIntercepted(arrow);
			arrow.RequestKill();
			return true;
		}
		if (!rigidbody.isKinematic)
			rigidbody.AddForce((Vector3)(arrow.velocity.normalized * ConstData.instance.arrowVsRockImpactForce));
		return false;
	}

	/// <summary>
	/// Adds 3 s to a running countdown, capped at projectileTTL. For example, 6.5 becomes 8 and 2
	/// becomes 5. A ttl of zero or below is left unchanged.
	/// </summary>
	public virtual void OnCrush()
	{
		if (ttl > 0)
			ttl = Mathf.Min(projectileTTL, ttl + 3f);
	}

	/// <summary>
	/// When the list is full, expired entries are purged first. If it is still full, the object is
	/// not recorded, so ValidCrushObj will accept it again.
	/// </summary>
	public virtual void AddDamagedObj(GameObject obj)
	{
		if (damagedObjCount >= maxDamageList)
			UpdateDamageList();
		if (damagedObjCount < maxDamageList)
		{
			damagedObj[damagedObjCount] = obj;
			damagedObjTime[damagedObjCount] = Time.time;
			damagedObjCount++;
		}
	}

	/// <summary>
	/// Walks backward so an entry swapped in from the end has already been checked.
	/// </summary>
	public virtual void UpdateDamageList()
	{
		for (int i = damagedObjCount - 1; i >= 0; i--)
		{
			if (Time.time - damagedObjTime[i] >= damageTime)
			{
				if (i < damagedObjCount - 1)
				{
					damagedObj[i] = damagedObj[damagedObjCount - 1];
					damagedObjTime[i] = damagedObjTime[damagedObjCount - 1];
				}
				damagedObjCount--;
			}
		}
	}

	/// <summary>
	/// Objects not in the list are always valid. A listed object becomes valid again once
	/// damageTime has passed since it was recorded.
	/// </summary>
	public virtual bool ValidCrushObj(GameObject obj)
	{
		for (int i = damagedObjCount - 1; i >= 0; i--)
		{
			if (damagedObj[i] == obj)
				return Time.time - damagedObjTime[i] >= damageTime;
		}
		return true;
	}

	public override bool IsOnGround()
	{
		return false;
	}

	public virtual Vector3 GetAttackPos()
	{
		return trans.position;
	}

	/// <summary>
	/// The airborne attack is capped at its target distance. Physics-driven rocks use
	/// Physics.gravity, and DROPPED rocks use simpleGravity. For example, vy = 10 and g = -9.8 over
	/// 1 s rise 5.1. Any other kinematic state returns the current position.
	/// </summary>
	public virtual Vector3 PredictPos(float timeToTarget)
	{
		if (state == RockState.AIRBORNE_ATTACK)
		{
			float dist = currentAttackDist + currentAttackSpeed * timeToTarget;
			if (dist > targetAttackDist)
				dist = targetAttackDist;
			return attackInitPos + targetAttackDir * dist;
		}
		if (!rigidbody.isKinematic)
		{
			return new Vector3(
				trans.position.x + rigidbody.velocity.x * timeToTarget,
				trans.position.y + rigidbody.velocity.y * timeToTarget + 0.5f * Physics.gravity.y * timeToTarget * timeToTarget,
				trans.position.z);
		}
		if (state == RockState.DROPPED)
		{
			return new Vector3(
				trans.position.x + velocity.x * timeToTarget,
				trans.position.y + velocity.y * timeToTarget + 0.5f * simpleGravity * timeToTarget * timeToTarget,
				trans.position.z);
		}
		return trans.position;
	}

	/// <summary>
	/// Allows a one-unit margin beyond the scene bounds on x only.
	/// </summary>
	public virtual bool CheckOutside()
	{
		return trans.position.x < SceneDefs.instance.vMinScene.x - 1f || trans.position.x > SceneDefs.instance.vMaxScene.x + 1f;
	}

	/// <summary>
	/// Applies a constant horizontal force of 0.096 × windForce each physics step.
	/// </summary>
	public virtual void UpdateWindForce()
	{
		if (SceneDefs.instance.windForce != 0 && !rigidbody.isKinematic)
			rigidbody.AddForce(new Vector3(SceneDefs.instance.windForce * 0.096f, 0, 0));
	}

	public virtual void PlayRockReloadSound()
	{
		switch (rockType)
		{
			case RockType.PIG_ROCK:
				AudioMgr.instance.PlayClip(SoundType.SLINGSHOT_PIG_RELOAD);
				break;
			case RockType.HIVE_ROCK:
				AudioMgr.instance.PlayClip(SoundType.SLINGSHOT_HIVE_RELOAD);
				break;
		}
	}

	public virtual void PlayRockReleaseSound()
	{
		switch (rockType)
		{
			case RockType.PIG_ROCK:
				AudioMgr.instance.PlayClip(SoundType.SLINGSHOT_PIG_RELEASE);
				break;
			case RockType.HIVE_ROCK:
				AudioMgr.instance.PlayClip(SoundType.SLINGSHOT_HIVE_RELEASE);
				break;
			case RockType.CRUSHER_ROCK:
				AudioMgr.instance.PlayClip(SoundType.SLINGSHOT_CRUSHER);
				break;
			case RockType.BURNING_ROCK:
				AudioMgr.instance.PlayClip(SoundType.SLINGSHOT_BURNING);
				break;
			case RockType.ROLLING_ROCK:
				AudioMgr.instance.PlayClip(SoundType.SLINGSHOT_ROLLING);
				break;
		}
	}

	/// <summary>
	/// Harmless only when both multipliers are exactly zero.
	/// </summary>
	public virtual bool Harmless()
	{
		return vehicleDamageMultiplier == 0 && charDamageMultiplier == 0;
	}

	/// <summary>
	/// A linked viking raises the multiplier to at least 1. For example, 0 becomes 1 and 1.5 stays
	/// 1.5.
	/// </summary>
	public virtual float VehicleDamageMultiplier()
	{
		float multiplier = vehicleDamageMultiplier;
		if (linkedViking)
			multiplier = Mathf.Max(multiplier, 1f);
		return multiplier;
	}

	public virtual float CharDamageMultiplier()
	{
		float multiplier = charDamageMultiplier;
		if (linkedViking)
			multiplier = Mathf.Max(multiplier, 1f);
		return multiplier;
	}

	/// <summary>
	/// Pig rocks undo the slingshot-power improvement and then take 20%. For example, speed 30 with
	/// improvement 1.5 gives 20, then 4.
	/// </summary>
	public static float ProcessLaunchSpeed(float speed, RockType rockType)
	{
		if (rockType == RockType.PIG_ROCK)
		{
			speed /= Profile.GetData(Profile.Improvement.slingshotPower);
			return speed * 0.2f;
		}
		return speed;
	}

	public virtual void ShowHud(bool show)
	{
		int index = (int)rockType;
		if (index >= 0 && index < rock2HUD.Length)
		{
			HUD_Message msg = rock2HUD[index];
			if (msg != HUD_Message.HUD_MSG_COUNT)
			{
				if (show)
					GlobalObj.instance.MsgScaleIn(msg);
				else
					GlobalObj.instance.MsgScaleOut(msg);
			}
		}
	}

	/// <summary>
	/// The rock becomes a stationary kinematic obstacle with collisions on, and is registered in
	/// its collision sector at once.
	/// </summary>
	public virtual void StartIdle()
	{
		state = RockState.IDLE;
		rigidbody.detectCollisions = true;
		rigidbody.isKinematic = true;
		InitializeCol(trans);
		UpdateColSector(trans.position);
	}

	/// <summary>
	/// The rock arcs to the given catapult anchor over the fixed reloadVehicleTime, and timeOffset
	/// counts toward that time. It takes the character material rather than the projectile one.
	/// </summary>
	public virtual void ReloadVehicle(float timeOffset, Vehicle vehicle, int catapultIndex)
	{
		targetVehicle = vehicle;
		targetCatapultIndex = catapultIndex;
		state = RockState.RELOADING_VEHICLE;
		trans.parent = null;
		trans.localScale = Vector3.one;
		reloadTime = timeOffset;
		Vector2 target = vehicle.GetCatapultAnchor(catapultIndex).position;
		Vector2 from = trans.position;
		float time = reloadVehicleTime;
		velocity.y = (target.y - from.y - 0.5f * Fortress.instance.slingshotReloadGravity * time * time) / time;
		velocity.x = (target.x - from.x) / time;
		SetProjectileLayer(false);
	}

	/// <summary>
	/// A missing vehicle makes the rock explode. Once the time is up, OnRockReload is called on
	/// every frame that the state stays RELOADING_VEHICLE.
	/// </summary>
	public virtual void UpdateReloadingVehicle()
	{
		if (targetVehicle == null)
			Explode();
		else
		{
			float dt = Time.deltaTime;
			reloadTime += dt;
			if (reloadTime >= reloadVehicleTime)
				targetVehicle.OnRockReload(this, targetCatapultIndex);
			else
			{
				velocity.y += Fortress.instance.slingshotReloadGravity * dt;
				trans.position = trans.position + velocity * dt;
			}
		}
	}
}
