/*
 * Scripts the enemy assault for each of seven missions as coroutines, and each one ends by setting
 * assaultState to FINAL_WAVE. A mission sets up rocks or wind, queues box carriers or reward
 * carriers, and feeds enemies through one of two paths: fixed waves handed to AutoWarriorWave, or
 * timed spawn tables passed to SetupPrefabsEx or SetupPrefabs. Calls wrapped in yield return hold
 * the mission until they finish. Bare StartCoroutine calls run alongside the mission. Within a
 * mission, the progress-bar fraction passed on successive calls rises and ends at 1f.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityScript.Lang;

public partial class SpringScene : TutorialScene
{
	private IEnumerator<Coroutine> RunMission0()
	{
		// Only missions 0 to 2 set RUN at the start; the later missions begin straight with their
		// setup.
		assaultState = AssaultState.RUN;
		DefRockSetup();
		// Not yielded, so the carrier's 20-second wait runs alongside the waves that follow
		// instead of delaying them.
		StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(20f, new Box.Reward[] { Box.Reward.REINFORCEMENT_GUNNER, Box.Reward.REINFORCEMENT_GUNNER, Box.Reward.REINFORCEMENT_GUNNER, Box.Reward.REINFORCEMENT_GUNNER }, ComputeBoxCarrierSpeedMult()));
		WaveSpawner.WaveData[] waves = new WaveSpawner.WaveData[]
		{
			new WaveSpawner.WaveData(0, 0, 0, 0, 0, 0, 0, 4, PickObjMgr.PickObjectPropType.PICK_OBJ_NONE, -1f, 0f, 0.5f, 0f),
			new WaveSpawner.WaveData(0, 0, 0, 0, 0, 0, 0, 5, PickObjMgr.PickObjectPropType.PICK_OBJ_NONE, -1f, 0f, 0.5f, 0f),
			new WaveSpawner.WaveData(0, 0, 0, 0, 0, 0, 0, 5, PickObjMgr.PickObjectPropType.PICK_OBJ_NONE, -1f, 0f, 0.5f, 0f),
			new WaveSpawner.WaveData(0, 0, 0, 0, 0, 0, 0, 5, PickObjMgr.PickObjectPropType.PICK_OBJ_NONE, -1f, 0f, 0.5f, 0f),
			new WaveSpawner.WaveData(0, 0, 0, 0, 0, 0, 0, 6, PickObjMgr.PickObjectPropType.PICK_OBJ_NONE, -1f, 0f, 0.5f, 0f),
			new WaveSpawner.WaveData(0, 0, 0, 0, 0, 0, 0, 6, PickObjMgr.PickObjectPropType.PICK_OBJ_COIN_SILVER, -1f, 0f, 0.5f, 0f),
			new WaveSpawner.WaveData(5, 0, 0, 0, 0, 0, 0, 0, PickObjMgr.PickObjectPropType.PICK_OBJ_NONE, -1f, 0f, 0.5f, 0f)
		};
		// The fraction 1f hands the whole progress bar to this single wave set.
		VikingSpawnPoint.instance.SetProgressBarWaves(waves, 1f);
		// Both arrays have one entry per wave, seven here, and the zero-filled second array gives
		// every wave 0. The last two waves have the longer 20f entries. Yielding holds the
		// FINAL_WAVE assignment until AutoWarriorWave finishes.
		yield return StartCoroutine(AutoWarriorWave(waves, new float[] { 7f, 7f, 6f, 6f, 6f, 20f, 20f }, new float[7]));
		assaultState = AssaultState.FINAL_WAVE;
	}
	private IEnumerator<Coroutine> RunMission1()
	{
		assaultState = AssaultState.RUN;
		WaveSpawner.WaveData[] waves = new WaveSpawner.WaveData[]
		{
			new WaveSpawner.WaveData(0, 4, 0, 0, 0, 0, 0, 0, PickObjMgr.PickObjectPropType.PICK_OBJ_NONE, -1f, 0f, 0.5f, 0f),
			new WaveSpawner.WaveData(0, 4, 0, 0, 0, 0, 0, 0, PickObjMgr.PickObjectPropType.PICK_OBJ_NONE, -1f, 0f, 0.5f, 0f),
			new WaveSpawner.WaveData(0, 5, 0, 0, 0, 0, 0, 0, PickObjMgr.PickObjectPropType.PICK_OBJ_NONE, -1f, 0f, 0.5f, 0f),
			new WaveSpawner.WaveData(0, 6, 0, 0, 0, 0, 0, 0, PickObjMgr.PickObjectPropType.PICK_OBJ_NONE, -1f, 0f, 0.5f, 0f),
			new WaveSpawner.WaveData(0, 0, 0, 0, 0, 0, 0, 6, PickObjMgr.PickObjectPropType.PICK_OBJ_COIN_SILVER, -1f, 0f, 0.5f, 0f),
			new WaveSpawner.WaveData(0, 6, 0, 0, 0, 0, 0, 0, PickObjMgr.PickObjectPropType.PICK_OBJ_COIN_SILVER, -1f, 0f, 0.5f, 0f),
			new WaveSpawner.WaveData(0, 0, 3, 0, 0, 0, 0, 0, PickObjMgr.PickObjectPropType.PICK_OBJ_NONE, -1f, 0f, 0.5f, 0f),
			new WaveSpawner.WaveData(0, 5, 3, 0, 0, 0, 0, 3, PickObjMgr.PickObjectPropType.PICK_OBJ_NONE, -1f, 0f, 0.5f, 0f)
		};
		VikingSpawnPoint.instance.SetProgressBarWaves(waves, 1f);
		// Eight waves, so both arrays have eight entries; the fifth and seventh waves get 12f, and
		// the others 8f or 9f.
		yield return StartCoroutine(AutoWarriorWave(waves, new float[] { 8f, 8f, 8f, 8f, 12f, 9f, 12f, 9f }, new float[8]));
		assaultState = AssaultState.FINAL_WAVE;
	}
	/// <summary>
	/// Declared as IEnumerator&lt;YieldInstruction&gt; rather than IEnumerator&lt;Coroutine&gt;
	/// because it also yields WaitForSeconds; Coroutine and WaitForSeconds both derive from
	/// YieldInstruction.
	/// </summary>
	private IEnumerator<YieldInstruction> RunMission2()
	{
		assaultState = AssaultState.RUN;
		DefRockSetup();
		float[] delays = new float[] { 8f, 8f, 8f, 8f };
		WaveSpawner.WaveData[] waves = new WaveSpawner.WaveData[]
		{
			new WaveSpawner.WaveData(2, 3, 0, 0, 0, 0, 0, 1, PickObjMgr.PickObjectPropType.PICK_OBJ_COIN_SILVER, 6f, 0f, 0.5f, 0f),
			new WaveSpawner.WaveData(2, 4, 0, 0, 0, 0, 0, 1, PickObjMgr.PickObjectPropType.PICK_OBJ_COIN_SILVER, 6f, 0f, 0.5f, 0f),
			new WaveSpawner.WaveData(2, 5, 1, 0, 0, 0, 0, 0, PickObjMgr.PickObjectPropType.PICK_OBJ_COIN_SILVER, 6f, 0f, 0.5f, 0f),
			new WaveSpawner.WaveData(2, 5, 2, 0, 0, 0, 0, 0, PickObjMgr.PickObjectPropType.PICK_OBJ_NONE, -1f, 0f, 0.5f, 0f)
		};
		// The first wave set fills the bar to 0.45, the pick-up pause to 0.55, and the second wave
		// set to 1.
		VikingSpawnPoint.instance.SetProgressBarWaves(waves, 0.45f);
		yield return StartCoroutine(AutoWarriorWave(waves, delays, new float[4]));
		// With both arguments 0f, the mission continues only after the threat check passes, so the
		// reward carrier arrives after the first four waves.
		yield return StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(0f, 0f));
		// The carrier is started without a yield, and its pick-up window is covered by the
		// WaitForSeconds below.
		StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(0f, new Box.Reward[] { Box.Reward.REINFORCEMENT_ARCHER, Box.Reward.REINFORCEMENT_ARCHER, Box.Reward.REINFORCEMENT_ARCHER }, ComputeBoxCarrierSpeedMult()));
		// The bar's time span and the wait on the next line use the same sum,
		// SceneDefs.g_WaitForPickTime + 4f, so the bar and the pause stay in step.
		SetProgressBarTime(SceneDefs.g_WaitForPickTime + 4f, 0.55f);
		yield return new WaitForSeconds(SceneDefs.g_WaitForPickTime + 4f);
		// Same wave contents as the first set; only the delays below differ, 4f and 3.5f against
		// 8f.
		waves = new WaveSpawner.WaveData[]
		{
			new WaveSpawner.WaveData(2, 3, 0, 0, 0, 0, 0, 1, PickObjMgr.PickObjectPropType.PICK_OBJ_COIN_SILVER, 6f, 0f, 0.5f, 0f),
			new WaveSpawner.WaveData(2, 4, 0, 0, 0, 0, 0, 1, PickObjMgr.PickObjectPropType.PICK_OBJ_COIN_SILVER, 6f, 0f, 0.5f, 0f),
			new WaveSpawner.WaveData(2, 5, 1, 0, 0, 0, 0, 0, PickObjMgr.PickObjectPropType.PICK_OBJ_COIN_SILVER, 6f, 0f, 0.5f, 0f),
			new WaveSpawner.WaveData(2, 5, 2, 0, 0, 0, 0, 0, PickObjMgr.PickObjectPropType.PICK_OBJ_NONE, -1f, 0f, 0.5f, 0f)
		};
		VikingSpawnPoint.instance.SetProgressBarWaves(waves, 1f);
		yield return StartCoroutine(AutoWarriorWave(waves, new float[] { 4f, 4f, 3.5f, 3.5f }, new float[4]));
		assaultState = AssaultState.FINAL_WAVE;
	}
	private IEnumerator<YieldInstruction> RunMission3()
	{
		// One star slot is allocated, and SetupBarricadeDestroyStar fills index 0 for the object
		// named "Wagon_Stuck".
		starManagementData = new StartManagementData[1];
		SetupBarricadeDestroyStar("Wagon_Stuck", 0);
		DefRockSetup();
		// Random.Range with float bounds picks a start time between 32 and 45 seconds, so the
		// silver-coin carrier arrives at a varying point during the 60-second spawn phase.
		StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(Random.Range(32f, 45f), new Box.Reward[] { Box.Reward.SILVER_COIN }, ComputeBoxCarrierSpeedMult()));
		StartCoroutine_Auto(VikingSpawnPoint.instance.WaitAndSpawnReward(Random.Range(40f, 50f), VikingSpawnPoint.VikingType.FAST_WARRIOR, PickObjMgr.PickObjectPropType.PICK_OBJ_COIN_SILVER));
		float spawnDuration = 60f;
		// Spawn tables instead of fixed waves. Each entry carries the same spawnDuration and 1.5f,
		// and parseInt turns the float counts into the int the constructor takes.
		VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[]
		{
			new VikingSpawnPoint.PrefabSetupData(0, UnityBuiltins.parseInt(4f), spawnDuration, 1.5f, false),
			new VikingSpawnPoint.PrefabSetupData(8, UnityBuiltins.parseInt(8.8f), spawnDuration, 1.5f, false),
			new VikingSpawnPoint.PrefabSetupData(9, UnityBuiltins.parseInt(4f), spawnDuration, 1.5f, false),
			new VikingSpawnPoint.PrefabSetupData(10, UnityBuiltins.parseInt(7.6f), spawnDuration, 1.5f, false),
			new VikingSpawnPoint.PrefabSetupData(0, UnityBuiltins.parseInt(4.4f), spawnDuration, 1.5f, false)
		});
		SetProgressBarTime(spawnDuration, 0.7f);
		// Holds the mission until spawning has ended and the threat check against 0f passes. Only
		// then does the second phase begin.
		yield return StartCoroutine(SceneDefs.instance.WaitForSpawnEndAndThreatLEqual(0f));
		// Random.Range(5f, 5f) always returns 5, so this carrier always waits exactly 5 seconds.
		StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(Random.Range(5f, 5f), new Box.Reward[] { Box.Reward.DOUBLE_ARROW }, ComputeBoxCarrierSpeedMult()));
		SetProgressBarTime(SceneDefs.g_WaitForPickTime, 0.75f);
		yield return new WaitForSeconds(SceneDefs.g_WaitForPickTime);
		// spawnDuration is reused: the second table and its progress-bar span both take 15f.
		spawnDuration = 15f;
		VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[]
		{
			new VikingSpawnPoint.PrefabSetupData(0, UnityBuiltins.parseInt(5.6f), spawnDuration, 1.5f, false),
			new VikingSpawnPoint.PrefabSetupData(8, UnityBuiltins.parseInt(8.8f), spawnDuration, 1.5f, false),
			new VikingSpawnPoint.PrefabSetupData(9, UnityBuiltins.parseInt(4.4f), spawnDuration, 1.5f, false),
			new VikingSpawnPoint.PrefabSetupData(10, UnityBuiltins.parseInt(7.6f), spawnDuration, 1.5f, false)
		});
		SetProgressBarTime(spawnDuration, 1f);
		// FINAL_WAVE is set as soon as the second table is installed, without waiting out its 15
		// seconds.
		assaultState = AssaultState.FINAL_WAVE;
	}
	private IEnumerator<Coroutine> RunMission4()
	{
		// Five rock entries in SEQUENCE_LOOP mode, so four standard rocks and then a pig rock
		// repeat in that order.
		SetRockDataList(new RockData[]
		{
			new RockData(Rock.RockType.STANDARD_ROCK, 0),
			new RockData(Rock.RockType.STANDARD_ROCK, 0),
			new RockData(Rock.RockType.STANDARD_ROCK, 0),
			new RockData(Rock.RockType.STANDARD_ROCK, 0),
			new RockData(Rock.RockType.PIG_ROCK, 0)
		}, ListChangeMode.SEQUENCE_LOOP);
		// Two gold-coin carriers, one starting 10 to 15 seconds in and one 40 to 45 seconds in,
		// both running alongside the waves.
		StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(Random.Range(10f, 15f), new Box.Reward[] { Box.Reward.GOLD_COIN }, ComputeBoxCarrierSpeedMult()));
		StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(Random.Range(40f, 45f), new Box.Reward[] { Box.Reward.GOLD_COIN }, ComputeBoxCarrierSpeedMult()));
		float[] delays = new float[] { 8f, 8f, 8f, 8f, 8f, 8f, 8f };
		WaveSpawner.WaveData[] waves = new WaveSpawner.WaveData[]
		{
			new WaveSpawner.WaveData(0, 3, 0, 0, 0, 0, 0, 3, PickObjMgr.PickObjectPropType.PICK_OBJ_NONE, -1f, 0f, 0.5f, 0f),
			new WaveSpawner.WaveData(2, 4, 0, 0, 0, 0, 0, 3, PickObjMgr.PickObjectPropType.PICK_OBJ_NONE, -1f, 0f, 0.5f, 0f),
			new WaveSpawner.WaveData(2, 5, 0, 0, 0, 0, 0, 3, PickObjMgr.PickObjectPropType.PICK_OBJ_COIN_SILVER, -1f, 0f, 0.5f, 0f),
			new WaveSpawner.WaveData(5, 0, 0, 0, 0, 0, 0, 6, PickObjMgr.PickObjectPropType.PICK_OBJ_NONE, -1f, 0f, 0.5f, 0f),
			new WaveSpawner.WaveData(5, 7, 0, 0, 0, 0, 0, 0, PickObjMgr.PickObjectPropType.PICK_OBJ_NONE, -1f, 0f, 0.5f, 0f),
			new WaveSpawner.WaveData(5, 8, 0, 0, 0, 0, 0, 0, PickObjMgr.PickObjectPropType.PICK_OBJ_NONE, -1f, 0f, 0.5f, 0f),
			new WaveSpawner.WaveData(0, 0, 6, 0, 0, 0, 0, 0, PickObjMgr.PickObjectPropType.PICK_OBJ_NONE, -1f, 0f, 0.5f, 0f)
		};
		VikingSpawnPoint.instance.SetProgressBarWaves(waves, 0.9f);
		// Started without a yield so that the threat wait below can run while the waves are still
		// being sent.
		StartCoroutine(AutoWarriorWave(waves, delays, new float[7]));
		// Every entry in delays is 8f, so subtracting 8f takes one wave's delay off the value that
		// ComputeWarriorWaveDelay returns for the array.
		float threatWaitTime = SceneDefs.ComputeWarriorWaveDelay(delays) - 8f;
		yield return StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(threatWaitTime, 0f));
		// After the threat wait, the ram and the small prefab table on the left border make up the
		// closing attack. SetupPrefabs is used here rather than SetupPrefabsEx.
		VikingSpawnPoint.instance.EnableSpawnAtLeftBorder(10f);
		VikingSpawnPoint.instance.SpawnRamEx(1, VikingSpawnPoint.VikingType.WEAK_WARRIOR);
		VikingSpawnPoint.instance.SetupPrefabs(new VikingSpawnPoint.PrefabSetupData[]
		{
			new VikingSpawnPoint.PrefabSetupData(1, 2, 2.5f, 2.5f, false, 14)
		});
		SetProgressBarTime(5f, 1f);
		assaultState = AssaultState.FINAL_WAVE;
	}
	private IEnumerator<Coroutine> RunMission5()
	{
		DefRockSetup();
		// RANDOM_FROM_LIST picks wind entries from these two at random instead of in order.
		SetWindDataList(new WindData[]
		{
			new WindData(WindType.SOFT_BREEZE, 3f, 5f),
			new WindData(WindType.TO_FORTRESS_SOFT, 12f, 16f)
		}, ListChangeMode.RANDOM_FROM_LIST);
		WaveSpawner.WaveData[] waves = new WaveSpawner.WaveData[]
		{
			new WaveSpawner.WaveData(0, 4, 0, 0, 0, 0, 0, 0, PickObjMgr.PickObjectPropType.PICK_OBJ_NONE, -1f, 0f, 0.5f, 0f),
			new WaveSpawner.WaveData(0, 4, 0, 0, 0, 0, 0, 0, PickObjMgr.PickObjectPropType.PICK_OBJ_NONE, -1f, 0f, 0.5f, 0f)
		};
		VikingSpawnPoint.instance.SetProgressBarWaves(waves, 0.1f);
		// The two opening waves are yielded, so the mission pauses until AutoWarriorWave returns.
		yield return StartCoroutine(AutoWarriorWave(waves, new float[] { 8f, 8f }, new float[2]));
		waves = new WaveSpawner.WaveData[]
		{
			new WaveSpawner.WaveData(2, 6, 2, 0, 0, 0, 0, 0, PickObjMgr.PickObjectPropType.PICK_OBJ_NONE, -1f, 0f, 0.5f, 0f),
			new WaveSpawner.WaveData(2, 6, 2, 0, 0, 0, 0, 0, PickObjMgr.PickObjectPropType.PICK_OBJ_COIN_GOLD, -1f, 0f, 0.5f, 0f),
			new WaveSpawner.WaveData(2, 6, 2, 0, 0, 0, 0, 0, PickObjMgr.PickObjectPropType.PICK_OBJ_NONE, -1f, 0f, 0.5f, 0f),
			new WaveSpawner.WaveData(3, 6, 2, 0, 0, 0, 0, 0, PickObjMgr.PickObjectPropType.PICK_OBJ_COIN_SILVER, -1f, 0f, 0.5f, 0f)
		};
		// From this point the second wave set, the silver carrier and the 55-second spawn tables
		// all start together without yields. FINAL_WAVE is then set at once, while they are still
		// running.
		StartCoroutine(AutoWarriorWave(waves, new float[] { 15f, 15f, 15f, 15f }, new float[4]));
		StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(Random.Range(30f, 35f), new Box.Reward[] { Box.Reward.SILVER_COIN }, ComputeBoxCarrierSpeedMult()));
		VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[]
		{
			new VikingSpawnPoint.PrefabSetupData(1, 8, 55f, 1.5f, false, 14),
			new VikingSpawnPoint.PrefabSetupData(2, 8, 55f, 1.5f, false, 14)
		});
		// The bar spans 60 seconds, a little longer than the 55f spawn duration in the tables
		// above.
		SetProgressBarTime(60f, 1f);
		assaultState = AssaultState.FINAL_WAVE;
	}
	private IEnumerator<YieldInstruction> RunMission6()
	{
		DefRockSetup();
		SetWindDataList(new WindData[]
		{
			new WindData(WindType.TO_FORTRESS_SOFT, 3f, 6f),
			new WindData(WindType.TO_FORTRESS_STRONG, 3f, 6f)
		}, ListChangeMode.RANDOM_FROM_LIST);
		// This silver carrier is not yielded, so its 42.5- to 48-second wait overlaps the rest of
		// the mission.
		StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(Random.Range(42.5f, 48f), new Box.Reward[] { Box.Reward.SILVER_COIN }, ComputeBoxCarrierSpeedMult()));
		// Yielded: the early berserker-arrow carrier must finish spawning before the pick-up wait
		// on the next line starts.
		yield return StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(Random.Range(1.5f, 3f), new Box.Reward[] { Box.Reward.BERSERKER_ARROW }, ComputeBoxCarrierSpeedMult()));
		yield return new WaitForSeconds(SceneDefs.g_WaitForPickTime + 6.5f);
		WaveSpawner.WaveData[] waves = new WaveSpawner.WaveData[]
		{
			new WaveSpawner.WaveData(5, 3, 3, 0, 0, 0, 0, 3, PickObjMgr.PickObjectPropType.PICK_OBJ_COIN_SILVER, -1f, 0f, 0.5f, 0f)
		};
		// One wave. The first array holds 0 and the second holds 0.25f, the only nonzero entry in
		// that position in this file.
		yield return StartCoroutine(AutoWarriorWave(waves, new float[1], new float[] { 0.25f }));
		// After the single wave, a seven-entry spawn table runs for 60 seconds. FINAL_WAVE follows
		// as soon as the table is installed, without waiting out its duration.
		float spawnDuration = 60f;
		VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[]
		{
			new VikingSpawnPoint.PrefabSetupData(14, 5, spawnDuration, 1.5f, false),
			new VikingSpawnPoint.PrefabSetupData(8, 5, spawnDuration, 1.5f, false),
			new VikingSpawnPoint.PrefabSetupData(0, 10, spawnDuration, 1.5f, false),
			new VikingSpawnPoint.PrefabSetupData(9, 9, spawnDuration, 1.5f, false),
			new VikingSpawnPoint.PrefabSetupData(1, 3, spawnDuration, 1.5f, false, 14),
			new VikingSpawnPoint.PrefabSetupData(2, 3, spawnDuration, 5f, false, 14),
			new VikingSpawnPoint.PrefabSetupData(1, 3, spawnDuration, 5f, false, 0)
		});
		SetProgressBarTime(spawnDuration, 1f);
		assaultState = AssaultState.FINAL_WAVE;
	}
}
