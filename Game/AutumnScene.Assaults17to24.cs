/*
 * Scripts assaults 17 to 24 of the autumn scene as Unity coroutines. Each AssaultN coroutine does
 * three kinds of setup: it schedules box carriers with rewards, hands batches of PrefabSetupData
 * to the VikingSpawnPoint.instance singleton, and sets the progress bar. It then yields on timers
 * or on SceneDefs.instance.WaitForThreatLEqual, and every AssaultN ends by setting assaultState to
 * AssaultState.FINAL_WAVE. Helper coroutines such as the base-jumper and shield spawners are
 * either started alongside an assault with StartCoroutine, which lets both run at once, or awaited
 * with yield return StartCoroutine, which holds the assault until the helper finishes.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public partial class AutumnScene : TutorialScene
{
	/// <summary>
	/// Drives spawns through the given JumpBase on a fixed timetable rather than through
	/// VikingSpawnPoint.instance. Assault17 starts it without awaiting it, so it runs beside the
	/// main timeline and sets no assault state itself.
	/// </summary>
	public virtual IEnumerator Assault17_BaseJumperSpawn (JumpBase jumpBase)
	{
		// One counter serves all three loops, so it is reset to zero before the second and third
		// loops.
		int i = 0;
		
		float TIME_TO_REACH_FORTRESS = 0.1f; 
		float SPAWN_TIME_VARIANCE = 0.33f;

		// Total timing: five calls 5 s apart take 25 s, plus a 6 s gap is 31 s; five calls 4 s
		// apart make 51 s; another 6 s gap makes 57 s; five more calls 4 s apart make 77 s. The
		// last call therefore comes about 77 s after the coroutine starts.
		while (i < 5)
		{
			jumpBase.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData(9, 3, TIME_TO_REACH_FORTRESS, SPAWN_TIME_VARIANCE));
			yield return new WaitForSeconds(5);
			i++;
		}
		jumpBase.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData(12, 1, TIME_TO_REACH_FORTRESS, SPAWN_TIME_VARIANCE));
		yield return new WaitForSeconds(6);
		i = 0;
		while (i < 5)
		{
			jumpBase.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData( 0, 3, TIME_TO_REACH_FORTRESS, SPAWN_TIME_VARIANCE));
			yield return new WaitForSeconds(4);
			i++;
		}
		jumpBase.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData(11, 2, TIME_TO_REACH_FORTRESS, SPAWN_TIME_VARIANCE));
		yield return new WaitForSeconds(6);
		i = 0;
		while (i < 5)
		{
			jumpBase.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData(8, 4, TIME_TO_REACH_FORTRESS, SPAWN_TIME_VARIANCE));
			yield return new WaitForSeconds(4);
			i++;
		}
		// The third argument rises from 0.1 to 5 only for this final call; every earlier call used
		// 0.1.
		TIME_TO_REACH_FORTRESS = 5f;
		jumpBase.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData(11, 3, TIME_TO_REACH_FORTRESS, SPAWN_TIME_VARIANCE));
	}

	//Assault 17 final
	public virtual IEnumerator Assault17()
	{
		// The bar is set first, so it is in place even on the early-exit path below.
		SetProgressBarTime(84, 1f);
		
		JumpBase jumpBase = null;
		// Looks the jump base up by object name. If no "FG_Peak" object exists, or it has no
		// JumpBase component, the assault spawns nothing and goes straight to FINAL_WAVE.
		GameObject jumpBaseGO = GameObject.Find("FG_Peak");
		if (jumpBaseGO)
			jumpBase = (JumpBase)jumpBaseGO.GetComponent(typeof(JumpBase));
		if (jumpBase == null)
		{
			assaultState = AssaultState.FINAL_WAVE;
			yield break;
		}
		float remainingTime;
		DefRockSetup();
		// Five carriers are scheduled at 10, 20, 30, 40 and 50 s. The first three get 1.25 times
		// the computed speed multiplier and the last two get the plain multiplier.
		Box.Reward[] rewards_1 = { Box.Reward.BERSERKER_ARROW, Box.Reward.SILVER_COIN, Box.Reward.SILVER_COIN };
		StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(10, rewards_1, ComputeBoxCarrierSpeedMult()*1.25f));
		Box.Reward[] rewards_2 = { Box.Reward.TRIPLE_ARROW, Box.Reward.SILVER_COIN, Box.Reward.SILVER_COIN };
		StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(20, rewards_2, ComputeBoxCarrierSpeedMult()*1.25f));
		Box.Reward[] rewards_3 = { Box.Reward.TRIPLE_ARROW, Box.Reward.SILVER_COIN };
		StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(30, rewards_3, ComputeBoxCarrierSpeedMult()*1.25f));
		Box.Reward[] rewards_4 = { Box.Reward.BERSERKER_ARROW, Box.Reward.SILVER_COIN };
		StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(40, rewards_4, ComputeBoxCarrierSpeedMult()*1f));
		Box.Reward[] rewards_5 = { Box.Reward.TRIPLE_ARROW };
		StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(50, rewards_5, ComputeBoxCarrierSpeedMult()*1f));
		
		// Started without yield, so the jumper timetable and the timeline below run at the same
		// time.
		StartCoroutine(Assault17_BaseJumperSpawn(jumpBase));
		
		remainingTime = 70;
		VikingSpawnPoint.instance.SetupPrefabsEx(
			new VikingSpawnPoint.PrefabSetupData(6, 8, remainingTime, 1.5f, false),
			new VikingSpawnPoint.PrefabSetupData(2, 8, remainingTime, 3f, false, 8),//archer
			new VikingSpawnPoint.PrefabSetupData(4, 2, remainingTime, 15f, false));//shieldman
			
		
		// After 40 s a second batch is queued with 70 − 40 = 30 as its time argument, so it is
		// measured against what is left of the original 70.
		float deltaTime = 40;
		yield return new WaitForSeconds(deltaTime);
		VikingSpawnPoint.instance.SetupPrefabsEx(
			new VikingSpawnPoint.PrefabSetupData(11, 5, remainingTime - deltaTime, 1.5f, false));
		// The same 30 is passed to the threat wait. FINAL_WAVE is set only after that wait
		// finishes.
		yield return StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(remainingTime - deltaTime, 0));
		assaultState = AssaultState.FINAL_WAVE;
	}
	
	/// <summary>
	/// Issues four shield vehicles with their crews, 15 s apart. The vehicle type steps SHIELD,
	/// SHIELD_HARD, SHIELD_2X, SHIELD_3X and the crews gain bomb warriors. After a further 15 s it
	/// runs a transport spawner.
	/// </summary>
	public virtual IEnumerator Assault18_ShieldSpawn()
	{
		ShieldSpawn(VikingSpawnPoint.VehicleType.SHIELD,
				new VikingSpawnPoint.VikingType[] { 
				VikingSpawnPoint.VikingType.FAST_WARRIOR ,
				VikingSpawnPoint.VikingType.STRONG_WARRIOR ,
				VikingSpawnPoint.VikingType.REGULAR_WARRIOR });
		yield return new WaitForSeconds(15);
		ShieldSpawn(VikingSpawnPoint.VehicleType.SHIELD_HARD,
				new VikingSpawnPoint.VikingType[] { 
				VikingSpawnPoint.VikingType.FAST_WARRIOR ,
				VikingSpawnPoint.VikingType.STRONG_WARRIOR  ,
				VikingSpawnPoint.VikingType.BOMB_REGULAR_WARRIOR });
		yield return new WaitForSeconds(15);
		ShieldSpawn(VikingSpawnPoint.VehicleType.SHIELD_2X,
				new VikingSpawnPoint.VikingType[] { 
				VikingSpawnPoint.VikingType.FAST_WARRIOR ,
				VikingSpawnPoint.VikingType.REGULAR_WARRIOR ,
				VikingSpawnPoint.VikingType.BOMB_STRONG_WARRIOR  });	
		yield return new WaitForSeconds(15);
		ShieldSpawn(VikingSpawnPoint.VehicleType.SHIELD_3X,
				new VikingSpawnPoint.VikingType[] { 
				VikingSpawnPoint.VikingType.FAST_WARRIOR ,
				VikingSpawnPoint.VikingType.REGULAR_WARRIOR ,
				VikingSpawnPoint.VikingType.BOMB_STRONG_WARRIOR  });	
		yield return new WaitForSeconds(15);
		// Prefab 8 is set up with a second argument of −1 while the transport spawner is awaited.
		// It is set up again with 0 once VehicleSpawner has finished.
		VikingSpawnPoint.instance.SetupPrefabs(new VikingSpawnPoint.PrefabSetupData(8, -1, 4f, 5f));
		yield return StartCoroutine(VehicleSpawner(
			new VikingSpawnPoint.VehicleType[] { VikingSpawnPoint.VehicleType.TRANSPORT_01
			}, 15f, 10f, 10f));
		VikingSpawnPoint.instance.SetupPrefabs(new VikingSpawnPoint.PrefabSetupData(8, 0, 4f, 5f));
	}
	//Assault 18 final
	public virtual IEnumerator Assault18()
	{
		DefRockSetup();
		// Both carriers get random delays, 10–20 s and 30–40 s, so they never overlap.
		StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(UnityEngine.Random.Range(10.0f, 20.0f),
			new Box.Reward[]{Box.Reward.SILVER_COIN, Box.Reward.SILVER_COIN, Box.Reward.SILVER_COIN}, ComputeBoxCarrierSpeedMult()));
		
		StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(UnityEngine.Random.Range(30.0f, 40.0f),
			new Box.Reward[]{Box.Reward.SILVER_COIN, Box.Reward.SILVER_COIN, Box.Reward.SILVER_COIN}, ComputeBoxCarrierSpeedMult()));
			
		
		float remainingTime;
		// Both arguments are the integer 0, so Random.Range returns 0 and the wait is always zero.
		WaitSpawnNextWave(UnityEngine.Random.Range(0, 0));
		
		remainingTime = 70;
		VikingSpawnPoint.instance.SetupPrefabsEx(
			new VikingSpawnPoint.PrefabSetupData(2, 8, remainingTime, 3, false),//archer
			new VikingSpawnPoint.PrefabSetupData(3, 4, remainingTime, 3, false, 8),//swordsman
			new VikingSpawnPoint.PrefabSetupData(4, 2, remainingTime, 15, false, 9));//shieldman
		// The bar gets the 70 s batch time plus 2, which is 72.
		SetProgressBarTime(remainingTime + 2, 1f);
		// This assault holds here until the whole shield routine, including its transport spawner,
		// completes. It does not wait on threat level.
		yield return StartCoroutine(Assault18_ShieldSpawn());
		assaultState = AssaultState.FINAL_WAVE;
	}
	public virtual IEnumerator Assault19()
	{
		// The opening batch uses a time argument of only 3, after which the routine waits a flat
		// 12 s.
		SetProgressBarTime(60, 1);
		float remainingTime;
		remainingTime = 3;
		VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData(8, 6, remainingTime, 3),
			new VikingSpawnPoint.PrefabSetupData(0, 7, remainingTime, 3),
			new VikingSpawnPoint.PrefabSetupData(9, 5, remainingTime, 3),
			new VikingSpawnPoint.PrefabSetupData(6, 1, remainingTime, 3));
		yield return new WaitForSeconds(12);
		// SpawnNextWave() runs as soon as this line is reached, because the argument is evaluated
		// first. WaitForWave is then given that wave with 20 and 0.
		yield return StartCoroutine(Util.WaitForWave(SpawnNextWave(), 20, 0));
		remainingTime = 60;
		VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData(8, 16, remainingTime, 3),
			new VikingSpawnPoint.PrefabSetupData(0, 14, remainingTime, 3),
			new VikingSpawnPoint.PrefabSetupData(9, 12, remainingTime, 3),
			new VikingSpawnPoint.PrefabSetupData(6, 8, remainingTime, 3));		
		// Progress is set to 60 + 4 = 64. DefSpawnAllWaves is started 30 s later and is not
		// awaited, so the threat wait runs alongside it.
		float offset = 30f;
		SetProgressBarTime(remainingTime + 4, 1f);
		yield return new WaitForSeconds(offset);
		StartCoroutine(DefSpawnAllWaves());
		yield return StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(0, 0));
		assaultState = AssaultState.FINAL_WAVE;
	}
	/// <summary>
	/// Two shield vehicles 30 s apart. Unlike the assault 18 helper, it ends without any prefab or
	/// transport setup.
	/// </summary>
	public virtual IEnumerator Assault20_ShieldSpawn()
	{
		ShieldSpawn(VikingSpawnPoint.VehicleType.SHIELD,
				new VikingSpawnPoint.VikingType[] { 
				VikingSpawnPoint.VikingType.FAST_WARRIOR ,
				VikingSpawnPoint.VikingType.STRONG_WARRIOR ,
				VikingSpawnPoint.VikingType.REGULAR_WARRIOR });
		yield return new WaitForSeconds(30);
		ShieldSpawn(VikingSpawnPoint.VehicleType.SHIELD_HARD,
				new VikingSpawnPoint.VikingType[] { 
				VikingSpawnPoint.VikingType.FAST_WARRIOR ,
				VikingSpawnPoint.VikingType.STRONG_WARRIOR  ,
				VikingSpawnPoint.VikingType.REGULAR_WARRIOR });
	}

	//assault 20
	public virtual IEnumerator Assault20()
	{
		float remainingTime;
		// One array instance is passed to both carriers, so each delivers a single ruby coin.
		Box.Reward[] rewards = { Box.Reward.RUBY_COIN };
		StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(UnityEngine.Random.Range(15.0f, 30.0f), rewards, ComputeBoxCarrierSpeedMult()));
		StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(UnityEngine.Random.Range(35.0f, 50.0f), rewards, ComputeBoxCarrierSpeedMult()));
		// During the first two phases the wind is drawn at random from a soft breeze and a soft
		// wind toward the fortress.
		SetWindDataList(
			new WindData[] { 
				new WindData(WindType.SOFT_BREEZE, 20, 25),
				new WindData(WindType.TO_FORTRESS_SOFT, 12, 15),
					
			},
			ListChangeMode.RANDOM_FROM_LIST);
		DefRockSetup();
		// Runs the shield helper beside the three timed phases. It is not awaited.
		StartCoroutine_Auto(Assault20_ShieldSpawn());
		
		remainingTime = 20f;
		VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData(0, 8, remainingTime, 1),
			new VikingSpawnPoint.PrefabSetupData(8, 12, remainingTime, 1),
			new VikingSpawnPoint.PrefabSetupData(9, 4, remainingTime, 1));
		// There are three 20 s phases, with the bar's second argument rising 0.33, 0.66, 1. The
		// first two phases each wait a fixed 20 + 5 = 25 s instead of waiting on threat.
		SetProgressBarTime(remainingTime, 0.33f);
		yield return new WaitForSeconds(remainingTime + 5);
		remainingTime = 20;
		VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData(0, 10, remainingTime, 1),
			new VikingSpawnPoint.PrefabSetupData(8, 12, remainingTime, 1),
			new VikingSpawnPoint.PrefabSetupData(9, 4, remainingTime, 1),
			new VikingSpawnPoint.PrefabSetupData(6, 1, remainingTime, 1));
		SetProgressBarTime(remainingTime, 0.66f);
		yield return new WaitForSeconds(remainingTime + 5);
		// The third phase opens with an immediate triple-arrow carrier. It also switches the wind
		// to a single strong wind toward the fortress with NO_CHANGE.
		StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(0, new Box.Reward[] { Box.Reward.TRIPLE_ARROW }, ComputeBoxCarrierSpeedMult()));
		SetWindDataList(
			new WindData[] { 
				new WindData(WindType.TO_FORTRESS_STRONG, 12, 15)
			},
			ListChangeMode.NO_CHANGE);
		
		remainingTime = 20;
		VikingSpawnPoint.instance.SetupPrefabsEx(
			new VikingSpawnPoint.PrefabSetupData(0, 9, remainingTime, 1),
			new VikingSpawnPoint.PrefabSetupData(8, 6, remainingTime, 2),
			new VikingSpawnPoint.PrefabSetupData(9, 6, remainingTime, 3),
			new VikingSpawnPoint.PrefabSetupData(6, 2, remainingTime, 3));
		
		SetProgressBarTime(remainingTime, 1f);
		// Only this last phase waits on threat before the assault ends.
		yield return StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(remainingTime, 0));
		assaultState = AssaultState.FINAL_WAVE;
	}
	
	public virtual IEnumerator Assault21()
	{
		// The bar is set to 101 once at the start and reset to the 50 s batch time later.
		SetProgressBarTime(101f, 1f);
		InitTransientStats();
		DefRockSetup();
		float remainingTime;
		// Airborne projectiles are limited to a single hive entry. Initial positions are drawn at
		// random from two entries.
		VikingSpawnPoint.instance.SetAirborneRockDataList(
			new VikingSpawnPoint.AirborneRockData[] { new VikingSpawnPoint.AirborneRockData(VikingSpawnPoint.AirborneProjectile.AIRBORNE_HIVE, -1, -1, 0)},
			ListChangeMode.NO_CHANGE);

		VikingSpawnPoint.instance.SetInitPosDataList(
			new VikingSpawnPoint.InitPosData[] { new VikingSpawnPoint.InitPosData(0, 1, 1, 0.5f), new VikingSpawnPoint.InitPosData(2, 1, 1, 0) },
			ListChangeMode.RANDOM_FROM_LIST);
		// Gives LARGE_VIKING its own TypeInitPosData, passing null and true.
		VikingSpawnPoint.instance.SetType2InitPosData(VikingSpawnPoint.VikingType.LARGE_VIKING,
			new VikingSpawnPoint.TypeInitPosData(null, true));
		// Everything below starts after an 8 s delay, so the 3–4 s carrier actually appears 11–12
		// s into the assault, at 1.5 times the speed multiplier.
		yield return new WaitForSeconds(8f);
		Box.Reward[] rewards = { Box.Reward.SILVER_COIN, Box.Reward.SILVER_COIN, Box.Reward.SILVER_COIN, Box.Reward.SILVER_COIN };
		StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(UnityEngine.Random.Range(3.0f, 4.0f), rewards, ComputeBoxCarrierSpeedMult()*1.5f));
		Box.Reward[] rewards_1 = { Box.Reward.TRIPLE_ARROW };
		StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(UnityEngine.Random.Range(50.0f, 55.0f), rewards_1, ComputeBoxCarrierSpeedMult()));
		 remainingTime = 14f;
		VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData(8, 8, remainingTime, 0f));
		// The wave is kept so it can be handed to WaitForWave after a 1 s pause.
		Wave wave = SpawnNextWave(VikingSpawnPoint.VikingType.VIKING_COUNT, new Vector3(0, -5, 0));
		
		yield return new WaitForSeconds(1);
		yield return StartCoroutine(Util.WaitForWave(wave, 30f, 0.33f));
		
		// Swaps the random position list for four entries used in SEQUENCE order. This happens
		// before the next batch is queued.
		VikingSpawnPoint.instance.SetInitPosDataList(
			new VikingSpawnPoint.InitPosData[] { new VikingSpawnPoint.InitPosData(1, 2, 2, 0), new VikingSpawnPoint.InitPosData(0, 2, 2, 0), new VikingSpawnPoint.InitPosData(2, 2, 2, 0), new VikingSpawnPoint.InitPosData(3, 2, 2, 0) },
			ListChangeMode.SEQUENCE);
		remainingTime = 1.5f;
		VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData(8, 8, remainingTime, 0)
			);
		// The threat wait receives half the batch time, 1.5 × 0.5 = 0.75, together with 5.
		yield return StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(remainingTime*.5f, 5));
			remainingTime = 50;
			VikingSpawnPoint.instance.SetupPrefabsEx(
				new VikingSpawnPoint.PrefabSetupData(0, 10, remainingTime, 1),
				new VikingSpawnPoint.PrefabSetupData(8, 10, remainingTime, 1),
				new VikingSpawnPoint.PrefabSetupData(9, 5, remainingTime, 5),
				new VikingSpawnPoint.PrefabSetupData(6, 3, remainingTime, 5));
			SetProgressBarTime(remainingTime, 1f);
			// Unlike Assault19, DefSpawnAllWaves is awaited here. The final 10 s batch of prefabs
			// 13 and 5 is queued only after it returns.
			yield return StartCoroutine(DefSpawnAllWaves());
			remainingTime=10;
			VikingSpawnPoint.instance.SetupPrefabsEx(
				new VikingSpawnPoint.PrefabSetupData(13, 5, remainingTime, 1),
				new VikingSpawnPoint.PrefabSetupData(5, 5, remainingTime, 1));
			yield return StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(remainingTime, 0));
			
			assaultState = AssaultState.FINAL_WAVE;
	}
	public virtual IEnumerator Assault22 ()
	{		
		DefRockSetup();
		float remainingTime;
		Box.Reward[] rewards = { Box.Reward.SILVER_COIN, Box.Reward.SILVER_COIN };
		StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(UnityEngine.Random.Range(15.0f, 20.0f), rewards, ComputeBoxCarrierSpeedMult()));
		
		// `rewards` is reassigned to a new array, never modified, so each carrier keeps the
		// rewards it was given. The third carrier also moves at 1.5 times the multiplier.
		rewards = new Box.Reward[] { Box.Reward.SILVER_COIN };
		StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(UnityEngine.Random.Range(25.0f, 30.0f), rewards, ComputeBoxCarrierSpeedMult()));
		
		rewards = new Box.Reward[] { Box.Reward.SILVER_COIN, Box.Reward.GOLD_COIN };
		StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(UnityEngine.Random.Range(30.0f, 40.0f), rewards, ComputeBoxCarrierSpeedMult()*1.5f));
		
		// Airborne projectiles are drawn at random from a rock entry and a hive entry for the
		// whole assault.
		VikingSpawnPoint.instance.SetAirborneRockDataList(
			new VikingSpawnPoint.AirborneRockData[] { new VikingSpawnPoint.AirborneRockData(VikingSpawnPoint.AirborneProjectile.AIRBORNE_ROCK, 1, 1, 0.2f), new VikingSpawnPoint.AirborneRockData(VikingSpawnPoint.AirborneProjectile.AIRBORNE_HIVE, 1, 1, 0) },
			ListChangeMode.RANDOM_FROM_LIST);
		// There are three phases of 15, 20 and 20 s, and each waits on threat with its own batch
		// time. The bar's second argument goes 0.33, 0.66, 1.
		remainingTime = 15;
		VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData(0, 10, remainingTime, 1),
			new VikingSpawnPoint.PrefabSetupData(8, 12, remainingTime, 1),
			new VikingSpawnPoint.PrefabSetupData(9, 8, remainingTime, 1),
			new VikingSpawnPoint.PrefabSetupData(13, 5, remainingTime, 1),
			new VikingSpawnPoint.PrefabSetupData(5, 5, remainingTime, 1));
		SetProgressBarTime(remainingTime, 0.33f);
		yield return StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(remainingTime, 0));
		
		remainingTime = 20;
		VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData(0, 5, remainingTime, 1),
			new VikingSpawnPoint.PrefabSetupData(8, 12, remainingTime, 1),
			new VikingSpawnPoint.PrefabSetupData(9, 5, remainingTime, 1),
			new VikingSpawnPoint.PrefabSetupData(10, 8, remainingTime, 1));
			
		SetProgressBarTime(remainingTime, 0.66f);
		yield return StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(remainingTime, 0));
		// An extra wave is requested, with a 5 s wait, between the second and third phases.
		WaitSpawnNextWave(5);
		
		remainingTime = 20;
		VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData(0, 5, remainingTime, 1),
			new VikingSpawnPoint.PrefabSetupData(8, 12, remainingTime, 1),
			new VikingSpawnPoint.PrefabSetupData(9, 5, remainingTime, 4),
			new VikingSpawnPoint.PrefabSetupData(10, 8, remainingTime, 3),
			new VikingSpawnPoint.PrefabSetupData(12, 3, remainingTime, 5),
			new VikingSpawnPoint.PrefabSetupData(11, 1, remainingTime, 10));
		// The last phase gives the bar 20 + 3 = 23.
		SetProgressBarTime(remainingTime+3, 1);
			yield return StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(remainingTime, 0));
			assaultState = AssaultState.FINAL_WAVE;
	}
	
	//Assault 23
	public virtual IEnumerator Assault23()
	{
		SetProgressBarTime(85f, 1);
		DefRockSetup();
		// Three vehicles are started beside the wave timeline and are not awaited.
		StartCoroutine(VehicleSpawner(new VikingSpawnPoint.VehicleType[] {
				 	VikingSpawnPoint.VehicleType.RAM_MACHINE_03,
				 	VikingSpawnPoint.VehicleType.TRANSPORT_07_TURTLE, 
				 	VikingSpawnPoint.VehicleType.RAM_MACHINE_02}, 
					30, 20, 20));
		float remainingTime;
		remainingTime = 15;
		// Camouflage is set to 1 for the opening wave and batch. It is set back to 0 once the
		// threat wait with threshold 4 returns.
		InitCamouflage(1);
		SpawnNextWave();
		VikingSpawnPoint.instance.SetupPrefabsEx(
			new VikingSpawnPoint.PrefabSetupData(8, 4, remainingTime, 0f, false),
			new VikingSpawnPoint.PrefabSetupData(0, 4, remainingTime, 0f, false),
			new VikingSpawnPoint.PrefabSetupData(10, 4, remainingTime, 0f, false));
		yield return StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(remainingTime, 4));
		InitCamouflage(0);
		Box.Reward[] rewards = { Box.Reward.SILVER_COIN };
		StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(0, rewards, ComputeBoxCarrierSpeedMult()));
		// Holds for SceneDefs.g_WaitForPickTime plus 3 s after the immediate silver carrier,
		// before the next position list and batch.
		yield return new WaitForSeconds(SceneDefs.g_WaitForPickTime+3);

		VikingSpawnPoint.instance.SetInitPosDataList(
			new VikingSpawnPoint.InitPosData[] { new VikingSpawnPoint.InitPosData(0, 2, 2, 0), new VikingSpawnPoint.InitPosData(1, 2, 2, 0), new VikingSpawnPoint.InitPosData(2, 2, 2, 0), new VikingSpawnPoint.InitPosData(3, 2, 2, 0) },
			ListChangeMode.SEQUENCE);
		remainingTime = 4;
		VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData(8, 8, remainingTime, 0),
			new VikingSpawnPoint.PrefabSetupData(9, 8, remainingTime, 0));
		yield return StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(remainingTime, 0));
		// This single all −1 entry is the list in place when SpawnNextWave is called. The call
		// after it replaces the list with three entries chosen at random.
		VikingSpawnPoint.instance.SetInitPosDataList(
			new VikingSpawnPoint.InitPosData[] { new VikingSpawnPoint.InitPosData(-1, -1, -1, 0) },
			ListChangeMode.NO_CHANGE);
			SpawnNextWave();
			VikingSpawnPoint.instance.SetInitPosDataList(new VikingSpawnPoint.InitPosData[] { new VikingSpawnPoint.InitPosData(1, 2, 2, 0.666666666f),
				new VikingSpawnPoint.InitPosData(2, 2, 2, 0.333333333f), new VikingSpawnPoint.InitPosData(3, 2, 2, 0) },
				ListChangeMode.RANDOM_FROM_LIST);
			remainingTime = 13;

			VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData(8, 4, remainingTime, 1), 
				new VikingSpawnPoint.PrefabSetupData(0, 4, remainingTime, 1),
				new VikingSpawnPoint.PrefabSetupData(10, 9, remainingTime, 1));
			SetProgressBarTime(remainingTime, 1);
			yield return StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(remainingTime, 0));
			assaultState = AssaultState.FINAL_WAVE;
	}

	//Assault 24 final
	public virtual IEnumerator Assault24()
	{
		// The same array feeds both the vehicle count on the progress state and VehicleSpawner, so
		// the count of 4 matches what is spawned.
		VikingSpawnPoint.VehicleType[] vehicleList = new VikingSpawnPoint.VehicleType[] { 
				VikingSpawnPoint.VehicleType.RAM_MACHINE,
				VikingSpawnPoint.VehicleType.TRANSPORT_07_TURTLE,
				VikingSpawnPoint.VehicleType.SHIELD_3X,
				VikingSpawnPoint.VehicleType.RHINO };
		// AddProgressBarState may return null. In that case the vehicle count is skipped and the
		// assault carries on.
		ProgressBarStateData progressState = AddProgressBarState();
		if (progressState != null)
			progressState.StartVehicleCount(vehicleList.Length, 1);
		DefRockSetup();
		float remainingTime;
		// Opens with a REGULAR_AIRBORNE_WARRIOR wave placed with a −11.5 y offset, alongside a 10
		// s batch.
		SpawnNextWave(VikingSpawnPoint.VikingType.REGULAR_AIRBORNE_WARRIOR, new Vector3(0, -11.5f, 0));
		remainingTime = 10;
		VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData(8, 8, remainingTime, 1));
		SetProgressBarTime(remainingTime, 0.2f);
		// This threat wait passes 10 and 5. The carriers, vehicles and main batch below start only
		// after it returns.
		yield return StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(remainingTime, 5f));
		StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(0, new Box.Reward[]{Box.Reward.GOLD_COIN}, ComputeBoxCarrierSpeedMult()));
		// This uses the integer Random.Range, so the delay is a whole number from 25 to 29 s.
		StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(UnityEngine.Random.Range(25, 30), new 
			Box.Reward[] { Box.Reward.GOLD_COIN }, ComputeBoxCarrierSpeedMult())); 
		// The vehicle spawner runs beside the 45 s batch and is not awaited. FINAL_WAVE depends
		// only on the threat wait below.
		StartCoroutine(VehicleSpawner(vehicleList, 25, 10, 10));

		remainingTime = 45;
		VikingSpawnPoint.instance.SetupPrefabsEx(  
			new VikingSpawnPoint.PrefabSetupData(8, 5, remainingTime, 1),
			new VikingSpawnPoint.PrefabSetupData(0, 5, remainingTime, 1),
			new VikingSpawnPoint.PrefabSetupData(10, 4, remainingTime, 1),
			new VikingSpawnPoint.PrefabSetupData(2, 3, remainingTime, 1),
			new VikingSpawnPoint.PrefabSetupData(3, 2, remainingTime, 1, false, 9),
			new VikingSpawnPoint.PrefabSetupData(4, 1, remainingTime, 1, false, 8),
			new VikingSpawnPoint.PrefabSetupData(13, 6, remainingTime, 1),
			new VikingSpawnPoint.PrefabSetupData(5, 6, remainingTime, 1));
		SetProgressBarTime(remainingTime, 1f);
		yield return StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(remainingTime, 0));
		
		assaultState = AssaultState.FINAL_WAVE;
	}
}
