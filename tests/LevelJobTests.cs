using UnityEngine;
using Xunit;

// A level starts and its first wave walks to the fortress: from the main menu the start example's
// Boot reaches, GlobalObj.LoadLevel loads a registered autumn level (no briefing) for stage 1,
// level 1. SceneDefs.Start makes the scene ready and AutumnScene.OnSceneReady starts Assault01,
// which sets up the spawn point's first wave; the spawn point takes the vikings from its pools and
// drives them each frame. The scene holds only the objects the level's code looks up, with the
// inspector values it reads: flat baked ground at y = 0, the fortress to the right, a viking prefab
// in each of the three pools Assault01 spawns from (the other types' slots are empty and off).
public class LevelJobTests : GameTest
{
	const string Level = "Baked_06_Autumn_Assault_01";

	// The start example's GlobalObj prefab with what a level reads of it (GameTest's level prefab,
	// its pause menu's clip), then the first scene and the autumn level.
	void Setup()
	{
		BuildGame(StartLevelGlobalObjPrefab(1, "Start"), Level, CreateAutumnLevel);
	}

	// SceneDefs.Start gives each opaque piece of the fortress a copy of its material with the
	// fortress's render queue and keeps the copy to free it later: a fortress of 80 pieces still
	// lets the level start.
	[Fact]
	public void ALevelWhoseFortressHasManyOpaquePiecesStarts()
	{
		BuildGame(StartLevelGlobalObjPrefab(1, "Start"), Level, () =>
		{
			CreateAutumnLevel();
			GameObject fortress = GameObject.Find("Fortress");
			Material opaque = new Material(Shader.Find("viking/Fortress/fortress_opaque"));
			for (int i = 0; i < 80; i++)
				Child(fortress, "Piece_" + i).AddComponent<MeshRenderer>().sharedMaterial = opaque;
		});
		BootToMenu();

		PlayLevel(Level, 0, 0);
		Assert.True(SceneDefs.instance is AutumnScene);
		foreach (Renderer piece in GameObject.Find("Fortress").GetComponentsInChildren<MeshRenderer>())
			Assert.Equal(100, piece.sharedMaterial.renderQueue);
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
		RunUntil(() => spawn.GetActiveItemCount() > 0, 6f);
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

	// Autumn level 32: its towers come one at a time and its archers and axe men once the field is
	// clear (50 s at most), over the bar's 65 s; the level reaches its final wave only after that,
	// so a player who kills each warrior as he comes does not end it early.
	[Fact]
	public void Level32EndsOnlyAfterItsTimedAssault()
	{
		BuildGame(StartLevelGlobalObjPrefab(1, "Start"), Level, () =>
		{
			GameObject archer = VikingPrefab(VikingSpawnPoint.VikingType.REGULAR_AIRBORNE_WARRIOR);
			GameObject axeMan = VikingPrefab(VikingSpawnPoint.VikingType.STRONG_AIRBORNE_WARRIOR);
			Clips(archer, 1, "Die", "LastBreath");
			Clips(axeMan, 1, "Die", "LastBreath");
			CreateLevelScene<AutumnScene>(archer, axeMan);
			// The towers' slots as serialized, empty: no tower comes.
			GameObject.Find("VikingSpawnPoint").GetComponent<VikingSpawnPoint>().vehiclePrefab = new GameObject[(int)VikingSpawnPoint.VehicleType.VEHICLE_COUNT];
		});
		BootToMenu();
		PlayLevel(Level, 0, 31);

		for (int i = 0; i < 30; i++)
		{
			VikingSpawnPoint.instance.ForAllActiveItems(item => { Character unit = item as Character; if (unit && unit.IsAlive()) unit.OnHitCommon(unit.armor + 1, Vector3.up); return false; });
			RunSeconds(1);
		}
		Assert.Equal(0, VikingSpawnPoint.instance.GetPooledCharsLeft());
		Assert.Equal(AssaultState.RUN, SceneDefs.instance.assaultState);
		RunUntil(() => SceneDefs.instance.assaultState == AssaultState.END, 40f);
		Assert.Empty(EngineHost.Errors);
	}
}
