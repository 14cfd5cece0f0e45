/*
 * Applies colour grading, rim light and ambient tint to textures whose names contain "_TGA", and
 * bootstraps the persistent singleton that owns the pooled managers, layers and profile.
 * SetupMaterials fills matData, then SetupPreProcessTex builds texCache with one entry per run of
 * adjacent materials sharing a texture. ProcessTextures then either hands the settings to an RTT
 * camera or edits pixels on the CPU through ProcessTexturesAux and ComputeTex. CPU edits are
 * undone by reloading the asset from Resources, which RestoreMaterials does for every entry on
 * teardown or cache rebuild. Awake, InitOnce, Update and LateUpdate drive the lifecycle of the
 * single instance.
 */
using UnityEngine;
using System;

public partial class GlobalObj : MonoBehaviour
{

	public virtual void SetupFog(UnityEngine.Color _fogColor, UnityEngine.Vector2 _fogRange)
	{
		// An empty range (start equal to end) leaves fog untouched; otherwise the range is packed
		// into x and y of a Vector4 and passed to the per-material overload.
		if (_fogRange.x != _fogRange.y)
		{
			Vector4 shaderParam = default(Vector4);
			shaderParam.x = _fogRange.x;
			shaderParam.y = _fogRange.y;
			shaderParam.z = 0;
			shaderParam.w = 0;
			for (int i = 0; i < matData.Length; i++)
			{
				SetupFog(_fogColor, shaderParam, matData[i].srcMat);
			}
		}
	}

	public virtual void SetupTexCache()
	{
		SetupPreProcessTex();
	}

	/// <summary>
	/// In RTT mode each entry restores its own materials; otherwise every source texture is
	/// reloaded from Resources so pixels edited in place return to their stored state.
	/// </summary>
	public virtual void RestoreMaterials()
	{
		if (texCache != null)
		{
			int index = 0;
			
			if (RTT_Process)
			{		
				for (index = 0; index < texCache.Length; index++)
				{
					texCache[index].RestoreMaterials();
				}
			}
			else
			{
				for (index = 0; index < texCache.Length; index++)
				{
					ReloadTex(index);
				}
			}
		}
	}

	public virtual void InitTexCache(int cacheLength)
	{

		// Restoring before replacing the array means no material is left pointing at a processed
		// texture whose cache entry is gone.
		if (texCache != null)
			RestoreMaterials();

		// A zero or negative length clears the cache to null rather than allocating an empty
		// array.
		if (cacheLength > 0)
			texCache = new PreProcessTexData[cacheLength];
		else
			texCache = null;
	}

	public virtual bool SetBias(string texName, float bias)
	{
		// Returns true when there is no cache or the texture is found; false only when a cache
		// exists and no entry's source has that name.
		if (texCache == null || texCache.Length <= 0)
			return true;
		
		for (int i = 0; i < texCache.Length; i++)
		{
			if (texCache[i] != null)
			{
				Texture texture = texCache[i].srcTexture;
				
				if (texture != null && texture.name == texName)
				{
					
					texture.mipMapBias = bias;
					return true;
				}
			}
		}
		
		return false;
	}


	public virtual void SetupPreProcessTex()
	{
		float timeStart = Util.GetCurrentMSec();
		int i;		
		int k;
		string maskPath = null;
		int cacheCount = 0;
		Texture2D tex = null;
		
		Texture2D lastTex = null;
		int r = 0;
		
		// The first pass counts distinct "_TGA" textures by comparing only with the previous one,
		// so materials sharing a texture must sit next to each other in matData for each run to
		// get a single entry.
		for (k = 0; k < matData.Length; k++)
		{
			tex = matData[k].srcMat.mainTexture as Texture2D;
			if (tex != null && tex != lastTex)
			{
				r = tex.name.IndexOf("_TGA");
				
				if (r >= 0)
				{
					lastTex = tex;
					cacheCount++;
				}
			}
		}		
		
		
		if (cacheCount <= 0)
			return;
		// The cache is only reallocated when the count changes, so entries built for the same
		// textures in an earlier call can be reused below.
		if (cacheCount != texCache.Length)
			InitTexCache(cacheCount);
		
		int cacheIndex = 0;
		
		tex = null;
		lastTex = null;
		
		for (k = 0; k < matData.Length; k++)
		{
			tex = matData[k].srcMat.mainTexture as Texture2D;
			if (tex != null)
			{
				r = tex.name.IndexOf("_TGA");
				
				if (r >= 0 && tex != lastTex)
				{
								
					// cacheIndex advances once per run, matching the count from the first pass.
					PreProcessTexData ppTexData = texCache[cacheIndex];
					
					//either reuse cache or compute a new one
					if ((ppTexData == null)
					    || (ppTexData.srcTexture == null)
					    || (ppTexData.srcTexture.name != tex.name)
					    || (ppTexData.materials == null))
					{
						if (ppTexData != null)
							ppTexData.RestoreMaterials();	
						
						
						ppTexData = new PreProcessTexData();
						ppTexData.srcTexture = tex;						

						
						// For a texture named "Rock_TGA", r is 4 and the mask is loaded from
						// "Masks/Rock_Mask".
						maskPath = "Masks/" + tex.name.Substring(0,r) + "_Mask";
						ppTexData.mask = Resources.Load(maskPath) as Texture2D;
						
						int matCount = 1;
						
						//count mats using this texture
						for (i = k+1; i < matData.Length; i++)
						{
							if (matData[i].srcMat.mainTexture == tex)
								matCount++;
							else
								break;
						}							
						
						//alloc and init mat ref array
						ppTexData.materials = new Material[matCount];
						for (i = 0; i < matCount; i++)
						{
							if (matData[k+i].srcMat.mainTexture == tex)
								ppTexData.materials[i] = matData[k+i].srcMat;
							else
								break;
						}
						
						
						// RTT mode allocates an ARGB32 render target the size of the source, with
						// mipmaps only if the source has more than one; CPU mode instead loads a
						// precomputed "TexData/<name>_TexData" asset that lists the pixels to
						// edit.
						if (RTT_Process)
						{
							//alloc tex
							ppTexData.targetTexture = new Texture2D(tex.width, tex.height, TextureFormat.ARGB32, (tex.mipmapCount > 1));
							ppTexData.targetTexture.name = tex.name;
							ppTexData.texData = null;
							ppTexData.EnableTargetTexture(true);
						}
						else
						{
							ppTexData.targetTexture = null;
							ppTexData.texData = Resources.Load("TexData/"+ tex.name + "_TexData") as TexData;
						}
							
						// clean means the source pixels are still unedited, so ProcessTexturesAux
						// need not reload before the first compute.
						ppTexData.clean = true;
						texCache[cacheIndex] = ppTexData;
						cacheIndex++;					
						
						// Skips the rest of the run; together with the loop's k++ this lands on
						// the first material after it.
						k += matCount - 1;
					}
					else
					{
						if (ppTexData != null)
						{
							ppTexData.EnableTargetTexture(true);	
							// A reused entry skips the same number of materials it recorded when
							// it was built.
							k += ppTexData.materials.Length - 1;
						}
						
						cacheIndex++;
					}
					lastTex = tex;
				}
			}
		}
		
		Debug.Log("SetupPreProcessTex: " + ((Util.GetCurrentMSec() - timeStart)/1000.0f));
	}

	/// <summary>
	/// The "_TGA" suffix is appended here, so callers pass the bare name; returns -1 when nothing
	/// matches.
	/// </summary>
	public virtual int FindTex(string tex)
	{
		tex += "_TGA";
		int i = 0;
		
		for (i = 0; i < texCache.Length; i ++)
		{
			if (texCache[i].srcTexture != null
			    &&	texCache[i].srcTexture.name == tex)
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Compares the twelve grading settings one by one, stopping at the first difference; true
	/// means the cached result is already up to date.
	/// </summary>
	public virtual bool CompareCachedTex(ProcessTexData tex, int i)
	{

		ProcessTexData cachedTex = (ProcessTexData)texCache[i];

		bool equal = tex.ambientColorFromRender == cachedTex.ambientColorFromRender;
		
		if (equal)
			equal = tex.ambientColor == cachedTex.ambientColor;
		if (equal)
			equal = tex.rimColor == cachedTex.rimColor;
		if (equal)
			equal = tex.minRim == cachedTex.minRim;
		if (equal)
			equal = tex.maxRim == cachedTex.maxRim;
		if (equal)
			equal = tex.rimFactor == cachedTex.rimFactor;
		if (equal)
			equal = tex.glowOffset == cachedTex.glowOffset;
		if (equal)
			equal = tex.colorR == cachedTex.colorR;
		if (equal)
			equal = tex.colorG == cachedTex.colorG;
		if (equal)
			equal = tex.colorB == cachedTex.colorB;
		if (equal)
			equal = tex.desaturation == cachedTex.desaturation;
		if (equal)
			equal = tex.blendColor == cachedTex.blendColor;	
		
				
		return equal;
	}

	/// <summary>
	/// Records the settings as those last applied to entry i, so the next CompareCachedTex can skip
	/// unchanged work; it returns false in every case.
	/// </summary>
	public virtual bool CopyCachedTex(ProcessTexData tex, int i)
	{
		texCache[i].ambientColorFromRender = tex.ambientColorFromRender;
		texCache[i].ambientColor = tex.ambientColor;
		texCache[i].rimColor = tex.rimColor;
		texCache[i].minRim = tex.minRim;
		texCache[i].maxRim = tex.maxRim;
		texCache[i].rimFactor = tex.rimFactor;
		texCache[i].glowOffset = tex.glowOffset;
		texCache[i].colorR = tex.colorR;
		texCache[i].colorG = tex.colorG;
		texCache[i].colorB = tex.colorB;
		texCache[i].desaturation = tex.desaturation;
		texCache[i].blendColor = tex.blendColor;
		
		return false;
	}

	public virtual void ClearTexCache()
	{
	}

	public virtual void ReloadTex(int index)
	{
		// The name is read before the asset is unloaded, because srcTexture is cleared right
		// after.
		string name = texCache[index].srcTexture.name;
		if (texCache[index].srcTexture)
			Resources.UnloadAsset(texCache[index].srcTexture);
		
		texCache[index].srcTexture = null;
		
		int i = 0;
		
		// Materials drop their reference before the reload and receive the fresh asset after it,
		// so no material keeps the unloaded texture.
		if (texCache[index].materials != null)
		{
			for (i = 0; i < texCache[index].materials.Length; i++)
			{
				if (texCache[index].materials[i])
					texCache[index].materials[i].mainTexture = null;
			}
		}
		
		texCache[index].srcTexture = Resources.Load("Textures/" + name) as Texture2D;
		
		if (texCache[index].materials != null)
		{
			for (i = 0; i < texCache[index].materials.Length; i++)
			{
				if (texCache[index].materials[i])
					texCache[index].materials[i].mainTexture = texCache[index].srcTexture;
			}
		}
	}

	/// <summary>
	/// Runs ComputeTex for one cache entry only when its settings differ from the last applied
	/// ones.
	/// </summary>
	void ProcessTexturesAux(ProcessTexData texData, int index)
	{
		if (!CompareCachedTex(texData, index))
		{
			// A dirty entry is reloaded first so the new settings are applied to the original
			// pixels rather than on top of an earlier result.
			if (!texCache[index].clean && texCache[index].srcTexture)
				ReloadTex(index);
			
			if (texCache[index].srcTexture)
				ComputeTex(texData, texCache[index].srcTexture, texCache[index].mask, texCache[index].texData);
				
			CopyCachedTex(texData, index);
			// Marks the entry dirty so RestoreMaterials or the next change knows to reload it.
			texCache[index].clean = false;
		}
		
	}

	public virtual void OnRTTComplete()
	{
	}

	public virtual void ProcessTextures(ProcessTexData mainProcessTexData, ProcessTexData[] srcTextures)
	{
		GlobalObj ref_this = this;
		int index = 0;
		int texIndex = 0;
		bool match = false;
		
		// In RTT mode the cache only tracks settings; pixel work is delegated to the RTT component
		// on the "RTT_Camera" child, which is activated only if some entry changed.
		if (RTT_Process)
		{		
			bool update = false;
			for (index = 0; index < texCache.Length; index++)
			{
				match = false;
				
				ProcessTexData swarmProcessTexData = null;
				// A source whose texName plus "_TGA" equals the cached texture's name overrides
				// the main settings for that entry.
				for (texIndex = 0; texIndex < srcTextures.Length; texIndex++)
				{
					swarmProcessTexData = srcTextures[texIndex];
					if (texCache[index].srcTexture != null
					    &&	texCache[index].srcTexture.name == (swarmProcessTexData.texName + "_TGA"))
					{
						match = true;
						if (!CompareCachedTex(swarmProcessTexData, index))
						{
							update = true;
							CopyCachedTex(swarmProcessTexData, index);
							break;
						}
					}
				}
				
				// Entries without a specific match take the main settings.
				if (!match)
				{
					if (!CompareCachedTex(mainProcessTexData, index))
						update = true;
					
					CopyCachedTex(mainProcessTexData, index);
				}
			}
			
			if (update)
			{
				Transform rttRef = transform.FindChild("RTT_Camera");
				if (rttRef)
				{
					rttRef.gameObject.SetActive(true);
					((Camera)rttRef.gameObject.camera).enabled = true;
					RTT rttCam = (RTT)rttRef.GetComponent(typeof(RTT));
					rttCam.Go(mainProcessTexData, srcTextures);
				}
			}
		}
		else
		{
			float timeStart = Util.GetCurrentMSec();
			
			
			// CPU path: each entry is processed immediately with its matching or main settings,
			// and the elapsed seconds are logged.
			for (index = 0; index < texCache.Length; index++)
			{
				match = false;
				for (texIndex = 0; texIndex < srcTextures.Length; texIndex++)
				{
					if (texCache[index].srcTexture != null
					    &&	texCache[index].srcTexture.name == (srcTextures[texIndex].texName + "_TGA"))
					{
						ref_this.ProcessTexturesAux(srcTextures[texIndex], index);
						match = true;
						break;
					}
				}
				
				if (!match)
				{
					ref_this.ProcessTexturesAux(mainProcessTexData, index);
				}
			}
			
			
			Debug.Log("Compute Tex. time: " + ((Util.GetCurrentMSec() - timeStart)/1000.0f));			
		}
	}

	public virtual void ComputeTex(ProcessTexData texIn, Texture2D srcTex, Texture2D maskTex, TexData texData)
	{
		// Only these uncompressed formats are edited; any other format is left untouched.
		if (srcTex.format == TextureFormat.ARGB32
		    ||	srcTex.format == TextureFormat.RGBA32
		    ||	srcTex.format == TextureFormat.RGB24
		    ||	srcTex.format == TextureFormat.Alpha8)
		{
			int texHeight = srcTex.height;
			int texWidth = srcTex.width;
		
			Color c1 = default(Color);
			float temp = 0;
			Color newC = default(Color);
			
			bool ambientColorFromRender = texIn.ambientColorFromRender;
			Color ambientColor = texIn.ambientColor;			
			// Either the scene ambient light or the supplied ambient colour is used as the tint.
			Color ambientLightColor = ambientColorFromRender ? RenderSettings.ambientLight : ambientColor; 
			
			float minRim = texIn.minRim;
			float maxRim = texIn.maxRim;
			float rimFactor = texIn.rimFactor;			
			
			float colorR = texIn.desaturation;
			
			
			Color blendColor = texIn.blendColor;
			float blendA = blendColor.a;
			// The rim colour is pre-scaled so only the lerp between minRim and maxRim varies per
			// pixel.
			Color rimColor = texIn.rimColor * rimFactor;
					
			// glowOffset is given as a fraction of the texture; for 512 pixels wide, 0.01 becomes
			// 5.12 pixels here and 2.56 at the next mip after halving below.
			Vector2 glowOffset = (Vector2)texIn.glowOffset;
			glowOffset.x *= texWidth;
			glowOffset.y *= texHeight;

			int i = 0;
			int j;
			int k;
			Color[] input = null;
			Color[] mask = null;
			Color[] output = new Color[texWidth * texHeight];
			int index = 0;
			Color mulC = default(Color);
			Vector2 processGlowOffset = default(Vector2);
			float rA = 0;
			int originalTexIndex;

			for (i = 0; i < srcTex.mipmapCount; i++)
			{			
				input = srcTex.GetPixels(i);	
				
				// With a TexData asset, the top mip copies input unchanged and edits only the
				// pixels listed in texData.index, with texData.mask holding the mask colour for
				// each listed pixel.
				if (texData && i == 0)
				{
					Array.Copy(input, output, input.Length);
					for (k = 0; k < texData.index.Length; k++)
					{
						index = (int)texData.index[k];
						
						c1 = input[index];
						
						//bw
						temp = (c1.r + c1.g + c1.b)/3.0f;
						c1.r = Mathf.Lerp(c1.r, temp, colorR); 
						c1.g = Mathf.Lerp(c1.g, temp, colorR); 
						c1.b = Mathf.Lerp(c1.b, temp, colorR); 
						
						//blend
						c1.r = Mathf.Lerp(c1.r, blendColor.r, blendA);
						c1.g = Mathf.Lerp(c1.g, blendColor.g, blendA);
						c1.b = Mathf.Lerp(c1.b, blendColor.b, blendA);
	

						
						// Splits the flat index into row and column; with width 256, index 1000 is
						// row 3, column 232.
						originalTexIndex = index/texWidth;
						j = index - originalTexIndex * texWidth;	
						
						// The glow sample is the alpha of the pixel shifted by glowOffset, clamped
						// to the texture edges.
						processGlowOffset = new Vector2 (Mathf.Clamp((float)(j + glowOffset.x), 0, texWidth-1), Mathf.Clamp((float)(originalTexIndex + glowOffset.y), 0, texHeight-1));
						
						int glowIndex = (int)processGlowOffset.y * texWidth + (int)processGlowOffset.x;
						
						newC = c1;
						temp = input[glowIndex].a;
						Color maskC = texData.mask[k];
						rA = maskC.r;
						// Mask red of 1 gives full ambient tint and full rim; for red 0, rA
						// becomes 1, the multiplier becomes white and the rim term vanishes.
						if (rA < 1)
						{
							rA = 1 - rA;
							mulC.r = Mathf.Lerp(ambientLightColor.r, 1, rA);
							mulC.g = Mathf.Lerp(ambientLightColor.g, 1, rA);
							mulC.b = Mathf.Lerp(ambientLightColor.b, 1, rA);
							mulC.a = Mathf.Lerp(ambientLightColor.b, 1, rA);
							
							c1 = (newC * mulC) + (rimColor*Mathf.Lerp(minRim, maxRim, temp)*maskC.r);
							
						}
						else
						{
							c1 = (newC * ambientLightColor) + (rimColor*Mathf.Lerp(minRim, maxRim, temp));						
						}
						
						// Alpha is always restored to the graded colour's alpha, so the tint and
						// rim never change transparency.
						c1 =  new Color(c1.r, c1.g, c1.b, newC.a);
	
						
						output[index] = c1;
					}
				}
				else
				{
					// Lower mips, and the top mip without TexData, process every pixel, reading
					// the matching mip of the mask texture when one exists.
					if (maskTex)
						mask = maskTex.GetPixels(i);
												
					bool validPrev = true;
					
					for (j = 0; j < texHeight; j++)
					{
						// Reset per row so the first pixel of each row is never skipped.
						validPrev = true;
						
						for (k = 0; k < texWidth; k++)
						{
							index = j * texWidth + k;
													
							c1 = input[index];
							// A transparent pixel is copied unchanged only when the pixel before
							// it ended transparent and its right, upper and lower neighbours are
							// transparent, so pixels bordering opaque ones are still graded.
							if (c1.a <= 0
							    && !validPrev
							    && !(k < texWidth-1 && input[j * texWidth + (k+1)].a > 0)
							    && !(j > 0 && input[(j-1) * texWidth + k].a > 0)
							    && !(j < texHeight - 1 && input[(j+1) * texWidth + k].a > 0))
							{
								output[index] = c1;
							}
							else
							{
								//bw
								temp = (c1.r + c1.g + c1.b)/3.0f;
								c1.r = Mathf.Lerp(c1.r, temp, colorR); 
								c1.g = Mathf.Lerp(c1.g, temp, colorR); 
								c1.b = Mathf.Lerp(c1.b, temp, colorR); 
								
								//blend
								c1.r = Mathf.Lerp(c1.r, blendColor.r, blendA);
								c1.g = Mathf.Lerp(c1.g, blendColor.g, blendA);
								c1.b = Mathf.Lerp(c1.b, blendColor.b, blendA);
												
								processGlowOffset = new Vector2 (Mathf.Clamp((float)(k + glowOffset.x), 0, texWidth-1), Mathf.Clamp((float)(j + glowOffset.y), 0, texHeight-1));
								int glowIndex = (int)processGlowOffset.y * texWidth + (int)processGlowOffset.x;
								
								newC = c1;
								temp = input[glowIndex].a;
								
								if (maskTex)
								{
									Color maskC = mask[index];
									rA = maskC.r;
									rA = 1 - rA;
									mulC.r = Mathf.Lerp(ambientLightColor.r, 1, rA);
									mulC.g = Mathf.Lerp(ambientLightColor.g, 1, rA);
									mulC.b = Mathf.Lerp(ambientLightColor.b, 1, rA);
									mulC.a = Mathf.Lerp(ambientLightColor.b, 1, rA);
									
									c1 = (newC * mulC) + (rimColor*Mathf.Lerp(minRim, maxRim, temp)*maskC.r);
									
								}
								else
								{
									c1 = (newC * ambientLightColor) + (rimColor*Mathf.Lerp(minRim, maxRim, temp));						
								}
								
								c1 = new Color(c1.r, c1.g, c1.b, newC.a);

								output[index] = c1;
							}
							
							validPrev = c1.a > 0;
						}
					}
				}
				
				
				srcTex.SetPixels(output, i);
				
				// Each mip halves the dimensions and the pixel offset so the glow keeps the same
				// relative position.
				texWidth /= 2;
				texHeight /= 2;
				glowOffset.x = glowOffset.x * 0.5f;
				glowOffset.y = glowOffset.y * 0.5f;
			}
			
			// Mipmaps are not regenerated because each level was written explicitly, and the
			// texture is made no longer readable, which is why a dirty entry is reloaded from
			// Resources before being processed again.
			srcTex.Apply(false, true);
		}
	}
	
	public static FX_Type GetDissapearType()
	{ 
		// Alternates between FX_DissapearA and the next enum value, as the counter cycles 0, 1, 0.
		FX_Type dissapearType = FX_Type.FX_DissapearA + dissapearCount;
		dissapearCount++;
		if (dissapearCount > 1)
			dissapearCount = 0;
		return dissapearType;
	}
	
	public static SwarmItem SpawnDissapearFX(Vector3 pos, Vector3 up, float size)
	{
		return SpawnDissapearFX(pos, up, size, Color.white);
	}
	
	public static SwarmItem SpawnDissapearFX(Vector3 pos, Vector3 up, float size, Color color)
	{
		// Returns null when the FX manager has no item to activate or its first child has no
		// ParticleSystem.
		SwarmItem newSwarmItem = instance.mgr[(int)GlobalMgrType.FX_MGR].ActivateItem((int)GetDissapearType());
		
		if (newSwarmItem)
		{
			newSwarmItem.transform.position = pos;
			newSwarmItem.transform.up = up;
			ParticleSystem ps = (ParticleSystem)newSwarmItem.transform.GetChild(0).gameObject.GetComponent(typeof(ParticleSystem));
			if (ps)
			{
				ps.startSize = size;
				// The particle colour is the scene's main ambient colour multiplied by the given
				// colour, white by default.
				ps.startColor = SceneDefs.instance.mainProcessTexData.ambientColor * color;
				return newSwarmItem;
			}
		}
		
		return null;
	}
	
	public virtual void Awake()
	{
		// Counts the time since lastResume as already elapsed.
		accumulatedTime = Time.realtimeSinceStartup - lastResume;//we take into account the time away
		
		if (cheatsEnabled)
			InitCheats();
		
		Application.targetFrameRate = 60;
		
		//assume touch is enabled unless we have a mouse attached with no touchscreen
		touchInput = true;

		// Only the first instance registers itself, survives scene loads and runs InitOnce; later
		// copies tear down their children and remove this component.
		if (instance)//already exists
		{
			Util.DestroyOffspring(gameObject);
			Destroy(this);
		} 
		else //first time
		{
			instance = this;
			Util.RecursiveDontDestroyOnLoad(transform);
			InitOnce();
		}
	}

	public virtual void InitIAP()
	{
		if (IAP.PurchasesAvailable())
		{
			IAP script = (IAP)gameObject.GetComponent(typeof(IAP));
			if (script == null)
				gameObject.AddComponent(typeof(IAP));
		}
	}
	
	public virtual void InitOnce()
	{
		InitMusic();
		Umeng.Analytics.StartWithAppKeyAndChannelId("UMENG_APP_KEY", "Example Channel");
		
		bgMusicPlaying = UtilPlugin.IsMusicPlaying();
		Debug.Log("\nMusic playing: " + bgMusicPlaying + "\n");
		audioListener = (AudioListener)gameObject.GetComponent(typeof(AudioListener));

		FlurryAgent.Instance.StartSession(FLURRY_API);
		UpsightMgr.Init(true);
		KontagentInit();
		
		// Profile loading and authentication only happen when the const data prefab instantiates;
		// it is parented here and kept inactive.
		GameObject constData = (GameObject)GameObject.Instantiate(constDataPrefab);
		if (constData)
		{
			ProfileLoad();

			SaveData.instance.AuthenticateUser();

			constData.transform.parent = transform;
			constData.gameObject.SetActive(false);
			
			// Physical width in inches is pixels divided by dpi, falling back to Android display
			// metrics when dpi is unknown; 1080 pixels at 420 dpi gives about 2.6, so small screen
			// mode is on below 5.5.
			float width = (Screen.dpi <= 0) ? 0 : Screen.width / Screen.dpi;

			if (width <= 0 && DisplayMetricsAndroid.DensityDPI > 0)
				width = DisplayMetricsAndroid.WidthPixels / DisplayMetricsAndroid.DensityDPI;
		
			ConstData.instance.SetSmallScreenMode(width < 5.5f);
			
			Debug.Log("Device physical width: " + width + " inches");
			
		}
		
		InitIAP();
		
		if (IAP.instance != null)
			IAP.instance.Init();
		
		// Layer indices are looked up once by name and cached for later physics and rendering
		// checks.
		groundLayer = LayerMask.NameToLayer("Ground");
		vehicleLayer = LayerMask.NameToLayer("Vehicle");
		destroyedVehicleLayer = LayerMask.NameToLayer("DestroyedVehicle");
		barricadeLayer = LayerMask.NameToLayer("Barricade");
		charactersLayer = LayerMask.NameToLayer("Characters");
		handlesLayer = LayerMask.NameToLayer("Handles");
		debrisLayer = LayerMask.NameToLayer("Debris");
		projectilesLayer = LayerMask.NameToLayer("Projectiles");
		subProjectilesLayer = LayerMask.NameToLayer("SubProjectile");
		itemsLayer = LayerMask.NameToLayer("Items");
		boxLayer = LayerMask.NameToLayer("Box");
		slingshotAreaLayer = LayerMask.NameToLayer("SlingshotArea");
		wallLayer = LayerMask.NameToLayer("Wall");
		hudLayer = LayerMask.NameToLayer("HUD");
		hudHandleLayer = LayerMask.NameToLayer("HUD_Handle");
		menuButtonLayer = LayerMask.NameToLayer("MenuButton");
		dialogButtonLayer = LayerMask.NameToLayer("DialogButton");
		
		SetupPools();
		InitSpecialEvent();
		
		// The HUD is built from the screen's aspect ratio only if no HUD camera exists yet, and
		// starts disabled.
		if (currentHudCam == null)
		{
			Debug.Log("Initializing hud with width: " + Screen.currentResolution.width + " height: " + Screen.currentResolution.height + " Aspect: " + ((float)Screen.currentResolution.width/Screen.currentResolution.height));
			instance.InitHUD((float)Screen.currentResolution.width/Screen.currentResolution.height);
			SetHudMode(HudMode.HUD_DISABLED);
		}
		
	}

	public virtual void OnSceneReady()
	{
		InitTrophies();
	}

	public virtual void OnSave()
	{
		if (SceneDefs.instance != null)
			SceneDefs.instance.OnSave();
		if (SaveData.instance != null)
			SaveData.instance.Save();		
	}

	public virtual void ProfileLoad()
	{
		// Save data must be loaded before the language and current profile are read from it.
		SaveData.instance.Load();
		LocMgr.LoadLanguage(SaveData.instance.GetLanguage());
		currentProfile = SaveData.instance.CurrentProfile();
		EnableAudio(currentProfile.AudioEnabled());
	}
	
	/// <summary>
	/// The first matching token wins, so a name containing several tokens gets the earliest one's
	/// queue. Returns 0 for "NoRQ" and -1 for no token; SetupMaterials applies only positive
	/// values, so both leave the queue unchanged.
	/// </summary>
	public virtual int MatName2Queue(Material mat)
	{
		if (mat.name.Contains("CharLayer"))
			return LayerDefs.g_RenderLayerQueue[2];
		if (mat.name.Contains("FGLayer"))
			return LayerDefs.g_RenderLayerQueue[0];
		if (mat.name.Contains("FG2Layer"))
			return LayerDefs.g_RenderLayerQueue[1];
		if (mat.name.Contains("BGLayer"))
			return LayerDefs.g_RenderLayerQueue[4];
		if (mat.name.Contains("FlyingPropLayer"))
			return LayerDefs.g_RenderLayerQueue[3];
		if (mat.name.Contains("Overlay"))
			return 4000;
		if (mat.name.Contains("Dialog"))
			return 4100;
		if (mat.name.Contains("NoRQ"))
			return 0;
			
		return -1;
	}

	public virtual void SetupMaterials(Material[] matArray)
	{
		Shader clothShadowShader = Shader.Find("viking/animated/cloth_shadow");
		
		matData = new MatData[matArray.Length];
		
		int i;
		
		for (i = 0; i < matData.Length; i++)
		{
			matData[i] = new MatData();
			matData[i].srcMat = matArray[i] as Material;
			if (matData[i].srcMat)
			{
				int queue = MatName2Queue(matData[i].srcMat);
				if (queue > 0 && queue != matData[i].srcMat.renderQueue)
					matData[i].srcMat.renderQueue = queue;
				
				if (matData[i].srcMat.name.Contains("EnvTint"))
					matData[i].srcMat.SetColor("_EnvTint", RenderSettings.ambientLight);

				// Cloth shadow materials are collected until clothMat is full; clothMatCount is
				// not reset here, so later calls append after earlier ones.
				if (clothMatCount < clothMat.Length && matData[i].srcMat.shader == clothShadowShader)
					clothMat[clothMatCount++] = matData[i].srcMat;
			}

			matData[i].fadeMat = null;
		}
	}
	
	public virtual void OnDestroy()
	{
		StopMusic();
		DestroyDropDownShopButton();
		
		UnloadBundle();
		
		// Only the registered instance saves and restores materials, so a duplicate destroyed in
		// Awake leaves shared state alone.
		if (instance == this)
		{
			OnSave();
			RestoreMaterials();
			
			instance = null;		
		}
	}
	
	public virtual void Start()
	{
		if (LoadingScreen.instance && LoadingScreen.instance.GetAlpha() > 0)
			LoadingScreen.instance.FadeOut();
	}
	
	public virtual void SetupPools()
	{
		Transform animMgr = transform.Find("AnimMgr");
		if (animMgr)
		{
			vikingAnimMgr = animMgr.Find("VikingAnimMgr").gameObject;
			vikingCatapultAnimMgr = animMgr.Find("VikingCatapultAnimMgr").gameObject;
		}


		//BEGIN SWARM STUFF
		float timeStart = Util.GetCurrentMSec();
		
		int i;
		// Every manager is looked up, then all are initialized before any preallocates.
		for (i = 0; i < (int)GlobalMgrType.MGR_COUNT; i++)
			mgr[i] = (SwarmItemManager)((GameObject.Find(mgrName[i]))).GetComponent(typeof(SwarmItemManager));

		for (i = 0; i < (int)GlobalMgrType.MGR_COUNT; i++)
			mgr[i].Initialize(0);
		
		for (i = 0; i < (int)GlobalMgrType.MGR_COUNT; i++)
			mgr[i].PreAllocate(1);
		
		Debug.Log("\n\n\nGlobalObj mgr initialize time: " + ((Util.GetCurrentMSec() - timeStart)/1000.0f) + "\n\n\n");
	}


	public virtual void Update()
	{
		// timeSpeed is applied every frame, so setting Time.timeScale elsewhere lasts only until
		// the next Update.
		Time.timeScale = timeSpeed;
		frameCount++;
		
		UpdateMusic();
		DropDownMenuUpdate();
		UpdateHudButtonMgr();
		UpdateHighlightMeshMgr();
		
		InGameHudLayerUpdate();

		if (mgrUpdate)
		{
			for (int i = 0; i < (int)GlobalMgrType.MGR_COUNT; i++)
				mgr[i].FrameUpdate();
		}
	}
	
	public virtual void DisableBackButton(bool b)
	{
		backButtonDisabled = b;
	}

	public virtual void ProcessBackButton()
	{
		backButtonPressedOnFrame = Time.frameCount;	
	}
	
	public virtual bool BackButtonPressed()
	{
		// Escape counts only when not disabled and not already consumed this frame; after
		// ProcessBackButton in frame 120, the same frame reports false.
		return (!backButtonDisabled) && (backButtonPressedOnFrame != Time.frameCount) && Input.GetKeyDown(KeyCode.Escape);
	}
	
	
	public virtual void LateUpdate()
	{
		// Only the dynamic prop manager gets a late update.
		mgr[(int)GlobalMgrType.DYNPROP_MGR].FrameLateUpdate();
	}

}
