using UnityEngine;

[System.Serializable]
public class LobbyBoosterButtonMgr : FanSpreadButtonMgr				// lobby booster button manager
{
	private int slot;					// for which slot?
	/// <summary>
	/// Holds the per-booster counts last shown; starts at 10 entries, so a profile with a different
	/// booster count forces a rebuild on first spread.
	/// </summary>
	private int[] boosterData;			// local cache
	private bool dirty;					// for whether we need to reset to new booster counts

	public LobbyBoosterButtonMgr()		// constructor
	{
		boosterData = new int[10];		// create new area for remembering player's boosters
	}

	public override void Awake()		// init
	{
		// With this set, lifting the finger over any button fires it, even if the press began on
		// another button.
		pressOnReleaseEnabled = true;	// fire on finger up instead of down
	}
	
	public virtual void Init( int _slot )					// set initial values
	{
		slot = _slot;
	}

	/// <summary>
	/// The pressed button's tag is passed to the lobby as the chosen booster, so the tag carries
	/// the booster identity for this slot.
	/// </summary>
	public override void OnButtonPressed( ButtonEx button ) // called when a button is pressed
	{
		if( button )
		{
			// Stops here, with no selection reported, when the common press check fails; the
			// release sound has already played.
			if( !OnPressedCommon( button ) ) return;
			
			Lobby.instance.OnBoosterSelected( slot, button.buttonTag );	// a booster was selected!

			if( toggle ) StartSpreadIn();	// hide buttons again (if toggling)
		}
	}		

	public virtual void SetDirty()		// flag dirty so we'd set this up next time we display
	{
		dirty = true;						// next time we run in spread out mode, setup buttons
	}

	// sets up the booster buttons that spread out
	public virtual void SetupBoosterButton()		// setup new buttons if the count changed
	{
		// check for change in buttons
		int i;
		bool change = false;
		Profile profile = SaveData.instance.CurrentProfile();	// current profile

		// A dirty flag forces a rebuild even when every cached count still matches.
		if( dirty )					// player changed booster counts
		{
			change = true;			// change!
			dirty = false;
			if( boosterData.Length != profile.GetBoosterCount() ) boosterData = new int[profile.GetBoosterCount()];	// new array just for memory (different booster count)
		}
		else
		{
			if( boosterData.Length != profile.GetBoosterCount() )	// different number of different type of boosters
			{
				// The array is reallocated only on a length change; it is filled later in the
				// rebuild branch, so comparisons against a new all-zero array never happen.
				boosterData = new int[profile.GetBoosterCount()];	// new array just for memory (different booster count)
				change = true;										// change!
			}
			else	// check for different counts of any one booster
			{
            	// Any single count differing from the cache is enough to rebuild; the first
            	// mismatch ends the scan.
            	for( i=0; i<profile.GetBoosterCount(); i++ ) if( boosterData[i] != profile.GetBoosterCount(i) ) 
				{
					change = true;
					break;
				}
			}
		}

		if( change )	// setup with current set of boosters
		{
			// Old buttons must be cleared before the root is re-hooked, or the previous set would
			// stay registered next to the new one.
			ClearSpreadButtonRoot();					// get rid of old readout buttons
			InitSpreadButtonRoot();						// hook us up to spread button root
			
			// The cache is updated before the buttons are built so the next call compares against
			// what is now on screen.
			for( i=0; i<profile.GetBoosterCount(); i++ ) boosterData[i] = profile.GetBoosterCount(i);	// remember what we were showing
			
			Profile.Booster[] disabledBoosters = GlobalObj.instance.GetDisableBoosters();	// see if any boosters are temporarily disabled

			int boosterIndex;
			int buttonCount = 0;	// nothing in there yet
			GameObject buttonObj = null;
			LobbyBoosterButton boosterButton = null;
			
			for( boosterIndex = 0; boosterIndex < profile.GetBoosterCount(); boosterIndex++ )
			{
				// add in buttons for all boosters this slot can handle
				// and you have at least one of it
				// and it's not temporarily disabled
				if( profile.GetBoosterCount(boosterIndex) > 0 &&
					profile.CheckValidBoosterSlot(slot,(Profile.Booster)boosterIndex) &&
					Profile.CheckDisabledBoosters(boosterIndex, disabledBoosters) )
				{
					// Creates one button per booster that passes all three checks; a booster with
					// zero count never gets a button.
					buttonObj = (GameObject)Instantiate( GlobalObj.instance.boosterSlotPrefab );
					if( buttonObj != null )
					{
						buttonObj.name = "Slot" + slot + "_Booster" + boosterIndex;	// rename
						boosterButton = buttonObj.GetComponent(typeof(LobbyBoosterButton)) as LobbyBoosterButton;
						if( boosterButton )
						{
							// The count shown on the button is the profile count at rebuild time;
							// later count changes rely on the next comparison or on SetDirty.
							boosterButton.Init( spreadButtonRoot.transform, boosterIndex, profile.GetBoosterCount(boosterIndex), this, ConstData.instance.booster[boosterIndex].name, BoosterIconAdjust.BoosterPlacement.LOBBY_SPREAD );
							++buttonCount;
						}
						// Zero scale keeps the new button invisible until the spread animation
						// grows it.
						buttonObj.transform.localScale = Vector3.zero;							// start with no scale
						buttonObj.transform.localPosition = new Vector3(0,0,-0.1f);				// arrange them all in the front
						buttonObj.transform.localEulerAngles = Vector3.zero;					// no rotation
					}
				}
			}

			// add in empty booster
			buttonObj = (GameObject)Instantiate( GlobalObj.instance.boosterSlotPrefab );
			if( buttonObj != null )
			{
				buttonObj.name = "Slot" + slot + "_Empty";	// rename
				boosterButton = buttonObj.GetComponent(typeof(LobbyBoosterButton)) as LobbyBoosterButton;
				// Index 10 and count 0 mark the empty choice; it is added after the booster
				// buttons and is not counted in buttonCount.
				if( boosterButton ) boosterButton.Init( spreadButtonRoot.transform, 10, 0, this, "Empty", BoosterIconAdjust.BoosterPlacement.LOBBY_SPREAD );	// empty
				buttonObj.transform.localScale = Vector3.zero;							// start with no scale
				buttonObj.transform.localPosition = new Vector3(0,0,-0.1f);				// arrange them all in the front
				buttonObj.transform.localEulerAngles = Vector3.zero;					// no rotation
			}

			// Maps the booster-button count onto 0..1 with 12 as the top of the range; 0 gives 0,
			// 6 gives 0.5, 12 or more gives 1.
			float f = Mathf.Clamp01(Mathf.InverseLerp(0,12,buttonCount));		// where in the range of 0 to max booster count?
			// Fan angle grows with the count: 0 buttons give 110 degrees, 6 give 235, 12 or more a
			// full 360.
			endAngle = Mathf.Lerp(110,360,f);			// spread out depending on how many boosters
			radiusStart = 0.23f;		// spreading spiral radius
			radiusEnd = 0.23f;
			// Icons shrink as the ring fills: 0 buttons give 0.9, 6 give 0.675, 12 or more give
			// 0.45.
			iconScaleStart = Mathf.Lerp(0.9f,0.45f,f);			// smaller icon size in circle
			iconScaleEnd = iconScaleStart;				// constant
			iconSpreadDelay = 0.025f;

			// Buttons stay inactive after a rebuild until the spread sequence shows them.
			ActivateButtons( false );					// (remember, initially invisible!) 
		}
	}

	public override bool GetSpreadOutInput()			// return true if spreading buttons out input is valid
	{
		// Spreading is refused unless the manager holds more than one button, so the lone empty
		// choice never fans out.
		return buttonCount > 1 ? base.GetSpreadOutInput() : false;	// don't show if you don't have any boosters of this type
	}

	public override void OnStartSpreadIn()	// we are spreading in
	{
		Lobby.instance.OnSpreadIn( slot );		// send message saying buttons are spreading in
	}

	public override void OnStartSpreadOut()	// we are spreading out
	{
		Lobby.instance.OnSpreadOut( slot );		// send message saying buttons are spreading out
	}
	
	public override void StartSpreadOut()		// start the button spreading out sequence
	{
		// Rebuilding must happen before the base spread starts so the animation works on the
		// current set of buttons.
		SetupBoosterButton();			// (set up new booster buttons in case our booster count changed)
		base.StartSpreadOut();			// (everything else is the same)
	}
}
