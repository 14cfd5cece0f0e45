/*
 * Runs the in-game HUD of the GlobalObj singleton: point and coin totals, the fortress door health
 * bar, short text messages, counters, power-up icons, and the pop-ups for special events and
 * combos. HUD elements sit in parallel arrays (hudMsgGO, hudMsgRender, hudMsgText, hudMsgDefScale)
 * indexed by HUD_Message values. Animations are iTween tweens, given names so they can be stopped
 * before a restart. SetupDoorHpWidth fills HPBarLimits, which UpdateHP later lerps between. Points
 * pass through AddCharPoints, AddPoints and ForceAddPoints, coins also add points, and both totals
 * are scaled by the save data's gold multiplier.
 */
using UnityEngine;
using UnityScript.Lang;
using Boo.Lang;

public partial class GlobalObj : MonoBehaviour
{

	/// <summary>
	/// Puts the HUD in its starting state: points label shown, optional progress bar and coin
	/// counter built or destroyed, and every other message hidden.
	/// </summary>
	public virtual void SetupInitialMsgState()
	{
		// The tests use Unity's bool conversion on objects, so empty slots and destroyed renderers
		// are both skipped.
		if (hudMsgRender[(int)HUD_Message.POINTS])
		{
			hudMsgRender[(int)HUD_Message.POINTS].enabled = true;
			if (hudMsgText[(int)HUD_Message.POINTS] != null) hudMsgText[(int)HUD_Message.POINTS].text = levelPoints.Get().ToString();
		}

		if (progressBarEnabled) InitializeProgressBar();
		else DestroyProgressBar();

		if (coinCounterEnabled) InitializeInGameCoinCounter();
		else DestroyInGameCoinCounter();

		if (hudMsgRender[(int)HUD_Message.COUNTER])
		{
			hudMsgRender[(int)HUD_Message.COUNTER].enabled = false;
			if (hudMsgText[(int)HUD_Message.COUNTER] != null) hudMsgText[(int)HUD_Message.COUNTER].text = string.Empty;
		}

		if (hudMsgRender[(int)HUD_Message.RADIAL_COUNTER]) hudMsgRender[(int)HUD_Message.RADIAL_COUNTER].enabled = false;
		if (hudMsgRender[(int)HUD_Message.RADIAL_COUNTER_COLOR]) hudMsgRender[(int)HUD_Message.RADIAL_COUNTER_COLOR].enabled = false;

		// Walks HUD_Message values by number, so every entry from POWER_UP_DEATH to FURY is
		// treated the same way. The zero scale lets a later MsgScaleIn grow them out of nothing.
		int i = (int)HUD_Message.POWER_UP_DEATH;
		while (i <= (int)HUD_Message.FURY)
		{
			if (hudMsgGO[i])
			{
				hudMsgGO[i].SetActive(false);
				hudMsgGO[i].transform.localScale = Vector3.zero;
			}

			if (hudMsgRender[i]) hudMsgRender[i].enabled = false;
			++i;
		}

		// Power-up icons are only deactivated and keep their scale, as in DisablePowerUps.
		i = (int)HUD_Message.POWER_UP_WHITE_CAT;
		while (i <= (int)HUD_Message.POWER_UP_WHITE_VIKINGS)
		{
			if (hudMsgGO[i]) hudMsgGO[i].SetActive(false);
			if (hudMsgRender[i]) hudMsgRender[i].enabled = false;
			++i;
		}

		if (hudMsgRender[(int)HUD_Message.INGAME_MSG])
		{
			hudMsgRender[(int)HUD_Message.INGAME_MSG].enabled = false;
			if (hudMsgText[(int)HUD_Message.INGAME_MSG] != null) hudMsgText[(int)HUD_Message.INGAME_MSG].text = string.Empty;
		}
		InitWarning();
	}

	public virtual void EnableInGameMsg(bool b)
	{
		// Toggles every slot, including the points label and the counters, not just the in-game
		// message.
		for (int i = 0; i < hudMsgRender.Length; ++i)
			if (hudMsgRender[i] != null) hudMsgRender[i].enabled = b;
	}

	public virtual void ShowHP_Bar(bool b)
	{
		if (b)
		{
			HP_TransLeft.localScale = Vector3.one;
			HP_TransRight.localScale = Vector3.one;
		}
		else
		{
			HP_TransLeft.localScale = Vector3.zero;
			HP_TransRight.localScale = Vector3.zero;
		}
	}

	public virtual void SetupDoorHpWidth()
	{
		// Bar width scales with the fortress's maximum HP, for example minHpBarWidth 2 and
		// fortress HP 150 give a width of 3.
		float hpWidth = minHpBarWidth * UnityBuiltins.parseFloat(Profile.GetFortressHP()) / 100f;
		float basePosX = doorRoot.localPosition.x;

		Vector3 v = HP_BaseLeft.localPosition;
		// Left end goes half the width to the right of a small -0.008 centre offset. With width 3
		// it lands at 1.492, and the right end at -1.508.
		float myOffsetX = -0.008f + hpWidth * 0.5f;
		v.x = myOffsetX;
		HP_BaseLeft.localPosition = v;
		myOffsetX = -0.008f + hpWidth * 0.5f;
		v = HP_TransLeft.localPosition;
		v.x = myOffsetX;
		HP_TransLeft.localPosition = v;
		myOffsetX = -0.008f - hpWidth * 0.5f;
		v = HP_BaseRight.localPosition;
		v.x = myOffsetX;
		HP_BaseRight.localPosition = v;
		myOffsetX = -0.008f - hpWidth * 0.5f;
		v = HP_TransRight.localPosition;
		v.x = myOffsetX;
		HP_TransRight.localPosition = v;

		// These two ends are the range UpdateHP lerps HP_TransRight across.
		HPBarLimits.x = HP_BaseLeft.localPosition.x;
		HPBarLimits.y = HP_BaseRight.localPosition.x;
		// No door HP equals -1, so the next UpdateHP with a fortress present always redraws the
		// bar.
		lastHP = -1f;
	}

	public virtual void StopDoorAnim()
	{
		if (doorRoot != null)
		{
			// Names match the punch tweens started in UpdateHP.
			iTween.StopByName(doorRoot.gameObject, "DoorPunchPos");
			iTween.StopByName(doorRoot.gameObject, "DoorPunchRot");
		}
	}

	public virtual void StopDoorBarLerp()
	{
		if (HP_TransRight.gameObject != null) iTween.StopByName(HP_TransRight.gameObject, "DoorPunchTrans");
	}

	public virtual void ResetDoor()
	{
		// Tweens are stopped first so they cannot move the door again after its pose is restored
		// below.
		StopDoorAnim();
		StopDoorBarLerp();

		if (doorRoot.gameObject != null)
		{
			doorRoot.position = initDoorPos;
			doorRoot.rotation = initDoorRot;
		}
		if (HP_TransRight.gameObject != null)
		{
			// The moving end is parked at HPBarLimits.y, and lastHP is set to the current HP, so
			// UpdateHP leaves it alone until the HP changes.
			Vector3 v = HP_TransRight.gameObject.transform.localPosition;
			v.x = HPBarLimits.y;
			HP_TransRight.gameObject.transform.localPosition = v;
		}
		lastHP = Fortress.instance.GetDoorHP();
	}

	public virtual void UpdateHP()
	{
		// The bar only changes when the door HP differs from the value seen on the previous call.
		// The fade of the white flash runs on every call.
		int HP = Fortress.instance ? Fortress.instance.GetDoorHP() : 0;
		// Without a fortress HP stays 0 and this null test skips the bar update.
		if (Fortress.instance && HP != lastHP)
		{
			// At zero HP the bar is hidden, but lastHP is still updated below.
			if (HP <= 0)
			{
				ShowHP_Bar(false);
			}
			else
			{
				StopDoorBarLerp();
				ShowHP_Bar(true);
				// Fraction of full HP picks the point between the ends. With ends 1.492 and
				// -1.508, 50 of 100 HP gives xT = -0.008.
				float xT = Mathf.Lerp(HPBarLimits.x, HPBarLimits.y, (float)HP / Profile.GetFortressHP());
				// Only damage shakes the door, springs the bar end and flashes white. A rise in HP
				// snaps the end into place.
				if (HP < lastHP)
				{
					StopDoorAnim();
					Vector3 nPos = Vector3.zero;
					nPos.x = Random.Range(-0.5f, 0.5f);
					nPos.y = Random.Range(-0.5f, 0.5f);
					nPos.z = 0;

					// The pose is restored before each punch so rapid hits don't pile up offsets.
					doorRoot.position = initDoorPos;
					iTween.PunchPosition(doorRoot.gameObject, iTween.Hash("x", nPos.x, "y", nPos.x, "name", "DoorPunchPos", "time", 0.5f));

					nPos.x = 0;
					nPos.y = 0;
					nPos.z = Random.Range(-10f, 10f);

					doorRoot.rotation = initDoorRot;
					iTween.PunchRotation(doorRoot.gameObject, iTween.Hash("z", nPos.z, "name", "DoorPunchRot", "time", 0.75f));

					iTween.MoveTo(HP_TransRight.gameObject, iTween.Hash("x", xT, "easeType", "spring", "name", "DoorPunchTrans", "time", 0.5f, "islocal", true));

					HP_highlight = 1f;
					HP_Render.material.SetColor("_AddColor", Color.white);
				}
				else
				{
					Vector3 v = HP_TransRight.localPosition;
					v.x = xT;
					HP_TransRight.localPosition = v;
				}
			}
			lastHP = HP;
		}

		if (HP_highlight > 0)
		{
			// Fades 4 units per second, so a full flash lasts 0.25 s.
			HP_highlight -= Time.deltaTime * 4f;
			if (HP_highlight <= 0) HP_highlight = 0;
			Color hlCol = Color.white;
			hlCol.a = HP_highlight;
			HP_Render.material.SetColor("_AddColor", hlCol);
		}
	}

	//comboQueue
	public virtual void ShowComboBonus(int comboCount) {}

	/// <summary>
	/// Shows a message from alpha 0 up to 1 and springs its scale up from zero. It returns the
	/// tween time so callers can wait for it.
	/// </summary>
	public virtual float MsgFadeIn(HUD_Message msgType)
	{
		hudMsgRender[(int)msgType].enabled = true;
		Color col = hudMsgRender[(int)msgType].material.color;

		col.a = 0;
		hudMsgRender[(int)msgType].material.color = col;

		col.a = 1f;
		iTween.ColorTo(hudMsgGO[(int)msgType], col, msgSpeed);

		// Default scale is restored first, because ScaleFrom animates from zero toward the
		// object's current scale.
		hudMsgGO[(int)msgType].transform.localScale = hudMsgDefScale[(int)msgType];
		iTween.ScaleFrom(hudMsgGO[(int)msgType], iTween.Hash("x", 0, "y", 0, "easeType", "spring", "time", msgSpeed));

		return msgSpeed;
	}

	/// <summary>
	/// Gives a message a random scale and tilt punch. Earlier punches are stopped by name and scale
	/// and rotation are reset, so repeated punches don't drift. The return value is the length of
	/// the longer rotation punch.
	/// </summary>
	public virtual float PunchRotScale(HUD_Message msgType)
	{
		GameObject go = hudMsgGO[(int)msgType];

		iTween.StopByName(go, "PunchScale");
		iTween.StopByName(go, "PunchRot");

		Vector3 nPos = Vector3.zero;
		Vector3 origScale = hudMsgDefScale[(int)msgType];
		nPos.x = Random.Range(0.66f, 1.33f);
		nPos.y = Random.Range(0.66f, 1.33f);
		nPos.z = 0;
		go.transform.localScale = origScale;
		iTween.PunchScale(go, iTween.Hash("x", nPos.x, "y", nPos.x, "name", "PunchScale", "time", 0.5f));

		nPos.x = 0;
		nPos.y = 0;
		nPos.z = Random.Range(-20f, 20f);
		go.transform.localEulerAngles = Vector3.zero;
		iTween.PunchRotation(go, iTween.Hash("z", nPos.z, "name", "PunchRot", "time", 0.75f));
		return 0.75f;
	}

	/// <summary>
	/// Fades and shrinks the message but leaves its renderer enabled. DoHideInGameMsg disables it
	/// after waiting the returned time.
	/// </summary>
	public virtual float MsgFadeOut(HUD_Message msgType)
	{
		Color col = hudMsgRender[(int)msgType].material.color;

		col.a = 0;
		iTween.ColorTo(hudMsgGO[(int)msgType], col, msgSpeed);

		iTween.ScaleTo(hudMsgGO[(int)msgType], iTween.Hash("x", 0, "y", 0, "easeType", "spring", "time", msgSpeed));

		return msgSpeed;
	}

	public virtual float MsgScaleIn(HUD_Message msgType)
	{
		GameObject go = hudMsgGO[(int)msgType];

		// All running tweens on the object are stopped so a pending shrink cannot undo this grow.
		iTween.Stop(go);
		go.SetActive(true);
		hudMsgRender[(int)msgType].enabled = true;
		iTween.ScaleTo(go, iTween.Hash("x", hudMsgDefScale[(int)msgType].x, "y", hudMsgDefScale[(int)msgType].x, "z", hudMsgDefScale[(int)msgType].x, "easeType", "spring", "time", msgSpeed));

		return 0;
	}

	public virtual float MsgScaleOut(HUD_Message msgType)
	{
		GameObject go = hudMsgGO[(int)msgType];

		iTween.Stop(go);
		// Shrinks in half the message time. iTween then calls DisableGO on this component with the
		// message object, which deactivates it.
		iTween.ScaleTo(go, iTween.Hash("x", 0f, "y", 0f, "z", 0f, "easeType", "easeInBack", "time", msgSpeed * 0.5f, "oncomplete", "DisableGO", "oncompletetarget", this.gameObject, "oncompleteparams", go));

		return 0;
	}

	public virtual void DisableGO(object obj)
	{
		// Anything that is not a GameObject is ignored.
		GameObject go = obj as GameObject;
		if (go != null) go.SetActive(false);
	}

	//eventQueue
	public virtual void ResetEventQueue()
	{
		lastInsertedEventQueue = 0;
		lastProcessedEventQueue = 0;
	}

	public virtual void InitSpecialEvent()
	{
		// Every type starts enabled. Until this runs the array is null and SpecialEvent treats
		// every type as enabled.
		specialEventEnabled = new bool[(int)SpecialEventType.COUNT];
		for (int i = 0; i < (int)SpecialEventType.COUNT; ++i) specialEventEnabled[i] = true;
	}

	public virtual void EnableAllSpecialEvents(bool b)
	{
		for (int i = 0; i < (int)SpecialEventType.COUNT; ++i) EnableSpecialEvent(i, b);
	}

	public virtual void EnableSpecialEvent(int i, bool b)
	{
		specialEventEnabled[i] = b;
	}

	/// <summary>
	/// -1 means "use the reward from specialEventReward".
	/// </summary>
	public virtual void SpecialEvent(SpecialEventType killType, Vector3 pos) { SpecialEvent(killType, pos, -1); }
	public virtual void SpecialEvent(SpecialEventType killType, Vector3 pos, int rewardOverride)
	{
		if (specialEventEnabled != null)
		{
			if (!specialEventEnabled[(int)killType]) return;
		}

		// An override of 0 gives no reward and no "+" suffix.
		int reward = (rewardOverride < 0) ? specialEventReward[(int)killType] : rewardOverride;

		string msg = LocMgr.GetText(specialEventText[(int)killType]);
		// Shown amount includes the gold multiplier, for example 10 with multiplier 2 reads "+20".
		// The stored reward stays 10, because AddPoints and ForceAddCoins apply the multiplier
		// themselves.
		if (reward > 0) msg += " +" + reward * SaveData.instance.GetGoldMultiplier();

		SpecialEvent(killType, pos, reward, msg);
	}

	public virtual void SpecialEvent(SpecialEventType killType, Vector3 pos, int reward, string msg)
	{
		SpecialEvent(killType, pos, reward, msg, null);
	}

	public virtual void SpecialEvent(SpecialEventType killType, Vector3 pos, int reward, string msg, SwarmItem linkObj)
	{
		// Checked again because this overload is public and can be reached without the one above.
		if (specialEventEnabled != null)
		{
			if (!specialEventEnabled[(int)killType]) return;
		}

		// The stat mapped to the event type chooses which save counter rises.
		// ROCK_DISARMED_BY_METEORITE records nothing here.
		int pStat = (int)specialEventStat[(int)killType];
		switch (pStat)
		{
			case (int)Profile.Stat.JUMPADOOS_KILLED_JUST: SaveData.instance.AddJumpKillStat(1); break;
			case (int)Profile.Stat.CAROM_SHOTS: SaveData.instance.AddCaromShotStat(1); break;
			case (int)Profile.Stat.VIKINGS_SQUASHED: SaveData.instance.AddVikingSquashedStat(1); break;
			case (int)Profile.Stat.VIKINGS_CATAPULTED_IN_AIR: SaveData.instance.AddCatapultedVikingStat(1); break;
			case (int)Profile.Stat.FURIOUS_VIKINGS: SaveData.instance.AddFuriousVikingStat(1); break;
			case (int)Profile.Stat.ROCK_DISARMED_BY_METEORITE: break;
			default: SaveData.instance.CurrentProfile().AddStat(pStat, 1); break;
		}

		if (reward != 0)
		{
			// Coin rewards also count as points through AddCoins, while other rewards only add
			// points.
			if (specialEventCoinReward[(int)killType])
					instance.AddCoins(reward);
			else	instance.AddPoints(reward);
		}

		// Takes pool item 0 from the points-event manager. If nothing comes back, no pop-up shows,
		// but the stats and reward above still apply.
		PointsEvent points = SceneDefs.instance.GetMgr((int)MgrType.POINTS_EVENT_MGR).ActivateItem(0) as PointsEvent;
		if (points)
			points.ReInit(pos, msg, specialEvent2AnimType[(int)killType], true, linkObj);
	}

	public virtual void ShowInGameMsg(string inGameMsg, bool punch) { ShowInGameMsg(inGameMsg, punch, Color.white); }

	public virtual string GetInGameText() { return hudMsgText[(int)HUD_Message.INGAME_MSG].text; }
	/// <summary>
	/// Read time is computed from the text the label holds now.
	/// </summary>
	public virtual float GetInGameTextReadTime() { return TextWrapper.ComputeReadTime(GetInGameText()); }

	public virtual void ShowInGameMsg(string inGameMsg, bool punch, Color _color) { ShowInGameMsg(inGameMsg, punch, _color, true); }
	public virtual void ShowInGameMsg(string inGameMsg, bool punch, Color _color, bool useRenderBounds)
	{
		TextMesh text = hudMsgText[(int)HUD_Message.INGAME_MSG];
		text.text = inGameMsg;

		Vector3 oldScale = text.transform.localScale;
		// Default scale is restored before wrapping, so a leftover punch or shrink does not affect
		// the character sizing.
		text.transform.localScale = hudMsgDefScale[(int)HUD_Message.INGAME_MSG];

		text.renderer.enabled = true;
		TextWrapper.WrapCharSize(text, 23f, hudMsgTextMaxCharSize[(int)HUD_Message.INGAME_MSG], 2);

		hudMsgRender[(int)HUD_Message.INGAME_MSG].enabled = true;

		Material mat = hudMsgRender[(int)HUD_Message.INGAME_MSG].material;
		// The material's properties decide where the colour goes: _Tint first, else the inner glow
		// with the main alpha forced opaque, else the main colour plus an outer colour at one
		// third strength.
		if (mat.HasProperty("_Tint")) mat.SetColor("_Tint", _color);
		else if (mat.HasProperty("_INNER_GLOW_COLOR"))
		{
			mat.SetColor("_INNER_GLOW_COLOR", _color);
			Color col = mat.color;
			col.a = 1f;
			mat.color = col;
		}
		else
		{
			mat.color = _color;
			if (mat.HasProperty("_OuterColor")) mat.SetColor("_OuterColor", _color * 0.33f);
		}

		if (punch)
		{
			PunchRotScale(HUD_Message.INGAME_MSG);
		}
	}

	/// <summary>
	/// Re-shows the message with a punch and cancels a pending hide. Clearing hideInGameMsg stops
	/// an already running DoHideInGameMsg from disabling the renderer after its wait.
	/// </summary>
	public virtual void PunchInGameMsg()
	{
		GameObject go = hudMsgGO[(int)HUD_Message.INGAME_MSG];
		iTween.Stop(go);
		PunchRotScale(HUD_Message.INGAME_MSG);
		// Stopping by name works because HideInGameMsg starts the coroutine by the same string.
		StopCoroutine("DoHideInGameMsg");
		hideInGameMsg = false;
		hudMsgRender[(int)HUD_Message.INGAME_MSG].enabled = true;
	}

	public virtual void LevelEndHideHUD() { HideInGameMsg(); }
	public virtual void HideInGameMsg()
	{
		bool enabled = hudMsgRender[(int)HUD_Message.INGAME_MSG].enabled;
		// A fade only starts while the message is visible.
		if (enabled == true) StartCoroutine("DoHideInGameMsg");
	}

	public virtual System.Collections.IEnumerator DoHideInGameMsg()
	{
		// Set before waiting, so PunchInGameMsg can clear it and keep the message on screen.
		hideInGameMsg = true;
		yield return new WaitForSeconds(MsgFadeOut(HUD_Message.INGAME_MSG));
		if (hideInGameMsg)
		{
			hudMsgRender[(int)HUD_Message.INGAME_MSG].enabled = false;
			hideInGameMsg = false;
		}
	}

	/// <summary>
	/// Height is cut to an int and passed as the combo count.
	/// </summary>
	public virtual void RegisterHeightRecord(float height, Vector3 pos) { instance.SetCombo((int)ComboEventType.HEIGHT_BONUS, UnityBuiltins.parseInt(height)); }
	public virtual void RegisterMeteorite(float height, Vector3 pos) { instance.SetCombo((int)ComboEventType.METEORITE_HEIGHT_BONUS, UnityBuiltins.parseInt(height)); }

	public virtual void ResetComboQueue()
	{
		lastInsertedComboEventQueue = 0;
		lastProcessedComboEventQueue = 0;
	}

	/// <summary>
	/// ARROW_COMBO always uses its own key. Other types scan comboCount2ComboLevel from the end and
	/// return the text of the last threshold reached, for example thresholds {2, 5, 10} and count 7
	/// give index 1. Below every threshold the result is empty.
	/// </summary>
	public static string GetComboText(ComboEventType comboType, int comboCount)
	{
		switch (comboType)
		{
		case ComboEventType.ARROW_COMBO: return "#ARROW_COMBO";
		default:
			for (int i = comboCount2ComboLevel.Length - 1; i >= 0; --i)
				if (comboCount >= comboCount2ComboLevel[i])
					return comboCount2Text[i];
			break;
		}

		return string.Empty;
	}

	/// <summary>
	/// Counts below 2 do nothing. A negative comboIndex starts a combo: it claims the next
	/// ring-buffer slot and spawns a pop-up. Otherwise the slot's pop-up text is updated. The
	/// caller keeps the returned index for later calls and OnComboEventEnd.
	/// </summary>
	public virtual int AddComboEvent(int comboIndex, ComboEventType comboType, int comboCount, Vector3 pos, bool showBonus)
	{
		if (comboCount >= 2 && SceneDefs.instance != null)
		{
			string comboText = GetComboText(comboType, comboCount);
			if (comboText.Length > 0)
			{
				// Melody cycles over 7 clips. Count 2 plays the first, 8 the seventh, and 9 the
				// first again.
				int cMelod = (int)SoundType.COMBO_MELODY_FIRST + ((comboCount - 2) % 7);
				AudioMgr.instance.PlayClip((SoundType)cMelod);

				if (comboIndex < 0)
				{
					comboIndex = lastInsertedComboEventQueue;
					lastInsertedComboEventQueue++;
					// Slot index wraps to 0 at comboQueue.Length, so the oldest slot is reused.
					if (lastInsertedComboEventQueue >= comboQueue.Length) lastInsertedComboEventQueue = 0;

					comboPointsEvent[comboIndex] = SceneDefs.instance.GetMgr((int)MgrType.POINTS_EVENT_MGR).ActivateItem(0) as PointsEvent;
					if (comboPointsEvent[comboIndex])
						comboPointsEvent[comboIndex].ReInit(pos, string.Format(LocMgr.GetText(comboText), comboCount.ToString()), PointsEvent.AnimType.STANDARD_NOFADE, false);
				}
				else if (comboPointsEvent[comboIndex] != null)
					comboPointsEvent[comboIndex].SetText(string.Format(LocMgr.GetText(comboText), comboCount.ToString()));
			}
		}

		return comboIndex;
	}

	public virtual void OnComboEventEnd(int comboIndex, ComboEventType comboType, int comboCount, Vector3 pos)
	{
		if (SceneDefs.instance != null && comboIndex >= 0 && comboCount >= 2)
		{
			// A count that meets both thresholds plays both end sounds.
			if (comboCount >= ConstData.instance.largeComboCount) AudioMgr.instance.PlayClip(SoundType.COMBO_END);
			if (comboCount >= ConstData.instance.softComboCount) AudioMgr.instance.PlayClip(SoundType.COMBO_END_SOFT);

			PointsEvent points = null;
			string comboText = GetComboText(comboType, comboCount);

			// Reward is count times the per-type value, for example 5 × 20 = 100. The shown sum is
			// then multiplied by the gold multiplier to match what ForceAddPoints credits.
			int reward = comboCount * comboReward[(int)comboType];
			AddPoints(reward);
			reward *= SaveData.instance.GetGoldMultiplier();

			if (comboIndex >= 0 && comboPointsEvent[comboIndex] != null)
			{
				comboPointsEvent[comboIndex].SetFinalText(string.Format(LocMgr.GetText(comboText), comboCount.ToString()));
				points = SceneDefs.instance.GetMgr((int)MgrType.POINTS_EVENT_MGR).ActivateItem(0) as PointsEvent;
				if (points)
					points.ReInit(comboPointsEvent[comboIndex].trans.position, "+" + reward.ToString(), PointsEvent.AnimType.SUM, true);
			}
		}
	}

	//points
	public virtual int GetLevelPoints() { return levelPoints.Get(); }

	public virtual void AddCharPoints(int pointCount)
	{
		// Character points go through the same gate as all points, plus their own flag.
		if (charPointsEnabled) AddPoints(pointCount);
	}

	public virtual void AddPoints(int pointCount)
	{
		if (pointsEnabled) ForceAddPoints(pointCount);
	}

	public virtual void ForceAddPoints(int pointCount)
	{
		// Zero amounts, cinematic mode or a missing points label record nothing at all, not even
		// the total.
		if (pointCount == 0 || (InputMgr.instance != null && InputMgr.instance.currentMode == Mode.CINEMATIC_MODE) || hudMsgText[(int)HUD_Message.POINTS] == null) return;

		// For example 100 + 15 × multiplier 2 gives 130.
		int count = levelPoints.Get() + pointCount * SaveData.instance.GetGoldMultiplier();
		hudMsgText[(int)HUD_Message.POINTS].text = count.ToString();
		levelPoints.Set(count);
		PunchRotScale(HUD_Message.POINTS);
	}

	public virtual Vector3 GetPointsPos() { return hudMsgText[(int)HUD_Message.POINTS].transform.position; }

	//coins
	public virtual void AddCoins(int coinCount)
	{
		// Coins always count as points. The coin total only grows when both the coin counter and
		// points are on.
		AddPoints(coinCount);
		if (coinCounterEnabled && pointsEnabled) ForceAddCoins(coinCount);
	}

	public virtual void ForceAddCoins(int coinCount)
	{
		if (coinCount == 0 || (InputMgr.instance != null && InputMgr.instance.currentMode == Mode.CINEMATIC_MODE) || !coinCounterEnabled) return;

		// Gold multiplier is applied here separately from the one on points.
		int count = levelCoins.Get() + coinCount * SaveData.instance.GetGoldMultiplier();
		levelCoins.Set(count);

		if (inGameCoinCounter) inGameCoinCounter.UpdateMoneyCounter(count, true);
	}

	public virtual Vector3 GetCoinsPos()
	{
		// Without a coin counter, the points label is used as the target position.
		if (inGameCoinCounterRoot) return inGameCoinCounterRoot.position;
		return hudMsgText[(int)HUD_Message.POINTS].transform.position;
	}

	//counters
	public virtual void EnableCoinCounter()
	{
		// Guard means each real state change shifts the current-rock root once by 1.7.
		// DisableCoinCounter undoes the same shift.
		if (!coinCounterEnabled)
		{
			coinCounterEnabled = true;
			InitializeInGameCoinCounter();

			if (inGameCurrentRockRoot)
			{
				float yT = inGameCurrentRockRoot.localPosition.y - 1.7f;
				Vector3 v = inGameCurrentRockRoot.localPosition;
				v.y = yT;
				inGameCurrentRockRoot.localPosition = v;
			}
		}
	}

	public virtual void DisableCoinCounter()
	{
		if (coinCounterEnabled)
		{
			coinCounterEnabled = false;
			DestroyInGameCoinCounter();

			if (inGameCurrentRockRoot)
			{
				float yT = inGameCurrentRockRoot.localPosition.y + 1.7f;
				Vector3 v = inGameCurrentRockRoot.localPosition;
				v.y = yT;
				inGameCurrentRockRoot.localPosition = v;
			}
		}
	}

	public virtual void EnableProgressBar()
	{
		// Guard avoids building the progress bar twice.
		if (!progressBarEnabled)
		{
			progressBarEnabled = true;
			InitializeProgressBar();
		}
	}
	public virtual void DisableProgressBar()
	{
		if (progressBarEnabled)
		{
			progressBarEnabled = false;
			DestroyProgressBar();
		}
	}

	public virtual Renderer GetHudMsgRenderer(HUD_Message type) { return hudMsgRender[(int)type]; }

	public virtual void ResetHud() { ResetPoints(); }
	/// <summary>
	/// Resetting points also resets coins, through ResetCoins.
	/// </summary>
	public virtual void ResetPoints()
	{
		levelPoints.Set(0);
		if (hudMsgText[(int)HUD_Message.POINTS] != null) hudMsgText[(int)HUD_Message.POINTS].text = levelPoints.Get().ToString();
		ResetCoins();
	}

	public virtual void ResetCoins()
	{
		levelCoins.Set(0);
		if (inGameCoinCounter) inGameCoinCounter.UpdateMoneyCounter(levelCoins.Get(), false);
	}

	/// <summary>
	/// Shown as "x" plus the number, for example 3 gives "x3".
	/// </summary>
	public virtual void SetCounter(int counter) { SetCounter("x" + counter); }
	public virtual void SetCounter(string text)
	{
		hudMsgText[(int)HUD_Message.COUNTER].text = text;
		PunchRotScale(HUD_Message.COUNTER);
	}

	public virtual void EnableCounter(bool b)
	{
		if (hudMsgRender[(int)HUD_Message.COUNTER]) hudMsgRender[(int)HUD_Message.COUNTER].enabled = b;
	}

	public virtual void SetRadialCounter(float counter)
	{
		if (hudMsgRender[(int)HUD_Message.RADIAL_COUNTER])
		{
			// Writes the shared material, so every renderer using it changes. The counter is
			// clamped to 0–1, and the colour is set to a fixed RGB while the existing alpha is
			// kept.
			hudMsgRender[(int)HUD_Message.RADIAL_COUNTER].sharedMaterial.SetFloat("_Cutoff", Mathf.Clamp(counter, 0f, 1f));
			float alpha = hudMsgRender[(int)HUD_Message.RADIAL_COUNTER].sharedMaterial.GetColor("_Color").a;
			hudMsgRender[(int)HUD_Message.RADIAL_COUNTER].sharedMaterial.SetColor("_Color", new Color(224f / 255, 103f / 255, 29f / 255, alpha));
		}
	}

	public virtual void EnableRadialCounter(bool b)
	{
		if (hudMsgRender[(int)HUD_Message.RADIAL_COUNTER]) hudMsgRender[(int)HUD_Message.RADIAL_COUNTER].enabled = b;
		if (hudMsgRender[(int)HUD_Message.RADIAL_COUNTER_COLOR]) hudMsgRender[(int)HUD_Message.RADIAL_COUNTER_COLOR].enabled = b;
	}

	//PowerUps
	public virtual void EnablePowerUp(HUD_Message type)
	{
		// Only one power-up icon is shown at a time.
		DisablePowerUps();
		if (hudMsgGO[(int)type]) hudMsgGO[(int)type].SetActive(true);
		if (hudMsgRender[(int)type]) hudMsgRender[(int)type].enabled = true;
	}
	public virtual void DisablePowerUps()
	{
		int i = (int)HUD_Message.POWER_UP_WHITE_CAT;
		while (i <= (int)HUD_Message.POWER_UP_WHITE_VIKINGS)
		{
			if (hudMsgGO[i]) hudMsgGO[i].SetActive(false);
			if (hudMsgRender[i]) hudMsgRender[i].enabled = false;
			++i;
		}
	}

	public virtual Profile.Improvement Level2Reward(int nextPlayerLevel, Profile.Improvement lastReward)
	{
		int i;
		Profile.Improvement imp = Profile.Improvement.WALL_HP;
		Profile.Improvement reward;

		// Up to the maximum player level the reward comes from the level table.
		if (nextPlayerLevel <= ConstData.instance.GetMaxPlayerLevel()) reward = ConstData.instance.Level2Reward(nextPlayerLevel);
		else
		{
			imp = lastReward;
			// Past the maximum, it steps from the improvement after lastReward, wrapping to
			// WALL_HP, and stops at the first one still below its data length. If none has room,
			// the last candidate tried after COUNT steps is returned.
			for (i = 0; i < (int)Profile.Improvement.COUNT; ++i)
			{
				++imp;
				if (imp >= Profile.Improvement.COUNT) imp = Profile.Improvement.WALL_HP;
				if (SaveData.instance.CurrentProfile().improvement[(int)imp].Get() < ConstData.instance.improvement[(int)imp].data.Length)
				{
					break;
				}
			}
			reward = imp;
		}
		return reward;
	}

	public virtual void OnEndlessAssaultEnd()
	{
		SaveData.instance.SubmitEndlessAssaultScore(levelPoints.Get());
	}

	public virtual void OnLevelAdvance()
	{
		// Next level index is clamped at 0, then turned into an absolute index for the new-rock
		// check.
		int idx = Mathf.Max(instance.currentLevelIndex + 1, 0);
		int abIdx = ConstData.instance.StageAssault2AbsoluteIndex(instance.currentStageIndex, idx);
		newProjectileAvailable = SceneDefs.NewRockOnAsasult(abIdx);
	}
}
