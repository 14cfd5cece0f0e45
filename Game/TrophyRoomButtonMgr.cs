/*
 * Handles the trophy room's button input on top of ButtonExMgr: the back action loads stage select
 * and blocks further presses, "Return" does the same, and "Scroll" passes the button's param to
 * TrophyRoom.instance.Scroll. Hits come from raycasts, first on the HUD_Handle layer and then on
 * Handles.
 */
using System;
using UnityEngine;

[Serializable]
public class TrophyRoomButtonMgr : ButtonExMgr {
	
	

	
	[Serializable]
	public class ShowDialogData {
	
		public ButtonEx button;
		public TrophyRoomButtonMgr buttonMgr;
		
		public ShowDialogData(ButtonEx _button, TrophyRoomButtonMgr _buttonMgr) {
			button = _button;
			buttonMgr = _buttonMgr;
		}
	}
	
	/// <summary>
	/// Dialog callback that reactivates the stored button and the manager's presses.
	/// </summary>
	public virtual void OnDialogSelectCB (int n, object obj)
	{
		ShowDialogData showDialogData = obj as ShowDialogData;
		if(showDialogData != null) {
			showDialogData.button.buttonActive = true;
			showDialogData.buttonMgr.buttonPressEnabled = true;
		}
	}
	
	private bool buttonPressEnabled;
	public TrophyRoomButtonMgr() 
	{
		buttonPressEnabled = true;
	}
	
	public override bool OnBackPressed ()
	{
		// Blocks later presses while stage select loads.
		buttonPressEnabled = false;
		GlobalObj.instance.LoadStageSelect();
		
		return true;
	}
	
	public override void OnButtonPressed (ButtonEx button)
	{
		if(button && button.buttonEnabled && buttonPressEnabled) {
			
			// A false result from OnPressedCommon cancels the action.
			if(!OnPressedCommon(button))
				return;
		
			if(button.buttonTag == "Return") {
				OnBackPressed();
			} else if(button.buttonTag == "Scroll") {
				TrophyRoom.instance.Scroll(button.param);
			}
		}
	}
	
	public override GameObject RaycastButton (Vector2 pos)
	{
		GameObject go = null;
		
		Ray ray = gameObject.camera.ScreenPointToRay(pos);
		
		// The HUD layer is tested first, so HUD controls take priority over handles behind them.
		go = CheckHudCol(ray, "HUD_Handle", false);
        if(go) {
			return go;
		}

		go = CheckHudCol(ray, "Handles", false);
         if(go) {
			return go;
		}

		return null;
	}
	
	public virtual GameObject CheckHudCol(Ray ray, string layer, bool checkAlpha) 
	{
		RaycastHit hit = new RaycastHit();
        if (Physics.Raycast(ray,out hit,Mathf.Infinity,1 << LayerMask.NameToLayer(layer) ) ) {
			
			Vector2 coords = hit.textureCoord;
			
			GameObject go = hit.transform.gameObject;
			
			// With checkAlpha, only a hit on a fully opaque texel counts; the sample is shifted by
			// StageSelect's background texture offset.
			if(checkAlpha) {
				Renderer rend = (Renderer)go.GetComponentInChildren(typeof(Renderer));
				if(rend != null) {
					Texture2D tex = rend.sharedMaterial.mainTexture as Texture2D;
					if(tex != null) {
						Color c = new Color();
						c = tex.GetPixelBilinear(coords.x + StageSelect.instance.bgMat.mainTextureOffset.x, coords.y);
						
						if(c.a >= 1.0f) {
							return go;
						}
					}
				}
			} else {
				return go;
			}

	    }	
		
		return null;
	}
	
	
}
