/*
 * Scripts six autumn-scene assaults as Unity coroutines. Each one configures the shared
 * VikingSpawnPoint singleton, the progress bar, wind and box carriers, then yields on timed waits
 * or SceneDefs threat waits between stages. Within an assault, a local remainingTime is reused as
 * the value handed to a stage's SetupPrefabsEx entries and to the wait that follows, which keeps
 * the two matched. Box carriers, vehicle spawners and auxiliary coroutines are started without
 * being awaited and keep running alongside the main sequence. Every assault sets assaultState to
 * FINAL_WAVE once its last wait returns.
 */
using UnityEngine;
using System.Collections;

public partial class AutumnScene : TutorialScene
{
    /// <summary>
    /// Runs four stages in strict order: a fixed-sequence position list, a short camouflage stage,
    /// a randomly drawn position list, and a closing stage. Each spawn setup is issued only after
    /// the previous wait returns, so moving a setup above a yield would fire it frames or seconds
    /// earlier.
    /// </summary>
    public virtual IEnumerator Assault33()
    {
        SetProgressBarTime(80f, 0.8f);
        // Floats are passed by value, so each PrefabSetupData keeps the remainingTime it was built
        // with; later reassignments affect only setups built after them.
        float remainingTime = default(float);
        DefRockSetup();
        // Started without yield, so Assault33_Aux runs alongside this coroutine; nothing in this
        // method stops it when the assault ends.
        StartCoroutine(Assault33_Aux());
		SpawnNextWave(VikingSpawnPoint.VikingType.STRONG_AIRBORNE_WARRIOR, new Vector3(0f, -6.5f, 0f));
		// The int overload of Random.Range excludes its upper bound, so this delay argument is 10
		// to 14 and the next one is 35 to 39. Both carrier coroutines start now and run in
		// parallel with the waves.
		StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(Random.Range(10, 15), new Box.Reward[] { Box.Reward.SILVER_COIN, Box.Reward.GOLD_COIN, Box.Reward.FIRECRACKER_ARROW }, ComputeBoxCarrierSpeedMult()));
		StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(Random.Range(35, 40), new Box.Reward[] { Box.Reward.SILVER_COIN, Box.Reward.GOLD_COIN, Box.Reward.SILVER_COIN }, ComputeBoxCarrierSpeedMult()));
		// The carrier coroutines were started before this five-second wait, so whatever delay they
		// apply began earlier than the waves configured below.
		yield return new WaitForSeconds(5f);
		// SEQUENCE mode over seven entries whose first arguments run 5, 6, 3, 2, 0, 1, 4. The same
		// order returns later with fractional fourth arguments under RANDOM_FROM_LIST.
		VikingSpawnPoint.instance.SetInitPosDataList(new VikingSpawnPoint.InitPosData[] { new VikingSpawnPoint.InitPosData(5, 1, 1, 0), new VikingSpawnPoint.InitPosData(6, 1, 1, 0), new VikingSpawnPoint.InitPosData(3, 1, 1, 0), new VikingSpawnPoint.InitPosData(2, 1, 1, 0), new VikingSpawnPoint.InitPosData(0, 1, 1, 0), new VikingSpawnPoint.InitPosData(1, 1, 1, 0), new VikingSpawnPoint.InitPosData(4, 1, 1, 0) }, ListChangeMode.SEQUENCE);
		// Large vikings get a null list with true and NO_CHANGE; the identical call appears in
		// Assault34 and in Assault37's loop.
		VikingSpawnPoint.instance.SetType2InitPosData(VikingSpawnPoint.VikingType.LARGE_VIKING, new VikingSpawnPoint.TypeInitPosData(null, true, -1, ListChangeMode.NO_CHANGE));
		remainingTime = 2;
		// This setup and the next are issued in the same frame with no yield between: first with
		// remainingTime 2 and 0.5f, then with remainingTime 20 and 1f.
		VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[] { new VikingSpawnPoint.PrefabSetupData(8, 10, remainingTime, 0.5f, false), new VikingSpawnPoint.PrefabSetupData(0, 4, remainingTime, 0.5f, false) });
		remainingTime = 20;
		// The entries whose first arguments are 2, 3 and 4 carry an extra sixth argument (9, 8, 9)
		// that the other entries omit.
		VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[] { new VikingSpawnPoint.PrefabSetupData(8, 6, remainingTime, 1f, false), new VikingSpawnPoint.PrefabSetupData(0, 5, remainingTime, 1f, false), new VikingSpawnPoint.PrefabSetupData(9, 4, remainingTime, 1f, false), new VikingSpawnPoint.PrefabSetupData(1, 4, remainingTime, 1f, false), new VikingSpawnPoint.PrefabSetupData(2, 3, remainingTime, 1f, false, 9), new VikingSpawnPoint.PrefabSetupData(3, 2, remainingTime, 1f, false, 8), new VikingSpawnPoint.PrefabSetupData(4, 1, remainingTime, 1f, false, 9) });
		// yield return StartCoroutine suspends this assault until WaitForThreatLEqual finishes,
		// here called with 20 and 0 to match the setup just issued.
		yield return StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(remainingTime, 0f));
		// Collapses the position list to one entry of all -1 with NO_CHANGE before the camouflage
		// stage; Assault37 and Assault38 use the same reset.
		VikingSpawnPoint.instance.SetInitPosDataList(new VikingSpawnPoint.InitPosData[] { new VikingSpawnPoint.InitPosData(-1, -1, -1, 0) }, ListChangeMode.NO_CHANGE);
        InitCamouflage(1);
        remainingTime = 3;
        VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[]{ new VikingSpawnPoint.PrefabSetupData(10, 8, remainingTime, 1f, false)});
        // Camouflage is switched off after a fixed remainingTime + 1 = 4 seconds rather than after
        // a threat wait, so this stage ends on time alone.
        yield return new WaitForSeconds(remainingTime + 1f);
        InitCamouflage(0);
        // Fourth arguments fall by 1/7 from 6/7 to 0 over the same seven first arguments, in the
        // same order as the earlier list; the mode is now RANDOM_FROM_LIST.
        VikingSpawnPoint.instance.SetInitPosDataList(new VikingSpawnPoint.InitPosData[]{ new VikingSpawnPoint.InitPosData(5, 1, 1, 6f / 7f), new VikingSpawnPoint.InitPosData(6, 1, 1, 5f / 7f), new VikingSpawnPoint.InitPosData(3, 1, 1, 4f / 7f), new VikingSpawnPoint.InitPosData(2, 1, 1, 3f / 7f), new VikingSpawnPoint.InitPosData(0, 1, 1, 2f / 7f), new VikingSpawnPoint.InitPosData(1, 1, 1, 1f / 7f), new VikingSpawnPoint.InitPosData(4, 1, 1, 0)}, ListChangeMode.RANDOM_FROM_LIST);
        remainingTime = 20;
        VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[]{ new VikingSpawnPoint.PrefabSetupData(8, 12, remainingTime, 1f, false), new VikingSpawnPoint.PrefabSetupData(0, 10, remainingTime, 1f, false), new VikingSpawnPoint.PrefabSetupData(9, 8, remainingTime, 1f, false)});
        yield return StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(remainingTime, 0f));
        remainingTime = 15;
        VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[]{ new VikingSpawnPoint.PrefabSetupData(11, 10, remainingTime, 1f, false), new VikingSpawnPoint.PrefabSetupData(6, 4, remainingTime, 1f, false)});
        // The bar is retimed to 15 after the closing setup is issued. In every assault, the last
        // SetProgressBarTime call passes 1f as its second argument.
        SetProgressBarTime(remainingTime, 1f);
        yield return StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(remainingTime, 0f));
        assaultState = AssaultState.FINAL_WAVE;
    }

    public virtual IEnumerator Assault34()
    {
        // The array has two consumers: its Length of 3 seeds the progress bar's vehicle count, and
        // the array itself goes to VehicleSpawner. Editing the list changes both.
        VikingSpawnPoint.VehicleType[] vehicleList = new VikingSpawnPoint.VehicleType[] { VikingSpawnPoint.VehicleType.TOWER_MID_WEAK, VikingSpawnPoint.VehicleType.TOWER_LARGE_STRONG, VikingSpawnPoint.VehicleType.TRANSPORT_06_SHIP };
        // AddProgressBarState may return null; in that case only the vehicle count is skipped and
        // the assault carries on.
        ProgressBarStateData progressState = AddProgressBarState();
        if (progressState != null)
            progressState.StartVehicleCount(vehicleList.Length, 1f);
        SetProgressBarTime(75f, 1f);
        float remainingTime = default(float);
        VikingSpawnPoint.instance.pusherPickObj = PickObjMgr.PickObjectPropType.PICK_OBJ_COIN_GOLD;
		StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(Random.Range(30, 35), new Box.Reward[] { Box.Reward.SILVER_COIN, Box.Reward.SILVER_COIN, Box.Reward.GOLD_COIN }, ComputeBoxCarrierSpeedMult()));
		StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(Random.Range(60, 65), new Box.Reward[] { Box.Reward.SILVER_COIN, Box.Reward.SILVER_COIN, Box.Reward.GOLD_COIN }, ComputeBoxCarrierSpeedMult()));
		DefRockSetup();
		SpawnNextWave();
		yield return new WaitForSeconds(5f);
		// VehicleSpawner starts after the five-second lead and is never awaited or stopped by this
		// method.
		StartCoroutine(VehicleSpawner(vehicleList, 30f, 10f, 10f));
		// remainingTime is 15 while these three PrefabSetupData sets are built, so they keep 15
		// even though the variable becomes 2 below.
		remainingTime = 15f;
		// All three coroutines start in the same frame, so any staggering between them comes only
		// from their first arguments: 20, 35 and 55.
		StartCoroutine(VikingSpawnPoint.instance.WaitSetupPrefabsEx(20f, new VikingSpawnPoint.PrefabSetupData[] { new VikingSpawnPoint.PrefabSetupData(13, 3, remainingTime, 1f, false), new VikingSpawnPoint.PrefabSetupData(5, 3, remainingTime, 1f, false) }, 0f));
        StartCoroutine(VikingSpawnPoint.instance.WaitSetupPrefabsEx(35f, new VikingSpawnPoint.PrefabSetupData[]{ new VikingSpawnPoint.PrefabSetupData(13, 3, remainingTime, 1f, false), new VikingSpawnPoint.PrefabSetupData(5, 3, remainingTime, 1f, false)}, 0f));
        StartCoroutine(VikingSpawnPoint.instance.WaitSetupPrefabsEx(55f, new VikingSpawnPoint.PrefabSetupData[]{ new VikingSpawnPoint.PrefabSetupData(13, 3, remainingTime, 1f, false), new VikingSpawnPoint.PrefabSetupData(5, 3, remainingTime, 1f, false)}, 0f));
        // Four entries whose fourth arguments fall by 0.25 steps from 0.75 to 0, drawn with
        // RANDOM_FROM_LIST.
        VikingSpawnPoint.instance.SetInitPosDataList(new VikingSpawnPoint.InitPosData[]{ new VikingSpawnPoint.InitPosData(0, 1, 1, 0.75f), new VikingSpawnPoint.InitPosData(1, 1, 1, 0.5f), new VikingSpawnPoint.InitPosData(2, 1, 1, 0.25f), new VikingSpawnPoint.InitPosData(3, 1, 1, 0)}, ListChangeMode.RANDOM_FROM_LIST);
        VikingSpawnPoint.instance.SetType2InitPosData(VikingSpawnPoint.VikingType.LARGE_VIKING, new VikingSpawnPoint.TypeInitPosData(null, true, -1, ListChangeMode.NO_CHANGE));
        remainingTime = 2f;
        VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[]{ new VikingSpawnPoint.PrefabSetupData(8, 10, remainingTime, 0.5f, false), new VikingSpawnPoint.PrefabSetupData(0, 4, remainingTime, 0.5f, false)});
        // This is the only threat wait, called with 2 and 0. FINAL_WAVE follows once it returns,
        // even if the vehicle spawner and the delayed setups started above are still running.
        yield return StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(remainingTime, 0f));
        assaultState = AssaultState.FINAL_WAVE;
    }

    public virtual IEnumerator Assault35()
    {
        SetProgressBarTime(77f, 1f);
        float remainingTime = default(float);
        // Five wind entries drawn with RANDOM_FROM_LIST; TO_FORTRESS_SOFT with 15 and 15 is listed
        // twice, and a second TO_FORTRESS_SOFT entry uses 5 and 5.
        SetWindDataList(new WindData[]{ new WindData(WindType.SOFT_BREEZE, 30f, 30f), new WindData(WindType.TO_FORTRESS_SOFT, 15f, 15f), new WindData(WindType.TO_FORTRESS_SOFT, 15f, 15f), new WindData(WindType.TO_FORTRESS_SOFT, 5f, 5f), new WindData(WindType.FROM_FORTRESS_SOFT, 15f, 15f)}, ListChangeMode.RANDOM_FROM_LIST);
        StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(Random.Range(30, 35), new Box.Reward[]{ Box.Reward.SILVER_COIN, Box.Reward.SILVER_COIN, Box.Reward.GOLD_COIN}, ComputeBoxCarrierSpeedMult()));
        StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(Random.Range(60, 65), new Box.Reward[]{ Box.Reward.SILVER_COIN, Box.Reward.SILVER_COIN, Box.Reward.GOLD_COIN}, ComputeBoxCarrierSpeedMult()));
        DefRockSetup();
        SpawnNextWave();
        StartCoroutine(VehicleSpawner(new VikingSpawnPoint.VehicleType[]{ VikingSpawnPoint.VehicleType.TRANSPORT_06_SHIP, VikingSpawnPoint.VehicleType.TRANSPORT_08_SPIKY, VikingSpawnPoint.VehicleType.TOWER_LARGE_STRONG}, 25f, 10, 10));
        // The lead here is 15 seconds, longer than the 5 used in Assault33 and Assault34, and it
        // starts after the vehicle spawner is already running.
        yield return new WaitForSeconds(15f);
        remainingTime = 60;
        // Nine entries all share remainingTime 60; the last four carry the extra sixth argument.
        VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[]{ new VikingSpawnPoint.PrefabSetupData(8, 6, remainingTime, 1f, false), new VikingSpawnPoint.PrefabSetupData(0, 5, remainingTime, 1f, false), new VikingSpawnPoint.PrefabSetupData(9, 4, remainingTime, 1f, false), new VikingSpawnPoint.PrefabSetupData(10, 4, remainingTime, 1f, false), new VikingSpawnPoint.PrefabSetupData(11, 2, remainingTime, 1f, false), new VikingSpawnPoint.PrefabSetupData(1, 4, remainingTime, 1f, false, 9), new VikingSpawnPoint.PrefabSetupData(2, 3, remainingTime, 1f, false, 9), new VikingSpawnPoint.PrefabSetupData(3, 2, remainingTime, 1f, false, 9), new VikingSpawnPoint.PrefabSetupData(4, 1, remainingTime, 1f, false, 8)});
        SetProgressBarTime(remainingTime, 1f);
        // With remainingTime 60, the Ex wait receives 45, 15 and 10. Changing remainingTime scales
        // the first two together, as 3/4 and 1/4 of it.
        yield return StartCoroutine(SceneDefs.instance.WaitForThreatLEqualEx(remainingTime * 3f / 4f, remainingTime * 1f / 4f, 10f));
        // A second SpawnNextWave is issued only after the Ex wait returns.
        SpawnNextWave();
        // The final wait uses a literal 3 that is not tied to remainingTime.
        yield return StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(3f, 0f));
        assaultState = AssaultState.FINAL_WAVE;
    }

    public virtual IEnumerator Assault36()
    {
        SetProgressBarTime(70f, 1f);
        float remainingTime = default(float);
        DefRockSetup();
        // DefSpawnAllWaves is started without yield and runs alongside the rest of this assault;
        // it is never stopped here.
        StartCoroutine(DefSpawnAllWaves());
        // Five vehicle types are passed with 30, 10 and 10, the widest list among these assaults.
        StartCoroutine(VehicleSpawner(new VikingSpawnPoint.VehicleType[] { VikingSpawnPoint.VehicleType.TRANSPORT_06_SHIP, VikingSpawnPoint.VehicleType.WAR_MACHINE_02, VikingSpawnPoint.VehicleType.SHIELD_3X, VikingSpawnPoint.VehicleType.TRANSPORT_04_BARREL, VikingSpawnPoint.VehicleType.TOWER_LARGE_STRONG }, 30f, 10, 10));
        yield return new WaitForSeconds(16f);
        // The fourth entry uses -1 as its first argument alongside 0 to 2; fourth arguments fall
        // from 0.75 to 0.
        VikingSpawnPoint.instance.SetInitPosDataList(new VikingSpawnPoint.InitPosData[]{ new VikingSpawnPoint.InitPosData(0, 1, 1, 0.75f), new VikingSpawnPoint.InitPosData(1, 1, 1, 0.5f), new VikingSpawnPoint.InitPosData(2, 1, 1, 0.25f), new VikingSpawnPoint.InitPosData(-1, 1, 1, 0)}, ListChangeMode.RANDOM_FROM_LIST);
        // Unlike the null-list form used elsewhere, large vikings get their own two-entry list
        // here, with false as the second argument and fourth arguments 0.2 and 0.
        VikingSpawnPoint.instance.SetType2InitPosData(VikingSpawnPoint.VikingType.LARGE_VIKING, new VikingSpawnPoint.TypeInitPosData(new VikingSpawnPoint.InitPosData[]{ new VikingSpawnPoint.InitPosData(-1, 1, 1, 0.2f), new VikingSpawnPoint.InitPosData(0, 1, 1, 0)}, false, -1, ListChangeMode.RANDOM_FROM_LIST));
        remainingTime = 60;
        VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[]{ new VikingSpawnPoint.PrefabSetupData(8, 4, remainingTime, 1f, false), new VikingSpawnPoint.PrefabSetupData(0, 3, remainingTime, 1f, false), new VikingSpawnPoint.PrefabSetupData(9, 2, remainingTime, 1f, false), new VikingSpawnPoint.PrefabSetupData(10, 2, remainingTime, 1f, false), new VikingSpawnPoint.PrefabSetupData(12, 2, remainingTime, 1f, false), new VikingSpawnPoint.PrefabSetupData(3, 2, remainingTime, 1f, false, 9), new VikingSpawnPoint.PrefabSetupData(4, 1, remainingTime, 1f, false, 9)});
        SetProgressBarTime(remainingTime, 1f);
        // The only threat wait, called with 60 and 0; FINAL_WAVE follows directly.
        yield return StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(remainingTime, 0f));
        assaultState = AssaultState.FINAL_WAVE;
    }

    /// <summary>
    /// Issues three shield spawns 30 seconds apart; the third uses SHIELD_3X with a different
    /// viking mix. It then polls until no vehicles remain, and only then closes out the spawns and
    /// the bar that Assault37 left open.
    /// </summary>
    public virtual IEnumerator Assault37_Aux()
    {
        ShieldSpawn(VikingSpawnPoint.VehicleType.SHIELD_HARD, new VikingSpawnPoint.VikingType[]{ VikingSpawnPoint.VikingType.FAST_WARRIOR, VikingSpawnPoint.VikingType.STRONG_WARRIOR, VikingSpawnPoint.VikingType.BOMB_REGULAR_WARRIOR});
        yield return new WaitForSeconds(30f);
        ShieldSpawn(VikingSpawnPoint.VehicleType.SHIELD_2X, new VikingSpawnPoint.VikingType[]{ VikingSpawnPoint.VikingType.FAST_WARRIOR, VikingSpawnPoint.VikingType.STRONG_WARRIOR, VikingSpawnPoint.VikingType.BOMB_REGULAR_WARRIOR});
        yield return new WaitForSeconds(30f);
        ShieldSpawn(VikingSpawnPoint.VehicleType.SHIELD_3X, new VikingSpawnPoint.VikingType[]{ VikingSpawnPoint.VikingType.FAST_WARRIOR, VikingSpawnPoint.VikingType.REGULAR_WARRIOR, VikingSpawnPoint.VikingType.BOMB_STRONG_WARRIOR});
        // yield return null re-checks once per frame. The loop exits on any count of zero or
        // below; if the count never drops, the two steps after it never run.
        while (VikingSpawnPoint.instance.totalVehicleCount > 0)
            yield return null;
        // Index 6 is the same number Assault37 passes first to SetupPrefabs with a -1 count, so
        // zeroing maxSpawnCount here is what caps that entry.
        VikingSpawnPoint.instance.prefabData[6].maxSpawnCount = 0;
        // Raises the maximum from the 0.99f Assault37 set to 1f, so the bar's last step depends on
        // this coroutine finishing.
        SetMaxProgressBar(1f);
    }

    public virtual IEnumerator Assault37()
    {
        SetProgressBarTime(70f, 1f);
        float remainingTime = default(float);
        DefRockSetup();
        SetWindDataList(new WindData[]{ new WindData(WindType.SOFT_BREEZE, 20f, 25f), new WindData(WindType.TO_FORTRESS_SOFT, 12f, 15f), new WindData(WindType.TO_FORTRESS_STRONG, 6f, 8f)}, ListChangeMode.RANDOM_FROM_LIST);
        StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(Random.Range(22, 24), new Box.Reward[]{ Box.Reward.SILVER_COIN, Box.Reward.SILVER_COIN, Box.Reward.GOLD_COIN, Box.Reward.SILVER_COIN}, ComputeBoxCarrierSpeedMult()));
        StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(Random.Range(60, 65), new Box.Reward[]{ Box.Reward.SILVER_COIN, Box.Reward.GOLD_COIN, Box.Reward.GOLD_COIN, Box.Reward.FLAK_ARROW}, ComputeBoxCarrierSpeedMult()));
        VikingSpawnPoint.instance.pusherPickObj = PickObjMgr.PickObjectPropType.PICK_OBJ_COIN_GOLD;
        // Max progress is held at 0.99f until Assault37_Aux, started next, raises it after its
        // vehicles are gone.
        SetMaxProgressBar(0.99f);
        StartCoroutine(Assault37_Aux());
        // Uses SetupPrefabs rather than SetupPrefabsEx, with -1 and the literals 15 and 15, for
        // the entry that Assault37_Aux later caps.
        VikingSpawnPoint.instance.SetupPrefabs(new VikingSpawnPoint.PrefabSetupData[]{ new VikingSpawnPoint.PrefabSetupData(6, -1, 15, 15, false)});
        yield return new WaitForSeconds(5f);
        remainingTime = 15f;
        VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[]{ new VikingSpawnPoint.PrefabSetupData(13, 11, remainingTime, 1f, false), new VikingSpawnPoint.PrefabSetupData(5, 11, remainingTime, 1f, false)});
        // Stages here are chained on fixed timers rather than threat waits. The total from this
        // point to FINAL_WAVE is 5 + 15 + 21 + 14 = 55 seconds.
        yield return new WaitForSeconds(remainingTime);
        // Camouflage is on from here until after remainingTime + 6 = 21 seconds.
        InitCamouflage(1);
        remainingTime = 15f;
        VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[]{ new VikingSpawnPoint.PrefabSetupData(13, 9, remainingTime, 1f, false), new VikingSpawnPoint.PrefabSetupData(5, 9, remainingTime, 1f, false), new VikingSpawnPoint.PrefabSetupData(12, 8, remainingTime, 1f, false)});
        yield return new WaitForSeconds(remainingTime + 6f);
        InitCamouflage(0);
        remainingTime = 45f;
        VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[]{ new VikingSpawnPoint.PrefabSetupData(13, 17, remainingTime, 1f, false), new VikingSpawnPoint.PrefabSetupData(5, 17, remainingTime, 1f, false)});
        // The bar is retimed to 45, but the loop below finishes in about 14 seconds and does not
        // wait for this stage's threat.
        SetProgressBarTime(remainingTime, 1f);
        int i = default(int);
        // Runs twice, for i = 0 and 1. Each pass reapplies the large-viking and single-entry
        // position data, issues a small setup with remainingTime 2, and waits 2 + 5 = 7 seconds.
        for (i = 0; i < 2; i++)
        {
            VikingSpawnPoint.instance.SetType2InitPosData(VikingSpawnPoint.VikingType.LARGE_VIKING, new VikingSpawnPoint.TypeInitPosData(null, true, -1, ListChangeMode.NO_CHANGE));
            VikingSpawnPoint.instance.SetInitPosDataList(new VikingSpawnPoint.InitPosData[]{ new VikingSpawnPoint.InitPosData(0, 1, 1, 0)}, ListChangeMode.NO_CHANGE);
            remainingTime = 2f;
            VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[]{ new VikingSpawnPoint.PrefabSetupData(8, 6, remainingTime, 1f, false), new VikingSpawnPoint.PrefabSetupData(0, 3, remainingTime, 1f, false), new VikingSpawnPoint.PrefabSetupData(11, 2, remainingTime, 1f, false)});
            yield return new WaitForSeconds(remainingTime + 5f);
        }
        // Same all -1 reset as in Assault33, applied after the loop so the fixed position 0 does
        // not persist into the final wave.
        VikingSpawnPoint.instance.SetInitPosDataList(new VikingSpawnPoint.InitPosData[]{ new VikingSpawnPoint.InitPosData(-1, -1, -1, 0)}, ListChangeMode.NO_CHANGE);
        assaultState = AssaultState.FINAL_WAVE;
    }

    public virtual IEnumerator Assault38()
    {
        float remainingTime = default(float);
        // The second argument steps up through this assault: 0.7 here, then 0.8, 0.9 and finally
        // 1f.
        SetProgressBarTime(70f, 0.7f);
        DefRockSetup();
        SetWindDataList(new WindData[]{ new WindData(WindType.SOFT_BREEZE, 20f, 25f), new WindData(WindType.TO_FORTRESS_SOFT, 12f, 15f), new WindData(WindType.TO_FORTRESS_STRONG, 6f, 8f)}, ListChangeMode.RANDOM_FROM_LIST);
        // Six entries with first arguments 0 to 5, each with 2 and 2, in SEQUENCE order; a later
        // stage reverses this order.
        VikingSpawnPoint.instance.SetInitPosDataList(new VikingSpawnPoint.InitPosData[]{ new VikingSpawnPoint.InitPosData(0, 2, 2, 0), new VikingSpawnPoint.InitPosData(1, 2, 2, 0), new VikingSpawnPoint.InitPosData(2, 2, 2, 0), new VikingSpawnPoint.InitPosData(3, 2, 2, 0), new VikingSpawnPoint.InitPosData(4, 2, 2, 0), new VikingSpawnPoint.InitPosData(5, 2, 2, 0)}, ListChangeMode.SEQUENCE);
        // The float overload of Random.Range includes both ends, so this delay argument is
        // anywhere from 2.5 to 3.5.
        StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(Random.Range(2.5f, 3.5f), new Box.Reward[]{ Box.Reward.SILVER_COIN, Box.Reward.SILVER_COIN, Box.Reward.GOLD_COIN, Box.Reward.SILVER_COIN}, ComputeBoxCarrierSpeedMult()));
        yield return new WaitForSeconds(Random.Range(4f, 6f));
        remainingTime = 1f;
        // Every setup in this assault passes 0f as the fourth argument, where the other assaults
        // pass 1f or 0.5f.
        VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[]{ new VikingSpawnPoint.PrefabSetupData(8, 6, remainingTime, 0f, false), new VikingSpawnPoint.PrefabSetupData(9, 4, remainingTime, 0f, false), new VikingSpawnPoint.PrefabSetupData(0, 2, remainingTime, 0f, false)});
        yield return StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(remainingTime, 0f));
        // Same six entries in reverse order, 5 down to 0, each paired with its own box carrier as
        // in the first stage.
        VikingSpawnPoint.instance.SetInitPosDataList(new VikingSpawnPoint.InitPosData[]{ new VikingSpawnPoint.InitPosData(5, 2, 2, 0), new VikingSpawnPoint.InitPosData(4, 2, 2, 0), new VikingSpawnPoint.InitPosData(3, 2, 2, 0), new VikingSpawnPoint.InitPosData(2, 2, 2, 0), new VikingSpawnPoint.InitPosData(1, 2, 2, 0), new VikingSpawnPoint.InitPosData(0, 2, 2, 0)}, ListChangeMode.SEQUENCE);
        StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(Random.Range(2.5f, 3.5f), new Box.Reward[]{ Box.Reward.SILVER_COIN, Box.Reward.SILVER_COIN, Box.Reward.GOLD_COIN, Box.Reward.SILVER_COIN}, ComputeBoxCarrierSpeedMult()));
        yield return new WaitForSeconds(2f);
        remainingTime = 1f;
        VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[]{ new VikingSpawnPoint.PrefabSetupData(8, 6, remainingTime, 0f, false), new VikingSpawnPoint.PrefabSetupData(9, 4, remainingTime, 0f, false), new VikingSpawnPoint.PrefabSetupData(0, 2, remainingTime, 0f, false)});
        // The first argument halves to 0.5 and the second is 10, unlike the 0 used in the
        // preceding wait.
        yield return StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(remainingTime * 0.5f, 10f));
        VikingSpawnPoint.instance.SetInitPosDataList(new VikingSpawnPoint.InitPosData[]{ new VikingSpawnPoint.InitPosData(-1, -1, -1, 0)}, ListChangeMode.NO_CHANGE);
        remainingTime = 10f;
        // remainingTime 10 with no position data, since the list was just reset; three entries
        // carry sixth arguments 9, 8 and 9.
        VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[]{ new VikingSpawnPoint.PrefabSetupData(6, 4, remainingTime, 0f, false), new VikingSpawnPoint.PrefabSetupData(2, 6, remainingTime, 0f, false, 9), new VikingSpawnPoint.PrefabSetupData(3, 3, remainingTime, 0f, false, 8), new VikingSpawnPoint.PrefabSetupData(4, 1, remainingTime, 0f, false, 9)});
        yield return StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(remainingTime, 0f));
        remainingTime = 15f;
        VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[]{ new VikingSpawnPoint.PrefabSetupData(13, 13, remainingTime, 0f, false), new VikingSpawnPoint.PrefabSetupData(5, 13, remainingTime, 0f, false)});
        SetProgressBarTime(remainingTime, 0.8f);
        // Called with 15 and 5; the next stage repeats the same setup and starts only after this
        // returns.
        yield return StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(remainingTime, 5f));
        // This carrier is started only after the previous wait, with a fixed 2 as its delay
        // argument and a FLAK_ARROW among its rewards.
        StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(2f, new Box.Reward[]{ Box.Reward.SILVER_COIN, Box.Reward.GOLD_COIN, Box.Reward.SILVER_COIN, Box.Reward.FLAK_ARROW}, ComputeBoxCarrierSpeedMult()));
        remainingTime = 15f;
        VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[]{ new VikingSpawnPoint.PrefabSetupData(13, 13, remainingTime, 0f, false), new VikingSpawnPoint.PrefabSetupData(5, 13, remainingTime, 0f, false)});
        SetProgressBarTime(remainingTime, 0.9f);
        yield return StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(remainingTime, 5f));
        // An extra two-second pause is added after the threat wait, before the last stage is
        // issued.
        yield return new WaitForSeconds(2f);
        remainingTime = 10f;
        // The closing stage uses only the entry with first argument 6 and count 10, and retimes
        // the bar to 10 with 1f.
        VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[]{ new VikingSpawnPoint.PrefabSetupData(6, 10, remainingTime, 0f, false)});
        SetProgressBarTime(remainingTime, 1f);
        yield return StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(remainingTime, 0f));
        assaultState = AssaultState.FINAL_WAVE;
    }
}
