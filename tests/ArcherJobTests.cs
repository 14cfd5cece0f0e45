using UnityEngine;
using Xunit;

// The fortress's archers shoot where the player taps, in a level the game loads: from the main menu
// the start example's Boot reaches, GlobalObj.LoadLevel loads a registered level (no briefing) for
// stage 1, level 1. SceneDefs.OnSceneReady has the fortress take its archer from the soldier pool
// and put him at the ArcherData marker; he shows himself and aims. A tap on a warrior ends as an
// attack: InputMgr.UpdateAttackPos finds the warrior's collision sphere, Fortress.GetNextArcher
// gives the ready archer, who shoots an arrow from the arrow pool at him; the arrow flies, hits him
// and the profile counts the kill. The scene holds only the objects the level's code looks up, with
// the inspector values it reads: flat baked ground at y = 0, the fortress to the right, blank art.
public class ArcherJobTests : GameTest
{
	const string Level = "Archer_Level";

	// Where the fortress's first archer stands, above the fortress.
	static readonly Vector3 ArcherOffset = new Vector3(0f, 5f, 0f);

	// Where the sling stands, on the wall before the fortress.
	static readonly Vector3 SlingPos = new Vector3(FortressX - 4f, 3f, 0f);

	// An archer: the clips he plays (Show, Shoot, Aimming) and the spine he leans to aim.
	static GameObject ArcherPrefab()
	{
		GameObject go = EngineHost.CreatePrefab("Archer");
		Clips(go, 0.5f, "Show", "Shoot", "Aimming");
		Child(Child(Child(Child(Child(go, "Archer_01"), "Root"), "Pelvis"), "Spine1"), "Spine2");
		go.AddComponent<Archer>();
		return go;
	}

	// A normal arrow: its art (the material the arrow layer takes) on a child.
	static GameObject ArrowPrefab()
	{
		GameObject go = EngineHost.CreatePrefab("Arrow");
		Child(go, "Mesh").AddComponent<MeshRenderer>().sharedMaterial = Blank();
		go.AddComponent<Arrow>();
		return go;
	}

	// The level's scene with a plain SceneDefs and the sling on the wall, the archer in the soldier
	// pool's first slot, the normal arrow in the arrow pool's, the fortress's first archer marker,
	// and the collision layers' sphere slots as serialized, one object each.
	static void CreateLevel(GameObject archer, GameObject arrow)
	{
		CreateLevelScene<SceneDefs>();
		GameObject sling = new GameObject("SlingShot");
		sling.transform.position = SlingPos;
		sling.AddComponent<SlingShot>();
		GameObject.Find("SoldierMgr").GetComponent<SwarmItemManager>().itemPrefabs = new[] {
			new SwarmItemManager.PrefabItem { prefab = archer } };
		GameObject.Find("ArrowMgr").GetComponent<SwarmItemManager>().itemPrefabs = new[] {
			new SwarmItemManager.PrefabItem { prefab = arrow } };
		GameObject marker = Child(Child(GameObject.Find("Fortress"), "ArcherData"), "Archer_01");
		marker.transform.localPosition = ArcherOffset;
		foreach (ColSphereMgr.ColSphereLayer layer in GameObject.Find("ColSphereMgr").GetComponent<ColSphereMgr>().colLayer)
			for (int i = 0; i < layer.sphereArray.Length; i++)
				layer.sphereArray[i] = new ColSphereMgr.Sphere();
	}

	// The GlobalObj prefab of a level (no briefing), then the main menu and the level for stage 1,
	// level 1, run until its assault runs. The project's script order (Boot's) starts the fortress
	// before the input: InputMgr.Start takes the archers' range limit, maxArrowX, from the
	// fortress's position, which Fortress.Start sets.
	public ArcherJobTests()
	{
		GlobalObj global = StartLevelGlobalObjPrefab(1, "Start");
		GameObject archer = ArcherPrefab();
		GameObject arrow = ArrowPrefab();
		BuildGame(global, Level, () => CreateLevel(archer, arrow));

		BootToMenu();
		PlayLevel(Level, 0, 0);
	}

	// A warrior placed in the scene at x, arrows can hurt (inspector value): his run clip and the
	// clips of the deaths an arrow gives him, the bones his Awake looks up, with the collision
	// sphere the attack raycast and the arrow hit.
	static Viking NewWarrior(float x)
	{
		Viking viking = null;
		EngineHost.Build(delegate {
			GameObject go = new GameObject("Warrior");
			go.transform.position = new Vector3(x, 0, 0);
			Clips(go, 1, "Run", "Die", "Impact_Front_Soft", "Impact_Back", "Impact_Back_ButtDown",
				"Impact_Back_RollFront", "Impact_Back_HeadToTheGround");
			Bones(go, "Shield");
			viking = go.AddComponent<Viking>();
			viking.vikingType = VikingSpawnPoint.VikingType.SMALL_VIKING;
			viking.arrowProof = false;
		});
		return viking;
	}

	static Archer FindArcher()
	{
		Archer archer = null;
		SceneDefs.instance.GetMgr(4).ForAllActiveItems(item => (archer = item as Archer) != null);
		return archer;
	}

	static Arrow FindArrow()
	{
		Arrow arrow = null;
		SceneDefs.instance.GetMgr(3).ForAllActiveItems(item => (arrow = item as Arrow) != null);
		return arrow;
	}

	// The fortress's archer comes from the pool to his marker, shows himself and aims.
	static Archer ReadyArcher()
	{
		Archer archer = FindArcher();
		Assert.NotNull(archer);
		Assert.Equal(Fortress.instance.transform.position + ArcherOffset, archer.transform.position);
		Assert.Equal(1, Fortress.instance.GetArcherCount());
		RunUntil(() => archer.state == Archer.ArcherState.READY, 5f);
		Assert.True(archer.animation.IsPlaying("Aimming"));
		return archer;
	}

	static Camera MainCamera()
	{
		return GameObject.Find("Main Camera").camera;
	}

	static int ArrowsShot()
	{
		return Current().GetStat((int)Profile.Stat.NORMAL_ARROWS);
	}

	[Fact]
	public void ATapOnAWarriorMakesTheArcherShootAnArrowThatKillsHim()
	{
		Archer archer = ReadyArcher();

		Viking viking = NewWarrior(5f);
		viking.armor = 0.5f;
		EngineHost.RunFrames(1, dt);
		Assert.True(viking.IsAlive());
		int arrows = ArrowsShot();
		int kills = Current().GetStat((int)Profile.Stat.KILLS);
		int arrowKills = Current().GetStat((int)Profile.Stat.ARROW_KILL_NORMAL);

		// The tap on him: the archer shoots, an arrow from the pool flies at him.
		Vector2 pos = OnScreen(MainCamera(), viking.transform.Find("Warrior_01/Root/Collision").position);
		Finger(pos, TouchPhase.Began, Vector2.zero);
		Finger(pos, TouchPhase.Ended, Vector2.zero);
		Arrow arrow = FindArrow();
		Assert.NotNull(arrow);
		Assert.Equal(Arrow.ArrowState.FLYING, arrow.state);
		Assert.Same(viking.transform, arrow.target);
		Assert.True(arrow.velocity.x < 0);
		Assert.Equal(arrows + 1, ArrowsShot());
		Lift();

		// It hits him, sticks in him and he dies; the profile counts the arrow kill.
		RunUntil(() => !viking.IsAlive(), 2f);
		Assert.Equal(Arrow.ArrowState.HIT, arrow.state);
		Assert.Same(viking.transform.Find("Warrior_01/Root/Pelvis"), arrow.trans.parent);
		Assert.Equal(Viking.VikingState.DEAD, viking.state);
		Assert.Equal(kills + 1, Current().GetStat((int)Profile.Stat.KILLS));
		Assert.Equal(arrowKills + 1, Current().GetStat((int)Profile.Stat.ARROW_KILL_NORMAL));
		Assert.Empty(EngineHost.Errors);
	}

	// A tap on the empty field sends an arrow to the tapped ground, with no target; the archer
	// then reloads (the first arrow delay, 1 s) and a tap meanwhile fires nothing. Taps on the
	// sling, and on the ground well behind the fortress, fire nothing either; a tap just behind the
	// archers' limit (2 units before the fortress) is pulled back onto it.
	[Fact]
	public void TheArcherShootsAtTheFieldOnceReloadedAndNeverAtTheSlingOrBehindTheFortress()
	{
		ReadyArcher();
		Camera cam = MainCamera();
		int arrows = ArrowsShot();

		Tap(cam, new Vector3(0f, 0f, 0f));
		Assert.Equal(arrows + 1, ArrowsShot());
		Arrow arrow = FindArrow();
		Assert.NotNull(arrow);
		Assert.Null(arrow.target);
		Assert.True(arrow.velocity.x < 0);

		Tap(cam, new Vector3(2f, 0f, 0f));
		Assert.Equal(arrows + 1, ArrowsShot());

		// Reloaded; the first arrow has flown off the field and gone back to the pool.
		RunSeconds(1.5f);
		Assert.Null(FindArrow());
		Tap(cam, SlingPos);
		Tap(cam, new Vector3(FortressX + 6f, 0f, 0f));
		Assert.Equal(arrows + 1, ArrowsShot());

		// Tapped on the ground below the archer, the arrow flies to the limit, left of him.
		Tap(cam, new Vector3(FortressX, 0f, 0f));
		Assert.Equal(arrows + 2, ArrowsShot());
		arrow = FindArrow();
		Assert.NotNull(arrow);
		Assert.True(arrow.velocity.x < 0);
		Assert.Empty(EngineHost.Errors);
	}
}
