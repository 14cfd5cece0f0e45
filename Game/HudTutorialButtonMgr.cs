/*
 * Forwards presses on enabled buttons to the HudTutorial set by Init, after
 * ButtonExMgr.OnPressedCommon accepts them.
 */
using System;
using UnityEngine;

[Serializable]
public class HudTutorialButtonMgr : ButtonExMgr
{
	private HudTutorial hudTutorial;
	
	public virtual void Init(HudTutorial _hudTutorial)
	{
		hudTutorial = _hudTutorial;
	}
	
		
	public virtual void OnButtonPressed(ButtonEx button)
	{
		if (button && button.buttonEnabled)
		{
			if (!ButtonExMgr.OnPressedCommon(button))
				return;
			hudTutorial.OnButtonPressed(button);
		}
	}
}
