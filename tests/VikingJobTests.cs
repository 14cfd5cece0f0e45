using UnityEngine;
using Xunit;

// The vikings' own assault logic in a level the game loads: from the main menu the start example's
// Boot reaches, GlobalObj.LoadLevel loads a registered level (no briefing) for stage 1, level 1.
// A shield vehicle the level's ShieldSpawn sends out shelters its escort, who waits when it stops
// and runs on with it; four shield warriors at the gate build the SiegeMgr's shield tower, the
// second on the shield of the first; a bomb carrier from the spawn point's pool walks to his place
// in the SiegeMgr's bomb range and throws his bomb at the fortress. The scene holds only the
// objects the level's code looks up, with the inspector values it reads: flat baked ground at
// y = 0, the fortress to the right, blank art. The engine has no physics here: the test moves the
// vehicle and the thrown bomb as the engine's physics would.
public class VikingJobTests : GameTest
{
	const string Level = "Viking_Level";

	// The clips a warrior plays on these paths, each 1 s long.
	static readonly string[] WarriorClips = { "Run", "CarryRun", "Jump", "Attack_01", "Attack_02", "Attack_01_Idle",
		"StepBack_Attack_01", "PushShield", "RegularThrow", "Shield_Tower_Init", "Shield_Tower_Idle",
		"Shield_Tower_Impact", "Shield_Tower_Jump_Viking_2", "Shield_Tower_Jump_Viking_3", "Shield_Tower_Jump_Viking_4" };

	// A warrior of the type: his clips, his bones, a collider.
	static Viking Warrior(GameObject go, VikingSpawnPoint.VikingType type)
	{
		Clips(go, 1, WarriorClips);
		bool bomb = type == VikingSpawnPoint.VikingType.BOMB_REGULAR_WARRIOR;
		Bones(go, bomb ? "Barrel" : "Shield");
		go.AddComponent<CapsuleCollider>();
		Viking viking = go.AddComponent<Viking>();
		viking.vikingType = type;
		viking.bombAttackEnabled = bomb;
		return viking;
	}

	static GameObject WarriorPrefab(VikingSpawnPoint.VikingType type)
	{
		GameObject go = EngineHost.CreatePrefab("Viking_" + type);
		Warrior(go, type);
		return go;
	}

	// A shield vehicle: its base body (the root it moves by, with the collider its push offset is
	// measured from), a front wheel on its hinge, room for three sheltering vikings, and the
	// serialized lists the engine never leaves null (Start fills them).
	static GameObject ShieldPrefab()
	{
		GameObject go = EngineHost.CreatePrefab("Shield");
		GameObject body = Child(go, "Base");
		body.AddComponent<Rigidbody>();
		body.AddComponent<BoxCollider>().size = new Vector3(2f, 2f, 1f);
		GameObject wheel = Child(go, "Wheel_F");
		wheel.AddComponent<Rigidbody>();
		wheel.AddComponent<HingeJoint>();
		Vehicle vehicle = go.AddComponent<Vehicle>();
		vehicle.vehicleType = VikingSpawnPoint.VehicleType.SHIELD;
		vehicle.vehicleCategory = VehicleCategory.SHIELD_VEHICLE;
		vehicle.maxBulwark = 3;
		vehicle.matMgr = new MultiMaterialFadeMgr();
		vehicle.mobileParts = new Rigidbody[0];
		vehicle.wheelJoint = new HingeJoint[0];
		vehicle.jointMatMgr = new MaterialFadeMgr[0];
		return go;
	}

	// The enemy bomb the carriers throw, in the rock pool's ENEMY_BOMB slot.
	static void AddBombPool()
	{
		GameObject bomb = EngineHost.CreatePrefab("EnemyBomb");
		bomb.AddComponent<Rigidbody>();
		bomb.AddComponent<SphereCollider>();
		bomb.AddComponent<Rock>().rockType = Rock.RockType.ENEMY_BOMB;
		FillRockPool(bomb);
	}

	// The level: a plain SceneDefs with the pusher (REGULAR_WARRIOR), escort (FAST_WARRIOR) and
	// bomb carrier pools, the baked ground's normals (up), the shield vehicle, the bomb pool, the
	// sling, the fortress door, and the collision layers' sphere slots as serialized, one each.
	static void CreateLevel(GameObject[] vikings, GameObject shield)
	{
		SceneDefs scene = CreateLevelScene<SceneDefs>(vikings);
		for (int i = 0; i < scene.groundNormal.Length; i++)
			scene.groundNormal[i] = Vector3.up;
		VikingSpawnPoint spawn = GameObject.Find("VikingSpawnPoint").GetComponent<VikingSpawnPoint>();
		spawn.vehiclePrefab = new GameObject[(int)VikingSpawnPoint.VehicleType.VEHICLE_COUNT];
		spawn.vehiclePrefab[(int)VikingSpawnPoint.VehicleType.SHIELD] = shield;
		AddBombPool();
		new GameObject("SlingShot").AddComponent<SlingShot>();
		AddFortressDoor("Hit", "Breaks");
		foreach (ColSphereMgr.ColSphereLayer layer in GameObject.Find("ColSphereMgr").GetComponent<ColSphereMgr>().colLayer)
			for (int i = 0; i < layer.sphereArray.Length; i++)
				layer.sphereArray[i] = new ColSphereMgr.Sphere();
	}

	public VikingJobTests()
	{
		// The GlobalObj prefab of a level (no briefing), with the live bar the HUD's door bar flashes
		// on a hit.
		GlobalObj global = StartLevelGlobalObjPrefab(1, "Start");
		Child(LevelHud(global).transform.Find("InGame/HUD_Door").gameObject, "Live_Bar").AddComponent<SkinnedMeshRenderer>().sharedMaterial = Blank();
		GameObject[] vikings = { WarriorPrefab(VikingSpawnPoint.VikingType.REGULAR_WARRIOR),
			WarriorPrefab(VikingSpawnPoint.VikingType.FAST_WARRIOR), WarriorPrefab(VikingSpawnPoint.VikingType.BOMB_REGULAR_WARRIOR) };
		GameObject shield = ShieldPrefab();
		BuildGame(global, Level, () => CreateLevel(vikings, shield));

		BootToMenu();
		PlayLevel(Level, 0, 0);
	}

	static Viking Active(VikingSpawnPoint.VikingType type)
	{
		Viking found = null;
		VikingSpawnPoint.instance.ForAllActiveItems(item => {
			Viking viking = item as Viking;
			if (viking && viking.vikingType == type)
				found = viking;
			return found != null;
		});
		return found;
	}

	// The vehicle's body rolls on at speed for the given seconds, as the engine's physics moves it.
	static void Roll(Vehicle vehicle, float speed, float seconds)
	{
		for (int i = 0; i * dt < seconds; i++)
		{
			vehicle.GetRootTrans().position += new Vector3(speed * dt, 0f, 0f);
			EngineHost.RunFrames(1, dt);
		}
	}

	[Fact]
	public void AShelteringVikingRunsOnWithHisVehicleAfterItStopsAndStartsAgain()
	{
		// The level's shield spawn: the vehicle with its pusher, the escort 7 units behind it.
		SceneDefs.instance.ShieldSpawn(VikingSpawnPoint.VehicleType.SHIELD, new[] { VikingSpawnPoint.VikingType.FAST_WARRIOR });
		Viking escort = Active(VikingSpawnPoint.VikingType.FAST_WARRIOR);
		Assert.NotNull(escort);
		EngineHost.RunFrames(1, dt);
		Vehicle vehicle = escort.spawnPoint.vehicle[(int)VikingSpawnPoint.VehicleType.SHIELD, 0];
		Assert.True(vehicle.BulwarkEnabled());

		// He catches up with the standing vehicle, takes shelter behind it and waits.
		RunUntil(() => escort.state == Viking.VikingState.SHELTER_WAIT, 10f);
		Assert.Same(vehicle, escort.vehicleBulwark);

		// The vehicle rolls: he runs with it.
		float x = escort.trans.position.x;
		Roll(vehicle, 1f, 1f);
		Assert.Equal(Viking.VikingState.SHELTER_RUN, escort.state);
		Assert.True(escort.trans.position.x > x + 0.5f);

		// It stops a moment: he waits behind it.
		Roll(vehicle, 0f, 0.5f);
		Assert.Equal(Viking.VikingState.SHELTER_WAIT, escort.state);
		x = escort.trans.position.x;

		// It rolls on: so does he, still behind it.
		Roll(vehicle, 1f, 1f);
		Assert.Equal(Viking.VikingState.SHELTER_RUN, escort.state);
		Assert.Same(vehicle, escort.vehicleBulwark);
		Assert.True(escort.trans.position.x > x + 0.5f);
		Assert.True(escort.trans.position.x < vehicle.GetRootTrans().position.x);
		Assert.Empty(EngineHost.Errors);
	}

	static Rock ActiveBomb()
	{
		Rock bomb = null;
		SceneDefs.instance.GetMgr((int)MgrType.ROCK_MGR).ForAllActiveItems(item => (bomb = item as Rock) != null);
		return bomb;
	}

	[Fact]
	public void ABombWarriorReachesHisAttackPlaceAndThrowsABombAtTheFortress()
	{
		Fortress fortress = Fortress.instance;
		SiegeMgr siege = fortress.siegeMgr;
		int hp = fortress.GetDoorHP();

		// The level's spawn of a bomb carrier from his pool, put short of the bomb range: he
		// carries his bomb.
		Viking viking = VikingSpawnPoint.instance.SpawnPrefab((int)VikingSpawnPoint.VikingType.BOMB_REGULAR_WARRIOR) as Viking;
		Assert.NotNull(viking);
		viking.trans.position = new Vector3(siege.bombAttackDist.x - 3f, 0f, 0f);
		Assert.True(viking.HasBombs());
		Assert.True(viking.animation.IsPlaying("CarryRun"));

		// In the range the SiegeMgr gives him his place; there he throws his bomb at the fortress.
		RunUntil(() => ActiveBomb() != null, 20f);
		Assert.Same(siege, viking.bombSiegeMgr);
		Assert.Equal(Viking.VikingState.BOMB_ATTACK, viking.state);
		Assert.InRange(viking.trans.position.x, viking.bombAttackPos - 0.15f, viking.bombAttackPos + 0.15f);
		Assert.InRange(viking.bombAttackPos, siege.bombAttackDist.x, siege.bombAttackDist.y);
		Assert.False(viking.HasBombs());
		Rock bomb = ActiveBomb();
		Assert.Equal(Rock.RockType.ENEMY_BOMB, bomb.rockType);
		Assert.Equal(Rock.RockState.CATAPULT_ATTACK, bomb.state);
		Assert.True(bomb.rigidbody.velocity.x > 0);

		// The bomb flies to the door and blows there.
		bomb.trans.position = fortress.airborneAttackPos;
		EngineHost.RunFrames(1, dt);
		Assert.Equal(hp - (int)ConstData.instance.bombAttackDamage, fortress.GetDoorHP());

		// Without bombs, at his next round he goes back.
		RunUntil(() => viking.state == Viking.VikingState.RETREAT, 3f);
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void ARangedWarriorStopsInTheRangedRangeForHisRangedAttack()
	{
		// A warrior who attacks from afar, placed 15 short of the gate, runs at the fortress.
		SiegeMgr siege = Fortress.instance.siegeMgr;
		Viking viking = null;
		EngineHost.Build(delegate {
			GameObject go = new GameObject("Warrior");
			go.transform.position = new Vector3(FortressX - 15f, 0f, 0f);
			Clips(go, 1, "RangedAttack_01", "RangedAttack_02");
			viking = Warrior(go, VikingSpawnPoint.VikingType.RANGE_WARRIOR);
			viking.rangeAttackEnabled = true;
		});

		// In the SiegeMgr's ranged range he takes a ranged place there, not the melee at the gate.
		RunUntil(() => viking.rangedSiegeMgr != null || viking.siegeMgr != null, 20f);
		Assert.Same(siege, viking.rangedSiegeMgr);
		Assert.Null(viking.siegeMgr);
		Assert.InRange(viking.rangedAttackPos, siege.rangedAttackDist.x, siege.rangedAttackDist.y + siege.rangedAttackSlotOffset);
		Assert.True(viking.trans.position.x < FortressX - 5f);
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void ATowerVikingEndsOnTheShieldOfTheVikingBelowAndMovesWithHim()
	{
		// Four shield warriors placed before the gate run into the SiegeMgr's melee, which builds
		// its shield tower of them.
		SiegeMgr siege = Fortress.instance.siegeMgr;
		for (int i = 0; i < 4; i++)
			EngineHost.Build(delegate {
				GameObject go = new GameObject("Warrior");
				go.transform.position = new Vector3(FortressX - 5f - i, 0f, 0f);
				Warrior(go, VikingSpawnPoint.VikingType.REGULAR_WARRIOR);
			});
		RunUntil(() => siege.towerStep >= TowerStep.VIKING_1_READY, 20f);

		// The second jumped onto the first's shield and stands on it (his root 0.25 above it).
		Viking below = siege.towerViking[0];
		Viking above = siege.towerViking[1];
		Assert.Equal(Viking.VikingState.BUILD_TOWER, above.state);
		Vector3 onShield = below.shield.position + new Vector3(0f, 0.25f, 0f);
		Assert.Equal(onShield.x, above.root.position.x, 3);
		Assert.Equal(onShield.y, above.root.position.y, 3);

		// The first moves: the second goes with him.
		below.trans.position += new Vector3(-0.5f, 0.2f, 0f);
		EngineHost.RunFrames(1, dt);
		Assert.Equal(onShield.x - 0.5f, above.root.position.x, 3);
		Assert.Equal(onShield.y + 0.2f, above.root.position.y, 3);
		Assert.Empty(EngineHost.Errors);
	}
}
