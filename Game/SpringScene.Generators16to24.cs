using System;
using UnityEngine;
using Boo.Lang;
using System.Collections;
using System.Collections.Generic;

public partial class SpringScene : TutorialScene
{
	internal sealed partial class Assault16Generator : GenericGenerator<YieldInstruction>
	{
		internal sealed partial class Assault16Enumerator : GenericGeneratorEnumerator<YieldInstruction>, IEnumerator
		{
			/// <summary>
			/// Boo-style generator state machine: _state starts outside the listed cases, so the
			/// first MoveNext runs default. Each Yield(n, x) stores the next state and hands x to
			/// Unity.
			/// </summary>
			public override bool MoveNext()
			{
				switch (_state)
				{
					default:
						scene.DefRockSetup();
						// Ten entries are played in order and then restart. The wind moves toward
						// the fortress through five stages, then away from it through five.
						scene.SetWindDataList(new WindData[] { new WindData(WindType.TO_FORTRESS_SOFT, 5f, 5f), new WindData(WindType.TO_FORTRESS_STRONG, 8f, 8f), new WindData(WindType.TO_FORTRESS_HURICANE, 5f, 5f), new WindData(WindType.TO_FORTRESS_STRONG, 8f, 8f), new WindData(WindType.TO_FORTRESS_SOFT, 3f, 3f), new WindData(WindType.FROM_FORTRESS_SOFT, 5f, 5f), new WindData(WindType.FROM_FORTRESS_STRONG, 8f, 8f), new WindData(WindType.FROM_FORTRESS_HURICANE, 3f, 3f), new WindData(WindType.FROM_FORTRESS_STRONG, 12f, 12f), new WindData(WindType.FROM_FORTRESS_SOFT, 3f, 3f) }, ListChangeMode.SEQUENCE_LOOP);
						// Each carrier runs as its own coroutine and is not awaited. The random
						// delays in lines 24 and 25 never overlap, so the first always arrives
						// first.
						scene.StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(UnityEngine.Random.Range(12.5f, 18f), new Box.Reward[1] { Box.Reward.SILVER_COIN }, scene.ComputeBoxCarrierSpeedMult()));
						scene.StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(UnityEngine.Random.Range(42.5f, 48f), new Box.Reward[1] { Box.Reward.SILVER_COIN }, scene.ComputeBoxCarrierSpeedMult()));
						// This one duration feeds every prefab entry below and the progress bar,
						// so they end together.
						spawnTime = 50f;
						VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[]
						{
							new VikingSpawnPoint.PrefabSetupData(9, 7, spawnTime, 1.5f, false), new VikingSpawnPoint.PrefabSetupData(9, 4, spawnTime, 1.5f, false), new VikingSpawnPoint.PrefabSetupData(8, 5, spawnTime, 1.5f, false), new VikingSpawnPoint.PrefabSetupData(14, 5, spawnTime, 1.5f, false), new VikingSpawnPoint.PrefabSetupData(1, 8, spawnTime, 1.5f, false, 14), new VikingSpawnPoint.PrefabSetupData(2, 6, spawnTime, 1.5f, false, 0), new VikingSpawnPoint.PrefabSetupData(3, 4, spawnTime, 1.5f, false, 14),
						});
						scene.SetProgressBarTime(spawnTime, 0.85f);
						// Yielding the Coroutine from StartCoroutine suspends this level until
						// that wait coroutine finishes, not just for one frame.
						return Yield(2, scene.StartCoroutine(SceneDefs.instance.WaitForCharSpawnEndAndThreatLEqual(2f)));
					case 2:
						// The bar covers the carrier's random delay of at most 3s plus the pick
						// window that case 3 waits out.
						scene.SetProgressBarTime(SceneDefs.g_WaitForPickTime + 3f, 0.9f);
						return Yield(3, scene.StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(UnityEngine.Random.Range(1.5f, 3f), new Box.Reward[1] { Box.Reward.SILVER_COIN }, scene.ComputeBoxCarrierSpeedMult())));
					case 3:
						return Yield(4, new WaitForSeconds(SceneDefs.g_WaitForPickTime));
					case 4:
						VikingSpawnPoint.instance.SpawnRamEx(4, VikingSpawnPoint.VikingType.WEAK_WARRIOR);
						WaveSpawner.instance.SpawnWarriorWave(new WaveSpawner.WaveData(0, 6, 0, 0, 0, 0, 0, 0, PickObjMgr.PickObjectPropType.PICK_OBJ_NONE, -1f, 0f, 0.5f, 0f));
						// FINAL_WAVE is set right after spawning, while the last 3s of the bar are
						// still filling.
						scene.SetProgressBarTime(3f, 1f);
						scene.assaultState = AssaultState.FINAL_WAVE;
						// Sets state 1 and returns false so the coroutine ends here. Any later
						// MoveNext falls into case 1 and does nothing.
						YieldDefault(1);
						return false;
					// The finished state. Calling MoveNext again returns false and never re-runs
					// setup or spawns.
					case 1:
						return false;
				}
			}
		}
	}

	[Serializable]
	internal sealed class ShieldRamWaveGenerator : GenericGenerator<YieldInstruction>
	{
		internal SpringScene scene;

		public ShieldRamWaveGenerator(SpringScene self_)
		{
			scene = self_;
		}

		public override IEnumerator<YieldInstruction> GetEnumerator()
		{
			return new ShieldRamWaveEnumerator(scene);
		}

		[Serializable]
		internal sealed class ShieldRamWaveEnumerator : GenericGeneratorEnumerator<YieldInstruction>, IEnumerator
		{
			internal float spawnTime;
			internal WaveSpawner.WaveData finalWave;
			internal SpringScene scene;

			public ShieldRamWaveEnumerator(SpringScene self_)
			{
				scene = self_;
			}

			public override bool MoveNext()
			{
				// Held as a float and passed as (int)maxSpawnCount, which gives 1.
				float maxSpawnCount = 1f;
				switch (_state)
				{
					default:
						scene.InitTransientStats();
						scene.DefRockSetup();
						// An empty float[2] is two zeros.
						scene.StartCoroutine(scene.AutoWarriorWave(20f, new WaveSpawner.WaveData[] { new WaveSpawner.WaveData(4, 0, 1, 0, 0, 0, 0, 0, PickObjMgr.PickObjectPropType.PICK_OBJ_NONE, -1f, 0f, 0.5f, 0f), new WaveSpawner.WaveData(4, 0, 1, 0, 0, 0, 0, 0, PickObjMgr.PickObjectPropType.PICK_OBJ_COIN_SILVER, -1f, 0f, 0.5f, 0f) }, new float[2] { 20f, 20f }, new float[2]));
						// The vehicle spawn is set up once, apart from the per-prefab timing used
						// for foot spawns.
						VikingSpawnPoint.instance.SetupVehicleSpawn(VikingSpawnPoint.VehicleType.SHIELD, false, 35f, 35f, (int)maxSpawnCount);
						spawnTime = 50f;
						VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[]
						{
							new VikingSpawnPoint.PrefabSetupData(8, 8, spawnTime, 1.5f, false), new VikingSpawnPoint.PrefabSetupData(1, 5, spawnTime, 1.5f, false, 8), new VikingSpawnPoint.PrefabSetupData(2, 4, spawnTime, 1.5f, false, 0), new VikingSpawnPoint.PrefabSetupData(3, 5, spawnTime, 1.5f, false, 14),
						});
						scene.SetProgressBarTime(spawnTime, 0.75f);
						// The first argument reuses spawnTime and the threat threshold is 0. The
						// next phase waits for both the timed spawns and a cleared field.
						return Yield(2, scene.StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(spawnTime, 0f)));
					case 2:
						VikingSpawnPoint.instance.SpawnVehicle(3);
						// A 0s delay makes the carrier appear immediately, together with the
						// vehicle above.
						scene.StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(0f, new Box.Reward[1] { Box.Reward.TRIPLE_ARROW }, scene.ComputeBoxCarrierSpeedMult()));
						// The pick window plus 4s gives the player time to collect the reward
						// before the final wave.
						return Yield(3, new WaitForSeconds(SceneDefs.g_WaitForPickTime + 4f));
					case 3:
						// The bar is filled from finalWave.TimeEstimation() before spawning, so it
						// ends as the wave's estimated duration runs out.
						finalWave = new WaveSpawner.WaveData(4, 0, 16, 0, 0, 0, 0, 0, PickObjMgr.PickObjectPropType.PICK_OBJ_COIN_GOLD, 6f, 0f, 0.5f, 0f);
						scene.SetProgressBarTime(finalWave.TimeEstimation(), 1f);
						WaveSpawner.instance.SpawnWarriorWave(finalWave);
						scene.assaultState = AssaultState.FINAL_WAVE;
						YieldDefault(1);
						return false;
					case 1:
						return false;
				}
			}
		}
	}

	[Serializable]
	internal sealed class ChampionWaveGenerator : GenericGenerator<YieldInstruction>
	{
		internal SpringScene scene;

		public ChampionWaveGenerator(SpringScene self_)
		{
			scene = self_;
		}

		public override IEnumerator<YieldInstruction> GetEnumerator()
		{
			return new ChampionWaveEnumerator(scene);
		}

		[Serializable]
		internal sealed class ChampionWaveEnumerator : GenericGeneratorEnumerator<YieldInstruction>, IEnumerator
		{
			internal float[] waveDelays;
			internal WaveSpawner.WaveData[] waves;
			internal WaveSpawner.WaveData finalWave;
			internal SpringScene scene;

			public ChampionWaveEnumerator(SpringScene self_)
			{
				scene = self_;
			}

			public override bool MoveNext()
			{
				float maxSpawnCount = 1f;
				switch (_state)
				{
					default:
						scene.DefRockSetup();
						scene.StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(UnityEngine.Random.Range(15f, 30f), new Box.Reward[1] { Box.Reward.GOLD_COIN }, scene.ComputeBoxCarrierSpeedMult()));
						// The vehicle entry uses a 0f value where foot entries use 1.5f, in every
						// level here.
						VikingSpawnPoint.instance.SetupVehiclePrefabsEx(new VikingSpawnPoint.PrefabSetupData[]
						{
							new VikingSpawnPoint.PrefabSetupData(3, 6, 55f, 0f, false),
						});
						VikingSpawnPoint.instance.SetupVehicleSpawn(VikingSpawnPoint.VehicleType.SHIELD, false, 35f, 35f, (int)maxSpawnCount);
						VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[]
						{
							new VikingSpawnPoint.PrefabSetupData(14, 10, 65f, 1.5f, false), new VikingSpawnPoint.PrefabSetupData(0, 5, 65f, 1.5f, false), new VikingSpawnPoint.PrefabSetupData(8, 8, 65f, 1.5f, false), new VikingSpawnPoint.PrefabSetupData(9, 4, 65f, 1.5f, false),
						});
						waveDelays = new float[3] { 20f, 20f, 20f };
						waves = new WaveSpawner.WaveData[]
						{
							new WaveSpawner.WaveData(3, 0, 2, 0, 0, 0, 0, 0, PickObjMgr.PickObjectPropType.PICK_OBJ_COIN_SILVER, -1f, 0f, 0.5f, 0f), new WaveSpawner.WaveData(3, 0, 2, 0, 0, 0, 0, 0, PickObjMgr.PickObjectPropType.PICK_OBJ_COIN_SILVER, -1f, 0f, 0.5f, 0f), new WaveSpawner.WaveData(3, 0, 2, 0, 0, 0, 0, 0, PickObjMgr.PickObjectPropType.PICK_OBJ_COIN_GOLD, -1f, 0f, 0.5f, 0f),
						};
						// The bar is sized from the same waves array that is passed to
						// AutoWarriorWave below, so the two stay matched.
						VikingSpawnPoint.instance.SetProgressBarWaves(waves, 0.75f);
						// AutoWarriorWave is started and not awaited. The threat wait on the next
						// line is what paces this level.
						scene.StartCoroutine(scene.AutoWarriorWave(20f, waves, waveDelays, new float[3]));
						// The wait is tied to the same waveDelays that drive AutoWarriorWave,
						// ending 1.5s before the computed total. Changing one array without the
						// other puts the power-arrow carrier out of step with the waves.
						return Yield(2, scene.StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(SceneDefs.ComputeWarriorWaveDelay(waveDelays) - 1.5f, 0f)));
					case 2:
						scene.StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(0.05f, new Box.Reward[1] { Box.Reward.POWER_ARROW }, scene.ComputeBoxCarrierSpeedMult()));
						return Yield(3, new WaitForSeconds(SceneDefs.g_WaitForPickTime));
					case 3:
						finalWave = new WaveSpawner.WaveData(6, 0, 8, 4, 0, 0, 0, 0, PickObjMgr.PickObjectPropType.PICK_OBJ_NONE, -1f, 0f, 0.5f, 0f);
						// Same pattern as ShieldRamWave: the bar duration comes from the wave it
						// precedes.
						scene.SetProgressBarTime(finalWave.TimeEstimation(), 1f);
						WaveSpawner.instance.SpawnWarriorWave(finalWave);
						scene.assaultState = AssaultState.FINAL_WAVE;
						YieldDefault(1);
						return false;
					case 1:
						return false;
				}
			}
		}
	}

	[Serializable]
	internal sealed class RamWaveGenerator : GenericGenerator<WaitForSeconds>
	{
		internal SpringScene scene;

		public RamWaveGenerator(SpringScene self_)
		{
			scene = self_;
		}

		public override IEnumerator<WaitForSeconds> GetEnumerator()
		{
			return new RamWaveEnumerator(scene);
		}

		[Serializable]
		internal sealed class RamWaveEnumerator : GenericGeneratorEnumerator<WaitForSeconds>, IEnumerator
		{
			internal SpringScene scene;

			public RamWaveEnumerator(SpringScene self_)
			{
				scene = self_;
			}

			public override bool MoveNext()
			{
				switch (_state)
				{
					default:
						scene.DefRockSetup();
						// Nothing spawns for the first 10s of this level; only rocks are active.
						return Yield(2, new WaitForSeconds(10f));
					case 2:
						VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[]
						{
							new VikingSpawnPoint.PrefabSetupData(8, 30, 50f, 1.5f, false), new VikingSpawnPoint.PrefabSetupData(9, 7, 50f, 1.5f, false),
						});
						// The waves run in their own coroutine. The next lines set FINAL_WAVE
						// right away instead of after these waves finish.
						scene.StartCoroutine(scene.AutoWarriorWave(20f, new WaveSpawner.WaveData[] { new WaveSpawner.WaveData(4, 0, 0, 0, 0, 0, 0, 0, PickObjMgr.PickObjectPropType.PICK_OBJ_COIN_SILVER, 6f, 0f, 0.5f, 0f), new WaveSpawner.WaveData(4, 0, 0, 0, 0, 0, 0, 0, PickObjMgr.PickObjectPropType.PICK_OBJ_COIN_SILVER, 6f, 0f, 0.5f, 0f), new WaveSpawner.WaveData(4, 0, 0, 0, 0, 0, 0, 0, PickObjMgr.PickObjectPropType.PICK_OBJ_COIN_SILVER, 6f, 0f, 0.5f, 0f) }, new float[3] { 20f, 20f, 20f }, new float[3]));
						// The bar time is a fixed value and is not derived from the waves above.
						// Retune it if the delays or counts change.
						scene.SetProgressBarTime(53f, 1f);
						scene.assaultState = AssaultState.FINAL_WAVE;
						YieldDefault(1);
						return false;
					case 1:
						return false;
				}
			}
		}
	}

	[Serializable]
	internal sealed class CompositeWaveGenerator : GenericGenerator<YieldInstruction>
	{
		internal SpringScene scene;

		public CompositeWaveGenerator(SpringScene self_)
		{
			scene = self_;
		}

		public override IEnumerator<YieldInstruction> GetEnumerator()
		{
			return new CompositeWaveEnumerator(scene);
		}

		[Serializable]
		internal sealed class CompositeWaveEnumerator : GenericGeneratorEnumerator<YieldInstruction>, IEnumerator
		{
			internal float vehicleTime;
			internal float waitTime;
			internal float spawnTime;
			internal WaveSpawner.WaveData[] finalWaves;
			internal SpringScene scene;

			public CompositeWaveEnumerator(SpringScene self_)
			{
				scene = self_;
			}

			public override bool MoveNext()
			{
				switch (_state)
				{
					default:
						scene.SetProgressBarTime(80f, 0.8f);
						scene.DefRockSetup();
						// RANDOM_FROM_LIST picks entries at random instead of cycling, so wind
						// changes vary between plays.
						scene.SetWindDataList(new WindData[] { new WindData(WindType.SOFT_BREEZE, 3f, 4f), new WindData(WindType.TO_FORTRESS_SOFT, 8f, 12f) }, ListChangeMode.RANDOM_FROM_LIST);
						scene.StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(UnityEngine.Random.Range(4f, 5f), new Box.Reward[1] { Box.Reward.SILVER_COIN }, scene.ComputeBoxCarrierSpeedMult()));
						vehicleTime = 40f;
						waitTime = 20f;
						// Set before the vehicle setup so pushers from this level drop silver.
						VikingSpawnPoint.instance.pusherPickObj = PickObjMgr.PickObjectPropType.PICK_OBJ_COIN_SILVER;
						VikingSpawnPoint.instance.SetupVehiclePrefabsEx(new VikingSpawnPoint.PrefabSetupData[]
						{
							new VikingSpawnPoint.PrefabSetupData(3, 4, vehicleTime, 0f, false),
						});
						return Yield(2, new WaitForSeconds(waitTime));
					case 2:
						// Vehicles were set up over vehicleTime seconds starting waitTime seconds
						// earlier. For example, 40 - 20 = 20s, so foot spawns end when the vehicle
						// window ends.
						spawnTime = vehicleTime - waitTime;
						VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[]
						{
							new VikingSpawnPoint.PrefabSetupData(0, 10, spawnTime, 1.5f, false), new VikingSpawnPoint.PrefabSetupData(8, 5, spawnTime, 1.5f, false), new VikingSpawnPoint.PrefabSetupData(9, 2, spawnTime, 1.5f, false),
						});
						// Waits until that shared window closes plus 13s. With the current values
						// this is 20 + 13 = 33s.
						return Yield(3, new WaitForSeconds(spawnTime + 13f));
					case 3:
						return Yield(4, scene.StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(0f, new Box.Reward[1] { Box.Reward.SILVER_COIN }, scene.ComputeBoxCarrierSpeedMult())));
					case 4:
						// The pick window plus 6.5s passes before the vehicle spawn in case 5.
						return Yield(5, new WaitForSeconds(SceneDefs.g_WaitForPickTime + 6.5f));
					case 5:
						VikingSpawnPoint.instance.SpawnVehicle(12);
						return Yield(6, new WaitForSeconds(waitTime));
					case 6:
						finalWaves = new WaveSpawner.WaveData[]
						{
							new WaveSpawner.WaveData(5, 8, 4, 0, 0, 0, 0, 0, PickObjMgr.PickObjectPropType.PICK_OBJ_COIN_SILVER, -1f, 0f, 0.5f, 0f),
						};
						// This array duplicates the wave passed to AutoWarriorWave below. Both
						// must change together or the bar no longer matches the wave.
						VikingSpawnPoint.instance.SetProgressBarWavesTime(finalWaves, 1f);
						// Unlike RamWave, the final wave is awaited here. FINAL_WAVE is set only
						// after AutoWarriorWave returns.
						return Yield(7, scene.StartCoroutine(scene.AutoWarriorWave(new WaveSpawner.WaveData[]
						{
							new WaveSpawner.WaveData(5, 8, 4, 0, 0, 0, 0, 0, PickObjMgr.PickObjectPropType.PICK_OBJ_COIN_SILVER, -1f, 0f, 0.5f, 0f)
						}, new float[1], new float[1] { 0.25f })));
					case 7:
						scene.assaultState = AssaultState.FINAL_WAVE;
						YieldDefault(1);
						return false;
					case 1:
						return false;
				}
			}
		}
	}

	[Serializable]
	internal sealed class GoalRewardGenerator : GenericGenerator<YieldInstruction>
	{
		internal SpringScene scene;

		public GoalRewardGenerator(SpringScene self_)
		{
			scene = self_;
		}

		public override IEnumerator<YieldInstruction> GetEnumerator()
		{
			return new GoalRewardEnumerator(scene);
		}

		[Serializable]
		internal sealed class GoalRewardEnumerator : GenericGeneratorEnumerator<YieldInstruction>, IEnumerator
		{
			internal GameObject goalObject;
			internal GoalObstacle goalObstacle;
			internal float duration;
			internal VikingSpawnPoint.PrefabSetupData[] finalPrefabs;
			internal SpringScene scene;

			public GoalRewardEnumerator(SpringScene self_)
			{
				scene = self_;
			}

			public override bool MoveNext()
			{
				switch (_state)
				{
					default:
						scene.DefRockSetup();
						goalObject = GameObject.Find("Goal_Vikings_Obstacle");
						goalObstacle = null;
						if (goalObject)
						{
							goalObstacle = goalObject.GetComponent(typeof(GoalObstacle)) as GoalObstacle;
							// Negative stage or level indices mean no level data applies, and the
							// table lookup is skipped.
							if (goalObstacle && GlobalObj.instance.currentStageIndex >= 0 && GlobalObj.instance.currentLevelIndex >= 0)
							{
								// maxGoalCount is overwritten only when the object, the component
								// and both indices are present. Otherwise the scene value is kept.
								goalObstacle.maxGoalCount = ConstData.instance.stageData[GlobalObj.instance.currentStageIndex].levelData[GlobalObj.instance.currentLevelIndex].starData[0].count;
							}
						}
						// From here until case 3, every regular warrior carries a silver coin.
						VikingSpawnPoint.instance.SetType2Reward(VikingSpawnPoint.VikingType.REGULAR_WARRIOR, PickObjMgr.PickObjectPropType.PICK_OBJ_COIN_SILVER);
						duration = 60f;
						VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[]
						{
							new VikingSpawnPoint.PrefabSetupData(0, 4, duration, 1.5f, false), new VikingSpawnPoint.PrefabSetupData(8, 50, duration, 1.5f, false), new VikingSpawnPoint.PrefabSetupData(9, 4, duration, 1.5f, false),
						});
						scene.SetProgressBarTime(duration, 0.9f);
						return Yield(2, new WaitForSeconds(duration));
					case 2:
						// goalObstacle stays null if "Goal_Vikings_Obstacle" is absent. The level
						// still proceeds to the threat wait and final wave.
						if (goalObstacle)
						{
							// Ends goal counting when the timed phase ends, before waiting for
							// remaining attackers to clear.
							goalObstacle.MatchEnd();
						}
						// A threshold of 0 waits until no threat remains on the field before the
						// final phase.
						return Yield(3, scene.StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(0f, 0f)));
					case 3:
						// Clears the regular-warrior reward set at the start so the final spawns
						// drop nothing.
						VikingSpawnPoint.instance.SetType2Reward(VikingSpawnPoint.VikingType.REGULAR_WARRIOR, PickObjMgr.PickObjectPropType.PICK_OBJ_NONE);
						finalPrefabs = new VikingSpawnPoint.PrefabSetupData[]
						{
							new VikingSpawnPoint.PrefabSetupData(1, 4, 4f, 0.5f, false),
						};
						VikingSpawnPoint.instance.SetupPrefabsEx(finalPrefabs);
						// The bar is computed from the same finalPrefabs array that is spawned, so
						// the two cannot drift apart.
						VikingSpawnPoint.instance.SetProgressBarTimeEx(finalPrefabs, 1f);
						scene.assaultState = AssaultState.FINAL_WAVE;
						YieldDefault(1);
						return false;
					case 1:
						return false;
				}
			}
		}
	}

	[Serializable]
	internal sealed class GoalCactusGenerator : GenericGenerator<YieldInstruction>
	{
		internal SpringScene scene;

		public GoalCactusGenerator(SpringScene self_)
		{
			scene = self_;
		}

		public override IEnumerator<YieldInstruction> GetEnumerator()
		{
			return new GoalCactusEnumerator(scene);
		}

		[Serializable]
		internal sealed class GoalCactusEnumerator : GenericGeneratorEnumerator<YieldInstruction>, IEnumerator
		{
			internal GameObject goalObject;
			internal GoalObstacle goalObstacle;
			internal float duration;
			internal SpringScene scene;

			public GoalCactusEnumerator(SpringScene self_)
			{
				scene = self_;
			}

			public override bool MoveNext()
			{
				switch (_state)
				{
					default:
						goalObject = GameObject.Find("Goal_Vikings_Obstacle");
						goalObstacle = null;
						if (goalObject)
						{
							goalObstacle = goalObject.GetComponent(typeof(GoalObstacle)) as GoalObstacle;
							if (goalObstacle && GlobalObj.instance.currentStageIndex >= 0 && GlobalObj.instance.currentLevelIndex >= 0)
							{
								goalObstacle.maxGoalCount = ConstData.instance.stageData[GlobalObj.instance.currentStageIndex].levelData[GlobalObj.instance.currentLevelIndex].starData[0].count;
							}
						}
						// SEQUENCE_LOOP over five entries gives one cactus in every five rocks, in
						// a fixed order.
						scene.SetRockDataList(new RockData[] { new RockData(Rock.RockType.CACTUS, 0), new RockData(Rock.RockType.STANDARD_ROCK, 0), new RockData(Rock.RockType.STANDARD_ROCK, 0), new RockData(Rock.RockType.STANDARD_ROCK, 0), new RockData(Rock.RockType.STANDARD_ROCK, 0) }, ListChangeMode.SEQUENCE_LOOP);
						scene.StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(UnityEngine.Random.Range(12f, 16f), new Box.Reward[1] { Box.Reward.SILVER_COIN }, scene.ComputeBoxCarrierSpeedMult()));
						// Set before the vehicle setup so every ram from this level drops silver.
						VikingSpawnPoint.instance.ramPickObj = PickObjMgr.PickObjectPropType.PICK_OBJ_COIN_SILVER;
						duration = 65f;
						VikingSpawnPoint.instance.SetupVehiclePrefabsEx(new VikingSpawnPoint.PrefabSetupData[]
						{
							new VikingSpawnPoint.PrefabSetupData(3, 3, duration, 0f, false),
						});
						VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[]
						{
							new VikingSpawnPoint.PrefabSetupData(8, 50, duration, 1.5f, false), new VikingSpawnPoint.PrefabSetupData(1, 5, duration, 1.5f, false, 8),
						});
						scene.SetProgressBarTime(duration, 1f);
						return Yield(2, new WaitForSeconds(duration));
					case 2:
						if (goalObstacle)
						{
							goalObstacle.MatchEnd();
						}
						return Yield(3, scene.StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(0f, 0f)));
					case 3:
						scene.assaultState = AssaultState.FINAL_WAVE;
						YieldDefault(1);
						return false;
					case 1:
						return false;
				}
			}
		}
	}

	[Serializable]
	internal sealed class GoalCamouflageGenerator : GenericGenerator<YieldInstruction>
	{
		internal SpringScene scene;

		public GoalCamouflageGenerator(SpringScene self_)
		{
			scene = self_;
		}

		public override IEnumerator<YieldInstruction> GetEnumerator()
		{
			return new GoalCamouflageEnumerator(scene);
		}

		[Serializable]
		internal sealed class GoalCamouflageEnumerator : GenericGeneratorEnumerator<YieldInstruction>, IEnumerator
		{
			internal GameObject goalObject;
			internal GoalObstacle goalObstacle;
			internal float duration;
			internal SpringScene scene;

			public GoalCamouflageEnumerator(SpringScene self_)
			{
				scene = self_;
			}

			public override bool MoveNext()
			{
				switch (_state)
				{
					default:
						goalObject = GameObject.Find("Goal_Vikings_Obstacle");
						goalObstacle = null;
						if (goalObject)
						{
							goalObstacle = goalObject.GetComponent(typeof(GoalObstacle)) as GoalObstacle;
							if (goalObstacle && GlobalObj.instance.currentStageIndex >= 0 && GlobalObj.instance.currentLevelIndex >= 0)
							{
								goalObstacle.maxGoalCount = ConstData.instance.stageData[GlobalObj.instance.currentStageIndex].levelData[GlobalObj.instance.currentLevelIndex].starData[0].count;
							}
						}
						scene.DefRockSetup();
						scene.StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(UnityEngine.Random.Range(32f, 45f), new Box.Reward[1] { Box.Reward.SILVER_COIN }, scene.ComputeBoxCarrierSpeedMult()));
						// Set before the vehicle setup so every ram from this level drops gold.
						VikingSpawnPoint.instance.ramPickObj = PickObjMgr.PickObjectPropType.PICK_OBJ_COIN_GOLD;
						duration = 65f;
						// Camouflage setup happens before spawn setup, so the attackers configured
						// below are spawned with it active.
						scene.InitCamouflage(10, SpringScene.springDayCamouflage);
						VikingSpawnPoint.instance.SetupVehiclePrefabsEx(new VikingSpawnPoint.PrefabSetupData[]
						{
							new VikingSpawnPoint.PrefabSetupData(4, 3, duration, 0f, false),
						});
						VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[]
						{
							new VikingSpawnPoint.PrefabSetupData(8, 42, duration, 1.5f, false), new VikingSpawnPoint.PrefabSetupData(2, 2, duration, 1.5f, false, 8),
						});
						// The bar runs 5s past the timed wait, leaving room for the
						// threat-clearing phase that follows.
						scene.SetProgressBarTime(duration + 5f, 1f);
						return Yield(2, new WaitForSeconds(duration));
					case 2:
						if (goalObstacle)
						{
							goalObstacle.MatchEnd();
						}
						return Yield(3, scene.StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(0f, 0f)));
					case 3:
						scene.assaultState = AssaultState.FINAL_WAVE;
						YieldDefault(1);
						return false;
					case 1:
						return false;
				}
			}
		}
	}

}
