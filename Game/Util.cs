/*
 * Static helpers for a Unity scene: recursive walks over transform hierarchies (activation,
 * rendering, layers, destruction, name and height searches), iTween punch effects, coroutine waits
 * polled once per frame, scene object lookups, closest-approach geometry, and x-axis proximity
 * queries over ColSphereMgr's sectored collision layers. The nearby queries share one pattern:
 * turn an x position into a sector index, widen it to a window of sectors, then scan each sector's
 * object indices and pass each candidate to a filter or callback. GetNearestChar chains these
 * pieces. It passes a NearestCharData through ForAllColObjNearby with NearestCharCB, which records
 * the best match and always returns false, so the whole window is scanned.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// Deriving from MonoBehaviour lets the static methods call the inherited Destroy, DestroyImmediate
/// and DontDestroyOnLoad without a class prefix.
/// </summary>
[System.Serializable]
public class Util : MonoBehaviour
{
  /// <summary>
  /// Returns true to accept an object; FindColObjNearby skips any object for which it returns
  /// false.
  /// </summary>
  public delegate bool SuitableObjFilter (ColObject obj);
  /// <summary>
  /// Returns true to stop the scan; the scanning method then returns that object. The data argument
  /// is passed through unchanged, so a callback can gather results into it.
  /// </summary>
  public delegate bool ColObjCallback (ColObject obj, System.Object data);

  // for recursively set active
  public static void SetActiveRecursively (GameObject go, bool b)
  {
    // Children are handled before the object itself, so the deepest objects change state first and
    // the root changes last.
    for (int i = 0; i < go.transform.childCount; i++)
      SetActiveRecursively(go.transform.GetChild(i).gameObject, b);
    go.SetActive(b);
  }

  public static void RecursiveDontDestroyOnLoad (Transform trans)
  {
    // Marks every transform in the subtree, depth first, with the root marked last.
    for (int i = 0; i < trans.childCount; i++)
      RecursiveDontDestroyOnLoad(trans.GetChild(i));
    DontDestroyOnLoad(trans);
  }

  public static void DestroyOffspring (GameObject obj)
  {
    // A child holding a SwarmItem is unparented. That lowers childCount and shifts the later
    // children down one index, so --i revisits the same slot. Other children stay attached until
    // Unity's deferred Destroy runs at the end of the frame, so the index moves on normally.
    for (int i = 0; i < obj.transform.childCount; i++) {
      SwarmItem item = obj.transform.GetChild(i).GetComponent(typeof(SwarmItem)) as SwarmItem;
      if (item) {
        item.transform.parent = null;
        item.RequestKill();
        --i;
      }
      else {
        DestroyOffspring(obj.transform.GetChild(i).gameObject);
      }
    }
    // Destroying the root also destroys the non-SwarmItem children still under it, so the
    // recursive calls above mainly serve to detach SwarmItems found deeper down.
    Destroy(obj);
  }

  public static void DestroyImmediateOffspring (GameObject obj)
  {
    // Unlike DestroyOffspring, both branches step back with --i, because DestroyImmediate removes
    // the child at once and the next sibling takes its index.
    for (int i = 0; i < obj.transform.childCount; i++) {
      SwarmItem item = obj.transform.GetChild(i).GetComponent(typeof(SwarmItem)) as SwarmItem;
      if (item) {
        item.transform.parent = null;
        item.RequestKill();
        --i;
      }
      else {
        DestroyImmediateOffspring(obj.transform.GetChild(i).gameObject);
        --i;
      }
    }
    DestroyImmediate(obj);
  }

  public static void ForceActive (GameObject obj, bool b)
  {
    // Walks from the object up to the root and sets each one active, so with true the object ends
    // up active in the hierarchy. With false, every ancestor is deactivated as well.
    if (obj != null) {
      Transform trans = obj.transform;
      while (trans != null) {
        trans.gameObject.SetActive(b);
        trans = trans.parent;
      }
    }
  }


  public static void SetActiveOffspring (GameObject obj, bool b)
  {
    // Same traversal order as SetActiveRecursively: children first, then the object.
    for (int i = 0; i < obj.transform.childCount; i++) {
      SetActiveOffspring(obj.transform.GetChild(i).gameObject, b);
    }
    obj.SetActive(b);
  }


  /// <summary>
  /// Toggles only renderer.enabled, so objects stay active and their scripts keep running; objects
  /// without a renderer are visited but left unchanged.
  /// </summary>
  public static void SetRenderOffspring (GameObject obj, bool b)
  {
    for (int i = 0; i < obj.transform.childCount; i++) {
      SetRenderOffspring(obj.transform.GetChild(i).gameObject, b);
    }
    if (obj.renderer)
      obj.renderer.enabled = b;
  }


  /// <summary>
  /// Milliseconds since local midnight, built from DateTime.Now's fields, so the value drops back
  /// to 0 at midnight. Example: 01:02:03.004 gives 3600000 + 120000 + 3000 + 4 = 3723004.
  /// DateTime.Now is read four times, so a tick between reads can mix fields from two moments.
  /// </summary>
  public static float GetCurrentMSec ()
  {
    return (DateTime.Now.Hour * 60 * 60 * 1000) + (DateTime.Now.Minute * 60 * 1000)
      + (DateTime.Now.Second * 1000) + DateTime.Now.Millisecond;
  }

  /// <summary>
  /// Uses the current scale and rotation as the rest pose.
  /// </summary>
  public static void Punch (GameObject go)
  {
    Punch(go, go.transform.localScale, go.transform.localEulerAngles);
  }

  public static void Punch (GameObject go, Vector3 initScale
      , Vector3 initLocalEuler)
  {
    // Defaults: scale punch of 0.35 to 0.45 on x and y over 0.75 s, plus a z rotation punch of -20
    // to 20 degrees over 1 s.
    Punch(go, initScale, initLocalEuler, new Vector2(0.35f, 0.35f)
        , new Vector2(0.45f, 0.45f), 0.75f, new Vector2(-20.0f, 20.0f), 1.0f);
  }

  public static void Punch (GameObject go, Vector3 initScale, Vector3 initLocalEuler
      , Vector2 minPunch, Vector2 maxPunch, float punchTime, Vector2 rotRange, float rotTime)
  {
    // reset
    go.transform.localScale = initScale;
    // The rest pose is restored and the named tweens are stopped before new ones start. Without
    // this, a punch fired during another punch would begin from the offset pose, and the offsets
    // would add up.
    go.transform.localEulerAngles = initLocalEuler;

    iTween.StopByName(go, "PunchScale");
    iTween.StopByName(go, "PunchRot");

    Vector3 punch = new Vector3();
    // x and y are drawn independently, so the scale punch is usually not uniform; z stays 0, so
    // depth is not punched.
    punch.x = UnityEngine.Random.Range(minPunch.x, maxPunch.x);
    punch.y = UnityEngine.Random.Range(minPunch.y, maxPunch.y);
    punch.z = 0;
    iTween.PunchScale(go, new Hashtable() { { "x", punch.x }, { "y",punch.y }, { "name", "PunchScale" }, { "time", punchTime } });

    punch.x = 0;
    punch.y = 0;
    // Only z is set for the rotation punch, which gives a 2D wobble in the screen plane.
    punch.z = UnityEngine.Random.Range(rotRange.x, rotRange.y);
    iTween.PunchRotation(go, new Hashtable() { { "z", punch.z }, { "name", "PunchRot" }, { "time", rotTime } });
  }

  public static void PunchPosScale (GameObject go)
  {
    PunchPosScale(go, go.transform.localScale, go.transform.localPosition);
  }

  public static void PunchPosScale (GameObject go, Vector3 initScale
      , Vector3 initLocalPos)
  {
    // Defaults: the same scale punch as Punch, plus a position punch of -1 to 1 on x and y over 1
    // s.
    PunchPosScale(go, initScale, initLocalPos, new Vector2(0.35f, 0.35f)
        , new Vector2(0.45f, 0.45f), 0.75f, new Vector2(-1.0f, -1.0f)
        , new Vector2(1.0f, 1.0f), 1.0f);
  }

  public static void PunchPosScale (GameObject go, Vector3 initScale, Vector3 initLocalPos
      , Vector2 minPunch, Vector2 maxPunch, float punchTime, Vector2 posMin
      , Vector2 posMax, float posTime)
  {
    // reset
    go.transform.localScale = initScale;
    // As in Punch, resetting first and then stopping "PunchScale" and "PunchPos" by name keeps
    // repeated calls from drifting the object.
    go.transform.localPosition = initLocalPos;

    iTween.StopByName(go, "PunchScale");
    iTween.StopByName(go, "PunchPos");

    Vector3 punch = new Vector3();
    punch.x = UnityEngine.Random.Range(minPunch.x, maxPunch.x);
    punch.y = UnityEngine.Random.Range(minPunch.y, maxPunch.y);
    punch.z = 0;
    iTween.PunchScale(go, new Hashtable() { { "x", punch.x }, { "y",punch.y }, { "name", "PunchScale" }, { "time", punchTime } });

    Vector3 pos = new Vector3();
    pos.x = UnityEngine.Random.Range(posMin.x, posMax.x);
    pos.y = UnityEngine.Random.Range(posMin.y, posMax.y);
    pos.z = 0;
    iTween.PunchPosition(go, new Hashtable() { { "x", pos.x }, { "y",pos.y }, { "name", "PunchPos" }, { "time", posTime } });
  }

  /// <summary>
  /// For targetTime seconds of real time, feeds the object's screen-space movement to
  /// InputMgr.OnDrag each frame, as if the user were dragging along with it. It ends early if the
  /// transform is destroyed.
  /// </summary>
  public static IEnumerator TranslateToCamDrag (Transform trans
      , float targetTime)
  {
    if (trans == null)
      yield break;
    float startTime = Time.realtimeSinceStartup;
    // The starting screen point is taken before the first yield, so the first OnDrag call covers
    // one frame of movement.
    Vector2 prevScreenPos = InputMgr.instance.currentCam.WorldToScreenPoint(trans.position);
    while (true) {
      yield return null;
      // realtimeSinceStartup ignores Time.timeScale, so the duration holds even when the game is
      // slowed or paused.
      float elapsedTime = (Time.realtimeSinceStartup - startTime);
      if (elapsedTime > targetTime || trans == null)
        yield break;
      Vector2 newScreenPos = InputMgr.instance.currentCam.WorldToScreenPoint(trans.position);
      InputMgr.instance.OnDrag(prevScreenPos, newScreenPos, 0.5f);
      prevScreenPos = newScreenPos;
    }
  }

  /// <summary>
  /// Ends after targetTime real seconds, or on the first frame GlobalObj reports input down,
  /// whichever comes first.
  /// </summary>
  public static IEnumerator WaitForSecondsOrTouch (float targetTime)
  {
    float startTime = Time.realtimeSinceStartup;
    // The first input check happens one frame after the start, so input in the starting frame does
    // not end the wait.
    yield return null;
    while (true) {
      float elapsedTime = (Time.realtimeSinceStartup - startTime);
      if (elapsedTime > targetTime)
        break;
      if (GlobalObj.instance.GetInputDown())
        break;
      yield return null;
    }
  }

  /// <summary>
  /// Real-time counterpart of WaitForSeconds. A negative targetTime ends at once; a targetTime of 0
  /// still yields one frame, because elapsed is 0 at the first check and 0 &gt; 0 is false.
  /// </summary>
  public static IEnumerator WaitForRealTime (float targetTime)
  {
    float startTime = Time.realtimeSinceStartup;
    while (true) {
      float elapsedTime = (Time.realtimeSinceStartup - startTime);
      if (elapsedTime > targetTime)
        break;
      yield return null;
    }
  }

  public static IEnumerator WaitForVehicleEqual (int count)
  {
    // These three waits poll totalVehicleCount once per frame for an exact match, at least count,
    // or at most count. None of them has a timeout.
    while (VikingSpawnPoint.instance.totalVehicleCount != count) {
      yield return null;
    }
  }

  public static IEnumerator WaitForVehicleGEqual (int count)
  {
    while (VikingSpawnPoint.instance.totalVehicleCount < count) {
      yield return null;
    }
  }

  public static IEnumerator WaitForVehicleLEqual (int count)
  {
    while (VikingSpawnPoint.instance.totalVehicleCount > count) {
      yield return null;
    }
  }

  /// <summary>
  /// Moves GlobalObj.timeSpeed from the current Time.timeScale toward targetSpeed over slowdownTime
  /// real seconds. Example: going from 1 to 0.2 over 0.33 s, at 0.165 s the factor is 0.5 and the
  /// speed is 0.6.
  /// </summary>
  public static IEnumerator ChangeTimeSpeed (float targetSpeed, float slowdownTime = 0.33f)
  {
    float startTime = Time.realtimeSinceStartup;
    float currentTimeSpeed = Time.timeScale;
    while (true) {
      float elapsedTime = (Time.realtimeSinceStartup - startTime);
      float factor = Mathf.Clamp01(elapsedTime / slowdownTime);
      GlobalObj.instance.timeSpeed = Mathf.Lerp(currentTimeSpeed, targetSpeed, factor);
      // The final value is written before the loop ends, so the last frame sets exactly
      // targetSpeed.
      if (factor >= 1.0f)
        break;
      yield return null;
    }
  }

  /// <summary>
  /// Sums the VikingCount() of each wave; an empty array gives 0.
  /// </summary>
  public static int ComputeVikingCountFromWaves (WaveSpawner.WaveData[] waves)
  {
    int count = 0;
    for (int i = 0; i < waves.Length; i++)
      count += waves[i].VikingCount();
    return count;
  }

  /// <summary>
  /// Uses scaled Time.time, so slowing time also stretches maxWaitTime. Ends when the wave is
  /// destroyed or inactive, its percentage falls to minPercentage or below, or the time runs out.
  /// The yield comes first, so the wait lasts at least one frame.
  /// </summary>
  public static IEnumerator WaitForWave (Wave wave, float maxWaitTime, float minPercentage)
  {
    float startTime = Time.time;
    while (true) {
      yield return null;
      if (!wave || wave.IsInactive() || wave.percentage <= minPercentage
          || (Time.time - startTime) > maxWaitTime)
        break;
    }
  }

  public static IEnumerator WaitForVehicle (Vehicle vehicle, float maxWaitTime, float minPercentage)
  {
    float startTime = Time.time;
    while (true) {
      yield return null;
      // !vehicle uses Unity's object check, so a destroyed vehicle also ends the wait.
      if (!vehicle || !vehicle.alive || vehicle.GetHpPercentage() <= minPercentage
          || (Time.time - startTime) > maxWaitTime)
        break;
    }
  }

  /// <summary>
  /// Waits for rockCount rocks spawned after the call, counted against a snapshot of spawnedRocks.
  /// A negative maxTime (the default) means no timeout.
  /// </summary>
  public static IEnumerator WaitForRockSpawn (int rockCount, float maxTime = -1f)
  {
    float timer = maxTime;
    int spawnedRocks = SceneDefs.instance.spawnedRocks;

    while (true) {
      if (SceneDefs.instance.spawnedRocks - spawnedRocks >= rockCount)
        break;
      if (timer >= 0) {
        // Counts down with scaled deltaTime. With maxTime 0, the first pass takes the timer to 0
        // or below and ends without yielding.
        timer -= Time.deltaTime;
        if (timer <= 0)
          break;
      }
      yield return null;
    }
  }

  public static IEnumerator WaitAndSetupVikingSpawnPoint (float waitTime
      , VikingSpawnPoint.SetupSpawnData[] setupActions)
  {
    // WaitForSeconds follows Time.timeScale, unlike the real-time waits above.
    yield return new WaitForSeconds(waitTime);
    // The setup actions are skipped if either singleton is gone or the assault has reached END
    // during the wait.
    if (VikingSpawnPoint.instance && SceneDefs.instance
        && SceneDefs.instance.assaultState != AssaultState.END) {
      for (int i = 0; i < setupActions.Length; i++) {
        VikingSpawnPoint.instance.SetupSpawn(setupActions[i]);
      }
    }
  }

  /// <summary>
  /// In the Windows editor this looks the object up by name with GameObject.Find; elsewhere it uses
  /// the singleton instance. GetFortress, GetSceneDefs and GetInputMgr follow the same pattern, and
  /// each returns null when nothing is found.
  /// </summary>
  public static VikingSpawnPoint GetVikingSpawnPoint ()
  {
    VikingSpawnPoint spawnPoint = null;
    if (Application.platform == RuntimePlatform.WindowsEditor) {
      GameObject obj = GameObject.Find("VikingSpawnPoint");
      spawnPoint = obj ? obj.GetComponent(typeof(VikingSpawnPoint)) as VikingSpawnPoint : null;
    } else {
      spawnPoint = VikingSpawnPoint.instance;
    }
    return spawnPoint;
  }

  public static GameObject GetWind ()
  {
    // GameObject.Find matches only active objects, so these name lookups return null while the
    // object is disabled.
    return GameObject.Find("Wind");
  }

  public static GameObject GetRain ()
  {
    return GameObject.Find("Rain");
  }

  public static GameObject GetStorm ()
  {
    return GameObject.Find("BM_Storm_Sky");
  }

  public static Fortress GetFortress ()
  {
    Fortress fortress = null;
    if (Application.platform == RuntimePlatform.WindowsEditor) {
      GameObject obj = GameObject.Find("Fortress");
      fortress = obj ? obj.GetComponent(typeof(Fortress)) as Fortress : null;
    } else {
      fortress = Fortress.instance;
    }
    return fortress;
  }

  public static SceneDefs GetSceneDefs ()
  {
    SceneDefs sceneDefs = null;
    if (Application.platform == RuntimePlatform.WindowsEditor) {
      GameObject obj = GameObject.Find("SceneDefs");
      sceneDefs = obj ? obj.GetComponent(typeof(SceneDefs)) as SceneDefs : null;
    } else {
      sceneDefs = SceneDefs.instance;
    }
    return sceneDefs;
  }

  public static GameObject GetSceneSetup ()
  {
    return GameObject.Find("SceneSetup");
  }

  public static InputMgr GetInputMgr ()
  {
    InputMgr inputMgr = null;
    if (Application.platform == RuntimePlatform.WindowsEditor) {
      GameObject obj = GameObject.Find("InputMgr");
      inputMgr = obj ? obj.GetComponent(typeof(InputMgr)) as InputMgr : null;
    } else {
      inputMgr = InputMgr.instance;
    }
    return inputMgr;
  }


  /// <summary>
  /// Projects the point onto the line through A and B and clamps the projection factor to 0..1,
  /// which keeps the result on the segment. Example: point (2,5,0), A (0,0,0), B (4,0,0): the dot
  /// product 8 divided by the squared length 16 gives 0.5, so the result is (2,0,0).
  /// </summary>
  public static Vector3 GetClosestPointToSegment (Vector3 point
      , Vector3 segmentA, Vector3 segmentB)
  {
    Vector3 dir = segmentB - segmentA;
    float segmentMagnitude = dir.magnitude;
    Vector3 vp = point - segmentA;
    float comp = Vector3.Dot(vp, dir) / dir.sqrMagnitude;
    comp = Mathf.Clamp(comp, 0.0f, 1.0f);
    return segmentA + dir * comp;
  }

  public static Vector2 GetClosestPointToSegment (Vector2 point
      , Vector2 segmentA, Vector3 segmentB)
  {
    // segmentB is a Vector3. The difference is taken in 3D and then converted to Vector2, so
    // segmentB's z is dropped.
    Vector2 dir = segmentB - (Vector3)segmentA;
    float segmentMagnitude = dir.magnitude;
    Vector2 vp = point - segmentA;
    float comp = Vector2.Dot(vp, dir) / dir.sqrMagnitude;
    comp = Mathf.Clamp01(comp);
    return segmentA + dir * comp;
  }

  public static float GetSqrDistToSegment (Vector3 point, Vector3 segmentA
      , Vector3 segmentB)
  {
    // The closest point is found in 3D, but the difference is converted to Vector2, so the squared
    // distance uses only x and y.
    Vector2 diff = point - GetClosestPointToSegment(point, segmentA, segmentB);
    return Vector2.Dot(diff, diff);
  }

  /// <summary>
  /// Solves t = -(dp·dv)/|dv|² for the time when two constant-velocity points are closest. Example:
  /// pos1 (0,0,0) moving (1,0,0) and pos2 (10,0,0) moving (-1,0,0) give dv (2,0,0), dp (-10,0,0), t
  /// = 20/4 = 5. A negative t means the closest moment is already in the past.
  /// </summary>
  public static float ClosestTimeOfApproach (Vector3 pos1, Vector3 vel1
      , Vector3 pos2, Vector3 vel2)
  {
    Vector3 velDiff = vel1 - vel2;
    float sqrSpeed = Vector3.Dot(velDiff, velDiff);
    float ctoa;
    const float kEpsilon = 0.0000001f;
    if (sqrSpeed < kEpsilon) {
      // if relative velocity is small(e.g. agents are moving in parallel) then collision is not likely to ever happen
      // ignore this ctoa
      ctoa = 0.0f;
    } else {
      Vector3 posDiff = pos1 - pos2;
      ctoa = -Vector3.Dot(posDiff, velDiff) / sqrSpeed;
    }
    return ctoa;
  }

  public static float ClosestDistOfApproach (Vector3 pos1, Vector3 vel1
      , Vector3 pos2, Vector3 vel2)
  {
    // t is not clamped here, so a negative t measures the distance at a past moment. Near-equal
    // velocities give t = 0, which is the current distance.
    float ctoa = ClosestTimeOfApproach(pos1, vel1, pos2, vel2);
    Vector3 futurePos1 = pos1 + ctoa * vel1;
    Vector3 futurePos2 = pos2 + ctoa * vel2;
    return Vector3.Distance(futurePos1, futurePos2);
  }

  public static float ClosestSqrDistOfApproach (Vector3 pos1, Vector3 vel1
      , Vector3 pos2, Vector3 vel2)
  {
    float ctoa = ClosestTimeOfApproach(pos1, vel1, pos2, vel2);
    Vector3 futurePos1 = pos1 + ctoa * vel1;
    Vector3 futurePos2 = pos2 + ctoa * vel2;
    return (futurePos1 - futurePos2).sqrMagnitude;
  }

  public static Vector3 ClosestPointOfApproach (Vector3 pos1, Vector3 vel1
      , Vector3 pos2, Vector3 vel2)
  {
    float ctoa = ClosestTimeOfApproach(pos1, vel1, pos2, vel2);
    // A past approach (t < 0) returns pos1 unchanged instead of a point behind the mover.
    return ctoa >= 0 ? pos1 + ctoa * vel1 : pos1;
  }

  // 2D version
  public static float ClosestTimeOfApproach (Vector2 pos1, Vector2 vel1
      , Vector2 pos2, Vector2 vel2)
  {
    Vector2 velDiff = vel1 - vel2;
    float sqrSpeed = Vector2.Dot(velDiff, velDiff);
    float ctoa;
    const float kEpsilon = 0.0000001f;
    if (sqrSpeed < kEpsilon) {
      // if relative velocity is small(e.g. agents are moving in parallel) then collision is not likely to ever happen
      // ignore this ctoa
      ctoa = 0.0f;
    } else {
      Vector2 posDiff = pos1 - pos2;
      // Same formula as the 3D version, restricted to x and y.
      ctoa = -Vector2.Dot(posDiff, velDiff) / sqrSpeed;
    }
    return ctoa;
  }

  public static float ClosestDistOfApproach (Vector2 pos1, Vector2 vel1
      , Vector2 pos2, Vector2 vel2)
  {
    float ctoa = ClosestTimeOfApproach(pos1, vel1, pos2, vel2);
    // As in the 3D version, a negative t is used as is.
    Vector2 futurePos1 = pos1 + ctoa * vel1;
    Vector2 futurePos2 = pos2 + ctoa * vel2;
    return Vector2.Distance(futurePos1, futurePos2);
  }

  public static float ClosestSqrDistOfApproach (Vector2 pos1, Vector2 vel1
      , Vector2 pos2, Vector2 vel2)
  {
    float ctoa = ClosestTimeOfApproach(pos1, vel1, pos2, vel2);
    Vector2 futurePos1 = pos1 + ctoa * vel1;
    Vector2 futurePos2 = pos2 + ctoa * vel2;
    return (futurePos1 - futurePos2).sqrMagnitude;
  }

  public static Vector2 ClosestPointOfApproach (Vector2 pos1, Vector2 vel1
      , Vector2 pos2, Vector2 vel2)
  {
    float ctoa = ClosestTimeOfApproach(pos1, vel1, pos2, vel2);
    // Negative t returns pos1, as in the 3D version.
    return ctoa >= 0 ? pos1 + ctoa * vel1 : pos1;
  }

  /// <summary>
  /// Looks only in the character layer; the filter may be null to accept any object.
  /// </summary>
  public static ColObject FindCharNearby (float rootPosX, float range
      , SuitableObjFilter suitableObjCB)
  {
    return FindColObjNearby(rootPosX, range, ColSphereMgr.ColLayer.CHAR_LAYER
        , suitableObjCB);
  }

  /// <summary>
  /// Returns the first accepted object within range on the x axis, not the nearest one. Sectors are
  /// scanned left to right, and each sector's entries from last to first.
  /// </summary>
  public static ColObject FindColObjNearby (float rootPosX, float range
      , ColSphereMgr.ColLayer colLayerID
      , SuitableObjFilter suitableObjCB)
  {
    ColObject colObj = null;
    int i = 0, j = 0;
    if (ColSphereMgr.instance == null || ColSphereMgr.instance.colLayer == null
        || (int)colLayerID >= ColSphereMgr.instance.colLayer.Length)
      return null;
    ColSphereMgr.ColSphereLayer colSphereLayer
      = ColSphereMgr.instance.colLayer[(int)colLayerID];
    int nSectors = colSphereLayer.sectors.Length;
    if (nSectors <= 0)
      return null;
    int leftSectorIndex = (int)colSphereLayer.Pos2SectorIndex(rootPosX);
    if (leftSectorIndex < 0)
      return null;
    // The window holds range/sectorWidth + 1 sectors, truncated, and is centred on the root
    // sector. Example: range 10 and width 4 give 3 sectors; with root sector 7, sectors 6, 7 and 8
    // are scanned.
    int removeRangeSectorCount = (int)(range / colSphereLayer.sectorWidth + 1.0f);
    // get the left sector where we'll remove valid objects by dist
    leftSectorIndex -= (removeRangeSectorCount / 2);
    // Near the left edge the window is moved to start at 0 rather than shrunk, so it can reach
    // further right than centred.
    if (leftSectorIndex < 0)
      leftSectorIndex = 0;
    Viking viking = null;
    for (i = 0; i < removeRangeSectorCount; ++i) {
      for (j = colSphereLayer.sectors[leftSectorIndex].sphereCount - 1;
          j >= 0; --j) {
        ColObject trans = colSphereLayer.sphereArray[colSphereLayer.sectors[leftSectorIndex].objIndex[j]].obj;
        // Reads the ColObject component from the stored object's GameObject and skips entries that
        // lack one.
        colObj = trans.gameObject.GetComponent(typeof(ColObject))
          as ColObject;
        if (!colObj)
          continue;
        if (suitableObjCB != null && !suitableObjCB(colObj))
          continue;
        // Only the x distance is tested, so an object far away on y still passes.
        float dist = Mathf.Abs(rootPosX - colObj.transform.position.x);
        if (dist >= range)
          continue;
        return colObj;
      }
      ++leftSectorIndex;
      // The scan stops at the last sector, so a window near the right edge covers fewer sectors.
      if (leftSectorIndex >= nSectors)
        break;
    }
    return null;
  }

  /// <summary>
  /// Same sector window and x-distance test as FindColObjNearby, but the filter is replaced by a
  /// callback that also receives callbackData. A callback that always returns false visits every
  /// in-range object and ends with null.
  /// </summary>
  public static ColObject ForAllColObjNearby (float rootPosX, float range,
      ColSphereMgr.ColLayer colLayerID, ColObjCallback callback,
      System.Object callbackData)
  {
    if (callback == null || ColSphereMgr.instance == null
        || ColSphereMgr.instance.colLayer == null
        || (int)colLayerID >= ColSphereMgr.instance.colLayer.Length)
      return null;
    ColObject colObj = null;
    int i = 0, j = 0;
    ColSphereMgr.ColSphereLayer colSphereLayer
      = ColSphereMgr.instance.colLayer[(int)colLayerID];
    if (colSphereLayer == null)
      return null;
    int nSectors = colSphereLayer.sectors.Length;
    if (nSectors <= 0)
      return null;
    int leftSectorIndex = (int)colSphereLayer.Pos2SectorIndex(rootPosX);
    if (leftSectorIndex < 0)
      return null;
    int removeRangeSectorCount = (int)(range / colSphereLayer.sectorWidth + 1.0f);
    // get the left sector where we'll remove valid objects by dist
    leftSectorIndex -= (removeRangeSectorCount / 2);
    if (leftSectorIndex < 0)
      leftSectorIndex = 0;
    Viking viking = null;
    for (i = 0; i < removeRangeSectorCount; ++i) {
      for (j = colSphereLayer.sectors[leftSectorIndex].sphereCount - 1;
          j >= 0; --j) {
        ColObject trans = colSphereLayer.sphereArray[colSphereLayer.sectors[leftSectorIndex].objIndex[j]].obj;
        colObj = trans.gameObject.GetComponent(typeof(ColObject))
          as ColObject;
        if (!colObj)
          continue;
        float dist = Mathf.Abs(rootPosX - colObj.transform.position.x);
        if (dist >= range)
          continue;
        // Objects are passed to the callback only after the range test.
        if (callback(colObj, callbackData))
          return colObj;
      }
      ++leftSectorIndex;
      if (leftSectorIndex >= nSectors)
        break;
    }
    return null;
  }

  /// <summary>
  /// Visits sectors from the smaller to the larger index, both included, clamped to the valid
  /// range. Only objects with a Character component reach the callback, and no distance test is
  /// made.
  /// </summary>
  public static ColObject ForAllColObjInSectors (int startSector, int endSector,
      ColSphereMgr.ColLayer colLayerID, ColObjCallback callback,
      System.Object callbackData)
  {
    if (callback == null || ColSphereMgr.instance == null
        || ColSphereMgr.instance.colLayer == null
        || (int)colLayerID >= ColSphereMgr.instance.colLayer.Length)
      return null;
    ColObject colObj = null;
    int i = 0, j = 0;
    ColSphereMgr.ColSphereLayer colSphereLayer
      = ColSphereMgr.instance.colLayer[(int)colLayerID];
    if (colSphereLayer == null)
      return null;
    int nSectors = colSphereLayer.sectors.Length;
    if (nSectors <= 0)
      return null;
    int iFirstSector, iLastSector;
    if (startSector <= endSector) {
      iFirstSector = startSector; iLastSector = endSector;
    } else {
      // Reversed bounds are swapped. Example: start 5, end 2 with 4 sectors gives first 2 and last
      // 3, so sectors 2 and 3 are checked.
      iFirstSector = endSector; iLastSector = startSector;
    }
    iFirstSector = Mathf.Max(0, iFirstSector);
    iLastSector = Mathf.Min(nSectors - 1, iLastSector);
    // If both bounds lie past the same end, clamping leaves last below first. This count is then
    // negative and the loop does not run. Example: 10..12 with 4 sectors gives -7.
    int nSectorsToBeChecked = (iLastSector - iFirstSector);
    int curSector = iFirstSector;
    Viking viking = null;
    for (i = 0; i <= nSectorsToBeChecked; ++i) {
      for (j = colSphereLayer.sectors[curSector].sphereCount - 1;
          j >= 0; --j) {
        ColObject trans = colSphereLayer.sphereArray[colSphereLayer.sectors[curSector].objIndex[j]].obj;
        colObj = trans.gameObject.GetComponent(typeof(Character))
          as Character;
        if (!colObj)
          continue;
        if (callback(colObj, callbackData))
          return colObj;
      }
      ++curSector;
    }
    return null;
  }

  /// <summary>
  /// Search state for GetNearestChar. minDist holds a squared distance and starts at maxRange², so
  /// anything at maxRange or farther is never recorded.
  /// </summary>
  public class NearestCharData : System.Object
  {
    public Vector2 pos;
    public float maxRange;
    public ColObject nearestChar;
    public float minDist;

    public NearestCharData (Vector2 pos, float maxRange)
    {
      this.pos = pos;
      this.maxRange = maxRange;
      this.minDist = maxRange * maxRange;
      this.nearestChar = null;
    }
  }

  /// <summary>
  /// Keeps the object with the smallest squared x-y distance. A null object is given the current
  /// minDist, which never beats it. Ties keep the first object found, because the comparison is
  /// strict.
  /// </summary>
  public static bool NearestCharCB (ColObject obj, System.Object data)
  {
    NearestCharData nearestCharData = data as NearestCharData;
    if (nearestCharData != null) {
      float dist = obj ? ((Vector2)obj.transform.position
          - nearestCharData.pos).sqrMagnitude : nearestCharData.minDist;
      if (dist < nearestCharData.minDist) {
        nearestCharData.minDist = dist;
        nearestCharData.nearestChar = obj;
      }
    }
    // Always returns false, so ForAllColObjNearby keeps scanning and checks every in-range
    // character.
    return false;
  }

  /// <summary>
  /// The sector scan filters on x distance only; NearestCharCB then applies the true 2D distance.
  /// Returns null if no character is nearer than maxRange.
  /// </summary>
  public static Character GetNearestChar (Vector2 pos, float maxRange)
  {
    NearestCharData nearestCharData = new NearestCharData(pos, maxRange);
    ForAllColObjNearby(pos.x, maxRange, ColSphereMgr.ColLayer.CHAR_LAYER
        , new ColObjCallback(NearestCharCB), nearestCharData);
    return nearestCharData.nearestChar as Character;
  }

  public static void RandomizeBuiltinArray (int[] arr)
  {
    // Swaps each slot, from the end down, with an earlier one. Integer Random.Range excludes its
    // maximum, so r runs over 0..i-1 and never equals i. Example: for length 3, slot 2 swaps with
    // 0 or 1, then slot 1 swaps with 0.
    for (int i = arr.Length - 1; i > 0; i--) {
      int r = UnityEngine.Random.Range(0, i);
      int tmp = arr[i];
      arr[i] = arr[r];
      arr[r] = tmp;
    }
  }

  public static Transform RecursiveFind (Transform trans, string name)
  {
    // Depth-first search in child order that also checks the root itself; it returns the first
    // match, or null if none is found.
    if (trans.name == name) {
      return trans;
    } else {
      for (int i = 0; i < trans.childCount; ++i) {
        Transform child = RecursiveFind(trans.GetChild(i), name);
        if (child != null) {
          return child;
        }
      }
    }
    return null;
  }

  public static float Input2Output (float minInput, float minOutput
      , float maxInput, float maxOutput, float input)
  {
    // Maps input from the minInput..maxInput range to the matching point in minOutput..maxOutput.
    // Example: 0..10 to 100..200 with input 2.5 gives factor 0.25 and output 125.
    float factor = Mathf.InverseLerp(minInput, maxInput, input);
    return Mathf.Lerp(minOutput, maxOutput, factor);
  }

  public static float ClampedInput2Output (float minInput, float minOutput
      , float maxInput, float maxOutput, float input)
  {
    float factor = Mathf.Clamp01(Mathf.InverseLerp(minInput, maxInput, input));
    return Mathf.Lerp(minOutput, maxOutput, factor);
  }

  public static void ReplaceLayerRecursive (GameObject root, int layer, int newLayer)
  {
    // Only objects on exactly the given layer change, but every descendant is visited either way.
    if (root.layer == layer)
      root.layer = newLayer;
    for (int i = 0; i < root.transform.childCount; ++i)
      ReplaceLayerRecursive(root.transform.GetChild(i).gameObject, layer, newLayer);
  }

  public static Transform FindLowerInHierarchy (Transform root)
  {
    // Starts with the root as the lowest object, then walks the subtree for a transform with a
    // smaller world y; ties keep the one found first.
    FindLowerInHierarchyData data = new FindLowerInHierarchyData();
    data.minTrans = root;
    data.minHeight = root.position.y;
    FindLowerInHierarchyAux(root, data);
    return data.minTrans;
  }

  public class FindLowerInHierarchyData
  {
    public Transform minTrans;
    public float minHeight;
  }

  // recursive step for FindLowerInHierarchy
  public static void FindLowerInHierarchyAux (Transform root,
      FindLowerInHierarchyData data)
  {
    // The comparison uses minTrans's position directly. minHeight is kept in step but is not read
    // by this search.
    if (root.position.y < data.minTrans.position.y) {
      data.minTrans = root;
      data.minHeight = root.position.y;
    }
    for (int i = 0; i < root.childCount; ++i)
      FindLowerInHierarchyAux(root.GetChild(i), data);
  }

  public void Main ()
  {
  }

}
