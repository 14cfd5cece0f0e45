/*
 * Runs a horizontally scrolling, wrap-around stage-select carousel. Start builds the stage list
 * from the "Stages" children under "GUI_Root" and adds lock bars, star counters and scroll dots to
 * each stage. Each frame, Update reads the pointer and drags a "Handler" transform. UpdateStages
 * shifts every stage by the handler's movement, and UpdateUVOffset scrolls the background with it.
 * On release, OnStopDrag picks a slot 512 units wide and tweens the handler there.
 * UpdateButtonActiveState turns on only the button that sits in the centre slot and shows its
 * caption. Update must run after Start, because it uses handlerTrans, buttonMgr, bgMat and dots
 * without null checks.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class StageSelect : MonoBehaviour {
	public static StageSelect instance; // static reference

    /// <summary>
    /// Copied once in Awake from the global object; picks UpdateTouch or UpdateMouse each frame.
    /// </summary>
    bool touchInput;
    /// <summary>
    /// Prefabs instantiated under each stage in Start; lock and star setup runs only when all three
    /// are assigned.
    /// </summary>
    public GameObject ironBars, stageStars, stageStarsLocked;
    /// <summary>
    /// Total stars of the current profile, computed once in Start and compared with each stage's
    /// minStars.
    /// </summary>
    private int starCount;

    //--variables--
    // data for making stage-select scroller
    public StageData[] stageData;
    /// <summary>
    /// Overwritten in OnStopDrag with the slot nearest the release position.
    /// </summary>
    public int slot = 0; // current destination slot
    /// <summary>
    /// Number of stageData entries that get no scroll dot and are left out of StageCount.
    /// </summary>
    public int fillSlots = 2;
    /// <summary>
    /// Measured in handler units along x, not screen pixels, because UpdateDragPos rescales pixels
    /// before moving the handler.
    /// </summary>
    public float snapMinDist = 32; // minimum drag distance to snap to new slot, otherwise snap back
    public float minSlotTweenSpeed = 10; // minimum slot-to-slot delta (movement per second) for tween;
    /// <summary>
    /// Base background UV x offset; UpdateUVOffset adds the scroll fraction to it every frame.
    /// </summary>
    public float initOffset = 0.25f;
    /// <summary>
    /// Spacing between scroll dots, in the local units of the HUD "Dots" transform.
    /// </summary>
    public int scrollDotWidth = 50;
	
	/// <summary>
	/// Smoothed handler movement per frame. UpdateDragPos averages it halfway towards each new
	/// step, a still frame halves it, and OnStopDrag resets it to 0 after use.
	/// </summary>
	float meanScrollSpeed=0; // to determine tweening time to new slot

    [HideInInspector]
    public Camera currentCam;
    [HideInInspector]
    public float currentCamAspect;
    /// <summary>
    /// True from OnStartDrag until the button is released in UpdateMouseDrag.
    /// </summary>
    bool dragCamera = false;
    Vector3 grabPos = new Vector3(0, 0, 0);
    public float camDragSpeed = 1.0f;
    Vector3 camSpeed = new Vector3(0, 0, 0); // camera move speed
    Vector3 camCurrentVel = new Vector3(0, 0, 0); // current smooth-step velocity

    /// <summary>
    /// Input position of the previous frame, stored at the end of Update so UpdateMouseDrag can
    /// compute a per-frame delta.
    /// </summary>
    Vector2 lastMouse = new Vector2(0, 0);
    Vector2 prevPos = new Vector2(0, 0);

    // handler
    GameObject handlerGo;
    /// <summary>
    /// The handler's local x is the scroll position: slot n rests at n*512, and both dragging and
    /// the snap tween move it.
    /// </summary>
    Transform handlerTrans;
    [HideInInspector]
    public Material bgMat;

    Transform guiRoot;

    /// <summary>
    /// Handler x from the previous frame; UpdateStages moves the stages by the difference, so it
    /// must be stored after UpdateStages runs.
    /// </summary>
    float prevHanlerPos = 0;

    /// <summary>
    /// Dot renderers indexed by dot number; materials are swapped here instead of swapping objects.
    /// </summary>
    Renderer[] dots;
    Material blueDotMat;
    Material greyDotMat;
    public GameObject selectedDot;
    public GameObject unselectedDot;

    /// <summary>
    /// Index into dots of the highlighted dot; -1 makes sure the first UpdateDots call always sets
    /// the highlight.
    /// </summary>
    int currentSlot = -1; // 1-based index

    ButtonExMgr buttonMgr;
    /// <summary>
    /// Set by UnselectButton once a drag passes 8 pixels and cleared in OnStopDrag, so a drag that
    /// started on a button can't also press it.
    /// </summary>
    bool disableButtonMgrUpdate = false; // to disable buttonMgr update when view dragged outside screen region

    /// <summary>
    /// Publishes the singleton and reads the input mode before any Start runs.
    /// </summary>
    public virtual void Awake() {
        instance = this;

        touchInput = GlobalObj.ForceGlobalObjCreation().touchInput;
    }

    /// <summary>
    /// Keeps the shop shortcut alive with a new tag when returning to endless assault and destroys
    /// it otherwise. Then it removes the star counter and frees the background material instance
    /// made in Start.
    /// </summary>
    public virtual void OnDestroy()
    {
		if(GlobalObj.instance != null) {
			if(GlobalObj.instance.IsEndlessAssault())
				GlobalObj.instance.SetShopShortcutTag("LoobyShopShortcut");
			else
				GlobalObj.instance.DestroyShopShortcut();

            GlobalObj.instance.DestroyStarCount();
		}
		
        instance = null; // clear static reference to this object
        
        // don't destroy handler, since it will break mouse drag operation in the next screen
        if(bgMat) Destroy(bgMat);
    }

    /// <summary>
    /// Creates dot i at horizontal position offset and keeps its renderer. Dot 0 uses the selected
    /// prefab, and its material becomes the highlight material; every other dot supplies the grey
    /// one. Position is offset*width - dotCount*0.25*width; with 4 dots and width 50, offsets 0..3
    /// land at -50, 0, 50, 100.
    /// </summary>
    public virtual void InstantiateDot(int i, int offset, Transform dotTrans, int dotCount)
    {
        GameObject dotGo = (GameObject)Instantiate(i == 0 ? selectedDot : unselectedDot);
        dotGo.name = "scrollDot_" + i;
        dotGo.transform.parent = dotTrans;
        Vector3 dotPos = dotGo.transform.localPosition;
        dotPos.x = offset * scrollDotWidth - (dotCount * 0.25f) * scrollDotWidth;
        dotPos.y = 0;
        dotPos.z = 0;
        dotGo.transform.localPosition = dotPos;

        Renderer r = dotGo.GetComponent(typeof(Renderer)) as Renderer;

        if (r)
        {
            dots[i] = r;
            if (i == 0) blueDotMat = r.sharedMaterial; else greyDotMat = r.sharedMaterial;
        }

    }


    /// <summary>
    /// Builds the whole screen once: music, scene lookups, background material, per-stage captions,
    /// locks and star counters, scroll dots, and finally the initial active button.
    /// </summary>
    public virtual void Start()
    {
        int i;
        GameObject go = null;

		GlobalObj.instance.DestroyLobby();

		GlobalObj.instance.StopMusic();
		GlobalObj.instance.SetMusic("Vik_Stage_menu_music_loop",true,3.0f);

        starCount = SaveData.instance.CurrentProfile().ComputeStarCount();

        buttonMgr = (ButtonExMgr)gameObject.GetComponent(typeof(ButtonExMgr));

        //------------------------------handler------------------------------
        handlerGo = GameObject.Find("Handler");
        if (handlerGo) handlerTrans = handlerGo.transform;

        //------------------------------camera------------------------------
        go = GameObject.Find("Main Camera");
        if (go) currentCam = go.camera;

        if (currentCam) currentCamAspect = currentCam.aspect;

        //------------------------------GUI_Root------------------------------
        go = GameObject.Find("GUI_Root");
        if(go)
        {
            guiRoot = go.transform;
            Transform child;


            //------------------------------BG------------------------------
            child = guiRoot.Find("BG");
            if(child)
            {
                Renderer r = child.gameObject.GetComponent(typeof(Renderer)) as Renderer;
                if(r)
                {
                    // Reading material creates a per-renderer copy, so the offset changes don't
                    // touch the shared asset; OnDestroy destroys this copy.
                    bgMat = r.material;
                    Vector2 uvOffset = bgMat.mainTextureOffset;
                    uvOffset.x = initOffset;
                    bgMat.mainTextureOffset = uvOffset;
                }
            }

            Transform child2 = null;
            TextMesh t2 = null;

            //------------------------------Stages------------------------------
            Transform stages = guiRoot.Find("Stages");

            if(stages)
            {
                // An empty inspector array is sized to the number of stage children; a filled
                // array must not be longer than the child count, or GetChild fails.
                if(stageData.Length <= 0)
                    stageData = new StageData[stages.childCount];

                for(i=0; i<stageData.Length; i++)
                {
                    if(stageData[i] == null)
                        stageData[i] = new StageData();

                    stageData[i].stageTrans = stages.GetChild(i);
                    // Records the slot each stage starts in, for example local x 1024 gives slot
                    // 2.
                    stageData[i].stageSlot = Pos2Slot(stageData[i].stageTrans.localPosition.x);
                    child = stageData[i].stageTrans.Find("Text");
                    if(child != null)
                    {
                        stageData[i].textMesh = ConstData.instance.OverrideFont(child.gameObject.GetComponent(typeof(TextMesh)) as TextMesh);
                        if(stageData[i].textMesh)
                        {
                            // Localizes the caption and puts each word on its own line.
                            string text = LocMgr.GetText(stageData[i].textMesh.text).Replace(" ", "\n");
                            stageData[i].textMesh.text = text;

                            float cs = stageData[i].textMesh.characterSize;
                            float l = stageData[i].textMesh.renderer.bounds.extents.x;

                            // Shrinks the caption by 10% at a time until its half-width is at most
                            // 200 units. A size below 5 is never applied, so a caption that is
                            // still too wide keeps the last size of 5 or more.
                            while(l > 200)
                            {
                                cs *= 0.9f;
                                if(cs < 5.0f) break;
                                stageData[i].textMesh.characterSize = cs;
                                l = stageData[i].textMesh.renderer.bounds.extents.x;
                            }
                        }


                        // A nested "Text" child gets the same text and size, so the two meshes
                        // stay the same.
                        child = child.Find("Text");

                        if(child != null)
                        {
							TextMesh tm = ConstData.instance.OverrideFont(child.gameObject.GetComponent(typeof(TextMesh)) as TextMesh);
							if(tm != null) {
								tm.text = stageData[i].textMesh.text;
								tm.characterSize = stageData[i].textMesh.characterSize;
							}
                        }

                        // Captions start at zero scale and hidden; ShowText grows them when their
                        // button reaches the centre slot.
                        stageData[i].textMesh.transform.localScale = new Vector3(0,0,1);
                        stageData[i].textMeshVisible = false;
                    }


                    // Buttons of type ButtonEx that are not StageSelectButton come back null and
                    // skip all lock and star setup.
                    stageData[i].stageButton = stageData[i].stageTrans.gameObject.GetComponentInChildren( typeof(ButtonEx) ) as StageSelectButton;
                    if(stageData[i].stageButton)
                    {
                        stageData[i].stageButton.enabledDesatFactor = 0.0f;
                        stageData[i].stageButton.disabledDesatFactor = 1.0f;

                        if(ironBars && stageStars && stageStarsLocked)
                        {
                            bool showStarCount = true;
                            bool needsLocking = false;
                            int minStars = 0;

                            // Lock rules by tag. A regular stage locks when it isn't a free stage
                            // or the profile lacks minStars. Trophy room never locks. Endless mode
                            // also needs CheckEaDependency. Challenge mode uses the first
                            // challenge's threshold.
                            if(stageData[i].stageButton.buttonTag == "StageSelect")
                            {
                                minStars = ConstData.instance.stageData[stageData[i].stageButton.param].minStars;
                                needsLocking = ConstData.instance.stageData[stageData[i].stageButton.param].lockState != ConstData.LockState.FREE_STAGE
                                                    || starCount < minStars ;

                                // Endless stages still lock by the rule above but show no star
                                // counter.
                                if(stageData[i].stageButton.param < ConstData.instance.stageData.Length && ConstData.instance.stageData[stageData[i].stageButton.param].lockState == ConstData.LockState.ENDLESS_STAGE)
                                    showStarCount = false;
                                else
                                    showStarCount = true;
                            }
                            else if(stageData[i].stageButton.buttonTag == "TrophyRoom")
                            {
                                minStars = 0;
                                needsLocking = false;
                                showStarCount = false;
                            }
                            else if(stageData[i].stageButton.buttonTag == "InfiniteMode")
                            {
                                minStars = ConstData.instance.endlessAssaultModeMinStars;
                                needsLocking = (starCount < minStars) || !ConstData.instance.CheckEaDependency();
                                showStarCount = true;
                            }
                            else if(stageData[i].stageButton.buttonTag == "ChallengeMode")
                            {
                                minStars = ConstData.instance.challengeData[0].minStars;
                                needsLocking = starCount < minStars;
                                showStarCount = true;
                            }

                            // Check for locking to pull in iron-bar locks
                            if (needsLocking)
                            {
                                // Iron bars are parented at the stage's origin with identity
                                // rotation and unit scale, so they sit exactly over the stage.
                                GameObject obj = (GameObject)Instantiate(ironBars);
                                if (obj)
                                {
                                    obj.transform.parent = stageData[i].stageTrans;
                                    obj.transform.localPosition = Vector3.zero;
                                    obj.transform.localRotation = Quaternion.identity;
                                    obj.transform.localScale = Vector3.one;

                                    // Lower de-saturation and tint the button
                                    stageData[i].stageButton.enabledDesatFactor = 0.2f;
                                    stageData[i].stageButton.disabledDesatFactor = 0.9f;
                                    stageData[i].stageButton.tintColor = new Color(0.3f, 0.3f, 0.3f);
                                }
                            }

                            // Star section
                            if (stageStars)
                            {
                                if (showStarCount)
                                {
                                    // Locked stages get the locked star prefab, which shows the
                                    // stars needed instead of progress.
                                    GameObject starObj = (GameObject)Instantiate((needsLocking) ? stageStarsLocked : stageStars);
                                    if(starObj)
                                    {
                                        starObj.transform.parent = stageData[i].stageTrans;
                                        starObj.transform.localPosition = Vector3.zero;
                                        starObj.transform.localRotation = Quaternion.identity;
                                        starObj.transform.localScale = Vector3.one;

                                        child = starObj.transform.Find( "Text_StartsNeeded_Shadows" );
                                        if (child)
                                        {
                                            child2 = child.Find( "Text_StartsNeeded" );
                                            if (child2)
                                            {
                                                bool needsRootAssignment = true;

                                                t2 = ConstData.instance.OverrideFont((TextMesh)child2.gameObject.GetComponent(typeof(TextMesh)));
                                                if(t2)
                                                {
                                                    string text = null;
                                                    // Line limit for text wrapping: 1 for a progress
                                                    // count, 2 for the stars needed, 3 for the
                                                    // endless-mode lock message.
                                                    int lineLimit = (needsLocking) ? 2 : 1;

                                                    if(needsLocking)
                                                    {
                                                        // Check for EA mode and if it's locked because of IAP
                                                        if(stageData[i].stageButton.buttonTag == "InfiniteMode" &&
                                                            !ConstData.instance.CheckEaDependency())
                                                        {
                                                            // When the dependency check fails, the star icon is
                                                            // hidden and a plain lock message replaces the star
                                                            // requirement.
                                                            starObj.transform.Find( "Star" ).gameObject.SetActive(false);
                                                            text = LocMgr.GetText("#STAGE_LOCKED");
                                                            lineLimit = 3;
                                                        }
                                                        else
                                                            text = string.Format(LocMgr.GetText("#TO_UNLOCK"), minStars);
                                                    }
                                                    else
                                                    {
                                                        int curCount = 0;
                                                        int maxCount = 0;

                                                        if(stageData[i].stageButton.buttonTag == "StageSelect")
                                                        {
                                                            int id = stageData[i].stageButton.param;

                                                            curCount = SaveData.instance.CurrentProfile().ComputeStageStarCount( id );
                                                            maxCount = ConstData.instance.GetTotalStageStarCount( id );

                                                            // Shows progress as "earned/total", for example
                                                            // "7/12".
                                                            text = string.Format("{0}/{1}", curCount, maxCount);
                                                        }
                                                        else if(stageData[i].stageButton.buttonTag == "ChallengeMode")
                                                        {
                                                            curCount = SaveData.instance.CurrentProfile().ComputeChallengeStarCount();
                                                            maxCount = ConstData.instance.GetTotalChallengeStarCount();

                                                            text = string.Format("{0}/{1}", curCount, maxCount);
                                                        }
                                                        else
                                                        {
                                                            // Unlocked buttons with no counter get empty text
                                                            // and no starRoot, so ShowText and HideText never
                                                            // animate their star object.
                                                            needsRootAssignment = false;
                                                            text = string.Empty;
                                                        }
                                                    }

                                                    t2.text = text;

                                                    // TextWrapper fits the text into a 450-unit width,
                                                    // using 6.5 and the line limit computed above.
                                                    TextWrapper.WrapCharSize(t2, 450.0f, 6.5f, lineLimit);

                                                    // The shadow mesh is the parent of the text mesh and
                                                    // copies its final text and size after wrapping.
                                                    TextMesh otherT2 = ConstData.instance.OverrideFont(child.
                                                        gameObject.GetComponent(typeof(TextMesh)) as TextMesh);
                                                    if (t2)
                                                    {
                                                        otherT2.text = t2.text;
                                                        otherT2.characterSize = t2.characterSize;
                                                    }
                                                }


                                                // Star objects start inactive and at zero scale;
                                                // ShowText activates them and grows them with the
                                                // caption.
                                                starObj.transform.gameObject.SetActive(false);
                                                starObj.transform.localScale = new Vector3(0, 0, 1);

                                                if(needsRootAssignment)
                                                    stageData[i].starRoot = starObj;
                                                
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            
            Transform hud = guiRoot.Find("HUD");
			if(hud) {
				Transform dots = hud.Find("Dots");
				if(dots) {
	                // One dot per stage without the fill slots; with 7 entries and 2 fill slots, 5
	                // dots.
	                int dotCount = Mathf.Max(stageData.Length - fillSlots, 0);

					if(dotCount >= 1) {
						this.dots = new Renderer[dotCount];

	                    int offset = 0;
	                    InstantiateDot(0, offset, dots, dotCount);
	                    // After dot 0, higher indices are placed from left to right in reverse.
	                    // With 4 dots the order is 0, 3, 2, 1, which matches UpdateDots mapping a
	                    // negative handler x to dots.Length - slot.
	                    for(i=dotCount-1; i>0; i--) InstantiateDot(i, ++offset, dots, dotCount);
					}
				}
			}
        }

        
        // Activates whichever button already sits in the centre slot before the first frame.
        UpdateButtonActiveState();

        // show initial buttons
        for(i = 0; i < stageData.Length; i++) {
            // Shows the caption of the first regular stage (param 0) as soon as the screen opens.
            if(stageData[i].stageButton.buttonTag == "StageSelect" && stageData[i].stageButton.param == 0) {
                ShowText(i);
                break;
            }
        }

		// The shop shortcut and star counter appear with a short delay, one after the other,
		// through Unity's Invoke.
		Invoke( "ShowShopShortcut"	, 1 );
        Invoke( "ShowStarCount"     , 1.25f );
    }

	public virtual void ShowShopShortcut () {
		GlobalObj.instance.InitializeShopShortcut("StageSelectShopShortcut");
		GlobalObj.instance.ShowShopShortcut(true);
	}

    public virtual void ShowStarCount()
    {
        GlobalObj.instance.InitializeStarCount();
        GlobalObj.instance.ShowStarCount(true);
    }

// Update is called once per frame
    public virtual void Update()
    {
        // Order matters: input moves the handler first, then the background and stages follow, and
        // only then are the previous handler and pointer positions stored for the next frame.
        if (touchInput) UpdateTouch();
        else UpdateMouse();

        UpdateUVOffset();
        UpdateStages();

        prevHanlerPos = handlerTrans.localPosition.x;
        lastMouse = buttonMgr.GetInputPos();
    }

    /// <summary>
    /// Touch input goes through the same path as the mouse, because positions and presses come from
    /// buttonMgr.
    /// </summary>
    public virtual void UpdateTouch() { UpdateMouse(); }

    /// <summary>
    /// Button states are updated before dragging, so the active button matches the position from
    /// the previous frame. Button presses are paused while a shop is open or a drag has unselected
    /// a button.
    /// </summary>
    public virtual void UpdateMouse() {
        UpdateButtonActiveState();

        if(!disableButtonMgrUpdate && !GlobalObj.instance.GetShopActive())
            buttonMgr.UpdateButtons(Time.deltaTime);

        if(dragCamera) UpdateMouseDrag();
        else if(buttonMgr.GetInput()) OnStartDrag();

        UpdateDots();
    }

    public virtual void OnInputRelease() {
    }

    public virtual void OnStageSelect(GameObject go) { Debug.Log("OnStageSelect"); }

    public virtual bool GetMouseDragInput() { return Input.GetMouseButton(0); }

    /// <summary>
    /// While the button is held, the horizontal pointer delta scrolls the handler; a still frame
    /// halves the smoothed speed. Releasing ends the drag and snaps.
    /// </summary>
    public virtual void UpdateMouseDrag() {
        if(GetMouseDragInput()) {
            Vector2 mouseDelta = buttonMgr.GetInputPos() - lastMouse;
            if(mouseDelta.x != 0) UpdateDragPos(mouseDelta.x);
            else meanScrollSpeed = Mathf.Lerp(meanScrollSpeed, 0, 0.5f);
        }
        else OnStopDrag();
    }

    /// <summary>
    /// Stops any snap tween that is running, so the handler follows the finger from where it is
    /// now.
    /// </summary>
    public virtual void OnStartDrag() {
        dragCamera = true;
        draggedPixels = 0;

        iTween.StopByName(handlerGo, "MoveToSlot");

        startHandlePos = handlerTrans.localPosition.x;
    }

    /// <summary>
    /// A drag longer than snapMinDist snaps to the nearest slot. If a fast flick didn't leave its
    /// starting slot, it moves one slot in the drag direction. For example, from 0 to 100 with
    /// speed 3, slot stays 0, so the target becomes slot 1 at x=512. A drag of snapMinDist or less
    /// goes back to the slot nearest the current position.
    /// </summary>
    public virtual void OnStopDrag() {
        dragCamera = false;
        disableButtonMgrUpdate = false;

        float delta = Mathf.Abs(handlerTrans.localPosition.x - startHandlePos);
        if(delta > snapMinDist)
        {
            slot = Pos2Slot(handlerTrans.localPosition.x);
            int startSlot = Pos2Slot(startHandlePos);

            if(meanScrollSpeed > 1 && slot == startSlot)
            {
                if(handlerTrans.localPosition.x - startHandlePos > 0)
                {
                    ++startSlot;
                    SetTargetSlot(startSlot);
                }
                else
                {
                    --startSlot;
                    SetTargetSlot(startSlot);
                }
            }
            else                                          SetTargetSlot(slot);
        }
        else                                              SetTargetSlot(GetCurrentSlot());

        meanScrollSpeed = 0;
    }

    /// <summary>
    /// Turns a slot of any sign into a stage index; with 4 stages, slot -5 gives |-1| = 1.
    /// </summary>
    public virtual int Slot2Stage(int slot) { return Mathf.Abs(slot % StageCount()); }

    /// <summary>
    /// Starts a 0.66-second spring tween of the handler to the slot's x. It is named "MoveToSlot"
    /// so OnStartDrag can cancel it, and it asks for OnTweenComplete when done.
    /// </summary>
    public virtual void SetTargetSlot(int newSlot) {
        // new dest pos
        float slotPos = GetSlotPos(newSlot);

        // distance / speed = target time
        float t = Mathf.Abs(handlerTrans.localPosition.x - slotPos) / Mathf.Max(meanScrollSpeed, minSlotTweenSpeed);

        iTween.MoveTo(handlerGo,
			new Hashtable() {
				{"x", slotPos},
				{"easeType", "spring"},
				{"name", "MoveToSlot"},
				{"time", 0.66f},
				{"oncomplete", "OnTweenComplete"}
			});
    }

    /// <summary>
    /// Slots are 512 units apart along the handler's x, with slot 0 at the origin.
    /// </summary>
    public static float GetSlotPos(int slot) { return slot * 512; }

    /// <summary>
    /// Rounds to the nearest slot, with ties going away from zero and the sign kept: 700 gives
    /// (956/512) = 1, and -800 gives -2.
    /// </summary>
    public virtual int Pos2Slot(float pos) {   // pos to slot index
        float posAbs = Mathf.Abs(pos);
        int s = UnityScript.Lang.UnityBuiltins.parseInt((posAbs + 256) / 512);

        while (s < 0) s += stageData.Length;

        return pos < 0 ? -s : s;
    }

    public virtual int GetCurrentSlot() {
        return Pos2Slot(handlerTrans.localPosition.x);
    }

    /// <summary>
    /// After a snap, moves the handler by a full cycle of stageData.Length*512 when it passes
    /// ±ceil(Length/2)*512. With 5 entries the limit is 1536, so 2048 becomes -512. This keeps the
    /// position within bounds while the carousel looks endless.
    /// </summary>
    public virtual void OnTweenComplete() {
        int gap = UnityScript.Lang.UnityBuiltins.parseInt(Mathf.Ceil(UnityScript.Lang.UnityBuiltins.parseFloat(stageData.Length)*0.5f));

        if(handlerTrans.localPosition.x > gap*512) {
            Vector3 pos = handlerTrans.localPosition;
            pos.x = handlerTrans.localPosition.x - stageData.Length*512;
            handlerTrans.localPosition = pos;
        }
        if(handlerTrans.localPosition.x < gap*-512) {
            Vector3 pos = handlerTrans.localPosition;
            pos.x = handlerTrans.localPosition.x + stageData.Length*512;
            handlerTrans.localPosition = pos;
        }
    }

    /// <summary>
    /// Gives the blue material to the dot at currentSlot and grey to all others.
    /// </summary>
    public virtual void UpdateSlotHighlight() {
        for(int i=0; i<dots.Length; i++)
            dots[i].sharedMaterial = currentSlot == i ? blueDotMat : greyDotMat;
    }

    /// <summary>
    /// The background moves by one full texture width per 1024 handler units, which is two slots.
    /// Negative x gives a negative fraction, which texture wrapping handles.
    /// </summary>
    public virtual void UpdateUVOffset() {
        float p = (handlerTrans.localPosition.x % 1024)/1024;
        float offset = p + initOffset;

        Vector2 uvOffset = bgMat.mainTextureOffset;
        uvOffset.x = offset;
        bgMat.mainTextureOffset = uvOffset;
    }

    /// <summary>
    /// Moves every stage's world x by the handler's change this frame, then wraps stages that pass
    /// ±ceil(Length/2)*512 to the other side. With 5 entries, a stage at 1600 moves to -960.
    /// </summary>
    public virtual void UpdateStages() {
        float delta = handlerTrans.localPosition.x - prevHanlerPos;

        for(int i=0; i<stageData.Length; i++) {
            // Adjust stage.
            Vector3 pos = stageData[i].stageTrans.position;
            pos.x = stageData[i].stageTrans.position.x + delta;
            stageData[i].stageTrans.position = pos;

            int gap = UnityScript.Lang.UnityBuiltins.parseInt(Mathf.Ceil(UnityScript.Lang.UnityBuiltins.parseFloat(stageData.Length) * 0.5f));
            if(stageData[i].stageTrans.position.x > gap*512) {
                pos = stageData[i].stageTrans.position;
                pos.x = stageData[i].stageTrans.position.x - stageData.Length*512;
                stageData[i].stageTrans.position = pos;
            }

            if(stageData[i].stageTrans.position.x < gap*-512) {
                pos = stageData[i].stageTrans.position;
                pos.x = stageData[i].stageTrans.position.x + stageData.Length*512;
                stageData[i].stageTrans.position = pos;
            }
        }
    }

	float startHandlePos;
	int draggedPixels;
    /// <summary>
    /// Builds up the total pixels dragged; above 8 pixels the press counts as a drag and the button
    /// is unselected. Pixels are scaled so one full screen width equals 1024 units: on a 1024-pixel
    /// screen, 20 pixels move 20 units and raise a speed of 0 to 10.
    /// </summary>
    public virtual void UpdateDragPos(float scroll) {
        draggedPixels += UnityScript.Lang.UnityBuiltins.parseInt(Mathf.Abs(scroll));
        if(draggedPixels > 8) UnselectButton();

        scroll /= Screen.width;
        scroll *= 1024;
        meanScrollSpeed = Mathf.Lerp(meanScrollSpeed, Mathf.Abs(scroll), 0.5f);
        Vector3 pos = handlerTrans.localPosition;
        pos.x = handlerTrans.localPosition.x + scroll;
        handlerTrans.localPosition = pos;
    }

    public virtual void UpdateDots()
    {
        float abs = Mathf.Abs(handlerTrans.localPosition.x);
        // Nearest slot by absolute x, wrapped to the number of dots. A negative x mirrors it, so
        // with 4 dots x=-512 gives slot 1 and then dot 3.
        int slot = UnityScript.Lang.UnityBuiltins.parseInt((abs + 256) / 512) % dots.Length;
        if(slot != 0 && handlerTrans.localPosition.x < 0) slot = dots.Length - slot;

        // Materials are only changed when the highlighted dot changes.
        if(slot != currentSlot)
        {
            currentSlot = slot;
            UpdateSlotHighlight();
        }
    }

    /// <summary>
    /// Only these four tags take part in centre-slot activation; other buttons keep their state.
    /// </summary>
    public virtual bool ValidActiveButton(ButtonEx button)
    {
        return button.buttonTag == "StageSelect" ||
            button.buttonTag == "InfiniteMode" ||
            button.buttonTag == "TrophyRoom" ||
            button.buttonTag == "ChallengeMode";
    }

    /// <summary>
    /// Linear search for the entry that owns the button. It returns -1 when none does, and ShowText
    /// and HideText ignore -1.
    /// </summary>
    public virtual int Button2StageData(ButtonEx button)
    {
        for(int i=0; i<stageData.Length; i++)
            if(stageData[i].stageButton == button)
                return i;

        return -1;
    }

    /// <summary>
    /// Does nothing while a dialog or shop is open, so buttons keep their state behind the overlay.
    /// A button counts as centred only when Pos2Slot of its world x is 0, which means |x| &lt; 256.
    /// </summary>
    public virtual void UpdateButtonActiveState()
    {
        // Check that no dialog is up and no shops are active
        if( GlobalObj.instance.dialog != null || GlobalObj.instance.GetShopActive() )
            return;

        for(int i=0; i<buttonMgr.buttonCount; i++)
        {
            if( !ValidActiveButton( buttonMgr.buttonData[i] ) )
                continue;

            int slot = Pos2Slot(buttonMgr.buttonData[i].transform.position.x);
            bool inRange = slot == 0;

            if( inRange )
            {
                // Sound and caption play only on the change from inactive to active, not on every
                // frame the button stays centred.
                if(!buttonMgr.buttonData[i].buttonActive)
                {
                    StageSelectButton ssb = buttonMgr.buttonData[i] as StageSelectButton;
                    if( ssb )
                        AudioMgr.instance.Play( ssb.onSelectClip );

                    buttonMgr.buttonData[i].buttonActive = true;
                    ShowText( Button2StageData(buttonMgr.buttonData[i]) );
                }
            }
            else if( !inRange )
            {
                buttonMgr.buttonData[i].buttonActive = false;
                HideText( Button2StageData(buttonMgr.buttonData[i]) );
            }
        }
    }

    /// <summary>
    /// The textMeshVisible flag stops the animation from restarting on repeated calls. The caption
    /// springs back to full size from a random tilt of ±20 degrees, and the star object grows a
    /// little more slowly, over 0.45 seconds.
    /// </summary>
    public virtual void ShowText(int i)
    {
        if(i < 0) return;
        if(stageData[i].textMeshVisible) return;

        stageData[i].textMeshVisible = true;

		GameObject go = stageData[i].textMesh.gameObject;
		Vector3 dest = Vector3.one;
        go.SetActive(true);

        iTween.Stop(go);
        Vector3 v;
		v.x = Random.Range(1,1);
		v.y = Random.Range(1,1);
		v.z = 0;
		iTween.ScaleTo(go, new Hashtable() { {"x", 1},
			{"y", 1}, {"name", "PunchScale"}, {"easeType", "spring"}, {"time", 0.33f}});
		iTween.RotateFrom(go, new Hashtable() { {"z", Random.Range(-20.0f, 20.0f)}
			, {"name", "PunchRot"}, {"easeType", "spring"}, {"time", 0.33f}});

        if(stageData[i].starRoot != null)
        {
            go = stageData[i].starRoot;
            go.SetActive(true);

            iTween.Stop(go);
			iTween.ScaleTo(go, new Hashtable() { {"x", 1},
				{"y", 1}, {"name", "PunchScale"}, {"easeType", "spring"}, {"time", 0.45f}});
		}
    }

    /// <summary>
    /// Hides by shrinking to zero scale instead of deactivating, so the objects stay active. The
    /// caption also turns back upright; both use easeInBack.
    /// </summary>
    public virtual void HideText(int i)
    {
        if(i < 0) return;
        if(!stageData[i].textMeshVisible) return;

        stageData[i].textMeshVisible = false;

        GameObject go = stageData[i].textMesh.gameObject;
        go.SetActive(true);

        iTween.Stop(go);
		iTween.ScaleTo(go, new Hashtable() { {"x", 0.0f},
			{"y", 0.0f}, {"name", "Hide"}, {"easeType", "easeInBack"}, {"time", 0.33f}});
		iTween.RotateTo(go, new Hashtable() { {"z", 0.0f}, {"name", "Hide"}, {"easeType", "easeInBack"}, {"time", 0.33f}});

        if(stageData[i].starRoot != null)
        {
            go = stageData[i].starRoot;
            go.SetActive(true);

            iTween.Stop(go);
			iTween.ScaleTo(go, new Hashtable() { {"x", 0.0f},
				{"y", 0.0f}, {"name", "Hide"}, {"easeType", "easeInBack"}, {"time", 0.45f}});
		}
    }

    /// <summary>
    /// Number of real stages: the entries minus the fill slots, the same number dotCount uses.
    /// </summary>
    public virtual int StageCount() { return stageData.Length - fillSlots; }

    /// <summary>
    /// Clears the pressed button and pauses button updates until OnStopDrag, so finishing a drag
    /// over a button doesn't trigger it.
    /// </summary>
    public virtual void UnselectButton() {
        buttonMgr.UnselectButton();
        disableButtonMgrUpdate = true;
    }

	public virtual void Main() {}
}
