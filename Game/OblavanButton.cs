using UnityEngine;

[System.Serializable]
public class ButtonEx : MonoBehaviour					// extended button functionality
{
	public ButtonSoundType buttonSoundType = ButtonSoundType.REGULAR_SOUND;	// for which soundbank to play (regular, big)
	public ButtonExMgr buttonMgr;						// who manages the state of this button? (pick one button active at a time, etc)
	/// <summary>
	/// Slot in the manager's array, kept current by the manager's swap-remove; -1 when
	/// unregistered.
	/// </summary>
	public int buttonIndex = -1;						// what index is this button? (microoptimization so we don't have to search for this button every time)
	public string buttonTag;							// string tag
	
	public int param = -1;								// parameter to pass onButtonPressed()

	public float onFactor;								// on factor (brightness glow of the material add color)

	public float desatFactor;							// desaturator factor (active/inactive color)

	public bool buttonActive;							// is button active (highlighted) or not (less bright)?
	public Collider buttonCol;							// button collider

	public bool buttonEnabled = true;					// is this button enabled (can you interact with it)?

	public Transform targetTrans;						// transform of the item we want to change the color of (if any)

	[HideInInspector]
	public float fadeFactorTarget = 1;					// fade factor in/out target
	
	[HideInInspector]
	public float fadeFactor = 1;						// 1-fully opaque, 0-fully transparent	
	
	[HideInInspector]
	public float enabledDesatFactor;					// desat for when enabled (scrunch color range 0...1)
	[HideInInspector]
	public float disabledDesatFactor = 1;				// desat for when disabled (scrunch color range 0...1)

	public Color tintColor = Color.white;				// base color tint of the whole thing

	/// <summary>
	/// Uses unscaled real time so easing keeps running while Time.timeScale is zero.
	/// </summary>
	float lastTime;			// for delta time
	public bool buttonHighlighted;			// is this button supposed to be highlighted?
	public bool blinking;					// do we use the blinking animation for this button?
	public virtual SoundType GetPushSound()			// get button push sound
	{
		switch( buttonSoundType )
		{
		// Any unlisted sound type falls back to the regular sound.
		default:
		case ButtonSoundType.REGULAR_SOUND: return SoundType.BUTTON_PRESS_REGULAR;			// regular sound
		case ButtonSoundType.BIG_SOUND: return SoundType.BUTTON_PRESS_BIG;					// big sound
		}
	}

	public virtual SoundType GetReleaseSound()			// get button release sound
	{
		switch( buttonSoundType )
		{
		default:
		case ButtonSoundType.REGULAR_SOUND: return SoundType.BUTTON_RELEASE_REGULAR;		// regular sound
		case ButtonSoundType.BIG_SOUND: return SoundType.BUTTON_RELEASE_BIG;				// big sound
		}
	}
	
	public virtual void Start()
	{
		lastTime = Time.realtimeSinceStartup;	// init time

		buttonCol = (Collider)gameObject.GetComponentInChildren(typeof(Collider)) as Collider;	// get collider
		SetEnabled( buttonEnabled );			// set enabled state

		// Buttons without an assigned manager join the global singleton, which must already exist
		// by Start.
		if( buttonMgr == null )				// we don't have a valid manager
			SetButtonMgr( ButtonExMgr.instance );	// set default base class
	}

	public virtual void SetButtonMgr( ButtonExMgr mgr )			// set new button manager of this button (while checking if we need to do anything or not)
	{
		// Reassigning the same manager does nothing, so a button is never added to a manager
		// twice.
		if( mgr != buttonMgr )								// changing to a new manager
		{
			if( buttonMgr != null ) buttonMgr.RemoveButton( this );	// remove yourself from currently managing manager
			buttonMgr = mgr;									// set new manager
			if( buttonMgr != null )
			{
				buttonIndex = buttonMgr.AddButton( this );			// and add this as a new button for this new manager
				// A full manager returns -1; only this component is destroyed, the game object
				// remains.
				if( buttonIndex < 0 ) Destroy(this);				// no room in this button manager! get rid of yourself!
			}
		}
	}

	public virtual void OnDestroy()						// when it's destroyed, get rid of any references to itself in its button manager
	{
		OnButtonDestroy();
	}

	public virtual void OnButtonDestroy()					// when it's destroyed, get rid of any references to itself in its button manager
	{
		if( buttonMgr )
		{
			buttonMgr.RemoveButton( this );						// remove yourself from currently managing manager
			buttonMgr = null;
		}
	}

	public virtual void UpdateButtonMat()					// update the button material with the latest received values
	{
		UpdateButtonMat( onFactor, desatFactor, fadeFactor );
	}

	public virtual Transform GetTrans()					// get the transform we want to look at
	{
		return targetTrans ? targetTrans : this.transform;
	}

	public virtual void UpdateButtonMat(float factor, float newDesatFactor, float newFadeFactor)	// update the button material with the latest received values
	{
		onFactor = factor;
		desatFactor = newDesatFactor;
		fadeFactor = newFadeFactor;
		// Highlighted buttons glow at twice the on factor; desat 0..1 is remapped into the
		// enabled..disabled desat range.
		UpdateButtonMat( GetTrans(), factor * (!buttonHighlighted ? 1 : 2), Mathf.Lerp( enabledDesatFactor, disabledDesatFactor, newDesatFactor ), fadeFactor, tintColor );
	}
	
	/// <summary>
	/// Recurses through every child so a button built from several renderers fades and glows as
	/// one.
	/// </summary>
	public static void UpdateButtonMat(Transform trans, float factor, float newDesatFactor, float newFadeFactor, Color tintColor)	// update the button material with the latest received values
	{
		if( trans.renderer )	// found a renderer
		{
			trans.renderer.material.SetColor( "_AddColor", Color.white * factor );	// set on factor (material brightness)
			Color col = tintColor;
			col.a = newFadeFactor;
			trans.renderer.material.SetColor( "_TintColor", col );	// set fade factor (alpha fade in/out factor)
			trans.renderer.material.SetFloat( "_Desaturation", newDesatFactor );	// set desat factor (active/inactive color)
		}
		
		int i;
		for( i=0; i<trans.childCount; i++ )	// forward message to all children
			UpdateButtonMat( trans.GetChild(i), factor, newDesatFactor, newFadeFactor, tintColor );
	}

	// update the visuals of the button (not the mgr)
	public virtual void UpdateButton()						// update the visuals of the button (not the mgr)
	{
		float deltaTime = Time.realtimeSinceStartup - lastTime;	// calculate delta time
		lastTime = Time.realtimeSinceStartup;	// remember this

		float newDesatFactor = desatFactor;
		float newOnFactor = onFactor;
		float newFadeFactor = fadeFactor;
		
		if( buttonActive )	// highlighted?
		{
			if( newDesatFactor > 0 )
			{
				// Reads buttonMgr here without the null check used in the branches below.
				newDesatFactor -= deltaTime * buttonMgr.buttonCoolDownSpeed;
				if( newDesatFactor < 0 ) newDesatFactor = 0;
			}
            if( buttonMgr != null && buttonMgr.selectedButton == this )
			{
            	// The selected button pulses between 0 and 0.4 using the manager's shared blink
            	// clock, which resets when nothing is selected.
            	newOnFactor = ( Mathf.Sin( buttonMgr.buttonBlinkTime*buttonMgr.buttonSelectBlinkFrequency ) + 1 )*0.2f;
            	buttonMgr.buttonBlinkTime += deltaTime;
			}
			else if( blinking )
			{
				// Blinking buttons that are not selected follow scene time, so all of them pulse
				// in step.
				newOnFactor = ( Mathf.Sin( Time.time*buttonMgr.buttonSelectBlinkFrequency ) + 1 )*0.2f;
			}
			else
			{
				if( newOnFactor > 0 )
				{
					newOnFactor -= deltaTime * buttonMgr.buttonCoolDownSpeed;
					if( newOnFactor < 0 ) newOnFactor = 0;
				}
			}
			
			// Highlighted active buttons never dim below 0.25 glow.
			if( buttonHighlighted ) newOnFactor = Mathf.Max( newOnFactor, 0.25f );
		}
		else if( buttonMgr != null )
		{
			if( newOnFactor > 0 )
			{
				newOnFactor -= deltaTime * buttonMgr.buttonCoolDownSpeed;
				if( newOnFactor < 0 ) newOnFactor = 0;
			}
			if( newDesatFactor < 1 )
			{
				newDesatFactor += deltaTime * buttonMgr.buttonCoolDownSpeed;
				if( newDesatFactor > 1 ) newDesatFactor = 1;
			}
		}
		
		// do global fading (scene transitions)
		if( buttonMgr != null )
		{
			// Written as negated comparisons so a NaN fade factor falls through to the branches
			// below.
			if( !(fadeFactor <= fadeFactorTarget) )
			{
				newFadeFactor = fadeFactor - deltaTime * buttonMgr.buttonCoolDownSpeed;
				// Clamps so easing stops exactly at the target instead of overshooting.
				if( !(newFadeFactor >= fadeFactorTarget) ) newFadeFactor = fadeFactorTarget;
			}
			else if( !(fadeFactor >= fadeFactorTarget) )
			{
				newFadeFactor = fadeFactor + deltaTime * buttonMgr.buttonCoolDownSpeed;
				if( !(newFadeFactor <= fadeFactorTarget) ) newFadeFactor = fadeFactorTarget;
			}
		}

		// update button if anything changed
		if( newOnFactor != onFactor || newDesatFactor != desatFactor || newFadeFactor != fadeFactor )
			UpdateButtonMat( newOnFactor, newDesatFactor, newFadeFactor );
	}
	
	public virtual void Update() 
	{ 
		UpdateButton();
	}

	public virtual void OnSelect()							// you got you button, you're highlighted now
	{
	}
	
	public virtual void OnUnselect()						// no longer got you button, you're unhighlighted now
	{
	}

	public virtual void SetEnabled( bool b )							// enable/disable button
	{
		buttonEnabled = b;
	}

	public virtual void FadeOut()						// fade out on-screen button elements
	{
		fadeFactorTarget = 0;
	}
	
	public virtual void FadeIn()						// bring in on-screen button elements
	{
		fadeFactorTarget = 1;
	}

	public virtual void SetFadeOut()					// unconditionally mark alpha as fully faded out
	{
		fadeFactor = 0;
		fadeFactorTarget = 0;
		
		UpdateButtonMat();
	}

	public virtual void HighlightButton( bool b )		// enables/disables support for highlighted button behavior (like in tutorials)
	{
		buttonHighlighted = b;
	}
}
