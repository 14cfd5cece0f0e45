/*
 * Serializable data linking a tutorial button to its initial scale and text data.
 */
using UnityEngine;

[System.Serializable]
public class HudTutButtonData
{
	public ButtonEx			button = null;
	public Vector3			buttonInitScale = Vector3.one;
	public ShopTextData		textData = null;
}
