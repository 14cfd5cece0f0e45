/*
 * Scripts assaults 8 through 16 of the autumn scene as Unity coroutines. Each one queues spawn
 * lists on the shared VikingSpawnPoint singleton (or on a JumpBase found in the scene), then
 * pauses on threat checks, fixed delays, vehicle spawners or a vehicle's destruction, and moves
 * the progress bar between phases. Box carriers start as separate coroutines with random delays
 * and are never awaited, so their timers run alongside the phases. Every AssaultNN routine ends by
 * setting assaultState to FINAL_WAVE. Assault16 also sets it and stops at once when its peak
 * JumpBase cannot be found.
 */
using UnityEngine;
using System.Collections;

public partial class AutumnScene : TutorialScene
{
	/// <summary>
	/// Three 10-second phases, each gated on a threat wait, then a wave-based break and a 15-second
	/// closing phase. The second argument passed to SetProgressBarTime climbs 0.2, 0.6, 0.6, 0.7,
	/// 1.0 as the phases start.
	/// </summary>
	public virtual IEnumerator Assault08()
	{
		// Reassigned before each SetupPrefabsEx call, so every entry in one phase gets the same
		// third argument.
		float remainingTime = 0f;
		DefRockSetup();
		// One slot, matching the index 0 passed to SetupVehicleDestroyStar on the next line.
		starManagementData = new StartManagementData[1];
		SetupVehicleDestroyStar("Wip_SuperTower", 0);

		// Fast warriors get a single init-position entry with list mode NO_CHANGE, before any
		// spawn list is queued.
		VikingSpawnPoint.instance.SetType2InitPosData(VikingSpawnPoint.VikingType.FAST_WARRIOR,
			new VikingSpawnPoint.TypeInitPosData(new VikingSpawnPoint.InitPosData[] {
				new VikingSpawnPoint.InitPosData(0, 1, 1, 0),
             }, false, -1, ListChangeMode.NO_CHANGE));
			
		// Box carier 
		StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(UnityEngine.Random.Range(15.0f, 25.0f), new Box.Reward[] { Box.Reward.GOLD_COIN }, /* box carrier speed */ ComputeBoxCarrierSpeedMult()));
		// The delay windows are 15–25 s and 25–35 s. The float Random.Range includes both ends, so
		// both carriers can land at exactly 25 s. Neither is awaited, so the delays count from
		// this moment while the phases below run.
		StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(UnityEngine.Random.Range(25.0f, 35.0f), new Box.Reward[] { Box.Reward.GOLD_COIN }, /* box carrier speed */ ComputeBoxCarrierSpeedMult()));

		remainingTime = 10.0f;

		VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[] {
			new VikingSpawnPoint.PrefabSetupData(8, 10, remainingTime, 1.5f, false),
			new VikingSpawnPoint.PrefabSetupData(9, 2, remainingTime, 1.5f, false),
			new VikingSpawnPoint.PrefabSetupData(0, 3, remainingTime, 1.5f, false),
			new VikingSpawnPoint.PrefabSetupData(10, 1, remainingTime, 1.5f, false),

		});

		SetProgressBarTime(remainingTime, 0.2f);

		// The nested StartCoroutine makes this coroutine resume only after the threat helper
		// finishes, called here with 10 and 9.
		yield return StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(remainingTime, 9f));
		// A fixed 5 s pause after the threat condition, so the next list is not queued the moment
		// threat drops.
		yield return new WaitForSeconds(5.0f);
		remainingTime = 10.0f;

		// Compared with the first phase, the counts rise and a fifth entry appears carrying a
		// sixth argument of 9.
		VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[] {
			new VikingSpawnPoint.PrefabSetupData(8, 12, remainingTime, 1.5f, false),
			new VikingSpawnPoint.PrefabSetupData(9, 3, remainingTime, 1.5f, false),
			new VikingSpawnPoint.PrefabSetupData(0, 3, remainingTime, 1.5f, false),
			new VikingSpawnPoint.PrefabSetupData(10, 1, remainingTime, 1.5f, false),
			new VikingSpawnPoint.PrefabSetupData(2, 1, remainingTime, 1.5f, false, 9),
		});
		SetProgressBarTime(remainingTime, 0.6f);
	
		yield return StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(remainingTime, 9f));
		yield return new WaitForSeconds(5.0f);
		remainingTime = 10.0f;

		VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[] {
			new VikingSpawnPoint.PrefabSetupData(8, 15, remainingTime, 1.5f, false),
			new VikingSpawnPoint.PrefabSetupData(9, 3, remainingTime, 1.5f, false),
			new VikingSpawnPoint.PrefabSetupData(0, 3, remainingTime, 1.5f, false),
			new VikingSpawnPoint.PrefabSetupData(13, 5, remainingTime, 1.5f, false),
			new VikingSpawnPoint.PrefabSetupData(3, 1, remainingTime, 1.5f, false, 9),
		});
		SetProgressBarTime(remainingTime, 0.6f);
	
		yield return StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(remainingTime, 9f));
		// A short 3 s progress segment toward 0.7 that covers the wave break below.
		SetProgressBarTime(3.0f, 0.7f);

		// SpawnNextWave() is evaluated as an argument, so the wave is spawned before WaitForWave
		// begins. This coroutine then waits for WaitForWave, passed 20 s and 0.
		yield return StartCoroutine(Util.WaitForWave(SpawnNextWave(), 20.0f, 0));

		// Box carier at the end
		StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(0, new Box.Reward[] { Box.Reward.GOLD_COIN }, /* box carrier speed */ ComputeBoxCarrierSpeedMult()));

		// The carrier above uses delay 0, so it starts together with this final 15 s phase.
		remainingTime = 15.0f;

		VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[] {
			new VikingSpawnPoint.PrefabSetupData(8, 20, remainingTime, 1.5f, false),
			new VikingSpawnPoint.PrefabSetupData(9, 3, remainingTime, 1.5f, false),
			new VikingSpawnPoint.PrefabSetupData(0, 3, remainingTime, 1.5f, false),
			new VikingSpawnPoint.PrefabSetupData(5, 5, remainingTime, 1.5f, false),
			new VikingSpawnPoint.PrefabSetupData(6, 3, remainingTime, 1.5f, false),
		});
		SetProgressBarTime(remainingTime, 1.0f);

		// Set right after queuing, without waiting for these spawns to finish.
		assaultState = AssaultState.FINAL_WAVE;
	}
	
	/// <summary>
	/// One 67 s spawn list of seven entries, whose fourth arguments range from 1.0 to 15.0.
	/// DefSpawnAllWaves then drives the rest before FINAL_WAVE is set.
	/// </summary>
	public virtual IEnumerator Assault09()
	{
		float remainingTime = 0f;
		DefRockSetup();

		// The reward change is made before any spawn list for this assault is queued.
		VikingSpawnPoint.instance.SetType2Reward( VikingSpawnPoint.VikingType.STRONG_WARRIOR, PickObjMgr.PickObjectPropType.PICK_OBJ_COIN_SILVER );

		remainingTime = 67f;

		VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[] {
			new VikingSpawnPoint.PrefabSetupData(8, 45, remainingTime, 1.0f, false),
			new VikingSpawnPoint.PrefabSetupData(0, 12, remainingTime, 1.0f, false),
			new VikingSpawnPoint.PrefabSetupData(9, 5, remainingTime, 2.5f, false),
			new VikingSpawnPoint.PrefabSetupData(1, 5, remainingTime, 2.5f, false),
			new VikingSpawnPoint.PrefabSetupData(2, 3, remainingTime, 7.5f, false),
			new VikingSpawnPoint.PrefabSetupData(3, 1, remainingTime, 15.0f, false, 8),
			new VikingSpawnPoint.PrefabSetupData(6, 3, remainingTime , 15.0f, false),
		});
		// The bar runs 67 + 3 = 70 s, slightly longer than the spawn window.
		SetProgressBarTime(remainingTime + 3, 1.0f);

		// Awaited, so FINAL_WAVE is only set once DefSpawnAllWaves has finished.
		yield return StartCoroutine(DefSpawnAllWaves());

		// All waves consumed.
		assaultState = AssaultState.FINAL_WAVE;
	}

	public virtual IEnumerator Assault10()
	{
		// Assault10 is the only routine in this file that calls InitTransientStats, and it does so
		// before any other setup.
		InitTransientStats();

		float remainingTime = 0f;
		DefRockSetup();

		// Box carier 
		StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(UnityEngine.Random.Range(15.0f, 25.0f), new Box.Reward[] { Box.Reward.SILVER_COIN, Box.Reward.SILVER_COIN, Box.Reward.SILVER_COIN }, /* box carrier speed */ ComputeBoxCarrierSpeedMult()));
		// Delay windows of 15–25 s and 35–45 s, each with three silver coins. Both run
		// independently of the phase waits below.
		StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(UnityEngine.Random.Range(35.0f, 45.0f), new Box.Reward[] { Box.Reward.SILVER_COIN, Box.Reward.SILVER_COIN, Box.Reward.SILVER_COIN }, /* box carrier speed */ ComputeBoxCarrierSpeedMult()));

		remainingTime = 20.0f;
		VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[] {
			new VikingSpawnPoint.PrefabSetupData(6, 5, remainingTime, 3.0f, false),			
			new VikingSpawnPoint.PrefabSetupData(5, 10, remainingTime, 1.5f, false),
			new VikingSpawnPoint.PrefabSetupData(13, 10, remainingTime, 1.5f, false),
		});
		
		SetProgressBarTime(remainingTime, 0.33f);
		// Unlike Assault08, this uses WaitForCharSpawnEndAndThreatLEqual, called with a single
		// argument of 8.
		yield return StartCoroutine(SceneDefs.instance.WaitForCharSpawnEndAndThreatLEqual(8f));
		// Camouflage is set to 1 for the middle phase and reset to 0 once that phase's wait ends.
		InitCamouflage(1);
		
		remainingTime = 15;
		// The first three entries pass a fixed 6.0 as their third argument instead of
		// remainingTime (15), so those spawns are bunched early in the phase.
		VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[] {
			new VikingSpawnPoint.PrefabSetupData(8, 4, 6.0f, 1f, false),
			new VikingSpawnPoint.PrefabSetupData(0, 2, 6.0f, 2f, false),
			new VikingSpawnPoint.PrefabSetupData(9, 2, 6.0f, 2f, false),
			new VikingSpawnPoint.PrefabSetupData(5, 10, remainingTime, 1.5f, false),
			new VikingSpawnPoint.PrefabSetupData(13, 10, remainingTime, 1.5f, false),
		});
		
		SetProgressBarTime(remainingTime, 0.6f);

		yield return StartCoroutine(SceneDefs.instance.WaitForCharSpawnEndAndThreatLEqual(4f));
		InitCamouflage(0);

		// Three positions whose fourth values are 2/3, 1/3 and 0, picked by RANDOM_FROM_LIST.
		VikingSpawnPoint.instance.SetInitPosDataList( new VikingSpawnPoint.InitPosData[]{
			new VikingSpawnPoint.InitPosData(0, 1, 1, 0.66666667f),
			new VikingSpawnPoint.InitPosData(1, 1, 1, 0.33333334f),
			new VikingSpawnPoint.InitPosData(2, 1, 1, 0)}, ListChangeMode.RANDOM_FROM_LIST );
		
		// LARGE_VIKING gets a null position list with the flag set to true, instead of the
		// explicit list used for fast warriors in Assault08.
		VikingSpawnPoint.instance.SetType2InitPosData(VikingSpawnPoint.VikingType.LARGE_VIKING ,
			new VikingSpawnPoint.TypeInitPosData( null, true, -1, ListChangeMode.NO_CHANGE ) );

		remainingTime = 20;
		VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[] {
			new VikingSpawnPoint.PrefabSetupData(8, 16, remainingTime, 1f, false),
			new VikingSpawnPoint.PrefabSetupData(0, 8, remainingTime, 1f, false),
			new VikingSpawnPoint.PrefabSetupData(9, 4, remainingTime, 2.5f, false),
			new VikingSpawnPoint.PrefabSetupData(6, 2, remainingTime, 2.5f, false),
		});
		SetProgressBarTime(remainingTime, 1f);
		// Waits half of 20 s, which is 10 s, then brings in the vehicle while the 20 s list keeps
		// spawning.
		yield return new WaitForSeconds(remainingTime * 0.5f);

		Vehicle vehicle = VikingSpawnPoint.instance.SpawnVehicle(5);
		// The cap of 0.99 here and 1.0 after the loop bracket the vehicle fight, so the bar only
		// reaches full after the loop exits.
		SetMaxProgressBar(0.99f);

		// Entry 6 of prefabData gets maxSpawnCount -1 while the vehicle is alive and is set back
		// to 0 after the loop.
		VikingSpawnPoint.instance.prefabData[6].maxSpawnCount = -1;
		ForceStandardRocks(true);
		// Polls once per frame. If SpawnVehicle returns null, the loop never runs, and
		// maxSpawnCount goes back to 0 in the same frame.
		while (vehicle != null && !vehicle.IsDestroyed())
		{
			yield return null; /* keep going until the vehicle is destroyed */
		}
		VikingSpawnPoint.instance.prefabData[6].maxSpawnCount = 0;

		SetMaxProgressBar(1.0f);

		// All waves consumed.
		assaultState = AssaultState.FINAL_WAVE;
	}

	/// <summary>
	/// The bar is given 50 s up front. The spawn lists go through SetupPrefabs rather than
	/// SetupPrefabsEx, first with counts of -1 while the vehicle spawner runs, then with counts of
	/// 0.
	/// </summary>
	public virtual IEnumerator Assault11()
	{
		SetProgressBarTime(50.0f, 1.0f);
		// Two wind entries, soft breeze then strong wind from the fortress, cycled with
		// SEQUENCE_LOOP.
		SetWindDataList( new WindData[] {
			new WindData(WindType.SOFT_BREEZE, 20f, 25.0f),
			new WindData(WindType.FROM_FORTRESS_STRONG, 6f, 8.0f)
		}, ListChangeMode.SEQUENCE_LOOP);

		DefRockSetup();

		// Box carier 
		StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(UnityEngine.Random.Range(15.0f, 25.0f), new Box.Reward[] { Box.Reward.GOLD_COIN, Box.Reward.SILVER_COIN }, /* box carrier speed */ ComputeBoxCarrierSpeedMult()));
		StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(UnityEngine.Random.Range(35.0f, 45.0f), new Box.Reward[] { Box.Reward.SILVER_COIN, Box.Reward.GOLD_COIN }, /* box carrier speed */ ComputeBoxCarrierSpeedMult()));


		// Each entry's third and fourth arguments are consecutive pairs: 4/5, 5/6, 6/7 and 7/8.
		VikingSpawnPoint.instance.SetupPrefabs(new VikingSpawnPoint.PrefabSetupData[] {
			new VikingSpawnPoint.PrefabSetupData(8, -1, 4f, 5f, false),
			new VikingSpawnPoint.PrefabSetupData(9, -1, 5f, 6f, false),
			new VikingSpawnPoint.PrefabSetupData(10, -1, 6f, 7f, false),
			new VikingSpawnPoint.PrefabSetupData(2, -1, 7f, 8f, false)
		});
		InitCamouflage(5);

		// Awaited, so the counts set above stay at -1 until the three-vehicle spawner, called with
		// 20, 10 and 10, finishes.
		yield return StartCoroutine(VehicleSpawner(new VikingSpawnPoint.VehicleType[] {
			VikingSpawnPoint.VehicleType.TRANSPORT_01,
			VikingSpawnPoint.VehicleType.SHIELD_2X,
			VikingSpawnPoint.VehicleType.TRANSPORT_02
		} , 20f, 10f, 10f));
		 
		// The same four ids with count 0. The last entry gains a sixth argument of 9. The array is
		// kept in a local so it can feed both calls below.
		VikingSpawnPoint.PrefabSetupData[] prefabData = new VikingSpawnPoint.PrefabSetupData[]{
			new VikingSpawnPoint.PrefabSetupData( 8 , 0 , 4f, 5f, false),
			new VikingSpawnPoint.PrefabSetupData( 9 , 0 , 5f, 6f, false),
			new VikingSpawnPoint.PrefabSetupData( 10 , 0 , 6f, 7f, false),
			new VikingSpawnPoint.PrefabSetupData( 2 , 0 , 7f, 8f, false, 9 ),
		};
		VikingSpawnPoint.instance.SetupPrefabs(prefabData);
		// This is VikingSpawnPoint's overload that takes the list, not the scene's own
		// SetProgressBarTime(float, float) used elsewhere.
		VikingSpawnPoint.instance.SetProgressBarTime(prefabData, 1.0f);

		assaultState = AssaultState.FINAL_WAVE;
	}

	public virtual IEnumerator Assault12()
	{
		// The bar is set to 60 s before anything spawns.
		SetProgressBarTime( 60.0f , 1.0f );

		float remainingTime = 0f;

		// The return value is discarded here, unlike in Assault08 where it is handed to
		// WaitForWave.
		SpawnNextWave();
		// The two-argument ForceStandardRocks runs as a coroutine. The one-argument
		// ForceStandardRocks(false) called after the turtle spawner is a plain call.
		StartCoroutine_Auto(ForceStandardRocks(true, 3.5f));
		yield return new WaitForSeconds(6.0f);

		// Box carier 
		StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(UnityEngine.Random.Range(30.0f, 31.0f), new Box.Reward[] { Box.Reward.GOLD_COIN, Box.Reward.GOLD_COIN, Box.Reward.GOLD_COIN }, /* box carrier speed */ ComputeBoxCarrierSpeedMult()));
		// These delays count from after the 6 s wait, so the carriers appear about 36–37 s and
		// 52–62 s after the assault began.
		StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(UnityEngine.Random.Range(46.0f, 56.0f), new Box.Reward[] { Box.Reward.SILVER_COIN, Box.Reward.GOLD_COIN, Box.Reward.RUBY_COIN }, /* box carrier speed */ ComputeBoxCarrierSpeedMult()));

		// Turtle is coming ...
		yield return StartCoroutine(VehicleSpawner(new VikingSpawnPoint.VehicleType[] {
			VikingSpawnPoint.VehicleType.TRANSPORT_07_TURTLE
		} , 33f, 10f, 10f ));		
		// Turns the standard-rock override off once the turtle spawner has finished.
		ForceStandardRocks(false);
		
		// Four positions used in SEQUENCE order for the single small list that follows.
		VikingSpawnPoint.instance.SetInitPosDataList( new VikingSpawnPoint.InitPosData[]{
			new VikingSpawnPoint.InitPosData( 0 , 1 , 1, 0),	
			new VikingSpawnPoint.InitPosData( 1 , 1 , 1, 0),	
			new VikingSpawnPoint.InitPosData( 2 , 1 , 1, 0),
			new VikingSpawnPoint.InitPosData( 3 , 1 , 1, 0),
		}, ListChangeMode.SEQUENCE );

		// A single entry with count 8, third argument 2 and fourth argument 0.
		VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[] {
			new VikingSpawnPoint.PrefabSetupData(8, 8, 2f, 0f, false)
		});
		// Waits on the threat helper, called with 4 and 4, before switching position modes.
		yield return StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(4.0f, 4f));

		// Replaces the sequence list with the same four indices, each with a fourth value of 0.75,
		// chosen by RANDOM_FROM_LIST.
		VikingSpawnPoint.instance.SetInitPosDataList( new VikingSpawnPoint.InitPosData[]{
			new VikingSpawnPoint.InitPosData( 0, 1, 1, 0.75f),
			new VikingSpawnPoint.InitPosData( 1, 1, 1, 0.75f),
			new VikingSpawnPoint.InitPosData( 2, 1, 1, 0.75f),
			new VikingSpawnPoint.InitPosData( 3, 1, 1, 0.75f)}, ListChangeMode.RANDOM_FROM_LIST );
		
		VikingSpawnPoint.instance.SetType2InitPosData(VikingSpawnPoint.VikingType.LARGE_VIKING ,
			new VikingSpawnPoint.TypeInitPosData( null, true, -1, ListChangeMode.NO_CHANGE ) );

		remainingTime = 35.0f;
		VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[] {
			new VikingSpawnPoint.PrefabSetupData(8, 6, remainingTime, 1f, false),
			new VikingSpawnPoint.PrefabSetupData(9, 3, remainingTime, 3f, false),
			new VikingSpawnPoint.PrefabSetupData(2, 3, remainingTime, 5.5f, false),
		});
		// The bar runs 35 + 2 = 37 s.
		SetProgressBarTime(remainingTime + 2, 1.0f);


		// Awaited, so FINAL_WAVE is set only after this TRANSPORT_05 spawner, called with 14, 10
		// and 10, returns.
		yield return StartCoroutine(VehicleSpawner(new VikingSpawnPoint.VehicleType[]{VikingSpawnPoint.VehicleType.TRANSPORT_05},
			14.0f, 10f, 10f));

		// All waves consumed.
		assaultState = AssaultState.FINAL_WAVE;
	}

	public virtual IEnumerator Assault13()
	{
		// Every bar call here passes 0.9 until the last one, which passes 1.0.
		SetProgressBarTime(60.0f, 0.9f);

		float remainingTime = 0f;
		DefRockSetup();
	
		// Box carier 
		StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(UnityEngine.Random.Range(5.0f, 6.0f), new Box.Reward[] { Box.Reward.SILVER_COIN, Box.Reward.SILVER_COIN, Box.Reward.GOLD_COIN, Box.Reward.RUBY_COIN }, /* box carrier speed */ ComputeBoxCarrierSpeedMult() * 2f));
		StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(UnityEngine.Random.Range(36.0f, 38.0f), new Box.Reward[] { Box.Reward.RUBY_COIN }, /* box carrier speed */ ComputeBoxCarrierSpeedMult()));

		remainingTime = 10.0f;
		VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[] {
			new VikingSpawnPoint.PrefabSetupData( 13 , 5 , remainingTime, 1f, false),
			new VikingSpawnPoint.PrefabSetupData( 5 , 5 , remainingTime, 1f, false),
			new VikingSpawnPoint.PrefabSetupData( 8 , 8 , remainingTime, 1f, false),
			new VikingSpawnPoint.PrefabSetupData( 9 , 3 , remainingTime, 3f, false),
			new VikingSpawnPoint.PrefabSetupData( 6 , 1 , remainingTime, 5f, false),
			new VikingSpawnPoint.PrefabSetupData( 2 , 2 , remainingTime, 5.5f, false , 9),
			new VikingSpawnPoint.PrefabSetupData( 1 , 1 , remainingTime, 5.5f, false , 9),
		});
		// Waits on the threat helper, called with 6 and 11.
		yield return StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(6.0f, 11f));

		// Spawns prefab index 12 directly rather than through a setup list.
		VikingSpawnPoint.instance.SpawnPrefab(12);

		yield return new WaitForSeconds(1.0f);
		ShieldSpawn(VikingSpawnPoint.VehicleType.SHIELD, new VikingSpawnPoint.VikingType[]{VikingSpawnPoint.VikingType.BOMB_REGULAR_WARRIOR});

		// Waits 13 - 1 - 4.4 = 7.6 s, which makes 8.6 s after SpawnPrefab(12) once the 1 s wait
		// above is counted.
		yield return new WaitForSeconds(13f - 1.0f - 4.4f);
		// All following spawns use position 0 with NO_CHANGE.
		VikingSpawnPoint.instance.SetInitPosDataList( new VikingSpawnPoint.InitPosData[]{
			new VikingSpawnPoint.InitPosData( 0 , 1 , 1, 0),
		}, ListChangeMode.NO_CHANGE);
		remainingTime = 3.0f;

		VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[] {
			new VikingSpawnPoint.PrefabSetupData( 8 , 6 , remainingTime, 1f, false),
			new VikingSpawnPoint.PrefabSetupData( 9 , 3 , remainingTime, 3f, false),
			new VikingSpawnPoint.PrefabSetupData( 10 , 1 , remainingTime, 5f, false),
		});
		// Waits 3 + 5.5 = 8.5 s before queuing the same list again.
		yield return new WaitForSeconds(remainingTime + 5.5f);

		remainingTime = 3.0f;

		VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[] {
			new VikingSpawnPoint.PrefabSetupData( 8 , 6 , remainingTime, 1f, false),
			new VikingSpawnPoint.PrefabSetupData( 9 , 3 , remainingTime, 3f, false),
			new VikingSpawnPoint.PrefabSetupData( 10 , 1 , remainingTime, 5f, false),
		});
		// 3 + 6.5 = 9.5 s is used both for the bar and for the wait, so the two finish together.
		SetProgressBarTime(remainingTime + 6.5f, 0.9f);
		yield return new WaitForSeconds(remainingTime+6.5f);

		SetProgressBarTime(1f, 1.0f);
		// FINAL_WAVE is set in the same frame as this spawn.
		VikingSpawnPoint.instance.SpawnPrefab(11);

		// All waves consumed.
		assaultState = AssaultState.FINAL_WAVE;
	}

	/// <summary>
	/// Three shield spawns at 0, 20 and 40 s, finishing at 60 s. It never touches assaultState.
	/// </summary>
	public virtual IEnumerator Assault14_ShieldSpawn()
	{
		ShieldSpawn(VikingSpawnPoint.VehicleType.SHIELD, new VikingSpawnPoint.VikingType[]{VikingSpawnPoint.VikingType.FAST_WARRIOR , VikingSpawnPoint.VikingType.STRONG_WARRIOR , VikingSpawnPoint.VikingType.BOMB_REGULAR_WARRIOR});
		yield return new WaitForSeconds(20f);
		
		ShieldSpawn(VikingSpawnPoint.VehicleType.SHIELD_HARD, new VikingSpawnPoint.VikingType[]{VikingSpawnPoint.VikingType.FAST_WARRIOR , VikingSpawnPoint.VikingType.STRONG_WARRIOR , VikingSpawnPoint.VikingType.BOMB_REGULAR_WARRIOR});
		yield return new WaitForSeconds(20f);

		ShieldSpawn(VikingSpawnPoint.VehicleType.SHIELD_2X, new VikingSpawnPoint.VikingType[]{VikingSpawnPoint.VikingType.FAST_WARRIOR , VikingSpawnPoint.VikingType.REGULAR_WARRIOR , VikingSpawnPoint.VikingType.BOMB_STRONG_WARRIOR});
		yield return new WaitForSeconds(20f);
	}

	public virtual IEnumerator Assault14()
	{
		float remainingTime = 0f;

		// Four standard rocks then one burning rock, cycled with SEQUENCE_LOOP.
		SetRockDataList(new RockData[]{
			new RockData(Rock.RockType.STANDARD_ROCK, 0),
			new RockData(Rock.RockType.STANDARD_ROCK, 0),
			new RockData(Rock.RockType.STANDARD_ROCK, 0),
			new RockData(Rock.RockType.STANDARD_ROCK, 0),
			new RockData(Rock.RockType.BURNING_ROCK, 0),
		}, ListChangeMode.SEQUENCE_LOOP);

		// Both coroutines start without being awaited. Assault14 itself only waits on the threat
		// check below.
		StartCoroutine_Auto(Assault14_ShieldSpawn());
		StartCoroutine_Auto(DefSpawnAllWaves());
		// StartCoroutine runs DefSpawnAllWaves up to its first yield before returning, so any code
		// it reaches before that yield has already run when this reward is set.
		VikingSpawnPoint.instance.SetType2Reward(VikingSpawnPoint.VikingType.BOMB_STRONG_WARRIOR, PickObjMgr.PickObjectPropType.PICK_OBJ_COIN_SILVER);

		InitCamouflage(5);
		remainingTime = 60.0f;
		
		VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[] {
			new VikingSpawnPoint.PrefabSetupData(8, 9, remainingTime, 1f, false),
			new VikingSpawnPoint.PrefabSetupData(0, 9, remainingTime, 1f, false),
			new VikingSpawnPoint.PrefabSetupData(9, 9, remainingTime, 1f, false),
			new VikingSpawnPoint.PrefabSetupData(11, 3, remainingTime, 1f, false),
		});
		// The bar runs 60 + 2 = 62 s.
		SetProgressBarTime(remainingTime + 2, 1.0f);
		// The threat helper is called with 60 and 0. The shield coroutine may still be running
		// when FINAL_WAVE is set.
		yield return StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(remainingTime, 0f));
		// All waves consumed.
		assaultState = AssaultState.FINAL_WAVE;
	}

	public virtual IEnumerator Assault15()
	{
		// The bar gets 90 s up front, and only the last phase resets it.
		SetProgressBarTime(90.0f, 1.0f);
		float remainingTime = 0f;

		// Box carier 
		StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(UnityEngine.Random.Range(30.0f, 31.0f), new Box.Reward[] { Box.Reward.SILVER_COIN, Box.Reward.SILVER_COIN, Box.Reward.GOLD_COIN }, /* box carrier speed */ ComputeBoxCarrierSpeedMult() * 2f));
		// Both carriers here use a doubled speed multiplier.
		StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(UnityEngine.Random.Range(46.0f, 56.0f), new Box.Reward[] { Box.Reward.SILVER_COIN, Box.Reward.SILVER_COIN, Box.Reward.RUBY_COIN }, /* box carrier speed */ ComputeBoxCarrierSpeedMult() * 2f));

		StartCoroutine_Auto(ForceStandardRocks(true, 3.5f));
		// Passes REGULAR_AIRBORNE_WARRIOR and Vector3.zero, the only SpawnNextWave call in this
		// file with arguments.
		SpawnNextWave(VikingSpawnPoint.VikingType.REGULAR_AIRBORNE_WARRIOR, Vector3.zero);
		// Waits 10 + 2 = 12 s before the spiky transport spawner.
		yield return new WaitForSeconds(10f + 2f);

		// Awaited, with 33, 15 and 15. The standard-rock override started above is turned off
		// right after it returns.
		yield return StartCoroutine(VehicleSpawner(new VikingSpawnPoint.VehicleType[]{VikingSpawnPoint.VehicleType.TRANSPORT_08_SPIKY}, 33.0f, 15.0f, 15.0f));
		ForceStandardRocks(false);
		// Waits on the threat helper, called with 0 and 0, before the shield phase.
		yield return StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(0, 0));

		ShieldSpawn(VikingSpawnPoint.VehicleType.SHIELD, new VikingSpawnPoint.VikingType[]{VikingSpawnPoint.VikingType.FAST_WARRIOR , VikingSpawnPoint.VikingType.STRONG_WARRIOR , VikingSpawnPoint.VikingType.BOMB_REGULAR_WARRIOR});

		VikingSpawnPoint.instance.SetInitPosDataList( new VikingSpawnPoint.InitPosData[]{
			new VikingSpawnPoint.InitPosData( 0 , 1 , 1, 0)
		}, ListChangeMode.NO_CHANGE);
		remainingTime = 3.0f;
		VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[] {
			new VikingSpawnPoint.PrefabSetupData( 8 , 4 , remainingTime, 1f, false),
			new VikingSpawnPoint.PrefabSetupData( 9 , 1 , remainingTime, 3f, false),
			new VikingSpawnPoint.PrefabSetupData( 0 , 2 , remainingTime, 5f, false),
		});
		// Waits 3 + 5.5 = 8.5 s.
		yield return new WaitForSeconds(remainingTime + 5.5f);
		// A direct spawn, a fresh wave and a triple shield carrying four warrior types all start
		// in the same frame.
		VikingSpawnPoint.instance.SpawnPrefab(11);

		SpawnNextWave();
		ShieldSpawn(VikingSpawnPoint.VehicleType.SHIELD_3X, new VikingSpawnPoint.VikingType[]{VikingSpawnPoint.VikingType.FAST_WARRIOR , VikingSpawnPoint.VikingType.STRONG_WARRIOR , VikingSpawnPoint.VikingType.RANGE_WARRIOR , VikingSpawnPoint.VikingType.BOMB_REGULAR_WARRIOR});
		remainingTime = 30.0f;

		VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[] {
			new VikingSpawnPoint.PrefabSetupData( 8 , 4 , remainingTime, 1f, false),
			new VikingSpawnPoint.PrefabSetupData( 9 , 1 , remainingTime, 3f, false),
			new VikingSpawnPoint.PrefabSetupData( 11 , 2 , remainingTime, 5f, false),
		});
		// The final 30 s segment. FINAL_WAVE follows immediately, without waiting on this list.
		SetProgressBarTime(remainingTime, 1.0f);

		assaultState = AssaultState.FINAL_WAVE;
	}

	public virtual IEnumerator Assault16()
	{
		// The bar is set before the JumpBase check, so it is already set even when the assault
		// ends early below.
		SetProgressBarTime( 60.0f, 0.9f);

		JumpBase jumpBase = null;
		// GameObject.Find returns null when no active object has this name. GetComponent returns
		// null when the component is missing, so jumpBase stays null in both cases.
		GameObject jumpBaseGO = GameObject.Find("FG_Peak");
		if(jumpBaseGO)
			jumpBase = (JumpBase)jumpBaseGO.GetComponent(typeof(JumpBase) );

		// Without the jump base, the assault sets FINAL_WAVE and ends with no spawns at all.
		if(jumpBase == null)
		{
			assaultState = AssaultState.FINAL_WAVE;
			yield break;
		}

		float remainingTime = 0f;
		DefRockSetup();
		
		// A single carrier somewhere between 10 and 40 s, with doubled speed.
		StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(UnityEngine.Random.Range(10.0f, 40.0f), new Box.Reward[] { Box.Reward.SILVER_COIN, Box.Reward.GOLD_COIN, Box.Reward.RUBY_COIN }, /* box carrier speed */ ComputeBoxCarrierSpeedMult() * 2f));

		remainingTime = 18.0f;
		// These spawns go through the jump base, which takes the same PrefabSetupData type as
		// VikingSpawnPoint.
		jumpBase.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[] {
			new VikingSpawnPoint.PrefabSetupData(0  , 7 , remainingTime, 1.5f, false),
			new VikingSpawnPoint.PrefabSetupData(8 , 5, remainingTime , 2.0f, false),
			new VikingSpawnPoint.PrefabSetupData(9, 3, remainingTime, 3.5f, false),
		});
		// A fixed 18 s wait, not tied to any threat check.
		yield return new WaitForSeconds(remainingTime);


		StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(UnityEngine.Random.Range(1.0f, 2.0f), new Box.Reward[] { Box.Reward.SILVER_COIN, Box.Reward.GOLD_COIN, Box.Reward.RUBY_COIN }, /* box carrier speed */ ComputeBoxCarrierSpeedMult() * 2f));
		// Waits SceneDefs.g_WaitForPickTime plus 3 s after starting the 1–2 s carrier.
		yield return new WaitForSeconds( SceneDefs.g_WaitForPickTime + 3f );

		remainingTime = 30.0f;
		// Counts of 14, 10 and 6 on the jump base, double those of the first batch, queued in the
		// same frame as the list below.
		jumpBase.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[] {
			new VikingSpawnPoint.PrefabSetupData(0  , 14 , remainingTime, 1.5f, false),
			new VikingSpawnPoint.PrefabSetupData(8, 10 , remainingTime , 2.0f, false),
			new VikingSpawnPoint.PrefabSetupData(9, 6, remainingTime, 3.5f, false),
		});

		// This list has two separate entries for id 0, with counts 10 and 5.
		VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[] {
			new VikingSpawnPoint.PrefabSetupData(0  , 10 , remainingTime, 1.5f, false),
			new VikingSpawnPoint.PrefabSetupData(0  , 5 , remainingTime, 1.5f, false),
			new VikingSpawnPoint.PrefabSetupData(9, 3, remainingTime, 3.5f, false),
		});
		SetProgressBarTime(remainingTime, 0.9f);

		// 10 s into the 30 s window, id 11 is added for the remaining 30 - 10 = 20 s.
		yield return new WaitForSeconds(10.0f);

		VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[] {
			new VikingSpawnPoint.PrefabSetupData(11 , 5, remainingTime - 10.0f, 1.5f, false),
		});
		// Waits on the threat helper, called with 20 (the remainder of the window) and 0.
		yield return StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(remainingTime - 10.0f, 0f));

		remainingTime = 2.0f;
		// A final jump base list: three of id 11 over 2 s, with a fourth argument of 0.5.
		jumpBase.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[] {
			new VikingSpawnPoint.PrefabSetupData(11 , 3, remainingTime, 0.5f, false),
		});
		SetProgressBarTime(remainingTime, 1f);
		// Waits on the threat helper, called with 5 and 0, before FINAL_WAVE.
		yield return StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(5f, 0f));
		
		// All waves consumed.
		assaultState = AssaultState.FINAL_WAVE;
	}
}
