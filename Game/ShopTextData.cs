/*
 * Pairs a TextMesh with an optional shadow TextMesh so shop labels can be set, shrunk to fit,
 * restyled and shown or hidden together. Setup must run before SetText, EnableText and IsEnabled,
 * since they use main without a null check. The shadow comes from the first child and copies
 * main's text and character size after every SetText. Shrinking is handed to
 * TextWrapper.WrapCharSize with the width, starting size, line limit, step and minimum size stored
 * here, and Show scales main with iTween.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class ShopTextData
{
	public TextMesh main;
	public TextMesh shadow;
	
	public float maxWidth, maxCharSize;
	public int maxLineCount;
	public Vector3 initRot, initScale;
	
	bool doneInit=false;
	public  float minSize=0.05f;
	public  float step=0.9f;
	
	public ShopTextData(){
		if(doneInit) return;
		minSize=0.05f;step=0.9f;
		
		doneInit=true;
	}
	
	public ShopTextData(Transform trans, float _maxWidth, float _maxCharSize, int _maxLineCount){
		if(!doneInit){
			minSize=0.05f;step=0.9f;
			
			doneInit=true;
		}
		
		Setup(trans, _maxWidth, _maxCharSize, _maxLineCount);
	}
	
	public virtual void Setup (Transform trans, float _maxWidth, float _maxCharSize, int _maxLineCount)
	{
		main=trans.gameObject.GetComponent(typeof(TextMesh)) as TextMesh;
		main=ConstData.instance.OverrideFont(main);
		
		if(trans.childCount>0){
			Transform child=trans.GetChild(0);
			if(child){
				shadow=ConstData.instance.OverrideFont(child.gameObject.GetComponent(typeof(TextMesh)) as TextMesh);
				if(shadow){
					shadow.characterSize=main.characterSize;
				}
			}
			
			
		}
		
		// Read after the font override, so wrapping starts from the size the mesh has at setup.
		maxCharSize=main.characterSize;
		maxWidth=_maxWidth;
		maxLineCount=_maxLineCount;
		
		initRot=trans.localEulerAngles;
		initScale=trans.localScale;
		
		
	}
	
	public virtual void SetText(string newText)
	{
		SetText(newText,true);
	}
	
	/// <summary>
	/// The one-argument overload passes true for useRenderBounds.
	/// </summary>
	public virtual  void SetText(string newText, bool useRenderBounds){
		main.text=newText;
		TextWrapper.WrapCharSize(main, maxWidth, maxCharSize, maxLineCount, step, minSize, useRenderBounds);
		
		if(shadow!=null){
			shadow.text=main.text;
			shadow.characterSize=main.characterSize;
		}
	}

	/// <summary>
	/// Skips wrapping, so the character size stays whatever the last SetText left.
	/// </summary>
	public virtual void SetTextRaw(string newText){
		main.text=newText;
		if(shadow!=null) shadow.text=newText;
	}
	
	public virtual	void EnableText(bool b)
	{
		main.renderer.gameObject.SetActive(b);
		if(shadow) shadow.renderer.gameObject.SetActive(b);
	}
	
	public virtual	bool IsEnabled(){return main.renderer.gameObject.activeInHierarchy;}
	
	public virtual	Transform GetTransform(){return (main==null)?null:main.transform;}
	
	public virtual	void SetMaterial(Material mat)
	{
		SetMaterial(mat, true);
	}
	
	public virtual	void SetMaterial(Material mat, bool keepTex)
	{
		if(main){
			if(keepTex){
				// The old shared material's texture is saved and, when the new material uses
				// another texture, put onto an instance of it through renderer.material, so the
				// font texture survives the swap.
				Texture2D tex=(Texture2D)((main.renderer.sharedMaterial)?main.renderer.sharedMaterial.mainTexture:null);
				
				main.renderer.sharedMaterial=mat;
				
				if(tex && mat && mat.mainTexture!=tex) main.renderer.material.mainTexture=tex;
			}else{
				main.renderer.sharedMaterial=mat;
			}
		}
	}
	
	public virtual	void Show(bool b, float time)
	{
		if(main){
			if(b){
				iTween.Stop(main.gameObject);
				main.transform.localScale=Vector3.zero;
				// Starts from zero scale and springs out to the scale saved in Setup;
				// ignoretimescale lets it animate while time is paused.
				iTween.ScaleTo(main.gameObject, new Hashtable{{"x", initScale.x}, {"y", initScale.y}, {"z", initScale.x}, {"time", time}, {"easeType", "spring"}, {"islocal", true}, {"ignoretimescale", true}});
			}else{
				iTween.ScaleTo(main.gameObject, new Hashtable{{"x", 0}, {"y", 0}, {"z", 0}, {"time", time}, {"easeType", "easeOutBack"}, {"islocal", true}, {"ignoretimescale", true}});
			}
		}
	}
}
