/*
 * Drives the assaults numbered 05, 06 and 08 to 11 of the autumn scene as hand-written Boo
 * generator state machines, with one nested generator and enumerator pair per assault. Each
 * MoveNext call runs one step chosen by _state. A step reconfigures the shared
 * VikingSpawnPoint.instance (prefab setups, start positions, per-type rewards), starts box
 * carriers and updates the scene's progress bar. It then returns a wait through Yield along with
 * the next state number, so Unity's coroutine runner resumes the enumerator in the next case once
 * that wait ends. The last step of each assault sets assaultState to FINAL_WAVE, moves _state to
 * 1, which no case handles, and returns false.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public partial class AutumnScene : TutorialScene {

  internal sealed partial class Assault05Generator : Boo.Lang.GenericGenerator<UnityEngine.YieldInstruction> {
    internal sealed partial class Assault05Enumerator : Boo.Lang.GenericGeneratorEnumerator<UnityEngine.YieldInstruction>, System.Collections.IEnumerator {
      /// <summary>
      /// Advances Assault05 by one step per call. self is the owning scene. remainingTime carries
      /// each wave's length into both SetupPrefabsEx and SetProgressBarTime, so spawning and the
      /// bar use the same duration. Any _state without a case, including 1 after the last step,
      /// falls through to return false.
      /// </summary>
      public override bool MoveNext()
      {
        switch (_state)
        {
          case 0:
            this.self.InitTransientStats();
            // The list holds four standard rocks followed by one bell and is handed over with
            // SEQUENCE_LOOP.
            this.self.SetRockDataList(new RockData[] { new RockData(Rock.RockType.STANDARD_ROCK, 0), new RockData(Rock.RockType.STANDARD_ROCK, 0), new RockData(Rock.RockType.STANDARD_ROCK, 0), new RockData(Rock.RockType.STANDARD_ROCK, 0), new RockData(Rock.RockType.BELL, 0) }, ListChangeMode.SEQUENCE_LOOP);
            VikingSpawnPoint.instance.pusherPickObj = PickObjMgr.PickObjectPropType.PICK_OBJ_COIN_GOLD;
            VikingSpawnPoint.instance.SetupVehiclePrefabsEx(new VikingSpawnPoint.PrefabSetupData[] { new VikingSpawnPoint.PrefabSetupData(4, 2, 10f, 0f, false) });
            // This coroutine is started but not yielded, so its countdown runs alongside this
            // script. The int overload of Random.Range excludes its upper bound, so the delay is a
            // whole number from 35 to 39 seconds before the cast to float.
            this.self.StartCoroutine_Auto(this.self.WaitSpawnNextWave((float) UnityEngine.Random.Range(35, 40), -1f, VikingSpawnPoint.VikingType.VIKING_COUNT, new UnityEngine.Vector3(-10f, 0f, 0f)));
            this.remainingTime = 0f;
            VikingSpawnPoint.instance.SetInitPosDataList(new VikingSpawnPoint.InitPosData[] { new VikingSpawnPoint.InitPosData(-1, 1, 1, 0.66666f), new VikingSpawnPoint.InitPosData(1, 1, 1, 0.33333f), new VikingSpawnPoint.InitPosData(2, 1, 1, 0f) }, ListChangeMode.RANDOM_FROM_LIST);
            this.remainingTime = 20f;
            // Every entry gets the same 20 s window and 1.5 as its fourth argument; the fourth
            // entry also passes an extra sixth argument, 9.
            VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[] { new VikingSpawnPoint.PrefabSetupData(8, 15, this.remainingTime, 1.5f, false), new VikingSpawnPoint.PrefabSetupData(9, 10, this.remainingTime, 1.5f, false), new VikingSpawnPoint.PrefabSetupData(0, 5, this.remainingTime, 1.5f, false), new VikingSpawnPoint.PrefabSetupData(2, 2, this.remainingTime, 1.5f, false, 9), new VikingSpawnPoint.PrefabSetupData(3, 1, this.remainingTime, 1.5f, false) });
            this.self.SetProgressBarTime(this.remainingTime, 0.33f);
            // The Coroutine returned by the scene's StartCoroutine is yielded, so case 2 runs only
            // after WaitForThreatLEqual(20, 0) has finished.
            return Yield(2, this.self.StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(this.remainingTime, 0f)));
          case 2:
            // A short interlude: one fixed start-position entry with NO_CHANGE, a 2 s wave, and a
            // plain WaitForSeconds of the same 2 s before case 3.
            VikingSpawnPoint.instance.SetInitPosDataList(new VikingSpawnPoint.InitPosData[] { new VikingSpawnPoint.InitPosData(0, 1, 1, 0.666666f) }, ListChangeMode.NO_CHANGE);
            this.remainingTime = 2f;
            VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[] { new VikingSpawnPoint.PrefabSetupData(8, 4, this.remainingTime, 1.5f, false) });
            this.self.SetProgressBarTime(this.remainingTime, 0.4f);
            return Yield(3, new UnityEngine.WaitForSeconds(this.remainingTime));
          case 3:
            // Restores the three-entry random position list from case 0 before the second 20 s
            // wave.
            VikingSpawnPoint.instance.SetInitPosDataList(new VikingSpawnPoint.InitPosData[] { new VikingSpawnPoint.InitPosData(-1, 1, 1, 0.66666f), new VikingSpawnPoint.InitPosData(1, 1, 1, 0.33333f), new VikingSpawnPoint.InitPosData(2, 1, 1, 0f) }, ListChangeMode.RANDOM_FROM_LIST);
            this.remainingTime = 20f;
            VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[] { new VikingSpawnPoint.PrefabSetupData(10, 15, this.remainingTime, 1.5f, false), new VikingSpawnPoint.PrefabSetupData(1, 4, this.remainingTime, 1.5f, false, 9), new VikingSpawnPoint.PrefabSetupData(2, 3, this.remainingTime, 1.5f, false), new VikingSpawnPoint.PrefabSetupData(3, 2, this.remainingTime, 1.5f, false, 8) });
            this.self.SetProgressBarTime(this.remainingTime, 0.66f);
            // Unlike case 0, this wait passes 0 rather than remainingTime as the first argument,
            // with 4 as the second.
            return Yield(4, this.self.StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(0f, 4f)));
          case 4:
            // The box carrier is started and not awaited, with a float start delay in 0..1 s. The
            // enumerator itself waits g_WaitForPickTime plus 3 s before the last wave.
            this.self.StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(UnityEngine.Random.Range(0f, 1f), new Box.Reward[] { Box.Reward.GOLD_COIN }, this.self.ComputeBoxCarrierSpeedMult()));
            return Yield(5, new UnityEngine.WaitForSeconds(SceneDefs.g_WaitForPickTime + 3f));
          case 5:
            VikingSpawnPoint.instance.SetInitPosDataList(new VikingSpawnPoint.InitPosData[] { new VikingSpawnPoint.InitPosData(-1, 1, 1, 0f) }, ListChangeMode.NO_CHANGE);
            this.remainingTime = 20f;
            VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[] { new VikingSpawnPoint.PrefabSetupData(6, 3, this.remainingTime, 1.5f, false), new VikingSpawnPoint.PrefabSetupData(1, 3, this.remainingTime, 1.5f, false, 9), new VikingSpawnPoint.PrefabSetupData(2, 2, this.remainingTime, 1.5f, false, 9), new VikingSpawnPoint.PrefabSetupData(3, 2, this.remainingTime, 1.5f, false, 8), new VikingSpawnPoint.PrefabSetupData(4, 1, this.remainingTime, 1.5f, false, 8) });
            // The bar time is 20 + 2 = 22 s with target 1, so this bar runs longer than the wave
            // window passed to SetupPrefabsEx.
            this.self.SetProgressBarTime(this.remainingTime + 2f, 1f);
            // FINAL_WAVE is set before the return. YieldDefault(1) parks _state at 1, so any later
            // MoveNext call also returns false.
            this.self.assaultState = AssaultState.FINAL_WAVE;
            YieldDefault(1);
            return false;
        }
        return false;
      }
    }
  }

  /// <summary>
  /// Holds only the scene. GetEnumerator builds a new Assault06Enumerator on each call, so each
  /// enumeration starts at state 0 with its own timer.
  /// </summary>
  [System.Serializable]
  internal sealed class Assault06Generator : Boo.Lang.GenericGenerator<UnityEngine.YieldInstruction> {
    internal AutumnScene scene;
    public Assault06Generator(AutumnScene self_) { this.scene = self_; }
    public override System.Collections.Generic.IEnumerator<UnityEngine.YieldInstruction> GetEnumerator()
    {
      return new AutumnScene.Assault06Generator.Assault06Enumerator(this.scene);
    }

    [System.Serializable]
    internal sealed class Assault06Enumerator : Boo.Lang.GenericGeneratorEnumerator<UnityEngine.YieldInstruction>, System.Collections.IEnumerator {
      internal float timer;
      internal AutumnScene scene;
      public Assault06Enumerator(AutumnScene self_) { this.scene = self_; }
      /// <summary>
      /// Alternates long timed waves with one-unit waves that wait until spawning ends and threat
      /// drops to 0. Between waves, ruby rewards are moved from one viking type to another.
      /// </summary>
      public override bool MoveNext()
      {
        switch (_state)
        {
          case 0:
            this.timer = 0f;
            this.scene.DefRockSetup();
            // REGULAR_WARRIOR carries rubies only through cases 0 and 2; case 3 clears the reward.
            VikingSpawnPoint.instance.SetType2Reward(VikingSpawnPoint.VikingType.REGULAR_WARRIOR, PickObjMgr.PickObjectPropType.PICK_OBJ_RUBY);
            this.timer = 20f;
            VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[] { new VikingSpawnPoint.PrefabSetupData(8, 12, this.timer, 1.5f, false) });
            this.scene.SetProgressBarTime(this.timer, 0.33f);
            // This waits a literal 20 s, which equals timer here. Changing timer alone leaves this
            // wait at 20.
            return Yield(2, new UnityEngine.WaitForSeconds(20f));
          case 2:
            // A single-count entry with a 1 s window. The 1.5 s bar step moves the target only
            // from 0.33 to 0.35.
            VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[] { new VikingSpawnPoint.PrefabSetupData(0, 1, 1f, 1.5f, false) });
            this.scene.SetProgressBarTime(1.5f, 0.35f);
            // Case 3 is gated on WaitForCharSpawnEndAndThreatLEqual(0), so the next wave and the
            // reward swap wait until the field is clear rather than on a timer.
            return Yield(3, this.scene.StartCoroutine(SceneDefs.instance.WaitForCharSpawnEndAndThreatLEqual(0f)));
          case 3:
            // The old type is reset to PICK_OBJ_NONE before STRONG_WARRIOR receives rubies, so
            // only one of these two types carries rubies at a time.
            VikingSpawnPoint.instance.SetType2Reward(VikingSpawnPoint.VikingType.REGULAR_WARRIOR, PickObjMgr.PickObjectPropType.PICK_OBJ_NONE);
            VikingSpawnPoint.instance.SetType2Reward(VikingSpawnPoint.VikingType.STRONG_WARRIOR, PickObjMgr.PickObjectPropType.PICK_OBJ_RUBY);
            this.timer = 20f;
            VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[] { new VikingSpawnPoint.PrefabSetupData(8, 24, this.timer, 1.5f, false), new VikingSpawnPoint.PrefabSetupData(0, 2, this.timer, 1.5f, false) });
            this.scene.SetProgressBarTime(this.timer, 0.66f);
            return Yield(4, new UnityEngine.WaitForSeconds(20f));
          case 4:
            VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[] { new VikingSpawnPoint.PrefabSetupData(9, 1, 1f, 1.5f, false) });
            this.scene.SetProgressBarTime(1.5f, 0.7f);
            return Yield(5, this.scene.StartCoroutine(SceneDefs.instance.WaitForCharSpawnEndAndThreatLEqual(0f)));
          case 5:
            VikingSpawnPoint.instance.SetType2Reward(VikingSpawnPoint.VikingType.STRONG_WARRIOR, PickObjMgr.PickObjectPropType.PICK_OBJ_NONE);
            // Gives RANGE_WARRIOR its own single start-position entry with NO_CHANGE, ahead of the
            // final wave set up below.
            VikingSpawnPoint.instance.SetType2InitPosData(VikingSpawnPoint.VikingType.RANGE_WARRIOR, new VikingSpawnPoint.TypeInitPosData(new VikingSpawnPoint.InitPosData[] { new VikingSpawnPoint.InitPosData(0, 1, 1, 0.666666f) }, false, -1, ListChangeMode.NO_CHANGE));
            // The ruby box carrier is started alongside the final wave and is not awaited.
            this.scene.StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(UnityEngine.Random.Range(0f, 1f), new Box.Reward[] { Box.Reward.RUBY_COIN }, this.scene.ComputeBoxCarrierSpeedMult()));
            this.timer = 20f;
            VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[] { new VikingSpawnPoint.PrefabSetupData(8, 7, this.timer, 1.5f, false), new VikingSpawnPoint.PrefabSetupData(0, 4, this.timer, 1.5f, false), new VikingSpawnPoint.PrefabSetupData(10, 4, this.timer, 1.5f, false), new VikingSpawnPoint.PrefabSetupData(4, 1, this.timer, 1.5f, false) });
            this.scene.SetProgressBarTime(this.timer, 1f);
            this.scene.assaultState = AssaultState.FINAL_WAVE;
            YieldDefault(1);
            return false;
        }
        return false;
      }
    }
  }

  /// <summary>
  /// Built the same way as Assault06Generator: it holds the scene, and each GetEnumerator call
  /// returns a fresh enumerator starting at state 0.
  /// </summary>
  [System.Serializable]
  internal sealed class Assault08Generator : Boo.Lang.GenericGenerator<UnityEngine.YieldInstruction> {
    internal AutumnScene scene;
    public Assault08Generator(AutumnScene self_) { this.scene = self_; }
    public override System.Collections.Generic.IEnumerator<UnityEngine.YieldInstruction> GetEnumerator()
    {
      return new AutumnScene.Assault08Generator.Assault08Enumerator(this.scene);
    }

    [System.Serializable]
    internal sealed class Assault08Enumerator : Boo.Lang.GenericGeneratorEnumerator<UnityEngine.YieldInstruction>, System.Collections.IEnumerator {
      internal float timer;
      internal AutumnScene scene;
      public Assault08Enumerator(AutumnScene self_) { this.scene = self_; }
      /// <summary>
      /// Runs three 10 s waves of growing size. Each is followed by WaitForThreatLEqual(10, 9) and
      /// then a fixed 5 s pause. After that comes a wave wait through Util.WaitForWave and a 15 s
      /// final wave.
      /// </summary>
      public override bool MoveNext()
      {
        switch (_state)
        {
          case 0:
            this.timer = 0f;
            this.scene.DefRockSetup();
            // The array is replaced with one of length one before SetupVehicleDestroyStar is given
            // slot 0.
            this.scene.starManagementData = new StartManagementData[1];
            this.scene.SetupVehicleDestroyStar("Wip_SuperTower", 0);
            // FAST_WARRIOR gets one fixed start-position entry for the whole assault; no later
            // case here changes it.
            VikingSpawnPoint.instance.SetType2InitPosData(VikingSpawnPoint.VikingType.FAST_WARRIOR, new VikingSpawnPoint.TypeInitPosData(new VikingSpawnPoint.InitPosData[] { new VikingSpawnPoint.InitPosData(0, 1, 1, 0f) }, false, -1, ListChangeMode.NO_CHANGE));
            // Both gold carriers are scheduled at once at the start. Their delays are drawn from
            // 15..25 s and 25..35 s, so the second never starts earlier than the first.
            this.scene.StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(UnityEngine.Random.Range(15f, 25f), new Box.Reward[] { Box.Reward.GOLD_COIN }, this.scene.ComputeBoxCarrierSpeedMult()));
            this.scene.StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(UnityEngine.Random.Range(25f, 35f), new Box.Reward[] { Box.Reward.GOLD_COIN }, this.scene.ComputeBoxCarrierSpeedMult()));
            this.timer = 10f;
            VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[] { new VikingSpawnPoint.PrefabSetupData(8, 10, this.timer, 1.5f, false), new VikingSpawnPoint.PrefabSetupData(9, 2, this.timer, 1.5f, false), new VikingSpawnPoint.PrefabSetupData(0, 3, this.timer, 1.5f, false), new VikingSpawnPoint.PrefabSetupData(10, 1, this.timer, 1.5f, false) });
            this.scene.SetProgressBarTime(this.timer, 0.2f);
            // Case 2 runs only once the threat wait has finished. Case 2 itself only adds a 5 s
            // pause.
            return Yield(2, this.scene.StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(this.timer, 9f)));
          case 2:
            // Cases 2 and 4 exist to chain a second wait after a threat wait, since each MoveNext
            // call can yield only one instruction.
            return Yield(3, new UnityEngine.WaitForSeconds(5f));
          case 3:
            this.timer = 10f;
            VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[] { new VikingSpawnPoint.PrefabSetupData(8, 12, this.timer, 1.5f, false), new VikingSpawnPoint.PrefabSetupData(9, 3, this.timer, 1.5f, false), new VikingSpawnPoint.PrefabSetupData(0, 3, this.timer, 1.5f, false), new VikingSpawnPoint.PrefabSetupData(10, 1, this.timer, 1.5f, false), new VikingSpawnPoint.PrefabSetupData(2, 1, this.timer, 1.5f, false, 9) });
            this.scene.SetProgressBarTime(this.timer, 0.6f);
            return Yield(4, this.scene.StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(this.timer, 9f)));
          case 4:
            return Yield(5, new UnityEngine.WaitForSeconds(5f));
          case 5:
            this.timer = 10f;
            VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[] { new VikingSpawnPoint.PrefabSetupData(8, 15, this.timer, 1.5f, false), new VikingSpawnPoint.PrefabSetupData(9, 3, this.timer, 1.5f, false), new VikingSpawnPoint.PrefabSetupData(0, 3, this.timer, 1.5f, false), new VikingSpawnPoint.PrefabSetupData(13, 5, this.timer, 1.5f, false), new VikingSpawnPoint.PrefabSetupData(3, 1, this.timer, 1.5f, false, 9) });
            // The bar target stays at 0.6, the same as in case 3, so it does not advance for this
            // wave.
            this.scene.SetProgressBarTime(this.timer, 0.6f);
            return Yield(6, this.scene.StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(this.timer, 9f)));
          case 6:
            // A 3 s bar step to 0.7 is shown while Util.WaitForWave runs SpawnNextWave with 20 and
            // 0. Case 7 runs when that coroutine ends.
            this.scene.SetProgressBarTime(3f, 0.7f);
            return Yield(7, this.scene.StartCoroutine(Util.WaitForWave(this.scene.SpawnNextWave(), 20f, 0)));
          case 7:
            // The delay is 0, so this carrier is requested together with the final wave.
            this.scene.StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(0f, new Box.Reward[] { Box.Reward.GOLD_COIN }, this.scene.ComputeBoxCarrierSpeedMult()));
            this.timer = 15f;
            VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[] { new VikingSpawnPoint.PrefabSetupData(8, 20, this.timer, 1.5f, false), new VikingSpawnPoint.PrefabSetupData(9, 3, this.timer, 1.5f, false), new VikingSpawnPoint.PrefabSetupData(0, 3, this.timer, 1.5f, false), new VikingSpawnPoint.PrefabSetupData(5, 5, this.timer, 1.5f, false), new VikingSpawnPoint.PrefabSetupData(6, 3, this.timer, 1.5f, false) });
            this.scene.SetProgressBarTime(this.timer, 1f);
            this.scene.assaultState = AssaultState.FINAL_WAVE;
            YieldDefault(1);
            return false;
        }
        return false;
      }
    }
  }

  /// <summary>
  /// Typed over Coroutine rather than YieldInstruction. Every value it yields is a StartCoroutine
  /// result, and Unity's Coroutine derives from YieldInstruction.
  /// </summary>
  [System.Serializable]
  internal sealed class Assault09Generator : Boo.Lang.GenericGenerator<UnityEngine.Coroutine> {
    internal AutumnScene scene;
    public Assault09Generator(AutumnScene self_) { this.scene = self_; }
    public override System.Collections.Generic.IEnumerator<UnityEngine.Coroutine> GetEnumerator()
    {
      return new AutumnScene.Assault09Generator.Assault09Enumerator(this.scene);
    }

    [System.Serializable]
    internal sealed class Assault09Enumerator : Boo.Lang.GenericGeneratorEnumerator<UnityEngine.Coroutine>, System.Collections.IEnumerator {
      internal float timer;
      internal AutumnScene scene;
      public Assault09Enumerator(AutumnScene self_) { this.scene = self_; }
      /// <summary>
      /// Sets up the whole assault as one 67 s configuration and leaves wave timing to
      /// DefSpawnAllWaves. This enumerator only waits for that coroutine to finish.
      /// </summary>
      public override bool MoveNext()
      {
        switch (_state)
        {
          case 0:
            this.timer = 0f;
            this.scene.DefRockSetup();
            VikingSpawnPoint.instance.SetType2Reward(VikingSpawnPoint.VikingType.STRONG_WARRIOR, PickObjMgr.PickObjectPropType.PICK_OBJ_COIN_SILVER);
            this.timer = 67f;
            // All entries share the 67 s window but differ in the fourth argument: 1, 2.5, 7.5 or
            // 15.
            VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[] { new VikingSpawnPoint.PrefabSetupData(8, 45, this.timer, 1f, false), new VikingSpawnPoint.PrefabSetupData(0, 12, this.timer, 1f, false), new VikingSpawnPoint.PrefabSetupData(9, 5, this.timer, 2.5f, false), new VikingSpawnPoint.PrefabSetupData(1, 5, this.timer, 2.5f, false), new VikingSpawnPoint.PrefabSetupData(2, 3, this.timer, 7.5f, false), new VikingSpawnPoint.PrefabSetupData(3, 1, this.timer, 15f, false, 8), new VikingSpawnPoint.PrefabSetupData(6, 3, this.timer, 15f, false) });
            // The bar runs 67 + 3 = 70 s straight to 1.
            this.scene.SetProgressBarTime(this.timer + 3f, 1f);
            return Yield(2, this.scene.StartCoroutine(this.scene.DefSpawnAllWaves()));
          case 2:
            // Reached only after DefSpawnAllWaves has finished.
            this.scene.assaultState = AssaultState.FINAL_WAVE;
            YieldDefault(1);
            return false;
        }
        return false;
      }
    }
  }

  /// <summary>
  /// Built the same way as the other generators: each GetEnumerator call returns a fresh enumerator
  /// bound to the scene.
  /// </summary>
  [System.Serializable]
  internal sealed class Assault10Generator : Boo.Lang.GenericGenerator<UnityEngine.YieldInstruction> {
    internal AutumnScene scene;
    public Assault10Generator(AutumnScene self_) { this.scene = self_; }
    public override System.Collections.Generic.IEnumerator<UnityEngine.YieldInstruction> GetEnumerator()
    {
      return new AutumnScene.Assault10Generator.Assault10Enumerator(this.scene);
    }

    [System.Serializable]
    internal sealed class Assault10Enumerator : Boo.Lang.GenericGeneratorEnumerator<UnityEngine.YieldInstruction>, System.Collections.IEnumerator {
      internal float timer;
      internal Vehicle vehicle;
      internal AutumnScene scene;
      public Assault10Enumerator(AutumnScene self_) { this.scene = self_; }
      /// <summary>
      /// Runs two waves gated on spawn end and threat, then a mixed wave, and then spawns a vehicle
      /// midway through that wave. The vehicle must be destroyed before FINAL_WAVE is set. The
      /// vehicle field keeps this across MoveNext calls.
      /// </summary>
      public override bool MoveNext()
      {
        switch (_state)
        {
          case 0:
            this.scene.InitTransientStats();
            this.timer = 0f;
            this.scene.DefRockSetup();
            // Each carrier holds three silver coin rewards. Their delays are drawn from 15..25 s
            // and 35..45 s.
            this.scene.StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(UnityEngine.Random.Range(15f, 25f), new Box.Reward[] { Box.Reward.SILVER_COIN, Box.Reward.SILVER_COIN, Box.Reward.SILVER_COIN }, this.scene.ComputeBoxCarrierSpeedMult()));
            this.scene.StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(UnityEngine.Random.Range(35f, 45f), new Box.Reward[] { Box.Reward.SILVER_COIN, Box.Reward.SILVER_COIN, Box.Reward.SILVER_COIN }, this.scene.ComputeBoxCarrierSpeedMult()));
            this.timer = 20f;
            VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[] { new VikingSpawnPoint.PrefabSetupData(6, 5, this.timer, 3f, false), new VikingSpawnPoint.PrefabSetupData(5, 10, this.timer, 1.5f, false), new VikingSpawnPoint.PrefabSetupData(13, 10, this.timer, 1.5f, false) });
            this.scene.SetProgressBarTime(this.timer, 0.33f);
            // Resumes once spawning ends and threat is at most 8; the next gate lowers the
            // threshold to 4.
            return Yield(2, this.scene.StartCoroutine(SceneDefs.instance.WaitForCharSpawnEndAndThreatLEqual(8f)));
          case 2:
            // Camouflage is set to 1 for this wave and set back to 0 at the start of case 3.
            this.scene.InitCamouflage(1);
            this.timer = 15f;
            // The first three entries use a fixed 6 s window, while the last two use timer (15 s).
            VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[] { new VikingSpawnPoint.PrefabSetupData(8, 4, 6f, 1f, false), new VikingSpawnPoint.PrefabSetupData(0, 2, 6f, 2f, false), new VikingSpawnPoint.PrefabSetupData(9, 2, 6f, 2f, false), new VikingSpawnPoint.PrefabSetupData(5, 10, this.timer, 1.5f, false), new VikingSpawnPoint.PrefabSetupData(13, 10, this.timer, 1.5f, false) });
            this.scene.SetProgressBarTime(this.timer, 0.6f);
            return Yield(3, this.scene.StartCoroutine(SceneDefs.instance.WaitForCharSpawnEndAndThreatLEqual(4f)));
          case 3:
            this.scene.InitCamouflage(0);
            VikingSpawnPoint.instance.SetInitPosDataList(new VikingSpawnPoint.InitPosData[] { new VikingSpawnPoint.InitPosData(0, 1, 1, 0.66666f), new VikingSpawnPoint.InitPosData(1, 1, 1, 0.33333f), new VikingSpawnPoint.InitPosData(2, 1, 1, 0f) }, ListChangeMode.RANDOM_FROM_LIST);
            // LARGE_VIKING gets a position entry with a null list and true as the second argument.
            VikingSpawnPoint.instance.SetType2InitPosData(VikingSpawnPoint.VikingType.LARGE_VIKING, new VikingSpawnPoint.TypeInitPosData(null, true, -1, ListChangeMode.NO_CHANGE));
            this.timer = 20f;
            VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[] { new VikingSpawnPoint.PrefabSetupData(8, 16, this.timer, 1f, false), new VikingSpawnPoint.PrefabSetupData(0, 8, this.timer, 1f, false), new VikingSpawnPoint.PrefabSetupData(9, 4, this.timer, 2.5f, false), new VikingSpawnPoint.PrefabSetupData(6, 2, this.timer, 2.5f, false) });
            this.scene.SetProgressBarTime(this.timer, 1f);
            // Waits half the wave, 20 × 0.5 = 10 s, so the vehicle appears midway through it.
            return Yield(4, new UnityEngine.WaitForSeconds(this.timer * 0.5f));
          case 4:
            this.vehicle = VikingSpawnPoint.instance.SpawnVehicle(5);
            // Caps the bar at 0.99 so it cannot read full while the vehicle lives. Entry 6 of
            // prefabData is set to -1 until WaitForVehicleDestroyed restores it.
            this.scene.SetMaxProgressBar(0.99f);
            VikingSpawnPoint.instance.prefabData[6].maxSpawnCount = -1;
            this.scene.ForceStandardRocks(true);
            // Polls at once instead of yielding a wait first. If SpawnVehicle returned null, or
            // the vehicle is already destroyed, the assault ends on this call.
            return WaitForVehicleDestroyed();
          case 5:
            // Re-entry point for every later poll.
            return WaitForVehicleDestroyed();
        }
        return false;
      }

      /// <summary>
      /// The polling step shared by states 4 and 5. While the vehicle is non-null and IsDestroyed
      /// is false, it yields the default value with state 5 and returns true, so MoveNext runs
      /// again on a later frame. A null reference counts as gone.
      /// </summary>
      private bool WaitForVehicleDestroyed()
      {
        if (this.vehicle != null && !this.vehicle.IsDestroyed())
        {
          return YieldDefault(5);
        }
        // Undoes case 4: entry 6 goes back to 0 and the bar cap back to 1, and then the final-wave
        // state is set.
        VikingSpawnPoint.instance.prefabData[6].maxSpawnCount = 0;
        this.scene.SetMaxProgressBar(1f);
        this.scene.assaultState = AssaultState.FINAL_WAVE;
        YieldDefault(1);
        return false;
      }
    }
  }

  /// <summary>
  /// Typed over Coroutine. Like Assault09, this enumerator yields only StartCoroutine results.
  /// </summary>
  [System.Serializable]
  internal sealed class Assault11Generator : Boo.Lang.GenericGenerator<UnityEngine.Coroutine> {
    internal AutumnScene scene;
    public Assault11Generator(AutumnScene self_) { this.scene = self_; }
    public override System.Collections.Generic.IEnumerator<UnityEngine.Coroutine> GetEnumerator()
    {
      return new AutumnScene.Assault11Generator.Assault11Enumerator(this.scene);
    }

    [System.Serializable]
    internal sealed class Assault11Enumerator : Boo.Lang.GenericGeneratorEnumerator<UnityEngine.Coroutine>, System.Collections.IEnumerator {
      internal VikingSpawnPoint.PrefabSetupData[] prefabSetup;
      internal AutumnScene scene;
      public Assault11Enumerator(AutumnScene self_) { this.scene = self_; }
      /// <summary>
      /// Spawning here is open-ended: SetupPrefabs entries with -1 counts keep running while
      /// VehicleSpawner, awaited in case 0, decides how long the assault lasts. Case 2 then
      /// replaces those entries with 0 counts.
      /// </summary>
      public override bool MoveNext()
      {
        switch (_state)
        {
          case 0:
            // The bar is set first to 50 s. Case 2 later sets bar timing through VikingSpawnPoint
            // instead.
            this.scene.SetProgressBarTime(50f, 1f);
            // Two wind entries, each with a pair of floats (20/25 and 6/8), passed with
            // SEQUENCE_LOOP.
            this.scene.SetWindDataList(new WindData[] { new WindData(WindType.SOFT_BREEZE, 20f, 25f), new WindData(WindType.FROM_FORTRESS_STRONG, 6f, 8f) }, ListChangeMode.SEQUENCE_LOOP);
            this.scene.DefRockSetup();
            // Each of the two carriers gives one gold and one silver coin, in reversed order
            // between them.
            this.scene.StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(UnityEngine.Random.Range(15f, 25f), new Box.Reward[] { Box.Reward.GOLD_COIN, Box.Reward.SILVER_COIN }, this.scene.ComputeBoxCarrierSpeedMult()));
            this.scene.StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(UnityEngine.Random.Range(35f, 45f), new Box.Reward[] { Box.Reward.SILVER_COIN, Box.Reward.GOLD_COIN }, this.scene.ComputeBoxCarrierSpeedMult()));
            // Uses SetupPrefabs rather than SetupPrefabsEx as the other assaults do. Every entry
            // has -1 as its second argument and its own third and fourth values, from 4/5 up to
            // 7/8.
            VikingSpawnPoint.instance.SetupPrefabs(new VikingSpawnPoint.PrefabSetupData[] { new VikingSpawnPoint.PrefabSetupData(8, -1, 4f, 5f, false), new VikingSpawnPoint.PrefabSetupData(9, -1, 5f, 6f, false), new VikingSpawnPoint.PrefabSetupData(10, -1, 6f, 7f, false), new VikingSpawnPoint.PrefabSetupData(2, -1, 7f, 8f, false) });
            // Camouflage 5 stays in effect for the rest of this assault; this enumerator never
            // resets it.
            this.scene.InitCamouflage(5);
            // VehicleSpawner receives three vehicle types and the values 20, 10 and 10. Case 2
            // runs once that coroutine ends.
            return Yield(2, this.scene.StartCoroutine(this.scene.VehicleSpawner(new VikingSpawnPoint.VehicleType[] { VikingSpawnPoint.VehicleType.TRANSPORT_01, VikingSpawnPoint.VehicleType.SHIELD_2X, VikingSpawnPoint.VehicleType.TRANSPORT_02 }, 20f, 10f, 10f)));
          case 2:
            // The same four entries with 0 as the second argument; the last also adds 9 as a sixth
            // argument, which the case 0 setup did not.
            this.prefabSetup = new VikingSpawnPoint.PrefabSetupData[] { new VikingSpawnPoint.PrefabSetupData(8, 0, 4f, 5f, false), new VikingSpawnPoint.PrefabSetupData(9, 0, 5f, 6f, false), new VikingSpawnPoint.PrefabSetupData(10, 0, 6f, 7f, false), new VikingSpawnPoint.PrefabSetupData(2, 0, 7f, 8f, false, 9) };
            VikingSpawnPoint.instance.SetupPrefabs(this.prefabSetup);
            // This bar is timed from the new setup array with target 1, using VikingSpawnPoint's
            // own SetProgressBarTime rather than the scene's.
            VikingSpawnPoint.instance.SetProgressBarTime(this.prefabSetup, 1f);
            this.scene.assaultState = AssaultState.FINAL_WAVE;
            YieldDefault(1);
            return false;
        }
        return false;
      }
    }
  }

}
