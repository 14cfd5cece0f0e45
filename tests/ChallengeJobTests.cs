using System;
using UnityEngine;
using Xunit;

// Challenges and the endless assault, played from the main menu the start example's Boot reaches
// (the briefing is off). A tap on a tower of the challenge select (ChallengeSelectButtonMgr) or
// GlobalObj.OnChallengeSelect loads the challenge's scene (ConstData.challengeData[c].sceneName),
// here a hoop challenge: HoopChallenge.OnSceneReady starts its checks; a rock through the hoop
// scores and the challenge is won with its reward, or no flyer is left and it is lost.
// GlobalObj.OnEndlessAssaultMode loads the endless days' scenes. The scenes hold only the objects
// the levels' code looks up, with the inspector values it reads; art is blank.
public class ChallengeJobTests : GameTest
{
	// The first challenge: the one the select screen's top row shows.
	const int Challenge = 0;
	const string ChallengeSelectLevel = "Baked_03_ChallengeSelect";
	static readonly Vector3 HoopPos = new Vector3(0, 10, 0);

	// The profile's upgrade levels before the challenge.
	int[] upgrades;

	// A level (GameTest's level scene) with its SceneDefs of type T, which setup completes, and what
	// a challenge's code also reads: the rock pool, the scene's inspector values, the sling, the
	// collision spheres, the vehicle slots and the fortress door.
	static void CreateLevel<T>(Action<T> setup) where T : SceneDefs
	{
		T scene = CreateLevelScene<T>();
		// The rock pool holds one prefab per rock type; the gunner's standard rock and the explosive
		// one are those used.
		GameObject[] rockPrefabs = new GameObject[2];
		for (int i = 0; i < rockPrefabs.Length; i++)
		{
			rockPrefabs[i] = EngineHost.CreatePrefab("Rock");
			rockPrefabs[i].layer = LayerMask.NameToLayer("Projectiles");
			rockPrefabs[i].AddComponent<Rigidbody>();
			rockPrefabs[i].AddComponent<SphereCollider>();
			rockPrefabs[i].AddComponent<Rock>().rockType = i == 0 ? Rock.RockType.STANDARD_ROCK : Rock.RockType.EXPLOSIVE_ROCK;
		}
		FillRockPool(rockPrefabs);

		scene.sceneCategory = new SceneCategory[0];
		VikingSpawnPoint.SpawnPosData spawnPos = new VikingSpawnPoint.SpawnPosData();
		spawnPos.spawnPos = new Vector3(-25, 0, 0);
		scene.spawnPos = new[] { spawnPos };
		setup(scene);

		new GameObject("SlingShot").AddComponent<SlingShot>();
		ColSphereMgr colMgr = GameObject.Find("ColSphereMgr").GetComponent<ColSphereMgr>();
		// The layers' sphere slots as the engine deserializes them: every element made.
		for (int i = 0; i < colMgr.colLayer.Length; i++)
			for (int j = 0; j < colMgr.colLayer[i].sphereArray.Length; j++)
				colMgr.colLayer[i].sphereArray[j] = new ColSphereMgr.Sphere();
		GameObject.Find("VikingSpawnPoint").GetComponent<VikingSpawnPoint>().vehiclePrefab = new GameObject[(int)VikingSpawnPoint.VehicleType.VEHICLE_COUNT];
		AddFortressDoor("Hit", "Open", "Close", "Breaks", "BreaksByRam");
	}

	// The challenge select screen: its camera carries ChallengeSelect and the button manager; a
	// "Handler" it scrolls; GUI_Root/Stone/RowRoot with the four pooled rows of one tower each (a
	// ChallengeButton with the texts it writes, a collider on the Handles layer the manager's
	// raycast takes, active and tagged as in the inspector); the scroll arrows under Stone/HUD.
	static void CreateChallengeSelect()
	{
		GameObject cam = new GameObject("ChallengeSelect");
		cam.transform.position = new Vector3(0, 0, -500);
		cam.AddComponent<Camera>();
		cam.AddComponent<ChallengeSelect>();
		cam.AddComponent<ChallengeSelectButtonMgr>();
		new GameObject("Handler");

		GameObject stone = Child(new GameObject("GUI_Root"), "Stone");
		GameObject rowRoot = Child(stone, "RowRoot");
		for (int i = 0; i < 4; i++)
		{
			GameObject row = Child(rowRoot, "Row_" + (i + 1));
			row.transform.localPosition = new Vector3(0, -245 * i, 0);
			GameObject tower = Child(row, "Challenge_01");
			tower.layer = LayerMask.NameToLayer("Handles");
			tower.AddComponent<BoxCollider>().size = new Vector3(100, 100, 1);
			foreach (string name in new[] { "Number", "Challenge_Name", "Challenge_Desc", "Required_Stars" })
				Text(Child(tower, name));
			ChallengeButton button = tower.AddComponent<ChallengeButton>();
			button.buttonTag = "ChallengeSelect";
			button.buttonActive = true;
		}
		GameObject hud = Child(stone, "HUD");
		Child(hud, "Arrow_Up").AddComponent<PunchOnSelectButton>();
		Child(hud, "Arrow_Down").AddComponent<PunchOnSelectButton>();
	}

	// GameTest's level GlobalObj prefab (its pause drop-down with the clips it plays) with what a
	// challenge's end reads too (inspector lists the engine never leaves null, the HUD door's live
	// bar, the message's text, the points, the challenge-end and return drop-downs' and the planks'
	// clips), the menu, the challenge select, then the first scene.
	void Setup()
	{
		string[] dropDownClips = { "Start", "ShowMenu", "MenuLoop", "HideMenu" };
		GlobalObj global = StartLevelGlobalObjPrefab(1, dropDownClips);
		global.planksDownPrefabs = new GameObject[0];
		GameObject hud = LevelHud(global);
		GameObject inGame = hud.transform.Find("InGame").gameObject;
		Child(inGame.transform.Find("HUD_Door").gameObject, "Live_Bar").AddComponent<SkinnedMeshRenderer>().sharedMaterial = Blank();
		inGame.transform.Find("InGameMsg").gameObject.AddComponent<TextMesh>();
		Text(Child(Child(inGame, "PointsPivot"), "Points"));
		Clips(hud.transform.Find("PauseMenu_ChallengeEnd").gameObject, 1, dropDownClips);
		Clips(Child(hud, "PauseMenu_Return"), 1, dropDownClips);
		Clips(hud.transform.Find("Menu_Planks").gameObject, 1, "Start", "End");
		// The camouflage pool the endless assault's attacks load (the first stage's).
		EngineHost.RegisterResource(SceneDefs.camouflageMgrName[0], EngineHost.CreatePrefab("CamouflageMgr").AddComponent<SwarmItemManager>().gameObject);
		BuildGame(global, ChallengeSelectLevel, CreateChallengeSelect);
	}

	// Boots to the menu with the profile's upgrade levels noted and the stars the challenge asks
	// (if starsWon), and registers the challenge's scene (named in ConstData) as the hoop level: it
	// scores one point, and dragonSpawnData says when flyers come (none: the challenge ends when
	// none is left).
	void BootWithHoopChallenge(HoopChallenge.DragonSpawnData[] dragons, bool starsWon)
	{
		Setup();
		BootToMenu();
		upgrades = new int[Current().improvement.Length];
		for (int i = 0; i < upgrades.Length; i++)
			upgrades[i] = Current().GetLevel(i);
		if (starsWon)
			GiveStars(ConstData.instance.challengeData[Challenge].minStars);
		EngineHost.RegisterScene(ConstData.instance.challengeData[Challenge].sceneName, delegate {
			CreateLevel<HoopChallenge>(delegate(HoopChallenge scene) {
				scene.targetPoints = 1;
				scene.dragonSpawnData = dragons;
				scene.locomotionCurve = new LocomotionCurve[0];
			});
		});
	}

	// Stars won in the story levels, first levels first.
	static void GiveStars(int count)
	{
		int stars = 0;
		foreach (Profile.StageData stage in Current().stageData)
			foreach (Profile.LevelData level in stage.levelData)
				for (int i = 0; i < level.stars.Length && stars < count; i++, stars++)
					level.stars[i] = true;
	}

	// Runs frames (up to 10 s) until done.
	static void RunUntil(Func<bool> done)
	{
		for (int i = 0; i < 300 && !done(); i++)
			EngineHost.RunFrames(1);
	}

	// Runs frames until the hoop challenge runs; true if it does.
	static bool ChallengeRuns()
	{
		RunUntil(() => SceneDefs.instance is HoopChallenge && SceneDefs.instance.assaultState == AssaultState.RUN);
		return Application.loadedLevelName == ConstData.instance.challengeData[Challenge].sceneName && SceneDefs.instance is HoopChallenge;
	}

	// The select screen's top tower, challenge 1.
	static ChallengeButton TopTower()
	{
		return GameObject.Find("GUI_Root").transform.Find("Stone/RowRoot/Row_1/Challenge_01").GetComponent<ChallengeButton>();
	}

	// A finger goes down on the tower where the select camera shows it, lifts, and is gone.
	static void Tap(ChallengeButton tower)
	{
		Vector3 screen = ChallengeSelect.instance.camera.WorldToScreenPoint(tower.transform.position);
		Vector2 pos = new Vector2(screen.x, screen.y);
		EngineHost.SetTouches(new Touch(0, pos, Vector2.zero, TouchPhase.Began));
		EngineHost.RunFrames(1);
		EngineHost.SetTouches(new Touch(0, pos, Vector2.zero, TouchPhase.Ended));
		EngineHost.RunFrames(1);
		EngineHost.SetTouches();
		EngineHost.RunFrames(1);
	}

	[Fact]
	public void AChallengeWithNoFlyerLeftIsLostAndGivesNothing()
	{
		BootWithHoopChallenge(new HoopChallenge.DragonSpawnData[0], false);
		GlobalObj.instance.OnChallengeSelect(Challenge);
		Assert.True(ChallengeRuns());
		Assert.Empty(EngineHost.Errors);
		Profile profile = Current();
		int coins = profile.GetCoins();

		RunUntil(() => SceneDefs.instance.assaultState == AssaultState.END);

		Assert.Equal(AssaultState.END, SceneDefs.instance.assaultState);
		Assert.Equal(MenuPlankData.MenuPlankMode.PLANK_CHALLENGE_FAIL, GlobalObj.instance.menuPlankData.menuPlankMode);
		Assert.Equal("PauseMenu_ChallengeEnd", GlobalObj.instance.dropDown.name);
		Assert.Equal(Profile.PlayState.PLAYED, profile.challenge[Challenge]);
		Assert.Equal(1, profile.challengeAttempts[Challenge]);
		Assert.Equal(coins, profile.GetCoins());
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void ARockThroughTheHoopWinsTheChallengeAndItsReward()
	{
		// A flyer due in a minute: until then the challenge runs.
		HoopChallenge.DragonSpawnData dragon = new HoopChallenge.DragonSpawnData(60f, false, 0.3f, 0, 0.5f, 0, 90, Vector3.zero, 0.5f, 0, 90, Vector3.zero);
		BootWithHoopChallenge(new[] { dragon }, true);

		// The stage select's challenge button (star-gated) opens the challenge select; a tap on the
		// first tower starts the challenge.
		Assert.True(GlobalObj.instance.OnChallengeMode());
		RunUntil(() => Application.loadedLevelName == ChallengeSelectLevel && ChallengeSelect.instance != null && TopTower().param == Challenge);
		Assert.Equal(ChallengeButton.ChallengeButtonState.AVAILABLE, TopTower().towerButtonState);
		Tap(TopTower());
		Assert.True(ChallengeRuns());
		Assert.Empty(EngineHost.Errors);
		Profile profile = Current();
		int coins = profile.GetCoins();
		// The challenge plays with its own upgrade levels (the hoop's: improvement 9 at level 1).
		Assert.Equal(1, profile.GetLevel(9));

		// A hoop put up once the level runs (as the challenge hangs one on each flyer), in the air
		// facing along x, so a rock flying right passes through it.
		EngineHost.Build(delegate {
			GameObject hoop = new GameObject("Hoop");
			hoop.transform.position = HoopPos;
			hoop.transform.rotation = Quaternion.Euler(0, 90, 0);
			Hoop hoopComp = hoop.AddComponent<Hoop>();
			hoopComp.radius = 2;
			hoopComp.matMgr = new MultiMaterialFadeMgr();
		});

		// The gunner's rock from the pool, released and flying right at the hoop's height; the
		// physics engine moves it a step each frame.
		Rock rock = SceneDefs.instance.GetMgr(0).ActivateItem((int)Rock.RockType.STANDARD_ROCK) as Rock;
		rock.trans.position = HoopPos + new Vector3(-3, 0, 0);
		rock.StartReleased();
		rock.Launch(new Vector3(7.5f, 0, 0));
		for (int i = 0; i < 30 && GlobalObj.instance.levelPoints.Get() == 0; i++)
		{
			rock.trans.position += new Vector3(0.25f, 0, 0);
			EngineHost.RunFrames(1);
		}
		Assert.Equal(1, GlobalObj.instance.levelPoints.Get());

		RunUntil(() => SceneDefs.instance.assaultState == AssaultState.END);

		Assert.Equal(AssaultState.END, SceneDefs.instance.assaultState);
		Assert.Equal(ChallengeScene.ChallengeState.SUCCESS, ((HoopChallenge)SceneDefs.instance).challengeState);
		Assert.Equal(MenuPlankData.MenuPlankMode.PLANK_CHALLENGE_SUCCESS_REWARD, GlobalObj.instance.menuPlankData.menuPlankMode);
		Assert.Equal("PauseMenu_ChallengeEnd", GlobalObj.instance.dropDown.name);
		Assert.True(GlobalObj.instance.dropDown.activeSelf);
		int reward = ConstData.instance.challengeData[Challenge].reward;
		Assert.True(reward > 0);
		Assert.Equal(Profile.PlayState.WON, profile.challenge[Challenge]);
		Assert.Equal(coins + reward, profile.GetCoins());
		for (int i = 0; i < upgrades.Length; i++)
			Assert.Equal(upgrades[i], profile.GetLevel(i));

		// The end menu's Menu button goes back to the challenge select; the save holds the win.
		GlobalObj.instance.StartCoroutine(GlobalObj.instance.OnMenuHit());
		RunUntil(() => Application.loadedLevelName == ChallengeSelectLevel);
		Assert.Equal(ChallengeSelectLevel, Application.loadedLevelName);
		Assert.False(GlobalObj.instance.IsChallenge());
		RunUntil(() => ChallengeSelect.instance != null && TopTower().param == Challenge);
		Assert.Equal(ChallengeButton.ChallengeButtonState.WON, TopTower().towerButtonState);
		SaveData.instance.Load();
		Assert.Equal(Profile.PlayState.WON, Current().challenge[Challenge]);
		Assert.Equal(coins + reward, Current().GetCoins());
		Assert.Empty(EngineHost.Errors);
	}

	// Rocks that reach the hoop and burst there before passing it (as on the flyer it hangs from)
	// leave it; a later rock through the hoop still scores.
	[Fact]
	public void ARockThroughTheHoopScoresAfterRocksThatBurstAtTheHoop()
	{
		HoopChallenge.DragonSpawnData dragon = new HoopChallenge.DragonSpawnData(60f, false, 0.3f, 0, 0.5f, 0, 90, Vector3.zero, 0.5f, 0, 90, Vector3.zero);
		BootWithHoopChallenge(new[] { dragon }, true);
		GlobalObj.instance.OnChallengeSelect(Challenge);
		Assert.True(ChallengeRuns());
		EngineHost.Build(delegate {
			GameObject hoop = new GameObject("Hoop");
			hoop.transform.position = HoopPos;
			hoop.transform.rotation = Quaternion.Euler(0, 90, 0);
			Hoop hoopComp = hoop.AddComponent<Hoop>();
			hoopComp.radius = 2;
			hoopComp.matMgr = new MultiMaterialFadeMgr();
		});
		Rock[] rocks = new Rock[Hoop.maxCandidateCount + 1];
		for (int i = 0; i < rocks.Length; i++)
			rocks[i] = SceneDefs.instance.GetMgr(0).ActivateItem((int)Rock.RockType.STANDARD_ROCK) as Rock;

		// Each of these flies into the hoop's ring and bursts there, short of passing it.
		for (int i = 0; i < Hoop.maxCandidateCount; i++)
		{
			rocks[i].trans.position = HoopPos + new Vector3(-0.25f, 0, 0);
			rocks[i].StartReleased();
			rocks[i].Launch(new Vector3(7.5f, 0, 0));
			EngineHost.RunFrames(1);
			rocks[i].Explode();
			EngineHost.RunFrames(1);
		}
		Assert.Equal(0, GlobalObj.instance.levelPoints.Get());

		Rock rock = rocks[Hoop.maxCandidateCount];
		rock.trans.position = HoopPos + new Vector3(-3, 0, 0);
		rock.StartReleased();
		rock.Launch(new Vector3(7.5f, 0, 0));
		for (int i = 0; i < 30 && GlobalObj.instance.levelPoints.Get() == 0; i++)
		{
			rock.trans.position += new Vector3(0.25f, 0, 0);
			EngineHost.RunFrames(1);
		}
		Assert.Equal(1, GlobalObj.instance.levelPoints.Get());
		Assert.Empty(EngineHost.Errors);
	}

	// Endless assault: from the main menu GlobalObj.OnEndlessAssaultMode (star-gated) loads the
	// first day's scene (ConstData.endlessAssaultData). A warrior hits the door and the day's kills
	// score; the day's time runs out, the day is won and the next day's scene starts with the door
	// and the points as the last day left them. There the door breaks, the fortress is invaded and
	// the run's score is kept as the profile's best.
	[Fact]
	public void EndlessDaysCarryTheDoorAndTheScoreUntilTheFortressFalls()
	{
		Setup();
		Assert.True(Boot.RunToMainMenu(30f));
		Profile profile = Current();
		profile.SetAudioEnabled(false);
		GiveStars(ConstData.instance.endlessAssaultModeMinStars);
		ConstData.EndlessAssaultStaticData[] days = ConstData.instance.endlessAssaultData;
		Assert.True(days.Length >= 2);
		foreach (ConstData.EndlessAssaultStaticData day in days)
			EngineHost.RegisterScene(day.sceneName, delegate { CreateLevel<EndlessAssault>(delegate { }); });

		Assert.Equal(StageState.STAGE_SELECT_GOTOLEVEL, GlobalObj.instance.OnEndlessAssaultMode());
		RunUntil(() => SceneDefs.instance is EndlessAssault && SceneDefs.instance.assaultState == AssaultState.RUN);
		Assert.Equal(days[0].sceneName, Application.loadedLevelName);
		Assert.Empty(EngineHost.Errors);
		Assert.Equal(0, GlobalObj.instance.endlessAssaultDay);
		int fullHP = Fortress.instance.GetDoorHP();
		Assert.True(fullHP > 10);

		Assert.True(Fortress.instance.OnMeleeHit(10));
		int hp = Fortress.instance.GetDoorHP();
		Assert.Equal(fullHP - 10, hp);
		// The points the day's kills add.
		GlobalObj.instance.AddPoints(40);

		// The day lasts endlessAssaultMaxDayTime seconds of play.
		for (int i = 0; i < 2000 && GlobalObj.instance.endlessAssaultDay == 0; i++)
			EngineHost.RunFrames(1, 0.1f);
		Assert.Equal(1, GlobalObj.instance.endlessAssaultDay);
		RunUntil(() => Application.loadedLevelName == days[1].sceneName && SceneDefs.instance != null && SceneDefs.instance.assaultState == AssaultState.RUN);
		Assert.Equal(days[1].sceneName, Application.loadedLevelName);
		Assert.Equal(hp, Fortress.instance.GetDoorHP());
		Assert.Equal(40, GlobalObj.instance.levelPoints.Get());
		Assert.Equal(0, profile.GetBestEndlessAssaultScore());

		// The blow that breaks the door: the vikings invade and the run is over.
		Assert.True(Fortress.instance.OnMeleeHit(hp));
		RunUntil(() => GlobalObj.instance.menuPlankData.menuPlankMode == MenuPlankData.MenuPlankMode.PLANK_ENDLESS_ASSAULT_END);
		Assert.Equal(AssaultState.END, SceneDefs.instance.assaultState);
		Assert.True(Fortress.instance.IsInvaded());
		Assert.Equal(MenuPlankData.MenuPlankMode.PLANK_ENDLESS_ASSAULT_END, GlobalObj.instance.menuPlankData.menuPlankMode);
		Assert.Equal(40, Current().GetBestEndlessAssaultScore());
		Assert.Empty(EngineHost.Errors);
	}

	// The endless assault's accuracy goals count the sling's rocks: from the first day's start (the
	// stats backed up as a new goal does it) a rock flies into the sling, a finger pulls it back and
	// lets go, twice; the first, a standard rock, hits two warriors, the second, an explosive one,
	// strikes a warrior whose blast kills him and the one beside him before the strike lands. Two
	// shots, two rocks that hit: the accuracy goal holds, the ten-hits goal does not.
	[Fact]
	public void TheSlingsShotsAndTheRocksThatHitAreCountedForTheEndlessGoals()
	{
		Setup();
		BootToMenu();
		GiveStars(ConstData.instance.endlessAssaultModeMinStars);
		EngineHost.RegisterScene(ConstData.instance.endlessAssaultData[0].sceneName, delegate { CreateLevel<EndlessAssault>(delegate {
			// The warriors' pool holds a warrior with the clips his rock deaths play and his bones.
			GameObject warrior = VikingPrefab(VikingSpawnPoint.VikingType.SMALL_VIKING);
			Clips(warrior, 1, "Impact_GoBack_Init", "Impact_GoBack_Loop", "FallingVertical", "Die");
			Bones(warrior, "Shield");
			GameObject.Find("VikingSpawnPoint").GetComponent<VikingSpawnPoint>().itemPrefabs[(int)VikingSpawnPoint.VikingType.SMALL_VIKING].prefab = warrior;
		}); });
		GlobalObj.instance.OnEndlessAssaultMode();
		RunUntil(() => SceneDefs.instance is EndlessAssault && SceneDefs.instance.assaultState == AssaultState.RUN);
		EndlessAssault scene = (EndlessAssault)SceneDefs.instance;
		GlobalObj.instance.BackupStats();
		// Four warriors from the pool: two side by side, and two more side by side farther on.
		Viking[] warriors = new Viking[4];
		for (int i = 0; i < warriors.Length; i++)
		{
			warriors[i] = VikingSpawnPoint.instance.SpawnPrefab((int)VikingSpawnPoint.VikingType.SMALL_VIKING) as Viking;
			warriors[i].trans.position = new Vector3(i < 2 ? 2 * i : 18 + 2 * i, 0, 0);
		}

		for (int shot = 0; shot < 2; shot++)
		{
			// A gunner's reload: a rock from the pool flies into the pouch.
			SlingShot sling = SlingShot.instance;
			Rock rock = SceneDefs.instance.GetMgr(0).ActivateItem((int)(shot == 0 ? Rock.RockType.STANDARD_ROCK : Rock.RockType.EXPLOSIVE_ROCK)) as Rock;
			rock.ReloadSlingshot(0.1f);
			RunUntil(() => sling.slingshotState == SlingshotState.LOADED, 1f);
			Vector2 pouch = OnScreen(InputMgr.instance.currentCam, sling.vSlingshotCenter.position);
			Vector2 back = OnScreen(InputMgr.instance.currentCam, sling.vSlingshotCenter.position + new Vector3(-sling.fMaxSlingshotLength, -1, 0));
			Finger(pouch, TouchPhase.Began, Vector2.zero);
			Finger(back, TouchPhase.Moved, back - pouch);
			Finger(back, TouchPhase.Ended, Vector2.zero);
			Lift();
			RunUntil(() => rock.state == Rock.RockState.FLYING, 1f);
			if (shot == 0)
				for (int i = 0; i < 2; i++)
					rock.OnObjTriggerEnter(warriors[i].gameObject);
			else
			{
				rock.trans.position = warriors[2].trans.position;
				rock.OnObjTriggerEnter(warriors[2].gameObject);
			}
		}

		Assert.All(warriors, warrior => Assert.False(warrior.IsAlive()));
		Assert.Equal(2, Current().GetStat((int)Profile.Stat.ROCKS_SHOT) - GlobalObj.instance.initStats[(int)Profile.Stat.ROCKS_SHOT]);
		Assert.Equal(2, Current().GetStat((int)Profile.Stat.ROCKS_HIT) - GlobalObj.instance.initStats[(int)Profile.Stat.ROCKS_HIT]);
		ConstData.FeatData[] feats = ConstData.instance.featData;
		Assert.Equal(ConstData.StarType.ACCURACY, feats[1].type);
		Assert.True(scene.CheckStarGoal(feats[1]));
		Assert.False(scene.CheckStarGoal(feats[0]));
		Assert.Empty(EngineHost.Errors);
	}
}
