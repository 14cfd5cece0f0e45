/*
 * Drives a vertically scrolling level-select screen that shows many rows of tower buttons using
 * only three row objects, which are recycled as the list scrolls. The scroll position is the local
 * y of a scene object named "Handler": drags move it directly, and on release an iTween tween
 * snaps it to a slot, where slot n sits at n * rowHeight. Every frame, Update reads input, then
 * shifts the rows by the handler's movement since the last frame, wraps rows that leave the view
 * and refills them from the saved profile, and refreshes the indicator dots and the up and down
 * arrows. Start must run first, because it caches the handler, rows, HUD text, arrows and dots
 * that the per-frame methods use without null checks.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class LevelSelect : MonoBehaviour
{
	[System.NonSerialized]
	public static LevelSelect instance;
	
	[System.NonSerialized]
	 static public int towersPerRow = 5;
	
    [System.NonSerialized]
	static public string[] textTypeElement = new string[]{"StarCount",
	                                				"StageName"};
	[System.NonSerialized]
	static public float[] textTypeSize = new float[]{1500,
	                                				 800};
	[System.NonSerialized]
	static public float[] textFontSize = new float[]{0.3f,
	                                				 0.4f};
	[System.NonSerialized]
	static public int[] multiLineCount = new int[]{1,
	                                				 1};
	
	
	
	public	int	stage;
	
	public	int					levelCount; //to comute slotcount
	
	public	GameObject	selectedDot;
	public	GameObject	unselectedDot;
	
	/// <summary>
	/// Local y distance between two slots; the handler sits at slot * rowHeight.
	/// </summary>
	public	float	rowHeight = 245;
	
	/// <summary>
	/// Chosen in Awake; both input paths end up in UpdateMouse.
	/// </summary>
	bool	touchInput;
	
	/// <summary>
	/// Slot last computed by OnStopDrag or Scroll from the handler position.
	/// </summary>
	public	int		slot;
	
	/// <summary>
	/// A drag must move the handler farther than this, in local units, before release can leave the
	/// starting slot.
	/// </summary>
	public	float	snapMinDist = 32;
	public	float	minSlotTweenSpeed = 10;
	/// <summary>
	/// Smoothed absolute per-frame scroll in reference units; OnStopDrag uses it to tell a flick
	/// from a slow drag.
	/// </summary>
	private	float	meanScrollSpeed;
	
	public	float	initOffset = 0.25f;
		
	/// <summary>
	/// Spacing between indicator dots, applied along their local y.
	/// </summary>
	public	int			scrollDotWidth = 50;
	

	
	[HideInInspector]
	public Camera 	currentCam; //The active camera for the current scene
	[HideInInspector]
	public float	currentCamAspect; //aspect ratio of the current camera
	
	/// <summary>
	/// True from OnStartDrag until OnStopDrag.
	/// </summary>
	bool	dragCamera;
	Vector3	grabPos = new Vector3(0,0,0);
	
	public	float	camDragSpeed = 1;
	Vector3	camSpeed = new Vector3(0,0,0);
	Vector3	camCurrentVel = new Vector3(0,0,0);
	Vector2	lastMouse = new Vector2(0,0);
	Vector2	prevPos = new Vector2(0, 0);
	
	/// <summary>
	/// Number of tower rows, rounding up. For example, 23 levels give 1 + 22 / 5 = 5 rows. Integer
	/// division truncates toward zero, so 0 levels give 1.
	/// </summary>
	int	SlotCount() {return 1 + (levelCount - 1) / towersPerRow;}
	
	
	/// <summary>
	/// The "Handler" object, whose local y is the scroll position, moved by drags and by iTween.
	/// </summary>
	GameObject				handlerGo;
	Transform				handlerTrans;
	
	[HideInInspector]
	public Material			bgMat;

	
	Transform 				guiRoot;
	
	/// <summary>
	/// Handler y at the end of the previous frame; UpdateRows moves the rows by the change since
	/// then.
	/// </summary>
	float					prevHanlerPos;
	
	/// <summary>
	/// One dot per reachable scroll slot (SlotCount() - 1 of them), created in Start only when
	/// there are more than two rows.
	/// </summary>
	Renderer[]				dots;
	
	/// <summary>
	/// Shared materials taken from the selected and unselected dot prefabs and swapped onto dots to
	/// move the highlight.
	/// </summary>
	Material				blueDotMat;
	Material				greyDotMat;
	
	PunchOnSelectButton		arrowUp;
	PunchOnSelectButton		arrowDown;
	
		
	/// <summary>
	/// Row index shown in the first row object when the screen opens.
	/// </summary>
	public	int 	topRow;
	
	/// <summary>
	/// The three recycled row views; each holds its current row index, its tower buttons and the
	/// positions and rotations the towers had at start.
	/// </summary>
	RowData[]		rowData = new RowData[3];
	
	Transform		scrollDotAnchor;
	
	/// <summary>
	/// Index of the highlighted dot.
	/// </summary>
	int				currentSlot;
	
	LevelSelectButtonMgr		levelSelectButtonMgr;
	
	/// <summary>
	/// Index 0 holds the star count and index 1 the stage name; an entry stays null if its HUD
	/// element is missing.
	/// </summary>
	ShopTextData[] textData = new ShopTextData[2];
	
	/// <summary>
	/// Set once a drag passes 8 pixels so that buttons stop updating; cleared in OnStopDrag.
	/// </summary>
	bool			disableButtonMgrUpdate;
	
	/// <summary>
	/// Handler y when the current drag began.
	/// </summary>
	float			startHandlePos;
	
	/// <summary>
	/// True while a Scroll2Slot tween runs; UpdateMouseDrag ignores input until OnScrollComplete
	/// clears it.
	/// </summary>
	bool			disableDrag;
	
	/// <summary>
	/// Raw pixels dragged since OnStartDrag, used to cancel a button press once the touch is
	/// clearly a drag.
	/// </summary>
	int				draggedPixels;

	public virtual void  Awake ()
	{
		instance = this;
		// ForceGlobalObjCreation makes sure GlobalObj.instance exists before Start and OnDestroy
		// use it.
		touchInput = GlobalObj.ForceGlobalObjCreation().touchInput;
		
	}
	
	public virtual void  OnDestroy ()
	{		
		// Takes down the star count and shop shortcut shown through GlobalObj, but only if that
		// object still exists.
		if (GlobalObj.instance != null)
		{
			GlobalObj.instance.DestroyStarCount();
			GlobalObj.instance.DestroyShopShortcut();		
		}
	
		instance = null;
		
		// Destroys the background material only if one was set.
		if (bgMat)
			Destroy(bgMat);
	}
	
	public virtual void  Start ()
	{
		GlobalObj.instance.ShowShopShortcut(false);
		GlobalObj.instance.ShowStarCount(false);
		GlobalObj.instance.StopMusic();
		
		//Fall back to the stage set in the inspector
		if (GlobalObj.instance.currentStageIndex<0)
		{
			GlobalObj.instance.currentStageIndex = stage;
		}
		
		// Start and Update use the button manager without a null check, so it must be on the same
		// GameObject.
		levelSelectButtonMgr = this.gameObject.GetComponent(typeof(LevelSelectButtonMgr)) as LevelSelectButtonMgr;
		
		handlerGo = GameObject.Find("Handler");
		
		if (handlerGo)
		handlerTrans = handlerGo.transform;

		//Find the current camera - only used for touchscreen devices
		GameObject go = GameObject.Find("Main Camera");
		
		if (go)
			currentCam = go.camera;
			
		if (currentCam)
			currentCamAspect = currentCam.aspect;
		
		//Find the interface object and the elements of interest there
		go = GameObject.Find("GUI_Root");
		
		if (go)
		{
		    guiRoot = go.transform;
		    Transform root = guiRoot.Find("Stone");
		    
		    //Find handler object
		    if (root)
		    {
		    	Transform bg = null;
			    Transform rowRoot = root.Find("RowRoot");
			    			    		   
			    if (rowRoot)
			    {
			    	//Load the highestLevelCount
				    int stage = GlobalObj.instance.currentStageIndex;
				    // levelCount becomes the stage's level count from ConstData, replacing the
				    // inspector value.
				    levelCount = ConstData.instance.stageData[GlobalObj.instance.currentStageIndex].levelData.Length;
				    
				    
				    // The saved progress is clamped to the last level index: with 23 levels, a
				    // saved currentLevel of 25 becomes 22.
				    int currentLevel = Mathf.Min((int)SaveData.instance.CurrentProfile().stageData[stage].currentLevel, ConstData.instance.stageData[stage].levelData.Length - 1);
				    
				    //Scroll based on the level reached.
				    topRow = currentLevel / towersPerRow;
				    // The view shows two rows, so the last row cannot be the top one. For example,
				    // with 23 levels and currentLevel 22, topRow is 4, which is at least
				    // SlotCount() - 1 = 4, so it drops to 3 and the handler starts at 3 * 245 =
				    // 735.
				    if (topRow >= SlotCount() - 1 && topRow > 0)
				    	topRow--;
				    float targetY = topRow * rowHeight;
				    Vector3 pos = handlerTrans.localPosition;
				    pos.y = targetY;
				    handlerTrans.localPosition = pos;				    

				    // Syncing the previous position here means the first UpdateRows call sees no
				    // movement.
				    prevHanlerPos = handlerTrans.localPosition.y;
				    
				    //Fill the three rows present and their respective towers
				    for (int i = 0; i < 3; i++)
				    {
				    	rowData[i] = new RowData();
				    	
				    	rowData[i].rowIndex = topRow + i;
				    	string rowName = "Row_" + (i + 1);
					    rowData[i].row = rowRoot.Find(rowName);
					    if (rowData[i].row)
					    {
					    	rowData[i].height = rowData[i].row.transform.position.y;
					    	
					    	for (int j = 0; j < towersPerRow; j++)
						    {
						       	// Towers are found by the names Tower_01, Tower_02 and so on, one
						       	// per column.
						       	Transform tower = rowData[i].row.Find("Tower_0" + (j + 1));
						       	if (tower)
						       	{
						       		TowerButton btn = tower.GetComponent(typeof(TowerButton)) as TowerButton;
						       		rowData[i].tower[j] = btn;
						       		// These authored positions and rotations of each row are the
						       		// key layouts that UpdateRows blends between.
						       		rowData[i].towerInitPos[j] = new Vector2(btn.transform.localPosition.x, btn.transform.localPosition.y);
						       		rowData[i].towerInitQuat[j] = btn.transform.localRotation;
						       		
						       		if (btn)
						       		{
						       			int level = (topRow + i) * towersPerRow + j;
						       				
										// A level is NOT_AVAILABLE past the stage's end, WON or
										// AVAILABLE (with stars) up to the reached level, and
										// LOCKED beyond it.
										if (level >= levelCount)
										{
						       				btn.Initialize();
											btn.SetState(TowerButton.TowerButtonState.NOT_AVAILABLE);
										}
										else
										{
											Profile.StageData stageData = SaveData.instance.CurrentProfile().stageData[stage];
											Profile.LevelData levelData = stageData.levelData[level];
											if (level <= currentLevel)
											{
						       					btn.Initialize();
												if (levelData.state == Profile.PlayState.Won)
												{
													btn.SetState(TowerButton.TowerButtonState.WON);
													
													btn.SetStarts(levelData.stars[0], levelData.stars[1], levelData.stars[2]);
												}
												else
												{
													btn.SetState(TowerButton.TowerButtonState.AVAILABLE);
													
													btn.SetStarts(levelData.stars[0], levelData.stars[1], levelData.stars[2]);
												}	
											}
											else
											{
						       					btn.Initialize();
												btn.SetState(TowerButton.TowerButtonState.LOCKED);
											}
											
									         // The displayed number is one-based, and param
									         // carries the zero-based level index.
									         btn.SetNumber(level+1);	   
											
											btn.param = level;
										}
						  
						       		}
						       	}
						    }					    	
					    }	
				    }
			    }
				    
			    //Find hud elements
			    Transform hud = root.Find("HUD");
			    if (hud)
			    {
			    	//Fill the name of the Stage
			        bg = hud.Find("StarCount/Root");
			        
			        if (bg)
				    {
				    	for (int i = 0; i < 2; i++)
				    	{
				    		Transform btext = bg.Find(textTypeElement[i]);
				    		if (btext != null)
				    			textData[i] = new ShopTextData(btext, textTypeSize[i], textFontSize[i], multiLineCount[i]);
				    	}
				    	
				    	int currentStage = GlobalObj.instance.currentStageIndex;
				    	
				    	if (textData[0] != null)
				    	{
				    		int stageStarCount = ConstData.instance.GetTotalStageStarCount(currentStage);
				    		int currentStageStarCount = SaveData.instance.CurrentProfile().ComputeStageStarCount(currentStage);

							string textStarCount;
							
							// Shown as earned over total stars, for example "12/45".
							textStarCount = currentStageStarCount.ToString()+"/"+stageStarCount.ToString();
							
							textData[0].SetText(textStarCount);
				    	}   
				    	
				    	if (textData[1] != null)
				    		textData[1].SetText(LocMgr.GetText("#STAGE"+(currentStage+1)+"_OPT"));
				    }
			    
				    
				    //Find the arrows
				    bg = hud.Find("Arrow_Up");
				    if (bg)
				    {
				       arrowUp = (bg.gameObject.GetComponent(typeof(PunchOnSelectButton)) as PunchOnSelectButton);
				       // Ten levels or fewer fit in the two visible rows, so the arrows start
				       // hidden; the up arrow also hides at the top row.
				       if (levelCount <= 10 || topRow <= 0)
			    	   {
			    	   	arrowUp.buttonEnabled = false;
		    		    arrowUp.SetFadeOut();
		    	       }
				    }
				    bg = hud.Find("Arrow_Down");
				    if (bg)
				    {
				       arrowDown = (bg.gameObject.GetComponent(typeof(PunchOnSelectButton)) as PunchOnSelectButton);
				       if (levelCount <= 10 || GetCurrentSlot() >= SlotCount() - 2)
			    	   {
			    		arrowDown.buttonEnabled = false;
		    		    arrowDown.SetFadeOut();
		    		   }
				    }

					    				    
				    //Find and fill the indicator dots	
				    int slotCount = SlotCount();
				    if (slotCount > 2)
				    {
				    	scrollDotAnchor = hud.Find("Scroll_Dot_Anchor");
					    if (scrollDotAnchor && slotCount >= 1)
					    {
					    	dots = new Renderer[slotCount - 1];
					    	// Centers the dots using integer division: with 4 dots, (4 - 1) / 2 =
					    	// 1, so the first position is -50 and the others follow at -50 + 50 *
					    	// k.
					    	float posX = -((dots.Length - 1) / 2) * scrollDotWidth;
					    	
					    	// Dots are created from the last to the first, so dot 0 gets the
					    	// highest y, and only dot 0 uses the selected prefab, whose material
					    	// becomes blueDotMat.
					    	for (int i = dots.Length - 1; i >= 0; i--)
					    	{
								GameObject dot = (GameObject) Instantiate(i == 0 ? selectedDot : unselectedDot);
								dot.name = "scrollDot_" + i;
								dot.transform.parent = scrollDotAnchor;
								
								{
								Vector3 dotPosX = dot.transform.localPosition;
								dotPosX.x = 0;
								dot.transform.localPosition = dotPosX;
								};
								
								{
								Vector3 dotPosY = dot.transform.localPosition;
								// The running value posX is written to the dot's local y, so the
								// dots stack vertically.
								dotPosY.y = posX;
								dot.transform.localPosition = dotPosY;
								};
								
								{
								Vector3 dotPosZ = dot.transform.localPosition;
								dotPosZ.z = 0;
								dot.transform.localPosition = dotPosZ;
								};
								
								posX += scrollDotWidth;
								
								Renderer r = dot.GetComponent(typeof(Renderer)) as Renderer;
								if (r)
								{
									dots[i] = r;
									if (i == 0)
										blueDotMat = r.sharedMaterial;
									else
										greyDotMat = r.sharedMaterial;
								}
					    	}
					    }     					    
				        
				        //init the active slot
				        int newSlot = GetCurrentSlot();
				        
				        if (dots != null)
				        	newSlot = newSlot % dots.Length;
				        
				        if (newSlot != currentSlot)
				        {
				        	currentSlot = newSlot;
				        	UpdateSlotHighlight();
				        }				    	
				    }	
			    }
		    }
		 }
	}
	
	public virtual void  ShowShopShortcut ()
	{
		GlobalObj.instance.InitializeShopShortcut("LevelSelectShopShortcut");
		GlobalObj.instance.ShowShopShortcut(true);	
	}
	
	public virtual void Update () 
	{	
		// The touch path delegates to UpdateMouse, so both paths share the same drag logic.
		if (touchInput)	UpdateTouch();
		else	UpdateMouse();
		
		// UpdateRows must run before prevHanlerPos is overwritten below, since it moves rows by
		// the difference.
		UpdateRows();
		UpdateDots();
		UpdateArrows();
		
		prevHanlerPos = handlerTrans.localPosition.y;
		// lastMouse is stored after input handling so the next frame's drag delta measures one
		// frame of movement.
		lastMouse = levelSelectButtonMgr.GetInputPos();
	}
		
		
	/// <summary>
	/// Hides the up arrow at slot 0 and the down arrow at the last reachable slot (SlotCount() -
	/// 2), fading each back in when the handler leaves those ends.
	/// </summary>
	public virtual void  UpdateArrows ()
	{
	 	if (arrowUp.buttonEnabled)
	 	{
	 	    if (Pos2Slot(handlerTrans.localPosition.y) <= 0)
	 	    { 
	 	    		arrowUp.buttonEnabled = false;
	 	    		arrowUp.FadeOut();
	 	    }
	 	}
	 	else
	 	{
	 	    if (Pos2Slot(handlerTrans.localPosition.y) > 0)
	 	    { 
	 	    		arrowUp.buttonEnabled = true;
	 	    		arrowUp.FadeIn();
	 	    }
	 	}
	 	
	 	if (arrowDown.buttonEnabled)
	 	{
	 	    if (Pos2Slot(handlerTrans.localPosition.y) >= SlotCount() - 2)
	 	    { 
	 	    		arrowDown.buttonEnabled = false;
	 	    		arrowDown.FadeOut();
	 	    }
	 	}
	 	else
	 	{
	 	    if (Pos2Slot(handlerTrans.localPosition.y) < SlotCount() - 2)
	 	    { 
	 	    		arrowDown.buttonEnabled = true;
	 	    		arrowDown.FadeIn();
	 	    }
	 	}
	}	
	
	public virtual void  UpdateDots ()
	{
		int newSlot = GetCurrentSlot();
		if (dots != null)
			newSlot = newSlot % dots.Length;
		if (newSlot != currentSlot)
		{
			currentSlot = newSlot;
			UpdateSlotHighlight();
		}
	}
	
	public virtual void  UpdateTouch ()
	{
		UpdateMouse();
	}
	
	public virtual void  UpdateMouse ()
	{
		// Buttons are not updated while a drag has cancelled a press or while the shop is open.
		if (!disableButtonMgrUpdate && !GlobalObj.instance.GetShopActive() )
			levelSelectButtonMgr.UpdateButtons(Time.deltaTime);	
		
		//Check the mouse click state
		if (dragCamera)
		{
			UpdateMouseDrag();
		}		
		else if (levelSelectButtonMgr.GetInput())
		{
			OnStartDrag();
		}
	}
	
	
	public virtual void  OnInputRelease ()
	{
	}
	
	
	public virtual void  OnLevelSelect ( GameObject go  )
	{
		Debug.Log("OnLevelSelect");
	}
	
	
	public virtual bool  GetMouseDragInput ()
	{
		return Input.GetMouseButton(0);
	}
	
	
	public virtual void  UpdateMouseDrag ()
	{
		if (disableDrag)
			return;
			
		if (GetMouseDragInput())
		{
			// The drag delta is the input position minus its value at the end of the last frame.
			Vector2 scroll = levelSelectButtonMgr.GetInputPos() - lastMouse;
			if (scroll.y != 0)
			{
				UpdateDragPos(scroll.y);
			}
			else
			{
				// When the pointer is held still, the speed estimate halves each frame, so a stop
				// before release does not count as a flick.
				meanScrollSpeed = Mathf.Lerp(meanScrollSpeed, 0, 0.5f);
			}
		}
		else
		{
			OnStopDrag();
		}
	}
	
	
	public virtual void  OnStartDrag ()
	{
		dragCamera = true;
		
		draggedPixels = 0;
		
		// Stops any snap tween so it does not fight the finger; tweens started by Scroll2Slot use
		// a different name and are not stopped here.
		iTween.StopByName(handlerGo, "MoveToSlot");
		
		startHandlePos = handlerTrans.localPosition.y;
		
		levelSelectButtonMgr.onSelectEnabled = true;
	}
	
	
	public virtual void  OnStopDrag ()
	{
		levelSelectButtonMgr.onSelectEnabled = true;
		
		dragCamera = false;
		disableButtonMgrUpdate = false;
		
		// Total handler travel during this drag.
		float buggyMove = Mathf.Abs(handlerTrans.localPosition.y - startHandlePos);
		
		if (buggyMove > snapMinDist)
		{
		    slot = Pos2Slot(handlerTrans.localPosition.y);
		    
		    int startSlot = Pos2Slot(startHandlePos);
		    
		    // A fast flick that has not yet crossed half a row still moves one slot in the drag
		    // direction. For example, a drag from y 0 to y 100 with speed above 1 rounds to slot
		    // 0, the same as the start, and so goes to slot 1. Otherwise the handler snaps to the
		    // nearest slot.
		    if (meanScrollSpeed > 1 && slot == startSlot)
		    {
		    	if (handlerTrans.localPosition.y - startHandlePos > 0) 
		    	{
		    		if (startSlot < SlotCount())
		    			startSlot++;
		    		
		    		SetTargetSlot(startSlot);
		    	}
		        else 
		        {
		        	if (startSlot > 0)
		        		startSlot--;
		        		
		        	SetTargetSlot(startSlot);
		        }
	        }
		    else
		    {		
				SetTargetSlot(slot);
			}
		}
		else
		{
			//back to the initial start position
			SetTargetSlot(GetCurrentSlot());
		}
		
		meanScrollSpeed = 0;
	}
	
	
	public virtual void  SetTargetSlot ( int newSlot  )
	{
		// Limits the target to the reachable slots, 0 to SlotCount() - 2.
		newSlot = Mathf.Clamp(newSlot, 0, SlotCount() - 2);
		
		float YPos = GetSlotPos(newSlot);
		
		// Level selection stays off until OnTweenComplete runs.
		levelSelectButtonMgr.onSelectEnabled = false;	
		
		// A 0.66 s spring tween on the handler's local y, named so that OnStartDrag can stop it.
		iTween.MoveTo(handlerGo, new Hashtable{{"y", YPos}, {"easeType", "spring"}, {"name", "MoveToSlot"}, {"time", 0.66f}, {"oncomplete", "OnTweenComplete"}, {"islocal", true}});
	}
	
	
	/// <summary>
	/// Unlike SetTargetSlot, this does not clamp the slot, and it blocks dragging until
	/// OnScrollComplete.
	/// </summary>
	public virtual void  Scroll2Slot ( int newSlot  )
	{
		disableDrag = true;
		levelSelectButtonMgr.onSelectEnabled = false;
		
		float YPos = GetSlotPos(newSlot);
		
		iTween.MoveTo(handlerGo, new Hashtable{{"y", YPos}, {"easeType", "spring"}, {"name", "ScrollToSlot"}, {"time", 0.66f}, {"oncomplete", "OnScrollComplete"}, {"islocal", true}});
	}
	
	public virtual float GetSlotPos(int slot)
	{
		return slot * rowHeight;
	}
	
	/// <summary>
	/// Rounds a handler y to the nearest slot by adding half a row before truncating. With
	/// rowHeight 245, y 360 gives 482.5 / 245 = 1.97, so slot 1, and y 370 gives slot 2. The result
	/// is clamped to the range 0 to SlotCount().
	/// </summary>
	public virtual int Pos2Slot(float pos)
	{
		return Mathf.Clamp((int)((pos + rowHeight * .5f) / rowHeight), 0, SlotCount());		
	}
	
	public virtual int GetCurrentSlot()
	{
		return Pos2Slot(handlerTrans.localPosition.y);
	}
	
	public virtual void  OnTweenComplete ()
	{
		levelSelectButtonMgr.onSelectEnabled = true;		
	}
	
	
	public virtual void  OnScrollComplete ()
	{
		disableDrag = false;
		levelSelectButtonMgr.onSelectEnabled = true;		
	}
	
	
	public virtual void  UpdateSlotHighlight ()
	{
		if (dots != null)
		{
			for (int i = 0; i < dots.Length; i++)
		    {			 
			    // The dot whose index equals currentSlot gets the selected material, and every
			    // other dot gets the unselected one.
			    dots[i].sharedMaterial = (currentSlot == i) ? blueDotMat : greyDotMat;
			    
		    }
		}
	}
	
	
	public virtual void  UpdateRows ()
	{
		int towerIndex;
		
		// Movement of the handler since the last frame; every row is moved by the same amount so
		// the rows follow the scroll.
		float myDif = handlerTrans.localPosition.y - prevHanlerPos;
		
		for (int i = 0; i < rowData.Length; i++)
		{
		
		    //Update the row's height
		    {
		    Vector3 rowShift = rowData[i].row.localPosition;
		    rowShift.y += myDif;
		    rowData[i].row.localPosition = rowShift;
		    };
		    
		    if (myDif > 0)
		    {			
			    // A row above local y 200 has scrolled off the top, so it moves down 3 * rowHeight
			    // and is refilled with the row three below, provided that row exists.
			    if (rowData[i].row.localPosition.y > 200 + 0)
			    {
						   
				    towerIndex = rowData[i].rowIndex + 3;
				    
				    if (towerIndex < SlotCount())
				    {				    
				    
					    {
					    Vector3 rowWrapUp = rowData[i].row.localPosition;
					    rowWrapUp.y -= rowHeight * 3;
					    rowData[i].row.localPosition = rowWrapUp;
					    };
					    
					    RecomputeRow(rowData[i], towerIndex);
					    
					    //reset the tower positions
					    for (int j = 0; j < towersPerRow; j++)
					    {			    
							{
							Vector3 towerPosX = rowData[i].tower[j].transform.localPosition;
							towerPosX.x = rowData[2].towerInitPos[j].x;
							rowData[i].tower[j].transform.localPosition = towerPosX;
							};
							
							{
							Vector3 towerPosY = rowData[i].tower[j].transform.localPosition;
							towerPosY.y = rowData[2].towerInitPos[j].y;
							rowData[i].tower[j].transform.localPosition = towerPosY;
							};
							
						    rowData[i].tower[j].transform.localRotation = rowData[2].towerInitQuat[j];
						}
				    }
			    }
		    }
		    else 
		    if (myDif < 0)
		    {			
		    	// A row below -535 has scrolled off the bottom, so it moves up 3 * rowHeight and
		    	// is refilled with the row three above, provided that row index is at least 0.
		    	if (rowData[i].row.localPosition.y < -245 - 290)
			    {  

				    towerIndex = rowData[i].rowIndex - 3;
				    
				    if (towerIndex >= 0)
				    {				    
					    {
					    Vector3 rowWrapDown = rowData[i].row.localPosition;
					    rowWrapDown.y += rowHeight * 3;
					    rowData[i].row.localPosition = rowWrapDown;
					    };
					    
					    RecomputeRow(rowData[i], towerIndex);
					    
					    //reset the tower positions
					    for (int j = 0; j < towersPerRow; j++)
					    {			    
							{
							Vector3 towerPosX = rowData[i].tower[j].transform.localPosition;
							towerPosX.x = rowData[0].towerInitPos[j].x;
							rowData[i].tower[j].transform.localPosition = towerPosX;
							};
							
							{
							Vector3 towerPosY = rowData[i].tower[j].transform.localPosition;
							towerPosY.y = rowData[0].towerInitPos[j].y;
							rowData[i].tower[j].transform.localPosition = towerPosY;
							};
							
						    rowData[i].tower[j].transform.localRotation = rowData[0].towerInitQuat[j];
						}				    
				    }
			    }
		    }
		    
		    var rowPos = rowData[i].row.localPosition.y;
		    
		    int first;
		    int second;
		    float myScalar;
		    
		    // Maps the row's y to a blend between two of the three authored row layouts: y 0 to
		    // 200 blends row 0 into row 2, y -245 to 0 blends row 1 into row 0, and lower values
		    // blend row 2 into row 1. For example, y -122.5 gives a blend of 0.5, halfway between
		    // row 1 and row 0. InverseLerp clamps, so values past either end keep the end layout.
		    if (rowPos >= 0)
		    {
		    	first = 0;
		    	second = 2;
			    myScalar = Mathf.InverseLerp(0, 200, rowPos);
		    }
	    	else if (rowPos > -245 && rowPos < 0)
	    	{
	    		first = 1;
	    		second = 0;
		    	myScalar = Mathf.InverseLerp(-245, 0, rowPos);    		
	    	}
	    	else
	    	{
	    		first = 2;
	    		second = 1;
		    	myScalar = Mathf.InverseLerp(-490, -245, rowPos);
	    	}
	    	
		    for (int j = 0; j < towersPerRow; j++)
		    {			    
                Vector2 updatePos;

                // Every tower's x, y and rotation is rewritten here each frame, so the towers take
                // the blended layout for their row's height.
                updatePos = Vector2.Lerp(rowData[first].towerInitPos[j], rowData[second].towerInitPos[j], myScalar);
                
                {
				Vector3 towerPosX = rowData[i].tower[j].transform.localPosition;
				towerPosX.x = updatePos.x;
				rowData[i].tower[j].transform.localPosition = towerPosX;
				};
				
				{
				Vector3 towerPosY = rowData[i].tower[j].transform.localPosition;
				towerPosY.y = updatePos.y;
				rowData[i].tower[j].transform.localPosition = towerPosY;
				};
				
                rowData[i].tower[j].transform.localRotation = Quaternion.Slerp(rowData[first].towerInitQuat[j], rowData[second].towerInitQuat[j], myScalar);
            }
		}
	}
	
	
	/// <summary>
	/// Refills a recycled row for row index newRow, using the same state rules as Start but reading
	/// the level count from the saved profile. Towers past the saved levels are only marked
	/// NOT_AVAILABLE; their number and param are left unchanged.
	/// </summary>
	public virtual void  RecomputeRow ( RowData rowData , int newRow  )
	{
		TowerButton iButton;
		
		rowData.rowIndex = newRow;
		
		for (int i = 0; i < towersPerRow; i++)
		{
			iButton = rowData.tower[i];
	    
		    if (iButton)
		    {
						
				var index = newRow * towersPerRow + i;
				
				Profile.StageData stageData = SaveData.instance.CurrentProfile().stageData[GlobalObj.instance.currentStageIndex];

				if (index >= stageData.levelData.Length)
				{
					iButton.SetState(TowerButton.TowerButtonState.NOT_AVAILABLE);
				}
				else
				{
					Profile.LevelData levelData = stageData.levelData[index];
					
					if (index > levelCount)
						iButton.SetState(TowerButton.TowerButtonState.NOT_AVAILABLE);
					else if (index > stageData.currentLevel.Get())
					{
						iButton.SetState(TowerButton.TowerButtonState.LOCKED);

					}
					else
					{
						if (levelData.state == Profile.PlayState.Won)
						{
							iButton.SetState(TowerButton.TowerButtonState.WON);
							
							iButton.SetStarts(levelData.stars[0], levelData.stars[1], levelData.stars[2]);
						}
						else
						{
							iButton.SetState(TowerButton.TowerButtonState.AVAILABLE);
							
							iButton.SetStarts(levelData.stars[0], levelData.stars[1], levelData.stars[2]);
						}
					}
					   	   
					iButton.SetNumber(index + 1);	   
					   
	    		    iButton.param = index;
				}
		    }
		}
	}
	
	
	public virtual void  UpdateDragPos ( float scroll  )
	{
		// Sums raw pixels; after more than 8, the pressed button is cancelled so a drag does not
		// count as a tap.
		draggedPixels += (int)Mathf.Abs(scroll);
		
		if (draggedPixels > 8)
			UnselectButton();
		
		// Scales the delta to a 1024-wide reference screen: 20 pixels on a 2048-wide screen become
		// 10 units.
		scroll /= Screen.width;
		scroll *= 1024;
		
		meanScrollSpeed = Mathf.Lerp(meanScrollSpeed, Mathf.Abs(scroll), .5f);
		
       	float checkpos;
       			
		var updatePos = handlerTrans.localPosition.y + scroll;

		{
		Vector3 handlerPos = handlerTrans.localPosition;
		handlerPos.y = updatePos;
		handlerTrans.localPosition = handlerPos;
		};
		
		//Stop dragging at the bottom
		checkpos = rowHeight * (SlotCount() - 2) + 25;
			
		if (handlerTrans.localPosition.y > checkpos)
		{ 
			{
			Vector3 bottomPos = handlerTrans.localPosition;
			bottomPos.y = checkpos;
			handlerTrans.localPosition = bottomPos;
			};
		}

		if (handlerTrans.localPosition.y < -25)
		{

			{
			Vector3 topPos = handlerTrans.localPosition;
			topPos.y = -25;
			handlerTrans.localPosition = topPos;
			};
		}
	}
	
	
	public virtual void  UpdateButtonActiveState ()
	{
		// Does nothing while the shop is open.
		if (GlobalObj.instance.GetShopActive())
			return;

		for (int i = 0; i < levelSelectButtonMgr.buttonCount; i++)
		{
				if (levelSelectButtonMgr.buttonData[i].buttonTag == "LevelSelect")
				{
				
				// Only buttons tagged "LevelSelect" whose world y rounds to slot 0 are made
				// active.
				int slot = Pos2Slot(levelSelectButtonMgr.buttonData[i].transform.position.y);

			    	levelSelectButtonMgr.buttonData[i].buttonActive = (slot == 0);
		    }
		}
	}
    
    public virtual void  UnselectButton ()
    {
		levelSelectButtonMgr.UnselectButton();
        // Button updates stay off until OnStopDrag turns them back on.
        disableButtonMgrUpdate = true;
    }

		
	public virtual void  Scroll ( int param  )
	{
		slot = Pos2Slot(handlerTrans.localPosition.y);
		
		// A negative param moves to the next slot, capped at SlotCount() - 2; any other value
		// moves to the previous slot, capped at 0.
		if (param < 0)
		{
			if (slot < SlotCount() - 2)
				slot++;
				
			Scroll2Slot(slot);
		}
		else
		{
			if (slot > 0)
				slot--;
			
			Scroll2Slot(slot);
		}
	}
}
