/*
 * Drives a vertically scrolling challenge list built from four pooled rows that are recycled as
 * the "Handler" transform moves. Start finds the scene objects under GUI_Root/Stone and sets up
 * the row pool, the HUD star text, the arrows and the scroll dots. Update then runs input, row
 * recycling, dot highlighting and arrow fading each frame, and stores the handler y and input
 * position for the next frame's deltas. Dragging moves the handler directly; on release OnStopDrag
 * picks a slot and SetTargetSlot tweens there with iTween, while Scroll tweens through Scroll2Slot
 * and blocks dragging until OnScrollComplete. The button manager's onSelectEnabled is off while a
 * tween runs and on again when it completes.
 */
using UnityEngine;


[System.Serializable]
public class ChallengeSelect : MonoBehaviour
{

	public static  ChallengeSelect instance;
	/// <summary>
	/// Sizes every ChallengeData array, so it must be set before any ChallengeData is constructed.
	/// </summary>
	public static  int challengesPerRow = 1;
	public 		   int challengeCount;
	public 		GameObject selectedDot;
	public 		GameObject unselectedDot;
	/// <summary>
	/// Handler y distance between two slots; GetSlotPos returns slot * rowHeight.
	/// </summary>
	public 		float rowHeight = 245.0f;
	private 	bool  touchInput;

	public 		int slot;
	/// <summary>
	/// A release that moved the handler no more than this returns to the nearest slot instead of
	/// choosing one by position or speed.
	/// </summary>
	public 		float snapMinDist = 32;
	public 		float minSlotTweenSpeed = 10;
	public 		float initOffset = 0.25f;
	public 		int scrollDotWidth = 50;

	/// <summary>
	/// Smoothed absolute drag speed: each frame moves it halfway toward the new value, and
	/// OnStopDrag resets it to 0.
	/// </summary>
	private 	float meanScrollSpeed;
	[HideInInspector]
	public 		Camera currentCam;
	[HideInInspector]
	public 		float  currentCamAspect;

	// Drag + Momentum Related
	private 	bool dragCamera = false;
	private 	Vector3 grabPos = new Vector3(0,0,0);
	public 	 	float camDragSpeed = 1.0f;
	private 	Vector3 camSpeed = new Vector3(0,0,0);
	private 	Vector3 camCurrentVel = new Vector3(0,0,0);

	private		Vector2 lastMouse = new Vector2(0,0);
	private		Vector2 prevPos;
	/// <summary>
	/// These four arrays are parallel, with index 0 for the star count text and index 1 for the
	/// stage name text.
	/// </summary>
	public static 	string[]    textTypeElement = new string[2] {"StarCount", "StageName"};
	public static   float[]     textTypeSize    = new float[2] {1500, 800};
	public static   float[]     textFontSize    = new float[2] {0.3f, 0.4f};
	public static   int[]       multiLineCount  = new int[2]   {1, 1};

	private		GameObject handlerGo;
	private 	Transform handlerTrans;

	[HideInInspector]
	public 		Material bgMat;

	private 	Transform guiRoot;
	/// <summary>
	/// Handler y from the previous frame; UpdateRows moves the rows by the difference.
	/// </summary>
	private 	float prevHanlerPos;

	private 	Renderer[] dots;
	private 	Material blueDotMat;
	private 	Material greyDotMat;


	private 	PunchOnSelectButton arrowUp;

	private 	PunchOnSelectButton arrowDown;

	public 		int topRow = 0;
	private 	ChallengeData[] rowData = new ChallengeData[4];

	private		Transform scrollDotAnchor;
	/// <summary>
	/// Index of the highlighted scroll dot, wrapped modulo the dot count.
	/// </summary>
	private		int currentSlot;

	private 	ChallengeSelectButtonMgr challengeSelectButtonMgr;
	private 	ShopTextData[] textData = new ShopTextData[2];

	/// <summary>
	/// Set once a drag passes 8 pixels, so buttons stop updating until the drag ends.
	/// </summary>
	private 	bool disableButtonMgrUpdate;

	private 	float startHandlePos;

	private 	bool disableDrag = false;

	private 	int  draggedPixels = 0;

	/// <summary>
	/// Ceiling division of challenges by row size, e.g. 10 challenges at 3 per row gives 1 + 9 / 3
	/// = 4 slots.
	/// </summary>
	private int SlotCount()
	{
	 	return 1 + ( challengeCount - 1 ) / challengesPerRow;
	}

	public virtual void Awake()
	{
		instance 	 = this;
		touchInput = GlobalObj.ForceGlobalObjCreation().touchInput;
		return;
	}


	public virtual void OnDestroy ()
	{
		// GlobalObj may already be gone on teardown, so the star count is removed only if it still
		// exists.
		if (GlobalObj.instance != null)
			GlobalObj.instance.DestroyStarCount();

		instance = null;
		if (bgMat)
		{
			Destroy(bgMat);
		}

		return;
	}

	// Use this for initialization
	public virtual void Start()
	{
		UpsightMgr.PreloadContentRequest("challenge_select");

		int i;
		int j;
		GameObject rootGo;

		GlobalObj.instance.ShowStarCount (false);
		GlobalObj.instance.StopMusic();
		// Update, the drag code and the tween callbacks use this manager without null checks, so
		// it must sit on the same GameObject.
		challengeSelectButtonMgr = (ChallengeSelectButtonMgr) (gameObject.GetComponent(typeof(ChallengeSelectButtonMgr)) as ChallengeSelectButtonMgr);
		
		handlerGo	=	GameObject.Find("Handler");
		if (handlerGo)
		{
			handlerTrans = handlerGo.transform;
		}

		currentCam = this.gameObject.camera;

		rootGo = GameObject.Find("GUI_Root");
		if (rootGo)
		{
			guiRoot = rootGo.transform;
			Transform stoneTrans = guiRoot.Find("Stone");
			if (stoneTrans)
			{

				Transform hudTrans = null;
				

				Transform rowRootTrans = stoneTrans.Find("RowRoot");
				if (rowRootTrans)
				{
					// Put the handler at slot 0 and sync prevHanlerPos, so the first UpdateRows
					// sees no movement.
					challengeCount = ConstData.instance.challengeData.Length;
					topRow = 0;
					float posY2 = topRow * rowHeight;
					Vector3 p2 = handlerTrans.localPosition;
					p2.y = posY2;
					handlerTrans.localPosition = p2;
					prevHanlerPos = handlerTrans.localPosition.y;

					//Pool 4 of Row_1, 2, 3, 4

					int rowItemIndex = 0;
					// Each row's button poses are recorded here; the poses of rows 0, 1 and 2
					// later serve as keyframes in UpdateRows.
					for (i=0 ; i<4 ; i++)
					{
						rowData[i] = new ChallengeData();
						rowData[i].rowIndex = topRow + i;
						string rowStr = "Row_" + (i+1);
						rowData[i].row = rowRootTrans.Find(rowStr);
						if (rowData[i].row)
						{
							rowData[i].height = rowData[i].row.transform.position.y;
							for (j=0 ; j<challengesPerRow ; j++)
							{
								Transform challenge = rowData[i].row.Find("Challenge_0" + (j+1));
								if (challenge)
								{
									ChallengeButton cb = (ChallengeButton)(challenge.GetComponent(typeof(ChallengeButton)) as ChallengeButton);
									rowData[i].tower[j] = cb;
									rowData[i].towerInitPos[j] = new Vector2(cb.transform.localPosition.x, cb.transform.localPosition.y);
									rowData[i].towerInitQuat[j] 	= cb.transform.localRotation;
									if (cb)
									{
										// E.g. topRow 0, i 2, j 0 and one per row gives index 2,
										// shown as number 3; an index at or past challengeCount
										// marks the button NOT_AVAILABLE.
										rowItemIndex = (topRow + i ) * challengesPerRow + j;
										cb.Initialize();
										if (rowItemIndex >= challengeCount)
										{
											cb.SetState( ChallengeButton.ChallengeButtonState.NOT_AVAILABLE);
										}
										else
										{
											cb.SetNumber(rowItemIndex + 1);
										}
									}

								}
							}
						}
					}


				}


				Transform hudGo = stoneTrans.Find("HUD");
				if (hudGo)
				{
					hudTrans = hudGo.Find("StarCount/Root");
					if (hudTrans)
					{
						for (i=0 ; i<2 ; i++)
						{
							Transform go = hudTrans.Find( textTypeElement[i] );

							if (go != null)
							{
								textData[i] =  new ShopTextData (go, textTypeSize[i] ,textFontSize[i], multiLineCount[i]);
							}
						}

						int stageIndex = GlobalObj.instance.currentStageIndex;
						// Starcount
						if (textData[0] != null)
						{
							int maxStarCount = ConstData.instance.GetTotalChallengeStarCount();
							int starCount = SaveData.instance.CurrentProfile().ComputeChallengeStarCount();
							textData[0].SetText( starCount.ToString() + "/" + maxStarCount.ToString());
						}

						if (textData[1] != null)
						{
							textData[1].SetText(LocMgr.GetText("#CHALLENGES_OPT"));
						}
					}
					//get Arrows
					Transform arrowGo = hudGo.Find("Arrow_Up");
					if (arrowGo)
					{
						arrowUp = (PunchOnSelectButton)(arrowGo.gameObject.GetComponent(typeof(PunchOnSelectButton)) as PunchOnSelectButton);
						// At start the up arrow is hidden because topRow is 0; the down arrow is
						// hidden when there are 10 or fewer challenges or the handler already sits
						// at the last reachable slot, SlotCount() - 2.
						if (challengeCount <= 10 || topRow <= 0 )
						{
							arrowUp.buttonEnabled = false;
							arrowUp.SetFadeOut();
						}
					}
					arrowGo = hudGo.Find("Arrow_Down");
					if (arrowGo)
					{
						arrowDown = (PunchOnSelectButton)(arrowGo.gameObject.GetComponent(typeof(PunchOnSelectButton)) as PunchOnSelectButton);

						if (challengeCount <= 10 || GetCurrentSlot() >= SlotCount() - 2 )
						{
							arrowDown.buttonEnabled = false;
							arrowDown.SetFadeOut();
						}
					}

					//get Dots

					int numDots = SlotCount();
					if (numDots > 2)
					{
						scrollDotAnchor = hudGo.Find("Scroll_Dot_Anchor");
						if (scrollDotAnchor && numDots >= 1)
						{
							dots = new Renderer[numDots - 1];
							// Dots are placed along local y from the last index down: 5 dots give
							// (4 / 2) * 50 = 100, so dot 4 sits at -100 and dot 0 at +100.
							float initPosX = -(((dots.Length - 1) / 2) * scrollDotWidth);
							for (i = dots.Length-1 ; i >= 0 ; i--)
							{

								// Dot 0 comes from selectedDot, and its shared material becomes
								// blueDotMat; the others provide greyDotMat, and
								// UpdateSlotHighlight swaps between the two.
								GameObject go 			  = (i == 0) ? (GameObject) Instantiate(selectedDot) : (GameObject) Instantiate(unselectedDot);
								go.name 			      = "scrollDot_"+i;
								go.transform.parent 	  = scrollDotAnchor;
								go.transform.localPosition 	= new Vector3(0,0,0);
								go.transform.localPosition 	= new Vector3(0,initPosX,0);
								initPosX += scrollDotWidth;
								Renderer mRenderer = (Renderer)(go.GetComponent(typeof(Renderer)) as Renderer);
								if (mRenderer)
								{
									dots[i] = mRenderer;
									if (i == 0) blueDotMat = mRenderer.sharedMaterial;
									else greyDotMat = mRenderer.sharedMaterial;
								}
							}
						}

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
		return;
	}

	// Update is called once per frame
	public virtual void Update()
	{
		// Touch and mouse use the same path, since UpdateTouch calls UpdateMouse.
		if (touchInput)
			UpdateTouch ();
		else
			UpdateMouse ();
	 
		UpdateRows();
		UpdateDots();
		UpdateArrows();
		// These are stored only after UpdateRows has used the old handler y, so next frame's
		// deltas are measured from here.
		prevHanlerPos = handlerTrans.localPosition.y;
		lastMouse = challengeSelectButtonMgr.GetInputPos();
		return;
	}

	/// <summary>
	/// buttonEnabled doubles as the visible state, so FadeIn or FadeOut runs once per change and
	/// not every frame.
	/// </summary>
	public virtual void  UpdateArrows ()
	{

		if (arrowUp.buttonEnabled)
		{
			int currSlot = Pos2Slot(handlerTrans.localPosition.y);
			if (currSlot <= 0)
			{
				arrowUp.buttonEnabled = false;
				arrowUp.FadeOut();
			}
		}
		else if (Pos2Slot(handlerTrans.localPosition.y) > 0)
		{
			arrowUp.buttonEnabled = true;
			arrowUp.FadeIn();
		}

		if (arrowDown.buttonEnabled )
		{
			int currSlot = Pos2Slot(handlerTrans.localPosition.y);
			if (currSlot >= SlotCount() - 2 )
			{
				arrowDown.buttonEnabled = false;
				arrowDown.FadeOut();
			}
		}
		else if (Pos2Slot(handlerTrans.localPosition.y)< SlotCount() - 2)
		{
			arrowDown.buttonEnabled = true;
			arrowDown.FadeIn();
		}

		return;
	}

	public virtual void  UpdateDots ()
	{
		int newCurrentSlot = GetCurrentSlot();
		if (dots != null)
			newCurrentSlot = newCurrentSlot % dots.Length;

		if (newCurrentSlot != currentSlot)
		{
			currentSlot = newCurrentSlot;
			UpdateSlotHighlight();
		}
	}

	public virtual void  UpdateTouch ()
	{
		UpdateMouse ();
	}

	/// <summary>
	/// Button updates pause once a drag moves the list; a drag starts whenever the manager reports
	/// input.
	/// </summary>
	public virtual void  UpdateMouse ()
	{
		if (!disableButtonMgrUpdate)
		{
			challengeSelectButtonMgr.UpdateButtons(Time.deltaTime);
		}
	
		if (dragCamera) {
			UpdateMouseDrag();
		} else if ( challengeSelectButtonMgr.GetInput ()) {
			OnStartDrag();
		}
		return;
	}

	public virtual void  OnInputRelease ()
	{
		return;
	}

	public virtual void  OnChallengeSelect (GameObject go)
	{
		Debug.Log("OnChallengeSelect");
		return;
	}

	public virtual bool  GetMouseDragInput ()
	{

			return Input.GetMouseButton(0);

	}

	/// <summary>
	/// The drag delta is measured against lastMouse from the previous Update; while the pointer
	/// holds still the speed estimate halves each frame, and releasing button 0 ends the drag.
	/// </summary>
	public virtual void UpdateMouseDrag ()
	{
		if (disableDrag)
			return;

		if (GetMouseDragInput())
		{
			Vector2 scroll = challengeSelectButtonMgr.GetInputPos() - lastMouse;

			if (scroll.y != 0 )
			{
				UpdateDragPos(scroll.y);
			}
			else
			{
				meanScrollSpeed = Mathf.Lerp( meanScrollSpeed , 0, 0.5f );
			}
		}
		else
		{
			OnStopDrag();
		}

		return;
	}

	public virtual void OnStartDrag ()
	{
		dragCamera 					= true;
		draggedPixels 				= 0;

		// Stop the snap tween so the drag controls the handler; a ScrollToSlot tween is not
		// stopped, but disableDrag blocks dragging during it.
		iTween.StopByName(handlerGo, "MoveToSlot");
		startHandlePos 				= handlerTrans.localPosition.y;
		challengeSelectButtonMgr.onSelectEnabled = true;
		return;
	}


	public virtual void OnStopDrag ()
	{
		challengeSelectButtonMgr.onSelectEnabled = true;
		dragCamera = false;

		float scroll = Mathf.Abs( handlerTrans.localPosition.y - startHandlePos) ;

		disableButtonMgrUpdate = false;

		// E.g. with rowHeight 245 and a drag from 0 to 100: slot and initSlot are both 0, so a
		// speed over 1 flicks to slot 1, otherwise the handler snaps back to 0; a drag to 130
		// gives slot 1 directly.
		if (scroll > snapMinDist)
		{
			slot = Pos2Slot(handlerTrans.localPosition.y);
			int initSlot = Pos2Slot(startHandlePos);
			if (meanScrollSpeed > 1.0f && slot == initSlot)
			{

				if (handlerTrans.localPosition.y - startHandlePos > 0)
				{
					// SetTargetSlot clamps the result to SlotCount() - 2 anyway.
					if  (initSlot < SlotCount() )
					 	initSlot = initSlot + 1;
					 
					SetTargetSlot(initSlot);
				}
				else
				{

					if (initSlot > 0)
					{
						initSlot = initSlot - 1;
					}
					SetTargetSlot(initSlot);
				}
			}
			else
				SetTargetSlot(slot);
		}
		else
			SetTargetSlot(GetCurrentSlot());
		
		meanScrollSpeed = 0;

		return;
	}

	/// <summary>
	/// Clamps to the reachable slots, e.g. 10 slots gives 0 to 8. The tween is named MoveToSlot so
	/// OnStartDrag can stop it, and selection stays off until OnTweenComplete.
	/// </summary>
	public virtual void  SetTargetSlot (int newSlot)
	{
		newSlot = Mathf.Clamp(newSlot, 0, SlotCount() - 2);
		float posX = GetSlotPos(newSlot);

		challengeSelectButtonMgr.onSelectEnabled = false;
		iTween.MoveTo(handlerGo, iTween.Hash("y", posX, "easeType", "spring", "name", "MoveToSlot", "time", 0.66f,"oncomplete", "OnTweenComplete", "onCompleteTarget",  gameObject, "islocal", true));
		return;
	}

	/// <summary>
	/// Unlike SetTargetSlot this does not clamp, and dragging stays off until OnScrollComplete.
	/// </summary>
	public virtual void  Scroll2Slot (int newSlot)
	{
		disableDrag = true;

		challengeSelectButtonMgr.onSelectEnabled = false;
		float posY = GetSlotPos(newSlot);

		iTween.MoveTo(handlerGo, iTween.Hash("y", posY, "easeType", "spring", "name", "ScrollToSlot", "time", 0.66f,"oncomplete", "OnScrollComplete", "onCompleteTarget",  gameObject, "islocal", true));
		return;
	}

	public virtual float GetSlotPos (int slot )
	{
		return slot * rowHeight;
	}

	/// <summary>
	/// Rounds to the nearest slot: with rowHeight 245, y 122 gives (int)(244.5 / 245) = 0 and y 123
	/// gives 1. The result is clamped to 0..SlotCount(), one above the highest slot SetTargetSlot
	/// allows.
	/// </summary>
	public virtual int Pos2Slot (float pos )
	{
		return Mathf.Clamp(((int)((pos + rowHeight * 0.5f) / rowHeight)), 0, SlotCount());
	}


	public virtual int  GetCurrentSlot ()
	{
		return Pos2Slot(handlerTrans.localPosition.y);
	}


	public virtual void  OnTweenComplete ()
	{
		challengeSelectButtonMgr.onSelectEnabled = true;
		return;
	}

	public virtual void OnScrollComplete()
	{
		disableDrag = false;
		challengeSelectButtonMgr.onSelectEnabled = true;
		return;
	}


	public virtual void  UpdateSlotHighlight ()
	{
		if (dots != null)
		{
			int z;
			for (z = 0; z < dots.Length; z++){
				dots[z].sharedMaterial =  (currentSlot == z) ? blueDotMat  : greyDotMat;
			}
		}
		return;
	}


	/// <summary>
	/// Assumes Start found all four Row_n transforms and their buttons, since none are null-checked
	/// here.
	/// </summary>
	public virtual void  UpdateRows ()
	{
		int newRow;
		// Every pooled row moves by the handler's movement since last frame.
		float deltaY = handlerTrans.localPosition.y - prevHanlerPos;
		int i;
		int j;
		for (i=0 ; i<rowData.Length ; i++)
		{

			Vector3 pp = rowData[i].row.localPosition;
			pp.y = rowData[i].row.localPosition.y + deltaY;
			rowData[i].row.localPosition = pp;
			// A row pushed above 180 while scrolling up drops four row heights (980 at 245) and
			// takes index +4, if that row exists; the branch below does the reverse under -535.
			if (deltaY > 0 && rowData[i].row.localPosition.y > 180 )
			{
				newRow = rowData[i].rowIndex + 4;
				if ( newRow < SlotCount() )
				{
					Vector3 p = rowData[i].row.localPosition;
					p.y = rowData[i].row.localPosition.y - (rowHeight * 4);
					rowData[i].row.localPosition = p;
					RecomputeRow(rowData[i], newRow);
					for (j=0 ; j<challengesPerRow ; j++)
					{
						Transform towerTrans = rowData[i].tower[j].transform;
						Vector3 tp = towerTrans.localPosition;
						tp.x = rowData[2].towerInitPos[j].x;
						tp.y = rowData[2].towerInitPos[j].y;
						towerTrans.localPosition = tp;
						towerTrans.localRotation = rowData[2].towerInitQuat[j];
					}
				}
			}
			else if (deltaY < 0 && rowData[i].row.localPosition.y < (-535) )
			{
				newRow = rowData[i].rowIndex - 4;
				if (newRow >= 0)
				{
					Vector3 p = rowData[i].row.localPosition;
					p.y = rowData[i].row.localPosition.y + (rowHeight * 4);
					rowData[i].row.localPosition = p;
					RecomputeRow(rowData[i], newRow);
					for (j=0 ; j<challengesPerRow ; j++)
					{
						Transform towerTrans = rowData[i].tower[j].transform;
						Vector3 tp = towerTrans.localPosition;
						tp.x = rowData[0].towerInitPos[j].x;
						tp.y = rowData[0].towerInitPos[j].y;
						towerTrans.localPosition = tp;
						towerTrans.localRotation = rowData[0].towerInitQuat[j];
					}
				}
			}
			// Button poses are blended by row y between the keyframes: 0..180 goes from row 0's
			// pose to row 2's, -200..0 from row 1's to row 0's, and -400..-200 from row 2's to row
			// 1's; e.g. y -100 gives t 0.5, halfway between rows 1 and 0, and InverseLerp clamps t
			// to 0..1.
			float rY = rowData[i].row.localPosition.y;
			int j1, j2; float t;
			if (rY >= 0)
			{
				j1 = 0;
				j2 = 2;
				t = Mathf.InverseLerp(0, 180, rY);
			}
			else if (rY < 0 && rY > (-245))
			{
				j1 = 1;
				j2 = 0;
				t = Mathf.InverseLerp(-200, 0, rY);
			}
			else
			{
				j1 = 2;
				j2 = 1;
				t = Mathf.InverseLerp(-400, -200, rY);
			}
			for (j=0 ; j<challengesPerRow ; j++)
			{
				Vector2 v = Vector2.Lerp(rowData[j1].towerInitPos[j],
				                         rowData[j2].towerInitPos[j],
				                         t);
				Transform towerTrans = rowData[i].tower[j].transform;
				Vector3 pos = towerTrans.localPosition;
				pos.x = v.x;
				pos.y = v.y;
				towerTrans.localPosition = pos;

				towerTrans.localRotation =  Quaternion.Slerp(rowData[j1].towerInitQuat[j],
				                                             rowData[j2].towerInitQuat[j],
				                                             t);
			}
		}
		return;
	}

	/// <summary>
	/// Only the numbers are refreshed; the callers ensure newRow lies within 0..SlotCount()-1.
	/// </summary>
	public virtual void  RecomputeRow (ChallengeData rowData, int newRow)
	{
		int i;
		rowData.rowIndex = newRow;
		for (i=0 ; i<challengesPerRow ; i++)
		{
			ChallengeButton cb = rowData.tower[i];
			if (cb)
			{
				int rowItemIndex = newRow * challengesPerRow + i;
				cb.SetNumber(rowItemIndex + 1);
			}
		}
		return;
	}

	public virtual void  UpdateDragPos (float scroll)
	{
		// Raw pixel movement adds up over the drag; past 8 pixels the pressed button is released
		// so a drag does not also select.
		draggedPixels += (int)Mathf.Abs(scroll);
		if (draggedPixels > 8)
			UnselectButton();

		// Scales the delta to a 1024-wide screen, e.g. 20 pixels on a 2048-wide screen moves 10
		// units.
		scroll /= Screen.width;
		scroll *= 1024;


		meanScrollSpeed = Mathf.Lerp( meanScrollSpeed , Mathf.Abs(scroll), 0.5f );
		float max;

		Vector3 v = handlerTrans.localPosition;
		v.y = (handlerTrans.localPosition.y + scroll);
		handlerTrans.localPosition = v;

		// The handler may overshoot each end by 25 units, e.g. 10 slots at 245 allows -25 to 1985.
		max = (rowHeight * (SlotCount() - 2) ) + 25;
		if (handlerTrans.localPosition.y > max )
		{
			Vector3 v2 = handlerTrans.localPosition;
			v2.y = max;
			handlerTrans.localPosition = v2;
		}
		if (handlerTrans.localPosition.y < -25 )
		{
			Vector3 v3 = handlerTrans.localPosition;
			v3.y = (-25);
			handlerTrans.localPosition = v3;
		}
		return;
	}

	/// <summary>
	/// A "ChallengeSelect" button is active only when its world y maps to slot 0.
	/// </summary>
	public virtual void  UpdateButtonActiveState ()
	{
		int i;
		for (i=0 ; i<challengeSelectButtonMgr.buttonCount ; i++)
		{
			if (challengeSelectButtonMgr.buttonData[i].buttonTag == "ChallengeSelect")
			{
				int slot = Pos2Slot (challengeSelectButtonMgr.buttonData[i].transform.position.y);
				challengeSelectButtonMgr.buttonData[i].buttonActive = (slot == 0);
			}
		}
		return;
	}

	public virtual void  UnselectButton ()
	{
		challengeSelectButtonMgr.UnselectButton();
		disableButtonMgrUpdate = true;
		return;
	}


	/// <summary>
	/// A negative param moves to the next slot (higher y) and any other value to the previous one,
	/// staying within 0..SlotCount() - 2.
	/// </summary>
	public virtual void  Scroll (int param)
	{
		slot = Pos2Slot(handlerTrans.localPosition.y);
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

	public virtual void Main ()
	{
		return;
	}

}
