/*
 * Drives a scripted trailer outro on the tutorial scene base. OnSceneReady sets up the spawn
 * point, hides the HUD camera and then calls OnTrailer, which switches to the intro assault state
 * and turns off camera bounds, input and reload. The wave field links SpawnWave and WaveRetreat:
 * SpawnWave fills it with a wave whose Vikings don't dodge projectiles, and WaveRetreat sends
 * living Vikings back and clears it. StartSpawn reopens the spawn slots that were closed during
 * setup.
 */
using System;
using UnityEngine;

[Serializable]
public class TrailerOutroScene : TutorialScene
{
    WarriorWave wave = null;

    public WaveSpawner.WaveData waveData = new WaveSpawner.WaveData();

    public override bool OnSceneReadySpawnVikings()
    {
        return false;
    }

    /// <summary>
    /// The empty override replaces the base skip handling, so a skip hit has no effect here.
    /// </summary>
    public override void OnSkipHit()
    {
    }

    public override void OnSceneReady()
    {
        base.OnSceneReady();

        // RUN holds only until OnTrailer, called last below, sets the state to INTRO.
        assaultState = AssaultState.RUN;

        VikingSpawnPoint.instance.ComputeDefSpawnPos(true);
        // All prefabs stay disabled until StartSpawn clears spawnDisabled on the first 15 slots.
        VikingSpawnPoint.instance.DisableAllPrefabs();
        // Hides the HUD camera for clean trailer footage.
        GlobalObj.instance.currentHudCam.gameObject.SetActive(false);

        OnTrailer();
    }

    public virtual void SpawnWave()
    {
        if (wave == null)
        {
            // Guarded so repeated animation events spawn at most one wave until WaveRetreat resets
            // it.
            wave = WaveSpawner.instance.SpawnWarriorWave(waveData);
            if (wave != null)
            {
                for (int i = 0; i < wave.objects.Length; i++)
                {
                    Viking viking = wave.objects[i] as Viking;
                    // Unity's object test is false both for a null cast result and for a destroyed
                    // Viking.
                    if (viking)
                        viking.avoidProjectiles = false;
                }
            }
        }
    }

    public virtual void WaveRetreat()
    {
        // No retreat orders are given when the wave's percentage is 0 or less.
        if (wave != null && wave.percentage > 0)
        {
            for (int i = 0; i < wave.objects.Length; i++)
            {
                if (wave.objects[i] != null)
                {
                    Viking viking = wave.objects[i] as Viking;
                    if (viking != null && viking.IsAlive())
                    {
                        // Surviving raiders retreat at speed 7 so they leave the frame quickly.
                        viking.MovSpeed = 7.0f;
                        viking.OrderRetreat();
                    }
                }
            }
        }
        wave = null;
    }

    public virtual void PrincessScared()
    {
        Fortress.instance.PrincessToPanic();
    }

    public virtual void SpawnVikings()
    {
        SpawnWave();
    }

    public override void SpawnSoldiers()
    {
        SpawnSoldiers(true);
    }

    public virtual void StartSpawn()
    {
        // Assumes prefabData has at least 15 slots.
        for (int i = 0; i < 15; i++)
            VikingSpawnPoint.instance.prefabData[i].spawnDisabled = false;
    }
    public virtual void ArcherAttack()
    {
        Fortress.instance.GetArcher(0).anim.Play("Shoot");
    }

    public virtual void OnTrailer()
    {
        GUI_Mgr.instance.debugText = false;
        GameObject mainCameraGO = GameObject.Find("Main Camera");
        Animation mainCameraAnim = mainCameraGO.animation;

        Fortress.instance.PrincessIdle();

        assaultState = AssaultState.INTRO;
        InputMgr.instance.boundsEnabled = false;
        InputMgr.instance.TweeningBoundsEnabled(false);
        // Input and slingshot reloads are disabled because the camera animation drives the whole
        // outro.
        InputMgr.instance.InputEnabled(false);
        SlingShot.instance.EnableReload(false);
    }
}
