/*
 * Runs the autumn scene's scripted enemy assaults, each as a hand-built coroutine that Unity
 * drives by calling MoveNext until it returns false. Each generator keeps the scene and hands out
 * an enumerator whose MoveNext switches on _state. Each Yield(n, x) records n as the state to
 * resume in and passes x to Unity, which pauses for a WaitForSeconds or until a yielded Coroutine
 * finishes. Values that must outlive a pause sit in enumerator fields, not locals. The assaults
 * push timed settings into the shared VikingSpawnPoint.instance and the scene's progress bar, and
 * all but the two shield-wave sequences end by setting scene.assaultState to FINAL_WAVE.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class AutumnScene : TutorialScene
{
	internal sealed partial class Assault17Generator : Boo.Lang.GenericGenerator<YieldInstruction>
	{
		internal sealed partial class Assault17Enumerator : Boo.Lang.GenericGeneratorEnumerator<YieldInstruction>, System.Collections.IEnumerator
		{
			/// <summary>
			/// Runs one step per call. State 0 queues rewards and waves, state 2 runs after a 40 s
			/// pause, and state 3 runs once the threat wait completes. YieldDefault(1) leaves the
			/// enumerator in state 1, which has no case, so any call after completion falls to
			/// default and returns false.
			/// </summary>
			public override bool MoveNext()
			{
				switch (_state)
				{
					case 0:
						scene.SetProgressBarTime(84f, 1f);
						jumpBase = null;
						// The assault needs a JumpBase on the FG_Peak object. Unity's bool
						// conversion of jumpBaseGO is false for both a missing and a destroyed
						// object, so GetComponent is only called on a live one.
						jumpBaseGO = GameObject.Find("FG_Peak");
						if (jumpBaseGO)
						{
							jumpBase = (JumpBase)jumpBaseGO.GetComponent(typeof(JumpBase));
						}
						// Without a jump base none of the spawns below are set up: the assault
						// jumps to FINAL_WAVE and ends on its first MoveNext.
						if (jumpBase == null)
						{
							scene.assaultState = AssaultState.FINAL_WAVE;
							return false;
						}
						scene.DefRockSetup();
						// Five box carriers are queued at once as separate coroutines, with first
						// arguments 10, 20, 30, 40 and 50, and this state machine does not wait
						// for any of them. The first three use 1.25 times the computed speed
						// multiplier and the last two use the plain multiplier.
						scene.StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(10f, new Box.Reward[3]
						{
							Box.Reward.BERSERKER_ARROW,
							Box.Reward.SILVER_COIN,
							Box.Reward.SILVER_COIN
						}, scene.ComputeBoxCarrierSpeedMult() * 1.25f));
						scene.StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(20f, new Box.Reward[3]
						{
							Box.Reward.TRIPLE_ARROW,
							Box.Reward.SILVER_COIN,
							Box.Reward.SILVER_COIN
						}, scene.ComputeBoxCarrierSpeedMult() * 1.25f));
						scene.StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(30f, new Box.Reward[2]
						{
							Box.Reward.TRIPLE_ARROW,
							Box.Reward.SILVER_COIN
						}, scene.ComputeBoxCarrierSpeedMult() * 1.25f));
						scene.StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(40f, new Box.Reward[2]
						{
							Box.Reward.BERSERKER_ARROW,
							Box.Reward.SILVER_COIN
						}, scene.ComputeBoxCarrierSpeedMult()));
						scene.StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(50f, new Box.Reward[1]
						{
							Box.Reward.TRIPLE_ARROW
						}, scene.ComputeBoxCarrierSpeedMult()));
						// Started without yielding it, so base jumper spawning runs alongside the
						// waves and does not hold up this state machine.
						scene.StartCoroutine_Auto(scene.Assault17_BaseJumperSpawn(jumpBase));
						// waveTime is the total window for the assault's waves. The second setup uses
						// what is left of it after the first delay.
						waveTime = 70f;
						// All three entries share the same 70 s window, and only the second passes
						// the extra sixth argument 8.
						VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[3]
						{
							new VikingSpawnPoint.PrefabSetupData(6, 8, waveTime, 1.5f, false),
							new VikingSpawnPoint.PrefabSetupData(2, 8, waveTime, 3f, false, 8),
							new VikingSpawnPoint.PrefabSetupData(4, 2, waveTime, 15f, false)
						});
						secondWaveDelay = 40f;
						// secondWaveDelay has to stay below waveTime, or the second wave gets a zero or negative
						// duration.
						return Yield(2, new WaitForSeconds(secondWaveDelay));
					case 2:
						// The duration waveTime - secondWaveDelay is 70 - 40 = 30 s, so this wave fills the rest of
						// the 70 s window.
						VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[1]
						{
							new VikingSpawnPoint.PrefabSetupData(11, 5, waveTime - secondWaveDelay, 1.5f, false)
						});
						// The remaining 30 s goes to the threat wait as its first argument, and
						// state 3 runs only once that coroutine completes.
						return Yield(3, scene.StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(waveTime - secondWaveDelay, 0f)));
					case 3:
						scene.assaultState = AssaultState.FINAL_WAVE;
						YieldDefault(1);
						return false;
					default:
						return false;
				}
			}
		}
	}

	[Serializable]
	internal sealed class ShieldWaveGenerator : Boo.Lang.GenericGenerator<YieldInstruction>
	{
		/// <summary>
		/// The scene handed to every enumerator this generator creates.
		/// </summary>
		internal AutumnScene scene;

		public ShieldWaveGenerator(AutumnScene self_)
		{
			scene = self_;
		}

		public override IEnumerator<YieldInstruction> GetEnumerator()
		{
			// Each call builds a fresh enumerator at state 0, so enumerating the generator again
			// replays the sequence from the start.
			return new AutumnScene.ShieldWaveGenerator.ShieldWaveEnumerator(scene);
		}

		[Serializable]
		internal sealed class ShieldWaveEnumerator : Boo.Lang.GenericGeneratorEnumerator<YieldInstruction>, System.Collections.IEnumerator
		{
			internal AutumnScene scene;

			public ShieldWaveEnumerator(AutumnScene self_)
			{
				scene = self_;
			}

			/// <summary>
			/// Spawns four shield vehicles at 0, 15, 30 and 45 s, each with a three-viking escort
			/// list. At 60 s it reconfigures the prefabs and waits on a vehicle spawner, then makes
			/// one last prefab setup. It never sets assaultState.
			/// </summary>
			public override bool MoveNext()
			{
				switch (_state)
				{
					case 0:
						scene.ShieldSpawn(VikingSpawnPoint.VehicleType.SHIELD, new VikingSpawnPoint.VikingType[3]
						{
							VikingSpawnPoint.VikingType.FAST_WARRIOR,
							VikingSpawnPoint.VikingType.STRONG_WARRIOR,
							VikingSpawnPoint.VikingType.REGULAR_WARRIOR
						});
						return Yield(2, new WaitForSeconds(15f));
					case 2:
						// This escort swaps REGULAR_WARRIOR for BOMB_REGULAR_WARRIOR. The third
						// and fourth spawns share one list that ends in BOMB_STRONG_WARRIOR.
						scene.ShieldSpawn(VikingSpawnPoint.VehicleType.SHIELD_HARD, new VikingSpawnPoint.VikingType[3]
						{
							VikingSpawnPoint.VikingType.FAST_WARRIOR,
							VikingSpawnPoint.VikingType.STRONG_WARRIOR,
							VikingSpawnPoint.VikingType.BOMB_REGULAR_WARRIOR
						});
						return Yield(3, new WaitForSeconds(15f));
					case 3:
						scene.ShieldSpawn(VikingSpawnPoint.VehicleType.SHIELD_2X, new VikingSpawnPoint.VikingType[3]
						{
							VikingSpawnPoint.VikingType.FAST_WARRIOR,
							VikingSpawnPoint.VikingType.REGULAR_WARRIOR,
							VikingSpawnPoint.VikingType.BOMB_STRONG_WARRIOR
						});
						return Yield(4, new WaitForSeconds(15f));
					case 4:
						scene.ShieldSpawn(VikingSpawnPoint.VehicleType.SHIELD_3X, new VikingSpawnPoint.VikingType[3]
						{
							VikingSpawnPoint.VikingType.FAST_WARRIOR,
							VikingSpawnPoint.VikingType.REGULAR_WARRIOR,
							VikingSpawnPoint.VikingType.BOMB_STRONG_WARRIOR
						});
						return Yield(5, new WaitForSeconds(15f));
					case 5:
						// Uses SetupPrefabs rather than SetupPrefabsEx. The second argument is -1
						// here and 0 in state 6, and every other argument matches.
						VikingSpawnPoint.instance.SetupPrefabs(new VikingSpawnPoint.PrefabSetupData[1]
						{
							new VikingSpawnPoint.PrefabSetupData(8, -1, 4f, 5f, false)
						});
						// The yielded Coroutine holds this enumerator until the TRANSPORT_01
						// vehicle spawner, started with 15, 10 and 10, finishes.
						return Yield(6, scene.StartCoroutine(scene.VehicleSpawner(new VikingSpawnPoint.VehicleType[1]
						{
							VikingSpawnPoint.VehicleType.TRANSPORT_01
						}, 15f, 10f, 10f)));
					case 6:
						VikingSpawnPoint.instance.SetupPrefabs(new VikingSpawnPoint.PrefabSetupData[1]
						{
							new VikingSpawnPoint.PrefabSetupData(8, 0, 4f, 5f, false)
						});
						YieldDefault(1);
						return false;
					default:
						return false;
				}
			}
		}
	}

	/// <summary>
	/// Typed on Coroutine because its enumerator only yields results of StartCoroutine.
	/// </summary>
	[Serializable]
	internal sealed class ShieldAssaultGenerator : Boo.Lang.GenericGenerator<Coroutine>
	{
		internal AutumnScene scene;

		public ShieldAssaultGenerator(AutumnScene self_)
		{
			scene = self_;
		}

		public override IEnumerator<Coroutine> GetEnumerator()
		{
			return new AutumnScene.ShieldAssaultGenerator.ShieldAssaultEnumerator(scene);
		}

		[Serializable]
		internal sealed class ShieldAssaultEnumerator : Boo.Lang.GenericGeneratorEnumerator<Coroutine>, System.Collections.IEnumerator
		{
			internal float waveDuration;

			internal AutumnScene scene;

			public ShieldAssaultEnumerator(AutumnScene self_)
			{
				scene = self_;
			}

			/// <summary>
			/// State 0 sets up rewards and a 70 s wave, then waits for Assault18_ShieldSpawn.
			/// FINAL_WAVE follows as soon as that coroutine finishes, whether or not the 70 s wave
			/// window has run out.
			/// </summary>
			public override bool MoveNext()
			{
				switch (_state)
				{
					case 0:
						scene.DefRockSetup();
						// Two silver-coin carriers with random first arguments in [10, 20] and
						// [30, 40]. Unity's float Random.Range can return either end of its range.
						scene.StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(UnityEngine.Random.Range(10f, 20f), new Box.Reward[3]
						{
							Box.Reward.SILVER_COIN,
							Box.Reward.SILVER_COIN,
							Box.Reward.SILVER_COIN
						}, scene.ComputeBoxCarrierSpeedMult()));
						scene.StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(UnityEngine.Random.Range(30f, 40f), new Box.Reward[3]
						{
							Box.Reward.SILVER_COIN,
							Box.Reward.SILVER_COIN,
							Box.Reward.SILVER_COIN
						}, scene.ComputeBoxCarrierSpeedMult()));
						// The int overload of Random.Range returns min when min equals max, so the
						// first argument is 0 on every run.
						scene.WaitSpawnNextWave(UnityEngine.Random.Range(0, 0), -1f);
						waveDuration = 70f;
						VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[3]
						{
							new VikingSpawnPoint.PrefabSetupData(2, 8, waveDuration, 3f, false),
							new VikingSpawnPoint.PrefabSetupData(3, 4, waveDuration, 3f, false, 8),
							new VikingSpawnPoint.PrefabSetupData(4, 2, waveDuration, 15f, false, 9)
						});
						// Bar time is 70 + 2 = 72.
						scene.SetProgressBarTime(waveDuration + 2f, 1f);
						return Yield(2, scene.StartCoroutine(scene.Assault18_ShieldSpawn()));
					case 2:
						scene.assaultState = AssaultState.FINAL_WAVE;
						YieldDefault(1);
						return false;
					default:
						return false;
				}
			}
		}
	}

	[Serializable]
	internal sealed class MixedAssaultGenerator : Boo.Lang.GenericGenerator<YieldInstruction>
	{
		internal AutumnScene scene;

		public MixedAssaultGenerator(AutumnScene self_)
		{
			scene = self_;
		}

		public override IEnumerator<YieldInstruction> GetEnumerator()
		{
			return new AutumnScene.MixedAssaultGenerator.MixedAssaultEnumerator(scene);
		}

		[Serializable]
		internal sealed class MixedAssaultEnumerator : Boo.Lang.GenericGeneratorEnumerator<YieldInstruction>, System.Collections.IEnumerator
		{
			internal float waveDuration;

			internal float delay;

			internal AutumnScene scene;

			public MixedAssaultEnumerator(AutumnScene self_)
			{
				scene = self_;
			}

			/// <summary>
			/// Runs a short opening wave and then a long one. State 0 sets a 3 s configuration and
			/// pauses 12 s, and state 2 spawns a wave and waits on it. State 3 sets a 60 s
			/// configuration and pauses 30 s, and state 4 starts the full spawn and waits for the
			/// threat check.
			/// </summary>
			public override bool MoveNext()
			{
				switch (_state)
				{
					case 0:
						scene.SetProgressBarTime(60f, 1f);
						waveDuration = 3f;
						VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[4]
						{
							new VikingSpawnPoint.PrefabSetupData(8, 6, waveDuration, 3f, false),
							new VikingSpawnPoint.PrefabSetupData(0, 7, waveDuration, 3f, false),
							new VikingSpawnPoint.PrefabSetupData(9, 5, waveDuration, 3f, false),
							new VikingSpawnPoint.PrefabSetupData(6, 1, waveDuration, 3f, false)
						});
						return Yield(2, new WaitForSeconds(12f));
					case 2:
						// SpawnNextWave runs here, 12 s after the first setup, and its wave goes
						// straight into Util.WaitForWave with 20 and 0.
						return Yield(3, scene.StartCoroutine(Util.WaitForWave(scene.SpawnNextWave(), 20f, 0f)));
					case 3:
						waveDuration = 60f;
						// Uses the same four first arguments as the opening (8, 0, 9, 6), with the
						// second arguments raised from 6, 7, 5, 1 to 16, 14, 12, 8.
						VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[4]
						{
							new VikingSpawnPoint.PrefabSetupData(8, 16, waveDuration, 3f, false),
							new VikingSpawnPoint.PrefabSetupData(0, 14, waveDuration, 3f, false),
							new VikingSpawnPoint.PrefabSetupData(9, 12, waveDuration, 3f, false),
							new VikingSpawnPoint.PrefabSetupData(6, 8, waveDuration, 3f, false)
						});
						delay = 30f;
						// Bar time is 60 + 4 = 64.
						scene.SetProgressBarTime(waveDuration + 4f, 1f);
						return Yield(4, new WaitForSeconds(delay));
					case 4:
						// DefSpawnAllWaves is started but not yielded, so this assault waits only
						// on the threat check that follows. The hive assault, by contrast, waits
						// for DefSpawnAllWaves itself.
						scene.StartCoroutine_Auto(scene.DefSpawnAllWaves());
						return Yield(5, scene.StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(0f, 0f)));
					case 5:
						scene.assaultState = AssaultState.FINAL_WAVE;
						YieldDefault(1);
						return false;
					default:
						return false;
				}
			}
		}
	}

	/// <summary>
	/// Typed on WaitForSeconds because its enumerator yields nothing else.
	/// </summary>
	[Serializable]
	internal sealed class DoubleShieldGenerator : Boo.Lang.GenericGenerator<WaitForSeconds>
	{
		internal AutumnScene scene;

		public DoubleShieldGenerator(AutumnScene self_)
		{
			scene = self_;
		}

		public override IEnumerator<WaitForSeconds> GetEnumerator()
		{
			return new AutumnScene.DoubleShieldGenerator.DoubleShieldEnumerator(scene);
		}

		[Serializable]
		internal sealed class DoubleShieldEnumerator : Boo.Lang.GenericGeneratorEnumerator<WaitForSeconds>, System.Collections.IEnumerator
		{
			internal AutumnScene scene;

			public DoubleShieldEnumerator(AutumnScene self_)
			{
				scene = self_;
			}

			/// <summary>
			/// Spawns a SHIELD vehicle, waits 30 s, then spawns a SHIELD_HARD vehicle with the same
			/// escort list. It ends without changing assaultState.
			/// </summary>
			public override bool MoveNext()
			{
				switch (_state)
				{
					case 0:
						scene.ShieldSpawn(VikingSpawnPoint.VehicleType.SHIELD, new VikingSpawnPoint.VikingType[3]
						{
							VikingSpawnPoint.VikingType.FAST_WARRIOR,
							VikingSpawnPoint.VikingType.STRONG_WARRIOR,
							VikingSpawnPoint.VikingType.REGULAR_WARRIOR
						});
						return Yield(2, new WaitForSeconds(30f));
					case 2:
						scene.ShieldSpawn(VikingSpawnPoint.VehicleType.SHIELD_HARD, new VikingSpawnPoint.VikingType[3]
						{
							VikingSpawnPoint.VikingType.FAST_WARRIOR,
							VikingSpawnPoint.VikingType.STRONG_WARRIOR,
							VikingSpawnPoint.VikingType.REGULAR_WARRIOR
						});
						YieldDefault(1);
						return false;
					default:
						return false;
				}
			}
		}
	}

	[Serializable]
	internal sealed class WindAssaultGenerator : Boo.Lang.GenericGenerator<YieldInstruction>
	{
		internal AutumnScene scene;

		public WindAssaultGenerator(AutumnScene self_)
		{
			scene = self_;
		}

		public override IEnumerator<YieldInstruction> GetEnumerator()
		{
			return new AutumnScene.WindAssaultGenerator.WindAssaultEnumerator(scene);
		}

		[Serializable]
		internal sealed class WindAssaultEnumerator : Boo.Lang.GenericGeneratorEnumerator<YieldInstruction>, System.Collections.IEnumerator
		{
			internal float waveDuration;

			internal AutumnScene scene;

			public WindAssaultEnumerator(AutumnScene self_)
			{
				scene = self_;
			}

			/// <summary>
			/// Runs three 20 s stages, each followed by a 5 s margin, so stage 2 starts at 25 s and
			/// stage 3 at 50 s. The last stage waits on the threat check before FINAL_WAVE.
			/// </summary>
			public override bool MoveNext()
			{
				switch (_state)
				{
					case 0:
						// Ruby carriers with random first arguments in [15, 30] and [35, 50],
						// counted from the moment the assault starts.
						scene.StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(UnityEngine.Random.Range(15f, 30f), new Box.Reward[1]
						{
							Box.Reward.RUBY_COIN
						}, scene.ComputeBoxCarrierSpeedMult()));
						scene.StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(UnityEngine.Random.Range(35f, 50f), new Box.Reward[1]
						{
							Box.Reward.RUBY_COIN
						}, scene.ComputeBoxCarrierSpeedMult()));
						// Two wind entries picked with RANDOM_FROM_LIST. State 3 replaces them
						// with a single strong entry and NO_CHANGE.
						scene.SetWindDataList(new WindData[2]
						{
							new WindData(WindType.SOFT_BREEZE, 20f, 25f),
							new WindData(WindType.TO_FORTRESS_SOFT, 12f, 15f)
						}, ListChangeMode.RANDOM_FROM_LIST);
						scene.DefRockSetup();
						// Shield spawning runs alongside the waves and is never waited on.
						scene.StartCoroutine_Auto(scene.Assault20_ShieldSpawn());
						waveDuration = 20f;
						VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[3]
						{
							new VikingSpawnPoint.PrefabSetupData(0, 8, waveDuration, 1f, false),
							new VikingSpawnPoint.PrefabSetupData(8, 12, waveDuration, 1f, false),
							new VikingSpawnPoint.PrefabSetupData(9, 4, waveDuration, 1f, false)
						});
						// The second argument steps through 0.33, 0.66 and 1 across the three
						// stages, while each stage passes the same 20 s.
						scene.SetProgressBarTime(waveDuration, 0.33f);
						// waveDuration + 5 gives 25 s between stage starts.
						return Yield(2, new WaitForSeconds(waveDuration + 5f));
					case 2:
						waveDuration = 20f;
						VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[4]
						{
							new VikingSpawnPoint.PrefabSetupData(0, 10, waveDuration, 1f, false),
							new VikingSpawnPoint.PrefabSetupData(8, 12, waveDuration, 1f, false),
							new VikingSpawnPoint.PrefabSetupData(9, 4, waveDuration, 1f, false),
							new VikingSpawnPoint.PrefabSetupData(6, 1, waveDuration, 1f, false)
						});
						scene.SetProgressBarTime(waveDuration, 0.66f);
						return Yield(3, new WaitForSeconds(waveDuration + 5f));
					case 3:
						// A first argument of 0 queues this carrier at the start of the final
						// stage.
						scene.StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(0f, new Box.Reward[1]
						{
							Box.Reward.TRIPLE_ARROW
						}, scene.ComputeBoxCarrierSpeedMult()));
						scene.SetWindDataList(new WindData[1]
						{
							new WindData(WindType.TO_FORTRESS_STRONG, 12f, 15f)
						}, ListChangeMode.NO_CHANGE);
						waveDuration = 20f;
						// The per-entry float rises to 2 and 3 here, where the earlier stages used
						// 1 for every entry.
						VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[4]
						{
							new VikingSpawnPoint.PrefabSetupData(0, 9, waveDuration, 1f, false),
							new VikingSpawnPoint.PrefabSetupData(8, 6, waveDuration, 2f, false),
							new VikingSpawnPoint.PrefabSetupData(9, 6, waveDuration, 3f, false),
							new VikingSpawnPoint.PrefabSetupData(6, 2, waveDuration, 3f, false)
						});
						scene.SetProgressBarTime(waveDuration, 1f);
						return Yield(4, scene.StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(waveDuration, 0f)));
					case 4:
						scene.assaultState = AssaultState.FINAL_WAVE;
						YieldDefault(1);
						return false;
					default:
						return false;
				}
			}
		}
	}

	[Serializable]
	internal sealed class HiveAssaultGenerator : Boo.Lang.GenericGenerator<YieldInstruction>
	{
		internal AutumnScene scene;

		public HiveAssaultGenerator(AutumnScene self_)
		{
			scene = self_;
		}

		public override IEnumerator<YieldInstruction> GetEnumerator()
		{
			return new AutumnScene.HiveAssaultGenerator.HiveAssaultEnumerator(scene);
		}

		[Serializable]
		internal sealed class HiveAssaultEnumerator : Boo.Lang.GenericGeneratorEnumerator<YieldInstruction>, System.Collections.IEnumerator
		{
			internal float waveDuration;

			/// <summary>
			/// Kept as a field because state 2 creates it and state 3 reads it after a one-second
			/// pause, and a local would not survive between MoveNext calls.
			/// </summary>
			internal Wave wave;

			internal AutumnScene scene;

			public HiveAssaultEnumerator(AutumnScene self_)
			{
				scene = self_;
			}

			/// <summary>
			/// Sets up hive projectiles and spawn positions, pauses 8 s, spawns one wave and waits
			/// on it. It then runs three more prefab setups, each gated by a threat check or by
			/// DefSpawnAllWaves finishing.
			/// </summary>
			public override bool MoveNext()
			{
				switch (_state)
				{
					case 0:
						scene.SetProgressBarTime(101f, 1f);
						scene.InitTransientStats();
						scene.DefRockSetup();
						// A single AIRBORNE_HIVE entry with NO_CHANGE.
						VikingSpawnPoint.instance.SetAirborneRockDataList(new VikingSpawnPoint.AirborneRockData[1]
						{
							new VikingSpawnPoint.AirborneRockData(VikingSpawnPoint.AirborneProjectile.AIRBORNE_HIVE, -1, -1, 0)
						}, ListChangeMode.NO_CHANGE);
						// Two spawn position entries picked at random. State 4 replaces them with
						// four entries taken in SEQUENCE.
						VikingSpawnPoint.instance.SetInitPosDataList(new VikingSpawnPoint.InitPosData[2]
						{
							new VikingSpawnPoint.InitPosData(0, 1, 1, 0.5f),
							new VikingSpawnPoint.InitPosData(2, 1, 1, 0f)
						}, ListChangeMode.RANDOM_FROM_LIST);
						// LARGE_VIKING gets its own position data, with a null first argument.
						VikingSpawnPoint.instance.SetType2InitPosData(VikingSpawnPoint.VikingType.LARGE_VIKING, new VikingSpawnPoint.TypeInitPosData(null, true, -1, ListChangeMode.NO_CHANGE));
						return Yield(2, new WaitForSeconds(8f));
					case 2:
						// Four silver coins at 1.5 times the speed multiplier, with a first
						// argument in [3, 4]. The triple arrow carrier follows with one in [50,
						// 55]. Both count from this state, which runs 8 s after the assault
						// starts.
						scene.StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(UnityEngine.Random.Range(3f, 4f), new Box.Reward[4]
						{
							Box.Reward.SILVER_COIN,
							Box.Reward.SILVER_COIN,
							Box.Reward.SILVER_COIN,
							Box.Reward.SILVER_COIN
						}, scene.ComputeBoxCarrierSpeedMult() * 1.5f));
						scene.StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(UnityEngine.Random.Range(50f, 55f), new Box.Reward[1]
						{
							Box.Reward.TRIPLE_ARROW
						}, scene.ComputeBoxCarrierSpeedMult()));
						waveDuration = 14f;
						VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[1]
						{
							new VikingSpawnPoint.PrefabSetupData(8, 8, waveDuration, 0f, false)
						});
						// Spawns the wave at once with VIKING_COUNT and an offset of -5 on y, and
						// stores it for state 3.
						wave = scene.SpawnNextWave(VikingSpawnPoint.VikingType.VIKING_COUNT, new Vector3(0f, -5f, 0f));
						return Yield(3, new WaitForSeconds(1f));
					case 3:
						// Waits on the stored wave with 30 and 0.33.
						return Yield(4, scene.StartCoroutine(Util.WaitForWave(wave, 30f, 0.33f)));
					case 4:
						VikingSpawnPoint.instance.SetInitPosDataList(new VikingSpawnPoint.InitPosData[4]
						{
							new VikingSpawnPoint.InitPosData(1, 2, 2, 0f),
							new VikingSpawnPoint.InitPosData(0, 2, 2, 0f),
							new VikingSpawnPoint.InitPosData(2, 2, 2, 0f),
							new VikingSpawnPoint.InitPosData(3, 2, 2, 0f)
						}, ListChangeMode.SEQUENCE);
						waveDuration = 1.5f;
						VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[1]
						{
							new VikingSpawnPoint.PrefabSetupData(8, 8, waveDuration, 0f, false)
						});
						// The threat check gets waveDuration * 0.5 = 0.75 and 5.
						return Yield(5, scene.StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(waveDuration * 0.5f, 5f)));
					case 5:
						waveDuration = 50f;
						VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[4]
						{
							new VikingSpawnPoint.PrefabSetupData(0, 10, waveDuration, 1f, false),
							new VikingSpawnPoint.PrefabSetupData(8, 10, waveDuration, 1f, false),
							new VikingSpawnPoint.PrefabSetupData(9, 5, waveDuration, 5f, false),
							new VikingSpawnPoint.PrefabSetupData(6, 3, waveDuration, 5f, false)
						});
						scene.SetProgressBarTime(waveDuration, 1f);
						// Yields DefSpawnAllWaves itself, so the closing setup starts only after
						// it finishes.
						return Yield(6, scene.StartCoroutine(scene.DefSpawnAllWaves()));
					case 6:
						// A 10 s closing setup with two entries, whose first arguments are 13 and
						// 5.
						waveDuration = 10f;
						VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[2]
						{
							new VikingSpawnPoint.PrefabSetupData(13, 5, waveDuration, 1f, false),
							new VikingSpawnPoint.PrefabSetupData(5, 5, waveDuration, 1f, false)
						});
						// The threat check gets 10 and 0, and FINAL_WAVE follows once it
						// completes.
						return Yield(7, scene.StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(waveDuration, 0f)));
					case 7:
						scene.assaultState = AssaultState.FINAL_WAVE;
						YieldDefault(1);
						return false;
					default:
						return false;
				}
			}
		}
	}

}
