/*
 * Drives one level tower on a selection screen. Initialize looks up named child parts into arrays
 * indexed by TowerElement. SetState shows or hides those parts for each state, and selecting the
 * tower punches the stars and then the number in turn. Initialize must run after Awake and before
 * SetState, SetStarts, SetNumber or OnSelect, because those read the arrays and the number
 * TextMesh it fills.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class TowerButton : PunchOnSelectButton
{
	public enum TowerButtonState
	{
		NOT_AVAILABLE,
		LOCKED,
		AVAILABLE,
		WON,
		COUNT
	}
	
	public enum TowerElement
	{
		TOWER,
		DISABLED_TOWER,
		FLAG,
		NUMBER,
		STAR_SOCKET_LEFT,
		STAR_SOCKET_MID,
		STAR_SOCKET_RIGHT,
		STAR_LEFT,
		STAR_MID,
		STAR_RIGHT,
		COUNT
	}
	
	public TowerButtonState towerButtonState = TowerButtonState.AVAILABLE;
	
	/// <summary>
	/// Must stay in the same order as TowerElement, because index i here fills slot i of each array
	/// below; a name with no matching child leaves its slot null.
	/// </summary>
	string[] towerElementName = 
	{
		"Tower",
		"Tower_Disabled",
		"Flag",
		"Number",
		"Star_Left_Empty",
		"Star_Empty",
		"Star_Right_Empty",
		"Star_Left",
		"Star",
		"Star_Right"
	};
	
	private Renderer[] towerElementRenderer = new Renderer[(int)TowerElement.COUNT];
	private Transform[] towerElementTrans = new Transform[(int)TowerElement.COUNT];
	/// <summary>
	/// Scale and rotation as found at Initialize, restored before each punch so repeated punches
	/// start from the same pose.
	/// </summary>
	private Vector3[] towerElementInitScale = new Vector3[(int)TowerElement.COUNT];
	private Vector3[] towerElementInitLocalEuler = new Vector3[(int)TowerElement.COUNT];
	
	private Transform trans;
	private TextMesh number;
	
	public virtual void Awake()
	{
		trans = transform;
	}
	
	public virtual void Initialize()
	{
		for (int i = 0; i < towerElementName.Length; ++i)
		{
			towerElementTrans[i] = trans.Find( towerElementName[i] );
			if (towerElementTrans[i])
			{
				towerElementInitScale[i] = towerElementTrans[i].localScale;
				towerElementInitLocalEuler[i] = towerElementTrans[i].localEulerAngles;
				towerElementRenderer[i] = towerElementTrans[i].gameObject.GetComponent( typeof( Renderer ) ) as Renderer;
			}
		}
		
		// Takes the first TextMesh under the button, after OverrideFont, as the level number
		// label.
		number = ConstData.instance.OverrideFont( gameObject.GetComponentInChildren( typeof( TextMesh ) ) as TextMesh );
	}
	
	public virtual void SetState( TowerButtonState state )
	{
		towerButtonState = state;
		switch ( towerButtonState )
		{
			case TowerButtonState.NOT_AVAILABLE:
				SetEnabled( false );
				ShowTower( false );
				ShowDisabledTower( false );
				ShowNumber( false );
				ShowFlag( false );
				ShowStars( false );
				break;
				
			case TowerButtonState.LOCKED:
				SetEnabled( false );
				ShowTower( false );
				ShowDisabledTower( true );
				ShowNumber( true );
				ShowFlag( false );
				ShowStars( false );
				break;
				
			// AVAILABLE and WON leave the stars untouched, so the pattern set by SetStarts stays
			// visible; only NOT_AVAILABLE and LOCKED hide the stars.
			case TowerButtonState.AVAILABLE:
				SetEnabled( true );
				ShowTower( true );
				ShowDisabledTower( false );
				ShowNumber( true );
				EnableTower( true );
				ShowFlag( false );
				break;
				
			case TowerButtonState.WON:
				SetEnabled( true );
				ShowTower( true );
				ShowDisabledTower( false );
				ShowNumber( true );
				EnableTower( true );
				ShowFlag( true );
				break;
		}
	}
	
	public virtual void ShowElement( TowerElement elem, bool b )
	{
		// Elements not found in Initialize are skipped.
		if ( towerElementTrans[(int)elem] )
			towerElementTrans[(int)elem].gameObject.SetActive( b );
	}
	
	public virtual void ShowTower( bool b ) { ShowElement( TowerElement.TOWER, b ); }
	public virtual void ShowDisabledTower( bool b ) { ShowElement( TowerElement.DISABLED_TOWER, b ); }
	/// <summary>
	/// Empty hook; SetState calls it for AVAILABLE and WON so a subclass can react.
	/// </summary>
	public virtual void EnableTower( bool b ) {}
	public virtual void ShowNumber( bool b ) { ShowElement( TowerElement.NUMBER, b ); }
	public virtual void ShowFlag( bool b ) { ShowElement( TowerElement.FLAG, b ); }
	
	public virtual void ShowStars( bool b )
	{
		ShowElement( TowerElement.STAR_SOCKET_LEFT, b );
		ShowElement( TowerElement.STAR_LEFT, b );
		ShowElement( TowerElement.STAR_SOCKET_MID, b );
		ShowElement( TowerElement.STAR_MID, b );
		ShowElement( TowerElement.STAR_SOCKET_RIGHT, b );
		ShowElement( TowerElement.STAR_RIGHT, b );
	}
	
	/// <summary>
	/// Each star slot shows either its filled star or its empty socket, never both; e.g. (true,
	/// false, true) shows the left star, the middle socket and the right star.
	/// </summary>
	public virtual void SetStarts( bool left, bool mid, bool right )
	{
		ShowElement( TowerElement.STAR_SOCKET_LEFT, !left );
		ShowElement( TowerElement.STAR_LEFT, left );
		ShowElement( TowerElement.STAR_SOCKET_MID, !mid );
		ShowElement( TowerElement.STAR_MID, mid );
		ShowElement( TowerElement.STAR_SOCKET_RIGHT, !right );
		ShowElement( TowerElement.STAR_RIGHT, right );
	}
	
	public virtual void SetNumber( int n ) { number.text = n.ToString(); }
	
	public override void OnSelect()
	{
		// Only AVAILABLE and WON towers respond; selecting a NOT_AVAILABLE or LOCKED tower does
		// nothing.
		switch (towerButtonState)
		{
			case TowerButtonState.AVAILABLE:
			case TowerButtonState.WON:
				StartCoroutine( DoOnSelect() );
				break;
			
			default:break;
		}
	}
	
	public virtual void Punch( TowerElement elem )
	{
		// The element must have been found in Initialize, since its slot is used here without a
		// null check.
		towerElementTrans[(int)elem].localScale = towerElementInitScale[(int)elem];
		towerElementTrans[(int)elem].localEulerAngles = towerElementInitLocalEuler[(int)elem];
		PunchEx( towerElementTrans[(int)elem].gameObject );
	}
	
	public virtual IEnumerator DoOnSelect()
	{
		// Punches whichever of the filled star or its socket is showing, left, then middle, then
		// right, 75 ms apart, and finally the number.
		if ( towerElementTrans[(int)TowerElement.STAR_LEFT].gameObject.activeInHierarchy )
			Punch( TowerElement.STAR_LEFT );
		else
			Punch( TowerElement.STAR_SOCKET_LEFT );
		yield return new WaitForSeconds( 75f / 1000f );
		
		if ( towerElementTrans[(int)TowerElement.STAR_MID].gameObject.activeInHierarchy )
			Punch( TowerElement.STAR_MID );
		else
			Punch( TowerElement.STAR_SOCKET_MID );
		yield return new WaitForSeconds( 75f / 1000f );
		
		if ( towerElementTrans[(int)TowerElement.STAR_RIGHT].gameObject.activeInHierarchy )
			Punch( TowerElement.STAR_RIGHT );
		else
			Punch( TowerElement.STAR_SOCKET_RIGHT );
		yield return new WaitForSeconds( 75f / 1000f );
		
		Punch( TowerElement.NUMBER );
	}
}
