/*
 * Shows a vertically scrolling list of trophies that the player drags, driven by the y position of
 * a "Handler" transform. Start looks up the scene objects and fills four reusable rows, the HUD
 * text, the arrows and the scroll dots. Each frame, Update reads input (the touch path just runs
 * the mouse path) and moves the rows by however far the handler moved since the last frame. It
 * also updates the dots and arrows, then stores the handler y and the pointer position that the
 * next frame measures against. Releasing a drag or pressing an arrow starts an iTween spring that
 * settles the handler on a multiple of rowHeight. OnTweenComplete or OnScrollComplete re-enables
 * selection when that tween ends.
 */
using System;
using UnityEngine;

[Serializable]
public class TrophyRoom : MonoBehaviour {

#region public variables
	[NonSerialized]
	public static TrophyRoom instance;
	
	/// <summary>
	/// Start overwrites this with 40, so the inspector value is not used.
	/// </summary>
	public int trophyCount;
	
	public GameObject selectedDot;
	public GameObject unselectedDot;
	
	[NonSerialized]
	public static int tophiesPerRow = 1;
	
	/// <summary>
	/// These four arrays are parallel: index 0 is the StarCount text and index 1 the StageName
	/// text, read together when Start builds textData.
	/// </summary>
	[NonSerialized]
	public static string[] textTypeElement = new string[]{
		"StarCount",
		"StageName",
	};
	[NonSerialized]
	public static float[] textTypeSize = new float[]{
		1500.0f,
		800.0f, // StageName
	};
	[NonSerialized]
	public static float[] textFontSize = new float[]{
		0.3f,
		0.4f, // StageName
	};	
	[NonSerialized]
	public static int[] multiLineCount = new int[]{
		1,
		1, // StageName
	};	
	
	/// <summary>
	/// Handler y distance per slot; GetSlotPos multiplies by it and Pos2Slot divides by it.
	/// </summary>
	public float rowHeight = 245.0f;
	private bool touchInput;
	
	public int slot;
		
	// if mouse drag less than this number of pixels, snap back to current row
	public float snapMinDist = 32;
	
	public float minSlotTweenSpeed = 10;
	
	public float initOffset = 0.25f;
	
	/// <summary>
	/// Ceiling division of trophies by row width, e.g. 40 trophies at 3 per row gives 1 + 39/3 = 14
	/// slots; at the current 1 per row it is 40.
	/// </summary>
	private int SlotCount() {
		return 1 + (trophyCount-1) / tophiesPerRow;
	}
	
	public int scrollDotWidth = 50;
	
	/// <summary>
	/// Smoothed per-frame drag speed, used by OnStopDrag to tell a flick from a slow release.
	/// </summary>
	private float meanScrollSpeed = 0;


#endregion	
#region private variable
	
	[HideInInspector]
	public Camera currentCam;
	[HideInInspector]
	public float currentCamAspect;
	
	private bool dragCamera = false;
	private Vector3 grabPos = new Vector3(0,0,0);
	
	public float camDragSpeed = 1.0f;
	private Vector3 camSpeed = new Vector3(0,0,0);
	private Vector3 camCurrentVel = new Vector3(0,0,0);
	
	private Vector2 lastMouse = new Vector2(0,0);
	private Vector2 prevPos = new Vector2(0,0);
	
	private GameObject handlerGo;
	private Transform handlerTrans;
	
	[HideInInspector]
	public Material bgMat;
	
	private Transform guiRoot;
	private float prevHanlerPos;

	public bool dotsEnabled;
	private Renderer[] dots;
	
	private Material blueDotMat;
	private Material greyDotMat;

	private PunchOnSelectButton arrowUp;
	private PunchOnSelectButton arrowDown;
	public int topRow;
		
	// these bookeep what's on screen
	private TrophyRowData[] rowData = new TrophyRowData[4]; // rows currently on screen
	private Transform scrollDotAnchor;

	/// <summary>
	/// Index of the dot currently shown with the selected material.
	/// </summary>
	private int currentSlot;

#endregion
	
	public void Awake ()
	{
		instance = this;
		touchInput = GlobalObj.ForceGlobalObjCreation().touchInput;
	}
	
	public void OnDestroy ()
	{
		instance = null;
		if(bgMat)
			Destroy(bgMat);
	}
	
	private TrophyRoomButtonMgr trophySelectButtonMgr;
	
	public void Start ()
	{
		GlobalObj.instance.ShowStarCount(false);
		GlobalObj.instance.StopMusic();
		
		trophySelectButtonMgr = gameObject.GetComponent(typeof(TrophyRoomButtonMgr)) as TrophyRoomButtonMgr;
		
		handlerGo = GameObject.Find("Handler");
		if(handlerGo)
			handlerTrans = handlerGo.transform;

		
		currentCam = gameObject.camera;
	
		GameObject guiRootGo = GameObject.Find("GUI_Root");
		if(guiRootGo) {
			guiRoot = guiRootGo.transform;
			
			Transform stoneParent = guiRoot.Find("Stone");
			if(stoneParent) {
				
				Transform lineParent = null;
			
				Transform rowRootTrans = stoneParent.Find("RowRoot");
				if(rowRootTrans) {
					
					// Fixed count of 40 trophies.
					trophyCount = 40;
					
					topRow = 0;
				
					float initRow = (float)topRow * rowHeight;
					
					Vector3 pos = handlerTrans.localPosition;
					pos.y = initRow;
					handlerTrans.localPosition = pos;
					
					// Matching prevHanlerPos to the handler start means the first UpdateRows sees
					// a zero movement.
					prevHanlerPos = handlerTrans.localPosition.y;
					
					int trophyNum = 0;
					// Children Row_1..Row_4 map to row indices topRow..topRow+3.
					for(int r=0;r<4;r++) {
						
						rowData[r] = new TrophyRowData();
						
						rowData[r].rowIndex = topRow + r;
						
						string rowChildName = "Row_" + (r+1);
						
						rowData[r].row = rowRootTrans.Find(rowChildName);
						if(rowData[r].row) {
							rowData[r].height = rowData[r].row.transform.position.y;
							
							for(int t=0;t<tophiesPerRow;t++) {
								
								string childName = "Trophy_0" + (t+1);
								
								Transform childTrans = rowData[r].row.Find(childName);
								if(childTrans) {
									
									TrophyButton trophyMark = childTrans.GetComponent(typeof(TrophyButton)) as TrophyButton;
									rowData[r].tower[t] = trophyMark;
									
									// These starting poses act as the layout per screen position;
									// UpdateRows blends a trophy between the poses recorded for
									// rows 0, 1 and 2.
									rowData[r].towerInitPos[t] = new Vector2(trophyMark.transform.localPosition.x, trophyMark.transform.localPosition.y);
									rowData[r].towerInitQuat[t] = trophyMark.transform.localRotation;
									
									if(trophyMark) {
										
										// E.g. topRow 0, r 2, t 0 gives scoreId 2, shown as number
										// 3; ids at or past trophyCount are marked NOT_FOUND
										// instead.
										int scoreId = (topRow+r) * tophiesPerRow + t;
										
										trophyMark.Initialize();
								
										// trophyid starts at 1
										if(scoreId >= trophyCount)
											trophyMark.SetState(TrophyButton.TrophyButtonState.NOT_FOUND);
										else
											trophyMark.SetNumber(scoreId+1);
									}
								}
							}
						}
					}
				}
				
				Transform hudParent = stoneParent.Find("HUD");
				if(hudParent) {
					lineParent = hudParent.Find("StarCount/Root");
					
					if(lineParent) {
						for(int i=0;i<2;i++) {
							Transform stageCountTrans = lineParent.Find(textTypeElement[i]);
							if(stageCountTrans != null)
								textData[i] = new ShopTextData(stageCountTrans, textTypeSize[i], textFontSize[i], multiLineCount[i]);
						}
						
						// update the score text
						int stage = GlobalObj.instance.currentStageIndex;
						if(textData[0] != null) {
							
							int tc = SaveData.instance.CurrentProfile().TotalTrophyCount();
							int oc = SaveData.instance.CurrentProfile().OwnedTrophyCount();
							
							// Shows owned over total, e.g. "12/40".
							textData[0].SetText((oc).ToString() + "/" + (tc).ToString());
						}
						
						if(textData[1] != null)
							textData[1].SetText(LocMgr.GetText("#TROPHY_ROOM"));
					}
					
					Transform arrow_up_trans = hudParent.Find("Arrow_Up");
					if(arrow_up_trans) {
						arrowUp = arrow_up_trans.gameObject.GetComponent(typeof(PunchOnSelectButton)) as PunchOnSelectButton;
						
						// With 10 or fewer trophies both arrows stay hidden; otherwise the up
						// arrow hides at the top slot.
						if(trophyCount <= 10) {
						
							arrowUp.buttonEnabled = false;
							arrowUp.SetFadeOut();
						} else if(topRow <= 0) {
							arrowUp.buttonEnabled = false;
							arrowUp.SetFadeOut();
						}
					}
					
					Transform arrow_down_trans = hudParent.Find("Arrow_Down");
					if(arrow_down_trans) {
						arrowDown = arrow_down_trans.gameObject.GetComponent(typeof(PunchOnSelectButton)) as PunchOnSelectButton;
						
						if(trophyCount <= 10) {
							arrowDown.buttonEnabled = false;
							arrowDown.SetFadeOut();
						} else if(GetCurrentSlot() >= this.SlotCount()-2) { // on the bottom slot
							arrowDown.buttonEnabled = false;
							arrowDown.SetFadeOut();
						}
					}
					
					//////////////////////////
					// Setup scroll dots	/
					//////////////////////////
					
					if(dotsEnabled) {
						
						int slotCount = this.SlotCount();
						
						// One dot per reachable slot 0..SlotCount()-2, so slotCount-1 dots.
						if(slotCount > 2) {
						
							
							scrollDotAnchor = hudParent.Find("Scroll_Dot_Anchor");
							if(scrollDotAnchor && slotCount >= 1) {
								dots = new Renderer[slotCount-1];
								
								// Centres the column with integer division, e.g. 39 dots at width
								// 50: start -(38/2)*50 = -950, so dot 38 sits at -950 and dot 0 at
								// +950 along local y.
								float posX = -((dots.Length-1)/2) * scrollDotWidth;
								
								for(int n=(dots.Length-1); n >= 0; n--) {
									// Dot 0 comes from the selected prefab, so its material
									// becomes blueDotMat and every other dot supplies greyDotMat
									// for UpdateSlotHighlight.
									GameObject dotGo = (GameObject)GameObject.Instantiate(n == 0 ? selectedDot : unselectedDot);
									dotGo.name = "scrollDot_" + n;
									dotGo.transform.parent = scrollDotAnchor;
									
									Vector3 dotPos = dotGo.transform.localPosition;
									dotPos.x = 0;
									dotPos.y = posX;
									dotPos.z = 0;
									dotGo.transform.localPosition = dotPos;
								
									posX += scrollDotWidth;
									
									Renderer _rend = dotGo.GetComponent(typeof(Renderer)) as Renderer;
									if(_rend) {
										dots[n] = _rend;
										if(n == 0) {
											blueDotMat = _rend.sharedMaterial;
										} else {
											greyDotMat = _rend.sharedMaterial;
										}
									}
								}
							}
							
							// The modulo keeps the slot index within the dot array.
							int pos = GetCurrentSlot();
							if(dots != null)
								pos %= dots.Length;
							
							if(pos != currentSlot) {
								currentSlot = pos;
								
								UpdateSlotHighlight();
							}
							
						}
					}
				}
			}
		}
		
		
		
		if(CheckTrophyTutorial())
			OnTrophyTutorial();
	}
	
	private ShopTextData[] textData = new ShopTextData[2];
	
	public bool CheckTrophyTutorial ()
	{
		return SaveData.instance.CurrentProfile().tutorial[24] == 0;
	}
	
	public void OnTrophyTutorial() 
	{
		TrophyTutorial tt = GlobalObj.instance.OnTrophyTutorial();
		if(tt)
			StartCoroutine(tt.OnTrophyTutorial(this));
	}
	
	public void Update ()
	{
		if(touchInput)
			UpdateTouch();
		else
			UpdateMouse();
		
		UpdateRows();
		UpdateDots();
		
		UpdateArrows();
		
		// Stored after UpdateRows so next frame's difference covers only movement since now,
		// including tween movement.
		prevHanlerPos = handlerTrans.localPosition.y;
	
		// Saved last so UpdateMouseDrag's difference next frame is the pointer movement over one
		// frame.
		lastMouse = trophySelectButtonMgr.GetInputPos();
	}
	
	public void UpdateArrows() 
	{
		// up
		if(arrowUp.buttonEnabled) {
			// Each arrow fades only when its state flips, so FadeIn/FadeOut run once per crossing.
			if(Pos2Slot(handlerTrans.localPosition.y) <= 0) {
				arrowUp.buttonEnabled = false;
				arrowUp.FadeOut();
			}
		} else {
			if(Pos2Slot(handlerTrans.localPosition.y) > 0) {
				arrowUp.buttonEnabled = true;
				arrowUp.FadeIn();
			}
		}
		
		// down
		if(arrowDown.buttonEnabled) {
			if(Pos2Slot(handlerTrans.localPosition.y) >= this.SlotCount()-2)  {
				arrowDown.buttonEnabled = false;
				arrowDown.FadeOut();
			}
		} else {
			if(Pos2Slot(handlerTrans.localPosition.y) < this.SlotCount()-2) {
				arrowDown.buttonEnabled = true;
				arrowDown.FadeIn();
			}
		}
	}
	
	public void UpdateDots() 
	{
		if(!dotsEnabled) {
			return;
		}
		
		int pos = GetCurrentSlot();
		if(dots != null) {
			pos %= dots.Length;
		}
		
		if(pos != currentSlot) {
			currentSlot = pos;
			
			UpdateSlotHighlight();
		}
	}
	
	public void UpdateTouch ()
	{
		UpdateMouse();
	}
	
	/// <summary>
	/// Set by UnselectButton once a drag passes 8 pixels and cleared in OnStopDrag, so buttons stop
	/// updating during a real drag.
	/// </summary>
	private bool disableButtonMgrUpdate = false;
	public void DisableButtonMgrUpdate(bool b)
	{
		disableButtonMgrUpdate = b;
	}
	

	
	private bool dragEnabled = true;
	
	public void EnableDrag(bool b)
	{
		dragEnabled = b;
	}
	
	public void UpdateMouse ()
	{		
		if(!disableButtonMgrUpdate) {
			trophySelectButtonMgr.UpdateButtons(Time.deltaTime);
		}
		
		////////////////
		// Touch Drag //
		////////////////

		if(dragCamera) {
			UpdateMouseDrag();
		} else if(dragEnabled && trophySelectButtonMgr.GetInput()) {
			OnStartDrag();
		}
	}
	
	// TouchMgr stub
	public void OnInputRelease ()
	{
	}
	
	public void OnTrophyRoom (GameObject go)
	{
	}
	
	public bool GetMouseDragInput() 
	{
		return Input.GetMouseButton(0);
	}
	
	
	public void UpdateMouseDrag() 
	{
		// While an arrow scroll tween runs this returns early, leaving dragCamera set until
		// OnScrollComplete clears disableDrag.
		if(disableDrag) {
			return;
		}
		
		if(GetMouseDragInput()) {
			
			Vector2 pos = trophySelectButtonMgr.GetInputPos();
			
			Vector2 diff = pos - lastMouse;
			
			float scroll = diff.y;
			if(scroll != 0) {
				UpdateDragPos(scroll);
			} else {
				// A pointer held still halves the smoothed speed each frame, e.g. 8, 4, 2.
				meanScrollSpeed = Mathf.Lerp(meanScrollSpeed, 0, 0.5f);
			}
		} else {
			OnStopDrag();
		}
	}
	
	public void OnStartDrag ()
	{
		dragCamera = true; 
		draggedPixels = 0;
		
		// Stops only the snap tween so the handler follows the finger; the "ScrollToSlot" tween is
		// not stopped here.
		iTween.StopByName(handlerGo, "MoveToSlot");
		
		startHandlePos = handlerTrans.localPosition.y;
		
		trophySelectButtonMgr.onSelectEnabled = true;
	}
	
	public void OnStopDrag ()
	{
		trophySelectButtonMgr.onSelectEnabled = true;
		
		dragCamera = false;
		
		disableButtonMgrUpdate = false;
		
		float stopDist = Mathf.Abs(handlerTrans.localPosition.y - startHandlePos);

		// not long enough drag so snap back
		if(stopDist <= snapMinDist) {
			SetTargetSlot(GetCurrentSlot());
		} else {
			slot = Pos2Slot(handlerTrans.localPosition.y);
			
			int startSlot = Pos2Slot(startHandlePos);
			
			// A slow release settles on the slot under the handler whichever branch is taken.
			if(meanScrollSpeed <= 1.0f) {
				if(slot != startSlot) {
					SetTargetSlot(slot);
				} else {
					SetTargetSlot(slot);
				}
			} else {
				if(slot != startSlot) {
					SetTargetSlot(slot);
				} else {
					
					// A fast flick that stayed inside one slot moves one slot in the drag
					// direction, e.g. start 735 (slot 3), released at 835: Pos2Slot gives 3 again,
					// dif is +100, so the target is 4.
					float dif = handlerTrans.localPosition.y - startHandlePos;
					if(dif > 0) { // up
						if(startSlot < this.SlotCount()) {
							startSlot+=1;
						} 
						SetTargetSlot(startSlot);
					} else { // down
						if(startSlot > 0) {
							startSlot-=1;
						}
						SetTargetSlot(startSlot);
					}
				}
			}
		}
	
		meanScrollSpeed = 0;
	} 
	
	public void SetTargetSlot (int newSlot)
	{
		
		// E.g. 40 slots allow 0..38; slot 38 targets y 38*245 = 9310.
		newSlot = Mathf.Clamp(newSlot, 0, this.SlotCount()-2);
		
		float target = GetSlotPos(newSlot);

		// Selection stays off until the tween's OnTweenComplete callback.
		trophySelectButtonMgr.onSelectEnabled = false;
			
		// The tween's name lets OnStartDrag stop it, and onCompleteTarget routes the callback back
		// to this object.
		iTween.MoveTo(handlerGo, iTween.Hash("y", target, "easeType", "spring", "name", "MoveToSlot", "time", 0.66f, "oncomplete", "OnTweenComplete", "onCompleteTarget", this.gameObject, "islocal", true));
	}
	
	public void Scroll2Slot(int newSlot)
	{
		// No clamping here; Scroll clamps before calling. Drag stays blocked until
		// OnScrollComplete.
		disableDrag = true;
		
		trophySelectButtonMgr.onSelectEnabled = false;
		
		float target = GetSlotPos(newSlot);

		iTween.MoveTo(handlerGo, iTween.Hash("y", target, "easeType", "spring", "name", "ScrollToSlot", "time", 0.66f, "oncomplete", "OnScrollComplete", "onCompleteTarget", this.gameObject, "islocal", true));
	}
	
	public float GetSlotPos(int slot)
	{
		return ((float)slot) * rowHeight;
	}
	
	public int Pos2Slot(float pos) 
	{
		// Adding half a row then truncating rounds to the nearest slot, e.g. 370 gives 492.5/245 =
		// 2.01, slot 2, while 360 gives slot 1; the upper clamp is SlotCount(), one past the last
		// target slot.
		return Mathf.Clamp(((int)((pos+rowHeight*0.5f) / rowHeight)), 0, this.SlotCount());
	}
	
	public int GetCurrentSlot()
	{
		return Pos2Slot(handlerTrans.localPosition.y);
	}
	
	public void OnTweenComplete ()
	{
		trophySelectButtonMgr.onSelectEnabled = true;
	}
	
	public void OnScrollComplete ()
	{
		disableDrag = false;
		
		trophySelectButtonMgr.onSelectEnabled = true;
	}
	
	public void UpdateSlotHighlight()
	{
		if(!dotsEnabled) {
			return;
		}
		
		if(dots != null) {
			for(int n=0; n<dots.Length; n++) {
				dots[n].sharedMaterial = currentSlot == n ? blueDotMat : greyDotMat;
			}
		}
	}
	
	private float startHandlePos;
	private bool disableDrag = false;
	
	/// <summary>
	/// Total absolute pointer movement in this drag; UpdateDragPos compares it with 8.
	/// </summary>
	private int draggedPixels = 0;
		
	public void UpdateRows() 
	{
		// Every row shifts by the handler's movement since last frame.
		float diff = handlerTrans.localPosition.y - prevHanlerPos;
		
		for(int r=0;r<rowData.Length;r++) {
			float newRowPos = rowData[r].row.localPosition.y + diff;
			
			Vector3 pos = rowData[r].row.localPosition;
			pos.y = newRowPos;
			rowData[r].row.localPosition = pos;
			
			// if scrolling down
			if(diff > 0) {
				// A row pushed above 180 while moving up wraps 4 row heights (980) down to the
				// bottom and takes index +4, if that slot exists; its trophy gets rowData[2]'s
				// recorded pose.
				if(rowData[r].row.localPosition.y > 180) {
					int row = rowData[r].rowIndex+4;
					
					if(row < this.SlotCount()) {
						
						float y = rowData[r].row.localPosition.y - (rowHeight*4);
						
						Vector3 nrd = rowData[r].row.localPosition;
						nrd.y = y;
						rowData[r].row.localPosition = nrd;
						
						RecomputeRow(rowData[r], row);
						
						for(int a=0;a<tophiesPerRow;a++) {
						
							float offX = rowData[2].towerInitPos[a].x;
							Vector3 npx = rowData[r].tower[a].transform.localPosition;
							npx.x = offX;
							rowData[r].tower[a].transform.localPosition = npx;	
							
							float offY = rowData[2].towerInitPos[a].y;
							Vector3 npy = rowData[r].tower[a].transform.localPosition;
							npy.y = offY;
							rowData[r].tower[a].transform.localPosition = npy;	
							
							rowData[r].tower[a].transform.localRotation = rowData[2].towerInitQuat[a];
						}
					}
				}
			// if scrolling up
			} else if(diff < 0) {
				// The reverse wrap: below -535 the row jumps 980 up, takes index -4 and gets
				// rowData[0]'s pose.
				if(rowData[r].row.localPosition.y < -535) {
					int row = rowData[r].rowIndex-4;
					if(row >= 0) {
						float y = rowData[r].row.localPosition.y + (rowHeight*4);
						
						Vector3 nrd = rowData[r].row.localPosition;
						nrd.y = y;
						rowData[r].row.localPosition = nrd;
						
						RecomputeRow(rowData[r], row);
						
						for(int a=0;a<tophiesPerRow;a++) {
							float offX = rowData[0].towerInitPos[a].x;
							Vector3 npx = rowData[r].tower[a].transform.localPosition;
							npx.x = offX;
							rowData[r].tower[a].transform.localPosition = npx;	
							
							float offY = rowData[0].towerInitPos[a].y;
							Vector3 npy = rowData[r].tower[a].transform.localPosition;
							npy.y = offY;
							rowData[r].tower[a].transform.localPosition = npy;	
							
							rowData[r].tower[a].transform.localRotation = rowData[0].towerInitQuat[a];
						}
					}
				}
			}
			
			// The row's y picks which two recorded poses to blend: at or above 0, pose 0 to 2 over
			// 0..180; between -245 and 0, pose 1 to 0 over -200..0; lower, pose 2 to 1 over
			// -400..-200. E.g. y -100 gives lerp 0.5, halfway between poses 1 and 0. InverseLerp
			// clamps to 0..1.
			float posY = rowData[r].row.localPosition.y;
			
			int start, end;
			float lerp;
			if(posY >= 0) {
				start = 0;
				end = 2;
			
				lerp = Mathf.InverseLerp(0, 180.0f, posY);
			} else if(posY < 0 && posY > -245) {
				start = 1;
				end = 0;
			
				lerp = Mathf.InverseLerp(-200, 0, posY);
			} else { // <= -245
				start = 2;
				end = 1;
			
				lerp = Mathf.InverseLerp(-400, -200, posY);
			}
		
			for(int a=0;a<tophiesPerRow;a++) {
				Vector2 pos2 = Vector2.Lerp(rowData[start].towerInitPos[a], rowData[end].towerInitPos[a], lerp);
				
				Vector3 p = rowData[r].tower[a].transform.localPosition;
				p.x = pos2.x;
				rowData[r].tower[a].transform.localPosition = p;
				
				Vector3 py = rowData[r].tower[a].transform.localPosition;
				py.y = pos2.y;
				rowData[r].tower[a].transform.localPosition = py;
				
				rowData[r].tower[a].transform.localRotation = Quaternion.Slerp(rowData[start].towerInitQuat[a], rowData[end].towerInitQuat[a], lerp);	
			}
		}
	}
	
	public void RecomputeRow (TrophyRowData rowData, int newRow)
	{
		rowData.rowIndex = newRow;
		
		for(int t=0;t<tophiesPerRow;t++) {
			TrophyButton trophyMark = rowData.tower[t];
		
			if(trophyMark) {
				
				// Same numbering as Start: row 5 with 1 per row shows number 6.
				int scoreId = newRow * tophiesPerRow + t;

				// trophyid starts at 1
				trophyMark.SetNumber(scoreId+1);
			}
		}
	}
	
	
	public void UpdateDragPos(float scroll) 
	{	
		draggedPixels += (int)Mathf.Abs(scroll);
		if(draggedPixels > 8) { // only deselect item if they dragged a xx pixels
			UnselectButton();
		}
		
		// Scales to a 1024-pixel-wide reference, e.g. 20 pixels on a 2048-wide screen moves the
		// handler 10 units.
		scroll /= Screen.width;
		scroll *= 1024;
		
		// Blends half old speed and half new.
		meanScrollSpeed = Mathf.Lerp(meanScrollSpeed, Mathf.Abs(scroll), 0.5f);
		
		Vector3 handlerPos = handlerTrans.localPosition;
		handlerPos.y = handlerTrans.localPosition.y + scroll;
		handlerTrans.localPosition = handlerPos;
		
		// Allows 25 units of overshoot past either end, e.g. 40 slots: max 245*38 + 25 = 9335, min
		// -25.
		float maxY = rowHeight * (this.SlotCount()-2) + 25.0f;
		if(handlerTrans.localPosition.y > maxY) {
			Vector3 maxPos = handlerTrans.localPosition;
			maxPos.y = maxY;
			handlerTrans.localPosition = maxPos;
		}
		if(handlerTrans.localPosition.y < -25.0f) {
			Vector3 minPos = handlerTrans.localPosition;
			minPos.y = -25.0f;
			handlerTrans.localPosition = minPos;
		}
	}
	
	/// <summary>
	/// Only buttons tagged "TrophyRoom" whose world y maps to slot 0 stay active.
	/// </summary>
	public void UpdateButtonActiveState ()
	{
		for(int n=0; n<trophySelectButtonMgr.buttonCount; n++ ) {
			if(trophySelectButtonMgr.buttonData[n].buttonTag == "TrophyRoom") {
				
				int slot = Pos2Slot(trophySelectButtonMgr.buttonData[n].transform.position.y);
				
				trophySelectButtonMgr.buttonData[n].buttonActive = slot == 0;
			}
		}
	}
	
	public void UnselectButton()
	{
		trophySelectButtonMgr.UnselectButton();
		// Keeps the button manager from reselecting until the drag ends.
		disableButtonMgrUpdate = true;
	}
		
	public void Scroll(int param)
	{
		slot = Pos2Slot(handlerTrans.localPosition.y);
		
		// Negative param moves to the next slot, other values to the previous one, clamped to
		// 0..SlotCount()-2.
		if(param < 0) {
			if(slot < this.SlotCount()-2) {
				slot++;
			}
			
			Scroll2Slot(slot);
		} else {
			
			if(slot > 0) {
				slot--;
			}

			Scroll2Slot(slot);
		}
	}
	

}
