using UnityEngine;

[System.Serializable]
public class LobbyButtonMgr : ButtonExMgr				// lobby version of the button manager
{
	[HideInInspector]
	public bool buttonPressEnabled;		// button pressing enabled?

	public LobbyButtonMgr()				// constructor
	{
		buttonPressEnabled = true;		// button pressing enabled?
	}

	/// <summary>
	/// Presses are ignored while buttonPressEnabled is false, which is set after start is pressed.
	/// </summary>
	public override void OnButtonPressed( ButtonEx button )		// called when a button is pressed
	{
		if( button && buttonPressEnabled )
		{
			if( !OnPressedCommon(button) ) return;
			
			int i;
			// The first maxSelectedBoosterCount lobby tags name the booster slots, and the loop
			// index is passed on as the slot number.
			for( i=0; i<Profile.maxSelectedBoosterCount; i++ ) if( button.buttonTag == Lobby.lobbyTag[0+i] )	// this is booster
			{
				Lobby.instance.OnBooster(i);
				return;
			}
			// Lobby tag 3 is the start button; it is checked only after no booster slot tag
			// matched.
			if( button.buttonTag == Lobby.lobbyTag[3] )			// start button!
			{
				// Cleared before OnStart so that repeat presses during the transition cannot start
				// play twice.
				buttonPressEnabled = false;	// don't allow to press anymore
				Lobby.instance.OnStart();	// we pressed start!
			}
		}
	}
}
