/*
 * Holds a pressed-button index, starting at -1, and a per-button data array whose slots all start
 * null.
 */
using UnityEngine;
using System;


[System.Serializable]
public class GlobalButtonData {
	public int pressedButton;
	public DropDownButtonData[] buttonData;
	
	public GlobalButtonData(int size)  {
		this.pressedButton = -1;
		this.pressedButton = -1;
		this.buttonData = new DropDownButtonData[size];
	}
}
