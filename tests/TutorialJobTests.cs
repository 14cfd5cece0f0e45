using System;
using UnityEngine;
using Xunit;

// A tutorial level runs its lesson once: from the main menu the start example's Boot reaches,
// GlobalObj.OnLevelSelect loads a registered spring level (no briefing) for stage 1, level 33, whose
// scene is the GarryTutorialScene (of the tutorials, the one with the fewest objects of its own).
// SpringScene.OnSceneReady starts Assault33, which runs the Garry lesson (the profile has not seen
// it): the lookout sleeps at his post, the archer and the princess talk, each line held until its
// read time runs out or a finger taps, the lookout wakes and runs off, then the game gets its input
// back and the profile records the lesson as seen. Back at the menu (the load saves, as the game's
// end does again) and booted again from the saves, the same level skips the lesson. The HUD's skip
// button ends the lesson early and records it as skipped. The scene holds only the objects the
// level's code looks up: those of the level test, the scene's first assault variant (the one with
// the lesson, the variant ConstData's level table gives level 33), the lookout prefab the lesson
// instantiates, the sling whose aim it holds, and the wave spawner its reconnaissance wave comes
// from (no wave prefab: no aircraft). Art is blank, sounds are off in the profile.
public class TutorialJobTests : GameTest
{
	const string Level = "Spring_Assault_33";

	// The lookout prefab: the Lookout on its first child, with the clips it plays.
	static GameObject LookoutPrefab()
	{
		GameObject root = EngineHost.CreatePrefab("Lookout");
		GameObject soldier = Child(root, "Lookout");
		Clips(soldier, 1, "Sleep", "Runner_Idle", "Run", "Talk");
		soldier.AddComponent<Lookout>();
		return root;
	}

	static void CreateLevel()
	{
		GarryTutorialScene scene = CreateLevelScene<GarryTutorialScene>();
		scene.lookOutPrefab = LookoutPrefab();
		new GameObject("SlingShot").AddComponent<SlingShot>();
		WaveSpawner waves = new GameObject("WaveSpawner").AddComponent<WaveSpawner>();
		waves.prefabData = new WaveSpawner.PrefabData[0];
	}

	// The GlobalObj prefab with what a level reads of it, as the level test makes it, the text of the
	// HUD's in-game message and the HUD's pause button. The project's script execution order (Boot's)
	// runs InputMgr first: GlobalObj's Update reads the HUD finger InputMgr's Update has just claimed
	// (a press counts only on its first frame) and released.
	void Setup(Action createLevel = null)
	{
		GlobalObj global = StartLevelGlobalObjPrefab(1, "Start");
		GameObject hud = LevelHud(global);
		// The lesson's lines are written into the in-game message's text.
		hud.transform.Find("InGame").Find("InGameMsg").gameObject.AddComponent<TextMesh>();
		// The in-game pause button, a skip button while a lesson plays: its two icons and the
		// button on the HUD_Handle layer.
		GameObject pause = hud.transform.Find("Pause_NoJoints").gameObject;
		foreach (string name in GlobalObj.inGamePauseTransName)
			Child(pause, name).AddComponent<MeshRenderer>().sharedMaterial = Blank(name);
		GameObject button = Child(pause, "Pause");
		button.transform.localPosition = new Vector3(-4, 2, 10);
		button.layer = LayerMask.NameToLayer("HUD_Handle");
		button.AddComponent<BoxCollider>().size = new Vector3(0.6f, 0.6f, 0.05f);
		button.AddComponent<MeshRenderer>().sharedMaterial = Blank();
		button.AddComponent<Button>().buttonTag = "Pause";
		BuildGame(global, Level, createLevel ?? CreateLevel);
	}

	// Boots the game from the saves in the test's folder and picks stage 1, level 33 as the level
	// select does; returns once the scene has started its assault.
	static SceneDefs BootAndLoadLevel()
	{
		BootToMenu();
		GlobalObj.instance.currentStageIndex = 0;
		GlobalObj.instance.OnLevelSelect(32);
		RunUntil(() => SceneDefs.instance is GarryTutorialScene && SceneDefs.instance.assaultState != AssaultState.NONE, 20f);
		Assert.Equal(Level, Application.loadedLevelName);
		return SceneDefs.instance;
	}

	// A tap anywhere, where the camera shows the fortress.
	static void Tap()
	{
		Tap(InputMgr.instance.currentCam, new Vector3(FortressX, 5, 0));
	}

	// The in-game message shows the line; the finger taps, and long before the line's read time (2 s
	// at least) is over the lesson has moved on.
	static void TapThrough(string line, Func<bool> movedOn)
	{
		RunUntil(() => GlobalObj.instance.GetInGameText() == LocMgr.GetText(line), 20f);
		Tap();
		RunUntil(movedOn, 0.5f);
	}

	static void TapThrough(string line)
	{
		TapThrough(line, () => GlobalObj.instance.GetInGameText() != LocMgr.GetText(line));
	}

	[Fact]
	public void TheTutorialLessonRunsOnceAndIsRecordedAsSeenInTheSavedProfile()
	{
		Setup();
		SceneDefs scene = BootAndLoadLevel();
		Assert.Equal(0, Current().tutorial[(int)Profile.Tutorial.GARRY]);

		// The lesson: the lookout sleeps at his post, the player's input is off.
		RunUntil(() => scene.assaultState == AssaultState.INTRO, 5f);
		Lookout lookout = (Lookout)UnityEngine.Object.FindObjectOfType(typeof(Lookout));
		Assert.NotNull(lookout);
		Assert.Equal(Lookout.LookoutState.ASLEEP, lookout.state);
		Assert.Equal(17, GlobalObj.instance.lastTutotial);
		Assert.False(InputMgr.instance.attackEnabled);
		Assert.Equal(Mode.CINEMATIC_MODE, InputMgr.instance.currentMode);

		// Each line waits for its read time or a tap; the taps move it on, line after line.
		foreach (string line in new[] { "#GARRY_TUT_01", "#GARRY_TUT_02", "#GARRY_TUT_02b", "#GARRY_TUT_02c", "#GARRY_TUT_03", "#GARRY_TUT_04" })
			TapThrough(line);
		// The princess's alarm: the lookout is awake.
		RunUntil(() => GlobalObj.instance.GetInGameText() == LocMgr.GetText("#GARRY_TUT_05"), 20f);
		Assert.Equal(Lookout.LookoutState.ALERT, lookout.state);
		TapThrough("#GARRY_TUT_05");
		// After her order he turns away for a moment (a tap cuts it short) and runs to the fortress.
		TapThrough("#GARRY_TUT_06", () => true);
		Tap();
		RunUntil(() => lookout.state == Lookout.LookoutState.FLEE, 0.5f);
		// The archer has the last word; the tap gives the game back.
		TapThrough("#GARRY_TUT_07", () => InputMgr.instance.currentMode == Mode.GAME_MODE);
		Assert.Equal(0, Current().tutorial[(int)Profile.Tutorial.GARRY]);

		// The lesson ends: the game runs, the player has the sling back and the profile has the
		// lesson seen (not skipped).
		RunUntil(() => scene.assaultState != AssaultState.INTRO, 10f);
		Assert.Equal(1, Current().tutorial[(int)Profile.Tutorial.GARRY]);
		Assert.True(InputMgr.instance.attackEnabled);
		RunUntil(() => lookout == null, 10f);
		Assert.Empty(EngineHost.Errors);

		// Back to the menu: the load saves the profile (and the game's end saves it again).
		GlobalObj.instance.LoadLevel(Boot.MenuLevel, false);
		RunUntil(() => Application.loadedLevelName == Boot.MenuLevel, 20f);
		Assert.Empty(EngineHost.Errors);

		// A new start from the saves: the profile has it seen and the level goes straight to its
		// assault, with no lesson and no lookout.
		Setup();
		scene = BootAndLoadLevel();
		Assert.Equal(1, Current().tutorial[(int)Profile.Tutorial.GARRY]);
		RunSeconds(3f);
		Assert.Equal(AssaultState.RUN, scene.assaultState);
		Assert.Null((Lookout)UnityEngine.Object.FindObjectOfType(typeof(Lookout)));
		Assert.Equal(-1, GlobalObj.instance.lastTutotial);
		Assert.Empty(EngineHost.Errors);
	}

	// The level with the reconnaissance wave the lesson spawns on its way back to the zoom: one
	// warrior of the wave spawner's slot 17, which only the level's script spawns.
	static void CreateLevelWithReconnaissanceWave()
	{
		CreateLevel();
		VikingSpawnPoint spawn = GameObject.Find("VikingSpawnPoint").GetComponent<VikingSpawnPoint>();
		spawn.itemPrefabs[(int)VikingSpawnPoint.VikingType.REGULAR_WARRIOR].prefab = VikingPrefab(VikingSpawnPoint.VikingType.REGULAR_WARRIOR);
		GameObject wavePrefab = EngineHost.CreatePrefab("ReconnaissanceWave");
		wavePrefab.AddComponent<Wave>().objects = new SwarmItem[1];
		WaveSpawner waves = GameObject.Find("WaveSpawner").GetComponent<WaveSpawner>();
		waves.prefabData = new WaveSpawner.PrefabData[18];
		waves.itemPrefabs = new SwarmItemManager.PrefabItem[18];
		for (int i = 0; i < waves.prefabData.Length; i++)
		{
			waves.prefabData[i] = new WaveSpawner.PrefabData();
			waves.prefabData[i].spawnDisabled = true;
			waves.itemPrefabs[i] = new SwarmItemManager.PrefabItem();
		}
		waves.itemPrefabs[17].prefab = wavePrefab;
	}

	// A skip while the lesson waits to send its reconnaissance wave: the wave is not sent later
	// into the game.
	[Fact]
	public void SkippingBeforeTheReconnaissanceWaveKeepsItFromSpawningLater()
	{
		Setup(CreateLevelWithReconnaissanceWave);
		SceneDefs scene = BootAndLoadLevel();
		foreach (string line in new[] { "#GARRY_TUT_01", "#GARRY_TUT_02", "#GARRY_TUT_02b" })
			TapThrough(line);
		RunUntil(() => GlobalObj.instance.GetInGameText() == LocMgr.GetText("#GARRY_TUT_02c"), 20f);

		Tap(GlobalObj.instance.currentHudCam, GameObject.Find("Pause"));
		Assert.Equal(AssaultState.RUN, scene.assaultState);
		RunSeconds(8f);
		Assert.Equal(0, WaveSpawner.instance.GetActiveItemCount(17));
		Assert.Equal(0, VikingSpawnPoint.instance.GetActiveItemCount((int)VikingSpawnPoint.VikingType.REGULAR_WARRIOR));
		Assert.Empty(EngineHost.Errors);
	}

	// The player skips the lesson with the skip button (the pause button while a lesson plays): the
	// lesson stops at once, the lookout runs off, the game runs, and the profile has the lesson
	// skipped, which counts as seen.
	[Fact]
	public void SkippingTheLessonRecordsItAsSkipped()
	{
		Setup();
		SceneDefs scene = BootAndLoadLevel();
		RunUntil(() => GlobalObj.instance.GetInGameText() == LocMgr.GetText("#GARRY_TUT_01"), 10f);
		Lookout lookout = (Lookout)UnityEngine.Object.FindObjectOfType(typeof(Lookout));
		Assert.Equal(Lookout.LookoutState.ASLEEP, lookout.state);

		Tap(GlobalObj.instance.currentHudCam, GameObject.Find("Pause"));
		Assert.Equal(AssaultState.RUN, scene.assaultState);
		Assert.Equal(Mode.GAME_MODE, InputMgr.instance.currentMode);
		Assert.Equal(2, Current().tutorial[(int)Profile.Tutorial.GARRY]);
		Assert.Equal(Lookout.LookoutState.FLEE, lookout.state);
		// The lesson says no more: its message fades out and stays off, the lookout is gone.
		RunSeconds(5f);
		Assert.Equal(AssaultState.RUN, scene.assaultState);
		Assert.False(GameObject.Find("InGameMsg").GetComponent<MeshRenderer>().enabled);
		Assert.True(lookout == null);
		Assert.Empty(EngineHost.Errors);
	}
}
