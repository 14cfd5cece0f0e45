/*
 * Runs GlobalObj's menu buttons, pause button, level-end flow and in-game HUD fading. Each frame
 * UpdateButtons calls UpdateButtonState, which calls ComputeSelectedButton to raycast the pointer,
 * animates button highlights through UpdateButtonMat, and reports a click only when the release
 * lands on the button that was pressed. SetPauseMode holds the pause-button mode, and a request
 * made while the button was disabled is carried out when the matching enabled mode arrives.
 * OnPausePauseHit backs up timeSpeed into bakTimeSpeed and zeroes it. OnResumeComplete, OnHideHUD
 * and OnNextLevel restore it. OnLevelEnd settles rewards and shows the result plank; the restart,
 * menu and next-level handlers then undo that state before loading.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class GlobalObj : MonoBehaviour {
	
    /// <summary>
    /// Walks the hierarchy under trans depth first, children before the parent's own check. Each
    /// Button whose buttonTag equals buttonNames[j] gets slot j: the slot is created if null, its
    /// obj is set, and buttonType = j lets raycast hits map back to the index. customButtonData
    /// must be at least as long as buttonNames. If two buttons share a tag, the one visited later
    /// overwrites obj.
    /// </summary>
    public virtual void RecursiveInitializeCustomMenu(Transform trans, DropDownButtonData[] customButtonData, string[] buttonNames) {
	    {
		    int i;
		    i = (0);
		    GameObject obj;
		    obj = null;
		    for (; i < trans.childCount; i++) {
			    Transform t;
				t = trans.GetChild(i);
				RecursiveInitializeCustomMenu(t, customButtonData, buttonNames);
				Button button;
				button = t.gameObject.GetComponent<Button>();
				if (button) {
					obj = (t.gameObject);
					// Buttons start hidden, and UpdateButtonMat turns the renderer back on once
					// the button's factor rises above zero.
					if (obj.renderer) obj.renderer.enabled = (false);
					int j;
					j = (0);
					for (; j < buttonNames.Length; j++) if (button.buttonTag == buttonNames[j]) {
						if (customButtonData[j] == null) customButtonData[j] = (new DropDownButtonData());
						customButtonData[j].obj = (obj);
						button.buttonType = (j);
					}
				}
			}
		}
	}
    /// <summary>
    /// Returns the clicked index or -1. A click needs a press on a button, which
    /// ComputeSelectedButton records in pressedButton on input-down, and a release while the same
    /// button is still selected. Example: press on 2, drag to 3 and release; pressedButton 2
    /// differs from 3, so the press is cleared and -1 is returned.
    /// </summary>
    public virtual int UpdateButtons(float delta, GlobalButtonData customButtonData, int layer) {
	    selectedButton = (UpdateButtonState(delta, customButtonData, layer));
		bool released;
		released = (false);
		// With touch input and an InputMgr present, the release comes from the HUD touch state. In
		// every other case it comes from GetInputUp.
		if (touchInput) if (InputMgr.instance) released = (InputMgr.instance.hudTouchReleased); else released = (GetInputUp()); else released = (GetInputUp());
		if (released) {
			if (selectedButton >= 0 && customButtonData.pressedButton == selectedButton) {
				customButtonData.pressedButton = (-1);
				if (selectedButton >= 0) AudioMgr.instance.PlayClip(SoundType.MENU_RELEASE);
				return selectedButton;
			}
			// A release over another button or empty space drops the pending press, so a later
			// release cannot complete it.
			customButtonData.pressedButton = (-1);
		}
		return -1;
	}
    /// <summary>
    /// Returns the index of the active button under the pointer, or -1. On a HUD touch-release
    /// frame it returns the selection stored on the previous frame. Without that, the release frame
    /// would find nothing under the lifted finger and UpdateButtons could never match
    /// pressedButton.
    /// </summary>
    public virtual int ComputeSelectedButton(GlobalButtonData customButtonData, int layer) {
	    bool selected;
		selected = (false);
		Vector2 pos;
		pos = default(Vector2);
		if (InputMgr.instance && touchInput) {
			if (InputMgr.instance.hudTouchReleased) return selectedButton;
			selected = (InputMgr.instance.HudInput());
			pos = (InputMgr.instance.GetHudInputPosition());
		} else if (!touchInput || GetInput()) {
			selected = (true);
			pos = (GetInputPos());
		}
		if (selected) {
			Ray ray;
			// The ray uses pos, so the HUD touch position read above is what gets
			// tested.
			ray = instance.currentHudCam.ScreenPointToRay(pos);
			RaycastHit hit;
			hit = default(RaycastHit);
			// layer is passed as the layer mask of Physics.Raycast, so callers must pass mask
			// bits, not a layer index.
			if (Physics.Raycast(ray, out hit, float.PositiveInfinity, layer)) {
				Button button;
				button = hit.transform.gameObject.GetComponent<Button>();
				if (button) {
					int selectedButtonIndex;
					selectedButtonIndex = (UnityScript.Lang.UnityBuiltins.parseInt(button.buttonType));
					// Inactive buttons and a negative buttonType are not selectable, and both lead
					// to -1.
					if ((selectedButtonIndex >= 0) && customButtonData.buttonData[selectedButtonIndex].active) {
						// The press is recorded, with its sound, only on the input-down frame, so
						// holding the pointer and sliding onto a button does not arm it.
						if (GetInputDown()) {
							AudioMgr.instance.PlayClip(SoundType.MENU_PUSH);
							customButtonData.pressedButton = (selectedButtonIndex);
						}
						return selectedButtonIndex;
					}
				}
			}
		}
		return -1;
	}
    /// <summary>
    /// Sets every button's highlight for this frame and returns the selected index. A selected or
    /// blinking active button pulses at (sin(buttonBlinkTime*buttonSelectBlinkFrequency)+2.5)*0.25,
    /// which stays between 0.375 and 0.875. Any other button with a positive factor fades toward 0.
    /// A null buttonData gives -1, and null slots are skipped.
    /// </summary>
    public virtual int UpdateButtonState(float deltaTime, GlobalButtonData customButtonData, int layer) {
	    if (customButtonData.buttonData == null) return -1;
		int i;
		i = (0);
		float fadedFactor;
		fadedFactor = default(float);
		int selectedButtonIndex;
		selectedButtonIndex = (ComputeSelectedButton(customButtonData, layer));
		bool shouldbeInAction;
		shouldbeInAction = (false);
		for (; i < customButtonData.buttonData.Length; i++) {
			if (customButtonData.buttonData[i] == null) {
				continue;
			}
			if (customButtonData.buttonData[i].active) {
				if (selectedButtonIndex == i || customButtonData.buttonData[i].blinking) {
					UpdateButtonMat(i, (Mathf.Sin(buttonBlinkTime * buttonSelectBlinkFrequency) + 2.5f)  * 0.25f, customButtonData.buttonData);
					// buttonBlinkTime is shared, so all pulsing buttons stay in phase. It advances
					// once per pulsing button, so two pulsing buttons move it 2*deltaTime per
					// frame.
					buttonBlinkTime += deltaTime;
					shouldbeInAction = (true);
				} else if (customButtonData.buttonData[i].onFactor > 0) {
					// Fades at buttonCoolDownSpeed per second and clamps at 0. Example: onFactor
					// 0.6, deltaTime 0.1, speed 2 gives 0.4, then 0.2, then 0, after which the
					// onFactor > 0 check stops further updates.
					fadedFactor = (customButtonData.buttonData[i].onFactor) - deltaTime * buttonCoolDownSpeed;
					if (fadedFactor < 0) fadedFactor = (0);
					UpdateButtonMat(i, fadedFactor, customButtonData.buttonData);
				}
			} else if (customButtonData.buttonData[i].onFactor > 0) {
				fadedFactor = (customButtonData.buttonData[i].onFactor) - deltaTime * buttonCoolDownSpeed;
				if (fadedFactor < 0) fadedFactor = (0);
				UpdateButtonMat(i, fadedFactor, customButtonData.buttonData);
			}
		}
		// With nothing pulsing the phase resets, so the next highlight starts at sin(0), a factor
		// of 0.625.
		if (!shouldbeInAction) buttonBlinkTime = (0);
		return selectedButtonIndex;
	}
    /// <summary>
    /// Stores factor as onFactor. A factor of 0 or less hides the renderer. Otherwise the renderer
    /// is shown and "_Blend" is set to white scaled by the factor, on the per-renderer material
    /// instance that Unity's renderer.material returns.
    /// </summary>
    public virtual void UpdateButtonMat(int i, float factor, DropDownButtonData[] customButtonData) {
		if (customButtonData[i] != null) {
			customButtonData[i].onFactor = (factor);
			if (customButtonData[i].obj && customButtonData[i].obj.renderer) if (!(factor > 0)) customButtonData[i].obj.renderer.enabled = (false); else {
				customButtonData[i].obj.renderer.enabled = (true);
				customButtonData[i].obj.renderer.material.SetColor("_Blend", Color.white * customButtonData[i].onFactor);
			}
		}
	}
    /// <summary>
    /// When the mode is unchanged nothing happens apart from clearing both requests at the end.
    /// Entering PAUSE_SKIP with skipRequested, or PAUSE_PAUSE with pauseRequested, runs that action
    /// at once. Otherwise the icons switch: inGamePauseTrans[0] for the pause modes, [1] for the
    /// skip modes, and every other entry hidden. PAUSE_DISABLED leaves the icons as they are.
    /// </summary>
    public virtual void SetPauseMode(PauseButtonMode mode) {

        int i;
		i = (0);
		bool activeFlag;
		activeFlag = (false);
		switch (mode) {
		case (PauseButtonMode.PAUSE_DISABLED):
			if (pauseButtonMode != mode) {
				pauseButtonMode = (mode);
				{
					pauseRequested = false;
					skipRequested = false;
				}
			}
			break;
		case (PauseButtonMode.PAUSE_SKIP_DISABLED):
		case (PauseButtonMode.PAUSE_SKIP):
			if (pauseButtonMode != mode) {
				pauseButtonMode = (mode);
				bool activeSkipButton;
				activeSkipButton = ((pauseButtonMode == PauseButtonMode.PAUSE_SKIP));
				// When the pending skip is replayed, the icons are not updated on this call.
				if (activeSkipButton && skipRequested) OnPauseSkipHit(); else {
					i = (0);
					for (; i < inGamePauseTrans.Length; i++) if (inGamePauseTrans[i] != (null)) {
						activeFlag = ((i == 1));
						inGamePauseTrans[i].renderer.enabled = (activeFlag);
					}
				}
			}
			break;
		case (PauseButtonMode.PAUSE_PAUSE_DISABLED):
		case (PauseButtonMode.PAUSE_PAUSE):
			if (pauseButtonMode != mode) {
				pauseButtonMode = (mode);
				bool activePauseButton;
				activePauseButton = ((pauseButtonMode == PauseButtonMode.PAUSE_PAUSE));
				if (activePauseButton && pauseRequested) OnPauseHit(); else {
					i = (0);
					for (; i < inGamePauseTrans.Length; i++) if (inGamePauseTrans[i] != (null)) {
						activeFlag = ((i == 0));
						inGamePauseTrans[i].renderer.enabled = (activeFlag);
					}
				}
			}
			break;
		default:
			break;
		}
		// A pending request is cleared on every path, so it survives only until the next
		// SetPauseMode call.
		skipRequested = (false);
		pauseRequested = (false);
	}
    /// <summary>
    /// On return from the background the game auto-pauses only when auto-pause is on, the game is
    /// running (timeSpeed not 0) and a pause mode is set. In PAUSE_PAUSE_DISABLED this only records
    /// a pending request through OnPauseHit.
    /// </summary>
    public virtual void OnBackFromBG() {
		if (autoPauseEnabled && autoPauseEnabled && instance.timeSpeed != 0) {
			PauseButtonMode curMode;
			curMode = (pauseButtonMode);
			switch (curMode) {
			case (PauseButtonMode.PAUSE_PAUSE_DISABLED):
            case (PauseButtonMode.PAUSE_PAUSE):
                OnPauseHit();
				break;
			default:
				break;
			}
		}
    }
    public virtual void OnPauseHit() {
		int i;
		i = (0);
		PauseButtonMode currentPauseButtonMode;
		currentPauseButtonMode = (pauseButtonMode);
		switch (currentPauseButtonMode) {
		case (PauseButtonMode.PAUSE_PAUSE):
			OnPausePauseHit();
			break;
		case (PauseButtonMode.PAUSE_SKIP):
			OnPauseSkipHit();
			break;
		case (PauseButtonMode.PAUSE_SKIP_DISABLED):
			OnPauseSkipDisabledHit();
			break;
		case (PauseButtonMode.PAUSE_PAUSE_DISABLED):
			OnPausePauseDisabledHit();
			break;
		case (PauseButtonMode.PAUSE_DISABLED):
		default:
			break;
		}
	}
    /// <summary>
    /// Holds the request until SetPauseMode switches to PAUSE_SKIP.
    /// </summary>
    public virtual void OnPauseSkipDisabledHit() => skipRequested = (true);
    /// <summary>
    /// Holds the request until SetPauseMode switches to PAUSE_PAUSE.
    /// </summary>
    public virtual void OnPausePauseDisabledHit() => pauseRequested = (true);
    public virtual void OnPauseSkipHit() {
		bool enableBoosterBtn;
		enableBoosterBtn = (true);
		ShowBoosterMgr(enableBoosterBtn);
		if (SceneDefs.instance) SceneDefs.instance.OnSkipHit();
	}
    /// <summary>
    /// Pauses the game: loops stop, music fades down, boosters are hidden, the running speed is
    /// backed up and zeroed, managers stop updating, and the plank is chosen by game mode.
    /// OnResumeComplete later restores timeSpeed from bakTimeSpeed.
    /// </summary>
    public virtual void OnPausePauseHit() {
		AudioMgr.instance.PlayLoops(false);
		MusicFadeTo(0.25f, 0.5f);
		bool enableBoosterBtn;
		enableBoosterBtn = (false);
		ShowBoosterMgr(enableBoosterBtn);
		// If a booster manager exists and time is already stopped (timeSpeed 0 or less), the
		// backup is taken from bakSpeed instead. Otherwise resuming would bring back the stopped
		// speed.
		if (boosterMgr != null && instance.timeSpeed <= 0) bakTimeSpeed = bakSpeed; else bakTimeSpeed = timeSpeed;
		instance.timeSpeed = (0);
		pauseReason = PauseReason.PAUSE_MENU;
		instance.mgrUpdate = (false);
		if (IsEndlessAssault()) StartPausedDropDownShow((MenuPlankData.MenuPlankMode.PLANK_ENDLESS_ASSAULT_PAUSE)); else if (IsChallenge()) StartPausedDropDownShow((MenuPlankData.MenuPlankMode.PLANK_CHALLENGE_PAUSE)); else StartPausedDropDownShow((MenuPlankData.MenuPlankMode.PLANK_PAUSE));
	}
    public virtual void CreateLevelEndShopShortcut() {
		InitializeShopShortcut("LevelEndShopShortcut");
		ShowShopShortcut((true));
	}
    public virtual void OnSoldiersHappy() => AudioMgr.instance.PlayClip(SoundType.HAPPY_SOLDIERS);
    /// <summary>
    /// Waits one frame before clearing rocks and vehicles and stopping manager updates.
    /// </summary>
    public virtual IEnumerator DoDisableLogic() {
		yield return (null);
		if (SceneDefs.instance)
			SceneDefs.instance.GetMgr((int)MgrType.ROCK_MGR).Clear();
		VikingSpawnPoint.instance.DestroyAllVehicles();
		instance.mgrUpdate = (false);
		yield break;
	}
    public virtual void ResetShopReminder() => consecutiveDefeats = (0);
    /// <summary>
    /// Invoked by name 1.5 seconds after a loss on a regular level.
    /// </summary>
    public virtual void CheckShopReminder() {
		if (ShowShopReminder())
			OnShopReminder();
	}
    /// <summary>
    /// Order matters: level-end flags, back button, invasion and ambient sound are stopped first.
    /// Then stats are recorded, loops stopped, the assault set to END and the HUD hidden.
    /// coinReward is rebuilt from 0 per mode and the result plank shown, then analytics sent.
    /// Positive rewards are added to the profile, LEVEL_PASSED is set on a win and on a loss, and
    /// everything is saved.
    /// </summary>
    public virtual void OnLevelEnd(bool win) {
		onLevelEndScreen = (true);
		pauseReason = (PauseReason.LEVEL_END);
		DisableBackButton((true));
		if (Fortress.instance) Fortress.instance.canBeInvaded = (false);
		if (SceneDefs.instance != (null)) SceneDefs.instance.OnStopAmbient();
		HideWarning();
		int i;
		i = (0);
		Profile profile;
		profile = SaveData.instance.CurrentProfile();
		int starsCount;
		SaveData.instance.CurrentProfile().AddStat(Profile.Stat.LEVELS_PLAYED, 1);
		if (win) SaveData.instance.CurrentProfile().AddStat(Profile.Stat.LEVEL_WON, 1);
		bool enableBoosterBtn;
		enableBoosterBtn = (false);
		ShowBoosterMgr(enableBoosterBtn);
		AudioMgr.instance.StopAllLoops();
		if (win) {
			instance.lastTutotial = (-1);
			OnSoldiersHappy();
		}
		SceneDefs.instance.assaultState = (AssaultState.END);
		autoPauseEnabled = (false);
		LevelEndHideHUD();
		// StopCoroutine with a string stops only coroutines that were started by that name.
		StopCoroutine("DoInvade");
		// Winning an endless-assault day keeps spawns and managers alive for the next day. Every
		// other ending tears them down.
		if (!IsEndlessAssault() || (IsEndlessAssault() && !win)) StartCoroutine(DoDisableLogic());
		coinReward = (0);
        if (win) {
			StartCoroutine(PlayVictoryMusic());
			if (IsEndlessAssault()) {
                // The reward is levelPoints when the coin counter is off and levelCoins when it is
                // on.
                coinReward += !coinCounterEnabled ? levelPoints.Get() : levelCoins.Get();
                
                UpsightMgr.SendContentRequest("endless_complete", false);
				OnEndlessAssaultDayEnd();
			} else if (IsChallenge()) {
                UpsightMgr.SendContentRequest("challenge_complete", false);

                // The challenge reward is added only when OnChallengeSucceeded returns true. The
                // reward plank appears only if the total ends up positive.
                if (OnChallengeSucceeded()) {
					coinReward += ConstData.instance.challengeData[currentChallenge].reward;
					StartPausedDropDownShow((coinReward <= 0 ? (MenuPlankData.MenuPlankMode.PLANK_CHALLENGE_SUCCESS) : (MenuPlankData.MenuPlankMode.PLANK_CHALLENGE_REWARD)));
				} else StartPausedDropDownShow((MenuPlankData.MenuPlankMode.PLANK_CHALLENGE_SUCCESS));
				waitForBlinkTime = (2.0f);
				waitForBlinkButton = (1);
			} else {
				// Three stars double levelPoints before the reward is read. Example: 150 points
				// and 3 stars give 300, paid out when the coin counter is off. With the counter
				// on, levelCoins is paid and the doubling changes only the points.
				starsCount = (ComputeStarCount());
				if (starsCount >= 3)
					levelPoints.Set(levelPoints.Get () * 2);
				coinReward += !coinCounterEnabled ? levelPoints.Get() : levelCoins.Get();
				ResetShopReminder();
				// The shop shortcut on victory appears only at the maximum player level and when
				// the shop tutorial is not due. The same flag is passed to the winner plank.
				victoryDropDownShown = (SaveData.instance.CurrentProfile().GetPlayerLevel() >= ConstData.instance.GetMaxPlayerLevel() && !Shop.ShowShopTut());
				if (victoryDropDownShown) CreateLevelEndShopShortcut();
				StartPausedDropDownShow((MenuPlankData.MenuPlankMode.PLANK_WINNER), 1.0f, (false), victoryDropDownShown);
				waitForBlinkTime = (2.0f);
				waitForBlinkButton = (1);
			}
		} else {
			{
				waitForBlinkTime = (2.0f);
				waitForBlinkButton = (2);
				if (IsEndlessAssault()) {
                    coinReward += !coinCounterEnabled ? levelPoints.Get() : levelCoins.Get();

                    UpsightMgr.SendContentRequest("endless_fail", false);

					SaveData.instance.SubmitEndlessAssaultScore(levelPoints.Get ());
					StartPausedDropDownShow((MenuPlankData.MenuPlankMode.PLANK_ENDLESS_ASSAULT_END));
					instance.OnEndlessAssaultEnd();
				} else if (IsChallenge()) {
                    UpsightMgr.SendContentRequest("challenge_fail", false);
					StartPausedDropDownShow((MenuPlankData.MenuPlankMode.PLANK_CHALLENGE_FAIL));
				} else {
					// Counts losses on regular levels only. ResetShopReminder clears the count
					// after a regular win or a return to the menu.
					consecutiveDefeats++;
					Invoke("CheckShopReminder", 1.5f);
					StartPausedDropDownShow((MenuPlankData.MenuPlankMode.PLANK_LOSER));
					
				}
			}
		}
        if (IsChallenge()) {
			Dictionary<string, string> challengeDict = new Dictionary<string, string>();
			challengeDict.Add("Result", !win ? "Defeat" : "Victory");
			challengeDict.Add("Level", SaveData.instance.CurrentProfile().GetPlayerLevel().ToString());
			GenericEvent.LogEvent("OnChallengeEnd", challengeDict);
		} else if (IsEndlessAssault()) {
			Dictionary<string, string> endlessDict = new Dictionary<string, string>();
			endlessDict.Add("Day", endlessAssaultDay.ToString());
			endlessDict.Add("Level", SaveData.instance.CurrentProfile().GetPlayerLevel().ToString());
			endlessDict.Add("BoosterCount", SceneDefs.instance.usedBoosterCount.ToString());
			GenericEvent.LogEvent("OnEndlessAssaultEnd", endlessDict);
		}
		if (win) Umeng.GA.FinishLevel(EventName());
		else Umeng.GA.FailLevel(EventName());
		// The single place where this level's coins are credited, for every mode.
		if (coinReward > 0) 
			profile.AddCoins(coinReward);
		profile.SetProperty(Profile.Proper.LEVEL_PASSED, 1);
		if (!win && !IsChallenge()) CreateLevelEndShopShortcut();
			OnSave();
	}
    /// <summary>
    /// Counts how many of goals 0, 1 and 2 pass CheckGoal, giving 0 to 3.
    /// </summary>
    public virtual int ComputeStarCount() {
		int count;
		count = (0);
		int i;
		i = (0);
		for (; i < 3; i++) if (CheckGoal(i)) count++;
		return count;
	}
    /// <summary>
    /// Picks one of two victory tracks, each with about even odds, played without looping. After
    /// the clip's length it switches to the looping end music, but only if the same clip is still
    /// set, so any track chosen in the meantime is kept.
    /// </summary>
    public virtual IEnumerator PlayVictoryMusic() {
		SetMusic((UnityEngine.Random.Range(0, 1.0f) <= 0.5f ? "Victory_02" : "Victory_01"), (false));
		if (musicAudioSource.clip != null) {
			AudioClip currentClip;
			currentClip = (musicAudioSource.clip);
			yield return new WaitForSeconds(musicAudioSource.clip.length);
			if (musicAudioSource.clip == currentClip) instance.SetMusic("Vikings_loop_Endmusic", true, 1.5f);
		}
		yield break;
	}
    /// <summary>
    /// Same pattern as PlayVictoryMusic: one defeat track, then the looping end music only if
    /// nothing has replaced it.
    /// </summary>
    public virtual IEnumerator PlayDefeat() {
		instance.SetMusic("Defeat_01", (false));
		if (musicAudioSource.clip != null) {
			AudioClip currentClip;
			currentClip = (musicAudioSource.clip);
			yield return new WaitForSeconds(musicAudioSource.clip.length);
			if (musicAudioSource.clip == currentClip) instance.SetMusic("Vikings_loop_Endmusic", true, 1.5f);
		}
		yield break;
	}
    /// <summary>
    /// Starts resuming: sound, music and boosters come back and the planks hide. timeSpeed stays 0
    /// here, and OnResumeComplete restores it.
    /// </summary>
    public virtual void OnResumeHit() {
		AudioMgr.instance.PlayLoops(true);
		MusicFadeTo(1.0f, 1.0f);
		bool enableBoosterBtn;
		enableBoosterBtn = (true);
		ShowBoosterMgr(enableBoosterBtn);
		StartPausedDropDownHide((true), OnPlanksHidden.WAIT_FOR_PAUSE);
		instance.ShowInGameHudLayer(0.5f);
	}
    /// <summary>
    /// If the shop is open, it restores timeSpeed from the backup and clears pauseReason. It then
    /// starts closing the shop, waits 0.45 s and acts on onHidden. NONE and SHOP_SHORTCUT_DESTROY
    /// both destroy the shortcut, and LOAD_NEXT_LEVEL loads and disables the drop-down. Without a
    /// shop, the request goes to StartPausedDropDownHide with the same onHidden.
    /// </summary>
    public virtual IEnumerator OnHideHUD(OnPlanksHidden onHidden) {
		if (shop != (null)) {		
			HideDropDown();
			pauseReason = (PauseReason.COUNT);
			instance.timeSpeed = (bakTimeSpeed);
			StartCoroutine(OnCloseShop());
			yield return new WaitForSeconds(0.45f);
			switch (onHidden) {
			case (OnPlanksHidden.LOAD_NEXT_LEVEL):
				{
					OnLoadNextLevel();
					dropDownMenuState = (DropDownMenuState.DISABLED);
				}
				break;
			case (OnPlanksHidden.SHOP_SHORTCUT_DESTROY):
				DestroyShopShortcut();
				break;
			case (OnPlanksHidden.NONE):
				{
					DestroyShopShortcut();
				}
				break;
			case (OnPlanksHidden.WAIT_FOR_PAUSE):
			default:
				break;
			}
		} else StartPausedDropDownHide((false), onHidden);
		yield break;
	}
    public virtual void OnFadeBackComplete(object obj) => hudCamera.EnableRenderer((true));
    /// <summary>
    /// Restores locked coins and the back button, leaves the level-end screen, then fades the HUD
    /// camera out. OnFadeBackComplete re-enables its renderer, and OnHideHUD loads the next level.
    /// </summary>
    public virtual void OnNextLevelHit() {
		RestoreLockCoins();
		DisableBackButton((false));
		onLevelEndScreen = (false);
		ShowShopShortcut((false));
		hudCamera.StartFadeOut(OnFadeBackComplete, null);
		StartCoroutine(OnHideHUD(OnPlanksHidden.LOAD_NEXT_LEVEL));
		SetHudLayer(HudLayer.IN_GAME, (false));
	}
    public virtual void OnResumeCompleteCB(object obj) => instance.OnResumeComplete();
    /// <summary>
    /// Last step of a resume: the input camera is enabled again, time runs at the backed-up speed
    /// and managers update again.
    /// </summary>
    public virtual void OnResumeComplete() {
		if (InputMgr.instance) InputMgr.instance.currentCam.enabled = (true);
		pauseReason = (PauseReason.COUNT);
		instance.timeSpeed = (bakTimeSpeed);
		instance.mgrUpdate = (true);
	}
    /// <summary>
    /// Returns with nothing done when ConstData.instance.CheckCRC() fails. Every speed (timeSpeed,
    /// bakTimeSpeed and Time.timeScale) is set to 1 before waiting on OnHideHUD, so its
    /// WaitForSeconds and the restarted level run at normal speed. Endless mode restarts from its
    /// first assault.
    /// </summary>
    public virtual IEnumerator OnRestartHit() {
		if (!ConstData.instance.CheckCRC()) yield break;
		RestoreLockCoins();
		AudioMgr.instance.StopAllLoops();
		HideWarning();
		// On the level-end screen the result music keeps playing and only the flag is cleared.
		// From a pause, the music is stopped.
		if (onLevelEndScreen) onLevelEndScreen = (false); else StopMusic();
		SaveData.instance.CurrentProfile().SelectBoosters(instance.GetDisableBoosters());
		ShowShopShortcut((false));
		autoPauseEnabled = (false);
		if (SceneDefs.instance) SceneDefs.instance.OnAbortScene();
		LevelEndHideHUD();
		DisableBackButton((false));
		pauseReason = (PauseReason.COUNT);
		instance.timeSpeed = (1.0f);
		bakTimeSpeed = (1.0f);
		Time.timeScale = (1.0f);
		yield return StartCoroutine(OnHideHUD(OnPlanksHidden.NONE));
		if (IsEndlessAssault()) {
			InitializeEndlessAssaultMode();
			LoadEndlessFirstAssault();
		} else instance.RestartLevel();
		if (SceneDefs.instance != (null)) SceneDefs.instance.OnStopAmbient();
		yield break;
	}
    public virtual void OnNextLevel() {
		DisableBackButton((false));
		pauseReason = (PauseReason.COUNT);
		instance.timeSpeed = (bakTimeSpeed);
		StartPausedDropDownHide((false), OnPlanksHidden.LOAD_NEXT_LEVEL);
	}
    /// <summary>
    /// What back does depends on the current plank: each case closes or swaps that plank, and an
    /// unlisted plank simply hides the drop-down.
    /// </summary>
    public virtual void OnMenuReturnHit() {
		if (!ConstData.instance.CheckCRC()) return;
		onLevelEndScreen = (false);
		bool enableBoosterBtn;
		enableBoosterBtn = (false);
		ShowBoosterMgr(enableBoosterBtn);
		if (SceneDefs.instance) SceneDefs.instance.OnAbortScene();
		if (dialog) dialogAbort = (true);
		MenuPlankData.MenuPlankMode curPlank;
		curPlank = (menuPlankData.menuPlankMode);
		switch (curPlank) {
		case (MenuPlankData.MenuPlankMode.PLANK_SHOP):
			StartDropDownHide((true));
			StartCoroutine(OnCloseShop());
			break;
		case (MenuPlankData.MenuPlankMode.PLANK_LEVEL_UPDATE):
			OnNextLevel();
			break;
		case (MenuPlankData.MenuPlankMode.PLANK_SETTINGS):
			DisableButtons(settingsButtonData.buttonData);
			OnSave();
			StartDropDownHide((true));
			break;
		case (MenuPlankData.MenuPlankMode.PLANK_CREDITS):
			
			MainMenu.instance.OnCreditsEnd();
			StartDropDownShow((MenuPlankData.MenuPlankMode.PLANK_SETTINGS));
			break;
		case (MenuPlankData.MenuPlankMode.PLANK_STATS):
			MainMenu.instance.OnProfileStatsEnd();
			StartDropDownShow((MenuPlankData.MenuPlankMode.PLANK_PROFILE));
			break;
		case (MenuPlankData.MenuPlankMode.PLANK_PROFILE):
			DisableButtons(profileButtonData.buttonData);
			menuPlankData.SetupMenuPlanks((MenuPlankData.MenuPlankMode.PLANK_SETTINGS));
			// Returns from the profile plank to the settings plank by setting up the planks again
			// and triggering its button handler.
			menuPlankData.OnMenuPlanksButtonHit();
			break;
		case (MenuPlankData.MenuPlankMode.PLANK_WINNER):
		case (MenuPlankData.MenuPlankMode.PLANK_LOSER_REWARD):
		{
			// Stops the star animation, started by name, before the result plank hides.
			StopCoroutine("DoAnimateStars");
		}
			StartDropDownHide((false));
			break;
		default:
			StartDropDownHide((false));
			break;
		}
	}
    /// <summary>
    /// Like OnRestartHit, it returns early when the CRC check fails and resets all speeds before
    /// waiting on the HUD hide. It also clears the last tutorial, level and stage and the shop
    /// reminder. It loads the challenge select, the stage select after ending endless mode, or the
    /// level select.
    /// </summary>
    public virtual IEnumerator OnMenuHit() {
		if (!ConstData.instance.CheckCRC()) yield break;
		RestoreLockCoins();
		AudioMgr.instance.StopAllLoops();
		HideWarning();
		ResetShopReminder();
		ShowShopShortcut((false));
		autoPauseEnabled = (false);
		lastTutotial = (-1);
		lastPlayedLevel = (-1);
		lastPlayedStage = (-1);
		DisableBackButton((false));
		pauseReason = (PauseReason.COUNT);
		instance.timeSpeed = (1.0f);
		bakTimeSpeed = (1.0f);
		Time.timeScale = (1.0f);
		LevelEndHideHUD();
		yield return StartCoroutine(OnHideHUD(OnPlanksHidden.SHOP_SHORTCUT_DESTROY));
		if (IsChallenge()) LoadChallengeSelect(); else if (IsEndlessAssault()) {
			EndEndlessAssault();
			LoadStageSelect();
		} else LoadLevelSelect();
		if (SceneDefs.instance != (null)) SceneDefs.instance.OnStopAmbient();
		StopMusic();
		yield break;
	}
    /// <summary>
    /// Turns one HUD layer on or off. Turning IN_GAME on deactivates every child of the rock and
    /// power-up roots before reactivating the roots, so no earlier indicator stays visible. The
    /// door HP bar is set up and shown whether b is true or false. STARS and SETTINGS do nothing.
    /// </summary>
    public virtual void SetHudLayer(HudLayer hudLayer, bool b) {
		int i;
		i = (0);
		switch (hudLayer) {
		case (HudLayer.FADE):
			if (hudCamera) hudCamera.Init();
			break;
		case (HudLayer.IN_GAME):
			inGameRoot.gameObject.SetActive(b);
			if (b) {
				{
					i = (0);
					for (; i < inGameCurrentRockRoot.childCount; i++) inGameCurrentRockRoot.GetChild(i).gameObject.SetActive((false));
					inGameCurrentRockRoot.gameObject.SetActive((true));
				}
				{
					i = (0);
					for (; i < inGameCurrentPowerUpRoot.childCount; i++) inGameCurrentPowerUpRoot.GetChild(i).gameObject.SetActive((false));
					inGameCurrentPowerUpRoot.gameObject.SetActive((true));
				}
			}
			SetupDoorHpWidth();
			ShowHP_Bar((true));
			break;
		case (HudLayer.MENU_PLANKS):
			menuPlanksRoot.gameObject.SetActive(b);
			break;
		case (HudLayer.DROP_DOWN):				
			inGamePauseRoot.gameObject.SetActive(b);
			pauseMenuRoot.gameObject.SetActive(b);
			pauseMenuLoseRoot.gameObject.SetActive(b);
			pauseMenuWinRoot.gameObject.SetActive(b);
			break;
		case (HudLayer.STARS):
			break;
		case (HudLayer.SETTINGS):
			break;
		case (HudLayer.SHOP_SHORTCUT):
			shopShortcutRoot.gameObject.SetActive(b);
			break;
		case (HudLayer.STAR_COUNT):
			starCountRoot.gameObject.SetActive((b));
			break;
		default:
			break;
		}
	}
    public virtual void SetHudRootActive(bool b) {
		currentHudCam.gameObject.SetActive(b);
		hudRoot.gameObject.SetActive(b);
	}
    /// <summary>
    /// Returns at once without a HUD camera. HUD_DISABLED deactivates every child of hudRoot, so
    /// reactivating hudRoot later shows only the layers that SetHudLayer enables again. IN_GAME
    /// resets the layer alpha to 0 and starts a 2-second fade-in.
    /// </summary>
    public virtual void SetHudMode(HudMode hudMode) {
		if (currentHudCam == null) return;
		int i;
		i = (0);
		switch (hudMode) {
		case (HudMode.HUD_DISABLED):
			{
				i = (0);
				for (; i < hudRoot.childCount; i++) hudRoot.GetChild(i).gameObject.SetActive((false));
			}
			SetHudRootActive((false));
			dropDownMenuState = (DropDownMenuState.DISABLED);
			break;
		case (HudMode.FADE):
			SetHudRootActive((true));
			if (hudCamera) hudCamera.Init();
			break;
		case (HudMode.IN_GAME):
			SetHudRootActive((true));
			SetHudLayer(HudLayer.IN_GAME, (true));
			HideInGameMsg();
			EnableCounter((false));
			EnableRadialCounter((false));
			DisablePowerUps();
			inGameHudLayerAlpha = (0);
			ShowInGameHudLayer();
			break;
		case (HudMode.BRIEFING):
			SetHudRootActive((true));
			SetHudLayer(HudLayer.MENU_PLANKS, (true));
			SetHudLayer(HudLayer.STARS, (true));
			break;
		case (HudMode.MENU_DROP_DOWN):
			SetHudRootActive((true));
			SetHudLayer(HudLayer.IN_GAME, (false));
			SetHudLayer(HudLayer.MENU_PLANKS, (true));
			SetHudLayer(HudLayer.DROP_DOWN, (true));
			break;
		case (HudMode.SHOP_SHORTCUT):
			SetHudRootActive((true));
			SetHudLayer(HudLayer.SHOP_SHORTCUT, (true));
			break;
		case (HudMode.STAR_COUNT):
			SetHudRootActive((true));
			SetHudLayer(HudLayer.STAR_COUNT, (true));
			break;
		default:
			break;
		}
	}
    /// <summary>
    /// Skips the work when the alpha is unchanged, since UpdateLayerAlpha walks the whole tree.
    /// </summary>
    public virtual void UpdateInGameLayerAlpha(float alpha) {
		if (inGameHudLayerAlpha != alpha) 
		{
			inGameHudLayerAlpha = (alpha);
			UpdateLayerAlpha(inGameRoot, inGameHudLayerAlpha);
		}
	}
    /// <summary>
    /// Recursively replaces only the alpha of "_TintColor" and "_Color" on every descendant of
    /// layerRoot, not on layerRoot itself. RGB is read from the shared material, and the result is
    /// written to the per-renderer instance.
    /// </summary>
    public virtual void UpdateLayerAlpha(Transform layerRoot, float alpha) {
		Color color;
		color = Color.white;
		int i;
		i = (0);
		for (; i < layerRoot.childCount; i++) {
			Transform t;
			t = (layerRoot.GetChild(i));
			UpdateLayerAlpha(t, alpha);
			Renderer renderer;
			renderer = (Renderer)(t.GetComponent(typeof(Renderer)));
			if (renderer) {
				if (renderer.material.HasProperty("_TintColor")) {
					color = (renderer.sharedMaterial.GetColor("_TintColor"));
					color.a = (alpha);
					renderer.material.SetColor("_TintColor", color);
				}
				if (renderer.material.HasProperty("_Color")) {
					color = (renderer.sharedMaterial.GetColor("_Color"));
					color.a = (alpha);
					renderer.material.SetColor("_Color", color);
				}
			}
		}
	}
    public virtual void ShowInGameHudLayer() => ShowInGameHudLayer(2.0f);
    /// <summary>
    /// Speed is 1/time per second. Example: time 0.5 gives 2 per second, so a fade from 0 takes 0.5
    /// s of real time.
    /// </summary>
    public virtual void ShowInGameHudLayer(float time) {
		inGameHudLayerAlphaSpeed = (1.0f / time);
		DoShowInGameHudLayer();
	}
    /// <summary>
    /// Must be called each frame while a fade runs. In the IN and OUT states it does nothing.
    /// </summary>
    public virtual void InGameHudLayerUpdate() {
		InGameHudLayerState inGameHudLayerState;
		inGameHudLayerState = (this.inGameHudLayerState);
		switch (inGameHudLayerState) {
		case (InGameHudLayerState.FADE_IN):
			UpdateInGameHudLayerIn();
			break;
		case (InGameHudLayerState.FADE_OUT):
			UpdateInGameHudLayerOut();
			break;
		default:
			break;
		}
	}
    public virtual void SetInGameHudLayerState(InGameHudLayerState newState) => inGameHudLayerState = (newState);
    public virtual void UpdateInGameHudLayerIn() {
		float deltaTime;
		// Uses real time, so the fade runs even when timeSpeed or Time.timeScale is 0 during a
		// pause.
		deltaTime = (Time.realtimeSinceStartup - inGameHudLayerLastTime);
		inGameHudLayerLastTime = (Time.realtimeSinceStartup);
		inGameHudLayerAlpha += deltaTime * inGameHudLayerAlphaSpeed;
		// Clamps at 1 and ends the fade in the IN state.
		if (!(inGameHudLayerAlpha < 1.0f)) {
			inGameHudLayerAlpha = (1.0f);
			SetInGameHudLayerState(InGameHudLayerState.IN);
		}
		UpdateLayerAlpha(inGameRoot, inGameHudLayerAlpha);
	}
    public virtual void UpdateInGameHudLayerOut() {
		float deltaTime;
		deltaTime = (Time.realtimeSinceStartup - inGameHudLayerLastTime);
		inGameHudLayerLastTime = (Time.realtimeSinceStartup);
		inGameHudLayerAlpha -= deltaTime * inGameHudLayerAlphaSpeed;
		// Clamps at 0 and ends the fade in the OUT state.
		if (!(inGameHudLayerAlpha >= 0)) {
			inGameHudLayerAlpha = (0);
			SetInGameHudLayerState(InGameHudLayerState.OUT);
		}
		UpdateLayerAlpha(inGameRoot, inGameHudLayerAlpha);
	}
    /// <summary>
    /// Starts a fade-in only when alpha is below 1. Resetting the timestamp keeps the first step
    /// from counting time that passed before the fade.
    /// </summary>
    public virtual void DoShowInGameHudLayer() {
		if (!(inGameHudLayerAlpha >= 1.0f)) {
			SetInGameHudLayerState(InGameHudLayerState.FADE_IN);
			inGameHudLayerLastTime = (Time.realtimeSinceStartup);
		}
	}
    public virtual void HideInGameHudLayer() => HideInGameHudLayer(2.0f);
    public virtual void HideInGameHudLayer(float time) {
		inGameHudLayerAlphaSpeed = (1.0f / time);
		DoHideInGameHudLayer();
	}
    /// <summary>
    /// Starts a fade-out only when alpha is above 0, with a fresh timestamp for the same reason as
    /// DoShowInGameHudLayer.
    /// </summary>
    public virtual void DoHideInGameHudLayer() {
		if (!(inGameHudLayerAlpha <= 0)) {
			SetInGameHudLayerState(InGameHudLayerState.FADE_OUT);
			inGameHudLayerLastTime = (Time.realtimeSinceStartup);
		}
	}
	
	
	
}
