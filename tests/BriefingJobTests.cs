using System;
using UnityEngine;
using Xunit;

// The briefing and the lobby's booster pick, then the level starting with the booster chosen: from
// the main menu the start example's Boot reaches, GlobalObj.LoadLevel asks for a registered level,
// stage 1, level 2, with the briefing on (BriefingShowAsync, the coroutine GlobalObj.ci). The
// briefing planks and the lobby come down over the current screen; a finger taps the booster slot,
// the booster in its fan and the start button, each where the HUD camera shows it. Only then does
// the level load, so its SceneDefs.Start takes the booster from the profile's slot, and the in-game
// booster fan spends it. The lobby's back button goes to the level select instead. Scenes and
// prefabs hold only the objects the code looks up, art is blank, sounds are off in the profile.
public class BriefingJobTests : GameTest
{
	const string Level = "Baked_06_Spring_Assault_02";
	const string LevelSelect = "Baked_05_Spring_Assault_Select";
	const float dt = 1f / 30f;

	static GameObject Child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		go.transform.localPosition = Vector3.zero;
		return go;
	}

	static void Clips(GameObject go, params string[] names)
	{
		Animation anim = go.GetComponent<Animation>() ?? go.AddComponent<Animation>();
		foreach (string name in names)
		{
			AnimationClip clip = new AnimationClip();
			clip.name = name;
			clip.length = 0.5f;
			anim.AddClip(clip, name);
		}
	}

	static Material Blank()
	{
		return new Material(Shader.Find("Unlit/Texture"));
	}

	static void Text(GameObject go)
	{
		go.AddComponent<MeshRenderer>().sharedMaterial = Blank();
		go.AddComponent<TextMesh>();
	}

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

	// The planks' goal board: the three goal texts and the stars with their holes and shades.
	static GameObject StarMenuPrefab()
	{
		GameObject stars = EngineHost.CreatePrefab("StarMenu");
		for (int i = 1; i <= 3; i++)
			Text(Child(stars, "Text_Challenge_0" + i));
		foreach (string star in new[] { "Star_Up", "Star_Middle", "Star_Down" })
			foreach (string part in new[] { "", "_Hole", "_Semitransparent" })
				Child(stars, star + part).AddComponent<MeshRenderer>().sharedMaterial = Blank();
		return stars;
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

	static void CreateLevel()
	{
		GameObject cam = new GameObject("Main Camera");
		cam.tag = "MainCamera";
		cam.transform.position = new Vector3(0, 5, -20);
		cam.AddComponent<Camera>();

		foreach (string mgrName in SceneDefs.mgrName)
			new GameObject(mgrName).AddComponent<SwarmItemManager>();

		SceneDefs scene = new GameObject("SceneDefs").AddComponent<SceneDefs>();
		scene.vMinScene = new Vector3(-30, -5, 0);
		scene.vMaxScene = new Vector3(30, 30, 0);
		scene.groundLeft = -100;
		scene.groundRight = 100;
		scene.groundDelta = 200f / (scene.groundHeightSampleCount - 1);
		scene.rockData = new RockData[0];
		scene.srcTextures = new ProcessTexData[0];
		scene.sceneBooster = new Profile.Booster[0];

		new GameObject("InputMgr").AddComponent<InputMgr>();
		ColSphereMgr colSpheres = new GameObject("ColSphereMgr").AddComponent<ColSphereMgr>();
		for (int i = 0; i < colSpheres.colLayer.Length; i++)
			colSpheres.colLayer[i] = new ColSphereMgr.ColSphereLayer();

		int types = (int)VikingSpawnPoint.VikingType.VIKING_COUNT;
		VikingSpawnPoint spawn = new GameObject("VikingSpawnPoint").AddComponent<VikingSpawnPoint>();
		spawn.itemPrefabs = new SwarmItemManager.PrefabItem[types];
		spawn.prefabData = new VikingSpawnPoint.PrefabData[types];
		for (int i = 0; i < types; i++)
		{
			spawn.itemPrefabs[i] = new SwarmItemManager.PrefabItem();
			spawn.prefabData[i] = new VikingSpawnPoint.PrefabData();
			spawn.prefabData[i].maxSpawnCount = 0;
		}
		spawn.vehiclePrefabData = new VikingSpawnPoint.PrefabData[0];

		GameObject fortress = new GameObject("Fortress");
		fortress.transform.position = new Vector3(20, 0, 0);
		Child(fortress, "Fortress_2D_Doors_BreakMesh");
		GameObject gunnerData = Child(fortress, "GunnerData");
		Child(gunnerData, "Gunner_path").AddComponent<Path2D>();
		Child(gunnerData, "SpawnPos");
		Child(gunnerData, "RockHeap");
		Child(fortress, "SiegeMgr").AddComponent<SiegeMgr>();
		fortress.AddComponent<Fortress>();
	}

	// The start example's GlobalObj prefab with what a level and the briefing read of it (inspector
	// lists the engine never leaves null), the lobby, the goal board and the booster prefabs, and in
	// the HUD: the door bar, message and counter of the game layer, the drop-downs (return, pause
	// with the clip the in-game drop-down plays, challenge end), the menu planks with their clips,
	// the in-game pause button, the in-game booster root and the back button.
	void Setup()
	{
		EngineHost.Reset();
		EngineHost.SetPersistentDataPath(folder);
		GameObject prefab = Boot.CreateGlobalObjPrefab();
		GlobalObj global = prefab.GetComponent<GlobalObj>();
		global.texCache = new PreProcessTexData[0];
		global.trophyData = new TrophyData[0];
		global.planksDownPrefabs = new GameObject[(int)MenuPlankData.PlanksDownType.PLANKS_STARS + 1];
		global.planksDownPrefabs[(int)MenuPlankData.PlanksDownType.PLANKS_STARS] = StarMenuPrefab();
		global.inGamePauseTrans = new Transform[GlobalObj.inGamePauseTransName.Length];
		global.lobbyPrefab = LobbyPrefab();
		global.boosterSlotPrefab = BoosterSlotPrefab();
		global.boosterMgrPrefab = BoosterMgrPrefab();

		GameObject hud = global.aspect2Prefab[0].prefab.transform.Find("HUD").gameObject;
		GameObject inGame = hud.transform.Find("InGame").gameObject;
		GameObject door = Child(inGame, "HUD_Door");
		foreach (string name in new[] { "Joint_BarBaseLeft", "Joint_BarBaseRight", "Joint_BarLiveLeft", "Joint_BarLiveRight" })
			Child(door, name);
		Child(inGame, "InGameMsg").AddComponent<MeshRenderer>().sharedMaterial = Blank();
		Text(Child(inGame, "Counter"));
		Clips(Child(hud, "PauseMenu"), "Start");
		Child(hud, "PauseMenu_Return");
		Child(hud, "PauseMenu_ChallengeEnd");
		GameObject planks = Child(hud, "Menu_Planks");
		Clips(planks, "Start", "Loop", "End");
		GameObject planksUp = Child(Child(planks, "Planks_Up_01"), "Planks_Up_02");
		Child(planksUp, "Planks_Down_02");
		Child(hud, "Pause_NoJoints");
		Child(hud, "Lobby_Booster_Slot").transform.localPosition = new Vector3(3, -2, 10);
		GameObject back = Child(hud, "Back");
		back.transform.localPosition = new Vector3(-4, 2, 0);
		Hittable(back, 0.6f);
		ButtonEx backButton = back.AddComponent<ButtonEx>();
		backButton.buttonTag = "Back";
		backButton.buttonActive = true;

		EngineHost.RegisterResource("Prefabs/GlobalObj", prefab);
		EngineHost.RegisterScene(Boot.MenuLevel, Boot.CreateMenuMain);
		EngineHost.RegisterScene(Level, CreateLevel);
		EngineHost.RegisterScene(LevelSelect, delegate { new GameObject("LevelSelect"); });
		EngineHost.Build(Boot.CreateFirstScene);
	}

	// A tap where the HUD camera shows the object: the finger goes down, lifts and is gone, one frame
	// each. The engine passes a touch on as the mouse too, and the booster fans read the mouse.
	static void Tap(GameObject target)
	{
		Vector3 screen = GlobalObj.instance.currentHudCam.WorldToScreenPoint(target.transform.position);
		Vector2 pos = new Vector2(screen.x, screen.y);
		EngineHost.SetMousePosition(screen);
		EngineHost.SetMouseButton(0, true);
		EngineHost.SetTouches(new Touch(0, pos, Vector2.zero, TouchPhase.Began));
		EngineHost.RunFrames(1, dt);
		EngineHost.SetTouches(new Touch(0, pos, Vector2.zero, TouchPhase.Ended));
		EngineHost.SetMouseButton(0, false);
		EngineHost.RunFrames(1, dt);
		EngineHost.SetTouches();
		EngineHost.RunFrames(1, dt);
	}

	static void RunUntil(Func<bool> done, float seconds)
	{
		for (int i = 0; i * dt < seconds && !done(); i++)
			EngineHost.RunFrames(1, dt);
		Assert.True(done(), string.Join("\n", EngineHost.Errors));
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
