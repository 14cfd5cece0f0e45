using UnityEngine;
using System;

[Serializable]
public enum MainMenuSoundType
{
    MUSIC,
    VIKING_SHOUT_01,
    VIKING_SHOUT_02,
    LEFT_DROP_DOWN,
    RIGHT_DROP_DOWN,

    /// <summary>
    /// COUNT stays last, so it equals the number of sounds (5) and can size a per-sound array.
    /// </summary>
    COUNT,
    // The shout without the music (ShowArms when no music is wanted).
    CAPELLA = VIKING_SHOUT_01
};

[Serializable]
public enum MainMenuIntroState
{
    FIRST_INTRO,
    WAITING_FOR_LOGO,
    INTRO,

    /// <summary>
    /// COUNT is 3, the number of intro states before it.
    /// </summary>
    COUNT
};
