using UnityEngine;

[System.Serializable]
public class ButtonExMgr : MonoBehaviour				// extended button manager class
{
	////////////////////////////////////////////////
	// Microoptimized mobile button manager using arrays.
	// Keeps alive as many buttons as you want but only checks for input for active buttons (no enabled/disabled tag necessary).
	//
	// Visuals are still managed by button.Update() because they occur in realtime, and singleton access each Update is not a big deal.
	// But state changes are done from one area, so spaghetti coding is removed, giving more managable code.
	//
	// This also ensures that everything can only be clicked one at a time, which is a desired side effect.
	////////////////////////////////////////////////

	[System.NonSerialized]
	public static ButtonExMgr instance;					// singleton instance
	protected bool touchInput = false;					// do we use touch input or not?

	/// <summary>
	/// Capacity is fixed at construction; AddButton returns -1 once it is reached.
	/// </summary>
	public int maxButtonCount = 64;						// number of buttons we can support
	[HideInInspector]
	public ButtonEx[] buttonData;						// the list of buttons on screen
	[HideInInspector]
	public int buttonCount = 0;							// how many buttons we have on the screen

	public float buttonCoolDownSpeed = 4;				// for changing from selected to unselected, smoothly
	public float buttonSelectBlinkFrequency = 2.5f;		// (for selected button) sinusoidal brightness frequency
	[HideInInspector]
	public float buttonBlinkTime;						// current sinusoid blinking time
	public ButtonEx pressedButton;						// started hold of this button
	public ButtonEx selectedButton;						// the button that's currently selected (under your finger!)
	
	public bool pressOnReleaseEnabled = false;			// finger up triggers the button press (instead of just finger down?)
	public bool onSelectEnabled = true;					// call onSelect onScreen
	
	public bool buttonSelectionEnabled = true;			// are we allowed to press any buttons

	private Vector2 lastInputPosition = new Vector2(-1,-1);				// last position we touched

	[HideInInspector]
	public int highlightedIndex = -1;					// which button is "highlighted"?

	public ButtonExMgr()								// constructor
	{
		maxButtonCount = 64;							// number of buttons we can support
		// Allocated from the constructor value 64, so a different maxButtonCount set later does
		// not resize the array.
		buttonData = new ButtonEx[maxButtonCount];						// the list of buttons on screen

		buttonCoolDownSpeed = 4;				// for changing from selected to unselected, smoothly
		buttonSelectBlinkFrequency = 2.5f;		// (for selected button) sinusoidal brightness frequency
		onSelectEnabled = true;					// call onSelect onScreen
		
		buttonSelectionEnabled = true;			// are we allowed to press any buttons

		lastInputPosition = new Vector2(-1,-1);				// last position we touched

		highlightedIndex = -1;					// which button is "highlighted"?
	}

	public virtual void Awake()			// when the element is first created
	{
		instance = this;
		
		touchInput = GlobalObj.ForceGlobalObjCreation().touchInput;	// do we have touch input?
	}

	public virtual int AddButton( ButtonEx button )		// adds a new button to this button manager (returns button index, or -1)
	{
		// Returns -1 when full; the caller is responsible for discarding the button.
		if( buttonCount >= buttonData.Length ) return -1;	// no more room

		int index = buttonCount;
		buttonData[buttonCount++] = button;					// add to end of list

		return index;										// all done - return list index
	}
	
	public virtual void RemoveButton( ButtonEx button )	// get rid of a button
	{
		if( button.buttonMgr == this )						// valid manager
		{
			// Swap-remove: the last button moves into the freed slot and takes its index, so order
			// is not preserved. With one button, it swaps with itself.
			if( button.buttonIndex >= 0 ) 					// valid button index - swap it with the end of the list and then shorten the list
			{
				if( buttonCount > 0 )
				{
					ButtonEx lastButton = buttonData[buttonCount-1];		// last one in the list
					buttonData[button.buttonIndex] = lastButton;		// replace this button with the last button
					lastButton.buttonIndex = button.buttonIndex;	// adjust index to point to this position now
					--buttonCount;	// one less, now
				}
				button.buttonIndex = -1;
				button.buttonMgr = null;							// get rid of reference
			}
		}
	}

	public virtual bool OnBackPressed() { return false; }		// called when the back button is pressed

	public virtual void UpdateButtons(float delta)		// use a monobehavior to update this button manager for visuals and input
	{
		// When the back button is handled, button input is skipped for that frame.
		if( GlobalObj.instance.BackButtonPressed() && OnBackPressed() )
			GlobalObj.instance.ProcessBackButton();
		else
		{
			SetSelectedButton( UpdateButtonState( delta ) );	// update button state and set which button should be selected right now
			
			if( GetInputUp() )		// finger lifted
			{
				// Without press-on-release, the finger must lift over the same button it went down
				// on.
				if( selectedButton )
					if( pressOnReleaseEnabled || pressedButton == selectedButton )
						OnButtonPressed( selectedButton );			// trigger this button
				// The pending press clears on every lift, hit or not.
				pressedButton = null;								// not touching buttons anymore
			}
		}
	}

	public virtual ButtonEx UpdateButtonState( float deltaTime ) 						// update button state without rendering anything - returns selected button (or null)
	{
		ButtonEx newButton = ComputeSelectedButton();
		if( newButton == null ) buttonBlinkTime = 0;		// reset brightness sinusoid if not selecting any button
		
		return newButton;
	}

	public virtual ButtonEx ComputeSelectedButton()					// compute which button we're selecting at the moment
	{
		// only perform input if it's enabled
		if( !buttonSelectionEnabled ) return null;

		bool doButtonSelection = false;								// remember when we want to do the button selection
		Vector2 newInputPos = new Vector2(0,0);						// and the input position
		
		// touch input
		if( touchInput )
		{			
			// On the lift frame the previous selection is kept, so the release check in
			// UpdateButtons sees the button the finger was on.
			if( GetInputUp() )				// we only have a "pressed" channel in case the player lifted his finger up after pressing the button
				return selectedButton;		// return last button without changing anything - lifted finger first

			doButtonSelection = GetInput();
			newInputPos = GetInputPos();
		}
		// mouse input
		else
		{			// update every frame
			// The mouse is raycast every frame so hover selects without a click.
			doButtonSelection = true;
			newInputPos = GetInputPos();
		}
		
		// Runs at most once; break makes this act like an if.
		while( doButtonSelection )
		{
			// find new input
			GameObject newObj = RaycastButton( GetInputPos() );		// find it
			
			if( newObj )	// found a gameobject
			{
				ButtonEx newButton = newObj.GetComponent(typeof(ButtonEx)) as ButtonEx;
				if( newButton && newButton.buttonActive && newButton.buttonEnabled && newButton.buttonMgr == this )		// found a valid button!
				{
					// Push sound and pending press are set only on the frame the input first goes
					// down over a valid button.
					if( GlobalObj.instance.GetInputDown() )
					{
						AudioMgr.instance.PlayClip( newButton.GetPushSound() );	// play sound
						pressedButton = newButton;							// remember to trigger this button when you lift up your finger
					}
					return newButton;
				}
			}
			break;	// none found
		}
		return null;					// none selected!
	}
	
	public virtual GameObject RaycastButton( Vector2 pos )				// cast a ray from screen pos to see if we hit a button. return button gameobject or null
	{
		RaycastHit hit;
		Ray ray = GlobalObj.instance.currentHudCam.ScreenPointToRay( pos );
		// Only colliders on the HUD handle layer are hit, so other scene geometry never selects a
		// button.
		return Physics.Raycast( ray, out hit, Mathf.Infinity, 1 << GlobalObj.instance.hudHandleLayer ) ? hit.transform.gameObject : null;
	}
	
	public virtual void OnButtonPressed( ButtonEx button )				// called when a button is pressed
	{
		Debug.Log( "Button " + button.buttonTag + " pressed. Param: " + button.param );
		AudioMgr.instance.PlayClip( button.GetReleaseSound() );	// play sound
	}

	public virtual void UnselectButton()				// unselect current button (call this when exiting menu, etc)
	{
		SetSelectedButton(null);
		buttonBlinkTime = 0;	// reset blink
	}
	
	public virtual void SetSelectedButton( ButtonEx button )			// switch to a new selected button
	{
		if( button != selectedButton )						// new selection
		{
			// deselect old one
			if( selectedButton ) selectedButton.OnUnselect();
		
			// change button
			selectedButton = button;
			
			// select new one
			if( selectedButton && onSelectEnabled )	selectedButton.OnSelect();			
		}
	}
	
	public virtual bool GetInput() { return touchInput ? Input.touchCount >= 1 : Input.GetMouseButton(0); }	// hybrid touch/mouse input
	public virtual bool GetInputDown() { return touchInput ? Input.touchCount >= 1 && Input.GetTouch(0).phase == TouchPhase.Began : Input.GetMouseButtonDown(0); }	// hybrid touch/mouse input
	public virtual bool GetInputUp() { return touchInput ? Input.touchCount >= 1 && Input.GetTouch(0).phase == TouchPhase.Ended : Input.GetMouseButtonUp(0); }	// hybrid touch/mouse input
	/// <summary>
	/// With no touch active, the last touch position is returned so the lift frame still has a
	/// position.
	/// </summary>
	public virtual Vector2 GetInputPos() { return touchInput ? (Input.touchCount >= 1 ? lastInputPosition=Input.GetTouch(0).position : lastInputPosition) : (Vector2)Input.mousePosition; }				// hybrid touch/mouse input

	/////////////////////////////////////////////////
	// "HIGHLIGHTED" BUTTON - for showing the player what to do next
	/////////////////////////////////////////////////
	
	public virtual void SetHighlighted( int index )	// set this (active) button as the highlighted button
	{
		// Looks for a button already flagged before switching the highlight.
		if( highlightedIndex < 0 ) ComputeHighlighted();	// we don't have one yet!
		if( highlightedIndex != index )	// changing highlighted button
		{
			// Only one button stays highlighted: the old one is cleared before the new one is set.
			if( highlightedIndex >= 0 ) buttonData[highlightedIndex].HighlightButton(false);	// unhighlight old button
			highlightedIndex = index;	// new value
			if( highlightedIndex >= 0 ) buttonData[highlightedIndex].HighlightButton(true);	// highlight new button
		}
	}
	
	public virtual int ComputeHighlighted()			// compute which of the buttons is highlighted
	{
		int i;
		for( i=0; i<buttonCount; i++ )
		{
			if( buttonData[i]!=null && buttonData[i].buttonHighlighted )
			{
				highlightedIndex = i;
				// Returns 0 on success, not the index; the found index is stored in
				// highlightedIndex.
				return 0;			// found a highlighted button
			}
		}
		return -1;			// no highlighted button found
	}
	
	public virtual void DisableHighlight() { SetHighlighted( -1 ); }			// disable any highlighted buttons

	/////////////////////////////////////////////////
	// FIND AND BUTTON ON THE CURRENT SCREEN
	/////////////////////////////////////////////////
	
	// search for button in this transform's hierarchy
	public static ButtonEx FindButtonInHierarchy(Transform trans, string buttonTag)		// seaches transform heirarchy for a ButtonEx with the desired tag
	{
		int i;
		ButtonEx button = null;

		// check self first
		button = trans.gameObject.GetComponent(typeof(ButtonEx)) as ButtonEx;
		if( button && button.buttonTag == buttonTag ) return button;	// found this one!
		
		// check heirarchy
		for( i=0; i<trans.childCount; i++ )
		{
			Transform child = trans.GetChild(i);
			button = FindButtonInHierarchy( child, buttonTag );
			if( button != null ) return button;
		}
		return null;		// didn't find this one :(
	}

	/////////////////////////////////////////////////
	// MASS ADJUSTMENTS
	/////////////////////////////////////////////////

	public virtual void EnableButtons(bool b)				// enables/disables all buttons in the manager
	{
		int i;
		for( i=0; i<buttonCount; i++ )
			if( buttonData[i] != null )
					buttonData[i].buttonActive = b;
	}

	/////////////////////////////////////////////////
	// SCENE MANAGEMENT
	/////////////////////////////////////////////////

	public virtual void ActivateButtons(bool b)		// activates/deactivates the gameobjects of the buttons
	{
		int i;
		for( i=0; i<buttonCount; i++ )
			if( buttonData[i] != null )
				buttonData[i].gameObject.SetActive( b );
	}
	
	public virtual void DestroyButtons()
	{
		// destroy all buttons
		int i;
		// Walks backwards because RemoveButton swap-removes; going forward would skip the buttons
		// moved into freed slots.
		for( i=buttonCount-1; i>=0; i-- )
		{
			ButtonEx button = buttonData[i];
			if( button != null )
			{
				RemoveButton( buttonData[i] );	// sets to null
				buttonData[i] = null;
				// Destroys only the ButtonEx component, leaving its game object in place.
				Destroy( button );				// deletes
			}
		}
		buttonCount = 0;
	}

	/////////////////////////////////////////////////
	// COMMON METHODS
	/////////////////////////////////////////////////

	public static bool OnPressedCommon(ButtonEx button)					// pressed a button - common methods
	{
		AudioMgr.instance.PlayClip( button.GetReleaseSound() );	// play sound
		// A failed check stops the press handling in callers after the sound has already played.
		return ConstData.instance.CheckCRC();						// check for pirated game
	}
}
