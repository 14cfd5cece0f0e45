/*
 * Serializable enums for menu, mode, pause, princess, stage, show, visibility, warning and touch
 * states. Values run from zero in written order, so inserting a name renumbers every entry after
 * it.
 */
using UnityEngine;
using System;

[Serializable]
public enum MenuState
{
	MAIN,
	SETTINGS
}

[Serializable]
public enum Mode
{
	CINEMATIC_MODE,
	GAME_MODE,
	
	COUNT
}

[Serializable]
public enum OnPlanksHidden
{
	SHOP_SHOW,
	LOAD_NEXT_LEVEL,
	WAIT_FOR_PAUSE,
	SHOP_SHORTCUT_DESTROY,
	NONE
}

[Serializable]
public enum PauseButtonMode
{
	PAUSE_PAUSE,
	PAUSE_SKIP,
	PAUSE_PAUSE_DISABLED,
	PAUSE_SKIP_DISABLED,
	PAUSE_DISABLED,
	
	PAUSE_MODE_COUNT
}

[Serializable]
public enum PauseReason
{
	PAUSE_MENU,
	LEVEL_END,
	FORTRESS_REPAIR_POPUP,
	IN_GAME_BOOSTER_MGR,
	
	/// <summary>
	/// COUNT is 4, the reasons above it; an entry added after it needs an explicit value, as the
	/// alias has, or it follows on from the value before it.
	/// </summary>
	COUNT,
	// The challenge pause menu is a pause menu (MenuPlankData.SetupMenuPlanks).
	PAUSE_CHALLENGE = PAUSE_MENU
}

[Serializable]
public enum PrincessState
{
	NONE,
	SHOWN,
	HIDDEN,
	
	COUNT
}

[Serializable]
public enum State
{
	INTRO,
	DROP_DOWN_MAIN,
	WAIT_FOR_SELECT,
	SETTINGS,
	OUTRO
}

[Serializable]
public enum StatsState
{
	FADE_IN,
	IDLE,
	DRAG,
	DRAG_STOP,
	FADE_OUT
}

[Serializable]
public enum StageState
{
	AVAILABLE,
	STAGE_LOCKED,
	STAGE_UNAVAILABLE,
	NOT_ENOUGH_STARS,
	
	/// <summary>
	/// COUNT is 4; the aliases below reuse values 0 to 2, so a switch cannot list both a name and
	/// its alias as cases.
	/// </summary>
	COUNT,
	// Other names GlobalObj.OnStageSelect / OnEndlessAssaultMode use for the states above.
	STAGE_SELECT_GOTOLEVEL = AVAILABLE,
	STAGE_IS_LOCKED = STAGE_LOCKED,
	STAGE_WAIT_ASSETLOAD = STAGE_UNAVAILABLE
}

[Serializable]
public enum ShowMgrState
{
	NONE,
	SHOWING,
	IN,
	HIDING,
	OUT
}

[Serializable]
public enum ShowState
{
	SHOW_IN,
	SHOW_OUT,
	
	COUNT
}

[Serializable]
public enum VisibilityState
{
	NONE,
	FADE_IN,
	FADE_OUT,
	
	COUNT
}

[Serializable]
public enum WarningState
{
	WARNING_OFF,
	WARNING_IN,
	WARNING_OUT
}

[Serializable]
public enum TouchState
{
	NONE,
	PAN_ATTACK_CANDIDATE,
	ATTACK_CANDIDATE,
	PAN,
	ATTACK,
	ATTACKED,
	HUD,
	SLINGSHOT,
	HANDLER,
	
	/// <summary>
	/// TOUCH_STATE_COUNT is 9, the number of states above it.
	/// </summary>
	TOUCH_STATE_COUNT
}
