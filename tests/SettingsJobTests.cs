using UnityEngine;
using Xunit;

// The settings and profile jobs through the game's own code, from the booted main menu: Options
// brings down the settings planks (GlobalObj.UpdateWaitForSettingsButton), whose Profiles button
// swaps in the profile planks (UpdateWaitForProfileButton, buttons 0-11), whose return goes back to
// the settings, whose return saves and brings the main menu back. The planks are HUD objects the
// code finds by path under Menu_Planks and the two planks-down prefabs it puts in; the buttons are
// Button{buttonTag} with a collider on the MenuButton layer (the drop-down's on HUD_Handle, the
// dialog's on DialogButton), seen by the HUD camera.
public class SettingsJobTests : GameTest
{
	// The HUD camera stands where dialogs move to (g_DefDialogPos); the planks and the drop-down hang
	// 10 in front of it.
	static readonly Vector3 HudCameraPos = new Vector3(GlobalObj.g_DefDialogPos.x, GlobalObj.g_DefDialogPos.y, 0f);

	// A button the HUD raycast hits: Button{buttonTag}, a box collider on the layer, a renderer.
	static GameObject HudButton(GameObject parent, string name, string buttonTag, string layer, Vector3 position)
	{
		GameObject go = Child(parent, name);
		go.layer = LayerMask.NameToLayer(layer);
		go.transform.localPosition = position;
		go.AddComponent<Button>().buttonTag = buttonTag;
		go.AddComponent<BoxCollider>().size = new Vector3(1.5f, 0.8f, 0.5f);
		go.AddComponent<MeshRenderer>().sharedMaterial = Blank(buttonTag);
		return go;
	}

	// A plank text with its shadow as first child (SetupPlankProfile recolours both).
	static void ShadowedText(GameObject parent, string name)
	{
		GameObject text = Child(parent, name);
		Text(text);
		Text(Child(text, name + "_Shadows"));
	}

	// The settings plank (PLANKS_SETTINGS_EGAME, put in as "Settings"): the profiles text, the hand
	// and sound buttons with the icons SetRightHand and SetAudioEnabled switch, and the Profiles
	// button.
	static GameObject SettingsPrefab()
	{
		GameObject settings = EngineHost.CreatePrefab("Settings_EGame");
		GameObject profiles = HudButton(settings, "Profiles", "Profiles", "MenuButton", new Vector3(-4f, 2f, 0f));
		Text(Child(profiles, "Text_Profiles"));
		GameObject hand = HudButton(settings, "Hand_Button", "Hand", "MenuButton", new Vector3(0f, 2f, 0f));
		Child(hand, "Left_Hand");
		Child(hand, "Right_Hand");
		Text(Child(hand, "Text_Hand"));
		GameObject sound = HudButton(settings, "Sound_Button", "Sound", "MenuButton", new Vector3(4f, 2f, 0f));
		foreach (string name in new[] { "Sound_On", "Sound_Off", "Music_Off" })
			Child(sound, name);
		return settings;
	}

	// The profile plank ("Profiles", so its instance is the "Profiles(Clone)" of the text paths):
	// per slot the empty-slot text, the used slot's star, tower, stats, bin and underline with the
	// star and level counts, and the slot's four buttons (select, select an empty slot, stats, bin).
	static GameObject ProfilesPrefab()
	{
		GameObject profiles = EngineHost.CreatePrefab("Profiles");
		for (int i = 0; i < 3; i++)
		{
			string n = "0" + (i + 1);
			float x = -4f + 4f * i;
			GameObject slot = Child(profiles, "Profile_" + n);
			slot.transform.localPosition = new Vector3(x, 0f, 0f);
			ShadowedText(slot, "Text_ProfileInactive");
			GameObject active = Child(slot, "Profile_Active");
			foreach (string name in MenuPlankData.menuPlankProfileElementName)
				Child(active, name);
			Clips(active.transform.Find("Star").gameObject, 1f, "StarActive");
			Clips(active.transform.Find("Tower").gameObject, 1f, "TowerActive");
			ShadowedText(active, "Text_StarsAmount");
			ShadowedText(active, "Text_LevelsAmount");
			HudButton(slot, "Select", "Profile_" + n, "MenuButton", new Vector3(0f, 2f, 0f));
			HudButton(slot, "New", "Inactive_Profile_" + n, "MenuButton", new Vector3(0f, 1f, 0f));
			HudButton(slot, "Stats", "Stats_" + n, "MenuButton", new Vector3(0f, -1f, 0f));
			HudButton(slot, "Bin", "Bin_" + n, "MenuButton", new Vector3(0f, -2f, 0f));
		}
		return profiles;
	}

	// The start example with the level HUD (the options drop-down turns its layers on), the return
	// drop-down with its clips and return button, the menu planks' clips and roots, the two planks,
	// the profile texts' materials and the default dialog.
	void Setup()
	{
		ResetEngine();
		GlobalObj global = CreateLevelGlobalObjPrefab();
		global.planksDownPrefabs = new GameObject[(int)MenuPlankData.PlanksDownType.PLANKS_DOWN_TYPE_COUNT];
		global.planksDownPrefabs[(int)MenuPlankData.PlanksDownType.PLANKS_SETTINGS_EGAME] = SettingsPrefab();
		global.planksDownPrefabs[(int)MenuPlankData.PlanksDownType.PLANKS_PROFILE] = ProfilesPrefab();
		global.profileActiveMat = Blank("Active");
		global.profileInactiveMat = Blank("Inactive");
		global.profileActiveShadowMat = Blank("ActiveShadow");
		global.profileInactiveShadowMat = Blank("InactiveShadow");
		global.dialogPrefab = CreateDialogPrefab();
		global.aspect2Prefab[0].prefab.transform.position = HudCameraPos;

		GameObject hud = AddLevelHud(global);
		GameObject dropDown = Child(hud, "PauseMenu_Return");
		dropDown.transform.localPosition = new Vector3(0f, 0f, 10f);
		Clips(dropDown, 0.5f, "Start", "MenuLoop", "Hide", "HideMenu");
		HudButton(dropDown, "MenuReturn", "MenuReturn", "HUD_Handle", new Vector3(-7f, 4f, 0f));
		GameObject planks = hud.transform.Find("Menu_Planks").gameObject;
		planks.transform.localPosition = new Vector3(0f, 0f, 10f);
		Clips(planks, 0.5f, "Start", "Loop", "Hit", "End");
		GameObject planksUp = Child(Child(planks, "Planks_Up_01"), "Planks_Up_02");
		Child(planksUp, "Planks_Down_02");
		Child(planksUp, "Top_Handler");

		EngineHost.RegisterResource("Prefabs/GlobalObj", global.gameObject);
		EngineHost.RegisterScene(Boot.MenuLevel, Boot.CreateMenuMain);
		EngineHost.Build(Boot.CreateFirstScene);
	}

	// A tap where the HUD camera shows the object.
	static void TapHud(GameObject target)
	{
		Tap(GlobalObj.instance.currentHudCam, target);
	}

	// The button of the planks down now, by its tag.
	static GameObject PlankButton(string buttonTag)
	{
		foreach (Button button in GlobalObj.instance.menuPlankData.planksDownPrefab.GetComponentsInChildren<Button>())
			if (button.buttonTag == buttonTag)
				return button.gameObject;
		return null;
	}

	static void TapPlank(string buttonTag)
	{
		TapHud(PlankButton(buttonTag));
		RunSeconds(0.2f);
	}

	static void TapReturn()
	{
		TapHud(GlobalObj.instance.dropDown.transform.Find("MenuReturn").gameObject);
		RunSeconds(0.5f);
	}

	static void TapDialog(string name)
	{
		TapHud(GlobalObj.instance.dialog.transform.Find(name).gameObject);
		RunSeconds(1f);
	}

	static MenuPlankData.MenuPlankMode Plank()
	{
		return GlobalObj.instance.menuPlankData.menuPlankMode;
	}

	static bool Active(int profileButton)
	{
		return GlobalObj.instance.profileButtonData.buttonData[profileButton].active;
	}

	// From the booted main menu: Options, then Profiles; on the profile planks a new profile on the
	// second slot, then the first slot's bin, cancelled, then confirmed; back on the settings planks
	// the second profile goes left-handed with its music off; the return saves and the main menu
	// comes back, with it all on disk.
	[Fact]
	public void SettingsAndProfilesChosenOnThePlanksAreSaved()
	{
		Setup();
		Assert.True(Boot.RunToMainMenu(30f));

		Tap(GameObject.Find("Main Camera").camera, GameObject.Find("Options"));
		RunSeconds(1f);
		Assert.Equal(State.SETTINGS, MainMenu.instance.state);
		Assert.Equal(MenuPlankData.MenuPlankMode.PLANK_SETTINGS, Plank());
		Assert.Equal("PauseMenu_Return", GlobalObj.instance.dropDown.name);

		// Profiles saves the profile in use (the first slot), then shows the slots.
		TapPlank("Profiles");
		Assert.Equal(MenuPlankData.MenuPlankMode.PLANK_PROFILE, Plank());
		Assert.Equal(1, SaveData.instance.GetProfile(0).valid);
		Assert.True(Active(0) && Active(6) && Active(9) && !Active(3));
		Assert.True(!Active(1) && Active(4));

		// The second slot is empty: its new-profile button makes it the profile in use, saved.
		Profile first = Current();
		TapPlank("Inactive_Profile_02");
		Assert.NotSame(first, Current());
		Assert.Same(SaveData.instance.GetProfile(1), Current());
		Assert.Same(Current(), GlobalObj.instance.currentProfile);
		Assert.Equal(1, Current().valid);
		Assert.True(Active(1) && !Active(4));

		// The first slot's bin asks first; cancelling keeps the slot and its buttons.
		TapPlank("Bin_01");
		Assert.NotNull(GlobalObj.instance.dialog);
		RunSeconds(0.5f);
		TapDialog("Cancel");
		Assert.Null(GlobalObj.instance.dialog);
		Assert.Equal(1, SaveData.instance.GetProfile(0).valid);
		Assert.True(Active(0) && Active(6) && Active(9) && !Active(3));

		// Confirmed, the slot is emptied and offers a new profile.
		TapPlank("Bin_01");
		RunSeconds(0.5f);
		TapDialog("Accept");
		Assert.Null(GlobalObj.instance.dialog);
		Assert.Equal(0, SaveData.instance.GetProfile(0).valid);
		Assert.True(!Active(0) && !Active(6) && !Active(9) && Active(3));
		Assert.Same(SaveData.instance.GetProfile(1), Current());

		// Back to the settings, of the second profile now: the hand flips, the sound goes
		// from on to off, then on without music.
		TapReturn();
		Assert.Equal(MenuPlankData.MenuPlankMode.PLANK_SETTINGS, Plank());
		Transform hand = PlankButton("Hand").transform;
		Transform sound = PlankButton("Sound").transform;
		Assert.True(hand.Find("Right_Hand").gameObject.activeSelf);
		TapPlank("Hand");
		Assert.False(Current().IsRightHanded());
		Assert.True(hand.Find("Left_Hand").gameObject.activeSelf);
		Assert.False(hand.Find("Right_Hand").gameObject.activeSelf);
		TapPlank("Sound");
		Assert.False(Current().AudioEnabled());
		Assert.True(AudioListener.pause);
		Assert.True(sound.Find("Sound_Off").gameObject.activeSelf);
		TapPlank("Sound");
		Assert.True(Current().AudioEnabled());
		Assert.False(Current().MusicEnabled());
		Assert.False(AudioListener.pause);
		Assert.True(sound.Find("Music_Off").gameObject.activeSelf);
		Assert.False(sound.Find("Sound_Off").gameObject.activeSelf);

		// The return saves and brings the main menu back.
		TapReturn();
		RunUntil(Boot.MainMenuWaits, 10f);
		Assert.Empty(EngineHost.Errors);

		// What is on disk now, read back as GlobalObj.ProfileLoad reads it.
		SaveData.instance.Load();
		Assert.Same(SaveData.instance.GetProfile(1), Current());
		Assert.Equal(0, SaveData.instance.GetProfile(0).valid);
		Assert.False(Current().IsRightHanded());
		Assert.True(Current().AudioEnabled());
		Assert.False(Current().MusicEnabled());
	}
}
