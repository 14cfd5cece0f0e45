/*
 * Scripts one autumn level's Viking assaults as coroutines that configure rocks, wind, spawn
 * prefabs and the progress bar, then wait for spawners or threat checks before setting
 * assaultState to FINAL_WAVE. Assault39 and Assault40 are plain iterator methods. The nested
 * generator classes do the same work as explicit state machines: each MoveNext call runs one step
 * and yields the next wait. Every generator and enumerator holds the owning AutumnScene in self,
 * because the scene methods and StartCoroutine calls it makes need that instance. The shared
 * singletons VikingSpawnPoint.instance and SceneDefs.instance must exist before any assault runs.
 */
#pragma warning disable 109
#pragma warning disable 168
#pragma warning disable 219
#pragma warning disable 618
using System;
using UnityEngine;
using Boo.Lang;
using System.Collections;
using System.Collections.Generic;
public partial class AutumnScene : TutorialScene
{
	/// <summary>
	/// Runs a vehicle assault: six ram-type vehicles, then two transports, then waits until threat
	/// drops before the final wave.
	/// </summary>
	public virtual IEnumerator Assault39()
	{
		VikingSpawnPoint.VehicleType[] ramList = new VikingSpawnPoint.VehicleType[]{VikingSpawnPoint.VehicleType.RAM_MACHINE_03, VikingSpawnPoint.VehicleType.RAM_MACHINE_02, VikingSpawnPoint.VehicleType.RAM_MACHINE_02, VikingSpawnPoint.VehicleType.RHINO, VikingSpawnPoint.VehicleType.RAM_MACHINE, VikingSpawnPoint.VehicleType.RHINO};
		VikingSpawnPoint.VehicleType[] transportList = new VikingSpawnPoint.VehicleType[]{VikingSpawnPoint.VehicleType.TRANSPORT_02, VikingSpawnPoint.VehicleType.TRANSPORT_08_SPIKY};
		// The vehicle count given to the bar is 6 + 2 = 8, taken from the array lengths, so adding
		// a vehicle to either list updates it.
		ProgressBarStateData progressState = base.AddProgressBarState();
		// AddProgressBarState may yield null, in which case vehicle counting is skipped but the
		// rest of the assault still runs.
		if (!Boo.Lang.Runtime.RuntimeServices.EqualityOperator(progressState, null))
		{
			progressState.StartVehicleCount(((System.Array)ramList).Length + ((System.Array)transportList).Length, 1f);
		}
		// One local feeds both the progress bar and every prefab entry below, so edit it here
		// rather than in each call.
		float remainingTime = 60;
		base.SetProgressBarTime(remainingTime, 1f);
		// The obstacle is optional: if no object with this name exists, or it lacks the component,
		// the assault proceeds without touching it.
		GameObject obstacleGO = GameObject.Find("Catapult_Obstacle");
		CatapultObstacle catapultObstacle = null;
		if (obstacleGO != null)
		{
			catapultObstacle = (CatapultObstacle)obstacleGO.GetComponent(typeof(CatapultObstacle));
			// Unity's implicit bool check on a component is false for both null and destroyed
			// objects.
			if (catapultObstacle)
			{
				catapultObstacle.acceptsVikings = false;
			}
		}
		base.DefRockSetup();
		// Two wind entries, each with a pair of numbers, from which a random one is picked
		// whenever the wind changes.
		base.SetWindDataList(new WindData[]{new WindData(WindType.TO_FORTRESS_STRONG, 12f, 15f), new WindData(WindType.TO_FORTRESS_HURICANE, 6f, 8f)}, ListChangeMode.RANDOM_FROM_LIST);
		VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[]{new VikingSpawnPoint.PrefabSetupData(0, 20, remainingTime, 1f, false), new VikingSpawnPoint.PrefabSetupData(8, 10, remainingTime, 1f, false), new VikingSpawnPoint.PrefabSetupData(10, 5, remainingTime, 1f, false), new VikingSpawnPoint.PrefabSetupData(9, 5, remainingTime, 1f, false), new VikingSpawnPoint.PrefabSetupData(2, 6, remainingTime, 1f, false), new VikingSpawnPoint.PrefabSetupData(3, 4, remainingTime, 1f, false), new VikingSpawnPoint.PrefabSetupData(1, 2, remainingTime, 1f, false)});
		// Yielding on StartCoroutine makes this method wait until the ram spawner finishes before
		// transports begin, so the two groups never overlap.
		yield return StartCoroutine(VehicleSpawner(ramList, 8f, 10f, 10f));
		yield return StartCoroutine(VehicleSpawner(transportList, 25f, 10f, 10f));
		// Only after both spawners finish does the threat wait start.
		yield return StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(0, 0));
		// Reached only when the threat wait above completes.
		base.assaultState = AssaultState.FINAL_WAVE;
	}

	/// <summary>
	/// Starts an eight-vehicle assault whose spawner runs alongside the threat wait rather than
	/// before it.
	/// </summary>
	public virtual IEnumerator Assault40()
	{
		base.DefRockSetup();
		base.SetWindDataList(new WindData[]{new WindData(WindType.TO_FORTRESS_STRONG, 6f, 8f), new WindData(WindType.TO_FORTRESS_HURICANE, 12f, 15f)}, ListChangeMode.RANDOM_FROM_LIST);
		// Its length, 8, is also the vehicle count handed to the progress bar.
		VikingSpawnPoint.VehicleType[] vehicleList = new VikingSpawnPoint.VehicleType[]{VikingSpawnPoint.VehicleType.SHIELD_3X, VikingSpawnPoint.VehicleType.TRANSPORT_01, VikingSpawnPoint.VehicleType.TRANSPORT_02, VikingSpawnPoint.VehicleType.WAR_MACHINE, VikingSpawnPoint.VehicleType.TRANSPORT_06_SHIP, VikingSpawnPoint.VehicleType.TRANSPORT_05, VikingSpawnPoint.VehicleType.TOWER_MID_WEAK, VikingSpawnPoint.VehicleType.TOWER_LARGE_STRONG};
		ProgressBarStateData progressState = base.AddProgressBarState();
		if (!Boo.Lang.Runtime.RuntimeServices.EqualityOperator(progressState, null))
		{
			progressState.StartVehicleCount(((System.Array)vehicleList).Length, 1f);
		}
		// Shared by the bar, all eight prefab entries and the threat wait below.
		float remainingTime = 75;
		base.SetProgressBarTime(remainingTime, 1f);
		VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[]{new VikingSpawnPoint.PrefabSetupData(0, 30, remainingTime, 1f, false), new VikingSpawnPoint.PrefabSetupData(8, 15, remainingTime, 1f, false), new VikingSpawnPoint.PrefabSetupData(10, 10, remainingTime, 1f, false), new VikingSpawnPoint.PrefabSetupData(9, 7, remainingTime, 1f, false), new VikingSpawnPoint.PrefabSetupData(11, 4, remainingTime, 1f, false), new VikingSpawnPoint.PrefabSetupData(2, 7, remainingTime, 1f, false), new VikingSpawnPoint.PrefabSetupData(3, 5, remainingTime, 1f, false), new VikingSpawnPoint.PrefabSetupData(1, 2, remainingTime, 1f, false)});
		// Started without yield, so the spawner runs in the background and the method moves
		// straight on to the threat wait.
		StartCoroutine_Auto(VehicleSpawner(vehicleList, 25f, 10f, 10f));
		base.SetProgressBarTime(remainingTime, 1f);
		// Unlike Assault39, the first argument is remainingTime (75) rather than 0.
		yield return StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(remainingTime, 0));
		base.assaultState = AssaultState.FINAL_WAVE;
	}
	/// <summary>
	/// Assault that sets up one spawn wave, adds two more prefab types twenty seconds in, waits for
	/// threat to clear, then runs a larger wave through DefSpawnAllWaves.
	/// </summary>
	[System.Serializable]
	internal sealed class StagedWaveAssault : GenericGenerator<YieldInstruction>
	{
		/// <summary>
		/// Owning scene whose methods and StartCoroutine each step calls.
		/// </summary>
		internal AutumnScene self;
		public StagedWaveAssault(AutumnScene self_)
		{
			self = self_;
		}

		/// <summary>
		/// Each call returns a fresh enumerator, so every enumeration of the generator starts again
		/// from its first step.
		/// </summary>
		public override IEnumerator<YieldInstruction> GetEnumerator()
		{
			return new AutumnScene.StagedWaveAssault.StagedWaveAssaultEnumerator(self);
		}
		/// <summary>
		/// State machine for the staged assault; _state picks which step MoveNext runs next, and
		/// the fields keep values alive between steps.
		/// </summary>
		[System.Serializable]
		internal sealed class StagedWaveAssaultEnumerator : GenericGeneratorEnumerator<YieldInstruction>, IEnumerator
		{
			/// <summary>
			/// Time value passed to prefab setups and the progress bar; set to 30 in the first step
			/// and 50 in the third.
			/// </summary>
			internal float waveTime;
			/// <summary>
			/// Seconds to wait after the first setup before adding the second prefab group.
			/// </summary>
			internal float waitTime;
			internal AutumnScene self;
			public StagedWaveAssaultEnumerator(AutumnScene self_)
			{
				self = self_;
			}

			/// <summary>
			/// Runs one step per call: Yield stores the next state number and the instruction for
			/// the scheduler to wait on, while a false return ends the coroutine.
			/// </summary>
			public override bool MoveNext()
			{
				switch (_state)
				{
				// First step: rocks, a 30-second wave of three prefab types, the progress bar at
				// 0.33, then a 20-second wait.
				default:
				{
					self.DefRockSetup();
					waveTime = 30f;
					VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[]{new VikingSpawnPoint.PrefabSetupData(8, 10, waveTime, 1f, false), new VikingSpawnPoint.PrefabSetupData(0, 7, waveTime, 1f, false), new VikingSpawnPoint.PrefabSetupData(9, 3, waveTime, 1.5f, false)});
					waitTime = 20f;
					self.SetProgressBarTime(waveTime, 0.33f);
					// The 20-second wait is shorter than the 30-second waveTime, so the second
					// group is added while the first wave's time is still running.
					return Yield(2, new WaitForSeconds(waitTime));
				}
				// Keeps waveTime at 30 for the added group, then waits on a coroutine that
				// finishes once threat reaches 0.
				case 2:
				{
					VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[]{new VikingSpawnPoint.PrefabSetupData(13, 5, waveTime, 1f, false), new VikingSpawnPoint.PrefabSetupData(5, 5, waveTime, 1f, false)});
					return Yield(3, self.StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(0, 0)));
				}
				// Larger 50-second wave; the progress bar now goes to 1 with the new time.
				case 3:
				{
					waveTime = 50f;
					VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[]{new VikingSpawnPoint.PrefabSetupData(8, 12, waveTime, 1f, false), new VikingSpawnPoint.PrefabSetupData(0, 12, waveTime, 1f, false), new VikingSpawnPoint.PrefabSetupData(9, 5, waveTime, 1.5f, false)});
					self.SetProgressBarTime(waveTime, 1f);
					return Yield(4, self.StartCoroutine(self.DefSpawnAllWaves()));
				}
				// Marks the final wave and moves to state 1 so later MoveNext calls return false
				// at once.
				case 4:
				{
					self.assaultState = AssaultState.FINAL_WAVE;
					YieldDefault(1);
					return false;
				}
				// Terminal state reached through YieldDefault(1).
				case 1:
				{
					return false;
				}
				}
			}
		}
	}

	/// <summary>
	/// Assault built around a timed catapult-obstacle star: a fixed wind sequence, one immediate
	/// wave, two delayed prefab setups, and a fixed wait before the final wave.
	/// </summary>
	[System.Serializable]
	internal sealed class TimedObstacleAssault : GenericGenerator<WaitForSeconds>
	{
		internal AutumnScene self;
		public TimedObstacleAssault(AutumnScene self_)
		{
			self = self_;
		}

		public override IEnumerator<WaitForSeconds> GetEnumerator()
		{
			return new AutumnScene.TimedObstacleAssault.TimedObstacleAssaultEnumerator(self);
		}
		[System.Serializable]
		internal sealed class TimedObstacleAssaultEnumerator : GenericGeneratorEnumerator<WaitForSeconds>, IEnumerator
		{
			internal float waveTime;
			internal AutumnScene self;
			public TimedObstacleAssaultEnumerator(AutumnScene self_)
			{
				self = self_;
			}

			/// <summary>
			/// Two steps that yield WaitForSeconds, then a terminal state.
			/// </summary>
			public override bool MoveNext()
			{
				switch (_state)
				{
				// The progress bar is set to 70 before anything spawns; step 2 later resets it.
				default:
				{
					self.SetProgressBarTime(70f, 1f);
					self.DefRockSetup(false);
					// A one-element array is allocated first, so the star setup that follows,
					// which is passed index 0, has a slot to work with.
					self.starManagementData = new StartManagementData[1];
					self.SetupCatapultObstacleTimedDestructionStar("Catapult_Obstacle", 0);
					// Eight wind entries in SEQUENCE mode, played in order: to-fortress, breeze
					// and one from-fortress gust, ending on a breeze entry.
					self.SetWindDataList(new WindData[]{new WindData(WindType.TO_FORTRESS_SOFT, 10f, 10f), new WindData(WindType.SOFT_BREEZE, 10f, 10f), new WindData(WindType.TO_FORTRESS_SOFT, 10f, 10f), new WindData(WindType.SOFT_BREEZE, 10f, 10f), new WindData(WindType.FROM_FORTRESS_SOFT, 10f, 10f), new WindData(WindType.SOFT_BREEZE, 10f, 10f), new WindData(WindType.TO_FORTRESS_SOFT, 10f, 10f), new WindData(WindType.SOFT_BREEZE, 9999f, 9999f)}, ListChangeMode.SEQUENCE);
					// A single init-position entry with NO_CHANGE mode, so every spawn uses it.
					VikingSpawnPoint.instance.SetInitPosDataList(new VikingSpawnPoint.InitPosData[]{new VikingSpawnPoint.InitPosData(0, -1, -1, 0)}, ListChangeMode.NO_CHANGE);
					// Strong warriors from this spawn point yield a gold-coin pickup.
					VikingSpawnPoint.instance.SetType2Reward(VikingSpawnPoint.VikingType.STRONG_WARRIOR, PickObjMgr.PickObjectPropType.PICK_OBJ_COIN_GOLD);
					// The first wave spawns immediately, before the one-second yield.
					self.SpawnNextWave();
					return Yield(2, new WaitForSeconds(1f));
				}
				case 2:
				{
					// waveTime is overwritten to 45 two lines later before it is read; the first
					// delayed setup uses a literal 40 instead.
					waveTime = 50f;
					// Started without yield: WaitSetupPrefabsEx gets 20 as its first argument and
					// applies its two entries on its own schedule while this enumerator continues.
					self.StartCoroutine_Auto(VikingSpawnPoint.instance.WaitSetupPrefabsEx(20f, new VikingSpawnPoint.PrefabSetupData[]{new VikingSpawnPoint.PrefabSetupData(13, 12, 40f, 1f, false), new VikingSpawnPoint.PrefabSetupData(5, 12, 40f, 1f, false)}, 0f));
					waveTime = 45f;
					// Second delayed setup, first argument 30, using waveTime 45 for its three
					// entries.
					self.StartCoroutine_Auto(VikingSpawnPoint.instance.WaitSetupPrefabsEx(30f, new VikingSpawnPoint.PrefabSetupData[]{new VikingSpawnPoint.PrefabSetupData(0, 8, waveTime, 1f, false), new VikingSpawnPoint.PrefabSetupData(8, 12, waveTime, 1f, false), new VikingSpawnPoint.PrefabSetupData(9, 4, waveTime, 1f, false)}, 0f));
					// Bar time is 45 + 30 = 75.
					self.SetProgressBarTime(waveTime + 30f, 1f);
					// The enumerator waits only waveTime (45 s), so the final wave is declared
					// without waiting on the two background setups.
					return Yield(3, new WaitForSeconds(waveTime));
				}
				case 3:
				{
					self.assaultState = AssaultState.FINAL_WAVE;
					YieldDefault(1);
					return false;
				}
				case 1:
				{
					return false;
				}
				}
			}
		}
	}

	/// <summary>
	/// Assault that alternates spawn waves with scripted warrior waves and a box carrier carrying a
	/// ruby-coin reward, moving the spawn positions between steps.
	/// </summary>
	[System.Serializable]
	internal sealed class BoxCarrierAssault : GenericGenerator<Coroutine>
	{
		internal AutumnScene self;
		public BoxCarrierAssault(AutumnScene self_)
		{
			self = self_;
		}

		public override IEnumerator<Coroutine> GetEnumerator()
		{
			return new AutumnScene.BoxCarrierAssault.BoxCarrierAssaultEnumerator(self);
		}
		[System.Serializable]
		internal sealed class BoxCarrierAssaultEnumerator : GenericGeneratorEnumerator<Coroutine>, IEnumerator
		{
			/// <summary>
			/// Reused for each prefab setup: 30 first, then 15 for the two later waves.
			/// </summary>
			internal float waveTime;
			internal AutumnScene self;
			public BoxCarrierAssaultEnumerator(AutumnScene self_)
			{
				self = self_;
			}

			public override bool MoveNext()
			{
				switch (_state)
				{
				// Opening wave of nine prefab entries; the seventh passes an extra sixth argument
				// (8) that the others omit.
				default:
				{
					self.DefRockSetup();
					self.SetWindDataList(new WindData[]{new WindData(WindType.SOFT_BREEZE, 20f, 25f), new WindData(WindType.TO_FORTRESS_SOFT, 12f, 15f)}, ListChangeMode.RANDOM_FROM_LIST);
					waveTime = 30f;
					VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[]{new VikingSpawnPoint.PrefabSetupData(13, 6, waveTime, 1f, false), new VikingSpawnPoint.PrefabSetupData(5, 6, waveTime, 1f, false), new VikingSpawnPoint.PrefabSetupData(0, 3, waveTime, 1.5f, false), new VikingSpawnPoint.PrefabSetupData(8, 6, waveTime, 1.5f, false), new VikingSpawnPoint.PrefabSetupData(9, 2, waveTime, 1.5f, false), new VikingSpawnPoint.PrefabSetupData(10, 3, waveTime, 1.5f, false), new VikingSpawnPoint.PrefabSetupData(1, 3, waveTime, 1.5f, false, 8), new VikingSpawnPoint.PrefabSetupData(2, 2, waveTime, 1.5f, false), new VikingSpawnPoint.PrefabSetupData(3, 1, waveTime, 1.5f, false)});
					self.SetProgressBarTime(waveTime, 0.5f);
					// Waits until spawning ends and threat reaches 0 before the box carrier step.
					return Yield(2, self.StartCoroutine(SceneDefs.instance.WaitForCharSpawnEndAndThreatLEqual(0)));
				}
				// The box carrier coroutine is not yielded, so it runs alongside the warrior wave
				// below; its delay is a random float between 8 and 10.
				case 2:
				{
					self.StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(UnityEngine.Random.Range(8f, 10f), new Box.Reward[]{Box.Reward.RUBY_COIN}, self.ComputeBoxCarrierSpeedMult()));
					VikingSpawnPoint.instance.SetInitPosDataList(new VikingSpawnPoint.InitPosData[]{new VikingSpawnPoint.InitPosData(0, -1, -1, 0)}, ListChangeMode.NO_CHANGE);
					// A single WaveData entry; new float[1] is a one-element array holding 0, and
					// the last array holds 10.
					return Yield(3, self.StartCoroutine(self.AutoWarriorWave(new WaveSpawner.WaveData[]{new WaveSpawner.WaveData(2, 3, 0, 0, 0, 0, 0, 0, PickObjMgr.PickObjectPropType.PICK_OBJ_COIN_GOLD, -1f, 0f, 0.5f, 0f)}, new float[1], new float[]{10f})));
				}
				// Two position entries picked at random, then a 15-second wave with the bar at
				// 0.75.
				case 3:
				{
					VikingSpawnPoint.instance.SetInitPosDataList(new VikingSpawnPoint.InitPosData[]{new VikingSpawnPoint.InitPosData(-1, 3, 5, 0.5f), new VikingSpawnPoint.InitPosData(0, 1, 3, 0)}, ListChangeMode.RANDOM_FROM_LIST);
					waveTime = 15f;
					VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[]{new VikingSpawnPoint.PrefabSetupData(8, 5, waveTime, 1.5f, false), new VikingSpawnPoint.PrefabSetupData(9, 5, waveTime, 1.5f, false), new VikingSpawnPoint.PrefabSetupData(0, 5, waveTime, 1.5f, false)});
					self.SetProgressBarTime(waveTime, 0.75f);
					return Yield(4, self.StartCoroutine(SceneDefs.instance.WaitForCharSpawnEndAndThreatLEqual(0)));
				}
				// Moves spawns to a single fixed entry before the next warrior wave.
				case 4:
				{
					VikingSpawnPoint.instance.SetInitPosDataList(new VikingSpawnPoint.InitPosData[]{new VikingSpawnPoint.InitPosData(1, -1, -1, 0)}, ListChangeMode.NO_CHANGE);
					return Yield(5, self.StartCoroutine(self.AutoWarriorWave(new WaveSpawner.WaveData[]{new WaveSpawner.WaveData(1, 5, 0, 0, 0, 0, 0, 0, PickObjMgr.PickObjectPropType.PICK_OBJ_COIN_GOLD, -1f, 0f, 0.5f, 0f)}, new float[1], new float[]{10f})));
				}
				// Three position entries picked at random; bar goes to 0.98 for the last timed
				// wave.
				case 5:
				{
					VikingSpawnPoint.instance.SetInitPosDataList(new VikingSpawnPoint.InitPosData[]{new VikingSpawnPoint.InitPosData(-1, 1, 3, 0.66f), new VikingSpawnPoint.InitPosData(0, 1, 3, 0.33f), new VikingSpawnPoint.InitPosData(1, 1, 3, 0)}, ListChangeMode.RANDOM_FROM_LIST);
					waveTime = 15f;
					VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[]{new VikingSpawnPoint.PrefabSetupData(8, 5, waveTime, 1.5f, false), new VikingSpawnPoint.PrefabSetupData(9, 5, waveTime, 1.5f, false), new VikingSpawnPoint.PrefabSetupData(0, 5, waveTime, 1.5f, false)});
					self.SetProgressBarTime(waveTime, 0.98f);
					return Yield(6, self.StartCoroutine(SceneDefs.instance.WaitForCharSpawnEndAndThreatLEqual(0)));
				}
				// After threat clears, spawns one prefab of index 6, sets the bar time to 1 and
				// ends the assault.
				case 6:
				{
					VikingSpawnPoint.instance.SetInitPosDataList(new VikingSpawnPoint.InitPosData[]{new VikingSpawnPoint.InitPosData(0, 1, 3, 0)}, ListChangeMode.NO_CHANGE);
					VikingSpawnPoint.instance.SpawnPrefab(6);
					self.SetProgressBarTime(1f, 1f);
					self.assaultState = AssaultState.FINAL_WAVE;
					YieldDefault(1);
					return false;
				}
				case 1:
				{
					return false;
				}
				}
			}
		}
	}

	/// <summary>
	/// Assault in three steps: a mixed wave from random positions, a seven-unit wave placed in a
	/// fixed position sequence, and a last wave that adds a large-viking prefab with its own
	/// position list.
	/// </summary>
	[System.Serializable]
	internal sealed class LargeVikingAssault : GenericGenerator<Coroutine>
	{
		internal AutumnScene self;
		public LargeVikingAssault(AutumnScene self_)
		{
			self = self_;
		}

		public override IEnumerator<Coroutine> GetEnumerator()
		{
			return new AutumnScene.LargeVikingAssault.LargeVikingAssaultEnumerator(self);
		}
		[System.Serializable]
		internal sealed class LargeVikingAssaultEnumerator : GenericGeneratorEnumerator<Coroutine>, IEnumerator
		{
			internal float waveTime;
			/// <summary>
			/// Kept so the same array is given to both the progress bar and the spawner in step 2.
			/// </summary>
			internal VikingSpawnPoint.PrefabSetupData[] prefabSetup;
			internal AutumnScene self;
			public LargeVikingAssaultEnumerator(AutumnScene self_)
			{
				self = self_;
			}

			public override bool MoveNext()
			{
				switch (_state)
				{
				// Opening wave: schedules the next wave after a random delay, then sets five
				// positions picked at random.
				default:
				{
					self.DefRockSetup();
					self.SetWindDataList(new WindData[]{new WindData(WindType.SOFT_BREEZE, 20f, 25f), new WindData(WindType.TO_FORTRESS_SOFT, 12f, 15f)}, ListChangeMode.RANDOM_FROM_LIST);
					waveTime = 25f;
					// The int overload of Random.Range excludes the maximum, so the value is 10 to
					// 19.
					self.WaitSpawnNextWave(UnityEngine.Random.Range(10, 20), -1f);
					// The last field steps down by 0.2 per entry, from 0.8 to 0.
					VikingSpawnPoint.instance.SetInitPosDataList(new VikingSpawnPoint.InitPosData[]{new VikingSpawnPoint.InitPosData(0, 1, 1, 0.8f), new VikingSpawnPoint.InitPosData(2, 1, 1, 0.6f), new VikingSpawnPoint.InitPosData(3, 1, 1, 0.4f), new VikingSpawnPoint.InitPosData(5, 1, 1, 0.2f), new VikingSpawnPoint.InitPosData(6, 1, 1, 0)}, ListChangeMode.RANDOM_FROM_LIST);
					waveTime = 25f;
					VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[]{new VikingSpawnPoint.PrefabSetupData(8, 15, waveTime, 1.5f, false), new VikingSpawnPoint.PrefabSetupData(9, 10, waveTime, 1.5f, false), new VikingSpawnPoint.PrefabSetupData(0, 5, waveTime, 1.5f, false)});
					self.SetProgressBarTime(waveTime, 0.4f);
					// Continues once spawning has ended and threat is at most 10.
					return Yield(2, self.StartCoroutine(SceneDefs.instance.WaitForCharSpawnEndAndThreatLEqual(10f)));
				}
				case 2:
				{
					// SEQUENCE mode hands out these seven positions in the listed order, one per
					// spawn, instead of at random.
					VikingSpawnPoint.instance.SetInitPosDataList(new VikingSpawnPoint.InitPosData[]{new VikingSpawnPoint.InitPosData(2, 1, 1, 0), new VikingSpawnPoint.InitPosData(0, 1, 1, 0), new VikingSpawnPoint.InitPosData(4, 1, 1, 0), new VikingSpawnPoint.InitPosData(3, 1, 1, 0), new VikingSpawnPoint.InitPosData(6, 1, 1, 0), new VikingSpawnPoint.InitPosData(1, 1, 1, 0), new VikingSpawnPoint.InitPosData(5, 1, 1, 0)}, ListChangeMode.SEQUENCE);
					// One entry of prefab 8 with count 7, matching the seven positions above.
					prefabSetup = new VikingSpawnPoint.PrefabSetupData[]{new VikingSpawnPoint.PrefabSetupData(8, 7, 2f, 0f, false)};
					// The bar is set from the same entries before they are applied.
					VikingSpawnPoint.instance.SetProgressBarTimeEx(prefabSetup, 0.6f);
					VikingSpawnPoint.instance.SetupPrefabsEx(prefabSetup);
					// Continues once threat is at most 5.
					return Yield(3, self.StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(5f, 0)));
				}
				// Last step: schedules another wave, sets new positions and per-type positions,
				// then declares the final wave at once without yielding a wait.
				case 3:
				{
					waveTime = 25f;
					self.WaitSpawnNextWave(UnityEngine.Random.Range(10, 20), -1f);
					// Seven entries whose last field falls by one seventh each: 6/7, 5/7 and so
					// on; 25/175 is 1/7, then 0.
					VikingSpawnPoint.instance.SetInitPosDataList(new VikingSpawnPoint.InitPosData[]{new VikingSpawnPoint.InitPosData(0, 1, 1, 6.0f / 7.0f), new VikingSpawnPoint.InitPosData(1, 1, 1, 5.0f / 7.0f), new VikingSpawnPoint.InitPosData(2, 1, 1, 4.0f / 7.0f), new VikingSpawnPoint.InitPosData(3, 1, 1, 3.0f / 7.0f), new VikingSpawnPoint.InitPosData(4, 1, 1, 2.0f / 7.0f), new VikingSpawnPoint.InitPosData(5, 1, 1, 25f / 175f), new VikingSpawnPoint.InitPosData(6, 1, 1, 0)}, ListChangeMode.RANDOM_FROM_LIST);
					// Large vikings get their own three-entry position list whose last field steps
					// 2/3, 1/3, 0, overriding the general list for that type.
					VikingSpawnPoint.instance.SetType2InitPosData(VikingSpawnPoint.VikingType.LARGE_VIKING, new VikingSpawnPoint.TypeInitPosData(new VikingSpawnPoint.InitPosData[]{new VikingSpawnPoint.InitPosData(0, 1, 1, 2.0f / 3.0f), new VikingSpawnPoint.InitPosData(2, 1, 1, 1.0f / 3.0f), new VikingSpawnPoint.InitPosData(3, 1, 1, 0)}, false, -1, ListChangeMode.RANDOM_FROM_LIST));
					VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[]{new VikingSpawnPoint.PrefabSetupData(8, 15, waveTime, 1.5f, false), new VikingSpawnPoint.PrefabSetupData(9, 10, waveTime, 1.5f, false), new VikingSpawnPoint.PrefabSetupData(0, 5, waveTime, 1.5f, false), new VikingSpawnPoint.PrefabSetupData(6, 3, waveTime, 1.5f, false)});
					// Bar time is 25 + 2 = 27.
					self.SetProgressBarTime(waveTime + 2, 1f);
					// Set directly after the setup calls, so this assault reaches FINAL_WAVE while
					// its last wave is still spawning.
					self.assaultState = AssaultState.FINAL_WAVE;
					YieldDefault(1);
					return false;
				}
				case 1:
				{
					return false;
				}
				}
			}
		}
	}

	[System.Serializable]
	internal sealed partial class Assault05Generator : GenericGenerator<YieldInstruction>
	{
		/// <summary>
		/// Owning scene, handed to each enumerator this generator creates.
		/// </summary>
		internal AutumnScene self;
		public Assault05Generator(AutumnScene self_)
		{
			self = self_;
		}

		public override IEnumerator<YieldInstruction> GetEnumerator()
		{
			return new AutumnScene.Assault05Generator.Assault05Enumerator(self);
		}
		[System.Serializable]
		internal sealed partial class Assault05Enumerator : GenericGeneratorEnumerator<YieldInstruction>, IEnumerator
		{
			/// <summary>
			/// Declared on the enumerator so its value carries over between MoveNext calls.
			/// </summary>
			internal float remainingTime;
			internal AutumnScene self;
			public Assault05Enumerator(AutumnScene self_)
			{
				self = self_;
			}
		}
	}
}
