/*
 * Runs a repeatable spring assault as a Unity coroutine that configures viking waves through the
 * shared VikingSpawnPoint singleton. After each wave is set up, the coroutine either waits a fixed
 * number of seconds or waits on SceneDefs until the threat level reaches zero, then sets up the
 * next wave. It ends by setting assaultState to FINAL_WAVE.
 */
using UnityEngine;
using System.Collections;

public partial class SpringScene : TutorialScene  {

	public IEnumerator Assault40Repeat() {
		DefRockSetup();

		SetProgressBarTime( 85f, 1f );

		float time;
		time = 30f;
		VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[] {
			new VikingSpawnPoint.PrefabSetupData( VikingSpawnPoint.VikingType.NORMAL_NO_WEAPON,		5,	time,	1,		false ),
			new VikingSpawnPoint.PrefabSetupData( VikingSpawnPoint.VikingType.NORMAL,					5,	time,	1,		false ),	
			new VikingSpawnPoint.PrefabSetupData( VikingSpawnPoint.VikingType.SMALL_VIKING_GRASS,		5,	time,	1.5f,	false ),
			new VikingSpawnPoint.PrefabSetupData( VikingSpawnPoint.VikingType.LARGE_VIKING,			3,	time,	1.5f,	false ),			
		});
		float waitTime = 20f;
		yield return new WaitForSeconds( waitTime );

		VikingSpawnPoint.instance.pusherPickObj = PickObjMgr.PickObjectPropType.PICK_OBJ_COIN_SILVER;				// Give the player a nice, shiney coin if they knock out the catapultter

		// The catapult time argument is time - waitTime, which is 30 - 20 = 10 here.
		VikingSpawnPoint.instance.SetupVehiclePrefabsEx(new VikingSpawnPoint.PrefabSetupData[] {
			new VikingSpawnPoint.PrefabSetupData( VikingSpawnPoint.VikingType.CATAPULT,		2,			time - waitTime,	0,	false ),
		});

		yield return StartCoroutine( SceneDefs.instance.WaitForThreatLEqual(0, 0) );

		// Camouflage is set to 1 only around this wave's SetupPrefabsEx call and reset to 0 right
		// after it.
		InitCamouflage( 1, springCamouflage );

		time = 20f;
		VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[] {
			new VikingSpawnPoint.PrefabSetupData( VikingSpawnPoint.VikingType.NORMAL_NO_WEAPON,		5,	time,	1,		false ),
			new VikingSpawnPoint.PrefabSetupData( VikingSpawnPoint.VikingType.NORMAL,					5,	time,	1,		false ),	
			new VikingSpawnPoint.PrefabSetupData( VikingSpawnPoint.VikingType.SMALL_VIKING_GRASS,		5,	time,	1.5f,	false ),
		});

		InitCamouflage( 0, springCamouflage );

		yield return StartCoroutine( SceneDefs.instance.WaitForThreatLEqual(0, 0) );

		// Start a boxcarrier
		StartCoroutine( VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier( 0, new Box.Reward[] { Box.Reward.POWER_ARROW }, ComputeBoxCarrierSpeedMult() * 1.25f) );

		yield return new WaitForSeconds( g_WaitForPickTime + 3f );

		VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[] {
			new VikingSpawnPoint.PrefabSetupData( VikingSpawnPoint.VikingType.SKI_BOMBER,				7,	time,	1,		false ),
			new VikingSpawnPoint.PrefabSetupData( VikingSpawnPoint.VikingType.SNOW_VIKING,			8,	time,	1,		false ),
		});

		waitTime = 20f;

		// The progress bar gets 20 + 3 = 23 seconds, which is 3 seconds longer than the wait that
		// follows.
		SetProgressBarTime( waitTime + 3f, 1f );
		yield return new WaitForSeconds( waitTime );


		// The reward is set before the wave below is set up, and that wave includes LARGE_VIKING.
		VikingSpawnPoint.instance.SetType2Reward( VikingSpawnPoint.VikingType.LARGE_VIKING, PickObjMgr.PickObjectPropType.PICK_OBJ_COIN_SILVER );
		// time is still 20 from the earlier wave and waitTime is 20, so every entry here passes 20
		// - 20 = 0.
		VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[] {
			new VikingSpawnPoint.PrefabSetupData( VikingSpawnPoint.VikingType.SMALL_VIKING_GRASS,	10,	time - waitTime,	1.5f,		false ),
			new VikingSpawnPoint.PrefabSetupData( VikingSpawnPoint.VikingType.NORMAL,				10,	time - waitTime,	1.5f,		false ),	
			new VikingSpawnPoint.PrefabSetupData( VikingSpawnPoint.VikingType.LARGE_VIKING,		3,	time - waitTime,	1.5f,		false ),			
		});
		
		assaultState = AssaultState.FINAL_WAVE;
		// Unlike the earlier waves, there is no threat wait here, so the coroutine ends one frame
		// after the final wave is set up.
		yield return null;
	}
}
