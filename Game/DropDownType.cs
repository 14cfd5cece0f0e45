using System;

[Serializable]
public enum DropDownType
{
	/// <summary>
	/// No drop-down: SetDropDown hides every slot and leaves dropDown null (briefing planks).
	/// </summary>
	DROP_DOWN_NONE = -1,
	DROP_DOWN_RETURN,
	DROP_DOWN_LOSE,
	DROP_DOWN_PAUSE,
	DROP_DOWN_WIN,
	DROP_DOWN_CHALLENGE_END,
	/// <summary>
	/// DROP_DOWN_COUNT stays last and gives the number of drop-down types.
	/// </summary>
	DROP_DOWN_COUNT
}
