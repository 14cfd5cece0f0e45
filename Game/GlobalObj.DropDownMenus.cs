/*
 * Runs the drop-down menus and the menu planks under them as a state machine held in
 * dropDownMenuState and stepped each frame by DropDownMenuUpdate. A plank mode picks which
 * drop-down object and button set are live. Then one of two show paths runs: one plays clips at
 * normal speed, the other poses clips at time zero and steps them by hand on real time, so they
 * move while play is stopped. Hiding reverses this, and after the paused plank End clip,
 * OnPlanksHiddenCB runs the follow-up stored in onPlanksHidden. Button hits are routed to pause,
 * resume, restart, menu, shop, profile and settings handlers.
 */
using UnityEngine;

public partial class GlobalObj : MonoBehaviour
{
	/// <summary>
	/// Maps a plank mode to one drop-down type and its button set. Briefing and next-day modes get
	/// none and leave buttonData null. Profile, settings, credits, stats and shop share the return
	/// bar, and challenge results, losing results and winning each have their own set. Any unlisted
	/// mode, PLANK_PAUSE among them, falls to the pause drop-down. The mode is stored in
	/// menuPlankData first, so later hides and button routing read it.
	/// </summary>
	public virtual void SetupDropDownButtonData(MenuPlankData.MenuPlankMode mode)
	{
		menuPlankData.menuPlankMode = mode;
		switch(menuPlankData.menuPlankMode) 
		{
			case MenuPlankData.MenuPlankMode.PLANK_BRIEFING:
			case MenuPlankData.MenuPlankMode.PLANK_CHALLENGE_BRIEFING:
			case MenuPlankData.MenuPlankMode.PLANK_ENDLESS_ASSAULT_NEXT_DAY:
				SetDropDown(DropDownType.DROP_DOWN_NONE);
				buttonData = null;
				break;
			case MenuPlankData.MenuPlankMode.PLANK_PROFILE:
			case MenuPlankData.MenuPlankMode.PLANK_SETTINGS:
			case MenuPlankData.MenuPlankMode.PLANK_CREDITS:
			case MenuPlankData.MenuPlankMode.PLANK_STATS:
			case MenuPlankData.MenuPlankMode.PLANK_SHOP:
				SetDropDown(DropDownType.DROP_DOWN_RETURN);
				buttonData = buttonDataReturn;
				break;
			case MenuPlankData.MenuPlankMode.PLANK_CHALLENGE_SUCCESS:
			case MenuPlankData.MenuPlankMode.PLANK_CHALLENGE_SUCCESS_REWARD:
			case MenuPlankData.MenuPlankMode.PLANK_CHALLENGE_FAIL:
				SetDropDown(DropDownType.DROP_DOWN_CHALLENGE_END);
				buttonData = buttonDataChallengeEnd;
				break;
			case MenuPlankData.MenuPlankMode.PLANK_LOSER:
			case MenuPlankData.MenuPlankMode.PLANK_LOSER_REWARD:
			case MenuPlankData.MenuPlankMode.PLANK_ENDLESS_ASSAULT_END:
				SetDropDown(DropDownType.DROP_DOWN_LOSE);
				buttonData = buttonDataLose;
				break;
			case MenuPlankData.MenuPlankMode.PLANK_WINNER:
				SetDropDown(DropDownType.DROP_DOWN_WIN);
				buttonData = buttonDataWin;
				break;
			default:
				SetDropDown(DropDownType.DROP_DOWN_PAUSE);
				buttonData = buttonDataPause;
				break;
		}
		// The Unity object test skips activation when no drop-down object is current after the
		// switch.
		if(dropDown)
			dropDown.SetActive(true);
	}

	/// <summary>
	/// The overloads chain down to the five-argument form, defaulting to speed 1, taking a screen
	/// grab, and showing both the drop-down and the planks.
	/// </summary>
	public virtual void StartPausedDropDownShow( MenuPlankData.MenuPlankMode mode) { StartPausedDropDownShow( mode, 1.0f); }
	public virtual void StartPausedDropDownShow( MenuPlankData.MenuPlankMode mode, float speedMult) { StartPausedDropDownShow( mode, speedMult, false); }
	/// <summary>
	/// Paused counterpart of StartDropDownShow: the drop-down is only posed at the first frame of
	/// ShowMenu, and DropDownMenuUpdate advances it while dropDownShow is true.
	/// </summary>
	public virtual void DropDownShow( MenuPlankData.MenuPlankMode mode)
	{
		SetupDropDownButtonData( mode);

		if(dropDown)
		{
			// Slot 0 is the pause button, hidden while the menu is open; slots 1 to 5 are the menu
			// entries that UpdateWaitForButton's switch acts on.
			buttonData.buttonData[0].active = false;
			for (int i = 1; i < 6; i++)
				buttonData.buttonData[i].active = true;
			
			dropDown.SetActive(true);
				CrossFadePausedAnim( dropDown, "ShowMenu", 0);
		}
		
		// The in-game bar is hidden whether or not a drop-down exists.
		inGameDropDown.SetActive(false);

		dropDownShow = true;
		// Comparing against the array entry identifies the pause drop-down, the only one that
		// toggles pause-menu play.
		if(dropDown == dropDownArray[(int)DropDownType.DROP_DOWN_PAUSE])
			EnablePauseMenuPlay(true);
	}

	/// <summary>
	/// Activates the planks before SetupMenuPlanks lays them out, then poses Start at time zero;
	/// DropDownMenuUpdate plays it forward while menuPlanksShow is true.
	/// </summary>
	public virtual void MenuPlanksShow( MenuPlankData.MenuPlankMode mode)
	{
		menuPlankData.menuPlanks.SetActive( true);
		menuPlankData.SetupMenuPlanks( mode);
		CrossFadePausedAnim( menuPlankData.menuPlanks, "Start", 0);
		menuPlanksShow = true;
	}

	public virtual void StartPausedDropDownShow( MenuPlankData.MenuPlankMode mode, float speedMult, bool skipGrab) { StartPausedDropDownShow( mode, speedMult, skipGrab, true); }
	public virtual void StartPausedDropDownShow( MenuPlankData.MenuPlankMode mode, float speedMult, bool skipGrab, bool showDropDown) { StartPausedDropDownShow( mode, speedMult, skipGrab, showDropDown, true); }
	public virtual void StartPausedDropDownShow( MenuPlankData.MenuPlankMode mode, float speedMult, bool skipGrab, bool showDropDown, bool showMenuPlanks)
	{
		// animSpeedMult scales only the paused show step. For example 2.0 turns a 0.5 s real-time
		// gap into a 1.0 s clip advance; the hide step ignores it.
		animSpeedMult = speedMult;
		// skipGrab lets a caller keep whatever screen grab is already in place.
		if(!skipGrab)
		{
			switch(mode) 
			{
				case MenuPlankData.MenuPlankMode.PLANK_PAUSE:
				case MenuPlankData.MenuPlankMode.PLANK_ENDLESS_ASSAULT_PAUSE:
				case MenuPlankData.MenuPlankMode.PLANK_CHALLENGE_PAUSE:
				case MenuPlankData.MenuPlankMode.PLANK_LOSER:
				case MenuPlankData.MenuPlankMode.PLANK_LOSER_REWARD:
				case MenuPlankData.MenuPlankMode.PLANK_WINNER:
				case MenuPlankData.MenuPlankMode.PLANK_ENDLESS_ASSAULT_END:
				case MenuPlankData.MenuPlankMode.PLANK_ENDLESS_ASSAULT_NEXT_DAY:
				case MenuPlankData.MenuPlankMode.PLANK_CHALLENGE_SUCCESS:
				case MenuPlankData.MenuPlankMode.PLANK_CHALLENGE_SUCCESS_REWARD:
				case MenuPlankData.MenuPlankMode.PLANK_CHALLENGE_FAIL:
					// Pause and result modes take a desaturated grab of the game view behind the
					// planks and hide the in-game HUD layer.
					grabCam = ScreenGrab.RequestScreenGrab( FadeMode.FADE_DESATURATE, null, null, true);
					instance.HideInGameHudLayer( 0.5f);
					break;
				// The shop grabs only through the HUD camera when one exists; other modes,
				// briefing among them, take no grab.
				case MenuPlankData.MenuPlankMode.PLANK_SHOP:
					if(hudCamera != null)
						hudCamera.SimpleScreenGrab(FadeMode.FADE_DESATURATE);
					break;
			}
		}

		// The state is set before showing, so the next DropDownMenuUpdate steps the paused clips.
		dropDownMenuState = DropDownMenuState.PAUSED_DROP_DOWN_SHOW;
		if (showDropDown)
			DropDownShow (mode);
		else 
		{
			// Without a drop-down the in-game bar is still hidden, matching DropDownShow.
			inGameDropDown.SetActive( false);
		}

		if(showMenuPlanks)
			MenuPlanksShow( mode);

		// Seeds the real-time clock, so the first paused step measures from now and not from an
		// earlier menu.
		pausedAnimTime = Time.realtimeSinceStartup;
		// Briefing drops silently; every other mode plays the drop sound.
		if(mode != MenuPlankData.MenuPlankMode.PLANK_BRIEFING)
			AudioMgr.instance.PlayClip(SoundType.PLANKS_DROP_DOWN);
	}

	/// <summary>
	/// Poses go at the first frame of animName without letting it play. Speed 0 keeps Unity's own
	/// update from moving it, and Sample applies the pose at once. UpdatePausedAnim and
	/// UpdatePausedLoopAnim then move state.time by hand.
	/// </summary>
	public virtual void CrossFadePausedAnim( GameObject go, string animName, float blend) 
	{
		go.animation.CrossFade(animName, blend);
		
		AnimationState state = go.animation[animName];
		float animLength = go.animation[animName].clip.length;
		state.time = 0;
		state.speed = 0;
		go.animation.Sample();
	}

	// returns TRUE when animation completed
	public virtual bool UpdatePausedAnim( GameObject go, string animName, float delta) 
	{
		// Advances a posed clip by delta seconds, clamping at its length so the last frame holds.
		// For example, a 1.2 s clip at 1.1 with delta 0.3 ends at 1.2 and returns true, and later
		// calls leave it there and keep returning true.
		AnimationState state = go.animation[animName];
		float animLength = go.animation[animName].clip.length;
		if(state.time < animLength)
		{
			state.time += delta;
			if( state.time >= animLength)
				state.time = animLength;
			go.animation.Sample();
		}
		return (state.time >= animLength);
	}

	public virtual void UpdatePausedLoopAnim( GameObject go, string animName, float delta) 
	{
		// Subtracts one clip length once time passes it: a 1.0 s loop at 0.9 plus 0.3 becomes 0.2.
		// A time equal to the length is kept.
		AnimationState state = go.animation[animName];
		float animLength = go.animation[animName].clip.length;
		state.time += delta;
		if( state.time > animLength)
			state.time -= animLength;
		
		go.animation.Sample();
	}

	/// <summary>
	/// Runs when the paused hide completes. The plank prefab hears of it first, with no receiver
	/// required, then onPlanksHidden picks the follow-up.
	/// </summary>
	private void OnPlanksHiddenCB() 
	{
		if(menuPlankData != null && menuPlankData.planksDownPrefab)
			menuPlankData.planksDownPrefab.SendMessage( "OnPlanksHiddenCB", null, SendMessageOptions.DontRequireReceiver);

		switch(onPlanksHidden)
		{
			// NONE returns with no further action.
			case OnPlanksHidden.NONE:
				return;
			case OnPlanksHidden.SHOP_SHORTCUT_DESTROY:
				DestroyShopShortcut();
			break;
			case OnPlanksHidden.SHOP_SHOW:
				StartShopShow(selectedShopType, selectedShopMode);	
			break;
			// The state is disabled after loading, so the update loop stops stepping menus.
			case OnPlanksHidden.LOAD_NEXT_LEVEL:
				OnLoadNextLevel();
				dropDownMenuState = DropDownMenuState.DISABLED;
			break;
			// With a drop-down present, the pause bar comes back directly; otherwise the
			// StartInGameDropDownShow coroutine is started by name.
			case OnPlanksHidden.WAIT_FOR_PAUSE:
				if(dropDown)
					StartWaitForPause();
				else
					StartCoroutine("StartInGameDropDownShow");
			break;
		}
	}

	public virtual void StartPausedDropDownHide( bool fadeOut, OnPlanksHidden _onPlanksHidden) { StartPausedDropDownHide( fadeOut, _onPlanksHidden, true); }
	/// <summary>
	/// Hides all six buttons and poses HideMenu at its first frame for the paused hide step.
	/// </summary>
	public virtual void HideDropDown()
	{
		// hide buttons
		for (int i = 0; i < 6; i++) 
			buttonData.buttonData[i].active = false;
		dropDown.SetActive(true);

		// When the drop-down had moved on to MenuLoop, that loop is stopped first, so it does not
		// keep playing under the posed HideMenu.
		if(!dropDownShow)
		{
			dropDownShow = true;
			dropDown.animation.Stop("MenuLoop");
		}
		CrossFadePausedAnim( dropDown, "HideMenu", 0);
	}

	/// <summary>
	/// The overloads default to hiding the buttons and turning pause-menu play off.
	/// </summary>
	public virtual void StartPausedDropDownHide( bool fadeOut, OnPlanksHidden _onPlanksHidden, bool hideDropDownButtons) { StartPausedDropDownHide( fadeOut, _onPlanksHidden, hideDropDownButtons, true); }
	/// <summary>
	/// Paused hide: stores the follow-up for OnPlanksHiddenCB, poses the plank End clip, and leaves
	/// DropDownMenuUpdate to run it on real time.
	/// </summary>
	public virtual void StartPausedDropDownHide( bool fadeOut, OnPlanksHidden _onPlanksHidden, bool hideDropDownButtons, bool switch2Pause)
	{
		dropDownMenuState = DropDownMenuState.PAUSED_DROP_DOWN_HIDE;

		onPlanksHidden = _onPlanksHidden;

		// fadeOut starts the HUD camera fade with OnResumeCompleteCB as its completion callback.
		if(fadeOut && currentHudCam)
			hudCamera.StartFadeOut( OnResumeCompleteCB, null);

		if(hideDropDownButtons && dropDown)
			HideDropDown();

		// Inactive planks are reactivated and laid out from the stored mode, so End has something
		// to play.
		if(!menuPlankData.menuPlanks.activeInHierarchy)
		{
			menuPlankData.menuPlanks.SetActive(true);
			menuPlankData.SetupMenuPlanks( menuPlankData.menuPlankMode);
		}

		inGameDropDown.SetActive(false);

		// As for the drop-down, a plank Loop still running is stopped before End is posed.
		if(!menuPlanksShow)
		{
			menuPlanksShow = true;
			menuPlankData.menuPlanks.animation.Stop("MenuLoop");
		}

		pausedAnimTime = Time.realtimeSinceStartup;

		// With switch2Pause false, pause-menu play is left as it is; StartPausedDropDown2Shop
		// passes false.
		if(switch2Pause && dropDown == dropDownArray[(int)DropDownType.DROP_DOWN_PAUSE])
			EnablePauseMenuPlay(false);

		AudioMgr.instance.PlayClip(SoundType.PLANKS_UP);

		// The prefab is told first, and End is posed last, so its pose is what Sample leaves.
		if(menuPlankData != null && menuPlankData.planksDownPrefab)
			menuPlankData.planksDownPrefab.SendMessage( "StartPausedDropDownHideCB", null, SendMessageOptions.DontRequireReceiver);
		CrossFadePausedAnim( menuPlankData.menuPlanks, "End", 0);
	}

	public virtual void StartPausedDropDown2Shop( bool fadeOut)
	{
		// Raises the planks and opens the shop once they are gone; the drop-down buttons stay as
		// they are.
		StartPausedDropDownHide( fadeOut, OnPlanksHidden.SHOP_SHOW, false, false);
	}

	/// <summary>
	/// Unpaused show path: clips play at speed 1 under Unity's own update and queue their loops, so
	/// in DROP_DOWN_SHOW DropDownMenuUpdate only polls buttons.
	/// </summary>
	public virtual void StartDropDownShow(MenuPlankData.MenuPlankMode mode)
	{
		SetupDropDownButtonData( mode);
	
		dropDownMenuState = DropDownMenuState.DROP_DOWN_SHOW;

		if(dropDown)
		{
			buttonData.buttonData[0].active = false;
			for (int i = 1; i < 6; i++)
				buttonData.buttonData[i].active = true;
			
			AudioMgr.instance.PlayClip(SoundType.PLANKS_DROP_DOWN);

			// Stop clears any queued clip before Start fades in. Sample applies its first pose,
			// and MenuLoop is queued to follow.
			dropDown.animation.Stop();
			dropDown.SetActive(true);
			dropDown.animation.CrossFade("Start", 0.1f);
			dropDown.animation["Start"].speed = 1.0f;
			dropDown.animation.Sample();
			dropDown.animation.CrossFadeQueued( "MenuLoop", 0);
			dropDown.animation["MenuLoop"].speed = 1.0f;
		}
		
		inGameDropDown.SetActive(false);

		// Credits and stats show no planks; every other mode does.
		bool showMenuPlanks = false;
		switch( mode) 
		{
			case MenuPlankData.MenuPlankMode.PLANK_CREDITS:
			case MenuPlankData.MenuPlankMode.PLANK_STATS:
				showMenuPlanks = false;
				break;
			default:
				showMenuPlanks = true;
				break;
		}
		if(showMenuPlanks)
		{
			// Activates the planks, then plays the intro clips when they are in the active
			// hierarchy; the layout is set up in either case.
			menuPlankData.menuPlanks.SetActive(true);
			if(menuPlankData.menuPlanks.activeInHierarchy)
			{
				menuPlankData.menuPlanks.animation.Play("Start");
				menuPlankData.menuPlanks.animation["Start"].speed = 1.0f;
				menuPlankData.menuPlanks.animation.Sample();
				menuPlankData.menuPlanks.animation.CrossFadeQueued( "Loop", 0);
				menuPlankData.menuPlanks.animation["Loop"].speed = 1.0f;
			}
			menuPlankData.SetupMenuPlanks( mode);
		}
		else
		{
			// Inactive planks also make later activeInHierarchy checks skip their End clip.
			menuPlankData.menuPlanks.SetActive( false);
		}

		if(dropDown == dropDownArray[(int)DropDownType.DROP_DOWN_PAUSE])
			EnablePauseMenuPlay(true);

		pausedAnimTime = Time.realtimeSinceStartup;
	}

	/// <summary>
	/// Plays End at speed 1 with the sound, only while the planks are active in the hierarchy.
	/// Nothing is posed, so the clip runs under Unity's own update.
	/// </summary>
	public virtual void StartMenuPlanksHide()
	{
		if(menuPlankData.menuPlanks.activeInHierarchy) 
		{
			menuPlankData.menuPlanks.animation.Stop("Loop");
			menuPlankData.menuPlanks.animation.CrossFade("End", 0.1f);
			AudioMgr.instance.PlayClip(SoundType.PLANKS_UP);
			menuPlankData.menuPlanks.animation["End"].speed = 1.0f;
		}
	}

	public virtual void StartDropDownHide() { StartDropDownHide( false); }
	/// <summary>
	/// Unpaused hide: hideDropDown picks the Hide clip, otherwise HideMenu runs. There is no
	/// completion callback here; OnDropDownHide runs at once while the clips are still fading.
	/// </summary>
	public virtual void StartDropDownHide( bool hideDropDown)
	{
		dropDownMenuState = DropDownMenuState.DROP_DOWN_HIDE;

		if(dropDown)
		{
			// hide buttons
			for (int i = 0; i < 6; i++) 
				buttonData.buttonData[i].active = false;
			dropDown.SetActive(true);
		
			if(hideDropDown)
			{
				dropDown.animation.CrossFade("Hide", 0.1f);
				dropDown.animation["Hide"].speed = 1.0f;
			}
			else
			{
				dropDown.animation.CrossFade("HideMenu", 0.1f);
				dropDown.animation["HideMenu"].speed = 1.0f;
			}
		}

		if(menuPlankData.menuPlanks.activeInHierarchy) 
		{
			menuPlankData.menuPlanks.animation.Stop("Loop");
			menuPlankData.menuPlanks.animation.CrossFade("End", 0.1f);
			menuPlankData.menuPlanks.animation["End"].speed = 1.0f;
		}

		if(dropDown == dropDownArray[(int)DropDownType.DROP_DOWN_PAUSE])
			EnablePauseMenuPlay(false);

		// The follow-up starts immediately, before the hide clips have finished.
		OnDropDownHide();
	}

	/// <summary>
	/// Returns to in-game play. Both the lose and pause drop-downs are switched off, the pause
	/// drop-down and its buttons become current for the next pause, and only the in-game bar with
	/// the pause button stays visible.
	/// </summary>
	public virtual void StartWaitForPause()
	{
		dropDownArray[(int)DropDownType.DROP_DOWN_LOSE].SetActive(false);
		dropDownArray[(int)DropDownType.DROP_DOWN_PAUSE].SetActive(false);
		dropDown = dropDownArray[(int)DropDownType.DROP_DOWN_PAUSE];
		buttonData = buttonDataPause;
		
		dropDownMenuState = DropDownMenuState.WAIT_FOR_PAUSE;
		
		// show pause button
		buttonData.buttonData[0].active = true;
		inGameDropDown.SetActive(true);
		menuPlankData.menuPlanks.SetActive(false);
		buttonData.buttonData[0].active = true;

		// The booster manager is shown only when the pause button is in PAUSE_PAUSE mode.
		if( pauseButtonMode == PauseButtonMode.PAUSE_PAUSE)
			ShowBoosterMgr(true);
	}

	/// <summary>
	/// Chooses what follows a hide from the mode shown last. Briefing and next day go straight to
	/// waiting for pause, and in-game modes restart the in-game bar. Settings returns to the main
	/// menu drop-down, credits goes back to settings, and stats goes back to profile. Profile and
	/// unlisted modes do nothing here.
	/// </summary>
	public virtual void OnDropDownHide()
	{
		switch(menuPlankData.menuPlankMode)
		{
			case MenuPlankData.MenuPlankMode.PLANK_BRIEFING:
			case MenuPlankData.MenuPlankMode.PLANK_ENDLESS_ASSAULT_NEXT_DAY:
				StartWaitForPause();
				break;
			case MenuPlankData.MenuPlankMode.PLANK_PAUSE:
			case MenuPlankData.MenuPlankMode.PLANK_LOSER:
			case MenuPlankData.MenuPlankMode.PLANK_LOSER_REWARD:
			case MenuPlankData.MenuPlankMode.PLANK_WINNER:
			case MenuPlankData.MenuPlankMode.PLANK_LEVEL_UPDATE:
			case MenuPlankData.MenuPlankMode.PLANK_ENDLESS_ASSAULT_END:
			case MenuPlankData.MenuPlankMode.PLANK_ENDLESS_ASSAULT_PAUSE:
			case MenuPlankData.MenuPlankMode.PLANK_CHALLENGE_PAUSE:
					StartCoroutine("StartInGameDropDownShow");
				break;
			case MenuPlankData.MenuPlankMode.PLANK_PROFILE:
				break;
			case MenuPlankData.MenuPlankMode.PLANK_SETTINGS:
				MainMenu.instance.StartDropDownMain( 0, 0);
				break;
			case MenuPlankData.MenuPlankMode.PLANK_CREDITS:
				StartDropDownShow( MenuPlankData.MenuPlankMode.PLANK_SETTINGS);
				break;
			case MenuPlankData.MenuPlankMode.PLANK_STATS:
				StartDropDownShow( MenuPlankData.MenuPlankMode.PLANK_PROFILE);
				break;
		}
	}

	/// <summary>
	/// Only the profile and settings planks have their own buttons polled, each with the frame's
	/// deltaTime.
	/// </summary>
	public virtual void UpdateWaitForMenuPlanksButton()
	{
		switch(menuPlankData.menuPlankMode) 
		{
			case MenuPlankData.MenuPlankMode.PLANK_PROFILE:
				UpdateWaitForProfileButton( Time.deltaTime);
				break;
			case MenuPlankData.MenuPlankMode.PLANK_SETTINGS:
				UpdateWaitForSettingsButton( Time.deltaTime);
				break;
			case MenuPlankData.MenuPlankMode.PLANK_CREDITS:
			case MenuPlankData.MenuPlankMode.PLANK_STATS:
				break;
		}
	}

	/// <summary>
	/// Per-frame driver dispatching on dropDownMenuState; DISABLED and DROP_DOWN_HIDE do no work.
	/// </summary>
	public virtual void DropDownMenuUpdate()
	{
		switch( dropDownMenuState) 
		{
			case DropDownMenuState.DISABLED:
				return;
			case DropDownMenuState.WAIT_FOR_PAUSE:
			case DropDownMenuState.DROP_DOWN_SHOW:
				UpdateWaitForButton( Time.deltaTime);
				break;
			case DropDownMenuState.DROP_DOWN_HIDE:
				break;
			case DropDownMenuState.PAUSED_DROP_DOWN_SHOW:
			{
				// Real time is measured between calls, so the clips advance even when scaled game
				// time does not.
				float curTime = Time.realtimeSinceStartup;
				float delta = (curTime - pausedAnimTime) * animSpeedMult;
				pausedAnimTime = curTime;
				if(dropDown)
				{
					// waitForBlinkTime counts down on Time.deltaTime, and on reaching zero the
					// button at waitForBlinkButton starts blinking; a button hit sets it to zero.
					if(waitForBlinkTime > 0)
					{
						waitForBlinkTime -= Time.deltaTime;
						if(waitForBlinkTime <= 0)
							buttonData.buttonData[ waitForBlinkButton].blinking = true;
					}
		
					// Button updates get at least 0.016 s, so a zero real-time gap still moves
					// button states.
					UpdateWaitForButton( Mathf.Max( delta, 0.016f));
					
					if(dropDown)
					{
						if(dropDownShow)
						{
							// ShowMenu runs once to its end, then dropDownShow clears and MenuLoop
							// takes over, wrapping each frame.
							if( UpdatePausedAnim( dropDown, "ShowMenu", delta))
							{	
								dropDownShow = false;
								dropDown.animation.Play("MenuLoop");
							}
						}
						else
						{
							UpdatePausedLoopAnim( dropDown, "MenuLoop", delta);
						}
					}
				}

				if( menuPlanksShow)
				{
					// The planks follow the same pattern with Start, then Loop.
					if( UpdatePausedAnim( menuPlankData.menuPlanks, "Start", delta))
					{	
						menuPlanksShow = false;
						menuPlankData.menuPlanks.animation.Play("Loop");
					}
				}
				else
				{
					UpdatePausedLoopAnim( menuPlankData.menuPlanks, "Loop", delta);
				}
			}
				break;
			case DropDownMenuState.PAUSED_DROP_DOWN_HIDE:
			{
				// Button states keep updating while the menus rise, but no hit is read.
				if(buttonData != null)
					UpdateButtonState( Time.deltaTime, buttonData, 1 << instance.hudHandleLayer);
				float curTime = Time.realtimeSinceStartup;
				// This step is not scaled by animSpeedMult.
				float delta = curTime - pausedAnimTime;
				pausedAnimTime = curTime;

				bool done = false;
				if(dropDown)
					done = UpdatePausedAnim( dropDown, "HideMenu", delta);
				done = UpdatePausedAnim( menuPlankData.menuPlanks, "End", delta);
					
				if( done)
					OnPlanksHiddenCB();
			}
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// Loads the next level of the current stage, or that stage's level select after the last
	/// level. With 5 levels, index 3 loads 4, while index 4 removes the shop shortcut and loads
	/// level select. A negative stage index does nothing.
	/// </summary>
	public virtual void OnLoadNextLevel()
	{
		if( currentStageIndex >= 0)
		{
			Profile.StageData stageData = SaveData.instance.CurrentProfile().stageData[ currentStageIndex];
			
			if( currentLevelIndex < stageData.levelData.Length - 1)
				OnLevelSelect( currentLevelIndex + 1);
			else
			{
				// end of stage
				DestroyShopShortcut();
				LoadLevelSelect( currentStageIndex);
			}
		}
	}

	/// <summary>
	/// Polls the menu buttons, lets the back key stand in for a hit, and runs the chosen action;
	/// each handled index also clears selectedButton.
	/// </summary>
	public virtual void UpdateWaitForButton(float delta) 
	{
		UpdateWaitForMenuPlanksButton();
		
		int iButton = UpdateButtons(delta, buttonData, 1 << instance.hudHandleLayer);
		
		// Any hit stops the blink countdown, and on winner, loser-reward and level-update planks
		// it also stops DoAnimateStars.
		if( iButton >= 0)
		{
			waitForBlinkTime = 0;
			
			if( menuPlankData.menuPlankMode == MenuPlankData.MenuPlankMode.PLANK_WINNER || menuPlankData.menuPlankMode == MenuPlankData.MenuPlankMode.PLANK_LOSER_REWARD || menuPlankData.menuPlankMode == MenuPlankData.MenuPlankMode.PLANK_LEVEL_UPDATE)
				StopCoroutine("DoAnimateStars");
		}

		// In a scene with SceneDefs, the back key picks button 0 under PauseReason.COUNT while
		// timeSpeed is nonzero. In the pause menu it picks button 1 once timeSpeed is zero, and
		// level end and popups ignore it. Without SceneDefs it acts as button 4.
		if(instance.BackButtonPressed())
		{
			if(SceneDefs.instance != null)
			{
				switch( pauseReason) 
				{
					case PauseReason.COUNT:
						if(instance.timeSpeed != 0)
						{
							iButton = 0;		// RESUME
							instance.ProcessBackButton();
						}
						break;
					case PauseReason.PAUSE_MENU:
						if(instance.timeSpeed == 0)
						{
							iButton = 1;		// NEXT
							instance.ProcessBackButton();
						}
						break;
					case PauseReason.LEVEL_END:
					case PauseReason.FORTRESS_REPAIR_POPUP:
					case PauseReason.IN_GAME_BOOSTER_MGR:
						break;
				}
			}
			else
			{
				iButton = 4;		// RETURN
				instance.ProcessBackButton();
			}
		}
		
		switch(iButton)
		{
			case 0:
			OnPauseHit(); 
			selectedButton = -1;
			break;
			case 1:
				// Button 1 means next level on winner, level-update and shop planks, and resume
				// elsewhere.
				if(menuPlankData.menuPlankMode == MenuPlankData.MenuPlankMode.PLANK_WINNER || menuPlankData.menuPlankMode == MenuPlankData.MenuPlankMode.PLANK_LEVEL_UPDATE || menuPlankData.menuPlankMode == MenuPlankData.MenuPlankMode.PLANK_SHOP)
				OnNextLevelHit(); 
			else
				OnResumeHit();

			selectedButton = -1;
			break;
			case 2:
			StartCoroutine( OnRestartHit());
			selectedButton = -1;
			break;
			case 3:
			StartCoroutine( OnMenuHit());
			selectedButton = -1;
			break;
			case 4:
			OnMenuReturnHit();
			selectedButton = -1;
			break;
			case 5:
			// Endless assault opens the assault shop; other modes open the default one.
			OnShopHit( IsEndlessAssault() ? ShopType.SHOP_TYPE_ASSAULT : ShopType.SHOP_TYPE_DEFAULT);
			selectedButton = -1;
			break;
			default:
			break;
		}
	}

	/// <summary>
	/// Indices 0 to 11 form four groups of three, one per profile slot: 0-2 and 3-5 select, 6-8
	/// open stats, 9-11 delete. For example, button 10 deletes profile 1. Polling stops while a
	/// dialog is up.
	/// </summary>
	public virtual void UpdateWaitForProfileButton( float delta) 
	{
		if(dialog != null)
			return;

		int iButton = UpdateButtons(delta, profileButtonData, 1 << instance.menuButtonLayer);
		switch(iButton)
		{
			case 0:
			case 1:
			case 2:
			OnProfile(iButton - 0);
			menuPlankData.OnMenuPlanksButtonHit();
			break;
			case 3:
			case 4:
			case 5:
			OnProfile(iButton - 3);
			menuPlankData.OnMenuPlanksButtonHit();
			break;
			case 6:
			case 7:
			case 8:
			OnProfileStats(iButton - 6);
			break;
			case 9:
			case 10:
			case 11:
			OnProfileDeleted(iButton - 9);
			menuPlankData.OnMenuPlanksButtonHit();
			break;
		}
	}
	
	public virtual void OnProfile(int nProfile)
	{
		// Switches the saved current profile and caches it before the plank is redrawn.
		SaveData.instance.SetCurrentProfile( nProfile);
		currentProfile = SaveData.instance.CurrentProfile();
		menuPlankData.SetupPlankProfile();
	}

	public virtual void OnProfileStats( int nProfile)
	{
		// Locks the profile buttons, sets the planks to the stats layout, raises them, and hands
		// over to the main menu.
		DisableButtons(profileButtonData.buttonData);
		
		menuPlankData.SetupMenuPlanks( MenuPlankData.MenuPlankMode.PLANK_STATS);
		StartMenuPlanksHide();
		MainMenu.instance.OnProfileStats( nProfile);
	}

	public virtual void OnProfileDeleted( int nProfile)
	{
		// While the confirm dialog is open, the slot's 3-5 button is shown and its select, stats
		// and delete buttons are hidden. BakDisableButtons then disables the set until
		// RestoreButtons runs after the choice.
		instance.profileButtonData.buttonData[3 + nProfile].active = true;
		instance.profileButtonData.buttonData[0 + nProfile].active = false;
		instance.profileButtonData.buttonData[6 + nProfile].active = false;
		instance.profileButtonData.buttonData[9 + nProfile].active = false;
		BakDisableButtons(profileButtonData.buttonData);
		
		selectedForDeletionProfile = nProfile;
		// The dialog is placed at element 4 of the slot's plank.
		Vector3 pos = menuPlankData.profileData[ nProfile].elements[4].position;
		string text = LocMgr.GetText( "#REMOVE_PROFILE");
		ShowDialog( text, pos, DoDeleteProfileChoice, null, DialogButtonConfig.SHOW_BOTH);
	}
	
	public virtual void DoDeleteProfileChoice(int n, object dialogObj) 
	{
		// A negative selectedForDeletionProfile ignores the call. Otherwise a nonzero n deletes,
		// while zero cancels and swaps the slot's buttons back.
		if(selectedForDeletionProfile >= 0)
		{
			if( n != 0)
			{
				DoDeleteProfile( selectedForDeletionProfile);
				RestoreButtons(profileButtonData.buttonData);
			}
			else
			{
				RestoreButtons(profileButtonData.buttonData);
				
				instance.profileButtonData.buttonData[3 + selectedForDeletionProfile].active = false;
				instance.profileButtonData.buttonData[0 + selectedForDeletionProfile].active = true;
				instance.profileButtonData.buttonData[6 + selectedForDeletionProfile].active = true;
				instance.profileButtonData.buttonData[9 + selectedForDeletionProfile].active = true;
			}
		}
	} 
	
	public virtual void DoDeleteProfile( int nProfile)
	{
		SaveData.instance.DeleteProfile( nProfile);
		menuPlankData.SetupPlankProfile();
	}

	public virtual GlobalButtonData GetSettingsButtonData()
	{
		return settingsButtonData;
	}

	public virtual AudioSettingsState GetCurrentAudioSettings()
	{
		// Maps two profile flags onto three states. Audio off wins, so audio off with music on
		// still reads AUDIO_OFF.
		bool audioEnabled = SaveData.instance.CurrentProfile().AudioEnabled();
		bool musicEnabled = SaveData.instance.CurrentProfile().MusicEnabled();

		if(audioEnabled)
			return (musicEnabled ? AudioSettingsState.AUDIO_ON : AudioSettingsState.MUSIC_OFF);
		return AudioSettingsState.AUDIO_OFF;
	}

	public virtual void NextAudioSettings()
	{
		// Cycles AUDIO_ON to AUDIO_OFF to MUSIC_OFF and back to AUDIO_ON.
		AudioSettingsState audioSetting = GetCurrentAudioSettings();

		if(audioSetting == AudioSettingsState.AUDIO_ON)
			SetAudioSetting( AudioSettingsState.AUDIO_OFF);
		else if(audioSetting == AudioSettingsState.AUDIO_OFF)
			SetAudioSetting( AudioSettingsState.MUSIC_OFF);
		else if(audioSetting == AudioSettingsState.MUSIC_OFF)
			SetAudioSetting( AudioSettingsState.AUDIO_ON);
	}

	public virtual void SetAudioSetting( AudioSettingsState setting)
	{	
		Profile profile = SaveData.instance.CurrentProfile();

		switch( setting) 
		{
			case AudioSettingsState.AUDIO_ON:
				EnableAudio(true);
				profile.SetAudioEnabled(true);
				profile.SetMusicEnabled(true);
				break;
			case AudioSettingsState.MUSIC_OFF:
				EnableAudio(true);
				profile.SetAudioEnabled(true);
				profile.SetMusicEnabled(false);
				break;
			// AUDIO_OFF leaves the music flag untouched; the next step, MUSIC_OFF, rewrites it.
			case AudioSettingsState.AUDIO_OFF:
				EnableAudio(false);
				profile.SetAudioEnabled(false);
				break;
		}
	}

	public virtual void UpdateWaitForSettingsButton( float delta) 
	{
		bool rightHanded = false;
		
		// Settings buttons: 0 saves and goes to profile, 1 flips handedness, 2 credits, 3
		// achievements, 4 leaderboards, 5 restore purchases, 6 cycles audio, 7 disclaimer.
		int iButton = UpdateButtons(delta, settingsButtonData, 1 << instance.menuButtonLayer);
		switch(iButton)
		{
			case 0:
			OnSave();
			DisableButtons(settingsButtonData.buttonData);
			
			menuPlankData.SetupMenuPlanks( MenuPlankData.MenuPlankMode.PLANK_PROFILE);
			menuPlankData.OnMenuPlanksButtonHit();
			break;
			case 1:
			// Handedness is read, flipped, applied to the plank, then stored.
			rightHanded = ! SaveData.instance.CurrentProfile().IsRightHanded();
			menuPlankData.SetRightHand( rightHanded);
			SaveData.instance.CurrentProfile().SetRightHanded( rightHanded);
			menuPlankData.OnMenuPlanksButtonHit();
			break;
			case 2:
			OnSave();
			OnCredits();
			break;
			case 3:
			OnSave();
			SaveData.instance.ShowAchievementUI();
			break;
			case 4:
			OnSave();
			Leaderboard.ShowLeaderboardUI();
			break;
			case 5:
			OnRestoreIAP();
			break;
			case 6:
			NextAudioSettings();
			// The plank reads both flags back from the profile after the cycle, so it shows what
			// was saved.
			menuPlankData.SetAudioEnabled(SaveData.instance.CurrentProfile().AudioEnabled(), SaveData.instance.CurrentProfile().MusicEnabled());

			if(rightHanded)
				bgMusicPlaying = false;

			menuPlankData.OnMenuPlanksButtonHit();
			break;
			case 7:
			OnDisclaimer();
			break;
		}
	}
	
	public virtual void OnRestoreIAP()
	{
	}

	public virtual void OnAchievements()
	{
		SaveData.instance.ShowAchievementUI();
	}
	
	public virtual void OnLeaderboards()
	{
		Leaderboard.ShowLeaderboardUI();
	}

	public virtual void OnCredits()
	{
		// Logs the event, locks the settings buttons, and switches the planks to credits and
		// raises them before the main menu takes over.
		GenericEvent.LogEvent("OnCredits");
		DisableButtons(settingsButtonData.buttonData);
		
		menuPlankData.SetupMenuPlanks(MenuPlankData.MenuPlankMode.PLANK_CREDITS);
		StartMenuPlanksHide();

		MainMenu.instance.OnCredits();
	}
	
	public virtual void OnDisclaimer()
	{
		DisableButtons(settingsButtonData.buttonData);
		
		// The disclaimer reuses the credits plank layout.
		menuPlankData.SetupMenuPlanks(MenuPlankData.MenuPlankMode.PLANK_CREDITS);
		StartMenuPlanksHide();

		MainMenu.instance.OnDisclaimer();
	}
}
