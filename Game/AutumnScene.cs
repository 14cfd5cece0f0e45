/*
 * Scripts the enemy assaults for one level scene, built on TutorialScene. OnSceneReady turns the
 * zero-based level index into a one-based number and starts the matching Assault routine. Each
 * routine sets up shared singletons (VikingSpawnPoint, SceneDefs) along with the wind, rock and
 * reward lists, then queues batches of enemy types. Between batches, the coroutine versions yield
 * on timers or SceneDefs threat waits, so each stage is configured only after the previous one has
 * played out. Every assault routine defined here ends by setting assaultState to FINAL_WAVE.
 * SetProgressBarTime is called with a duration and a target fraction that rises toward 1 as the
 * routine moves on.
 */
using System.Collections;
using UnityEngine;

[System.Serializable]
public partial class AutumnScene : TutorialScene
{
    /// <summary>
    /// A static array holding a single camouflage type, shared by every instance of the scene.
    /// InitCamouflage hands this same array to the spawn point.
    /// </summary>
    [System.NonSerialized]
    public static Camouflage.CamouflageType[] springCamouflage = new Camouflage.CamouflageType[] { Camouflage.CamouflageType.GREEN_TREE_14 };

    /// <summary>
    /// Initializes the camouflage manager before touching the spawn point, so the spawner's
    /// camouflage fields are set on an initialized manager. The single counter argument sets both
    /// the maximum and the enabled count, so the two always start equal: for example, 3 gives
    /// maxCamouflageCounter 3 and camouflageEnabled 3.
    /// </summary>
    public virtual void InitCamouflage(int counter)
    {
        // Must run before the three spawn point assignments below, which configure camouflage for
        // the manager set up here.
        SceneDefs.instance.InitializeCamouflageMgr();
        VikingSpawnPoint.instance.camouflageList = springCamouflage;
        VikingSpawnPoint.instance.maxCamouflageCounter = counter;
        VikingSpawnPoint.instance.camouflageEnabled = counter;
    }

    /// <summary>
    /// Runs the base scene setup first, then either spawns soldiers without a script or launches
    /// exactly one assault script for the current level.
    /// </summary>
    public override void OnSceneReady()
    {
        base.OnSceneReady();

        // With gameplay disabled, only soldiers are spawned and no assault routine starts, so
        // assaultState is never driven to FINAL_WAVE by this path.
        if (!GlobalObj.instance.gameplayEnabled)
        {
            SpawnSoldiers();
        }
        else
        {
            // currentLevelIndex is zero-based while the cases are one-based: index 0 gives 1 and
            // runs Assault01, index 39 gives 40 and runs Assault40. Any value outside 1..40
            // matches no case, so no assault starts.
            int levelIndex = GlobalObj.instance.currentLevelIndex + 1;
            switch(levelIndex)
            {
                case 1:
                    StartCoroutine(Assault01());
                    break;
                case 2:
                    StartCoroutine(Assault02());
                    break;
                case 3:
                    StartCoroutine(Assault03());
                    break;
                case 4:
                    StartCoroutine(Assault04());
                    break;
                case 5:
                    StartCoroutine(Assault05());
                    break;
                case 6:
                    StartCoroutine(Assault06());
                    break;
                // Assault07 is a plain method rather than a coroutine, so it is called directly.
                // Passing it to StartCoroutine would not compile.
                case 7:
                    Assault07();
                    break;
                case 8:
                    StartCoroutine(Assault08());
                    break;
                case 9:
                    StartCoroutine(Assault09());
                    break;
                case 10:
                    StartCoroutine(Assault10());
                    break;
                case 11:
                    StartCoroutine(Assault11());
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
                    StartCoroutine(Assault19());
                    break;
                case 20:
                    StartCoroutine(Assault20());
                    break;
                case 21:
                    StartCoroutine(Assault21());
                    break;
                case 22:
                    StartCoroutine(Assault22());
                    break;
                case 23:
                    StartCoroutine(Assault23());
                    break;
                case 24:
                    StartCoroutine(Assault24());
                    break;
                case 25:
                    StartCoroutine(Assault25());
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
                case 34:
                    StartCoroutine(Assault34());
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
            }
        }
    }

    /// <summary>
    /// Opens with two overlapping timed batches, waits for the threat check, then queues a larger
    /// batch and hands the rest to DefSpawnAllWaves. The bar first targets 0.33 over 30 seconds,
    /// then 1 over 50 seconds.
    /// </summary>
    public virtual IEnumerator Assault01()
    {
        DefRockSetup();

        // The 30 seconds is both the spawn window passed to the first batch and the progress bar
        // duration, so the two stay in step.
        float remainingTime = 30.0f;
        VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[] 
                { new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.SMALL_VIKING, 10, remainingTime, 1.0f, false),
                  new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.BAZOOKA, 7, remainingTime, 1.0f, false),
                  new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.ARMORED_WARRIOR, 3, remainingTime, 1.5f, false) });

        // The wait is 20 seconds, shorter than the 30 second window above, so the next batch is
        // queued while the first is still running.
        float deltaTime = 20;
        SetProgressBarTime(remainingTime, 0.33f);
        yield return new WaitForSeconds(deltaTime);

        VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[] 
                { new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.WARRIOR_3, 5, remainingTime, 1.0f, false),
                  new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.REGULAR_WARRIOR, 5, remainingTime, 1.0f, false) });

        // Yielding on a nested coroutine suspends this routine until the SceneDefs wait completes,
        // so the third batch is not queued before that check passes.
        yield return StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(0, 0));

        remainingTime = 50.0f;
        VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[]         
                { new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.SMALL_VIKING, 12, remainingTime, 1.0f, false),
                  new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.BAZOOKA, 12, remainingTime, 1.0f, false),
                  new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.ARMORED_WARRIOR, 5, remainingTime, 1.5f, false) });

        // The target fraction of 1 marks this as the routine's last timed batch, shown over its 50
        // second window.
        SetProgressBarTime(remainingTime, 1);

        // FINAL_WAVE is set only after DefSpawnAllWaves finishes, because the yield waits for that
        // coroutine to end.
        yield return StartCoroutine(DefSpawnAllWaves());
        assaultState = AssaultState.FINAL_WAVE;
    }

    /// <summary>
    /// Sets the whole progress bar up front and drives the level with wind changes and two delayed
    /// batches started in parallel, then flags the final wave after a fixed wait.
    /// </summary>
    public virtual IEnumerator Assault02()
    {
        // The bar is given 70 seconds at once rather than stage by stage. The wind sequence below
        // adds up to the same 70 seconds.
        SetProgressBarTime(70.0f, 1);
        DefRockSetup(false);

        // The one-element array must exist before the star setup call, which is given index 0 into
        // it.
        starManagementData = new StartManagementData[1];
        SetupCatapultObstacleTimedDestructionStar("Catapult_Obstacle", 0);

        // In SEQUENCE mode the entries play in order. Seven entries of 10 add up to 70, matching
        // the bar duration above, and the final soft breeze uses 9999 so it holds for the rest of
        // the level.
        SetWindDataList(new WindData[] { new WindData(WindType.TO_FORTRESS_SOFT, 10, 10),
                                         new WindData(WindType.SOFT_BREEZE, 10, 10),
                                         new WindData(WindType.TO_FORTRESS_SOFT, 10, 10),
                                         new WindData(WindType.SOFT_BREEZE, 10, 10),
                                         new WindData(WindType.FROM_FORTRESS_SOFT, 10, 10),
                                         new WindData(WindType.SOFT_BREEZE, 10, 10),
                                         new WindData(WindType.TO_FORTRESS_SOFT, 10, 10),
                                         new WindData(WindType.SOFT_BREEZE, 9999, 9999) },
                                         ListChangeMode.SEQUENCE);
        
        // A single position with NO_CHANGE, so each spawn from here on uses the same entry until
        // another list is set.
        VikingSpawnPoint.instance.SetInitPosDataList(new VikingSpawnPoint.InitPosData[] { new VikingSpawnPoint.InitPosData(0, -1, -1, 0) },
                                                        ListChangeMode.NO_CHANGE);
        // From here, STRONG_WARRIOR enemies are mapped to a gold coin pickup.
        VikingSpawnPoint.instance.SetType2Reward(VikingSpawnPoint.VikingType.STRONG_WARRIOR, PickObjMgr.PickObjectPropType.PICK_OBJ_COIN_GOLD);
        SpawnNextWave();

        // A one second pause after the first wave before the delayed batches are scheduled.
        yield return new WaitForSeconds(1);
        float remainingTime = 50.0f;

        // Started with StartCoroutine but not yielded, so it runs alongside this routine. Its
        // spawn window is the literal 40, not remainingTime.
        StartCoroutine(VikingSpawnPoint.instance.WaitSetupPrefabsEx(20, new VikingSpawnPoint.PrefabSetupData[] 
                { new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.WARRIOR_3, 12, 40, 1.0f, false),
                  new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.REGULAR_WARRIOR, 12, 40, 1.0f, false) }));

        remainingTime = 45.0f;
        // Also runs in parallel with the batch above, with a delay argument of 30 instead of 20
        // and a window of 45 taken from remainingTime.
        StartCoroutine(VikingSpawnPoint.instance.WaitSetupPrefabsEx(30, new VikingSpawnPoint.PrefabSetupData[] 
                { new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.BAZOOKA, 8, remainingTime, 1.0f, false),
                  new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.SMALL_VIKING, 12, remainingTime, 1.0f, false),
                  new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.ARMORED_WARRIOR, 4, remainingTime, 1.0f, false) }));

        // The bar duration is 45 + 30 = 75 seconds, covering the 30 delay plus the 45 second
        // window of the later batch.
        SetProgressBarTime(remainingTime + 30, 1);
        // Only the 45 seconds are waited here, so FINAL_WAVE is set while the two parallel batches
        // may still be running.
        yield return new WaitForSeconds(remainingTime);

        assaultState = AssaultState.FINAL_WAVE;
    }

    /// <summary>
    /// Alternates timed mixed batches with single-lane AutoWarriorWave waves, changing spawn
    /// positions before each. It ends by spawning one LARGE_VIKING directly. The bar targets 0.5,
    /// 0.75, 0.98 and then 1.
    /// </summary>
    public virtual IEnumerator Assault03()
    {
        DefRockSetup();
        // RANDOM_FROM_LIST picks among the two wind entries instead of stepping through them in
        // order.
        SetWindDataList(new WindData[] { new WindData(WindType.SOFT_BREEZE, 20, 25),
                                         new WindData(WindType.TO_FORTRESS_SOFT, 12, 15) },
                                        ListChangeMode.RANDOM_FROM_LIST);

        float remainingTime = 30.0f;
        // Nine types share one 30 second window. The LEADER_WARRIOR entry carries an extra type
        // argument, SMALL_VIKING, which the other entries here do not.
        VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[] 
                { new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.WARRIOR_3, 6, remainingTime, 1.0f, false),
                  new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.REGULAR_WARRIOR, 6, remainingTime, 1.0f, false),
                  new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.BAZOOKA, 3, remainingTime, 1.5f, false),
                  new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.SMALL_VIKING, 6, remainingTime, 1.5f, false),
                  new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.ARMORED_WARRIOR, 2, remainingTime, 1.5f, false),
                  new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.STRONG_WARRIOR, 3, remainingTime, 1.5f, false),
                  new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.LEADER_WARRIOR, 3, remainingTime, 1.5f, false, (int)VikingSpawnPoint.VikingType.SMALL_VIKING),
                  new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.FAST_WARRIOR, 2, remainingTime, 1.5f, false),
                  new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.RANGE_WARRIOR, 1, remainingTime, 1.5f, false)
                });

        SetProgressBarTime(remainingTime, 0.5f);
        // Suspends until spawning has ended and the threat check with 0 passes, so each following
        // stage starts only after this batch has played out.
        yield return StartCoroutine(SceneDefs.instance.WaitForCharSpawnEndAndThreatLEqual(0));

        // The box carrier is started without a yield, so its random 8 to 10 second delay runs in
        // parallel with the wave below.
        StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(UnityEngine.Random.Range(8.0f, 10.0f), new Box.Reward[] { Box.Reward.RUBY_COIN }, ComputeBoxCarrierSpeedMult()));

        // Set before AutoWarriorWave so that every warrior in this wave uses the single entry,
        // which does not change.
        VikingSpawnPoint.instance.SetInitPosDataList(new VikingSpawnPoint.InitPosData[] { new VikingSpawnPoint.InitPosData(0, -1, -1, 0) },
                                                        ListChangeMode.NO_CHANGE);
        // Yielded, so the next position list and batch wait for this one-entry wave to finish. The
        // two float arrays each carry one value, 0 and 10.
        yield return StartCoroutine(AutoWarriorWave(new WaveSpawner.WaveData[] { new WaveSpawner.WaveData(2, 3, 0, 0, 0, 0, 0, 0, PickObjMgr.PickObjectPropType.PICK_OBJ_COIN_GOLD, -1, 0, 0.5f) },
            new float[] { 0 },
            new float[] { 10.0f }));

        // For two entries the trailing float reads 0.5 then 0. Across the RANDOM_FROM_LIST lists
        // in this file, that value falls in steps of 1/n from (n-1)/n down to 0.
        VikingSpawnPoint.instance.SetInitPosDataList(new VikingSpawnPoint.InitPosData[] { new VikingSpawnPoint.InitPosData(-1, 3, 5, 0.5f), new VikingSpawnPoint.InitPosData(0, 1, 3, 0) },
                                                        ListChangeMode.RANDOM_FROM_LIST);

        remainingTime = 15.0f;
        VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[] 
                { new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.SMALL_VIKING, 5, remainingTime, 1.5f, false),
                  new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.ARMORED_WARRIOR, 5, remainingTime, 1.5f, false),
                  new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.BAZOOKA, 5, remainingTime, 1.5f, false)
                });

        // Same 15 second window as the batch, with the bar target raised from 0.5 to 0.75.
        SetProgressBarTime(remainingTime, 0.75f);
        yield return StartCoroutine(SceneDefs.instance.WaitForCharSpawnEndAndThreatLEqual(0));

        // Switches the following wave to a different single fixed entry.
        VikingSpawnPoint.instance.SetInitPosDataList(new VikingSpawnPoint.InitPosData[] { new VikingSpawnPoint.InitPosData(1, -1, -1, 0) },
                                                        ListChangeMode.NO_CHANGE);
        yield return StartCoroutine(AutoWarriorWave(new WaveSpawner.WaveData[] { new WaveSpawner.WaveData(1, 5, 0, 0, 0, 0, 0, 0, PickObjMgr.PickObjectPropType.PICK_OBJ_COIN_GOLD, -1, 0, 0.5f) },
            new float[] { 0 },
            new float[] { 10.0f } ));

        // Three entries, so the trailing floats step down in thirds: 0.66, 0.33, 0.
        VikingSpawnPoint.instance.SetInitPosDataList(new VikingSpawnPoint.InitPosData[] { new VikingSpawnPoint.InitPosData(-1, 1, 3, 0.66f), new VikingSpawnPoint.InitPosData(0, 1, 3, 0.33f), new VikingSpawnPoint.InitPosData(1, 1, 3, 0) },
                                                        ListChangeMode.RANDOM_FROM_LIST);

        remainingTime = 15.0f;
        VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[] 
                { new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.SMALL_VIKING, 5, remainingTime, 1.5f, false),
                  new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.ARMORED_WARRIOR, 5, remainingTime, 1.5f, false),
                  new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.BAZOOKA, 5, remainingTime, 1.5f, false)
                });

        // The target is 0.98 rather than 1, leaving the last step of the bar for the final spawn
        // below.
        SetProgressBarTime(remainingTime, 0.98f);
        yield return StartCoroutine(SceneDefs.instance.WaitForCharSpawnEndAndThreatLEqual(0));

        // Pins the position before SpawnPrefab so the single LARGE_VIKING uses this entry.
        VikingSpawnPoint.instance.SetInitPosDataList(new VikingSpawnPoint.InitPosData[] { new VikingSpawnPoint.InitPosData(0, 1, 3, 0) },
                                                        ListChangeMode.NO_CHANGE);
        VikingSpawnPoint.instance.SpawnPrefab((int)VikingSpawnPoint.VikingType.LARGE_VIKING);
        // A one second bar run to 1 closes the bar as the final wave is flagged.
        SetProgressBarTime(1.0f, 1);
        assaultState = AssaultState.FINAL_WAVE;
    }

    /// <summary>
    /// Runs two mixed batches separated by a short SEQUENCE burst, and adds LARGE_VIKING with its
    /// own position list in the last batch. FINAL_WAVE is set straight after that last batch is
    /// queued, without waiting.
    /// </summary>
    public virtual IEnumerator Assault04()
    {
        DefRockSetup();
        SetWindDataList(new WindData[] { new WindData(WindType.SOFT_BREEZE, 20, 25),
                                         new WindData(WindType.TO_FORTRESS_SOFT, 12, 15) },
                                        ListChangeMode.RANDOM_FROM_LIST);

        float remainingTime = 25;
        WaitSpawnNextWave(UnityEngine.Random.Range(10, 20), -1);

        // Five entries give trailing floats of 0.8, 0.6, 0.4, 0.2 and 0, a step of 1/5.
        VikingSpawnPoint.instance.SetInitPosDataList(new VikingSpawnPoint.InitPosData[] { new VikingSpawnPoint.InitPosData(0, 1, 1, 0.8f),
                                                                                          new VikingSpawnPoint.InitPosData(2, 1, 1, 0.6f),
                                                                                          new VikingSpawnPoint.InitPosData(3, 1, 1, 0.4f),
                                                                                          new VikingSpawnPoint.InitPosData(5, 1, 1, 0.2f),
                                                                                          new VikingSpawnPoint.InitPosData(6, 1, 1, 0)},
                                                        ListChangeMode.RANDOM_FROM_LIST);
        remainingTime = 25.0f;
        VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[] { new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.SMALL_VIKING, 15, remainingTime, 1.5f, false),
                                                                                            new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.ARMORED_WARRIOR, 10, remainingTime, 1.5f, false),
                                                                                            new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.BAZOOKA, 5, remainingTime, 1.5f, false)});

        SetProgressBarTime(remainingTime, 0.4f);
        // Unlike the other waits in this file, this one passes 10 instead of 0.
        yield return StartCoroutine(SceneDefs.instance.WaitForCharSpawnEndAndThreatLEqual(10));

        // SEQUENCE mode walks these seven entries in the written order, with its first values
        // given as 2, 0, 4, 3, 6, 1, 5 and a trailing 0 on each. It does not pick among them at
        // random.
        VikingSpawnPoint.instance.SetInitPosDataList(new VikingSpawnPoint.InitPosData[] { 
                                                                new VikingSpawnPoint.InitPosData(2, 1, 1, 0), 
                                                                new VikingSpawnPoint.InitPosData(0, 1, 1, 0),
                                                                new VikingSpawnPoint.InitPosData(4, 1, 1, 0),
                                                                new VikingSpawnPoint.InitPosData(3, 1, 1, 0),
                                                                new VikingSpawnPoint.InitPosData(6, 1, 1, 0),
                                                                new VikingSpawnPoint.InitPosData(1, 1, 1, 0),
                                                                new VikingSpawnPoint.InitPosData(5, 1, 1, 0)
                                                        },
                                                        ListChangeMode.SEQUENCE);

        // The same array is passed to the progress bar call and to the spawner, so the bar is
        // derived from exactly the data being spawned. Editing one copy cannot desync them.
        VikingSpawnPoint.PrefabSetupData[] prefabData = new VikingSpawnPoint.PrefabSetupData[] { new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.SMALL_VIKING, 7, 2, 0, false) };
        VikingSpawnPoint.instance.SetProgressBarTimeEx(prefabData, 0.6f);
        VikingSpawnPoint.instance.SetupPrefabsEx(prefabData);

        // The burst of seven SMALL_VIKING enemies is followed by a threat wait with 5 instead of
        // 0.
        yield return StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(5, 0));

        remainingTime = 25.0f;
        WaitSpawnNextWave(UnityEngine.Random.Range(10, 20), -1);
        // Seven entries give trailing floats k/7 for k from 6 down to 0: 6/7 ≈ 0.857, 5/7 ≈ 0.714,
        // and so on down to 0.
        VikingSpawnPoint.instance.SetInitPosDataList(new VikingSpawnPoint.InitPosData[] { new VikingSpawnPoint.InitPosData(0, 1, 1, 0.85714287f),
                                                                                          new VikingSpawnPoint.InitPosData(1, 1, 1, 0.71428573f),
                                                                                          new VikingSpawnPoint.InitPosData(2, 1, 1, 0.5714286f),
                                                                                          new VikingSpawnPoint.InitPosData(3, 1, 1, 0.42857143f),
                                                                                          new VikingSpawnPoint.InitPosData(4, 1, 1, 0.2857143f),
                                                                                          new VikingSpawnPoint.InitPosData(5, 1, 1, 0.14285715f),
                                                                                          new VikingSpawnPoint.InitPosData(6, 1, 1, 0)},
                                                        ListChangeMode.RANDOM_FROM_LIST);
        // LARGE_VIKING gets its own three-entry list, with first values 0, 2 and 3 and trailing
        // floats in thirds, instead of the seven-entry general list above.
        VikingSpawnPoint.instance.SetType2InitPosData(VikingSpawnPoint.VikingType.LARGE_VIKING, new VikingSpawnPoint.TypeInitPosData(new VikingSpawnPoint.InitPosData[] 
                                                                                                        { new VikingSpawnPoint.InitPosData(0, 1, 1, 0.6666667f),
                                                                                                          new VikingSpawnPoint.InitPosData(2, 1, 1, 0.33333334f),
                                                                                                          new VikingSpawnPoint.InitPosData(3, 1, 1, 0) 
                                                                                                        }, false, -1, ListChangeMode.RANDOM_FROM_LIST));
        VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[] { new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.SMALL_VIKING, 15, remainingTime, 1.5f, false),
                                                                                            new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.ARMORED_WARRIOR, 10, remainingTime, 1.5f, false),
                                                                                            new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.BAZOOKA, 5, remainingTime, 1.5f, false),
                                                                                            new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.LARGE_VIKING, 3, remainingTime, 1.5f, false),
                                                                                            });

        // The bar runs 25 + 2 = 27 seconds, two seconds past the batch window.
        SetProgressBarTime(remainingTime + 2, 1);
        assaultState = AssaultState.FINAL_WAVE;
    }

    /// <summary>
    /// Resets transient stats, sets a looping rock pattern and a vehicle batch, then runs four
    /// timed stages with threat waits and a box carrier. It ends with a batch that includes a
    /// vehicle.
    /// </summary>
    public virtual IEnumerator Assault05()
    {
        InitTransientStats();
        // SEQUENCE_LOOP repeats four standard rocks followed by a bell, so every fifth rock is a
        // bell.
        SetRockDataList(new RockData[] { new RockData(Rock.RockType.STANDARD_ROCK, 0),
                                         new RockData(Rock.RockType.STANDARD_ROCK, 0),
                                         new RockData(Rock.RockType.STANDARD_ROCK, 0),
                                         new RockData(Rock.RockType.STANDARD_ROCK, 0),
                                         new RockData(Rock.RockType.BELL, 0) },
                                        ListChangeMode.SEQUENCE_LOOP);

        // Assigned before the vehicle batch below.
        VikingSpawnPoint.instance.pusherPickObj = PickObjMgr.PickObjectPropType.PICK_OBJ_COIN_GOLD;
        VikingSpawnPoint.instance.SetupVehiclePrefabsEx(new VikingSpawnPoint.PrefabSetupData[] 
                    { new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.VEHICLE_1, 2, 10.0f, 0, false) });

        // The integer overload of Random.Range excludes its upper bound, so the delay is a whole
        // number from 35 to 39. This coroutine runs in parallel with the stages below.
        StartCoroutine(WaitSpawnNextWave(UnityEngine.Random.Range(35, 40),
                                            -1,
                                            VikingSpawnPoint.VikingType.VIKING_COUNT,
                                            new Vector3(-10.0f, 0, 0)));

        float remainingTime;
        VikingSpawnPoint.instance.SetInitPosDataList(new VikingSpawnPoint.InitPosData[] { new VikingSpawnPoint.InitPosData(-1, 1, 1, 0.6666667f),
                                                                                          new VikingSpawnPoint.InitPosData(1, 1, 1, 0.33333334f),
                                                                                          new VikingSpawnPoint.InitPosData(2, 1, 1, 0)},
                                                        ListChangeMode.RANDOM_FROM_LIST);
        remainingTime = 20.0f;
        VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[] { new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.SMALL_VIKING, 15, remainingTime, 1.5f, false),
                                                                                            new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.ARMORED_WARRIOR, 10, remainingTime, 1.5f, false),
                                                                                            new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.BAZOOKA, 5, remainingTime, 1.5f, false),
                                                                                            new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.FAST_WARRIOR, 2, remainingTime, 1.5f, false, (int)VikingSpawnPoint.VikingType.ARMORED_WARRIOR),
                                                                                            new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.RANGE_WARRIOR, 1, remainingTime, 1.5f, false)
                                                                                            });

        SetProgressBarTime(remainingTime, 0.33f);
        // Passes remainingTime, which is 20 here, as the first argument, where the other assaults
        // pass 0 or 5.
        yield return StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(remainingTime, 0));

        // A single entry with NO_CHANGE, so the four enemies below all use it.
        VikingSpawnPoint.instance.SetInitPosDataList(new VikingSpawnPoint.InitPosData[] { new VikingSpawnPoint.InitPosData(0, 1, 1, 0.6666667f) },
                                                        ListChangeMode.NO_CHANGE);

        remainingTime = 2.0f;
        VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[] { new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.SMALL_VIKING, 4, remainingTime, 1.5f, false)
                                                                                            });

        SetProgressBarTime(remainingTime, 0.4f);
        // Waits exactly the 2 second window of the small batch before resetting positions.
        yield return new WaitForSeconds(remainingTime);

        VikingSpawnPoint.instance.SetInitPosDataList(new VikingSpawnPoint.InitPosData[] { new VikingSpawnPoint.InitPosData(-1, 1, 1, 0.6666667f),
                                                                                          new VikingSpawnPoint.InitPosData(1, 1, 1, 0.33333334f),
                                                                                          new VikingSpawnPoint.InitPosData(2, 1, 1, 0)},
                                                        ListChangeMode.RANDOM_FROM_LIST);
        remainingTime = 20.0f;
        VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[] { new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.STRONG_WARRIOR, 15, remainingTime, 1.5f, false),
                                                                                            new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.LEADER_WARRIOR, 4, remainingTime, 1.5f, false, (int)VikingSpawnPoint.VikingType.ARMORED_WARRIOR),
                                                                                            new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.FAST_WARRIOR, 3, remainingTime, 1.5f, false),
                                                                                            new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.RANGE_WARRIOR, 2, remainingTime, 1.5f, false, (int)VikingSpawnPoint.VikingType.SMALL_VIKING)
                                                                                            });

        SetProgressBarTime(remainingTime, 0.66f);
        // Uses arguments 0 and 4, the only call here with a nonzero second argument.
        yield return StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(0, 4));
        // The float overload of Random.Range is used, so the carrier's delay is anywhere from 0 to
        // 1 second.
        StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(UnityEngine.Random.Range(0.0f, 1.0f), new Box.Reward[] { Box.Reward.GOLD_COIN }, ComputeBoxCarrierSpeedMult()));

        // Waits the shared pick time plus 3 seconds before the last batch is queued.
        yield return new WaitForSeconds(SceneDefs.g_WaitForPickTime + 3);

        VikingSpawnPoint.instance.SetInitPosDataList(new VikingSpawnPoint.InitPosData[] { new VikingSpawnPoint.InitPosData(-1, 1, 1, 0) },
                                                        ListChangeMode.NO_CHANGE);

        // VEHICLE_1 here goes through SetupPrefabsEx alongside foot types, unlike the earlier
        // SetupVehiclePrefabsEx call.
        remainingTime = 20.0f;
        VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[] { new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.LARGE_VIKING, 3, remainingTime, 1.5f, false),
                                                                                            new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.LEADER_WARRIOR, 3, remainingTime, 1.5f, false, (int)VikingSpawnPoint.VikingType.ARMORED_WARRIOR),
                                                                                            new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.FAST_WARRIOR, 2, remainingTime, 1.5f, false, (int)VikingSpawnPoint.VikingType.ARMORED_WARRIOR),
                                                                                            new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.RANGE_WARRIOR, 2, remainingTime, 1.5f, false, (int)VikingSpawnPoint.VikingType.SMALL_VIKING),
                                                                                            new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.VEHICLE_1, 1, remainingTime, 1.5f, false, (int)VikingSpawnPoint.VikingType.SMALL_VIKING)
                                                                                            });

        // The bar runs 20 + 2 = 22 seconds to 1, and FINAL_WAVE follows with no wait.
        SetProgressBarTime(remainingTime + 2, 1);
        assaultState = AssaultState.FINAL_WAVE;
    }

    /// <summary>
    /// Runs three stages whose ruby reward moves between types. Each of the first two stages is a
    /// 20 second batch, a fixed 20 second wait, a single follow-up enemy and a spawn-end threat
    /// wait.
    /// </summary>
    public virtual IEnumerator Assault06()
    {
        DefRockSetup();
        // REGULAR_WARRIOR drops a ruby only until the mapping is cleared after the first stage.
        VikingSpawnPoint.instance.SetType2Reward(VikingSpawnPoint.VikingType.REGULAR_WARRIOR, PickObjMgr.PickObjectPropType.PICK_OBJ_RUBY);

        float remainingTime = 20.0f;
        VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[] { new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.SMALL_VIKING, 12, remainingTime, 1.5f, false)
                                                                                            });

        SetProgressBarTime(remainingTime, 0.33f);
        // The literal 20 equals remainingTime, so the wait lines up with the batch window and the
        // bar.
        yield return new WaitForSeconds(20);
        VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[] { new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.BAZOOKA, 1, 1, 1.5f, false)
                                                                                            });
        // A 1.5 second bar step moves the target from 0.33 to 0.35 for the single bazooka.
        SetProgressBarTime(1.5f, 0.35f);
        yield return StartCoroutine(SceneDefs.instance.WaitForCharSpawnEndAndThreatLEqual(0));

        // Clears the REGULAR_WARRIOR reward before moving the ruby to STRONG_WARRIOR, so only one
        // of the two types is mapped to a ruby at a time.
        VikingSpawnPoint.instance.SetType2Reward(VikingSpawnPoint.VikingType.REGULAR_WARRIOR, PickObjMgr.PickObjectPropType.PICK_OBJ_NONE);
        VikingSpawnPoint.instance.SetType2Reward(VikingSpawnPoint.VikingType.STRONG_WARRIOR, PickObjMgr.PickObjectPropType.PICK_OBJ_RUBY);

        remainingTime = 20.0f;
        VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[] { new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.SMALL_VIKING, 24, remainingTime, 1.5f, false),
                                                                                            new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.BAZOOKA, 2, remainingTime, 1.5f, false) 
                                                                                            });

        SetProgressBarTime(remainingTime, 0.66f);
        yield return new WaitForSeconds(20);
        VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[] { new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.ARMORED_WARRIOR, 1, 1, 1.5f, false)
                                                                                            });

        SetProgressBarTime(1.5f, 0.7f);
        yield return StartCoroutine(SceneDefs.instance.WaitForCharSpawnEndAndThreatLEqual(0));
        // Clears the STRONG_WARRIOR ruby once the second stage has ended.
        VikingSpawnPoint.instance.SetType2Reward(VikingSpawnPoint.VikingType.STRONG_WARRIOR, PickObjMgr.PickObjectPropType.PICK_OBJ_NONE);
        // Fixes RANGE_WARRIOR to one position entry, even though no RANGE_WARRIOR is queued in
        // this routine's batches.
        VikingSpawnPoint.instance.SetType2InitPosData(VikingSpawnPoint.VikingType.RANGE_WARRIOR, new VikingSpawnPoint.TypeInitPosData(new VikingSpawnPoint.InitPosData[] 
                                                                                                    { new VikingSpawnPoint.InitPosData(0, 1, 1, 0.6666667f) }, false, -1, ListChangeMode.NO_CHANGE));
        // With the integer overload and equal bounds, Random.Range(21, 21) returns 21, so the
        // delay is fixed.
        StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(UnityEngine.Random.Range(21, 21), new Box.Reward[] { Box.Reward.RUBY_COIN }, ComputeBoxCarrierSpeedMult()));
        remainingTime = 20.0f;
        VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[] { new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.SMALL_VIKING, 7, remainingTime, 1.5f, false),
                                                                                            new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.BAZOOKA, 4, remainingTime, 1.5f, false),
                                                                                            new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.STRONG_WARRIOR, 4, remainingTime, 1.5f, false),
                                                                                            new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.VEHICLE_1, 1, remainingTime, 1.5f, false)
                                                                                            });

        SetProgressBarTime(remainingTime, 1);
        assaultState = AssaultState.FINAL_WAVE;
    }

    /// <summary>
    /// Schedules everything at once: wind, rocks, a fixed FAST_WARRIOR position, two box carriers
    /// and a single eight-type batch. FINAL_WAVE is then set immediately.
    /// </summary>
    public virtual void Assault07()
    {
        // The strong wind entry is drawn at random against the soft breeze.
        SetWindDataList(new WindData[] { new WindData(WindType.SOFT_BREEZE, 20, 25),
                                         new WindData(WindType.TO_FORTRESS_STRONG, 6, 8) },
                                        ListChangeMode.RANDOM_FROM_LIST);

        DefRockSetup();

        // Every FAST_WARRIOR spawns from the one entry, regardless of the general position list.
        VikingSpawnPoint.instance.SetType2InitPosData(VikingSpawnPoint.VikingType.FAST_WARRIOR, new VikingSpawnPoint.TypeInitPosData(new VikingSpawnPoint.InitPosData[] 
                                                                                                    { new VikingSpawnPoint.InitPosData(0, 1, 1, 0) }, false, -1, ListChangeMode.NO_CHANGE));

        // The two carriers run in parallel with separate random delays of 15 to 25 and 35 to 45
        // seconds, so the first always comes before the second. The first carries three rewards,
        // the second one ruby.
        StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(UnityEngine.Random.Range(15.0f, 25.0f), new Box.Reward[] { Box.Reward.GOLD_COIN, Box.Reward.GOLD_COIN, Box.Reward.SILVER_COIN }, ComputeBoxCarrierSpeedMult()));
        StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(UnityEngine.Random.Range(35.0f, 45.0f), new Box.Reward[] { Box.Reward.RUBY_COIN }, ComputeBoxCarrierSpeedMult()));

        float remainingTime = 65.0f;
        // SMALL_VIKING gets remainingTime - 8 = 57 seconds while every other type gets the full
        // 65, so its share is queued over a shorter window.
        VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[] { new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.SMALL_VIKING, 8, remainingTime - 8, 1.5f, false),
                                                                                            new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.ARMORED_WARRIOR, 8, remainingTime, 1.5f, false),
                                                                                            new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.BAZOOKA, 20, remainingTime, 1.5f, false),
                                                                                            new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.STRONG_WARRIOR, 5, remainingTime, 1.5f, false),
                                                                                            new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.LEADER_WARRIOR, 6, remainingTime, 1.5f, false, (int)VikingSpawnPoint.VikingType.SMALL_VIKING),
                                                                                            new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.FAST_WARRIOR, 4, remainingTime, 1.5f, false),
                                                                                            new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.RANGE_WARRIOR, 2, remainingTime, 1.5f, false, (int)VikingSpawnPoint.VikingType.ARMORED_WARRIOR),
                                                                                            new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.VEHICLE_1, 1, remainingTime, 1.5f, false)
                                                                                            });

        // The bar goes straight to 1 over 65 seconds because this is the only batch, and
        // FINAL_WAVE is set right after with no wait.
        SetProgressBarTime(remainingTime, 1);
        assaultState = AssaultState.FINAL_WAVE;
    }
}
