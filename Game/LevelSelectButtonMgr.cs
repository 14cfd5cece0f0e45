/*
 * Handles presses on the level-select screen, where the button's tag string picks going back,
 * opening a level, or scrolling. A flag blocks further presses once a scene change has begun.
 * RaycastButton casts a ray from a screen point against two layers in turn, using CheckHudCol for
 * each single-layer cast.
 */
using UnityEngine;

[System.Serializable]
public class LevelSelectButtonMgr : ButtonExMgr
{
	/// <summary>
	/// Starts true and is set false just before leaving the screen, so later presses are ignored.
	/// </summary>
	private bool buttonPressEnabled;

	public LevelSelectButtonMgr()
	{
		this.buttonPressEnabled = true;
	}

	public override bool OnBackPressed()
	{
		this.buttonPressEnabled = false;
		GlobalObj.instance.LoadStageSelect();
		return true;
	}

	public override void OnButtonPressed(ButtonEx button)
	{
		if (!button || !button.buttonEnabled || !this.buttonPressEnabled)
		{
			return;
		}
		if (!ButtonExMgr.OnPressedCommon(button))
		{
			return;
		}
		string buttonTag = button.buttonTag;
		if (buttonTag == "Return")
		{
			this.OnBackPressed();
		}
		else if (buttonTag == "LevelSelect")
		{
			// Only level buttons whose world y lies strictly between -230 and 50 open a level; for
			// example, y = 60 is ignored.
			if (button.transform.position.y >= 50f)
			{
				return;
			}
			if (button.transform.position.y <= -230f)
			{
				return;
			}
			this.buttonPressEnabled = false;
			GlobalObj.instance.DestroyStarCount();
			GlobalObj.instance.OnLevelSelect(button.param);
		}
		else if (buttonTag == "Scroll")
		{
			LevelSelect.instance.Scroll(button.param);
		}
	}

	public override GameObject RaycastButton(Vector2 pos)
	{
		Camera main = Camera.main;
		if (main == null)
		{
			return null;
		}
		GameObject hitObj = null;
		Ray ray = Camera.main.ScreenPointToRay(pos);
		// HUD_Handle is tested first, so its hit wins when both layers are hit.
		hitObj = this.CheckHudCol(ray, "HUD_Handle", false);
		if (hitObj)
		{
			return hitObj;
		}
		hitObj = this.CheckHudCol(ray, "Handles", false);
		return hitObj;
	}

	public virtual GameObject CheckHudCol(Ray ray, string layer, bool checkAlpha)
	{
		// The mask has only the named layer's bit set.
		LayerMask layerMask = 1 << LayerMask.NameToLayer(layer);
		RaycastHit raycastHit = default(RaycastHit);
		if (Physics.Raycast(ray, out raycastHit, float.PositiveInfinity, layerMask))
		{
			Vector2 textureCoord = raycastHit.textureCoord;
			GameObject gameObject = raycastHit.transform.gameObject;
			if (checkAlpha)
			{
				Renderer renderer = (Renderer)gameObject.GetComponentInChildren(typeof(Renderer));
				if (renderer != null)
				{
					Texture2D texture2D = renderer.sharedMaterial.mainTexture as Texture2D;
					if (texture2D != null)
					{
						Color pixelBilinear = default(Color);
						// The sample's u coordinate is shifted by the stage-select background's
						// texture offset, and only a fully opaque pixel (alpha 1) counts as a hit.
						pixelBilinear = texture2D.GetPixelBilinear(textureCoord.x + StageSelect.instance.bgMat.mainTextureOffset.x, textureCoord.y);
						if (pixelBilinear.a >= 1f)
						{
							return gameObject;
						}
					}
				}
			}
			else
			{
				return gameObject;
			}
		}
		return null;
	}

}
