using System;
using System.IO;
using UnityEngine;
using Xunit;

// A level starts and its first wave walks to the fortress: from the main menu the start example's
// Boot reaches, GlobalObj.LoadLevel loads a registered autumn level (no briefing) for stage 1,
// level 1. SceneDefs.Start makes the scene ready and AutumnScene.OnSceneReady starts Assault01,
// which sets up the spawn point's first wave; the spawn point takes the vikings from its pools and
// drives them each frame. The scene holds only the objects the level's code looks up, with the
// inspector values it reads: flat baked ground at y = 0, the fortress to the right, a viking prefab
// in each of the three pools Assault01 spawns from (the other types' slots are empty and off).
public class LevelJobTests : IDisposable
{
	const string Level = "Baked_06_Autumn_Assault_01";
	const float FortressX = 20f;

	readonly string folder = Path.Combine(Path.GetTempPath(), "level-job-tests-" + Guid.NewGuid().ToString("N"));

	public void Dispose()
	{
		EngineHost.Reset();
		if (Directory.Exists(folder))
			Directory.Delete(folder, true);
	}

	static GameObject Child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		go.transform.localPosition = Vector3.zero;
		return go;
	}

	static void Clip(GameObject go, string name)
	{
		AnimationClip clip = new AnimationClip();
		clip.name = name;
		clip.length = 1;
		Animation anim = go.GetComponent<Animation>() ?? go.AddComponent<Animation>();
		anim.AddClip(clip, name);
	}

	// A warrior of one type: the clip his walk plays, a collider, his Viking.
	static GameObject VikingPrefab(VikingSpawnPoint.VikingType type)
	{
		GameObject go = EngineHost.CreatePrefab("Viking_" + type);
		Clip(go, "Run");
		go.AddComponent<CapsuleCollider>();
		go.AddComponent<Viking>().vikingType = type;
		return go;
	}

	static void CreateLevel()
	{
		GameObject cam = new GameObject("Main Camera");
		cam.tag = "MainCamera";
		cam.transform.position = new Vector3(0, 5, -20);
		cam.AddComponent<Camera>();

		foreach (string mgrName in SceneDefs.mgrName)
			new GameObject(mgrName).AddComponent<SwarmItemManager>();

		AutumnScene scene = new GameObject("SceneDefs").AddComponent<AutumnScene>();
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

		// The spawn point's pools, one per viking type; nothing spawns until the level's script
		// sets a wave up.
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
		foreach (VikingSpawnPoint.VikingType type in new[] { VikingSpawnPoint.VikingType.SMALL_VIKING,
			VikingSpawnPoint.VikingType.BAZOOKA, VikingSpawnPoint.VikingType.ARMORED_WARRIOR })
			spawn.itemPrefabs[(int)type].prefab = VikingPrefab(type);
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
	}

	// The start example's GlobalObj prefab with what a level reads of it, then the first scene: the
	// inspector lists the engine never leaves null (planks titles, texture cache, trophies, and the
	// pause HUD's slots as serialized, one per name), the viking animation managers SetupPools finds
	// under AnimMgr, and the in-game HUD parts SetupHUD finds and the level then uses unchecked (the
	// door health bar, the in-game message, the pause menus, the menu planks).
	void Setup()
	{
		EngineHost.Reset();
		EngineHost.SetPersistentDataPath(folder);
		GameObject prefab = Boot.CreateGlobalObjPrefab();
		GlobalObj global = prefab.GetComponent<GlobalObj>();
		global.showBriefing = false;
		global.planksTitlePrefab = new GameObject[0];
		global.texCache = new PreProcessTexData[0];
		global.trophyData = new TrophyData[0];
		global.inGamePauseTrans = new Transform[GlobalObj.inGamePauseTransName.Length];
		GameObject animMgr = Child(prefab, "AnimMgr");
		foreach (string name in new[] { "VikingAnimMgr", "VikingCatapultAnimMgr" })
			Child(animMgr, name).AddComponent<AnimMgr>().locomotionAnim = new Locomotion[0];
		GameObject hud = global.aspect2Prefab[0].prefab.transform.Find("HUD").gameObject;
		GameObject inGame = hud.transform.Find("InGame").gameObject;
		GameObject door = Child(inGame, "HUD_Door");
		foreach (string name in new[] { "Joint_BarBaseLeft", "Joint_BarBaseRight", "Joint_BarLiveLeft", "Joint_BarLiveRight" })
			Child(door, name);
		Child(inGame, "InGameMsg").AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Unlit/Texture"));
		Clip(Child(hud, "PauseMenu"), "Start");
		Child(hud, "Pause_NoJoints");
		Child(hud, "PauseMenu_ChallengeEnd");
		Child(hud, "Menu_Planks");
		EngineHost.RegisterResource("Prefabs/GlobalObj", prefab);
		EngineHost.RegisterScene(Boot.MenuLevel, Boot.CreateMenuMain);
		EngineHost.RegisterScene(Level, CreateLevel);
		EngineHost.Build(Boot.CreateFirstScene);
	}

	[Fact]
	public void TheFirstWaveOfALevelIsTakenFromThePoolAndWalksToTheFortress()
	{
		Setup();
		Assert.True(Boot.RunToMainMenu(30f));
		SaveData.instance.CurrentProfile().SetAudioEnabled(false);

		// The level select's choice of stage 1, level 1 (the briefing is off).
		GlobalObj.instance.currentStageIndex = 0;
		GlobalObj.instance.currentLevelIndex = 0;
		GlobalObj.instance.LoadLevel(Level, false);
		for (int i = 0; i < 300 && !(SceneDefs.instance is AutumnScene && SceneDefs.instance.assaultState == AssaultState.RUN); i++)
			EngineHost.RunFrames(1);
		Assert.Equal(Level, Application.loadedLevelName);
		Assert.Empty(EngineHost.Errors);

		// Assault01's first wave spreads 20 vikings over 30 s: within 6 s some have come out.
		VikingSpawnPoint spawn = VikingSpawnPoint.instance;
		for (int i = 0; i < 180 && spawn.GetActiveItemCount() == 0; i++)
			EngineHost.RunFrames(1);
		Assert.True(spawn.GetActiveItemCount() > 0);
		Viking viking = null;
		spawn.ForAllActiveItems(item => (viking = item as Viking) != null);
		Assert.NotNull(viking);
		Assert.Equal(Viking.VikingState.RUNNING, viking.state);

		// He walks toward the fortress, frame after frame.
		float startX = viking.trans.position.x;
		Assert.True(startX < FortressX);
		EngineHost.RunFrames(30);
		float x = viking.trans.position.x;
		Assert.True(x > startX);
		EngineHost.RunFrames(30);
		Assert.True(viking.trans.position.x > x);
		Assert.True(viking.trans.position.x < FortressX);
		Assert.Empty(EngineHost.Errors);
	}
}
