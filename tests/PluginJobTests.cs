using UnityEngine;
using Xunit;

// The plugin stand-ins as the game's own jobs use them, each from the main menu the start example's
// Boot reaches (the real GlobalObj with its pools, IAP, HUD and sounds): a gold pack bought in the
// shop goes through IAP to the billing service, a rock goes from the level's rock pool to a viking
// and back, and the level select scrolls with a tween and waits for its callback. Only the objects
// each path looks up are made here; they carry the game's own components.
public class PluginJobTests : GameTest
{
	public PluginJobTests()
	{
		Boot.Setup(folder);
		Assert.True(Boot.RunToMainMenu(30f));
		SaveData.instance.CurrentProfile().SetAudioEnabled(false);
	}

	public override void Dispose()
	{
		BillingStandIn.AnswerPaidForTests = false;
		base.Dispose();
	}

	// ------------------------------------------------------------------ the shop's gold packs

	static string DialogText()
	{
		return GlobalObj.instance.dialog.transform.Find("Dialog").GetComponent<TextMesh>().text;
	}

	// A tap on the open dialog's Accept button, seen through the HUD camera: down, then up; the
	// finger is gone with no frame of its own (the wait after the tap runs on from there).
	static void TapAccept()
	{
		Vector2 pos = OnScreen(GlobalObj.instance.currentHudCam, GlobalObj.instance.dialog.transform.Find("Accept").position);
		Finger(pos, TouchPhase.Began, Vector2.zero);
		Finger(pos, TouchPhase.Ended, Vector2.zero);
		EngineHost.SetTouches();
	}

	[Fact]
	public void AGoldPackBoughtInTheShopIsRefusedByTheBillingServiceAndAddsNoGold()
	{
		GlobalObj.instance.dialogPrefab = CreateDialogPrefab();
		Profile profile = SaveData.instance.CurrentProfile();
		profile.SetCoins(120);
		int multiplier = profile.goldMultiplier;
		int requests = BillingStandIn.RequestCount;
		Shop shop = new GameObject("Shop").AddComponent<Shop>();
		shop.SetShopMode(ShopMode.GOLD_MODE);
		Assert.True(IAP.instance.Ready());

		// The shop's gold purchase (Shop.OnBuy in GOLD_MODE starts it for the pressed pack).
		shop.StartCoroutine(shop.OnBuyGold((int)IAP.PurchaseID.GOLD_01, null));
		RunSeconds(0.5f);

		// The request reached the billing service, which answered "not paid": IAP failed the
		// purchase and the shop shows its failure and waits for the player's OK.
		Assert.Equal(requests + 1, BillingStandIn.RequestCount);
		Assert.Equal(IAP.purchaseSku[(int)IAP.PurchaseID.GOLD_01], BillingStandIn.LastPayCode);
		Assert.Equal(IAP.PurchaseState.PURCHASE_FAILED, IAP.instance.purchaseState);
		Assert.Equal(LocMgr.GetText("#PURCHASE_FAILED"), DialogText());
		Assert.Equal(120, profile.GetCoins());

		TapAccept();
		RunSeconds(1f);

		Assert.Null(GlobalObj.instance.dialog);
		Assert.Equal(IAP.PurchaseState.NONE, IAP.instance.purchaseState);
		Assert.Equal(120, profile.GetCoins());
		Assert.Equal(multiplier, profile.goldMultiplier);

		// The same path with a test's own "paid" answer credits the pack.
		BillingStandIn.AnswerPaidForTests = true;
		try
		{
			shop.StartCoroutine(shop.OnBuyGold((int)IAP.PurchaseID.GOLD_01, null));
			RunSeconds(1f);
		}
		finally
		{
			BillingStandIn.AnswerPaidForTests = false;
		}
		Assert.Equal(120 + ConstData.instance.GetGoldData((int)IAP.PurchaseID.GOLD_01).GetGoldAmount(), profile.GetCoins());
		Assert.Equal(IAP.PurchaseState.NONE, IAP.instance.purchaseState);
		Assert.Null(GlobalObj.instance.dialog);
		Assert.Empty(EngineHost.Errors);
	}

	// The carrier SDK's binding object that IAP makes at boot outlives a level load, so a gold pack
	// bought after one still gets its answer, and the shop lets the back button work again.
	[Fact]
	public void AGoldPackBoughtAfterALevelLoadStillGetsTheBillingServicesAnswer()
	{
		GlobalObj.instance.dialogPrefab = CreateDialogPrefab();
		Profile profile = SaveData.instance.CurrentProfile();
		profile.SetCoins(120);
		GlobalObj.instance.LoadStageSelect();
		RunUntil(() => Application.loadedLevelName == GlobalObj.instance.GetStageSelectLevelName(), 10f);
		RunSeconds(1f);
		int requests = BillingStandIn.RequestCount;
		Shop shop = new GameObject("Shop").AddComponent<Shop>();
		shop.SetShopMode(ShopMode.GOLD_MODE);

		shop.StartCoroutine(shop.OnBuyGold((int)IAP.PurchaseID.GOLD_02, null));
		RunSeconds(0.5f);

		Assert.Equal(requests + 1, BillingStandIn.RequestCount);
		Assert.Equal(IAP.PurchaseState.PURCHASE_FAILED, IAP.instance.purchaseState);
		Assert.Equal(LocMgr.GetText("#PURCHASE_FAILED"), DialogText());
		TapAccept();
		RunSeconds(1f);

		Assert.Null(GlobalObj.instance.dialog);
		Assert.Equal(IAP.PurchaseState.NONE, IAP.instance.purchaseState);
		Assert.Equal(120, profile.GetCoins());
		EngineHost.SetKey(KeyCode.Escape, true);
		EngineHost.RunFrames(1);
		Assert.True(GlobalObj.instance.BackButtonPressed());
		EngineHost.SetKey(KeyCode.Escape, false);
		Assert.Empty(EngineHost.Errors);
	}

	// ------------------------------------------------------------------ the rock pool

	[Fact]
	public void ARockAVikingTakesFromThePoolGoesBackWhenHeDiesAndIsTakenAgain()
	{
		// The level's pools, which SceneDefs finds by name; the rock pool has one prefab slot per
		// rock type, here only the catapult rock a viking fetches for his vehicle.
		GameObject rockPrefab = EngineHost.CreatePrefab("AirborneRock");
		rockPrefab.AddComponent<Rigidbody>();
		rockPrefab.AddComponent<Rock>().rockType = Rock.RockType.AIRBORNE_ROCK;
		int airborne = (int)Rock.RockType.AIRBORNE_ROCK;
		SwarmItemManager.PrefabItem[] rockSlots = new SwarmItemManager.PrefabItem[airborne + 1];
		rockSlots[airborne] = new SwarmItemManager.PrefabItem { prefab = rockPrefab };
		foreach (string mgrName in SceneDefs.mgrName)
			new GameObject(mgrName).AddComponent<SwarmItemManager>().itemPrefabs =
				mgrName == "RockMgr" ? rockSlots : new SwarmItemManager.PrefabItem[0];

		// The level's singletons on a prefab object, as CombatTests holds them; SceneDefs runs its
		// Awake, the start-up step that finds the pools (its Start needs a whole built level). The
		// ground is baked (flat at y = 0).
		GameObject level = EngineHost.CreatePrefab("Level");
		Fortress.instance = level.AddComponent<Fortress>();
		SceneDefs sceneDefs = level.AddComponent<SceneDefs>();
		sceneDefs.groundLeft = -100;
		sceneDefs.groundRight = 100;
		sceneDefs.rockData = new RockData[0];
		sceneDefs.Awake();
		GameObject vikingAnimMgr = new GameObject("VikingAnimMgr");
		vikingAnimMgr.AddComponent<AnimMgr>().locomotionAnim = new Locomotion[0];
		GlobalObj.instance.vikingAnimMgr = vikingAnimMgr;
		SwarmItemManager rocks = SceneDefs.instance.GetMgr((int)MgrType.ROCK_MGR);
		Assert.Equal("RockMgr", rocks.name);

		Viking first = NewViking(level, 10);
		Viking second = NewViking(level, 12);
		EngineHost.RunFrames(1);

		// A viking reloading his vehicle's catapult fetches a rock from the pool.
		first.SetCarriedRock(Rock.RockType.AIRBORNE_ROCK);
		Rock rock = first.carriedRock;
		Assert.NotNull(rock);
		Assert.Equal(Rock.RockState.FETCHED, rock.state);
		Assert.Equal(1, rocks.GetActiveItemCount(airborne));

		// He is killed: his death gives the rock up (ClearCarriedRock asks for its kill), and the
		// level's next late update (SceneDefs.LateUpdate drives the pools) returns it to the pool.
		Assert.True(first.OnHitCommon(first.armor + 1, Vector3.left, Character.DamageType.STANDARD));
		Assert.False(first.IsAlive());
		Assert.Null(first.carriedRock);
		EngineHost.RunFrames(1);
		SceneDefs.instance.LateUpdate();
		Assert.Equal(0, rocks.GetActiveItemCount(airborne));
		Assert.False(rock.gameObject.activeSelf);

		// The next viking to fetch one gets the same rock back.
		second.SetCarriedRock(Rock.RockType.AIRBORNE_ROCK);
		Assert.Same(rock, second.carriedRock);
		Assert.True(rock.gameObject.activeSelf);
		Assert.Equal(Rock.RockState.FETCHED, rock.state);
		Assert.Equal(1, rocks.GetActiveItemCount(airborne));
		Assert.Empty(EngineHost.Errors);
	}

	// ------------------------------------------------------------------ the level select

	// What LevelSelect.Start finds: the "Handler" it scrolls (its dispatcher passes the tween's
	// callbacks on), and under GUI_Root/Stone the three rows of towers (each with its number) that
	// scroll with it and the two arrows.
	static LevelSelect CreateLevelSelect()
	{
		GameObject handler = new GameObject("Handler");
		handler.AddComponent<LevelSelectHandlerDispatcher>();
		GameObject hud = CreateLevelSelectRows(j => j * 100f, tower => tower.AddComponent<TowerButton>().buttonTag = "LevelSelect");
		PunchOnSelectButton up = Child(hud, "Arrow_Up").AddComponent<PunchOnSelectButton>();
		up.buttonTag = "Scroll";
		up.param = 1;
		PunchOnSelectButton down = Child(hud, "Arrow_Down").AddComponent<PunchOnSelectButton>();
		down.buttonTag = "Scroll";
		down.param = -1;
		GameObject go = new GameObject("LevelSelect");
		go.AddComponent<LevelSelectButtonMgr>();
		return go.AddComponent<LevelSelect>();
	}

	[Fact]
	public void TheLevelSelectScrollsToTheNextRowAndTakesInputAgainWhenTheTweenCallsBack()
	{
		LevelSelect menu = null;
		EngineHost.Build(delegate { menu = CreateLevelSelect(); });
		GameObject handler = GameObject.Find("Handler");
		EngineHost.RunFrames(1);
		LevelSelectButtonMgr buttons = menu.GetComponent<LevelSelectButtonMgr>();
		Assert.Equal(0f, handler.transform.localPosition.y);
		Assert.True(buttons.onSelectEnabled);

		// The down arrow's press (LevelSelectButtonMgr: a "Scroll" button with param -1).
		menu.Scroll(-1);
		Assert.False(buttons.onSelectEnabled);

		// Halfway through the 0.66 s tween the rows are on their way and input is still off.
		RunSeconds(0.33f);
		Assert.InRange(handler.transform.localPosition.y, 1f, 2f * menu.rowHeight);
		Assert.False(buttons.onSelectEnabled);

		// At its end the handler sits on the next row and OnScrollComplete turned input back on.
		RunSeconds(0.5f);
		Assert.Equal(menu.rowHeight, handler.transform.localPosition.y, 3);
		Assert.True(buttons.onSelectEnabled);
		Assert.Equal(1, menu.GetCurrentSlot());
		Assert.Empty(EngineHost.Errors);
	}
}
