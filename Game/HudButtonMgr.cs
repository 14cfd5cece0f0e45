/*
 * Routes ButtonEx presses by their buttonTag to shop, lobby and back actions. A press is handled
 * only if the button is present, enabled and passes ButtonExMgr.OnPressedCommon. Each matching tag
 * runs its action and returns, and unknown tags do nothing.
 */
using System;

[System.Serializable]
public class HudButtonMgr : ButtonExMgr
{
	public override void OnButtonPressed( ButtonEx button )
	{
		ShopType type;
		if ( button && button.buttonEnabled )
		{
			if ( !ButtonExMgr.OnPressedCommon( button ) )
			{
				return;
			}
			if ( button.buttonTag == "StageSelectShopShortcut" )
			{
				GlobalObj.instance.OnShowShop( ShopType.STAGE_SELECT_SHOP );
				return;
			}
			if ( button.buttonTag == "LevelSelectShopShortcut" )
			{
				GlobalObj.instance.OnShowShop( ShopType.LEVEL_SELECT_SHOP );
				return;
			}
			if ( button.buttonTag == "LevelEndShopShortcut" )
			{
				GlobalObj global = GlobalObj.instance;
				// The level-end shortcut opens the stage-select shop in endless assault and the
				// level-select shop otherwise.
				if ( GlobalObj.instance.IsEndlessAssault() )
					type = ShopType.STAGE_SELECT_SHOP;
				else
					type = ShopType.LEVEL_SELECT_SHOP;
				global.OnShopHit( type );
				return;
			}
			if ( button.buttonTag == "LoobyShopShortcut" && Lobby.instance != null)
			{
				Lobby.instance.OnShop();
				return;
			}
			if ( button.buttonTag == "Back" )
			{
				OnBackPressed();
				return;
			}
		}
	}
	
	public override bool OnBackPressed()
	{
		int rtValue;
		// Returns true only when the back button is active and OnBack has been called.
		if ( GlobalObj.instance.IsBackButtonActive() )
		{
			GlobalObj.instance.OnBack();
			rtValue = 1;
		}
		else
		{
			rtValue = 0;
		}
		return rtValue != 0;
	}
}
