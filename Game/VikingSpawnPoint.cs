/*
 * Spawns and tracks the enemies of a scene. Awake keeps one live VikingSpawnPoint, which pools
 * viking, ram and airborne prefabs through its SwarmItemManager base and instantiates vehicles
 * from vehiclePrefab. In each LateUpdate, timers in prefabData and vehiclePrefabData fire
 * SpawnPrefab or SpawnVehicle, and those dispatch by index to the warrior, ram, airborne, catapult
 * and pushed-vehicle paths. Scene scripts steer the timers through the Setup, Wait and Disable
 * methods. Every spawn path names the viking, takes a layer slot from GetSlot, picks a start
 * position from the per-type position lists and reports threat and points to SceneDefs. Vehicles
 * are entered into a fixed per-type table through AddVehicle and RemoveVehicle, and the
 * nearest-vehicle queries scan that table.
 */
using Boo.Lang.Runtime;
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class VikingSpawnPoint : SwarmItemManager
{
	[Serializable]
	public enum VikingType
	{
		/// <summary>
		/// Values double as pool prefab indexes: SpawnPrefab, prefabData, potentialThreat and
		/// spawnCount are all indexed by a VikingType value, so reordering members shifts every one
		/// of them.
		/// </summary>
		REGULAR_WARRIOR,
		RAM_01,
		RAM_02,
		RAM_03,
		RAM_04,
		STRONG_AIRBORNE_WARRIOR,
		LARGE_VIKING,
		AIRBORNE_BOX,
		FAST_WARRIOR,
		STRONG_WARRIOR,
		RANGE_WARRIOR,
		BOMB_STRONG_WARRIOR,
		BOMB_REGULAR_WARRIOR,
		REGULAR_AIRBORNE_WARRIOR,
		WEAK_WARRIOR,
		/// <summary>
		/// Count of real types, not a type. It sizes the per-type arrays, and GetInitPos() passes
		/// it so that the lookup falls through to defTypeData.
		/// </summary>
		VIKING_COUNT,
		// Other names the scenes use for the prefab slots above. AutumnScene.cs Assault01-07 name
		// the slots its generator copies (AutumnScene.Assaults39to40AndGenerators/.Generators05to11) give by number; the endless assault
		// spawns its airborne attacks and its two bomb warriors under these names.
		BAZOOKA = REGULAR_WARRIOR,
		LEADER_WARRIOR = RAM_01,
		VEHICLE_1 = RAM_04,
		SMALL_VIKING = FAST_WARRIOR,
		ARMORED_WARRIOR = STRONG_WARRIOR,
		WARRIOR_3 = REGULAR_AIRBORNE_WARRIOR,
		BOMB_FAST_WARRIOR = REGULAR_AIRBORNE_WARRIOR,
		GIANT_WARRIOR = STRONG_AIRBORNE_WARRIOR,
		BOMB_WEAK_WARRIOR = BOMB_STRONG_WARRIOR,
		WARRIOR_LVL_1 = REGULAR_WARRIOR
	}

	// The prefab slots the challenges spawn by these names: the strong dragon rider, the catapult's
	// crewman (SpawnVehicle spawns the catapult through prefab 6) and the strong ground warrior.
	public const int AIRBORNE_DRAGON = (int)VikingType.STRONG_AIRBORNE_WARRIOR;
	public const int GROUND_CATAPULT = (int)VikingType.LARGE_VIKING;
	public const int GROUND_DRAGON = (int)VikingType.STRONG_WARRIOR;

	/// <summary>
	/// Spawn timer and budget for one pool prefab or one vehicle slot. Its index in prefabData or
	/// vehiclePrefabData is the VikingType or VehicleType it spawns.
	/// </summary>
	[Serializable]
	public class PrefabData
	{
		public string name;

		public bool spawnDisabled;

		/// <summary>
		/// fNextSpawn is the interval drawn for the current wait, and fLastTime is the time
		/// accumulated toward it. Both start at zero, so an enabled entry spawns on its first
		/// updated frame unless a setup method has drawn an interval.
		/// </summary>
		[HideInInspector]
		public float fNextSpawn;

		[HideInInspector]
		public float fLastTime;

		public float fSpawnMinTime;

		public float fSpawnMaxTime;

		/// <summary>
		/// -1 means unlimited, because only positive counts are decremented. 0 means exhausted and
		/// skipped, and a positive value is the number of spawns left.
		/// </summary>
		public int maxSpawnCount;

		/// <summary>
		/// For ram slots, Param2RamVikingType reads this as the crew's VikingType; -1 falls back to
		/// REGULAR_WARRIOR.
		/// </summary>
		public int param;

		public PrefabData()
		{
			maxSpawnCount = -1;
			fSpawnMaxTime = 1f;
			param = -1;
		}
	}

	[Serializable]
	public enum VehicleType
	{
		/// <summary>
		/// Values index vehiclePrefab, vehiclePrefabData, vehiclePushType, vehiclePoints and the
		/// rows of the vehicle table.
		/// </summary>
		CATAPULT,
		TOWER_LARGE_STRONG,
		WAR_MACHINE,
		SHIELD,
		SHIELD_HARD,
		TRANSPORT_01,
		TRANSPORT_02,
		RAM_MACHINE,
		TOWER_MID_WEAK,
		TRANSPORT_03_BARREL,
		TRANSPORT_04_BARREL,
		BARRICADE,
		SHIELD_2X,
		SHIELD_3X,
		TRANSPORT_05,
		RAM_MACHINE_02,
		WAR_MACHINE_02,
		RAM_MACHINE_03,
		RHINO,
		TRANSPORT_08_SPIKY,
		TRANSPORT_07_TURTLE,
		TRANSPORT_06_SHIP,
		VEHICLE_COUNT,
		// Names the endless assault uses for its vehicle slots. No file fixes their slots (the
		// vehicle arrays are sized 22, so they can only be slots above): the two of the shield
		// attack are the shields, those that get a crew drawn are the crewed machines, and the
		// rest the remaining vehicles. ValidVehiclePrefab skips any slot the scene leaves empty.
		RAM_3 = SHIELD,
		RAM_4 = SHIELD_HARD,
		RAM_1 = RAM_MACHINE,
		RAM_2 = RAM_MACHINE_02,
		RAM_5 = RAM_MACHINE_03,
		TIME_TRAVELER = WAR_MACHINE,
		GREAT_SHIP = WAR_MACHINE_02,
		TOWER_MID_MEGA = TOWER_LARGE_STRONG,
		VIKING_WAR_ROOM_1 = TRANSPORT_01,
		VIKING_WAR_ROOM_2 = TRANSPORT_02,
		VIKING_TANK_1 = TRANSPORT_03_BARREL,
		VIKING_TANK_2 = TRANSPORT_04_BARREL,
		VIKING_SLED_SKELETON_CREW = TRANSPORT_05,
		SHIP_1 = TRANSPORT_06_SHIP,
		BARNACLE = TRANSPORT_07_TURTLE,
		SHIP_2 = TRANSPORT_08_SPIKY,
		SHIP_3 = SHIELD_2X,
		SHIP_4 = SHIELD_3X
	}

	/// <summary>
	/// One scene spawn position as returned by SceneDefs.GetSpawnPos. GetSpawnPos copies its two
	/// flags into lastAlphaRange and lastUnderground.
	/// </summary>
	[Serializable]
	public class SpawnPosData
	{
		public Vector3 spawnPos;

		public bool alphaRange;

		public bool underground;

		public SpawnPosData()
		{
		}
	}

	/// <summary>
	/// One entry of a weighted position list. initPosIndex selects a scene spawn position, and
	/// out-of-range values give defSpawnPos. count is how many consecutive spawns reuse the entry,
	/// and weight is the threshold RollInitPos compares its roll against.
	/// </summary>
	[Serializable]
	public class InitPosData
	{
		public float weight;

		public int initPosIndex;

		public int minCount;

		public int maxCount;

		public int count;

		public InitPosData(int _initPosIndex, int _minCount, int _maxCount, float _weight)
		{
			// These defaults are replaced by the parameters right after. Only the ComputeCount
			// call depends on the final values.
			weight = 1f;
			initPosIndex = -1;
			minCount = 1;
			maxCount = 1;
			weight = _weight;
			initPosIndex = _initPosIndex;
			minCount = _minCount;
			maxCount = _maxCount;
			ComputeCount();
		}

		/// <summary>
		/// Integer Random.Range excludes its upper bound, so count lies in [minCount, maxCount -
		/// 1], or equals minCount when the two are equal. For (1, 4) it is 1, 2 or 3. A negative
		/// bound gives exactly 1.
		/// </summary>
		public virtual void ComputeCount()
		{
			if (minCount >= 0 && maxCount >= 0)
			{
				count = UnityEngine.Random.Range(minCount, maxCount);
			}
			else
			{
				count = 1;
			}
		}
	}

	/// <summary>
	/// Position-selection state for one viking type or for the shared default. Its settings choose
	/// how GetInitPos places a spawn, and currentInitPosIndex and currentInitPosCount form the
	/// cursor into initPosData that each GetInitPos call advances.
	/// </summary>
	[Serializable]
	public class TypeInitPosData
	{
		public InitPosData[] initPosData;

		/// <summary>
		/// When true, GetInitPos returns defSpawnPos and leaves the cursor untouched. SpawnRam sets
		/// it temporarily while spawning a crew.
		/// </summary>
		public bool forceDefInitPos;

		/// <summary>
		/// A valid scene spawn-position index here overrides the list. -1, or an index at or past
		/// the scene's count, lets the list decide.
		/// </summary>
		public int selectedInitPos;

		public int currentInitPosIndex;

		public int currentInitPosCount;

		public bool spawnAtLeftBorder;

		/// <summary>
		/// Cap on the x of left-border spawns; float.MaxValue leaves the player's leftmost x
		/// uncapped.
		/// </summary>
		public float maxLeftBorderX;

		public ListChangeMode initPosMode;

		public TypeInitPosData()
		{
			selectedInitPos = -1;
			maxLeftBorderX = float.MaxValue;
			initPosMode = ListChangeMode.NO_CHANGE;
			forceDefInitPos = false;
		}

		public TypeInitPosData(InitPosData[] _initPosData, bool _forceDefInitPos, int _selectedInitPos = -1, ListChangeMode _initPosMode = ListChangeMode.NO_CHANGE)
		{
			selectedInitPos = -1;
			maxLeftBorderX = float.MaxValue;
			initPosMode = ListChangeMode.NO_CHANGE;
			initPosData = _initPosData;
			forceDefInitPos = _forceDefInitPos;
			selectedInitPos = _selectedInitPos;
			initPosMode = _initPosMode;
			spawnAtLeftBorder = false;
		}
	}

	/// <summary>
	/// Argument bundle for SetupSpawn; the constructor's defaults are replaced by its parameters.
	/// </summary>
	[Serializable]
	public class SetupSpawnData
	{
		public VikingType vikingType;

		public bool spawnDisabled;

		public float fSpawnMinTime;

		public float fSpawnMaxTime;

		public int maxSpawnCount;

		public SetupSpawnData(VikingType _vikingType, bool _spawnDisabled, float _fSpawnMinTime, float _fSpawnMaxTime, int _maxSpawnCount)
		{
			spawnDisabled = true;
			fSpawnMaxTime = 1f;
			maxSpawnCount = -1;
			vikingType = _vikingType;
			spawnDisabled = _spawnDisabled;
			fSpawnMinTime = _fSpawnMinTime;
			fSpawnMaxTime = _fSpawnMaxTime;
			maxSpawnCount = _maxSpawnCount;
		}
	}

	/// <summary>
	/// Argument bundle for SetupVehicleSpawn; the constructor's defaults are replaced by its
	/// parameters.
	/// </summary>
	[Serializable]
	public class SetupVehicleSpawnData
	{
		public VehicleType vehicleType;

		public bool spawnDisabled;

		public float fSpawnMinTime;

		public float fSpawnMaxTime;

		public int maxSpawnCount;

		public SetupVehicleSpawnData(VehicleType _vehicleType, bool _spawnDisabled, float _fSpawnMinTime, float _fSpawnMaxTime, int _maxSpawnCount)
		{
			spawnDisabled = true;
			fSpawnMaxTime = 1f;
			maxSpawnCount = -1;
			vehicleType = _vehicleType;
			spawnDisabled = _spawnDisabled;
			fSpawnMinTime = _fSpawnMinTime;
			fSpawnMaxTime = _fSpawnMaxTime;
			maxSpawnCount = _maxSpawnCount;
		}
	}

	/// <summary>
	/// One entry for DoSetupPrefabs or DoSetupPrefabsEx, where type is the index into the target
	/// list. On the Ex path, fSpawnMinTime is read as a total duration and fSpawnMaxTime as a
	/// jitter width.
	/// </summary>
	[Serializable]
	public class PrefabSetupData
	{
		public int type;

		public int maxSpawnCount;

		public float fSpawnMinTime;

		public float fSpawnMaxTime;

		public bool spawnDisabled;

		public int param;

		/// <summary>
		/// This overload always leaves param at -1, so a ram slot set up this way gets a
		/// REGULAR_WARRIOR crew.
		/// </summary>
		public PrefabSetupData(int _type, int _maxSpawnCount, float _fSpawnMinTime, float _fSpawnMaxTime, bool _spawnDisabled = false)
		{
			maxSpawnCount = -1;
			fSpawnMaxTime = 1f;
			param = -1;
			type = _type;
			spawnDisabled = _spawnDisabled;
			maxSpawnCount = _maxSpawnCount;
			fSpawnMinTime = _fSpawnMinTime;
			fSpawnMaxTime = _fSpawnMaxTime;
			param = -1;
		}

		public PrefabSetupData(int _type, int _maxSpawnCount, float _fSpawnMinTime, float _fSpawnMaxTime, bool _spawnDisabled, int _param)
		{
			maxSpawnCount = -1;
			fSpawnMaxTime = 1f;
			param = -1;
			type = _type;
			spawnDisabled = _spawnDisabled;
			maxSpawnCount = _maxSpawnCount;
			fSpawnMinTime = _fSpawnMinTime;
			fSpawnMaxTime = _fSpawnMaxTime;
			param = _param;
		}
	}

	/// <summary>
	/// Projectile an airborne warrior carries. GetAirborneRock picks one, and SpawnAirborneWarrior
	/// maps each value to its Set...Rock call.
	/// </summary>
	[Serializable]
	public enum AirborneProjectile
	{
		AIRBORNE_ROCK,
		AIRBORNE_HIVE,
		AIRBORNE_BOMB
	}

	/// <summary>
	/// Index into airborneTypeData used by PostInitializeAirborne.
	/// </summary>
	[Serializable]
	public enum AirborneType
	{
		AIRBORNE_WARRIOR,
		AIRBORNE_BOX,
		AIRBORNE_TYPE_COUNT
	}

	/// <summary>
	/// Ranges that PostInitializeAirborne draws flight parameters from. Each Min/Max pair, and each
	/// Vector3 component separately, is one float Random.Range draw. The defaults give curve speed
	/// 0.1 to 0.25, amplitudes 0 to 3, frequencies 0 to 10, phases 0 to 180 and a source y offset
	/// of -5 to 5.
	/// </summary>
	[Serializable]
	public class AirborneTypeData
	{
		public float curveSpeedMin;

		public float curveSpeedMax;

		public LocomotionCurve srcLocomotion;

		public LocomotionCurve targetLocomotion;

		public float srcSinAmplitudeMin;

		public float srcSinAmplitudeMax;

		public float srcSinFrequencyMin;

		public float srcSinFrequencyMax;

		public float srcSinPhaseMin;

		public float srcSinPhaseMax;

		public Vector3 srcOffsetMin;

		public Vector3 srcOffsetMax;

		public float srcCurveFactorMin;

		public float srcCurveFactorMax;

		public float srcDelayMin;

		public float srcDelayMax;

		public float targetSinAmplitudeMin;

		public float targetSinAmplitudeMax;

		public float targetSinFrequencyMin;

		public float targetSinFrequencyMax;

		public float targetSinPhaseMin;

		public float targetSinPhaseMax;

		public Vector3 targetOffsetMin;

		public Vector3 targetOffsetMax;

		public bool backwards;

		public AirborneTypeData()
		{
			curveSpeedMin = 0.1f;
			curveSpeedMax = 0.25f;
			srcSinAmplitudeMax = 3f;
			srcSinFrequencyMax = 10f;
			srcSinPhaseMax = 180f;
			srcOffsetMin = new Vector3(0f, -5f, 0f);
			srcOffsetMax = new Vector3(0f, 5f, 0f);
			srcCurveFactorMax = 1f;
			targetSinAmplitudeMax = 3f;
			targetSinFrequencyMax = 10f;
			targetSinPhaseMax = 180f;
			targetOffsetMin = new Vector3(0f, 0f, 0f);
			targetOffsetMax = new Vector3(0f, 0f, 0f);
		}
	}

	/// <summary>
	/// One entry of the projectile list that GetAirborneRock walks, with the same weight and count
	/// rules as InitPosData.
	/// </summary>
	[Serializable]
	public class AirborneRockData
	{
		public float weight;

		public AirborneProjectile airborneRock;

		public int minCount;

		public int maxCount;

		public int count;

		public AirborneRockData(AirborneProjectile _airborneRock, int _minCount, int _maxCount, float _weight)
		{
			weight = 1f;
			airborneRock = AirborneProjectile.AIRBORNE_ROCK;
			minCount = 1;
			maxCount = 1;
			weight = _weight;
			airborneRock = _airborneRock;
			minCount = _minCount;
			maxCount = _maxCount;
			ComputeCount();
		}

		public virtual void ComputeCount()
		{
			if (minCount >= 0 && maxCount >= 0)
			{
				count = UnityEngine.Random.Range(minCount, maxCount);
			}
			else
			{
				count = 1;
			}
		}
	}

	/// <summary>
	/// The int value indexes pusherType; NO_PUSH marks vehicles that get no pusher.
	/// </summary>
	[Serializable]
	public enum VikingPushType
	{
		PUSH_SMALL,
		PUSH_HARD,
		NO_PUSH
	}

	/// <summary>
	/// Pusher type per VikingPushType: PUSH_SMALL vehicles get a REGULAR_WARRIOR and PUSH_HARD ones
	/// a LARGE_VIKING.
	/// </summary>
	[NonSerialized]
	public static VikingType[] pusherType = new VikingType[2]
	{
		VikingType.REGULAR_WARRIOR,
		VikingType.LARGE_VIKING
	};

	/// <summary>
	/// One value per VehicleType, in enum order.
	/// </summary>
	[NonSerialized]
	public static int[] vehiclePoints = new int[(int)VehicleType.VEHICLE_COUNT]
	{
		50, 50, 50, 20, 25, 50, 50, 30, 50, 50,
		50, 0, 30, 35, 50, 30, 50, 30, 50, 50,
		40, 50
	};

	/// <summary>
	/// Name parts that ComposeName picks from at random. A name listed twice is simply twice as
	/// likely.
	/// </summary>
	[NonSerialized]
	public static string[] g_aVikingName = new string[26]
	{
		"Olaf", "Halvar", "Brand", "Falki", "Galm", "Bjarnar", "Dalk", "Utter", "Galm", "Gudmund",
		"Ketil", "Gunnar", "Gudmund", "Hakon", "Thor", "Toki", "Loki", "Nikulas", "Hauk", "Klaeng",
		"Leif", "Orm", "Runolf", "Sven", "Bersi", "Sigtrygg"
	};

	[NonSerialized]
	public static string[] g_aVikingSurname = new string[4]
	{
		"sson",
		"son",
		"grim",
		"finn"
	};

	[NonSerialized]
	public static string[] g_aVikingNick = new string[22]
	{
		" longnose", " the viking", " the excellent", " ironhead", " buckethead", " the wise", " the filthy", " the smart", " the vile", " the strange",
		" the vicious", " the philosopher", " the stoic", " the smiley", " the black", " of Laufas", " the stinky", " of Modruvellir", " of Myrka", " of Mel",
		" the bloody", " the hungry"
	};

	/// <summary>
	/// Indexed by VehicleType. A null entry makes SpawnVehicle log and return null.
	/// </summary>
	public GameObject[] vehiclePrefab;

	/// <summary>
	/// When true, each pushed vehicle gets EnableBulwark right after it spawns.
	/// </summary>
	private bool enableVehicleBulwark;

	/// <summary>
	/// Per-type capacity of the vehicle table; AddVehicle ignores vehicles beyond it.
	/// </summary>
	private int maxVehicleCount;

	/// <summary>
	/// Rows are VehicleType. Each row holds its first vehicleCount[type] registered vehicles
	/// densely. Entries past the count may still hold old references, and no loop here reads them.
	/// </summary>
	[HideInInspector]
	public Vehicle[,] vehicle;

	[HideInInspector]
	public int[] vehicleCount;

	/// <summary>
	/// Sum of vehicleCount over all rows; WaitForVehicleCount polls it.
	/// </summary>
	[HideInInspector]
	public int totalVehicleCount;

	/// <summary>
	/// Countdown of camouflage-eligible warrior spawns until the next camouflage, where 0 turns
	/// camouflage off. maxCamouflageCounter is the value it is reset to after each camouflage.
	/// </summary>
	public int camouflageEnabled;

	public int maxCamouflageCounter;

	/// <summary>
	/// Optional subset of camouflage prefabs. When it is null or empty, every prefab of the
	/// camouflage manager can be used.
	/// </summary>
	public Camouflage.CamouflageType[] camouflageList;

	/// <summary>
	/// Where the next camouflage search starts. Awake seeds it with 0 to 15, and WarriorSpawn
	/// clamps it into range.
	/// </summary>
	private int nextCamouflagePrefabIndex;

	public int pickObjCounter;

	public int pickObjMaxCounter;

	/// <summary>
	/// Default drop for warriors and default-path characters. When it is PICK_OBJ_NONE, the
	/// per-type type2Reward table may supply one.
	/// </summary>
	public PickObjMgr.PickObjectPropType pickObj;

	public PickObjMgr.PickObjectPropType pusherPickObj;

	public PickObjMgr.PickObjectPropType ramPickObj;

	/// <summary>
	/// The live spawn point. Awake sets it, and any later VikingSpawnPoint hands over its position
	/// and removes itself.
	/// </summary>
	[NonSerialized]
	public static VikingSpawnPoint instance;

	/// <summary>
	/// Threat weight per VikingType, multiplied by the remaining budgets in ComputePotentialThreat.
	/// </summary>
	public int[] potentialThreat;

	private VikingPushType[] vehiclePushType;

	/// <summary>
	/// Running id shared by all instances; ComposeName reads it and then increments it.
	/// </summary>
	[NonSerialized]
	public static int g_uVikingID;

	/// <summary>
	/// GetSlot state: enemySlot climbs through even slots from 0, enemySlot2 descends through odd
	/// slots from the top, and enemySlotSelector alternates between the two.
	/// </summary>
	private int enemySlot;

	private int enemySlot2;

	private bool enemySlotSelector;

	/// <summary>
	/// Stops both spawn timers in LateUpdate; direct spawn calls still work.
	/// </summary>
	public bool spawnDisabled;

	/// <summary>
	/// When both are non-negative, each viking, character and airborne spawned here gets an armor
	/// drawn from [vikingMinArmor, vikingMaxArmor - 1]. -1 keeps the prefab's armor.
	/// </summary>
	public int vikingMinArmor;

	public int vikingMaxArmor;

	/// <summary>
	/// Half-width of the speed range passed to InitMovSpeed as (-movSpeedOffset, movSpeedOffset).
	/// </summary>
	public float movSpeedOffset;

	/// <summary>
	/// Indexed by VikingType, which is also the pool prefab index; UpdatePrefabData runs one timer
	/// per entry.
	/// </summary>
	public PrefabData[] prefabData;

	public PrefabData[] vehiclePrefabData;

	/// <summary>
	/// Default rewards for box carriers when SpawnAirborneBox receives no list.
	/// </summary>
	public Box.Reward[] boxReward;

	/// <summary>
	/// Flags of the spawn position chosen last. GetInitPos clears them and GetSpawnPos sets them,
	/// so they describe the most recent position.
	/// </summary>
	[HideInInspector]
	public bool lastAlphaRange;

	[HideInInspector]
	public bool lastUnderground;

	public int selectedInitPos;

	/// <summary>
	/// Fallback spawn position, set by ComputeDefSpawnPos. Its z is also used by the left-border
	/// spawns.
	/// </summary>
	public Vector3 defSpawnPos;

	/// <summary>
	/// Position state for every type that has no entry of its own in type2InitPosData. Those types
	/// share one cursor, so spawning one advances the list for all of them.
	/// </summary>
	protected TypeInitPosData defTypeData;

	/// <summary>
	/// Per-VikingType overrides, allocated by SetType2InitPosData; null entries fall back to
	/// defTypeData.
	/// </summary>
	protected TypeInitPosData[] type2InitPosData;

	public AirborneTypeData[] airborneTypeData;

	/// <summary>
	/// Per-VikingType fallback drop, allocated by InitializeType2Reward. DefVikingSpawn and
	/// SpawnRam index it by prefab index.
	/// </summary>
	private PickObjMgr.PickObjectPropType[] type2Reward;

	public AirborneRockData[] airborneRockData;

	private AirborneProjectile currentAirborneRock;

	/// <summary>
	/// Mode of the walk through airborneRockData; GetAirborneRock keeps its cursor in the two
	/// fields below.
	/// </summary>
	[HideInInspector]
	public ListChangeMode airborneRockMode;

	[HideInInspector]
	public int currentAirborneRockIndex;

	[HideInInspector]
	public int currentAirborneRockCount;

	/// <summary>
	/// Vehicles instantiated so far. Pooled items are counted separately in prefabSpawnCount and
	/// spawnCount.
	/// </summary>
	private int spawnedVehicles;

	private int prefabSpawnCount;

	private int[] spawnCount;

	public VikingSpawnPoint()
	{
		enableVehicleBulwark = true;
		maxVehicleCount = 4;
		// Needs maxVehicleCount assigned first, since the table is VEHICLE_COUNT rows by
		// maxVehicleCount (4) columns.
		vehicle = (Vehicle[,])Array.CreateInstance(typeof(Vehicle), (int)VehicleType.VEHICLE_COUNT, maxVehicleCount);
		vehicleCount = new int[(int)VehicleType.VEHICLE_COUNT];
		pickObjMaxCounter = 5;
		pickObj = PickObjMgr.PickObjectPropType.PICK_OBJ_COIN_SILVER;
		pusherPickObj = PickObjMgr.PickObjectPropType.PICK_OBJ_NONE;
		ramPickObj = PickObjMgr.PickObjectPropType.PICK_OBJ_NONE;
		// Order follows VikingType; AIRBORNE_BOX counts 0.
		potentialThreat = new int[(int)VikingType.VIKING_COUNT]
		{
			2, 2, 4, 6, 8, 3, 10, 0, 1, 3,
			2, 3, 2, 2, 1
		};
		// One push class per VehicleType. BARRICADE, RHINO and TRANSPORT_06_SHIP get NO_PUSH.
		vehiclePushType = new VikingPushType[(int)VehicleType.VEHICLE_COUNT]
		{
			VikingPushType.PUSH_HARD,
			VikingPushType.PUSH_HARD,
			VikingPushType.PUSH_HARD,
			VikingPushType.PUSH_SMALL,
			VikingPushType.PUSH_SMALL,
			VikingPushType.PUSH_HARD,
			VikingPushType.PUSH_HARD,
			VikingPushType.PUSH_HARD,
			VikingPushType.PUSH_HARD,
			VikingPushType.PUSH_HARD,
			VikingPushType.PUSH_HARD,
			VikingPushType.NO_PUSH,
			VikingPushType.PUSH_SMALL,
			VikingPushType.PUSH_SMALL,
			VikingPushType.PUSH_HARD,
			VikingPushType.PUSH_HARD,
			VikingPushType.PUSH_HARD,
			VikingPushType.PUSH_HARD,
			VikingPushType.NO_PUSH,
			VikingPushType.PUSH_HARD,
			VikingPushType.PUSH_HARD,
			VikingPushType.NO_PUSH
		};
		// Starting at 1 makes the first odd-side GetSlot call wrap to maxLayerSlots - 1.
		enemySlot2 = 1;
		vikingMinArmor = -1;
		vikingMaxArmor = -1;
		movSpeedOffset = 1f;
		selectedInitPos = -1;
		defTypeData = new TypeInitPosData();
		airborneTypeData = new AirborneTypeData[2];
		currentAirborneRock = AirborneProjectile.AIRBORNE_ROCK;
		airborneRockMode = ListChangeMode.NO_CHANGE;
		spawnCount = new int[(int)VikingType.VIKING_COUNT];
	}

	/// <summary>
	/// Appends the vehicle to its type row and stores its column in vehicleIndex so RemoveVehicle
	/// can find it. When the row already holds maxVehicleCount vehicles, it returns without
	/// registering the vehicle or touching vehicleIndex.
	/// </summary>
	public virtual void AddVehicle(Vehicle _vehicle, VehicleType type)
	{
		if (vehicleCount[(int)type] >= maxVehicleCount)
		{
			return;
		}
		_vehicle.vehicleIndex = vehicleCount[(int)type];
		vehicle[(int)type, vehicleCount[(int)type]] = _vehicle;
		vehicleCount[(int)type]++;
		totalVehicleCount++;
	}

	/// <summary>
	/// Swap-removal: the row's last vehicle moves into the freed column and takes over its index.
	/// With row [A, B, C], removing A moves C to column 0, sets C.vehicleIndex to 0 and leaves a
	/// count of 2.
	/// </summary>
	public virtual void RemoveVehicle(Vehicle _vehicle, VehicleType type)
	{
		if (_vehicle.vehicleIndex >= 0)
		{
			if (vehicleCount[(int)type] > 0)
			{
				Vehicle vehicle = this.vehicle[(int)type, vehicleCount[(int)type] - 1];
				this.vehicle[(int)type, _vehicle.vehicleIndex] = vehicle;
				vehicle.vehicleIndex = _vehicle.vehicleIndex;
				vehicleCount[(int)type]--;
				totalVehicleCount--;
			}
			// Marks the vehicle unregistered, so a repeated removal sees a negative index and does
			// nothing.
			_vehicle.vehicleIndex = -1;
		}
	}

	public virtual Vehicle GetNearestVehicle(float posX)
	{
		return GetNearestVehicle(posX, (Func<Vehicle, bool>)null);
	}

	/// <summary>
	/// Scans every registered vehicle and keeps the one closest to posX, comparing x only. The
	/// filter runs only on vehicles closer than the current best. On ties the first one found wins,
	/// because the test is strict.
	/// </summary>
	public virtual Vehicle GetNearestVehicle(float posX, Func<Vehicle, bool> ValidVehicle)
	{
		Vehicle result = null;
		float minDist = float.MaxValue;
		for (int i = 0; i < (int)VehicleType.VEHICLE_COUNT; i++)
		{
			for (int j = 0; j < vehicleCount[i]; j++)
			{
				Vehicle candidate = vehicle[i, j];
				if (!(candidate != null))
				{
					continue;
				}
				float dist = Mathf.Abs(candidate.GetRootTrans().position.x - posX);
				if (!(dist >= minDist))
				{
					if (ValidVehicle == null || ValidVehicle(candidate))
					{
						minDist = dist;
						result = candidate;
					}
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Same search restricted to one type row, with no null check and no filter.
	/// </summary>
	public virtual Vehicle GetNearestVehicle(VehicleType type, float posX)
	{
		Vehicle result = null;
		float minDist = float.MaxValue;
		Vehicle candidate = null;
		int i = 0;
		while (i < vehicleCount[(int)type])
		{
			candidate = vehicle[(int)type, i];
			float dist = Mathf.Abs(candidate.GetRootTrans().position.x - posX);
			if (!(dist >= minDist))
			{
				minDist = dist;
				result = candidate;
			}
			i++;
		}
		return result;
	}

	/// <summary>
	/// Searches only the rows whose vehiclePushType equals the given push class.
	/// </summary>
	public virtual Vehicle GetNearestPushableVehicle(VikingPushType vikingType, float posX)
	{
		Vehicle result = null;
		float minDist = float.MaxValue;
		for (int i = 0; i < (int)VehicleType.VEHICLE_COUNT; i++)
		{
			if (vehiclePushType[i] != vikingType)
			{
				continue;
			}
			for (int j = 0; j < vehicleCount[i]; j++)
			{
				Vehicle candidate = vehicle[i, j];
				float dist = Mathf.Abs(candidate.GetRootTrans().position.x - posX);
				if (!(dist >= minDist))
				{
					minDist = dist;
					result = candidate;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Constant 1, so a ram's threat in SpawnRam is its crew size times ramArmorFactor.
	/// </summary>
	public virtual float GetMeanArmor()
	{
		return 1;
	}

	/// <summary>
	/// Builds "Viking_&lt;id&gt; (&lt;given&gt; &lt;given&gt;&lt;surname&gt;)" or
	/// "Viking_&lt;id&gt; (&lt;given&gt;&lt;nickname&gt;)" with even odds, e.g. "Viking_7 (Olaf
	/// Ketilsson)" or "Viking_7 (Olaf the wise)". The id is read before it is incremented, so the
	/// first name uses 0.
	/// </summary>
	public static string ComposeName()
	{
		string str = "Viking_";
		int id = g_uVikingID;
		g_uVikingID = id + 1;
		string text = RuntimeServices.op_Addition(RuntimeServices.op_Addition(str, id), " (");
		text = RuntimeServices.op_Addition(text, g_aVikingName[UnityEngine.Random.Range(0, g_aVikingName.Length)]);
		if (UnityEngine.Random.Range(0f, 1f) > 0.5f)
		{
			text = RuntimeServices.op_Addition(text, RuntimeServices.op_Addition(RuntimeServices.op_Addition(" ", g_aVikingName[UnityEngine.Random.Range(0, g_aVikingName.Length)]), g_aVikingSurname[UnityEngine.Random.Range(0, g_aVikingSurname.Length)]));
		}
		else
		{
			text = RuntimeServices.op_Addition(text, g_aVikingNick[UnityEngine.Random.Range(0, g_aVikingNick.Length)]);
		}
		text = RuntimeServices.op_Addition(text, ")");
		return text;
	}

	public static void ComposeName(GameObject vikingObj)
	{
		vikingObj.name = ComposeName();
	}

	/// <summary>
	/// Hands out layer slots alternately from the low even end and the high odd end. With 10 slots,
	/// successive calls return 9, 0, 7, 2, 5, 4, 3, 6, 1, 8 and then start over. The even side
	/// wraps to 0 at maxLayerSlots, and the odd side wraps to maxLayerSlots - 1 when it drops below
	/// 0.
	/// </summary>
	public virtual int GetSlot()
	{
		int result = default(int);
		if (enemySlotSelector)
		{
			result = enemySlot;
			enemySlot += 2;
			if (enemySlot >= GlobalObj.maxLayerSlots)
			{
				enemySlot = 0;
			}
		}
		else
		{
			enemySlot2 -= 2;
			if (enemySlot2 < 0)
			{
				enemySlot2 = GlobalObj.maxLayerSlots - 1;
			}
			result = enemySlot2;
		}
		enemySlotSelector = !enemySlotSelector;
		return result;
	}

	/// <summary>
	/// Singleton guard: a later spawn point moves the existing instance to its own position, runs
	/// Util.DestroyOffspring on its own object and destroys this component. The first instance
	/// initializes the pool before publishing itself as instance.
	/// </summary>
	public override void Awake()
	{
		if (instance)
		{
			if (base.transform)
			{
				instance.transform.position = base.transform.position;
			}
			Util.DestroyOffspring(base.gameObject);
			UnityEngine.Object.Destroy(this);
			return;
		}
		Initialize();
		instance = this;
		// Only the counts are reset; the table contents stay, and the loops read them only below
		// these counts.
		vehicleCount = new int[(int)VehicleType.VEHICLE_COUNT];
		for (int i = 0; i < (int)VehicleType.VEHICLE_COUNT; i++)
		{
			vehicleCount[i] = 0;
		}
		// Integer Random.Range excludes 16, so the start is 0 to 15. WarriorSpawn later clamps it
		// to the number of camouflage candidates.
		nextCamouflagePrefabIndex = UnityEngine.Random.Range(0, 16);
	}

	/// <summary>
	/// Drops the point onto the floor below it, then places defSpawnPos off the left edge of the
	/// scene. After this, defSpawnPos no longer depends on the transform's x.
	/// </summary>
	public virtual void OnSceneReady()
	{
		float floorHeight = SceneDefs.instance.GetFloorHeight(base.transform.position.x);
		Vector3 position = base.transform.position;
		position.y = floorHeight;
		base.transform.position = position;
		ComputeDefSpawnPos(true);
	}

	public override void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}

	/// <summary>
	/// Spawns each vehicle slot once and kills each result immediately. Slot 0 also activates a
	/// catapult crewman, and missing prefabs only log.
	/// </summary>
	public virtual void PreallocateVehicles()
	{
		for (int i = 0; i < vehiclePrefabData.Length; i++)
		{
			Vehicle vehicle = SpawnVehicle(i);
			if (vehicle)
			{
				vehicle.DoKill();
			}
		}
	}

	/// <summary>
	/// Sets up the pool through the base class, then zeroes the spawn counters. The log reports the
	/// elapsed time in seconds.
	/// </summary>
	public override void Initialize()
	{
		VikingSpawnPoint vikingSpawnPoint = this;
		float currentMSec = Util.GetCurrentMSec();
		base.Initialize(1);
		vikingSpawnPoint.InitSpawnCounter();
		Debug.Log(RuntimeServices.op_Addition(RuntimeServices.op_Addition("\n\n\nVikingSpawnPoint initialize time: ", (Util.GetCurrentMSec() - currentMSec) / 1000f), "\n\n\n"));
	}

	/// <summary>
	/// Names the viking before ReInit runs on it.
	/// </summary>
	public virtual Viking InitializeViking(Viking pComponent)
	{
		GameObject gameObject = pComponent.gameObject;
		ComposeName(gameObject.gameObject);
		pComponent.ReInit();
		return pComponent;
	}

	/// <summary>
	/// A ram reserves two layer slots per viking plus two for itself, e.g. 8 for a crew of 3. If
	/// fewer remain above enemySlot, the even sequence restarts at 0 both before and after taking
	/// the slot. enemySlot is then pushed past the reserved block. vikingDropCount is the crew size
	/// minus 3, floored at 0, so a crew of 5 gives 2.
	/// </summary>
	public virtual Ram InitializeRam(Ram pComponent)
	{
		for (int i = 0; i < pComponent.vikingCount; i++)
		{
			ComposeName(pComponent.GetViking(i).gameObject);
		}
		int slotsNeeded = (pComponent.vikingCount + 1) * 2;
		if (GlobalObj.maxLayerSlots - enemySlot < slotsNeeded)
		{
			enemySlot = 0;
		}
		pComponent.SetSlot(GetSlot());
		enemySlot += slotsNeeded;
		if (GlobalObj.maxLayerSlots - enemySlot < slotsNeeded)
		{
			enemySlot = 0;
		}
		pComponent.vikingDropCount = Mathf.Max(0, pComponent.vikingCount - 3);
		return pComponent;
	}

	/// <summary>
	/// Same slot reservation as InitializeRam, but with one slot per viking plus one. Flight
	/// parameters are drawn from airborneTypeData only when the airborne has no wave; a wave-driven
	/// one keeps its own. The integer armor draw excludes vikingMaxArmor, so 2 and 5 give 2, 3 or
	/// 4.
	/// </summary>
	public virtual Airborne PostInitializeAirborne(Airborne pComponent, AirborneType type)
	{
		for (int i = 0; i < pComponent.vikingCount; i++)
		{
			ComposeName(pComponent.GetViking(i).gameObject);
		}
		int slotsNeeded = pComponent.vikingCount + 1;
		if (GlobalObj.maxLayerSlots - enemySlot < slotsNeeded)
		{
			enemySlot = 0;
		}
		pComponent.SetSlot(GetSlot());
		enemySlot += slotsNeeded;
		if (GlobalObj.maxLayerSlots - enemySlot < slotsNeeded)
		{
			enemySlot = 0;
		}
		pComponent.vikingDropCount = Mathf.Max(0, pComponent.vikingCount - 3);
		if (pComponent.wave == null)
		{
			pComponent.curveSpeed = UnityEngine.Random.Range(airborneTypeData[(int)type].curveSpeedMin, airborneTypeData[(int)type].curveSpeedMax);
			pComponent.srcLocomotion = airborneTypeData[(int)type].srcLocomotion;
			pComponent.targetLocomotion = airborneTypeData[(int)type].targetLocomotion;
			pComponent.srcSinAmplitude = UnityEngine.Random.Range(airborneTypeData[(int)type].srcSinAmplitudeMin, airborneTypeData[(int)type].srcSinAmplitudeMax);
			pComponent.srcSinFrequency = UnityEngine.Random.Range(airborneTypeData[(int)type].srcSinFrequencyMin, airborneTypeData[(int)type].srcSinFrequencyMax);
			pComponent.srcSinPhase = UnityEngine.Random.Range(airborneTypeData[(int)type].srcSinPhaseMin, airborneTypeData[(int)type].srcSinPhaseMax);
			pComponent.srcOffset.x = UnityEngine.Random.Range(airborneTypeData[(int)type].srcOffsetMin.x, airborneTypeData[(int)type].srcOffsetMax.x);
			pComponent.srcOffset.y = UnityEngine.Random.Range(airborneTypeData[(int)type].srcOffsetMin.y, airborneTypeData[(int)type].srcOffsetMax.y);
			pComponent.srcOffset.z = UnityEngine.Random.Range(airborneTypeData[(int)type].srcOffsetMin.z, airborneTypeData[(int)type].srcOffsetMax.z);
			pComponent.delay = UnityEngine.Random.Range(airborneTypeData[(int)type].srcDelayMin, airborneTypeData[(int)type].srcDelayMax);
			pComponent.srcCurveFactor = UnityEngine.Random.Range(airborneTypeData[(int)type].srcCurveFactorMin, airborneTypeData[(int)type].srcCurveFactorMax);
			pComponent.targetSinAmplitude = UnityEngine.Random.Range(airborneTypeData[(int)type].targetSinAmplitudeMin, airborneTypeData[(int)type].targetSinAmplitudeMax);
			pComponent.targetSinFrequency = UnityEngine.Random.Range(airborneTypeData[(int)type].targetSinFrequencyMin, airborneTypeData[(int)type].targetSinFrequencyMax);
			pComponent.targetSinPhase = UnityEngine.Random.Range(airborneTypeData[(int)type].targetSinPhaseMin, airborneTypeData[(int)type].targetSinPhaseMax);
			pComponent.targetOffset.x = UnityEngine.Random.Range(airborneTypeData[(int)type].targetOffsetMin.x, airborneTypeData[(int)type].targetOffsetMax.x);
			pComponent.targetOffset.y = UnityEngine.Random.Range(airborneTypeData[(int)type].targetOffsetMin.y, airborneTypeData[(int)type].targetOffsetMax.y);
			pComponent.targetOffset.z = UnityEngine.Random.Range(airborneTypeData[(int)type].targetOffsetMin.z, airborneTypeData[(int)type].targetOffsetMax.z);
			pComponent.backwards = airborneTypeData[(int)type].backwards;
		}
		if (vikingMinArmor >= 0 && vikingMaxArmor >= 0)
		{
			pComponent.armor = UnityScript.Lang.UnityBuiltins.parseFloat(UnityEngine.Random.Range(vikingMinArmor, vikingMaxArmor));
		}
		// airborneSpawnPos is local to SceneDefs and is converted to world space here.
		pComponent.InitializeTrans(SceneDefs.instance.transform.TransformPoint(SceneDefs.instance.airborneSpawnPos));
		return pComponent;
	}

	/// <summary>
	/// Dispatches by VikingType index after CheckPrefab: 5 and 13 are airborne warriors, 7 is the
	/// box carrier and 1 to 4 are rams. 0, 8 to 12 and 14 are ground warriors with camouflage
	/// allowed, and 6 or any other index takes the default character path.
	/// </summary>
	public virtual SwarmItem SpawnPrefab(int prefabIndex)
	{
		if (!CheckPrefab(prefabIndex))
		{
			return null;
		}
		SwarmItem swarmItem = null;
		if (prefabIndex == 5 || prefabIndex == 13)
		{
			swarmItem = SpawnAirborneWarrior(prefabIndex);
		}
		else if (prefabIndex == 7)
		{
			swarmItem = SpawnAirborneBox(prefabIndex);
		}
		else
		{
			switch (prefabIndex)
			{
			case 1:
			case 2:
			case 3:
			case 4:
				swarmItem = SpawnRam(prefabIndex);
				break;
			case 14:
			case 0:
			case 8:
			case 9:
			case 10:
			case 11:
			case 12:
				swarmItem = WarriorSpawn(prefabIndex, true);
				break;
			default:
				if (prefabIndex == 6)
				{
					swarmItem = DefVikingSpawn(prefabIndex);
				}
				else
				{
					swarmItem = DefVikingSpawn(prefabIndex);
				}
				break;
			}
		}
		return swarmItem;
	}

	public virtual SwarmItem DefVikingSpawn(int prefabIndex)
	{
		return DefVikingSpawn(prefabIndex, null);
	}

	/// <summary>
	/// Uses the given item or activates a pooled one. Only Character results are set up; anything
	/// else gives null. GetInitPos is called with the prefab index as the type, so it advances that
	/// type's position cursor.
	/// </summary>
	public virtual SwarmItem DefVikingSpawn(int prefabIndex, SwarmItem item)
	{
		SwarmItem obj = ((!item) ? ActivateItem(prefabIndex) : item);
		Character pComponent = obj as Character;
		if (pComponent)
		{
			pComponent.spawnPoint = this;
			ComposeName(pComponent.gameObject);
			pComponent.SetSlot(GetSlot());
			pComponent.ReInit(GetInitPos((VikingType)prefabIndex));
			if (vikingMinArmor >= 0 && vikingMaxArmor >= 0)
			{
				pComponent.armor = UnityScript.Lang.UnityBuiltins.parseFloat(UnityEngine.Random.Range(vikingMinArmor, vikingMaxArmor));
			}
			pComponent.ComputeThreatLevel();
			SceneDefs.instance.AddThreat(pComponent.threatLevel);
			SceneDefs.instance.AddSpawnedPoints(pComponent.GetPoints());
			pComponent.pickObj = pickObj;
			// Falls back to the per-type drop only when no default is set and the table covers
			// this index.
			if (pComponent.pickObj == PickObjMgr.PickObjectPropType.PICK_OBJ_NONE && !RuntimeServices.EqualityOperator(type2Reward, null) && prefabIndex < type2Reward.Length)
			{
				pComponent.pickObj = type2Reward[prefabIndex];
			}
			GlobalObj.instance.TrophyOnSpawn(pComponent);
			return pComponent;
		}
		return null;
	}

	public virtual SwarmItem VikingCatapultSpawn(int prefabIndex)
	{
		return VikingCatapultSpawn(prefabIndex, null);
	}

	/// <summary>
	/// Spawns a crewman and pairs it with a catapult. Registered catapults in row 0 are scanned in
	/// table order. Each alive one left of all seen so far becomes the candidate, and the scan
	/// stops at the first such candidate without a crewman. If none is found, a new catapult is
	/// instantiated from vehiclePrefab[0] and the crewman is sent to the scene's catapult attack
	/// point.
	/// </summary>
	public virtual SwarmItem VikingCatapultSpawn(int prefabIndex, SwarmItem item)
	{
		VikingCatapult vikingCatapult = DefVikingSpawn(prefabIndex, item) as VikingCatapult;
		if (vikingCatapult)
		{
			vikingCatapult.InitMovSpeed(0f - movSpeedOffset, movSpeedOffset);
			float leftmostX = float.MaxValue;
			Catapult catapult = null;
			for (int i = 0; i < vehicleCount[0]; i++)
			{
				Vehicle vehicle = this.vehicle[0, i];
				float x = vehicle.GetRootTrans().position.x;
				if (vehicle && vehicle.IsAlive() && !(x >= leftmostX))
				{
					leftmostX = x;
					catapult = vehicle as Catapult;
					if (catapult && catapult.vikingCatapult == null)
					{
						break;
					}
					// A candidate that already has a crewman is dropped, but leftmostX keeps its
					// x, so only catapults further left can still be chosen.
					catapult = null;
				}
			}
			if (catapult)
			{
				vikingCatapult.SetCatapult(catapult);
				vikingCatapult.StartMoveToCatapult();
			}
			else
			{
				GameObject gameObject = UnityEngine.Object.Instantiate(vehiclePrefab[0]) as GameObject;
				if (gameObject)
				{
					spawnedVehicles++;
					catapult = (Catapult)gameObject.GetComponent(typeof(Catapult));
					vikingCatapult.SetCatapult(catapult);
					vikingCatapult.StartMoveToAttackPoint(SceneDefs.instance.catapultAttackPoint);
					// The catapult's slot goes just above the crewman's; ComputeVehicleSlot wraps
					// it to 0 when the catapult's slots would run past the last layer slot.
					ComputeVehicleSlot(catapult, vikingCatapult.slot + 1);
				}
			}
			return vikingCatapult;
		}
		return null;
	}

	/// <summary>
	/// Spawns the pusher first through SpawnPrefab, then instantiates the vehicle at the spawn
	/// point and hands it to the pusher. A NO_PUSH slot or a failed pusher spawn gives null without
	/// instantiating anything. The vehicle itself is not pooled.
	/// </summary>
	public virtual Vehicle PushVehicleSpawn(int prefabIndex)
	{
		VikingPushType vikingPushType = vehiclePushType[prefabIndex];
		if (vikingPushType >= VikingPushType.NO_PUSH)
		{
			return null;
		}
		// PUSH_SMALL maps to REGULAR_WARRIOR (prefab 0) and PUSH_HARD to LARGE_VIKING (prefab 6).
		// Both go through SpawnPrefab and its checks.
		VikingType vikingType = pusherType[UnityScript.Lang.UnityBuiltins.parseInt((int)vikingPushType)];
		Character character = SpawnPrefab((int)vikingType) as Character;
		if (character)
		{
			// A pusher with no drop of its own gets pusherPickObj.
			if (character.pickObj == PickObjMgr.PickObjectPropType.PICK_OBJ_NONE)
			{
				character.pickObj = pusherPickObj;
			}
			GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(vehiclePrefab[prefabIndex]);
			Vehicle component = (Vehicle)gameObject.GetComponent(typeof(Vehicle));
			if (component)
			{
				spawnedVehicles++;
				component.trans.position = base.transform.position;
				character.ForcePushVehicle(component);
				if (enableVehicleBulwark)
				{
					component.EnableBulwark();
				}
			}
			return component;
		}
		return null;
	}

	/// <summary>
	/// For vehicles that move on their own: the vehicle is placed at the spawn point and started
	/// with a StartRun message carrying false.
	/// </summary>
	public virtual Vehicle NoPusherVehicleSpawn(int prefabIndex)
	{
		GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(vehiclePrefab[prefabIndex]);
		Vehicle vehicle = (Vehicle)gameObject.GetComponent(typeof(Vehicle));
		if (vehicle)
		{
			spawnedVehicles++;
			vehicle.trans.position = base.transform.position;
			vehicle.gameObject.SendMessage("StartRun", false);
		}
		return vehicle;
	}

	/// <summary>
	/// Example with 10 layer slots: a 3-slot vehicle asked for slot 7 gives 7 + 3 &gt;= 10, so it
	/// is moved to 0.
	/// </summary>
	public virtual void ComputeVehicleSlot(Vehicle vehicle, int newSlot)
	{
		if (newSlot + vehicle.GetSlotCount() >= GlobalObj.maxLayerSlots)
		{
			newSlot = 0;
		}
		vehicle.SetSlot(newSlot);
	}

	public virtual SwarmItem SpawnAirborneWarrior(int prefabIndex)
	{
		return SpawnAirborneWarrior(prefabIndex, null);
	}

	/// <summary>
	/// Places the airborne at the scene's airborne spawn point and chooses its projectile, which
	/// advances the projectile list. Setup finishes in PostInitializeAirborne, and then its threat
	/// and points are reported.
	/// </summary>
	public virtual SwarmItem SpawnAirborneWarrior(int prefabIndex, SwarmItem item)
	{
		Airborne airborne = ((!item) ? ActivateItem(prefabIndex) : item) as Airborne;
		if (airborne)
		{
			airborne.spawnPoint = this;
			airborne.Initialize(SceneDefs.instance.transform.TransformPoint(SceneDefs.instance.airborneSpawnPos));
			AirborneProjectile airborneRock = GetAirborneRock();
			if (airborneRock == AirborneProjectile.AIRBORNE_ROCK)
			{
				airborne.SetStandardRock();
			}
			else if (airborneRock == AirborneProjectile.AIRBORNE_HIVE)
			{
				airborne.SetHiveRock();
			}
			else if (airborneRock == AirborneProjectile.AIRBORNE_BOMB)
			{
				airborne.SetBombRock();
			}
			PostInitializeAirborne(airborne, AirborneType.AIRBORNE_WARRIOR);
			airborne.ComputeThreatLevel();
			SceneDefs.instance.AddThreat(airborne.threatLevel);
			SceneDefs.instance.AddSpawnedPoints(airborne.GetPoints());
			GlobalObj.instance.TrophyOnSpawn(airborne);
			return airborne;
		}
		return null;
	}

	public virtual SwarmItem SpawnAirborneBox(int prefabIndex)
	{
		return SpawnAirborneBox(prefabIndex, null, null);
	}

	/// <summary>
	/// Refuses to spawn, with a log, while the manager returned by GetMgr(1) has no free item at
	/// index 0. The reward list is copied into a new array, so the box does not share the caller's
	/// array, and an empty list gives a single SILVER_COIN. An airborne without a box is asked to
	/// die but is still returned.
	/// </summary>
	public virtual SwarmItem SpawnAirborneBox(int prefabIndex, SwarmItem item, Box.Reward[] boxRewardData)
	{
		if (SceneDefs.instance.GetMgr(1).AvailableItems(0) < 1)
		{
			Debug.Log("VehicleSpawnPoint: Out of items in SpawnAirborneBox!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!");
			return null;
		}
		if (RuntimeServices.op_Equality(boxRewardData, null))
		{
			boxRewardData = boxReward;
		}
		Airborne airborne = ((!item) ? ActivateItem(prefabIndex) : item) as Airborne;
		if (airborne)
		{
			airborne.spawnPoint = this;
			airborne.Initialize(SceneDefs.instance.transform.TransformPoint(SceneDefs.instance.airborneSpawnPos));
			Box box = airborne.box;
			if (box)
			{
				if (boxRewardData.Length > 0)
				{
					box.reward = new Box.Reward[boxRewardData.Length];
					for (int i = 0; i < boxRewardData.Length; i++)
					{
						box.reward[i] = boxRewardData[i];
					}
				}
				else
				{
					box.reward = new Box.Reward[1];
					box.reward[0] = Box.Reward.SILVER_COIN;
				}
				PostInitializeAirborne(airborne, AirborneType.AIRBORNE_BOX);
			}
			else
			{
				airborne.RequestKill();
			}
			GlobalObj.instance.TrophyOnSpawnBox(box);
			return airborne;
		}
		return null;
	}

	/// <summary>
	/// Accepts only REGULAR, FAST, STRONG and WEAK warriors (0, 8, 9, 14) as crew from param; any
	/// other value gives REGULAR_WARRIOR.
	/// </summary>
	public virtual VikingType Param2RamVikingType(int prefabIndex)
	{
		VikingType result = default(VikingType);
		int param = prefabData[prefabIndex].param;
		if (param == 0 || param == 8 || param == 9 || param == 14)
		{
			result = (VikingType)prefabData[prefabIndex].param;
		}
		else
		{
			result = VikingType.REGULAR_WARRIOR;
		}
		return result;
	}

	/// <summary>
	/// Logs and fails when the pool slot has no prefab or IsFull reports no free instance.
	/// </summary>
	public virtual bool CheckPrefab(int prefabIndex)
	{
		int result;
		if (itemPrefabs[prefabIndex].prefab == null)
		{
			Debug.Log(RuntimeServices.op_Addition(RuntimeServices.op_Addition("-----------------------------------------\nWARNING!!!!!! Prefab ", prefabIndex.ToString()), " is missing!!!!!!!!!\n\n\n\n\n"));
			result = 0;
		}
		else if (IsFull(prefabIndex))
		{
			Debug.Log(RuntimeServices.op_Addition(RuntimeServices.op_Addition("-----------------------------------------\nWARNING!!!!!! Prefab ", prefabIndex.ToString()), " out of instances!!!!!!!!!\n\n\n\n\n"));
			result = 0;
		}
		else
		{
			result = 1;
		}
		return result != 0;
	}

	public virtual Ram SpawnRamEx(int prefabIndex)
	{
		return SpawnRamEx(prefabIndex, VikingType.REGULAR_WARRIOR);
	}

	/// <summary>
	/// Only ram indexes 1 to 4 spawn; any other index passes CheckPrefab and then gives null.
	/// </summary>
	public virtual Ram SpawnRamEx(int prefabIndex, VikingType vikingType)
	{
		if (!CheckPrefab(prefabIndex))
		{
			return null;
		}
		Ram ram = null;
		switch (prefabIndex)
		{
		case 1:
		case 2:
		case 3:
		case 4:
			ram = SpawnRam(prefabIndex, vikingType) as Ram;
			break;
		}
		return ram;
	}

	public virtual SwarmItem SpawnRam(int prefabIndex)
	{
		SpawnRam(prefabIndex, Param2RamVikingType(prefabIndex));
		return null;
	}

	/// <summary>
	/// Crew size equals the ram's prefab index (index - 1 + 1), so RAM_01 carries one viking and
	/// RAM_04 carries four. The ram is refused when the crew type's pool has fewer free items than
	/// that.
	/// </summary>
	public virtual SwarmItem SpawnRam(int prefabIndex, VikingType vikingType)
	{
		int crewSize = prefabIndex - UnityScript.Lang.UnityBuiltins.parseInt(1) + 1;
		if (AvailableItems((int)vikingType) < crewSize)
		{
			return null;
		}
		Ram ram = ActivateItem(prefabIndex) as Ram;
		if (ram)
		{
			ram.pickObj = ramPickObj;
			if (ram.pickObj == PickObjMgr.PickObjectPropType.PICK_OBJ_NONE && !RuntimeServices.EqualityOperator(type2Reward, null) && prefabIndex < type2Reward.Length)
			{
				ram.pickObj = type2Reward[prefabIndex];
			}
			ram.spawnPoint = this;
			// For rams, the left-border placement subtracts 1.25 after the cap, whereas GetInitPos
			// subtracts 1.75 before it. With leftMostX 3 and a cap of 1, a ram starts at x -0.25
			// and a warrior at x 1.
			if (defTypeData.spawnAtLeftBorder)
			{
				Vector3 vector = default(Vector3);
				vector.x = Mathf.Min(InputMgr.instance.leftMostX, defTypeData.maxLeftBorderX);
				vector.x -= 1.25f;
				vector.y = SceneDefs.instance.GetFloorHeight(vector.x);
				vector.z = defSpawnPos.z;
				ram.Initialize(vector);
			}
			else
			{
				ram.Initialize(defSpawnPos);
			}
			TypeInitPosData typeInitPosData = instance.Type2InitPosData(vikingType);
			bool forceDefInitPos = typeInitPosData.forceDefInitPos;
			// Crew members are forced to defSpawnPos while they spawn, so they don't advance their
			// type's position cursor. The previous flag is restored afterwards.
			typeInitPosData.forceDefInitPos = true;
			for (int i = 0; i < crewSize; i++)
			{
				ram.AddViking(WarriorSpawn((int)vikingType, false) as Viking);
			}
			typeInitPosData.forceDefInitPos = forceDefInitPos;
			ram.threatLevel = (float)crewSize * ConstData.instance.ramArmorFactor * GetMeanArmor();
			SceneDefs.instance.AddThreat(ram.threatLevel);
			InitializeRam(ram);
			return ram;
		}
		return null;
	}

	public virtual SwarmItem WarriorSpawn(int prefabIndex)
	{
		return WarriorSpawn(prefabIndex, false, null, false, Vector3.zero);
	}

	public virtual SwarmItem WarriorSpawn(int prefabIndex, bool enableCamouflage)
	{
		return WarriorSpawn(prefabIndex, enableCamouflage, null, false, Vector3.zero);
	}

	public virtual SwarmItem WarriorSpawn(int prefabIndex, bool enableCamouflage, SwarmItem item)
	{
		WarriorSpawn(prefabIndex, enableCamouflage, item, false, Vector3.zero);
		return null;
	}

	/// <summary>
	/// Handles only the ground warrior indexes 0, 8 to 12 and 14, and only Viking results;
	/// everything else gives null. The position comes from initPos when positionOverride is set,
	/// else from GetInitPos for the type. It is set before RecycleViking and InitializeViking
	/// reinitialize the viking.
	/// </summary>
	public virtual SwarmItem WarriorSpawn(int prefabIndex, bool enableCamouflage, SwarmItem item, bool positionOverride, Vector3 initPos)
	{
		SwarmItem swarmItem = ((!item) ? ActivateItem(prefabIndex) : item);
		switch (prefabIndex)
		{
		case 14:
		case 0:
		case 8:
		case 11:
		case 12:
		case 9:
		case 10:
		{
			if (swarmItem is Viking)
			{
				Viking viking = (Viking)swarmItem;
				viking.transform.position = ((!positionOverride) ? GetInitPos((VikingType)prefabIndex) : initPos);
				viking.spawnPoint = this;
				RecycleViking(viking);
				InitializeViking(viking);
				bool camouflageDue = false;
				SwarmItemManager swarmItemManager = SceneDefs.instance.camouflageMgr;
				// Camouflage countdown: with camouflageEnabled 3 and maxCamouflageCounter 3, the
				// first two eligible spawns count down to 1. The third reaches 0, gets camouflage
				// and resets the counter to 3. A maxCamouflageCounter of 0 stops camouflage after
				// the first one.
				if (enableCamouflage && camouflageEnabled > 0 && swarmItemManager != null)
				{
					camouflageEnabled--;
					if (camouflageEnabled <= 0)
					{
						camouflageDue = true;
						camouflageEnabled = maxCamouflageCounter;
					}
				}
				if (camouflageDue)
				{
					int candidateCount;
					// Candidates are the entries of camouflageList when it has any, else every
					// prefab of the camouflage manager.
					candidateCount = ((RuntimeServices.EqualityOperator(camouflageList, null) || camouflageList.Length <= 0) ? swarmItemManager.GetPrefabCount() : camouflageList.Length);
					nextCamouflagePrefabIndex = Mathf.Clamp(nextCamouflagePrefabIndex, 0, candidateCount - 1);
					// Tries candidates from nextCamouflagePrefabIndex onward, wrapping around, and
					// uses the first with a free item. If none has one, the viking gets no
					// camouflage.
					for (int i = 0; i < candidateCount; i++)
					{
						int prefabIndex2 = ((RuntimeServices.EqualityOperator(camouflageList, null) || camouflageList.Length <= 0) ? nextCamouflagePrefabIndex : ((int)camouflageList[nextCamouflagePrefabIndex]));
						if (swarmItemManager.AvailableItems(prefabIndex2) != 0)
						{
							Camouflage camouflage = (Camouflage)swarmItemManager.ActivateItem(prefabIndex2);
							camouflage.Initialize(viking);
							break;
						}
						nextCamouflagePrefabIndex++;
						if (nextCamouflagePrefabIndex >= candidateCount)
						{
							nextCamouflagePrefabIndex = 0;
						}
					}
					// Moves the next start ahead by a random 0 to candidateCount - 1 positions,
					// wrapped into range.
					nextCamouflagePrefabIndex += UnityEngine.Random.Range(0, candidateCount);
					nextCamouflagePrefabIndex %= candidateCount;
				}
				viking.ComputeThreatLevel();
				SceneDefs.instance.AddThreat(viking.threatLevel);
				SceneDefs.instance.AddSpawnedPoints(viking.GetPoints());
				GlobalObj.instance.TrophyOnSpawn(viking);
				return viking;
			}
			break;
		}
		}
		return null;
	}

	/// <summary>
	/// Resets per-spawn state. A viking not attached to a ram gets a type-dependent uniform x/y
	/// scale with z kept at 1; ram crews keep their scale. Every viking then gets its drop, the
	/// optional armor draw, a speed range and a fresh layer slot.
	/// </summary>
	public virtual void RecycleViking(Viking viking)
	{
		if (!viking.ram)
		{
			float scale = default(float);
			switch (viking.vikingType)
			{
			case VikingType.REGULAR_WARRIOR:
			case VikingType.BOMB_REGULAR_WARRIOR:
				scale = 1.2f;
				break;
			case VikingType.WEAK_WARRIOR:
				scale = 1.15f;
				break;
			case VikingType.FAST_WARRIOR:
				scale = 1f;
				break;
			case VikingType.RANGE_WARRIOR:
			case VikingType.STRONG_WARRIOR:
			case VikingType.BOMB_STRONG_WARRIOR:
				scale = 1.35f;
				break;
			default:
				scale = 1f;
				break;
			}
			viking.scale = new Vector3(scale, scale, 1f);
			viking.trans.localScale = viking.scale;
		}
		pickObjCounter++;
		pickObjCounter = 0;
		// Same drop rule as DefVikingSpawn, but the fallback table is indexed by the viking's own
		// type.
		viking.pickObj = pickObj;
		if (viking.pickObj == PickObjMgr.PickObjectPropType.PICK_OBJ_NONE && !RuntimeServices.EqualityOperator(type2Reward, null) && (int)viking.vikingType < type2Reward.Length)
		{
			viking.pickObj = type2Reward[(int)viking.vikingType];
		}
		if (vikingMinArmor >= 0 && vikingMaxArmor >= 0)
		{
			viking.armor = UnityScript.Lang.UnityBuiltins.parseFloat(UnityEngine.Random.Range(vikingMinArmor, vikingMaxArmor));
		}
		viking.InitMovSpeed(0f - movSpeedOffset, movSpeedOffset);
		viking.SetSlot(GetSlot());
	}

	/// <summary>
	/// The pool's frame update runs only while GlobalObj allows manager updates.
	/// </summary>
	public override void Update()
	{
		if (GlobalObj.instance.mgrUpdate)
		{
			FrameUpdate();
		}
	}

	/// <summary>
	/// Spawn timers run after the pool's late update, and only while SceneDefs exists and manager
	/// updates are on.
	/// </summary>
	public override void LateUpdate()
	{
		if (!GlobalObj.instance.mgrUpdate || !SceneDefs.instance)
		{
			return;
		}
		FrameLateUpdate();
		if (!spawnDisabled)
		{
			UpdatePrefabData();
			UpdateVehiclePrefabData();
		}
	}

	/// <summary>
	/// One timer per entry: deltaTime accumulates in fLastTime, and once it reaches fNextSpawn the
	/// budget is spent and the prefab spawned. The timer then restarts with a new interval from
	/// [fSpawnMinTime, fSpawnMaxTime], e.g. 2 to 4 seconds. An entry spawns at most once per frame.
	/// The budget drops before SpawnPrefab runs, so a refused spawn still uses it up.
	/// </summary>
	public virtual void UpdatePrefabData()
	{
		for (int i = 0; i < prefabData.Length; i++)
		{
			if (prefabData[i].spawnDisabled || prefabData[i].maxSpawnCount == 0)
			{
				continue;
			}
			prefabData[i].fLastTime += Time.deltaTime;
			if (!(prefabData[i].fLastTime < prefabData[i].fNextSpawn))
			{
				if (prefabData[i].maxSpawnCount > 0)
				{
					prefabData[i].maxSpawnCount--;
				}
				prefabData[i].fLastTime = 0f;
				prefabData[i].fNextSpawn = UnityEngine.Random.Range(prefabData[i].fSpawnMinTime, prefabData[i].fSpawnMaxTime);
				SpawnPrefab(i);
			}
		}
	}

	/// <summary>
	/// Vehicle counterpart of UpdatePrefabData, with the same budget and timer rules.
	/// </summary>
	public virtual void UpdateVehiclePrefabData()
	{
		for (int i = 0; i < vehiclePrefabData.Length; i++)
		{
			if (vehiclePrefabData[i].spawnDisabled || vehiclePrefabData[i].maxSpawnCount == 0)
			{
				continue;
			}
			vehiclePrefabData[i].fLastTime += Time.deltaTime;
			if (!(vehiclePrefabData[i].fLastTime < vehiclePrefabData[i].fNextSpawn))
			{
				if (vehiclePrefabData[i].maxSpawnCount > 0)
				{
					vehiclePrefabData[i].maxSpawnCount--;
				}
				vehiclePrefabData[i].fLastTime = 0f;
				vehiclePrefabData[i].fNextSpawn = UnityEngine.Random.Range(vehiclePrefabData[i].fSpawnMinTime, vehiclePrefabData[i].fSpawnMaxTime);
				SpawnVehicle(i);
			}
		}
	}

	public virtual bool ValidVehiclePrefab(int prefabId)
	{
		return vehiclePrefab[prefabId] != null;
	}

	/// <summary>
	/// Slot 0 is the catapult, spawned through its crewman (pool prefab 6). Slots 18 and 21 run
	/// without a pusher. All other slots go through PushVehicleSpawn, which gives null for a
	/// NO_PUSH slot.
	/// </summary>
	public virtual Vehicle SpawnVehicle(int prefabId)
	{
		if (!ValidVehiclePrefab(prefabId))
		{
			Debug.Log(RuntimeServices.op_Addition(RuntimeServices.op_Addition("-----------------------------------------\nWARNING!!!!!! Vehicle prefab ", prefabId.ToString()), " is missing!!!!!!!!!\n\n\n\n\n"));
			return null;
		}
		Vehicle vehicle = null;
		if (prefabId == 0)
		{
			VikingCatapult vikingCatapult = VikingCatapultSpawn(6) as VikingCatapult;
			vehicle = (vikingCatapult ? vikingCatapult.catapult : null);
		}
		else
		{
			vehicle = ((prefabId != 18 && prefabId != 21) ? PushVehicleSpawn(prefabId) : NoPusherVehicleSpawn(prefabId));
		}
		return vehicle;
	}

	public virtual void ForAllVehicles(Action<Vehicle, object> delegateCB, object data)
	{
		for (int i = 0; i < (int)VehicleType.VEHICLE_COUNT; i++)
		{
			for (int j = 0; j < vehicleCount[i]; j++)
			{
				Vehicle vehicle = this.vehicle[i, j];
				if (vehicle != null)
				{
					delegateCB(vehicle, data);
				}
			}
		}
	}

	/// <summary>
	/// Walks each row from its end and destroys the vehicles' game objects; the table and counts
	/// are not changed here.
	/// </summary>
	public virtual void DestroyAllVehicles()
	{
		for (int i = 0; i < (int)VehicleType.VEHICLE_COUNT; i++)
		{
			for (int j = vehicleCount[i] - 1; j >= 0; j--)
			{
				Vehicle vehicle = this.vehicle[i, j];
				if (vehicle != null)
				{
					UnityEngine.Object.Destroy(vehicle.gameObject);
				}
			}
		}
	}

	/// <summary>
	/// Records the position's flags before returning the position.
	/// </summary>
	public virtual Vector3 GetSpawnPos(int i)
	{
		SpawnPosData spawnPos = SceneDefs.instance.GetSpawnPos(i);
		lastAlphaRange = spawnPos.alphaRange;
		lastUnderground = spawnPos.underground;
		return SceneDefs.instance.GetSpawnPos(i).spawnPos;
	}

	public virtual Vector3 ComputeSpawnPos(int i)
	{
		return (i >= 0 && i < SceneDefs.instance.GetSpawnPosCount()) ? GetSpawnPos(i) : defSpawnPos;
	}

	/// <summary>
	/// True when the index cannot address a scene spawn position: it is negative, or at or past the
	/// scene's count.
	/// </summary>
	public virtual bool DefaultInitPos(int _selectedInitPos)
	{
		bool result = _selectedInitPos < 0;
		if (!(_selectedInitPos < 0))
		{
			result = _selectedInitPos >= SceneDefs.instance.GetSpawnPosCount();
		}
		return result;
	}

	/// <summary>
	/// Falls back to defTypeData when the table is missing, shorter than the type, or has no entry
	/// for it.
	/// </summary>
	public virtual TypeInitPosData Type2InitPosData(VikingType type)
	{
		TypeInitPosData result;
		if (!RuntimeServices.EqualityOperator(type2InitPosData, null) && (int)type < type2InitPosData.Length)
		{
			TypeInitPosData typeInitPosData = type2InitPosData[(int)type];
			result = (typeInitPosData == null) ? defTypeData : typeInitPosData;
		}
		else
		{
			result = defTypeData;
		}
		return result;
	}

	/// <summary>
	/// Allocates the per-type table on first use. A RANDOM_FROM_LIST list starts on a rolled entry;
	/// every other mode starts at entry 0 with that entry's existing count.
	/// </summary>
	public virtual void SetType2InitPosData(VikingType type, TypeInitPosData data)
	{
		if (RuntimeServices.op_Equality(type2InitPosData, null) || type2InitPosData.Length <= 0)
		{
			type2InitPosData = new TypeInitPosData[(int)VikingType.VIKING_COUNT];
		}
		type2InitPosData[(int)type] = data;
		if (data.initPosMode == ListChangeMode.RANDOM_FROM_LIST)
		{
			RollInitPos(data);
		}
		else
		{
			data.currentInitPosIndex = 0;
			data.currentInitPosCount = 0;
		}
	}

	/// <summary>
	/// VIKING_COUNT is past the end of the table SetType2InitPosData allocates, so this reads
	/// defTypeData.
	/// </summary>
	public virtual Vector3 GetInitPos()
	{
		return GetInitPos(VikingType.VIKING_COUNT);
	}

	/// <summary>
	/// Priority order: forced default, left border, a valid selectedInitPos, then the list by
	/// initPosMode. It gives defSpawnPos when no list is set or the mode is unknown. Each call that
	/// goes through a list counts one spawn against the current entry, so calling it consumes a
	/// position.
	/// </summary>
	public virtual Vector3 GetInitPos(VikingType type)
	{
		TypeInitPosData typeInitPosData = Type2InitPosData(type);
		lastAlphaRange = false;
		lastUnderground = false;
		Vector3 result;
		if (typeInitPosData.forceDefInitPos)
		{
			result = defSpawnPos;
		}
		else if (typeInitPosData.spawnAtLeftBorder)
		{
			Vector3 vector = default(Vector3);
			// 1.75 units left of the player's leftmost x, capped by maxLeftBorderX, at the floor
			// height for that x.
			vector.x = Mathf.Min(InputMgr.instance.leftMostX - 1.75f, typeInitPosData.maxLeftBorderX);
			vector.y = SceneDefs.instance.GetFloorHeight(vector.x);
			vector.z = defSpawnPos.z;
			result = vector;
		}
		else if (!DefaultInitPos(typeInitPosData.selectedInitPos))
		{
			result = GetSpawnPos(typeInitPosData.selectedInitPos);
		}
		else
		{
			result = defSpawnPos;
			if (!RuntimeServices.EqualityOperator(typeInitPosData.initPosData, null) && typeInitPosData.initPosData.Length > 0)
			{
				int initPosIndex = 0;
				Vector3 spawnPos = default(Vector3);
				bool modeKnown = true;
				switch (typeInitPosData.initPosMode)
				{
				// Always the first entry; the cursor is not used.
				case ListChangeMode.NO_CHANGE:
					spawnPos = ComputeSpawnPos(typeInitPosData.initPosData[0].initPosIndex);
					break;
				// Uses the current entry; once it has been used count times, a new entry is
				// rolled.
				case ListChangeMode.RANDOM_FROM_LIST:
					initPosIndex = typeInitPosData.initPosData[typeInitPosData.currentInitPosIndex].initPosIndex;
					typeInitPosData.currentInitPosCount++;
					if (typeInitPosData.currentInitPosCount >= typeInitPosData.initPosData[typeInitPosData.currentInitPosIndex].count)
					{
						RollInitPos(typeInitPosData);
					}
					spawnPos = ComputeSpawnPos(initPosIndex);
					break;
				// Advances through the list and stays on the last entry once there. With counts 2
				// and 1 for entries A and B, the positions are A, A, B, B, B and so on. The next
				// entry's count is recomputed on arrival.
				case ListChangeMode.SEQUENCE:
					initPosIndex = typeInitPosData.initPosData[typeInitPosData.currentInitPosIndex].initPosIndex;
					typeInitPosData.currentInitPosCount++;
					if (typeInitPosData.currentInitPosCount >= typeInitPosData.initPosData[typeInitPosData.currentInitPosIndex].count && typeInitPosData.currentInitPosIndex < typeInitPosData.initPosData.Length - 1)
					{
						typeInitPosData.currentInitPosIndex++;
						typeInitPosData.initPosData[typeInitPosData.currentInitPosIndex].ComputeCount();
						typeInitPosData.currentInitPosCount = 0;
					}
					spawnPos = ComputeSpawnPos(initPosIndex);
					break;
				// Wraps to the first entry after the last; with counts 2 and 1 this gives A, A, B,
				// A, A, B. Counts are not recomputed here, so each entry keeps the count it last
				// had.
				case ListChangeMode.SEQUENCE_LOOP:
					initPosIndex = typeInitPosData.initPosData[typeInitPosData.currentInitPosIndex].initPosIndex;
					typeInitPosData.currentInitPosCount++;
					if (typeInitPosData.currentInitPosCount >= typeInitPosData.initPosData[typeInitPosData.currentInitPosIndex].count)
					{
						typeInitPosData.currentInitPosIndex++;
						typeInitPosData.currentInitPosCount = 0;
						if (typeInitPosData.currentInitPosIndex >= typeInitPosData.initPosData.Length)
						{
							typeInitPosData.currentInitPosIndex = 0;
						}
					}
					spawnPos = ComputeSpawnPos(initPosIndex);
					break;
				default:
					modeKnown = false;
					break;
				}
				if (modeKnown)
				{
					result = spawnPos;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Picks the first entry, excluding the last, whose weight is at or below a roll in [0, 1]; if
	/// none qualifies, the last entry is taken. With weights 0.7 and 0.3, a roll of 0.8 picks entry
	/// 0 and a roll of 0.5 picks entry 1. The chosen entry's count is recomputed and its use
	/// counter reset.
	/// </summary>
	public virtual void RollInitPos(TypeInitPosData typeData)
	{
		float roll = UnityEngine.Random.Range(0f, 1f);
		int i = 0;
		int last = typeData.initPosData.Length - 1;
		while (i < last)
		{
			if (!(roll < typeData.initPosData[i].weight))
			{
				typeData.currentInitPosIndex = i;
				typeData.initPosData[typeData.currentInitPosIndex].ComputeCount();
				typeData.currentInitPosCount = 0;
				return;
			}
			i++;
		}
		typeData.currentInitPosIndex = last;
		typeData.initPosData[typeData.currentInitPosIndex].ComputeCount();
		typeData.currentInitPosCount = 0;
	}

	/// <summary>
	/// Replaces the shared default list with a new array holding the same InitPosData objects, so
	/// their counts are shared with the caller's array. The cursor is then rolled or reset, as in
	/// SetType2InitPosData.
	/// </summary>
	public virtual void SetInitPosDataList(InitPosData[] initPosDataSetup, ListChangeMode listModeSetup)
	{
		if (RuntimeServices.EqualityOperator(defTypeData, null))
		{
			defTypeData = new TypeInitPosData();
		}
		defTypeData.initPosData = new InitPosData[initPosDataSetup.Length];
		for (int i = 0; i < defTypeData.initPosData.Length; i++)
		{
			defTypeData.initPosData[i] = initPosDataSetup[i];
		}
		defTypeData.initPosMode = listModeSetup;
		if (listModeSetup == ListChangeMode.RANDOM_FROM_LIST)
		{
			RollInitPos(defTypeData);
		}
		else
		{
			defTypeData.currentInitPosIndex = 0;
			defTypeData.currentInitPosCount = 0;
		}
	}

	/// <summary>
	/// Coroutine that applies the list after waitTime seconds of scaled time.
	/// </summary>
	public virtual IEnumerator WaitAndSetInitPosDataList(float waitTime, InitPosData[] initPosDataSetup, ListChangeMode listModeSetup)
	{
		yield return new WaitForSeconds(waitTime);
		SetInitPosDataList(initPosDataSetup, listModeSetup);
	}

	/// <summary>
	/// true places the default 5 units left of the scene's minimum x, and false uses the spawn
	/// point's x and z. Either way, y is the floor height at that x.
	/// </summary>
	public virtual void ComputeDefSpawnPos(bool spawnInScreenBorder)
	{
		if (spawnInScreenBorder)
		{
			defSpawnPos.x = SceneDefs.instance.vMinScene.x - 5f;
			defSpawnPos.y = SceneDefs.instance.GetFloorHeight(defSpawnPos.x);
		}
		else
		{
			defSpawnPos = base.transform.position;
			defSpawnPos.y = SceneDefs.instance.GetFloorHeight(base.transform.position.x);
		}
	}

	public virtual void DisableAllPrefabs()
	{
		DisableAllVikingPrefabs();
		DisableAllVehiclePrefabs();
	}

	public virtual void DisableAllVikingPrefabs()
	{
		for (int i = 0; i < prefabData.Length; i++)
		{
			prefabData[i].spawnDisabled = true;
		}
	}

	public virtual void DisableAllVehiclePrefabs()
	{
		for (int i = 0; i < vehiclePrefabData.Length; i++)
		{
			vehiclePrefabData[i].spawnDisabled = true;
		}
	}

	/// <summary>
	/// Disables every viking timer except the one for vType, which is enabled.
	/// </summary>
	public virtual void DisableAllPrefabsExcept(VikingType vType)
	{
		for (int i = 0; i < prefabData.Length; i++)
		{
			prefabData[i].spawnDisabled = i != UnityScript.Lang.UnityBuiltins.parseInt((int)vType);
		}
	}

	public virtual void SetupSpawn(SetupSpawnData setup)
	{
		SetupSpawn(setup.vikingType, setup.spawnDisabled, setup.fSpawnMinTime, setup.fSpawnMaxTime, setup.maxSpawnCount);
	}

	/// <summary>
	/// Changes timing and budget only. fLastTime and fNextSpawn keep running, so the interval
	/// already drawn still governs the next spawn.
	/// </summary>
	public virtual void SetupSpawn(VikingType vikingType, bool disabled, float fSpawnMinTime, float fSpawnMaxTime, int maxSpawnCount)
	{
		PrefabData prefabData = this.prefabData[(int)vikingType];
		prefabData.spawnDisabled = disabled;
		prefabData.fSpawnMinTime = fSpawnMinTime;
		prefabData.fSpawnMaxTime = fSpawnMaxTime;
		prefabData.maxSpawnCount = maxSpawnCount;
	}

	public virtual void SetupVehicleSpawn(SetupVehicleSpawnData setup)
	{
		SetupVehicleSpawn(setup.vehicleType, setup.spawnDisabled, setup.fSpawnMinTime, setup.fSpawnMaxTime, setup.maxSpawnCount);
	}

	public virtual void SetupVehicleSpawn(VehicleType vehicleType, bool disabled, float fSpawnMinTime, float fSpawnMaxTime, int maxSpawnCount)
	{
		PrefabData prefabData = vehiclePrefabData[(int)vehicleType];
		prefabData.spawnDisabled = disabled;
		prefabData.fSpawnMinTime = fSpawnMinTime;
		prefabData.fSpawnMaxTime = fSpawnMaxTime;
		prefabData.maxSpawnCount = maxSpawnCount;
	}

	public virtual void SetupPrefabs(params PrefabSetupData[] prefabSetupData)
	{
		DoSetupPrefabs(prefabSetupData, prefabData);
	}

	public virtual void SetupVehiclePrefabs(PrefabSetupData[] prefabSetupData)
	{
		DoSetupPrefabs(prefabSetupData, vehiclePrefabData);
	}

	/// <summary>
	/// Applies each setup entry to the list slot named by its type. Enabled entries with a budget
	/// restart their timer with a fresh interval; other entries keep their timer values.
	/// </summary>
	public virtual void DoSetupPrefabs(PrefabSetupData[] prefabSetupData, PrefabData[] prefabDataList)
	{
		for (int i = 0; i < prefabSetupData.Length; i++)
		{
			PrefabData prefabData = prefabDataList[prefabSetupData[i].type];
			prefabData.spawnDisabled = prefabSetupData[i].spawnDisabled;
			prefabData.fSpawnMinTime = prefabSetupData[i].fSpawnMinTime;
			prefabData.fSpawnMaxTime = prefabSetupData[i].fSpawnMaxTime;
			prefabData.maxSpawnCount = prefabSetupData[i].maxSpawnCount;
			prefabData.param = prefabSetupData[i].param;
			if (!prefabData.spawnDisabled && prefabData.maxSpawnCount != 0)
			{
				prefabData.fLastTime = 0f;
				prefabData.fNextSpawn = UnityEngine.Random.Range(prefabData.fSpawnMinTime, prefabData.fSpawnMaxTime);
			}
		}
	}

	public virtual void SetupPrefabsEx(params PrefabSetupData[] prefabSetupData)
	{
		DoSetupPrefabsEx(prefabSetupData, prefabData);
	}

	public virtual void SetupVehiclePrefabsEx(PrefabSetupData[] prefabSetupData)
	{
		DoSetupPrefabsEx(prefabSetupData, vehiclePrefabData);
	}

	/// <summary>
	/// Like DoSetupPrefabs, but spreads the budget over a total time: fSpawnMinTime is the duration
	/// and fSpawnMaxTime the jitter width around the mean interval. Duration 60, width 4 and 10
	/// spawns give a mean of 6 and intervals in [4, 8]. Timing is rewritten only for entries that
	/// end up enabled with a non-zero budget.
	/// </summary>
	public virtual void DoSetupPrefabsEx(PrefabSetupData[] prefabSetupData, PrefabData[] prefabDataList)
	{
		for (int i = 0; i < prefabSetupData.Length; i++)
		{
			PrefabData prefabData = prefabDataList[prefabSetupData[i].type];
			prefabData.spawnDisabled = prefabSetupData[i].spawnDisabled;
			prefabData.maxSpawnCount = prefabSetupData[i].maxSpawnCount;
			prefabData.param = prefabSetupData[i].param;
			if (!prefabData.spawnDisabled && prefabData.maxSpawnCount != 0)
			{
				float meanInterval = prefabSetupData[i].fSpawnMinTime / (float)prefabData.maxSpawnCount;
				prefabData.fSpawnMinTime = meanInterval - prefabSetupData[i].fSpawnMaxTime * 0.5f;
				prefabData.fSpawnMaxTime = meanInterval + prefabSetupData[i].fSpawnMaxTime * 0.5f;
				prefabData.fLastTime = 0f;
				prefabData.fNextSpawn = UnityEngine.Random.Range(prefabData.fSpawnMinTime, prefabData.fSpawnMaxTime);
			}
		}
	}

	/// <summary>
	/// Waits up to waitTime seconds but stops early once the scene threat is at or below minThreat;
	/// a negative minThreat waits the full time. The check comes before the first frame's wait, so
	/// with minThreat 5 and threat 3 the setup is applied at once.
	/// </summary>
	public virtual IEnumerator WaitSetupPrefabsEx(float waitTime, PrefabSetupData[] prefabSetupData, float minThreat = 0f)
	{
		while (waitTime > 0f)
		{
			if (!(minThreat < 0f) && !(SceneDefs.instance.threatLevel > minThreat))
			{
				break;
			}
			waitTime -= Time.deltaTime;
			yield return null;
		}
		DoSetupPrefabsEx(prefabSetupData, prefabData);
	}

	/// <summary>
	/// Vehicle counterpart of WaitSetupPrefabsEx, with minThreat required.
	/// </summary>
	public virtual IEnumerator WaitSetupVehiclePrefabsEx(float waitTime, PrefabSetupData[] prefabSetupData, float minThreat)
	{
		while (waitTime > 0f)
		{
			if (!(minThreat < 0f) && !(SceneDefs.instance.threatLevel > minThreat))
			{
				break;
			}
			waitTime -= Time.deltaTime;
			yield return null;
		}
		DoSetupPrefabsEx(prefabSetupData, vehiclePrefabData);
	}

	public virtual void WaitAndSpawn(float waitTime, VikingType vikingType)
	{
		WaitAndSpawn(waitTime, vikingType, 1, -1f, -1f);
	}

	/// <summary>
	/// Schedules through the timer rather than spawning directly. The entry is enabled, its first
	/// spawn falls due after waitTime, and its budget becomes spawnCount. Negative interval
	/// arguments keep the entry's intervals. The spawn therefore happens in UpdatePrefabData and
	/// depends on spawnDisabled and on manager updates.
	/// </summary>
	public virtual void WaitAndSpawn(float waitTime, VikingType vikingType, int spawnCount, float fSpawnMinTime, float fSpawnMaxTime)
	{
		PrefabData prefabData = this.prefabData[(int)vikingType];
		prefabData.spawnDisabled = false;
		prefabData.fLastTime = 0f;
		prefabData.fNextSpawn = waitTime;
		prefabData.maxSpawnCount = spawnCount;
		if (!(fSpawnMinTime < 0f))
		{
			prefabData.fSpawnMinTime = fSpawnMinTime;
		}
		if (!(fSpawnMaxTime < 0f))
		{
			prefabData.fSpawnMaxTime = fSpawnMaxTime;
		}
	}

	/// <summary>
	/// Swaps the default drop for this one spawn only. Warriors and default-path characters,
	/// including ram crews, read pickObj. The ram itself takes ramPickObj, and the airborne paths
	/// set no drop.
	/// </summary>
	public virtual IEnumerator WaitAndSpawnReward(float waitTime, VikingType vikingType, PickObjMgr.PickObjectPropType reward)
	{
		while (waitTime > 0f)
		{
			waitTime -= Time.deltaTime;
			yield return null;
		}
		PickObjMgr.PickObjectPropType bakPickObj = pickObj;
		pickObj = reward;
		SpawnPrefab((int)vikingType);
		pickObj = bakPickObj;
	}

	/// <summary>
	/// Skipped when the box carrier pool is full. The speed multiplier is applied after
	/// PostInitializeAirborne has set the curve speed.
	/// </summary>
	public virtual IEnumerator WaitAndSpawnBoxCarrier(float waitTime, Box.Reward[] box, float speedMult)
	{
		while (waitTime > 0f)
		{
			waitTime -= Time.deltaTime;
			yield return null;
		}
		if (!IsFull(7))
		{
			Airborne airborne = SpawnAirborneBox(7, null, box) as Airborne;
			if (airborne)
			{
				airborne.curveSpeed = airborne.curveSpeed * speedMult;
			}
		}
	}

	/// <summary>
	/// Counts only positive budgets. Unlimited (-1) entries are ignored, so this can be false while
	/// such entries still spawn.
	/// </summary>
	public virtual bool ArePooledCharsLeft()
	{
		for (int i = 0; i < prefabData.Length; i++)
		{
			if (!prefabData[i].spawnDisabled && prefabData[i].maxSpawnCount > 0)
			{
				return true;
			}
		}
		return false;
	}

	public virtual int GetPooledCharsLeft()
	{
		int charsLeft = 0;
		for (int i = 0; i < prefabData.Length; i++)
		{
			if (!prefabData[i].spawnDisabled && prefabData[i].maxSpawnCount > 0)
			{
				charsLeft += prefabData[i].maxSpawnCount;
			}
		}
		return charsLeft;
	}

	public virtual int GetPooledVehiclesLeft()
	{
		int vehiclesLeft = 0;
		for (int i = 0; i < vehiclePrefabData.Length; i++)
		{
			if (!vehiclePrefabData[i].spawnDisabled && vehiclePrefabData[i].maxSpawnCount > 0)
			{
				vehiclesLeft += vehiclePrefabData[i].maxSpawnCount;
			}
		}
		return vehiclesLeft;
	}

	/// <summary>
	/// Finishes when no enabled entry in either list has a positive budget left; unlimited entries
	/// never hold it up.
	/// </summary>
	public virtual IEnumerator WaitForEmpty()
	{
		while (GetPooledCharsLeft() != 0 || GetPooledVehiclesLeft() != 0)
		{
			yield return null;
		}
	}

	public virtual IEnumerator WaitForEmptyChars()
	{
		while (GetPooledCharsLeft() != 0)
		{
			yield return null;
		}
	}

	public virtual IEnumerator WaitForEmptyVehicles()
	{
		while (GetPooledVehiclesLeft() != 0)
		{
			yield return null;
		}
	}

	/// <summary>
	/// Spawns directly after the wait, bypassing vehiclePrefabData.
	/// </summary>
	public virtual IEnumerator WaitAndSpawnVehicle(float time, VehicleType type)
	{
		yield return new WaitForSeconds(time);
		SpawnVehicle((int)type);
	}

	public virtual void SetType2Reward(VikingType type, PickObjMgr.PickObjectPropType reward)
	{
		InitializeType2Reward();
		type2Reward[(int)type] = reward;
	}

	/// <summary>
	/// Allocates a table full of PICK_OBJ_NONE when it is missing or shorter than VIKING_COUNT; an
	/// existing full table keeps its values.
	/// </summary>
	public virtual void InitializeType2Reward()
	{
		if (RuntimeServices.op_Equality(type2Reward, null) || type2Reward.Length < (int)VikingType.VIKING_COUNT)
		{
			type2Reward = new PickObjMgr.PickObjectPropType[(int)VikingType.VIKING_COUNT];
			for (int i = 0; i < (int)VikingType.VIKING_COUNT; i++)
			{
				type2Reward[i] = PickObjMgr.PickObjectPropType.PICK_OBJ_NONE;
			}
		}
	}

	/// <summary>
	/// Walks airborneRockData with the same mode rules as GetInitPos and advances its cursor on
	/// each call. An empty or missing list, or an unknown mode, gives AIRBORNE_ROCK.
	/// </summary>
	public virtual AirborneProjectile GetAirborneRock()
	{
		if (!RuntimeServices.EqualityOperator(airborneRockData, null) && airborneRockData.Length > 0)
		{
			AirborneProjectile airborneProjectile = AirborneProjectile.AIRBORNE_ROCK;
			AirborneProjectile result = default(AirborneProjectile);
			bool modeKnown = true;
			switch (airborneRockMode)
			{
			case ListChangeMode.NO_CHANGE:
				result = airborneRockData[0].airborneRock;
				break;
			case ListChangeMode.RANDOM_FROM_LIST:
				airborneProjectile = airborneRockData[currentAirborneRockIndex].airborneRock;
				currentAirborneRockCount++;
				if (currentAirborneRockCount >= airborneRockData[currentAirborneRockIndex].count)
				{
					RollAirborneRock();
				}
				result = airborneProjectile;
				break;
			case ListChangeMode.SEQUENCE:
				airborneProjectile = airborneRockData[currentAirborneRockIndex].airborneRock;
				currentAirborneRockCount++;
				if (currentAirborneRockCount >= airborneRockData[currentAirborneRockIndex].count && currentAirborneRockIndex < airborneRockData.Length - 1)
				{
					currentAirborneRockIndex++;
					airborneRockData[currentAirborneRockIndex].ComputeCount();
					currentAirborneRockCount = 0;
				}
				result = airborneProjectile;
				break;
			case ListChangeMode.SEQUENCE_LOOP:
				airborneProjectile = airborneRockData[currentAirborneRockIndex].airborneRock;
				currentAirborneRockCount++;
				if (currentAirborneRockCount >= airborneRockData[currentAirborneRockIndex].count)
				{
					currentAirborneRockIndex++;
					currentAirborneRockCount = 0;
					if (currentAirborneRockIndex >= airborneRockData.Length)
					{
						currentAirborneRockIndex = 0;
					}
				}
				result = airborneProjectile;
				break;
			default:
				modeKnown = false;
				break;
			}
			if (modeKnown)
			{
				return result;
			}
		}
		return AirborneProjectile.AIRBORNE_ROCK;
	}

	/// <summary>
	/// Same weight rule as RollInitPos, applied to the projectile list.
	/// </summary>
	public virtual void RollAirborneRock()
	{
		float roll = UnityEngine.Random.Range(0f, 1f);
		int i = 0;
		int last = airborneRockData.Length - 1;
		while (i < last)
		{
			if (!(roll < airborneRockData[i].weight))
			{
				currentAirborneRockIndex = i;
				airborneRockData[currentAirborneRockIndex].ComputeCount();
				currentAirborneRockCount = 0;
				return;
			}
			i++;
		}
		currentAirborneRockIndex = last;
		airborneRockData[currentAirborneRockIndex].ComputeCount();
		currentAirborneRockCount = 0;
	}

	/// <summary>
	/// Copies the entry references into a new array and starts the cursor: rolled for
	/// RANDOM_FROM_LIST, else at entry 0.
	/// </summary>
	public virtual void SetAirborneRockDataList(AirborneRockData[] airborneRockDataSetup, ListChangeMode listModeSetup)
	{
		airborneRockData = new AirborneRockData[airborneRockDataSetup.Length];
		for (int i = 0; i < airborneRockData.Length; i++)
		{
			airborneRockData[i] = airborneRockDataSetup[i];
		}
		airborneRockMode = listModeSetup;
		if (listModeSetup == ListChangeMode.RANDOM_FROM_LIST)
		{
			RollAirborneRock();
		}
		else
		{
			currentAirborneRockIndex = 0;
			currentAirborneRockCount = 0;
		}
	}

	public virtual IEnumerator WaitAndSetAirborneRockDataList(float waitTime, AirborneRockData[] airborneRockDataSetup, ListChangeMode listModeSetup)
	{
		yield return new WaitForSeconds(waitTime);
		SetAirborneRockDataList(airborneRockDataSetup, listModeSetup);
	}

	/// <summary>
	/// Polls once per frame and finishes only when the registered vehicle count equals i exactly.
	/// </summary>
	public virtual IEnumerator WaitForVehicleCount(int i)
	{
		while (i != totalVehicleCount)
		{
			yield return null;
		}
	}

	/// <summary>
	/// True when the pool slot for this type has a prefab.
	/// </summary>
	public virtual bool HasViking(VikingType type)
	{
		return itemPrefabs[(int)type].prefab != null;
	}

	/// <summary>
	/// Sums weight times remaining budget over positive budgets. 3 REGULAR_WARRIOR (weight 2) and 2
	/// LARGE_VIKING (weight 10) give 26. Unlimited entries add nothing.
	/// </summary>
	public virtual float ComputePotentialThreat()
	{
		float threat = 0f;
		for (int i = 0; i < prefabData.Length; i++)
		{
			int maxSpawnCount = prefabData[i].maxSpawnCount;
			if (maxSpawnCount > 0)
			{
				threat += (float)(potentialThreat[i] * maxSpawnCount);
			}
		}
		return threat;
	}

	public virtual void EnableSpawnAtLeftBorder()
	{
		EnableSpawnAtLeftBorder(float.MaxValue);
	}

	/// <summary>
	/// Applies only to the shared default state; types with their own TypeInitPosData are
	/// unaffected.
	/// </summary>
	public virtual void EnableSpawnAtLeftBorder(float maxX)
	{
		defTypeData.spawnAtLeftBorder = true;
		defTypeData.maxLeftBorderX = maxX;
	}

	public virtual void DisableSpawnAtLeftBorder()
	{
		defTypeData.spawnAtLeftBorder = false;
	}

	private void InitSpawnCounter()
	{
		prefabSpawnCount = 0;
		for (int i = 0; i < spawnCount.Length; i++)
		{
			spawnCount[i] = 0;
		}
	}

	/// <summary>
	/// Counts every activation request, in total and per prefab index, before handing it to the
	/// pool.
	/// </summary>
	public override SwarmItem ActivateItem(int itemPrefabIndex)
	{
		prefabSpawnCount++;
		spawnCount[itemPrefabIndex]++;
		return base.ActivateItem(itemPrefabIndex);
	}

	public virtual int GetSpawnCount()
	{
		return prefabSpawnCount;
	}

	public virtual int GetVehicleSpawnCount()
	{
		return spawnedVehicles;
	}

	/// <summary>
	/// Vehicles count by instantiation and pooled characters by activation, so a pushed vehicle
	/// adds one to each.
	/// </summary>
	public virtual int GetTotalSpawnCount()
	{
		return GetVehicleSpawnCount() + GetSpawnCount();
	}

	/// <summary>
	/// A null list gives the total; a type listed twice is counted twice.
	/// </summary>
	public virtual int GetSpawnCount(VikingType[] types)
	{
		if (RuntimeServices.op_Equality(types, null))
		{
			return GetSpawnCount();
		}
		int count = 0;
		for (int i = 0; i < types.Length; i++)
		{
			count += spawnCount[(int)types[i]];
		}
		return count;
	}

	/// <summary>
	/// Does nothing without a progress bar that has states. Otherwise it totals the vikings of all
	/// waves and collects, in a fixed order, which of eight ground types appear. Then it starts
	/// state 0 counting toward targetProgress.
	/// </summary>
	public virtual void SetProgressBarWaves(WaveSpawner.WaveData[] waves, float targetProgress = 1f)
	{
		if (!(GlobalObj.instance != null) || !(GlobalObj.instance.progressBar != null) || GlobalObj.instance.progressBar.GetStateCount() <= 0)
		{
			return;
		}
		int vikingCount = Util.ComputeVikingCountFromWaves(waves);
		bool[] present = new bool[(int)VikingType.VIKING_COUNT];
		for (int i = 0; i < present.Length; i++)
		{
			present[i] = false;
		}
		for (int i = 0; i < waves.Length; i++)
		{
			WaveSpawner.WaveData waveData = waves[i];
			if (waveData.regularWarriorCount > 0)
			{
				present[(int)VikingType.REGULAR_WARRIOR] = true;
			}
			if (waveData.fastWarriorCount > 0)
			{
				present[(int)VikingType.FAST_WARRIOR] = true;
			}
			if (waveData.fastWarriorCount > 0)
			{
				present[(int)VikingType.STRONG_WARRIOR] = true;
			}
			if (waveData.rangeWarriorCount > 0)
			{
				present[(int)VikingType.RANGE_WARRIOR] = true;
			}
			if (waveData.bombStrongWarriorCount > 0)
			{
				present[(int)VikingType.BOMB_STRONG_WARRIOR] = true;
			}
			if (waveData.bombRegularWarriorCount > 0)
			{
				present[(int)VikingType.BOMB_REGULAR_WARRIOR] = true;
			}
			if (waveData.largeVikingCount > 0)
			{
				present[(int)VikingType.LARGE_VIKING] = true;
			}
			if (waveData.weakWarriorCount > 0)
			{
				present[(int)VikingType.WEAK_WARRIOR] = true;
			}
		}
		int typeCount = 0;
		for (int i = 0; i < present.Length; i++)
		{
			if (present[i])
			{
				typeCount++;
			}
		}
		VikingType[] presentTypes = new VikingType[typeCount];
		typeCount = 0;
		if (present[(int)VikingType.REGULAR_WARRIOR])
		{
			presentTypes[typeCount++] = VikingType.REGULAR_WARRIOR;
		}
		if (present[(int)VikingType.FAST_WARRIOR])
		{
			presentTypes[typeCount++] = VikingType.FAST_WARRIOR;
		}
		if (present[(int)VikingType.STRONG_WARRIOR])
		{
			presentTypes[typeCount++] = VikingType.STRONG_WARRIOR;
		}
		if (present[(int)VikingType.RANGE_WARRIOR])
		{
			presentTypes[typeCount++] = VikingType.RANGE_WARRIOR;
		}
		if (present[(int)VikingType.BOMB_STRONG_WARRIOR])
		{
			presentTypes[typeCount++] = VikingType.BOMB_STRONG_WARRIOR;
		}
		if (present[(int)VikingType.BOMB_REGULAR_WARRIOR])
		{
			presentTypes[typeCount++] = VikingType.BOMB_REGULAR_WARRIOR;
		}
		if (present[(int)VikingType.LARGE_VIKING])
		{
			presentTypes[typeCount++] = VikingType.LARGE_VIKING;
		}
		if (present[(int)VikingType.WEAK_WARRIOR])
		{
			presentTypes[typeCount++] = VikingType.WEAK_WARRIOR;
		}
		GlobalObj.instance.progressBar.GetState(0).StartVikingCount(vikingCount, presentTypes, targetProgress);
	}

	/// <summary>
	/// Time-based variant: the bar's duration is the sum of every wave's estimated time.
	/// </summary>
	public virtual void SetProgressBarWavesTime(WaveSpawner.WaveData[] waves, float targetProgress)
	{
		if (GlobalObj.instance != null && GlobalObj.instance.progressBar != null && GlobalObj.instance.progressBar.GetStateCount() > 0)
		{
			int vikingCount = Util.ComputeVikingCountFromWaves(waves);
			float totalTime = 0f;
			for (int i = 0; i < waves.Length; i++)
			{
				totalTime += waves[i].TimeEstimation();
			}
			GlobalObj.instance.progressBar.GetState(0).StartTime(totalTime, targetProgress);
		}
	}

	/// <summary>
	/// The duration is the longest expected run of any entry, count times mean interval; 10 spawns
	/// at 2 to 4 seconds give 30. An empty list passes -1.
	/// </summary>
	public virtual void SetProgressBarTime(PrefabSetupData[] prefabSetupData, float targetProgress)
	{
		if (!(GlobalObj.instance != null) || !(GlobalObj.instance.progressBar != null) || GlobalObj.instance.progressBar.GetStateCount() <= 0)
		{
			return;
		}
		float longest = -1f;
		for (int i = 0; i < prefabSetupData.Length; i++)
		{
			float meanInterval = (prefabSetupData[i].fSpawnMinTime + prefabSetupData[i].fSpawnMaxTime) * 0.5f;
			float duration = (float)prefabSetupData[i].maxSpawnCount * meanInterval;
			if (!(duration <= longest))
			{
				longest = duration;
			}
		}
		GlobalObj.instance.progressBar.GetState(0).StartTime(longest, targetProgress);
	}

	/// <summary>
	/// Matches DoSetupPrefabsEx, where fSpawnMinTime is an entry's total duration, so the bar runs
	/// for the longest of those durations.
	/// </summary>
	public virtual void SetProgressBarTimeEx(PrefabSetupData[] prefabSetupData, float targetProgress = 1f)
	{
		if (!(GlobalObj.instance != null) || !(GlobalObj.instance.progressBar != null) || GlobalObj.instance.progressBar.GetStateCount() <= 0)
		{
			return;
		}
		float longest = -1f;
		for (int i = 0; i < prefabSetupData.Length; i++)
		{
			float fSpawnMinTime = prefabSetupData[i].fSpawnMinTime;
			if (!(fSpawnMinTime <= longest))
			{
				longest = fSpawnMinTime;
			}
		}
		GlobalObj.instance.progressBar.GetState(0).StartTime(longest, targetProgress);
	}
}
