/*
 * Swaps the main texture of a set of materials between a source and a target texture, and puts the
 * source back on destroy.
 */
using UnityEngine;
using System;


[System.Serializable]
public class PreProcessTexData : ProcessTexData {
	public Texture2D srcTexture;
	public Texture targetTexture;
	public Texture2D mask;
	public TexData texData;
	public bool clean;
	public Material[] materials;
	public bool targetTextureEnabled;
	
	public PreProcessTexData()  {
		this.clean = true;
	}
	
	public virtual void  EnableTargetTexture(bool b)  {
		// Repeated calls with the same value do nothing, so the materials are not rewritten.
		if (this.targetTextureEnabled!=b) {
			this.targetTextureEnabled = b;
			Texture texture = ((!b) ? this.srcTexture : this.targetTexture);
			// If the chosen texture is missing, the flag still changes but the materials keep
			// their current texture.
			if (this.materials!=null&&texture) {
				
				int i;
				i = 0;
				while (i < this.materials.Length) {
					if (this.materials[i]) {
						this.materials[i].mainTexture = texture;
					}
					i++;
				}
			}
		}
	}
	
	public virtual void  OnDestroy()  {
		this.RestoreMaterials();
	}
	
	public virtual void  RestoreMaterials()  {
		if (this.materials != null) {
			
			int i;
			i = 0;
			while (i < this.materials.Length) {
				if (this.materials[i]) {
					this.materials[i].mainTexture = this.srcTexture;
				}
				i++;
			}
			// Dropping the array makes later restores and swaps do nothing.
			this.materials = null;
		}
	}
}
