/*
 * Scripts several autumn-scene assaults as coroutines. Each one configures the shared
 * VikingSpawnPoint.instance with position lists, prefab batches, box carriers, shields and
 * vehicles, and pauses between phases with fixed waits, with VehicleSpawner, or with SceneDefs
 * threat waits. They end by setting the shared assaultState to FINAL_WAVE. Helper coroutines are
 * launched with StartCoroutine without yielding, so they run alongside the main sequence. Examples
 * are Assault10 starting Assault14_ShieldSpawn and DefSpawnAllWaves, and the box-carrier timers.
 * Within a phase, the position list is set before the prefab batch that follows it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class AutumnScene : TutorialScene

    {
	/// <summary>
	/// Opens with a wave and forced standard rocks, then blocks on two VehicleSpawner runs and one
	/// threat wait, and sets FINAL_WAVE only after the last vehicle spawner returns.
	/// </summary>
	IEnumerator Assault12Repeat()
	{
		SetProgressBarTime(60f, 1f);
		float waitFor;
		SpawnNextWave();
		// Started as a coroutine rather than yielded on, so the 6-second wait below runs alongside
		// it.
		StartCoroutine(ForceStandardRocks(true, 3.5f));
		yield return new WaitForSeconds(6f);
		//boxcarriers
		StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(Random.Range(30f, 31f), new Box.Reward[3] { Box.Reward.GOLD_COIN, Box.Reward.GOLD_COIN, Box.Reward.GOLD_COIN },
			ComputeBoxCarrierSpeedMult()));
		// Neither carrier is yielded on, so both delays count from about 6 s into the assault. The
		// first arrives 30–31 s later and this one 46–56 s later, and the float overload of
		// Random.Range can return any value in between.
		StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(Random.Range(46f, 56f), new Box.Reward[3] { Box.Reward.SILVER_COIN, Box.Reward.GOLD_COIN, Box.Reward.RUBY_COIN },
			ComputeBoxCarrierSpeedMult()));
		//transp
		yield return StartCoroutine(VehicleSpawner(new VikingSpawnPoint.VehicleType[] { VikingSpawnPoint.VehicleType.TRANSPORT_07_TURTLE }, 33, 10, 10));
		ForceStandardRocks(false);
		// The four entries differ only in their first argument, 0 to 3. The list set after the
		// threat wait repeats them with a last argument of 0.75 and switches to RANDOM_FROM_LIST.
		VikingSpawnPoint.instance.SetInitPosDataList(new VikingSpawnPoint.InitPosData[]
			{new VikingSpawnPoint.InitPosData(0, 1, 1, 0),
				new VikingSpawnPoint.InitPosData(1, 1, 1, 0),
				new VikingSpawnPoint.InitPosData(2, 1, 1, 0),
				new VikingSpawnPoint.InitPosData(3, 1, 1, 0)}, ListChangeMode.SEQUENCE);
		VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[]
			{new VikingSpawnPoint.PrefabSetupData(8, 8, 2, 0, false)});
		// Yielded on, so the next position list and batch are applied only once this threat wait
		// completes.
		yield return StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(4f, 4f));
		VikingSpawnPoint.instance.SetInitPosDataList(new VikingSpawnPoint.InitPosData[]{
				new VikingSpawnPoint.InitPosData(0, 1, 1, 0.75f),
				new VikingSpawnPoint.InitPosData(1, 1, 1, 0.75f),
				new VikingSpawnPoint.InitPosData(2, 1, 1, 0.75f),
				new VikingSpawnPoint.InitPosData(3, 1, 1, 0.75f)}, ListChangeMode.RANDOM_FROM_LIST);
		VikingSpawnPoint.instance.SetType2InitPosData(VikingSpawnPoint.VikingType.LARGE_VIKING,
			new VikingSpawnPoint.TypeInitPosData(null, true, -1, ListChangeMode.NO_CHANGE));
		// The same 35 is passed to all three batches and drives the progress bar, set to 35 + 2 =
		// 37 s.
		waitFor = 35;
		VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[]{
				new VikingSpawnPoint.PrefabSetupData(8, 6, waitFor, 1, false),
				new VikingSpawnPoint.PrefabSetupData(9, 3, waitFor, 3, false),
				new VikingSpawnPoint.PrefabSetupData(2, 3, waitFor, 5.5f, false)});
		SetProgressBarTime(waitFor + 2, 1f);
		// FINAL_WAVE is set only after this second vehicle spawner finishes, so its duration
		// decides when the assault ends.
		yield return StartCoroutine(VehicleSpawner(new VikingSpawnPoint.VehicleType[] { VikingSpawnPoint.VehicleType.TRANSPORT_05 }, 14, 10, 10));
		assaultState = AssaultState.FINAL_WAVE;
		yield break;
	}


	/// <summary>
	/// Starts with a seven-batch attack, then scripts three short timed phases ending with a single
	/// prefab 11 spawn.
	/// </summary>
	IEnumerator Assault13Repeat()
	{
		SetProgressBarTime(60f, 0.9f);
		float waitFor;
		DefRockSetup();
		//boxcarriers
		StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(Random.Range(5f, 6f),
			new Box.Reward[4] { Box.Reward.SILVER_COIN, Box.Reward.SILVER_COIN, Box.Reward.GOLD_COIN, Box.Reward.RUBY_COIN },
			ComputeBoxCarrierSpeedMult() * 2));
		// The first carrier comes after 5–6 s at twice the computed speed multiplier. This one
		// comes after 36–38 s at the plain multiplier and carries a single ruby reward.
		StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(Random.Range(36f, 38f),
			new Box.Reward[1] { Box.Reward.RUBY_COIN },
			ComputeBoxCarrierSpeedMult()));
		// All seven batches share waitFor = 10. The last two also take a sixth argument of 9.
		waitFor = 10;
		VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[]{
				new VikingSpawnPoint.PrefabSetupData(13, 5, waitFor, 1, false),
				new VikingSpawnPoint.PrefabSetupData(5, 5, waitFor, 1, false),
				new VikingSpawnPoint.PrefabSetupData(8, 8, waitFor, 1, false),
				new VikingSpawnPoint.PrefabSetupData(9, 3, waitFor, 3, false),
				new VikingSpawnPoint.PrefabSetupData(6, 1, waitFor, 5, false),
				new VikingSpawnPoint.PrefabSetupData(2, 2, waitFor, 5.5f, false, 9),
				new VikingSpawnPoint.PrefabSetupData(1, 1, waitFor, 5.5f, false, 9)});
		yield return StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(6f, 11f));
		//vikings
		VikingSpawnPoint.instance.SpawnPrefab(12);
		// Gives a one-second gap between the single prefab 12 spawn and the shield vehicle.
		yield return new WaitForSeconds(1);
		ShieldSpawn(VikingSpawnPoint.VehicleType.SHIELD,
			new VikingSpawnPoint.VikingType[1] { VikingSpawnPoint.VikingType.BOMB_REGULAR_WARRIOR });
		yield return new WaitForSeconds(7.6f);
		//1.
		VikingSpawnPoint.instance.SetInitPosDataList(new VikingSpawnPoint.InitPosData[]
			{new VikingSpawnPoint.InitPosData(0, 1, 1, 0)}, ListChangeMode.NO_CHANGE);
		waitFor = 3;
		VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[]{
				new VikingSpawnPoint.PrefabSetupData(8, 6, waitFor, 1, false),
				new VikingSpawnPoint.PrefabSetupData(9, 3, waitFor, 3, false),
				new VikingSpawnPoint.PrefabSetupData(10, 1, waitFor, 5, false)});
		// Waits waitFor + 5.5 = 8.5 s before phase 2, which repeats the same three batches.
		yield return new WaitForSeconds(waitFor + 5.5f);
		//2.
		waitFor = 3;
		VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[]{
				new VikingSpawnPoint.PrefabSetupData(8, 6, waitFor, 1, false),
				new VikingSpawnPoint.PrefabSetupData(9, 3, waitFor, 3, false),
				new VikingSpawnPoint.PrefabSetupData(10, 1, waitFor, 5, false)});
		// The progress bar and the wait both use waitFor + 6.5 = 9.5 s, so the bar runs out as
		// phase 3 starts.
		SetProgressBarTime(waitFor + 6.5f, 0.9f);
		yield return new WaitForSeconds(waitFor + 6.5f);
		//3.
		SetProgressBarTime(1f, 1f);
		VikingSpawnPoint.instance.SpawnPrefab(11);
		assaultState = AssaultState.FINAL_WAVE;
		yield break;
	}




	/// <summary>
	/// Sends three shield vehicles, each followed by a 20 s wait, for 60 s in total. Each for loop
	/// runs its body exactly once, because the counter only takes the value 1.
	/// </summary>
	IEnumerator Assault14_ShieldSpawn()
	{
		ShieldSpawn(VikingSpawnPoint.VehicleType.SHIELD, new VikingSpawnPoint.VikingType[3]
			{
					VikingSpawnPoint.VikingType.FAST_WARRIOR,
					VikingSpawnPoint.VikingType.STRONG_WARRIOR,
					VikingSpawnPoint.VikingType.BOMB_REGULAR_WARRIOR
			});
		yield return new WaitForSeconds(20);
		for (int I_3 = 1; I_3 < 2; I_3++)
		{
			ShieldSpawn(VikingSpawnPoint.VehicleType.SHIELD_HARD, new VikingSpawnPoint.VikingType[3]{
					VikingSpawnPoint.VikingType.FAST_WARRIOR,
					VikingSpawnPoint.VikingType.STRONG_WARRIOR,
					VikingSpawnPoint.VikingType.BOMB_REGULAR_WARRIOR });
			yield return new WaitForSeconds(20);
		}
		for (int I_4 = 1; I_4 < 2; I_4++)
		{
			// The third shield differs in vehicle type and crew: REGULAR_WARRIOR and
			// BOMB_STRONG_WARRIOR replace STRONG_WARRIOR and BOMB_REGULAR_WARRIOR.
			ShieldSpawn(VikingSpawnPoint.VehicleType.SHIELD_2X, new VikingSpawnPoint.VikingType[3]{
					VikingSpawnPoint.VikingType.FAST_WARRIOR,
					VikingSpawnPoint.VikingType.REGULAR_WARRIOR,
					VikingSpawnPoint.VikingType.BOMB_STRONG_WARRIOR});
			yield return new WaitForSeconds(20);
		}
		yield break;

	}



	/// <summary>
	/// Sets a rock list of four standard rocks and one burning rock in a looping sequence. It then
	/// runs the shield sequence and DefSpawnAllWaves in parallel with a 60 s four-batch attack.
	/// </summary>
	IEnumerator Assault10()
	{
		SetRockDataList(new RockData[]
			{new RockData(Rock.RockType.STANDARD_ROCK, 0),
				new RockData(Rock.RockType.STANDARD_ROCK, 0),
				new RockData(Rock.RockType.STANDARD_ROCK, 0),
				new RockData(Rock.RockType.STANDARD_ROCK, 0),
				new RockData(Rock.RockType.BURNING_ROCK, 0)}, ListChangeMode.SEQUENCE_LOOP);
		StartCoroutine(Assault14_ShieldSpawn());
		StartCoroutine(DefSpawnAllWaves());
		// BOMB_STRONG_WARRIOR appears here only in the third shield of Assault14_ShieldSpawn, so
		// that shield's bomb warrior drops a silver coin.
		VikingSpawnPoint.instance.SetType2Reward(VikingSpawnPoint.VikingType.BOMB_STRONG_WARRIOR, PickObjMgr.PickObjectPropType.PICK_OBJ_COIN_SILVER);
		InitCamouflage(5);
		float waitFor = 60;
		VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[]
			{new VikingSpawnPoint.PrefabSetupData(8, 9, waitFor, 1, false),
				new VikingSpawnPoint.PrefabSetupData(0, 9, waitFor, 1, false),
				new VikingSpawnPoint.PrefabSetupData(9, 9, waitFor, 1, false),
				new VikingSpawnPoint.PrefabSetupData(11, 3, waitFor, 1, false)});
		SetProgressBarTime(waitFor + 2, 1f);
		// The threat wait gets waitFor = 60 and 0, while the bar is set 2 s longer at 62 s.
		yield return StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(waitFor, 0));
		assaultState = AssaultState.FINAL_WAVE;
		yield break;
	}





	/// <summary>
	/// Runs an airborne opening wave, a spiky transport, and a small batch, then launches a final
	/// burst.
	/// </summary>
	IEnumerator Assault11()
	{
		SetProgressBarTime(90, 1f);
		float waitFor;
		StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(Random.Range(30f, 31f),
			new Box.Reward[3] { Box.Reward.SILVER_COIN, Box.Reward.SILVER_COIN, Box.Reward.GOLD_COIN },
			ComputeBoxCarrierSpeedMult() * 2));
		StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(Random.Range(46f, 56f),
			new Box.Reward[3] { Box.Reward.SILVER_COIN, Box.Reward.SILVER_COIN, Box.Reward.RUBY_COIN },
			ComputeBoxCarrierSpeedMult() * 2));
		StartCoroutine(ForceStandardRocks(true, 3.5f));
		//1
		SpawnNextWave(VikingSpawnPoint.VikingType.REGULAR_AIRBORNE_WARRIOR, Vector3.zero);
		yield return new WaitForSeconds(12);
		//2
		yield return StartCoroutine(VehicleSpawner(
			new VikingSpawnPoint.VehicleType[1] { VikingSpawnPoint.VehicleType.TRANSPORT_08_SPIKY }, 33, 15, 15));
		ForceStandardRocks(false);
		// Both arguments are 0 here, so the shield phase starts only after this wait completes.
		yield return StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(0, 0));
		ShieldSpawn(VikingSpawnPoint.VehicleType.SHIELD, new VikingSpawnPoint.VikingType[3]{
				VikingSpawnPoint.VikingType.FAST_WARRIOR,
				VikingSpawnPoint.VikingType.STRONG_WARRIOR,
				VikingSpawnPoint.VikingType.BOMB_REGULAR_WARRIOR});
		VikingSpawnPoint.instance.SetInitPosDataList(new VikingSpawnPoint.InitPosData[]{
				new VikingSpawnPoint.InitPosData(0, 1, 1, 0)}, ListChangeMode.NO_CHANGE);
		waitFor = 3;
		VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[]{
				new VikingSpawnPoint.PrefabSetupData(8, 4, waitFor, 1, false),
				new VikingSpawnPoint.PrefabSetupData(9, 1, waitFor, 3, false),
				new VikingSpawnPoint.PrefabSetupData(0, 2, waitFor, 5, false)});
		// Waits waitFor + 5.5 = 8.5 s before the final burst.
		yield return new WaitForSeconds(waitFor + 5.5f);

		// The final burst is a single prefab 11, the next wave, a triple shield and a 30 s batch.
		// FINAL_WAVE is set right after, without waiting for that batch.
		VikingSpawnPoint.instance.SpawnPrefab(11);
		SpawnNextWave();
		ShieldSpawn(VikingSpawnPoint.VehicleType.SHIELD_3X, new VikingSpawnPoint.VikingType[4] {VikingSpawnPoint.VikingType.FAST_WARRIOR,
			VikingSpawnPoint.VikingType.STRONG_WARRIOR,
			VikingSpawnPoint.VikingType.RANGE_WARRIOR,
			VikingSpawnPoint.VikingType.BOMB_REGULAR_WARRIOR});
		waitFor = 30;
		VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[]{
				new VikingSpawnPoint.PrefabSetupData(8, 4, waitFor,1, false),
				new VikingSpawnPoint.PrefabSetupData(9, 1, waitFor, 3, false),
				new VikingSpawnPoint.PrefabSetupData(11, 2, waitFor, 5f, false)});
		SetProgressBarTime(waitFor, 1f);
		assaultState = AssaultState.FINAL_WAVE;
		yield break;
	}




	/// <summary>
	/// Requires a JumpBase on the object named FG_Peak. Without it the assault goes straight to
	/// FINAL_WAVE and ends.
	/// </summary>
	IEnumerator Assault14()
	{
		SetProgressBarTime(60, 0.9f);
		JumpBase jumpBase = null;
		GameObject FG_Gobj = GameObject.Find("FG_Peak");
		if (FG_Gobj)
			jumpBase = (JumpBase)FG_Gobj.GetComponent(typeof(JumpBase));
		if (jumpBase == null)
		{
			assaultState = AssaultState.FINAL_WAVE;
			yield break;
		}
		else
		{
			float waitFor;
			DefRockSetup();
			StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(Random.Range(10f, 40f),
				new Box.Reward[3] { Box.Reward.SILVER_COIN, Box.Reward.GOLD_COIN, Box.Reward.RUBY_COIN },
				ComputeBoxCarrierSpeedMult() * 2));
			////1
			waitFor = 18;
			// This batch goes to the jump base, not to VikingSpawnPoint. The yield that follows
			// waits the same 18 s.
			jumpBase.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[]{
					new VikingSpawnPoint.PrefabSetupData(0, 7, waitFor, 1.5f, false),
					new VikingSpawnPoint.PrefabSetupData(8, 5, waitFor, 2, false),
					new VikingSpawnPoint.PrefabSetupData(9, 3, waitFor, 3.5f, false)});
			yield return new WaitForSeconds(waitFor);
			//2
			StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(Random.Range(1f, 2f),
				new Box.Reward[3] { Box.Reward.SILVER_COIN, Box.Reward.GOLD_COIN, Box.Reward.RUBY_COIN },
				ComputeBoxCarrierSpeedMult() * 2));
			// The second carrier is started with a 1–2 s delay. The wait adds 3 s to
			// SceneDefs.g_WaitForPickTime, giving time for that carrier's box.
			yield return new WaitForSeconds(SceneDefs.g_WaitForPickTime + 3);

			//3
			waitFor = 30;
			jumpBase.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[]{
					new VikingSpawnPoint.PrefabSetupData(0, 14, waitFor, 1.5f, false),
					new VikingSpawnPoint.PrefabSetupData(8, 10, waitFor, 2, false),
					new VikingSpawnPoint.PrefabSetupData(9, 6, waitFor, 3.5f, false)});
			// The jump base and VikingSpawnPoint both get a 30 s batch here. The VikingSpawnPoint
			// batch lists prefab 0 twice, with counts 10 and 5.
			VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[]{
				new VikingSpawnPoint.PrefabSetupData(0, 10, waitFor, 1.5f, false),
				new VikingSpawnPoint.PrefabSetupData(0, 5, waitFor, 1.5f, false),
				new VikingSpawnPoint.PrefabSetupData(9, 3, waitFor, 3.5f, false)});
			SetProgressBarTime(waitFor, 0.9f);
			// After 10 of the 30 s, a prefab 11 batch and the threat wait both use the remaining
			// 30 − 10 = 20 s.
			yield return new WaitForSeconds(10);
			//4
			VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[]{
					new VikingSpawnPoint.PrefabSetupData(11, 5, waitFor - 10, 1.5f, false)});
			yield return StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(waitFor - 10, 0));
			//5
			waitFor = 2;
			// waitFor = 2 applies to this last jump-base batch and the bar. The threat wait below
			// uses its own literal 5.
			jumpBase.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[]{
					new VikingSpawnPoint.PrefabSetupData(11, 3, waitFor, 0.5f, false)});
			SetProgressBarTime(waitFor, 1f);
			yield return StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(5, 0));
			//End
			assaultState = AssaultState.FINAL_WAVE;

			yield break;
		}
	}

	/// <summary>
	/// Drives a JumpBase on a fixed timetable: five prefab 9 batches 5 s apart (25 s), a prefab 12
	/// spawn and 6 s, five prefab 0 batches 4 s apart, a prefab 11 batch and 6 s, then five prefab
	/// 8 batches 4 s apart, about 77 s in all before the closing batch.
	/// </summary>
	IEnumerator Assault17_BaseJumperSpawnRepeat(JumpBase jumpBase)
	{
		int repeats = 0;
		float waitForNext = 0.1f;
		float waitForFirst = 0.33f;

		for (repeats = 0; repeats < 5; repeats++)
		{
			jumpBase.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[]
				{new VikingSpawnPoint.PrefabSetupData(9, 3, waitForNext, waitForFirst, false)});
			yield return new WaitForSeconds(5);
		}

		jumpBase.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[]
			{new VikingSpawnPoint.PrefabSetupData(12, 1, waitForNext, waitForFirst, false)});
		yield return new WaitForSeconds(6);

		for (repeats = 0; repeats < 5; repeats++)
		{
			jumpBase.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[]
				{new VikingSpawnPoint.PrefabSetupData(0, 3, waitForNext, waitForFirst, false)});
			yield return new WaitForSeconds(4);
		}

		jumpBase.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[]
			{new VikingSpawnPoint.PrefabSetupData(11, 2, waitForNext, waitForFirst, false)});
		yield return new WaitForSeconds(6);


		for (repeats = 0; repeats < 5; repeats++)
		{
			jumpBase.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[]
				{new VikingSpawnPoint.PrefabSetupData(8, 4, waitForNext, waitForFirst, false)});
			yield return new WaitForSeconds(4);
		}

		// Every earlier batch used 0.1. Only the closing prefab 11 batch gets 5.
		waitForNext = 5f;
		jumpBase.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[]
			{new VikingSpawnPoint.PrefabSetupData(11, 3, waitForNext, waitForFirst, false)});

		// Ends right after the closing batch is set up, without waiting for it to spawn.
		yield break;
	}


    }
