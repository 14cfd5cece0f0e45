using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The end of a won level through the game's own code: from the main menu the start example's Boot
// reaches, GlobalObj.LoadLevel loads a registered level (no briefing) for stage 1, level 1. During
// the fight the level scores: the kills a fight leaves on the profile, a special event's points, and
// a trophy that a dying warrior drops (GlobalObj.TrophyOnDeath, once a level) and the runner the
// player sends brings home (TrophyItem: the trophy event's reward, SaveData.AddTrophy). When the
// last wave is out and the field is clear, SceneDefs.UpdateScene's pool check runs DelayedVictory,
// then GlobalObj.OnLevelEnd(true): the winner planks (OnWin: the level won, the next one opened, the
// stars judged from ConstData's goals, the level-up and its booster, the points), the coin reward,
// the save; then the stars and the points bar play out. The profile is read back from the save as
// GlobalObj.InitOnce reads it. The scene and HUD hold only the objects this code looks up, with
// blank art and the inspector values it reads.
public class ScoreJobTests : GameTest
{
	const string Level = "Baked_06_Autumn_Assault_01";
	const Profile.Trophy Trophy = Profile.Trophy.CAMOUFLAGE_KILL;
	const VikingSpawnPoint.VikingType Warrior = VikingSpawnPoint.VikingType.SMALL_VIKING;

	static GameObject Path(GameObject root, string path)
	{
		GameObject go = root;
		foreach (string name in path.Split('/'))
		{
			Transform t = go.transform.Find(name);
			go = t ? t.gameObject : Child(go, name);
		}
		return go;
	}

	// The level: its camera, the seven managers SceneDefs.Awake finds (the points event pool
	// holding its popup), the scene (no scripted assault: the test plays the fight and the end),
	// input, collisions, a spawn point holding warriors that spawns none, the soldier pool and the
	// fortress.
	static void CreateLevel()
	{
		GameObject warrior = EngineHost.CreatePrefab("Viking_" + Warrior);
		warrior.AddComponent<Viking>().vikingType = Warrior;
		CreateLevelScene<SceneDefs>(warrior);

		GameObject pointsEvent = EngineHost.CreatePrefab("PointsEvent");
		Clips(pointsEvent, 1, "Standard", "Trophy", "Sum");
		Text(Child(Child(pointsEvent, "NumberPivot"), "Number"));
		Child(pointsEvent, "LinkObj");
		pointsEvent.AddComponent<PointsEvent>();
		GameObject.Find(SceneDefs.mgrName[(int)MgrType.POINTS_EVENT_MGR]).GetComponent<SwarmItemManager>().itemPrefabs =
			new[] { new SwarmItemManager.PrefabItem { prefab = pointsEvent } };

		// The collision layers as serialized: every sphere slot holds a sphere.
		ColSphereMgr colSpheres = GameObject.Find("ColSphereMgr").GetComponent<ColSphereMgr>();
		for (int i = 0; i < colSpheres.colLayer.Length; i++)
			for (int j = 0; j < colSpheres.colLayer[i].sphereArray.Length; j++)
				colSpheres.colLayer[i].sphereArray[j] = new ColSphereMgr.Sphere();

		// The soldier pool: archers, gunners and runners; the fortress sends out its runners.
		GameObject runner = EngineHost.CreatePrefab("Runner");
		Clips(runner, 1, "Run", "Runner_Idle", "Waving", "CarryRun");
		runner.AddComponent<Runner>();
		GameObject.Find(SceneDefs.mgrName[(int)MgrType.SOLDIER_MGR]).GetComponent<SwarmItemManager>().itemPrefabs = new[] {
			new SwarmItemManager.PrefabItem { prefab = EngineHost.CreatePrefab("Archer") },
			new SwarmItemManager.PrefabItem { prefab = EngineHost.CreatePrefab("Gunner") },
			new SwarmItemManager.PrefabItem { prefab = runner } };
	}

	// The start example's GlobalObj prefab with what a level and its end read of it: inspector
	// lists (trophy data and rewards), the viking animation managers, the trophy pickup in the pick
	// object pool, and in the HUD the points text, the in-game message, the door bar, the pause
	// menus and the menu planks with the star and level update planks the end screen puts in.
	void Setup()
	{
		GlobalObj global = StartLevelGlobalObjPrefab(1, "Start", "ShowMenu", "MenuLoop");
		GameObject prefab = global.gameObject;
		global.trophyType2Points = new[] { 100, 200, 400, 800 };
		// The trophies before ours come with vikings this level has none of; ours drops from the
		// warrior, every time (chance 1).
		global.trophyData = new TrophyData[(int)Trophy + 1];
		for (int i = 0; i < global.trophyData.Length; i++)
		{
			global.trophyData[i] = new TrophyData();
			global.trophyData[i].vikingType = new[] { i == (int)Trophy ? Warrior : VikingSpawnPoint.VikingType.BAZOOKA };
			global.trophyData[i].sceneCategory = new SceneCategory[0];
			global.trophyData[i].sceneOverride = new string[0];
			global.trophyData[i].charTrophyData = new CharTrophyData.CharTrophyProp[0];
		}
		global.trophyData[(int)Trophy].chance = 1;

		GameObject trophy = EngineHost.CreatePrefab("Trophy_" + Trophy);
		trophy.AddComponent<TrophyItem>().trophyType = Trophy;
		PickObjMgr pickObjMgr = prefab.transform.Find("PickObjMgr").GetComponent<PickObjMgr>();
		pickObjMgr.itemPrefabs = new SwarmItemManager.PrefabItem[(int)Trophy + 11];
		for (int i = 0; i < pickObjMgr.itemPrefabs.Length; i++)
			pickObjMgr.itemPrefabs[i] = new SwarmItemManager.PrefabItem();
		pickObjMgr.itemPrefabs[(int)Trophy + 10].prefab = trophy;

		GameObject hud = LevelHud(global);
		Text(Child(Path(hud, "InGame/PointsPivot"), "Points"));
		Path(hud, "InGame/InGameMsg").AddComponent<TextMesh>();
		Clips(Path(hud, "PauseMenu_ChallengeEnd"), 1, "ShowMenu", "MenuLoop");
		Child(hud, "PauseMenu_Return");
		GameObject planks = Path(hud, "Menu_Planks");
		Clips(planks, 1, "Start", "Loop", "Hit");
		Path(planks, MenuPlankData.plank2RootName);
		Path(planks, MenuPlankData.titleRootName);

		global.planksDownPrefabs = new GameObject[(int)MenuPlankData.PlanksDownType.PLANKS_DOWN_TYPE_COUNT];
		global.planksDownPrefabs[(int)MenuPlankData.PlanksDownType.PLANKS_STARS] = StarMenuPrefab();
		GameObject levelUpdate = EngineHost.CreatePrefab("LevelUpdate");
		AudioClip fill = new AudioClip();
		fill.length = 1;
		levelUpdate.AddComponent<AudioSource>().clip = fill;
		foreach (string name in new[] { "Text_Points", "Text_Points_Count", "Text_Next_Level", "Text_Reward" })
			Text(Child(levelUpdate, name));
		foreach (string path in MenuPlankData.menuPlankLevelUpdateElementName)
			Path(levelUpdate, path);
		global.planksDownPrefabs[(int)MenuPlankData.PlanksDownType.PLANKS_LEVEL_UPDATE] = levelUpdate;

		BuildGame(global, Level, CreateLevel);
	}

	// A warrior of the level's spawn point on the field at x, with the clips his death plays.
	static Viking NewViking(float x)
	{
		Viking viking = null;
		EngineHost.Build(delegate {
			GameObject go = new GameObject("Warrior");
			go.transform.position = new Vector3(x, 0, 0);
			Clips(go, 1, "Run", "Die", "Impact_Front_Soft");
			viking = go.AddComponent<Viking>();
			viking.vikingType = Warrior;
			viking.spawnPoint = VikingSpawnPoint.instance;
		});
		return viking;
	}

	[Fact]
	public void AWonLevelKeepsItsWinStarsPointsCoinsLevelUpAndTrophyAfterAReload()
	{
		Setup();
		BootToMenu();
		// The shop icons of ConstData's booster and gold tables, which the level-up reward shows.
		GameObject icon = EngineHost.CreatePrefab("ShopIcon");
		foreach (Profile.BoosterData booster in ConstData.instance.booster)
			booster.shopIconPrefab = icon;
		foreach (Profile.GoldData gold in ConstData.instance.gold)
			gold.shopIconPrefab = icon;

		int restarts = Current().GetBoosterCount((int)Profile.Booster.RESTART);
		Assert.Equal(0, Current().GetPlayerLevel());

		PlayLevel(Level, 0, 0);

		// The fight: ten kills (level 1's first star asks for ten), a jump kill's special event, and
		// two warriors killed: the first drops the trophy, the second none (a trophy drops once a
		// level).
		for (int i = 0; i < 10; i++)
			Current().AddKillCount((int)Profile.Stat.KILLS);
		GlobalObj.instance.SpecialEvent(SpecialEventType.JUMP_KILL, Vector3.zero);
		int eventPoints = GlobalObj.instance.GetLevelPoints();
		Assert.True(eventPoints > 0);
		Viking first = NewViking(-10);
		Viking second = NewViking(-5);
		Assert.True(first.OnHitCommon(first.armor + 1, Vector3.left));
		Assert.True(second.OnHitCommon(second.armor + 1, Vector3.left));
		List<TrophyItem> trophies = new List<TrophyItem>();
		PickObjMgr.GetMgr().ForAllActiveItems(item => { if (item is TrophyItem) trophies.Add((TrophyItem)item); return false; });
		Assert.Single(trophies);
		Assert.Equal(Trophy, trophies[0].trophyType);
		Assert.Equal(1, SceneDefs.instance.pickItemCount);
		// It flies up and lands on the ground (flat at y = 0), where its body of radius 0.5 rests.
		PickObject dropped = trophies[0];
		Assert.Equal(PickObject.PickObjState.FLY, dropped.state);
		float maxY = dropped.trans.position.y;
		for (int i = 0; i < 60 && (maxY < 2f || dropped.trans.position.y > 0.5f); i++)
		{
			EngineHost.RunFrames(1, dt);
			maxY = Mathf.Max(maxY, dropped.trans.position.y);
		}
		Assert.True(maxY > 2f);
		Assert.Equal(0.5f, dropped.trans.position.y, 3);

		// The player taps the waiting runner, who fetches the trophy and brings it home: the trophy
		// event's reward (the points of its type) and the trophy on the profile.
		int fightPoints = GlobalObj.instance.GetLevelPoints();
		Runner runner = Fortress.instance.GetRunner();
		for (int i = 0; i < 300 && runner.state != Runner.RunnerState.WAIT_FOR_ORDERS; i++)
			EngineHost.RunFrames(1, dt);
		Assert.True(runner.OnTouch());
		RunUntil(() => Current().HasTrophy(Trophy), 30f);
		int levelPoints = GlobalObj.instance.GetLevelPoints();
		Assert.Equal(fightPoints + GlobalObj.instance.trophyType2Points[(int)TrophyType.REGULAR], levelPoints);
		// Enough for player level 1, not for level 2.
		Assert.InRange(levelPoints, ConstData.instance.Level2Points(1), ConstData.instance.Level2Points(2) - 1);

		// The last wave is out: the scene's own check ends the level once the field is clear.
		SceneDefs.instance.assaultState = AssaultState.FINAL_WAVE;
		RunUntil(() => GlobalObj.instance.OnLevelEndScreen(), 20f);
		// The planks show the stars, then the points bar fills past the level-up on the level
		// update plank, then the winner's drop-down menu comes.
		MenuPlankData planks = GlobalObj.instance.menuPlankData;
		Assert.Equal("StarMenu(Clone)", planks.planksDownPrefab.name);
		EngineHost.RunFrames(600, dt);
		Assert.Equal("LevelUpdate(Clone)", planks.planksDownPrefab.name);
		Assert.Equal(MenuPlankData.MenuPlankMode.PLANK_WINNER, planks.menuPlankMode);
		Assert.Empty(EngineHost.Errors);

		// What the save holds.
		StartProfile();
		Profile profile = Current();
		Profile.StageData stage = profile.stageData[0];
		Assert.Equal(Profile.PlayState.WON, stage.levelData[0].state);
		Assert.Equal(1, (int)stage.currentLevel);
		Assert.Equal(new[] { true, false, false }, stage.levelData[0].stars);
		Assert.Equal(levelPoints, stage.levelData[0].bestScore);
		Assert.Equal(levelPoints, profile.GetPoints());
		Assert.Equal(levelPoints, profile.GetCoins());
		Assert.True(profile.HasTrophy(Trophy));
		// The level-up: player level 1, whose reward is the first booster of the level-up table.
		Assert.Equal(1, profile.GetPlayerLevel());
		Assert.Equal(restarts + 1, profile.GetBoosterCount((int)Profile.Booster.RESTART));
		Assert.True(profile.GetTutorial(Profile.Tutorial.LEVEL_UP_BOOSTERS));
		Assert.Equal(1, profile.GetStat((int)Profile.Stat.LEVELS_PLAYED));
		Assert.Equal(1, profile.GetStat((int)Profile.Stat.LEVEL_WON));
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void ALostLevelKeepsNoPointsCoinsOrProgress()
	{
		Setup();
		BootToMenu();
		PlayLevel(Level, 0, 0);

		// Points scored, then the fortress falls: the scene's defeat (what its invasion runs) ends
		// the level.
		for (int i = 0; i < 10; i++)
			Current().AddKillCount((int)Profile.Stat.KILLS);
		GlobalObj.instance.SpecialEvent(SpecialEventType.JUMP_KILL, Vector3.zero);
		Assert.True(GlobalObj.instance.GetLevelPoints() > 0);
		SceneDefs.instance.DelayedDefeat();
		RunUntil(() => GlobalObj.instance.OnLevelEndScreen(), 10f);
		EngineHost.RunFrames(300, dt);
		Assert.Equal(MenuPlankData.MenuPlankMode.PLANK_LOSER, GlobalObj.instance.menuPlankData.menuPlankMode);
		Assert.Empty(EngineHost.Errors);

		StartProfile();
		Profile profile = Current();
		Profile.StageData stage = profile.stageData[0];
		Assert.NotEqual(Profile.PlayState.WON, stage.levelData[0].state);
		Assert.Equal(0, (int)stage.currentLevel);
		Assert.Equal(new[] { false, false, false }, stage.levelData[0].stars);
		Assert.Equal(0, profile.GetPoints());
		Assert.Equal(0, profile.GetCoins());
		Assert.Equal(1, profile.GetStat((int)Profile.Stat.LEVELS_PLAYED));
		Assert.Equal(0, profile.GetStat((int)Profile.Stat.LEVEL_WON));
		Assert.Empty(EngineHost.Errors);
	}
}
