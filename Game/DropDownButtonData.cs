/*
 * Holds one button's object, on factor, active and blinking flags and state, which starts as IDLE.
 */
using UnityEngine;
using System;


[System.Serializable]
public class DropDownButtonData {
	public GameObject obj;
	public float onFactor;
	public bool active;
	public ButtonState state;
	public bool blinking;
	
	public DropDownButtonData()  {
		this.state = ButtonState.IDLE;
	}
}
