/*
 * Plays a modal notice about a new projectile. It fades in a filter, brings in the princess, shows
 * localized text pages, then waits for the OK button. After that it slides the princess off, fades
 * the filter out, shows the winner drop-down menu, moves on to the next level and destroys its own
 * object. All pauses use real-time waits, and the princess tween ignores the time scale.
 */
using System;
using System.Collections;
using UnityEngine;
using Boo.Lang;

[System.Serializable]
public class NewProjectileAvailable : HudTutorial
{
	public override void OnTutorial()
	{
		StartCoroutine( DoTutorial() );
	}
	
	
	public virtual System.Collections.IEnumerator DoTutorial()
	{
		// The profile is read once here and used for the tutorial-seen check below.
		Profile profile = SaveData.instance.CurrentProfile();

		yield return StartCoroutine( Util.WaitForRealTime(0.5f) );

		if ( GlobalObj.instance.menuPlankData != null )
			GlobalObj.instance.menuPlankData.ScrollOutTitle();
		if ( filterCol )
			filterCol.enabled = true;
		iTween.ColorTo( filter.gameObject, iTween.Hash( "a", filterInitAlpha, "time", 0.33f ) );
		yield return StartCoroutine( Util.WaitForRealTime(0.33f) );

		InitPrincess();		
		PrincessIdle();
		
		yield return StartCoroutine( Util.WaitForRealTime(0.4f) );
		PrincessTalk();
		
		// The flag is checked before it is set on the next line. So the first showing gets all
		// four pages, and every later showing gets only the first page.
		if ( !profile.GetTutorial(Profile.Tutorial.NEW_PROJECTILE) )
		{
			SaveData.instance.CurrentProfile().OnTutorial(Profile.Tutorial.NEW_PROJECTILE, true);		
			yield return StartCoroutine( ShowText( LocMgr.GetText("#NEW_PROJECTILE_TUT_01") ) );
			PrincessTalk();
			yield return StartCoroutine( ShowText( LocMgr.GetText("#NEW_PROJECTILE_TUT_02") ) );
			PrincessTalk();	
			yield return StartCoroutine( ShowText( LocMgr.GetText("#NEW_PROJECTILE_TUT_03") ) );
			PrincessTalk();	
			yield return StartCoroutine( ShowText( LocMgr.GetText("#NEW_PROJECTILE_TUT_04") ) );
			ShowOkButton();
		}
		else
		{
			// The OK button appears before the text here, so a returning player can dismiss the
			// notice at once.
			ShowOkButton();
			yield return StartCoroutine( ShowText( LocMgr.GetText("#NEW_PROJECTILE_TUT_01") ) );
		}
		
		yield return StartCoroutine( WaitForOkButton() );
		
		HideText();
		HideOkButton();		

		// Slides the princess 16 units to the right of where she started, moving her out of view.
		iTween.MoveTo( princess.gameObject, iTween.Hash( "x", princessInitPos.x + 16.0f, 
													  "time", 0.4f, 
													  "ignoretimescale", true
													) ); 
		if ( filterCol )
			filterCol.enabled = false;
		iTween.ColorTo( filter.gameObject, iTween.Hash( "a", 0f, "time", 0.33f ) );
		yield return StartCoroutine( Util.WaitForRealTime(0.33f) );
		// Each step waits in real time so the filter fade finishes before the menu drops in.
		GlobalObj.instance.DropDownShow(MenuPlankData.MenuPlankMode.PLANK_WINNER);
		GlobalObj.instance.dropDown.animation.Play("ShowMenu");
		GlobalObj.instance.dropDown.animation["ShowMenu"].speed = 1;
		yield return StartCoroutine( Util.WaitForRealTime(0.5f) );
		
		// The level advances first; then the tutorial object removes itself.
		GlobalObj.instance.OnLevelEndProceedToNextOne();
		Destroy(gameObject);		

	}
	


}
