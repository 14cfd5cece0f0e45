using UnityEngine;
using System;

/// <summary>
/// This enum has no COUNT member, so its size cannot be read from the enum.
/// </summary>
[Serializable]
public enum ShopType
{
	ENDLESS_MODE_SHOP,
	CAREER_MODE_SHOP,
	STAGE_SELECT_SHOP,
	LEVEL_SELECT_SHOP,
	LOBBY_SHOP,
	// Other names GlobalObj.UpdateWaitForButton uses for the shops above.
	SHOP_TYPE_ASSAULT = ENDLESS_MODE_SHOP,
	SHOP_TYPE_DEFAULT = CAREER_MODE_SHOP,
}

[Serializable]
public enum ShopTextType
{
	CURRENT_COINS,
	UPGRADE_COUNT,
	PROJECTILE_COUNT,
	BOOSTER_COUNT,
	
	/// <summary>
	/// COUNT is 4, the number of shop texts before it.
	/// </summary>
	COUNT
};
