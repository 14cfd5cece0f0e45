using UnityEngine;
using System.Collections;

public partial class GlobalObj : MonoBehaviour
{
	public virtual void InitializeHudButtonMgr ()
	{
		if( hudButtonMgr != null ){ return; }

		// Search for current presence of HudButtonMgr
		hudButtonMgr = gameObject.GetComponent( typeof(HudButtonMgr) ) as HudButtonMgr;

		// If not found, user forgot to add the HudButtonMgr
		// Add it.
		if ( hudButtonMgr == null ){
			hudButtonMgr = gameObject.AddComponent( typeof(HudButtonMgr) ) as HudButtonMgr;
		}
	}

	public virtual void UpdateHudButtonMgr ()
	{
		if( hudButtonMgr != null )
		{
			hudButtonMgr.UpdateButtons( Time.deltaTime );
		}
	}

    public static int CamDepthCB(Camera x, Camera y)
    {
        return (int)(x.depth - y.depth); 
    }

	public virtual void RequestFullScreenGrab ( RenderTexture renderTex )
	{
		RequestFullScreenGrab(renderTex, false);
	}

	public virtual void RequestFullScreenGrab ( RenderTexture renderTex, bool captureHUD )
	{
		Transform cs = transform.FindChild("RTT_Camera");
		if(cs)
		{
			cs.gameObject.SetActive(true);
			Camera cam = cs.camera;
			cam.enabled = true;
			
			Camera[] cameras = new Camera[Camera.allCameras.Length];
            for (int kk = 0; kk < cameras.Length; kk++)
			{
                cameras[kk] = Camera.allCameras[kk];
            }

            System.Array.Sort(cameras, CamDepthCB);
			
			// Switch to render texture
			RenderTexture previousRT = RenderTexture.active;
			RenderTexture.active = cam.targetTexture;
			
            for (int km = 0; km < cameras.Length; km++)
			{
                // Ignore HUD camera for level/stage select
                if (captureHUD || cameras[km].name != "HUD_Camera")
                {
                    if (cam != cameras[km])
                    {
                        cam.CopyFrom(cameras[km]);

                        // Set the target texture for other layer like EffectMixDown, this is much cheaper than the memcpy to CPU RAM.
                        cam.targetTexture = renderTex;
                        cam.Render();
                        // Disable the original camera (must be after copy from)
                        cameras[km].enabled = false;
                    }
                }
			}			
			
			RenderTexture.active = previousRT;
			cs.gameObject.SetActive(false);
			cs.camera.enabled = false;
		}
	}

	public virtual void RequestCamScreenGrab ( Camera cam, RenderTexture renderTex )
	{
		Transform cs = transform.FindChild("RTT_Camera");
		if(cs)
		{
			cs.gameObject.SetActive(true);
			Camera cmer = cs.camera;
			cmer.enabled = true;

            // Switch to render texture
			RenderTexture previousRT = RenderTexture.active;
			RenderTexture.active = cmer.targetTexture;

            // Ignore HUD camera for level/stage select
            if (cam.name != "HUD_Camera")
            {
                if (cmer != cam)
                {
				    cmer.CopyFrom(cam);
				
				    // Set the target texture for other layer like EffectMixDown, this is much cheaper than the memcpy to CPU RAM.
				    cmer.targetTexture = renderTex;
				    cmer.Render();
				    // Disable the original camera (must be after copy from)
					cam.enabled = false;
                }
            }
			RenderTexture.active = previousRT;
			cs.gameObject.SetActive(false);
			cs.camera.enabled = false;
		}		
		
	}

	public virtual bool GetPanoramicAspect ()
	{
		float camAspect = !InputMgr.instance ? Camera.main.aspect : InputMgr.instance.currentCamInitAspect;
		
		// panoramic: 2.34 ~ 1.78
		// unisemic : 1.33
		float panoramicDist = Mathf.Abs(camAspect - 16/9f);
		float unisensicDist = Mathf.Abs(camAspect - 4/3f);
		
		if( panoramicDist > unisensicDist )
		{
			return false;
		}
		return true;
    }

	public virtual void OnInvaded ()
	{
        ShowBoosterMgr(false);
		SetPauseMode( PauseButtonMode.PAUSE_DISABLED );
	}
	
	public virtual int AddHighlightMesh ( HighlightMesh highlighter )
	{
		if( highlighterCount >= highlighters.Length ){ return 0; }
		
		int inedx = highlighterCount;
		
		highlighters[ highlighterCount] = highlighter;
		highlighterCount++;
		
		if( highlighterCount == 1 )
		{
			NextHighlightMesh();
		}
		return inedx;
	}
	
	public virtual int FindHighlightMesh ( HighlightMesh highlighter )
	{
		for( int i=0; i<highlighterCount; i++ )
		{
			if( highlighters[ i] == highlighter )
			{
				return i;
			}
		}
		return -1;
	}
	
	public virtual void RemoveHighlightMesh ( HighlightMesh highlighter )
	{
		if( highlighterCount > 0 )
		{
			int index = FindHighlightMesh(highlighter);
			
			if( index >= 0 )
			{
				HighlightMesh lastHighlighter = highlighters[ highlighterCount-1];
				
				highlighters[ index] = lastHighlighter;
				highlighterCount--;
				
				// As the highlight to remove is about to play, go to next highlighter
				if( currentHighlightMesh == index ){
					NextHighlightMesh();
				}
			}
		}
	}
	
	void NextHighlightMesh ()
	{
		if( highlighterCount > 0 )
		{
			int nextMesh = Random.Range( 0, highlighterCount );
			
			if( nextMesh == currentHighlightMesh )
			{
				nextMesh++;
				if( nextMesh >= highlighterCount ){
					nextMesh = 0;
				}
			}
			currentHighlightMesh = nextMesh;
			highlighterTime = Random.Range( highlightDelay.x, highlightDelay.y );
			lastHighlighterTime = Time.realtimeSinceStartup;
		}
	}
	
	public virtual void UpdateHighlightMeshMgr (){
		if( highlighterCount > 0 )
		{
			if( highlighterTime >=0 ) // negative indicated expired
			{
				float elapsed = Time.realtimeSinceStartup - lastHighlighterTime;
				lastHighlighterTime = Time.realtimeSinceStartup;
				highlighterTime -= elapsed;
				
				if( highlighterTime <= 0 )
				{
					OnHighlight();
				}
			}
		}
	}
	
	public virtual void OnHighlight (){
		
		// We just trigger when its time to start
		if( currentHighlightMesh >= 0 && currentHighlightMesh < highlighters.Length &&
			highlighters[ currentHighlightMesh] != null )
		{
			highlighters[ currentHighlightMesh].StartHighlight();
		}
		NextHighlightMesh();
	}
	
	public virtual void ForceHighlight ( HighlightMesh highlighter )
	{
		int index = FindHighlightMesh(highlighter);
		
		if( index >= 0 )
		{
			currentHighlightMesh = index;
			OnHighlight();
		}
	}
	
	public virtual HighlightMesh HighlightGO ( GameObject go )
	{
		if( highlighterPrefab == null ){
			return null;
		}

		// Add the Highlighter
		GameObject highlighterGO = (GameObject)UnityEngine.Object.Instantiate(highlighterPrefab);
		
		if( highlighterGO != null )
		{
			HighlightMesh highlighter = highlighterGO.GetComponent( typeof(HighlightMesh) ) as HighlightMesh;
			if( highlighter )
			{
				highlighter.Init( go.renderer, (MeshFilter)go.GetComponent( typeof(MeshFilter) ) );
				return highlighter;
			}
		}
		return null;
	}
	
	/**
	 * Search for all Renderer recursively. Highlight Renderer by renderer
	 */
	public virtual void HighlightHierarchy ( GameObject root )
	{
		if( highlighterPrefab == null ){ return; }
		
		Component[] renderers = root.GetComponentsInChildren( typeof(Renderer) );
		
		for(int i=0; i<renderers.Length; i++ ){
			Renderer renderer = renderers[ i] as Renderer;
			
			if( renderer ){
				MeshFilter meshFilter = renderer.gameObject.GetComponent( typeof(MeshFilter) ) as MeshFilter;
				
				if( meshFilter )
				{
					// Add the Highlighter
					GameObject highlighterGO = (GameObject)UnityEngine.Object.Instantiate(highlighterPrefab);
					
					if( highlighterGO != null )
					{
						HighlightMesh highlighter = highlighterGO.GetComponent( typeof(HighlightMesh) ) as HighlightMesh;
						if( highlighter )
						{
							highlighter.Init( renderer, meshFilter );
						}
					}
				}
			}
		}
	}
	
	public virtual void DestroyHighlight ( GameObject root )
	{
		HighlightMesh highlighter = root.GetComponentInChildren( typeof(HighlightMesh) ) as HighlightMesh;
		if( highlighter != null ){
			if( highlighter.transform.childCount <= 0 )
			{
				UnityEngine.Object.Destroy( highlighter.gameObject );
			}
			else{
				UnityEngine.Object.Destroy( highlighter );
			}
		}
	}
	
	public virtual void DestroyHighlightMeshs ( Transform root )
	{
		// Destroy all highlighter from the root
		for( int i=0; i<root.childCount; i++ )
		{
			DestroyHighlightMeshs( root.GetChild(i) );
		}
		
		HighlightMesh currentGO = (HighlightMesh)root.GetComponent( typeof(HighlightMesh) );
		if( currentGO ){
			if( root.childCount <= 0 )
			{
				UnityEngine.Object.Destroy( root.gameObject );
			}
			else{
				UnityEngine.Object.Destroy( currentGO );
			}
		}
	}
	
	public virtual GameObject SpawnHandGO ()
	{
		handGO = (GameObject)UnityEngine.Object.Instantiate(handPrefab);
		
		return handGO;
	}
	
	// Default values of right-hand
	public virtual Hand SpawnHand ()
	{
		return SpawnHand(false);
	}
	
	public virtual Hand SpawnHand ( bool left )
	{
		//Instantiate
		Hand h = null;
		
		if( handGO == null )
		{
			handGO = (GameObject)UnityEngine.Object.Instantiate(handPrefab);
			if (handGO == null) {
                return null;
            }
			
			if( left ){
				float newScale = SaveData.instance.CurrentProfile().IsRightHanded()? -1: 1;	// The default Hand is right-handed, regardless the orientation of UI.
				Vector3 scale = handGO.transform.localScale;	scale.x = newScale;	handGO.transform.localScale = scale;
            }else{
				float newScale = SaveData.instance.CurrentProfile().IsRightHanded()? 1: -1;	// The default Hand is right-handed, regardless the orientation of UI.
				Vector3 scale = handGO.transform.localScale;	scale.x = newScale;	handGO.transform.localScale = scale;
            }
			
			h = (Hand)handGO.GetComponentInChildren( typeof(Hand) );
			
			#if UNITY_IPHONE || UNITY_ANDROID || UNITY_WEBPLAYER
			// Set the initial position of the hand
			Ray ray;
			Plane plane2d;
			float rayDist = 10000;	// just some value in front of the camera
			Vector2 targetPos = new Vector2( Screen.width * 0.5f, Screen.height * 0.5f );
			
			Camera found = (!currentHudCam) ? InputMgr.instance.currentCam : currentHudCam;
			ray = found.ScreenPointToRay(targetPos);
			plane2d = new Plane( new Vector3(0,0,-1), new Vector3(0,0,0) );
			if( plane2d.Raycast( ray, out rayDist ) ){
				
				handGO.transform.position = ray.GetPoint( rayDist );
			}
			else{
				handGO.transform.position = Vector3.zero;
			}
			#endif
		}
		
		return h;
	}
	
	public virtual void HideHand (){
		StartCoroutine( HideHand(2.5f) );
	}

	public virtual IEnumerator HideHand ( float time ){
		if( !handGO ){ yield break; }
		
		// Find a new position to slide the hand down if the hand is out of the screen
		Vector2 screenPos = InputMgr.instance.currentCam.WorldToScreenPoint(handGO.transform.position);
		
		// offset on Y coordinate
		screenPos.y = Screen.height;
		
		Ray ray = new Ray();
		Plane plane2d = new Plane();
		float rayDist = 10000;	// just some value in front of the camera
		
		// Ray parallel to screen, from camera position, through the x position of the hand
		ray = InputMgr.instance.currentCam.ScreenPointToRay(screenPos);
		plane2d = new Plane( new Vector3(0,0,-1), new Vector3(0,0,0) );
		
		// Find the target position, to slide the hand
		if( plane2d.Raycast( ray, out rayDist ) ){
			
			Vector3 target = ray.GetPoint( rayDist );
			target.y -= 10;
			
			Hashtable moveArgs = new Hashtable();
			moveArgs.Add("x", target.x);
			moveArgs.Add("y", target.y);
			moveArgs.Add("z", target.z);
			moveArgs.Add("easeType", "easeInOutQuad");
			moveArgs.Add("time", time);
			iTween.MoveTo(handGO, moveArgs);
			
			yield return new WaitForSeconds( time );
			
			DestroyHand();
		}
		else{
			DestroyHand();
		}
	}
	
	public virtual void DestroyHand (){
		
		if( handGO )
		{
			UnityEngine.Object.Destroy(handGO);
			handGO = null;
		}
	}

	public virtual void OnShopTut(){
		if( tutPrefab ){
			GameObject go = (GameObject)UnityEngine.Object.Instantiate(tutPrefab);
			if( go ){
				hudTut = go.GetComponent( typeof(ShopTutorial)) as ShopTutorial;
				if( hudTut == null ){
					hudTut = go.AddComponent( typeof(ShopTutorial)) as ShopTutorial;
				}
			}
		}
	}
	
	public virtual void OnHudTutEnd(){
		hudTut = null;
	}

    public virtual NewProjectileAvailable OnNewProjectileAvailable()
    {
        if (tutPrefab)
        {
            GameObject go = (GameObject)UnityEngine.Object.Instantiate(tutPrefab);
            if (go)
            {
                hudTut = go.GetComponent(typeof(NewProjectileAvailable)) as NewProjectileAvailable;
                if (hudTut == null)
                {
                    hudTut = go.AddComponent(typeof(NewProjectileAvailable)) as NewProjectileAvailable;
                }
            }
        }
        return (NewProjectileAvailable)hudTut;
    }

    /// <summary>
    /// Creates the booster tutorial from the shared tutorial prefab.
    /// </summary>
    public virtual BoosterTutorial OnBoosterTutorial()
    {
        if (tutPrefab)
        {
            GameObject go = (GameObject)UnityEngine.Object.Instantiate(tutPrefab);
            if (go)
            {
                hudTut = go.GetComponent(typeof(BoosterTutorial)) as BoosterTutorial;
                if (hudTut == null)
                {
                    hudTut = go.AddComponent(typeof(BoosterTutorial)) as BoosterTutorial;
                }
            }
        }

        return (BoosterTutorial)hudTut;
    }

	public virtual TrophyTutorial OnTrophyTutorial (){

		if( tutPrefab )
		{
			// share the same prefab with other HudTutorial subclasses
			GameObject go = (GameObject)UnityEngine.Object.Instantiate(tutPrefab);
			if( go ){
				hudTut = go.GetComponent( typeof(TrophyTutorial) ) as TrophyTutorial;
				if( hudTut == null ){
					hudTut = go.AddComponent( typeof(TrophyTutorial) ) as TrophyTutorial;
				}
			}
		}
		return (TrophyTutorial)hudTut;
	}
	
	public virtual OptInTutorial OnOptInTutorial (){
		
		if( optInPrefab )
		{
			GameObject go = (GameObject)UnityEngine.Object.Instantiate(optInPrefab);
			if( go ){
				hudTut = go.GetComponent( typeof(OptInTutorial) ) as OptInTutorial;
				if( hudTut == null ){
					hudTut = go.AddComponent( typeof(OptInTutorial) ) as OptInTutorial;
				}
			}
		}
		return (OptInTutorial)hudTut;
	}
	
	public virtual ShopReminder OnShopReminder ()
    {
		if( tutPrefab )
		{
			// share the same prefab with other HudTutorial subclasses
			GameObject go = (GameObject)UnityEngine.Object.Instantiate(tutPrefab);
			if( go ){
				hudTut = go.GetComponent( typeof(ShopReminder) ) as ShopReminder;
				if( hudTut == null ){
					hudTut = go.AddComponent( typeof(ShopReminder) ) as ShopReminder;
				}
			}
		}

        if (hudTut)
        {
            instance.timeSpeed = 1;
			bakTimeSpeed = 1;
            Time.timeScale = 1;
        }
		return (ShopReminder)hudTut;
	}
	
	public virtual bool ShowRateDialog ()
    {
		return false;
	}
	
	public virtual RateDialog OnRateDialog ()
{
		RateDialog ret = null;
		if( ratePrefab ){
			GameObject dialogGO = (GameObject)UnityEngine.Object.Instantiate(ratePrefab);
			if( dialogGO ){
				ret = dialogGO.GetComponent( typeof(RateDialog) ) as RateDialog;
				if( ret == null ){
					ret = dialogGO.AddComponent( typeof(RateDialog) ) as RateDialog;
				}
			}
		}
		
		return ret;
	}

	[ContextMenu ("Reset Current Profile")]
	public virtual void ResetCurrentProfile (){
		SaveData.instance.CurrentProfile().ResetProfile();
		OnSave();
	}

	[ContextMenu ("Unlock All")]
	public virtual void UnlockAll (){
		EnableCheat( Cheat.CHEAT_UNLOCK_ALL, true );
	}
	
	public virtual void EnableAudio( bool b ){
		if( b ){
			AudioListener.pause = false;
			AudioListener.volume = 1;
		}
		else{
			AudioListener.pause = true;
			AudioListener.volume = 0;
		}
	}

	public virtual void InitBackButton (){
		
		if( backButton == null ){
			Transform tr = hudRoot.Find( "Back" );
			if( tr != null ){
				
				InitializeHudButtonMgr();
				
				// Move the button towards the camera, button input need higher precedence than slider
				const float buttonOffset = 15f;
				Vector3 newPos = tr.localPosition;
				newPos.z = buttonOffset;
				tr.localPosition = newPos;
				
				backButton = (ButtonEx)tr.GetComponent(typeof(ButtonEx));
				if( backButton ){
					backButton.SetButtonMgr( hudButtonMgr );
					backButton.gameObject.SetActive(false);
				}
			}
		}
	}
	
	public virtual void ShowBackButton ( bool b )
	{
		InitBackButton();
		if( backButton != null ){
			backButton.gameObject.SetActive(b);
		}
	}
	
	public virtual bool IsBackButtonActive (){
		bool ret = backButton != null;
		if( ret ){
			ret = backButton.gameObject.activeInHierarchy;
		}
		return ret;
	}
	
	public virtual void OnBack (){
		if( IsEndlessAssault() || currentStageIndex < 0 ){ currentLevel = GetStageSelectLevelName();}
		else if( currentStageIndex >= 0 ){ currentLevel = GetLevelSelectName( currentStageIndex );}
		if( lobby ){
			lobby.OnBack();
		}
	}

	public virtual bool GetAppPaused (){
		return appPaused;
	}
	
	public virtual void OnApplicationPause ( bool paused ){
		Debug.Log("OnApplicationPause: " + (paused ? "TRUE" : "FALSE"));
		if( hudCamera ){
			hudCamera.OnPause(paused);
		}
		
		if( SkyPreProcess.instance ){
			SkyPreProcess.instance.OnPause(paused);
		}
		appPaused = paused;
		UpsightMgr.OnApplicationPause(paused);
		KontagentOnPause(paused);
		
		if( paused ){
			accumulatedTime += Time.realtimeSinceStartup - lastResume;
			FlurryAgent.Instance.EndSession();
		}
		else{
			lastResume = Time.realtimeSinceStartup;
			UpsightMgr.SendContentRequest("game_launch", false);
			FlurryAgent.Instance.StartSession(FLURRY_API);
			
			bool myMusicPlaying = UtilPlugin.IsMusicPlaying();
			Debug.Log("\nMusic playing: " + myMusicPlaying + "\n");
			
			if( bgMusicPlaying != myMusicPlaying ){
				
				// Just stopped
				if( bgMusicPlaying ){
					Debug.Log("Resuming music because bgPlayer stopped");
					SetMusic( lastMusic, lastMusicLoop );
				}
				else{	// Just started, stop any music
					
					Debug.Log("Stopping music because of bgPlayer");
					StopMusic();
				}

				bgMusicPlaying = myMusicPlaying;
			}
        }
	}
	
	public virtual void OnAppQuit (){
		Debug.Log("OnApplicationQuit");
		FlurryAgent.Instance.EndSession();
		SaveData.SignOut();
	}
	
	public virtual void OnEnable (){
		UpsightMgr.OnEnable();
	}

	public virtual void OnDisable (){
		UpsightMgr.OnDisable();
	}
	
	public virtual void KontagentInit ()
	{
		KontagentStartSession();
		KontagentSendDeviceInfo();
	}
	
	public virtual void KontagentSendDeviceInfo (){
		#if UNITY_IPHONE && !UNITY_EDITOR
		KontagentPlugIn.ReportDeviceInfo( UtilPlugin.OpenUDID() );
		#endif
	}
	
	public virtual void KontagentStartSession (){
		#if UNITY_IPHONE && !UNITY_EDITOR
		KontagentPlugIn.StartSession( KontagentPlugIn.NPDV4_API_KEY, "2.0" );
		#elif UNITY_ANDROID && !UNITY_EDITOR
		KontagentPlugIn.Init();
		#endif
	}
	
	public virtual void KontagentOnPause ( bool paused ){
		#if UNITY_IPHONE && !UNITY_EDITOR
		if( paused ){
			KontagentPlugIn.EndSession();
		}
		else{
			KontagentStartSession();
		}
		#elif UNITY_ANDROID && !UNITY_EDITOR
		KontagentPlugIn.OnResume();
		#endif
}

	public virtual ConstData.InGameTheme GetCurrentInGameTheme (){
		ConstData.InGameTheme theme = 0;
		
		if( IsEndlessAssault() ){
			theme = ConstData.instance.endlessAssaultData[ (endlessAssaultDay)%ConstData.instance.endlessAssaultData.Length].theme;
			if( theme == ConstData.InGameTheme.count ){
				theme = (ConstData.InGameTheme)( endlessAssaultDay % (int)ConstData.InGameTheme.count);
			}
			return theme;
		}
		else if( IsChallenge() ){
			theme = ConstData.instance.challengeData[ currentChallenge].theme;
			if( theme == ConstData.InGameTheme.count ){
				theme = (ConstData.InGameTheme)( currentChallenge % (int)ConstData.InGameTheme.count);
			}
			return theme;
		}
		else if( currentStageIndex >= 0 && currentLevelIndex >= 0 ){
			theme = ConstData.instance.GetAssaultData( currentStageIndex, currentLevelIndex).theme;
			if( theme == ConstData.InGameTheme.count ){
				theme = (ConstData.InGameTheme)( ConstData.instance.StageAssault2AbsoluteIndex( currentStageIndex, currentLevelIndex ) % (int)ConstData.InGameTheme.count);
			}
			return theme;
		}
		return ConstData.InGameTheme.JUNGLE;
	}
	
	public virtual bool OnLevelEndScreen ()
{
		return onLevelEndScreen;
	}


	public virtual void ShowWarning ()
{
	}
	
	public virtual void HideWarning (){
	}
	
	public virtual void InitWarning (){
		SetWarningState( WarningState.WARNING_OFF );
		// turn off the text that has been activated on the pause menu
		if( hudMsgGO[ 27] ){
			hudMsgGO[ 27].SetActive(false);
		}
	}
	
	public virtual void SetWarningState ( WarningState newState )
{
		if( warningState != newState ){
			warningState = newState;
			warningSequenceNumber ++;
		}
	}
	
	public virtual string EventEaName (){
		return "endless_assault_" + (endlessAssaultDay+1);
	}
	
	public virtual string EventChallengeName (){
		return "challenge_" + (currentChallenge+1);
	}
	
	public virtual string EventStageName (){
		return "stage_" + (currentStageIndex+1) + "_level_" + (currentLevelIndex+1);
	}

	public virtual string EventName (){
		
		if( IsChallenge() ){
			return EventChallengeName();
		}
		
		if( IsEndlessAssault() ){
			return EventEaName();
		}
		
		return EventStageName();
	}

	public virtual string KontagentEventStageName (){
		return "chapter_" + (currentStageIndex+1) + "_level_" + (currentLevelIndex+1);
	}
	
	public virtual void SendKontagentEvent ( string st1, string n, string v ){
        #if UNITY_IPHONE && !UNITY_EDITOR
		KontagentPlugIn.ReportEvent(st1, n, v);
		#elif UNITY_ANDROID && !UNITY_EDITOR
		KontagentPlugIn.ReportEvent(st1, n, v);
		#endif
	}
	
	public virtual void SendKontagentStageEvent ( string st1, string n, string v ){
		#if UNITY_IPHONE && !UNITY_EDITOR
		KontagentPlugIn.ReportEvent(st1, KontagentPlugIn.GAME_ID + "._STAGE_" + n, v);
		#elif UNITY_ANDROID && !UNITY_EDITOR
		KontagentPlugIn.ReportEvent(st1, KontagentPlugIn.GAME_ID + "._STAGE_" + n, v);
		#endif
	}
	
	public virtual void SendKontagentEaEvent ( string st1, string n, string v ){
		#if UNITY_IPHONE && !UNITY_EDITOR
		KontagentPlugIn.ReportEvent(st1, KontagentPlugIn.GAME_ID + "._EA_" + n, v);
		#elif UNITY_ANDROID && !UNITY_EDITOR
		KontagentPlugIn.ReportEvent(st1, KontagentPlugIn.GAME_ID + "._EA_" + n, v);
		#endif
	}
	
	public virtual void SendKontagentChallengeEvent ( string st1, string n, string v ){
		#if UNITY_IPHONE && !UNITY_EDITOR
		KontagentPlugIn.ReportEvent(st1, KontagentPlugIn.GAME_ID + "._CH_" + n, v);
		#elif UNITY_ANDROID && !UNITY_EDITOR
		KontagentPlugIn.ReportEvent(st1, KontagentPlugIn.GAME_ID + "._CH_" + n, v);
		#endif
	}
	
	public virtual void PauseTime ( PauseReason _pauseReason ){
		if( bakSpeed < 0 ){
			bakSpeed = instance.timeSpeed;
			instance.timeSpeed = 0;
		}
		pauseReason = _pauseReason;
	}
	
	public virtual void UnPauseTime (){
		if( bakSpeed >= 0 ){
			instance.timeSpeed = bakSpeed;
			Time.timeScale = bakSpeed;
			bakSpeed = -1;
			pauseReason = PauseReason.COUNT;
		}
	}
	
	public virtual void SetPauseReason ( PauseReason reason ){
		pauseReason = reason;
	}
	
	public virtual Profile.LevelData GetCurrentLevelData (){
		if( instance.currentStageIndex < 0 || instance.currentLevelIndex < 0 ){ return null;}
		
		Profile prof = SaveData.instance.CurrentProfile();
		Profile.StageData stageDataFile = prof.stageData[ instance.currentStageIndex];
		Profile.LevelData levelDataFile = stageDataFile.levelData[ instance.currentLevelIndex];
		return levelDataFile;
	}
}
