/*
 * Serializable names for the shop shortcut's two elements and one text.
 */
using UnityEngine;
using System;

[Serializable]
public enum ShopShortcutElement
{
    COIN,
    COIN_COUNT,

    COUNT
};

[Serializable]
public enum ShopShortcutTextType
{
    CURRENT_COINS,

    COUNT
};
