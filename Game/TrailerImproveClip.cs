/*
 * Stages a trailer shot on top of the tutorial scene. Scene-ready setup disables all viking spawn
 * prefabs, idles the princess and leaves the assault in INTRO with input bounds off. Public
 * methods then play the action step by step, with the wave field allowing only one warrior wave at
 * a time. Number keys in Update set up archers or spawn gunners and runners.
 */
using System;
using UnityEngine;

[Serializable]
public class TrailerImproveClip : TutorialScene
{
    /// <summary>
    /// Current trailer wave; null means SpawnWave may spawn a new one.
    /// </summary>
    WarriorWave wave = null;

    public WaveSpawner.WaveData waveData = new WaveSpawner.WaveData();
    
    public override bool OnSceneReadySpawnVikings()
    {
        return false;
    }

    public override void OnSkipHit()
    {
    }

    public override void OnSceneReady()
    {
        base.OnSceneReady();

        // Set to RUN here, but OnTrailer changes it to INTRO at the end of this method.
        assaultState = AssaultState.RUN;

        VikingSpawnPoint.instance.ComputeDefSpawnPos(true);
        VikingSpawnPoint.instance.DisableAllPrefabs();

        OnTrailer();
    }

    public virtual void SpawnWave()
    {
        // Repeat calls are ignored until WaveRetreat clears the field. Spawned vikings get
        // avoidProjectiles turned off; objects that aren't Viking are skipped.
        if (wave == null)
        {
            wave = WaveSpawner.instance.SpawnWarriorWave(waveData);
            if (wave != null)
            {
                for (int i = 0; i < wave.objects.Length; i++)
                {
                    Viking viking = wave.objects[i] as Viking;
                    if (viking)
                        viking.avoidProjectiles = false;
                }
            }
        }
    }

    public virtual void WaveRetreat()
    {
        // Vikings are ordered back only while the wave's percentage is above 0, and dead or
        // destroyed members are skipped. The field is cleared either way, so the next SpawnWave
        // makes a fresh wave.
        if (wave != null && wave.percentage > 0)
        {
            for (int i = 0; i < wave.objects.Length; i++)
            {
                if (wave.objects[i] != null)
                {
                    Viking viking = wave.objects[i] as Viking;
                    if (viking != null && viking.IsAlive())
                    {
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
		// Re-enables the first 15 prefabData entries after DisableAllPrefabs in OnSceneReady; the
		// array must hold at least 15.
		for (int i = 0; i < 15; i++)
			VikingSpawnPoint.instance.prefabData[i].spawnDisabled = false;
	}
	public virtual void ArcherAttack()
	{
        Fortress.instance.GetArcher(0).anim.Play("Shoot");
	}

    public virtual void OnTrailer()
    {
		GameObject mainCameraGO = GameObject.Find("Main Camera");
        Animation mainCameraAnim = mainCameraGO.animation;

        Fortress.instance.PrincessIdle();

        assaultState = AssaultState.INTRO;
        InputMgr.instance.boundsEnabled = false;
        InputMgr.instance.TweeningBoundsEnabled(false);
    }

    public override void Update()
    {
        // The else-if chain handles at most one key per frame, checked from 1 to 7; keys 1 to 6
        // map to archer slots 0 to 5.
        if (Input.GetKeyDown(KeyCode.Alpha1))
        {
            Fortress.instance.InitializeArcher(0);
        }
        else if (Input.GetKeyDown(KeyCode.Alpha2))
        {
            Fortress.instance.InitializeArcher(1);
        }
        else if (Input.GetKeyDown(KeyCode.Alpha3))
        {
            Fortress.instance.InitializeArcher(2);
        }
        else if (Input.GetKeyDown(KeyCode.Alpha4))
        {
            Fortress.instance.InitializeArcher(3);
        }
        else if (Input.GetKeyDown(KeyCode.Alpha5))
        {
            Fortress.instance.InitializeArcher(4);
        }
        else if (Input.GetKeyDown(KeyCode.Alpha6))
        {
            Fortress.instance.InitializeArcher(5);
        }
        else if (Input.GetKeyDown(KeyCode.Alpha7))
        {
            SpawnGunners(true);
            SpawnRunners();
        }
    }
}
