using UnityEngine;

[System.Serializable]
public class Button : MonoBehaviour						// game scene button control
{
	public string buttonTag;				// string tag for this button (identify button by looking it up in the "things" table in Strings script)
	/// <summary>
	/// -1 is the default when no menu type is set.
	/// </summary>
	public int buttonType = -1;				// which menu should we go to?
}
