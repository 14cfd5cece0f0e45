using UnityEngine;
using Xunit;

// The stage select and the level select through the game's own screens: from the main menu the start
// example's Boot reaches, GlobalObj.LoadStageSelect (what Play calls) loads the stage select scene;
// a finger drags its carousel, taps a stage whose star gate is closed (a dialog, no load), drags
// back and taps an open stage; GlobalObj.OnStageSelect loads that stage's level select, where a tap
// on a tower makes GlobalObj.OnLevelSelect load the level's scene. The scenes hold only the objects
// StageSelect and LevelSelect look up (or use without a check), with the inspector values they read;
// the buttons sit on the Handles layer their managers raycast. The briefing is off (its planks are
// the briefing job's), so the chosen level loads at once.
public class SelectJobTests : GameTest
{
	const string StageSelectLevel = "02_Stage_Select_6_Opt";
	const string SpringLevelSelect = "Baked_05_Spring_Assault_Select";
	const float Slot = 512f;    // StageSelect.GetSlotPos: one stage per 512 units

	public SelectJobTests()
	{
		Boot.Setup(folder);
		EngineHost.RegisterScene(StageSelectLevel, CreateStageSelect);
		EngineHost.RegisterScene(SpringLevelSelect, CreateLevelSelect);
		BootToMenu();
		GlobalObj.instance.showBriefing = false;
		GlobalObj.instance.dialogPrefab = CreateDialogPrefab();
	}

	// The scene's camera: orthographic, 768 units high, so two stages (or five towers) fit across.
	static void MainCamera()
	{
		GameObject cam = new GameObject("Main Camera");
		cam.tag = "MainCamera";
		cam.transform.position = new Vector3(0f, 0f, -10f);
		Camera camera = cam.AddComponent<Camera>();
		camera.orthographic = true;
		camera.orthographicSize = 384f;
	}

	// A button the select screens' managers raycast: on the Handles layer, with a box collider.
	static T Button<T>(GameObject go, string buttonTag, int param) where T : ButtonEx
	{
		go.layer = LayerMask.NameToLayer("Handles");
		go.AddComponent<BoxCollider>().size = new Vector3(150f, 150f, 1f);
		go.AddComponent<MeshRenderer>().sharedMaterial = Blank(go.name);
		T button = go.AddComponent<T>();
		button.buttonTag = buttonTag;
		button.param = param;
		return button;
	}

	// ------------------------------------------------------------------ 02_Stage_Select_6_Opt

	// What StageSelect.Start finds and Update then uses: the "Handler" the carousel scrolls (its
	// dispatcher passes the snap tween's callback on), the GUI_Root's BG (its material scrolls),
	// the Stages (one child per stage, each with its StageSelectButton and its "Text" label) and the
	// HUD's Dots, made from the two dot prefabs. The stage data is made from the Stages (an empty
	// inspector list). Two stages and no fill slots: Spring in the middle,
	// Autumn one slot to the right.
	static void CreateStageSelect()
	{
		MainCamera();
		new GameObject("Handler").AddComponent<StageSelectHandlerDispatcher>();

		GameObject guiRoot = new GameObject("GUI_Root");
		Child(guiRoot, "BG").AddComponent<MeshRenderer>().sharedMaterial = Blank("BG");
		GameObject stages = Child(guiRoot, "Stages");
		for (int i = 0; i < 2; i++)
		{
			GameObject stage = Child(stages, "Stage_" + (i + 1));
			stage.transform.localPosition = new Vector3(i * Slot, 0f, 0f);
			Button<StageSelectButton>(stage, "StageSelect", i);
			GameObject text = Child(stage, "Text");
			text.AddComponent<MeshRenderer>().sharedMaterial = Blank("Text");
			text.AddComponent<TextMesh>().text = "#STAGE" + (i + 1) + "_OPT";
		}
		Child(Child(guiRoot, "HUD"), "Dots");

		GameObject go = new GameObject("StageSelect");
		go.AddComponent<StageSelectButtonMgr>();
		StageSelect stageSelect = go.AddComponent<StageSelect>();
		stageSelect.stageData = new StageData[0];
		stageSelect.fillSlots = 0;
		stageSelect.selectedDot = EngineHost.CreatePrefab("Dot_Selected");
		stageSelect.selectedDot.AddComponent<MeshRenderer>().sharedMaterial = Blank("Dot_Selected");
		stageSelect.unselectedDot = EngineHost.CreatePrefab("Dot_Unselected");
		stageSelect.unselectedDot.AddComponent<MeshRenderer>().sharedMaterial = Blank("Dot_Unselected");
	}

	// ------------------------------------------------------------------ Baked_05_Spring_Assault_Select

	// What LevelSelect.Start finds and Update then uses: the "Handler", under GUI_Root/Stone the
	// three rows of five towers (each tower's number, flag and stars, which its select punches) and
	// the HUD's two arrows. The towers are active buttons (LevelSelect never changes that).
	static void CreateLevelSelect()
	{
		MainCamera();
		new GameObject("Handler").AddComponent<LevelSelectHandlerDispatcher>();

		GameObject hud = CreateLevelSelectRows(j => (j - 3) * 200f, delegate(GameObject tower) {
			foreach (string element in new[] { "Tower", "Tower_Disabled", "Flag",
				"Star_Left_Empty", "Star_Empty", "Star_Right_Empty", "Star_Left", "Star", "Star_Right" })
				Child(tower, element);
			Button<TowerButton>(tower, "LevelSelect", -1).buttonActive = true;
		});
		Child(hud, "Arrow_Up").AddComponent<PunchOnSelectButton>().buttonTag = "Scroll";
		Child(hud, "Arrow_Down").AddComponent<PunchOnSelectButton>().buttonTag = "Scroll";

		GameObject go = new GameObject("LevelSelect");
		go.AddComponent<LevelSelectButtonMgr>();
		go.AddComponent<LevelSelect>();
	}

	// ------------------------------------------------------------------ the finger

	// A drag across the screen in eight moves, then the snap tween runs out.
	static void Drag(float fromX, float toX)
	{
		Vector2 pos = new Vector2(fromX, Screen.height * 0.5f);
		Vector2 step = new Vector2((toX - fromX) / 8f, 0f);
		Finger(pos, TouchPhase.Began, Vector2.zero);
		for (int i = 0; i < 8; i++)
		{
			pos += step;
			Finger(pos, TouchPhase.Moved, step);
		}
		Finger(pos, TouchPhase.Ended, Vector2.zero);
		Lift();
		RunSeconds(1f);
	}

	static void RunUntilLoaded(string level)
	{
		for (int i = 0; i < 300 && Application.loadedLevelName != level; i++)
			EngineHost.RunFrames(1, dt);
		RunSeconds(1f);
	}

	static Transform Stage(int i)
	{
		return GameObject.Find("GUI_Root").transform.Find("Stages").GetChild(i);
	}

	// Stars won in Spring's levels, in order, three to a level.
	static void WinStars(Profile profile, int stars)
	{
		Profile.StageData spring = profile.stageData[0];
		for (int level = 0; level * 3 < stars; level++)
		{
			spring.levelData[level].state = Profile.PlayState.WON;
			for (int star = 0; star < 3; star++)
				spring.levelData[level].stars[star] = level * 3 + star < stars;
		}
	}

	[Fact]
	public void APlayerPicksAnOpenStageAndOneOfItsOpenLevelsAndTheGameLoadsThatLevel()
	{
		// A player with 19 stars (Autumn's gate needs 20): Spring's first six levels won with all
		// their stars, the seventh with one; level 8 is the one reached.
		Profile profile = Current();
		WinStars(profile, 19);
		profile.stageData[0].currentLevel = 7;
		Assert.Equal(19, profile.ComputeStarCount());
		Assert.Equal(20, ConstData.instance.stageData[1].minStars);

		GlobalObj.instance.LoadStageSelect();
		RunUntilLoaded(StageSelectLevel);
		StageSelect stageSelect = StageSelect.instance;
		Assert.NotNull(stageSelect);
		Assert.Empty(EngineHost.Errors);
		StageSelectButtonMgr buttons = stageSelect.GetComponent<StageSelectButtonMgr>();
		StageSelectButton springButton = Stage(0).GetComponent<StageSelectButton>();
		StageSelectButton autumnButton = Stage(1).GetComponent<StageSelectButton>();
		Assert.True(springButton.buttonActive);
		Assert.False(autumnButton.buttonActive);
		Camera cam = Camera.main;

		// A drag from right to left over half the screen brings Autumn to the middle.
		Drag(Screen.width * 0.75f, Screen.width * 0.25f);
		Assert.Equal(-Slot, GameObject.Find("Handler").transform.localPosition.x, 1);
		Assert.Equal(0f, Stage(1).position.x, 1);
		Assert.True(autumnButton.buttonActive);
		Assert.False(springButton.buttonActive);

		// Autumn's gate is closed: the game says so in a dialog and loads nothing.
		Tap(cam, Stage(1).position);
		RunSeconds(1f);
		Assert.NotNull(GlobalObj.instance.dialog);
		Assert.Equal(LocMgr.GetText("#ONE_STAR_LEFT"), GlobalObj.instance.dialog.transform.Find("Dialog").GetComponent<TextMesh>().text);
		Assert.False(buttons.buttonPressEnabled);
		Assert.Equal(0f, LoadingScreen.instance.GetAlpha());
		Assert.Equal(-1, GlobalObj.instance.currentStageIndex);

		// Its OK closes the dialog and the stages take presses again; still nothing loaded.
		Tap(GlobalObj.instance.currentHudCam, GlobalObj.instance.dialog.transform.Find("Accept").position);
		RunSeconds(1f);
		Assert.Null(GlobalObj.instance.dialog);
		Assert.True(buttons.buttonPressEnabled);
		RunSeconds(2f);
		Assert.Equal(StageSelectLevel, Application.loadedLevelName);
		Assert.Same(stageSelect, StageSelect.instance);

		// A drag back brings Spring to the middle; its tap opens Spring's level select.
		Drag(Screen.width * 0.25f, Screen.width * 0.75f);
		Assert.Equal(0f, Stage(0).position.x, 1);
		Assert.True(springButton.buttonActive);
		Tap(cam, Stage(0).position);
		Assert.Equal(0, GlobalObj.instance.currentStageIndex);
		RunUntilLoaded(SpringLevelSelect);
		Assert.Equal(SpringLevelSelect, Application.loadedLevelName);
		Assert.Null(StageSelect.instance);
		Assert.NotNull(LevelSelect.instance);
		Assert.Empty(EngineHost.Errors);

		// The level select opens on the row of the level reached (levels 6-10): 6 and 7 won,
		// 8 open, 9 and 10 locked.
		Transform row = GameObject.Find("GUI_Root").transform.Find("Stone/RowRoot/Row_1");
		TowerButton[] towers = new TowerButton[LevelSelect.towersPerRow];
		for (int j = 0; j < towers.Length; j++)
			towers[j] = row.Find("Tower_0" + (j + 1)).GetComponent<TowerButton>();
		Assert.Equal("6", towers[0].transform.Find("Number").GetComponent<TextMesh>().text);
		Assert.Equal(TowerButton.TowerButtonState.WON, towers[1].towerButtonState);
		Assert.Equal(TowerButton.TowerButtonState.AVAILABLE, towers[2].towerButtonState);
		Assert.Equal(TowerButton.TowerButtonState.LOCKED, towers[3].towerButtonState);
		cam = Camera.main;

		// A locked tower takes no tap.
		Tap(cam, towers[3].transform.position);
		RunSeconds(1f);
		Assert.Equal(0f, LoadingScreen.instance.GetAlpha());
		Assert.Equal(-1, GlobalObj.instance.currentLevelIndex);

		// Level 8's tower loads Spring's eighth assault.
		Tap(cam, towers[2].transform.position);
		Assert.Equal(7, GlobalObj.instance.currentLevelIndex);
		RunUntilLoaded("Spring_Assault_08");
		Assert.Equal("Spring_Assault_08", Application.loadedLevelName);
		Assert.Equal(0, GlobalObj.instance.currentStageIndex);
		Assert.Null(LevelSelect.instance);
		Assert.Empty(EngineHost.Errors);
	}

	// The star gate the stage buttons go through (GlobalObj.OnStageSelect): a stage opens at exactly
	// its star count and loads its level select (numbered from 05); a negative count locks it
	// whatever the stars; a stage with no data is locked.
	[Fact]
	public void TheStarGate()
	{
		Profile profile = Current();
		WinStars(profile, 19);
		Assert.Equal(StageState.NOT_ENOUGH_STARS, GlobalObj.instance.OnStageSelect(1));
		RunSeconds(1f);
		Assert.Equal(0f, LoadingScreen.instance.GetAlpha());
		Assert.NotNull(MainMenu.instance);
		Assert.Equal(-1, GlobalObj.instance.currentStageIndex);

		WinStars(profile, 20);
		Assert.Equal(StageState.AVAILABLE, GlobalObj.instance.OnStageSelect(1));
		Assert.Equal(1, GlobalObj.instance.currentStageIndex);
		RunUntilLoaded("Baked_06_Autumn_Assault_Select");
		Assert.Equal("Baked_06_Autumn_Assault_Select", Application.loadedLevelName);

		ConstData.instance.stageData[0].minStars = -1;
		Assert.Equal(StageState.STAGE_LOCKED, GlobalObj.instance.OnStageSelect(0));
		Assert.Equal(StageState.STAGE_LOCKED, GlobalObj.instance.OnStageSelect(ConstData.instance.stageData.Length));
		RunSeconds(1f);
		Assert.Equal(0f, LoadingScreen.instance.GetAlpha());
		Assert.Equal(1, GlobalObj.instance.currentStageIndex);
		Assert.Equal("Baked_06_Autumn_Assault_Select", Application.loadedLevelName);
		Assert.Empty(EngineHost.Errors);
	}
}
