using UnityEngine;
using System.Collections;

[System.Serializable]
public class ShopReminder : HudTutorial
{
	public override void OnTutorial()
	{
		StartCoroutine(DoTutorial());
	}
	
	/// <summary>
	/// Every wait below is followed by a level-end check, and every exit path destroys this object,
	/// so the hint never outlives the level-end screen.
	/// </summary>
	public virtual IEnumerator DoTutorial()
    {
        // Exit if we failed to be at level end.
        if (!GlobalObj.instance.OnLevelEndScreen()
        )
        {
            Destroy(gameObject);
            yield break;
        }

        Profile currentProfile    = SaveData.instance.CurrentProfile();
        Transform shopShortcut    = GlobalObj.instance.GetShopShortcutRoot();
        // Remember the shortcut's original depth so the last step can put it back.
        float     depthBak        = shopShortcut.position.z;
        // Place the shortcut 0.1 in z from the dimming filter so the button is not hidden by the
        // dimming.
        shopShortcut.position     = new Vector3(shopShortcut.position.x, shopShortcut.position.y, (filter.position.z - 0.1f) );

        // Wait in real time so the wait still ends when the timescale is zero on the level-end
        // screen.
        yield return StartCoroutine( Util.WaitForRealTime(0.5f) );
        
        // Exit if something happened while we were waiting.
        if (!GlobalObj.instance.OnLevelEndScreen()
        )
        {
            Destroy(gameObject);
            yield break;
        }

        // Scroll out the title.
        if (GlobalObj.instance.menuPlankData != null)
            GlobalObj.instance.menuPlankData.ScrollOutTitle();

        // Show the backlight.
        if (filterCol)
            filterCol.enabled = (true);
        iTween.ColorTo(filter.gameObject, new Hashtable(){
            {"a",    filterInitAlpha},
            {"time", 0.33f}
        });
        // This wait matches the 0.33 s fade so the button is highlighted once the dimming is
        // complete.
        yield return StartCoroutine( Util.WaitForRealTime(0.33f) );

        // Exit if something happened while we were waiting.
        if (!GlobalObj.instance.OnLevelEndScreen()
        )
        {
            Destroy(gameObject);
            yield break;
        }

        // Enable the shop button
        if (GlobalObj.instance.shopShortcut)
        {
            GlobalObj.instance.shopShortcut.SetEnabled(true);
            GlobalObj.instance.shopShortcut.ForceHighlight();
        }

        // Slide the princess into view.
        InitPrincess();
        ShowOkButton();
        AudioMgr.instance.PlayClip(SoundType.PRINCESS_SCREAM);

        yield return StartCoroutine( Util.WaitForRealTime(0.4f) );        

        // Exit if something happened while we were waiting.
        if (!GlobalObj.instance.OnLevelEndScreen()
        )
        {
            Destroy(gameObject);
            yield break;
        }

        // Show the text.
        yield return StartCoroutine( ShowText(LocMgr.GetText("#SHOP_REMINDER")) );

        // Exit if something happened while we were waiting.
        if (!GlobalObj.instance.OnLevelEndScreen()
        )
        {
            Destroy(gameObject);
            yield break;
        }
 
        // Wait for 'ok' or the shopkeep.
        while (true)            
        {
            // Test before yielding so a press made while the text was showing ends the wait on the
            // first frame.
            if ( (shopHit || okPressed) )
                break;                    
            // Check the flags and the screen once per frame until one of them ends the loop.
            yield return null;

            // Exit if something happened while we were waiting.
            if (!GlobalObj.instance.OnLevelEndScreen()
            )
            {
                Destroy(gameObject);
                yield break;
            }                        
        }        

        // The slide-out after this call ignores the timescale, like the waits, so it still plays
        // while the game is paused.
        HideText();
        HideOkButton();

        // Hide the princess.
        iTween.MoveTo(
            princess.gameObject, 
            new Hashtable()
            {
                {"x", princessInitPos.x + 16},
                {"time", 0.4f},
                {"ignoretimescale", true}
            }
        );

        // Hide the backlight.
        if (filterCol)
            filterCol.enabled = (false);
        iTween.ColorTo(filter.gameObject, new Hashtable(){
            {"a",    0f},
            {"time", 0.33f}
        });
        yield return StartCoroutine( Util.WaitForRealTime(0.33f) );

        // Exit if something happened while we were waiting.
        if (!GlobalObj.instance.OnLevelEndScreen()
        )
        {
            Destroy(gameObject);
            yield break;
        }                        

        // Put back the depth saved before the shortcut was brought forward.
        shopShortcut.position = new Vector3(shopShortcut.position.x, shopShortcut.position.y, depthBak);
        Destroy(gameObject);
    }
}
