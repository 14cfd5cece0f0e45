using System;
using System.IO;
using UnityEngine;
using Xunit;

// What the tests share: a fresh engine whose saves go to a folder of the test's own, removed at the end;
// frames of 1/30 s and a finger on the screen; the objects a level, its HUD and the GlobalObj prefab
// hold for the level's own code, as the tests that play a level make them; a level select's rows.
public abstract class GameTest : IDisposable
{
	protected const float dt = 1f / 30f;

	// Where the fortress stands in the level CreateLevelScene makes.
	protected const float FortressX = 20f;

	protected readonly string folder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

	// A fresh engine, with the project's script order as the start example's Boot sets it, whose
	// saves go to the test's folder.
	protected void ResetEngine()
	{
		EngineHost.Reset();
		Boot.SetScriptOrder();
		EngineHost.SetPersistentDataPath(folder);
	}

	// The profile as GlobalObj.InitOnce makes it: an instance of the constDataPrefab object, which
	// carries ConstData and SaveData, then ProfileLoad's SaveData.Load.
	protected void StartProfile()
	{
		ResetEngine();
		GameObject constDataPrefab = EngineHost.CreatePrefab("ConstData");
		constDataPrefab.AddComponent<ConstData>();
		constDataPrefab.AddComponent<SaveData>();
		UnityEngine.Object.Instantiate(constDataPrefab);
		SaveData.instance.Load();
	}

	protected static Profile Current()
	{
		return SaveData.instance.CurrentProfile();
	}

	// The boot the start example makes, to the main menu, with sounds off in the profile.
	protected static void BootToMenu()
	{
		Assert.True(Boot.RunToMainMenu(30f));
		Current().SetAudioEnabled(false);
	}

	// The level select's choice of the stage's level (the briefing is off): the level loaded and
	// played until its assault runs.
	protected static void PlayLevel(string level, int stage, int levelIndex)
	{
		GlobalObj.instance.currentStageIndex = stage;
		GlobalObj.instance.currentLevelIndex = levelIndex;
		GlobalObj.instance.LoadLevel(level, false);
		RunUntil(() => SceneDefs.instance && SceneDefs.instance.assaultState == AssaultState.RUN, 10f);
		Assert.Equal(level, Application.loadedLevelName);
		Assert.Empty(EngineHost.Errors);
	}

	public virtual void Dispose()
	{
		EngineHost.Reset();
		if (Directory.Exists(folder))
			Directory.Delete(folder, true);
	}

	// ------------------------------------------------------------------ frames

	static int Frames(float seconds)
	{
		return (int)Math.Ceiling(seconds * 30f);
	}

	protected static void RunSeconds(float seconds)
	{
		EngineHost.RunFrames(Frames(seconds), dt);
	}

	// Frames until done, for at most the given seconds of game time; done it must be.
	protected static void RunUntil(Func<bool> done, float seconds)
	{
		for (int i = 0; i * dt < seconds && !done(); i++)
			EngineHost.RunFrames(1, dt);
		Assert.True(done(), string.Join("\n", EngineHost.Errors));
	}

	// ------------------------------------------------------------------ the finger

	// A finger on the screen, one frame per step. The device's engine also reports the first
	// finger as mouse button 0 (the select screens' drags and the booster fans read it), so each
	// step sets both.
	protected static void Finger(Vector2 pos, TouchPhase phase, Vector2 delta)
	{
		EngineHost.SetTouches(new Touch(0, pos, delta, phase));
		EngineHost.SetMousePosition(new Vector3(pos.x, pos.y, 0f));
		EngineHost.SetMouseButton(0, phase != TouchPhase.Ended);
		EngineHost.RunFrames(1, dt);
	}

	// The finger is gone.
	protected static void Lift()
	{
		EngineHost.SetTouches();
		EngineHost.RunFrames(1, dt);
	}

	protected static Vector2 OnScreen(Camera cam, Vector3 position)
	{
		Vector3 screen = cam.WorldToScreenPoint(position);
		return new Vector2(screen.x, screen.y);
	}

	// A tap where the camera shows the world position: the finger goes down, lifts and is gone, one
	// frame each.
	protected static void Tap(Camera cam, Vector3 position)
	{
		Vector2 pos = OnScreen(cam, position);
		Finger(pos, TouchPhase.Began, Vector2.zero);
		Finger(pos, TouchPhase.Ended, Vector2.zero);
		Lift();
	}

	// A tap where the camera shows the object.
	protected static void Tap(Camera cam, GameObject target)
	{
		Tap(cam, target.transform.position);
	}

	// ------------------------------------------------------------------ objects

	// A child made and parented before it gets components, as Boot makes them.
	protected static GameObject Child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		go.transform.localPosition = Vector3.zero;
		return go;
	}

	// The clips the object's animation plays, each of the given length.
	protected static void Clips(GameObject go, float length, params string[] names)
	{
		Animation anim = go.GetComponent<Animation>() ?? go.AddComponent<Animation>();
		foreach (string name in names)
		{
			AnimationClip clip = new AnimationClip();
			clip.name = name;
			clip.length = length;
			anim.AddClip(clip, name);
		}
	}

	// Blank art.
	protected static Material Blank()
	{
		return new Material(Shader.Find("Unlit/Texture"));
	}

	protected static Material Blank(string name)
	{
		Material mat = Blank();
		mat.name = name;
		return mat;
	}

	// A text: its renderer with blank art and its TextMesh.
	protected static void Text(GameObject go)
	{
		go.AddComponent<MeshRenderer>().sharedMaterial = Blank();
		go.AddComponent<TextMesh>();
	}

	// GlobalObj.dialogPrefab, as InitDialog and HideDialog find it: the "Dialog" text, the
	// "MenuButtonBlocker", the "Accept" and "Cancel" buttons on the DialogButton layer, and
	// DestroyUtility for the hide tween's DestroyOnTweenComplete.
	protected static GameObject CreateDialogPrefab()
	{
		GameObject dialog = EngineHost.CreatePrefab("Dialog");
		dialog.AddComponent<DestroyUtility>();
		GameObject text = Child(dialog, "Dialog");
		text.AddComponent<MeshRenderer>();
		text.AddComponent<TextMesh>().characterSize = 0.1f;
		Child(dialog, "MenuButtonBlocker");
		foreach (string name in new[] { "Accept", "Cancel" })
		{
			GameObject go = Child(dialog, name);
			go.layer = LayerMask.NameToLayer("DialogButton");
			go.transform.localPosition = new Vector3(name == "Accept" ? -1.5f : 1.5f, -1f, 0f);
			go.AddComponent<Button>().buttonTag = name;
			go.AddComponent<BoxCollider>().size = new Vector3(2f, 1f, 0.5f);
			go.AddComponent<MeshRenderer>().sharedMaterial = Blank(name);
		}
		return dialog;
	}

	// A warrior on the ground at x, with the clips his rock death plays, of a spawn point on the
	// level object (the level's singletons on a prefab object).
	protected static Viking NewViking(GameObject level, float x)
	{
		Viking viking = null;
		EngineHost.Build(delegate {
			GameObject go = new GameObject("Warrior");
			go.transform.position = new Vector3(x, 0, 0);
			Clips(go, 1, "Run", "Impact_GoBack_Init", "Impact_GoBack_Loop", "Die");
			viking = go.AddComponent<Viking>();
			viking.spawnPoint = level.AddComponent<VikingSpawnPoint>();
		});
		return viking;
	}

	// The bones a warrior's Awake looks up, with the shield (or a bomb carrier's barrel) held before
	// him, and his collision sphere's bone.
	protected static void Bones(GameObject go, string shield)
	{
		GameObject root = Child(Child(go, "Warrior_01"), "Root");
		foreach (string bone in new[] { "Head_01", "Torso", "Pelvis" })
			Child(root, bone);
		Child(root, shield).transform.localPosition = new Vector3(0.4f, 1.2f, 0f);
		Child(Child(Child(root, "Arm_L"), "ForeArm_L"), "Hand_L");
		Child(Child(root, "Arm_R"), "ForeArm_R");
		Child(root, "Collision").transform.localPosition = new Vector3(0, 1, 0);
	}

	// ------------------------------------------------------------------ a level

	// A level's scene as the level's code looks it up, with the inspector values it reads: its
	// camera, the managers SceneDefs.Awake finds, the scene (of the level's own SceneDefs type) with
	// flat baked ground at y = 0, input, collisions, the spawn point's pools, one per viking type,
	// holding the given viking prefabs in their types' slots (nothing spawns until the level's
	// script sets a wave up; the other types' slots are empty and off), and the fortress at
	// FortressX.
	protected static T CreateLevelScene<T>(params GameObject[] vikingPrefabs) where T : SceneDefs
	{
		GameObject cam = new GameObject("Main Camera");
		cam.tag = "MainCamera";
		cam.transform.position = new Vector3(0, 5, -20);
		cam.AddComponent<Camera>();

		foreach (string mgrName in SceneDefs.mgrName)
			new GameObject(mgrName).AddComponent<SwarmItemManager>();

		T scene = new GameObject("SceneDefs").AddComponent<T>();
		scene.vMinScene = new Vector3(-30, -5, 0);
		scene.vMaxScene = new Vector3(30, 30, 0);
		scene.groundLeft = -100;
		scene.groundRight = 100;
		scene.groundDelta = 200f / (scene.groundHeightSampleCount - 1);
		scene.rockData = new RockData[0];
		scene.srcTextures = new ProcessTexData[0];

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
		foreach (GameObject viking in vikingPrefabs)
			spawn.itemPrefabs[(int)viking.GetComponent<Viking>().vikingType].prefab = viking;
		spawn.vehiclePrefabData = new VikingSpawnPoint.PrefabData[0];

		GameObject fortress = new GameObject("Fortress");
		fortress.transform.position = new Vector3(FortressX, 0, 0);
		Child(fortress, "Fortress_2D_Doors_BreakMesh");
		GameObject gunnerData = Child(fortress, "GunnerData");
		Child(gunnerData, "Gunner_path").AddComponent<Path2D>();
		Child(gunnerData, "SpawnPos");
		Child(gunnerData, "RockHeap");
		Child(fortress, "SiegeMgr").AddComponent<SiegeMgr>();
		fortress.AddComponent<Fortress>();
		return scene;
	}

	// The level's rock pool (RockMgr) as the engine deserializes it, one slot per rock type, with the
	// rock prefabs in their types' slots.
	protected static void FillRockPool(params GameObject[] rockPrefabs)
	{
		SwarmItemManager rocks = GameObject.Find("RockMgr").GetComponent<SwarmItemManager>();
		rocks.itemPrefabs = new SwarmItemManager.PrefabItem[(int)Rock.RockType.ROCK_TYPE_COUNT];
		for (int i = 0; i < rocks.itemPrefabs.Length; i++)
			rocks.itemPrefabs[i] = new SwarmItemManager.PrefabItem();
		foreach (GameObject rockPrefab in rockPrefabs)
			rocks.itemPrefabs[(int)rockPrefab.GetComponent<Rock>().rockType].prefab = rockPrefab;
	}

	// The fortress door of CreateLevelScene's fortress, for the levels whose code hits it: its clips
	// and a renderer to flash. The door can be invaded (inspector value).
	protected static void AddFortressDoor(params string[] clips)
	{
		GameObject fortress = GameObject.Find("Fortress");
		GameObject door = Child(fortress, "Fortress_2D_Doors");
		Clips(door, 1, clips);
		door.AddComponent<MeshRenderer>().sharedMaterial = Blank();
		fortress.GetComponent<Fortress>().canBeInvaded = true;
	}

	// A warrior of one type: the clip his walk plays, a collider, his Viking.
	protected static GameObject VikingPrefab(VikingSpawnPoint.VikingType type)
	{
		GameObject go = EngineHost.CreatePrefab("Viking_" + type);
		Clips(go, 1, "Run");
		go.AddComponent<CapsuleCollider>();
		go.AddComponent<Viking>().vikingType = type;
		return go;
	}

	// The autumn scene, with a viking prefab in each of the three pools Assault01 spawns from.
	protected static void CreateAutumnLevel()
	{
		CreateLevelScene<AutumnScene>(VikingPrefab(VikingSpawnPoint.VikingType.SMALL_VIKING),
			VikingPrefab(VikingSpawnPoint.VikingType.BAZOOKA), VikingPrefab(VikingSpawnPoint.VikingType.ARMORED_WARRIOR));
	}

	// The start example's GlobalObj prefab with the inspector lists a level reads that the engine
	// never leaves null: the texture cache, the trophies, and the pause HUD's slots as serialized,
	// one per name.
	protected static GlobalObj CreateLevelGlobalObjPrefab()
	{
		GlobalObj global = Boot.CreateGlobalObjPrefab().GetComponent<GlobalObj>();
		global.texCache = new PreProcessTexData[0];
		global.trophyData = new TrophyData[0];
		global.inGamePauseTrans = new Transform[GlobalObj.inGamePauseTransName.Length];
		return global;
	}

	// The viking animation managers SetupPools finds under the GlobalObj prefab's AnimMgr.
	protected static void AddAnimMgrs(GlobalObj global)
	{
		GameObject animMgr = Child(global.gameObject, "AnimMgr");
		foreach (string name in new[] { "VikingAnimMgr", "VikingCatapultAnimMgr" })
			Child(animMgr, name).AddComponent<AnimMgr>().locomotionAnim = new Locomotion[0];
	}

	// The in-game HUD parts SetupHUD finds and the level then uses unchecked: the door health bar,
	// the in-game message, the pause menus and the menu planks. The HUD, which the callers fill with
	// the clips and parts their screens play.
	protected static GameObject AddLevelHud(GlobalObj global)
	{
		GameObject hud = LevelHud(global);
		GameObject inGame = hud.transform.Find("InGame").gameObject;
		GameObject door = Child(inGame, "HUD_Door");
		foreach (string name in new[] { "Joint_BarBaseLeft", "Joint_BarBaseRight", "Joint_BarLiveLeft", "Joint_BarLiveRight" })
			Child(door, name);
		Child(inGame, "InGameMsg").AddComponent<MeshRenderer>().sharedMaterial = Blank();
		Child(hud, "PauseMenu");
		Child(hud, "Pause_NoJoints");
		Child(hud, "PauseMenu_ChallengeEnd");
		Child(hud, "Menu_Planks");
		return hud;
	}

	// The HUD of the GlobalObj prefab's HUD prefab.
	protected static GameObject LevelHud(GlobalObj global)
	{
		return global.aspect2Prefab[0].prefab.transform.Find("HUD").gameObject;
	}

	// A fresh engine and the GlobalObj prefab of a level played without its briefing: the level's
	// inspector lists, the viking animation managers and the in-game HUD, whose pause menu holds the
	// given clips, each of the given length.
	protected GlobalObj StartLevelGlobalObjPrefab(float pauseMenuClipLength, params string[] pauseMenuClips)
	{
		ResetEngine();
		GlobalObj global = CreateLevelGlobalObjPrefab();
		global.showBriefing = false;
		AddAnimMgrs(global);
		GameObject hud = AddLevelHud(global);
		Clips(hud.transform.Find("PauseMenu").gameObject, pauseMenuClipLength, pauseMenuClips);
		return global;
	}

	// The menu planks the pause and end menus bring down: their clips, the joints the planks hang
	// from, the goal board in the planks-down slot of the stars, and the return drop-down.
	protected static void AddMenuPlanks(GlobalObj global, GameObject hud)
	{
		global.planksDownPrefabs = new GameObject[(int)MenuPlankData.PlanksDownType.PLANKS_STARS + 1];
		global.planksDownPrefabs[(int)MenuPlankData.PlanksDownType.PLANKS_STARS] = StarMenuPrefab();
		Child(hud, "PauseMenu_Return");
		GameObject planks = hud.transform.Find("Menu_Planks").gameObject;
		Clips(planks, 0.5f, "Start", "Loop", "End");
		Child(Child(Child(planks, "Planks_Up_01"), "Planks_Up_02"), "Planks_Down_02");
	}

	// The planks' goal board: the three goal texts and the stars with their holes and shades.
	protected static GameObject StarMenuPrefab()
	{
		GameObject stars = EngineHost.CreatePrefab("StarMenu");
		for (int i = 1; i <= 3; i++)
			Text(Child(stars, "Text_Challenge_0" + i));
		foreach (string star in new[] { "Star_Up", "Star_Middle", "Star_Down" })
			foreach (string part in new[] { "", "_Hole", "_Semitransparent" })
				Child(stars, star + part).AddComponent<MeshRenderer>().sharedMaterial = Blank();
		return stars;
	}

	// ------------------------------------------------------------------ a level select

	// What LevelSelect.Start finds under GUI_Root/Stone: RowRoot's three rows, 245 apart, of
	// LevelSelect.towersPerRow towers, each at x = towerX(its number, from 1) with its Number text
	// and what addTower puts on it. Returns Stone's HUD, for the arrows.
	protected static GameObject CreateLevelSelectRows(Func<int, float> towerX, Action<GameObject> addTower)
	{
		GameObject stone = Child(new GameObject("GUI_Root"), "Stone");
		GameObject rowRoot = Child(stone, "RowRoot");
		for (int i = 1; i <= 3; i++)
		{
			GameObject row = Child(rowRoot, "Row_" + i);
			row.transform.localPosition = new Vector3(0f, (1 - i) * 245f, 0f);
			for (int j = 1; j <= LevelSelect.towersPerRow; j++)
			{
				GameObject tower = Child(row, "Tower_0" + j);
				tower.transform.localPosition = new Vector3(towerX(j), 0f, 0f);
				Child(tower, "Number").AddComponent<TextMesh>();
				addTower(tower);
			}
		}
		return Child(stone, "HUD");
	}

	// ------------------------------------------------------------------ the game

	// The game with the prefab as its "Prefabs/GlobalObj", the main menu and the level as levels,
	// from its first scene.
	protected static void BuildGame(GlobalObj global, string level, Action createLevel)
	{
		EngineHost.RegisterResource("Prefabs/GlobalObj", global.gameObject);
		EngineHost.RegisterScene(Boot.MenuLevel, Boot.CreateMenuMain);
		EngineHost.RegisterScene(level, createLevel);
		EngineHost.Build(Boot.CreateFirstScene);
	}
}
