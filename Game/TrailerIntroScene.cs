/*
 * Runs the scripted trailer intro on an autumn scene. Start swaps the normal princess for a posed
 * one. Scene-ready setup disables viking spawn prefabs, keeps the fortress from being invaded,
 * hides the HUD camera and creates a sleeping lookout, then locks player input and slingshot
 * reloading. Public steps are called one at a time. They swap the princess back and panic her,
 * spawn or retreat a single warrior wave, send the lookout fleeing before soldiers arrive, and
 * re-enable the regular spawners.
 */
using System;
using UnityEngine;
using System.Collections;

[Serializable]
public class TrailerIntroScene : AutumnScene
{
	public bool trailerTut;
	
	public GameObject princess, beautyPrincess;

	public Lookout lookout;
	public GameObject lookOutPrefab;

	WarriorWave wave = null;

    public WaveSpawner.WaveData waveData = new WaveSpawner.WaveData();

	public TrailerIntroScene()
	{
		trailerTut = true;
	}
	
	public override void Start()
	{
		base.Start();
		// Both objects are looked up by name, so a scene without them leaves the fields null and
		// SetBeautyPrincess throws.
		beautyPrincess = GameObject.Find("BeautyPrincess_Idle");
		princess = GameObject.Find("Princess");
		SetBeautyPrincess(true);
	}
	
	/// <summary>
	/// Exactly one of the two princess objects stays active: true shows the posed one, false the
	/// normal one.
	/// </summary>
	public virtual void SetBeautyPrincess(bool b)
	{
		princess.SetActive(!b);
		beautyPrincess.SetActive(b);
	}
	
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

		assaultState = AssaultState.RUN;

		VikingSpawnPoint.instance.ComputeDefSpawnPos(true);
		VikingSpawnPoint.instance.DisableAllPrefabs();
        Fortress.instance.canBeInvaded = false;
        GlobalObj.instance.currentHudCam.gameObject.SetActive(false);

		OnTrailer();
	}

    public virtual void SpawnWave()
    {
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

	public virtual IEnumerator PrincessScared()
	{
		// 1 exchange beauty princess with princess proper
		SetBeautyPrincess(false);
		Fortress.instance.PrincessIdle();
		// The normal princess idles for half a second before panicking.
		yield return new WaitForSeconds(0.5f);
		Fortress.instance.PrincessToPanic();
	}

	public virtual void LookoutFlee()
	{
		// Clearing the field makes later calls do nothing, so the lookout is told to flee only
		// once.
		if (lookout != null)
		{
			lookout.StartFlee();
			lookout = null;
		}
	}

	public virtual void SpawnVikings()
	{
        SpawnWave();
	}
	
	public override void SpawnSoldiers()
	{
		LookoutFlee();
		SpawnSoldiers(false);
	}

	public virtual void StartSpawn()
	{
		for (int i = 0; i < 15; i++)
			VikingSpawnPoint.instance.prefabData[i].spawnDisabled = false;
	}

	public virtual void OnTrailer()
	{
		GUI_Mgr.instance.debugText = false;

		// Create the Lookout
        GameObject LookoutRoot = GameObject.Instantiate(lookOutPrefab) as GameObject;
		// The Lookout component is taken from the prefab instance's first child.
		lookout = LookoutRoot.transform.GetChild(0).gameObject.GetComponent(typeof(Lookout)) as Lookout;

        // Without a Lookout the rest of the setup is skipped: the princess isn't idled, the state
        // stays RUN, and input and reloading stay enabled.
        if (lookout == null)
            return;

		lookout.StartAsleep();
		
		GameObject mainCameraGO = GameObject.Find("Main Camera");
        Animation mainCameraAnim = mainCameraGO.animation;

		Fortress.instance.PrincessIdle();

		assaultState = AssaultState.INTRO;
		InputMgr.instance.boundsEnabled = false;
		InputMgr.instance.TweeningBoundsEnabled(false);
		InputMgr.instance.InputEnabled(false);
		SlingShot.instance.EnableReload(false);
	}
}
