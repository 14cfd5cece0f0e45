/*
 * Runs a coroutine-driven tutorial that guides the player into the shop when Shop.ShowShopTut()
 * allows it, using a dimming filter, a spawned hand, a princess and localized text. The shop
 * shortcut is lifted in front of the filter and the hand points at it until the player clicks it.
 * Once the shop is open and ready, the hand moves to the first affordable DAMAGE improvement, and
 * the code waits for the coin count to change from its starting value. After an OK confirmation,
 * it restores depths and shop input, marks SHOP_TUT on the profile, returns to the level-end menu
 * and destroys this GameObject.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class ShopTutorial : HudTutorial
{
	public override void OnTutorial()
	{
		// Runs the sequence as a coroutine on this component so its waits can span many frames.
		StartCoroutine(this.DoTutorial());
	}

	public virtual IEnumerator DoTutorial()
	{
		// When the shop tutorial should not show, control falls through to the final Destroy with
		// nothing else done.
		if (Shop.ShowShopTut())
		{
			GlobalObj.instance.ForceShopShortcutEx("LevelEndShopShortcut");
		
			if (GlobalObj.instance.shopShortcut != null)
			{
				Profile current = SaveData.instance.CurrentProfile();
				// Coin snapshot: the later waits treat any change from this value as the purchase
				// having happened.
				int orgCoins = current.GetCoins();
				// The shortcut stays disabled while the intro and text play, and is re-enabled
				// with a highlight once the hand exists.
				if(GlobalObj.instance.shopShortcut)
					GlobalObj.instance.shopShortcut.SetEnabled(false);

				Transform shopTrans = GlobalObj.instance.GetShopShortcutRoot();
				// The original depth is kept so the shortcut can sit 0.1 in front of the filter
				// and be put back once the shop is ready.
				float depthBak = shopTrans.position.z;
				shopTrans.position = new Vector3(shopTrans.position.x, shopTrans.position.y, this.filter.position.z - 0.1f);
				yield return StartCoroutine(Util.WaitForRealTime(0.5f));
				if (GlobalObj.instance.menuPlankData != null)
					GlobalObj.instance.menuPlankData.ScrollOutTitle();

				if(filterCol)
				  filterCol.enabled = true;
				
				iTween.ColorTo(this.filter.gameObject, new Hashtable()
				{
					{"a", this.filterInitAlpha},
					{"time", 0.33f}
				});
				
				yield return StartCoroutine(Util.WaitForRealTime(0.33f));
				
				InitPrincess();
				AudioMgr.instance.PlayClip(SoundType.PRINCESS_SCREAM);
				
				yield return StartCoroutine( Util.WaitForRealTime(0.4f));
				yield return StartCoroutine(ShowText(LocMgr.GetText("#SHOP_TUT_01")));
				yield return StartCoroutine(ShowText(LocMgr.GetText("#SHOP_TUT_02")));
				
				Hand hand = GlobalObj.instance.SpawnHand(false);
				GameObject handGO = hand.transform.parent.gameObject;
				
				if (handGO == null)
					yield break;
				
				if (GlobalObj.instance.shopShortcut)
				{
					GlobalObj.instance.shopShortcut.SetEnabled(true);		
					GlobalObj.instance.shopShortcut.ForceHighlight();
				}			
				
				float moveTime = 0.8f;
				
				// Start point is 7 units below the HUD root at local z 1; the hand springs up to y
				// 0 from here and returns to this y at the end.
				Vector3 initPos = GlobalObj.instance.hudRoot.transform.TransformPoint(new Vector3(0, -7, 1));
				handGO.transform.position = initPos;
				hand.Idle();	
				iTween.MoveTo(handGO,
				              new Hashtable()
				              {
					{"y", 0.0f},
					{"easeType", "spring"},
					{"time", moveTime},
					{"ignoretimescale", true},
				});
				
				yield return StartCoroutine(Util.WaitForRealTime(moveTime));
				
				// shopHit is checked after each move, so an early click on the shortcut skips the
				// rest of the pointing and the click loop.
				if (!shopHit)
				{
					iTween.MoveTo(handGO,
					              new Hashtable()
					              {
						{"x", shopTrans.position.x},
						{"y", shopTrans.position.y},
						{"time", moveTime},
						{"ignoretimescale", true},
					});
					yield return StartCoroutine(Util.WaitForRealTime(moveTime));
					
					if (!shopHit)
						hand.ClickLoop();
				}
				
				while (!shopHit)
				{
					// The shortcut is forced again on every frame until the player clicks it.
					GlobalObj.instance.ForceShopShortcutEx("LevelEndShopShortcut");
					
					yield return null;
				}
				
				PrincessIdle();
				HideText();
				
				iTween.ColorTo(this.filter.gameObject, new Hashtable()
				{
					{"a", 0.0f},
					{"time", 0.33f}
				});
				
				hand.Idle();
				
				// The shop object may not exist yet right after the click, so this polls each
				// frame, then locks drag and scroll so the target item stays still.
				while (GlobalObj.instance.shop == null)
					yield return null;				
				GlobalObj.instance.shop.SetDisableDrag(true);
				GlobalObj.instance.shop.EnableScroll(false);
				
				while (!GlobalObj.instance.shop.IsReady())
					yield return null;
				
				shopTrans.position = new Vector3(shopTrans.position.x, shopTrans.position.y, depthBak);
				
				// When nothing in DAMAGE is affordable, the shop is unlocked and the tutorial
				// ends here.
				ShopItemButton shopItem = GlobalObj.instance.shop.FindFirstBuyableImprovement(Profile.Improvement.DAMAGE);
				
				// This exit undoes the collider, the input locks and the hand and marks SHOP_TUT
				// like the normal ending, but does not bring back the level-end menu.
				if (!shopItem)
				{
					if(filterCol)
						filterCol.enabled = false;
					GlobalObj.instance.shop.SetDisableDrag(false);
					GlobalObj.instance.shop.EnableScroll(true);
					SaveData.instance.CurrentProfile().OnTutorial(Profile.Tutorial.SHOP_TUT, false);
					GlobalObj.instance.DestroyHand();
					UnityEngine.Object.Destroy(this.gameObject);
					yield break;
				}
				
				// depthBak is reused for the item's parent; the shortcut depth was already
				// restored above.
				depthBak = shopItem.transform.parent.position.z;
				shopItem.transform.parent.position = new Vector3(shopItem.transform.parent.position.x, shopItem.transform.parent.position.y, this.filter.position.z - 0.1f);
				
				iTween.ColorTo(this.filter.gameObject, new Hashtable()
				{
					{"a", this.filterInitAlpha},
					{"time", 0.33f}
				});
				
				yield return StartCoroutine(Util.WaitForRealTime(0.33f));
				
				// The hand goes to the price button, 0.5 nearer on z so it draws in front of it.
				iTween.MoveTo(handGO,
				              new Hashtable()
				              {
					{"x", shopItem.GetPriceButton().transform.position.x},
					{"y", shopItem.GetPriceButton().transform.position.y},
					{"z", shopItem.GetPriceButton().transform.position.z - 0.5f},
					{"time", moveTime},
					{"ignoretimescale", true}
				});
				
				PrincessTalk();
				yield return StartCoroutine(ShowText(LocMgr.GetText("#SHOP_TUT_03")));
				yield return StartCoroutine(Util.WaitForRealTime(moveTime));				
				
				// The click loop starts only if nothing has been bought during the move.
				if (current.GetCoins() == orgCoins)
					hand.ClickLoop(1f);
					
				while (current.GetCoins() == orgCoins)
					yield return null;
				
				hand.Idle();
				
				ShowOkButton();
				PrincessTalk();
				// Not yielded, so the text runs while the OK wait proceeds.
				StartCoroutine(ShowText(LocMgr.GetText("#SHOP_TUT_04")));
				yield return StartCoroutine(WaitForOkButton());
				
				HideOkButton();
				HideText();
				
				// The princess slides 16 units to the right of her initial x.
				iTween.MoveTo(this.princess.gameObject,
				              new Hashtable()
				              {
					{"x", this.princessInitPos.x + 16},
					{"time", 0.4f},
					{"ignoretimescale", true}
				});
				
				if(filterCol)
					filterCol.enabled = false;

				GlobalObj.instance.shop.SetDisableDrag(false);

				GlobalObj.instance.shop.EnableScroll(true);
				
				SaveData.instance.CurrentProfile().OnTutorial(Profile.Tutorial.SHOP_TUT, false);
				
				iTween.MoveTo(handGO,
				              new Hashtable()
				              {
					{"y", initPos.y},
					{"time", 0.5f},
					{"ignoretimescale", true},
				});
				
				iTween.ColorTo(this.filter.gameObject, new Hashtable()
				{
					{"a", 0.0f},
					{"time", 0.33f}
				});		
				
				GlobalObj.instance.DropDownShow(MenuPlankData.MenuPlankMode.PLANK_WINNER);
		
				GlobalObj.instance.dropDown.animation.Play("ShowMenu");
				GlobalObj.instance.dropDown.animation["ShowMenu"].speed = 1;
				
				yield return StartCoroutine(Util.WaitForRealTime(0.5f));
				
				// Runs 0.5 s after the menu animation starts; the item depth and the hand are
				// cleaned up only after this call.
				GlobalObj.instance.OnLevelEndProceedToNextOne();
				
				shopItem.transform.parent.position = new Vector3(shopItem.transform.parent.position.x, shopItem.transform.parent.position.y, depthBak);
				
				GlobalObj.instance.DestroyHand();			
			}
		}
		
		// Reached both when the tutorial is skipped and after the full sequence.
		UnityEngine.Object.Destroy(this.gameObject);
	}
}
