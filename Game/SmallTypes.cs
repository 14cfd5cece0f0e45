using System;
using UnityEngine;

/// <summary>
/// A timed animation event (MovingObject.SetMainEvent / SetMainEventData): called with no
/// arguments when the main animation reaches the event's time.
/// </summary>
public delegate void IBltFunction();

/// <summary>
/// Called when a dialog closes (GlobalObj.ShowDialog / DoUpdateDialog): n is one of the
/// DialogSelectResult values, data is the onSelectData the dialog was opened with.
/// </summary>
public delegate void DelegateDialogSelect(int n, object data);

/// <summary>
/// Called by the loading screen once the fade before a level load is done (GlobalObj.LoadLevel).
/// </summary>
public delegate void NewLevelDlgt(object data);

/// <summary>
/// Called once a new music clip has started (GlobalObj.PlayMusicForDuration).
/// </summary>
public delegate void OnMusicChanged();

/// <summary>
/// Gives the text of a scene's own star goal (StartManagementData.getGoalStringCB), from the data
/// the scene registered with it.
/// </summary>
public delegate string GetGoalString(object data);

/// <summary>
/// Tells whether a scene's own star goal is met (StartManagementData.checkStarGoalCB), from the
/// object the scene registered with it and the level's star data.
/// </summary>
public delegate bool CheckStarGoal(object data, ConstData.StarData starData);

/// <summary>
/// The n a DelegateDialogSelect receives, by the dialog button hit (GlobalObj.dialogButtonTypeName):
/// button 0 ("Accept") gives SELECT_ACCEPT, button 1 ("Accept_02", the second choice of the repair
/// popup) gives SELECT_CANCEL, which FortressRepairAlert.DoGoldIap reads as 2 (the IAP choice);
/// button 2 ("Cancel") and the back button give NONE. The yes/no handlers read any n other than 0
/// as a yes (GlobalObj.DoDeleteProfileChoice, MainMenu.DoLeaveApp), so NONE must be 0.
/// </summary>
public static class DialogSelectResult
{
	public const int NONE = 0;
	public const int SELECT_ACCEPT = 1;
	public const int SELECT_CANCEL = 2;
}

/// <summary>
/// A float tuning value that may differ between game versions; this build has one value
/// (like ConstData.GameVersionBool / GameVersionInt).
/// </summary>
[Serializable]
public class GameVersionFloat
{
	public float value;
	public GameVersionFloat(float v) { value = v; }
	public virtual float GetValue() { return value; }
}

/// <summary>
/// Copies of a vector with one component replaced.
/// </summary>
public static class Vectors
{
	public static Vector3 SetY(Vector3 v, float y)
	{
		v.y = y;
		return v;
	}

	public static Vector3 SetZ(Vector3 v, float z)
	{
		v.z = z;
		return v;
	}
}

public static class ColorExtensions
{
	/// <summary>
	/// The same colour with its alpha replaced.
	/// </summary>
	public static Color WithAlpha(this Color c, float alpha)
	{
		c.a = alpha;
		return c;
	}
}

// Named in `using vikings;` by the challenge scenes; nothing is declared in it.
namespace vikings
{
}
