/// <summary>
/// A collider-backed HUD button. At Start it caches its renderer's shared material, registers its
/// collider sector and then deactivates its GameObject. When touched it tints the material and
/// dispatches on hudType to pause/resume, restart or menu, returning false for any other type.
/// </summary>
[System.Serializable]
public class HudButton : ColObject
{
	public HudButton.HudType hudType;

	private UnityEngine.Material material;

	public override void Start()
	{
		if ( this.material == null )
		{
			UnityEngine.Renderer renderer1 = (UnityEngine.Renderer) this.gameObject.GetComponent( typeof( UnityEngine.Renderer ) );
			if ( renderer1 )
			{
				this.material = renderer1.sharedMaterial;
			}
		}
		this.InitializeCol( transform );
		this.UpdateColSector( transform.position );
		this.gameObject.SetActive( false );
	}
	
	public virtual bool OnTouch()
	{
		// The tint is applied before the type is checked, so it applies to every type. Since the
		// material is shared, every renderer using it is tinted.
		this.material.SetColor( "_AddColor", UnityEngine.Color.white * 0.33f );
		bool result;

		result = default(bool);
		HudType hudType = this.hudType;
		if ( hudType == HudType.PAUSE_RESUME )
		{
			this.OnPauseResume();
			result = true;
		}
		else if ( hudType == HudType.RESTART )
		{
			this.OnRestart();
			result = true;
		}
		else if ( hudType == HudType.MENU )
		{
			this.OnMenu();
			result = true;
		}
		else
		{
			result = false;
		}
		return result;
	}
	
	public virtual void OnPauseResume()
	{
		// Toggles timeSpeed between 0 and 1; any nonzero speed counts as running and is set to 0.
		if ( GlobalObj.instance.timeSpeed == 0 )
		{
			this.OnResume();
		}
		else
		{
			this.OnPause();
		}
	}
	
	public virtual void OnPause()
	{
		GlobalObj.instance.timeSpeed = 0;
	}
	
	public virtual void OnResume()
	{
		GlobalObj.instance.timeSpeed = 1f;
	}
	
	public virtual void OnRestart()
	{
		// Flips the pause state before restarting: a paused game gets timeSpeed 1, and a running
		// one gets 0.
		this.OnPauseResume();
		GlobalObj.instance.RestartLevel();
	}

	public virtual void OnMenu()
	{
	}

	[System.Serializable]
	public enum HudType
	{
		PAUSE_RESUME = 0,
		RESTART = 1,
		MENU = 2,
		HUD_COUNT = 3,
	}
}
