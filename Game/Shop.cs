/*
 * Runs an in-game shop overlay. It parents itself under a HUD transform and animates planks, side
 * shields, grass and a background in and out. The player scrolls a recycled column of plank rows
 * and buys upgrades, projectiles, boosters or gold. Initialize must be called first: it finds the
 * four root transforms that most other methods index, starts the entry animations and fills the
 * rows. Each frame, Update refreshes the coin counter, drives the plank state (entry, ready, drag
 * and snap scrolling) and checks whether gold purchases are still possible. State fields for
 * planks, background, grass and mode buttons coordinate the coroutines, and sequence counters let
 * a late coroutine see that it was superseded. OnClose waits for every element to settle before
 * destroying the object.
 */
using System;

[System.Serializable]
public class Shop : UnityEngine.MonoBehaviour
{
	[System.NonSerialized]
	public static Shop instance;
	public UnityEngine.GameObject chainPrefab;
	/// <summary>
	/// SetupPlank picks one with the integer Random.Range(0, Length). Its upper bound is exclusive,
	/// so with two entries index 0 or 1 is chosen.
	/// </summary>
	public UnityEngine.GameObject[] plankPrefab = new UnityEngine.GameObject[2];
	public UnityEngine.GameObject shopItemPrefab;
	
	[System.NonSerialized]
	public static string[] shopTypeName = new string[] {"Endless mode shop", 
														"Career mode shop", 
														"Stage select shop", 
														"Level select shop", 
														"Lobby shop"};
	[System.NonSerialized]
	public static string[] shopModeTag = new string[] {	"Upgrades", 
														"Projectiles", 
														"Boosters", 
														"Gold"};
	[System.NonSerialized]
	public static string[] shopModeCategoryText = new string[4] {"#UPGRADE_CATEGORY", 
																 "#PROJECTILE_CATEGORY", 
																 "#BOOSTER_CATEGORY", 
																 "#GOLD_CATEGORY"};
	[System.NonSerialized]
	public static string[] rootName = new string[] {"ShopMenu_Planks_Pivot/MenuShop",
													"ShopMenu_ShieldsLeft_Pivot/ShopMenu_ShieldsLeft",
													"ShopMenu_Grass_Pivot/ShopMenu_Grass",
													"BG"};
	[System.NonSerialized]
	public static string[] textTypeElement = new string[] {"ShopMenu_ShieldsLeft_Pivot/ShopMenu_ShieldsLeft/Current_Coins/Price_Text",
														   "ShopMenu_ShieldsLeft_Pivot/ShopMenu_ShieldsLeft/Root_MenuPause_joint/Pause_joint/Count",
														   "ShopMenu_ShieldsLeft_Pivot/ShopMenu_ShieldsLeft/Root_MenuPause_joint/Pause_joint/Reload_joint/MenuReturn_joint/Count",
														   "ShopMenu_ShieldsLeft_Pivot/ShopMenu_ShieldsLeft/Root_MenuPause_joint/Pause_joint/Reload_joint/Count"};
	[System.NonSerialized]
	public static float[] textTypeSize = new float[] {4.1f, 4.1f, 4.1f, 4.1f};
	[System.NonSerialized]
	public static float[] textFontSize = new float[] {0.4f, 0.3f, 0.3f, 0.3f};
	[System.NonSerialized]
	public static int[] multiLineCount = new int[] {1, 1, 1, 1};

	/// <summary>
	/// Set by OnClose. ChangeShopMode and InitGrass check it after each wait and stop instead of
	/// animating a shop that is being torn down.
	/// </summary>
	private bool closing = false;
	/// <summary>
	/// Chooses which exit content request OnClose sends; any OnBuy call sets it.
	/// </summary>
	private bool purchaseMade = false;
	/// <summary>
	/// True only while OnBuyGold waits for the store. UpdatePlanks returns early during that time,
	/// so scrolling and row updates pause.
	/// </summary>
	private bool purchaseInProgress = false;

	private ShopType shopType = ShopType.CAREER_MODE_SHOP;

	/// <summary>
	/// Filled from rootName in Initialize; an entry is null when its path is not found.
	/// </summary>
	private UnityEngine.Transform[] root = new UnityEngine.Transform[4];
	private UnityEngine.Transform trans;

	public ShopMode shopMode;

	/// <summary>
	/// An entry stays null when InitTexts can't find its element, and the counter updates skip such
	/// entries.
	/// </summary>
	private ShopTextData[] textData = new ShopTextData[4];

	/// <summary>
	/// SHOW while the show animation plays, then WAIT_FOR_BUTTON. HIDE while hiding, then DISABLED,
	/// which OnClose waits for.
	/// </summary>
	private ShopModeButtonsState shopModeButtonsState = ShopModeButtonsState.DISABLED;
	private ButtonEx[] shopModeButton = new ButtonEx[4];
	/// <summary>
	/// Gold button transform. It is scaled to zero when gold mode is unavailable, and LateUpdate
	/// re-zeroes it every frame once goldEnabled is false.
	/// </summary>
	private UnityEngine.Transform goldTrans;
	private bool goldEnabled = true; // bool controlling if we should allow transition to GOLD_MODE (enabled by default)

	public UnityEngine.Transform planksAnimRoot;
	/// <summary>
	/// Every SetPlankState call bumps the counter below. PlanksIn, PlanksOut and UpdatePlanksIn
	/// store its value before waiting and change state afterwards only if it is unchanged, so the
	/// newest transition wins.
	/// </summary>
	private PlankState planksState = PlankState.IDLE;
	private int planksStateSequenceCounter = 0;
	public float planksAnimTime = 1.0f;
	/// <summary>
	/// InitPlanks adds this to the resting height to get outPlanksHeight, the off-screen height
	/// PlanksIn snaps the column to before playing Appears.
	/// </summary>
	public float planksOutOffset = 18.3f;

	private float inPlanksHeight = 0;
	private float outPlanksHeight = 0;

	private ElementState bgState = ElementState.IDLE;
	/// <summary>
	/// Bumped by each BgAlphaTo call; starting at -1 makes the first fade number 0. Only the newest
	/// fade may return the background to IDLE.
	/// </summary>
	private int bgSequenceNumber = -1;

	private ElementState grassState = ElementState.IDLE;
	/// <summary>
	/// Seconds InitGrass waits before the first GrassIn. The per-blade tween time below is scaled
	/// by the multiplier GrassIn or GrassOut passes.
	/// </summary>
	public float grassDelay = 0.8f;
	public float grassAnimTime = 0.33f;
	public float minGrassDelay = 0.0f;
	public float maxGrassDelay = 0.15f;
	public float grassOffset = 3.5f;

	/// <summary>
	/// InitGrass fills these with each grass child's resting pose ("in") and the same pose lowered
	/// by grassOffset ("out"). They stay null in a level select shop, where grass is disabled and
	/// GrassIn and GrassOut return before using them.
	/// </summary>
	private UnityEngine.Vector3[] initGrassPosIn;
	private UnityEngine.Vector3[] initGrassRotIn;
	
	private UnityEngine.Vector3[] initGrassPosOut;
	private UnityEngine.Vector3[] initGrassRotOut;

	/// <summary>
	/// Last counts shown on the badges. A count is never -1, so the first UpdateShopItemCounters
	/// call always updates all three labels.
	/// </summary>
	private int currentUpgradeCount = -1;
	private int currentProjectileCount = -1;
	private int currentBoosterCount = -1;

	/// <summary>
	/// Last balance written to the coin label. Starting at -1 makes the first UpdateMoneyCounter
	/// call always write it.
	/// </summary>
	private int prevMoney = -1;

	// Row related vars (playable shop grid setup)
	public int shopItemCount; // Total number of shop items
	/// <summary>
	/// Handler distance per slot. GetSlotPos multiplies by it and Pos2Slot divides by it, and the
	/// snap limits, drag scaling and unselect threshold all scale with it.
	/// </summary>
	public float rowHeight = 5.0f; // Height of a shop row
	
	private bool touchInput; // Do we have a touch device?
	
	public int slot; // Current full-row slot <0,N>, 0 = top, N = bottom - 1 (start at the top)
	/// <summary>
	/// OnStopDrag compares this with how far the handler moved, in local handler units, since the
	/// drag started.
	/// </summary>
	public float snapMinDist = 0.65f; // Minimal pixels to scroll event to snap to the nearest slot
	
	/// <summary>
	/// Smoothed absolute per-frame scroll amount; OnStopDrag treats a value above 1 as a flick.
	/// </summary>
	private float meanScrollSpeed; // Scroll speed for the scroll impulse
	
	private bool dragCamera; // Equal to touch (mobile) / mouse down (PC)
	/// <summary>
	/// Input position from the previous ready frame; UpdateMouseDrag takes the vertical difference
	/// from it.
	/// </summary>
	private UnityEngine.Vector2 lastMouse = new UnityEngine.Vector2(0,0);
	
	private UnityEngine.GameObject handlerGo;
	private UnityEngine.Transform handlerTrans; // Scroll box transformation
	
	/// <summary>
	/// UpdateRows moves every row by the handler's change since this value.
	/// </summary>
	private float prevHanlerPos; // Handler position on the last "update"

	public int topRow = 0; // Top visiable row
	/// <summary>
	/// Sized from visibleRowCount when the component is created. Static initializers run before
	/// instance ones, so it gets 8 slots, and later changes to the static do not resize it. Each
	/// entry is one recycled plank row.
	/// </summary>
	private ShopItemData[] rowData = new ShopItemData[visibleRowCount];

	[System.NonSerialized]
	public static int visibleRowCount = 8;
	[System.NonSerialized]
	public static int shopItemsPerRow = 1;
	
	private ShopModeButtonMgr shopButtonMgr;
	private bool disableButtonMgrUpdate = false; // Set to true when a drag unselects the button, reset on DragStop
	
	private float startHandlePos; // handler's starting position for disableDrag
	
	/// <summary>
	/// Scroll2Slot sets it and OnScrollComplete clears it; UpdateMouseDrag ignores input while it
	/// is set.
	/// </summary>
	private bool disableDrag; // Disable drag behavior bool switch

	/// <summary>
	/// Whole pixels of movement since OnStartDrag. UpdateDragPos unselects the pressed button once
	/// this exceeds rowHeight * 0.04 (0.2 at the default height), so a single whole pixel turns a
	/// tap into a drag.
	/// </summary>
	private int draggedPixels; // Did we really drag or just simple tap?
	
	/// <summary>
	/// Scroll reads it; finger or mouse drags are not affected by it.
	/// </summary>
	private bool scrollEnabled = true; // Disabled when open callout -> locks shop Scroll (seems like a hack)
	
	public virtual ShopType GetShopType ()
	{
		return shopType;
	}
	
	public virtual void Awake ()
	{
		// Keeps the first shop as the singleton. A second shop that wakes while one exists leaves
		// instance pointing at the first.
		if(Shop.instance == null) // Initialize singleton
		{
			Shop.instance = this;
		}

		// Setup vars
		touchInput = GlobalObj.ForceGlobalObjCreation().touchInput;
	}

	public virtual void OnDestroy ()
	{
		// Clears the singleton whenever this shop is destroyed, which OnClose does once its
		// animations finish.
		instance = null;
	}

	// Initialize shop
	public virtual void Initialize(ShopType type, ShopMode mode, UnityEngine.Transform hudTrans)
	{
		// Order matters. The mode is stored before InitPlanks because SetupPlanks reads it to
		// count items, and roots are found before buttons, planks and texts, which index them. It
		// first reports the store opening and preloads the no-purchase exit content that OnClose
		// may request.
		UpsightMgr.SendContentRequest("store_open", false);
		UpsightMgr.PreloadContentRequest("store_exit_no_purchase");

		SetShopMode(mode);
		shopType = type;
		trans = transform;
		// Reparents under the HUD and resets the local transform, so the shop sits at the HUD
		// origin wherever it was instantiated.
		trans.parent = hudTrans;
		trans.localPosition = UnityEngine.Vector3.zero;
		trans.localEulerAngles = UnityEngine.Vector3.zero;
		trans.localScale = UnityEngine.Vector3.one;

		// Find root elements by name
		int i;
		// A missing path leaves a null entry; InitPlanks uses root[0] directly.
		for(i = 0; i < rootName.Length; i++) root[i] = trans.Find(rootName[i]);

		InitShopModeButtons();

		InitPlanks();

		// The level select shop shows the fading background instead of grass; every other shop
		// type shows grass and hides the background. A disabled element reports DISABLED, which
		// OnClose accepts as finished.
		if(type == ShopType.LEVEL_SELECT_SHOP)
		{
			EnableGrass(false); // Disable grass in level screen shop

			// Init BG
			InitBg();
		}
		else
		{
			EnableBg(false); // Disable loading screen BG in other shops

			// Enable and setup grass
			StartCoroutine_Auto(InitGrass());
		}

		SetShopMode(mode); // Set current shop mode (or fallback if invalid)

		// HACK FIX:
		if(shopModeButton[(int)mode] != null) shopModeButton[(int)mode].HighlightButton(true);

		InitTexts();
	}

	/// <summary>
	/// For each text path that exists, wraps the element with its size, font size and line count.
	/// It then refreshes the coin and item counters so they show current values at once.
	/// </summary>
	public virtual void InitTexts ()
	{
		int i;
		for(i = 0; i < textTypeElement.Length; i++)
		{
			UnityEngine.Transform element = trans.Find(textTypeElement[i]);
			if(element != null) textData[i] = new ShopTextData(element, textTypeSize[i], textFontSize[i], multiLineCount[i]);
		}

		UpdateMoneyCounter();

		UpdateShopItemCounters();
	}

	/// <summary>
	/// Only stores the mode. Falling back from an unusable gold mode happens later, in SetupPlanks.
	/// </summary>
	public virtual void SetShopMode (ShopMode mode)
	{
		shopMode = mode;
	}

	// Event called when shop is closing
	public virtual System.Collections.IEnumerator OnClose ()
	{
		// Sends the exit content request that matches whether anything was bought and sets
		// closing. It then starts every exit at once: background fade, grass drop, planks out at
		// four times speed (0.25 s with the default planksAnimTime) and mode buttons hiding.
		UpsightMgr.SendContentRequest(purchaseMade ? "store_exit" : "store_exit_no_purchase", false);

		closing = true;

		BgOut();
		GrassOut();
		StartCoroutine_Auto(PlanksOut(4.0f));
		StartCoroutine_Auto(HideShopModeButtons());

		// Polls each frame until all four have settled. Background and grass count as settled when
		// IDLE or DISABLED, planks only when IDLE, and buttons only when DISABLED. The GameObject
		// is destroyed only after this loop exits.
		while(bgState != ElementState.IDLE && bgState != ElementState.DISABLED
			  || grassState != ElementState.IDLE && grassState != ElementState.DISABLED
			  || planksState != PlankState.IDLE
			  || shopModeButtonsState != ShopModeButtonsState.DISABLED)
		{
			yield return null;
		}

		// Destory itself
		UnityEngine.Object.Destroy(gameObject);
	}

	// Shop mode buttons
	public virtual void InitShopModeButtons ()
	{
		// Reuses a ShopModeButtonMgr already on the object or adds one. Init is called only on a
		// freshly added manager.
		shopButtonMgr = gameObject.GetComponent(typeof(ShopModeButtonMgr)) as ShopModeButtonMgr;
		if(shopButtonMgr == null)
		{
			shopButtonMgr = gameObject.AddComponent(typeof(ShopModeButtonMgr)) as ShopModeButtonMgr;
			if(shopButtonMgr != null) shopButtonMgr.Init(this);
		}

		UnityEngine.Transform buttonRoot = root[1];
		// A tag that is not found leaves that slot null; Initialize checks for null before
		// highlighting.
		for(int i = 0; i < shopModeTag.Length; i++) shopModeButton[i] = ButtonExMgr.FindButtonInHierarchy(buttonRoot, shopModeTag[i]);

		goldTrans = trans.Find("ShopMenu_ShieldsLeft_Pivot/ShopMenu_ShieldsLeft/Root_MenuPause_joint/Pause_joint/Reload_joint/MenuReturn_joint/Shop_joint");

		// Runs after goldTrans is found because the unavailable branch scales it.
		SetupGoldButton();

		StartCoroutine_Auto(ShowShopModeButtons());
	}

	// Get the correct gold button state
	private GoldButtonState GetGoldButtonState() {
		// UNAVAILABLE if gold was disabled locally, the level auto-updates, purchases are
		// unavailable, or the store reports purchases disabled. Otherwise READY when the store is
		// ready, and AVAILABLE while it is not yet.
		return !goldEnabled || ConstData.instance.levelAutoUpdate || !IAP.PurchasesAvailable() || IAP.instance.PurchasesDisabled() ? 
				GoldButtonState.UNAVAILABLE : IAP.instance.Ready() ? 
				GoldButtonState.READY : GoldButtonState.AVAILABLE;
	}

	// Disable gold mode
	public virtual void DisableGoldMode ()
	{
		// One-way: no method of this class sets goldEnabled back to true. Disables the gold button
		// and shrinks its transform to zero over planksAnimTime; LateUpdate then holds it at zero.
		if(goldEnabled)
		{
			goldEnabled = false;

			if(shopModeButton[3] != null) shopModeButton[3].buttonEnabled = false; // Disable gold button

			if(goldTrans != null)
			{
				iTween.ScaleTo(goldTrans.gameObject, new Boo.Lang.Hash() {{"x", 0}, {"y", 0}, {"z", 0}, {"time", planksAnimTime}, {"easeType", "easeOutBack"}, {"islocal", true}});
			}
		}
	}

	// Enable gold shop button
	public virtual void SetupGoldButton ()
	{
		// AVAILABLE and READY both start store initialisation, but the gold button is enabled only
		// when READY, so a store still initialising shows the button without letting it be
		// pressed. UNAVAILABLE hides the button at once, without the DisableGoldMode tween, and
		// marks gold disabled.
		Shop shop = this;
		GoldButtonState goldButtonState = shop.GetGoldButtonState();

		switch(goldButtonState)
		{
			case GoldButtonState.AVAILABLE:
			case GoldButtonState.READY:
				IAP.instance.Init();
				shopModeButton[3].buttonEnabled = goldButtonState == GoldButtonState.READY;
				break;
			case GoldButtonState.UNAVAILABLE:
				goldTrans.localScale = UnityEngine.Vector3.zero;
				shopModeButton[3].buttonEnabled = false;
				goldEnabled = false;
				break;
			default:
				break;
		}
	}

	// Show shop mode buttons
	public virtual System.Collections.IEnumerator ShowShopModeButtons ()
	{
		// Plays the show animation once per transition. After the clip length the state moves to
		// WAIT_FOR_BUTTON only if nothing switched it to HIDE in the meantime.
		if(shopModeButtonsState != ShopModeButtonsState.SHOW)
		{
			shopModeButtonsState = ShopModeButtonsState.SHOW;

			if(root[1] != null)
			{
				root[1].animation.Play("ShowMenuNOLoop");

				yield return new UnityEngine.WaitForSeconds(root[1].animation["ShowMenuNOLoop"].length);

				if(shopModeButtonsState == ShopModeButtonsState.SHOW) shopModeButtonsState = ShopModeButtonsState.WAIT_FOR_BUTTON;
			}
		}
	}

	// Hide shop mode buttons
	public virtual System.Collections.IEnumerator HideShopModeButtons ()
	{
		// Stops any tween on the shields root and raises it one local unit in 0.5 s while HideMenu
		// plays. It marks DISABLED after the shorter of the clip length and 0.5 s, unless a show
		// began in between.
		if(shopModeButtonsState != ShopModeButtonsState.HIDE)
		{
			shopModeButtonsState = ShopModeButtonsState.HIDE;

			UnityEngine.Transform rootTrans = root[1];
			if(rootTrans != null)
			{
				float animDuration = rootTrans.animation["HideMenu"].length;

				// Share movement with #ShowMenu
				iTween.Stop(rootTrans.gameObject);
				iTween.MoveTo(rootTrans.gameObject, new Boo.Lang.Hash() {{"y", rootTrans.localPosition.y + 1.0f},
																		 {"time", 0.5f},
																		 {"easeType", "easeOutBack"}, 
																		 {"islocal", true}});

				root[1].animation.Play("HideMenu");

				yield return new UnityEngine.WaitForSeconds(UnityEngine.Mathf.Min(animDuration, 0.5f));

				if(shopModeButtonsState == ShopModeButtonsState.HIDE) shopModeButtonsState = ShopModeButtonsState.DISABLED;
			}
		}
	}

	// Change shop mode
	public virtual System.Collections.IEnumerator ChangeShopMode (ShopMode newShopMode, int buttonIndex)
	{
		// Does nothing when already in the requested mode, and refuses gold unless its state is
		// READY. The new mode is stored before the planks leave, so SetupPlanks counts the right
		// items. The previous mode is passed as the fallback SetupPlanks uses if gold turns out
		// unusable.
		if(shopMode != newShopMode) // Changing mode
		{
			// Restrict shop mode target to gold mode
			if(newShopMode == ShopMode.GOLD_MODE && GetGoldButtonState() != GoldButtonState.READY) yield break;

			// Highlight button
			shopButtonMgr.SetHighlighted(buttonIndex);

			ShopMode prevShopMode = shopMode;

			// From IN or READY the planks are sent out at double speed (0.5 s by default) and the
			// coroutine waits for IDLE. From OUT it only waits for the running exit, and from
			// other states it goes straight to rebuilding. Each wait aborts once the shop starts
			// closing.
			switch(planksState)
			{
				case PlankState.IN:
				case PlankState.READY:
					shopMode = newShopMode;
					StartCoroutine_Auto(PlanksOut(2.0f));

					while(planksState != PlankState.IDLE)
					{
						yield return null;
						if(closing) yield break;
					}
					break;
				case PlankState.OUT:
					shopMode = newShopMode;

					while(planksState != PlankState.IDLE)
					{
						yield return null;
						if(closing) yield break;
					}
					break;
				default:
					break;
			}

			// Awaited because, in gold mode, SetupPlanks may block on a running purchase. The
			// planks come back in only after the rows hold the new mode's items.
			yield return StartCoroutine(SetupPlanks(prevShopMode));
			if(closing) yield break; // Make sure we are not closing
			StartCoroutine_Auto(PlanksIn());
		}
	}

	/// <summary>
	/// Each mode callback starts ChangeShopMode with the pressed button's index, which
	/// ChangeShopMode highlights in the button manager.
	/// </summary>
	public virtual void OnImprovementMode(ButtonEx button)
	{
		StartCoroutine_Auto(ChangeShopMode(ShopMode.UPGRADE_MODE, button.buttonIndex));
	}
	
	public virtual void OnProjectileMode(ButtonEx button)
	{
		StartCoroutine_Auto(ChangeShopMode(ShopMode.PROJECTILE_MODE, button.buttonIndex));
	}
	
	public virtual void OnBoosterMode(ButtonEx button)
	{
		StartCoroutine_Auto(ChangeShopMode(ShopMode.BOOSTER_MODE, button.buttonIndex));
	}
	
	public virtual void OnGoldMode(ButtonEx button)
	{
		StartCoroutine_Auto(ChangeShopMode(ShopMode.GOLD_MODE, button.buttonIndex));
	}

	// Shop ready to use?
	public virtual bool IsReady ()
	{
		// The planks reach READY either when Appears finishes or when input cuts it short in
		// UpdatePlanksIn.
		return planksState == PlankState.READY;
	}

	// Init planks
	public virtual void InitPlanks ()
	{
		// Records the resting height and derives the off-screen start height. It then builds rows
		// for the current mode, falling back to upgrades if gold can't be used, and starts the
		// entry animation. SetupPlanks runs as a coroutine, so PlanksIn can start before it
		// finishes when it waits on a gold purchase.
		UnityEngine.Transform planksRoot = root[0];

		SetPlankState(PlankState.IDLE);

		inPlanksHeight = planksRoot.localPosition.y;
		outPlanksHeight = inPlanksHeight + planksOutOffset;

		SetupPlanks();
		StartCoroutine_Auto(PlanksIn());
	}

	/// <summary>
	/// Instantiates a random plank prefab under plankRoot with an integer z tilt from -5 to 4
	/// degrees. It optionally hangs a chain prefab on whichever of Plank_Chain_L and Plank_Chain_R
	/// exist, then puts a shop item prefab on the plank turned 180 degrees about y. The shop item
	/// object is returned.
	/// </summary>
	public virtual UnityEngine.GameObject SetupPlank(UnityEngine.Transform plankRoot, bool chains)
	{
		int i;
		
		int plankNum = UnityEngine.Random.Range(0, plankPrefab.Length);
		UnityEngine.GameObject plankParent = null;
		UnityEngine.Transform plankParentTrans = null;
		plankParent = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(plankPrefab[plankNum]);
		if(plankParent != null)
		{
			plankParentTrans = plankParent.transform;
			plankParentTrans.parent = plankRoot;
			plankParentTrans.localPosition = UnityEngine.Vector3.zero;
			plankParentTrans.localEulerAngles = new UnityEngine.Vector3(0, 0, UnityEngine.Random.Range(-5, 5));
		}

		// Setup chains
		if(chains)
		{
			UnityEngine.Transform chainRootTrans = null;
			string[] chainRootNames = {"Plank_Chain_L", "Plank_Chain_R"};
			for(i = 0; i < chainRootNames.Length; i++)
			{
				chainRootTrans = plankRoot.Find(chainRootNames[i]);
				if(chainRootTrans != null)
				{
					plankParent = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(chainPrefab);
					if(plankParent != null)
					{
						plankParent.transform.parent = chainRootTrans;
						plankParent.transform.localPosition = UnityEngine.Vector3.zero;
						plankParent.transform.localEulerAngles = UnityEngine.Vector3.zero;
					}
				}
			}
		}

		// Setup shop item
		plankParent = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(shopItemPrefab);
		if(plankParent != null)
		{
			plankParent.transform.parent = plankParentTrans;
			plankParent.transform.localPosition = UnityEngine.Vector3.zero;
			plankParent.transform.localEulerAngles = new UnityEngine.Vector3(0, 180, 0);
		}

		return plankParent;
	}

	// Set plank state (sequence?)
	public virtual void SetPlankState (PlankState state)
	{
		// Any call, even one that sets the same state, bumps the counter and so invalidates waits
		// started earlier.
		planksState = state;
		planksStateSequenceCounter++;
	}

	// Planks in animation
	public virtual System.Collections.IEnumerator PlanksIn ()
	{
		// Ignored while already IN. Snaps the column to the off-screen height, plays Appears at
		// once with the show sound, and after the clip length moves to READY unless another
		// transition happened. Example: PlanksIn records counter 5, then a mode change calls
		// PlanksOut and the counter becomes 6; when Appears ends PlanksIn sees 6 and leaves the
		// state alone.
		if(planksState != PlankState.IN)
		{
			SetPlankState(PlankState.IN);
			int sequenceNumber = planksStateSequenceCounter;

			UnityEngine.Transform planksRoot = root[0];

			// Lock in
			planksRoot.localPosition = new UnityEngine.Vector3(planksRoot.localPosition.x, outPlanksHeight, planksRoot.localPosition.z);
			
			// Appears
			planksRoot.animation.CrossFadeQueued("Appears", 0, UnityEngine.QueueMode.PlayNow, UnityEngine.PlayMode.StopSameLayer);
			AudioMgr.instance.PlayClip(SoundType.SHOP_SHOW);

			// Wait to finish animation
			yield return new UnityEngine.WaitForSeconds(planksRoot.animation["Appears"].clip.length);

			// Make sure we did not enter out etc
			if(planksState == PlankState.IN && sequenceNumber == planksStateSequenceCounter) StartPlanksReady();
		}
	}

	// Planks out animation
	public virtual System.Collections.IEnumerator PlanksOut (float speedMult)
	{
		// Ignored while already OUT. Tweens the column to local y 54, waits the returned tween
		// time, then goes IDLE if still current. ChangeShopMode and OnClose wait for that IDLE.
		if(planksState != PlankState.OUT)
		{
			SetPlankState(PlankState.OUT);
			int sequenceNumber = planksStateSequenceCounter;

			// Move Out
			yield return new UnityEngine.WaitForSeconds(PlanksMove(54, speedMult));

			// Make sure we did not enter out etc
			if(planksState == PlankState.OUT && sequenceNumber == planksStateSequenceCounter) StartPlanksIdle();
		}
	}

	// Planks move
	public virtual float PlanksMove (float targetHeight, float timeMult)
	{
		// Plays the hide sound, replaces any running tween on the plank root and eases to
		// targetHeight in planksAnimTime / timeMult seconds, for example 1.0 / 2 = 0.5 s. The same
		// duration is returned so callers can wait for the tween.
		AudioMgr.instance.PlayClip(SoundType.SHOP_HIDE);

		UnityEngine.GameObject rootGo = root[0].gameObject;

		iTween.Stop(rootGo);
		iTween.MoveTo(rootGo, new Boo.Lang.Hash() {{"y", targetHeight},
												   {"time", planksAnimTime * (1.0f / timeMult)},
													{"easeType", "easeInBack"}, 
												   {"islocal", true}});

		return (planksAnimTime * (1.0f / timeMult));
	}

	// Start planks to idle state
	public virtual void StartPlanksIdle ()
	{
		SetPlankState(PlankState.IDLE);
	}

	// Start planks ready state
	public virtual void StartPlanksReady ()
	{
		// READY is the only state in which UpdatePlanks runs input handling and row scrolling.
		SetPlankState(PlankState.READY);
	}

	// Init BG
	public virtual void InitBg ()
	{
		// Enables the background, sets its material alpha to zero and fades it in, so it starts
		// transparent. Without a Renderer the background stays enabled and IDLE, with no fade.
		EnableBg(true);

		UnityEngine.Renderer bgRenderer = root[3].gameObject.GetComponent(typeof(UnityEngine.Renderer)) as UnityEngine.Renderer;
		if(bgRenderer)
		{
			UnityEngine.Color color = bgRenderer.material.color;
			color.a = 0;
			bgRenderer.material.color = color;
			
			BgIn();
		}
	}

	// Enable bg
	public virtual void EnableBg (bool b)
	{
		// DISABLED makes BgIn, BgOut, BgAlphaTo and BgStopTween return at once, and IDLE re-arms
		// them. The state changes even when root[3] is null.
		bgState = b ? ElementState.IDLE : ElementState.DISABLED;
		if(root[3] != null) root[3].gameObject.SetActive(b);
	}

	// Stop all BG tweens
	public virtual void BgStopTween ()
	{
		// Stops tweens on the background's children; the fades themselves run on the background
		// object.
		if(bgState == ElementState.DISABLED) return; // Ignore if we are disabled

		int i;
		UnityEngine.Transform bgRoot = root[3];
		for(i = 0; i < bgRoot.childCount; i++) iTween.Stop(bgRoot.GetChild(i).gameObject);
	}

	// BG in
	public virtual void BgIn ()
	{
		// Fades to 0.75 alpha unless already fading in. The state stays IN until BgAlphaTo
		// finishes.
		if(bgState == ElementState.DISABLED) return; // Ignore if we are disabled

		if(bgState != ElementState.IN)
		{
			bgState = ElementState.IN;

			StartCoroutine_Auto(BgAlphaTo(0.75f));
		}
	}

	// BG out
	public virtual void BgOut ()
	{
		// Fades to transparent; OnClose waits for the IDLE that BgAlphaTo sets afterwards.
		if(bgState == ElementState.DISABLED) return; // Ignore if we are disabled

		if(bgState != ElementState.OUT)
		{
			bgState = ElementState.OUT;

			StartCoroutine_Auto(BgAlphaTo(0));
		}
	}

	// Set BG alpha to targetAlpha
	public virtual System.Collections.IEnumerator BgAlphaTo (float targetAlpha)
	{
		// Each call bumps the sequence and replaces running tweens on the background with a 0.33 s
		// alpha tween that ignores time scale. After 0.33 s the state goes IDLE only if no later
		// fade started, so after BgIn quickly followed by BgOut only the out fade can finish the
		// state.
		if(bgState == ElementState.DISABLED) yield break; // Ignore if we are disabled

		var alphaTime = 0.33f;

		// Extend sequence (interrupt all BG animations) and remeber the state
		bgSequenceNumber++;
		int currentSequenceNumber = bgSequenceNumber;

		// Fade BG
		var go = root[3].gameObject;
		iTween.Stop(go);
		iTween.ColorTo(go, new Boo.Lang.Hash() {{"a", targetAlpha},
												{"name", "FadeinLoading"}, 
												{"time", alphaTime}, 
												{"ignoretimescale", true}});
		
		yield return new UnityEngine.WaitForSeconds(alphaTime);

		if(currentSequenceNumber == bgSequenceNumber)
		{
			bgState = ElementState.IDLE;
		}
	}

	// Init grass
	public virtual System.Collections.IEnumerator InitGrass ()
	{
		// Records each grass child's resting position and rotation, derives an out position
		// grassOffset lower (3.5 by default), and moves every child down there at once. After
		// grassDelay it raises them with GrassIn, unless the shop is already closing.
		int i;

		UnityEngine.Transform grassRoot = root[2];
		int grassCount = grassRoot.childCount;

		initGrassPosIn = new UnityEngine.Vector3[grassCount];
		initGrassRotIn = new UnityEngine.Vector3[grassCount];

		initGrassPosOut = new UnityEngine.Vector3[grassCount];
		initGrassRotOut = new UnityEngine.Vector3[grassCount];

		for(i = 0; i < grassCount; i++)
		{
			initGrassPosIn[i] = grassRoot.GetChild(i).localPosition;
			initGrassRotIn[i] = grassRoot.GetChild(i).localEulerAngles;

			initGrassPosOut[i] = new UnityEngine.Vector3(initGrassPosIn[i].x, initGrassPosIn[i].y - grassOffset, initGrassPosIn[i].z);
			initGrassRotOut[i] = initGrassRotIn[i];

			grassRoot.GetChild(i).localPosition = initGrassPosOut[i];
			grassRoot.GetChild(i).localEulerAngles = initGrassRotOut[i];
		}

		grassState = ElementState.IDLE;

		yield return new UnityEngine.WaitForSeconds(grassDelay);

		if(closing) yield break; // Make sure we are not closing

		GrassIn();
	}

	// Enable grass
	public virtual void EnableGrass (bool b)
	{
		// Same DISABLED/IDLE switch as EnableBg: DISABLED makes every grass method return at once.
		grassState = b ? ElementState.IDLE : ElementState.DISABLED;
		if(root[2] != null) root[2].gameObject.SetActive(b);
	}

	// Stop grass tweens
	public virtual void GrassStopTween ()
	{
		// Stops the tweens on each grass child.
		if(grassState == ElementState.DISABLED) return; // Ignore if we are disabled

		int i;
		UnityEngine.Transform grassRoot = root[2];
		for(i = 0; i < grassRoot.childCount; i++) iTween.Stop(grassRoot.GetChild(i).gameObject);
	}

	// Grass in
	public virtual void GrassIn ()
	{
		// Raises the grass to its resting positions at multiplier 1: 0.33 s per blade, with gaps
		// of up to 0.15 s between blade starts.
		if(grassState == ElementState.DISABLED) return; // Ignore if we are disabled

		if(grassState != ElementState.IN)
		{
			grassState = ElementState.IN;
			StartCoroutine_Auto(GrassMoveTo(initGrassPosIn, initGrassRotIn, 1.0f));
		}
	}

	// Grass out
	public virtual void GrassOut ()
	{
		// Lowers the grass at multiplier 5.5. Each blade's tween lasts 0.33 × 5.5 ≈ 1.8 s, and
		// gaps between starts shrink to at most 0.15 / 5.5 ≈ 0.027 s.
		if(grassState == ElementState.DISABLED) return; // Ignore if we are disabled

		if(grassState != ElementState.OUT)
		{
			grassState = ElementState.OUT;
			StartCoroutine_Auto(GrassMoveTo(initGrassPosOut, initGrassRotOut, 5.5f));
		}
	}

	// Move grass to given positions
	public virtual System.Collections.IEnumerator GrassMoveTo (UnityEngine.Vector3[] grassPos, System.Object grassRot, float timeMultipler)
	{
		// Tweens only the local y of each grass child, in a random order, with a random pause
		// between starts. The state returns to IDLE at the end.
		if(grassState == ElementState.DISABLED) yield break; // Ignore if we are disabled

		int i;
		
		UnityEngine.Transform grassRoot = root[2];
        int grassCount = grassRoot.childCount;

		// Shuffle moving targets
		int[] grassShuffle = new int[grassCount];
		// An identity permutation that is then shuffled, so each child is started exactly once in
		// random order.
		for(i = 0; i < grassCount; i++) grassShuffle[i] = i;
		Util.RandomizeBuiltinArray(grassShuffle);

		for(i = 0; i < grassCount; i++)
		{
			int index = grassShuffle[i];
			
			iTween.Stop(grassRoot.GetChild(index).gameObject);
			iTween.MoveTo(grassRoot.GetChild(index).gameObject, 
				new Boo.Lang.Hash() {{"y", grassPos[index].y},
									 {"time", grassAnimTime * timeMultipler},
									 {"easeType", "easeOutBack"}, 
									 {"islocal", true}});

			// No pause follows the last blade. Between the others the pause is a random value in
			// [minGrassDelay, maxGrassDelay] divided by the multiplier.
			if(i == grassCount - 1)
			{
				break;
			}
			else
			{
				yield return new UnityEngine.WaitForSeconds(UnityEngine.Random.Range(minGrassDelay, maxGrassDelay) * 1.0f/timeMultipler);
			}
		}

		// After a final wait of grassAnimTime / multiplier the state returns to IDLE, which is
		// what OnClose polls for.
		yield return new UnityEngine.WaitForSeconds(grassAnimTime * 1.0f/timeMultipler);

		grassState = ElementState.IDLE;
	}

	/// <summary>
	/// Runs every frame: the coin label refresh (one comparison when the balance is unchanged),
	/// plank state and input, and the gold availability check.
	/// </summary>
	public virtual void Update() {
		// Update money
		UpdateMoneyCounter();

		// Update planks
		UpdatePlanks();

		// Update IAP state
		UpdateIAPState();
	}

	// Periodically check IAP state and if required, disable gold mode
	public virtual void UpdateIAPState() {
		// Once the store reports failure or disabled purchases, gold mode is switched off for
		// good; after that the goldEnabled test skips the store queries.
		if(goldEnabled) if(IAP.instance.StateFailed() || IAP.instance.PurchasesDisabled()) DisableGoldMode();
	}

	// Called on LateUpdate
	public virtual void LateUpdate() {
		// Early out
		if(goldEnabled || !goldTrans) return;

		// LateUpdate runs after Update and animation evaluation, so zeroing the scale here
		// overrides any scale set earlier in the frame while gold is disabled. It returns early
		// while gold is enabled or goldTrans is missing.
		goldTrans.localScale = UnityEngine.Vector3.zero;
	}

	/// <summary>
	/// Handles a shop item's buy button. It marks that a purchase happened, so OnClose reports a
	/// purchase exit, and preloads that exit content. It plays the button sound, performs the
	/// purchase for the current mode and logs an OnBuy event with category, item, player level and
	/// shop type. Finally it refreshes every visible item.
	/// </summary>
	public virtual void OnBuy(int buttonIndex, ButtonEx button)
	{
		purchaseMade = true;
		UpsightMgr.PreloadContentRequest("store_exit");

		var metadata = new System.Collections.Generic.Dictionary<string, string>();
		Profile profile = SaveData.instance.CurrentProfile();

		AudioMgr.instance.PlayClip(SoundType.SHOP_BUTTON);

		switch(shopMode)
		{
			case ShopMode.UPGRADE_MODE:
				SaveData.instance.OnPurchase();

				metadata.Add("Category", "Upgrade");

				// The next purchase is looked up before OnBuyUpgrade applies it, so the logged
				// item is the one being bought, not the one after it.
				int upgradeImprovementIndex = ConstData.instance.improvementShop[buttonIndex].FindNextPurchase();
				if(upgradeImprovementIndex >= 0) { 
					ConstData.ImprovementPurchaseData.ImprovementPurchaseID id = ConstData.instance.improvementShop[buttonIndex].GetPurchase(upgradeImprovementIndex);
					metadata.Add("Item", ConstData.instance.improvement[(int)id.improvement].name);
				}

				OnBuyUpgrade(buttonIndex);
				UpdateMoneyCounter();
				ButtonOnBuy(buttonIndex, button);
				break;
			case ShopMode.PROJECTILE_MODE:
				SaveData.instance.OnPurchase();

				metadata.Add("Category", "Projectile");
				metadata.Add("Item", ConstData.instance.projectile[buttonIndex].name);

				OnBuyProjectile(buttonIndex);
				UpdateMoneyCounter();
				ButtonOnBuy(buttonIndex, button);
				break;
			case ShopMode.BOOSTER_MODE:
				SaveData.instance.OnPurchase();

				metadata.Add("Category", "Booster");
				metadata.Add("Item", ConstData.instance.booster[buttonIndex].name);

				OnBuyBooster(buttonIndex);
				UpdateMoneyCounter();
				ButtonOnBuy(buttonIndex, button);
				break;
			// Gold only starts the store coroutine. The event is logged and the items refreshed
			// right away, before the store answers.
			case ShopMode.GOLD_MODE:
				metadata.Add("Category", "Gold");
				metadata.Add("Item", ConstData.instance.GetGoldData(buttonIndex).name);

				StartCoroutine_Auto(OnBuyGold(buttonIndex, button));
				break;
		}

		metadata.Add("Level", profile.GetPlayerLevel().ToString());
		metadata.Add("ShopType", shopTypeName[(int)shopType]);
		GenericEvent.LogEvent("OnBuy", metadata);

		UpdateShopItemBuyState();
	}

	// Find and "process" correct shop item button
	public virtual void ButtonOnBuy(int buttonIndex, ButtonEx button)
	{
		// Scans the visible rows for the item whose price button is the pressed one and lets that
		// item react; the first match returns. A null button matches nothing.
		int i, j;
		for(i = 0; i < visibleRowCount; i++)
		{
			for(j = 0; j < shopItemsPerRow; j++)
			{
				if(button && button == rowData[i].shopItem[j].GetPriceButton())
				{
					rowData[i].shopItem[j].OnBuy(buttonIndex);					
					return;
				}
			}
		}
	}

	// Update money counter
	public virtual void UpdateMoneyCounter ()
	{
		// Rewrites the label and punches the text and its parent only when the balance differs
		// from prevMoney. Example: prevMoney 120 and a 50-coin buy leaves 70; the label changes
		// once, and later frames compare 70 with 70 and do nothing.
		if(textData[0] != null)
		{
			Profile profile = SaveData.instance.CurrentProfile();
			if(profile.GetCoins() != prevMoney)
			{
				prevMoney = profile.GetCoins();
				
				textData[0].SetText(prevMoney.ToString());
				PunchRot(textData[0].main.transform.gameObject);
				PunchRot(textData[0].main.transform.parent.gameObject);
			}
		}
	}

	// Show or hide shop item counter
	public virtual void UpdateShopItemCounter (ShopTextType type, int count)
	{
		// A count of 1 or more shows the badge with the number and punches it from its stored
		// rotation and scale; 0 hides the badge.
		if(textData[(int)type] != null)
		{
			if(count >= 1)
			{
				textData[(int)type].EnableText(true);
				textData[(int)type].SetText(count.ToString());
				PunchRotScale(textData[(int)type].main.transform.gameObject, textData[(int)type].initRot, textData[(int)type].initScale);
			}
			else
			{
				textData[(int)type].EnableText(false);
			}
		}
	}

	// Show or hide shop item counters
	public virtual void UpdateShopItemCounters ()
	{
		// Each category's badge is touched only when its count changed since the last call.
		int count;

		count = CheckBuyableUpgrades();
		if(count != currentUpgradeCount) { currentUpgradeCount = count; UpdateShopItemCounter(ShopTextType.UPGRADE_COUNT, count); }

		count = CheckBuyableProjectiles();
		if(count != currentProjectileCount) { currentProjectileCount = count; UpdateShopItemCounter(ShopTextType.PROJECTILE_COUNT, count); }

		count = CheckBuyableBoosters();
		if(count != currentBoosterCount) { currentBoosterCount = count; UpdateShopItemCounter(ShopTextType.BOOSTER_COUNT, count); }
	}

	// Update shop items
	public virtual void UpdateShopItemBuyState() {
		// Re-evaluates every visible row's buy button, then the category badges and the global
		// item count.
		int i, j;
		for(i = 0; i < visibleRowCount; i++)
		{
			for(j = 0; j < shopItemsPerRow; j++)
			{
				rowData[i].shopItem[j].SetupBuyButtonState();
			}
		}

		UpdateShopItemCounters();

		GlobalObj.instance.UpdateShopItemCount();
	}

	// Buy X improvement
	public virtual void OnBuyUpgrade(int buttonIndex)
	{
		// Finds the improvement's next purchase. Nothing happens if none remains or the constant
		// data check fails. Otherwise it pays that level's price, raises the level, saves, and
		// reports the item as its name plus a two-digit level; level 3 gives the suffix "_03".
		Profile profile = SaveData.instance.CurrentProfile();

		int nextImprovementIndex = ConstData.instance.improvementShop[buttonIndex].FindNextPurchase();
		if(nextImprovementIndex >= 0)
		{
			ConstData.ImprovementPurchaseData.ImprovementPurchaseID id = ConstData.instance.improvementShop[buttonIndex].GetPurchase(nextImprovementIndex);
			if(id != null && ConstData.instance.CheckCRC())
			{
				Profile.ImprovementData.Level improvementData = ConstData.instance.improvement[(int)id.improvement].data[id.level];

				int price = improvementData.GetPrice();

				// Pay for improvement
				profile.Pay(price);

				// Improvement +1
				profile.UpgradeLevel((int)id.improvement, id.level);

				// Save profile data
				SaveData.instance.Save();

				// Send analytic data
				string itemID = ConstData.instance.improvement[(int)id.improvement].name + "_" + id.level.ToString("00");
				Umeng.GA.Buy(itemID, 1, price);
			}
		}
	}

	// Buy projectile level
	public virtual void OnBuyProjectile(int buttonIndex)
	{
		// The next level is the current one plus one and must lie inside the level table. With 5
		// entries (levels 0 to 4), a projectile at level 4 asks for level 5, which is above 4, so
		// nothing is bought.
		Profile profile = SaveData.instance.CurrentProfile();

		int nextUpgradeLevel = (int)profile.projectile[buttonIndex] + 1; // Get next available improvement level
		if(nextUpgradeLevel <= ConstData.instance.projectile[buttonIndex].data.Length - 1 && ConstData.instance.CheckCRC())
		{
			int price = ConstData.instance.projectile[buttonIndex].data[nextUpgradeLevel].GetPrice();

			// Pay for improvement
			profile.Pay(price);
			
			// Improvement +1
			profile.UpgradeProjectileLevel(buttonIndex);
			
			// Save profile data
			SaveData.instance.Save();

			// Send analytic data
			string itemID = ConstData.instance.projectile[buttonIndex].name + "_" + nextUpgradeLevel.ToString("00");
			Umeng.GA.Buy(itemID, 1, price);
		}
	}

	// Buy X booster
	public virtual void OnBuyBooster(int buttonIndex)
	{
		// The booster is added, saved and reported only when Pay returns true.
		if(ConstData.instance.CheckCRC())
		{
			Profile profile = SaveData.instance.CurrentProfile();

			int price = ConstData.instance.booster[buttonIndex].GetPrice();

			if(profile.Pay(price))
			{
				profile.AddBooster(buttonIndex);
				
				// Save profile data
				SaveData.instance.Save();

				// Send analytic data
				Umeng.GA.Buy(ConstData.instance.booster[buttonIndex].name, 1, price);
			}
		}
	}

	// Initiate gold purchase
	public virtual System.Collections.IEnumerator OnBuyGold(int buttonIndex, ButtonEx button)
	{
		// Runs only when gold is READY. It locks the back button and sets purchaseInProgress,
		// which pauses UpdatePlanks, then requests the purchase with buttonIndex cast to a
		// purchase ID. It shows a connecting dialog with no buttons and polls each frame until the
		// store reports the purchase finished.
		Profile currentProfile = SaveData.instance.CurrentProfile();

		if(GetGoldButtonState() == GoldButtonState.READY)
		{
			// Disable back button and mark purchase in progress
			GlobalObj.instance.DisableBackButton(true);
			purchaseInProgress = true;

			// Request IAP purchase
			IAP.instance.RequestBuy((IAP.PurchaseID)buttonIndex);

			// UI feedback
			string finalMsg = LocMgr.GetText("#CONNECTING");
			GlobalObj.instance.InitDialog(finalMsg, DialogButtonConfig.SHOW_NONE);

			while(!IAP.instance.PurchaseFinished()) yield return null;
			
			// A failure replaces the dialog with an accept-only message and waits until it is
			// dismissed; otherwise the matching item plays its buy reaction and the dialog closes.
			// Either way the store is told to finish the purchase before input is unlocked.
			if(IAP.instance.purchaseState == IAP.PurchaseState.FAILED)
			{
				finalMsg = LocMgr.GetText("#PURCHASE_FAILED");
				GlobalObj.instance.ShowDialog(finalMsg, null, null, DialogButtonConfig.SHOW_ACCEPT);
				yield return StartCoroutine(GlobalObj.instance.WaitForDialog());
			}
			else
			{
				ButtonOnBuy(buttonIndex, button);

				GlobalObj.instance.HideDialog();
			}

			IAP.instance.ProcessPurchase(); // Finish IAP state

			// Enable back button and mark purchase end
			purchaseInProgress = false;
			GlobalObj.instance.DisableBackButton(false);
		}
	}

	/// <summary>
	/// Integer division: 1 plus shopItemCount / shopItemsPerRow. With 10 items (13 after
	/// SetupPlanks adds 3) and one item per row this gives 14. SetTargetSlot then clamps to slot 12
	/// and Scroll stops at slot 7.
	/// </summary>
	private int SlotCount()
	{
		return 1 + shopItemCount / shopItemsPerRow;
	}

	// Find first buyable shop item button
	public virtual ShopItemButton FindFirstBuyableItemButton() {
		// Returns the first visible item whose next level, or booster price, fits the current
		// coins; it returns null in gold mode or when nothing fits. Items with a negative param
		// are skipped. Rows are checked in rowData order, which after scrolling need not match
		// their order on screen.
		if(instance.shopMode == ShopMode.GOLD_MODE) return null; // Early out for gold mode

		Profile profile = SaveData.instance.CurrentProfile();
		
		int currentMoney = profile.GetCoins();
		
		ShopItemButton button = null;

		int i, j;
		for(i = 0; i < rowData.Length; i++)
		{
			for(j = 0; j < rowData[i].shopItem.Length; j++)
			{
				button = rowData[i].shopItem[j];
				if(button)
				{
					int param = button.param;
					if(param >= 0)
					{
						bool canBuy;
						int currentLevel, nextLevel;
					
						switch(instance.shopMode)
						{
							case ShopMode.UPGRADE_MODE:
								currentLevel = (int)profile.improvement[param];
								nextLevel = currentLevel + 1;
								canBuy = param < ConstData.instance.improvement.Length && 
										 nextLevel < ConstData.instance.improvement[param].data.Length &&
										 ConstData.instance.improvement[param].data[nextLevel].GetPrice() <= currentMoney;
								break;
							case ShopMode.PROJECTILE_MODE:
								currentLevel = profile.GetProjectileLevel(param);
								nextLevel = currentLevel + 1;
								canBuy = param < ConstData.instance.projectile.Length &&
										 nextLevel < ConstData.instance.projectile[param].data.Length &&
										 ConstData.instance.projectile[param].data[nextLevel].GetPrice() <= currentMoney;
								break;
							case ShopMode.BOOSTER_MODE:
								canBuy = ConstData.instance.booster[param].GetPrice() <= currentMoney;
								break;
							default:
								canBuy = false;
								break;
						}

						if(canBuy) return button;
					}
				}
			}
		}

		return null;
	}
	
	// Find first buyable improvement button
	public virtual ShopItemButton FindFirstBuyableImprovement(Profile.Improvement improvement)
	{
		// Same affordability test as FindFirstBuyableItemButton, but only in upgrade mode and only
		// for items whose param equals the given improvement.
		if(instance.shopMode != ShopMode.UPGRADE_MODE) return null; // Early out for other modes than upgrade
		
		Profile profile = SaveData.instance.CurrentProfile();
		
		int currentMoney = profile.GetCoins();
		
		ShopItemButton button = null;

		int i, j;
		for(i = 0; i < rowData.Length; i++)
		{
			for(j = 0; j < rowData[i].shopItem.Length; j++)
			{
				button = rowData[i].shopItem[j];
				if(button)
				{
					int param = button.param;
					if(param == (int)improvement)
					{
						int currentLevel = (int)profile.improvement[param];
						int nextLevel = currentLevel + 1;
						if(
							param < ConstData.instance.improvement.Length && 
							nextLevel < ConstData.instance.improvement[param].data.Length &&
							ConstData.instance.improvement[param].data[nextLevel].GetPrice() <= currentMoney)
						{
							return button;
						}
					}
				}
			}
		}
		
		return null;
	}
	
	// Setup planks in current mode
	public virtual void SetupPlanks () {
		// Parameterless form used by InitPlanks: rebuilds rows for the current mode, with upgrade
		// mode as the gold fallback, and does not wait for the coroutine.
		StartCoroutine_Auto(SetupPlanks(ShopMode.UPGRADE_MODE));
	}
	
	// Get shop item count
	public virtual int GetShopItemCount() {
		// Item count for the current mode from the constant data; an unknown mode gives 0.
		int itemCount;
		switch(instance.shopMode) {
			case ShopMode.UPGRADE_MODE:
				itemCount = ConstData.instance.GetImprovementShopItemCount();
				break;
			case ShopMode.PROJECTILE_MODE:
				itemCount = ConstData.instance.GetProjectileItemCount();
				break;
			case ShopMode.BOOSTER_MODE:
				itemCount = ConstData.instance.GetBoosterItemCount();
				break;
			case ShopMode.GOLD_MODE:
				itemCount = ConstData.instance.GetGoldItemCount();
				break;
			default:
				itemCount = 0;
				break;
		}
		return itemCount;
	}
	
	// Convert shop item index to purchase index
	public virtual int ShopItem2PurchaseIndex(int slotIndex) {
		// Maps a list position to the index purchases use in the current mode; an unknown mode
		// maps to 0.
		int purchaseIndex;
		switch(instance.shopMode) {
			case ShopMode.UPGRADE_MODE:
				purchaseIndex = ConstData.instance.ComputeImprovementShopIndex(slotIndex);
				break;
			case ShopMode.PROJECTILE_MODE:
				purchaseIndex = ConstData.instance.ComputeProjectileIndex(slotIndex);
				break;
			case ShopMode.BOOSTER_MODE:
				purchaseIndex = ConstData.instance.ComputeBoosterIndex(slotIndex);
				break;
			case ShopMode.GOLD_MODE:
				purchaseIndex = ConstData.instance.ComputeGoldIndex(slotIndex);
				break;
			default:
				purchaseIndex = 0;
				break;
		}

		return purchaseIndex;
	}
	
	// Setup planks
	public virtual System.Collections.IEnumerator SetupPlanks(ShopMode fallbackMode) {
		// Prepares the recycled rows for the current mode. It finds the Handler whose height
		// drives scrolling, settles gold mode, counts items, resets the handler to the top, and
		// gives the eight rows indices 0 to 7.
		int i,j;
		
		UnityEngine.Transform rowRoot = root[0]; // Root path
		
		// Find handler
		handlerTrans = rowRoot.Find("Handler");
		if(!handlerTrans) yield break; // Safety check against badly setuped filling scene
		handlerGo = handlerTrans.gameObject;
		
		// Expensive state check
		if(instance.shopMode == ShopMode.GOLD_MODE) {
			GoldButtonState state = GetGoldButtonState();
			if(state == GoldButtonState.AVAILABLE || state == GoldButtonState.READY) {
				switch(IAP.instance.state) {
					case IAP.State.PURCHASING:
						// UI feedback
						GlobalObj.instance.ShowDialog(LocMgr.GetText("#CONNECTING"), null, null, DialogButtonConfig.SHOW_NONE);
						while(IAP.instance.state == IAP.State.PURCHASING) yield return null;
						UpdateIAPState();
						GlobalObj.instance.HideDialog();
						break;
					case IAP.State.ALLOWED:
						// IAP initializer in progress -> allow overlays
						break;
					case IAP.State.UNALLOWED:
					case IAP.State.FAILED:
					case IAP.State.UNAVAILABLE:
						DisableGoldMode();
						instance.shopMode = fallbackMode;
						break;
					default:
						break;
				}
			}
			else
			{
				DisableGoldMode();
				instance.shopMode = fallbackMode;
			}
		}
		
		shopItemCount = GetShopItemCount();
		// Example: 10 items become 13, so list positions 10 to 12 still get SetIndex instead of
		// the EMPTY state.
		shopItemCount += 3; // Add outer valid items
		
		// Move handler to the top
		topRow = 0;
		handlerTrans.localPosition = new UnityEngine.Vector3(handlerTrans.localPosition.x,
															 topRow * rowHeight,
															 handlerTrans.localPosition.z);
		prevHanlerPos = handlerTrans.localPosition.y; // Temporal value to store value in between update
		
		for(i = 0; i < visibleRowCount; i++)
		{
			// Row data objects persist between calls, so a mode change reuses the same rows and
			// their buttons.
			if(rowData[i] == null) rowData[i] = new ShopItemData();
		
			// Move to the original idle position
			rowData[i].rowIndex = (int)(topRow + i);
			
			// Find row gameObject
			string rowName = "Plank_0" + (i + 1);
			// Row names are "Plank_0" plus i + 1, giving Plank_01 to Plank_08 for eight rows. A
			// row that isn't found keeps a null row and gets no buttons.
			rowData[i].row = rowRoot.Find(rowName);
			
			if(rowData[i].row)
			{		
				// Save row height
				rowData[i].height = rowData[i].row.transform.position.y;
				
				// Setup row item(s)
				for(j = 0; j < shopItemsPerRow; j++)
				{
					UnityEngine.Transform plankMesh = rowData[i].row.Find("Plank_Mesh");
					
					if(plankMesh)
					{
						ShopItemButton shopItemButton = null; // Interactive button
						
						// Try to get from data
						shopItemButton = rowData[i].shopItem[j];
						// Lookup order: the button cached by an earlier setup, then a
						// ShopItemButton on the row itself, and only then a new prefab instance
						// placed under Plank_Mesh.
						if(shopItemButton == null) shopItemButton = rowData[i].row.GetComponent(typeof(ShopItemButton)) as ShopItemButton;
						
						// No button found -> create new and copy data
						if(shopItemButton == null)
						{
							UnityEngine.GameObject go = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(shopItemPrefab);
							if(go != null)
							{
								shopItemButton = go.GetComponent(typeof(ShopItemButton)) as ShopItemButton;
								
								// Fill parent
								go.name = "ShopItemButton";
								go.transform.parent = plankMesh;
								go.transform.localPosition = UnityEngine.Vector3.zero;
								go.transform.localEulerAngles = new UnityEngine.Vector3(0, 180, 0);
							}
						}
							
						
						// Item object found, setup initial position
						if(shopItemButton != null)
						{
							// Sync buttons data
							rowData[i].shopItem[j] = shopItemButton;
							// Stores the item's pose from this setup; UpdateRows copies row 0's or
							// row 2's stored pose onto rows that wrap around.
							rowData[i].shopItemInitPos[j] = new UnityEngine.Vector2(shopItemButton.transform.localPosition.x, shopItemButton.transform.localPosition.y);
							// Next, the item index is (topRow + i) * shopItemsPerRow + j. With
							// topRow 0 and one item per row, row i shows item i, and a row at or
							// past shopItemCount is set EMPTY.
							rowData[i].shopItemInitQuat[j] = shopItemButton.transform.localRotation;

							// Compute shop item index
							int shopItemIndex = (topRow + i) * shopItemsPerRow + j;

							// Initialize shop item
							shopItemButton.Initialize();

							// Setup shop item
							if(shopItemIndex >= shopItemCount)
								shopItemButton.SetState(ShopItemButton.ShopItemButtonState.EMPTY);
							else
								shopItemButton.SetIndex(shopItemIndex);
						}
					}
				}
			}
		}		
	}

	/// <summary>
	/// Started every frame while the planks are IN. A press inside the drag area, or any wheel
	/// movement, cuts Appears short if more than 0.1 s remains: the state becomes IN_ABORT, the
	/// clip cross-fades to Loop over 0.1 s, and 0.11 s later the animation stops and the planks go
	/// READY if nothing else intervened. IN_ABORT also stops PlanksIn from finishing and
	/// UpdatePlanks from starting more copies.
	/// </summary>
	public virtual System.Collections.IEnumerator UpdatePlanksIn() {
		UnityEngine.Transform planksRoot = root[0];

		if(shopButtonMgr.GetInput() && CheckInputInDragArea() || 
		   UnityEngine.Input.GetAxis("Mouse ScrollWheel") != 0) 
		{
			float animLength = planksRoot.animation["Appears"].clip.length;
			float time2End = animLength - planksRoot.animation["Appears"].time;

			if(time2End > 0.1f) {
				SetPlankState(PlankState.IN_ABORT); // Interrupt "in" state
				int sequenceNumber = planksStateSequenceCounter;

				planksRoot.animation.CrossFade("Loop", 0.1f);
				yield return new UnityEngine.WaitForSeconds(0.11f);

				if(planksState == PlankState.IN_ABORT && sequenceNumber == planksStateSequenceCounter)
				{
					planksRoot.animation.Stop();
					StartPlanksReady(); // Enable interactions
				}
			}
		}
	}
	
	/// <summary>
	/// Pauses all plank and button handling during a gold purchase. Button manager updates are
	/// skipped while a drag has unselected a button.
	/// </summary>
	public virtual void UpdatePlanks() {
		// Special case: Do not update planks PURCHASING state
		if(purchaseInProgress) return;
		
		if(!disableButtonMgrUpdate && shopButtonMgr) shopButtonMgr.UpdateButtons(UnityEngine.Time.deltaTime);
		
		switch(planksState)
		{
		case PlankState.IN:
			StartCoroutine_Auto(UpdatePlanksIn()); // Do not wait
			break;
		case PlankState.READY:
			UpdatePlanksReady();
			break;
		}
	}
	
	// Update plank in ready state
	public virtual void UpdatePlanksReady() {
		// Input is handled first, which may move the handler; rows then shift by the handler's
		// change since prevHanlerPos. Storing the new handler height and input position last means
		// the next frame measures only new movement. Touch and mouse share the same path.
		if(touchInput)
			UpdateTouch();
		else
			UpdateMouse();

		UpdateRows();
		
		UpdateWheel();
		
		prevHanlerPos = handlerTrans.localPosition.y; // Save current handle pos since we are updated the row data
		lastMouse = shopButtonMgr.GetInputPos();
	}
	
	public virtual void UpdateWheel() {
	}

	public virtual void UpdateTouch() {
		UpdateMouse();
	}
	
	/// <summary>
	/// While dragging, the handler follows the input; otherwise a press inside the drag area starts
	/// a drag.
	/// </summary>
	public virtual void UpdateMouse() {
		if(dragCamera)
		{
			UpdateMouseDrag();
		}
		else
		{
			if(shopButtonMgr.GetInput() && CheckInputInDragArea()) OnStartDrag();
		}
	}

	// Return true if we are inside shop drag area
	public virtual bool CheckInputInDragArea()
	{
		// Converts the input position to world space through the HUD camera and accepts only a
		// world x between 84 and 109. With no HUD camera every position counts as inside.
		if(GlobalObj.instance.currentHudCam)
		{
			UnityEngine.Vector3 pos = GlobalObj.instance.currentHudCam.ScreenToWorldPoint(shopButtonMgr.GetInputPos());

			return pos.x >= 84.0f && pos.x <= 109.0f;
		}
		else
		{
			return true;
		}
	}

	public virtual void OnInputRelease()
	{
	}

	public virtual void OnShopItemSelect(UnityEngine.GameObject go) {
		UnityEngine.Debug.Log("OnShopItemSelect");
	}
	
	public virtual bool GetMouseDragInput() { return UnityEngine.Input.GetMouseButton(0); }

	// Update PC handler drag
	public virtual void UpdateMouseDrag() {
		// Ignored while Scroll2Slot runs. Held input moves the handler by the vertical input
		// change. A frame without vertical movement halves meanScrollSpeed, so a drag that pauses
		// before release loses its flick. Release ends the drag.
		if(disableDrag) return; // Slot processing in progress

		if(GetMouseDragInput())
		{
			// Input drag
			UnityEngine.Vector2 dif = (shopButtonMgr.GetInputPos() - lastMouse);
			if(dif.y != 0)
			{
				UpdateDragPos(dif.y);
			}
			else
			{
				meanScrollSpeed = UnityEngine.Mathf.Lerp(meanScrollSpeed, 0, 0.5f);
			}
		}
		else
		{
			OnStopDrag();
		}
	}

	// Drag start event on shop camera
	public virtual void OnStartDrag() {
		// Cancels any snapping tween so the input takes over, resets the tap/drag counter, and
		// remembers where the handler started for OnStopDrag's distance and flick tests.
		dragCamera = true;
		draggedPixels = 0;
		
		iTween.StopByName(handlerGo, "MoveToSlot");
		startHandlePos = handlerTrans.localPosition.y;
		
		shopButtonMgr.onSelectEnabled = true;
	}
	
	// Drag stop event on shop camera, snap shop to desired slot terminal
	public virtual void OnStopDrag() {
		// Picks the slot to snap to. After a move larger than snapMinDist the target is normally
		// the nearest slot; if that is still the start slot and meanScrollSpeed exceeds 1, it is
		// one slot further in the direction of motion. Example with rowHeight 5: starting at 10
		// (slot 2) and releasing at 11.5 gives (11.5 + 2.5) / 5 = 2.8, so slot 2, and a flick
		// targets slot 3. Short moves snap back to the current slot.
		Shop shop = this;
		shopButtonMgr.onSelectEnabled = true; // Enable button select since touch will be processed
		dragCamera = false;
		
		disableButtonMgrUpdate = false; // Drag ended -> enable button mgr update again
		
		// Check for snap dist
		float handleDist = UnityEngine.Mathf.Abs(handlerTrans.localPosition.y - startHandlePos);
		if(handleDist > snapMinDist)
		{
			slot = Pos2Slot(handlerTrans.localPosition.y);
			int startPosSlot = Pos2Slot(startHandlePos);
			
			if(meanScrollSpeed > 1.0f && slot == startPosSlot)
			{
				if(handlerTrans.localPosition.y - startHandlePos > 0)
				{
					if(startPosSlot < shop.SlotCount()) startPosSlot++;
					SetTargetSlot(startPosSlot);
				}
				else
				{
					if(startPosSlot > 0) startPosSlot--;
					SetTargetSlot(startPosSlot);
				}
			}
			else
			{
				SetTargetSlot(slot);
			}
		}
		else // Not moved enough
		{
			SetTargetSlot(GetCurrentSlot());
		}
		
		// Reset mean scroll speed
		meanScrollSpeed = 0;
	}
	
	/// <summary>
	/// Clamps to slots 0 through SlotCount - 2 and to the drag limits, turns off item selection,
	/// and springs the handler there in 0.66 s; OnTweenComplete turns selection back on. Example:
	/// with 14 slots, slot 12 sits at 60, which clamps to 5 × 7 + 0.625 = 35.625.
	/// </summary>
	public virtual void SetTargetSlot(int newSlot) {
		Shop shop = this;
		newSlot = UnityEngine.Mathf.Clamp(newSlot, 0, shop.SlotCount() - 2);
		
		float pos = GetSlotPos(newSlot);
		
		shopButtonMgr.onSelectEnabled = false;
		
		float offsetTop = rowHeight * 0.125f;
		float offsetBottom = rowHeight * (shop.SlotCount() - 7) + offsetTop;
		
		pos = UnityEngine.Mathf.Clamp(pos, -offsetTop, offsetBottom);
		
		// Move to the correct position
		iTween.Stop(handlerGo);
		iTween.MoveTo(handlerGo, new Boo.Lang.Hash() {{"y", pos},
													  {"easeType", "spring"}, 
													  {"name", "MoveToSlot"}, 
													  {"time", 0.66f}, 
													  {"oncomplete", "OnTweenComplete"}, 
													  {"onCompleteTarget", gameObject}, 
													  {"islocal", true}});
		
	}
	
	public virtual void SetDisableDrag(bool b) {
		disableDrag = b;
	}
	
	// Scroll shop towards newSlot within time
	public virtual void Scroll2Slot (int newSlot) {
		// Like SetTargetSlot but without the slot clamp, and dragging is also disabled until
		// OnScrollComplete. Its tween has a different name, so OnStartDrag, which stops
		// "MoveToSlot", leaves it running.
		Shop shop = this;
		disableDrag = true;
		
		shopButtonMgr.onSelectEnabled = false;
		
		float pos = GetSlotPos(newSlot);
		
		float offsetTop = rowHeight * 0.125f;
		float offsetBottom = rowHeight * (shop.SlotCount() - 7) + offsetTop;
		
		pos = UnityEngine.Mathf.Clamp(pos, -offsetTop, offsetBottom);
		
		// Move to the correct position
		iTween.Stop(handlerGo);
		iTween.MoveTo(handlerGo, new Boo.Lang.Hash() {{"y", pos},
													  {"easeType", "spring"}, 
													  {"name", "ScrollToSlot"}, 
													  {"time", 0.66f}, 
													  {"oncomplete", "OnScrollComplete"}, 
													  {"onCompleteTarget", gameObject}, 
													  {"islocal", true}});
	}
	
	// Get the physical slot position
	public virtual float GetSlotPos(int slot) {
		// Slot n sits n row heights along the handler axis; slot 3 with rowHeight 5 is at 15.
		return (float)slot * rowHeight;
	}
	
	// Convert pos to slot
	public virtual int Pos2Slot(float pos) {
		// Adds half a row before the integer cast, so positions round to the nearest slot; the
		// cast truncates toward zero, and negative results clamp to 0. With rowHeight 5, 7.4 gives
		// 1, 7.6 gives 2 and -0.625 gives 0. The upper clamp is SlotCount.
		Shop shop = this;
		return UnityEngine.Mathf.Clamp((int)((pos + rowHeight * 0.5f) / rowHeight), 0, shop.SlotCount());
	}
	
	// Get current slot from plank position (modify it if required)
	public virtual int GetCurrentSlot() {
		return Pos2Slot(handlerTrans.localPosition.y);
	}
	
	// Tween complete
	public virtual void OnTweenComplete() {
		// Completion callback named by string in SetTargetSlot's tween hash, so renaming this
		// method silently stops the callback.
		shopButtonMgr.onSelectEnabled = true;
	}
	
	// Scroll complete
	public virtual void OnScrollComplete() {
		// Completion callback named by string in Scroll2Slot's tween hash; it re-enables both
		// dragging and selection.
		disableDrag = false;
		
		shopButtonMgr.onSelectEnabled = true;
	}
	
	// Update rows - move then to desired positions
	public virtual void UpdateRows() {
		// Moves every row by the handler's change since last frame, then recycles rows that left
		// the band. With a positive change, a row above local y 5 goes one rowHeight below the
		// lowest row and shows the next index. With a negative change, a row below -33 goes one
		// rowHeight above the highest row and shows the previous index. A zero change does
		// nothing.
		int i, j;
		
		float diff = handlerTrans.localPosition.y - prevHanlerPos;
		if(diff == 0) return; // No change (neither dragging)
		
		// Update row height and find min and max position
		for(i = 0; i < rowData.Length; i++)
		{
			float yPos = rowData[i].row.localPosition.y + diff;
			rowData[i].row.localPosition = new UnityEngine.Vector3(rowData[i].row.localPosition.x, yPos, rowData[i].row.localPosition.z);
		}
		
		// Update rows
		for(i = 0; i < rowData.Length; i++)
		{
			if(diff > 0) // Moving down
			{
				// Check for out of bounds
				if(rowData[i].row.localPosition.y > 5.0f)
				{
					// Recompute row position - find top most row
					int moveToRow = -1;
					// The lowest row is searched again for each wrapped row, so when two rows pass
					// the limit in one frame the second lands below the first and the spacing
					// holds.
					float minRowYPos = float.MaxValue;
					for(j = 0; j < rowData.Length; j++)
					{
						float yPos = rowData[j].row.localPosition.y;
						if(yPos < minRowYPos)
						{
							minRowYPos= yPos;
							moveToRow = j;
						}
					}
				
					if(moveToRow >= 0)
					{
						// Move down
						rowData[i].row.localPosition = new UnityEngine.Vector3(rowData[i].row.localPosition.x, rowData[moveToRow].row.localPosition.y - rowHeight, rowData[i].row.localPosition.z);
					}
					
					// Recompute row
					RecomputeRow(rowData[i], rowData[moveToRow].rowIndex + 1);
					
					// Reset shop item(s) rot and scale
					for(j = 0; j < shopItemsPerRow; j++)
					{
						// Every wrapped row takes row 2's first-setup item pose.
						rowData[i].shopItem[j].transform.localPosition = new UnityEngine.Vector3(rowData[2].shopItemInitPos[j].x, rowData[2].shopItemInitPos[j].y, rowData[i].shopItem[j].transform.localPosition.z);
						rowData[i].shopItem[j].transform.localPosition = new UnityEngine.Vector3(rowData[i].shopItem[j].transform.localPosition.x, rowData[2].shopItemInitPos[j].y, rowData[i].shopItem[j].transform.localPosition.z);
						rowData[i].shopItem[j].transform.localRotation = rowData[2].shopItemInitQuat[j];
					}
				}
			}
			else if(diff < 0) // Moving up
			{
				if(rowData[i].row.localPosition.y < -33.0f)
				{
					// Recompute row position - find bottom most row
					int moveToRow = -1;
					// The highest row is searched again for each wrapped row, for the same reason
					// as the downward case.
					float maxRowYPos = float.MinValue;
					for(j = 0; j < rowData.Length; j++)
					{
						float yPos = rowData[j].row.localPosition.y;
						if(yPos > maxRowYPos)
						{
							maxRowYPos = yPos;
							moveToRow = j;
						}
					}
				
					if(moveToRow >= 0)
					{
						// Move up
						rowData[i].row.localPosition = new UnityEngine.Vector3(rowData[i].row.localPosition.x, rowData[moveToRow].row.localPosition.y + rowHeight, rowData[i].row.localPosition.z);
					}
					
					// Recompute row
					RecomputeRow(rowData[i], rowData[moveToRow].rowIndex - 1);
					
					// Reset shop item(s) rot and scale
					for(j = 0; j < shopItemsPerRow; j++)
					{
						// Here every wrapped row takes row 0's first-setup item pose.
						rowData[i].shopItem[j].transform.localPosition = new UnityEngine.Vector3(rowData[0].shopItemInitPos[j].x, rowData[0].shopItemInitPos[j].y, rowData[i].shopItem[j].transform.localPosition.z);
						rowData[i].shopItem[j].transform.localPosition = new UnityEngine.Vector3(rowData[i].shopItem[j].transform.localPosition.x, rowData[0].shopItemInitPos[j].y, rowData[i].shopItem[j].transform.localPosition.z);
						rowData[i].shopItem[j].transform.localRotation = rowData[0].shopItemInitQuat[j];
					}
				}
			}
		}
	}
	
	// Recompute row to given position
	public virtual void RecomputeRow(ShopItemData rowData, int newRow) {
		// Stores the row's new list position and gives each item index newRow * shopItemsPerRow +
		// i; with one item per row, row 9 shows item 9. Null items are skipped.
		int i;
		
		rowData.rowIndex = newRow;
		
		// Update row items
		for(i = 0; i < shopItemsPerRow; i++)
		{
			ShopItemButton shopItemButton = rowData.shopItem[i];
			if(shopItemButton)
			{
				int newIndex = newRow * shopItemsPerRow + i;
				shopItemButton.SetIndex(newIndex);
			}
		}
	}
	
	// Set new scroll box drag pos
	public virtual void UpdateDragPos(float scroll) {
		// Converts a pixel delta into handler units: divide by the screen width, then multiply by
		// rowHeight / 200 × 1024. With rowHeight 5 on a 1024-pixel-wide screen, 100 pixels become
		// 100 / 1024 × 25.6 = 2.5, half a row. The result updates the smoothed speed and moves the
		// handler, which is then clamped.
		Shop shop = this;
		if(scroll == 0) return;
		
		// Drag not canceled by simple touch
		draggedPixels += (int)UnityEngine.Mathf.Abs(scroll);
		if(draggedPixels > rowHeight * 0.04f) UnselectButton();
		
		scroll /= UnityEngine.Screen.width;
		scroll *= rowHeight / 200f * 1024;
		
		// Compute average mouse movement (not speed because we only this just for inertia
		meanScrollSpeed = UnityEngine.Mathf.Lerp(meanScrollSpeed, scroll < 0 ? -scroll : scroll, 0.5f);
		
		// Update position
		handlerTrans.localPosition = new UnityEngine.Vector3(handlerTrans.localPosition.x, handlerTrans.localPosition.y + scroll, handlerTrans.localPosition.z);
		
		// Out of up / down screen? (prevent from moving to much)
		float offsetTop = rowHeight * 0.125f;
		// offsetTop allows an eighth of a row above slot 0; offsetBottom is SlotCount - 7 rows
		// plus that eighth, so 14 slots give 35.625.
		float offsetBottom = rowHeight * (shop.SlotCount() - 7) + offsetTop;
		
		if(handlerTrans.localPosition.y > offsetBottom)
		{
			handlerTrans.localPosition = new UnityEngine.Vector3(handlerTrans.localPosition.x, offsetBottom, handlerTrans.localPosition.z);
		}
		
		if(handlerTrans.localPosition.y < -offsetTop)
		{
			handlerTrans.localPosition = new UnityEngine.Vector3(handlerTrans.localPosition.x, -offsetTop, handlerTrans.localPosition.z);
		}
	}
	
	// Update button active state for dragging
	public virtual void UpdateButtonActiveState() {
		// Marks each button tagged ShopItemSelect active only when its world height maps to slot
		// 0. Pos2Slot clamps negatives to 0, so any height below half a row qualifies.
		int i;
		
		for(i = 0; i < shopButtonMgr.buttonCount; i++)
		{
			if(shopButtonMgr.buttonData[i].buttonTag == "ShopItemSelect")
			{
				int rowBtnSlot = Pos2Slot(shopButtonMgr.buttonData[i].transform.position.y);
				
				shopButtonMgr.buttonData[i].buttonActive = rowBtnSlot == 0;
			}
		}
	}
	
	// Unselect button due to loss of sensibility
	public virtual void UnselectButton() {
		shopButtonMgr.UnselectButton();
		disableButtonMgrUpdate = true; // Stop buttonMgr update since it will soft lock drag mechanic
	}
	
	// Enable scroll
	public virtual void EnableScroll(bool b) {
		scrollEnabled = b;
	}
	
	// Manual scroll via lateral scroll buttons
	public virtual void Scroll(int param) {
		// Negative param moves one slot further down the list, up to SlotCount - 7; any other
		// value moves one slot back, down to 0. At either end Scroll2Slot still runs and resettles
		// the current slot. Ignored while scrolling is disabled.
		Shop shop = this;
		if(!scrollEnabled) return;
		
		slot = Pos2Slot(handlerTrans.localPosition.y);
	
		if(param < 0)
		{
			if(slot < shop.SlotCount() - 7) slot++;
			Scroll2Slot(slot);
		}
		else
		{
			if(slot > 0) slot--;
			Scroll2Slot(slot);
		}
	}
	
	/// <summary>
	/// Localized heading for the current mode, looked up through shopModeCategoryText.
	/// </summary>
	public virtual string CategoryText() {
		return LocMgr.GetText(shopModeCategoryText[(int)shopMode]);
	}
	
	// Check if thre is any buy-able improvement in current shop categories
	public static int CheckBuyableUpgrades() {
		// Counts enabled improvement shop entries whose next purchase exists, lies inside the
		// improvement's level table and costs no more than the coins held. Static, so it works
		// without an open shop.
		int upgradeAvailableNow = 0;
		
		int i;
		
		Profile profile = SaveData.instance.CurrentProfile();
		
		for(i = 0; i < ConstData.instance.improvementShop.Length; i++)
		{
			if(ConstData.instance.improvementShop[i].enabled.GetValue())
			{
				int nextImprovementIndex = ConstData.instance.improvementShop[i].FindNextPurchaseEx();
				if(nextImprovementIndex >= 0)
				{
					ConstData.ImprovementPurchaseData.ImprovementPurchaseID id = ConstData.instance.improvementShop[i].GetPurchase(nextImprovementIndex);
					if(id != null && id.level <= ConstData.instance.improvement[(int)id.improvement].data.Length - 1 && ConstData.instance.improvement[(int)id.improvement].data[id.level].GetPrice() <= profile.GetCoins()) upgradeAvailableNow++;
				}
			}
		}
	
		return upgradeAvailableNow;
	}
	
	// Check if projectile upgrade is available
	public static int CheckBuyableProjectiles() {
		// Counts enabled projectiles whose next level exists and is affordable. At the first
		// affordable projectile whose rock is not yet available it stops and returns the count
		// reached so far, so later projectiles are not counted.
		int upgradeAvailableNow = 0;
		
		int i;
		
		Profile profile = SaveData.instance.CurrentProfile();
		
		for(i = 0; i < profile.projectile.Length; i++)
		{
			if(ConstData.instance.projectile[i].enabled.GetValue())
			{
				int nextUpgradeLevel = profile.GetProjectileLevel(i) + 1;
				if(nextUpgradeLevel <= ConstData.instance.projectile[i].data.Length - 1 && ConstData.instance.projectile[i].data[nextUpgradeLevel].GetPrice() <= profile.GetCoins())
				{
					// Check if we need to play tutorial
					if(!SceneDefs.IsRockAvailable(SceneDefs.projectile2Rock[i]))
					{
						return upgradeAvailableNow;
					}

					upgradeAvailableNow++;
				}
			}
		}
		
		return upgradeAvailableNow;
	}
	
	// Check if booster is available
	public static int CheckBuyableBoosters() {
		// Counts enabled, affordable boosters, checking only the first min(profile booster count,
		// booster table length) entries.
		int boosterAvailableNow = 0;
		
		Profile profile = SaveData.instance.CurrentProfile();
		
		int boosterCount = UnityEngine.Mathf.Min(profile.GetBoosterCount(), ConstData.instance.booster.Length);
		int i;
		for(i = 0; i < boosterCount; i++)
		{
			if(ConstData.instance.booster[i].enabled.GetValue() && ConstData.instance.booster[i].GetPrice() <= profile.GetCoins()) boosterAvailableNow++;
		}
		
		return boosterAvailableNow;
	}

	// Return combined buyable items count
	public static int CheckBuyableItems()
	{
		// Sum of the three counts, each computed afresh on every call.
		return CheckBuyableUpgrades() + CheckBuyableProjectiles() + CheckBuyableBoosters();
	}
	
	// Check if we should show shop item tut
	public static bool ShowShopTut() {
		// True only for a player at level 0 or below who hasn't completed the SHOP4 tutorial and
		// can afford the next ROCK_SIZE level.
		Profile profile = SaveData.instance.CurrentProfile();
	
		if(profile.GetProperty((int)Profile.Proper.PLAYER_LEVEL) <= 0 && !profile.GetTutorial(Profile.Tutorial.SHOP4) && CheckBuyableImprovement(Profile.Improvement.ROCK_SIZE)) return true;
		return false;

	}

	// Check if given improvement can be bought
	public static bool CheckBuyableImprovement(Profile.Improvement param) {
		// False when the improvement isn't in the profile. Otherwise true when a next level exists
		// in the table and its price fits the coins; an improvement at level 2 in a four-level
		// table is checked against level 3's price.
		Profile profile = SaveData.instance.CurrentProfile();
	
		int currentMoney = profile.GetCoins();
		if((int)param >= profile.improvement.Length) return false;
		int currentLevel = (int)profile.improvement[(int)param];
		int nextLevel = currentLevel + 1;
		return nextLevel < ConstData.instance.improvement[(int)param].data.Length && ConstData.instance.improvement[(int)param].data[nextLevel].GetPrice() <= currentMoney;
	}

	// Punch given object scale and rot
	public static void PunchRotScale(UnityEngine.GameObject go) {
		// Punches relative to zero rotation and unit scale.
		PunchRotScale(go, UnityEngine.Vector3.zero, UnityEngine.Vector3.one);
	}
	
	// Punch given object scale and rot
	public static void PunchRotScale(UnityEngine.GameObject go, UnityEngine.Vector3 initRot, UnityEngine.Vector3 initScale) {
		// Activates the object, stops running punches by name and resets it to initRot and
		// initScale, so repeated calls neither stack nor leave it drifted. The scale punch uses a
		// random amount between 0.66 and 1.33 times the initial scale, over 0.5 s, then a random z
		// punch of up to ±20 degrees over 0.75 s.
		if(!go) return;
		
		// Make sure the object is enabled
		go.SetActive(true);

		// Stop scale and rot tween
		iTween.StopByName(go, "PunchScale");
		iTween.StopByName(go, "PunchRot");
		
		UnityEngine.Vector3 clipRot = UnityEngine.Vector3.zero;
		
		// Try to start randomized tween
		clipRot.x = UnityEngine.Random.Range(0.66f * initScale.x, 1.33f * initScale.x);
		clipRot.y = UnityEngine.Random.Range(0.66f * initScale.y, 1.33f * initScale.y);
		clipRot.z = 0;

		go.transform.localScale = initScale;
		iTween.PunchScale(go, new Boo.Lang.Hash() {{"x", clipRot.x}, {"y", clipRot.x}, {"name", "PunchScale"}, {"time", 0.5f}});
		
		// Randomized rot tween
		clipRot.x = 0;
		clipRot.y = 0;
		clipRot.z = UnityEngine.Random.Range(-20.0f, 20.0f);
		
		go.transform.localEulerAngles = initRot;
		iTween.PunchRotation(go, new Boo.Lang.Hash() {{"z", clipRot.z}, {"name", "PunchRot"}, {"time", 0.75f}});
	}
	
	// Punch given gameObject
	public static void PunchRot(UnityEngine.GameObject go) {
		// Punches z by a random angle between -60 and 60 degrees from zero rotation.
		PunchRot(go, UnityEngine.Random.Range(-60.0f, 60.0f), UnityEngine.Vector3.zero);
	}
	
	// Punch given gameObject
	public static void PunchRot(UnityEngine.GameObject go, float rot) {
		// Punches z by the given angle from zero rotation.
		PunchRot(go, rot, UnityEngine.Vector3.zero);
	}
	
	// Punch given gameObject
	public static void PunchRot(UnityEngine.GameObject go, float rot, UnityEngine.Vector3 initEulerAngles) {
		// Same stop-and-reset pattern as PunchRotScale for rotation only: it resets to
		// initEulerAngles and punches z by rot over 0.75 s.
		if(!go) return;
		
		// Make sure the object is enabled
		go.SetActive(true);

		// Stop rot tween
		iTween.StopByName(go, "PunchRot");
		
		go.transform.localEulerAngles = initEulerAngles;
		iTween.PunchRotation(go, new Boo.Lang.Hash() {{"z", rot}, {"name", "PunchRot"}, {"time", 0.75f}});
	}

	public virtual bool IsLevelSelectShop() {
		return shopType == ShopType.LEVEL_SELECT_SHOP;
	}


	public virtual void Main () {
	}
}
