/*
 * Plays an optional opening camera sequence when the scene starts. Start runs the base setup, then
 * Run launches Intro as a coroutine. Only when intro is set, Intro locks input and spawning, pans
 * the camera, spawns one viking and follows it, then restores input, spawning and game mode.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang.Runtime;

[Serializable]
public class Endless_01 : SceneDefs {

	public Endless_01() {
	}
	public override void Start() {
		base.Start();
		Run();
	}

	public virtual IEnumerator Intro() {
		if (intro)
		{
			InputMgr.instance.SetCinematicMode();
			yield return null; // Must first delay a bit because of the loading screen improvement..
			InputMgr.instance.InputEnabled(false);
			VikingSpawnPoint.instance.spawnDisabled = true;

			InputMgr.instance.CamFocusFromFortress(50.0f, 25, 3, false);
			yield return new WaitForSeconds(3);
			Viking viking = VikingSpawnPoint.instance.SpawnPrefab(0) as Viking;
			yield return new WaitForSeconds(1);
			InputMgr.instance.CamFocusObj(viking.transform, 8, 3);
			yield return new WaitForSeconds(4);
			InputMgr.instance.CamFocusObjFortress(viking.transform, 8, 3);

			// Input and spawning are restored only after about eight seconds: one frame, then 3, 1
			// and 4 seconds of waiting.
			InputMgr.instance.InputEnabled(true);
			VikingSpawnPoint.instance.spawnDisabled = false;
			InputMgr.instance.SetGameMode();
		}
	}
	
	public virtual void Run() {
		StartCoroutine(Intro());
	}
}
