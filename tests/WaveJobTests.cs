using System;
using UnityEngine;
using Xunit;

// A level's vikings and waves through the level's own code: from the main menu the start example's
// Boot reaches, GlobalObj.LoadLevel loads a registered autumn level (no briefing) for level 19.
// AutumnScene.Assault19 sends a batch of warriors from the spawn point's pools, then
// SceneDefs.SpawnNextWave makes the scene's first wave (a WarriorWave of three warriors, taken from
// the same pools) and Util.WaitForWave waits for it (20 s at most) before the next batch. A unit
// that dies goes back to its pool and comes out again for a later spawn. The scene holds only the
// objects the level's code looks up, with the inspector values it reads.
public class WaveJobTests : GameTest
{
	const string Level = "Baked_Autumn_Assault_19";

	// The armor the warrior prefabs give their units (the inspector value).
	const float PrefabArmor = 2;

	// A warrior prefab of the type with its armor and the clip his death plays.
	static GameObject Warrior(VikingSpawnPoint.VikingType type)
	{
		GameObject go = VikingPrefab(type);
		Clips(go, 1, "Die");
		go.GetComponent<Viking>().armor = PrefabArmor;
		return go;
	}

	// The autumn scene with the three warrior pools Assault19 spawns from and a bomb carriers' pool,
	// a spawn position, and its wave list: one wave prefab of three members, whose states the wave
	// sizes itself; that many of its members are bomb carriers.
	static void CreateLevel(int bombCarriers)
	{
		AutumnScene scene = CreateLevelScene<AutumnScene>(Warrior(VikingSpawnPoint.VikingType.SMALL_VIKING),
			Warrior(VikingSpawnPoint.VikingType.BAZOOKA), Warrior(VikingSpawnPoint.VikingType.ARMORED_WARRIOR),
			Warrior(VikingSpawnPoint.VikingType.BOMB_REGULAR_WARRIOR));
		VikingSpawnPoint.SpawnPosData spawnPos = new VikingSpawnPoint.SpawnPosData();
		spawnPos.spawnPos = new Vector3(-25, 0, 0);
		scene.spawnPos = new[] { spawnPos };
		GameObject wave = EngineHost.CreatePrefab("WarriorWave");
		WarriorWave warriorWave = wave.AddComponent<WarriorWave>();
		warriorWave.objects = new SwarmItem[3];
		warriorWave.objectState = new Wave.WaveObjectState[0];
		warriorWave.bombRegularVikingCount = bombCarriers;
		scene.waveList = new[] { new waveData { wave = wave } };
	}

	// The level select's choice of the autumn stage's level 19 (the briefing is off), played until
	// the scene runs.
	void StartLevel()
	{
		StartLevel(0);
	}

	void StartLevel(int bombCarriers)
	{
		BuildGame(StartLevelGlobalObjPrefab(1, "Start"), Level, () => CreateLevel(bombCarriers));
		BootToMenu();
		PlayLevel(Level, 1, 18);
	}

	// The first active unit of the spawn point that matches.
	static Viking FindViking(Func<Viking, bool> match)
	{
		Viking found = null;
		VikingSpawnPoint.instance.ForAllActiveItems(item => (found = item as Viking) != null && match(found));
		return found && match(found) ? found : null;
	}

	// A blow from below that kills: the viking's plain death.
	static void Kill(Character unit)
	{
		Assert.True(unit.OnHitCommon(unit.armor + 1, Vector3.up));
		Assert.False(unit.IsAlive());
	}

	[Fact]
	public void AVikingTakenFromThePoolAgainComesOutAliveWithThePrefabsArmor()
	{
		StartLevel();
		VikingSpawnPoint spawn = VikingSpawnPoint.instance;
		Assert.Equal(-1, spawn.vikingMinArmor);
		Assert.Equal(-1, spawn.vikingMaxArmor);

		// A warrior of the first batch dies, fades and goes back to his pool.
		Viking viking = null;
		RunUntil(() => (viking = FindViking(v => v.vikingType == VikingSpawnPoint.VikingType.BAZOOKA)) != null, 5f);
		Assert.Equal(PrefabArmor, viking.armor);
		Kill(viking);
		RunUntil(() => viking.IsInactive(), 10f);

		// A later spawn of his type (the batch or the wave) takes him out of the pool again.
		RunUntil(() => !viking.IsInactive(), 20f);
		Assert.True(viking.IsAlive());
		Assert.Equal(PrefabArmor, viking.armor);
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void KillingEveryMemberOfAWaveEndsItAndTheLevelGoesOnAtOnce()
	{
		StartLevel();
		VikingSpawnPoint spawn = VikingSpawnPoint.instance;

		// The wave comes after the first batch (12 s), its members released one a second; each
		// counts once.
		WarriorWave wave = null;
		RunUntil(() => FindViking(v => (wave = v.wave as WarriorWave) != null) != null, 20f);
		RunUntil(() => Array.TrueForAll(wave.objects, member => ((Character)member).wave == wave), 5f);
		RunSeconds(1);
		Assert.Equal(3, wave.activeObjects);
		Assert.Equal(1f, wave.percentage);
		// The level's script waits for the wave: the next batch is not set up.
		Assert.Equal(0, spawn.GetPooledCharsLeft());

		foreach (SwarmItem member in wave.objects)
			Kill((Character)member);
		Assert.Equal(0f, wave.percentage);
		Assert.Equal(0, wave.aliveObjects);
		// The wave is over, and the script sets up its next batch in the next frames, not 20 s on.
		RunUntil(() => spawn.GetPooledCharsLeft() > 0, 0.2f);
		Assert.True(wave.IsInactive());
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void AWaveWithABombCarrierComesOutWithItsRegularsAndTheCarrier()
	{
		StartLevel(1);

		// The wave's three members are two warriors and the bomb carrier, each from his own pool.
		WarriorWave wave = null;
		RunUntil(() => FindViking(v => (wave = v.wave as WarriorWave) != null) != null, 20f);
		RunUntil(() => Array.TrueForAll(wave.objects, member => ((Character)member).wave == wave), 5f);
		Assert.Equal(3, wave.activeObjects);
		Assert.Equal(VikingSpawnPoint.VikingType.REGULAR_WARRIOR, ((Viking)wave.objects[0]).vikingType);
		Assert.Equal(VikingSpawnPoint.VikingType.REGULAR_WARRIOR, ((Viking)wave.objects[1]).vikingType);
		Assert.Equal(VikingSpawnPoint.VikingType.BOMB_REGULAR_WARRIOR, ((Viking)wave.objects[2]).vikingType);
		// The wave tells each member's type by his index.
		for (int i = 0; i < wave.objects.Length; i++)
			Assert.Equal(((Viking)wave.objects[i]).vikingType, wave.GetObjItemType(i));
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void ADefendedLevelWhoseVikingsComeBackFromThePoolStillEnds()
	{
		StartLevel();

		// The player kills every living viking each second; the pools hand the dead out again to
		// the later batches, and the level's script reaches its end once the field is clear.
		for (int i = 0; i < 200 && SceneDefs.instance.assaultState != AssaultState.END; i++)
		{
			Viking viking;
			while ((viking = FindViking(v => v.IsAlive())) != null)
				Kill(viking);
			RunSeconds(1);
		}
		Assert.Equal(AssaultState.END, SceneDefs.instance.assaultState);
		Assert.Equal(0f, SceneDefs.instance.threatLevel);
		Assert.Empty(EngineHost.Errors);
	}
}
