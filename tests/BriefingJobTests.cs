using UnityEngine;
using Xunit;

// The briefing and the lobby's booster pick, then the level starting with the booster chosen: from
// the main menu the start example's Boot reaches, GlobalObj.LoadLevel asks for a registered level,
// stage 1, level 2, with the briefing on (BriefingShowAsync, the coroutine GlobalObj.BriefingShowGenerator). The
// briefing planks and the lobby come down over the current screen; a finger taps the booster slot,
// the booster in its fan and the start button, each where the HUD camera shows it. Only then does
// the level load, so its SceneDefs.Start takes the booster from the profile's slot, and the in-game
// booster fan spends it. The lobby's back button goes to the level select instead. Scenes and
// prefabs hold only the objects the code looks up, art is blank, sounds are off in the profile.
public class BriefingJobTests : GameTest
{
	const string Level = "Baked_06_Spring_Assault_02";
	const string LevelSelect = "Baked_05_Spring_Assault_Select";

	// A button a finger can hit on the HUD camera: a box on the HUD_Handle layer.
	static void Hittable(GameObject go, float size)
	{
		go.layer = LayerMask.NameToLayer("HUD_Handle");
		go.AddComponent<BoxCollider>().size = new Vector3(size, size, 0.05f);
		go.AddComponent<MeshRenderer>().sharedMaterial = Blank();
	}

	// The lobby: the three slot places, the header, and the start button under TapHere.
	static GameObject LobbyPrefab()
	{
		GameObject lobby = EngineHost.CreatePrefab("Lobby");
		GameObject slots = Child(lobby, "Booster_Slot_Root");
		slots.transform.localPosition = new Vector3(0, 0, 10);
		for (int i = 0; i < 3; i++)
			Child(slots, "Booster_Slot_0" + (i + 1)).transform.localPosition = new Vector3(i - 1, 0, 0);
		GameObject header = Child(lobby, "SelectBoosters");
		header.transform.localPosition = new Vector3(0, 1, 10);
		Text(header);
		GameObject tapHere = Child(lobby, "TapHere");
		tapHere.transform.localPosition = new Vector3(4, -1.5f, 10);
		Text(Child(tapHere, "Start_Text"));
		GameObject start = Child(tapHere, "Start");
		Hittable(start, 0.6f);
		start.AddComponent<ButtonEx>().buttonTag = "Start";
		lobby.AddComponent<Lobby>();
		return lobby;
	}

	// A booster button (the lobby's slots, their fans, the in-game fan): a LobbyBoosterButton.
	static GameObject BoosterSlotPrefab()
	{
		GameObject slot = EngineHost.CreatePrefab("BoosterSlot");
		Hittable(slot, 0.2f);
		Text(Child(slot, "Count"));
		slot.AddComponent<LobbyBoosterButton>();
		return slot;
	}

	static GameObject BoosterMgrPrefab()
	{
		GameObject mgr = EngineHost.CreatePrefab("InGameBooster");
		Hittable(mgr, 0.3f);
		mgr.AddComponent<InGameBoosterButtonMgr>();
		return mgr;
	}

	// The level's scene, with no boosters of its own.
	static void CreateLevel()
	{
		CreateLevelScene<SceneDefs>().sceneBooster = new Profile.Booster[0];
	}

	// The start example's GlobalObj prefab with what a level and the briefing read of it (inspector
	// lists the engine never leaves null), the lobby, the goal board and the booster prefabs, and in
	// the HUD: the door bar, message and counter of the game layer, the drop-downs (return, pause
	// with the clip the in-game drop-down plays, challenge end), the menu planks with their clips,
	// the in-game pause button, the in-game booster root and the back button.
	void Setup()
	{
		ResetEngine();
		GlobalObj global = CreateLevelGlobalObjPrefab();
		global.lobbyPrefab = LobbyPrefab();
		global.boosterSlotPrefab = BoosterSlotPrefab();
		global.boosterMgrPrefab = BoosterMgrPrefab();

		GameObject hud = AddLevelHud(global);
		Text(Child(hud.transform.Find("InGame").gameObject, "Counter"));
		Clips(hud.transform.Find("PauseMenu").gameObject, 0.5f, "Start");
		AddMenuPlanks(global, hud);
		Child(hud, "Lobby_Booster_Slot").transform.localPosition = new Vector3(3, -2, 10);
		GameObject back = Child(hud, "Back");
		back.transform.localPosition = new Vector3(-4, 2, 0);
		Hittable(back, 0.6f);
		ButtonEx backButton = back.AddComponent<ButtonEx>();
		backButton.buttonTag = "Back";
		backButton.buttonActive = true;

		BuildGame(global, Level, CreateLevel);
		EngineHost.RegisterScene(LevelSelect, delegate { new GameObject("LevelSelect"); });
	}

	// A tap where the HUD camera shows the object.
	static void Tap(GameObject target)
	{
		Tap(GlobalObj.instance.currentHudCam, target);
	}

	// From the booted main menu, with two of the booster owned, the level select's choice of stage
	// 1, level 2 with the briefing: the planks and the lobby come down before the level loads.
	Profile OpenLobby(int booster)
	{
		Setup();
		Assert.True(Boot.RunToMainMenu(30f));
		Profile profile = Current();
		profile.SetAudioEnabled(false);
		profile.AddBooster(booster);
		profile.AddBooster(booster);

		GlobalObj.instance.currentStageIndex = 0;
		GlobalObj.instance.currentLevelIndex = 1;
		GlobalObj.instance.LoadLevel(Level, true);
		RunUntil(() => Lobby.instance != null && Lobby.instance.lobbyState == LobbyState.READY, 20f);
		Assert.True(SceneDefs.instance == null);
		Assert.True(GlobalObj.instance.briefingShowing);
		Assert.Equal(MenuPlankData.MenuPlankMode.PLANK_BRIEFING, GlobalObj.instance.menuPlankData.menuPlankMode);
		Assert.Empty(EngineHost.Errors);
		return profile;
	}

	[Fact]
	public void TheBoosterPickedInTheLobbyIsSelectedForTheLevelAndSpentThere()
	{
		int booster = (int)Profile.Booster.SHIELD;
		Profile profile = OpenLobby(booster);

		// The one slot (no restraint improvement) opens its fan; the booster in it is picked.
		GameObject slot = GameObject.Find("Slot0");
		Assert.NotNull(slot);
		Tap(slot);
		EngineHost.RunFrames(30, dt);
		GameObject pick = GameObject.Find("Slot0_Booster" + booster);
		Assert.NotNull(pick);
		Tap(pick);
		Assert.Equal((Profile.Booster)booster, profile.selectedBooster[0]);
		EngineHost.RunFrames(30, dt);

		// Start: the lobby goes, the planks go up, the HUD turns to the game.
		Tap(GameObject.Find("Start"));
		RunUntil(() => !GlobalObj.instance.briefingShowing, 20f);
		Assert.Equal(Level, Application.loadedLevelName);
		Assert.True(Lobby.instance == null);
		Assert.Equal(AssaultState.RUN, SceneDefs.instance.assaultState);
		Assert.Equal((Profile.Booster)booster, profile.selectedBooster[0]);
		Assert.Equal(new[] { (Profile.Booster)booster }, SceneDefs.instance.sceneBooster);
		Assert.Equal(2, profile.GetBoosterCount(booster));
		Assert.Empty(EngineHost.Errors);

		// In the game the booster button opens its fan; the booster taken from it is spent.
		InGameBoosterButtonMgr boosters = GameObject.Find("Lobby_Booster_Slot").GetComponentInChildren<InGameBoosterButtonMgr>();
		Assert.NotNull(boosters);
		RunUntil(() => boosters.buttonSelectionEnabled && boosters.GetShowState() == InGameBoosterButtonMgr.ShowState.SHOW_IN, 10f);
		Assert.False(GlobalObj.instance.menuPlankData.menuPlanks.activeSelf);
		Tap(boosters.gameObject);
		EngineHost.RunFrames(30, dt);
		GameObject use = GameObject.Find("Booster0");
		Assert.NotNull(use);
		Tap(use);
		EngineHost.RunFrames(60, dt);
		Assert.Equal(1, profile.GetBoosterCount(booster));
		Assert.Null(SceneDefs.instance.sceneBooster);
		Assert.Equal(Arrow.ArrowType.TRIPLE_ARROW, Fortress.instance.selectedArrow);
		Assert.Empty(EngineHost.Errors);
	}

	// Back in the lobby (the HUD's back button) leaves the briefing for the level select: the level
	// is never loaded and the boosters are left as they were.
	[Fact]
	public void BackFromTheLobbyReturnsToTheLevelSelect()
	{
		int booster = (int)Profile.Booster.SHIELD;
		Profile profile = OpenLobby(booster);

		Tap(GameObject.Find("Back"));
		Assert.True(GlobalObj.instance.backPushed);
		RunUntil(() => Application.loadedLevelName == LevelSelect, 20f);
		EngineHost.RunFrames(60, dt);
		Assert.False(GlobalObj.instance.briefingShowing);
		Assert.True(Lobby.instance == null);
		Assert.True(SceneDefs.instance == null);
		Assert.NotNull(GameObject.Find("LevelSelect"));
		Assert.Equal(2, profile.GetBoosterCount(booster));
		Assert.Empty(EngineHost.Errors);
	}
}
