/*
 * Manages trophy pickups, the shop and a set of HUD widgets for the shared game object.
 * InitTrophies filters trophyData against the current vikings, scene and endless state, and puts
 * the callbacks that pass into the active array trophyCbData, counted by trophyCbDataCount. The
 * spawn, box and death hooks walk that active array, and a claimed trophy drops a pickup and is
 * removed from it. Most widget sections instantiate a prefab once, parent it under a root
 * Transform with a reset local transform, and keep it in a field. Their Destroy methods null that
 * field, which lets the matching Initialize build it again.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Trophy = Profile.Trophy;

public partial class GlobalObj : MonoBehaviour
{
	/// <summary>
	/// Creates three materials per trophy type, indexed by the enum's int value: a world material,
	/// a character-layer material and a HUD material. The guard checks only the world slot, so once
	/// a type is set up, later calls with other textures change nothing.
	/// </summary>
	public static void InitMaterials(Trophy trophyType, Texture2D tex, Texture2D alphaTex)
	{
		if (trophyMaterial[(int)trophyType] == null)
		{
			trophyMaterial[(int)trophyType] = new Material(Shader.Find("viking/std/unlit/glow_NoCull_AlphaTex"));
			trophyCharLayerMaterial[(int)trophyType] = new Material(Shader.Find("viking/std/unlit/glow_NoCull_AlphaTex"));
			trophyHudMaterial[(int)trophyType] = new Material(Shader.Find("viking/Menu/Selectable_Clipped_alphatex"));
			
			// Only the world and character-layer materials get a queue from the layer table. The
			// HUD material keeps its shader's default queue.
			trophyMaterial[(int)trophyType].renderQueue = LayerDefs.g_RenderLayerQueue[(int)RenderLayer.ItemPickups];
			trophyMaterial[(int)trophyType].name = "coin";
			trophyMaterial[(int)trophyType].SetTexture("_MainTex", tex);
			trophyMaterial[(int)trophyType].SetTexture("_AlphaTex", alphaTex);
			
			trophyCharLayerMaterial[(int)trophyType].renderQueue = LayerDefs.g_RenderLayerQueue[(int)RenderLayer.CharMask];
			trophyCharLayerMaterial[(int)trophyType].name = "trophy_charLayer";
			trophyCharLayerMaterial[(int)trophyType].SetTexture("_MainTex", tex);
			trophyCharLayerMaterial[(int)trophyType].SetTexture("_AlphaTex", alphaTex);
			trophyHudMaterial[(int)trophyType].name = "trophy_HudLayer";
			trophyHudMaterial[(int)trophyType].SetTexture("_MainTex", tex);
			trophyHudMaterial[(int)trophyType].SetTexture("_AlphaTex", alphaTex);
			
			// _AlphaRange is set on the character-layer material only. The other two keep whatever
			// default their shader gives.
			trophyCharLayerMaterial[(int)trophyType].SetVector("_AlphaRange", new Vector4(-350.0f, -250.0f, 90.0f, 125.0f));
		}


	}

#region Trophies
	
	/// <summary>
	/// Rebuilds the active trophy list from scratch. The count is reset but the array isn't
	/// cleared, and each enabled flag is cleared and then set again here.
	/// </summary>
	public virtual void InitTrophies()
	{
		int i;
		int j;
		int idx;
		
		// clear
		trophyCbDataCount = 0;
		
		// add to queue stack
		for (i=0;i<trophyData.Length;i++)
		{
			// The flag is cleared before any check so that a trophy failing any test below stays
			// disabled after a rebuild.
			trophyData[i].enabled = false;
			TrophyData t = trophyData[i];
			
			// viking check
			bool vikingRequired = (t.vikingType.Length > 0) ? (false) : (true);
			
			for (j=0;j<t.vikingType.Length;j++)
			{
				if (VikingSpawnPoint.instance.HasViking(t.vikingType[j]))
				{
					vikingRequired = true;
					break;
				}
			}
			
			if (!vikingRequired)
				continue;
			
			// scene check
			if (t.sceneOverride.Length > 0)
			{
				// check specific scene
				bool foundScene = (t.sceneOverride.Length > 0) ? (false) : (true);
				// A non-empty sceneOverride takes precedence, and sceneCategory is then ignored.
				// The match is a substring test on the current scene name, so an override "Forest"
				// accepts a scene named "Forest_02".
				for (j=0;j<t.sceneOverride.Length;j++)
				{
					if (SceneDefs.instance.sceneName.Contains(t.sceneOverride[j]))
					{
						foundScene = true;
						break;
					}
				}
				
				if (!foundScene)
					continue;
			}
			else
			{
				// check category type
				bool foundCategory = (t.sceneCategory.Length > 0) ? (false) : (true);
				// An empty sceneCategory list passes with no lookup. Otherwise one matching
				// category is enough.
				if (!foundCategory)
				{
					for (j=0;j<t.sceneCategory.Length;j++)
					{
						if (SceneDefs.instance.HasCategory(t.sceneCategory[j]))
						{
							foundCategory = true;
							break;
						}
					}
				}
				
				
				// A trophy that passes the scene checks still faces the endless gate next. A
				// negative endlessMinAssault skips that gate. Otherwise the game must be in
				// endless assault with endlessAssaultDay at least the minimum, so a minimum of 3
				// rejects day 2.
				if (!foundCategory)
					continue;
			}
			
			// endless special check
			if (t.endlessMinAssault >= 0 && (!IsEndlessAssault() || endlessAssaultDay < t.endlessMinAssault))
				continue;
			
			// sucessfully passed everything so add it
			TrophyCB cb = trophyDataCB[i];
			// A trophy without a callback, or one whose callback reports it unavailable, is
			// skipped. It stays out of the active list and its enabled flag stays cleared.
			if (cb != null && cb.CheckAvailable())
			{
				// The active array fills in trophyData order and can reach trophyData.Length
				// entries. trophyDataCB is indexed in parallel with trophyData.
				trophyCbData[trophyCbDataCount++] = cb;
				trophyData[i].enabled = true;
			}
		}
	}
	
	public virtual void EnableTrophies(bool b)
	{
		// Stored inverted. It is only one of the conditions that TrophiesDisabled checks.
		trophiesDisabled = !b;
	}
	
	public virtual bool TrophiesDisabled()
	{
		// Trophies are off in challenge mode, when the fortress has no runners, when save data
		// turns achievements off, or after EnableTrophies(false).
		if (IsChallenge() || Fortress.instance.GetRunnerCount() <= 0 || !SaveData.instance.statAchievementsEnabled || trophiesDisabled)
			return true;
		
		return false;
	}
	
	public virtual bool TrophyOnSpawnBox(Box box)
	{
		if (TrophiesDisabled())
			return false;
		
		// The walk starts at a random active index and wraps, so every active trophy gets one
		// chance and the first one to accept wins. With a count of 4 and a start of 2, the order
		// is 2, 3, 0, 1. With a count of 0, Range(0,0) returns 0 and the loop never runs, so the
		// method returns false.
		int idx = UnityEngine.Random.Range(0, trophyCbDataCount);
		int i;
		for (i=0;i<trophyCbDataCount;i++)
		{
			if (trophyCbData[idx].OnBox(box))
				return true;
			
			idx++;
			if (idx >= trophyCbDataCount)
				idx = 0;
		}
		
		return false;
	}
	
	public virtual bool TrophyOnSpawn(Character character)
	{
		if (TrophiesDisabled())
			return false;

		// Same rotated walk as TrophyOnSpawnBox. An accepting trophy stays in the active array
		// here.
		int idx = UnityEngine.Random.Range(0, trophyCbDataCount);
		int i;
		for (i=0;i<trophyCbDataCount;i++)
		{
			if (trophyCbData[idx].OnSpawn(character))
				return true;
			
			idx++;
			if (idx >= trophyCbDataCount)
				idx = 0;
		}

		return false;
	}
	
	public virtual void DisableTrophies()
	{
		// Only the count is reset. The enabled flags in trophyData are left as they were until
		// InitTrophies rebuilds them.
		trophyCbDataCount = 0;
	}
	
	public virtual void DisableTrophy(Trophy trophy)
	{
		int t = FindTrophyIndex(trophy);
		if (t >= 0)
			DisableTrophyIndex(t);
	}
	
	/// <summary>
	/// Searches only the active entries and returns a position in trophyCbData, not the enum value.
	/// It returns -1 when the trophy isn't active.
	/// </summary>
	public virtual int FindTrophyIndex(Trophy trophy)
	{
		int i;
		for (i=0;i<trophyCbDataCount;i++)
		{
			if (trophyCbData[i] != null && trophyCbData[i].trophy == trophy)
				return i;
		}
		
		return -1;
	}
	
	public virtual void DisableTrophyIndex(int trophyIndex)
	{
		// Removes an entry by moving the last one into its slot, which is O(1) but changes the
		// order. For [A,B,C,D], removing index 1 gives [A,D,C] with a count of 3. The enabled flag
		// is cleared through the trophy's enum value, which relies on trophyData being indexed by
		// Trophy.
		if (trophyIndex >= 0 && trophyCbDataCount > 0)
		{
			trophyData[(int)trophyCbData[trophyIndex].trophy].enabled = false;
			trophyCbData[trophyIndex] = trophyCbData[trophyCbDataCount-1];
			trophyCbDataCount--;
		}
	}
	
	public virtual bool TrophyOnDeath(Character character)
	{
		if (TrophiesDisabled())
			return false;

		int		i;
		int		idx = UnityEngine.Random.Range(0, trophyCbDataCount);
		
		for (i=0;i<trophyCbDataCount;i++)
		{
			// The trophy needs both spawnOnDeath and an accepting OnDeath callback. It then drops
			// at the character and leaves the active array, so it can drop only once until the
			// next InitTrophies. The method returns at once because the removal reorders the array
			// it is walking.
			if (trophyData[(int)trophyCbData[idx].trophy].spawnOnDeath && trophyCbData[idx].OnDeath(character))
			{
				DropTrophy(character.trans.position, trophyCbData[idx].trophy);
				DisableTrophyIndex(idx);
				return true;
			}
			
			idx++;
			if (idx >= trophyCbDataCount)
				idx = 0;
		}
		
		return false;
	}
	
	public virtual bool CheckTrophy(Trophy trophy, Character character)
	{
		if (TrophiesDisabled())
			return false;
		
		// The enabled flag gates this, and the static CheckValid decides. On success the trophy
		// drops at the character and is removed from the active array if it is found there.
		if (!trophyData[(int)trophy].enabled)
			return false;
		
		if (TrophyCB.CheckValid(trophy, character))
		{
			DropTrophy(character.trans.position, trophy);
			int t = FindTrophyIndex(trophy);
			if (t >= 0)
				DisableTrophyIndex(t);
			return true;
		}
		
		return false;
	}
	
	public virtual void DropTrophy(Vector3 pos, Trophy trophy)
	{
		// The pickup pool id is the trophy's enum value plus 10, so trophy 2 requests item 12. If
		// the pool hands back nothing, no pickup appears.
		PickObject pObj = PickObjMgr.GetMgr().ActivateItem(((int)(trophy)) + 10) as PickObject;
		if (pObj)
			pObj.Initialize(pos);
	}
#endregion
#region Shop
	// PUBLIC
	public virtual void InitializeShop(ShopType shopType, ShopMode mode)
	{
		// An existing shop only switches mode. A new shop is built only when shopPrefab is set,
		// and the shortcut and star count are hidden first.
		if (shop != null)
			shop.SetShopMode(mode);
		
		else if (shopPrefab != null)
		{
			ShowShopShortcut(false);
			ShowStarCount(false);
			
			GameObject g = Instantiate(shopPrefab) as GameObject;
			if (g != null)
			{
				shop = g.GetComponent(typeof(Shop)) as Shop;
				if (shop != null)
				{
					// The lock coins, the level-end flag, the shop reminder and shopActive are all
					// reset before shop.Initialize runs under hudRoot.
					RestoreLockCoins();
					onLevelEndScreen = false;
					ResetShopReminder();
					shopActive = true;
					ShowItemCounterHighlight(false);
					shop.Initialize(shopType, mode, hudRoot);
					
					if (menuPlankData != null && menuPlankData.menuPlanks)
						menuPlankData.menuPlanks.SetActive(false);
				}
			}
		}
	}
	/// <summary>
	/// The drop-down item counter is destroyed even when no shop exists.
	/// </summary>
	public virtual void DestroyShop()
	{
		if (shop != null)
		{
			Destroy(shop.gameObject);
			shop = null;
			shopActive = false;
		}
		
		DestroyDropDownShopButton();
	}
	public virtual void StartShopShow(ShopType shopType, ShopMode mode)
	{
		StartShopShow(shopType, mode, 1.0f);
	}
	public virtual void StartShopShow(ShopType shopType, ShopMode mode, float speedMult)
	{
		StartShopShow(shopType, mode, speedMult, true);
	}
	/// <summary>
	/// The overloads default to a speed of 1 and skipGrab true. A desaturated screen grab is
	/// requested only when a caller passes false.
	/// </summary>
	public virtual void StartShopShow(ShopType shopType, ShopMode mode, float speedMult, bool skipGrab)
	{
		animSpeedMult = speedMult;
		dropDownMenuState = DropDownMenuState.DROP_DOWN_SHOW;
		
		if (!skipGrab)
			grabCam = ScreenGrab.RequestScreenGrab(FadeMode.FADE_DESATURATE, null, null, true, 0, null);
		
		int i;
		inGameDropDown.SetActive(false);
		dropDownShow = true;
		
		InitializeShop(shopType, mode);
		menuPlankData.menuPlankMode = MenuPlankData.MenuPlankMode.PLANK_SHOP;
	}
	
	// PUBLIC
	public virtual void OnShopHit(ShopType shopType)
	{
		OnShopHit(shopType, ShopMode.UPGRADE_MODE);
	}
	public virtual void OnShopHit(ShopType shopType, ShopMode shopMode)
	{
		// Ignored during level auto-update or while a shop is already open, so repeated hits don't
		// run the sequence again.
		if (ConstData.instance.levelAutoUpdate || shop != null)
			return;

		if (hudTut)
			hudTut.OnShopHit();
		
		// Only the lobby shop opens the paused drop-down here. Other types fall straight through
		// to the shared steps below.
		switch (shopType)
		{
		case ShopType.LOBBY_SHOP:
				StartPausedDropDownShow(MenuPlankData.MenuPlankMode.PLANK_SHOP, 1.0f, true, true, false);
			break;
		default:
			break;
		}
		
		selectedShopType = shopType;
		selectedShopMode = shopMode;
		
		// The string form of StopCoroutine stops only coroutines that were started by that same
		// name.
		StopCoroutine("DoAnimateStars");
		if (menuPlankData != null)
			menuPlankData.FadeOutTitle();
		
		StartPausedDropDown2Shop(false);
		
		// make sure we are showing the shop button when we enter the shop
		if (buttonData != null)
		{
			// The previously blinking button, if any, stops before entry 5 is set to blink.
			if (waitForBlinkButton >= 0)
				buttonData.buttonData[waitForBlinkButton].blinking = false;
			
			buttonData.buttonData[5].blinking = true;
		}
		
		SetHudLayer(HudLayer.IN_GAME, false);

		if (dropDown != null)
			dropDown.animation.CrossFade("MenuLoop");
		
		ShowShopShortcut(false);
	}
	public virtual bool GetShopActive()
	{
		return shopActive;
	}
	public virtual void OnShopFadeComplete(System.Object obj)
	{
	}
	/// <summary>
	/// Coroutine run on shop close. It finds or requests a screen grab owned by this object and
	/// yields each frame until DoUpdate reports done. It then pushes the death count, four booster
	/// values and ten upgrade values into gameData, followed by the daily mission value, the item
	/// highlight check and the counter refresh.
	/// </summary>
	public virtual IEnumerator SyncOnShopClose()
	{
		ScreenGrab bg = ScreenGrab.FindGrabByObj(this);
		if (bg == null)
		{
			// The grab is requested with this object as owner, so FindGrabByObj can find it right
			// away.
			ScreenGrab.RequestScreenGrab(FadeMode.FADE_DESATURATE, null, this, true); bg = ScreenGrab.FindGrabByObj(this);
			Debug.LogWarning("bg = null, requesting");
		}
		
		if (bg != null)
		{
			// If no grab exists even after the request, the wait is skipped and syncing starts in
			// the same frame.
			while (!bg.DoUpdate())
				yield return null;
		}
		
		
		//poll for death values
		ConstData.instance.gameData.AcquireValues(SaveDataType.PLAYER_DEATH_COUNT, stats.playerDeathCount);
		
		ConstData.instance.gameData.AcquireValues(SaveDataType.SHIELD, SaveData.instance.GetBoosterValue(Profile.Booster.SHIELD));
		ConstData.instance.gameData.AcquireValues(SaveDataType.FAST, SaveData.instance.GetBoosterValue(Profile.Booster.FAST));
		ConstData.instance.gameData.AcquireValues(SaveDataType.TARGETTER, SaveData.instance.GetBoosterValue(Profile.Booster.TARGETTER));
		ConstData.instance.gameData.AcquireValues(SaveDataType.FRAGILE, SaveData.instance.GetBoosterValue(Profile.Booster.FRAGILE));
		
		// poll for upgrade values
		ConstData.instance.gameData.AcquireValues(SaveDataType.UPGRADE_MULTI, 
			SaveData.instance.GetUpgradeValue(Profile.Upgrade.MULTI));
		
		ConstData.instance.gameData.AcquireValues(SaveDataType.UPGRADE_RAGE, 
			SaveData.instance.GetUpgradeValue(Profile.Upgrade.RAGE));
		
		ConstData.instance.gameData.AcquireValues(SaveDataType.UPGRADE_CHARM, 
			SaveData.instance.GetUpgradeValue(Profile.Upgrade.CHARM));
		
		ConstData.instance.gameData.AcquireValues(SaveDataType.UPGRADE_SLOW, 
			SaveData.instance.GetUpgradeValue(Profile.Upgrade.SLOW));
		
		ConstData.instance.gameData.AcquireValues(SaveDataType.UPGRADE_FRENZY, 
			SaveData.instance.GetUpgradeValue(Profile.Upgrade.FRENZY));
		
		ConstData.instance.gameData.AcquireValues(SaveDataType.UPGRADE_LIFESTEAL, 
			SaveData.instance.GetUpgradeValue(Profile.Upgrade.LIFESTEAL));
		
		ConstData.instance.gameData.AcquireValues(SaveDataType.UPGRADE_AIRSHIP, 
			SaveData.instance.GetUpgradeValue(Profile.Upgrade.AIRSHIP));
		
		ConstData.instance.gameData.AcquireValues(SaveDataType.UPGRADE_BOLT, 
			SaveData.instance.GetUpgradeValue(Profile.Upgrade.BOLT));
		
		ConstData.instance.gameData.AcquireValues(SaveDataType.UPGRADE_SKIP, 
			SaveData.instance.GetUpgradeValue(Profile.Upgrade.SKIP));
		
		ConstData.instance.gameData.AcquireValues(SaveDataType.UPGRADE_CHAIN, 
			SaveData.instance.GetUpgradeValue(Profile.Upgrade.CHAIN));
		
		
		ConstData.instance.gameData.AcquireValues(SaveDataType.FILL_DAILY_MISSION, 0);
		
		
		ConstData.instance.gameData.CheckForItemShopHighlight();
		// UpdateShopItemCount has an empty body in this class, so this call does nothing unless a
		// subclass overrides it.
		UpdateShopItemCount();
		
		
		if (!ConstData.instance.levelAutoUpdate)
		{
			// always sync every time the menu is shown
			ConstData.instance.gameData.AchievementSync();
			
			// Leaderboard scores are uploaded only when the save data reports a social connection.
			if (SaveData.instance.socialConnect == true)
			{
				SocialLeaderboardManager.instance.UploadAllLeaderboardScore();
			}
			
		}
	}
#endregion	
#region Shop Dropdown
	// PUBLIC
	public virtual void CreateDropDownShopButton()
	{
		// Built once. It needs the prefab, a drop-down type other than DROP_DOWN_COUNT, and a
		// descendant named Shop_Button_Handler in that drop-down. The counter becomes a child of
		// that handler with an identity local transform.
		if (shopCounter == null)
		{
			if (shopItemCounterPrefab == null)
				return;
			
			DropDownType dropDownType = GetDropDownType();
			if (dropDownType == DropDownType.DROP_DOWN_COUNT)
				return;
			
			Transform shopButton = Util.RecursiveFind(dropDownArray[(int)dropDownType].transform, "Shop_Button_Handler");
			
			if (shopButton != null)
			{
				shopCounter = Instantiate(shopItemCounterPrefab) as GameObject;
				
				if (shopCounter)
				{
					shopCounter.name = "ShopItemCounter";
					Transform shopTransform = shopCounter.transform;
					shopTransform.parent = shopButton;
					
					shopTransform.localPosition = new Vector3(0,0,0);
					shopTransform.localEulerAngles = new Vector3(0,0,0);
					shopTransform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
					
					
					
					shopItemCounterData = new ShopTextData(shopTransform, 100.0f, 0.02f, 1);
				}
			}
		}
	}
	public virtual void DestroyDropDownShopButton()
	{
		if (shopCounter != null)
		{
			Destroy(shopCounter);
			shopCounter = null;
			shopItemCount = -1;
		}
		
		shopItemCounterData = null;
		// shopItemCount is reset to -1 even when no counter existed.
		shopItemCount = -1;
	}
	public virtual void ShowItemCounterHighlight(bool b)
	{
		// The highlight attaches to the counter's grandparent, one level above the button handler.
		// Repeated true calls don't stack highlights, and false destroys the existing one.
		if (b && itemCounterHighlight == null)
		{
			if (shopCounter)
				itemCounterHighlight = instance.HighlightGO(shopCounter.transform.parent.parent.gameObject);
			
		}
		else if (!b && itemCounterHighlight)
		{
			Destroy(itemCounterHighlight.gameObject);
			itemCounterHighlight = null;
		}
	}
	public virtual void UpdateShopItemCount()
	{
	}
	
#endregion
#region Lobby
	// PUBLIC
	public virtual void ShowTitleBar(bool b)
	{
		if (menuPlankData != null)
			menuPlankData.ShowTitleBar(b);
	}
	
	public virtual void ForceTitleBar(bool b)
	{
		if (menuPlankData != null)
			menuPlankData.ForceTitleBar(b);
	}
	
	
	/// <summary>
	/// One lobby is kept under hudRoot. Later calls return without doing anything while it exists.
	/// </summary>
	public virtual void InitLobby()
	{
		if (lobby == null)
		{
			GameObject g = Instantiate(lobbyPrefab) as GameObject;
			if (g != null)
			{
				g.transform.parent = hudRoot;
				g.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
				g.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
				g.name = "Lobby";
				lobby = g.GetComponent(typeof(Lobby)) as Lobby;
			}
		}
	}
	public virtual IEnumerator WaitForLobby()
	{
		// Ends when the lobby reports lobbyEnd or the field is nulled. WaitForLobbyDestroyed below
		// waits only for the field to be nulled, as DestroyLobby does.
		while (lobby != null && !lobby.lobbyEnd)
			yield return null;
	}
	public virtual IEnumerator WaitForLobbyDestroyed()
	{
		while (lobby != null)
			yield return null;
	}
	public virtual void DestroyLobby()
	{
		if (lobby != null)
		{
			Destroy(lobby.gameObject);
			lobby = null;
		}
	}
	
	
#endregion
#region Boosters
	public virtual Profile.Booster[] GetDisableBoosters()
	{
		// Returns null while no stage or level is selected. Otherwise it returns the current
		// level's disabledBoosters array.
		if (instance.currentStageIndex < 0 || instance.currentLevelIndex < 0)
			return null;
	
		return ConstData.instance.stageData[instance.currentStageIndex].levelData[instance.currentLevelIndex].disabledBoosters;
	}
	public virtual void InitializeBooster()
	{
		// Skipped when a manager already exists or the lobby is disabled.
		if (boosterMgr != null || !GetLobbyEnabled())
			return;
		
		if (boosterMgrPrefab != null 
			&& currentHudCam != null 
			&& lobbyBoosterRoot)
		{
			GameObject g = Instantiate(boosterMgrPrefab) as GameObject;
			if (g != null)
			{
				boosterMgr = g.GetComponent(typeof(InGameBoosterButtonMgr)) as InGameBoosterButtonMgr;
				if (boosterMgr != null)
				{
					
					// hudButtonMgr is prepared before it is handed to the ButtonEx on the manager.
					InitializeHudButtonMgr();
					
					// in your face button controller
					ButtonEx bex = ((ButtonEx)boosterMgr.gameObject.GetComponent(typeof(ButtonEx)));
					if (bex != null)
						bex.SetButtonMgr(hudButtonMgr);
					
					boosterMgr.transform.parent = lobbyBoosterRoot;
					boosterMgr.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
					boosterMgr.transform.localEulerAngles = new Vector3(0.0f, 0.0f, 0.0f);
					// Placed at zero scale, so it starts invisible after setup.
					boosterMgr.transform.localScale = new Vector3(0.0f, 0.0f, 0.0f);
					boosterMgr.SetupBoosterButton();
					
					// force values
					boosterMgr.SetDirty();
				}
			}
		}
	}
	public virtual void DestroyBoosters()
	{
		if (boosterMgr != null)
		{
			Destroy(boosterMgr.gameObject);
			boosterMgr = null;
		}
	}
	public virtual void ShowBoosterMgr(bool b)
	{
		if (boosterMgr != null)
		{
			// Showing requires the lobby to be enabled and activates the HUD and booster roots
			// first. Hiding leaves the roots active.
			bool showEnabled = b && GetLobbyEnabled();
			
			if (showEnabled)
			{
				SetHudRootActive(true);
				lobbyBoosterRoot.gameObject.SetActive(true);
			}
			
			boosterMgr.Show(showEnabled);
		}
	}
#endregion
#region Fortress
	public virtual void InitializeFortressRepair()
	{
		if (fortressRepairPrefab != null 
			&& currentHudCam != null 
			&& doorRoot)
		{
			// Unlike the other widgets, this doesn't check fortressRepair first. It uses
			// hudButtonMgr as it currently stands.
			GameObject g = Instantiate(fortressRepairPrefab) as GameObject;
			if (g != null)
			{
				fortressRepair = g.GetComponent(typeof(FortressRepairAlert)) as FortressRepairAlert;
				if (fortressRepair != null)
				{
					// in your face button controller
					ButtonEx bex = ((ButtonEx)fortressRepair.gameObject.GetComponent(typeof(ButtonEx)));
					if (bex != null)
						bex.SetButtonMgr(hudButtonMgr);
					
					fortressRepair.transform.parent = doorRoot;
					fortressRepair.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
					fortressRepair.transform.localEulerAngles = new Vector3(0.0f, 0.0f, 0.0f);
					fortressRepair.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
					fortressRepair.Init();
				}
			}
		}
	}
	public virtual void SetFortressRepairEnabled(bool b)
	{
		if (fortressRepair != null)
			fortressRepair.SetEnabled(b);
	}
	
	public virtual void DestroyFortressRepair()
	{
		if (fortressRepair != null)
		{
			Destroy(fortressRepair.gameObject);
			fortressRepair = null;
		}
	}
#endregion
#region Shop Shortcut	
	public virtual void ForceShopShortcut(string buttonTag)
	{
		// A missing shortcut is created and shown here. It is then forced active and moved back to
		// its root's local origin.
		if (shopShortcut == null)
		{
			Debug.Log("ForceShopShortcut: shopShortcut == null");
			InitializeShopShortcut(buttonTag);
			ShowShopShortcut(true);
		}
		
		if (shopShortcut != null)
		{
			if (!shopShortcut.gameObject.activeInHierarchy)
			{
				Debug.Log("ForceShopShortcut: !shopShortcut.gameObject.activeInHierarchy");
				Util.ForceActive(shopShortcut.gameObject, true);
			}
			
			Transform t = shopShortcut.transform;
			t.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
			t.localEulerAngles = new Vector3(0.0f, 0.0f, 0.0f);
		}
	}
	public virtual void ForceShopShortcutEx(string buttonTag)
	{
		ForceShopShortcut(buttonTag);
		
		if (shopShortcut != null)
		{
			// Stops any tween on the shortcut, then restores unit scale only if some axis is zero.
			// A newly created shortcut, which InitializeShopShortcut leaves at zero scale, becomes
			// visible this way.
			iTween.Stop(shopShortcut.gameObject);
			Transform t = shopShortcut.transform;
			
			if (t.localScale.x != 0 && t.localScale.y != 0 && t.localScale.z != 0)
				return;
			
			Debug.Log("ForceShopShortcutEx: root.localScale.x == 0 || root.localScale.y == 0 || root.localScale.z == 0");
			t.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		}
	}

	public virtual void InitializeShopShortcut(string buttonTag)
	{
		// An existing shortcut only takes the new tag. Creation also needs the prefab, a HUD
		// camera and a root.
		if (shopShortcut != null)
			shopShortcut.buttonTag = buttonTag;
		
		else if (shopShortcutPrefab != null 
			&& currentHudCam != null 
			&& shopShortcutRoot)
		{
			GameObject g = Instantiate(shopShortcutPrefab) as GameObject;
			if (g != null)
			{
				shopShortcut = g.GetComponent(typeof(ShopShortcutButton)) as ShopShortcutButton;
				if (shopShortcut != null)
				{
					
					if (hudCamera)
						hudCamera.Init();
					
					SetHudRootActive(true);
					shopShortcutRoot.gameObject.SetActive(true);
					
					InitializeHudButtonMgr();
					
					shopShortcut.transform.parent = shopShortcutRoot;
					shopShortcut.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
					shopShortcut.transform.localEulerAngles = new Vector3(0.0f, 0.0f, 0.0f);
					
					shopShortcut.Initialize(hudButtonMgr, buttonTag);
					
					// Scale is zeroed after Initialize, so the shortcut stays hidden until
					// something shows or forces it.
					shopShortcut.transform.localScale = new Vector3(0.0f, 0.0f, 0.0f);
				}
			}
		}
	}
	public virtual void DestroyShopShortcut()
	{
		if (shopShortcut != null)
		{
			Destroy(shopShortcut.gameObject);
			shopShortcut = null;
		}
	}
	public virtual void ShowShopShortcut(bool b)
	{
		if (shopShortcut != null)
		{
			if (b)
			{
				SetHudRootActive(true);
				// ShowStarCount enables this same SHOP_SHORTCUT layer.
				SetHudLayer(HudLayer.SHOP_SHORTCUT, true);
			}
			
			shopShortcut.Show(b);
		}
	}
	
	public virtual void SetShopShortcutTag(string newTag)
	{
		if (shopShortcut != null)
			shopShortcut.buttonTag = newTag;
	}
#endregion
#region Coin Counter

	public virtual void InitializeInGameCoinCounter()
	{
		if (inGameCoinCounter != null)
			return;
		// Needs inGameCoinCounterRoot, which InitInGameCoinRoot looks up. Unlike the shortcut and
		// star count, the counter ends at unit scale and is visible at once.
		if (inGameCoinCounterPrefab != null 
			&& currentHudCam != null 
			&& inGameCoinCounterRoot != null)
		{
			GameObject g = Instantiate(inGameCoinCounterPrefab) as GameObject;
			if (g != null)
			{
				inGameCoinCounter = g.GetComponent(typeof(InGameCoinCounter)) as InGameCoinCounter;
				if (inGameCoinCounter != null)
				{
					inGameCoinCounterRoot.gameObject.SetActive(true);
					
					inGameCoinCounter.transform.parent = inGameCoinCounterRoot;
					inGameCoinCounter.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
					inGameCoinCounter.transform.localEulerAngles = new Vector3(0.0f, 0.0f, 0.0f);
					
					inGameCoinCounter.Initialize();
					
					inGameCoinCounter.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
				}
			}
		}
	}
	public virtual void DestroyInGameCoinCounter()
	{
		if (inGameCoinCounter != null)
		{
			Destroy(inGameCoinCounter.gameObject);
			inGameCoinCounter = null;
		}
	}

	public virtual Transform GetInGameCoinCounterRoot()
	{
		return inGameCoinCounterRoot;
	}
	public virtual void InitInGameCoinRoot()
	{
		// Transform.Find looks up a child by this name under inGameRoot. The result is cached, and
		// the lookup runs only while the root is still null.
		if (inGameRoot != null && inGameCoinCounterRoot == null)
			inGameCoinCounterRoot = inGameRoot.Find("InGameCoinCounter");
	}

#endregion
#region Progress Bar

	public virtual void InitializeProgressBar()
	{
		if (progressBar != null)
			return;
		// Follows the same pattern as the coin counter. The bar is visible at unit scale once
		// initialized, and progressBarRoot must be set first by InitProgressBarRoot.
		if (progressBarPrefab != null 
			&& currentHudCam != null 
			&& progressBarRoot != null)
		{
			GameObject g = Instantiate(progressBarPrefab) as GameObject;
			if (g != null)
			{
				progressBar = g.GetComponent(typeof(ProgressBar)) as ProgressBar;
				if (progressBar != null)
				{
					progressBarRoot.gameObject.SetActive(true);
					
					progressBar.transform.parent = progressBarRoot;
					progressBar.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
					progressBar.transform.localEulerAngles = new Vector3(0.0f, 0.0f, 0.0f);
					
					progressBar.Initialize();
					
					progressBar.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
				}
			}
		}
	}
	public virtual void DestroyProgressBar()
	{
		if (progressBar != null)
		{
			Destroy(progressBar.gameObject);
			progressBar = null;
		}
	}

	public virtual Transform GetProgressBarRoot()
	{
		return progressBarRoot;
	}
	public virtual void InitProgressBarRoot()
	{
		// Cached lookup under inGameRoot, run only while progressBarRoot is unset.
		if (inGameRoot != null && progressBarRoot == null)
			progressBarRoot = inGameRoot.Find("ProgressBar");
	}

#endregion
#region Star Count
	
	public virtual void InitializeStarCount()
	{
		if (starCount != null)
			return;
		if (starCountPrefab != null 
			&& currentHudCam != null 
			&& starCountRoot != null)
		{
			GameObject g = Instantiate(starCountPrefab) as GameObject;
			if (g != null)
			{
				starCount = g.GetComponent(typeof(StarCount)) as StarCount;
				if (starCount != null)
				{
					
					if (hudCamera)
						hudCamera.Init();
					
					SetHudRootActive(true);
					starCountRoot.gameObject.SetActive(true);
					
					starCount.transform.parent = starCountRoot;
					starCount.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
					starCount.transform.localEulerAngles = new Vector3(0.0f, 0.0f, 0.0f);
					
					starCount.Initialize();
					
					// Left at zero scale after Initialize, so it is hidden until shown.
					starCount.transform.localScale = new Vector3(0.0f, 0.0f, 0.0f);
				}
			}
		}
	}
	public virtual void DestroyStarCount()
	{
		if (starCount != null)
		{
			Destroy(starCount.gameObject);
			starCount = null;
		}
	}
	public virtual void ShowStarCount(bool b)
	{
		if (starCount != null)
		{
			if (b)
			{
				SetHudRootActive(true);
				SetHudLayer(HudLayer.SHOP_SHORTCUT, true);
			}
			
			starCount.Show(b);
		}
	}
	
	public virtual void PunchStarCount()
	{
		if (starCount != null)
			starCount.Punch();
	}

#endregion
}
