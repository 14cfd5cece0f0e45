/*
 * Shows one trophy entry in a list. Initialize looks up the icon, name and description parts.
 * SetNumber fills the localized texts for a 1-based trophy number and attaches a 3D trophy item to
 * the icon, and selecting a found trophy punches the icon. The attached TrophyItem belongs to this
 * button and is killed when it is replaced or when the button is destroyed.
 */
using UnityEngine;

[System.Serializable]
public class TrophyButton : PunchOnSelectButton
{
	public enum TowerElement{
		ICON,
		TROPHY_NAME,
		TROPHY_DESC,
		COUNT
	}
	
	public enum TrophyButtonState{
		FOUND,
		NOT_FOUND,
		COUNT
	}
	
	public TrophyButtonState towerButtonState = TrophyButtonState.NOT_FOUND;
	
	string[] towerElementName = 
	{
		"Icon",
		"Trophy_Name",
		"Trophy_Desc"
	};
	
	
	private Renderer[] towerElementRenderer = new Renderer[(int)TowerElement.COUNT];
	private Transform[] towerElementTrans = new Transform[(int)TowerElement.COUNT];
	private Vector3[] towerElementInitScale = new Vector3[(int)TowerElement.COUNT];
	private Vector3[] towerElementInitLocalEuler = new Vector3[(int)TowerElement.COUNT];
	
	private Transform trans;
	private TextMesh trophyName;
	private TextMesh trophyDesc;
	
	public static float trophyNameMaxWidth = 535f;
	
	private float maxTrophyCharSize;
	private float maxTrophyDescCharSize;
	private float maxTrophyNameInitHeight;
	private Vector3 trophyDescInitPos;
	
	TrophyItem trophyItem = null;
	
	public virtual void Awake()
	{
		trans = transform;
	}
	
	/// <summary>
	/// Routes Unity destruction through OnButtonDestroy so the trophy item is released before the
	/// base cleanup.
	/// </summary>
	public override void OnDestroy()
	{
		OnButtonDestroy();
	}
	
	public override void OnButtonDestroy()
	{
		ReleaseTrophy();
		base.OnButtonDestroy();
	}
	
	public virtual void ReleaseTrophy()
	{
		if ( trophyItem != null )
		{
			trophyItem.Kill();
			trophyItem = null;
		}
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
		
		// Both TextMesh lookups assume the name and description parts exist; their starting
		// character sizes become the upper limits used when wrapping.
		trophyName = ConstData.instance.OverrideFont( towerElementTrans[(int)TowerElement.TROPHY_NAME].gameObject.GetComponentInChildren( typeof( TextMesh ) ) as TextMesh );
		trophyDesc = ConstData.instance.OverrideFont( towerElementTrans[(int)TowerElement.TROPHY_DESC].gameObject.GetComponentInChildren( typeof( TextMesh ) ) as TextMesh );
		
		maxTrophyCharSize = trophyName.characterSize;
		maxTrophyNameInitHeight = trophyName.transform.localPosition.y;
		
		maxTrophyDescCharSize = trophyDesc.characterSize;
		trophyDescInitPos = trophyDesc.transform.localPosition;
	}
	
	public virtual void SetState( TrophyButtonState state )
	{
		towerButtonState = state;
		// Whatever the state, the button is disabled and the icon and texts are shown; the stored
		// state alone decides what OnSelect does.
		SetEnabled( false );
		ShowIcon( true );
		ShowTex( true );
	}
	
	public virtual void SetIconEnabled( bool b )
	{
		Color col = !b ? Color.black : Color.white;
		// Slot 0 is ICON, so this tints the icon's material black when disabled and white
		// otherwise.
		towerElementRenderer[0].material.SetColor( "_TintColor", col );
	}
	
	public virtual void ShowElement( TowerElement elem, bool b )
	{
		if ( towerElementTrans[(int)elem] )
			towerElementTrans[(int)elem].gameObject.SetActive( b );
	}
	
	public virtual void ShowTex( bool b ) { ShowElement( TowerElement.TROPHY_NAME, b ); ShowElement( TowerElement.TROPHY_DESC, b ); }
	public virtual void ShowIcon( bool b ) {}
	public virtual void SetNumber( int n )
	{
		// The trophy enum name is the localization key: the name key is "#" plus the name, and the
		// description key replaces "_TROPHY" with "_DESC".
		int type = n - 1;
		param = type;
		Profile.Trophy t = (Profile.Trophy)type;
		string desc = t.ToString();
		trophyName.text = n.ToString() + " " + LocMgr.GetText( "#" + desc );
		desc = desc.Replace( "_TROPHY", "_DESC" );
		trophyDesc.text = LocMgr.GetText( "#" + desc );
		
		bool hasTrophy = SaveData.instance.CurrentProfile().HasTrophy( t );
		SetState( hasTrophy ? TrophyButtonState.FOUND : TrophyButtonState.NOT_FOUND );
		
		// Texts are fitted after they are set: the name to trophyNameMaxWidth and the description
		// to 530 with an extra argument of 3, each capped at the character size read in
		// Initialize.
		TextWrapper.WrapCharSize( trophyName, trophyNameMaxWidth, maxTrophyCharSize );
		TextWrapper.WrapCharSize( trophyDesc, 530f, maxTrophyDescCharSize, 3 );
		
		// The 3D item is only swapped when the trophy type changes, so refreshing the same number
		// keeps the existing item.
		if ( trophyItem == null || (int)trophyItem.trophyType != type )
		{
			ReleaseTrophy();
			trophyItem = PickObjMgr.GetMgr().ActivateItem( 11 - 1 + type ) as TrophyItem;
			if ( trophyItem != null )
				trophyItem.StartIconMode( towerElementTrans[(int)TowerElement.ICON], 60f, towerButtonState == TrophyButtonState.FOUND );
		}
	}
	
	public override void OnSelect()
	{
		switch (towerButtonState)
		{
			case TrophyButtonState.FOUND:
				DoOnSelect();
				break;
			
			default:break;
		}
	}
	
	public virtual void Punch( TowerElement elem )
	{
		towerElementTrans[(int)elem].localScale = towerElementInitScale[(int)elem];
		towerElementTrans[(int)elem].localEulerAngles = towerElementInitLocalEuler[(int)elem];
		PunchEx( towerElementTrans[(int)elem].gameObject );
	}
	
	public virtual void DoOnSelect()
	{
		Punch( TowerElement.ICON );
	}
}
