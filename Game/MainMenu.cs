/*
 * Runs the main menu scene as a state machine. Update calls the handler for the current State
 * (intro, drop-down, button select, settings) and, unless a back-button exit was taken, then
 * advances the ship animation, any open credits or stats overlay, the sea shader clocks and the
 * timed arm events. Awake must run first, because it makes sure GlobalObj exists and sets
 * instance. Start then gathers scene objects by name and picks the entry path from
 * GlobalObj.mainMenuIntroState. Ship clip changes go through the Request methods, which start a
 * clip at once or park it in drakkarRequestedState until the current clip allows interruption or
 * ends.
 */
using System;
using UnityEngine;
using System.Collections;

[Serializable]
public partial class MainMenu : MonoBehaviour
{
	/// <summary>
	/// Copied from GlobalObj in Start. It picks touch or mouse for GetInput, GetInputDown and
	/// GetInputPos. UpdateButtonState reads GlobalObj's own flag instead.
	/// </summary>
	bool touchInput = false;

	
	/// <summary>
	/// Elapsed-time thresholds in seconds, consumed in order by UpdateEvents after eventOffset is
	/// added. Entry 0 triggers ShowArmsMusic and entry 1 triggers ShowArmsCapella.
	/// </summary>
	[NonSerialized]
	public static float[] eventCount = new float[]{6.5f,10.583333f};
	
	/// <summary>
	/// The same delay is passed to the singers' AudioSource and waited for in DoPlayDelayedIntro
	/// before the ship intro clip starts, so the song and the clip begin together.
	/// </summary>
	public float 				songDelay = 0.3f;
	/// <summary>
	/// Comes from the "Singers" child in Start. It stays null when that child is absent, and
	/// PlaySong then does nothing.
	/// </summary>
	AudioSource			songAudio;
	
	public GameObject[]         credits_Torrivia;
    public GameObject           credits_AS;
	public GameObject			credits_Xiamen;
	public GameObject			credits_Thanks;
	public GameObject			credits_Disclaimer;
	
	public GameObject 			statsMenuPrefab;
	public GameObject 			statPrefab;
	
	public Transform            drakkar;

    /// <summary>
    /// These inspector arrays are replaced in Start by rigidbodies found by name prefix, but only
    /// for the kinds that have at least one match in the scene.
    /// </summary>
    public Rigidbody[]          helmet;
    public Rigidbody[]          shield;
    public Rigidbody[]          spear;
    public Rigidbody[]          mace;
	
	/// <summary>
	/// OnTouchShield looks up the shield's array index as a value in this table and uses the
	/// position where it is found. For example, a body at shield[5] matches the value 5 at position
	/// 2, so it becomes 2.
	/// </summary>
	[NonSerialized]
	public static int[]		 	shieldIndex2ID = new int[]{1,0,5,3,2,4};
	[NonSerialized]
	public static int[]		 	helmetIndex2ID = new int[]{1,0,5,3,2,4};
	
	/// <summary>
	/// Rebuilt in Start from the ship's numbered ArmSword children when at least one exists.
	/// </summary>
	public GameObject[]         sword;
	
	/// <summary>
	/// Set in Awake. OnDestroy clears it only while it still points to this object, so a newer
	/// menu's reference is kept.
	/// </summary>
	[NonSerialized]
	public static MainMenu       instance;
	
	Vector2                     lastMouse = new Vector2(0,0);
	
	public GameObject[] 			arms;
	
	public AudioClip				mainMenuMusic;
	
	/// <summary>
	/// Both layer indices are resolved by name in Awake. The raycasts in this class use GlobalObj's
	/// itemsLayer instead.
	/// </summary>
	[HideInInspector]
	public int						itemsLayer;
	[HideInInspector]
	public int						handlesLayer;
	
	/// <summary>
	/// Holds one shared material per child of "Sea". Each parallel curve array stores x as the
	/// current clock, y as the value to wrap back to, and z as the wrap point. The arrays are
	/// filled only when a "Sea" object exists.
	/// </summary>
	Material[]						seaMaterial;
	Vector3[]						seaTimeCurve1;
	Vector3[]						seaTimeCurve2;
	Vector3[]						seaTimeCurve3;
	Vector3[]						seaPanTime;
	
	/// <summary>
	/// Builds a quad spanning -1..1 in x and y at z = 1, with UVs 0..1, and adds a MeshFilter and a
	/// MeshRenderer whose new material uses the HUD_BG shader with bgTex. It returns early when the
	/// mesh already exists or no texture is set, so repeated calls add no extra components.
	/// </summary>
	virtual public void CreateBGMesh()
	{
		if (bgMesh || !bgTex)
			return;
		
		bgMesh = new Mesh();
		bgMesh.name = gameObject.name;
		
		Vector2 minCorner = new Vector2(-1, -1);
		Vector2 maxCorner = new Vector2(1, 1);
		
		bgMesh.vertices = new Vector3[]{
			new Vector3(minCorner.x, minCorner.y, 1),
			new Vector3(maxCorner.x, minCorner.y, 1),
			new Vector3(maxCorner.x, maxCorner.y, 1),
			new Vector3(minCorner.x, maxCorner.y, 1)};
		
		bgMesh.uv = new Vector2[]{
			new Vector2(0, 0),
			new Vector2(1, 0),
			new Vector2(1, 1),
			new Vector2(0, 1)};
		
		// The quad is two triangles, 0-1-2 and 0-2-3, sharing the 0-2 diagonal.
		bgMesh.SetTriangles(new int[]{0,1,2,0,2,3}, 0);
		
		MeshFilter meshFilter = gameObject.AddComponent(typeof(MeshFilter)) as MeshFilter;
		if (meshFilter)
			meshFilter.sharedMesh = bgMesh;
		
		bgRenderer = gameObject.AddComponent(typeof(MeshRenderer)) as MeshRenderer;
		if (bgRenderer)
		{
			bgMat = new Material(Shader.Find("viking/Menu/HUD_BG"));
			bgMat.name = "HUD_BG";
			bgMat.SetTexture("_MainTex", bgTex);
			bgMat.SetColor("_TintColor", Color.white);
			bgMat.SetFloat("_BlurFactor", 0);
			bgRenderer.sharedMaterial = bgMat;
			bgRenderer.enabled = true;
		}
    }
	
	Camera						currentCam;
	bool						inputDisabled = false;
	
	GameObject					dropDownMenu;
	GameObject					signTitle;
	
	GameObject					drakkarRoot;
	GameObject					settingsRoot;
	
	GameObject					clouds;
	GameObject					clouds_Far;
	
	[HideInInspector]
	public bool					disableDrakkarTouch = false;
	
	/// <summary>
	/// Holds one entry per ButtonType value. RecursiveInitializeMenu assigns indices by tag: Play
	/// 0, Options 1, Facebook 2, Twitter 3, Rate 4. Raycast hits are mapped back to an entry
	/// through Button.buttonType.
	/// </summary>
	public ButtonData[]			buttonData = new ButtonData[Enum.GetValues(typeof(ButtonType)).Length];
	/// <summary>
	/// Amount per second by which a button's onFactor drops while it is not hovered.
	/// </summary>
	public float				buttonCoolDownSpeed = 0.1f;
	/// <summary>
	/// Multiplies the blink clock inside the sine in UpdateButtonState, so higher values blink
	/// faster.
	/// </summary>
	public float				buttonSelectBlinkFrequency = 2.5f;
	float						buttonBlinkTime = 0;
	
	public State				state = State.INTRO;
	public MenuState			menuState = MenuState.MAIN;
	
	virtual public void StartIntro()
	{
		state = State.INTRO;
	}
	virtual public void UpdateIntro()
	{
	}
	
	/// <summary>
	/// A press before DoDropDownMain fires cancels that timer and shows the menu at once. The
	/// coroutine must have been started by name for StopCoroutine(string) to stop it.
	/// </summary>
	virtual  public void UpdateDropDownMain()
	{
        if (!dropDownVisible && GetInputDown()) {
            StopCoroutine("DoDropDownMain");
            ShowDropDown();
        }
	}
	
	public Texture				bgTex;
	Material					bgMat;
	
	Mesh						bgMesh;
	Renderer					bgRenderer;
	
	public float 				time = 1f;
	
	/// <summary>
	/// drakkarState is the clip now playing. drakkarRequestedState is a pending change, applied
	/// when the current clip reports it can be interrupted or, for the intro, when it ends.
	/// </summary>
	public DrakkarState			drakkarState = DrakkarState.DRAKKAR_NONE;
	public DrakkarState			drakkarRequestedState = DrakkarState.DRAKKAR_NONE;
	
	/// <summary>
	/// Both flags are cleared whenever a new intro or outro starts, and are set by the
	/// OnIntro/OnOutroCanBeInterrupted handlers.
	/// </summary>
	public bool					introCanBeInterrupted = false;
	public bool					outroCanBeInterrupted = false;
	
	bool						vikingSongPlayed = false;
	bool						vikingMusicPlayed = false;
	
	/// <summary>
	/// If an outro was requested while the intro could not be cut, it starts now. Otherwise the
	/// flag is recorded so that a later RequestStartDrakkarOutro starts it immediately.
	/// </summary>
	virtual public void OnIntroCanBeInterrupted()
	{
		if(drakkarRequestedState == DrakkarState.DRAKKAR_OUTRO) {
			StartDrakkarOutro();
		} else {
			introCanBeInterrupted = true;
		}
	}
	virtual public void OnOutroCanBeInterrupted()
	{
		if(drakkarRequestedState == DrakkarState.DRAKKAR_INTRO) {
			StartDrakkarIntro();
		} else {
			outroCanBeInterrupted = true;
		}
	}
	
	/// <summary>
	/// currentEventCount of -1 means no timed events are running. eventInitTime is a realtime
	/// stamp, and eventOffset shifts every threshold.
	/// </summary>
	float						eventOffset = 0f;
	int							currentEventCount = -1;
	float						eventInitTime = 0;
	
	/// <summary>
	/// The first call plays the song and delays the clip through DoPlayDelayedIntro. Later calls
	/// cross-fade straight into the intro. Clearing both flags makes new requests queue until the
	/// clip signals again.
	/// </summary>
	virtual public void StartDrakkarIntro()
	{
		introCanBeInterrupted = false;
		outroCanBeInterrupted = false;
		
		drakkarState = DrakkarState.DRAKKAR_INTRO;
        if (!vikingSongPlayed)
            StartCoroutine_Auto(DoPlayDelayedIntro());
        else
            drakkarRoot.animation.CrossFade("Drakkar_Into", 0.5f);
	}
	
	/// <summary>
	/// GlobalObj.firstTimeEventOffset is cleared here, so only the first run in its lifetime uses
	/// -0.5 and later runs use 0.33. The event clock starts only after the songDelay wait,
	/// alongside the clip.
	/// </summary>
	virtual public IEnumerator DoPlayDelayedIntro()
	{		
		if(GlobalObj.instance.firstTimeEventOffset)
		{
			GlobalObj.instance.firstTimeEventOffset = false;
			eventOffset = -0.5f;
		}
		else
			eventOffset = 0.33f;
		
		vikingSongPlayed = true;
		
		PlaySong(songDelay);
		
		yield return new WaitForSeconds(songDelay);
		
		drakkarRoot.animation.CrossFade("Drakkar_Into",0.5f);
		
		StartEventCount();
	}
	
	/// <summary>
	/// Uses realtimeSinceStartup, so event timing ignores the Time.timeScale that Update sets from
	/// time.
	/// </summary>
	virtual public void StartEventCount()
	{
		eventInitTime = Time.realtimeSinceStartup;
		currentEventCount = 0;
	}
	
	/// <summary>
	/// Fires at most one event per frame. A negative elapsed time fires at once, and the counter
	/// drops back to -1 after the last entry. For example, with offset 0.33 entry 0 fires at 6.83 s
	/// and entry 1 at about 10.91 s.
	/// </summary>
	virtual public void UpdateEvents()
	{
		
		if(currentEventCount >= 0)
		{
			float t = Time.realtimeSinceStartup - eventInitTime;
			if( (t>=(eventCount[currentEventCount]+eventOffset)) || (t<0) )
			{
				switch(currentEventCount)
				{
				case 0:
					ShowArmsMusic();
					break;
				case 1:
					ShowArmsCapella();
					break;
				default:
					break;
				}
				
				currentEventCount++;
				if(currentEventCount>=eventCount.Length)
					currentEventCount = -1;
			}
		}
	}
	
	/// <summary>
	/// Moves the ship root to x = -259 and keeps its y and z.
	/// </summary>
	virtual public void SetDrakkarOffscreen()
	{
		float x = -259;
		Vector3 pos = drakkarRoot.transform.position;
		pos.x = x;
		drakkarRoot.transform.position = pos;
	}
	
	/// <summary>
	/// While the intro is already playing the request is only recorded. From loop or no clip it
	/// starts at once. During the outro it starts now only if the outro has allowed interruption,
	/// and is queued otherwise.
	/// </summary>
	virtual public void RequestStartDrakkarIntro()
	{		
		switch(drakkarState)
		{
		case DrakkarState.DRAKKAR_INTRO:
			drakkarRequestedState = DrakkarState.DRAKKAR_INTRO;
			break;
		case DrakkarState.DRAKKAR_LOOP:		
		case DrakkarState.DRAKKAR_NONE:
			StartDrakkarIntro();
			break;
		case DrakkarState.DRAKKAR_OUTRO:
			if(outroCanBeInterrupted)
				StartDrakkarIntro();
			else	
				drakkarRequestedState = DrakkarState.DRAKKAR_INTRO;
			break;
		}
	}
	
	/// <summary>
	/// The outro clip plays only while state is SETTINGS, but the pending request is cleared in
	/// every state. So a queued outro reached outside settings is simply dropped.
	/// </summary>
	virtual public void StartDrakkarOutro()
	{
		if(state == State.SETTINGS)	
		{
		drakkarState = DrakkarState.DRAKKAR_OUTRO;
		outroCanBeInterrupted = false;
		introCanBeInterrupted = false;
		
		drakkarRoot.animation.CrossFade("Drakkar_Outro",1.5f);
		}
		
		drakkarRequestedState = DrakkarState.DRAKKAR_NONE;
	}
	
	/// <summary>
	/// Mirrors RequestStartDrakkarIntro: queue while an uninterruptible intro or any outro is
	/// playing, and start at once from loop or no clip.
	/// </summary>
	virtual public void RequestStartDrakkarOutro()
	{
		switch(drakkarState)
		{
		case DrakkarState.DRAKKAR_INTRO:
			if(introCanBeInterrupted)
				StartDrakkarOutro();
			else
				drakkarRequestedState = DrakkarState.DRAKKAR_OUTRO;
			break;
		case DrakkarState.DRAKKAR_LOOP:		
		case DrakkarState.DRAKKAR_NONE:
			StartDrakkarOutro();
			break;
		case DrakkarState.DRAKKAR_OUTRO:
			drakkarRequestedState = DrakkarState.DRAKKAR_OUTRO;
			break;
		}
	}
	
	/// <summary>
	/// Reached when the intro clip ends. A pending intro replays the intro and leaves LOOP as the
	/// next request. A pending outro plays the outro only in SETTINGS and otherwise falls back to
	/// the loop. The default branch switches to the loop and leaves drakkarRequestedState as it
	/// was.
	/// </summary>
	virtual public void StartDrakkarLoop()
	{
		switch(drakkarRequestedState)
		{
		case DrakkarState.DRAKKAR_INTRO:
			drakkarRequestedState = DrakkarState.DRAKKAR_LOOP;
			drakkarState = DrakkarState.DRAKKAR_INTRO;
			introCanBeInterrupted = false;
			drakkarRoot.animation.CrossFade("Drakkar_Into",0.5f);
			break;
		case DrakkarState.DRAKKAR_OUTRO:
			if(state == State.SETTINGS)		
			{
				drakkarRequestedState = DrakkarState.DRAKKAR_LOOP;
				drakkarState = DrakkarState.DRAKKAR_OUTRO;
				outroCanBeInterrupted = false;
				drakkarRoot.animation.CrossFade("Drakkar_Outro",1.5f);
			}
			else
			{
				drakkarState = DrakkarState.DRAKKAR_LOOP;
				drakkarRoot.animation.CrossFade("Drakkar_Loop",0);
				drakkarRequestedState = DrakkarState.DRAKKAR_NONE;
			}
			break;
		default:
			drakkarState = DrakkarState.DRAKKAR_LOOP;
			drakkarRoot.animation.CrossFade("Drakkar_Loop",0);
			break;
		}	
	}
	
	/// <summary>
	/// Only the intro is polled: once its normalizedTime reaches 1, StartDrakkarLoop picks what
	/// follows. The outro has no end handling here.
	/// </summary>
	virtual public void UpdateDrakkar()
	{
		switch(drakkarState)
		{
		case DrakkarState.DRAKKAR_INTRO:
			if (!(drakkarRoot.animation["Drakkar_Into"].normalizedTime < 1.0f))
				StartDrakkarLoop();
			break;
		case DrakkarState.DRAKKAR_OUTRO:
			break;
		}		
	}
	
	/// <summary>
	/// The wait times go into fields because both coroutines are started by name with no argument.
	/// Starting them by name also lets StopCoroutine(string) cancel them later in
	/// UpdateDropDownMain and DoChangeToSettings.
	/// </summary>
	virtual public void StartDropDownMain(float signWaitTime, float dropDownWaitTime)
	{
		disableDrakkarTouch = false;
		state = State.DROP_DOWN_MAIN;
		menuState = MenuState.MAIN;
		
		if(drakkarRoot)
			RequestStartDrakkarIntro();
		
        privateDropDownWaitTime = dropDownWaitTime;
        privateSignWaitTime = signWaitTime;

        StartCoroutine("DoDropDownMain");
        StartCoroutine("DoDropSignTitle");
	}
	
    private float privateDropDownWaitTime;
    private float privateSignWaitTime;
    /// <summary>
    /// The signVisible guard keeps a second run from replaying the sound and the Appear clip.
    /// </summary>
    virtual public IEnumerator DoDropSignTitle()
    {
        yield return new WaitForSeconds(privateSignWaitTime);

        if (!signVisible) {
            Play(MainMenuSoundType.LEFT_DROP_DOWN);
            signTitle.animation.CrossFade("Appear", 00);
            signVisible = true;
        }
    }
	
	/// <summary>
	/// Waits 1.5 s before sending the "main_menu" content request.
	/// </summary>
	virtual public IEnumerator DoSendContentRequest()
	{
		yield return new WaitForSeconds(1.5f);
		UpsightMgr.SendContentRequest("main_menu", false);
	}		
	
    /// <summary>
    /// Waits the stored delay, then shows the menu. ShowDropDown itself guards against a second
    /// Appear.
    /// </summary>
    virtual public IEnumerator DoDropDownMain()
    {
        yield return new WaitForSeconds(privateDropDownWaitTime);
        ShowDropDown();
    }
	
    /// <summary>
    /// The Appear clip and the queued Loop play only the first time. Every call resets the five
    /// hard-coded button highlights to 0, reactivates them, and switches to WAIT_FOR_SELECT.
    /// </summary>
    virtual public void ShowDropDown()
    {
        if (!dropDownVisible) {
            dropDownVisible = true;

            Play(MainMenuSoundType.RIGHT_DROP_DOWN);
            dropDownMenu.animation.CrossFade("Appear", 00);
            dropDownMenu.animation.CrossFadeQueued("Loop", 0);
        }
		
		UpdateButtonMat(0,0);
		UpdateButtonMat(1,0);
		UpdateButtonMat(2,0);
		UpdateButtonMat(3,0);
		UpdateButtonMat(4,0);
		
		buttonData[0].active = true;
		buttonData[1].active = true;
		buttonData[2].active = true;
		buttonData[3].active = true;
		buttonData[4].active = true;
		
		StartWaitForSelect();
    }
	
	
	virtual public void StartWaitForSelect()
	{
		state = State.WAIT_FOR_SELECT;
	}
	private Button selectedButton = null;
	/// <summary>
	/// Implements press-then-release. The button under the pointer at press is remembered, and its
	/// action runs only if the same button is still under the pointer at release. Releasing
	/// elsewhere cancels, and selectedButton is cleared on every release.
	/// </summary>
	virtual public void UpdateWaitForSelect()
	{
		UpdateButtonState();
		
		if (GetInput()) {
			if (selectedButton == null) {
		        // Casts from Camera.main against GlobalObj's items layer only.
		        Ray ray = Camera.main.ScreenPointToRay(GetInputPos());
		        RaycastHit hit = new RaycastHit();

		        if (Physics.Raycast(ray, out hit, Mathf.Infinity, 1 << GlobalObj.instance.itemsLayer)) {
		            Button button = hit.transform.gameObject.GetComponent(typeof(Button)) as Button;
		            if (button) {
		                AudioMgr.instance.PlayClip(SoundType.BIG_BUTTON_PUSH);
		                selectedButton = button;
		            }
		        }
			}
		} else {
			if (selectedButton) {
		        // After a touch ends, GetInputPos returns the cached last touch position, so this
		        // cast checks where the finger lifted.
		        Ray ray = Camera.main.ScreenPointToRay(GetInputPos());
		        RaycastHit hit = new RaycastHit();
				
		        if (Physics.Raycast(ray, out hit, Mathf.Infinity, 1 << GlobalObj.instance.itemsLayer)) {
		            Button button = hit.transform.gameObject.GetComponent(typeof(Button)) as Button;
		            if (button == selectedButton) {
		                AudioMgr.instance.PlayClip(SoundType.BIG_BUTTON_RELEASE);
		                OnSelectedMainButton(button);
		            }
		        }
				selectedButton = null;
			}
		}
	}
	
	/// <summary>
	/// Dispatches on the buttonTag string. Tags not listed are ignored.
	/// </summary>
	virtual public void OnSelectedMainButton(Button button)
	{
        if (button) {
            if (button.buttonTag == "Play")
                OnPlayHit();
            else if (button.buttonTag == "Options")
                OnSetupHit();
            else if (button.buttonTag == "Facebook")
                OnFacebookHit();
            else if (button.buttonTag == "Twitter")
                OnTwitterHit();
            else if (button.buttonTag == "Rate")
                OnVikingHit();
        }
	}
	
	virtual public void UpdateSettings()
	{
	}
	
	/// <summary>
	/// Identity search through the array. The helmet, spear and mace checks below work the same
	/// way.
	/// </summary>
	virtual public bool IsShield (Rigidbody rb)
	{
		for (int i = 0; i < shield.Length; i++)
			if (shield [i] == rb)
				return true;
		return false;
	}
	
	virtual public bool IsHelmet(Rigidbody rb)
	{
		for (int i = 0; i < helmet.Length; i++)
			if (helmet [i] == rb)
				return true;
		return false;
	}
	
	virtual public bool IsSpear(Rigidbody rb)
	{
		for (int i = 0; i < spear.Length; i++)
			if (spear [i] == rb)
				return true;
		return false;
	}
	
	virtual public bool IsMace(Rigidbody rb)
	{
		for (int i = 0; i < mace.Length; i++)
			if (mace [i] == rb)
				return true;
		return false;
	}
	
	/// <summary>
	/// With touch input the hovered button is looked for only while a finger is down; with the
	/// mouse it is looked for every frame. The hovered active button blinks with factor
	/// (sin(t*f)+1.5)*0.25, which stays between 0.125 and 0.625. Every other active button decays
	/// toward 0. For example, 0.5 falls by 0.1*0.016 per 60 fps frame, so it takes 5 s to reach 0.
	/// </summary>
	virtual public void UpdateButtonState()
	{
		int i;
		
		int curButton = -1;
		
		if(!GlobalObj.instance.touchInput || GlobalObj.instance.GetInput())
		{
	        Ray ray = Camera.main.ScreenPointToRay(GetInputPos());
	        RaycastHit hit = new RaycastHit();

	        if (Physics.Raycast(ray, out hit, Mathf.Infinity, 1 << GlobalObj.instance.itemsLayer)) {
	            Button button = hit.transform.gameObject.GetComponent(typeof(Button)) as Button;
	            if (button) {
					int index = (int)button.buttonType;
					if(buttonData[index].active)
						curButton = index;
	            }
	        }
		}
		
		for(i = 0; i<buttonData.Length; i++)
			if(buttonData[i].active)
			{
				if(curButton == i)
				{
					UpdateButtonMat(i,((Mathf.Sin(buttonBlinkTime*buttonSelectBlinkFrequency)+1.5f)*0.25f));
					// The blink clock is shared by all buttons and is reset below whenever nothing
					// is hovered, so each new hover starts its blink from the same phase.
					buttonBlinkTime+=Time.deltaTime;
				}
				else
				{
					if(buttonData[i].onFactor > 0)
					{
						float f = buttonData[i].onFactor - (Time.deltaTime * buttonCoolDownSpeed);
						if(f<0)
							f = 0;
						UpdateButtonMat(i,f);
					}
				}
			}
	
		if(curButton == -1)
			buttonBlinkTime = 0;
	}
	
	/// <summary>
	/// Reading renderer.material creates a per-renderer copy, so only this button's _AddColor
	/// changes. obj must already be assigned by RecursiveInitializeMenu.
	/// </summary>
	virtual public void UpdateButtonMat(int i, float factor)
	{
		buttonData[i].onFactor = factor;
		buttonData[i].obj.renderer.material.SetColor("_AddColor",Color.white*buttonData[i].onFactor);
	}
	
	/// <summary>
	/// Calls each quit hook whose singleton exists, then kills the current process, so no code runs
	/// after this call.
	/// </summary>
	virtual public void AutoKillProcess()
	{
		if(UmengManager.instance != null)
			UmengManager.instance.OnAppQuit();
		
		if(IAP.instance != null)
			IAP.instance.Destroy();
		
		if(GlobalObj.instance != null)
			GlobalObj.instance.OnAppQuit();
		
		if(UnisocialNativeBindingCM.instance != null)
			UnisocialNativeBindingCM.instance.OnAppQuit();
		
		System.Diagnostics.Process.GetCurrentProcess().Kill();
	}
	
	virtual public void OnApplicationQuit()
	{
		Debug.Log("Mainmenu: OnApplicationQuit");
		AutoKillProcess();
	}
	
	/// <summary>
	/// Any nonzero n asks the native binding to exit the game.
	/// </summary>
	public static void DoLeaveApp(int n,object DoLeaveApp)
	{
		if (n != 0) {
			UnisocialNativeBindingCM.instance.EGameExit ();
		}
	}
	
	/// <summary>
	/// Consumes the back button through ProcessBackButton before exiting. Returning true makes
	/// Update skip the rest of the frame.
	/// </summary>
	virtual public bool CheckExit()
	{
		if(GlobalObj.instance.BackButtonPressed())
		{
			GlobalObj.instance.ProcessBackButton();
			Debug.Log("Exit requested");
			DoLeaveApp(1,null);
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Applies the inspector time value to Time.timeScale every frame. The SETTINGS branch does not
	/// check the back button, and OUTRO has no branch.
	/// </summary>
	virtual public void Update()
	{
		Time.timeScale = time;
		
        switch (state)
        {
        case State.INTRO:
			UpdateIntro();
			if(CheckExit())
				return;
            break;
		
        case State.DROP_DOWN_MAIN:
			UpdateDropDownMain();
			if(CheckExit())
				return;
            break;

        case State.WAIT_FOR_SELECT:
			UpdateWaitForSelect();
			if(CheckExit())
				return;
            break;
		
        case State.SETTINGS:
			UpdateSettings();
            break;
        }
		
		
		UpdateDrakkar();
		
		if(creditsObj)
			UpdateCredits();
		if(statsObj)
			UpdateStats();
		UpdateSeaMaterial();
		UpdateEvents();
	}
	
	/// <summary>
	/// Each clock advances by 0.05 per scaled second and, on reaching z, steps back by z - y. From
	/// Start, z - y is 2π divided by the curve's speed term. For example, with speed 2 and phase 0
	/// the range is 0..π, so 3.15 wraps to about 0.01. The four clocks are packed into the
	/// material's "Time" vector.
	/// </summary>
	virtual public void UpdateSeaMaterial()
	{
		float delta = Time.deltaTime*0.05f;
		
		Vector4 times;
		
		for(int i = 0; i<seaMaterial.Length; i++)
		{
			seaTimeCurve1[i].x += delta;
			if(seaTimeCurve1[i].x>=seaTimeCurve1[i].z)
				seaTimeCurve1[i].x -= (seaTimeCurve1[i].z - seaTimeCurve1[i].y);
			
			seaTimeCurve2[i].x += delta;
			if(seaTimeCurve2[i].x>=seaTimeCurve2[i].z)
				seaTimeCurve2[i].x -= (seaTimeCurve2[i].z - seaTimeCurve2[i].y);
			
			
			seaTimeCurve3[i].x += delta;
			if(seaTimeCurve3[i].x>=seaTimeCurve3[i].z)
				seaTimeCurve3[i].x -= (seaTimeCurve3[i].z - seaTimeCurve3[i].y);
			
			
			seaPanTime[i].x += delta;
			if(seaPanTime[i].x>=seaPanTime[i].z)
				seaPanTime[i].x -= (seaPanTime[i].z - seaPanTime[i].y);
			
			times.x = seaTimeCurve1[i].x;
			times.y = seaTimeCurve2[i].x;
			times.z = seaTimeCurve3[i].x;
			times.w = seaPanTime[i].x;
			
			seaMaterial[i].SetVector("Time",times);
		}
	}
	
	/// <summary>
	/// Creates GlobalObj from the resource prefab when no object with that name exists, so later
	/// code can use GlobalObj.instance.
	/// </summary>
	virtual public void Awake()
	{		
		if(!GameObject.Find("GlobalObj"))
			((GameObject)Instantiate(Resources.Load("Prefabs/GlobalObj"))).name = "GlobalObj";
		
		Application.targetFrameRate = 60;
		
        instance = this;
        itemsLayer = LayerMask.NameToLayer("Items");
        handlesLayer = LayerMask.NameToLayer("Handles");
        CreateBGMesh();
    }

	virtual public void OnDestroy()
	{
        if (instance == this)
            instance = null;
    }
    
    /// <summary>
    /// SetupShields needs drakkarRoot, so the Find calls for the ship must run before it.
    /// </summary>
    virtual public void Start()
	{		
		Transform singers = transform.Find("Singers");
		if(singers)
			songAudio = singers.gameObject.audio;
		
		GlobalObj.instance.StopMusic();
		
		touchInput = GlobalObj.ForceGlobalObjCreation().touchInput;
		
		int i;
		Transform node_under_test = null;
		
		GameObject swater = GameObject.Find("Sea");
		// Reads each sea material's curve parameters once. y = -phase/speed and z = (2π -
		// phase)/speed give the wrap range that UpdateSeaMaterial uses. The pan clock wraps every
		// 1/_VSpeed.
		if(swater)
		{
			seaMaterial = new Material[swater.transform.childCount];
			seaTimeCurve1 = new Vector3[swater.transform.childCount];
			seaTimeCurve2 = new Vector3[swater.transform.childCount];
			seaTimeCurve3 = new Vector3[swater.transform.childCount];
			seaPanTime = new Vector3[swater.transform.childCount];
			
			Vector4 v4;
			float v;
			
			for(i = 0; i<swater.transform.childCount; i++)
			{
				seaMaterial[i] = swater.transform.GetChild(i).gameObject.renderer.sharedMaterial;
				
        		v4 = seaMaterial[i].GetVector("_Curve1");
				seaTimeCurve1[i].x = 0;
				seaTimeCurve1[i].y = -v4.z/v4.y;
				seaTimeCurve1[i].z = (Mathf.PI*2-v4.z)/v4.y;
				
        		v4 = seaMaterial[i].GetVector("_Curve2");
				seaTimeCurve2[i].x = 0;
				seaTimeCurve2[i].y = -v4.z/v4.y;
				seaTimeCurve2[i].z = (Mathf.PI*2-v4.z)/v4.y;
				
        		v4 = seaMaterial[i].GetVector("_Curve3");
				seaTimeCurve3[i].x = 0;
				seaTimeCurve3[i].y = -v4.z/v4.y;
				seaTimeCurve3[i].z = (Mathf.PI*2-v4.z)/v4.y;
				
				v = seaMaterial[i].GetFloat("_VSpeed");
				seaPanTime[i].x = 0;
				seaPanTime[i].y = 0;
				seaPanTime[i].z = 1/v;
			}
		}		
		
		drakkarRoot = GameObject.Find("Drakkar_Root");
		drakkar = GameObject.Find("Drakkar").transform;
		currentCam = GameObject.Find("Main Camera").camera;
		
		SetupShields();
		
		if (drakkar) {
			int sword_count = 0;
			
			// Counts consecutive numbered sword children from 01, up to 10, and stops at the first
			// missing name.
			for(i=0; i<10; i++)
			{
				node_under_test = drakkar.FindChild("ArmSword_0"+(i+1));
				if (!node_under_test) {
					break;
				} 
				sword_count++;		
			}
			
			if (sword_count != 0)
			{
				sword = new GameObject[sword_count];
				for (i=0; i<sword_count; i++)
				{
					node_under_test = drakkar.FindChild("ArmSword_0"+(i+1));
					if (node_under_test) sword[i] = node_under_test.gameObject;
				}
			}		
		}
		
		int shield_count = 0;
		int spear_count = 0;
		int mace_count = 0;
		int helmet_count = 0;
		// Makes two passes over the active scene GameObjects that have a rigidbody: first counting
		// by name prefix, then filling arrays of exactly that size. The prefixes are tested in a
		// fixed order, so each object lands in at most one array.
		object[] all_objs = GameObject.FindObjectsOfType(typeof(GameObject));
		GameObject o = null;

		for (i=0; i<all_objs.Length; i++)
		{
			o = all_objs[i] as GameObject;

			if (o.rigidbody && o.name.Length>=6 && o.name.Substring(0,6) == "Shield") {
				shield_count++;
			} else if (o.rigidbody && o.name.Length>=5 && o.name.Substring(0,5) == "Spear") {
				spear_count++;
			} else if (o.rigidbody && o.name.Length>=9 && o.name.Substring(0,9) == "Mace_Head") {
				mace_count++;
			} else if (o.rigidbody && o.name.Length>=6 && o.name.Substring(0,6) == "Helmet") {
				helmet_count++;
			}
		}
		
		if (shield_count != 0 || spear_count != 0 || mace_count != 0 || helmet_count != 0) {
			if (shield_count != 0) shield = new Rigidbody[shield_count];
			if (spear_count != 0) spear = new Rigidbody[spear_count];
			if (mace_count != 0) mace = new Rigidbody[mace_count];
			if (helmet_count != 0) helmet = new Rigidbody[helmet_count];
			
			shield_count = 0;
			spear_count = 0;
			mace_count = 0;
			helmet_count = 0;
			
			for (i=0; i<all_objs.Length; i++)
			{
				o = all_objs[i] as GameObject;
				
				if (o.rigidbody && o.name.Length>=6 && o.name.Substring(0,6) == "Shield") {
					shield[shield_count] = o.rigidbody;
					shield_count++;
				} else if (o.rigidbody && o.name.Length>=5 && o.name.Substring(0,5) == "Spear") {
					spear[spear_count] = o.rigidbody;
					spear_count++;
				} else if (o.rigidbody && o.name.Length>=9 && o.name.Substring(0,9) == "Mace_Head") {
					mace[mace_count] = o.rigidbody;
					mace_count++;
				} else if (o.rigidbody && o.name.Length>=6 && o.name.Substring(0,6) == "Helmet") {
					helmet[helmet_count] = o.rigidbody;
					helmet_count++;
				}
			}
		}
		
		signTitle = transform.FindChild("SignTitle").gameObject;
        dropDownMenu = transform.FindChild("DropDownMenu").gameObject;

        // Initialises buttons across this menu's whole hierarchy, not only under DropDownMenu.
        if (dropDownMenu) {
            Transform ddm = transform.Find("DropDownMenu");
            if (ddm)
                RecursiveInitializeMenu(transform);
        }
		
		// FIRST_INTRO uses the inspector delays and switches GlobalObj to INTRO, so later visits
		// use 0.66 s and 0 s. WAITING_FOR_LOGO starts nothing here.
		switch (GlobalObj.instance.mainMenuIntroState) {
			case MainMenuIntroState.FIRST_INTRO:
				FirstIntro();
				break;
			case MainMenuIntroState.WAITING_FOR_LOGO:
				break;
			case MainMenuIntroState.INTRO:
				StartDropDownMain(0.66f, 0);
				break;
		}
		
		UpsightMgr.PreloadContentRequest("main_menu");
    }

	public float dropDownAppearDelay = 3.5f;
	public float signDownAppearDelay = 4.5f;
	public float enableButtonsDelay = 0.5f;
	
    /// <summary>
    /// Sets the intro state before starting, so only the first menu visit uses the longer delays.
    /// </summary>
    virtual public void FirstIntro()
    {
        GlobalObj.instance.mainMenuIntroState = MainMenuIntroState.INTRO;
        StartDropDownMain(signDownAppearDelay, dropDownAppearDelay);
    }
	
	private bool signVisible = false;
    private bool dropDownVisible = false;
	/// <summary>
	/// Walks depth first, children before each node's own Button. Each recognised tag sets
	/// buttonType and looks up the highlight object by a fixed name. The Facebook, Twitter and Rate
	/// objects are looked up before being deactivated, because GameObject.Find skips inactive
	/// objects.
	/// </summary>
	virtual public void RecursiveInitializeMenu(Transform trans)
	{
		int i;

		for (i = 0; i < trans.childCount; i++)
		{
			Transform child = trans.GetChild(i);
            RecursiveInitializeMenu(child);

            Button button = child.gameObject.GetComponent(typeof(Button)) as Button;
            if (button) {
                if (button.buttonTag == "Play") {
                    buttonData[0].obj = GameObject.Find("Play");
                    button.buttonType = 0;
                } else if (button.buttonTag == "Options") {
                    buttonData[1].obj = GameObject.Find("Options");
                    button.buttonType = 1;
                } else if (button.buttonTag == "Facebook") {
                    buttonData[2].obj = GameObject.Find("Facebook");
                    button.buttonType = 2;

                    GameObject go = GameObject.Find("Facebook_Chain");
                    if (go)
                        go.SetActive(false);

                    if(buttonData[2].obj)
                    	buttonData[2].obj.SetActive(false);
                    button.gameObject.SetActive(false);
                } else if (button.buttonTag == "Twitter") {
                    buttonData[3].obj = GameObject.Find("Twitter");
                    button.buttonType = 3;

                    GameObject go = GameObject.Find("Twitter_Chain");
                    if (go)
                        go.SetActive(false);

                    if(buttonData[3].obj)
                    	buttonData[3].obj.SetActive(false);
                    button.gameObject.SetActive(false);
                } else if (button.buttonTag == "Rate") {
                    buttonData[4].obj = GameObject.Find("Sign_Title");
                    button.buttonType = 4;

                    button.gameObject.SetActive(false);
                }
            }
		}
	}
	
	
	/// <summary>
	/// GetInput is true while held. GetInputDown is true only on the first frame of touch 0 or of
	/// the left mouse button.
	/// </summary>
	virtual public bool GetInput()
	{
		return (touchInput ? Input.touchCount >= 1 : Input.GetMouseButton(0));
	}

	virtual public bool GetInputDown()
	{
		return (touchInput ? Input.touchCount >= 1 && Input.GetTouch(0).phase == TouchPhase.Began : Input.GetMouseButtonDown(0));
	}
	
	Vector2 lastInputPosition = new Vector2(-1,-1);
	
	/// <summary>
	/// Caches the last touch position so that callers get where the finger was after it lifts. It
	/// is (-1, -1) before any touch.
	/// </summary>
	virtual public Vector2 GetInputPos()
	{
		return (touchInput ? ( Input.touchCount >= 1 ? (lastInputPosition = Input.GetTouch(0).position) : lastInputPosition) : (Vector2)Input.mousePosition);
	}
	
    /// <summary>
    /// When the CRC check fails the press does nothing and the buttons stay active. Otherwise it
    /// plays a sound, disables the buttons and hands over to the stage-select load.
    /// </summary>
    virtual public void OnPlayHit()
    {
		if(!ConstData.instance.CheckCRC())
			return;
		
		AudioMgr.instance.PlayClip(SoundType.ON_PLAY);

        EnableAllDropDownButtons(false);

        StartOutro();
    }
	
    /// <summary>
    /// state is set to SETTINGS before DoChangeToSettings, so the outro request made there plays
    /// the clip instead of being dropped by StartDrakkarOutro.
    /// </summary>
    virtual public void OnSetupHit()
    {
		GenericEvent.LogEvent("OnSettings");
		
		disableDrakkarTouch = true;
		
        state = State.SETTINGS;
		
        EnableAllDropDownButtons(false);

        DoChangeToSettings();
    }
	
	virtual public void EnableAllDropDownButtons(bool b)
	{
        int i;

        for(i = 0; i<buttonData.Length; i++)
			buttonData[i].active = b;
	}
	
	/// <summary>
	/// Stopping DoDropSignTitle first keeps a pending sign drop from reappearing after the Hide.
	/// The visibility flags are cleared so that a later StartDropDownMain can show both again.
	/// </summary>
	virtual public void DoChangeToSettings()
	{
		StopCoroutine("DoDropSignTitle");
		
        if (signVisible) {
            signTitle.animation.CrossFade("Hide", 0.10f);
            signVisible = false;
        }
		
        if (dropDownVisible) {
            dropDownVisible = false;
            dropDownMenu.animation.CrossFade("Hide", 0.10f);
        }
		
		RequestStartDrakkarOutro();
		
		GlobalObj.instance.SetHudMode(HudMode.MENU_DROP_DOWN);
		GlobalObj.instance.StartDropDownShow(MenuPlankData.MenuPlankMode.PLANK_SETTINGS);
	}
	
    virtual public void OnFacebookHit()
    {
    }

    virtual public void OnTwitterHit()
    {
    }

    /// <summary>
    /// Opens a fixed web page.
    /// </summary>
    virtual public void OnVikingHit()
    {
		Application.OpenURL("http://www.game.example");
    }
	
	/// <summary>
	/// Opens a fixed web page. It is reached from OnTouchShield.
	/// </summary>
	virtual public void OnPublisherHit()
	{
		Application.OpenURL("http://www.publisher.example");
    }

    virtual public void OnNews()
    {
    }
	
	/// <summary>
	/// OUTRO has no branch in Update, so menu input stops while the stage-select load proceeds.
	/// </summary>
	virtual public void StartOutro()
	{
		state = State.OUTRO;
		
		DoStartOutro();
	}
	
	virtual public void DoStartOutro()
	{
		GlobalObj.instance.LoadStageSelect();
	}
	
	virtual public void OnDisclaimer()
	{
		OnCredits(true);
	}

	virtual public void OnCredits()
	{
		OnCredits(false);
	}

    /// <summary>
    /// creditsVel is added to the overlay's y each frame without deltaTime scaling.
    /// maxCreditsHeight is the upper scroll limit and 0 is the lower one.
    /// </summary>
    GameObject creditsObj;
    float maxCreditsHeight = 0;
	public float creditsMaxVel = 0.2f;
	public float creditsAccel = 0.5f;
	public float creditsSlowdown = 1.25f;
	public float creditsDragMult = 0.25f;
	public CreditsState creditsState = CreditsState.AUTO_SCROLL;
	
	float creditsVel = 0.01f;
	float lastDragPos = 0;
	
	bool firstDrag = true;
	
	float creditsAlpha = 1.0f;
	
	/// <summary>
	/// The first call instantiates the disclaimer or a random credits prefab; Random.Range with
	/// ints excludes the upper bound. Non-disclaimer credits get two extra blocks under the node
	/// from FindLowerInHierarchy. The height is that node's local depth plus 50, so -300 gives 350.
	/// A repeat call resets alpha to 1 and resumes scrolling, which also cancels a fade-out.
	/// </summary>
	virtual public void OnCredits(bool showDisclaimer)
	{
		
        if (creditsObj == null) {
			if(showDisclaimer)
        		creditsObj = (GameObject)Instantiate(credits_Disclaimer);
			else
        	creditsObj = (GameObject)Instantiate(credits_Torrivia[UnityEngine.Random.Range(0,credits_Torrivia.Length)]);
			
            if (creditsObj) {
				if(!showDisclaimer)
				{
					GameObject renvevoObj;
					
		            renvevoObj = null;
					
		            renvevoObj = (GameObject)Instantiate(credits_Xiamen);
		            if (renvevoObj != null) {
		                renvevoObj.transform.parent = Util.FindLowerInHierarchy(creditsObj.transform);
		                renvevoObj.transform.localPosition = new Vector3(0, -14, 0);
		            }
					
					GameObject asObj = (GameObject)Instantiate(credits_Thanks);
					if (asObj) {
		                asObj.transform.parent = Util.FindLowerInHierarchy(creditsObj.transform);
		                asObj.transform.localPosition = new Vector3(0, -14, 0);
		            }
				}
	            Transform t = Util.FindLowerInHierarchy(creditsObj.transform);
	            Vector3 lastLinePos = t.position;
	            Vector3 localPos = creditsObj.transform.InverseTransformPoint(lastLinePos);
	            maxCreditsHeight = Mathf.Abs(localPos.y) + 50;
				
				if(!showDisclaimer)
					GlobalObj.instance.SetMusic("Vik_music_slow_bucolica", true, ConstData.instance.inGameThemeFadeInTime);
				
	            TranslateHierarchy(creditsObj.transform);
				
				
				creditsAlpha = 1.0f;
				
				UpdateHierarchyAlpha(creditsObj.transform, 1.0f);
	            creditsObj.transform.position = new Vector3(0, 0, -17.5f);
	            creditsState = CreditsState.AUTO_SCROLL;
	            creditsVel = creditsMaxVel;
	        }
	    } else {
			UpdateHierarchyAlpha(creditsObj.transform, 1.0f);
	        creditsState = CreditsState.AUTO_SCROLL;
		}
	}
	
	/// <summary>
	/// Recurses over descendants but not the root itself. Each renderer.material access creates a
	/// material copy, which DestroyHierarchyMat frees later.
	/// </summary>
	virtual public void UpdateHierarchyAlpha(Transform root, float alpha)
	{
        int i;
        for (i = 0; i < root.childCount; i++) {
			Transform child = root.GetChild(i);
			UpdateHierarchyAlpha(child,alpha);
			Renderer mr = (Renderer)child.gameObject.GetComponent(typeof(Renderer));
			if(mr)
			{
				Color c = mr.material.color;
				c.a = alpha;
				mr.material.color = c;
			}
        }
	}
	
	/// <summary>
	/// Frees the per-renderer material copies made through renderer.material. Destroying the
	/// GameObjects does not destroy those copies.
	/// </summary>
	virtual public void DestroyHierarchyMat(Transform root)
	{
		int i;
		for (i = 0; i < root.childCount; i++) {
			Transform child = root.GetChild(i);
			DestroyHierarchyMat(child);
			Renderer mr = (Renderer)child.gameObject.GetComponent(typeof(Renderer));
			if(mr)
				Destroy(mr.material);
		}
	}
	
	/// <summary>
	/// Stops the music and starts a fade-out. UpdateCredits destroys the overlay once alpha drops
	/// below 0.
	/// </summary>
	virtual public void OnCreditsEnd()
	{
		GlobalObj.instance.StopMusic();
		creditsState = CreditsState.FADE_OUT;
	}
	
	/// <summary>
	/// Auto-scroll accelerates by creditsAccel per second up to ±creditsMaxVel. Dragging eases the
	/// velocity halfway toward the finger delta times creditsDragMult each frame, so 0.2 with a
	/// 4-pixel move becomes 0.6. A release above the limit brakes back to the limit before
	/// auto-scroll resumes. Fade-out takes 0.5 s.
	/// </summary>
	virtual public void UpdateCredits()
	{
		switch (creditsState) {
		    case CreditsState.AUTO_SCROLL:
		        if (GetInput()) {
		            creditsState = CreditsState.DRAG;
		            lastDragPos = GetInputPos().y;
		        } else {
		            creditsVel += Time.deltaTime * creditsAccel;
		            creditsVel = Mathf.Clamp(creditsVel, -creditsMaxVel, creditsMaxVel);
		        }
		        break;
			
		    case CreditsState.DRAG:
		        if (GetInput()) {
		            creditsVel = Mathf.Lerp(creditsVel, (GetInputPos().y - lastDragPos) * creditsDragMult, 0.5f);
		            lastDragPos = GetInputPos().y;
		        } else {
		            if (creditsVel > creditsMaxVel || creditsVel < -creditsMaxVel) {
		                creditsState = CreditsState.DRAG_STOP;
		            } else {
		                creditsState = CreditsState.AUTO_SCROLL;
		            }
		        }
		        break;
			
		    case CreditsState.DRAG_STOP:
		        if (GetInput()) {
		            creditsState = CreditsState.DRAG;
		            lastDragPos = GetInputPos().y;
		        } else {
		            if (creditsVel > creditsMaxVel) {
		                creditsVel -= Time.deltaTime * creditsSlowdown;
		                if (creditsVel < creditsMaxVel) {
		                    creditsVel = creditsMaxVel;
		
		                    creditsState = CreditsState.AUTO_SCROLL;
		                }
		            } else if (creditsVel < -creditsMaxVel) {
		                creditsVel += Time.deltaTime * creditsSlowdown;
		                if (creditsVel > -creditsMaxVel) {
		                    creditsVel = -creditsMaxVel;
		
		                    creditsState = CreditsState.AUTO_SCROLL;
		                }
		            } else {
		                creditsState = CreditsState.AUTO_SCROLL;
		            }
		        }
		        break;
				
			case CreditsState.FADE_OUT:
				creditsAlpha -= Time.deltaTime*2;
				if(creditsAlpha<0.0f)
				{
					// Returns straight after destroying, because the scrolling below would touch
					// the destroyed object.
					DestroyHierarchyMat(creditsObj.transform);
					
		            Destroy(creditsObj);
		            creditsObj = null;
					return;
				}
		        UpdateHierarchyAlpha(creditsObj.transform,creditsAlpha);
				break;
				
		}
		
		// Past either limit the velocity reverses at 5 %, for example 0.2 becomes -0.01, which
		// gives a small bounce.
		if (creditsVel > 0) {
		    if (creditsObj.transform.position.y >= maxCreditsHeight)
		        creditsVel *= -0.05f;
		    else
		        creditsObj.transform.position = new Vector3(creditsObj.transform.position.x, creditsObj.transform.position.y + creditsVel, creditsObj.transform.position.z);
		} else {
		    if (creditsObj.transform.position.y < 0)
		        creditsVel *= -0.05f;
		    else
		        creditsObj.transform.position = new Vector3(creditsObj.transform.position.x, creditsObj.transform.position.y + creditsVel, creditsObj.transform.position.z);
		}
	}
	
	/// <summary>
	/// statsVel is added to the overlay's y per frame. maxScrollHeight is the upper limit, and
	/// lastDragPos is shared with the credits scroller.
	/// </summary>
	GameObject statsObj;
    float maxScrollHeight = 0;
	public float statsMaxVel = 0.2f;
	public float statsSlowdown = 1.25f;
	public float statsDragMult = 0.25f;
	public float statsOffset = 7;
	public StatsState statsState = StatsState.IDLE;
	
	float statsVel = 0.01f;
	float statsAlpha = 1.0f;
	
	/// <summary>
	/// Destroys every descendant and then the root. Their material copies are not destroyed here.
	/// </summary>
	virtual public void DestroyStatsHierarchy(Transform root)
	{
		int i;
		for (i = 0; i < root.childCount; i++) {
			Transform child = root.GetChild(i);
			DestroyStatsHierarchy(child);
		}
		Destroy(root.gameObject);
	}
	
	/// <summary>
	/// Adds one text line from statPrefab at basePos in the parent's local space, named after its
	/// text, with the font from ConstData.OverrideFont.
	/// </summary>
	virtual public void CreateStat(Transform parent, Vector3 basePos, String text)
	{
		GameObject go = (GameObject)Instantiate(statPrefab);
		if(go)
		{
			go.name = text;
			go.transform.parent = parent;
			go.transform.localPosition = basePos;
			
			TextMesh textMesh = ConstData.instance.OverrideFont(go.gameObject.GetComponent(typeof(TextMesh)) as TextMesh);
			if(textMesh)
				textMesh.text = text;
		}
	}
	
	/// <summary>
	/// Lays lines downward from Stat_01's local position: 7 units per line, 14 after a header, and
	/// sub-items indented 5 in x. The overlay starts transparent in FADE_IN. The scroll limit is
	/// the total drop minus 75, never below 0, so a 200-unit drop gives 125.
	/// </summary>
	virtual public void OnProfileStats(int nProfile)
	{
        if (statsObj == null) {
			statsObj = (GameObject)Instantiate(statsMenuPrefab);
			
	        if (statsObj) {
				Profile profile = SaveData.instance.GetProfile(nProfile);
				
				TranslateHierarchy(statsObj.transform);
				
				Transform t = statsObj.transform.Find("Stat_01");
				if(t)
				{
					Vector3 pos = t.localPosition;
					
					int i,j;
					String text = null;
					
					float minY = pos.y;
					
					pos.y -= 7;
					CreateStat(statsObj.transform,pos,String.Format(LocMgr.GetText("#STAT_STATE"),profile.GetPoints()));
					
					pos.y -= 14;
					pos.x += 5;
					
					int curStarCount = profile.ComputeStarCount();
		
		            int totalStarCount = ConstData.instance.GetTotalStarCount ();
					
					// Integer division floors the result; for example, 37 of 120 stars gives
					// 3700/120 = 30.
					int percentage = (curStarCount*100)/totalStarCount;
				
					if(curStarCount<totalStarCount)
						percentage = int.Parse(Mathf.Min(percentage,99).ToString());
					else
						if(percentage > 100) percentage = 100;
					
					CreateStat(statsObj.transform,pos,String.Format(LocMgr.GetText("#PERCENTAGE_COMPLETE"),percentage));
					pos.y -= 7;
					
					CreateStat(statsObj.transform,pos,String.Format(LocMgr.GetText("#STAT_POINTS"),profile.GetPoints()));
					pos.y -= 7;
					
					
					CreateStat(statsObj.transform,pos,String.Format(LocMgr.GetText("#STAT_LEVEL"),profile.GetPlayerLevel()));
					pos.y -= 7;
					
					for(i=0; i<ConstData.instance.improvementShop.Length; i++)
					{
						// An upgrade line is skipped when GetText returns its key unchanged. It
						// shows CurrentPurchase()+1 over GetPurchaseCount().
						String test = "#"+ConstData.instance.improvementShop[i].name+"_UPGRADE";
						text = LocMgr.GetText(test);
						
						if(text!=test)
						{
							text = text+": {0}/{1}";
							
							CreateStat(	statsObj.transform,
										pos,
										String.Format(	text,
														(ConstData.instance.improvementShop[i].CurrentPurchase()+1).ToString(),
														ConstData.instance.improvementShop[i].GetPurchaseCount().ToString()	));
							
							pos.y -= 7;
						}
					}
					
					pos.x -= 5;
					pos.y -= 7;
					bool found = false;
					
					// The stats header appears only if at least one stat is nonzero.
					for(i=0; i<(int)Profile.Stat.STAT_COUNT; i++)
					   	if(profile.GetStat(i)!=0)
						{
							found = true;
							break;
						}
					
					if(found)
					{
						CreateStat(statsObj.transform,pos,String.Format(LocMgr.GetText("#STATS_TILE"),profile.GetPoints()));
						pos.x += 5;
						pos.y -= 14;
						
						for(i=0; i<(int)Profile.Stat.STAT_COUNT; i++)
						   	if(profile.GetStat(i)!=0)
							{
								Profile.Stat stat = (Profile.Stat)i;
								String test = "#"+Profile.GetStatName(stat);
								text = LocMgr.GetText(test);
								CreateStat(statsObj.transform,pos,text+": "+profile.GetStat(i)+"");
								pos.y -= 7;
							}
						pos.y -= 7;
						pos.x -= 5;
					}
					
					
					
					int endlessScore = profile.GetBestEndlessAssaultScore();
					
					bool stageGiven = endlessScore > 0;
					
					bool modesVisible;
					
					Profile.StageData sd = null;
					Profile.LevelData ld = null;
					
					// The score section is shown when there is an endless score or any completed
					// stage has a completed level.
					if(!stageGiven)
					{
						for(i=0; i<profile.stageData.Length; i++)
						{
							sd = profile.stageData[i];
							
							if(sd.state >= Profile.PlayState.COMPLETED && sd.levelData != null)
							{
								modesVisible = false;
								for(j = 0; j<sd.levelData.Length; j++)
									if(sd.levelData[j].state  >= Profile.PlayState.COMPLETED)
									{
										stageGiven = true;
										break;
									}
							}
							
							if(stageGiven)
								break;
						}
					}
					
					if(stageGiven)
					{
						CreateStat(statsObj.transform,pos,LocMgr.GetText("#STAT_SCORE"));
						pos.y -= 14;
						pos.x += 5;
						
						
						if(endlessScore > 0)
						{
							text = LocMgr.GetText("#ENDLESS_ASSAULT_SCORE");
							text = text + " "+endlessScore;
							CreateStat(statsObj.transform,pos,text);
							pos.y -= 7;
						}
						
						
						// Profile stage data and ConstData stage data are read in parallel by
						// index. Each completed level lists its best score and stars.
						for(i = 0; i<profile.stageData.Length; i++)
						{
							sd = profile.stageData[i];
							
							if(	sd.state >= Profile.PlayState.COMPLETED &&
								sd.levelData != null)
							{
								modesVisible = false;
								for(j = 0; j<sd.levelData.Length; j++)
									if(sd.levelData[j].state  >= Profile.PlayState.COMPLETED)
									{
										modesVisible = true;
										break;
									}
								
								if(modesVisible)
								{
									CreateStat(	statsObj.transform,pos,ConstData.instance.stageData[i].stageName+": "+sd.ComputeScore());
									pos.y -= 7;
									
									
									pos.x += 5;
									for(j = 0; j<sd.levelData.Length; j++)
									{
										ld = sd.levelData[j];
										
										if(ld.state >= Profile.PlayState.COMPLETED)
										{
											int n = j+1;
											text = LocMgr.GetText("#STAGE");
											text = String.Format(text,n.ToString());
											
											text += ": "+ld.bestScore;
											
											text += " ("+ld.GetStarCount()+"/"+ld.TotalStars()+")";
											CreateStat(	statsObj.transform,pos,text);
											pos.y -= 7;
										}
									}
									
									pos.x -= 5;
									pos.y -= 7;
								}
							}
						}
					}
					
					statsAlpha = 0.0f;
					UpdateHierarchyAlpha(statsObj.transform, 0);
		            statsObj.transform.position = new Vector3(0, 0, -17.5f);
		            statsState = StatsState.FADE_IN;
		            statsVel = 0.0f;
					
		            maxScrollHeight = Mathf.Max(Mathf.Abs(pos.y-minY)-75.0f,0);
				}
	        }
	    } else {
			UpdateHierarchyAlpha(statsObj.transform, statsAlpha);
	        statsState = StatsState.FADE_IN;
		}
	}
	
	virtual public void OnProfileStatsEnd()
	{
		statsState = StatsState.FADE_OUT;
	}
	
	/// <summary>
	/// Works like the credits scroller without auto-scroll: any nonzero release velocity coasts
	/// down to 0 and then returns to IDLE. Fading in and out takes 0.5 s, and the overlay is
	/// destroyed when alpha reaches 0.
	/// </summary>
	virtual public void UpdateStats()
	{
		switch(statsState)
		{
			case StatsState.IDLE:
				if(GetInput())
				{
					statsState = StatsState.DRAG;
					lastDragPos = GetInputPos().y;
				}
				break;
			
		    case StatsState.DRAG:
		        if (GetInput()) {
		            statsVel = Mathf.Lerp(statsVel, (GetInputPos().y - lastDragPos) * statsDragMult, 0.5f);
		            lastDragPos = GetInputPos().y;
		        } else {
		            if (statsVel != 0) {
		                statsState = StatsState.DRAG_STOP;
		            } else {
		                statsState = StatsState.IDLE;
		            }
		        }
		        break;
			
		    case StatsState.DRAG_STOP:
		        if (GetInput()) {
		            statsState = StatsState.DRAG;
		            lastDragPos = GetInputPos().y;
		        } else {
		            if (statsVel > 0) {
		                statsVel -= Time.deltaTime * statsSlowdown;
		                if (statsVel <= 0) {
		                    statsVel = 0;
		
		                    statsState = StatsState.IDLE;
		                }
		            } else if (statsVel < 0) {
		                statsVel += Time.deltaTime * statsSlowdown;
		                if (statsVel >= 0) {
		                    statsVel = 0;
		
		                    statsState = StatsState.IDLE;
		                }
		            } else {
		                statsState = StatsState.IDLE;
		            }
		        }
		        break;

		    case StatsState.FADE_IN:
                statsAlpha += Time.deltaTime*2;
                if (statsAlpha >= 1.0f) {
                    statsAlpha = 1.0f;

                    statsState = StatsState.IDLE;
                }
		        UpdateHierarchyAlpha(statsObj.transform,statsAlpha);
		        break;
				
			case StatsState.FADE_OUT:
		        statsAlpha -= Time.deltaTime*2;
				if(statsAlpha<=0)
				{
					DestroyStatsHierarchy(statsObj.transform);
					statsObj = null;
					return;
				}
		        UpdateHierarchyAlpha(statsObj.transform,statsAlpha);
				break;
				
		}
		
		if (statsVel > 0) {
		    if (statsObj.transform.position.y >= maxScrollHeight) {
		        statsVel *= -0.05f;
			}
		    else
		        statsObj.transform.position = new Vector3(statsObj.transform.position.x, statsObj.transform.position.y + statsVel, statsObj.transform.position.z);
		} else {
		    if (statsObj.transform.position.y < 0)
		        statsVel *= -0.05f;
		    else
		        statsObj.transform.position = new Vector3(statsObj.transform.position.x, statsObj.transform.position.y + statsVel, statsObj.transform.position.z);
		}
	}

	/// <summary>
	/// Returns -1 when the body is not in shield.
	/// </summary>
	virtual public int ShieldBody2Index (Rigidbody hitBody)
	{
		for (int i = 0; i < shield.Length; i++)
			if (shield [i] == hitBody)
				return (i);
		return(-1);
	}
	
	/// <summary>
	/// Indexed by MainMenuSoundType. A null entry stays silent.
	/// </summary>
	public AudioClip[] sounds = new AudioClip[5];
	
	/// <summary>
	/// Maps the array index through shieldIndex2ID, and mapped index 3 opens the publisher page.
	/// The mapped index is also passed to GlobalObj.UpdateCheatInput, and a true result pushes
	/// every helmet down.
	/// </summary>
	virtual public void OnTouchShield(Rigidbody hitBody)
	{
		int index = ShieldBody2Index(hitBody);
		for(int i = 0; i<shieldIndex2ID.Length; i++)
			if(shieldIndex2ID[i] == index)
			{
				index = i;
				break;
			}
		
		UnityEngine.Debug.Log(index);
		
		switch(index)
		{
		case 3:
			OnPublisherHit();
			break;
		}
	
		if(GlobalObj.instance.UpdateCheatInput(index))
			for (int i = 0; i < helmet.Length; i++)
				helmet[i].AddForce(Vector3.down * 25000.0f);
	}

	virtual public int HelmetBody2Index (Rigidbody hitBody)
	{
		for (int i = 0; i < helmet.Length; i++)
			if (helmet [i] == hitBody)
				return (i);
		return(-1);
	}

	virtual public void OnTouchHelmet(Rigidbody hitBody)
	{
	}
	
	virtual public void ShowArmsCapella()
	{
		StartCoroutine_Auto(ShowArms(false));
	}
	
	virtual public void ShowArmsMusic()
	{
		StartCoroutine_Auto(ShowArms(true));
	}
	
	/// <summary>
	/// The music variant waits 1 s before the arms move. Each arm cross-fades to Show over a random
	/// 0.05 to 0.15 s.
	/// </summary>
	virtual public IEnumerator ShowArms(bool playMusic)
	{
		Play(playMusic?MainMenuSoundType.MUSIC:MainMenuSoundType.CAPELLA);
		
		if(playMusic && !vikingMusicPlayed)
		{
			vikingMusicPlayed = true;
			if(GlobalObj.instance.GetMusicEnabled())
				Play(MainMenuSoundType.MUSIC);
		}
		
		if(playMusic)
			yield return new WaitForSeconds(1.0f);
		
		int i;
		
		for(i = 0; i<arms.Length; i++)
			if(arms[i].animation!=null)
				arms[i].animation.CrossFade("Show",UnityEngine.Random.Range(0.05f,0.15f));
	}
	
	/// <summary>
	/// Pushes every helmet with a fixed force applied at a fixed world point.
	/// </summary>
	virtual public void Thunder()
	{
        for (int i = 0; i < helmet.Length; i++)
            helmet[i].AddForceAtPosition(new Vector3(12000, -22000, 0), new Vector3(5,0,12));
	}
	
    /// <summary>
    /// Applies two downward pushes to every helmet, 2 s apart.
    /// </summary>
    virtual public IEnumerator DoThunder()
    {
        for( int j = 0; j<2; j++) {
            for (int i = 0; i < helmet.Length; i++)
            {
                helmet[i].AddForce(Vector3.down * 25000.0f);
            }		
            yield return new WaitForSeconds(2.0f);
        }
    }
	
	virtual public void Play(MainMenuSoundType soundType)
	{
		if(sounds[(int)soundType]!=null)
			AudioMgr.instance.Play(sounds[(int)soundType]);
	}

    virtual public void PlaySong(float delay)
    {
		if(songAudio)
        	songAudio.PlayDelayed(delay);
    }
	
	/// <summary>
	/// Needs drakkarRoot. Under the red hinge it hides the red and AS shields and shows the HG
	/// shield with localised text. Under the yellow hinge it shows the yellow-brown shield and
	/// hides AS_News.
	/// </summary>
	virtual public void SetupShields()
	{
		float textStyle = 1;
		
		
		Transform shield_red_hinge = drakkarRoot.transform.Find("Shield_Red_Hinge");
		
		Transform shield_red = null;
		Transform shield_as = null;
		Transform shield_hg = null;
		
		if(shield_red_hinge)
		{
			shield_red = shield_red_hinge.Find("Shield_Red");
			shield_as = shield_red_hinge.Find("Shield_AS");
			shield_hg = shield_red_hinge.Find("Shield_HG");

			shield_red.gameObject.SetActive(false);
			shield_as.gameObject.SetActive(false);
			if (shield_hg != null) {
				shield_hg.gameObject.SetActive(true);
				Transform shield_hg_text = shield_hg.Find("Text");
				if(shield_hg_text)
				{
		            ShopTextData shopTextData = new ShopTextData(shield_hg_text, 18, 1.0f, (int)textStyle);
					shopTextData.SetText(LocMgr.GetText("#PLAY_CN"));
				}
			}
		}
		
		Transform shield_yellow_hinge = drakkarRoot.transform.Find("Shield_Yellow_Brown_Hinge");
		if(shield_yellow_hinge)
		{
			shield_red = shield_yellow_hinge.Find("Shield_Yellow_Brown");
			shield_as = shield_yellow_hinge.Find("Shield_AS_News");
			shield_red.gameObject.SetActive(true);
			shield_as.gameObject.SetActive(false);
		}
	}

    virtual public void Main()
    {
    }
}
