public partial class GlobalObj : UnityEngine.MonoBehaviour
{
	public System.Collections.IEnumerator EndMusicLoop()
	{
		UnityEngine.AudioClip clip;
		// Picks one of the two victory clips with roughly even odds, since Random.Range over
		// floats returns a value from 0 to 1 and 0.5 splits that range.
		this.SetMusic( ( ( UnityEngine.Random.Range( 0f, 1f ) <= 0.5f ) ? "Victory_02" : "Victory_01" ), false );
		if ( this.musicAudioSource.clip != null )
		{
			clip = this.musicAudioSource.clip;
			// The coroutine waits exactly one play-through of the clip just set, read from the
			// source rather than from a fixed duration.
			yield return new UnityEngine.WaitForSeconds( this.musicAudioSource.clip.length );
			// The end loop starts only if the victory clip is still current after the wait; if
			// other music was set meanwhile, nothing is switched.
			if ( this.musicAudioSource.clip == clip )
			{
				GlobalObj.instance.SetMusic( "Vikings_loop_Endmusic", true, 1.5f );
			}
		}
	}
	
	public System.Collections.IEnumerator EndMusicLoseLoop()
	{
		UnityEngine.AudioClip clip;
		GlobalObj.instance.SetMusic( "Defeat_01", false );
		if ( this.musicAudioSource.clip != null )
		{
			clip = this.musicAudioSource.clip;
			// Same wait as the victory path: one play of the defeat clip, then the end loop starts
			// only if that clip is still on the source.
			yield return new UnityEngine.WaitForSeconds( this.musicAudioSource.clip.length );
			if ( this.musicAudioSource.clip == clip )
			{
				GlobalObj.instance.SetMusic( "Vikings_loop_Endmusic", true, 1.5f );
			}
		}
	}
	
	public System.Collections.IEnumerator DropDownPlanksHidden( OnPlanksHidden onHidden )
	{
		if ( this.shop != null )
		{
			this.HideDropDown();
			// Sets the pause reason to COUNT and restores timeSpeed from bakTimeSpeed before the
			// shop begins closing.
			this.pauseReason = PauseReason.COUNT;
			GlobalObj.instance.timeSpeed = this.bakTimeSpeed;
			this.StartCoroutine_Auto( this.OnCloseShop() );
			// Gives the close sequence 0.45 s before acting on onHidden; any value not tested
			// below does nothing after the wait.
			yield return new UnityEngine.WaitForSeconds( 0.45f );
			if ( onHidden == OnPlanksHidden.LOAD_NEXT_LEVEL )
			{
				this.OnLoadNextLevel();
				this.dropDownMenuState = DropDownMenuState.DISABLED;
			}
			else if ( onHidden == OnPlanksHidden.SHOP_SHORTCUT_DESTROY )
			{
				this.DestroyShopShortcut();
			}
			else if ( onHidden == OnPlanksHidden.NONE )
			{
				this.DestroyShopShortcut();
			}
		}
		else
		{
			// With no shop open, the request is passed on to StartPausedDropDownHide with the same
			// onHidden value.
			this.StartPausedDropDownHide( false, onHidden );
		}
	}
	
	public System.Collections.IEnumerator OnReloadLevel()
	{
		// If CheckCRC returns false, the coroutine ends without doing anything.
		if ( ConstData.instance.CheckCRC() )
		{
			this.RestoreLockCoins();
			AudioMgr.instance.StopAllLoops();
			this.HideWarning();
			// When coming from the level-end screen, the flag is cleared and the current music
			// keeps playing; otherwise the music is stopped.
			if ( this.onLevelEndScreen )
			{
				this.onLevelEndScreen = false;
			}
			else
			{
				this.StopMusic();
			}
			SaveData.instance.CurrentProfile().SelectBoosters( GlobalObj.instance.GetDisableBoosters() );
			this.ShowShopShortcut( false );
			this.autoPauseEnabled = false;
			if ( SceneDefs.instance )
			{
				SceneDefs.instance.OnAbortScene();
			}
			this.LevelEndHideHUD();
			this.DisableBackButton( false );
			this.pauseReason = PauseReason.COUNT;
			// All three speed values go back to 1, so the reloaded level does not start paused or
			// fast.
			GlobalObj.instance.timeSpeed = 1f;
			this.bakTimeSpeed = 1f;
			UnityEngine.Time.timeScale = 1f;
			// Waits for the HUD hide to finish before the level is rebuilt; NONE is passed here,
			// where OnExit passes SHOP_SHORTCUT_DESTROY.
			yield return this.StartCoroutine(this.OnHideHUD( OnPlanksHidden.NONE ));
			if ( this.IsEndlessAssault() )
			{
				this.InitializeEndlessAssaultMode();
				this.LoadEndlessFirstAssault();
			}
			else
			{
				GlobalObj.instance.RestartLevel();
			}
			if ( SceneDefs.instance != null )
			{
				SceneDefs.instance.OnStopAmbient();
			}
		}
	}
	
	public System.Collections.IEnumerator OnExit()
	{
		if ( ConstData.instance.CheckCRC() )
		{
			this.RestoreLockCoins();
			AudioMgr.instance.StopAllLoops();
			this.HideWarning();
			this.ResetShopReminder();
			this.ShowShopShortcut( false );
			this.autoPauseEnabled = false;
			// Chained assignment sets lastPlayedStage, lastPlayedLevel and lastTutotial to -1.
			this.lastTutotial = ( this.lastPlayedLevel = ( this.lastPlayedStage = -1 ) );
			this.DisableBackButton( false );
			this.pauseReason = PauseReason.COUNT;
			GlobalObj.instance.timeSpeed = 1f;
			this.bakTimeSpeed = 1f;
			UnityEngine.Time.timeScale = 1f;
			this.LevelEndHideHUD();
			yield return this.StartCoroutine(this.OnHideHUD( OnPlanksHidden.SHOP_SHORTCUT_DESTROY ));
			// Challenge is checked before endless assault, so if both report true, the challenge
			// select screen is loaded.
			if ( this.IsChallenge() )
			{
				this.LoadChallengeSelect();
			}
			else if ( this.IsEndlessAssault() )
			{
				this.EndEndlessAssault();
				this.LoadStageSelect();
			}
			else
			{
				this.LoadLevelSelect();
			}
			if ( SceneDefs.instance != null )
			{
				SceneDefs.instance.OnStopAmbient();
			}
			this.StopMusic();
		}
	}
	
	public virtual System.Collections.IEnumerator PlayMusicForDuration( string clipName, bool loop, float fadeTime, OnMusicChanged onLoaded )
	{
		UnityEngine.WWW bundleLoad;
		UnityEngine.AudioClip musicClip;
		// The bundle name depends on the saved language; yielding the WWW suspends the coroutine
		// until the download completes.
		bundleLoad = new UnityEngine.WWW( ResourceMgr.GetWWWMusicBundleName(SaveData.instance.GetLanguage()) );
		yield return bundleLoad;
		// If the bundle, the asset or the AudioClip cast is missing, the coroutine ends silently:
		// the music is not changed and onLoaded is not called.
		if ( bundleLoad.assetBundle != null )
		{
			this.assetBundle = bundleLoad.assetBundle;
			if ( this.assetBundle != null )
			{
				object obj = this.assetBundle.Load( clipName );
				if ( !Boo.Lang.Runtime.RuntimeServices.EqualityOperator( obj, null ) )
				{
					musicClip = obj as UnityEngine.AudioClip;
					if ( musicClip != null )
					{
						this.currentMusicName = clipName;
						this.musicAudioSource.clip = musicClip;
						this.musicAudioSource.loop = loop;
						this.musicAudioSource.Play();
						// The fade-in starts after Play, and the callback runs only once the new
						// clip is actually playing.
						this.MusicFadeIn( fadeTime );
						if ( onLoaded != null )
						{
							onLoaded();
						}
					}
				}
			}
		}
	}

	public static System.Collections.IEnumerator WorldPopUp( UnityEngine.Vector3 pos, string text )
	{
		PointsEvent pe;
		// Static, so it can be started from any MonoBehaviour. It waits 1.5 s, then takes item 0
		// from the points-event manager.
		yield return new UnityEngine.WaitForSeconds( 1.5f );
		pe = null;
		pe = SceneDefs.instance.GetMgr( (int)MgrType.POINTS_EVENT_MGR ).ActivateItem( 0 ) as PointsEvent;
		// The item is re-initialised only if it could be cast to PointsEvent.
		if ( pe )
			pe.ReInit( pos, text, PointsEvent.AnimType.SUM, true );
	}
	
	public System.Collections.IEnumerator OnCloseShop()
	{
		ShopType shopType;
		if ( this.shop )
		{
			// The type is read before the shop is destroyed, because it is needed again after
			// DestroyShop.
			shopType = this.shop.GetShopType();
			if ( shopType == ShopType.STAGE_SELECT_SHOP || shopType == ShopType.LEVEL_SELECT_SHOP )
			{
				if ( this.grabCam != null )
				{
					this.grabCam.enabled = true;
				}
				this.hudCamera.StartFadeOut( this.OnShopFadeComplete, null );
			}
			else if ( shopType == ShopType.LOBBY_SHOP )
			{
				if ( this.lobby )
				{
					this.lobby.OnBackFromShop();
				}
				if ( this.menuPlankData.planksDownPrefab )
				{
					// DontRequireReceiver keeps Unity from reporting an error when no component on
					// the prefab handles OnCloseShopCB.
					this.menuPlankData.planksDownPrefab.SendMessage( "OnCloseShopCB", null, UnityEngine.SendMessageOptions.DontRequireReceiver );
				}
			}
			// Waits for the shop's own close coroutine before destroying it.
			yield return this.StartCoroutine(this.shop.OnClose());
			this.DestroyShop();
			if ( shopType == ShopType.STAGE_SELECT_SHOP || shopType == ShopType.LEVEL_SELECT_SHOP )
			{
				this.shopActive = false;
				this.ShowShopShortcut( true );
				this.ShowStarCount( true );
			}
		}
		// Runs even when no shop exists. Every level down to element 5 is null-checked before its
		// blinking is cleared.
		if (  (!Boo.Lang.Runtime.RuntimeServices.EqualityOperator( this.buttonData, null ) )  && (
	!Boo.Lang.Runtime.RuntimeServices.EqualityOperator( this.buttonData.buttonData, null ) )  && (
	!Boo.Lang.Runtime.RuntimeServices.EqualityOperator( this.buttonData.buttonData[ 5 ], null ) )   )
		{
			this.buttonData.buttonData[ 5 ].blinking = false;
		}
	}
	
	public System.Collections.IEnumerator HandHide( float time )
	{
		if ( this.handGO )
		{
			UnityEngine.Vector2 handPosS;
			UnityEngine.Ray ray;
			UnityEngine.Plane plane;
			float intersection;
			UnityEngine.Vector3 pointIn3DAt;
			handPosS = InputMgr.instance.currentCam.WorldToScreenPoint( this.handGO.transform.position );
			// Keeps the hand's screen x and moves it to the top edge of the screen. For example,
			// screen point (400, 200) on a 600-pixel-high screen becomes (400, 600).
			handPosS.y = UnityEngine.Screen.height;
			ray = new UnityEngine.Ray();
			plane = new UnityEngine.Plane();
			intersection = 10000f;
			ray = InputMgr.instance.currentCam.ScreenPointToRay( handPosS );
			// This plane is z = 0 with normal (0, 0, -1). A ray that misses it, for example one
			// parallel to it, makes the hand get destroyed at once without the tween.
			plane = new UnityEngine.Plane( new UnityEngine.Vector3( 0f, 0f, -1f ), new UnityEngine.Vector3( 0f, 0f, 0f ) );
			if ( plane.Raycast( ray, out intersection ) )
			{
				pointIn3DAt = ray.GetPoint( intersection );
				// The target is lowered by 10 world units from the point where the top-edge ray
				// meets the plane.
				pointIn3DAt.y -= 10f;
				UnityEngine.GameObject handObj = this.handGO;
				Boo.Lang.Hash tweenArgs = new Boo.Lang.Hash();
				tweenArgs.Add( "x", pointIn3DAt.x );
				tweenArgs.Add( "y", pointIn3DAt.y );
				tweenArgs.Add( "z", pointIn3DAt.z );
				tweenArgs.Add( "easeType", "easeInOutQuad" );
				tweenArgs.Add( "time", time );
				iTween.MoveTo( handObj, tweenArgs );
				// Waits the same time as the tween so the hand is destroyed only after it finishes
				// moving.
				yield return new UnityEngine.WaitForSeconds( time );
				this.DestroyHand();
			}
			else
			{
				this.DestroyHand();
			}
		}
	}
}
