using System.IO;
using UnityEngine;
using Xunit;

// The in-game pause menu and the application pause, through the game's own code: from the main
// menu the start example's Boot reaches, GlobalObj.LoadLevel loads a registered autumn level (no
// briefing) for stage 1, level 1, whose first wave walks to the fortress. The HUD's pause button
// (GlobalObj.DropDownMenuUpdate → UpdateWaitForButton → OnPauseHit) stops game time and drops the
// pause menu and its planks, which then play on real time; Resume lifts them and gives game time
// back; Restart loads the level anew (a second attempt); Menu leaves for the stage's level select
// (OnMenuHit → LoadLevelSelect, not the main menu) with the progress saved. The device's side:
// coming back from the background pauses a running level (SceneDefs.OnApplicationPause →
// GlobalObj.OnBackFromBG), and the back key resumes a paused level and pauses a running one. The
// scene and HUD hold only the objects this code looks up, with blank art; sounds are off.
public class PauseJobTests : GameTest
{
	const string Level = "Baked_06_Autumn_Assault_01";
	const string LevelSelect = "Baked_05_Spring_Assault_Select";

	// A drop-down button a finger can hit on the HUD camera: Button{buttonTag}, a box on the
	// HUD_Handle layer, a renderer.
	static void HudButton(GameObject parent, string tag, Vector3 position)
	{
		GameObject go = Child(parent, tag);
		go.transform.localPosition = position;
		go.layer = LayerMask.NameToLayer("HUD_Handle");
		go.AddComponent<Button>().buttonTag = tag;
		go.AddComponent<BoxCollider>().size = new Vector3(1f, 1f, 0.05f);
		go.AddComponent<MeshRenderer>().sharedMaterial = Blank(tag);
	}

	// The level GlobalObj prefab with, in the HUD: the in-game pause button, the pause drop-down
	// with its clips and its Resume, Restart and Menu buttons, the menu planks with their clips and
	// the goal board, and the return drop-down. The project's script execution order (Boot's) runs
	// InputMgr first: GlobalObj's Update reads the HUD finger InputMgr's Update has just claimed (a
	// press counts only on its first frame) and released.
	void Setup()
	{
		GlobalObj global = StartLevelGlobalObjPrefab(0.5f, "Start", "ShowMenu", "MenuLoop", "HideMenu");
		GameObject hud = LevelHud(global);
		HudButton(hud.transform.Find("Pause_NoJoints").gameObject, "Pause", new Vector3(4, 2, 10));
		GameObject pauseMenu = hud.transform.Find("PauseMenu").gameObject;
		HudButton(pauseMenu, "Resume", new Vector3(-2, 0, 10));
		HudButton(pauseMenu, "Restart", new Vector3(0, 0, 10));
		HudButton(pauseMenu, "Menu", new Vector3(2, 0, 10));
		AddMenuPlanks(global, hud);
		BuildGame(global, Level, CreateAutumnLevel);
		EngineHost.RegisterScene(LevelSelect, delegate { new GameObject("LevelSelect"); });
	}

	// The level select's choice of stage 1, level 1 from the booted main menu, played until ready.
	Viking StartLevel()
	{
		Setup();
		BootToMenu();
		GlobalObj.instance.currentStageIndex = 0;
		GlobalObj.instance.currentLevelIndex = 0;
		GlobalObj.instance.LoadLevel(Level, false);
		return Ready();
	}

	// The level played until the in-game pause button shows and a viking of the first wave walks.
	static Viking Ready()
	{
		RunUntil(() => SceneDefs.instance is AutumnScene && SceneDefs.instance.assaultState == AssaultState.RUN, 10f);
		RunUntil(() => PauseButton().activeInHierarchy && GlobalObj.instance.pauseButtonMode == PauseButtonMode.PAUSE_PAUSE, 5f);
		VikingSpawnPoint spawn = VikingSpawnPoint.instance;
		RunUntil(() => spawn.GetActiveItemCount() > 0, 6f);
		Viking viking = null;
		spawn.ForAllActiveItems(item => (viking = item as Viking) != null);
		Assert.NotNull(viking);
		Assert.Empty(EngineHost.Errors);
		return viking;
	}

	static GameObject Hud(string path)
	{
		return GlobalObj.instance.currentHudCam.transform.Find("HUD/" + path).gameObject;
	}

	static GameObject PauseButton()
	{
		return Hud("Pause_NoJoints");
	}

	// A finger presses the HUD button and lifts, a frame each step, as the HUD reads a press.
	static void Press(GameObject button)
	{
		Vector2 pos = OnScreen(GlobalObj.instance.currentHudCam, button.transform.position);
		Finger(pos, TouchPhase.Began, Vector2.zero);
		Finger(pos, TouchPhase.Stationary, Vector2.zero);
		Finger(pos, TouchPhase.Ended, Vector2.zero);
		Lift();
	}

	// The back key goes down for a frame and comes up.
	static void Back()
	{
		EngineHost.SetKey(KeyCode.Escape, true);
		EngineHost.RunFrames(1, dt);
		EngineHost.SetKey(KeyCode.Escape, false);
		EngineHost.RunFrames(1, dt);
	}

	static bool Paused()
	{
		return Time.timeScale == 0 && GlobalObj.instance.pauseReason == PauseReason.PAUSE_MENU;
	}

	static bool Running()
	{
		return Time.timeScale == 1 && GlobalObj.instance.pauseReason == PauseReason.COUNT && PauseButton().activeInHierarchy;
	}

	// The profile as the save files hold it now, loaded as GlobalObj.InitOnce loads it. The files
	// are kept aside through the engine's reset, whose teardown of GlobalObj saves again.
	Profile SavedProfile()
	{
		string kept = folder + "-kept";
		Directory.CreateDirectory(kept);
		foreach (string file in Directory.GetFiles(folder))
			File.Copy(file, Path.Combine(kept, Path.GetFileName(file)));
		EngineHost.Reset();
		Directory.Delete(folder, true);
		Directory.Move(kept, folder);
		StartProfile();
		return Current();
	}

	// The viking's walk over a second of frames.
	static float Walk(Viking viking)
	{
		float x = viking.trans.position.x;
		EngineHost.RunFrames(30, dt);
		return viking.trans.position.x - x;
	}

	[Fact]
	public void ThePauseMenuStopsTheLevelResumesItRestartsItAndLeavesForTheLevelSelectWithProgressSaved()
	{
		Viking viking = StartLevel();
		Assert.Equal(1, Current().stageData[0].levelData[0].attempts);

		// Pause: game time stops, the pause menu and its planks come down over the level.
		Press(PauseButton().transform.Find("Pause").gameObject);
		Assert.True(Paused());
		Assert.Equal(MenuPlankData.MenuPlankMode.PLANK_PAUSE, GlobalObj.instance.menuPlankData.menuPlankMode);
		Assert.True(Hud("PauseMenu").activeInHierarchy);
		Assert.True(Hud("Menu_Planks").activeInHierarchy);
		Assert.False(PauseButton().activeInHierarchy);
		Assert.Equal(0f, Walk(viking));
		Assert.True(Paused());

		// Resume: the menu goes up and play comes back.
		Press(Hud("PauseMenu/Resume"));
		RunUntil(Running, 3f);
		Assert.False(Hud("Menu_Planks").activeInHierarchy);
		Assert.True(Walk(viking) > 0f);

		// Pause again and Restart: the level loads anew, a second attempt, and plays.
		Press(PauseButton().transform.Find("Pause").gameObject);
		Assert.True(Paused());
		SceneDefs first = SceneDefs.instance;
		Press(Hud("PauseMenu/Restart"));
		RunUntil(() => SceneDefs.instance != first && SceneDefs.instance != null, 10f);
		viking = Ready();
		Assert.True(Running());
		Assert.Equal(2, Current().stageData[0].levelData[0].attempts);
		Assert.True(Walk(viking) > 0f);

		// A kill during play (as the fight counts it), then pause again and Menu: the level select
		// of the stage, with the kill and the level's attempts saved.
		Current().AddKillCount((int)Profile.Stat.KILLS);
		Press(PauseButton().transform.Find("Pause").gameObject);
		Assert.True(Paused());
		Press(Hud("PauseMenu/Menu"));
		RunUntil(() => Application.loadedLevelName == LevelSelect, 10f);
		Assert.True(SceneDefs.instance == null);
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(PauseReason.COUNT, GlobalObj.instance.pauseReason);
		Assert.Empty(EngineHost.Errors);

		Profile saved = SavedProfile();
		Assert.Equal(1, saved.GetStat((int)Profile.Stat.KILLS));
		Assert.Equal(2, saved.stageData[0].levelData[0].attempts);
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void ComingBackFromTheBackgroundPausesARunningLevelAndTheBackKeyResumesAndPauses()
	{
		Viking viking = StartLevel();

		// The device sends the game to the background and back: the level is paused.
		EngineHost.ApplicationPause(true);
		EngineHost.RunFrames(1, dt);
		Assert.True(Running());
		EngineHost.ApplicationPause(false);
		EngineHost.RunFrames(1, dt);
		Assert.True(Paused());
		Assert.True(Hud("PauseMenu").activeInHierarchy);
		Assert.Equal(0f, Walk(viking));

		// The back key on the pause menu resumes.
		Back();
		RunUntil(Running, 3f);
		Assert.True(Walk(viking) > 0f);

		// The back key while playing pauses.
		Back();
		Assert.True(Paused());
		Assert.Equal(0f, Walk(viking));
		Assert.Empty(EngineHost.Errors);
	}
}
