/*
 * Three coroutines each script one assault wave in the Autumn scene. Each one sets up rocks and a
 * wind list, loads spawn data into the shared VikingSpawnPoint.instance, and then yields on
 * SceneDefs.instance.WaitForThreatLEqual before moving to its next stage, so the stages run
 * strictly in order. Box carriers, and in SiegeWave the vehicle spawner, are started without a
 * yield, so they run alongside the waits. Each coroutine finishes by setting assaultState to
 * FINAL_WAVE, which is reached only after its last wait returns.
 */
using UnityEngine;
using System.Collections;

// Each scene should have one script that extends SceneDefs.
// This one is for Autumn.

public partial class AutumnScene : TutorialScene
{
	/// <summary>
	/// Staged assault that repeats the same small spawn set twice, then escalates through larger
	/// sets, raising the second SetProgressBarTime argument from 0.7 to 0.8, 0.9 and 1.0 along the
	/// way.
	/// </summary>
	public IEnumerator Main()
	{
		// Reassigned before each SetupPrefabsEx call and passed to the matching threat wait and
		// progress bar call, so each stage uses one value for all three.
		float longTime;

		SetProgressBarTime(70, 0.7f);
		
		DefRockSetup();
		
		// RANDOM_FROM_LIST lets the scene pick among these three wind entries rather than walking
		// them in order.
		SetWindDataList(
			new WindData[] { 
				new WindData(WindType.SOFT_BREEZE, 20.0f, 25.0f), 
				new WindData(WindType.TO_FORTRESS_SOFT, 12.0f, 15.0f), 
				new WindData(WindType.TO_FORTRESS_STRONG, 6.0f, 8.0f)
			}, 
			ListChangeMode.RANDOM_FROM_LIST
		);
		
		// The first argument runs 0 to 5 here and 5 to 0 in the second list, so the two repeated
		// stages step through the same entries in opposite order under SEQUENCE mode.
		VikingSpawnPoint.instance.SetInitPosDataList(					
			new VikingSpawnPoint.InitPosData[] {
					new VikingSpawnPoint.InitPosData( 0, 2, 2, 0),
					new VikingSpawnPoint.InitPosData( 1, 2, 2, 0),
					new VikingSpawnPoint.InitPosData( 2, 2, 2, 0),
					new VikingSpawnPoint.InitPosData( 3, 2, 2, 0),
					new VikingSpawnPoint.InitPosData( 4, 2, 2, 0),
					new VikingSpawnPoint.InitPosData( 5, 2, 2, 0)},
			ListChangeMode.SEQUENCE
		);
		
		// Not yielded, so the carrier waits its 2.5 to 3.5 seconds and spawns while Main carries
		// on to the next wait.
		StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(			
				Random.Range(2.5f, 3.5f),
				new Box.Reward[] {
				Box.Reward.SILVER_COIN, 
				Box.Reward.SILVER_COIN, 
				Box.Reward.GOLD_COIN, 
				Box.Reward.SILVER_COIN },
				ComputeBoxCarrierSpeedMult()));
		
		// Random.Range with float arguments includes both ends, so this pause is anywhere from 4.0
		// to 6.0 seconds.
		yield return new WaitForSeconds(Random.Range(4.0f, 6.0f));
		
		longTime = 1;
		
		VikingSpawnPoint.instance.SetupPrefabsEx(
			new VikingSpawnPoint.PrefabSetupData[] {
					new VikingSpawnPoint.PrefabSetupData( 8, 6, longTime, 0.0f, false),
					new VikingSpawnPoint.PrefabSetupData( 9, 4, longTime, 0.0f, false),
					new VikingSpawnPoint.PrefabSetupData( 0, 2, longTime, 0.0f, false)
			}
		);
		
		// Holds Main here until the nested WaitForThreatLEqual coroutine finishes, so the second
		// list and carrier are not set up while this stage is still running.
		yield return StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(longTime, 0.0f));

		VikingSpawnPoint.instance.SetInitPosDataList(					
			new VikingSpawnPoint.InitPosData[] {							
					new VikingSpawnPoint.InitPosData( 5, 2, 2, 0),
					new VikingSpawnPoint.InitPosData( 4, 2, 2, 0),
					new VikingSpawnPoint.InitPosData( 3, 2, 2, 0),
					new VikingSpawnPoint.InitPosData( 2, 2, 2, 0),
					new VikingSpawnPoint.InitPosData( 1, 2, 2, 0),
					new VikingSpawnPoint.InitPosData( 0, 2, 2, 0)},				
			ListChangeMode.SEQUENCE
		);
		
		StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(			
				Random.Range(2.5f, 3.5f),
				new Box.Reward[] {
				Box.Reward.SILVER_COIN, 
				Box.Reward.SILVER_COIN, 
				Box.Reward.GOLD_COIN, 
				Box.Reward.SILVER_COIN },
				ComputeBoxCarrierSpeedMult()));
		
		// A fixed 2 second gap replaces the random 4 to 6 second gap used before the first repeat.
		yield return new WaitForSeconds(2.0f);

		longTime = 1; // keep the same		
		VikingSpawnPoint.instance.SetupPrefabsEx(
			new VikingSpawnPoint.PrefabSetupData[] {				
				new VikingSpawnPoint.PrefabSetupData( 8, 6, longTime, 0.0f, false),
				new VikingSpawnPoint.PrefabSetupData( 9, 4, longTime, 0.0f, false),
				new VikingSpawnPoint.PrefabSetupData( 0, 2, longTime, 0.0f, false)
			}
		);
		
		// With longTime at 1 this passes 0.5 and 10.0, unlike the first repeat's 1 and 0.0.
		yield return StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(longTime * 0.5f, 10.0f));

		// Replaces the sequence with a single entry in NO_CHANGE mode before the larger stages
		// begin.
		VikingSpawnPoint.instance.SetInitPosDataList(					
			new VikingSpawnPoint.InitPosData[] {							
					new VikingSpawnPoint.InitPosData( -1, -1, -1, 0)
			},				
			ListChangeMode.NO_CHANGE
		);
		
		longTime = 10;
		
		VikingSpawnPoint.instance.SetupPrefabsEx(
				new VikingSpawnPoint.PrefabSetupData[] {
				new VikingSpawnPoint.PrefabSetupData( 6, 4, longTime, 0.0f, false),
				new VikingSpawnPoint.PrefabSetupData( 2, 6, longTime, 0.0f, false, 9),
				new VikingSpawnPoint.PrefabSetupData( 3, 3, longTime, 0.0f, false, 8),
				new VikingSpawnPoint.PrefabSetupData( 4, 1, longTime, 0.0f, false, 9)
						}
		);

		yield return StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(longTime, 0.0f));

		longTime = 15;
		
		VikingSpawnPoint.instance.SetupPrefabsEx(
			new VikingSpawnPoint.PrefabSetupData[] {
				new VikingSpawnPoint.PrefabSetupData( 13, 13, longTime, 0.0f, false),
				new VikingSpawnPoint.PrefabSetupData( 5, 13, longTime, 0.0f, false)
					}
		);
		
		// Called after SetupPrefabsEx with the same longTime of 15, and before the wait.
		SetProgressBarTime(longTime, 0.8f);
		
		yield return StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(longTime, 5.0f));

		// The fixed 2 second delay starts once the previous wait returns, and this carrier's list
		// includes FLAK_ARROW alongside the coins.
		StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(			
				2.0f,
				new Box.Reward[] {
				Box.Reward.SILVER_COIN, 
				Box.Reward.GOLD_COIN, 
				Box.Reward.SILVER_COIN, 
				Box.Reward.FLAK_ARROW },
				ComputeBoxCarrierSpeedMult()));
		
		longTime = 15;
		VikingSpawnPoint.instance.SetupPrefabsEx(
			new VikingSpawnPoint.PrefabSetupData[] {
				new VikingSpawnPoint.PrefabSetupData( 13, 13, longTime, 0.0f, false),
				new VikingSpawnPoint.PrefabSetupData( 5, 13, longTime, 0.0f, false)
					}
		);

		SetProgressBarTime(longTime, 0.9f);
		yield return StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(longTime, 5.0f));

		// RECOVER
		yield return new WaitForSeconds(2.0f);

		// The recovery stage comes only after the 2 second pause above, and it is the only stage
		// here with a single prefab entry.
		longTime = 10;
		VikingSpawnPoint.instance.SetupPrefabsEx(
			new VikingSpawnPoint.PrefabSetupData[] {
				new VikingSpawnPoint.PrefabSetupData( 6, 10, longTime, 0.0f, false)
					}
		);

		SetProgressBarTime(longTime, 1.0f);
		yield return StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(longTime, 0.0f));

		// Only reached once every yielded wait above has completed; if the coroutine is stopped
		// earlier the state stays unchanged.
		assaultState = AssaultState.FINAL_WAVE;
	}

	/// <summary>
	/// Ram assault: spawns six rams, then two transports, together with a seven entry infantry set,
	/// and finishes once WaitForThreatLEqual(0, 0) returns.
	/// </summary>
	public IEnumerator RamWave()
	{
		float longTime;

		VikingSpawnPoint.VehicleType[] rams = new VikingSpawnPoint.VehicleType[] {
			VikingSpawnPoint.VehicleType.RAM_MACHINE_03,
			VikingSpawnPoint.VehicleType.RAM_MACHINE_02,
			VikingSpawnPoint.VehicleType.RAM_MACHINE_02,
			VikingSpawnPoint.VehicleType.RHINO,
			VikingSpawnPoint.VehicleType.RAM_MACHINE,
			VikingSpawnPoint.VehicleType.RHINO };

		VikingSpawnPoint.VehicleType[] transports = new VikingSpawnPoint.VehicleType[] {
			VikingSpawnPoint.VehicleType.TRANSPORT_02,
			VikingSpawnPoint.VehicleType.TRANSPORT_08_SPIKY };

		// The vehicle count is 6 + 2 = 8, covering both arrays. The guard skips it if no state is
		// returned.
		ProgressBarStateData progressBarState = AddProgressBarState();
		if (progressBarState != null)
			progressBarState.StartVehicleCount(rams.Length + transports.Length, 1.0f);

		longTime = 60;
		SetProgressBarTime(longTime, 1.0f);

		// The lookup is by exact object name. If no object or no CatapultObstacle component is
		// found, the wave still runs and the catapult is left as it is.
		GameObject catapultObject = GameObject.Find("Catapult_Obstacle");
		CatapultObstacle catapult = null;
		if (catapultObject != null)
		{
			catapult = (CatapultObstacle) catapultObject.GetComponent(typeof(CatapultObstacle));
			// The Unity Object bool conversion is false for a missing or destroyed component, so
			// acceptsVikings is only written on a live component.
			if (catapult)
				catapult.acceptsVikings = false;
		}

		DefRockSetup();

		SetWindDataList(
			new WindData[] { 
				new WindData(WindType.TO_FORTRESS_STRONG, 12.0f, 15.0f), 
				new WindData(WindType.TO_FORTRESS_HURICANE, 6.0f, 8.0f)
			}, 
			ListChangeMode.RANDOM_FROM_LIST
		);

		VikingSpawnPoint.instance.SetupPrefabsEx(
			new VikingSpawnPoint.PrefabSetupData[] {
				new VikingSpawnPoint.PrefabSetupData( 0, 20, longTime, 1.0f, false),
				new VikingSpawnPoint.PrefabSetupData( 8, 10, longTime, 1.0f, false),
				new VikingSpawnPoint.PrefabSetupData( 10, 5, longTime, 1.0f, false),
				new VikingSpawnPoint.PrefabSetupData( 9, 5, longTime, 1.0f, false),
				new VikingSpawnPoint.PrefabSetupData( 2, 6, longTime, 1.0f, false),
				new VikingSpawnPoint.PrefabSetupData( 3, 4, longTime, 1.0f, false),
				new VikingSpawnPoint.PrefabSetupData( 1, 2, longTime, 1.0f, false)
			}
		);

		// Yielded, so the transport spawner below starts only after this spawner coroutine has
		// finished.
		yield return StartCoroutine(VehicleSpawner(rams, 8.0f, 10.0f, 10.0f));
		yield return StartCoroutine(VehicleSpawner(transports, 25.0f, 10.0f, 10.0f));
		// Both arguments are zero here, whereas Main and SiegeWave pass longTime as the first
		// argument.
		yield return StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(0.0f, 0.0f));

		assaultState = AssaultState.FINAL_WAVE;
	}

	/// <summary>
	/// Siege assault: one spawner for eight vehicles and an eight entry infantry set, with a
	/// progress bar time of 75.
	/// </summary>
	public IEnumerator SiegeWave()
	{
		float longTime;

		DefRockSetup();

		SetWindDataList(
			new WindData[] { 
				new WindData(WindType.TO_FORTRESS_STRONG, 6.0f, 8.0f), 
				new WindData(WindType.TO_FORTRESS_HURICANE, 12.0f, 15.0f)
			}, 
			ListChangeMode.RANDOM_FROM_LIST
		);

		VikingSpawnPoint.VehicleType[] vehicles = new VikingSpawnPoint.VehicleType[] {
			VikingSpawnPoint.VehicleType.SHIELD_3X,
			VikingSpawnPoint.VehicleType.TRANSPORT_01,
			VikingSpawnPoint.VehicleType.TRANSPORT_02,
			VikingSpawnPoint.VehicleType.WAR_MACHINE,
			VikingSpawnPoint.VehicleType.TRANSPORT_06_SHIP,
			VikingSpawnPoint.VehicleType.TRANSPORT_05,
			VikingSpawnPoint.VehicleType.TOWER_MID_WEAK,
			VikingSpawnPoint.VehicleType.TOWER_LARGE_STRONG };

		// StartVehicleCount receives vehicles.Length, which is 8 here, so the count follows any
		// edit to the array.
		ProgressBarStateData progressBarState = AddProgressBarState();
		if (progressBarState != null)
			progressBarState.StartVehicleCount(vehicles.Length, 1.0f);

		longTime = 75;
		SetProgressBarTime(longTime, 1.0f);

		VikingSpawnPoint.instance.SetupPrefabsEx(
			new VikingSpawnPoint.PrefabSetupData[] {
				new VikingSpawnPoint.PrefabSetupData( 0, 30, longTime, 1.0f, false),
				new VikingSpawnPoint.PrefabSetupData( 8, 15, longTime, 1.0f, false),
				new VikingSpawnPoint.PrefabSetupData( 10, 10, longTime, 1.0f, false),
				new VikingSpawnPoint.PrefabSetupData( 9, 7, longTime, 1.0f, false),
				new VikingSpawnPoint.PrefabSetupData( 11, 4, longTime, 1.0f, false),
				new VikingSpawnPoint.PrefabSetupData( 2, 7, longTime, 1.0f, false),
				new VikingSpawnPoint.PrefabSetupData( 3, 5, longTime, 1.0f, false),
				new VikingSpawnPoint.PrefabSetupData( 1, 2, longTime, 1.0f, false)
			}
		);

		// Started without a yield, so vehicle spawning runs alongside the threat wait below
		// instead of before it.
		StartCoroutine(VehicleSpawner(vehicles, 25.0f, 10.0f, 10.0f));

		SetProgressBarTime(longTime, 1.0f);
		// Only this wait gates FINAL_WAVE, so the state can change while the unyielded vehicle
		// spawner above is still running.
		yield return StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(longTime, 0.0f));

		assaultState = AssaultState.FINAL_WAVE;
	}
}
