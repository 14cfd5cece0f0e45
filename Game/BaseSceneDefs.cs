/// <summary>
/// Runs a scene's weather. It collects the materials that use the animated grass shaders and feeds
/// them a wind vector and frequency scale, and it switches a wind particle emitter, a rain particle
/// emitter and a rain animation between preset wind types and rain strengths. Start finds the wind
/// and rain objects, sets the render queues of the environment layers, schedules InitializeWind a
/// quarter second later and hooks up the storm data; Update then advances the wind and rain
/// schedules and the storm each frame. Each numeric weather value blends toward its target in its
/// own named coroutine using SmoothStep, so the values fade independently. Materials instanced
/// through Renderer.material are tracked and destroyed in OnDestroy.
/// </summary>
[System.Serializable]
public class BaseSceneDefs : UnityEngine.MonoBehaviour {
	[UnityEngine.HideInInspector]
	public UnityEngine.GameObject sky;
	/// <summary>
	/// Opposite corners of the visible area projected onto the z = 0 plane, filled by ComputeMinMax
	/// or the inspector; PlaceWindEmmiter reads their x and y to park the wind emitter just outside
	/// the view.
	/// </summary>
	public UnityEngine.Vector3 vMaxScene;
	public UnityEngine.Vector3 vMinScene;
	/// <summary>
	/// Written to every collected wind material as _FrequencyScale. SetWind(Vector4, float) passes
	/// the current value back in, so a direction-only change leaves the frequency as it is.
	/// </summary>
	private float windFrequencyScale = 0.5f;
	/// <summary>
	/// Written whole to every collected wind material as _Wind whenever any one of its four
	/// components changes.
	/// </summary>
	private UnityEngine.Vector4 windDir = new UnityEngine.Vector4(1, 0, 1, 0);
	[UnityEngine.HideInInspector]
	public float windForce;
	/// <summary>
	/// Start value, target and duration of each running blend, captured by the matching Change
	/// method just before it starts its coroutine; the coroutine reads them every frame, which is
	/// why each Change method stops the old coroutine before overwriting them.
	/// </summary>
	private float fromWindFrequencyScale = 0.5f;
	private UnityEngine.Vector4 fromWindDir = new UnityEngine.Vector4(0, 0, 0, 0);
	private float fromWindForce;
	private float targetWindFrequencyScale = 0.5f;
	private UnityEngine.Vector4 targetWindDir = new UnityEngine.Vector4(0, 0, 0, 0);
	private float targetWindForce;
	private float targetWindFrequencyScaleTime;
	/// <summary>
	/// Holds one blend duration per wind component rather than a direction, so x, y, z and w can
	/// each blend over their own time.
	/// </summary>
	private UnityEngine.Vector4 targetWindDirTime = new UnityEngine.Vector4(0, 0, 0, 0);
	private float targetWindForceTime;
	/// <summary>
	/// When set, Start hands it to GlobalObj.instance.DisableTargetTex before anything else runs.
	/// </summary>
	public UnityEngine.Texture2D restoreTex;
	/// <summary>
	/// Computes the visible scene rectangle from the camera on this object and projects its corners
	/// onto the z = 0 plane. Nothing happens if this object has no camera.
	/// </summary>
	public virtual void  ComputeMinMax () {
		UnityEngine.Camera camera = gameObject.camera;
		if (camera != null) {
			// Degrees to radians (pi / 180), because Mathf.Tan works in radians.
			float fieldOfView = camera.fieldOfView * 0.017453292f;
			// Horizontal field of view from the vertical one: with 60 degrees and a 16:9 aspect,
			// tan(30°) = 0.577, times 1.778 gives 1.026, and twice its arctangent is about 91.5
			// degrees.
			float horizontalFov = 2 * UnityEngine.Mathf.Atan(UnityEngine.Mathf.Tan(fieldOfView * 0.5f) * camera.aspect);
			UnityEngine.Vector3 camPos = camera.transform.position;
			// The camera's distance to z = 0 is taken as |z|, so the centre point below lands on
			// that plane only when the camera looks straight along the z axis.
			float distance = UnityEngine.Mathf.Abs(camPos.z);
			// Half extents at that distance: at z = -20 with the angles above, half the height is
			// 20 × 0.577 = 11.5 and half the width is 20 × 1.026 = 20.5.
			float maxScenewidth = distance * UnityEngine.Mathf.Tan(horizontalFov * 0.5f);
			float maxSceneHeight = distance * UnityEngine.Mathf.Tan(fieldOfView * 0.5f);
			UnityEngine.Vector3 point = camPos + camera.transform.forward * distance;
			UnityEngine.Vector3 maxScenePoint = point + camera.transform.up * maxSceneHeight;
			UnityEngine.Vector3 minScenePoint = point - camera.transform.up * maxSceneHeight;
			// The corners are top-right and bottom-left of the view rectangle, built along the
			// camera's own up and right axes so that a tilted camera still gets matching corners.
			vMaxScene = maxScenePoint + camera.transform.right * maxScenewidth;
			vMinScene = minScenePoint - camera.transform.right * maxScenewidth;
			float distanceFromPlane = 10000f;
			// A plane through the origin with a normal of -z. Each corner is re-projected along
			// its ray from the camera so that a tilted camera still yields points that lie on z =
			// 0.
			UnityEngine.Plane plane = new UnityEngine.Plane(new UnityEngine.Vector3(0, 0, -1), new UnityEngine.Vector3(0, 0, 0));
			UnityEngine.Ray ray = default(UnityEngine.Ray);
			ray = new UnityEngine.Ray(camPos, vMaxScene - camPos);
			// Raycast fails when the ray runs parallel to the plane or away from it; the corner
			// then keeps its unprojected frustum position.
			if (plane.Raycast(ray, out distanceFromPlane)) {
				vMaxScene = ray.GetPoint(distanceFromPlane);
			}
			ray = new UnityEngine.Ray(camPos, vMinScene - camPos);
			if (plane.Raycast(ray, out distanceFromPlane)) {
				vMinScene = ray.GetPoint(distanceFromPlane);
			}
		}
	}
	/// <summary>
	/// Releases what this component created: the wind emitter's material and object, then every
	/// material instanced by SetupEnvRenderQueue.
	/// </summary>
	public virtual void  OnDestroy () {
		if (windEmmiter) {
			// DestroyImmediate is used on the material and Destroy on the object. The emitter
			// reference is cleared so no later call touches the destroyed object.
			UnityEngine.Object.DestroyImmediate(windEmmiter.renderer.material);
			UnityEngine.Object.Destroy(windEmmiter.gameObject);
			windEmmiter = null;
		}
		DestroyInstancedMaterials();
	}
	/// <summary>
	/// Sets up the scene once. InitializeWind is deferred by Invoke, and SetupEnvRenderQueue runs
	/// before the sky lookup so that a sky found in BG_Far takes priority over Util.GetStorm.
	/// </summary>
	public virtual void  Start () {
		if (restoreTex != null) {
			GlobalObj.instance.DisableTargetTex(restoreTex);
		}
		UnityEngine.GameObject wind = Util.GetWind();
		if (wind) {
			// Only the first ParticleSystem in the wind object's hierarchy is used.
			windEmmiter = ((UnityEngine.ParticleSystem) wind.GetComponentInChildren(typeof(UnityEngine.ParticleSystem)));
		}
		if (windEmmiter) {
			SetupWindEmmiterOnce();
			// Emission is switched off until ForceWindType picks a wind type that needs it.
			windEmmiter.enableEmission = false;
		}
		// Runs 0.25 seconds later, so the wind materials are collected and the first wind type is
		// applied after other objects have had their own Start.
		Invoke("InitializeWind", 0.25f);
		UnityEngine.GameObject rain = Util.GetRain();
		if (rain) {
			// rainEmmiter and rainAnim both come from the same rain object. ForceWindType checks
			// only rainAnim before it writes rainEmmiter.startLifetime, so both are expected to be
			// present together.
			rainEmmiter = ((UnityEngine.ParticleSystem) rain.GetComponentInChildren(typeof(UnityEngine.ParticleSystem)));
			rainAnim = rain.animation;
			// Starts in the no-wind pose; ForceWindType later cross-fades to the clip that matches
			// the chosen wind type.
			rainAnim.Play("Rain_NoWind");
			InitializeRain();
		}
		SetupEnvRenderQueue();
		if (sky == null) {
			sky = Util.GetStorm();
		}
		if (sky != null) {
			stormData.Init(sky);
		}
	}
	/// <summary>
	/// Advances the wind and rain schedules, then the storm. stormData is created at field
	/// initialisation, so UpdateStorm runs every frame even if Init was skipped for lack of a sky.
	/// </summary>
	public virtual void  Update () {
		UpdateWind();
		UpdateRain();
		if (!Boo.Lang.Runtime.RuntimeServices.EqualityOperator(stormData, null)) {
			stormData.UpdateStorm();
		}
	}
	/// <summary>
	/// Editor context-menu entry that rebuilds the wind material list from the four grass shaders.
	/// Shader.Find returns null for a shader that is not available, and those slots are skipped
	/// later.
	/// </summary>
	[UnityEngine.ContextMenu("InitializeWindMaterial now")]
	public virtual void initializeWindMaterialNow () {
		UnityEngine.Shader[] shader = new UnityEngine.Shader[4];
		shader[0] = UnityEngine.Shader.Find("viking/animated/grass");
		shader[1] = UnityEngine.Shader.Find("viking/animated/grass_autumn");
		shader[2] = UnityEngine.Shader.Find("viking/animated/grass_color_blend");
		shader[3] = UnityEngine.Shader.Find("viking/animated/fog/fog_grass");
		initializeWindMaterialNow(shader);
	}
	/// <summary>
	/// Two passes: count the matching renderers under Environment and Fortress, allocate an array
	/// of exactly that size, then fill it. If the count is zero, the old array and its contents
	/// stay in place and windMaterialCount stays 0.
	/// </summary>
	public virtual void  initializeWindMaterialNow (UnityEngine.Shader[] targetShader) {
		{
			windMaterialCount = 0;
			windMaterialCount += ComputeMaterialsUsingShader(UnityEngine.GameObject.Find("Environment"), targetShader);
			windMaterialCount += ComputeMaterialsUsingShader(UnityEngine.GameObject.Find("Fortress"), targetShader);
			if (windMaterialCount > 0) {
				windMaterial = new UnityEngine.Material[windMaterialCount];
				// Reset so the fill pass writes from index 0. The fill pass skips disabled
				// renderers, so the array can end up with trailing null slots, which
				// UpdateWindDirMat skips.
				windMaterialCount = 0;
				initializeWindMaterial(targetShader);
			}
		}
	}
	/// <summary>
	/// Appends to the current windMaterial array at windMaterialCount without recounting; matches
	/// that don't fit are dropped by AddAllMaterialsUsingShader.
	/// </summary>
	public virtual void  initializeWindMaterial () {
		UnityEngine.Shader[] shader = new UnityEngine.Shader[4];
		shader[0] = UnityEngine.Shader.Find("viking/animated/grass");
		shader[1] = UnityEngine.Shader.Find("viking/animated/grass_autumn");
		shader[2] = UnityEngine.Shader.Find("viking/animated/grass_color_blend");
		shader[3] = UnityEngine.Shader.Find("viking/animated/fog/fog_grass");
		initializeWindMaterial(shader);
	}
	public virtual void  initializeWindMaterial (UnityEngine.Shader[] targetShader) {
		windMaterialCount += AddAllMaterialsUsingShader(UnityEngine.GameObject.Find("Environment"), windMaterial, windMaterialCount, targetShader);
		windMaterialCount += AddAllMaterialsUsingShader(UnityEngine.GameObject.Find("Fortress"), windMaterial, windMaterialCount, targetShader);
	}
	/// <summary>
	/// Counts renderers under go, including go itself, whose shared material uses any of the target
	/// shaders. Only the first shared material of each renderer is checked. A null go gives 0, and
	/// a material shared by two renderers is counted twice.
	/// </summary>
	public static int ComputeMaterialsUsingShader (UnityEngine.GameObject go, UnityEngine.Shader[] targetShader) {
		{
			int totalMaterials = 0;
			if (go) {
				UnityEngine.Component[] Renderers = go.GetComponentsInChildren(typeof(UnityEngine.Renderer));
				int i = 0;
				int j = 0;
				for (i = 0; i < Renderers.Length; i += 1) {
					UnityEngine.Renderer curRenderer = Renderers[i] as UnityEngine.Renderer;
					UnityEngine.Material curMaterial = curRenderer.sharedMaterial;
					if (curMaterial) {
						for (j = 0; j < targetShader.Length; j += 1) {
							// Null entries from a failed Shader.Find are skipped.
							if (targetShader[j]) {
								if (curMaterial.shader == targetShader[j]) {
									totalMaterials += 1;
									// Stops after the first match so a shader listed twice still
									// counts its renderer once.
									break;
								}
							}
						}
					}
				}
			}
			return totalMaterials;
		}
	}
	/// <summary>
	/// Writes matching shared materials into materialList starting at materialListOffset and
	/// returns how many it wrote. Unlike the counting pass it ignores disabled renderers.
	/// </summary>
	public static int AddAllMaterialsUsingShader (UnityEngine.GameObject go, UnityEngine.Material[] materialList, int materialListOffset, UnityEngine.Shader[] targetShader) {
		{
			int count = 0;
			int i = 0;
			int j = 0;
			if (go) {
				UnityEngine.Component[] renderers = go.GetComponentsInChildren(typeof(UnityEngine.Renderer));
				for (i = 0; i < renderers.Length; i += 1) {
					UnityEngine.Renderer curRenderer = renderers[i] as UnityEngine.Renderer;
					if (curRenderer.enabled) {
						UnityEngine.Material curMaterial = curRenderer.sharedMaterial;
						if (curMaterial) {
							for (j = 0; j < targetShader.Length; j += 1) {
								if (targetShader[j]) {
									if (curMaterial.shader == targetShader[j]) {
										// Stops as soon as the list is full and returns what was
										// written so far, so the caller's running total never
										// points past the array.
										if ((materialListOffset + count) >= materialList.Length) {
											return count;
										}
										materialList[materialListOffset + count] = curMaterial;
										count += 1;
										break;
									}
								}
							}
						}
					}
				}
			}
			return count;
		}
	}
	/// <summary>
	/// Changes only the direction and keeps the current frequency scale; every component blends
	/// over the same windTime.
	/// </summary>
	public virtual void  SetWind (UnityEngine.Vector4 _windDir, float windTime) {
		SetWind(_windDir, windFrequencyScale, windTime);
	}
	/// <summary>
	/// Starts up to five independent blends, one per direction component plus frequency. Components
	/// that already hold their target are left alone, and any blend still running on them carries
	/// on.
	/// </summary>
	public virtual void  SetWind (UnityEngine.Vector4 _windDir, float _frequencyScale, float windTime) {
		ChangeWindDirX(_windDir.x, windTime);
		ChangeWindDirY(_windDir.y, windTime);
		ChangeWindDirZ(_windDir.z, windTime);
		ChangeWindDirW(_windDir.w, windTime);
		ChangeWindFrequencyScale(_frequencyScale, windTime);
	}
	/// <summary>
	/// Blends windForce to newValue over windTime seconds; a time of zero or less applies the value
	/// at once. The check is against the current value, not against the target of a blend already
	/// running.
	/// </summary>
	public virtual void  ChangeWindForce (float newValue, float windTime) {
		if (windForce != newValue) {
			// StopCoroutine by name only stops coroutines that were started by name, so this
			// one is started by name as well.
			StopCoroutine("DoChangeWindForce");
			// Any blend still in flight has already been stopped above, so the instant set is
			// final.
			if (windTime <= 0) {
				SetWindForce(newValue);
			} else {
				fromWindForce = windForce;
				targetWindForce = newValue;
				targetWindForceTime = windTime;
				StartCoroutine("DoChangeWindForce");
			}
		}
	}
	/// <summary>
	/// Each frame sets the SmoothStep of from→target at time / duration. From 0 to 5 over 2 s, the
	/// value is 0.78 at 0.5 s (t = 0.25 gives 0.156) and 2.5 at 1 s. The loop yields once per
	/// frame.
	/// </summary>
	public virtual System.Collections.IEnumerator  DoChangeWindForce () {
		{
			float time = 0f;
			while (time < targetWindForceTime) {
				SetWindForce(UnityEngine.Mathf.SmoothStep(fromWindForce, targetWindForce, time / targetWindForceTime));
				time += UnityEngine.Time.deltaTime;
				yield return null;
			}
			// The loop ends when time reaches the duration and never evaluates t = 1, so the exact
			// target is set here.
			SetWindForce(targetWindForce);
		}
	}
	/// <summary>
	/// Set skips an unchanged value; Force always writes. The same pattern is repeated for each
	/// wind direction component and for the frequency scale.
	/// </summary>
	public virtual void  SetWindForce (float newValue) {
		if (newValue != windForce) {
			ForceWindForce(newValue);
		}
	}
	public virtual void  ForceWindForce (float newValue) {
		windForce = newValue;
	}
	/// <summary>
	/// Same blend scheme as ChangeWindForce for the x component, with its own coroutine name so the
	/// other components keep blending.
	/// </summary>
	public virtual void  ChangeWindDirX (float newValue, float windTime) {
		if (windDir.x != newValue) {
			StopCoroutine("DoChangeWindDirX");
			if (windTime <= 0) {
				SetWindDirX(newValue);
			} else {
				fromWindDir.x = windDir.x;
				targetWindDir.x = newValue;
				targetWindDirTime.x = windTime;
				StartCoroutine("DoChangeWindDirX");
			}
		}
	}
	public virtual System.Collections.IEnumerator  DoChangeWindDirX () {
		{
			float time = 0f;
			while (time < targetWindDirTime.x) {
				SetWindDirX(UnityEngine.Mathf.SmoothStep(fromWindDir.x, targetWindDir.x, time / targetWindDirTime.x));
				time += UnityEngine.Time.deltaTime;
				yield return null;
			}
			SetWindDirX(targetWindDir.x);
		}
	}
	public virtual void  SetWindDirX (float newValue) {
		if (newValue != windDir.x) {
			ForceWinDirX(newValue);
		}
	}
	/// <summary>
	/// Each write pushes the whole windDir vector to every wind material, so four components
	/// blending at once cause four pushes per frame.
	/// </summary>
	public virtual void  ForceWinDirX (float newValue) {
		windDir.x = newValue;
		UpdateWindDirMat();
	}
	/// <summary>
	/// Mirror of ChangeWindDirX for the y component.
	/// </summary>
	public virtual void  ChangeWindDirY (float newValue, float windTime) {
		if (windDir.y != newValue) {
			StopCoroutine("DoChangeWindDirY");
			if (windTime <= 0) {
				SetWindDirY(newValue);
			} else {
				fromWindDir.y = windDir.y;
				targetWindDir.y = newValue;
				targetWindDirTime.y = windTime;
				StartCoroutine("DoChangeWindDirY");
			}
		}
	}
	public virtual System.Collections.IEnumerator  DoChangeWindDirY () {
		{
			float time = 0f;
			while (time < targetWindDirTime.y) {
				SetWindDirY(UnityEngine.Mathf.SmoothStep(fromWindDir.y, targetWindDir.y, time / targetWindDirTime.y));
				time += UnityEngine.Time.deltaTime;
				yield return null;
			}
			SetWindDirY(targetWindDir.y);
		}
	}
	public virtual void  SetWindDirY (float newValue) {
		if (newValue != windDir.y) {
			ForceWinDirY(newValue);
		}
	}
	public virtual void  ForceWinDirY (float newValue) {
		windDir.y = newValue;
		UpdateWindDirMat();
	}
	/// <summary>
	/// Mirror of ChangeWindDirX for the z component.
	/// </summary>
	public virtual void  ChangeWindDirZ (float newValue, float windTime) {
		if (windDir.z != newValue) {
			StopCoroutine("DoChangeWindDirZ");
			if (windTime <= 0) {
				SetWindDirZ(newValue);
			} else {
				fromWindDir.z = windDir.z;
				targetWindDir.z = newValue;
				targetWindDirTime.z = windTime;
				StartCoroutine("DoChangeWindDirZ");
			}
		}
	}
	public virtual System.Collections.IEnumerator  DoChangeWindDirZ () {
		{
			float time = 0f;
			while (time < targetWindDirTime.z) {
				SetWindDirZ(UnityEngine.Mathf.SmoothStep(fromWindDir.z, targetWindDir.z, time / targetWindDirTime.z));
				time += UnityEngine.Time.deltaTime;
				yield return null;
			}
			SetWindDirZ(targetWindDir.z);
		}
	}
	public virtual void  SetWindDirZ (float newValue) {
		if (newValue != windDir.z) {
			ForceWinDirZ(newValue);
		}
	}
	public virtual void  ForceWinDirZ (float newValue) {
		windDir.z = newValue;
		UpdateWindDirMat();
	}
	/// <summary>
	/// Mirror of ChangeWindDirX for the w component.
	/// </summary>
	public virtual void  ChangeWindDirW (float newValue, float windTime) {
		if (windDir.w != newValue) {
			StopCoroutine("DoChangeWindDirW");
			if (windTime <= 0) {
				SetWindDirW(newValue);
			} else {
				fromWindDir.w = windDir.w;
				targetWindDir.w = newValue;
				targetWindDirTime.w = windTime;
				StartCoroutine("DoChangeWindDirW");
			}
		}
	}
	public virtual System.Collections.IEnumerator  DoChangeWindDirW () {
		{
			float time = 0f;
			while (time < targetWindDirTime.w) {
				SetWindDirW(UnityEngine.Mathf.SmoothStep(fromWindDir.w, targetWindDir.w, time / targetWindDirTime.w));
				time += UnityEngine.Time.deltaTime;
				yield return null;
			}
			SetWindDirW(targetWindDir.w);
		}
	}
	public virtual void  SetWindDirW (float newValue) {
		if (newValue != windDir.w) {
			ForceWinDirW(newValue);
		}
	}
	public virtual void  ForceWinDirW (float newValue) {
		windDir.w = newValue;
		UpdateWindDirMat();
	}
	/// <summary>
	/// Mirror of ChangeWindForce for the frequency scale; its Force method also updates the
	/// materials.
	/// </summary>
	public virtual void  ChangeWindFrequencyScale (float newValue, float windTime) {
		if (windFrequencyScale != newValue) {
			StopCoroutine("DoChangeWindFrequencyScale");
			if (windTime <= 0) {
				SetWindFrequencyScale(newValue);
			} else {
				fromWindFrequencyScale = windFrequencyScale;
				targetWindFrequencyScale = newValue;
				targetWindFrequencyScaleTime = windTime;
				StartCoroutine("DoChangeWindFrequencyScale");
			}
		}
	}
	public virtual System.Collections.IEnumerator  DoChangeWindFrequencyScale () {
		{
			float time = 0f;
			while (time < targetWindFrequencyScaleTime) {
				SetWindFrequencyScale(UnityEngine.Mathf.SmoothStep(fromWindFrequencyScale, targetWindFrequencyScale, time / targetWindFrequencyScaleTime));
				time += UnityEngine.Time.deltaTime;
				yield return null;
			}
			SetWindFrequencyScale(targetWindFrequencyScale);
		}
	}
	public virtual void  SetWindFrequencyScale (float newValue) {
		if (newValue != windFrequencyScale) {
			ForceWinFrequencyScale(newValue);
		}
	}
	public virtual void  ForceWinFrequencyScale (float newValue) {
		windFrequencyScale = newValue;
		UpdateWindFrequencyScaleMat();
	}
	/// <summary>
	/// Sends windDir to every non-null collected material. The loop runs over the full array
	/// length, not just windMaterialCount, so it relies on unused slots being null.
	/// </summary>
	public virtual void  UpdateWindDirMat () {
		if (!Boo.Lang.Runtime.RuntimeServices.EqualityOperator(windMaterial, null)) {
			int i = 0;
			for (i = 0; i < windMaterial.Length; i += 1) {
				if (windMaterial[i] != null) {
					windMaterial[i].SetVector("_Wind", windDir);
				}
			}
		}
	}
	public virtual void  UpdateWindFrequencyScaleMat () {
		if (!Boo.Lang.Runtime.RuntimeServices.EqualityOperator(windMaterial, null)) {
			int i = 0;
			for (i = 0; i < windMaterial.Length; i += 1) {
				if (windMaterial[i] != null) {
					windMaterial[i].SetFloat("_FrequencyScale", windFrequencyScale);
				}
			}
		}
	}
	/// <summary>
	/// Uses SceneDefs.minWindBlend as the default blend time.
	/// </summary>
	public virtual void  SetWindType (WindType _windType) {
		SetWindType(_windType, SceneDefs.minWindBlend);
	}
	/// <summary>
	/// Skips a type that is already current; ForceWindType re-applies a type unconditionally.
	/// </summary>
	public virtual void  SetWindType (WindType _windType, float changeTime) {
		if (currentWindType != _windType) {
			currentWindType = _windType;
			ForceWindType(_windType, changeTime);
		}
	}
	/// <summary>
	/// The first ParticleSystem found under the wind object; Start, InitializeWindPS and OnDestroy
	/// manage it.
	/// </summary>
	private UnityEngine.ParticleSystem windEmmiter;
	[UnityEngine.ContextMenu("InitializeWindPS")]
	public virtual void  InitializeWindPS () {
		if (windEmmiter == null) {
			UnityEngine.GameObject wind = Util.GetWind();
			GlobalObj instance = GlobalObj.instance;
			bool isInstance = false;
			// With no GlobalObj in the scene, a GlobalObj prefab is instantiated from Resources
			// only to read its windPrefab, and its GlobalObj component is destroyed afterwards.
			if (instance == null) {
				UnityEngine.GameObject instanceGO = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Prefabs/GlobalObj")) as UnityEngine.GameObject;
				if (instanceGO) {
					instance = instanceGO.GetComponent(typeof(GlobalObj)) as GlobalObj;
				}
				isInstance = true;
			}
			if (wind == false && instance && instance.windPrefab) {
				wind = UnityEngine.Object.Instantiate(instance.windPrefab) as UnityEngine.GameObject;
				if (wind) {
					wind.transform.parent = transform;
					wind.transform.localPosition = UnityEngine.Vector3.zero;
				}
			}
			if (isInstance) {
				UnityEngine.Object.Destroy(instance);
			}
			if (wind) {
				windEmmiter = ((UnityEngine.ParticleSystem) wind.GetComponentInChildren(typeof(UnityEngine.ParticleSystem)));
				// A wind object without a ParticleSystem is destroyed, leaving windEmmiter null
				// for the later null checks.
				if (!windEmmiter) {
					UnityEngine.Object.Destroy(wind);
				}
			}
			PlaceWindEmmiter();
			SetupWindEmmiterOnce();
		}
	}
	/// <summary>
	/// Does nothing in this class. Start and InitializeWindPS call it once after the emitter is
	/// found, and it is virtual so a derived class can extend the setup.
	/// </summary>
	public virtual void  SetupWindEmmiterOnce () {
	}
	/// <summary>
	/// Puts the emitter at mid-height of the scene rectangle and at z = -35, just beyond the left
	/// edge for the TO_FORTRESS, NO_WIND and SOFT_BREEZE types and just beyond the right edge for
	/// the FROM_FORTRESS types. Any other type leaves x at 0.
	/// </summary>
	public virtual void  PlaceWindEmmiter () {
		if (windEmmiter) {
			UnityEngine.Vector3 windPos = default(UnityEngine.Vector3);
			windPos.y = UnityEngine.Mathf.Lerp(vMaxScene.y, vMinScene.y, 0.5f);
			windPos.z = -35;
			switch (currentWindType) {
				case WindType.NO_WIND  :
				case WindType.SOFT_BREEZE  :
				case WindType.TO_FORTRESS_SOFT  :
				case WindType.TO_FORTRESS_STRONG  :
				case WindType.TO_FORTRESS_HURICANE  :
					// Example: with vMinScene.x = -20 and vMaxScene.x = 20, the emitter goes to x
					// = -25 here and to x = 25 in the FROM cases.
					windPos.x = vMinScene.x - 5;
					UnityEngine.Vector3 tempyRot  = windEmmiter.transform.eulerAngles;
					tempyRot.y = 90f;
					windEmmiter.transform.eulerAngles = tempyRot;
					break;
				case WindType.FROM_FORTRESS_SOFT  :
				case WindType.FROM_FORTRESS_STRONG  :
				case WindType.FROM_FORTRESS_HURICANE  :
					windPos.x = vMaxScene.x + 5;
					UnityEngine.Vector3 tempRot  = windEmmiter.transform.eulerAngles;
					tempRot.y = 90f;
					windEmmiter.transform.eulerAngles = tempRot;
					break;
			}
			windEmmiter.transform.position = windPos;
		}
	}
	/// <summary>
	/// Applies a preset: emitter emission, speed and lifetime; wind vector and force; the rain
	/// cross-fade clip; and rain drop lifetime. dir is +1 for TO_FORTRESS types and -1 for
	/// FROM_FORTRESS types, and it flips the emitter speed, wind x and force.
	/// </summary>
	public virtual void  ForceWindType (WindType _windType, float changeTime) {
		float dir = 0;
		currentWindType = _windType;
		switch (currentWindType) {
			case WindType.NO_WIND  :
				if (windEmmiter) {
					windEmmiter.enableEmission = false;
					windEmmiter.emissionRate = 0;
				}
				// Even with no wind, z keeps a small 0.01 value rather than zero.
				SetWind(new UnityEngine.Vector4(0, 0, 0.01f, 0), windFrequencyScale, changeTime);
				ChangeWindForce(0, changeTime);
				if (rainAnim) {
					rainAnim.CrossFade("Rain_NoWind", changeTime);
					rainEmmiter.startLifetime = 0.4f;
				}
				break;
			case WindType.SOFT_BREEZE  :
				if (windEmmiter) {
					windEmmiter.enableEmission = false;
					windEmmiter.emissionRate = 0;
				}
				SetWind(new UnityEngine.Vector4(0, 0, 0.1f, 0), windFrequencyScale, changeTime);
				ChangeWindForce(0, changeTime);
				if (rainAnim) {
					rainAnim.CrossFade("Rain_SoftBreeze", changeTime);
					rainEmmiter.startLifetime = 0.4f;
				}
				break;
			case WindType.TO_FORTRESS_SOFT  :
			case WindType.FROM_FORTRESS_SOFT  :
				// Makes sure an emitter exists, creating one if needed, because the windy types
				// need particles.
				InitializeWindPS();
				// Example: FROM_FORTRESS_SOFT gives dir = -1, so the emitter speed is -12 and the
				// wind vector is (-3, 0, 0.25, 0).
				dir = currentWindType == WindType.TO_FORTRESS_SOFT ? 1 : -1;
				if (windEmmiter) {
					windEmmiter.enableEmission = true;
					windEmmiter.emissionRate = 1;
					windEmmiter.startSpeed = 12 * dir;
					windEmmiter.startLifetime = 9;
					PlaceWindEmmiter();
				}
				SetWind(new UnityEngine.Vector4(3f * dir, 0, 0.25f, 0), windFrequencyScale, changeTime);
				ChangeWindForce(0, changeTime);
				if (rainAnim) {
					rainAnim.CrossFade(currentWindType == WindType.TO_FORTRESS_SOFT ? "Rain_ToFortressSoft" : "Rain_FromFortressSoft", changeTime);
					rainEmmiter.startLifetime = 0.5f;
				}
				break;
			case WindType.TO_FORTRESS_STRONG  :
			case WindType.FROM_FORTRESS_STRONG  :
				InitializeWindPS();
				dir = currentWindType == WindType.TO_FORTRESS_STRONG ? 1 : -1;
				if (windEmmiter) {
					windEmmiter.enableEmission = true;
					windEmmiter.emissionRate = 4;
					windEmmiter.startSpeed = 24 * dir;
					windEmmiter.startLifetime = 5;
					PlaceWindEmmiter();
				}
				SetWind(new UnityEngine.Vector4(3.5f * dir, 0, 0.5f, 0), windFrequencyScale, changeTime);
				// The strong and hurricane types also give windForce a signed value of 5 or 15;
				// the soft types leave it at 0.
				ChangeWindForce(5 * dir, changeTime);
				if (rainAnim) {
					rainAnim.CrossFade(currentWindType == WindType.TO_FORTRESS_STRONG ? "Rain_ToFortressStrong" : "Rain_FromFortressStrong", changeTime);
					rainEmmiter.startLifetime = 0.6f;
				}
				break;
			case WindType.TO_FORTRESS_HURICANE  :
			case WindType.FROM_FORTRESS_HURICANE  :
				InitializeWindPS();
				dir = currentWindType == WindType.TO_FORTRESS_HURICANE ? 1 : -1;
				if (windEmmiter) {
					windEmmiter.enableEmission = true;
					windEmmiter.emissionRate = 9;
					windEmmiter.startSpeed = 50 * dir;
					windEmmiter.startLifetime = 2.5f;
					PlaceWindEmmiter();
				}
				if (rainAnim) {
					rainAnim.CrossFade(currentWindType == WindType.TO_FORTRESS_HURICANE ? "Rain_ToFortressHuricane" : "Rain_FromFortressHuricane", changeTime);
					rainEmmiter.startLifetime = 0.7f;
				}
				SetWind(new UnityEngine.Vector4(15f * dir, 0, 0.15f, 0), windFrequencyScale, changeTime);
				ChangeWindForce(15 * dir, changeTime);
				break;
		}
	}
	/// <summary>
	/// Runs once through Invoke from Start. It collects the wind materials first so the initial
	/// wind reaches them, then picks the starting type according to windMode.
	/// </summary>
	public virtual void  InitializeWind () {
		initializeWindMaterialNow();
		switch (windMode) {
			case ListChangeMode.NO_CHANGE  :
				// An empty or missing windData falls back to SOFT_BREEZE and forces NO_CHANGE
				// mode, so UpdateWind never indexes the empty list.
				if (Boo.Lang.Runtime.RuntimeServices.op_Equality(windData, null) || windData.Length <= 0) {
					currentWindType = WindType.SOFT_BREEZE;
					windMode = ListChangeMode.NO_CHANGE;
				}else {
					currentWindType = windData[0].windType;
				}
				break;
			case ListChangeMode.RANDOM  :
				nextWindChangeTime = UnityEngine.Random.Range(minWindChangeTime, maxWindChangeTime);
				// Random.Range with int bounds excludes the upper bound, so the value is one of 0
				// to 7.
				currentWindType = (WindType) UnityEngine.Random.Range(0, 8);
				break;
			case ListChangeMode.RANDOM_FROM_LIST  :
				if (Boo.Lang.Runtime.RuntimeServices.op_Equality(windData, null) || windData.Length <= 0) {
					currentWindType = WindType.SOFT_BREEZE;
					windMode = ListChangeMode.NO_CHANGE;
				}else {
					currentWindData = UnityEngine.Random.Range(0, windData.Length);
					nextWindChangeTime = UnityEngine.Random.Range(windData[currentWindData].minWindTime, windData[currentWindData].maxWindTime);
					currentWindType = windData[currentWindData].windType;
				}
				break;
			case ListChangeMode.SEQUENCE  :
			case ListChangeMode.SEQUENCE_LOOP  :
				if (Boo.Lang.Runtime.RuntimeServices.op_Equality(windData, null) || windData.Length <= 0) {
					currentWindType = WindType.SOFT_BREEZE;
					windMode = ListChangeMode.NO_CHANGE;
				}else {
					currentWindData = 0;
					nextWindChangeTime = UnityEngine.Random.Range(windData[currentWindData].minWindTime, windData[currentWindData].maxWindTime);
					currentWindType = windData[currentWindData].windType;
				}
				break;
		}
		// Forced with zero time so the starting wind is applied instantly, even if currentWindType
		// already equals the chosen type.
		ForceWindType(currentWindType, 0f);
	}
	/// <summary>
	/// Counts down to the next change and then picks a new type according to windMode. It returns
	/// early while GlobalObj.instance.mgrUpdate is false or the current type's value is 8 or more.
	/// </summary>
	public virtual void  UpdateWind () {
		if ((int) currentWindType >= 8 || !GlobalObj.instance.mgrUpdate) {
			return;
		}
		float tmpVal = 0f;
		switch (windMode) {
			case ListChangeMode.NO_CHANGE  :
				return;
			case ListChangeMode.RANDOM  :
				nextWindChangeTime -= UnityEngine.Time.deltaTime;
				if (nextWindChangeTime <= 0) {
					nextWindChangeTime = UnityEngine.Random.Range(minWindChangeTime, maxWindChangeTime);
					// The blend time is capped at the new interval so each blend finishes before
					// the next change is due.
					SetWindType((WindType) UnityEngine.Random.Range(0, 8), UnityEngine.Mathf.Min(UnityEngine.Random.Range(SceneDefs.minWindBlend, SceneDefs.maxWindBlend), nextWindChangeTime));
				}
				break;
			case ListChangeMode.RANDOM_FROM_LIST  :
				nextWindChangeTime -= UnityEngine.Time.deltaTime;
				if (nextWindChangeTime <= 0) {
					int tempCurrentWindData = UnityEngine.Random.Range(0, windData.Length);
					// Avoids repeating the current entry by moving to the next one. With a single
					// entry, (0 + 1) % 1 stays 0, so it repeats anyway.
					if (tempCurrentWindData == currentWindData) {
						currentWindData = (currentWindData + 1) % windData.Length;
					}else {
						currentWindData = tempCurrentWindData;
					}
					nextWindChangeTime = UnityEngine.Random.Range(windData[currentWindData].minWindTime, windData[currentWindData].maxWindTime);
					UnityEngine.Debug.Log("WindType: " + currentWindData + " Time: " + nextWindChangeTime);
					tmpVal = UnityEngine.Random.Range(SceneDefs.minWindBlend, SceneDefs.maxWindBlend);
					// A blend longer than the interval is cut to half the interval: an interval of
					// 1.2 s with a drawn blend of 1.8 s gives 0.6 s.
					if (tmpVal >= nextWindChangeTime) {
						tmpVal = (float) nextWindChangeTime * 0.5f;
					}
					SetWindType(windData[currentWindData].windType, tmpVal);
				}
				break;
			case ListChangeMode.SEQUENCE  :
			case ListChangeMode.SEQUENCE_LOOP  :
				nextWindChangeTime -= UnityEngine.Time.deltaTime;
				if (nextWindChangeTime <= 0) {
					currentWindData += 1;
					// Without looping, the index passes the end and the check below stops further
					// changes; the timer stays at zero or below, so the index keeps growing one
					// step per frame.
					if (windMode == ListChangeMode.SEQUENCE_LOOP && currentWindData >= windData.Length) {
						currentWindData = 0;
					}
					if (currentWindData < windData.Length) {
						nextWindChangeTime = UnityEngine.Random.Range(windData[currentWindData].minWindTime, windData[currentWindData].maxWindTime);
						tmpVal = UnityEngine.Random.Range(SceneDefs.minWindBlend, SceneDefs.maxWindBlend);
						if (tmpVal >= nextWindChangeTime) {
							tmpVal = (float) nextWindChangeTime * 0.5f;
						}
						SetWindType(windData[currentWindData].windType, tmpVal);
					}
				}
				break;
		}
	}
	/// <summary>
	/// Starts with 1024 null slots. initializeWindMaterialNow replaces it with an exact-size array
	/// when it finds matches.
	/// </summary>
	public UnityEngine.Material[] windMaterial = new UnityEngine.Material[1024];
	public int windMaterialCount;
	/// <summary>
	/// Starts with a capacity of 64 and grows when SetupEnvRenderQueue collects more instances
	/// than that.
	/// </summary>
	private UnityEngine.Material[] instancedMaterial = new UnityEngine.Material[64];
	private int instancedMaterialCount;
	/// <summary>
	/// Appends a material, doubling the capacity when full (64 → 128 → 256).
	/// </summary>
	private void TrackInstancedMaterial (UnityEngine.Material mat) {
		if (instancedMaterialCount >= instancedMaterial.Length) {
			System.Array.Resize(ref instancedMaterial, instancedMaterial.Length * 2);
		}
		instancedMaterial[instancedMaterialCount++]= mat;
	}
	/// <summary>
	/// Destroys each tracked instance and clears its slot; the count is left as it is.
	/// </summary>
	public virtual void  DestroyInstancedMaterials () {
		{
			int i = 0;
			for (i = 0; i < instancedMaterialCount; i += 1) {
				if (instancedMaterial[i]) {
					UnityEngine.Object.DestroyImmediate(instancedMaterial[i]);
					instancedMaterial[i] = null;
				}
			}
		}
	}
	/// <summary>
	/// Gives environment layers fixed render queues via per-renderer material instances
	/// (Renderer.material), which are tracked for OnDestroy. Resulting queues: Fortress opaque 100,
	/// ground fill 200, near-cloud fills 300, BG fills 400, mid and low cloud fills 500, BG_Far
	/// fills 600, far-cloud fills and moon 700, sky 800.
	/// </summary>
	public virtual void  SetupEnvRenderQueue () {
		{
			float baseRenderQueue = 100;
			int i = 0;
			int renderQueue= (int) baseRenderQueue;
			UnityEngine.Component[] Renderers  = null;
			UnityEngine.Renderer curRenderer;
			UnityEngine.Shader curShader;
			if (Fortress.instance != null) {
				Renderers  = Fortress.instance.gameObject.GetComponentsInChildren(typeof(UnityEngine.Renderer));
				curRenderer = null;
				for (i = 0; i < Renderers.Length; i += 1) {
					curRenderer = Renderers[i] as UnityEngine.Renderer;
					if (curRenderer && curRenderer.sharedMaterial) {
						curShader = curRenderer.sharedMaterial.shader;
						// The filter reads the shared material's shader name, so no instance is
						// created for renderers that don't match.
						if (curShader.name.Contains("opaque")) {
							curRenderer.material.renderQueue= renderQueue;
							TrackInstancedMaterial(curRenderer.material);
						}
					}
				}
			}
			renderQueue+= 100;
			UnityEngine.GameObject goEnv = UnityEngine.GameObject.Find("Environment");
			if (goEnv != null) {
				UnityEngine.Transform curTransform= goEnv.transform.Find("Ground/_fill");
				if (curTransform) {
					curRenderer = curTransform.GetComponent(typeof(UnityEngine.Renderer)) as UnityEngine.Renderer;
					if (curRenderer) {
						curRenderer.material.renderQueue= renderQueue;
						TrackInstancedMaterial(curRenderer.material);
					}
				}
				renderQueue+= 100;
				curTransform= goEnv.transform.Find("CloudMgr/BG_Near_Cloud_Mgr_Day");
				if (curTransform) {
					Renderers = curTransform.gameObject.GetComponentsInChildren(typeof(UnityEngine.Renderer));
					for (i = 0; i < Renderers.Length; i += 1) {
						curRenderer = Renderers[i] as UnityEngine.Renderer;
						if (curRenderer && curRenderer.gameObject.name.Contains("Fill")) {
							curRenderer.material.renderQueue= renderQueue;
							TrackInstancedMaterial(curRenderer.material);
						}
					}
				}
				renderQueue+= 100;
				curTransform= goEnv.transform.Find("BG");
				if (curTransform) {
					Renderers = curTransform.gameObject.GetComponentsInChildren(typeof(UnityEngine.Renderer));
					for (i = 0; i < Renderers.Length; i += 1) {
						curRenderer = Renderers[i] as UnityEngine.Renderer;
						if (curRenderer && curRenderer.sharedMaterial && curRenderer.sharedMaterial.shader.name.Contains("_fill")) {
							curRenderer.material.renderQueue= renderQueue;
							TrackInstancedMaterial(curRenderer.material);
						}
					}
				}
				renderQueue+= 100;
				curTransform= goEnv.transform.Find("CloudMgr/BG_Mid_Cloud_Mgr_Day");
				if (curTransform) {
					Renderers = curTransform.gameObject.GetComponentsInChildren(typeof(UnityEngine.Renderer));
					for (i = 0; i < Renderers.Length; i += 1) {
						curRenderer = Renderers[i] as UnityEngine.Renderer;
						if (curRenderer && curRenderer.gameObject.name.Contains("Fill")) {
							curRenderer.material.renderQueue= renderQueue;
							TrackInstancedMaterial(curRenderer.material);
						}
					}
				}
				// No increment before this block, so low-cloud fills share queue 500 with the
				// mid-cloud fills.
				curTransform= goEnv.transform.Find("CloudMgr/BG_Low_Cloud_Mgr");
				if (curTransform) {
					Renderers = curTransform.gameObject.GetComponentsInChildren(typeof(UnityEngine.Renderer));
					for (i = 0; i < Renderers.Length; i += 1) {
						curRenderer = Renderers[i] as UnityEngine.Renderer;
						if (curRenderer && curRenderer.gameObject.name.Contains("Fill")) {
							curRenderer.material.renderQueue= renderQueue;
							TrackInstancedMaterial(curRenderer.material);
						}
					}
				}
				curTransform= goEnv.transform.Find("CloudMgr/BG_Far_Cloud_Mgr_Day");
				if (curTransform) {
					Renderers = curTransform.gameObject.GetComponentsInChildren(typeof(UnityEngine.Renderer));
					for (i = 0; i < Renderers.Length; i += 1) {
						curRenderer = Renderers[i] as UnityEngine.Renderer;
						if (curRenderer && curRenderer.gameObject.name.Contains("Fill")) {
							// Offset by 200 from the current 500, which gives 700, the same queue
							// the moon gets later.
							curRenderer.material.renderQueue= renderQueue + 200;
							TrackInstancedMaterial(curRenderer.material);
						}
					}
				}
				renderQueue+= 100;
				curTransform= goEnv.transform.Find("BG_Far");
				if (curTransform) {
					Renderers = curTransform.gameObject.GetComponentsInChildren(typeof(UnityEngine.Renderer));
					for (i = 0; i < Renderers.Length; i += 1) {
						curRenderer = Renderers[i] as UnityEngine.Renderer;
						if (curRenderer && curRenderer.sharedMaterial && curRenderer.sharedMaterial.shader.name.Contains("_fill")) {
							curRenderer.material.renderQueue= renderQueue;
							TrackInstancedMaterial(curRenderer.material);
						}
					}
					// Three separate passes over the same BG_Far renderers: every "_fill" shader,
					// then only the first "Moon" shader, then only the first "sky" shader, which
					// also becomes the sky field.
					for (i = 0; i < Renderers.Length; i += 1) {
						curRenderer = Renderers[i] as UnityEngine.Renderer;
						if (curRenderer && curRenderer.sharedMaterial && curRenderer.sharedMaterial.shader.name.Contains("Moon")) {
							curRenderer.material.renderQueue = renderQueue + 100;
							TrackInstancedMaterial(curRenderer.material);
							break;
						}
					}
					for (i = 0; i < Renderers.Length; i += 1) {
						curRenderer = Renderers[i] as UnityEngine.Renderer;
						if (curRenderer && curRenderer.sharedMaterial && curRenderer.sharedMaterial.shader.name.Contains("sky")) {
							sky = curRenderer.gameObject;
							curRenderer.material.renderQueue = renderQueue + 200;
							TrackInstancedMaterial(curRenderer.material);
							break;
						}
					}
				}
				curTransform= goEnv.transform.Find("Sun/Sun");
				if (curTransform) {
					curRenderer = curTransform.gameObject.GetComponent(typeof(UnityEngine.Renderer)) as UnityEngine.Renderer;
					if (curRenderer) {
						// Darkens the sun's tint to a fifth, keeping alpha: (1, 0.8, 0.5) becomes
						// (0.2, 0.16, 0.1).
						UnityEngine.Color tmpColor  = curRenderer.material.GetColor("_Color");
						tmpColor.r = tmpColor.r / 5;
						tmpColor.g = tmpColor.g / 5;
						tmpColor.b = tmpColor.b / 5;
						curRenderer.material.SetColor("_Color", tmpColor);
					}
				}
			}
		}
	}
	/// <summary>
	/// Taken from the rain object in Start. Without it, InitializeRain and UpdateRain return early
	/// and rain strength never changes.
	/// </summary>
	private UnityEngine.ParticleSystem rainEmmiter;
	private UnityEngine.Animation rainAnim;
	/// <summary>
	/// Uses SceneDefs.minRainBlend as the default blend time, and skips a strength that is already
	/// current.
	/// </summary>
	public virtual void  SetRainStrength (RainStrength _rainStrength) {
		SetRainStrength(_rainStrength, SceneDefs.minRainBlend);
	}
	public virtual void  SetRainStrength (RainStrength _rainStrength, float changeTime) {
		if (currentRainStrength != _rainStrength) {
			currentRainStrength = _rainStrength;
			ForceRainStrength(_rainStrength, changeTime);
		}
	}
	/// <summary>
	/// Maps the strength to an emission rate of 0, 10, 25 or 100, always blended over 0.75 seconds,
	/// and only when a rain emitter exists.
	/// </summary>
	public virtual void  ForceRainStrength (RainStrength _rainStrength, float changeTime) {
		currentRainStrength = _rainStrength;
		switch (currentRainStrength) {
			case RainStrength.NO_RAIN  :
				if (rainEmmiter) {
					ChangeRainStrength(0, 0.75f);
				}
				break;
			case RainStrength.SOFT_RAIN  :
				if (rainEmmiter) {
					ChangeRainStrength(10, 0.75f);
				}
				break;
			case RainStrength.MEDIUM_RAIN  :
				if (rainEmmiter) {
					ChangeRainStrength(25, 0.75f);
				}
				break;
			case RainStrength.HEAVY_RAIN  :
				if (rainEmmiter) {
					ChangeRainStrength(100, 0.75f);
				}
				break;
		}
	}
	/// <summary>
	/// Float overload path: blends the raw emission rate like ChangeWindForce, using
	/// DoChangeRainStrength and the from/target/time fields below.
	/// </summary>
	public virtual void  ChangeRainStrength (float newValue, float rainTime) {
		if (rainStrength != newValue) {
			StopCoroutine("DoChangeRainStrength");
			if (rainTime <= 0) {
				SetRainStrength(newValue);
			} else {
				fromRainStrength = rainStrength;
				targetRainStrength = newValue;
				targetRainStrengthTime = rainTime;
				// The coroutine is started from its enumerator rather than by name.
				StartCoroutine_Auto(DoChangeRainStrength());
			}
		}
	}
	/// <summary>
	/// Example: from 10 to 100 over 0.75 s, the rate reaches 55 at 0.375 s, and the exact target is
	/// set after the loop.
	/// </summary>
	public virtual System.Collections.IEnumerator  DoChangeRainStrength () {
		{
			float time = 0f;
			while (time < targetRainStrengthTime) {
				SetRainStrength(UnityEngine.Mathf.SmoothStep(fromRainStrength, targetRainStrength, time / targetRainStrengthTime));
				time += UnityEngine.Time.deltaTime;
				yield return null;
			}
			SetRainStrength(targetRainStrength);
		}
	}
	public virtual void  SetRainStrength (float newValue) {
		if (newValue != rainStrength) {
			ForceRainStrength(newValue);
		}
	}
	/// <summary>
	/// Stores the value and drives emission only when the emitter exists; a rate of 0 also disables
	/// emission.
	/// </summary>
	public virtual void  ForceRainStrength (float newValue) {
		if (rainEmmiter) {
			rainStrength = newValue;
			rainEmmiter.enableEmission= rainStrength > 0;
			rainEmmiter.emissionRate= rainStrength;
		}
	}
	private float fromRainStrength;
	private float targetRainStrength;
	private float targetRainStrengthTime;
	private float rainStrength;
	/// <summary>
	/// Same schedule logic as UpdateWind, applied to rain strengths, with random picks limited to
	/// values 0 to 3 and the RainData min/max times.
	/// </summary>
	public virtual void  UpdateRain () {
		if (!rainEmmiter || (int) currentRainStrength >= 4 || !GlobalObj.instance.mgrUpdate) {
			return;
		}
		float tmpVal= 0f;
		switch (rainMode) {
			case ListChangeMode.NO_CHANGE  :
				return;
			case ListChangeMode.RANDOM  :
				nextRainChangeTime -= UnityEngine.Time.deltaTime;
				if (nextRainChangeTime <= 0) {
					nextRainChangeTime = UnityEngine.Random.Range(minRainChangeTime, maxRainChangeTime);
					// The blend time is capped at the new interval so each blend ends before the
					// next change.
					SetRainStrength((RainStrength) UnityEngine.Random.Range(0, 4), UnityEngine.Mathf.Min(UnityEngine.Random.Range(SceneDefs.minRainBlend, SceneDefs.maxRainBlend), nextRainChangeTime));
				}
				break;
			case ListChangeMode.RANDOM_FROM_LIST  :
				nextRainChangeTime -= UnityEngine.Time.deltaTime;
				if (nextRainChangeTime <= 0) {
					int tempCurrentRainData= UnityEngine.Random.Range(0, rainData.Length);
					if (tempCurrentRainData == currentRainData) {
						currentRainData = (currentRainData + 1) % rainData.Length;

					}else {
						currentRainData= tempCurrentRainData;
					}
					nextRainChangeTime = UnityEngine.Random.Range(rainData[currentRainData].minRainTime, rainData[currentRainData].maxRainTime);
					tmpVal= UnityEngine.Random.Range(SceneDefs.minRainBlend, SceneDefs.maxRainBlend);
					if (tmpVal >= nextRainChangeTime) {
						tmpVal= (float) nextRainChangeTime * 0.5f;
					}
					SetRainStrength(rainData[currentRainData].rainStrength, tmpVal);
				}
				break;
			case ListChangeMode.SEQUENCE  :
			case ListChangeMode.SEQUENCE_LOOP  :
				nextRainChangeTime -= UnityEngine.Time.deltaTime;
				if (nextRainChangeTime <= 0) {
					currentRainData += 1;
					if (rainMode == ListChangeMode.SEQUENCE_LOOP && currentRainData >= rainData.Length) {
						currentRainData = 0;
					}
					if (currentRainData < rainData.Length) {
						nextRainChangeTime = UnityEngine.Random.Range(rainData[currentRainData].minRainTime, rainData[currentRainData].maxRainTime);
						tmpVal = UnityEngine.Random.Range(SceneDefs.minRainBlend, SceneDefs.maxRainBlend);
						if (tmpVal >= nextRainChangeTime) {
							tmpVal = (float) nextRainChangeTime * 0.5f;
						}
						SetRainStrength(rainData[currentRainData].rainStrength, tmpVal);
					}
				}
				break;
		}
	}
	/// <summary>
	/// Picks the starting rain strength from rainMode, falling back to NO_RAIN and NO_CHANGE when
	/// the list is empty or missing, then applies it at once.
	/// </summary>
	public virtual void  InitializeRain () {
		if (!rainEmmiter) {
			return;
		}
		switch (rainMode) {
			case ListChangeMode.NO_CHANGE  :
				if (Boo.Lang.Runtime.RuntimeServices.op_Equality(rainData, null) || rainData.Length <= 0) {
					currentRainStrength= RainStrength.NO_RAIN;
					rainMode= ListChangeMode.NO_CHANGE;
				}else {
					currentRainStrength= rainData[0].rainStrength;
				}
				break;
			case ListChangeMode.RANDOM  :
				nextRainChangeTime = UnityEngine.Random.Range(minRainChangeTime, maxRainChangeTime);
				currentRainStrength = (RainStrength) UnityEngine.Random.Range(0, 4);
				break;
			case ListChangeMode.RANDOM_FROM_LIST  :
				if (Boo.Lang.Runtime.RuntimeServices.op_Equality(rainData, null) || rainData.Length <= 0) {
					currentRainStrength = RainStrength.NO_RAIN;
					rainMode = ListChangeMode.NO_CHANGE;
				}else {
					currentRainData = UnityEngine.Random.Range(0, rainData.Length);
					nextRainChangeTime = UnityEngine.Random.Range(rainData[currentRainData].minRainTime, rainData[currentRainData].maxRainTime);
					currentRainStrength = rainData[currentRainData].rainStrength;
				}
				break;
			case ListChangeMode.SEQUENCE  :
			case ListChangeMode.SEQUENCE_LOOP  :
				if (Boo.Lang.Runtime.RuntimeServices.op_Equality(rainData, null) || rainData.Length <= 0) {
					currentRainStrength = RainStrength.NO_RAIN;
					rainMode = ListChangeMode.NO_CHANGE;
				}else {
					currentRainData = 0;
					nextRainChangeTime = UnityEngine.Random.Range(rainData[currentRainData].minRainTime, rainData[currentRainData].maxRainTime);
					currentRainStrength = rainData[currentRainData].rainStrength;
				}
				break;
		}
		// Forced so the starting strength applies even when it equals currentRainStrength; the
		// emission rate itself still blends over 0.75 seconds.
		ForceRainStrength(currentRainStrength, 0f);
	}
	/// <summary>
	/// Replaces the wind schedule. windDataSetup must not be null.
	/// </summary>
	public virtual void  SetWindDataList (WindData[] windDataSetup, ListChangeMode listModeSetup) {
		// Entries are copied into a new array, so reassigning slots in the caller's array later
		// leaves this list unchanged.
		windData = new WindData[windDataSetup.Length];
		int i = 0;
		for (i = 0; i < windData.Length; i += 1) {
			windData[i] = windDataSetup[i];
		}
		windMode = listModeSetup;
		switch (windMode) {
			case ListChangeMode.SEQUENCE  :
			case ListChangeMode.SEQUENCE_LOOP  :
				// Index -1 with a zero timer makes the next UpdateWind step straight to entry 0
				// and start its timing.
				nextWindChangeTime = 0;
				currentWindData = -1;
				break;
		}
	}
	[System.NonSerialized]
	public static float minWindBlend = 1.33f;
	[System.NonSerialized]
	public static float maxWindBlend = 2.5f;
	/// <summary>
	/// Starts at COUNT, which no switch here handles, so the first SetWindType to any other type
	/// goes through.
	/// </summary>
	private WindType currentWindType = WindType.COUNT;
	public WindData[] windData;
	private int currentWindData;
	public ListChangeMode windMode= ListChangeMode.NO_CHANGE;
	/// <summary>
	/// Counts down in seconds with Time.deltaTime; a change fires once it reaches zero or below.
	/// </summary>
	private float nextWindChangeTime = -1;
	public float minWindChangeTime = 3;
	public float maxWindChangeTime = 10;
	[System.NonSerialized]
	public static float minRainBlend = 1.5f;
	[System.NonSerialized]
	public static float maxRainBlend = 3;
	/// <summary>
	/// Starts at COUNT so the first SetRainStrength to any other strength goes through.
	/// </summary>
	private RainStrength currentRainStrength = RainStrength.COUNT;
	public RainData[] rainData;
	private int currentRainData;
	public ListChangeMode rainMode = ListChangeMode.NO_CHANGE;
	private float nextRainChangeTime = -1;
	public float minRainChangeTime = 3;
	public float maxRainChangeTime = 10;

	/// <summary>
	/// Created up front. Start calls Init only when a sky object is found, while Update calls
	/// UpdateStorm every frame.
	/// </summary>
	public StormData stormData = new StormData();
}
