/*
 * Runs a scripted, skippable hive-rock tutorial before the normal nineteenth assault of an autumn
 * scene. Assault19 starts DoAssault19, which sets the rock sequence and may run OnHiveTut before
 * spawning soldiers and starting the base assault. OnHiveTut moves through camera shots, lookout
 * trolls, the runner, a gunner, a small viking wave and a scripted hand that fires the slingshot.
 * After each wait it checks that assaultState is still INTRO, so HiveTutSkip can end it by setting
 * RUN. Both the natural end and the skip release the shared actor fields, restore the sling range
 * level and stats, and switch the current tutorial to AIR.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class HiveTutorialScene : AutumnScene
{	
	/// <summary>
	/// When false, DoAssault19 never starts the tutorial.
	/// </summary>
	public bool hiveTut = true;
	/// <summary>
	/// Camera shots for 4:3 screens. OnHiveTut reads entries 0 to 7 by position, so their order
	/// matters. Entry 7 repeats the Tut_04 position with a different rotation.
	/// </summary>
	private CustomCamData[] tutCamData4_3 = new CustomCamData[] {
		new CustomCamData("Tut_01_Cam",new Vector3( 25.92065f , 8.418168f ,-36.10328f),new Vector3( 352.6229f,0,0 )),
		new CustomCamData("Tut_02_Cam",new Vector3( 30.14865f , 8.835291f ,-36.00091f),new Vector3( 352.5236f  , 1.641863f  , 359.9876f  )),
		new CustomCamData("Tut_03_Cam",new Vector3( 46.07367f , 8.583254f ,-24.13795f),new Vector3( 353.9106f , 352.5972f , 358.6097f  )),
		new CustomCamData("Tut_04_Cam",new Vector3( 34.0472f ,12.35966f ,-27.25763f),new Vector3( 354.3535f ,0.474931f , 359.0103f )),
	    new CustomCamData("Tut_05_Cam",new Vector3( 43.78442f ,4.2f ,-82.40344f),new Vector3(351.588f ,354.2627f ,0.161095f )),
		new CustomCamData("Tut_06_Cam",new Vector3( 16.999002f , 4.375318f , -100.0958f ),new Vector3( 352.514f , 1.60473f , 359.1068f )),
		new CustomCamData("Tut_07_Cam",new Vector3( 25.00453f , 4.026758f ,-110.38402f),new Vector3( 352.6229f,0,0 )),
		new CustomCamData("Tut_04_Cam",new Vector3( 34.0472f ,12.35966f ,-27.25763f),new Vector3( 352.6229f,0,0 )),
		new CustomCamData("Tut_3b_Cam",new Vector3( 37.0f ,12.35966f ,-27.25763f),new Vector3( 354.3535f  , 0.474954f  , 359.0103f ))
	};
	/// <summary>
	/// Camera shots for 16:9 screens, read by the same indexes as the 4:3 table. Here entry 7 is
	/// Tut_3b rather than the Tut_04 repeat, so shot 7 differs between aspects, as do shots 4 and
	/// 6.
	/// </summary>
	private CustomCamData[] tutCamData16_9 = new CustomCamData[] {
		new CustomCamData("Tut_01_Cam",new Vector3( 25.92065f , 8.418168f ,-36.10328f),new Vector3( 352.6229f,0,0 )),
		new CustomCamData("Tut_02_Cam",new Vector3( 30.14865f , 8.835291f ,-36.00091f),new Vector3( 352.5236f  , 1.641863f  , 359.9876f  )),
		new CustomCamData("Tut_03_Cam",new Vector3( 46.07367f , 8.583254f ,-24.13795f),new Vector3( 353.9106f , 352.5972f , 358.6097f  )),
		new CustomCamData("Tut_04_Cam",new Vector3( 34.0472f ,12.35966f ,-27.25763f),new Vector3( 354.3535f ,0.474931f , 359.0103f )),
	    new CustomCamData("Tut_05_Cam",new Vector3( 39.41711f ,3.0f ,-82.40344f),new Vector3(351.588f ,354.2627f ,0.161095f )),
		new CustomCamData("Tut_06_Cam",new Vector3( 16.999002f , 4.375318f , -100.0958f ),new Vector3( 352.514f , 1.60473f , 359.1068f )),
		new CustomCamData("Tut_07_Cam",new Vector3(  22.00453f , 4.026758f ,-97.38402f),new Vector3( 352.6229f,0,0 )),
		new CustomCamData("Tut_3b_Cam",new Vector3( 37.0f ,12.35966f ,-27.25763f),new Vector3( 354.3535f  , 0.474954f  , 359.0103f ))
	};
	/// <summary>
	/// Assigned in OnHiveTut from one of the two tables, depending on GlobalObj's panoramic aspect
	/// check.
	/// </summary>
	private CustomCamData[] selectedCamData;
	
	/// <summary>
	/// The values index the lookout array. LOOKOUT_COUNT is 2, which matches the array length and
	/// bounds the loops over it.
	/// </summary>
	public enum LookoutType {
		LOOKOUT_TROLL_01,
		LOOKOUT_TROLL_02,
		LOOKOUT_COUNT
	};
	
	/// <summary>
	/// A value of -1 means nothing is saved. It otherwise holds the profile's real sling range
	/// level while the tutorial forces it to 1. Both exit paths restore it and set -1 again, so the
	/// restore happens at most once.
	/// </summary>
	private int savedSlingRangeLevel = -1;
	
	public GameObject lookOutPrefab;
	public Lookout[] lookout = new Lookout[2];
	
	/// <summary>
	/// Actors held between tutorial steps. Each is set to null when released, so release calls can
	/// repeat harmlessly.
	/// </summary>
	private Runner runner;
	private Gunner gunner;
	private WarriorWave wave;
	
	public override bool OnSceneReadySpawnVikings()
	{
		return false;
	}
	
	/// <summary>
	/// Skips only while the hive tutorial is the current one.
	/// </summary>
	public override void OnSkipHit()
	{
		if(currentTutorial == Profile.Tutorial.HIVE)
			HiveTutSkip();
	}
	
	/// <summary>
	/// DoAssault19 runs as its own coroutine, and an empty enumerator is returned. A caller that
	/// yields on Assault19 therefore does not wait for the tutorial.
	/// </summary>
	public override IEnumerator Assault19()
	{  StartCoroutine(DoAssault19());
	   return UnityScript.Lang.UnityRuntimeServices.EmptyEnumerator;
	}
	
	public virtual IEnumerator DoAssault19()
	{
		// One hive rock followed by three standard rocks, repeating in that order.
		SetRockDataList(new RockData[] {new RockData(Rock.RockType.HIVE_ROCK,0),
										new RockData(Rock.RockType.STANDARD_ROCK,0),
										new RockData(Rock.RockType.STANDARD_ROCK,0),
										new RockData(Rock.RockType.STANDARD_ROCK,0)
										},ListChangeMode.SEQUENCE_LOOP);
								
		assaultState = AssaultState.RUN;
		
		VikingSpawnPoint.instance.ComputeDefSpawnPos(true);
		VikingSpawnPoint.instance.DisableAllPrefabs();
		
		// The tutorial runs only when hiveTut is set, the last tutorial recorded is not 13, and
		// either the tutorial is forced or the profile's tutorial entry 13 is not above zero.
		if(hiveTut && GlobalObj.instance.lastTutotial != 13)
			if(ConstData.instance.forceTutorial || SaveData.instance.CurrentProfile().tutorial[13] <= 0)
			{
				 GlobalObj.instance.lastTutotial = 13;
				 // Yielding on the coroutine holds back the theme, the soldiers and the base
				 // assault until OnHiveTut finishes or exits early.
				 yield return StartCoroutine(OnHiveTut());
			}

		SetInGameTheme();
		
		SpawnSoldiers(true);
		InitTransientStats();
		
		// Goes through BaseAssault19 so the base class version runs. Calling Assault19 here would
		// dispatch to this override and start DoAssault19 again.
		StartCoroutine(BaseAssault19());
	}
	
	private IEnumerator BaseAssault19()
	{
		return base.Assault19();
	}
	
	/// <summary>
	/// Spawns at most one wave: a call while a wave is held does nothing. Its vikings have
	/// projectile avoidance turned off, so they do not dodge the tutorial shot.
	/// </summary>
	public virtual void SpawnWave()
	{
		if(wave == null){
		 wave = WaveSpawner.instance.SpawnWarriorWave(new WaveSpawner.WaveData(0,3,0,0,0,0,0,0,PickObjMgr.PickObjectPropType.PICK_OBJ_NONE,3.0f,0,1.25f,1.0f));
		 if(wave != null)
		 {
			for(int i = 0; i < wave.objects.Length; i++)
			{
				Viking viking = wave.objects[i] as Viking;
				if(viking)
					viking.avoidProjectiles = false;
			}
		 }
		}
	}
	
	/// <summary>
	/// Only a wave with percentage above zero is ordered back, and living vikings retreat at speed
	/// 7. The reference is cleared in every case, which lets SpawnWave create a new wave later.
	/// </summary>
	public virtual void WaveRetreat()
	{
		if(wave != null && wave.percentage > 0)
		{
			for(int i = 0; i < wave.objects.Length; i++)
			if(wave.objects[i] != null)
			{
				Viking viking = wave.objects[i] as Viking;
				if(viking != null && viking.IsAlive())
				{
				   viking.MovSpeed = 7;
				   viking.OrderRetreat();
				}
			}
		}
		wave = null;
	}
	
	
	/// <summary>
	/// Resets the gunner's wait-still and drops the reference, so a second call does nothing.
	/// </summary>
	public virtual void ReleaseGunner()
	{
		if(gunner != null)
		{
		  gunner.ResetWaitStill();
		  gunner = null;
		}
	}
	
	/// <summary>
	/// Puts the runner back into waiting for orders and drops the reference.
	/// </summary>
	public virtual void ReleaseRunner()
	{
		if(runner)
		{
		  runner.StartWaitForOrders(false);
		  runner = null;
		}
	}
	
	
	/// <summary>
	/// Scripted intro sequence. Each wait is followed by a check of assaultState, and the coroutine
	/// ends at the first check after a skip sets RUN.
	/// </summary>
	public virtual IEnumerator OnHiveTut()
	{
		// A fixed seed makes Random calls during the scripted sequence repeat the same way every
		// run.
		Random.seed = (int)0;
	
		// Paired with RestoreStats at the natural end and in HiveTutSkip.
		BackupStats();
	
		int i;
		// The kill baseline. The loop after the shot waits until the profile's kill stat rises
		// above it.
		int kills = SaveData.instance.CurrentProfile().GetStat((int) Profile.Stat.KILLS);
		
		for( i = 0; i < (int)(LookoutType.LOOKOUT_COUNT); i++)
		{
			GameObject lookoutGO = (GameObject)Instantiate(lookOutPrefab);
			// The Lookout component sits on the prefab's first child. If it is missing, the
			// tutorial stops here.
			lookout[i] = (Lookout)lookoutGO.transform.GetChild(0).gameObject.GetComponent(typeof(Lookout));
			if(lookout[i] == null)
				yield break;
			
			lookout[i].StartAlert();
		} // for
		
		// inc un poco la separación de los dos trolls
		lookout[(int)LookoutType.LOOKOUT_TROLL_02].transform.position = 
		 new Vector3(lookout[(int)LookoutType.LOOKOUT_TROLL_02].transform.position.x + 1.4f,
		 	         lookout[(int)LookoutType.LOOKOUT_TROLL_02].transform.position.y,
			         lookout[(int)LookoutType.LOOKOUT_TROLL_02].transform.position.z);
	    // Advances the second troll's idle animation by half a cycle so the two trolls do not move
	    // in step.
	    lookout[(int)LookoutType.LOOKOUT_TROLL_02].animation["Runner_Idle"].normalizedTime = 
		 lookout[(int)LookoutType.LOOKOUT_TROLL_02].animation["Runner_Idle"].normalizedTime + 0.5f;
		
		Fortress.instance.PrincessIdle();
		
		currentTutorial = Profile.Tutorial.HIVE;
		
		assaultState = AssaultState.INTRO;
		
		// Cinematic mode with input, tween bounds and slingshot reload all disabled until the hand
		// sequence.
		InputMgr.instance.TweeningBoundsEnabled(false);
		InputMgr.instance.InputEnabled(false);
		InputMgr.instance.SetCinematicMode();
		SlingShot.instance.EnableReload(false);
		
		runner = Fortress.instance.InitializeRunner(0);
		
		
		if(GlobalObj.instance.GetPanoramicAspect()) {
			selectedCamData = tutCamData16_9; 
		} else { 
			selectedCamData = tutCamData4_3; 
		}
		 
		// Snaps straight to shot 0 with zero transition time.
		InputMgr.instance.SetCurrentCam(selectedCamData[0],0.0f);
		// cámara en el troll ocioso
		
		yield return null;
		
		if(assaultState != AssaultState.INTRO)
			yield break;
		
		InputMgr.instance.SetCurrentCam(selectedCamData[1],SceneDefs.g_TextReadTime * 2);
		// cárnara en el runner
		
		yield return new WaitForSeconds(1.5f);
		 
		if(assaultState != AssaultState.INTRO)
			yield break;
		
		// Waits each frame until the runner reaches WAIT_FOR_ORDERS before putting it to sleep.
		while(runner.state != Runner.RunnerState.WAIT_FOR_ORDERS) 
		{
			yield return null;
			if(assaultState != AssaultState.INTRO)
				yield break;
		}
		
		runner.SeatAndSleep();
		
		InputMgr.instance.SetCurrentCam(selectedCamData[2]);	// cámara del wait_for_placement
	    // WaitForSecondsOrTouch lets the player cut the wait short with a touch.
	    yield return StartCoroutine(Util.WaitForSecondsOrTouch(1.0f));
		if(assaultState != AssaultState.INTRO)
			yield break;
		
		AudioMgr.instance.ForcePlayClip(SoundType.SNORT);
		GlobalObj.instance.ShowInGameMsg(LocMgr.GetText("#HIVE_TUT_01"),true,ConstData.instance.runnerColor);
		yield return StartCoroutine(Util.WaitForSecondsOrTouch(SceneDefs.g_TextReadTime));
		if(assaultState != AssaultState.INTRO)
			yield break;
		
		InputMgr.instance.SetCurrentCam(selectedCamData[3]);	// cárnara en el troll
		yield return StartCoroutine(Util.WaitForSecondsOrTouch(1.0f));
		if(assaultState != AssaultState.INTRO)
			yield break;
		
		yield return StartCoroutine(SoldierTalk(lookout[(int)LookoutType.LOOKOUT_TROLL_01], LocMgr.GetText("#HIVE_TUT_02"),true,true,ConstData.instance.gunnerColor));
		if(assaultState != AssaultState.INTRO)
			yield break;
		
		yield return StartCoroutine(SoldierTalk(lookout[(int)LookoutType.LOOKOUT_TROLL_02],LocMgr.GetText("#HIVE_TUT_03"),true,true,ConstData.instance.archerColor));
		if(assaultState != AssaultState.INTRO)
			yield break;
		
		// Moves to shot 7 with an 8-second transition while the first troll talks.
		InputMgr.instance.SetCurrentCam(selectedCamData[7],8.0f);
		yield return StartCoroutine(SoldierTalk(lookout[(int)LookoutType.LOOKOUT_TROLL_01], LocMgr.GetText("#HIVE_TUT_04"), true, true,ConstData.instance.gunnerColor));
		if(assaultState != AssaultState.INTRO)
			yield break;
		
		lookout[(int)LookoutType.LOOKOUT_TROLL_01].StartFlee();
		
		yield return StartCoroutine(Util.WaitForSecondsOrTouch(1.0f));
		if(assaultState != AssaultState.INTRO)
			yield break;
		
		lookout[(int)LookoutType.LOOKOUT_TROLL_02].FaceRight();
		// Waits until the first lookout compares equal to null, which is how a destroyed Unity
		// object compares.
		while(lookout[(int)LookoutType.LOOKOUT_TROLL_01] != null)
			{
			yield return null;
			
			if(assaultState != AssaultState.INTRO)
				yield break;
		}
		
		gunner = InitGunner(Rock.RockType.HIVE_ROCK);
		
		// The hand sequence needs the gunner to have reached WAIT_FOR_SLINGSHOT first.
		while(gunner.state != Gunner.GunnerState.WAIT_FOR_SLINGSHOT) {
			yield return null;
			 
			if(assaultState != AssaultState.INTRO)
				yield break;
		}
		
		InputMgr.instance.SetCurrentCam(selectedCamData[4]);	// cárnara en el fuego troll

		yield return StartCoroutine(SoldierTalk(lookout[(int)LookoutType.LOOKOUT_TROLL_02],LocMgr.GetText("#HIVE_TUT_05"),true,true,ConstData.instance.archerColor));
		if(assaultState != AssaultState.INTRO)
			yield break;
		
		yield return StartCoroutine(SoldierTalk(lookout[(int)LookoutType.LOOKOUT_TROLL_01],LocMgr.GetText("#HIVE_TUT_06"),true,true,ConstData.instance.gunnerColor));
		if(assaultState != AssaultState.INTRO)
			yield break;
		
		SpawnWave();
		
		// 	p punto 6: para no entretener una rutina ya que seria un hive en ese punto
		gunner.standStillAfterReload = true;
		SlingShot.instance.EnableReload(true);
		
		// Checks handGO rather than the returned hand to decide whether the hand exists.
		Hand hand = SpawnHand(false);
		if(handGO == null )
			yield break;
		
		savedSlingRangeLevel = SaveData.instance.CurrentProfile().GetLevel( ((int)Profile.Upgrade.SLING_RANGE));
		// Forces the sling range upgrade to level 1 for the scripted shot. The real level was
		// saved just above.
		SaveData.instance.CurrentProfile().SetLevel( ((int)Profile.Upgrade.SLING_RANGE), 1);
		
		hand.Press(0.0f);

		// mueve la mano a la posición del slingshot para la animación
		Vector3 slingshotPos = SlingShot.instance.vSlingshotCenter.transform.position;
		// Springs the hand to 1 unit right of the slingshot center over 2 seconds, matching the
		// 2-second wait that follows.
		iTween.MoveTo(handGO,new Hashtable{{"x",(slingshotPos.x+1.0f)},
									{"y",slingshotPos.y},
									{"z",0.0f},
									{"easeType","spring"},
				                    {"time",2.0f}});
		yield return new WaitForSeconds(2.0f); 
				
		if(assaultState != AssaultState.INTRO || handGO == null ) 
			yield break;
		
		while(SlingShot.instance.slingshotState != SlingshotState.LOADED) {
		  yield return null;
			
		  if(assaultState != AssaultState.INTRO  || handGO == null)
			yield break; 
		}
		
		// The skip button is disabled while the hand drags the slingshot and is re-enabled once
		// the shot is released.
		GlobalObj.instance.SetPauseMode(PauseButtonMode.PAUSE_SKIP_DISABLED);
		hand.Press(1.0f);
		
		SlingShot.instance.StartKinematic(handGO.transform);
		slingshotPos = SlingShot.instance.vSlingshotCenter.transform.position;
		// Pulls back along the line from the runner through the slingshot center, to the full
		// sling length. Example: runner at (0,0), center at (3,4) and max length 2 give dir
		// (0.6,0.8) and a target of (4.2,5.6).
		Vector2 dir = (slingshotPos - runner.trans.position).normalized;
		Vector2 targetPos = (slingshotPos + (Vector3)(dir*SlingShot.instance.fMaxSlingshotLength)); // en metros
		 
		iTween.MoveTo(handGO,new Hashtable{
			{"x",targetPos.x},
			{"y",targetPos.y},
			{"easeType","easeOutQuad"},
			{"time",2.5f}});
		yield return StartCoroutine(Util.WaitForSecondsOrTouch(2.5f));
			
		if(assaultState != AssaultState.INTRO)
			yield break;
		
		Fortress.instance.PrincessToPanic();
		StartSpeech(SoundType.PRINCESS_SCREAM);
		GlobalObj.instance.ShowInGameMsg(LocMgr.GetText("#HIVE_TUT_07"),true,ConstData.instance.princessColor);
		yield return StartCoroutine(Util.WaitForSecondsOrTouch(SceneDefs.g_TextReadTime*0.25f));
		if(assaultState != AssaultState.INTRO || handGO == null)
			yield break;
		InputMgr.instance.SetCurrentCam(selectedCamData[5]);	// cárnara en el prisionero
		yield return StartCoroutine(Util.WaitForSecondsOrTouch(1.0f)); 
		if(assaultState != AssaultState.INTRO || handGO == null)
			yield break;
		
		runner.CrossFadeQueued("Waving",0.1f);
		GlobalObj.instance.ShowInGameMsg(LocMgr.GetText("#HIVE_TUT_08"),true,ConstData.instance.archerColor);
		
		yield return StartCoroutine(Util.WaitForSecondsOrTouch(1.0f));
		
		if(assaultState != AssaultState.INTRO || handGO == null)
			yield break;
		
		runner.CrossFadeQueued("Runner_Idle",0.1f);
		
		float tutTime = 4.93f; // segundos
	    
		// Sets the wave speed so the first viking covers the distance to x 8.672066 in 4.93
		// seconds. Example: a start at x 30 gives (8.672066 - 30) / 4.93, about -4.33 per second.
		wave.meanSpeed = (8.672066f - wave.objects[0].transform.position.x)/ tutTime;
		
		// masageado para evitar problemas
		
		targetPos = (slingshotPos + (Vector3)(new Vector2(1.0f,-1.0f).normalized*SlingShot.instance.fMaxSlingshotLength*0.78f)); // en metros
		 
		iTween.MoveTo(handGO,new Hashtable{
			{"x",targetPos.x},
			{"y",targetPos.y},
			{"easeType","easeOutQuad"},
			{"time",1.0f}});
		yield return new WaitForSeconds(1.1f); 
		
		if(assaultState != AssaultState.INTRO || handGO == null)
			yield break;
		
		// HACK para evitar que se descongelen los rocosillos del trebol
		Random.seed = (int)0;
		
		 hand.Release();
		
		Hive hive = (Hive)SlingShot.instance.GetRock().GetComponentInChildren(typeof(Hive));
		// forceLaunchBall is set before the release call so the rock is launched.
		SlingShot.instance.forceLaunchBall = true;
		SlingShot.instance.OnSlingshotRelease();
		
		yield return new WaitForSeconds(0.33f);  // pq el hive suelta sus piratas al cabo de este tiempo
		if(assaultState != AssaultState.INTRO)
			yield break;
		
		 
	    // Restores the real sling range level once the shot is away.
	    if(savedSlingRangeLevel >= 0) 
			 {
			    SaveData.instance.CurrentProfile().SetLevel( ((int)Profile.Upgrade.SLING_RANGE), savedSlingRangeLevel);	
				savedSlingRangeLevel = -1;
			 }	
		 
		GlobalObj.instance.SetPauseMode(PauseButtonMode.PAUSE_SKIP);
		
	
		// Moves the hand off to the right, 20 units from the slingshot center.
		if(handGO != null)
			iTween.MoveTo(handGO,new Hashtable{{"x",(slingshotPos.x + 20)},
								{"y",slingshotPos.y},
								{"z",0.0f},
								{"time",2.5f}});
			
		while(SaveData.instance.CurrentProfile().GetStat((int)Profile.Stat.KILLS) <= kills) // Mientras no mueran vikings seguimos en modo tutorial
		{
			yield return null;
			if(assaultState != AssaultState.INTRO)
				yield break;
		}
		
		// los primeros vikings mueren esperamos que se recoloquen las cámaras
		
		GlobalObj.instance.ShowInGameMsg(LocMgr.GetText("#HIVE_TUT_09"),true,ConstData.instance.warriorColor);
		yield return StartCoroutine(Util.WaitForSecondsOrTouch(SceneDefs.g_TextReadTime));
		if(assaultState != AssaultState.INTRO)
			yield break;
		
		InputMgr.instance.SetCurrentCam(selectedCamData[2]);	// cárnara en el wait_for_placement
		yield return StartCoroutine(Util.WaitForSecondsOrTouch(1.0f));
		yield return StartCoroutine(SoldierTalk(runner, LocMgr.GetText("#HIVE_TUT_10"),true,true));
		
		if(assaultState != AssaultState.INTRO)
			yield break;
		
		// ESCAPAN LOS TROLLS.. SE LEVANTA EL PRINCIPE
		
		ReleaseGunner();
		ReleaseRunner();
		LookoutFlee();
		WaveRetreat();
		
		StopSpeech();
		GlobalObj.instance.HideInGameMsg();
		
		InputMgr.instance.SetGameMode();
		
		// The final shot 6 is followed by a wait for InputMgr.setCamTime before the hand is
		// removed.
		InputMgr.instance.SetIntroFinalCam(selectedCamData[6]);
		yield return new WaitForSeconds(InputMgr.setCamTime);
		if(assaultState != AssaultState.INTRO)
			yield break;
		DestroyHand();
		currentTutorial = Profile.Tutorial.AIR;
		// Passing false records the tutorial as completed. HiveTutSkip passes true.
		SaveData.instance.CurrentProfile().OnTutorial(Profile.Tutorial.HIVE,false);	// marcar tutorial como realizado
		assaultState = AssaultState.RUN;
		
		RestoreStats();
	}
	
	/// <summary>
	/// Ends the tutorial early. It marks it skipped, restores stats and releases the actors. If the
	/// hand is holding the slingshot in KINEMATIC state, it releases the ball with stickyBall set.
	/// Setting assaultState to RUN makes OnHiveTut return at its next check.
	/// </summary>
	public virtual void HiveTutSkip()
	{
		SaveData.instance.CurrentProfile().OnTutorial(Profile.Tutorial.HIVE,true);	// marcar tutorial como skipeado		
		StopCoroutine("OnHiveTut");
		RestoreStats();
		
		if(runner)	runner.EndTalk();
		if(gunner)  gunner.EndTalk();
		
		Fortress.instance.PrincessPanic();
		SlingShot.instance.EnableReload(true);
		
		ReleaseGunner();
		ReleaseRunner();
		LookoutFlee();
		WaveRetreat();
		
		InputMgr.instance.SetGameMode();
		if(SlingShot.instance.slingshotState == SlingshotState.KINEMATIC) {
			SlingShot.instance.stickyBall = true;
			SlingShot.instance.OnSlingshotRelease();
		}
		StopSpeech();
		GlobalObj.instance.HideInGameMsg();
		DestroyHand();
		
		assaultState = AssaultState.RUN;
		currentTutorial = Profile.Tutorial.AIR;
		
		// Spawns soldiers immediately when the tutorial is skipped.
		SpawnSoldiers(true);
		
		Fortress.instance.siegeMgr.siegeType = SiegeType.FORTRESS;
		// Reads shot 6 from selectedCamData, which OnHiveTut assigns.
		InputMgr.instance.SetIntroFinalCam(selectedCamData[6]);
		
		// Same restore as in OnHiveTut, so the level is only rewritten if the shot had not yet
		// been released.
		if(savedSlingRangeLevel >= 0) {
 			    SaveData.instance.CurrentProfile().SetLevel( ((int)Profile.Upgrade.SLING_RANGE),savedSlingRangeLevel);
				savedSlingRangeLevel = -1;
			 }
		
		LookoutFlee(); // por si acaso
	}
	
	/// <summary>
	/// Each lookout is told to flee and then dropped from the array, so repeat calls do nothing.
	/// </summary>
	public virtual void LookoutFlee()
	{
		for(int i = 0; i < (int)(LookoutType.LOOKOUT_COUNT); i++)
	    if(lookout[i] != null)
		{
		 lookout[i].StartFlee();
	     lookout[i] = null;
		}
	}
	
	public override bool PlayMusicOnStartup()
	{
		return false;
	}
}
