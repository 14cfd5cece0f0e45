/*
 * Scripts spring assaults 17 to 28. Each one sets up rocks, wind, box carriers, vehicles and foot
 * spawns on the shared VikingSpawnPoint, WaveSpawner and SceneDefs singletons, and keeps the
 * progress bar in step with those spawns. Most assaults are coroutines that move between phases by
 * waiting on timers, on the threat level, on vehicle counts or on a box-carrier coroutine. Every
 * assault ends by setting assaultState to FINAL_WAVE. Work started with a plain StartCoroutine,
 * without yield, keeps running alongside the assault's own steps. Assaults 22 to 25 also look up a
 * goal obstacle, size it from the level's star data and call MatchEnd on it when the timed phase
 * is over.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Random = UnityEngine.Random;

public partial class SpringScene : TutorialScene
{
  	public virtual IEnumerator Assault17() 
  	{
		// mult stays 1, so the (int)mult passed to SetupVehicleSpawn below is 1.
		float mult = 1f;
  		
  		// InitTransientStats is called before any spawner is configured in this assault.
  		InitTransientStats();
  		DefRockSetup();
  	
  		// The wave coroutine is started without yield, so the setup below continues while it runs.
  		// It has two waves, and only the second carries a silver coin pickup; each wave has a 20
  		// second entry in the first float array.
  		StartCoroutine(
			AutoWarriorWave
  			(
  				20f
  			,	new WaveSpawner.WaveData[] 
  				{
  					new WaveSpawner.WaveData (4, 0, 1, 0, 0, 0, 0, 0) 
				,	new WaveSpawner.WaveData (4, 0, 1, 0, 0, 0, 0, 0, PickObjMgr.PickObjectPropType.PICK_OBJ_COIN_SILVER) 
  				}
			,	new float[2] {20f, 20f}
			,	new float[2]
			)	
		);
  	
		VikingSpawnPoint.instance.SetupVehicleSpawn(
			VikingSpawnPoint.VehicleType.SHIELD
		,	false
		,	35f	//limit
		,	35f	//delay
		,	(int)mult
		);

		// The four prefab groups and the progress bar all read remainingTime, so changing this one
		// value keeps their timing aligned.
		float remainingTime = 50f;
		VikingSpawnPoint.instance.SetupPrefabsEx
		(
			new VikingSpawnPoint.PrefabSetupData[]
			{
				new VikingSpawnPoint.PrefabSetupData(8, 8, remainingTime, 1.5f, false)
			,	new VikingSpawnPoint.PrefabSetupData(1, 5, remainingTime, 1.5f, false, 8)
			,	new VikingSpawnPoint.PrefabSetupData(2, 4, remainingTime, 1.5f, false, 0)
			,	new VikingSpawnPoint.PrefabSetupData(3, 5, remainingTime, 1.5f, false, 14)
			}
		);
		SetProgressBarTime(remainingTime, 0.75f);
		
		// Blocks until SceneDefs reports threat at or below the threshold built from remainingTime
		// and 0. Only after that does vehicle 3 spawn.
		yield return StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(remainingTime, 0f));
		VikingSpawnPoint.instance.SpawnVehicle(3);
		
		// Zero start delay, and the coroutine is not awaited; the fixed wait on the next step is
		// what gives the player time to pick up the triple arrow.
		StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(
			0f
		,	new Box.Reward[] 
			{
				Box.Reward.TRIPLE_ARROW,
			}
		,	 ComputeBoxCarrierSpeedMult()));
		
		// Allows g_WaitForPickTime plus four seconds for the box pickup before the final wave
		// starts.
		yield return new WaitForSeconds(g_WaitForPickTime + 4f);
  		
  		WaveSpawner.WaveData waveData = 
  					new WaveSpawner.WaveData (4, 0, 16, 0, 0, 0, 0, 0, PickObjMgr.PickObjectPropType.PICK_OBJ_COIN_GOLD, 6f); 
  		// The bar is sized from the same WaveData that spawns, using its TimeEstimation at scale
  		// 1, so bar length and wave length come from one source.
  		SetProgressBarTime( waveData.TimeEstimation(), 1f );
  		WaveSpawner.instance.SpawnWarriorWave(waveData);

  		// FINAL_WAVE is set right after the last wave is handed to WaveSpawner; the coroutine does
  		// not wait for that wave to finish.
  		assaultState = AssaultState.FINAL_WAVE;
  	}
  	
  	public virtual IEnumerator Assault18() 
  	{
		float mult = 1f;
  		
  		DefRockSetup();
  		
  		// A gold coin carrier arrives after a random 15 to 30 second delay and runs independently
  		// of the phases below.
  		StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(
  			Random.Range(15f,30f)
  		,	new Box.Reward[] 
   			{
  				Box.Reward.GOLD_COIN,
  			}
  		,	 ComputeBoxCarrierSpeedMult()));
  		
  		VikingSpawnPoint.instance.SetupVehiclePrefabsEx(new VikingSpawnPoint.PrefabSetupData[]
  			{
  				new VikingSpawnPoint.PrefabSetupData(3, 6, 55f, 0f, false)
  			}
  		);
  		
		VikingSpawnPoint.instance.SetupVehicleSpawn(
			VikingSpawnPoint.VehicleType.SHIELD
		,	false
		,	35f	//limit
		,	35f	//delay
		,	(int)mult
		);
  		
  		float remainingTime = 65f;
  		VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[]
  			{
  				new VikingSpawnPoint.PrefabSetupData(14, 10, remainingTime, 1.5f, false)
  			,	new VikingSpawnPoint.PrefabSetupData(0, 5, remainingTime, 1.5f, false)
  			,	new VikingSpawnPoint.PrefabSetupData(8, 8, remainingTime, 1.5f, false)
  			,	new VikingSpawnPoint.PrefabSetupData(9, 4, remainingTime, 1.5f, false)
  			}
  		);
  		
  		// warriorWaveDelay feeds both AutoWarriorWave and the threat threshold on the wait step
  		// further down, so editing it moves both the wave timing and the point where the power
  		// arrow box appears.
  		float[] warriorWaveDelay = {20f, 20f, 20f};
  		WaveSpawner.WaveData[] waveData =  
  		{
  			new WaveSpawner.WaveData (3, 0, 2, 0, 0, 0, 0, 0, PickObjMgr.PickObjectPropType.PICK_OBJ_COIN_SILVER) 
		,	new WaveSpawner.WaveData (3, 0, 2, 0, 0, 0, 0, 0,	PickObjMgr.PickObjectPropType.PICK_OBJ_COIN_SILVER) 
		,	new WaveSpawner.WaveData (3, 0, 2, 0, 0, 0, 0, 0,	PickObjMgr.PickObjectPropType.PICK_OBJ_COIN_GOLD)   
  		};
  		
  		// The bar is built from the same waveData array that AutoWarriorWave spawns, so adding or
  		// removing a wave updates both.
  		VikingSpawnPoint.instance.SetProgressBarWaves(waveData, 0.75f);
  		
  		StartCoroutine(
			AutoWarriorWave
  			(
  				20f
  			,	waveData
  			,	warriorWaveDelay
			,	new float[3] {0f, 0f, 0f}
			)	
		);
		
		// The threshold is the value ComputeWarriorWaveDelay derives from the delay array, minus
		// 1.5 seconds. The power arrow carrier is released only once threat falls to that level.
		yield return StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(SceneDefs.ComputeWarriorWaveDelay(warriorWaveDelay) - 1.5f));
		
		StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(
			0.05f
		,	new Box.Reward[] 
   			{
  				Box.Reward.POWER_ARROW,
  			}
		,	 ComputeBoxCarrierSpeedMult()));
		
		// After the pickup window, the last wave (6, 0, 8, 4, ...) is spawned directly, without a
		// pickup type.
		yield return new WaitForSeconds(g_WaitForPickTime);
  		
  		WaveSpawner.WaveData wave = 
  					new WaveSpawner.WaveData (6, 0, 8, 4, 0, 0, 0, 0); 
  		SetProgressBarTime( wave.TimeEstimation(), 1f );
  		WaveSpawner.instance.SpawnWarriorWave(wave);
  		
  		assaultState = AssaultState.FINAL_WAVE;
  	}
  	
  	/// <summary>
  	/// Unlike the others, this assault is a plain method. All of its setup happens in a single
  	/// call, and assaultState becomes FINAL_WAVE at once while the 65 second bar keeps running.
  	/// </summary>
  	public virtual void Assault19() 
  	{
  		SetWindDataList(
  			new WindData[]
  			{
  				new WindData(WindType.SOFT_BREEZE, 		3.0f, 4.0f), 
  				new WindData(WindType.TO_FORTRESS_SOFT, 8.0f, 12.0f), 
  			}, 
  			ListChangeMode.RANDOM_FROM_LIST
  		);
  		
  		// Both Random.Range calls have equal bounds, so the two silver coin carriers come at a
  		// fixed 20 and 30 seconds.
  		StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(
  			Random.Range(20f,20f)
  		,	new Box.Reward[] 
   			{
  				Box.Reward.SILVER_COIN,
  			}
  		,	 ComputeBoxCarrierSpeedMult()));
  		
  		StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(
  			Random.Range(30f,30f)
  		,	new Box.Reward[] 
   			{
  				Box.Reward.SILVER_COIN,
  			}
  		,	 ComputeBoxCarrierSpeedMult()));
  		
  		SetRockDataList
  		(
  			new RockData[] 
  			{
  				new RockData(Rock.RockType.STANDARD_ROCK, 0.25f),
  				new RockData(Rock.RockType.CRUSHER_ROCK, 0)
  			},
  			ListChangeMode.RANDOM_FROM_LIST
  		);
  		
  		VikingSpawnPoint.instance.SetupVehiclePrefabsEx(new VikingSpawnPoint.PrefabSetupData[]
  			{
  				new VikingSpawnPoint.PrefabSetupData(3, 5, 55f, 0f, false),
  				new VikingSpawnPoint.PrefabSetupData(4, 5, 55f, 0f, false)
  			}
  		);
  		
  		// All five foot groups and the progress bar share myRemTime, which is 65 seconds.
  		float myRemTime = 65f; 
  		VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[]
  			{
  				new VikingSpawnPoint.PrefabSetupData(0, 10, 	myRemTime, 1.5f, false),
  				new VikingSpawnPoint.PrefabSetupData(8, 4, 		myRemTime, 1.5f, false),
  				new VikingSpawnPoint.PrefabSetupData(9, 6, 		myRemTime, 1.5f, false),
  				new VikingSpawnPoint.PrefabSetupData(14, 5, 	myRemTime, 1.5f, false),
  				new VikingSpawnPoint.PrefabSetupData(10, 5, 	myRemTime, 1.5f, false),
  			}
  		);
  		
  		SetProgressBarTime(myRemTime, 1f);
		assaultState = AssaultState.FINAL_WAVE;
  	}
  	
  	public virtual IEnumerator Assault20() 
  	{
  		DefRockSetup();
  		
  		// Nothing but the rock setup happens for the first ten seconds; the prefab groups and
  		// waves start only after this wait.
  		yield return new WaitForSeconds(10f);
		
		// These groups use a literal 50 rather than a shared variable, so their timing is
		// independent of the 53 second bar set below.
		VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[]
			{
				new VikingSpawnPoint.PrefabSetupData(8,  30, 50, 1.5f, false),
				new VikingSpawnPoint.PrefabSetupData(9,  7, 50, 1.5f, false)
			}
		);
  		
  		// Three identical silver coin waves, each with a 20 second delay and a 6 second last
  		// argument, are left running after assaultState is set.
  		StartCoroutine(
			AutoWarriorWave
  			(
  				20f
  			,	new WaveSpawner.WaveData[] 
  				{
  					new WaveSpawner.WaveData (4, 0, 0,0, 0, 0, 0, 0, PickObjMgr.PickObjectPropType.PICK_OBJ_COIN_SILVER, 6f), 
  					new WaveSpawner.WaveData (4, 0, 0, 0, 0, 0, 0, 0,	PickObjMgr.PickObjectPropType.PICK_OBJ_COIN_SILVER, 6f), 
  					new WaveSpawner.WaveData (4, 0, 0, 0, 0, 0, 0, 0,	PickObjMgr.PickObjectPropType.PICK_OBJ_COIN_SILVER, 6f), 
  				}
			,	new float[3] {20f, 20f, 20f}
			,	new float[3] {0f, 0f, 0f}
			)	
		);
  		// This uses the single-argument SetProgressBarTime overload, unlike the calls that also
  		// pass a scale.
  		SetProgressBarTime(53f);

  		assaultState = AssaultState.FINAL_WAVE;
  	}
  	
  	public virtual IEnumerator Assault21() 
  	{
		// The 80 second bar is set before any spawning and stays as the bar until
		// SetProgressBarWavesTime replaces it near the end.
		SetProgressBarTime(80f, 0.8f);
  		DefRockSetup();

  		SetWindDataList(
			new WindData[]
  			{
  				new WindData(WindType.SOFT_BREEZE, 		3.0f, 4.0f), 
  				new WindData(WindType.TO_FORTRESS_SOFT, 8.0f, 12.0f), 
  			}, 
  			ListChangeMode.RANDOM_FROM_LIST
  		);
  		
  		StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(
  			Random.Range(4f,5f)
  		,	new Box.Reward[] 
   			{
  				Box.Reward.SILVER_COIN,
  			}
  		,	 ComputeBoxCarrierSpeedMult()));
  		
  		// The foot groups start after waitForShieldsTime and use what is left of the shield
  		// window: 40 − 20 = 20 seconds.
  		float shieldSpawnTime = 40f;
  		float waitForShieldsTime = 20f;
  		// pusherPickObj is set before the vehicle groups are configured.
  		VikingSpawnPoint.instance.pusherPickObj = PickObjMgr.PickObjectPropType.PICK_OBJ_COIN_SILVER;
  		VikingSpawnPoint.instance.SetupVehiclePrefabsEx(new VikingSpawnPoint.PrefabSetupData[]
  			{
  				new VikingSpawnPoint.PrefabSetupData(3, 4, shieldSpawnTime, 0f, false),
  			}
  		);
  		
  		yield return new WaitForSeconds(waitForShieldsTime);
  		
  		float remainingTime = shieldSpawnTime - waitForShieldsTime;
   		VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[]
  			{
  				new VikingSpawnPoint.PrefabSetupData(0, 10, remainingTime, 1.5f, false),
  				new VikingSpawnPoint.PrefabSetupData(8, 5, remainingTime, 1.5f, false),
  				new VikingSpawnPoint.PrefabSetupData(9, 2, remainingTime, 1.5f, false)
  			}
  		);
  		
  		// Waits through the foot phase plus 13 seconds: 20 + 13 = 33 seconds.
  		yield return new WaitForSeconds(remainingTime + 13f);
  		
  		// This carrier is yielded, so the pickup wait below starts only when the carrier coroutine
  		// has finished.
  		yield return StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(
  			0f
  		,	new Box.Reward[] 
   			{
  				Box.Reward.SILVER_COIN,
  			}
  		,	 ComputeBoxCarrierSpeedMult()));
  		
  		yield return new WaitForSeconds(g_WaitForPickTime + 6.5f);
  		// Vehicle 12 spawns after the pickup window plus 6.5 seconds. Another waitForShieldsTime
  		// (20 seconds) then passes before the closing wave.
  		VikingSpawnPoint.instance.SpawnVehicle(12);
  		
  		yield return new WaitForSeconds(waitForShieldsTime);
  		
  		// These wave values match the wave passed to AutoWarriorWave below but are a separate
  		// instance, so both must be edited together to keep the bar accurate.
  		WaveSpawner.WaveData[] waveData = {
  		new WaveSpawner.WaveData (5, 8, 4, 0, 0, 0, 0, 0, PickObjMgr.PickObjectPropType.PICK_OBJ_COIN_SILVER) 
		    };
  		
  		VikingSpawnPoint.instance.SetProgressBarWavesTime(waveData, 1);
  		
		// This AutoWarriorWave overload takes no leading float. It is yielded, so FINAL_WAVE is
		// set only after the wave coroutine completes.
		yield return StartCoroutine(
			AutoWarriorWave
  			(
  				new WaveSpawner.WaveData[] 
  				{
  		new WaveSpawner.WaveData (5, 8, 4, 0, 0, 0, 0, 0, PickObjMgr.PickObjectPropType.PICK_OBJ_COIN_SILVER) 
  				}
			,	new float[1] {0f}
			,	new float[1] {0.25f}
			)	
		);
  		
 		assaultState = AssaultState.FINAL_WAVE;
  	}
  	
  	public virtual IEnumerator Assault22() 
  	{
  		DefRockSetup();
  		
  		// The goal is null when the named object or its GoalObstacle component is missing.
  		// maxGoalCount comes from the first star entry of the current level, and only when both
  		// the stage and level indices are non-negative; otherwise it keeps its existing value.
  		GameObject goalGO = GameObject.Find("Goal_Vikings_Obstacle");
  		GoalObstacle goal = null;
		if(goalGO)
		{
			goal = goalGO.GetComponent(typeof(GoalObstacle)) as GoalObstacle;
			if(goal && GlobalObj.instance.currentStageIndex >= 0 && GlobalObj.instance.currentLevelIndex >= 0)
				goal.maxGoalCount = ConstData.instance.stageData[GlobalObj.instance.currentStageIndex].levelData[GlobalObj.instance.currentLevelIndex].starData[0].count;
		}
		// REGULAR_WARRIOR is mapped to a silver coin reward during the 60 second timed phase.
		VikingSpawnPoint.instance.SetType2Reward(VikingSpawnPoint.VikingType.REGULAR_WARRIOR, PickObjMgr.PickObjectPropType.PICK_OBJ_COIN_SILVER);
		float remainingTime = 60f;
  		VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[]
  			{
  				new VikingSpawnPoint.PrefabSetupData(0, 4, remainingTime, 1.5f, false),
  				new VikingSpawnPoint.PrefabSetupData(8, 50, remainingTime, 1.5f, false),
  				new VikingSpawnPoint.PrefabSetupData(9, 4, remainingTime, 1.5f, false),
  			}
  		);
  		
  		SetProgressBarTime(remainingTime, 0.9f);
  		
		yield return new WaitForSeconds(remainingTime);
		// MatchEnd is guarded because the goal lookup above can leave it null.
		if(goal)
			goal.MatchEnd();
		yield return StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(0));
		// Clears the REGULAR_WARRIOR reward once threat reaches 0, so the closing group spawned
		// below is set up with PICK_OBJ_NONE.
		VikingSpawnPoint.instance.SetType2Reward(VikingSpawnPoint.VikingType.REGULAR_WARRIOR, PickObjMgr.PickObjectPropType.PICK_OBJ_NONE);
		// Kept in a local array so the same setup data feeds both SetupPrefabsEx and
		// SetProgressBarTimeEx.
		VikingSpawnPoint.PrefabSetupData[] prefabData = {
			new VikingSpawnPoint.PrefabSetupData(1, 4, 4, 0.5f, false)
		};
  		VikingSpawnPoint.instance.SetupPrefabsEx(prefabData);
  		VikingSpawnPoint.instance.SetProgressBarTimeEx(prefabData);

 		assaultState = AssaultState.FINAL_WAVE;
  	}
  	
  	public virtual IEnumerator Assault23() 
  	{
  		GameObject goalGO = GameObject.Find("Goal_Vikings_Obstacle");
  		GoalObstacle goal = null;
		if(goalGO)
		{
			goal = goalGO.GetComponent(typeof(GoalObstacle)) as GoalObstacle;
			if(goal && GlobalObj.instance.currentStageIndex >= 0 && GlobalObj.instance.currentLevelIndex >= 0)
				goal.maxGoalCount = ConstData.instance.stageData[GlobalObj.instance.currentStageIndex].levelData[GlobalObj.instance.currentLevelIndex].starData[0].count;
		}
		
  		// One cactus entry followed by four standard rock entries, used in SEQUENCE_LOOP mode;
  		// this assault does not call DefRockSetup.
  		SetRockDataList
  		(
  			new RockData[] 
  			{
  				new RockData(Rock.RockType.CACTUS, 0),
  				new RockData(Rock.RockType.STANDARD_ROCK, 0),
  				new RockData(Rock.RockType.STANDARD_ROCK, 0),
  				new RockData(Rock.RockType.STANDARD_ROCK, 0),
  				new RockData(Rock.RockType.STANDARD_ROCK, 0)
  			},
  			ListChangeMode.SEQUENCE_LOOP
  		);
  		
  		StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(
  			Random.Range(12f,16f)
  		,	new Box.Reward[] 
   			{
  				Box.Reward.SILVER_COIN,
  			}
  		,	 ComputeBoxCarrierSpeedMult()));
  		
  		// ramPickObj is set to silver before the vehicle group is configured.
  		VikingSpawnPoint.instance.ramPickObj = PickObjMgr.PickObjectPropType.PICK_OBJ_COIN_SILVER;
  		float remainingTime = 65f;
  		VikingSpawnPoint.instance.SetupVehiclePrefabsEx(new VikingSpawnPoint.PrefabSetupData[]
			{
				new VikingSpawnPoint.PrefabSetupData(3, 3, remainingTime, 0f, false)
			}
		);
  		VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[]
  			{
  				new VikingSpawnPoint.PrefabSetupData(8, 50, remainingTime, 1.5f, false),
  				new VikingSpawnPoint.PrefabSetupData(1, 5, remainingTime, 1.5f, false, 8),
  			}
  		);
  		SetProgressBarTime(remainingTime, 1);
  		
		yield return new WaitForSeconds(remainingTime);
  		if(goal)
			goal.MatchEnd();
		// The two-argument WaitForThreatLEqual(0, 0) form is used here, unlike the single-argument
		// call in assaults 22, 24 and 25.
		yield return StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(0,0));
 		assaultState = AssaultState.FINAL_WAVE;
  	}
  	
  	public virtual IEnumerator Assault24() 
  	{
  		GameObject goalGO = GameObject.Find("Goal_Vikings_Obstacle");
  		GoalObstacle goal = null;
		if(goalGO)
		{
			goal = goalGO.GetComponent(typeof(GoalObstacle)) as GoalObstacle;
			if(goal && GlobalObj.instance.currentStageIndex >= 0 && GlobalObj.instance.currentLevelIndex >= 0)
				goal.maxGoalCount = ConstData.instance.stageData[GlobalObj.instance.currentStageIndex].levelData[GlobalObj.instance.currentLevelIndex].starData[0].count;
		}

  		DefRockSetup();
  		
  		StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(
  			Random.Range(32f, 45f)
  		,	new Box.Reward[] 
   			{
  				Box.Reward.SILVER_COIN,
  			}
  		,	 ComputeBoxCarrierSpeedMult()));
  		
  		// ramPickObj is gold here and the vehicle group uses index 4 instead of 3.
  		VikingSpawnPoint.instance.ramPickObj = PickObjMgr.PickObjectPropType.PICK_OBJ_COIN_GOLD;
  		float remainingTime = 65f;
  		InitCamouflage(10, springDayCamouflage);

  		VikingSpawnPoint.instance.SetupVehiclePrefabsEx(new VikingSpawnPoint.PrefabSetupData[]
			{
				new VikingSpawnPoint.PrefabSetupData(4, 3, remainingTime, 0f, false)
			}
		);
  		VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[]
  			{
  				new VikingSpawnPoint.PrefabSetupData(8, 42, remainingTime, 1.5f, false),  
  				new VikingSpawnPoint.PrefabSetupData(2, 2, remainingTime, 1.5f, false, 8)
  			}
  		);
  		
  		// The bar is set to 70 seconds, 65 + 5, while MatchEnd comes after the 65 second wait.
  		SetProgressBarTime(remainingTime + 5f, 1);
 		yield return new WaitForSeconds(remainingTime);
 		if(goal)
			goal.MatchEnd();
		yield return StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(0));

 		assaultState = AssaultState.FINAL_WAVE;
  	}
  	
  	public virtual IEnumerator Assault25() 
  	{
  		DefRockSetup();

  		GameObject goalGO = GameObject.Find("Goal_Vikings_Obstacle");
  		GoalObstacle goal = null;
		if(goalGO)
		{
			goal = goalGO.GetComponent(typeof(GoalObstacle)) as GoalObstacle;
			if(goal && GlobalObj.instance.currentStageIndex >= 0 && GlobalObj.instance.currentLevelIndex >= 0)
				goal.maxGoalCount = ConstData.instance.stageData[GlobalObj.instance.currentStageIndex].levelData[GlobalObj.instance.currentLevelIndex].starData[0].count;
		}
		
		// A single from-fortress hurricane with NO_CHANGE covers the opening phase until the list
		// is replaced after the box pickup.
		SetWindDataList
		(
			new WindData[]
			{
		  		new WindData(WindType.FROM_FORTRESS_HURICANE, 		5.0f, 5.0f), 
			}
			,	ListChangeMode.NO_CHANGE
		);

 		// The bar tracks a count of 4 REGULAR_WARRIOR and FAST_WARRIOR vikings at scale 0.15, to
 		// match the warriors the first box carrier releases.
 		SetProgressBarVikingCount(4, new VikingSpawnPoint.VikingType[] {
			VikingSpawnPoint.VikingType.REGULAR_WARRIOR,
			VikingSpawnPoint.VikingType.FAST_WARRIOR
		},0.15f);
  		
 		// The five rewards listed here are REGULAR_WARRIOR, FAST_WARRIOR three times, and
 		// GOLD_COIN. The carrier is yielded, so the rest of the assault waits for it to finish.
 		yield return StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(
  			Random.Range(1f,2f)
  		,	new Box.Reward[] 
   			{
  				Box.Reward.REGULAR_WARRIOR,
  				Box.Reward.FAST_WARRIOR,
  				Box.Reward.FAST_WARRIOR,
  				Box.Reward.FAST_WARRIOR,
  				Box.Reward.GOLD_COIN,
  			}
  		,	 ComputeBoxCarrierSpeedMult()));
  		
  		yield return new WaitForSeconds(g_WaitForPickTime + 6.5f);
  		
  		// After the pickup window, wind switches to a random choice among five types.
  		SetWindDataList(
  			new WindData[]
  			{
  				new WindData(WindType.SOFT_BREEZE, 		3.0f, 4.0f), 
  				new WindData(WindType.TO_FORTRESS_SOFT, 8.0f, 12.0f), 
  				new WindData(WindType.TO_FORTRESS_STRONG, 8.0f, 12.0f), 
  				new WindData(WindType.FROM_FORTRESS_SOFT, 8.0f, 12.0f), 
  				new WindData(WindType.FROM_FORTRESS_STRONG, 8.0f, 12.0f), 
  			}, 
  			ListChangeMode.RANDOM_FROM_LIST
  		);
  		
  		// RAM_02 drops silver and LARGE_VIKING drops gold during the 75 second phase.
  		VikingSpawnPoint.instance.SetType2Reward(VikingSpawnPoint.VikingType.RAM_02, PickObjMgr.PickObjectPropType.PICK_OBJ_COIN_SILVER);
 		VikingSpawnPoint.instance.SetType2Reward(VikingSpawnPoint.VikingType.LARGE_VIKING, PickObjMgr.PickObjectPropType.PICK_OBJ_COIN_GOLD);
  		float remainingTime = 75f;

  		InitCamouflage(10, springDayCamouflage);
  		VikingSpawnPoint.instance.SetupVehiclePrefabsEx(new VikingSpawnPoint.PrefabSetupData[]
			{
				new VikingSpawnPoint.PrefabSetupData(4, 5, remainingTime, 0f, false)
			}
		);
  		VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[]
  			{
  				new VikingSpawnPoint.PrefabSetupData(0, 20, remainingTime, 1.5f, false),  
  				new VikingSpawnPoint.PrefabSetupData(1, 4, remainingTime, 1.5f, false, 9),
  				new VikingSpawnPoint.PrefabSetupData(2, 2, remainingTime, 1.5f, false, 0)
  			}
  		);
  		
  		SetProgressBarTime(
  			remainingTime,
			0.95f
  		);
 		yield return new WaitForSeconds(remainingTime);
 		if(goal)
			goal.MatchEnd();
		yield return StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(0));
  		// After the timed phase and threat reaching 0, one more prefab, index 6, spawns. The bar
  		// is reset to 1 second while waiting for that last threat to clear.
  		VikingSpawnPoint.instance.SpawnPrefab(6);
  		
  		SetProgressBarTime(1f, 1f);
  		yield return StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(1f,0));

 		assaultState = AssaultState.FINAL_WAVE;
  	}
  	
  	public virtual IEnumerator Assault26() 
  	{
  		// LARGE_VIKING drops silver here, whereas in assault 25 it drops gold.
  		VikingSpawnPoint.instance.SetType2Reward(VikingSpawnPoint.VikingType.LARGE_VIKING, PickObjMgr.PickObjectPropType.PICK_OBJ_COIN_SILVER);
  		SetRockDataList
  		(
  			new RockData[] 
  			{
  				new RockData(Rock.RockType.STANDARD_ROCK, 0.2f),
  				new RockData(Rock.RockType.STATUE, 0)
  			},
  			ListChangeMode.RANDOM_FROM_LIST
  		);
  		
  		InitCamouflage(10, springCamouflage);
  		float remainingTime = 60f;
  		VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[]
			{
				new VikingSpawnPoint.PrefabSetupData(0, 15, remainingTime, 1.5f, false),
  				new VikingSpawnPoint.PrefabSetupData(8, 25, remainingTime, 1.5f, false),
  				new VikingSpawnPoint.PrefabSetupData(9, 8, remainingTime, 1.5f, false),
  				new VikingSpawnPoint.PrefabSetupData(6, 5, remainingTime, 1.5f, false),
  			}
  		);
  		SetProgressBarTime(
  			remainingTime,
			0.85f
  		);
  		// Waits on the threshold built from 60 and 10 before the camouflage switch and the closing
  		// group.
  		yield return StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(remainingTime, 10f));
  		// Both camouflage fields are set to 1 after that threat wait and before the closing group
  		// is set up.
  		VikingSpawnPoint.instance.maxCamouflageCounter = 1;
  		VikingSpawnPoint.instance.camouflageEnabled = 1;
  		// remainingTime is reused for the closing phase. (int)8 gives a count of 8 for group 10,
  		// and its third argument is 3 seconds rather than remainingTime.
  		remainingTime = 8f;
  		SetProgressBarTime(
  			remainingTime,
			1f
  		);
		VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[]
			{
				new VikingSpawnPoint.PrefabSetupData(10,  (int)remainingTime, 3f, 1.5f, false)
			}
		);

 		assaultState = AssaultState.FINAL_WAVE;
  	}
  	
  	public virtual IEnumerator Assault27()
  	{
  		// ForceStandardRocks is started with StartCoroutine_Auto and is not awaited.
  		StartCoroutine_Auto(ForceStandardRocks(true, 3));
  		int improvLevel = (int)SaveData.instance.CurrentProfile().improvement[(int)Vikings.DoOnTypes.DAY_FORT_WIND];
  		WindType favourableWind = WindType.SOFT_BREEZE;
  		// Improvement level 0 gives a from-fortress hurricane and level 1 a strong from-fortress
  		// wind. Any other level leaves the default SOFT_BREEZE.
  		switch(improvLevel)
  		{
  		case 0:
  			favourableWind = WindType.FROM_FORTRESS_HURICANE;
  			break;
		case 1:
  			favourableWind = WindType.FROM_FORTRESS_STRONG;
  			break;
  		}
  		// A nine-entry list run in SEQUENCE mode, with favourableWind at every third position,
  		// including the final entry.
  		SetWindDataList(
  			new WindData[] 
  			{
  		new WindData(WindType.TO_FORTRESS_STRONG, 		10, 10),
  		new WindData(WindType.TO_FORTRESS_HURICANE, 	 5,  5),
  		new WindData(favourableWind, 					 8,  8),
  		new WindData(WindType.TO_FORTRESS_STRONG, 		 9,  9),
		new WindData(WindType.TO_FORTRESS_HURICANE,   	 4,  4),
		new WindData(favourableWind, 					 9,  9),
  		new WindData(WindType.TO_FORTRESS_STRONG, 		 8,  8),
  		new WindData(WindType.TO_FORTRESS_HURICANE, 	 3,  3),
  		new WindData(favourableWind, 				   999,999)
  			}
  			, ListChangeMode.SEQUENCE
  		);
  		
  		// The foot phase does not start until VikingSpawnPoint reports a vehicle count of 1, plus
  		// a further 1.5 seconds.
  		yield return StartCoroutine_Auto(VikingSpawnPoint.instance.WaitForVehicleCount(1));
  		yield return new WaitForSeconds(1.5f);
  		VikingSpawnPoint.instance.SetType2Reward(VikingSpawnPoint.VikingType.STRONG_WARRIOR, PickObjMgr.PickObjectPropType.PICK_OBJ_COIN_GOLD);
		float remainingTime = 60f;
		SetProgressBarTime(
  			remainingTime,
  			1f
  		);
		// Group 9 gets half the window, 60 × 0.5 = 30, while groups 0 and 8 use the full 60.
		VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[]
			{
				new VikingSpawnPoint.PrefabSetupData(0, 5, remainingTime, 1.5f, false),
				new VikingSpawnPoint.PrefabSetupData(8, 5, remainingTime, 1.5f, false),
				new VikingSpawnPoint.PrefabSetupData(9, 5, remainingTime * 0.5f, 1.5f, false),
			}
		);
		// The assault ends when the vehicle count reaches 0, not when the timer runs out.
		// DisableAllPrefabs then turns off the foot groups before FINAL_WAVE is set.
		yield return StartCoroutine_Auto(VikingSpawnPoint.instance.WaitForVehicleCount(0));
		VikingSpawnPoint.instance.DisableAllPrefabs();
  		
 		assaultState = AssaultState.FINAL_WAVE;
  	}
  	
  	public virtual IEnumerator Assault28() 
  	{	  		
  		InitTransientStats();
  		// Standard rocks are mixed with rolling rocks, chosen at random from the list.
  		SetRockDataList(
  			new RockData[] 
  			{
  				new RockData(Rock.RockType.STANDARD_ROCK, 0.25f),
  				new RockData(Rock.RockType.ROLLING_ROCK, 0)
  			},
  			ListChangeMode.RANDOM_FROM_LIST);
  			
  		StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(
  			Random.Range(3f,4f)
  		,	new Box.Reward[] 
   			{
  				Box.Reward.GOLD_COIN,
  			}
  		,	 ComputeBoxCarrierSpeedMult()));
  		
		VikingSpawnPoint.instance.SetType2Reward(VikingSpawnPoint.VikingType.LARGE_VIKING, PickObjMgr.PickObjectPropType.PICK_OBJ_COIN_SILVER);
		float remainingTime = 70f;
  		// Camouflage is initialised with 5, half the value the other spring assaults pass.
  		InitCamouflage(5, springDayCamouflage);
		VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[]
			{
			new VikingSpawnPoint.PrefabSetupData(0, 5, remainingTime, 1.5f, false),
  				new VikingSpawnPoint.PrefabSetupData(8, 30, remainingTime, 1.5f, false),
  				new VikingSpawnPoint.PrefabSetupData(1, 4, remainingTime, 1.5f, false, 9),
  				new VikingSpawnPoint.PrefabSetupData(2, 4, remainingTime, 1.5f, false, 9),
  				new VikingSpawnPoint.PrefabSetupData(9, 5, remainingTime, 1.5f, false),
  				new VikingSpawnPoint.PrefabSetupData(6, 6, remainingTime, 1.5f, false),
			}
		);
		SetProgressBarTime(remainingTime, 1f);
		// FINAL_WAVE is set five seconds in, well before the 70 second bar ends, while the six
		// groups configured above were all given the 70 second remainingTime.
		yield return new WaitForSeconds(5);

 		assaultState = AssaultState.FINAL_WAVE;
  	}
}
