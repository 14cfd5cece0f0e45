/*
 * Scripts assaults 29 to 40 of the spring scene, each as a coroutine that configures its phases
 * and then ends by setting assaultState to FINAL_WAVE. A typical phase sets up rocks and wind,
 * queues box carriers, gives VikingSpawnPoint.instance spawn tables and sets the progress bar. It
 * then pauses the coroutine on WaitForSeconds, SceneDefs.instance.WaitForThreatLEqual or a wave
 * coroutine before the next phase. Calls wrapped in yield return StartCoroutine hold the assault
 * until they finish. Bare StartCoroutine calls run alongside it, so their delays count from the
 * moment they are started. Both singletons and assaultState are shared with the rest of the scene.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Collections;
using UnityEngine;

using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

public partial class SpringScene : TutorialScene
{
    public virtual IEnumerator Assault29()
    {
        // DEFENSE #1 //
        DefRockSetup();

        // Three wind entries handed over with RANDOM_FROM_LIST; the two floats per entry are left
        // exactly as the other assaults write them.
        SetWindDataList(new WindData[] {
                new WindData( WindType.TO_FORTRESS_SOFT,    8f, 12f ),
                new WindData( WindType.TO_FORTRESS_STRONG,  4f,  8f ),
                new WindData( WindType.FROM_FORTRESS_STRONG,4f,  8f )
            }, ListChangeMode.RANDOM_FROM_LIST);

        // Not yielded, so this carrier's 3 to 4 second delay runs in parallel with the spawn setup
        // below rather than holding the assault back.
        StartCoroutine( VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(Random.Range(3f, 4f), new Box.Reward[] { Box.Reward.SILVER_COIN }, ComputeBoxCarrierSpeedMult()) );
        // Only RAM_02 is mapped to a gold coin pick object here; the mapping is set before the
        // vehicle setup below, which is the call that uses type 12.
        VikingSpawnPoint.instance.SetType2Reward(VikingSpawnPoint.VikingType.RAM_02, PickObjMgr.PickObjectPropType.PICK_OBJ_COIN_GOLD);
        // The same 55 seconds feeds every spawn row's time column, the progress bar and the threat
        // wait, so changing it here rescales the whole first defense at once.
        float remainingTime = 55f;

        // Camouflage is initialised with 10 before the spawn tables are handed over.
        InitCamouflage(10, SpringScene.springCamouflage);
        // Rows follow the column labels: type, count, time, delay, morale. This table asks for 5 +
        // 15 + 2 + 4 + 6 = 32 spawns over the 55 seconds. The third row alone passes a sixth
        // argument, 9.
        VikingSpawnPoint.instance.SetupPrefabsEx( new VikingSpawnPoint.PrefabSetupData[]{
            //		  type. num.,time.,	delay,  morale		  
            new VikingSpawnPoint.PrefabSetupData(0, 5, remainingTime, 1.5f, false ),
            new VikingSpawnPoint.PrefabSetupData(8, 15, remainingTime, 1.5f, false ),
            new VikingSpawnPoint.PrefabSetupData(2, 2, remainingTime, 1.5f, false, 9 ),
            new VikingSpawnPoint.PrefabSetupData(9, 4, remainingTime, 1.5f, false ),
            new VikingSpawnPoint.PrefabSetupData(6, 6, remainingTime, 1.5f, false )

        }); // Vikings //
        // Three type 12 entries over the same 55 seconds, with a delay of 0 instead of the 1.5
        // used by the foot rows.
        VikingSpawnPoint.instance.SetupVehiclePrefabsEx( new VikingSpawnPoint.PrefabSetupData[]{
            new VikingSpawnPoint.PrefabSetupData(12, 3, remainingTime,0, false ),
        }); // Vehicles //

        // The second argument differs per phase. Within this assault it goes 0.65, then 0.6, then
        // 1 from SetProgressBarWavesTime.
        SetProgressBarTime(remainingTime, 0.65f);
        // Yielded, so the second defense starts only once this threat wait coroutine has finished.
        yield return StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(remainingTime, 0));

        // DEFENSE #2 //
        yield return StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(Random.Range(1f, 2f), new Box.Reward[] { Box.Reward.SILVER_COIN }, ComputeBoxCarrierSpeedMult()));
        // The bar is given exactly the pause awaited on the next line, g_WaitForPickTime + 6.5
        // seconds. Keep the two expressions in step.
        SetProgressBarTime(SceneDefs.g_WaitForPickTime + 6.5f, 0.6f);
        yield return new WaitForSeconds(SceneDefs.g_WaitForPickTime + 6.5f);

        // One wave entry. Its arguments are kept in the same order and form as the other WaveData
        // entries in this file.
        WaveSpawner.WaveData[] waveData = new WaveSpawner.WaveData[]{
            new WaveSpawner.WaveData(10, 10, 0, 0, 0, 0, 0,2, PickObjMgr.PickObjectPropType.PICK_OBJ_NONE, -1f, 0f, 0.5f, 0)
        }; // Waves //
        // Each array holds one value, matching the single WaveData entry above.
        float[] waveDelay   = new float[]{ 0f }; float[] waveSpawnInterval = new float[]{ 0f }; // Arrays //

        VikingSpawnPoint.instance.SetProgressBarWavesTime( waveData, 1f );
        // Yielded, so FINAL_WAVE is set only after AutoWarriorWave has run through waveData.
        yield return StartCoroutine(AutoWarriorWave( waveData, waveDelay, waveSpawnInterval ));

        // Every assault in this file ends by setting this state.
        assaultState = AssaultState.FINAL_WAVE;
    }
    
    /// <summary>
    /// Four defenses in sequence, with progress fractions 0.33, 0.4, 0.75 and finally 1.
    /// </summary>
    public virtual IEnumerator Assault30()
    {
        // DEFENSE #1 //
        DefRockSetup();

        // Same three winds and RANDOM_FROM_LIST mode as Assault29.
        SetWindDataList(new WindData[] {new WindData(WindType.TO_FORTRESS_SOFT,     8f, 12f ),
                                        new WindData(WindType.TO_FORTRESS_STRONG,   4f,  8f ),
                                        new WindData(WindType.FROM_FORTRESS_STRONG, 4f,  8f )}, ListChangeMode.RANDOM_FROM_LIST);
        // Also used as the box carrier's delay, so that carrier is started 25 seconds after this
        // point, the same length as the spawn window.
        float remainingTime = 25f;

        // Runs in parallel; its 25 second delay is the phase length, not a random range as in most
        // other carriers.
        StartCoroutine( VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier( remainingTime, new Box.Reward[] { Box.Reward.SILVER_COIN }, ComputeBoxCarrierSpeedMult() ) );
        VikingSpawnPoint.instance.SetupPrefabsEx( new VikingSpawnPoint.PrefabSetupData[]{
            //		   type., num.,time,	delay,morale    
            new VikingSpawnPoint.PrefabSetupData(0, 5, remainingTime,      1.5f, false ),
            new VikingSpawnPoint.PrefabSetupData(8, 10, remainingTime,     1.5f, false ),
            new VikingSpawnPoint.PrefabSetupData(9, 4, remainingTime,      1.5f, false )
        }); // Vikings //

        // Waiting on threat with the same 25 seconds used for the spawn rows.
        SetProgressBarTime(remainingTime, 0.33f);
        yield return StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(remainingTime, 0));

        // DEFENSE #2 //
        remainingTime = 8f;

        // Fire-and-forget carrier started with an 8 second delay. The wave below is yielded, so
        // the coroutine may move on before or after this carrier starts, depending on how long the
        // wave takes.
        StartCoroutine( VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier( remainingTime, new Box.Reward[] { Box.Reward.SILVER_COIN }, ComputeBoxCarrierSpeedMult() ) );
        // Zero in the first seven numeric slots, 3 in the eighth, and a gold coin pick object,
        // unlike the PICK_OBJ_NONE waves elsewhere.
        WaveSpawner.WaveData[] waveData1 = new WaveSpawner.WaveData[]{
            new WaveSpawner.WaveData(0, 0, 0, 0, 0, 0, 0,3, PickObjMgr.PickObjectPropType.PICK_OBJ_COIN_GOLD, -1f, 0f, 0.5f, 0)
        }; // Waves //

        // Uses SetProgressBarWaves, not the SetProgressBarWavesTime used at the end of the
        // assault.
        VikingSpawnPoint.instance.SetProgressBarWaves( waveData1, 0.4f );
        // Delay and interval arrays are built inline, one value each to match the single wave.
        yield return StartCoroutine(AutoWarriorWave( waveData1, new float[]{ 0f }, new float[]{ 0f } ));


        // DEFENSE #3 //
        remainingTime = 30f;

        // Vehicle rows take the same column layout as foot rows: three type 3 entries over 30
        // seconds.
        VikingSpawnPoint.instance.SetupVehiclePrefabsEx( new VikingSpawnPoint.PrefabSetupData[]{
            new VikingSpawnPoint.PrefabSetupData(3, 3, remainingTime,      1.5f, false ),
        }); // Vehicles //
        // Same three rows as the first defense except for the 30 second time.
        VikingSpawnPoint.instance.SetupPrefabsEx( new VikingSpawnPoint.PrefabSetupData[]{
            //		   type. num.,time,	  delay,morale
            new VikingSpawnPoint.PrefabSetupData(0, 5, remainingTime,      1.5f, false ),
            new VikingSpawnPoint.PrefabSetupData(8, 10, remainingTime,     1.5f, false ),
            new VikingSpawnPoint.PrefabSetupData(9, 4, remainingTime,      1.5f, false ),
        }); // Vikings //

        // Threat wait again mirrors the phase time, here 30 seconds.
        SetProgressBarTime(remainingTime, 0.75f);
        yield return StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(remainingTime, 0));

        // DEFENSE #4 //
        yield return StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(Random.Range(0.5f, 1.5f), new Box.Reward[] { Box.Reward.SILVER_COIN }, ComputeBoxCarrierSpeedMult()));
        // Pauses g_WaitForPickTime plus 2 seconds before the final wave.
        yield return new WaitForSeconds(SceneDefs.g_WaitForPickTime + 2f);

        // One wave entry; its arguments are kept in the same order as the other WaveData entries.
        WaveSpawner.WaveData[] waveData2 = new WaveSpawner.WaveData[]{
            new WaveSpawner.WaveData( 4, 8, 3, 5, 0, 0, 0,2, PickObjMgr.PickObjectPropType.PICK_OBJ_NONE, -1f, 0f, 0.5f, 0)
        }; // Waves //
        float[] waveDelay   = new float[]{ 0f }; float[] waveSpawnInterval = new float[]{ 0f }; // Arrays //

        // Bar fraction 1 for the last wave.
        VikingSpawnPoint.instance.SetProgressBarWavesTime( waveData2, 1f );
        yield return StartCoroutine(AutoWarriorWave( waveData2, waveDelay, waveSpawnInterval ));
        // After the wave coroutine returns, one more second passes before FINAL_WAVE.
        yield return new WaitForSeconds(1f);

        assaultState = AssaultState.FINAL_WAVE;
    }

    /// <summary>
    /// Two defenses. The second sets up spawns and the bar and then sets FINAL_WAVE at once,
    /// without waiting.
    /// </summary>
    public virtual IEnumerator Assault31() 
    { 
        // DEFENSE #1 //
        InitTransientStats();
        DefRockSetup();
        // Comes after DefRockSetup, swapping ROLLING_ROCK for STANDARD_ROCK as the second step of
        // the rock setup.
        ReplaceRockData(Rock.RockType.ROLLING_ROCK, Rock.RockType.STANDARD_ROCK );

        // Two winds with RANDOM_FROM_LIST: SOFT_BREEZE and FROM_FORTRESS_SOFT.
        SetWindDataList(new WindData[] { new WindData(WindType.SOFT_BREEZE ,3f, 4f  ),
                                         new WindData(WindType.FROM_FORTRESS_SOFT, 8f, 12f ) }, ListChangeMode.RANDOM_FROM_LIST);
        float remainingTime = 30f;

        // Integer overload of Random.Range, whose upper bound is exclusive, so the delay is 11 or
        // 12. The box carries a silver and a gold coin.
        StartCoroutine( VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier( Random.Range(11,13), new Box.Reward[] { Box.Reward.SILVER_COIN, Box.Reward.GOLD_COIN }, ComputeBoxCarrierSpeedMult() ) );

        // Camouflage starts at 10 and is set to 0 for the second defense.
        InitCamouflage(10, SpringScene.springCamouflage);
        // 2 + 15 + 3 + 6 = 26 spawns over 30 seconds.
        VikingSpawnPoint.instance.SetupPrefabsEx( new VikingSpawnPoint.PrefabSetupData[]{
            //		  type. num.,time		 delay	 morale
            new VikingSpawnPoint.PrefabSetupData(0, 2, remainingTime,      1.5f, false ),
            new VikingSpawnPoint.PrefabSetupData(8, 15, remainingTime,     1.5f, false ),
			new VikingSpawnPoint.PrefabSetupData(9, 3, remainingTime,      1.5f, false ),
            new VikingSpawnPoint.PrefabSetupData(6, 6, remainingTime,      1.5f, false )
        }); // Vikings //

        // Fraction 0.7 for the first defense, 1 for the second.
        SetProgressBarTime(remainingTime, 0.7f);
        yield return StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(remainingTime, 0));

        // DEFENSE #2 //
        InitCamouflage(0, SpringScene.springCamouflage);
        // A 4 second window for 8 + 8 + 4 = 20 spawns.
        remainingTime = 4f;

        VikingSpawnPoint.instance.SetupPrefabsEx( new VikingSpawnPoint.PrefabSetupData[]{
            //		  type. num.,time		delay	 morale
            new VikingSpawnPoint.PrefabSetupData(0, 8, remainingTime,      1.5f, false ),
            new VikingSpawnPoint.PrefabSetupData(8, 8, remainingTime,      1.5f, false ),
            new VikingSpawnPoint.PrefabSetupData(6, 4, remainingTime,      1.5f, false )
        }); // Vikings //

        // Integer 1 here, where the other calls use 1f.
        SetProgressBarTime(remainingTime, 1);

        // No wait precedes this, so FINAL_WAVE follows the second setup directly.
        assaultState = AssaultState.FINAL_WAVE;
    } 

    /// <summary>
    /// Four defenses. The second and fourth each run two carriers back to back, then wait
    /// g_WaitForPickTime + 2 seconds.
    /// </summary>
    public virtual    IEnumerator Assault32()
    {
        // DEFENSE #1 //
        DefRockSetup();
        float remainingTime = 20f;

        // Four rows, 4 + 10 + 3 + 4 = 21 spawns over 20 seconds.
        VikingSpawnPoint.instance.SetupPrefabsEx( new VikingSpawnPoint.PrefabSetupData[]{
            //		  type. num.,time,	delay,morale
            new VikingSpawnPoint.PrefabSetupData(0, 4, remainingTime,      1.5f, false ),
            new VikingSpawnPoint.PrefabSetupData(8, 10, remainingTime,     1.5f, false ),
            new VikingSpawnPoint.PrefabSetupData(9, 3, remainingTime,      1.5f, false ),
            new VikingSpawnPoint.PrefabSetupData(6, 4, remainingTime,      1.5f, false )
        }); // Vikings //

        SetProgressBarTime(remainingTime, 0.35f);
        // First threat wait, using the 20 seconds of the table above.
        yield return StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(remainingTime, 0));

        // DEFENSE #2 //
        yield return StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(Random.Range(0.5f, 1.5f), new Box.Reward[] { Box.Reward.SILVER_COIN }, ComputeBoxCarrierSpeedMult()));
        // Yielded after the first carrier, so the second starts only when the first coroutine
        // returns. The two delays add up to between 2 and 4 seconds.
        yield return StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(Random.Range(1.5f, 2.5f), new Box.Reward[] { Box.Reward.SILVER_COIN }, ComputeBoxCarrierSpeedMult()));
        // Pause before the third defense.
        yield return new WaitForSeconds(SceneDefs.g_WaitForPickTime + 2f);

        // DEFENSE #3 //
        remainingTime = 20f;
		// Spawned immediately, outside the timed tables.
		VikingSpawnPoint.instance.SpawnPrefab(3);
		// Runs in parallel: a SHIELD_HARD vehicle after 10 seconds. The time is counted from here,
		// not from the threat wait below.
		StartCoroutine_Auto( VikingSpawnPoint.instance.WaitAndSpawnVehicle(10,VikingSpawnPoint.VehicleType.SHIELD_HARD));
        // Same rows as the first defense.
        VikingSpawnPoint.instance.SetupPrefabsEx( new VikingSpawnPoint.PrefabSetupData[]{
            //		  type. num.,time,	delay,morale   
            new VikingSpawnPoint.PrefabSetupData(0, 4, remainingTime,      1.5f, false ),
            new VikingSpawnPoint.PrefabSetupData(8, 10, remainingTime,     1.5f, false ),
            new VikingSpawnPoint.PrefabSetupData(9, 3, remainingTime,      1.5f, false ),
            new VikingSpawnPoint.PrefabSetupData(6, 4, remainingTime,      1.5f, false )
        }); // Vikings //

        SetProgressBarTime(remainingTime, 0.7f);
        // The fourth defense waits for this threat wait to finish.
        yield return StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(remainingTime, 0));

        // DEFENSE #4 //
        yield return StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(Random.Range(0.5f, 1.5f), new Box.Reward[] { Box.Reward.SILVER_COIN }, ComputeBoxCarrierSpeedMult()));
        // Same back-to-back pair of carriers as the second defense.
        yield return StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(Random.Range(1.5f, 2.5f), new Box.Reward[] { Box.Reward.SILVER_COIN }, ComputeBoxCarrierSpeedMult()));

        yield return new WaitForSeconds(SceneDefs.g_WaitForPickTime + 2f);

        // Camouflage is set to 1 only for the last table.
        InitCamouflage(1, SpringScene.springCamouflage);
        // Integer literal assigned to the float; the value is 15.
        remainingTime = 15;
        // 5 + 5 + 5 = 15 spawns over 15 seconds.
        VikingSpawnPoint.instance.SetupPrefabsEx( new VikingSpawnPoint.PrefabSetupData[]{
            //		  type. num.,time,	delay,morale	   
            new VikingSpawnPoint.PrefabSetupData(0, 5, remainingTime,      1.5f, false ),
            new VikingSpawnPoint.PrefabSetupData(8, 5, remainingTime,      1.5f, false ),
            new VikingSpawnPoint.PrefabSetupData(9, 5, remainingTime,      1.5f, false )
        }); // Vikings //

        // No wait follows; FINAL_WAVE is set as soon as the last table is handed over.
        SetProgressBarTime(remainingTime, 1f);
        assaultState = AssaultState.FINAL_WAVE;
    }

    /** 33 */
    public virtual    IEnumerator Assault33()
    {
        // DEFENSE #1 //
        DefRockSetup(false);

        // Three parallel carriers, started at 15, 30 and 45 seconds, all counted from this point.
        StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(15,new Box.Reward[] { Box.Reward.GOLD_COIN }, ComputeBoxCarrierSpeedMult()));        
        StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(30,new Box.Reward[] { Box.Reward.GOLD_COIN }, ComputeBoxCarrierSpeedMult()));
        // The third carrier holds two gold coins and is given 1.25 times the computed speed
        // multiplier.
        StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(45,new Box.Reward[] { Box.Reward.GOLD_COIN, Box.Reward.GOLD_COIN }, ComputeBoxCarrierSpeedMult() * 1.25f));

        // One row of 50 type 13 spawns over 75 seconds.
        float remainingTime = 75f;

        VikingSpawnPoint.instance.SetupPrefabsEx( new VikingSpawnPoint.PrefabSetupData[]{
            //		  type. num.,time,	delay	 morale
            new VikingSpawnPoint.PrefabSetupData(13,50,remainingTime,      1f,false)
        }); // Vikings //

        // The bar covers 75 seconds, but the coroutine sets FINAL_WAVE after the 10 second wait
        // below.
        SetProgressBarTime(remainingTime, 1f);

        // FINAL_WAVE is set after 10 seconds regardless of threat; the spawn rows and the carriers
        // at 15 to 45 seconds keep their own timing.
        yield return new WaitForSeconds(10);
        assaultState = AssaultState.FINAL_WAVE;
    }

    /** 34 */
    public virtual    IEnumerator Assault34()
    {
        DefRockSetup(false);

        // Integer overload, so the delay is a whole number from 20 to 39.
        StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(Random.Range(20,40),new Box.Reward[] { Box.Reward.GOLD_COIN }, ComputeBoxCarrierSpeedMult()));

		// Entry 10 of the current profile's improvement array, cast to int, picks the second wind.
		int improvLevel = (int)SaveData.instance.CurrentProfile().improvement[10];

        WindType favourableWind = new WindType();
        // 0 gives FROM_FORTRESS_HURICANE and 1 gives FROM_FORTRESS_STRONG. Every other value,
        // including negatives, falls to SOFT_BREEZE.
        switch( improvLevel )
        {
        case 0: favourableWind = WindType.FROM_FORTRESS_HURICANE;	break;
        case 1: favourableWind = WindType.FROM_FORTRESS_STRONG;		break;
        default: favourableWind = WindType.SOFT_BREEZE;				break;
        }
        
        // SEQUENCE mode with TO_FORTRESS_SOFT first and the chosen wind second, with both floats
        // 8.
        SetWindDataList(     new WindData[] {
                    new WindData( WindType.TO_FORTRESS_SOFT,    8f, 12f ),
                    new WindData( favourableWind,							8f, 8f )    }, ListChangeMode.SEQUENCE);

        float remainingTime = 75f;

        // FAST_WARRIOR is mapped to a silver coin pick object for this assault.
        VikingSpawnPoint.instance.SetType2Reward(VikingSpawnPoint.VikingType.FAST_WARRIOR, PickObjMgr.PickObjectPropType.PICK_OBJ_COIN_SILVER);
        // The third row's time is 75 × 3 / 4 = 56.25 seconds, shorter than the other two rows.
        VikingSpawnPoint.instance.SetupPrefabsEx( new VikingSpawnPoint.PrefabSetupData[]{
            //		  type. num.,time,delay,  morale			  
            new VikingSpawnPoint.PrefabSetupData(13,24,remainingTime,			 1f,false),
            new VikingSpawnPoint.PrefabSetupData(5,12,remainingTime,			 1f,false),
            new VikingSpawnPoint.PrefabSetupData(8,6,remainingTime*3f/4f,		 1f,false)
        }); // Vikings //

        // Bar length 75 + 3 = 78 seconds.
        SetProgressBarTime(remainingTime + 3f, 1f);

        // As in Assault33, FINAL_WAVE follows a fixed 10 second pause.
        yield return new WaitForSeconds(10);
        assaultState = AssaultState.FINAL_WAVE;
    }

    /** 35 */
    public virtual    IEnumerator Assault35()
    {
        DefRockSetup(false);

        // Seven entries in SEQUENCE mode. The last is FROM_FORTRESS_SOFT with 9999 for both
        // floats, far larger than any other entry.
        SetWindDataList(new WindData[] {
                new WindData(WindType.TO_FORTRESS_HURICANE,    12f,12f ),
                new WindData(WindType.TO_FORTRESS_SOFT,    8f, 12f ),
                new WindData(WindType.FROM_FORTRESS_SOFT,    8f, 12f ),
                new WindData(WindType.FROM_FORTRESS_STRONG,    3f, 4f ),
                new WindData(WindType.FROM_FORTRESS_SOFT,    8f, 12f ),
                new WindData(WindType.FROM_FORTRESS_STRONG,  3f, 4f ),
                new WindData(WindType.FROM_FORTRESS_SOFT,           9999f, 9999f)

            }, ListChangeMode.SEQUENCE);

        // Silver coin mapping for FAST_WARRIOR, set before the delayed setup below.
        VikingSpawnPoint.instance.SetType2Reward(VikingSpawnPoint.VikingType.FAST_WARRIOR, PickObjMgr.PickObjectPropType.PICK_OBJ_COIN_SILVER);
        float remainingTime = 60f;
        // Started in parallel: after 6 seconds it hands over the table, passing 0.05 as the last
        // argument. The threat wait below starts at once, without that delay.
        StartCoroutine_Auto(VikingSpawnPoint.instance.WaitSetupPrefabsEx( 6f, new VikingSpawnPoint.PrefabSetupData[]{
            //		  type. num.,time,	delay	 morale
            new VikingSpawnPoint.PrefabSetupData(13,11,remainingTime,1f,false),
            new VikingSpawnPoint.PrefabSetupData(5,11,remainingTime,1f,false),
            new VikingSpawnPoint.PrefabSetupData(0,5,remainingTime,1.5f,false),
            new VikingSpawnPoint.PrefabSetupData(8,2,remainingTime,1.5f,false),
            new VikingSpawnPoint.PrefabSetupData(9,10,remainingTime,1.5f,false),
            new VikingSpawnPoint.PrefabSetupData(10,10,remainingTime,1.5f,false)}, 0.05f));
        // Bar length 60 + 5 = 65 seconds with fraction 0.9. The last second and a half are set
        // after the threat wait.
        SetProgressBarTime(remainingTime + 5f, 0.9f);
        yield return StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(remainingTime, 0));
        // One explicit extra wave after the threat wait, followed by a 1.5 second bar at fraction
        // 1.
        SpawnNextWave();
        SetProgressBarTime(1.5f, 1f);

        assaultState = AssaultState.FINAL_WAVE;
    }

    /** 36 */
    public virtual    IEnumerator Assault36()
    {
        // SetWindType is given one wind and 2, where the other assaults build a wind list.
        DefRockSetup();
        SetWindType(WindType.SOFT_BREEZE, 2);
        float remainingTime = 60f;

        // t is between 45 and 50. The gold coin carrier is started 0.66 seconds after the arrow
        // carrier, so they are queued close together.
        float t = Random.Range(45f,50f);
        StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(t,new Box.Reward[] { Box.Reward.BERSERKER_ARROW }, ComputeBoxCarrierSpeedMult()));
        StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(t + 0.66f,new Box.Reward[] { Box.Reward.GOLD_COIN }, ComputeBoxCarrierSpeedMult()));

        // A single type 3 vehicle over the 60 seconds.
        VikingSpawnPoint.instance.SetupVehiclePrefabsEx( new VikingSpawnPoint.PrefabSetupData[]{
            new VikingSpawnPoint.PrefabSetupData(3, 1, remainingTime,1.5f, false ),
            }); // Vehicles //
        // 8 + 12 + 10 + 6 = 36 spawns over 60 seconds.
        VikingSpawnPoint.instance.SetupPrefabsEx( new VikingSpawnPoint.PrefabSetupData[]{
            //		   type.num.,time,	delay	 morale
            new VikingSpawnPoint.PrefabSetupData(0,8,remainingTime,1.5f, false),
            new VikingSpawnPoint.PrefabSetupData(8,12,remainingTime,1.5f,false),
            new VikingSpawnPoint.PrefabSetupData(9,10,remainingTime,1.5f,false),
            new VikingSpawnPoint.PrefabSetupData(10,6,remainingTime,1.5f,false)});

        // Bar length 65 seconds.
        SetProgressBarTime(remainingTime + 5, 1f);
        // Yielded: FINAL_WAVE waits until DefSpawnAllWaves completes, not a fixed time.
        yield return StartCoroutine(DefSpawnAllWaves());
        assaultState = AssaultState.FINAL_WAVE;  
    }

    /** 37 */
    public virtual    IEnumerator Assault37()
    {
        DefRockSetup(false);
        // Allocates a single slot, and the next call passes index 0, the only valid index of this
        // array.
        starManagementData = new StartManagementData[1];
        SetupCatapultObstacleTimedDestructionStar("Catapult_Obstacle", 0);

        // Same lookup and switch as Assault34: level 0 gives a hurricane, level 1 a strong wind,
        // anything else a soft breeze.
        int improvLevel = (int)SaveData.instance.CurrentProfile().improvement[10];

        WindType favourableWind = new WindType();
        switch( improvLevel )
        {
        case 0: favourableWind = WindType.FROM_FORTRESS_HURICANE;	break;
        case 1: favourableWind = WindType.FROM_FORTRESS_STRONG;		break;
        default: favourableWind = WindType.SOFT_BREEZE;				break;
        }
        
        // Six entries in SEQUENCE. The chosen wind appears three times, and the last use carries
        // 99999 for both floats.
        SetWindDataList(new WindData[] {
                new WindData(WindType.TO_FORTRESS_STRONG,    10f, 10f ),
                new WindData(favourableWind,							 25f, 25f ),
                new WindData(WindType.TO_FORTRESS_SOFT,      4f, 8f ),
                new WindData(favourableWind,						     12f, 16f ),
                new WindData(WindType.TO_FORTRESS_SOFT,      12f, 16f ),
                new WindData(favourableWind,						     99999f, 99999f )}, ListChangeMode.SEQUENCE);
        
        // Random.Range with equal bounds, so time1 is always 3. time2 is between 47 and 48.
        float time1 = Random.Range(3f,3f);
        float time2 = Random.Range(47f,48f);

        float reward1;
        float reward2;
        // A coin flip decides whether the warrior box or the gold box comes at 3 seconds. For
        // example, a roll of 0.3 gives reward1 = time2 (about 47) and reward2 = 3.
        if (Random.Range(0f,1f) <= 0.5f)
        {
            reward1 = time2; reward2 = time1;
        }
        else 
        {
            reward1 = time1; reward2 = time2;
        }

        // This box holds one regular warrior, three fast warriors and a gold coin.
        StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(reward1,
            new Box.Reward[] { Box.Reward.REGULAR_WARRIOR,Box.Reward.FAST_WARRIOR,Box.Reward.FAST_WARRIOR,Box.Reward.FAST_WARRIOR,Box.Reward.GOLD_COIN}, ComputeBoxCarrierSpeedMult()));
        StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(reward2,new Box.Reward[] { Box.Reward.GOLD_COIN }, ComputeBoxCarrierSpeedMult()));

        float remainingTime = 60f;
        // Runs in parallel: after 45 seconds it sets up rows whose time is 60 − 45 = 15, so they
        // fit the rest of the 60 second window. The last argument is -1.
        StartCoroutine( VikingSpawnPoint.instance.WaitSetupPrefabsEx(45,new VikingSpawnPoint.PrefabSetupData[]{
            //		  type. num.,time,	                delay	morale         
            new VikingSpawnPoint.PrefabSetupData(13,10, remainingTime - 45, 1f,false),
            new VikingSpawnPoint.PrefabSetupData(5,6,   remainingTime - 45,  1f,false)
        },-1));

        // Immediate table of 24 + 10 + 4 = 38 spawns over 60 seconds.
        VikingSpawnPoint.instance.SetupPrefabsEx( new VikingSpawnPoint.PrefabSetupData[]{
            //		  type. num.,time,	delay         morale
            new VikingSpawnPoint.PrefabSetupData(8,24,remainingTime , 1f,false),
            new VikingSpawnPoint.PrefabSetupData(0,10,remainingTime , 1f,false),
            new VikingSpawnPoint.PrefabSetupData(9,4,remainingTime ,  1f,false)});

        SetProgressBarTime(remainingTime, 1f);

        // Fixed 10 second pause before FINAL_WAVE.
        yield return new WaitForSeconds(10);
        assaultState = AssaultState.FINAL_WAVE;
    }

    /** 38 */
    public virtual IEnumerator Assault38()
    {
        DefRockSetup(false);

        // Looks up the scene object by name. Its SiegeMgr component is used only at the end of the
        // assault.
        GameObject siegeMgrGO = GameObject.Find("Trench_SiegeMgr");
        SiegeMgr siegeMgr = siegeMgrGO.GetComponent(typeof(SiegeMgr)) as SiegeMgr;

        SetWindDataList(new WindData[] {
                new WindData(WindType.SOFT_BREEZE,    10f, 12f ),
                new WindData(WindType.FROM_FORTRESS_SOFT,    4f, 6f )}, ListChangeMode.RANDOM_FROM_LIST);
        
        // One gold coin carrier after 18 to 22 seconds, running in parallel.
        StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(Random.Range(18f,22f),new Box.Reward[] { Box.Reward.GOLD_COIN }, ComputeBoxCarrierSpeedMult()));

        float remainingTime = 60f;

        VikingSpawnPoint.instance.SetupPrefabsEx( new VikingSpawnPoint.PrefabSetupData[]{
            //		  type. num.,time,	delay   morale	  
            new VikingSpawnPoint.PrefabSetupData(8,24,remainingTime,		 1f,false),
            new VikingSpawnPoint.PrefabSetupData(0,10,remainingTime,        1f,false),
            new VikingSpawnPoint.PrefabSetupData(9,4,remainingTime ,		 1f,false)
        });
        // Bar set to 60 seconds, the same value as the first table.
        SetProgressBarTime(remainingTime, 1f);
        // After 15 seconds, a second table with a fixed time of 10 is added.
        yield return new WaitForSeconds(15);

        VikingSpawnPoint.instance.SetupPrefabsEx( new VikingSpawnPoint.PrefabSetupData[]{
            //		  type. num.,time,	 delay	morale 
            new VikingSpawnPoint.PrefabSetupData(13,3,10,  1f,false),
            new VikingSpawnPoint.PrefabSetupData(5,3,10,   1f,false) });
        // A further 60 − 5 = 55 seconds, so Retreat comes about 70 seconds after the first table.
        yield return new WaitForSeconds( remainingTime - 5f);
        // Unity's Object bool conversion skips Retreat when the component is null or destroyed.
        if (siegeMgr) siegeMgr.Retreat();

        assaultState = AssaultState.FINAL_WAVE;
    }

    public virtual    IEnumerator Assault39()
    {
		// Bar set once to 64 seconds for the whole assault. Later phases only change it at the
		// end.
		SetProgressBarTime(64, 1f);
        float remainingTime = 20f;
        // Vehicle 12 is spawned at once; the first table follows 5 seconds later.
        VikingSpawnPoint.instance.SpawnVehicle(12);
        yield return new WaitForSeconds(5f);

        // 6 + 10 + 4 + 4 = 24 spawns over 20 seconds.
        VikingSpawnPoint.instance.SetupPrefabsEx( new VikingSpawnPoint.PrefabSetupData[]{
            //		  type. num.,time,	delay  morale
            new VikingSpawnPoint.PrefabSetupData(0, 6, remainingTime, 1.5f, false ),
            new VikingSpawnPoint.PrefabSetupData(8, 10, remainingTime, 1.5f, false),
            new VikingSpawnPoint.PrefabSetupData(9, 4, remainingTime, 1.5f, false),
            new VikingSpawnPoint.PrefabSetupData(10, 4,remainingTime, 1.5f, false)});
        // This wait passes (0, 25), unlike the (remainingTime, 0) pattern of earlier assaults.
        yield return StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(0,25));

        remainingTime = 20;
        // The second phase is split: these two rows go in now, and the rest go in after
        // offsetTime.
        VikingSpawnPoint.instance.SetupPrefabsEx( new VikingSpawnPoint.PrefabSetupData[]{
            //		  type. num.,time, delay  morale
            new VikingSpawnPoint.PrefabSetupData(13, 7,remainingTime,1f, false),
            new VikingSpawnPoint.PrefabSetupData(5, 7, remainingTime,1f, false)});
        float offsetTime = 10f;            
        yield return new WaitForSeconds(offsetTime);
        // These rows get 20 − 10 = 10 seconds, so they finish within the same 20 second window as
        // the rows above.
        VikingSpawnPoint.instance.SetupPrefabsEx( new VikingSpawnPoint.PrefabSetupData[]{
            //		  type. num.,time,							   delay  morale
            new VikingSpawnPoint.PrefabSetupData(8, 6,remainingTime - offsetTime,1.5f,false),
            new VikingSpawnPoint.PrefabSetupData(6, 1, remainingTime - offsetTime,1.5f,false)});
        // Waits with (0, 0) before the final phase.
        yield return StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(0,0));

        // Vehicle 0 and camouflage 7 are set before the last table.
        VikingSpawnPoint.instance.SpawnVehicle(0);
        InitCamouflage(7, SpringScene.springCamouflage);
        VikingSpawnPoint.instance.SetupPrefabsEx( new VikingSpawnPoint.PrefabSetupData[]{
            //		  type. num.,time,	delay   morale 
            new VikingSpawnPoint.PrefabSetupData(8, 6, remainingTime, 1f, false),
            new VikingSpawnPoint.PrefabSetupData(0, 12, remainingTime, 1f, false),
            new VikingSpawnPoint.PrefabSetupData(9, 3, remainingTime, 1.5f, false)});

        SetProgressBarTime( remainingTime, 1f );
        // 20 × 0.85 = 17 seconds, then one extra wave is spawned before FINAL_WAVE.
        yield return new WaitForSeconds(remainingTime * 0.85f);
        Wave wave = SpawnNextWave();
        assaultState = AssaultState.FINAL_WAVE;
    }

    public virtual    IEnumerator Assault40()
    {
        DefRockSetup();

        // 85 second bar for the first stretch. It is reset to deltaTime + 3 later on.
        SetProgressBarTime( 85, 1f );
        float remainingTime = 30f;
        VikingSpawnPoint.instance.SetupPrefabsEx( new VikingSpawnPoint.PrefabSetupData[]{
            //		  type. num.,time, delay morale
            new VikingSpawnPoint.PrefabSetupData(8,5,remainingTime,    1f, false),
            new VikingSpawnPoint.PrefabSetupData(0,5,remainingTime,    1f,false),
            new VikingSpawnPoint.PrefabSetupData(9,5,remainingTime,1.5f,false),
            new VikingSpawnPoint.PrefabSetupData(6,3,remainingTime,1.5f, false )});
    
		// After 20 seconds the vehicle rows get 30 − 20 = 10 seconds, the rest of the first
		// window.
		float deltaTime = 20f;
        yield return new WaitForSeconds(deltaTime);
        
		// Set before the vehicle setup that follows, with a silver coin pick object.
		VikingSpawnPoint.instance.pusherPickObj = PickObjMgr.PickObjectPropType.PICK_OBJ_COIN_SILVER;
        VikingSpawnPoint.instance.SetupVehiclePrefabsEx( new VikingSpawnPoint.PrefabSetupData[]{
            //		  type. num.,time,					delay morale 
            new VikingSpawnPoint.PrefabSetupData(3, 2, remainingTime - deltaTime,0f, false)}); 
        // Threat wait (0, 0) ends the first phase.
        yield return StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(0,0));

        // Camouflage is set to 1 just before this table and to 0 just after it.
        InitCamouflage(1, SpringScene.springCamouflage);
        remainingTime = 20;
        VikingSpawnPoint.instance.SetupPrefabsEx( new VikingSpawnPoint.PrefabSetupData[]{
            //		  type. num.,time,			   delay	  morale      
            new VikingSpawnPoint.PrefabSetupData(8, 5, remainingTime,1f, false),
            new VikingSpawnPoint.PrefabSetupData(0, 5, remainingTime,1f, false),
            new VikingSpawnPoint.PrefabSetupData(9, 5, remainingTime,1.5f, false) });
        InitCamouflage(0, SpringScene.springCamouflage);

		// The power arrow carrier starts only after this second (0, 0) wait.
		yield return StartCoroutine( SceneDefs.instance.WaitForThreatLEqual(0,0));

        // Delay 0 and 1.25 times the computed speed multiplier. The pick wait below follows.
        StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(0,new Box.Reward[] { Box.Reward.POWER_ARROW }, ComputeBoxCarrierSpeedMult() * 1.25f));  
        yield return new WaitForSeconds(SceneDefs.g_WaitForPickTime + 3f);
        // 7 + 8 spawns over remainingTime, still 20 from the previous phase.
        VikingSpawnPoint.instance.SetupPrefabsEx( new VikingSpawnPoint.PrefabSetupData[]{
            //		  type. num.,time,					delay  morale 
            new VikingSpawnPoint.PrefabSetupData(13,7,remainingTime,			1f,false),
            new VikingSpawnPoint.PrefabSetupData(5,8,remainingTime,			1f,false),});
        
		deltaTime = 20f;
        // Bar of 20 + 3 = 23 seconds for the last stretch.
        SetProgressBarTime( deltaTime + 3f , 1f );
        yield return new WaitForSeconds(deltaTime);
        // LARGE_VIKING is mapped to silver coins for the last table only.
        VikingSpawnPoint.instance.SetType2Reward(VikingSpawnPoint.VikingType.LARGE_VIKING, PickObjMgr.PickObjectPropType.PICK_OBJ_COIN_SILVER);
        // remainingTime − deltaTime is 20 − 20 = 0, so these rows are given a time of 0.
        VikingSpawnPoint.instance.SetupPrefabsEx( new VikingSpawnPoint.PrefabSetupData[]{
            //		  type. num.,time,     delay  morale
            new VikingSpawnPoint.PrefabSetupData(9,10,remainingTime - deltaTime,	  1.5f, false ),
            new VikingSpawnPoint.PrefabSetupData(0,10,remainingTime - deltaTime,		1.5f, false ),
            new VikingSpawnPoint.PrefabSetupData(6,3,remainingTime - deltaTime,	   1.5f, false )
        }); // Vikings //
        
		// Set right after the last table, with no wait.
		assaultState = AssaultState.FINAL_WAVE;
    } 
}
