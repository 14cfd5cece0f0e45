/*
 * Draws a full-screen white overlay whose transparency ramps toward opaque or clear, and exposes
 * it through a static instance. Start builds the overlay if none is assigned and begins fully
 * opaque, fading toward clear. fadeIn and fadeOut only set the direction; OnGUI advances alpha and
 * does the drawing.
 */
using UnityEngine;
using System;


[System.Serializable]
public class FadeMgr : MonoBehaviour {
	[NonSerialized]
	public static FadeMgr instance;
	
	public float fadeSpeed; 
	public float drawDepth; 

	private float alpha;    
	/// <summary>
	/// A value of -1 lowers alpha, 1 raises it, and 0 means the fade has finished.
	/// </summary>
	private int fadeDir;    
	public Texture2D fadeOutTexture;
	
	private int texSize;    
	
	public FadeMgr()  {
		this.fadeSpeed = 0.3f;
		this.drawDepth = -1000f;
		this.alpha = 1f;
		this.fadeDir = -1;
		this.texSize = 1;
	}
	
	public virtual void  Awake()  {
		instance = this;
	}
	
	public virtual void  Start()  {
		if (this.fadeOutTexture == null) 		{
			// A 1x1 white texture is enough because it is stretched over the whole screen.
			this.fadeOutTexture = new Texture2D(this.texSize, this.texSize, TextureFormat.ARGB32, false);
			
			int x;
			int y;
			x = 0;
			while (x < this.texSize ) {
				y = 0;
				while (y < this.texSize ) {
					this.fadeOutTexture.SetPixel(x, y, Color.white);
						y++;
				}
					x++;
			}
			
			this.fadeOutTexture.Apply();
		}
		this.alpha = 1;
		this.fadeIn();
	}
	

	public virtual void  OnDestroy()  {
		// Clears the static reference only if no newer instance has replaced it.
		if (instance == this) {
			instance = null;
		}
	}
	
	public virtual void  OnGUI()  {
		if (this.fadeDir != 0) {
			// Alpha moves by fadeSpeed per second of deltaTime, so at 0.3 a full fade takes about
			// 3.3 seconds.
			this.alpha = this.alpha + this.fadeDir * this.fadeSpeed * Time.deltaTime;
			if (this.alpha >= 1f) {
				this.alpha = 1f;
				this.fadeDir = 0;
			}
			if (this.alpha <= 0) {
				this.alpha = 0;
				this.fadeDir = 0;
			}
		}
		if (this.alpha > 0) {
			Color color = GUI.color;
			color.a = this.alpha;
			GUI.color = color;
			GUI.depth = (int)this.drawDepth;
			GUI.DrawTexture(new Rect(0.0f, 0.0f, Screen.width, Screen.height), this.fadeOutTexture);
		}
	}
	
	public virtual void  fadeIn()  {
		this.fadeDir = -1;
	}
	
	public virtual void  fadeOut()  {
		this.fadeDir = 1;
	}
	
	public virtual void  Main()  {
	}
}
