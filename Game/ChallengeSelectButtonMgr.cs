/*
 * Routes presses on the challenge selection screen: a Return tag goes back to stage select, a
 * Scroll tag passes its param to ChallengeSelect, and a ChallengeSelect tag either starts that
 * challenge or explains the star shortfall in a dialog. The buttonPressEnabled flag blocks further
 * presses once an action starts, and only the dialog callback turns it back on. Hit testing
 * raycasts the HUD_Handle layer before Handles.
 */
using UnityEngine;

[System.Serializable]
public class ChallengeSelectButtonMgr : ButtonExMgr
{	
	// properties
	
	// variables
	private bool buttonPressEnabled;
	
	// functions
	public ChallengeSelectButtonMgr() 
	{
		this.buttonPressEnabled = true;		
	}
	
	/// <summary>
	/// Dialog callback that ignores n. It reactivates the refused button and re-enables presses on
	/// the manager carried in obj, and does nothing if obj is not a ShowDialogData.
	/// </summary>
	public virtual void OnDialogSelectCB (int n, object obj)
	{
		ChallengeSelectButtonMgr.ShowDialogData showDialogData = obj as ChallengeSelectButtonMgr.ShowDialogData;
		if(showDialogData != null)
		{
			showDialogData.button.buttonActive = true;
			showDialogData.buttonMgr.buttonPressEnabled = true;
		}
	}
	
	public override bool OnBackPressed ()
	{
		// Set before loading so that presses arriving during the load are ignored; the back press
		// is always reported as handled.
		this.buttonPressEnabled = false;
		GlobalObj.instance.LoadStageSelect();		
		return true;
	}
	
	public override void OnButtonPressed (ButtonEx button)
	{
		if(button && button.buttonEnabled && this.buttonPressEnabled)
		{
			if(ButtonExMgr.OnPressedCommon(button))
			{
				if(button.buttonTag == "Return")
				{
					this.OnBackPressed();
				}
				else if(button.buttonTag == "ChallengeSelect")
				{
					// Only buttons whose world y lies strictly between -230 and 50 react; others
					// are ignored without disabling presses.
					if(!(button.transform.position.y >= 50.0f))
					{
						if(!(button.transform.position.y <= -230.0f))
						{
							this.buttonPressEnabled = false;	
							
							int cumulativeStars;
							cumulativeStars = SaveData.instance.CurrentProfile().ComputeStarCount();
							
							int minStars;
							minStars = ConstData.instance.challengeData[button.param].minStars;
							
							// For example, 7 stars against a minStars of 10 gives starsRequired 3
							// and the formatted NOT_ENOUGH_STARS text, while 9 stars gives 1 and
							// the single-star text.
							if(cumulativeStars >= minStars)
							{
								GlobalObj.instance.DestroyStarCount();
								GlobalObj.instance.OnChallengeSelect(button.param);
							}
							else
							{
								button.buttonActive = false;	
								
								int starsRequired;
								starsRequired = minStars - cumulativeStars;
								
								string text;
								if(starsRequired == 1)
								{
									text = LocMgr.GetText("#ONE_STAR_LEFT");
								}
								else
								{
									text = string.Format(LocMgr.GetText("#NOT_ENOUGH_STARS"), starsRequired);
								}
								
								// Passing the button and this manager lets OnDialogSelectCB undo
								// both locks once the dialog is accepted.
								GlobalObj.instance.ShowDialog(text, this.OnDialogSelectCB, new ChallengeSelectButtonMgr.ShowDialogData(button, this), DialogButtonConfig.SHOW_ACCEPT);
							}
						}
					}
				}
				else if(button.buttonTag == "Scroll")
				{
					ChallengeSelect.instance.Scroll(button.param);
				}	
			}
		}
	}
	
	public override GameObject RaycastButton (Vector2 pos)
	{
		GameObject hit;
		hit = null;
		
		Ray ray;
		ray = gameObject.camera.ScreenPointToRay(pos);
							
		hit = this.CheckHudCol(ray, "HUD_Handle", false);
		if(hit)
		{
			return hit;
		}
		else
		{
			hit = this.CheckHudCol(ray, "Handles", false);
			return hit;
		}
	}
	
	public virtual GameObject CheckHudCol (Ray ray, string layer, bool checkAlpha)
	{
		RaycastHit info;
		info = default(RaycastHit);
				
		// The layer name becomes a one-bit mask, so only colliders on that layer count. With
		// checkAlpha set, a hit counts only where the texture pixel, sampled with StageSelect's
		// background x offset added, is fully opaque; both calls here pass false.
		if(Physics.Raycast(ray, out info, Mathf.Infinity, 1 << LayerMask.NameToLayer(layer)))
		{
			Vector2 textureCoord;
			textureCoord = info.textureCoord;
			
			GameObject hit;
			hit = info.transform.gameObject;
			
			if(checkAlpha)
			{			
				Renderer renderer;
				renderer = (Renderer) hit.GetComponentInChildren(typeof(Renderer));
				
				if(renderer != null)
				{
					Texture2D texture;
					texture = renderer.sharedMaterial.mainTexture as Texture2D;
			
					if(texture != null)
					{
						Color pixel;
						pixel = default(Color);
						
						pixel = texture.GetPixelBilinear(textureCoord.x + StageSelect.instance.bgMat.mainTextureOffset.x, textureCoord.y);

						if(!(pixel.a < 1.0f))
						{
							return hit;
						}		
					}
				}
			}
			else
			{
				return hit;
			}
		}
		
		return null;
	}	
	
	[System.Serializable]
	public class ShowDialogData
	{
		// variables
		public ButtonEx button;
		public ChallengeSelectButtonMgr buttonMgr;

		// functions
		public ShowDialogData(ButtonEx _button, ChallengeSelectButtonMgr _buttonMgr)
		{
			this.button = _button;
			this.buttonMgr = _buttonMgr;
		}
	}
}
