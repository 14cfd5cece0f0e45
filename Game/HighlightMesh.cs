/// <summary>
/// Overlays a parent's mesh with a copy drawn by a highlighter shader and animates a sweep across
/// it on request. Init copies the parent's mesh, layer, render queue and alpha texture, attaches
/// this object to the renderer at identity local transform, registers with GlobalObj and enters
/// READY; if setup fails, the component removes itself. StartHighlight switches to HIGHLIGHT, where
/// Update drives _HighlightOffset from -1 to 1 over highlightTime before returning to READY.
/// </summary>
[System.Serializable]
public class HighlightMesh : UnityEngine.MonoBehaviour
{

	[System.NonSerialized]
	public static float 					highlightTime= 1.5f 		; //options
	HighlighterState 						state = HighlighterState.NONE	; //state
	UnityEngine.MeshFilter 					filter 						;
	UnityEngine.MeshRenderer 				render 						;
	UnityEngine.Material 					material 					;
	float									timer = -1 					;
	float 			 						lastTime 					;

	[UnityEngine.ContextMenu ("InitFromParent")]
	public virtual  void  InitFromParent ()
	{
        if (transform.parent != null)
		{
            UnityEngine.GameObject parent = transform.parent.gameObject;
			UnityEngine.MeshRenderer parentRender = parent.renderer as UnityEngine.MeshRenderer;
			if(parentRender)
			{
	            UnityEngine.MeshFilter parentFilter = parent.GetComponent(typeof(UnityEngine.MeshFilter)) as UnityEngine.MeshFilter;
	            if (parentFilter)
	                Init(parentRender,parentFilter );
			}
           }

	}

	public virtual  void  Init (UnityEngine.Renderer parentRender, UnityEngine.MeshFilter parentFilter)
	{

		if(!parentRender || !parentFilter)
			return;
		state = HighlighterState.NONE;

        filter = gameObject.GetComponent(typeof(UnityEngine.MeshFilter)) as UnityEngine.MeshFilter;
		if(filter == null)
            filter = gameObject.AddComponent(typeof(UnityEngine.MeshFilter)) as UnityEngine.MeshFilter;
        if(filter)
			filter.mesh = parentFilter.sharedMesh;


        if(parentRender && parentRender.sharedMaterial)   
        {
	        gameObject.layer = parentRender.gameObject.layer;
            render = gameObject.GetComponent(typeof(UnityEngine.MeshRenderer)) as UnityEngine.MeshRenderer;
            if(render == null)
                render = gameObject.AddComponent(typeof(UnityEngine.MeshRenderer)) as UnityEngine.MeshRenderer;
            if(render)
            {   
                render.enabled = true;
			
            render.useLightProbes	 = parentRender.useLightProbes;
            render.castShadows 		 =  false;	
            render.receiveShadows	 =  false;	
            material = render.material;	
				
            // A parent material with _AlphaTex selects the alpha-texture shader and passes that
            // texture on; otherwise the parent's main texture fills _AlphaTex.
            bool hasAlpha = parentRender.sharedMaterial.HasProperty("_AlphaTex");
            if(material == null)
            {
                UnityEngine.Shader sh = UnityEngine.Shader.Find(hasAlpha?"viking/fx/highlighter_ATex":"viking/fx/highlighter");
                if(sh != null)
                    material = new UnityEngine.Material(sh);
            }
            else if(hasAlpha)
                material.shader = UnityEngine.Shader.Find("viking/fx/highlighter_ATex");
                
            if(material)
            {
                material.renderQueue = parentRender.sharedMaterial.renderQueue;
                if(hasAlpha)
					material.SetTexture ("_AlphaTex", parentRender.sharedMaterial.GetTexture("_AlphaTex"));
				else
					material.SetTexture ("_AlphaTex", parentRender.sharedMaterial.mainTexture);
                material.SetFloat ("_HighlightOffset", -1);
                render.sharedMaterial=material;
		
                // Attaching to the renderer's object with zero offset, zero rotation and unit
                // scale lines the copy up exactly on the parent's mesh.
                transform.parent = parentRender.transform;
		
                transform.localPosition 	= UnityEngine.Vector3.zero;
                transform.localEulerAngles 	= UnityEngine.Vector3.zero;
                transform.localScale 		= UnityEngine.Vector3.one;
			
			    GlobalObj.instance.AddHighlightMesh( this );
		        StartReady();           
            }
                
            }
                
        }
		// State is still NONE whenever no renderer or material could be set up, so the half-built
		// component is dropped.
		if(state == HighlighterState.NONE)
			UnityEngine.Object.Destroy(this);
	}

	public virtual  void  OnDestroy ()
	{
		if(GlobalObj.instance)
			GlobalObj.instance.RemoveHighlightMesh( this );
	}


    public virtual  void  Update ()
	{
		switch (state)
		{
			case HighlighterState.HIGHLIGHT:
				UpdateHighlight();
				break;
		}
	}

	public virtual  void  StartReady ()
	{
		state = HighlighterState.READY;
        // -1 is the idle offset the sweep starts from.
        material.SetFloat ("_HighlightOffset", -1);

	}

	public virtual  void  StartHighlight ()
	{
		state = HighlighterState.HIGHLIGHT;
		// Calling again mid-sweep restarts it; material must already exist from a successful Init.
		timer=highlightTime;
		lastTime=UnityEngine.Time.realtimeSinceStartup;
	}

	public virtual  void  UpdateHighlight ()
	{
		// Real time lets the sweep run even when the time scale is zero.
		float deltaTime = UnityEngine.Time.realtimeSinceStartup- lastTime;
		lastTime= UnityEngine.Time.realtimeSinceStartup;

		timer-=deltaTime;
		if(timer <= 0)
		{
			StartReady();
		}
		else{
	        // amount falls from 1 to 0, so the offset rises from -1 to 1; with highlightTime 1.5,
	        // after 0.75 s the timer is 0.75, amount 0.5 and offset 0.
	        float ammount = timer/highlightTime;
	        material.SetFloat ("_HighlightOffset", UnityEngine.Mathf.Lerp(1.0f,-1.0f, ammount));
		}
	}



}
