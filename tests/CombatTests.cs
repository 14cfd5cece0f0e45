using System;
using System.IO;
using UnityEngine;
using Xunit;

// Combat through the game's own classes: the sling fires its rock into a viking, a runner goes home
// to the fortress, and the hit rules of Character. The profile comes from ConstData and SaveData as
// GlobalObj.InitOnce makes them. The level's singletons the code reaches (GlobalObj, SceneDefs,
// Fortress, AudioMgr) sit on a prefab object, so they exist as a level holds them without running
// their level start-up, which needs a whole built level; the ground is flat at y = 0, the fortress
// at the origin, sounds are off in the profile.
public class CombatTests : GameTest
{
	readonly GameObject level;

	public CombatTests()
	{
		StartProfile();
		Current().SetAudioEnabled(false);

		level = EngineHost.CreatePrefab("Level");
		GlobalObj.instance = level.AddComponent<GlobalObj>();
		SceneDefs.instance = level.AddComponent<SceneDefs>();
		GlobalObj.instance.BackupStats();
		Fortress.instance = level.AddComponent<Fortress>();
		AudioMgr.instance = level.AddComponent<AudioMgr>();
		GameObject vikingAnimMgr = new GameObject("VikingAnimMgr");
		vikingAnimMgr.AddComponent<AnimMgr>().locomotionAnim = new Locomotion[0];
		GlobalObj.instance.vikingAnimMgr = vikingAnimMgr;
		EngineHost.RunFrames(1, 0.1f);
	}

	static Rock NewRock()
	{
		Rock rock = null;
		EngineHost.Build(delegate {
			GameObject go = new GameObject("Rock");
			go.AddComponent<Rigidbody>();
			rock = go.AddComponent<Rock>();
		});
		return rock;
	}

	[Fact]
	public void ARockFiredFromTheSlingKillsAVikingAndTheProfileCountsTheKill()
	{
		SlingShot sling = new GameObject("SlingShot").AddComponent<SlingShot>();
		Rock rock = NewRock();
		Viking viking = NewViking(level, 10);
		viking.armor = 1;
		int kills = Current().GetStat((int)Profile.Stat.KILLS);
		int rockKills = Current().GetStat((int)Profile.Stat.ROCK_KILLS);

		// The gunner's rock reaches the pouch; the tutorial hand pulls it back the full length.
		rock.StartLoaded();
		Assert.Equal(SlingshotState.LOADED, sling.slingshotState);
		Assert.Same(rock, sling.GetRock());
		GameObject hand = new GameObject("Hand");
		hand.transform.position = sling.vSlingshotCenter.position + new Vector3(-sling.fMaxSlingshotLength, 0, 0);
		sling.StartKinematic(hand.transform);
		sling.OnSlingshotRelease();
		Assert.Equal(SlingshotState.RELEASED, sling.slingshotState);
		for (int i = 0; i < 30 && sling.slingshotState == SlingshotState.RELEASED; i++)
			EngineHost.RunFrames(1, 1f / 30f);

		Assert.Equal(Rock.RockState.FLYING, rock.state);
		Assert.Equal(Rock.RockType.BOUNCY_ROCK, rock.rockType);
		Assert.True(rock.rigidbody.velocity.x > ConstData.instance.slowRockSpeed);
		Assert.Null(sling.GetRock());

		// The contact the physics engine reports when the flying rock reaches the warrior.
		rock.OnObjTriggerEnter(viking.gameObject);

		Assert.False(viking.IsAlive());
		Assert.Equal(Viking.VikingState.DEAD, viking.state);
		Assert.Equal(kills + 1, Current().GetStat((int)Profile.Stat.KILLS));
		Assert.Equal(rockKills + 1, Current().GetStat((int)Profile.Stat.ROCK_KILLS));
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void ARunnerSentToTheFortressArrives()
	{
		// The soldier pool holds archers, gunners and runners; the runner is its third prefab.
		GameObject runnerPrefab = EngineHost.CreatePrefab("Runner");
		runnerPrefab.AddComponent<Runner>();
		SwarmItemManager soldiers = new GameObject("SoldierMgr").AddComponent<SwarmItemManager>();
		soldiers.itemPrefabs = new[] {
			new SwarmItemManager.PrefabItem { prefab = EngineHost.CreatePrefab("Archer") },
			new SwarmItemManager.PrefabItem { prefab = EngineHost.CreatePrefab("Gunner") },
			new SwarmItemManager.PrefabItem { prefab = runnerPrefab } };

		Runner runner = soldiers.ActivateItem(2) as Runner;
		runner.ReInit(new Vector3(-10, 0, 0));
		Assert.Same(runner, Fortress.instance.GetRunner());

		// Sent out with nothing left on the field, it turns for home.
		runner.StartRun();
		for (int i = 0; i < 300 && runner.state != Runner.RunnerState.IDLE; i++)
		{
			EngineHost.RunFrames(1, 1f / 30f);
			soldiers.FrameLateUpdate();
		}

		Assert.Equal(Runner.RunnerState.IDLE, runner.state);
		Assert.Equal(Fortress.instance.GetPos().x, runner.trans.position.x, 3);
		Assert.Equal(0, runner.carriedItemCount);
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void APigThatDiesOnTheRunFallsAndRunsNoMore()
	{
		// The rock pool holds the pig: its body's clips and a rigid body.
		GameObject pigPrefab = EngineHost.CreatePrefab("Pig");
		pigPrefab.AddComponent<Rigidbody>();
		Clips(Child(pigPrefab, "Pig"), 1, "Hit", "Run", "Carried");
		pigPrefab.AddComponent<Pig>();
		SwarmItemManager rocks = new GameObject("RockMgr").AddComponent<SwarmItemManager>();
		rocks.itemPrefabs = new[] { new SwarmItemManager.PrefabItem { prefab = pigPrefab } };
		Pig pig = rocks.ActivateItem(0) as Pig;
		pig.trans.position = new Vector3(-10, 0, 0);
		pig.StartRun();

		// Stopped (slowed down, or a vehicle in its way), it dies: a hop back, then it falls.
		pig.StartDead();
		Assert.Equal(Pig.PigState.DEAD, pig.pigState);
		for (int i = 0; i < 60 && pig.pigState != Pig.PigState.RUN; i++)
		{
			EngineHost.RunFrames(1, 1f / 30f);
			rocks.FrameUpdate();
		}
		Assert.NotEqual(Pig.PigState.RUN, pig.pigState);
		Assert.Empty(EngineHost.Errors);
	}

	static Character NewCharacter(float armor)
	{
		Character character = new GameObject("Character").AddComponent<Character>();
		character.armor = armor;
		return character;
	}

	[Fact]
	public void HitRules()
	{
		// Armour absorbs damage: a hit smaller than the armour leaves the character standing.
		Character character = NewCharacter(3);
		Assert.True(character.OnHitCommon(1, Vector3.left, Character.DamageType.STANDARD));
		Assert.True(character.IsAlive());
		Assert.Equal(2f, character.armor);

		// The hit that empties it kills.
		Assert.True(character.OnHitCommon(5, Vector3.left, Character.DamageType.STANDARD));
		Assert.False(character.IsAlive());

		// A dead character takes no more hits: no damage, no fire, no second death.
		float deadArmor = character.armor;
		Assert.False(character.OnHitCommon(10, Vector3.left, Character.DamageType.STANDARD));
		Assert.False(character.CanBeBurned());
		Assert.False(character.OnBurn(10));
		Assert.Equal(deadArmor, character.armor);

		// Burning only what can burn: the firewall's flames hurt a living warrior, not a burnt
		// corpse and not an airborne rider.
		BurningRock fire = level.AddComponent<BurningRock>();
		ExplosionData flames = new ExplosionData();
		Character target = NewCharacter(100);
		float burn = BurningRock.burningBaseDamage * Time.deltaTime;
		Assert.True(burn > 0);
		fire.BurnCharacter(target, flames);
		Assert.Equal(100 - burn, target.armor, 3);

		target.burnt = true;
		fire.BurnCharacter(target, flames);
		Assert.Equal(100 - burn, target.armor, 3);

		Airborne rider = level.AddComponent<Airborne>();
		rider.armor = 100;
		Assert.True(rider.IsAlive());
		Assert.False(rider.CanBeBurned());
		fire.BurnCharacter(rider, flames);
		Assert.Equal(100f, rider.armor);

		Assert.Equal(0, flames.killCount);
		Assert.Empty(EngineHost.Errors);
	}
}
