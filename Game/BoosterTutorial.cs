/*
 * Two coroutines play a booster tutorial over the HUD, using the filter, its collider and the
 * princess from the base class. Each one brings the booster in front of the filter and fades the
 * filter in. The princess then shows two localized lines and waits for OK, slides away while the
 * filter fades out, and the booster goes back to its depth. Finally the object destroys itself.
 * The reward version also stops the plank audio at the start and may restart it at the end.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class BoosterTutorial : HudTutorial
{
	/// <summary>
	/// Raises the tutorial text 5 units on y instead of using the base offset.
	/// </summary>
	protected override Vector3 GetTextOffset()
	{
		return new Vector3( 0.0f, 5.0f, 0.0f );
	}
	
	public virtual IEnumerator OnBoosterReward( GameObject booster )
	{
		if( GlobalObj.instance.menuPlankData != null )
			GlobalObj.instance.menuPlankData.planksDownPrefab.audio.Stop();
		
		yield return StartCoroutine( Util.WaitForRealTime( 0.5f ) );
		
		Transform boosterTrans = booster.transform;
		// The original depth is kept so the booster can be put back once the filter has faded out.
		float depthBak = boosterTrans.position.z;
		Vector3 frontPos = boosterTrans.position;
		// Sets z 0.1 below the filter's z, so a filter at z 5 puts the booster at 4.9.
		frontPos.z = filter.position.z-0.1f;
		boosterTrans.position = frontPos;
		
		if( GlobalObj.instance.menuPlankData != null )
			GlobalObj.instance.menuPlankData.ScrollOutTitle();
		
		// The collider is enabled only while the filter is shown.
		if( filterCol )
			filterCol.enabled = true;
		
		GameObject fx = filter.gameObject;
		// Fades the filter to its starting alpha over 0.33 seconds, which the next wait matches.
		iTween.ColorTo( fx, new Hashtable { { "a", filterInitAlpha }, { "time", 0.33f } } );
		
		yield return StartCoroutine( Util.WaitForRealTime( 0.33f ) );
		
		InitPrincess();
		PrincessIdle();
		
		yield return StartCoroutine( Util.WaitForRealTime( 0.4f ) );
		
		PrincessTalk();
		yield return StartCoroutine( ShowText( LocMgr.GetText("#BOOSTER_TUT_01") ) );
		
		ShowOkButton();
		
		PrincessTalk();
		// This text is not awaited, so the OK button works while it is still appearing.
		StartCoroutine(
			ShowText( LocMgr.GetText("#BOOSTER_TUT_02") )
		);
		
		yield return StartCoroutine( WaitForOkButton() );
		
		HideText();
		HideOkButton();
		
		GameObject princessGO = princess.gameObject;
		// Slides the princess 16 units right of her start, unaffected by time scale.
		iTween.MoveTo( princessGO, new Hashtable { { "x", princessInitPos.x+16.0f }, { "time", 0.4f }, { "ignoretimescale", true } } );
		
		if( filterCol )
			filterCol.enabled = false;
		
		GameObject fx2 = filter.gameObject;
		iTween.ColorTo( fx2, new Hashtable { { "a", 0.0f }, { "time", 0.33f } } );
		
		yield return StartCoroutine( Util.WaitForRealTime( 0.33f ) );
		
		Vector3 backPos = boosterTrans.position;
		backPos.z = depthBak;
		boosterTrans.position = backPos;
		
		// Audio resumes only if the profile allows it and plank data exists.
		if( SaveData.instance.CurrentProfile().AudioEnabled() &&
			GlobalObj.instance.menuPlankData != null )
		{
			GlobalObj.instance.menuPlankData.planksDownPrefab.audio.Play();
		}
		
		Destroy( gameObject );
	}
	
	public virtual IEnumerator OnBoosterLobbyReward( GameObject booster )
	{
		// Waits one frame in place of the audio stop and half-second pause.
		yield return null;
		
		Transform boosterTrans = booster.transform;
		float depthBak = boosterTrans.position.z;
		Vector3 frontPos = boosterTrans.position;
		frontPos.z = filter.position.z-0.1f;
		boosterTrans.position = frontPos;
		
		if( GlobalObj.instance.menuPlankData != null )
			GlobalObj.instance.menuPlankData.ScrollOutTitle();
		
		if( filterCol )
			filterCol.enabled = true;
		
		GameObject fx = filter.gameObject;
		iTween.ColorTo( fx, new Hashtable { { "a", filterInitAlpha }, { "time", 0.33f } } );
		
		yield return StartCoroutine( Util.WaitForRealTime( 0.33f ) );
		
		InitPrincess();
		PrincessIdle();
		
		yield return StartCoroutine( Util.WaitForRealTime( 0.4f ) );
		
		PrincessTalk();
		yield return StartCoroutine( ShowText( LocMgr.GetText("#BOOSTER_TUT_03") ) );
		
		ShowOkButton();
		
		PrincessTalk();
		StartCoroutine(
			ShowText( LocMgr.GetText("#BOOSTER_TUT_04") )
		);
		
		yield return StartCoroutine( WaitForOkButton() );
		
		HideText();
		HideOkButton();
		
		GameObject princessGO = princess.gameObject;
		iTween.MoveTo( princessGO, new Hashtable { { "x", princessInitPos.x+16.0f }, { "time", 0.4f }, { "ignoretimescale", true } } );
		
		if( filterCol )
			filterCol.enabled = false;
		
		GameObject fx2 = filter.gameObject;
		iTween.ColorTo( fx2, new Hashtable { { "a", 0.0f }, { "time", 0.33f } } );
		
		yield return StartCoroutine( Util.WaitForRealTime( 0.33f ) );
		
		Vector3 backPos = boosterTrans.position;
		backPos.z = depthBak;
		boosterTrans.position = backPos;
		
		// No plank audio is restarted on this path.
		Destroy( gameObject );
	}
	
}
