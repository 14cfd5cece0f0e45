/*
 * Runs the trophy room tutorial as one coroutine. It turns the HUD on and locks the room's
 * dragging and button updates. It then dims the screen and has the princess speak a series of
 * localized lines. After the player presses OK, it slides her away, removes the dimming, restores
 * the room's input and destroys its own object.
 */
using UnityEngine;
using System;

using System.Collections;
using Boo.Lang;

[System.Serializable]
public class TrophyTutorial : HudTutorial
{
    public virtual IEnumerator OnTrophyTutorial( TrophyRoom trophyRoom )
    {   
        GlobalObj.instance.SetHudRootActive(true);
        trophyRoom.EnableDrag(false);
        trophyRoom.DisableButtonMgrUpdate(true);

        var profile = SaveData.instance.CurrentProfile();
        profile.OnTutorial(Profile.Tutorial.Trophy, false);

        yield return StartCoroutine(Util.WaitForRealTime(1.5f));

        if ((filterCol)) filterCol.enabled = true;
        // Fades the filter to alpha 0.8627451 over 0.33 s; the following 0.33 s wait lets the fade
        // finish before the princess appears.
        iTween.ColorTo(this.filter.gameObject, new Hashtable { {"a", 0.8627451f}, {"time", 0.33f} });
        yield return StartCoroutine(Util.WaitForRealTime(0.33f));

        base.InitPrincess();
        base.PrincessIdle();
        yield return StartCoroutine(Util.WaitForRealTime(0.4f));

        base.PrincessTalk();
        yield return StartCoroutine(ShowText(LocMgr.GetText("#TROPHY_TUT_01")));
        // This line is shown only to players who have no trophy yet.
        if (profile.HasAnyTrophy() == false)
        {
            base.PrincessTalk();
            yield return StartCoroutine(ShowText(LocMgr.GetText("#TROPHY_TUT_02")));            
        }
        base.PrincessTalk();
        yield return StartCoroutine(ShowText(LocMgr.GetText("#TROPHY_TUT_03")));
        base.PrincessTalk();
        yield return StartCoroutine(ShowText(LocMgr.GetText("#TROPHY_TUT_04")));

        base.ShowOkButton();
        yield return StartCoroutine(WaitForOkButton());

        base.HideText();
        base.HideOkButton();

        // ignoretimescale keeps the slide running even when the time scale is zero; she ends 16
        // units right of her starting x.
        iTween.MoveTo(this.princess.gameObject, new Hashtable { {"x", princessInitPos.x + 16f}, {"time", 0.4f}, {"ignoretimescale", true} });

        if ((filterCol)) filterCol.enabled = false;
        iTween.ColorTo(this.filter.gameObject, new Hashtable { {"a", 0f}, {"time", 0.33f} });
        yield return StartCoroutine(Util.WaitForRealTime(0.33f));

        // Restores the room's input in the reverse of the opening steps, before the object removes
        // itself.
        trophyRoom.EnableDrag(true);
        trophyRoom.DisableButtonMgrUpdate(false);

        GlobalObj.instance.SetHudRootActive(false);

        UnityEngine.Object.Destroy(this.gameObject);
    }
}
