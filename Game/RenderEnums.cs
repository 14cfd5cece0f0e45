using UnityEngine;
using System;

[Serializable]
public enum RTT_State
{
	IDLE,
	RENDER,
	END
}

[Serializable]
public enum SkyPreProcessState
{
	IDLE,
	RENDER,
	END
}

[Serializable]
// Entries of LayerDefs.g_RenderLayerQueue (highest queue drawn last): the HUD in front, the sky behind all.
public enum LayerDef
{
	HUD = 0,
	SCENE = 4,
	SKY = 5,
}

public enum RenderLayer
{
	ENV_FG_PROP,
	ENV_FG2_PROP,
	CHARACTER,
	FLYING_PROP,
	ENV_BG_PROP,
	
	/// <summary>
	/// LAYER_COUNT is 5 and can size per-layer arrays; new layers go just before it.
	/// </summary>
	LAYER_COUNT,
	// Other names the files use for the layers above: arrows and item pickups fly (coins use
	// the same queue), and the character-mask copy of a pickup sits in the character layer.
	ARROW = FLYING_PROP,
	ItemPickups = FLYING_PROP,
	CharMask = CHARACTER
}

[Serializable]
public enum Root
{
	PLANKS_ROOT,
	LEFT_BUTTONS_ROOT,
	GRASS_ROOT,
	BG_ROOT,
	
	/// <summary>
	/// COUNT is 4, the number of roots before it.
	/// </summary>
	COUNT
}

/// <summary>
/// There is no COUNT member here, so the number of categories is not available from the enum.
/// </summary>
[Serializable]
public enum SceneCategory
{
	DAWN,
	DAY,
	DARK,
	FOG,
	BRIGHT_BG,
	DARK_BG
}

[Serializable]
public enum ScreenGrabState
{
	/// <summary>
	/// NONE is 0, so a default-initialised field holds NONE.
	/// </summary>
	NONE,
	REQUESTED,
	SETUP,
	SETUP2,
	CAPTURED,
	CAPTURE_READY
}

[Serializable]
public enum TextMaterial
{
	NORMAL,
	PLAYER,
	FRIEND,
	
	/// <summary>
	/// COUNT is 3, the number of text materials before it.
	/// </summary>
	COUNT
}

[Serializable]
public enum TextType
{
	PRINCESS_SPEECH,
	
	/// <summary>
	/// COUNT is 1 because only one text type precedes it.
	/// </summary>
	COUNT
}
