/*
 * Holds one combo's count, type and bonus flag; the count starts at -1 and the type at ROCK_COMBO.
 */
using UnityEngine;
using System;


[System.Serializable]
public class ComboData {
	public int comboCount;
	public ComboEventType comboType;
	public bool showBonus;
	
	public ComboData()  {
		this.comboCount = -1;
		this.comboType = ComboEventType.ROCK_COMBO;
	}
}
