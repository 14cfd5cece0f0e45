/*
 * Spawns waves of enemies from pooled prefabs and fills them with individual vikings. Each frame,
 * LateUpdate advances a timer for each PrefabData entry; when a timer expires, DefSpawn activates
 * a pooled Wave. InitializeWave then asks VikingSpawnPoint.instance for one viking per slot and
 * re-initialises the wave. SpawnWarriorWave builds a WarriorWave from per-type counts in the same
 * way. Both paths check that enough vikings of each type are available before spawning any, and
 * switch camouflage off on the spawn point while filling the wave. A single instance is kept in
 * the static field; duplicates remove themselves in Awake.
 */
using System;
using UnityEngine;

[Serializable]
public class WaveSpawner : SwarmItemManager {

	[NonSerialized]
	public	static	WaveSpawner			instance;
	public	bool						spawnDisabled;
		
	/// <summary>
	/// One timer and spawn budget per prefab index; the same index selects the pool that
	/// ActivateItem and IsFull use.
	/// </summary>
	public PrefabData[]	prefabData;

	//------------------------------------------------

	[Serializable]
	public enum VikingType {
		AIRBORNE_WAVE,
		WAVE_COUNT,
	}

	//------------------------------------------------

	[Serializable]
	public class PrefabData {
		public	string		name;
		public	bool		spawnDisabled;
				
		[HideInInspector]
		public float	fNextSpawn;
		[HideInInspector]
		public	float	fLastTime;
		public	float	fSpawnMinTime;
		public	float	fSpawnMaxTime;
		/// <summary>
		/// Zero stops spawning, a positive value counts down by one per timed spawn, and a negative
		/// value never decreases, so spawning continues without limit.
		/// </summary>
		public	int		spawnCount;
		public	PickObjMgr.PickObjectPropType	pickObj;

		public PrefabData() {
			fSpawnMaxTime	= 1f;
			spawnCount		= 1;
			pickObj			= PickObjMgr.PickObjectPropType.PICK_OBJ_NONE;
		}
	};
	
	public override void Awake() {		
		// A second spawner removes its child objects and its own component, leaving the first one
		// as instance.
		if( instance ) {
			Util.DestroyOffspring( gameObject );
			Destroy( this );
		}
		else {
			Initialize();
			instance = this;
		}
	}

	public override void OnDestroy() {
		// Only the registered instance clears the field, so a destroyed duplicate does not erase
		// it.
		if( instance == this )
			instance = null;
	}

	public override void Initialize()
	{
		base.Initialize ();
	
		for( int i=0; i<prefabData.Length; i++ ) {
			prefabData[ i ].fLastTime = 0;
			prefabData[ i ].fNextSpawn = UnityEngine.Random.Range( prefabData[ i ].fSpawnMinTime, prefabData[ i ].fSpawnMaxTime );
		}
	}

	public virtual Wave SpawnWave( int prefabIndex ) {
		// IsFull is checked first, so a full pool returns null without touching the timers.
		return IsFull( prefabIndex ) ? null : DefSpawn( prefabIndex ) as Wave;
	}
	
	public virtual Wave DefSpawn( int prefabIndex ) {
		return DefSpawn( prefabIndex, null ) as Wave;
	}

	public virtual Wave DefSpawn( int prefabIndex, SwarmItem item ) {
		// Timers are reset here, so a spawn refused by IsFull leaves the timer expired and
		// LateUpdate tries again on the next frame.
		prefabData[ prefabIndex ].fLastTime = 0;
		prefabData[ prefabIndex ].fNextSpawn = UnityEngine.Random.Range( prefabData[ prefabIndex ].fSpawnMinTime, prefabData[ prefabIndex ].fSpawnMaxTime );
		
		// A caller-supplied item is reused; otherwise one is taken from this index's pool.
		// Anything that is not a Wave yields null.
		SwarmItem swarmItem = item ? item : ActivateItem( prefabIndex );
		
		Wave wave = swarmItem as Wave;
		
		if( ! wave )
			return null;
		
		return InitializeWave( wave, prefabData[ prefabIndex ].pickObj );
	}
	
	public static Wave InitializeWave( Wave pWave, PickObjMgr.PickObjectPropType pickObj ) {
		// VIKING_COUNT acts as "no forced type", so each item type keeps its own viking kind.
		return InitializeWave( pWave, pickObj, VikingSpawnPoint.VikingType.VIKING_COUNT, Vector3.zero );
	}

	public static Wave InitializeWave( Wave pWave, PickObjMgr.PickObjectPropType pickObj, VikingSpawnPoint.VikingType forceVikingType, Vector3 offset ) {
		int count		= pWave.objects.Length;
		int typeCount	= pWave.GetItemTypeCount();
		
		{
			// Availability is checked for every type before any viking is spawned, so a shortage
			// kills the already-activated wave instead of leaving it half filled.
			for( int i=0; i<typeCount; i++ ) {
				int cnt = pWave.GetItemTypeObjCount( i );
				if( cnt > 0 )
					if( VikingSpawnPoint.instance.AvailableItems( ( int ) ( forceVikingType == VikingSpawnPoint.VikingType.VIKING_COUNT ? pWave.GetItemType( i ) : forceVikingType ) ) < cnt ) {
						Debug.Log ( "WaveSpawner: Out of items in DefSpawn!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!" );
						pWave.RequestKill();
						return null;
					}
			}
		}

		// Put the spawner's status into a var, and then disable the spawner so as not to participate in a Wave's formation
		int  camouflageEnabled	= VikingSpawnPoint.instance.camouflageEnabled;
		// objIndex walks objects in type order: all vikings of type 0, then type 1, and so on.
		// objects must be at least as long as the summed per-type counts.
		int  objIndex			= 0;

		VikingSpawnPoint.instance.camouflageEnabled	= 0;

		for( int i=0; i<typeCount; i++ ) {
			for( int j=0; j<pWave.GetItemTypeObjCount( i ); j++ ) {
				pWave.objects[ objIndex ] = VikingSpawnPoint.instance.SpawnPrefab(
					( int ) ( forceVikingType == VikingSpawnPoint.VikingType.VIKING_COUNT ?
						pWave.GetItemType( i ) :
						forceVikingType
					)
				);
				
				objIndex++;
			}
		}

		// Restores the saved camouflage setting; there is no return between the save and here, so
		// the spawn point is not left with camouflage at zero.
		VikingSpawnPoint.instance.camouflageEnabled		= camouflageEnabled;
			
		// ReInit runs after objects are filled so the wave sets itself up around its new members;
		// for an AirborneWave this is where offset reaches each member's source and target
		// offsets.
		pWave.ReInit( offset );
		pWave.pickObj = pickObj;

		return pWave;
	}
	
	public virtual Wave SpawnPrefab( int prefabIndex ) {
		return IsFull( prefabIndex ) ? null : DefSpawn( prefabIndex );
	}
	
	public override void Update ()
	{
		FrameUpdate();
	}

	public override void LateUpdate () {
		// Nothing is spawned or updated while the global manager update is off or no SceneDefs
		// instance exists.
		if( ! GlobalObj.instance.mgrUpdate || ! SceneDefs.instance )
			return;
		
		base.FrameLateUpdate();

		// spawnDisabled on the spawner stops every prefab; the flag on a PrefabData stops only
		// that one.
		if( ! spawnDisabled ) {
			for( int i=0; i<prefabData.Length; i++ ) {
				if( ! prefabData[ i ].spawnDisabled && prefabData[ i ].spawnCount != 0 ) {
					// A timer only runs while its prefab is enabled, so disabling it pauses the
					// countdown rather than resetting it.
					prefabData[ i ].fLastTime += Time.deltaTime;
					
					if( prefabData[ i ].fLastTime >= prefabData[ i ].fNextSpawn ) {
						SpawnPrefab( i );

						if( prefabData[ i ].spawnCount > 0 )
							prefabData[ i ].spawnCount--;
					}
				}
			}
		}
	}

	[Serializable]
	public class WaveData {
		public	int		regularWarriorCount;
		public	int		fastWarriorCount;
		public	int		strongWarriorCount;
		public	int		rangeWarriorCount;
		public	int		bombStrongWarriorCount;
		public	int		bombRegularWarriorCount;
		public	int		largeVikingCount;
		public	int		weakWarriorCount;
		
		public	PickObjMgr.PickObjectPropType	pickObj;

		// speed variables set to default
		public	float	meanSpeed;
		public	float	meanSpeedVariation;
		public	float	spawnDelay;
		public	float	cohesionAccel;
		
		/// <summary>
		/// defaultsApplied makes the defaults apply only once: six regular warriors at speed 6, half a second
		/// apart, dropping a silver coin.
		/// </summary>
		public WaveData() {
			if( defaultsApplied )
				return;
			
			regularWarriorCount	= 6;
			pickObj				= PickObjMgr.PickObjectPropType.PICK_OBJ_COIN_SILVER;
			
			meanSpeed			= 6.0f;
			spawnDelay			= 0.5f;
			
			defaultsApplied = true;
		}
		
		/// <summary>
		/// Any argument left out takes its listed default, and every public field is then set from
		/// the arguments.
		/// </summary>
		public WaveData( int _regularWarriorCount, int _fastWarriorCount, int _strongWarriorCount = 0, int _rangeWarriorCount = 0, int _bombStrongWarriorCount = 0, int _bombRegularWarriorCount = 0, int _largeVikingCount = 0, int _weakWarriorCount = 0, PickObjMgr.PickObjectPropType _pickObj = PickObjMgr.PickObjectPropType.PICK_OBJ_NONE,
						 float	_meanSpeed = -1.0f, float _meanSpeedVariation = 0.0f, float _spawnDelay = 0.5f, float _cohesionAccel = 0.0f ) {
			if( ! defaultsApplied ) {
				defaultsApplied = true;
				
				regularWarriorCount	= 6;
				pickObj				= PickObjMgr.PickObjectPropType.PICK_OBJ_COIN_SILVER;
				
				meanSpeed			= 6.0f;
				spawnDelay			= 0.5f;
			}
			
			weakWarriorCount		= _weakWarriorCount;
			regularWarriorCount		= _regularWarriorCount;
			fastWarriorCount		= _fastWarriorCount;
			strongWarriorCount		= _strongWarriorCount;	
			rangeWarriorCount		= _rangeWarriorCount;	
			bombStrongWarriorCount	= _bombStrongWarriorCount;	
			bombRegularWarriorCount	= _bombRegularWarriorCount;	
			largeVikingCount		= _largeVikingCount;	
			pickObj					= _pickObj;	

			meanSpeed				= _meanSpeed;
			meanSpeedVariation		= _meanSpeedVariation;
			spawnDelay				= _spawnDelay;	
			cohesionAccel			= _cohesionAccel;	
		}
		
		public virtual int	VikingCount() {
			return weakWarriorCount + regularWarriorCount + fastWarriorCount + strongWarriorCount + rangeWarriorCount + bombStrongWarriorCount + bombRegularWarriorCount + largeVikingCount;
		}
		
		/// <summary>
		/// Total spawn time is count times delay: six regular and two fast warriors at 0.5 s give 8
		/// × 0.5 = 4 seconds.
		/// </summary>
		public virtual float TimeEstimation() {
			return ( float ) VikingCount() * spawnDelay;
		}
		
		private bool defaultsApplied;
	};

	public virtual WarriorWave SpawnWarriorWave( WaveData waveData ) {
		return SpawnWarriorWave(
			waveData.regularWarriorCount,
			waveData.fastWarriorCount,
			waveData.strongWarriorCount,
			waveData.rangeWarriorCount,
			waveData.bombStrongWarriorCount,
			waveData.bombRegularWarriorCount,
			waveData.largeVikingCount,
			waveData.weakWarriorCount,
			waveData.meanSpeed,
			waveData.meanSpeedVariation,
			waveData.spawnDelay,
			waveData.cohesionAccel,
			waveData.pickObj
		);
	}
	
	/// <summary>
	/// Uses the same speed, delay and cohesion values as the parameterless WaveData: mean speed 6,
	/// no variation, 0.5 s delay and no cohesion.
	/// </summary>
	public virtual WarriorWave SpawnWarriorWave( int regularWarriorCount, int fastWarriorCount, int strongWarriorCount, int rangeWarriorCount, int bombStrongWarriorCount, int bombRegularWarriorCount, int largeVikingCount, int weakWarriorCount, PickObjMgr.PickObjectPropType pickObj ) {
		return SpawnWarriorWave( regularWarriorCount, fastWarriorCount, strongWarriorCount, rangeWarriorCount, bombStrongWarriorCount, bombRegularWarriorCount, largeVikingCount, weakWarriorCount,
								6f,		// meanSpeed
								0f,		// meanSpeedVariation
								0.5f,	// spawnDelay
								0f,		// cohesionAccel
								pickObj
		);
	}

	public virtual WarriorWave SpawnWarriorWave( VikingSpawnPoint.VikingType[] itemType, PickObjMgr.PickObjectPropType pickObj ) {
		return SpawnWarriorWave( itemType,
								6f,		// meanSpeed
								0f,		// meanSpeedVariation
								0.5f,	// spawnDelay
								0f,		// cohesionAccel
								pickObj
		);
	}
		
	public virtual WarriorWave SpawnWarriorWave( int regularWarriorCount, int fastWarriorCount, int strongWarriorCount, int rangeWarriorCount, int bombStrongWarriorCount, int bombRegularWarriorCount, int largeVikingCount, int weakWarriorCount, float meanSpeed, float meanSpeedVariation, float spawnDelay, float cohesionAccel, PickObjMgr.PickObjectPropType pickObj ) {
		// Builds one type entry per viking, grouped in the order regular, fast, bomb strong, bomb
		// regular, strong, range, large, weak, which differs from the parameter order. Two
		// regular, one strong and one fast give [REGULAR, REGULAR, FAST, STRONG], and spawning
		// follows that order.
		VikingSpawnPoint.VikingType[ ] itemType = new VikingSpawnPoint.VikingType[ regularWarriorCount + fastWarriorCount + strongWarriorCount + rangeWarriorCount + bombStrongWarriorCount + bombRegularWarriorCount + largeVikingCount + weakWarriorCount ];
		
		int j=0;
		int i;
		
		for( i=0; i<regularWarriorCount; i++ )
			itemType[ j++ ] = VikingSpawnPoint.VikingType.REGULAR_WARRIOR;
		
		for( i=0; i<fastWarriorCount; i++ )
			itemType[ j++ ] = VikingSpawnPoint.VikingType.FAST_WARRIOR;
		
		for( i=0; i<bombStrongWarriorCount; i++ )
			itemType[ j++ ] = VikingSpawnPoint.VikingType.BOMB_STRONG_WARRIOR;
		
		for( i=0; i<bombRegularWarriorCount; i++ )
			itemType[ j++ ] = VikingSpawnPoint.VikingType.BOMB_REGULAR_WARRIOR;
		
		for( i=0; i<strongWarriorCount; i++ )
			itemType[ j++ ] = VikingSpawnPoint.VikingType.STRONG_WARRIOR;
		
		for( i=0; i<rangeWarriorCount; i++ )
			itemType[ j++ ] = VikingSpawnPoint.VikingType.RANGE_WARRIOR;

		for( i=0; i<largeVikingCount; i++ )
			itemType[ j++ ] = VikingSpawnPoint.VikingType.LARGE_VIKING;

		for( i=0; i<weakWarriorCount; i++ )
			itemType[ j++ ] = VikingSpawnPoint.VikingType.WEAK_WARRIOR;

		return SpawnWarriorWave( itemType, meanSpeed, meanSpeedVariation, spawnDelay, cohesionAccel, pickObj );
	}
	
	public virtual WarriorWave SpawnWarriorWave( VikingSpawnPoint.VikingType[]  itemType, float meanSpeed, float meanSpeedVariation, float spawnDelay, float cohesionAccel, PickObjMgr.PickObjectPropType pickObj ) {
		if( warriorWaveIndex < 0 )
			return null;
		
		// Counts vikings per type; the array is sized by VIKING_COUNT, so every entry of itemType
		// must lie below it.
		int[ ] local = new int[ ( int ) VikingSpawnPoint.VikingType.VIKING_COUNT ];
		
		for( int i=0; i<local.Length; i++ )
			local[ i ] = 0;
		
		for( int i=0; i<itemType.Length; i++ )
			local[ ( int ) itemType[ i ] ]++;
		
		SwarmItem swarmItem = ActivateItem( warriorWaveIndex );
		
		WarriorWave ww = swarmItem as WarriorWave;
		
		if( ! ww )
			return null;
		
		ww.meanSpeed			= meanSpeed;
		ww.meanSpeedVariation	= meanSpeedVariation;
		ww.spawnDelay			= spawnDelay;
		ww.cohesionAccel		= cohesionAccel;
		ww.bombStrongVikingCount= local[ ( int ) VikingSpawnPoint.VikingType.BOMB_STRONG_WARRIOR ];
		ww.bombRegularVikingCount=local[ ( int ) VikingSpawnPoint.VikingType.BOMB_REGULAR_WARRIOR ];
		ww.fastVikingCount		= local[ ( int ) VikingSpawnPoint.VikingType.FAST_WARRIOR ];
		ww.strongVikingCount	= local[ ( int ) VikingSpawnPoint.VikingType.STRONG_WARRIOR ];
		ww.rangeVikingCount		= local[ ( int ) VikingSpawnPoint.VikingType.RANGE_WARRIOR ];
		ww.largeVikingCount		= local[ ( int ) VikingSpawnPoint.VikingType.LARGE_VIKING ];

		ww.objects = new SwarmItem[ itemType.Length ];
		
		for( int i=0; i<local.Length; i++ ) {
			// This check runs after ActivateItem, so a shortage must RequestKill the activated
			// wave; nothing has been spawned into it yet.
			if( local[ i ] > 0 && VikingSpawnPoint.instance.AvailableItems( i ) < local[ i ] ) {
				Debug.Log ( "WaveSpawner: Out of items in SpawnWarriorWave!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!. Not enough " + i );
				ww.RequestKill();
				return null;
			}
		}

		// Put the spawner's status into a var, and then disable the spawner so as not to participate in a Wave's formation
		int  camouflageEnabled	= VikingSpawnPoint.instance.camouflageEnabled;

		VikingSpawnPoint.instance.camouflageEnabled	= 0;

		int j=0;
				
		for( int i=0; i<itemType.Length; i++ )
			ww.objects[ j++ ] = VikingSpawnPoint.instance.SpawnPrefab( ( int ) itemType[ i ] );
		
		VikingSpawnPoint.instance.camouflageEnabled	= camouflageEnabled;

		ww.ReInit();
		ww.pickObj = pickObj;

		return ww;
	}

	/// <summary>
	/// Pool index passed to ActivateItem for warrior waves; SpawnWarriorWave returns null when it
	/// is negative.
	/// </summary>
	private int	warriorWaveIndex;
}
