/*
 * Runs the scripted assault for the current level of a spring scene, choosing it in OnSceneReady
 * from the level index plus one. Most assaults run as coroutines that wait for earlier waves or
 * threat conditions before starting the next phase. They share the assaultState field with the
 * base scene. They also work through the VikingSpawnPoint, SceneDefs, WaveSpawner and GlobalObj
 * singletons to set up rocks, wind, box carriers, reward warriors, warrior waves, prefab spawning
 * and the progress bar. Each shown assault sets assaultState to FINAL_WAVE once its last spawning
 * has been scheduled or finished.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public partial class SpringScene : TutorialScene
{
	
	//-----------------------------------------------------------
	// static arrays
	//-----------------------------------------------------------
    
	[System.NonSerializedAttribute]
	public static Camouflage.CamouflageType[] springCamouflage = new Camouflage.CamouflageType[]
	{
		Camouflage.CamouflageType.BUSH_01,
		Camouflage.CamouflageType.BUSH_02,
		Camouflage.CamouflageType.BUSH_03,
		Camouflage.CamouflageType.BUSH_04,
		Camouflage.CamouflageType.BUSH_FLOWERS_01,
		Camouflage.CamouflageType.BUSH_FLOWERS_02,
		Camouflage.CamouflageType.BUSH_FLOWERS_03,
		Camouflage.CamouflageType.BUSH_FLOWERS_04,
	};
	
	/// <summary>
	/// Holds the same eight bush types as springCamouflage, followed by three fern types, for
	/// eleven entries in all.
	/// </summary>
	[System.NonSerializedAttribute]
	public static Camouflage.CamouflageType[] springDayCamouflage = new Camouflage.CamouflageType[]
	{
		Camouflage.CamouflageType.BUSH_01,
		Camouflage.CamouflageType.BUSH_02,
		Camouflage.CamouflageType.BUSH_03,
		Camouflage.CamouflageType.BUSH_04,
		Camouflage.CamouflageType.BUSH_FLOWERS_01,
		Camouflage.CamouflageType.BUSH_FLOWERS_02,
		Camouflage.CamouflageType.BUSH_FLOWERS_03,
		Camouflage.CamouflageType.BUSH_FLOWERS_04,
		Camouflage.CamouflageType.FERN_01,
		Camouflage.CamouflageType.FERN_02,
		Camouflage.CamouflageType.FERN_03,
	};
	
	
	//-----------------------------------------------------------
	// overrides
	//-----------------------------------------------------------
	
	public virtual void InitCamouflage(int counter, Camouflage.CamouflageType[] list)
	{
		// The camouflage manager is set up before the spawn point gets the list, and the same
		// counter value is then written to both the maximum and the enabled counter fields.
		SceneDefs.instance.InitializeCamouflageMgr();
		VikingSpawnPoint.instance.camouflageList = list;
		VikingSpawnPoint.instance.maxCamouflageCounter = counter;
		VikingSpawnPoint.instance.camouflageEnabled = counter;
	}
	
	
	//-----------------------------------------------------------
	// overrides
	//-----------------------------------------------------------
	
	public override void OnSceneReady()
	{
		// The base scene's ready handling runs first, so this level logic always follows it.
		base.OnSceneReady();
		
		// When gameplay is off, soldiers are spawned and the return skips the whole level switch,
		// so no assault starts.
		if(GlobalObj.instance.gameplayEnabled == false)
		{
			SpawnSoldiers();
			return;
		}
		
		// The switch uses currentLevelIndex plus one, so an index of 2 selects case 3 and
		// Assault03.
		switch(GlobalObj.instance.currentLevelIndex+1)
		{
			// gépágyú
			case 3:

				// Starting the assault with StartCoroutine lets OnSceneReady return at once while
				// the assault carries on over later frames.
				StartCoroutine(Assault03());
				break;
				
			case 9:

				StartCoroutine(Assault09());
				break;
				
			case 11:

				// Assault11 is called directly rather than through StartCoroutine, because it
				// returns void and only schedules its own coroutines.
				Assault11();
				break;
				
			case 12:

				StartCoroutine(Assault12());
				break;
				
			case 13:

				StartCoroutine(Assault13());
				break;
				
			case 14:

				StartCoroutine(Assault14());
				break;
				
			case 15:

				StartCoroutine(Assault15());
				break;
			
			case 16:
			
				StartCoroutine(Assault16());
				break;
			
			case 17:
			
				StartCoroutine(Assault17());
				break;
				
			case 18:
			
				StartCoroutine(Assault18());
				break;		
				
			case 19:
			
				// Like Assault11, this assault is called directly instead of being started as a
				// coroutine.
				Assault19();
				break;
				
			case 20:
			
				StartCoroutine(Assault20());
				break;
				
			case 21:
			
				StartCoroutine(Assault21());
				break;
			
			case 26:
			
				StartCoroutine(Assault26());
				break;
			
			case 27:
			
				StartCoroutine(Assault27());
				break;
				
			case 28:
			
				StartCoroutine(Assault28());
				break;		
				
			case 29:
			
				StartCoroutine(Assault29());
				break;
				
			case 30:
			
				StartCoroutine(Assault30());
				break;
				
			case 31:
			
				StartCoroutine(Assault31());
				break;
				
			case 32:
			
				StartCoroutine(Assault32());
				break;		
				
			case 33:
			
				StartCoroutine(Assault33());
				break;
				
			case 35:
			
				StartCoroutine(Assault35());
				break;
				
			case 36:
			
				StartCoroutine(Assault36());
				break;
				
			case 37:
			
				StartCoroutine(Assault37());
				break;		
				
			case 38:
			
				StartCoroutine(Assault38());
				break;
				
			case 39:
			
				StartCoroutine(Assault39());
				break;
				
			case 40:
			
				StartCoroutine(Assault40());
				break;

			// Level numbers with no case here, such as 1, 2, 4 to 8, 10, 22 to 25, 34 and anything
			// above 40, start no assault.
			default:

				break;

		}
   }
	
	
	
	//-----------------------------------------------------------
	// overrides
	//-----------------------------------------------------------

	public virtual IEnumerator Assault03()
	{	
		// RUN marks the assault as in progress until the awaited waves finish and FINAL_WAVE is
		// set at the end.
		assaultState = AssaultState.RUN;
			
		// The box carrier that follows is given 20.0 as its wait and four gunner reinforcement
		// rewards, and it runs in parallel with the waves.
		DefRockSetup();

		// spawn boxes
		StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(20.0f, new Box.Reward[]{Box.Reward.REINFORCEMENT_GUNNER,
													Box.Reward.REINFORCEMENT_GUNNER,
													Box.Reward.REINFORCEMENT_GUNNER,
													Box.Reward.REINFORCEMENT_GUNNER}, ComputeBoxCarrierSpeedMult()));

		// set progress bar
		//----------------------
		WaveSpawner.WaveData[] waveData = new WaveSpawner.WaveData[]{new WaveSpawner.WaveData(0, 0, 0, 0, 0, 0, 0, 4, PickObjMgr.PickObjectPropType.PICK_OBJ_NONE, -1.0f, 0, 0.5f, 0.0f),
																	 new WaveSpawner.WaveData(0, 0, 0, 0, 0, 0, 0, 5, PickObjMgr.PickObjectPropType.PICK_OBJ_NONE, -1.0f, 0, 0.5f, 0.0f),
																	 new WaveSpawner.WaveData(0, 0, 0, 0, 0, 0, 0, 5, PickObjMgr.PickObjectPropType.PICK_OBJ_NONE, -1.0f, 0, 0.5f, 0.0f),
																	 new WaveSpawner.WaveData(0, 0, 0, 0, 0, 0, 0, 5, PickObjMgr.PickObjectPropType.PICK_OBJ_NONE, -1.0f, 0, 0.5f, 0.0f),
																	 new WaveSpawner.WaveData(0, 0, 0, 0, 0, 0, 0, 6, PickObjMgr.PickObjectPropType.PICK_OBJ_NONE, -1.0f, 0, 0.5f, 0.0f),
																	 new WaveSpawner.WaveData(0, 0, 0, 0, 0, 0, 0, 6, PickObjMgr.PickObjectPropType.PICK_OBJ_COIN_SILVER, -1.0f, 0, 0.5f, 0.0f),
																	 new WaveSpawner.WaveData(5, 0, 0, 0, 0, 0, 0, 0, PickObjMgr.PickObjectPropType.PICK_OBJ_NONE, -1.0f, 0, 0.5f, 0.0f),
																	};
		
		// The same waveData array feeds both the progress bar and AutoWarriorWave, so the bar
		// segments match the seven waves. The first six waves fill only the eighth count slot (4,
		// 5, 5, 5, 6, 6), and the last fills only the first slot, with 5.
		VikingSpawnPoint.instance.SetProgressBarWaves(waveData);
		

		// spawn waves
		//----------------------
		float[] warriorWaveDelay = new float[]{7.0f,7.0f,6.0f,6.0f,6.0f,20.0f,20.0f};
		// Each array holds one entry per wave, seven in all, and the third array is all zeros.
		// Yielding on StartCoroutine waits until every wave has been released, and the delays add
		// up to 7+7+6+6+6+20+20 = 72 seconds.
		yield return StartCoroutine(AutoWarriorWave(waveData, warriorWaveDelay, new float[7]));
		
		// FINAL_WAVE is reached only after the awaited wave coroutine completes.
		assaultState = AssaultState.FINAL_WAVE;
	}



	//-----------------------------------------------------------
	// overrides
	//-----------------------------------------------------------

	public virtual IEnumerator Assault08()
	{	
		assaultState = AssaultState.RUN;

		// Eight waves built with the shorter constructor. The fifth wave uses only the eighth
		// count slot, and the last mixes 5, 3 and 3 across three slots.
		WaveSpawner.WaveData[] waveData = new WaveSpawner.WaveData[]{new WaveSpawner.WaveData(0, 4, 0, 0, 0, 0, 0, 0, PickObjMgr.PickObjectPropType.PICK_OBJ_NONE),
																		new WaveSpawner.WaveData(0, 4, 0, 0, 0, 0, 0, 0, PickObjMgr.PickObjectPropType.PICK_OBJ_NONE),
																		new WaveSpawner.WaveData(0, 5, 0, 0, 0, 0, 0, 0, PickObjMgr.PickObjectPropType.PICK_OBJ_NONE),
																		new WaveSpawner.WaveData(0, 6, 0, 0, 0, 0, 0, 0, PickObjMgr.PickObjectPropType.PICK_OBJ_NONE),
																		new WaveSpawner.WaveData(0, 0, 0, 0, 0, 0, 0, 6, PickObjMgr.PickObjectPropType.PICK_OBJ_COIN_SILVER),
																		new WaveSpawner.WaveData(0, 6, 0, 0, 0, 0, 0, 0, PickObjMgr.PickObjectPropType.PICK_OBJ_COIN_SILVER),
																		new WaveSpawner.WaveData(0, 0, 3, 0, 0, 0, 0, 0, PickObjMgr.PickObjectPropType.PICK_OBJ_NONE),
																		new WaveSpawner.WaveData(0, 5, 3, 0, 0, 0, 0, 3, PickObjMgr.PickObjectPropType.PICK_OBJ_NONE)};

		VikingSpawnPoint.instance.SetProgressBarWaves(waveData);

		// The delays add up to 8*4+12+9+12+9 = 74 seconds, and the zero array has one entry for
		// each of the eight waves.
		yield return StartCoroutine(AutoWarriorWave(waveData, new float[]{8.0f, 8.0f, 8.0f, 8.0f, 12.0f, 9.0f, 12.0f, 9.0f}, new float[8]));
		
		assaultState = AssaultState.FINAL_WAVE;
	}



	//-----------------------------------------------------------
	// overrides
	//-----------------------------------------------------------
  
    public virtual IEnumerator Assault09()
    {	
		assaultState = AssaultState.RUN;

		// The first phase is four waves eight seconds apart, 32 seconds in all. Only the first
		// three waves carry a silver coin and the extra 6.0 argument.
		DefRockSetup();
		
		float[] warriorWaveDelay = new float[]{8.0f, 8.0f, 8.0f, 8.0f};
		WaveSpawner.WaveData[] waveData = new WaveSpawner.WaveData[]{new WaveSpawner.WaveData(2, 3, 0, 0, 0, 0, 0, 1, PickObjMgr.PickObjectPropType.PICK_OBJ_COIN_SILVER, 6.0f),
																		new WaveSpawner.WaveData(2, 4, 0, 0, 0, 0, 0, 1, PickObjMgr.PickObjectPropType.PICK_OBJ_COIN_SILVER, 6.0f),
																		new WaveSpawner.WaveData(2, 5, 1, 0, 0, 0, 0, 0, PickObjMgr.PickObjectPropType.PICK_OBJ_COIN_SILVER, 6.0f),
																		new WaveSpawner.WaveData(2, 5, 2, 0, 0, 0, 0, 0, PickObjMgr.PickObjectPropType.PICK_OBJ_NONE)};
		
		// The 0.45 passed here and the 0.55 given to SetProgressBarTime below rise in order across
		// the phases.
		VikingSpawnPoint.instance.SetProgressBarWaves(waveData, 0.45f);
		
		yield return StartCoroutine(AutoWarriorWave(waveData, warriorWaveDelay, new float[4]));
		
		// This wait is awaited, so the archer box carrier only appears after
		// WaitForThreatLEqual(0, 0.0f) completes.
		yield return StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(0, 0.0f));
		
		// This call is not awaited: the carrier starts with a 0.0 wait and three archer rewards
		// while the method moves on to the timed pause.
		StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(0.0f, new Box.Reward[]{Box.Reward.REINFORCEMENT_ARCHER,
																			Box.Reward.REINFORCEMENT_ARCHER,
																			Box.Reward.REINFORCEMENT_ARCHER}, ComputeBoxCarrierSpeedMult()));
		
		// The bar span and the WaitForSeconds below both use g_WaitForPickTime + 4, which keeps
		// the bar phase the same length as the pause.
		SetProgressBarTime(SceneDefs.g_WaitForPickTime+4.0f, 0.55f);
		yield return new WaitForSeconds(SceneDefs.g_WaitForPickTime+4.0f);
		
		// The second phase reuses the same four wave definitions as a new array.
		waveData = new WaveSpawner.WaveData[]{new WaveSpawner.WaveData(2, 3, 0, 0, 0, 0, 0, 1, PickObjMgr.PickObjectPropType.PICK_OBJ_COIN_SILVER, 6.0f),
																		new WaveSpawner.WaveData(2, 4, 0, 0, 0, 0, 0, 1, PickObjMgr.PickObjectPropType.PICK_OBJ_COIN_SILVER, 6.0f),
																		new WaveSpawner.WaveData(2, 5, 1, 0, 0, 0, 0, 0, PickObjMgr.PickObjectPropType.PICK_OBJ_COIN_SILVER, 6.0f),
																		new WaveSpawner.WaveData(2, 5, 2, 0, 0, 0, 0, 0, PickObjMgr.PickObjectPropType.PICK_OBJ_NONE)};
		
		// Unlike the first phase, this call passes no bar value.
		VikingSpawnPoint.instance.SetProgressBarWaves(waveData);

		// The delays drop from 32 seconds to 4+4+3.5+3.5 = 15, so the same waves arrive about
		// twice as fast.
		yield return StartCoroutine(AutoWarriorWave(waveData, new float[]{4.0f, 4.0f, 3.5f, 3.5f}, new float[4]));

		assaultState = AssaultState.FINAL_WAVE;
	}



	//-----------------------------------------------------------
	// overrides
	//-----------------------------------------------------------

	public virtual void Assault11()
    {
		// After the default rocks, the AutoWarriorWave overload with a leading 55.0 runs a single
		// wave with a count of 5 in the second slot and a gold coin.
		DefRockSetup();

		// warrior waves
		StartCoroutine(AutoWarriorWave(55.0f, new WaveSpawner.WaveData[]{new WaveSpawner.WaveData(0, 5, 0, 0, 0, 0, 0, 0, PickObjMgr.PickObjectPropType.PICK_OBJ_COIN_GOLD, 8.5f, 0, 0.25f, 0.0f)}, new float[]{7.0f}, new float[1]));

		// spawn rewards
		StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnReward(Random.Range(10.0f, 20.0f), VikingSpawnPoint.VikingType.FAST_WARRIOR, PickObjMgr.PickObjectPropType.PICK_OBJ_COIN_SILVER));
		// As with the reward warrior above, the wait comes from Random.Range over floats, which
		// includes both ends. The windows 10–20 and 30–40 do not overlap, so the two silver-coin
		// warriors arrive in that order.
		StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnReward(Random.Range(30.0f, 40.0f), VikingSpawnPoint.VikingType.FAST_WARRIOR, PickObjMgr.PickObjectPropType.PICK_OBJ_COIN_SILVER));
		
		// The same 60-second value goes to every prefab entry and to the progress bar, so both
		// cover the same span.
		float remainingTime = 60.0f;
		// This sets four prefab entries with first arguments 0, 8, 10 and 14 and counts 7, 8, 7
		// and 7, each with 1.5 and false.
		VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[]{new VikingSpawnPoint.PrefabSetupData(0, 7, remainingTime, 1.5f, false),
                                                                                       new VikingSpawnPoint.PrefabSetupData(8, 8, remainingTime, 1.5f, false),
                                                                                       new VikingSpawnPoint.PrefabSetupData(10, 7, remainingTime, 1.5f, false),
                                                                                       new VikingSpawnPoint.PrefabSetupData(14, 7, remainingTime, 1.5f, false)});
    
		SetProgressBarTime(remainingTime);
		// Assault11 is not a coroutine, so FINAL_WAVE is set right away while the timed spawns
		// still lie ahead, and RUN is never set here.
		assaultState = AssaultState.FINAL_WAVE;
	}



	//-----------------------------------------------------------
	// overrides
	//-----------------------------------------------------------

  	public virtual IEnumerator Assault12()
    {	
		// The array gets one slot, so index 0 passed on the next line is within range. If it were
		// given no size, or set after the call, that index could not be used.
		starManagementData = new StartManagementData[1];
		
		// The object name string is passed unchanged together with slot 0.
		SetupBarricadeDestroyStar("Wagon_Stuck", 0);

		DefRockSetup();

		// spawn reward
		StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(Random.Range(32.0f, 45.0f), new Box.Reward[]{Box.Reward.SILVER_COIN}, ComputeBoxCarrierSpeedMult()));

		// spawn rewards
		StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnReward(Random.Range(40.0f, 50.0f), VikingSpawnPoint.VikingType.FAST_WARRIOR, PickObjMgr.PickObjectPropType.PICK_OBJ_COIN_SILVER));
		
		// Each count is cast to int, which truncates: 4+4*1.2 = 8.8 gives 8, 4+4*0.9 = 7.6 gives
		// 7, and 4+4*0.1 = 4.4 gives 4. The counts are therefore 4, 8, 4, 7 and 4, with prefab 0
		// listed twice.
		float remainingTime = 60.0f;
		VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[]{new VikingSpawnPoint.PrefabSetupData(0, (int)(4.0f      ), remainingTime, 1.5f, false),
							   														    new VikingSpawnPoint.PrefabSetupData(8, (int)(4.0f + 4.0f *1.2f), remainingTime, 1.5f, false),
							   														    new VikingSpawnPoint.PrefabSetupData(9, (int)(4.0f      ), remainingTime, 1.5f, false),
							   														    new VikingSpawnPoint.PrefabSetupData(10, (int)(4.0f + 4.0f *0.9f), remainingTime, 1.5f, false),
							   														    new VikingSpawnPoint.PrefabSetupData(0, (int)(4.0f + 4.0f*0.1f), remainingTime, 1.5f, false)});
	
		SetProgressBarTime(remainingTime, 0.7f);

		// The method does not continue until WaitForSpawnEndAndThreatLEqual(0) completes.
		yield return StartCoroutine(SceneDefs.instance.WaitForSpawnEndAndThreatLEqual(0));

		// spawn reward
		StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(Random.Range(5.0f, 5.0f), new Box.Reward[]{Box.Reward.DOUBLE_ARROW}, ComputeBoxCarrierSpeedMult()));
		// Random.Range(5.0f, 5.0f) on the carrier above always returns 5, because the minimum
		// equals the maximum. The bar then covers g_WaitForPickTime starting from 0.75.
		SetProgressBarTime(SceneDefs.g_WaitForPickTime, 0.75f);

		// This pause has the same length as the bar phase just set.
		yield return new WaitForSeconds(SceneDefs.g_WaitForPickTime);
		
		
		// set apw current event prefabs
		remainingTime = 15.0f;
		// The second 15-second phase truncates to counts of 5 (from 5.6), 8, 4 (from 4.4) and 7.
		VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[]{new VikingSpawnPoint.PrefabSetupData(0, (int)(4.0f+4.0f*0.4f), remainingTime, 1.5f, false),
																		  				new VikingSpawnPoint.PrefabSetupData(8, (int)(4.0f + 4.0f*1.2f), remainingTime, 1.5f, false),
																		  				new VikingSpawnPoint.PrefabSetupData(9, (int)(4.0f+4.0f*0.1f), remainingTime, 1.5f, false),
																		  				new VikingSpawnPoint.PrefabSetupData(10, (int)(4.0f+4.0f*0.9f), remainingTime, 1.5f, false)});
		
		SetProgressBarTime(remainingTime);
		// FINAL_WAVE follows straight after the second prefab setup, with no wait for it to
		// finish.
		assaultState = AssaultState.FINAL_WAVE;
    }



	//-----------------------------------------------------------
	// overrides
	//-----------------------------------------------------------

  	public virtual IEnumerator Assault13()
    {	
		// set rock data
		SetRockDataList(new RockData[]{new RockData(Rock.RockType.STANDARD_ROCK, 0),
                                       new RockData(Rock.RockType.STANDARD_ROCK, 0),
                                       new RockData(Rock.RockType.STANDARD_ROCK, 0),
                                       new RockData(Rock.RockType.STANDARD_ROCK, 0),
                                       new RockData(Rock.RockType.PIG_ROCK, 0)}, ListChangeMode.SEQUENCE_LOOP);

		// spawn rewards
		StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(Random.Range(10.0f, 15.0f), new Box.Reward[]{Box.Reward.GOLD_COIN}, ComputeBoxCarrierSpeedMult()));
		// The rock list above repeats four standard rocks and one pig rock in SEQUENCE_LOOP mode.
		// This second gold-coin carrier uses the window 40–45, after the first one's 10–15.
		StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(Random.Range(40.0f, 45.0f), new Box.Reward[]{Box.Reward.GOLD_COIN}, ComputeBoxCarrierSpeedMult()));

		// warrior waves
		float[] warriorWaveDelay = new float[]{8.0f, 8.0f, 8.0f, 8.0f, 8.0f, 8.0f, 8.0f};
		// Seven waves, each eight seconds apart. The fourth uses only the first and eighth slots,
		// and the last uses only the third slot, with 6.
		WaveSpawner.WaveData[] waveData = new WaveSpawner.WaveData[]{new WaveSpawner.WaveData(0, 3, 0, 0, 0, 0, 0, 3, PickObjMgr.PickObjectPropType.PICK_OBJ_NONE),
																		new WaveSpawner.WaveData(2, 4, 0, 0, 0, 0, 0, 3, PickObjMgr.PickObjectPropType.PICK_OBJ_NONE),
																		new WaveSpawner.WaveData(2, 5, 0, 0, 0, 0, 0, 3, PickObjMgr.PickObjectPropType.PICK_OBJ_COIN_SILVER),
																		new WaveSpawner.WaveData(5, 0, 0, 0, 0, 0, 0, 6, PickObjMgr.PickObjectPropType.PICK_OBJ_NONE),
																		new WaveSpawner.WaveData(5, 7, 0, 0, 0, 0, 0, 0, PickObjMgr.PickObjectPropType.PICK_OBJ_NONE),
																		new WaveSpawner.WaveData(5, 8, 0, 0, 0, 0, 0, 0, PickObjMgr.PickObjectPropType.PICK_OBJ_NONE),
																		new WaveSpawner.WaveData(0, 0, 6, 0, 0, 0, 0, 0, PickObjMgr.PickObjectPropType.PICK_OBJ_NONE)};
		
		VikingSpawnPoint.instance.SetProgressBarWaves(waveData, 0.9f);
		// These waves are not awaited. The method instead waits on a time derived from the same
		// delay array, so the rams can start before the last wave has been released.
		StartCoroutine(AutoWarriorWave(waveData, warriorWaveDelay, new float[7]));
		
		// This takes the value computed from the whole delay array and subtracts one eight-second
		// step, passing the result as the first argument to the threat wait.
		float totalDelay = SceneDefs.ComputeWarriorWaveDelay(warriorWaveDelay)-8.0f;
		yield return StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(totalDelay, 0.0f));
		

		// spawn rams
		VikingSpawnPoint.instance.EnableSpawnAtLeftBorder(10.0f);
		// Spawning at the left border is enabled with 10.0 before one ram with weak warriors is
		// spawned.
		VikingSpawnPoint.instance.SpawnRamEx(1, VikingSpawnPoint.VikingType.WEAK_WARRIOR);

		// This uses SetupPrefabs, not SetupPrefabsEx, with a single entry for prefab 1 whose sixth
		// argument is 14.
		VikingSpawnPoint.instance.SetupPrefabs(new VikingSpawnPoint.PrefabSetupData[]{new VikingSpawnPoint.PrefabSetupData(1, 2, 2.5f, 2.5f, false, 14)});

		// A short five-second bar phase closes the assault, and FINAL_WAVE is set right after.
		SetProgressBarTime(5.0f);
		
		assaultState = AssaultState.FINAL_WAVE;
	}



	//-----------------------------------------------------------
	// overrides
	//-----------------------------------------------------------

	public virtual IEnumerator Assault14()
	{
		DefRockSetup();

		// set wind data
		SetWindDataList(new WindData[]{ new WindData(WindType.SOFT_BREEZE, 3.0f, 5.0f),
										new WindData(WindType.TO_FORTRESS_SOFT, 12.0f, 16.0f)}, ListChangeMode.RANDOM_FROM_LIST);

		// warrior waves
		WaveSpawner.WaveData[] waveData = new WaveSpawner.WaveData[]{new WaveSpawner.WaveData(0, 4, 0, 0, 0, 0, 0, 0, PickObjMgr.PickObjectPropType.PICK_OBJ_NONE),
																		new WaveSpawner.WaveData(0, 4, 0, 0, 0, 0, 0, 0, PickObjMgr.PickObjectPropType.PICK_OBJ_NONE)};
		
		// The first two waves, each with a count of 4, are marked at bar position 0.1. The wind
		// list above picks entries with RANDOM_FROM_LIST.
		VikingSpawnPoint.instance.SetProgressBarWaves(waveData, 0.1f);
		// This is awaited, so the second wave set only starts after these waves, 16 seconds of
		// delays, have been released.
		yield return StartCoroutine(AutoWarriorWave(waveData, new float[]{8.0f, 8.0f}, new float[2]));

		// Four identical-sized waves; the second carries a gold coin and the fourth has 3 in its
		// first slot and a silver coin.
		waveData = new WaveSpawner.WaveData[]{	new WaveSpawner.WaveData(2, 6, 2, 0, 0, 0, 0, 0, PickObjMgr.PickObjectPropType.PICK_OBJ_NONE),
												new WaveSpawner.WaveData(2, 6, 2, 0, 0, 0, 0, 0, PickObjMgr.PickObjectPropType.PICK_OBJ_COIN_GOLD),
												new WaveSpawner.WaveData(2, 6, 2, 0, 0, 0, 0, 0, PickObjMgr.PickObjectPropType.PICK_OBJ_NONE),
												new WaveSpawner.WaveData(3, 6, 2, 0, 0, 0, 0, 0, PickObjMgr.PickObjectPropType.PICK_OBJ_COIN_SILVER)};

		// These waves are not awaited. Their delays, 4*15 = 60 seconds, match the 60-second bar
		// phase set below.
		StartCoroutine(AutoWarriorWave(waveData, new float[]{15.0f, 15.0f, 15.0f, 15.0f}, new float[4]));

		StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(Random.Range(30.0f, 35.0f), new Box.Reward[]{Box.Reward.SILVER_COIN}, ComputeBoxCarrierSpeedMult()));

		// Two prefab entries, 1 and 2, with counts of 8 over 55.0 and a sixth argument of 14,
		// spawn alongside the unawaited waves.
		VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[]{new VikingSpawnPoint.PrefabSetupData(1, 8, 55.0f, 1.5f, false, 14), 
																						new VikingSpawnPoint.PrefabSetupData(2, 8, 55.0f, 1.5f, false, 14)});

		SetProgressBarTime(60.0f);
		assaultState = AssaultState.FINAL_WAVE;
	}



	//-----------------------------------------------------------
	// overrides
	//-----------------------------------------------------------

	public virtual IEnumerator Assault15()
    {
		DefRockSetup();

		// set wind data
		SetWindDataList(new WindData[]{ new WindData(WindType.TO_FORTRESS_SOFT, 3.0f, 6.0f),
										new WindData(WindType.TO_FORTRESS_STRONG, 3.0f, 6.0f)}, ListChangeMode.RANDOM_FROM_LIST);
		
        // spawn rewards
		StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(Random.Range(42.5f, 48.0f), new Box.Reward[]{Box.Reward.SILVER_COIN}, ComputeBoxCarrierSpeedMult()));
        // The silver-coin carrier above is not awaited, but this berserker-arrow carrier is. The
        // wait that follows therefore starts only after this carrier coroutine returns.
        yield return StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(Random.Range(1.5f, 3.0f), new Box.Reward[]{Box.Reward.BERSERKER_ARROW}, ComputeBoxCarrierSpeedMult()));

		// spawn warrior
    	yield return new WaitForSeconds(SceneDefs.g_WaitForPickTime + 6.5f);

		// A single wave with 5, 3 and 3 in the first three slots, 3 in the eighth slot and a
		// silver coin.
		WaveSpawner.WaveData[] waveData = new WaveSpawner.WaveData[]{new WaveSpawner.WaveData(5, 3, 3, 0, 0, 0, 0, 3, PickObjMgr.PickObjectPropType.PICK_OBJ_COIN_SILVER)};
		// Here the delay array is a single zero and the other array carries 0.25, the reverse of
		// the other assaults, which pass all zeros as the third array.
		yield return StartCoroutine(AutoWarriorWave(waveData, new float[1], new float[]{0.25f}));

		// set waves
		float remainingTime = 60.0f;
		// Seven prefab entries share the 60-second span. Two of them use 5.0 in place of 1.5, and
		// the last three pass sixth arguments of 14, 14 and 0.
		VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[]{new VikingSpawnPoint.PrefabSetupData(14, 5, remainingTime, 1.5f, false), 
		                                                                                new VikingSpawnPoint.PrefabSetupData(8 , 5, remainingTime, 1.5f, false), 
		                                                                                new VikingSpawnPoint.PrefabSetupData(0 , 10, remainingTime, 1.5f, false),
		                                                                                new VikingSpawnPoint.PrefabSetupData(9 , 9, remainingTime, 1.5f, false),
		                                                                                new VikingSpawnPoint.PrefabSetupData(1 , 3, remainingTime, 1.5f, false, 14),
		                                                                                new VikingSpawnPoint.PrefabSetupData(2 , 3, remainingTime, 5.0f, false, 14),
		                                                                                new VikingSpawnPoint.PrefabSetupData(1 , 3, remainingTime, 5.0f, false, 0)});

		SetProgressBarTime(remainingTime);
		assaultState = AssaultState.FINAL_WAVE;
	}



	//-----------------------------------------------------------
	// overrides
	//-----------------------------------------------------------

	public virtual IEnumerator Assault16()
    {
		// In the wind list that follows, each entry has equal bounds. It runs in SEQUENCE_LOOP
		// order over ten steps adding up to 5+8+5+8+3+5+8+3+12+3 = 60.
		DefRockSetup();

		// set wind data
		SetWindDataList(new WindData[]{	new WindData(WindType.TO_FORTRESS_SOFT, 5.0f, 5.0f), 
										new WindData(WindType.TO_FORTRESS_STRONG, 8.0f, 8.0f), 
										new WindData(WindType.TO_FORTRESS_HURICANE, 5.0f, 5.0f),
										new WindData(WindType.TO_FORTRESS_STRONG, 8.0f, 8.0f), 
										new WindData(WindType.TO_FORTRESS_SOFT, 3.0f, 3.0f), 
										new WindData(WindType.FROM_FORTRESS_SOFT, 5.0f, 5.0f), 
										new WindData(WindType.FROM_FORTRESS_STRONG, 8.0f, 8.0f), 
										new WindData(WindType.FROM_FORTRESS_HURICANE, 3.0f, 3.0f),
										new WindData(WindType.FROM_FORTRESS_STRONG, 12.0f, 12.0f),
										new WindData(WindType.FROM_FORTRESS_SOFT, 3.0f, 3.0f)}, ListChangeMode.SEQUENCE_LOOP);
		
		// spawn rewards
		StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(Random.Range(12.5f, 18.0f), new Box.Reward[]{Box.Reward.SILVER_COIN}, ComputeBoxCarrierSpeedMult()));
		// The second silver carrier's window, 42.5–48, lies well after the first one's 12.5–18.
		StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(Random.Range(42.5f, 48.0f), new Box.Reward[]{Box.Reward.SILVER_COIN}, ComputeBoxCarrierSpeedMult()));

		// set waves
		float remainingTime = 50.0f;
		// Seven prefab entries, with prefab 9 listed twice, over a 50-second span. The last three
		// use sixth arguments of 14, 0 and 14.
		VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[]{new VikingSpawnPoint.PrefabSetupData(9 , 7, remainingTime, 1.5f, false),
		                                                                                new VikingSpawnPoint.PrefabSetupData(9 , 4, remainingTime, 1.5f, false),
		                                                                                new VikingSpawnPoint.PrefabSetupData(8 , 5, remainingTime, 1.5f, false), 
		                                                                                new VikingSpawnPoint.PrefabSetupData(14, 5, remainingTime, 1.5f, false), 

		                                                                                new VikingSpawnPoint.PrefabSetupData(1 , 8, remainingTime, 1.5f, false, 14), 
		                                                                                new VikingSpawnPoint.PrefabSetupData(2 , 6, remainingTime, 1.5f, false, 0) , 
		                                                                                new VikingSpawnPoint.PrefabSetupData(3 , 4, remainingTime, 1.5f, false, 14)});

		SetProgressBarTime(remainingTime, 0.85f);

		// Unlike the other threat waits here, this one passes 2 and waits on character spawning
		// instead of all spawning.
		yield return StartCoroutine(SceneDefs.instance.WaitForCharSpawnEndAndThreatLEqual(2));

		// The bar span of g_WaitForPickTime + 3 is set before the awaited carrier, whose wait is
		// 1.5–3, and the g_WaitForPickTime pause below it.
		SetProgressBarTime(SceneDefs.g_WaitForPickTime+3.0f, 0.9f);
		
		// spawn rewards
		yield return StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(Random.Range(1.5f, 3.0f), new Box.Reward[]{Box.Reward.SILVER_COIN}, ComputeBoxCarrierSpeedMult()));
		yield return new WaitForSeconds(SceneDefs.g_WaitForPickTime);
		
		// Four rams with weak warriors start the closing phase.
		VikingSpawnPoint.instance.SpawnRamEx(4, VikingSpawnPoint.VikingType.WEAK_WARRIOR);
		
		// A single wave built with the two-argument constructor is spawned directly through
		// WaveSpawner instead of through AutoWarriorWave.
		WaveSpawner.instance.SpawnWarriorWave(new WaveSpawner.WaveData(0, 6));

		// The last bar phase is 3 seconds long, and FINAL_WAVE follows at once.
		SetProgressBarTime(3.0f);
		assaultState = AssaultState.FINAL_WAVE;
	}
}
