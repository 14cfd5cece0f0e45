/*
 * Routes presses and pointer input on the stage-select screen. OnButtonPressed dispatches on the
 * button's tag: it returns to the main menu, asks GlobalObj to start a stage, endless mode or
 * challenge mode, or opens the trophy room. When a mode is refused, it disables both the button
 * and this manager, shows a dialog, and passes a ShowDialogData so OnDialogSelectCB can re-enable
 * both once the dialog is answered. RaycastButton tests three physics layers in a fixed order, and
 * the input overrides report nothing while a dialog is open.
 */
using UnityEngine;

#pragma warning disable 618 // for GetMouseButton stuff

[System.Serializable]
public class StageSelectButtonMgr : ButtonExMgr 
{
	/// <summary>
	/// OnButtonPressed checks this gate first. It stays false from the moment a refusal dialog
	/// opens until OnDialogSelectCB runs, so taps behind the dialog are ignored.
	/// </summary>
	[HideInInspector]
	public bool buttonPressEnabled;
	public GameObject dialogPrefab;
	
	public StageSelectButtonMgr()
	{
		buttonPressEnabled = true;
	}

	[System.Serializable]
	public class ShowDialogData
	{
		public ButtonEx button;
		public StageSelectButtonMgr buttonMgr;
		
		public ShowDialogData(ButtonEx _button, StageSelectButtonMgr _buttonMgr)
		{
			button = _button;
			buttonMgr = _buttonMgr;
		}
	}
	
	/// <summary>
	/// The index n is not read. Only an obj of type ShowDialogData restores the button and the
	/// manager, so any other object leaves presses disabled.
	/// </summary>
	public virtual void OnDialogSelectCB(int n, object obj)
	{
		ShowDialogData data = obj as ShowDialogData;
		if(data != null)
		{
			data.button.buttonActive = true;
			data.buttonMgr.buttonPressEnabled = true;
		}
	}	
	
	
	public override bool OnBackPressed()
	{
		
		// Blocks further presses while the main menu scene loads.
		buttonPressEnabled = false;
		
		GlobalObj.instance.LoadLevel("01_Menu_Main");

		return true;
	}
	
	public override void OnButtonPressed(ButtonEx button)
	{
		if(button != null && buttonPressEnabled)
		{
			int stars;
			int min;
			int diff;
			
			// A false result from the shared handler ends handling before any tag is examined.
			if(!ButtonExMgr.OnPressedCommon(button))
				return;
			
			
			
			if(button.buttonTag == "Return")
				OnBackPressed();
			else if(button.buttonTag == "StageSelect")
			{
				
				AudioMgr.instance.PlayClip(SoundType.STAGE_SELECT);
				GenericEvent.LogEvent("OnStageSelect_"+button.param, false);
				StageState status = GlobalObj.instance.OnStageSelect(button.param);
				if(status == StageState.AVAILABLE)
				{
				}
				else if(status == StageState.STAGE_UNAVAILABLE)
				{
					buttonPressEnabled = false;
					button.buttonActive = false;
					GlobalObj.instance.ShowDialog(LocMgr.GetText("#STAGE_LOCKED"), OnDialogSelectCB, new ShowDialogData(button, this), DialogButtonConfig.SHOW_ACCEPT);
				}
				else if(status == StageState.STAGE_LOCKED || status == StageState.NOT_ENOUGH_STARS)
				{
					buttonPressEnabled = false;
					button.buttonActive = false;
					stars = SaveData.instance.CurrentProfile().ComputeStarCount();
					min = ConstData.instance.stageData[button.param].minStars;
					// This is the number of stars still missing. For example, a minimum of 12 with
					// 10 stars gives 2, which fills the #NOT_ENOUGH_STARS format. A diff of 1 or
					// less picks the single-star text instead.
					diff = min - stars;
					GlobalObj.instance.ShowDialog(diff <= 1 ? LocMgr.GetText("#ONE_STAR_LEFT") : string.Format(LocMgr.GetText("#NOT_ENOUGH_STARS"), diff), OnDialogSelectCB, new ShowDialogData(button, this), DialogButtonConfig.SHOW_ACCEPT);
					GlobalObj.instance.PunchStarCount();
				}
				
			}	
			else if(button.buttonTag == "InfiniteMode")
			{
				GenericEvent.LogEvent("OnEndlessAssaultStart");
				StageState status = GlobalObj.instance.OnEndlessAssaultMode();
				if(status == StageState.STAGE_LOCKED)
				{
					buttonPressEnabled = false;
					button.buttonActive = false;
					GlobalObj.instance.ShowDialog(LocMgr.GetText("#STAGE_LOCKED"), OnDialogSelectCB, new ShowDialogData(button, this), DialogButtonConfig.SHOW_ACCEPT);
				}
				else if(status == StageState.NOT_ENOUGH_STARS)
				{
					buttonPressEnabled = false;
					button.buttonActive = false;
					stars = SaveData.instance.CurrentProfile().ComputeStarCount();
					// Uses the same message logic as stage selection, but against the endless mode
					// threshold.
					min = ConstData.instance.endlessAssaultModeMinStars;
					diff = min - stars;
					GlobalObj.instance.ShowDialog(diff <= 1 ? LocMgr.GetText("#ONE_STAR_LEFT") : string.Format(LocMgr.GetText("#NOT_ENOUGH_STARS"), diff), OnDialogSelectCB, new ShowDialogData(button, this), DialogButtonConfig.SHOW_ACCEPT);
					GlobalObj.instance.PunchStarCount();
				}				
				else if(status == StageState.AVAILABLE)
					GlobalObj.instance.ShowStarCount(false);

			}
			else if(button.buttonTag == "ChallengeMode")
			{


				
				// A false result is handled as too few stars, measured against the first challenge
				// entry's minimum.
				if(!GlobalObj.instance.OnChallengeMode())
				{

					GenericEvent.LogEvent("OnChallengeStart");
					buttonPressEnabled = false;
					stars = SaveData.instance.CurrentProfile().ComputeStarCount();
					min = ConstData.instance.challengeData[0].minStars;
					button.buttonActive = false;
					diff = min - stars;
					GlobalObj.instance.ShowDialog(diff <= 1 ? LocMgr.GetText("#ONE_STAR_LEFT") : string.Format(LocMgr.GetText("#NOT_ENOUGH_STARS"), diff), OnDialogSelectCB, new ShowDialogData(button, this), DialogButtonConfig.SHOW_ACCEPT);
					GlobalObj.instance.PunchStarCount();

					
				}
				

				
			}
			else if(button.buttonTag == "TrophyRoom")
				GlobalObj.instance.OnTrophyRoom();
			
		}
	}

	public override GameObject RaycastButton(Vector2 pos)
	{
		if(Camera.main == null)
			return null;
		
		GameObject hit = null;
		Ray p = Camera.main.ScreenPointToRay(pos);

		// Foreground wins over Background, which wins over Handles. Only the Background test
		// checks transparency.
		hit = CheckHudCol(p, "Foreground", false);
		if(hit)
			return hit;
		
		hit = CheckHudCol(p, "Background", true);
		if(hit)
			return hit;
		
		hit = CheckHudCol(p, "Handles", false);
		return hit;
	}
	
	public virtual GameObject CheckHudCol(Ray ray, string layer, bool checkAlpha)
	{
		RaycastHit hInfo = new RaycastHit();
		if(Physics.Raycast(ray, out hInfo, Mathf.Infinity, 1 << LayerMask.NameToLayer(layer)))
		{
			Vector2 coord = hInfo.textureCoord;
			GameObject go = hInfo.transform.gameObject;
			if(checkAlpha)
			{
				// With alpha checking on, a missing renderer or a missing _AlphaTex means the hit
				// returns null.
				Renderer renderer = (Renderer)go.GetComponentInChildren(typeof(Renderer));
				if(renderer != null)
				{
					Texture2D tex = renderer.sharedMaterial.GetTexture("_AlphaTex") as Texture2D;
					if(tex != null)
					{
						Color pixel = new Color();
						// The u coordinate is shifted by the background material's texture offset,
						// so the sample follows the scrolled background. The hit counts only when
						// alpha is exactly 1.
						pixel = tex.GetPixelBilinear(coord.x + StageSelect.instance.bgMat.mainTextureOffset.x, coord.y);
						if(!(pixel.a < 1f))
							return go;
					}
				}
			}
			else
				return go;
		}
		
		return null;
	}

	public override bool GetInput()
	{
		// Held input is also suppressed while the shop is open. The down and up checks below test
		// only the dialog.
		return (GlobalObj.instance.dialog == null && GlobalObj.instance.shop == null ? (!touchInput ? Input.GetMouseButton(0) : (Input.touchCount >= 1)) : false);
	}
	public override bool GetInputDown()
	{
		
		// In touch mode, only the first touch's phase is examined.
		return (GlobalObj.instance.dialog == null && (touchInput ? Input.touchCount >= 1 && Input.GetTouch(0).phase == TouchPhase.Began : Input.GetMouseButtonDown(0)));
	}
	
	public override bool GetInputUp()
	{
		return (GlobalObj.instance.dialog == null && (touchInput ? Input.touchCount >= 1 && Input.GetTouch(0).phase == TouchPhase.Ended : Input.GetMouseButtonUp(0)));
	}
	
	
	public virtual void Main () 
	{
	
	}

}
