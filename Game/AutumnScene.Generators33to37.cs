/*
 * Scripts five assault levels as coroutine state machines, where each Generator keeps the scene
 * and hands out a new Enumerator on every GetEnumerator call. Each call to an Enumerator's
 * MoveNext runs one block chosen by _state and returns the next instruction for Unity to wait on.
 * State 0, and any value not listed, is the entry block; state 1 is the terminal state that
 * returns false; the numbered states run in order, each choosing the next through Yield. Every
 * block works through the VikingSpawnPoint.instance and SceneDefs.instance singletons and the
 * owning scene: it places spawn positions, registers prefab batches whose timing comes from the
 * enumerator's waveTime field, starts side coroutines and drives the progress bar. Each script
 * ends by setting scene.assaultState to FINAL_WAVE. Assault37 also starts Assault37_Aux, which
 * runs alongside it and raises the progress bar cap once the vehicle count reaches 0.
 */
using Boo.Lang;
using Boo.Lang.Runtime;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class AutumnScene : TutorialScene
{
    internal sealed partial class Assault33Generator :
        GenericGenerator<YieldInstruction>
    {
        internal sealed partial class Assault33Enumerator : GenericGeneratorEnumerator<YieldInstruction>,
            IEnumerator
        {
            /// <summary>
            /// Each call runs only the block for the current _state and stops at its return; Unity
            /// calls MoveNext again only after the yielded instruction completes, so the blocks run
            /// as 0, 2, 3, 4, 5, 6, each after the previous wait.
            /// </summary>
            public override bool MoveNext()
            {
                // _state was set by Yield or YieldDefault in the previous call; a new enumerator
                // holds 0 and so enters the entry block at the bottom of the switch.
                switch (_state)
                {
                    // Terminal state: the closing block moves here with YieldDefault(1), so any
                    // later MoveNext reports the coroutine as finished.
                    case 1:
                        return false;

                    // Reached 5 s after the entry block; lays out the positions and the opening
                    // batches, then waits on the threat level.
                    case 2:
                        // Seven positions under SEQUENCE, each with 0 as its fourth value; state 4
                        // uses the same seven first values but with RANDOM_FROM_LIST.
                        VikingSpawnPoint.instance.SetInitPosDataList(
                            new VikingSpawnPoint.InitPosData[]
                            {
                                new VikingSpawnPoint.InitPosData(5, 1, 1, 0f),
                                new VikingSpawnPoint.InitPosData(6, 1, 1, 0f),
                                new VikingSpawnPoint.InitPosData(3, 1, 1, 0f),
                                new VikingSpawnPoint.InitPosData(2, 1, 1, 0f),
                                new VikingSpawnPoint.InitPosData(0, 1, 1, 0f),
                                new VikingSpawnPoint.InitPosData(1, 1, 1, 0f),
                                new VikingSpawnPoint.InitPosData(4, 1, 1, 0f)
                            },
                            ListChangeMode.SEQUENCE);

                        // Passing null with true appears to send LARGE_VIKING to the shared
                        // position list just set, rather than to a list of its own. The same call
                        // is repeated in Assault34Enumerator and in Assault37Enumerator's loop.
                        VikingSpawnPoint.instance.SetType2InitPosData(
                            VikingSpawnPoint.VikingType.LARGE_VIKING,
                                new VikingSpawnPoint.TypeInitPosData(
                                null, true, -1, ListChangeMode.NO_CHANGE));

                        // waveTime is read when each PrefabSetupData is constructed, so it has to be
                        // assigned before the array that uses it. Reassigning waveTime afterwards does
                        // not change spawn setups that are already built.
                        waveTime = 2f;

                        // Opening burst: prefabs 8 and 0 with 2 s and 0.5 as the fourth argument,
                        // registered before the larger batch below.
                        VikingSpawnPoint.instance.SetupPrefabsEx(
                            new VikingSpawnPoint.PrefabSetupData[]
                            {
                                new VikingSpawnPoint.PrefabSetupData(8, 10, waveTime, 0.5f, false),
                                new VikingSpawnPoint.PrefabSetupData(0, 4, waveTime, 0.5f, false)
                            });

                        // Trace: the two entries above hold 2, and the seven built after this line
                        // hold 20.
                        waveTime = 20f;

                        // Only the last three entries pass a sixth argument (9, 8 and 9); the
                        // first four omit it.
                        VikingSpawnPoint.instance.SetupPrefabsEx(
                            new VikingSpawnPoint.PrefabSetupData[]
                            {
                                new VikingSpawnPoint.PrefabSetupData(8, 6, waveTime, 1f, false),
                                new VikingSpawnPoint.PrefabSetupData(0, 5, waveTime, 1f, false),
                                new VikingSpawnPoint.PrefabSetupData(9, 4, waveTime, 1f, false),
                                new VikingSpawnPoint.PrefabSetupData(1, 4, waveTime, 1f, false),
                                new VikingSpawnPoint.PrefabSetupData(2, 3, waveTime, 1f, false, 9),
                                new VikingSpawnPoint.PrefabSetupData(3, 2, waveTime, 1f, false, 8),
                                new VikingSpawnPoint.PrefabSetupData(4, 1, waveTime, 1f, false, 9)
                            });

                        // The threat wait receives waveTime, which is still 20 at this point. The next
                        // state starts only after this nested coroutine has finished.
                        return Yield(3, scene.StartCoroutine(SceneDefs.instance.WaitForThreatLEqual (waveTime, 0f)));

                    // Runs once the threat wait started in state 2 has finished.
                    case 3:
                        // Replaces the seven-entry list with one entry whose first three values
                        // are -1; Assault37 ends with the same reset.
                        VikingSpawnPoint.instance.SetInitPosDataList(
                            new VikingSpawnPoint.InitPosData[]
                            {
                                new VikingSpawnPoint.InitPosData(-1, -1, -1, 0f)
                            },
                            ListChangeMode.NO_CHANGE);

                        // Camouflage is set to 1 here and back to 0 at the start of state 4, so it
                        // covers only this batch and the timer below.
                        scene. InitCamouflage (1);

                        // This 3 feeds both prefab 10's batch and the 4 s timer, so the timer
                        // outlasts the batch by 1 s.
                        waveTime = 3f;

                        VikingSpawnPoint.instance.SetupPrefabsEx(
                            new VikingSpawnPoint.PrefabSetupData[]
                            {
                                new VikingSpawnPoint.PrefabSetupData(10, 8, waveTime, 1f, false)
                            });

                        // A fixed timer rather than a threat wait, so state 4 begins after 4 s
                        // whatever the threat level is.
                        return Yield(4, new WaitForSeconds(waveTime + 1f));

                    // Runs 4 s after state 3; first undoes the camouflage set there.
                    case 4:
                        scene. InitCamouflage (0);

                        // Same seven first values as state 2, now with fourth values that fall
                        // from the first entry to 0 at the last, chosen with RANDOM_FROM_LIST.
                        VikingSpawnPoint.instance.SetInitPosDataList(
                            new VikingSpawnPoint.InitPosData[]
                            {
                                new VikingSpawnPoint.InitPosData(5, 1, 1, 0.85714287f),
                                new VikingSpawnPoint.InitPosData(6, 1, 1, 0.71428573f),
                                new VikingSpawnPoint.InitPosData(3, 1, 1, 0.5714286f),
                                new VikingSpawnPoint.InitPosData(2, 1, 1, 0.42857143f),
                                new VikingSpawnPoint.InitPosData(0, 1, 1, 0.2857143f),
                                new VikingSpawnPoint.InitPosData(1, 1, 1, 0.14285715f),
                                new VikingSpawnPoint.InitPosData(4, 1, 1, 0f)
                            },
                            ListChangeMode.RANDOM_FROM_LIST);

                        // Third 20 s batch; counts for prefabs 8, 0 and 9 are 12, 10 and 8,
                        // against 6, 5 and 4 in state 2.
                        waveTime = 20f;

                        VikingSpawnPoint.instance.SetupPrefabsEx(
                            new VikingSpawnPoint.PrefabSetupData[]
                            {
                                new VikingSpawnPoint.PrefabSetupData(8, 12, waveTime, 1f, false),
                                new VikingSpawnPoint.PrefabSetupData(0, 10, waveTime, 1f, false),
                                new VikingSpawnPoint.PrefabSetupData(9, 8, waveTime, 1f, false)
                            });

                        // As in state 2, the threat wait is passed the 20 s that waveTime holds right
                        // now.
                        return Yield(5, scene.StartCoroutine(SceneDefs.instance.WaitForThreatLEqual (waveTime, 0f)));

                    // Reached after the second 20 s threat wait.
                    case 5:
                        waveTime = 15f;

                        // A 15 s batch of prefabs 11 and 6.
                        VikingSpawnPoint.instance.SetupPrefabsEx(
                            new VikingSpawnPoint.PrefabSetupData[]
                            {
                                new VikingSpawnPoint.PrefabSetupData(11, 10, waveTime, 1f, false),
                                new VikingSpawnPoint.PrefabSetupData(6, 4, waveTime, 1f, false)
                            });

                        // The same 15 s goes to the progress bar and to the threat wait below, so
                        // changing waveTime here moves both.
                        scene. SetProgressBarTime (waveTime, 1f);
                        return Yield(6, scene.StartCoroutine(SceneDefs.instance.WaitForThreatLEqual (waveTime, 0f)));

                    // Closing block, reached after the last threat wait.
                    case 6:
                        scene.assaultState = AssaultState.FINAL_WAVE;
                        // The result of YieldDefault is discarded; the call only moves _state to 1
                        // so later calls take the terminal case, while this call returns false and
                        // ends the coroutine.
                        YieldDefault(1);
                        return false;

                    case 0:
                    default:
                        // Entry block: sets the bar to 80 s and clears waveTime, which every later
                        // block assigns before building a batch.
                        scene. SetProgressBarTime (80f, 0.8f);
                        waveTime = 0f;
                        // Rock setup runs once, at level start.
                        scene. DefRockSetup ();
                        // Assault33_Aux runs as its own coroutine; nothing in this script waits
                        // for it.
                        scene. StartCoroutine_Auto (scene. Assault33_Aux ());

                        // The only call here that gives SpawnNextWave a viking type and an offset;
                        // Assault34 and Assault35 call it with no arguments.
                        scene .SpawnNextWave (VikingSpawnPoint.VikingType.STRONG_AIRBORNE_WARRIOR,
                            new Vector3(0f, -6.5f, 0f));

                        // Random.Range with int arguments excludes the upper bound, so this
                        // carrier gets 10 to 14 and the one below 35 to 39;
                        // ComputeBoxCarrierSpeedMult is read now, at entry.
                        scene.StartCoroutine(
                            VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(UnityEngine.Random.Range(10, 15),
                            new Box.Reward[]
                            {
                                Box.Reward.SILVER_COIN,
                                Box.Reward.GOLD_COIN,
                                Box.Reward.FIRECRACKER_ARROW
                            },
                            scene. ComputeBoxCarrierSpeedMult ()));

                        // Second carrier: two silver coins and a gold coin, with no arrow reward.
                        scene.StartCoroutine(
                            VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(UnityEngine.Random.Range(35, 40),
                            new Box.Reward[]
                            {
                                Box.Reward.SILVER_COIN,
                                Box.Reward.GOLD_COIN,
                                Box.Reward.SILVER_COIN
                            },
                            scene. ComputeBoxCarrierSpeedMult ()));

                        // Fixed 5 s delay before state 2 starts the spawning.
                        return Yield(2, new WaitForSeconds(5f));
                }
            }
        }
    }

    /// <summary>
    /// Keeps only the scene and builds a new Assault34Enumerator on each GetEnumerator call, so
    /// every run starts at state 0 with fresh fields.
    /// </summary>
    [Serializable]
    internal sealed class Assault34Generator :
        GenericGenerator<YieldInstruction>
    {
        /// <summary>
        /// Scene given to every enumerator; it is not reassigned after construction.
        /// </summary>
        internal AutumnScene scene;

        public Assault34Generator(AutumnScene self_)
        {
            scene = self_;
        }

        public override IEnumerator<YieldInstruction> GetEnumerator()
        {
            return new Assault34Enumerator(scene);
        }

        /// <summary>
        /// Three blocks: entry setup and a 5 s wait; then vehicles, delayed batches and an opening
        /// burst guarded by a threat wait; then the final wave.
        /// </summary>
        [Serializable]
        internal sealed class Assault34Enumerator : GenericGeneratorEnumerator<YieldInstruction>,
            IEnumerator
        {
            /// <summary>
            /// A field, because the entry block fills it and state 2, run in a later MoveNext call,
            /// passes it to VehicleSpawner; its length also sets the bar's vehicle count.
            /// </summary>
            internal VikingSpawnPoint.VehicleType[] vehicleTypes;

            /// <summary>
            /// Result of AddProgressBarState; it can be null, which the entry block checks before
            /// use.
            /// </summary>
            internal ProgressBarStateData progressState;

            /// <summary>
            /// Copied into each PrefabSetupData and threat wait when they are built; later changes
            /// do not reach them.
            /// </summary>
            internal float waveTime;

            internal AutumnScene scene;

            public Assault34Enumerator(AutumnScene self_)
            {
                scene = self_;
            }

            /// <summary>
            /// Entry block first, then state 2 after 5 s, then state 3 after the threat wait.
            /// </summary>
            public override bool MoveNext()
            {
                switch (_state)
                {
                    case 1:
                        return false;

                    case 2:
                        // VehicleSpawner gets the three types from the entry block, with 30, 10
                        // and 10 as its timing arguments.
                        scene.StartCoroutine_Auto(scene.VehicleSpawner(vehicleTypes, 30f, 10f, 10f));
                        // This 15 is captured by all three delayed batches below before waveTime
                        // drops to 2.
                        waveTime = 15f;

                        // Three identical batches of prefabs 13 and 5 with first arguments 20, 35
                        // and 55, each in its own coroutine; the threat wait at the end of this
                        // block does not wait for them.
                        scene.StartCoroutine_Auto(
                            VikingSpawnPoint.instance.WaitSetupPrefabsEx(20f,
                                new VikingSpawnPoint.PrefabSetupData[]
                                {
                                    new VikingSpawnPoint.PrefabSetupData(13, 3, waveTime, 1f, false),
                                    new VikingSpawnPoint.PrefabSetupData(5, 3, waveTime, 1f, false)
                                },
                            0f));

                        scene.StartCoroutine_Auto(
                            VikingSpawnPoint.instance.WaitSetupPrefabsEx(35f,
                                new VikingSpawnPoint.PrefabSetupData[]
                                {
                                    new VikingSpawnPoint.PrefabSetupData(13, 3, waveTime, 1f, false),
                                    new VikingSpawnPoint.PrefabSetupData(5, 3, waveTime, 1f, false)
                                },
                            0f));

                        scene.StartCoroutine_Auto(
                            VikingSpawnPoint.instance.WaitSetupPrefabsEx(55f,
                                new VikingSpawnPoint.PrefabSetupData[]
                                {
                                    new VikingSpawnPoint.PrefabSetupData(13, 3, waveTime, 1f, false),
                                    new VikingSpawnPoint.PrefabSetupData(5, 3, waveTime, 1f, false)
                                },
                            0f));

                        // Four positions whose fourth values fall from 0.75 to 0 in quarter steps,
                        // chosen with RANDOM_FROM_LIST.
                        VikingSpawnPoint.instance.SetInitPosDataList(
                            new VikingSpawnPoint.InitPosData[]
                            {
                                new VikingSpawnPoint.InitPosData(0, 1, 1, 0.75f),
                                new VikingSpawnPoint.InitPosData(1, 1, 1, 0.5f),
                                new VikingSpawnPoint.InitPosData(2, 1, 1, 0.25f),
                                new VikingSpawnPoint.InitPosData(3, 1, 1, 0f)
                            }, ListChangeMode.RANDOM_FROM_LIST);

                        VikingSpawnPoint.instance.SetType2InitPosData(
                            VikingSpawnPoint.VikingType.LARGE_VIKING,
                                new VikingSpawnPoint.TypeInitPosData(
                                null, true, -1, ListChangeMode.NO_CHANGE));

                        // Same 2 s opening burst of prefabs 8 and 0 as Assault33's state 2.
                        waveTime = 2f;

                        VikingSpawnPoint.instance.SetupPrefabsEx(
                            new VikingSpawnPoint.PrefabSetupData[]
                            {
                                new VikingSpawnPoint.PrefabSetupData(8, 10, waveTime, 0.5f, false),
                                new VikingSpawnPoint.PrefabSetupData(0, 4, waveTime, 0.5f, false)
                            });

                        // The threat wait receives 2, the last value of waveTime, not the 15 used
                        // by the delayed batches.
                        return Yield(3, scene.StartCoroutine(SceneDefs.instance.WaitForThreatLEqual (waveTime, 0f)));

                    // Closing block; see Assault33's for how YieldDefault(1) ends the run.
                    case 3:
                        scene.assaultState = AssaultState.FINAL_WAVE;
                        YieldDefault(1);
                        return false;

                    case 0:
                    default:
                        // Built before AddProgressBarState so its length, 3, can go to
                        // StartVehicleCount.
                        vehicleTypes = new VikingSpawnPoint.VehicleType[]
                        {
                            VikingSpawnPoint.VehicleType.TOWER_MID_WEAK,
                            VikingSpawnPoint.VehicleType.TOWER_LARGE_STRONG,
                            VikingSpawnPoint.VehicleType.TRANSPORT_06_SHIP
                        };

                        progressState = scene.AddProgressBarState ();
                        // RuntimeServices.EqualityOperator is Boo's runtime equality; the vehicle
                        // count starts only when a progress state came back.
                        if (!(RuntimeServices.EqualityOperator(progressState, null)))
                            progressState
                                .StartVehicleCount(vehicleTypes.Length, 1f);

                        // Bar set to 75 s; no later block in this script changes it.
                        scene. SetProgressBarTime (75f, 1f);
                        waveTime = 0f;
                        // Pusher pick object set to gold coins; Assault37 sets the same value.
                        VikingSpawnPoint.instance.pusherPickObj = PickObjMgr.PickObjectPropType.PICK_OBJ_COIN_GOLD;

                        // Carriers at 30 to 34 and 60 to 64 (upper bound excluded), each with two
                        // silver coins and one gold coin; Assault35 starts the same pair.
                        scene.StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(UnityEngine.Random.Range(30, 35),
                            new Box.Reward[]
                            {
                                Box.Reward.SILVER_COIN,
                                Box.Reward.SILVER_COIN,
                                Box.Reward.GOLD_COIN
                            },
                            scene. ComputeBoxCarrierSpeedMult ()));

                        scene.StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(UnityEngine.Random.Range(60, 65),
                            new Box.Reward[]
                            {
                                Box.Reward.SILVER_COIN,
                                Box.Reward.SILVER_COIN,
                                Box.Reward.GOLD_COIN
                            },
                            scene. ComputeBoxCarrierSpeedMult ()));

                        // Rocks and the first wave are set up before the 5 s wait, ahead of the
                        // vehicles that state 2 starts.
                        scene. DefRockSetup ();
                        scene. SpawnNextWave ();

                        // Next call resumes at state 2.
                        return Yield(2, new WaitForSeconds(5f));
                }
            }
        }
    }

    /// <summary>
    /// Keeps the scene and hands out a new Assault35Enumerator per GetEnumerator call.
    /// </summary>
    [Serializable]
    internal sealed class Assault35Generator : GenericGenerator<YieldInstruction>
    {
        internal AutumnScene scene;

        public Assault35Generator(AutumnScene self_)
        {
            scene = self_;
        }

        public override IEnumerator<YieldInstruction> GetEnumerator()
        {
            return new Assault35Enumerator(scene);
        }

        /// <summary>
        /// Four blocks: entry setup with wind, carriers, a first wave and vehicles; after 15 s a 60
        /// s batch; a second wave with a short threat wait; then the final wave.
        /// </summary>
        [Serializable]
        internal sealed class Assault35Enumerator :
            GenericGeneratorEnumerator<YieldInstruction>, IEnumerator
        {
            /// <summary>
            /// Set to 60 in state 2 and used both for the batch and, scaled, for the extended
            /// threat wait.
            /// </summary>
            internal float waveTime;

            internal AutumnScene scene;

            public Assault35Enumerator(AutumnScene self_)
            {
                scene = self_;
            }

            public override bool MoveNext()
            {
                switch (_state)
                {
                    case 1:
                        return false;

                    case 2:
                        // The longest batch in these scripts: nine entries at 60 s, the last four
                        // carrying a sixth argument.
                        waveTime = 60f;

                        VikingSpawnPoint.instance.SetupPrefabsEx(
                            new VikingSpawnPoint.PrefabSetupData[]
                            {
                                new VikingSpawnPoint.PrefabSetupData(8, 6, waveTime, 1f, false),
                                new VikingSpawnPoint.PrefabSetupData(0, 5, waveTime, 1f, false),
                                new VikingSpawnPoint.PrefabSetupData(9, 4, waveTime, 1f, false),
                                new VikingSpawnPoint.PrefabSetupData(10, 4, waveTime, 1f, false),
                                new VikingSpawnPoint.PrefabSetupData(11, 2, waveTime, 1f, false),
                                new VikingSpawnPoint.PrefabSetupData(1, 4, waveTime, 1f, false, 9),
                                new VikingSpawnPoint.PrefabSetupData(2, 3, waveTime, 1f, false, 9),
                                new VikingSpawnPoint.PrefabSetupData(3, 2, waveTime, 1f, false, 9),
                                new VikingSpawnPoint.PrefabSetupData(4, 1, waveTime, 1f, false, 8)
                            });

                        // The bar is set to the same 60 s the batch uses.
                        scene. SetProgressBarTime (waveTime, 1f);

                        // WaitForThreatLEqualEx receives 45 (0.75 × 60), 15 (0.25 × 60) and 10, so
                        // changing waveTime scales the first two together.
                        return Yield(3, scene.StartCoroutine(
                            SceneDefs.instance.WaitForThreatLEqualEx(waveTime * 0.75f,
                                waveTime * 0.25f,
                                10f)));

                    case 3:
                        // Second SpawnNextWave of this level; the first ran in the entry block.
                        scene. SpawnNextWave ();

                        // Threat wait with a fixed 3 rather than waveTime.
                        return Yield(4, scene.StartCoroutine(SceneDefs.instance.WaitForThreatLEqual (
                                3f, 0f)));

                    case 4:
                        // Closing block, reached after the 3-unit threat wait.
                        scene.assaultState = AssaultState.FINAL_WAVE;
                        YieldDefault(1);
                        return false;

                    case 0:
                    default:
                        // Entry block: bar set to 77 s and waveTime cleared.
                        scene. SetProgressBarTime (77f, 1f);
                        waveTime = 0f;

                        // Five wind entries, three of them TO_FORTRESS_SOFT, chosen with
                        // RANDOM_FROM_LIST; each entry passes its two numbers as equal values.
                        scene.SetWindDataList(
                            new WindData[]
                            {
                                new WindData(WindType.SOFT_BREEZE, 30f, 30f),
                                new WindData(WindType.TO_FORTRESS_SOFT, 15f, 15f),
                                new WindData(WindType.TO_FORTRESS_SOFT, 15f, 15f),
                                new WindData(WindType.TO_FORTRESS_SOFT, 5f, 5f),
                                new WindData(WindType.FROM_FORTRESS_SOFT, 15f, 15f)
                            },
                            ListChangeMode.RANDOM_FROM_LIST);

                        // First carrier at 30 to 34, second at 60 to 64, same rewards as
                        // Assault34.
                        scene.StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(UnityEngine.Random.Range(30, 35),
                            new Box.Reward[]
                            {
                                Box.Reward.SILVER_COIN,
                                Box.Reward.SILVER_COIN,
                                Box.Reward.GOLD_COIN
                            },
                            scene. ComputeBoxCarrierSpeedMult ()));

                        scene.StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(UnityEngine.Random.Range(60, 65),
                            new Box.Reward[]
                            {
                                Box.Reward.SILVER_COIN,
                                Box.Reward.SILVER_COIN,
                                Box.Reward.GOLD_COIN
                            },
                            scene. ComputeBoxCarrierSpeedMult ()));

                        // Rocks and the first wave are set up before the vehicle spawner starts.
                        scene. DefRockSetup ();
                        scene. SpawnNextWave ();

                        // The vehicle spawner receives three types, with the same timing pattern
                        // as Assault34Enumerator except that its first value is 25 s instead of 30 s.
                        scene.StartCoroutine_Auto(
                            scene
                                .VehicleSpawner(
                                new VikingSpawnPoint.VehicleType[]
                                {
                                    VikingSpawnPoint.VehicleType.TRANSPORT_06_SHIP,
                                    VikingSpawnPoint.VehicleType.TRANSPORT_08_SPIKY,
                                    VikingSpawnPoint.VehicleType.TOWER_LARGE_STRONG
                                }, 25f, 10f, 10f));

                        // 15 s entry wait, longer than the 5 s used by Assault33 and Assault34.
                        return Yield(2, new WaitForSeconds(15f));
                }
            }
        }
    }

    /// <summary>
    /// Keeps the scene and hands out a new Assault36Enumerator per GetEnumerator call.
    /// </summary>
    [Serializable]
    internal sealed class Assault36Generator : GenericGenerator<YieldInstruction>
    {
        internal AutumnScene scene;

        public Assault36Generator(AutumnScene self_)
        {
            scene = self_;
        }

        public override IEnumerator<YieldInstruction> GetEnumerator()
        {
            return new Assault36Enumerator(scene);
        }

        /// <summary>
        /// Three blocks: entry setup with all waves and five vehicle types; after 16 s a 60 s batch
        /// with its own LARGE_VIKING positions and a threat wait; then the final wave.
        /// </summary>
        [Serializable]
        internal sealed class Assault36Enumerator : GenericGeneratorEnumerator<YieldInstruction>,
            IEnumerator
        {
            /// <summary>
            /// Assigned 60 in state 2 before the batch, the bar and the threat wait read it.
            /// </summary>
            internal float waveTime;

            internal AutumnScene scene;

            public Assault36Enumerator(AutumnScene self_)
            {
                scene = self_;
            }

            public override bool MoveNext()
            {
                switch (_state)
                {
                    case 1:
                        return false;

                    case 2:
                        // The last of the four positions has -1 as its first value and is mixed
                        // into the random list with fourth value 0.
                        VikingSpawnPoint.instance.SetInitPosDataList(
                            new VikingSpawnPoint.InitPosData[]
                            {
                                new VikingSpawnPoint.InitPosData(0, 1, 1, 0.75f),
                                new VikingSpawnPoint.InitPosData(1, 1, 1, 0.5f),
                                new VikingSpawnPoint.InitPosData(2, 1, 1, 0.25f),
                                new VikingSpawnPoint.InitPosData(-1, 1, 1, 0f)
                            }, ListChangeMode.RANDOM_FROM_LIST);

                        // Here LARGE_VIKING gets its own two-entry list with false as the flag,
                        // where the other levels pass null with true.
                        VikingSpawnPoint.instance.SetType2InitPosData(
                            VikingSpawnPoint.VikingType.LARGE_VIKING,
                                new VikingSpawnPoint.TypeInitPosData(
                                new VikingSpawnPoint.InitPosData[]
                                {
                                    new VikingSpawnPoint.InitPosData(-1, 1, 1, 0.2f),
                                    new VikingSpawnPoint.InitPosData(0, 1, 1, 0f)
                                },
                                false, -1, ListChangeMode.RANDOM_FROM_LIST));

                        waveTime = 60f;

                        // Seven entries at 60 s; only the last two pass a sixth argument, both 9.
                        VikingSpawnPoint.instance.SetupPrefabsEx(
                            new VikingSpawnPoint.PrefabSetupData[]
                            {
                                new VikingSpawnPoint.PrefabSetupData(8, 4, waveTime, 1f, false),
                                new VikingSpawnPoint.PrefabSetupData(0, 3, waveTime, 1f, false),
                                new VikingSpawnPoint.PrefabSetupData(9, 2, waveTime, 1f, false),
                                new VikingSpawnPoint.PrefabSetupData(10, 2, waveTime, 1f, false),
                                new VikingSpawnPoint.PrefabSetupData(12, 2, waveTime, 1f, false),
                                new VikingSpawnPoint.PrefabSetupData(3, 2, waveTime, 1f, false, 9),
                                new VikingSpawnPoint.PrefabSetupData(4, 1, waveTime, 1f, false, 9)
                            });

                        // Bar time matches the 60 s batch.
                        scene. SetProgressBarTime (waveTime, 1f);

                        // The only wait before the final wave; its length comes from the 60 in
                        // waveTime.
                        return Yield(3, scene.StartCoroutine(
                            SceneDefs.instance.WaitForThreatLEqual (waveTime, 0f)));

                    case 3:
                        // Closing block, reached after the threat wait.
                        scene.assaultState = AssaultState.FINAL_WAVE;
                        YieldDefault(1);
                        return false;

                    case 0:
                    default:
                        // Entry block: bar set to 70 s and waveTime cleared.
                        scene. SetProgressBarTime (70f, 1f);
                        waveTime = 0f;
                        scene. DefRockSetup ();

                        // DefSpawnAllWaves runs in its own coroutine in place of the SpawnNextWave
                        // call the other levels make.
                        scene.StartCoroutine_Auto(scene. DefSpawnAllWaves ());

                        // Five vehicle types, the most in these scripts, with the same 30, 10 and
                        // 10 timing as Assault34.
                        scene.StartCoroutine_Auto(
                            scene
                                .VehicleSpawner(
                                new VikingSpawnPoint.VehicleType[]
                                {
                                    VikingSpawnPoint.VehicleType.TRANSPORT_06_SHIP,
                                    VikingSpawnPoint.VehicleType.WAR_MACHINE_02,
                                    VikingSpawnPoint.VehicleType.SHIELD_3X,
                                    VikingSpawnPoint.VehicleType.TRANSPORT_04_BARREL,
                                    VikingSpawnPoint.VehicleType.TOWER_LARGE_STRONG
                                }, 30f, 10f, 10f));

                        // 16 s entry wait before state 2.
                        return Yield(2, new WaitForSeconds(16f));
                }
            }
        }
    }

    /// <summary>
    /// Keeps the scene and hands out a new Assault37_AuxEnumerator; its yields are WaitForSeconds
    /// or null.
    /// </summary>
    [Serializable]
    internal sealed class Assault37_AuxGenerator : GenericGenerator<WaitForSeconds>
    {
        internal AutumnScene scene;

        public Assault37_AuxGenerator(AutumnScene self_)
        {
            scene = self_;
        }

        public override IEnumerator<WaitForSeconds> GetEnumerator()
        {
            return new Assault37_AuxEnumerator(scene);
        }

        /// <summary>
        /// Runs beside Assault37: spawns three shield vehicles 30 s apart, then polls each frame
        /// until no vehicles remain, then sets prefabData entry 6's maxSpawnCount to 0 and raises
        /// the bar cap.
        /// </summary>
        [Serializable]
        internal sealed class Assault37_AuxEnumerator :
            GenericGeneratorEnumerator<WaitForSeconds>, IEnumerator
        {
            internal AutumnScene scene;

            public Assault37_AuxEnumerator(AutumnScene self_)
            {
                scene = self_;
            }

            /// <summary>
            /// States 3 and 4 break out of the switch into the polling code below; every other
            /// state returns from inside it.
            /// </summary>
            public override bool MoveNext()
            {
                switch (_state)
                {
                    case 1:
                        return false;

                    case 2:
                        // Second shield, 30 s after the first: SHIELD_2X with the same three
                        // viking types.
                        scene.ShieldSpawn(
                            VikingSpawnPoint.VehicleType.SHIELD_2X,
                            new VikingSpawnPoint.VikingType[]
                            {
                                VikingSpawnPoint.VikingType.FAST_WARRIOR,
                                VikingSpawnPoint.VikingType.STRONG_WARRIOR,
                                VikingSpawnPoint.VikingType.BOMB_REGULAR_WARRIOR
                            });

                        return Yield(3, new WaitForSeconds(30f));

                    case 3:
                        // Third and last shield: SHIELD_3X with REGULAR and BOMB_STRONG warriors
                        // in place of STRONG and BOMB_REGULAR.
                        scene.ShieldSpawn(
                            VikingSpawnPoint.VehicleType.SHIELD_3X,
                            new VikingSpawnPoint.VikingType[]
                            {
                                VikingSpawnPoint.VikingType.FAST_WARRIOR,
                                VikingSpawnPoint.VikingType.REGULAR_WARRIOR,
                                VikingSpawnPoint.VikingType.BOMB_STRONG_WARRIOR
                            });
                        // Falls straight into the vehicle check below with no wait after the last
                        // shield.
                        break;

                    case 4:
                        // Re-entered after each YieldDefault(4) until the vehicle count reaches 0.
                        break;

                    case 0:
                    default:
                        // Entry: first shield is SHIELD_HARD, followed by a 30 s wait.
                        scene.ShieldSpawn(
                            VikingSpawnPoint.VehicleType.SHIELD_HARD,
                            new VikingSpawnPoint.VikingType[]
                            {
                                VikingSpawnPoint.VikingType.FAST_WARRIOR,
                                VikingSpawnPoint.VikingType.STRONG_WARRIOR,
                                VikingSpawnPoint.VikingType.BOMB_REGULAR_WARRIOR
                            });

                        return Yield(2, new WaitForSeconds(30f));
                }

                // A yielded null makes Unity resume on the next frame, so this checks
                // totalVehicleCount once per frame; while it stays above 0 the coroutine keeps
                // running.
                if (VikingSpawnPoint.instance.totalVehicleCount > 0)
                    return YieldDefault(4);

                // Entry 6 of prefabData; Assault37's entry block passes 6 to SetupPrefabs with -1
                // as its second argument.
                VikingSpawnPoint.instance.prefabData[6].maxSpawnCount = 0;
                // Raises the 0.99 cap set by Assault37's entry block to 1.
                scene. SetMaxProgressBar (1f);
                // Moves to the terminal state; this call returns false.
                YieldDefault(1);
                return false;
            }
        }
    }

    /// <summary>
    /// Keeps the scene and hands out a new Assault37Enumerator per GetEnumerator call.
    /// </summary>
    [Serializable]
    internal sealed class Assault37Generator : GenericGenerator<WaitForSeconds>
    {
        internal AutumnScene scene;

        public Assault37Generator(AutumnScene self_)
        {
            scene = self_;
        }

        public override IEnumerator<WaitForSeconds> GetEnumerator()
        {
            return new Assault37Enumerator(scene);
        }

        /// <summary>
        /// Entry setup, then timed batches of 15 s and 21 s, a 45 s batch, two 7 s rounds of a
        /// short burst, and the final wave; no block here waits on the threat level.
        /// </summary>
        [Serializable]
        internal sealed class Assault37Enumerator :
            GenericGeneratorEnumerator<WaitForSeconds>,
            IEnumerator
        {
            /// <summary>
            /// Reassigned before each batch; state 2, state 3 and the loop also use it for their
            /// timers.
            /// </summary>
            internal float waveTime;

            /// <summary>
            /// Counts rounds of the closing loop: set to 0 in state 4, raised in state 5, and the
            /// loop runs while it is below 2, so exactly two rounds.
            /// </summary>
            internal int loopIndex;

            internal AutumnScene scene;

            public Assault37Enumerator(AutumnScene self_)
            {
                scene = self_;
            }

            /// <summary>
            /// States 4 and 5 break out of the switch into the loop code after it; the others
            /// return from inside.
            /// </summary>
            public override bool MoveNext()
            {
                switch (_state)
                {
                    case 1:
                        return false;

                    case 2:
                        // 15 s batch of prefabs 13 and 5, 11 each, then a plain 15 s timer.
                        waveTime = 15f;

                        VikingSpawnPoint.instance.SetupPrefabsEx(
                            new VikingSpawnPoint.PrefabSetupData[]
                            {
                                new VikingSpawnPoint.PrefabSetupData(13, 11, waveTime, 1f, false),
                                new VikingSpawnPoint.PrefabSetupData(5, 11, waveTime, 1f, false)
                            });

                        return Yield(3, new WaitForSeconds(waveTime));

                    case 3:
                        // Camouflage set to 1 for this batch, which adds prefab 12; state 4 sets
                        // it back to 0.
                        scene. InitCamouflage (1);
                        waveTime = 15f;

                        VikingSpawnPoint.instance.SetupPrefabsEx(
                            new VikingSpawnPoint.PrefabSetupData[]
                            {
                                new VikingSpawnPoint.PrefabSetupData(13, 9, waveTime, 1f, false),
                                new VikingSpawnPoint.PrefabSetupData(5, 9, waveTime, 1f, false),
                                new VikingSpawnPoint.PrefabSetupData(12, 8, waveTime, 1f, false)
                            });

                        // 21 s timer (15 + 6).
                        return Yield(4, new WaitForSeconds(waveTime + 6f));

                    case 4:
                        scene. InitCamouflage (0);
                        // 45 s batch with 17 each of prefabs 13 and 5; nothing waits for it, since
                        // the loop starts in this same call.
                        waveTime = 45f;

                        VikingSpawnPoint.instance.SetupPrefabsEx(
                            new VikingSpawnPoint.PrefabSetupData[]
                            {
                                new VikingSpawnPoint.PrefabSetupData(13, 17, waveTime, 1f, false),
                                new VikingSpawnPoint.PrefabSetupData(5, 17, waveTime, 1f, false)
                            });

                        // Bar time matches the 45 s batch.
                        scene. SetProgressBarTime (waveTime, 1f);
                        // Starts the round count; the break falls into the loop code below.
                        loopIndex = 0;
                        break;

                    case 5:
                        // Each 7 s loop wait returns here; after the increment the break re-runs
                        // the loop check.
                        loopIndex++;
                        break;

                    case 0:
                    default:
                        // Entry block: bar set to 70 s and waveTime cleared.
                        scene. SetProgressBarTime (70f, 1f);
                        waveTime = 0f;
                        scene. DefRockSetup ();

                        // Three wind entries under RANDOM_FROM_LIST; each gives two different
                        // numbers, unlike Assault35 where they are equal.
                        scene
                        .SetWindDataList(
                            new WindData[]
                            {
                                new WindData(WindType.SOFT_BREEZE, 20f, 25f),
                                new WindData(WindType.TO_FORTRESS_SOFT, 12f, 15f),
                                new WindData(WindType.TO_FORTRESS_STRONG, 6f, 8f)
                            }, ListChangeMode.RANDOM_FROM_LIST);

                        // Carriers at 22 to 23 and 60 to 64 (upper bound excluded) with four
                        // rewards each; the second one includes a FLAK_ARROW.
                        scene.StartCoroutine(
                            VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(UnityEngine.Random.Range(22, 24),
                            new Box.Reward[]
                            {
                                Box.Reward.SILVER_COIN,
                                Box.Reward.SILVER_COIN,
                                Box.Reward.GOLD_COIN,
                                Box.Reward.SILVER_COIN
                            },
                            scene. ComputeBoxCarrierSpeedMult ()));

                        scene.StartCoroutine(
                            VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(UnityEngine.Random.Range(60, 65),
                            new Box.Reward[]
                            {
                                Box.Reward.SILVER_COIN,
                                Box.Reward.GOLD_COIN,
                                Box.Reward.GOLD_COIN,
                                Box.Reward.FLAK_ARROW
                            },
                            scene. ComputeBoxCarrierSpeedMult ()));

                        VikingSpawnPoint.instance.pusherPickObj =
                            PickObjMgr.PickObjectPropType.PICK_OBJ_COIN_GOLD;

                        // Holds the bar at 0.99 until Assault37_Aux raises it to 1.
                        scene. SetMaxProgressBar (0.99f);
                        // The aux coroutine runs on its own; its three shields, 30 s apart,
                        // overlap this script's batches.
                        scene. StartCoroutine_Auto (scene. Assault37_Aux ());

                        // SetupPrefabs, not SetupPrefabsEx, for prefab 6 with -1 as its second
                        // argument and 15, 15 for the next two.
                        VikingSpawnPoint.instance.SetupPrefabs(
                            new VikingSpawnPoint.PrefabSetupData[]
                            {
                                new VikingSpawnPoint.PrefabSetupData(6, -1, 15f, 15f, false)
                            });

                        // 5 s entry wait before state 2.
                        return Yield(2, new WaitForSeconds(5f));
                }

                // Trace: state 4 sets loopIndex to 0 and runs round one; state 5 makes it 1 and
                // runs round two; the next state 5 makes it 2 and falls through to the final wave.
                if (loopIndex < 2)
                {
                    // Same LARGE_VIKING setting as Assault33 and Assault34, applied again on each
                    // of the two rounds.
                    VikingSpawnPoint.instance.SetType2InitPosData(
                        VikingSpawnPoint.VikingType.LARGE_VIKING,
                            new VikingSpawnPoint.TypeInitPosData(
                            null, true, -1, ListChangeMode.NO_CHANGE));

                    // One position with first value 0, under NO_CHANGE, for the burst below.
                    VikingSpawnPoint.instance.SetInitPosDataList(
                        new VikingSpawnPoint.InitPosData[]
                        {
                            new VikingSpawnPoint.InitPosData(0, 1, 1, 0f)
                        },
                        ListChangeMode.NO_CHANGE);

                    // 2 s burst of prefabs 8, 0 and 11.
                    waveTime = 2f;

                    VikingSpawnPoint.instance.
                    SetupPrefabsEx(
                    new VikingSpawnPoint.PrefabSetupData[]
                    {
                        new VikingSpawnPoint.PrefabSetupData(8, 6, waveTime, 1f, false),
                        new VikingSpawnPoint.PrefabSetupData(0, 3, waveTime, 1f, false),
                        new VikingSpawnPoint.PrefabSetupData(11, 2, waveTime, 1f, false)
                    });

                    // 7 s timer (2 + 5); the next call resumes at state 5.
                    return Yield(5, new WaitForSeconds(waveTime + 5f));
                }
                // The single -1 entry is put back before the final wave, which is the same reset
                // Assault33Enumerator performs in state 3.
                VikingSpawnPoint.instance.SetInitPosDataList(
                    new VikingSpawnPoint.InitPosData[]
                    {
                        new VikingSpawnPoint.InitPosData(-1, -1, -1, 0f)
                    },
                    ListChangeMode.NO_CHANGE);

                // Reached after two rounds; the reset above is in place before the final wave.
                scene.assaultState = AssaultState.FINAL_WAVE;
                YieldDefault(1);
                return false;
            }
        }
    }

}
