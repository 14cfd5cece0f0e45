using UnityEngine;
using Xunit;

// The fortress under attack and its repair, in a level the game loads: from the main menu the start
// example's Boot reaches, GlobalObj.LoadLevel loads a registered level (no briefing) for stage 1,
// level 1. SceneDefs.Start makes the scene ready (Fortress.OnSceneReady, the repair alert GlobalObj
// puts on the HUD's door bar); a warrior placed before the gate joins the SiegeMgr's melee and his
// blows take the door down to the invasion and the defeat; the alert's popup repairs the door for
// gold, or sends the player to the billing service. The scene holds only the objects the level's
// code looks up, with the inspector values it reads: flat baked ground at y = 0, the fortress to
// the right, blank art.
public class FortressJobTests : GameTest
{
	const string Level = "Fortress_Level";

	public override void Dispose()
	{
		BillingStandIn.AnswerPaidForTests = false;
		base.Dispose();
	}

	// ------------------------------------------------------------------ the level

	// The level's scene with a plain SceneDefs, the sling the invasion stops, and the fortress
	// door: its hit and break clips, a renderer to flash. The door can be invaded (inspector value).
	static void CreateLevel()
	{
		CreateLevelScene<SceneDefs>();
		new GameObject("SlingShot").AddComponent<SlingShot>();
		AddFortressDoor("Hit", "Breaks");
	}

	// The repair alert GlobalObj.InitializeFortressRepair puts on the door bar (a collider for its
	// tap, the "Warning" sign it scales), and its gold-or-IAP popup: the "Dialog" text, the gold
	// "Accept" and IAP "Accept_02" buttons with their price texts, the current coins, "Cancel".
	static GameObject CreateRepairAlertPrefab()
	{
		GameObject alert = EngineHost.CreatePrefab("FortressRepairAlert");
		alert.AddComponent<BoxCollider>().size = new Vector3(2f, 2f, 0.5f);
		FortressRepairAlert repair = alert.AddComponent<FortressRepairAlert>();
		Child(alert, "Warning").AddComponent<MeshRenderer>().sharedMaterial = Blank();

		GameObject dialog = EngineHost.CreatePrefab("Dialog_Repair");
		dialog.AddComponent<DestroyUtility>();
		Text(Child(dialog, "Dialog"));
		Child(dialog, "MenuButtonBlocker");
		string[] buttons = { "Accept", "Accept_02", "Cancel" };
		for (int i = 0; i < buttons.Length; i++)
		{
			GameObject go = Child(dialog, buttons[i]);
			go.layer = LayerMask.NameToLayer("DialogButton");
			go.transform.localPosition = new Vector3(3f * i - 3f, -1f, 0f);
			go.AddComponent<Button>().buttonTag = buttons[i];
			go.AddComponent<BoxCollider>().size = new Vector3(2f, 1f, 0.5f);
			go.AddComponent<MeshRenderer>().sharedMaterial = Blank();
		}
		Text(Child(Child(dialog, "Current_Coins"), "Price_Text"));
		Text(Child(dialog.transform.Find("Accept").gameObject, "Price_Text"));
		Text(Child(dialog.transform.Find("Accept_02").gameObject, "Price_Text"));
		repair.hgPrefab = BlockTaps(dialog);
		return alert;
	}

	// The dialog's blocker catches the taps on it (InitDialog puts it on the HUD handle layer), so
	// in a level InputMgr keeps them for the HUD.
	static GameObject BlockTaps(GameObject dialog)
	{
		dialog.transform.Find("MenuButtonBlocker").gameObject.AddComponent<BoxCollider>().size = new Vector3(40f, 40f, 0.1f);
		return dialog;
	}

	// The GlobalObj prefab of a level (no briefing), with the repair alert and the default dialog,
	// the HUD camera facing the spot where dialogs open, the door bar in front of it with the live bar it flashes on a hit.
	// The project's script execution order (Boot's) runs InputMgr first: a dialog's buttons read the
	// HUD finger InputMgr's Update has just released, before GlobalObj's pause button clears the
	// button they share. Then the main menu, and with the first wall upgrade bought, the level for
	// stage 1, level 1, run until its assault runs and its in-game menu has come down.
	public FortressJobTests()
	{
		GlobalObj global = StartLevelGlobalObjPrefab(1, "Start");
		global.fortressRepairPrefab = CreateRepairAlertPrefab();
		global.dialogPrefab = BlockTaps(CreateDialogPrefab());
		GameObject hud = LevelHud(global);
		hud.transform.parent.position = new Vector3(GlobalObj.g_DefDialogPos.x, GlobalObj.g_DefDialogPos.y, 0f);
		GameObject doorBar = hud.transform.Find("InGame/HUD_Door").gameObject;
		doorBar.transform.localPosition = new Vector3(-4f, 2f, 5f);
		Child(doorBar, "Live_Bar").AddComponent<SkinnedMeshRenderer>().sharedMaterial = Blank();
		BuildGame(global, Level, CreateLevel);

		BootToMenu();
		Current().SetLevel((int)Profile.Improvement.WALL_HP, 1);
		PlayLevel(Level, 0, 0);
		RunSeconds(2f);
		Assert.Empty(EngineHost.Errors);
	}

	// A warrior placed in the scene at x, with the clips of his run and of his blows.
	static Viking NewWarrior(float x)
	{
		Viking viking = null;
		EngineHost.Build(delegate {
			GameObject go = new GameObject("Warrior");
			go.transform.position = new Vector3(x, 0, 0);
			Clips(go, 1, "Run", "Attack_01");
			go.AddComponent<CapsuleCollider>();
			viking = go.AddComponent<Viking>();
			viking.vikingType = VikingSpawnPoint.VikingType.SMALL_VIKING;
		});
		return viking;
	}

	// The door's hit points are the profile's: its first wall upgrade (bought before the level).
	static int WallHP()
	{
		return (int)ConstData.instance.improvement[(int)Profile.Improvement.WALL_HP].data[1].value;
	}

	[Fact]
	public void AWarriorsBlowsBreakTheDoorAndTheLevelIsLost()
	{
		Fortress fortress = Fortress.instance;
		Assert.Equal(WallHP(), fortress.GetDoorHP());
		Assert.Same(fortress.transform.Find("SiegeMgr").GetComponent<SiegeMgr>(), fortress.siegeMgr);
		int invasions = Current().GetStat((int)Profile.Stat.INVASION_COUNT);

		// Placed short of the gate, he runs into the siege manager's melee range, joins its melee
		// and strikes the door.
		Viking viking = NewWarrior(FortressX - 5);
		RunSeconds(5f);
		Assert.Equal(Viking.VikingState.MELEE_ATTACK, viking.state);
		Assert.Same(viking, fortress.siegeMgr.siegeViking[0]);
		int hp = fortress.GetDoorHP();
		Assert.InRange(hp, 1, WallHP() - 1);
		Assert.False(fortress.DoorsDestroyed());

		// Blow after blow the door goes down to 0 and breaks: the fortress is invaded, the
		// warrior goes in to loot, and the level turns to its defeat.
		RunUntil(fortress.DoorsDestroyed, 300f);
		Assert.Equal(0, fortress.GetDoorHP());
		Assert.True(fortress.IsInvaded());
		Assert.Equal(AssaultState.END, SceneDefs.instance.assaultState);
		Assert.Equal(invasions + 1, Current().GetStat((int)Profile.Stat.INVASION_COUNT));
		RunSeconds(1f);
		Assert.Equal(Viking.VikingState.LOOTING, viking.state);
		Assert.Empty(EngineHost.Errors);
	}

	static void TapDialogButton(string name)
	{
		Tap(GlobalObj.instance.currentHudCam, GlobalObj.instance.dialog.transform.Find(name).gameObject);
	}

	static string DialogText(string path)
	{
		return GlobalObj.instance.dialog.transform.Find(path).GetComponent<TextMesh>().text;
	}

	// A blow that takes 40 of the door's hit points: the repair alert shows on the next frame.
	static FortressRepairAlert DamageDoor()
	{
		Assert.True(Fortress.instance.OnMeleeHit(40));
		EngineHost.RunFrames(1);
		FortressRepairAlert alert = GlobalObj.instance.fortressRepair;
		Assert.True(alert.IsWarning());
		return alert;
	}

	// The tap on the alert pauses the game under the gold-or-IAP popup, which shows the coins and
	// the price once it has sprung open.
	static void OpenRepairPopup(FortressRepairAlert alert, int coins, int price)
	{
		Tap(GlobalObj.instance.currentHudCam, alert.gameObject);
		Assert.Equal(FortressRepairAlert.FortressRepairAlertState.PRESSED, alert.state);
		Assert.NotNull(GlobalObj.instance.dialog);
		RunSeconds(0.5f);
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal(coins.ToString(), DialogText("Current_Coins/Price_Text"));
		Assert.Equal(string.Format(LocMgr.GetText("#REPAIR_GOLD"), price), DialogText("Accept/Price_Text"));
	}

	// The popup closed, the game runs again and the alert takes taps again.
	static void AssertPopupEnded(FortressRepairAlert alert)
	{
		Assert.Equal(FortressRepairAlert.FortressRepairAlertState.READY, alert.state);
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void TheRepairAlertRepairsTheDoorForGold()
	{
		Fortress fortress = Fortress.instance;
		int fullHP = WallHP();
		int price = ConstData.instance.booster[8].price.GetValue();
		Current().SetCoins(price + 20);

		FortressRepairAlert alert = DamageDoor();
		Assert.Equal(fullHP - 40, fortress.GetDoorHP());
		OpenRepairPopup(alert, price + 20, price);

		// The gold button pays the price and mends the door to the profile's door HP.
		TapDialogButton("Accept");
		Assert.Equal(20, Current().GetCoins());
		Assert.Equal(fullHP, fortress.GetDoorHP());
		Assert.True(fortress.IsImmune());
		Assert.Null(GlobalObj.instance.dialog);
		AssertPopupEnded(alert);
		RunSeconds(1f);
		Assert.False(alert.IsWarning());
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void WithTooFewCoinsTheRepairIsRefusedAndTheIAPButtonAsksTheBillingService()
	{
		Fortress fortress = Fortress.instance;
		int fullHP = WallHP();
		int price = ConstData.instance.booster[8].price.GetValue();
		Current().SetCoins(price - 20);
		FortressRepairAlert alert = DamageDoor();
		OpenRepairPopup(alert, price - 20, price);

		// The gold button takes no tap: nothing is paid, nothing mended, the popup stays.
		TapDialogButton("Accept");
		Assert.NotNull(GlobalObj.instance.dialog);
		Assert.Equal(price - 20, Current().GetCoins());
		Assert.Equal(fullHP - 40, fortress.GetDoorHP());
		Assert.False(alert.OnPayAndRepair());
		Assert.Equal(fullHP - 40, fortress.GetDoorHP());

		// The IAP button asks the billing service for the smallest gold pack that pays the repair;
		// it answers "not paid": an error, no gold, no repair; its OK ends the popup.
		int requests = BillingStandIn.RequestCount;
		TapDialogButton("Accept_02");
		RunSeconds(0.5f);
		Assert.Equal(requests + 1, BillingStandIn.RequestCount);
		Assert.Equal(IAP.purchaseSku[(int)IAP.PurchaseID.GOLD_01], BillingStandIn.LastPayCode);
		Assert.Equal(LocMgr.GetText("#INCORRECT_PURCHASE"), DialogText("Dialog"));
		Assert.Equal(price - 20, Current().GetCoins());
		Assert.Equal(fullHP - 40, fortress.GetDoorHP());
		TapDialogButton("Accept");
		AssertPopupEnded(alert);

		// Paid (a test's own answer), the pack's gold comes in and pays the repair.
		BillingStandIn.AnswerPaidForTests = true;
		OpenRepairPopup(alert, price - 20, price);
		TapDialogButton("Accept_02");
		RunSeconds(0.5f);
		BillingStandIn.AnswerPaidForTests = false;
		int pack = ConstData.instance.GetGoldData((int)IAP.PurchaseID.GOLD_01).GetGoldAmount();
		Assert.Equal(price - 20 + pack - price, Current().GetCoins());
		Assert.Equal(fullHP, fortress.GetDoorHP());
		AssertPopupEnded(alert);
		Assert.Empty(EngineHost.Errors);
	}
}
