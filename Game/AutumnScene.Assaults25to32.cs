using UnityEngine;
using System.Collections;

/// <summary>
/// Autumn scene.
/// </summary>
public partial class AutumnScene : TutorialScene
{
	/// <summary>
	/// Assault25 execution.
	/// </summary>
	public virtual IEnumerator Assault25()
	{
		// The 60 s bar covers the opening phase and is replaced once the last prefab setup is
		// made.
		SetProgressBarTime(60.0f, 1.0f);

		// GameObject.Find returns null when no active object has this name. Every later use of the
		// obstacle goes through the catapultObstacle check, so the assault still runs without it.
		GameObject obstacleGO = GameObject.Find("Catapult_Obstacle");
		CatapultObstacle catapultObstacle = null;
		
		// Is does not always exist.
		if (obstacleGO != null)
		{
			// GetComponent returns null when the object lacks the component, which leaves
			// catapultObstacle null.
			catapultObstacle = (CatapultObstacle) obstacleGO.GetComponent(typeof(CatapultObstacle));
			
			// Unity's bool conversion is false both for a missing component and for a destroyed
			// one, so this check covers both cases.
			if (catapultObstacle)
				catapultObstacle.acceptsVikings = false;
		}
		DefRockSetup();
		
		// With one entry, RANDOM_FROM_LIST can only pick this rock. The list is replaced by the
		// four-entry loop after the first threat wait.
		VikingSpawnPoint.instance.SetAirborneRockDataList(new VikingSpawnPoint.AirborneRockData[]{new VikingSpawnPoint.AirborneRockData(VikingSpawnPoint.AirborneProjectile.AIRBORNE_ROCK,	// airborne projectile
																									   1,																// min bursts
																									   1,																// max bursts
																									   0.33f)},															// discount
																			ListChangeMode.RANDOM_FROM_LIST);

		// begin the wave with AIRBORNE warriors
		// (one torch)
		SpawnNextWave(VikingSpawnPoint.VikingType.REGULAR_AIRBORNE_WARRIOR,
					  new Vector3(0, -11.5f, 0));

		// spawn three box carriers randomly (including two at the beginning and the middle)
		// with more loot than before
		StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(1.0f,
																		new Box.Reward[]{Box.Reward.SILVER_COIN,
																						 Box.Reward.SILVER_COIN,
																						 Box.Reward.GOLD_COIN,
																						 Box.Reward.RUBY_COIN},
																		ComputeBoxCarrierSpeedMult()));
		
		// All three carrier coroutines start in the same frame, so their delays share one origin.
		// Carriers appear at 1 s, 25–30 s and 45–50 s, always in that order because the ranges do
		// not overlap.
		StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(Random.Range(25.0f, 30.0f),
																		new Box.Reward[]{Box.Reward.SILVER_COIN,
																						 Box.Reward.SILVER_COIN,
																						 Box.Reward.GOLD_COIN,
																						 Box.Reward.RUBY_COIN},
																		ComputeBoxCarrierSpeedMult()));
		
		StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(Random.Range(45.0f, 50.0f),
																		new Box.Reward[]{Box.Reward.SILVER_COIN,
																						 Box.Reward.SILVER_COIN,
																						 Box.Reward.GOLD_COIN,
																						 Box.Reward.RUBY_COIN},
																		ComputeBoxCarrierSpeedMult()));

		// spawn some AIRBORNE warriors
		yield return new WaitForSeconds(5.0f);

		// This is applied 5 s into the assault, after the torch wave and the first box carrier.
		// The four spawn points 0 to 3 each get 2 bursts and are listed in SEQUENCE mode.
		VikingSpawnPoint.instance.SetInitPosDataList(new VikingSpawnPoint.InitPosData[]{new VikingSpawnPoint.InitPosData(0,	// initial spawn point
																						2,	// min bursts
																						2,	// max bursts
																						0),	// delay
																						 
																						 new VikingSpawnPoint.InitPosData(1,	// initial spawn point
																						2,	// min bursts
																						2,	// max bursts
																						0),	// delay

																						 new VikingSpawnPoint.InitPosData(2,	// initial spawn point
																						2,	// min bursts
																						2,	// max bursts
																						0),	// delay

																						 new VikingSpawnPoint.InitPosData(3,	// initial spawn point
																						2,	// min bursts
																						2,	// max bursts
																						0)},// delay

																	 ListChangeMode.SEQUENCE);											

		// The same value goes to both prefab entries and to the wait below. Edit the variable, not
		// one use of it.
		float remainingTime4_2 = 4.0f;
		VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[]{new VikingSpawnPoint.PrefabSetupData(8, 8, remainingTime4_2, 0.0f, false),	//FAST_WARRIOR
																					    new VikingSpawnPoint.PrefabSetupData(9, 8, remainingTime4_2, 0.0f, false)}); //STRONG_WARRIOR
		// Yielding on StartCoroutine suspends this assault until the wait coroutine finishes. The
		// threshold here is 12, against 0 for the last wait of the assault.
		yield return StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(remainingTime4_2, 12.0f));
		
		// do not spawn more AIRBORNE warriors
		VikingSpawnPoint.instance.SetInitPosDataList(new VikingSpawnPoint.InitPosData[]{new VikingSpawnPoint.InitPosData(-1,	// initial spawn point
																						-1,	// min bursts
																						-1,	// max bursts
																						0)},// delay
												     ListChangeMode.NO_CHANGE	);																								

		// vehicle spawner
		// a little more frequent than in previous scenes
		StartCoroutine(VehicleSpawner(new VikingSpawnPoint.VehicleType[]{VikingSpawnPoint.VehicleType.RAM_MACHINE_03,	// lvl 3 ram machine
																	     VikingSpawnPoint.VehicleType.RAM_MACHINE_02,	// lvl 2 ram machine
																	 	 VikingSpawnPoint.VehicleType.RAM_MACHINE,		// lvl 1 ram machine
																	 	 VikingSpawnPoint.VehicleType.RHINO},			// Rhino
									  23.0f,	// init timer
									  10.0f,	// min time between spawns
									  10.0f));	// max time between spawns

		// increase AIRBORNE BOMB presence
		VikingSpawnPoint.instance.SetAirborneRockDataList(new VikingSpawnPoint.AirborneRockData[]{new VikingSpawnPoint.AirborneRockData(VikingSpawnPoint.AirborneProjectile.AIRBORNE_BOMB,		// airborne projectile
																									   1,														// min bursts
																									   1,														// max bursts
																									   0.0f),													// discount

															 						new VikingSpawnPoint.AirborneRockData(VikingSpawnPoint.AirborneProjectile.AIRBORNE_BOMB,		// airborne projectile
																									   1,														// min bursts
																									   1,														// max bursts
																									   0.0f),													// discount

															 						new VikingSpawnPoint.AirborneRockData(VikingSpawnPoint.AirborneProjectile.AIRBORNE_ROCK,		// airborne projectile
																									   1,														// min bursts
																									   1,														// max bursts
																									   0.0f),													// discount

															 						new VikingSpawnPoint.AirborneRockData(VikingSpawnPoint.AirborneProjectile.AIRBORNE_ROCK,		// airborne projectile
																									   1,														// min bursts
																									   1,														// max bursts
																									   0.0f)},												// discount
																									   
																			 ListChangeMode.SEQUENCE_LOOP);															// Sequence mode

		// activate it again
		if (catapultObstacle && !catapultObstacle.IsDestroyed())
			catapultObstacle.acceptsVikings = true;
		
		// The same 50 s feeds all eight prefab entries, the progress bar and the closing wait.
		// Edit this variable rather than one of its uses.
		float remainingTime6 = 50.0f;
		VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[]{new VikingSpawnPoint.PrefabSetupData(8, 5, remainingTime6, 1.0f, false),		//FAST_WARRIOR
																					    new VikingSpawnPoint.PrefabSetupData(0, 5, remainingTime6, 1.0f, false), 	//REGULAR_WARRIOR
					   																	new VikingSpawnPoint.PrefabSetupData(10, 4, remainingTime6, 1.0f, false),	 //BOMB_REGULAR_WARRIOR
																					    new VikingSpawnPoint.PrefabSetupData(2, 3, remainingTime6, 1.0f, false, 9), //CIRCULAR_SAW_ARM
																					    new VikingSpawnPoint.PrefabSetupData(3, 2, remainingTime6, 1.0f, false, 9), //POWER_SAW_ARM
																					    new VikingSpawnPoint.PrefabSetupData(4, 1, remainingTime6, 1.0f, false),	//SAW_LEG_KILLER
																					    new VikingSpawnPoint.PrefabSetupData(13, 6, remainingTime6, 1.0f, false),	//ARCHER
																					    new VikingSpawnPoint.PrefabSetupData(5, 6, remainingTime6, 1.0f, false)});	//STRONG_AXE_MAN
	
		// This replaces the 60 s bar set at the start with the 50 s of this last phase.
		SetProgressBarTime(remainingTime6, 1.0f);
		
		yield return StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(remainingTime6, 0.0f));
		
		// IT IS NOT NECESSARY TO SPAWN ANYTHING FURTHER
		// SKIP DIRECTLY TO THE FINAL WAVE
		assaultState = AssaultState.FINAL_WAVE;			
	}

	/// <summary>
	/// Support for Assault26.
	/// </summary>
	public virtual IEnumerator Assault26_ShieldSpawn()
	{
		// Shields come at 0, 20 and 40 s after this coroutine starts. The third one uses a
		// different mix, with REGULAR_WARRIOR and BOMB_STRONG_WARRIOR.
		ShieldSpawn(VikingSpawnPoint.VehicleType.SHIELD, 
					new VikingSpawnPoint.VikingType[]{VikingSpawnPoint.VikingType.FAST_WARRIOR, 
													  VikingSpawnPoint.VikingType.STRONG_WARRIOR, 
													  VikingSpawnPoint.VikingType.BOMB_REGULAR_WARRIOR});
		
		yield return new WaitForSeconds(20); 
		
		ShieldSpawn(VikingSpawnPoint.VehicleType.SHIELD_HARD,
					new VikingSpawnPoint.VikingType[]{VikingSpawnPoint.VikingType.FAST_WARRIOR, 
													  VikingSpawnPoint.VikingType.STRONG_WARRIOR, 
													  VikingSpawnPoint.VikingType.BOMB_REGULAR_WARRIOR});
		
		yield return new WaitForSeconds(20);
		
		ShieldSpawn(VikingSpawnPoint.VehicleType.SHIELD_2X,
					new VikingSpawnPoint.VikingType[]{VikingSpawnPoint.VikingType.FAST_WARRIOR, 
													  VikingSpawnPoint.VikingType.REGULAR_WARRIOR, 
													  VikingSpawnPoint.VikingType.BOMB_STRONG_WARRIOR});
		
		yield return new WaitForSeconds(20);
	}

	/// <summary>
	/// Assault26 execution.
	/// </summary>
	public virtual IEnumerator Assault26()
	{	
		// Set pusher pick object
		VikingSpawnPoint.instance.pusherPickObj = PickObjMgr.PickObjectPropType.PICK_OBJ_RUBY;
		
		DefRockSetup();
		
		// This is started without yielding, so the shield timeline runs beside the rest of this
		// assault. The assault does not wait on it before setting the final-wave state.
		StartCoroutine(Assault26_ShieldSpawn());
		
		// sets the rock parameters
		VikingSpawnPoint.instance.SetAirborneRockDataList(new VikingSpawnPoint.AirborneRockData[]{new VikingSpawnPoint.AirborneRockData(VikingSpawnPoint.AirborneProjectile.AIRBORNE_ROCK,	// airborne projectile
																									   1,														// min bursts
																									   1,														// max bursts
																									   0.2f),													// discount
																									   
															  						new VikingSpawnPoint.AirborneRockData(VikingSpawnPoint.AirborneProjectile.AIRBORNE_HIVE,		// airborne projectile
																									   1,														// min bursts
																									   1,														// max bursts
																									   0.05f),													// discount
																									   
															 						new VikingSpawnPoint.AirborneRockData(VikingSpawnPoint.AirborneProjectile.AIRBORNE_BOMB,		// airborne projectile
																									   1,														// min bursts
																									   1,														// max bursts
																									   0)},													// discount
																									   
																			 ListChangeMode.RANDOM_FROM_LIST);															//Random from list;
					
		// The 72 s value drives the prefab entries, the bar and the wait together.
		float remainingTime = 72.0f;
		VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[]{new VikingSpawnPoint.PrefabSetupData(8, 15, remainingTime, 1.0f, false),	//FAST_WARRIOR
																					    new VikingSpawnPoint.PrefabSetupData(0, 15, remainingTime, 1.0f, false), 	//REGULAR_WARRIOR
					   																	new VikingSpawnPoint.PrefabSetupData(9, 12, remainingTime, 1.0f, false),	 //STRONG_WARRIOR
																					    new VikingSpawnPoint.PrefabSetupData(13, 15, remainingTime, 1.0f, false),	//ARCHER
																					    new VikingSpawnPoint.PrefabSetupData(5, 15, remainingTime, 1.0f, false)});	//STRONG_AXE_MAN
	
		SetProgressBarTime(remainingTime, 1.0f);
		
		yield return StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(remainingTime, 0.0f));
		
		// IT IS NOT NECESSARY TO SPAWN ANYTHING FURTHER
		// SKIP DIRECTLY TO THE FINAL WAVE
		assaultState = AssaultState.FINAL_WAVE;			
	}	
	

	/// <summary>
	/// Assault27 execution.
	/// </summary>
	public virtual IEnumerator Assault27()
	{
		// The 0.95 second argument is also used by wave 4's bar.
		SetProgressBarTime(60.0f, 0.95f);		
		DefRockSetup();
		
		float remainingTime;
		
		// Every box-carrier delay below counts from after this 2 s pause. Relative to the assault
		// start, the carriers come at about 3 s, 27–32 s and 47–52 s.
		yield return new WaitForSeconds(2.0f);
		
		StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(1.0f,
												   				new Box.Reward[]{Box.Reward.SILVER_COIN,
														 		Box.Reward.SILVER_COIN,
														 		Box.Reward.GOLD_COIN},
														ComputeBoxCarrierSpeedMult()));
		
		StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(Random.Range(25.0f, 30.0f),
												   				new Box.Reward[]{Box.Reward.SILVER_COIN,
														 		Box.Reward.SILVER_COIN,
														 		Box.Reward.GOLD_COIN},
														ComputeBoxCarrierSpeedMult()));
		
		StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(Random.Range(45.0f, 50.0f),
																		new Box.Reward[]{Box.Reward.SILVER_COIN,
																		Box.Reward.SILVER_COIN,
																		Box.Reward.GOLD_COIN},
																		ComputeBoxCarrierSpeedMult()));	
		
		//BASIC WARRIORS
		//WAVE 1
		VikingSpawnPoint.instance.SetInitPosDataList(new VikingSpawnPoint.InitPosData[]{new VikingSpawnPoint.InitPosData(0,	// initial spawn point
																						-1,	// min bursts
																						-1,	// max bursts
																						0)},// delay
												     ListChangeMode.NO_CHANGE);	
		// Each wave sets its spawn-point list right before its prefab setup. Odd waves use point 0
		// and even waves use -1, so keep each list call next to its wave when reordering.
		remainingTime = 2.0f;
		VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[]{new VikingSpawnPoint.PrefabSetupData(8, 8, remainingTime, 1.0f, false),	//FAST_WARRIOR
					    							   										new VikingSpawnPoint.PrefabSetupData(0, 2, remainingTime, 1.0f, false)}); //REGULAR_WARRIOR
			
		// Thresholds differ per wave: 10 here, 6 after wave 3, and 0 after waves 2, 4 and 5.
		yield return StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(remainingTime, 10.0f));	
		
		//WAVE 2
		VikingSpawnPoint.instance.SetInitPosDataList(new VikingSpawnPoint.InitPosData[]{new VikingSpawnPoint.InitPosData(-1,	// initial spawn point
																					-1,	// min bursts
																					-1,	// max bursts
																					0)},// delay
											     ListChangeMode.NO_CHANGE);	
											 
		remainingTime = 15.0f;
		VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[]{new VikingSpawnPoint.PrefabSetupData(8, 10, remainingTime, 1.0f, false),	//FAST_WARRIOR
				    							   										new VikingSpawnPoint.PrefabSetupData(0, 6, remainingTime, 1.0f, false), //REGULAR_WARRIOR
																						new VikingSpawnPoint.PrefabSetupData(9, 3, remainingTime, 1.0f, false),	//STRONG_WARRIOR
																						new VikingSpawnPoint.PrefabSetupData(6, 2, remainingTime, 1.0f, false),	//BIG_STRONG_WARRIOR
				   																		new VikingSpawnPoint.PrefabSetupData(13, 6, remainingTime, 1.0f, false),	 //ARCHER
				   																		new VikingSpawnPoint.PrefabSetupData(5, 6, remainingTime, 1.0f, false)}); 	//STRONG_AXE_MAN
		
		yield return StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(remainingTime, 0.0f));	
		
		//WAVE 3 ->2 AIRBORNE
		VikingSpawnPoint.instance.SetInitPosDataList(new VikingSpawnPoint.InitPosData[]{new VikingSpawnPoint.InitPosData(0,	// initial spawn point
																					-1,	// min bursts
																					-1,	// max bursts
																					0)},// delay
											     ListChangeMode.NO_CHANGE);	
		remainingTime = 2.0f;
		VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[]{new VikingSpawnPoint.PrefabSetupData(8, 4, remainingTime, 1.0f, false),	//FAST_WARRIOR
				    							   										new VikingSpawnPoint.PrefabSetupData(0, 6, remainingTime, 1.0f, false)}); //REGULAR_WARRIOR
		
		yield return StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(remainingTime, 6.0f));
		
		//WAVE 4	
		VikingSpawnPoint.instance.SetInitPosDataList(new VikingSpawnPoint.InitPosData[]{new VikingSpawnPoint.InitPosData(-1,	// initial spawn point
																					-1,	// min bursts
																					-1,	// max bursts
																					0)},// delay
											     ListChangeMode.NO_CHANGE);
												 
		// Camouflage level 2 stays set for all of wave 4 and is put back to 0 after the wave's
		// wait. Keep the two InitCamouflage calls paired when moving or adding waves.
		InitCamouflage(2);											 
		
		remainingTime = 15.0f;
		VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[]{new VikingSpawnPoint.PrefabSetupData(8, 10, remainingTime, 1.0f, false),	//FAST_WARRIOR
				    							   										new VikingSpawnPoint.PrefabSetupData(0, 6, remainingTime, 1.0f, false), //REGULAR_WARRIOR
																						new VikingSpawnPoint.PrefabSetupData(9, 3, remainingTime, 1.0f, false),	//STRONG_WARRIOR
																						new VikingSpawnPoint.PrefabSetupData(6, 2, remainingTime, 1.0f, false),	//BIG_STRONG_WARRIOR
				   																		new VikingSpawnPoint.PrefabSetupData(13, 6, remainingTime, 1.0f, false),	 //ARCHER
				   																		new VikingSpawnPoint.PrefabSetupData(5, 6, remainingTime, 1.0f, false)}); 	//STRONG_AXE_MAN
		
		// This resets the bar to wave 4's 15 s and keeps the 0.95 second argument of the opening
		// call. Wave 5 switches that argument to 1.0.
		SetProgressBarTime(remainingTime, 0.95f);
		
		yield return StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(remainingTime, 0.0f));	

		InitCamouflage(0);
		
		//WAVE 5
		VikingSpawnPoint.instance.SetInitPosDataList(new VikingSpawnPoint.InitPosData[]{new VikingSpawnPoint.InitPosData(0,	// initial spawn point
																					-1,	// min bursts
																					-1,	// max bursts
																					0)},// delay
											     ListChangeMode.NO_CHANGE);	
		remainingTime = 2.0f;
		VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[]{new VikingSpawnPoint.PrefabSetupData(8, 2, remainingTime, 1.0f, false),	//FAST_WARRIOR
				    							   										new VikingSpawnPoint.PrefabSetupData(0, 8, remainingTime, 1.0f, false)}); //REGULAR_WARRIOR
		
		SetProgressBarTime(remainingTime, 1.0f);			
		yield return StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(remainingTime, 0.0f));	
		
		//WAVE 6 ->1 AIRBORNE
		VikingSpawnPoint.instance.SetInitPosDataList(new VikingSpawnPoint.InitPosData[]{new VikingSpawnPoint.InitPosData(-1,	// initial spawn point
																					-1,	// min bursts
																					-1,	// max bursts
																					0)},// delay
											     ListChangeMode.NO_CHANGE);													 

		// Wave 6 only changes the spawn-point list. It hands over to the final wave straight away,
		// with no prefab setup or wait of its own.
		assaultState = AssaultState.FINAL_WAVE;
	}		


	/// <summary>
	/// Assault28 execution.
	/// </summary>
	public virtual IEnumerator Assault28()
	{
		float remainingTime7 = 60.0f;		
		VikingSpawnPoint.instance.SetType2Reward(VikingSpawnPoint.VikingType.STRONG_WARRIOR, PickObjMgr.PickObjectPropType.PICK_OBJ_COIN_SILVER);
		
		// Bombers are never safe from cannons
		VikingSpawnPoint.instance.SetType2Reward(VikingSpawnPoint.VikingType.BOMB_STRONG_WARRIOR, PickObjMgr.PickObjectPropType.PICK_OBJ_COIN_GOLD);		
		
		// Only anvils here
		SetRockDataList(new RockData[]{new RockData(Rock.RockType.ANVIL, 1.0f)},
						ListChangeMode.NO_CHANGE);			
		
		// Rams!!! (with different speeds)
		StartCoroutine(VehicleSpawner(new VikingSpawnPoint.VehicleType[]{VikingSpawnPoint.VehicleType.RAM_MACHINE_03,	// lvl 3 ram machine
																	 	 VikingSpawnPoint.VehicleType.RAM_MACHINE,		// lvl 1 ram machine
																	 	 VikingSpawnPoint.VehicleType.RAM_MACHINE_02,	// lvl 2 ram machine
																	 	 VikingSpawnPoint.VehicleType.RAM_MACHINE_03,	// lvl 3 ram machine
																	 	 VikingSpawnPoint.VehicleType.RAM_MACHINE,		// lvl 1 ram machine
																	 	 VikingSpawnPoint.VehicleType.RAM_MACHINE_02,	// lvl 2 ram machine
																	 	 VikingSpawnPoint.VehicleType.RAM_MACHINE_03,	// lvl 3 ram machine
																	 	 VikingSpawnPoint.VehicleType.RAM_MACHINE},		// lvl 1 ram machine
									  20.0f,	// init timer
									  10.0f,	// min time between spawns
									  10.0f));	// max time between spawns
		
		// This reassigns the value already set at the start. It is shared by the prefab setup, the
		// bar and the wait below.
		remainingTime7 = 60.0f;
		VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[]{new VikingSpawnPoint.PrefabSetupData(9, 4, remainingTime7, 1.0f, false),	//STRONG_WARRIOR
					   																	new VikingSpawnPoint.PrefabSetupData(11, 4, remainingTime7, 1.0f, false),	//BOMB_STRONG_WARRIOR //Reduce bomb usage.
					    						    									new VikingSpawnPoint.PrefabSetupData(2, 3, remainingTime7, 1.0f, false), //CIRCULAR_SAW_ARM
																					    new VikingSpawnPoint.PrefabSetupData(3, 2, remainingTime7, 1.0f, false),	//POWER_SAW_ARM
																					    new VikingSpawnPoint.PrefabSetupData(4, 1, remainingTime7, 1.0f, false)});	//SAW_LEG_KILLER
	
		SetProgressBarTime(remainingTime7, 1.0f);
		
		yield return StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(remainingTime7, 0.0f));
		
		// GO TO FINAL WAVE
		assaultState = AssaultState.FINAL_WAVE;		
	}
	
	/// <summary>
	/// Assault29 execution.
	/// </summary>
	public virtual IEnumerator Assault29()
	{
		SetProgressBarTime(70.0f, 1.0f);	
		
		VikingSpawnPoint.instance.pusherPickObj = PickObjMgr.PickObjectPropType.PICK_OBJ_COIN_GOLD;
		
		DefRockSetup();
		
		float remainingTime;
		
		// All three carriers are timed from the same frame: 20–25 s, 35–40 s and 45–50 s.
		StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(Random.Range(20.0f, 25.0f),
																		new Box.Reward[]{Box.Reward.SILVER_COIN,
																		Box.Reward.SILVER_COIN,
																		Box.Reward.GOLD_COIN},
																		ComputeBoxCarrierSpeedMult()));
		
		StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(Random.Range(35.0f, 40.0f),
																		new Box.Reward[]{Box.Reward.SILVER_COIN,
																		Box.Reward.SILVER_COIN,
																		Box.Reward.GOLD_COIN},
																		ComputeBoxCarrierSpeedMult()));
		
		StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(Random.Range(45.0f, 50.0f),
																		new Box.Reward[]{Box.Reward.SILVER_COIN,
																		Box.Reward.SILVER_COIN,
																		Box.Reward.GOLD_COIN},
																		ComputeBoxCarrierSpeedMult()));

		// begin the wave with strong AIRBORNE warriors
		SpawnNextWave(VikingSpawnPoint.VikingType.STRONG_AIRBORNE_WARRIOR,
					  new Vector3(0, -8.5f, 0));	

		remainingTime = 8.0f;
		// This is started without yielding, so the 8 s wait below runs alongside it. The closing
		// wait reuses remainingTime, the same 8 given to these prefab entries.
		StartCoroutine(VikingSpawnPoint.instance.WaitSetupPrefabsEx(50,
																	new VikingSpawnPoint.PrefabSetupData[]{new VikingSpawnPoint.PrefabSetupData(13, 5, remainingTime, 1.0f, false),	//ARCHER
					   																					    new VikingSpawnPoint.PrefabSetupData(5, 5, remainingTime, 1.0f, false)}, 0.0f)); //STRONG_AXE_MAN
	
		yield return new WaitForSeconds(8.0f);
		
		// MACHINES, LET'S WEIGH THOSE VIKINGS DOWN
		StartCoroutine(VehicleSpawner(new VikingSpawnPoint.VehicleType[]{VikingSpawnPoint.VehicleType.TRANSPORT_05,			// Transporter
																		 VikingSpawnPoint.VehicleType.TRANSPORT_03_BARREL,	// Transporter
																		 VikingSpawnPoint.VehicleType.WAR_MACHINE_02},		// WAR machine + barrel launcher
									  25.0f,	// init timer
									  10.0f,	// min time between spawns
									  10.0f));	// max time between spawns
	
		yield return StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(remainingTime, 0.0f));
		
		// GO TO FINAL WAVE
		assaultState = AssaultState.FINAL_WAVE;		
	}	

	/// <summary>
	/// Assault30 execution.
	/// </summary>
	public virtual IEnumerator Assault30()
	{
		SetProgressBarTime(110f, 0.9f);	
		
		// Set pusher pick object
		VikingSpawnPoint.instance.pusherPickObj = PickObjMgr.PickObjectPropType.PICK_OBJ_COIN_GOLD;
		
		DefRockSetup();
		
		float remainingTime;
		
		// These follow the same timing as Assault29: 20–25 s, 35–40 s and 45–50 s from this frame.
		StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(Random.Range(20.0f, 25.0f),
																		new Box.Reward[]{Box.Reward.SILVER_COIN,
																		Box.Reward.SILVER_COIN,
																		Box.Reward.GOLD_COIN},
																		ComputeBoxCarrierSpeedMult()));
		
		StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(Random.Range(35.0f, 40.0f),
																		new Box.Reward[]{Box.Reward.SILVER_COIN,
																		Box.Reward.SILVER_COIN,
																		Box.Reward.GOLD_COIN},
																		ComputeBoxCarrierSpeedMult()));
		
		StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(Random.Range(45.0f, 50.0f),
																		new Box.Reward[]{Box.Reward.SILVER_COIN,
																		Box.Reward.SILVER_COIN,
																		Box.Reward.GOLD_COIN},
																		ComputeBoxCarrierSpeedMult()));	

		// begin the wave with BASIC warriors
		// (one torch)
		SpawnNextWave();	

		remainingTime = 8.0f;
		// This is started without yielding, so the 8 s wait below runs alongside it. remainingTime
		// is reassigned before it is read again.
		StartCoroutine(VikingSpawnPoint.instance.WaitSetupPrefabsEx(50,
																	new VikingSpawnPoint.PrefabSetupData[]{new VikingSpawnPoint.PrefabSetupData(13, 5, remainingTime, 1.0f, false),	//ARCHER
					   																					    new VikingSpawnPoint.PrefabSetupData(5, 5, remainingTime, 1.0f, false)}, 0.0f)); //STRONG_AXE_MAN
	
		yield return new WaitForSeconds(8.0f);
		
		// MACHINES, LET'S WEIGH THOSE VIKINGS DOWN
		StartCoroutine(VehicleSpawner(new VikingSpawnPoint.VehicleType[]{VikingSpawnPoint.VehicleType.TRANSPORT_03_BARREL,	// Transporter
																		 VikingSpawnPoint.VehicleType.TRANSPORT_04_BARREL,	// Transporter
																		 VikingSpawnPoint.VehicleType.WAR_MACHINE},			// WAR machine
									  25.0f,	// init timer
									  10.0f,	// min time between spawns
									  10.0f));	// max time between spawns		

		// Airborne spawn points are enabled 17 s after the opening wave, from the 8 s and 9 s
		// waits.
		yield return new WaitForSeconds(9.0f);

		// pre-assault machine air attack: spawn AIRBORNE warriors
		VikingSpawnPoint.instance.SetInitPosDataList(new VikingSpawnPoint.InitPosData[]{new VikingSpawnPoint.InitPosData(0,	// initial spawn point
																						2,	// min bursts
																						2,	// max bursts
																						0),	// delay
																						 
																						 new VikingSpawnPoint.InitPosData(1,	// initial spawn point
																						2,	// min bursts
																						2,	// max bursts
																						0),	// delay

																						 new VikingSpawnPoint.InitPosData(2,	// initial spawn point
																						2,	// min bursts
																						2,	// max bursts
																						0),	// delay

																						 new VikingSpawnPoint.InitPosData(3,	// initial spawn point
																						2,	// min bursts
																						2,	// max bursts
																						0)},// delay

																	 ListChangeMode.SEQUENCE);											

		// Only the prefab setup below reads this value. The wait that follows passes a literal
		// 4.0, so changing remainingTime here does not change that wait.
		remainingTime = 1;
		VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[]{new VikingSpawnPoint.PrefabSetupData(8, 7, remainingTime, 0.5f, false),	//FAST_WARRIOR
					    							   										new VikingSpawnPoint.PrefabSetupData(0, 3, remainingTime, 0.5f, false)}); //REGULAR_WARRIOR
			
		yield return StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(4.0f, 12.0f));
		
		// do not spawn more AIRBORNE warriors
		VikingSpawnPoint.instance.SetInitPosDataList(new VikingSpawnPoint.InitPosData[]{new VikingSpawnPoint.InitPosData(-1,	// initial spawn point
																						-1,	// min bursts
																						-1,	// max bursts
																						0)},// delay
												     ListChangeMode.NO_CHANGE	);	

		//WAVE 2
		remainingTime = 15.0f;
		VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[]{new VikingSpawnPoint.PrefabSetupData(8, 6, remainingTime, 1.0f, false),	//FAST_WARRIOR
					    							   										new VikingSpawnPoint.PrefabSetupData(0, 4, remainingTime, 1.0f, false),  //REGULAR_WARRIOR
																							new VikingSpawnPoint.PrefabSetupData(9, 2, remainingTime, 1.0f, false)}); //STRONG_WARRIORR
			
		yield return StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(remainingTime, 12.0f));
		
		// This is paired with the InitCamouflage(0) after the light wave's wait, so level 1 covers
		// only this last wave.
		InitCamouflage(1);

		// light wave		
		remainingTime = 10.0f;
		// With a single entry, this light wave spawns only type 10.
		VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[]{new VikingSpawnPoint.PrefabSetupData(10, 10, remainingTime, 1.0f, false)}); //BOMB_REGULAR_WARRIORR

		SetProgressBarTime(remainingTime, 1.0f);			
		yield return StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(remainingTime, 0.0f));
		
		InitCamouflage(0);
		
		assaultState = AssaultState.FINAL_WAVE;												 
	}
	
	/// <summary>
	/// Assault31 execution.
	/// </summary>
	public virtual IEnumerator Assault31()
	{
		SetProgressBarTime(60.0f,0.9f);
		
		//Spawns only rocks.
		DefRockSetup();
		
		// Only two carriers come here, at 10–12 s and 45–50 s. The second carries gold and ruby
		// instead of silver.
		StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(Random.Range(10.0f, 12.0f),
																		new Box.Reward[]{Box.Reward.SILVER_COIN,
																		Box.Reward.SILVER_COIN,
																		Box.Reward.GOLD_COIN},
																		ComputeBoxCarrierSpeedMult()));
		
		
		StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(Random.Range(45.0f, 50.0f),
																		new Box.Reward[]{Box.Reward.GOLD_COIN,
																		Box.Reward.GOLD_COIN,
																		Box.Reward.RUBY_COIN},
																		ComputeBoxCarrierSpeedMult()));
		float remainingTime = 30.0f;
		
			
		// begin the wave with strong AIRBORNE warriors
		// (one torch)
		SpawnNextWave(VikingSpawnPoint.VikingType.STRONG_AIRBORNE_WARRIOR,
					  new Vector3(8.0f, -6.0f, 0));
		
		// The vehicle spawner and the 45 s prefab setup both begin 18 s into the assault.
		yield return new WaitForSeconds(18.0f);
		
		// MACHINES, LET'S WEIGH THOSE VIKINGS DOWN
		StartCoroutine(VehicleSpawner(new VikingSpawnPoint.VehicleType[]{VikingSpawnPoint.VehicleType.WAR_MACHINE_02,	// WAR machine with barrel
																		 VikingSpawnPoint.VehicleType.TRANSPORT_04_BARREL,	// Transporter with barrel
																		 VikingSpawnPoint.VehicleType.WAR_MACHINE},			// WAR machine
									  25.0f,	// init timer
									  10.0f,	// min time between spawns
									  10.0f));	// max time between spawns		
		
		remainingTime = 45.0f;
		VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[]{new VikingSpawnPoint.PrefabSetupData(8, 20, remainingTime, 1.0f, false),	//FAST_WARRIOR
					   																	new VikingSpawnPoint.PrefabSetupData(10, 8, remainingTime, 1.0f, false)}); //BOMB_REGULAR_WARRIOR
		// The literal 45 matches remainingTime above, so keep the two equal.
		SetProgressBarTime(45.0f, 0.9f);
	
		yield return StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(remainingTime, 0.0f));
		
		// Bring in the powers!
		SpawnNextWave(VikingSpawnPoint.VikingType.STRONG_AIRBORNE_WARRIOR,
					  new Vector3(0.0f, -5.0f, 0));		
		
		// The 3 s bar matches the 3 s wait below, after which the final wave starts.
		SetProgressBarTime(3.0f,1.0f);
		yield return new WaitForSeconds(3.0f);
		
		assaultState = AssaultState.FINAL_WAVE;
	}	
	
	/// <summary>
	/// Assault32 execution.
	/// </summary>
	public virtual IEnumerator Assault32()
	{
		// The spawner and prefab coroutines started below keep running on their own; the final
		// wave waits for the bar's span and a clear field.
		float remainingTime;
		VikingSpawnPoint.instance.pusherPickObj = PickObjMgr.PickObjectPropType.PICK_OBJ_RUBY;
		
		// This is started as a separate coroutine, so it runs alongside the tower spawner below.
		StartCoroutine(ForceStandardRocks(true, 3.5f));

		// Tower spawner!
		StartCoroutine(VehicleSpawner(new VikingSpawnPoint.VehicleType[]{VikingSpawnPoint.VehicleType.TOWER_MID_WEAK,	// Destructible mid level tower
																	 	 VikingSpawnPoint.VehicleType.TOWER_MID_WEAK,	// Destructible mid level tower
																	 	 VikingSpawnPoint.VehicleType.TOWER_MID_WEAK},	// Destructible mid level tower
									  25.0f,	// init timer
									  10.0f,	// min time between spawns
									  10.0f));	// max time between spawns		
		
		// spawn more archers
		remainingTime = 15.0f;
		StartCoroutine(VikingSpawnPoint.instance.WaitSetupPrefabsEx(50,
																	new VikingSpawnPoint.PrefabSetupData[]{new VikingSpawnPoint.PrefabSetupData(13, 5, remainingTime, 1.0f, false),	//ARCHER
					   																					    new VikingSpawnPoint.PrefabSetupData(5, 5, remainingTime, 1.0f, false)}, 0.0f)); //STRONG_AXE_MAN
	
		// The bar spans the 50 passed to WaitSetupPrefabsEx above plus remainingTime, so 50 + 15 =
		// 65 here. Change both numbers together to keep this sum matching those arguments.
		SetProgressBarTime(50 + remainingTime, 1.0f);
		yield return StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(50 + remainingTime, 0.0f));
		
		assaultState = AssaultState.FINAL_WAVE;
	}	
	
	/// <summary>
	/// Aux for Assault33.
	/// </summary>
	public virtual IEnumerator Assault33_Aux()
	{
		// SpawnNextWave runs 47 s after this coroutine starts (25 + 22). The vehicle spawner
		// started in between keeps running after this coroutine ends.
		yield return new WaitForSeconds(25.0f);
		
		// Machine spawner!
		StartCoroutine(VehicleSpawner(new VikingSpawnPoint.VehicleType[]{VikingSpawnPoint.VehicleType.WAR_MACHINE},	// WAR machine
									  25.0f,	// init timer
									  10.0f,	// min time between spawns
									  10.0f));	// max time between spawns		
		
		yield return new WaitForSeconds(22.0f);
				
		SpawnNextWave();
	}
}
