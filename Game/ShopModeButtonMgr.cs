/*
 * Sends shop button presses to Shop.instance by buttonTag: four tags switch the shop mode, and
 * "Buy" buys the item of its parent button.
 */
using UnityEngine;

[System.Serializable]
public class ShopModeButtonMgr : ButtonExMgr
{

	private bool buttonPressEnabled;

	private Shop shop;

	public ShopModeButtonMgr ()
	{
		buttonPressEnabled = true;
	}
 
	public virtual void Init (Shop _shop)
	{
		shop = _shop as Shop;
		return;
	}

	
	public override void OnButtonPressed (ButtonEx button)
	{
		
		if (button && button.buttonEnabled && buttonPressEnabled) {
			// Dispatch stops when the shared press handling returns false.
			if (!ButtonExMgr.OnPressedCommon(button))
				return;
		
			if (button.buttonTag == "Upgrades")
			{ 
				Shop.instance.OnImprovementMode(button);
			}
			else if (button.buttonTag == "Projectiles")
			{
				Shop.instance.OnProjectileMode(button);
			}
			else if (button.buttonTag == "Boosters")
			{
				Shop.instance.OnBoosterMode(button);
			}
            else if (button.buttonTag == "Gold")
            {
                Shop.instance.OnGoldMode(button);
            }	
			else if (button.buttonTag == "Buy")
			{
				// The item comes from the param of the ButtonEx on the Buy button's parent;
				// nothing happens without one.
				ButtonEx parentButton = (ButtonEx)(button.transform.parent.gameObject.GetComponent(typeof(ButtonEx)) as ButtonEx);

				if (parentButton)
				{
					Shop.instance.OnBuy(parentButton.param, button);
				}
            }
		}
		
	}

}
