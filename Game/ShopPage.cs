/*
 * Serializable shop modes, with COUNT equal to 4, and five shop prefab names.
 */
using UnityEngine;
using System;

[Serializable]
public enum ShopMode
{
	UPGRADE_MODE,
	PROJECTILE_MODE,
	BOOSTER_MODE,
	GOLD_MODE,
	
	COUNT
};
[Serializable]
public enum ShopPrefab
{
	TITLE,
	SHOP_ITEM,
	PLANK_01,
	PLANK_02,
	CHAINS
};
