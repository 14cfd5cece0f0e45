/*
 * Shows a rate prompt with yes, no and later buttons, then waits until a button handler sets
 * rateResult. It then tears down the same way as other level-end tutorials: it shows the winner
 * menu, advances to the next level and destroys itself. InitButtons creates the three buttons
 * lazily, and OnButtonPressed maps each press to a result.
 */
using System;
using System.Collections;
using UnityEngine;
using Boo.Lang;

[System.Serializable]
public class RateDialog : HudTutorial
{
	/// <summary>
	/// RATE_COUNT is not a real answer; it marks that no button has been pressed yet.
	/// </summary>
	[System.Serializable]
	public enum RateResult
	{
		RATE_YES,
		RATE_NO,
		RATE_LATER,
		RATE_COUNT
	};
	
	protected HudTutButtonData noButton;
	protected HudTutButtonData laterButton;
		
	protected RateResult rateResult;
				
	/// <summary>
	/// Starting at the sentinel keeps the wait loop in DoTutorial running until a press arrives.
	/// </summary>
	public RateDialog()
	{
		rateResult = RateResult.RATE_COUNT;
	}
	
	/// <summary>
	/// Reuses the inherited OK button as the yes answer. The null check means repeat calls keep the
	/// existing button.
	/// </summary>
	public override void InitOkButton()
	{
		if ( okButton == null )
		{
			okButton = new HudTutButtonData();
			InitButton( okButton, "OkButton", LocMgr.GetText("#RATE_YES") );		
		}
	}
	
	public virtual void InitNoButton()
	{
		if ( noButton == null )
		{
			noButton = new HudTutButtonData();
			InitButton( noButton, "NoButton", LocMgr.GetText("#RATE_NO") );			
		}
	}
	
	public virtual void InitLaterButton()
	{
		if ( laterButton == null )
		{
			laterButton = new HudTutButtonData();
			InitButton( laterButton, "LaterButton", LocMgr.GetText("#RATE_LATER") );
		}
	}
	
	/// <summary>
	/// All three buttons must exist before DoTutorial shows them and before OnButtonPressed
	/// compares against them.
	/// </summary>
	public override void InitButtons()
	{
		InitOkButton();
		InitNoButton();
		InitLaterButton();
	}

	public override void OnTutorial()
	{
		StartCoroutine( DoTutorial() );
	}	

	public virtual System.Collections.IEnumerator DoTutorial()
	{
		yield return StartCoroutine( Util.WaitForRealTime(0.5f) );
		
		if ( GlobalObj.instance.menuPlankData != null )
			GlobalObj.instance.menuPlankData.ScrollOutTitle();
		if ( filterCol )
			filterCol.enabled = true;
		iTween.ColorTo( filter.gameObject, iTween.Hash( "a", filterInitAlpha, "time", 0.33f ) );
		yield return StartCoroutine( Util.WaitForRealTime(0.33f) );		

		InitPrincess();	
		AudioMgr.instance.PlayClip(SoundType.PRINCESS_SCREAM);
		// The text coroutine is not awaited, so the buttons appear 0.1 s later, then at 0.05 s
		// steps, while the text is still showing.
		StartCoroutine( ShowText( LocMgr.GetText("#RATE_MSG") ) );
		yield return StartCoroutine( Util.WaitForRealTime(0.1f) );		
		StartCoroutine( ShowButton(okButton) );	
		yield return StartCoroutine( Util.WaitForRealTime(0.05f) );
		StartCoroutine( ShowButton(noButton) );	
		yield return StartCoroutine( Util.WaitForRealTime(0.05f) );
		StartCoroutine( ShowButton(laterButton) );	
		
		// Polls once per frame until OnRate, OnDecline or OnLater sets a result.
		while ( true )
		{
			if ( rateResult != RateResult.RATE_COUNT )
				break;
			
			yield return null;
		}
		
		HideText();
		// Buttons hide in the same order and with the same 0.05 s stagger used to show them.
		StartCoroutine( HideButton(okButton) );
		yield return StartCoroutine( Util.WaitForRealTime(0.05f) );
		StartCoroutine( HideButton(noButton) );	
		yield return StartCoroutine( Util.WaitForRealTime(0.05f) );
		StartCoroutine( HideButton(laterButton) );	
		iTween.MoveTo( princess.gameObject, iTween.Hash( "x", princessInitPos.x + 16.0f, 
													  "time", 0.4f, 
													  "ignoretimescale", true
													) ); 
		if ( filterCol )
			filterCol.enabled = false;
		iTween.ColorTo( filter.gameObject, iTween.Hash( "a", 0f, "time", 0.33f ) );
		yield return StartCoroutine( Util.WaitForRealTime(0.33f) );
		GlobalObj.instance.DropDownShow(MenuPlankData.MenuPlankMode.PLANK_WINNER);
		GlobalObj.instance.dropDown.animation.Play("ShowMenu");
		GlobalObj.instance.dropDown.animation["ShowMenu"].speed = 1;
		yield return StartCoroutine( Util.WaitForRealTime(0.5f) );
		
		GlobalObj.instance.OnLevelEndProceedToNextOne();
		Destroy(gameObject);
	}
	
	/// <summary>
	/// Compares the pressed button with each wrapper's button in turn; a press that matches none of
	/// them is ignored.
	/// </summary>
	public override void OnButtonPressed( ButtonEx button )
	{
		if ( button == okButton.button )
			OnRate();
		else if ( button == noButton.button )
			OnDecline();
		else if ( button == laterButton.button )
			OnLater();
	}
	
	public virtual void OnRate()
	{
		rateResult = RateResult.RATE_YES;
		// Yes and no both store 1, so the profile records that an answer was given, not which
		// answer.
		SaveData.instance.CurrentProfile().SetProperty( Profile.Proper.RATE_RESPONSE, 1 );
	}
	
	public virtual void OnDecline()
	{
		rateResult = RateResult.RATE_NO;
		SaveData.instance.CurrentProfile().SetProperty( Profile.Proper.RATE_RESPONSE, 1 );
	}
	
	/// <summary>
	/// Later only sets the local result and writes nothing to the profile, so the dialog closes
	/// without recording a response.
	/// </summary>
	public virtual void OnLater()
	{
		rateResult = RateResult.RATE_LATER;
	}
	
}
