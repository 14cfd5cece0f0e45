/*
 * Runs a scrolling leaderboard panel that shows either a local score summary or an online ranking
 * list in global or friends mode. Init locates the two roots and the text elements, then starts
 * StartLocal or StartOnline. StartOnline waits for DoEndLeaderboard to animate out and destroy the
 * old entries, then DoStartLeaderboard fetches scores and user IDs and calls InitRows, which fills
 * seven reusable rows under a scrolling "Handler" transform. Each frame, Update moves the handler
 * from drag or inertia input, and UpdateRows recycles rows as they leave the view, while
 * UpdateEaRange fetches more ranks near the fetched edges. Every coroutine compares `state` with
 * the value it started under and stops once they differ, and `leaderboardReady` gates all row
 * work.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityScript.Lang;
using Boo.Lang.Runtime;

/// <summary>
/// Awake publishes the component through the static `instance`, and the other managers reach it
/// through that field.
/// </summary>
[Serializable]
public class LeaderboardMgr : MonoBehaviour {
    /// <summary>
    /// Holds the component whose Awake ran last.
    /// </summary>
    [NonSerialized]
    public static LeaderboardMgr instance = null;
    private Transform trans;
    public GameObject leaderboardEntryPrefab;
    [NonSerialized]
    public static float g_minConnectingTime = 1.5f;
    public float scrollSpeed = 2.0f;
    public float scrollSpeedOnRelease = 9.0f;
    /// <summary>
    /// Margin in ranks. UpdateEaRange fetches again once the visible ranks come this close to
    /// either edge of the fetched range.
    /// </summary>
    public int leaderboardUpdateThres;
    /// <summary>
    /// Set true only at the end of InitRows and cleared at the start of DoEndLeaderboard. While it
    /// is false, UpdateLeaderboard and UpdateRows do nothing and a second InitRows returns at once.
    /// </summary>
    private bool leaderboardReady;
    /// <summary>
    /// Child names that InitRoot looks up into `root`. InitRows treats index 1 as the online root.
    /// </summary>
    [NonSerialized]
    public static string[] leaderboardRoot = new String[] {
        "Local",
        "Online"
    };
    /// <summary>
    /// Button names that InitButtons searches for. Index 0 is highlighted for GLOBAL and index 1
    /// for FRIENDS.
    /// </summary>
    [NonSerialized]
    public static string[] leaderboardTag = new String[] {
        "Global",
        "Friends"
    };
    public LeaderboardMgrState state = LeaderboardMgrState.NONE;
    /// <summary>
    /// The online mode that StartOnline last entered, so OnCloseShopCB can go back to it. It starts
    /// as FRIENDS.
    /// </summary>
    private LeaderboardMgrState lastOnlineMode = LeaderboardMgrState.FRIENDS;
    public Material[] textMaterial = new Material[3];
    /// <summary>
    /// Child paths for the text elements. This array and the four below share one index, and
    /// InitText builds textData[i] from entry i. Other code uses those indices directly: 0 is the
    /// connecting text and 3 to 9 are the local summary.
    /// </summary>
    [NonSerialized]
    public static string[] textTypeElement = new String[] {
        "Online/Text_Connecting",
        "Online/GlobalButton/Global_Text",
        "Online/FriendsButton/Friends_Text",
        "Local/Text_Points",
        "Local/Text_Points_Count",
        "Local/Text_Best_Score",
        "Local/Text_BestScore_Count",
        "Local/Text_Rank",
        "Local/Text_Rank_Count",
        "Local/Text_New_Record"
    };
    [NonSerialized]
    public static float[] textTypeSize = new float[] {
        8.5f,
        5.8f,
        5.8f,
        8.4f,
        0f,
        8.4f,
        0f,
        12.4f,
        0f,
        16f
    };
    [NonSerialized]
    public static float[] textFontSize = new float[] {
        0.14f,
        0.23f,
        0.23f,
        0.14f,
        0.14f,
        0.14f,
        0.14f,
        0.14f,
        0.14f,
        0.14f
    };
    [NonSerialized]
    public static int[] multiLineCount = new int[] {
        1,
        1,
        1,
        1,
        1,
        1,
        1,
        1,
        1,
        1
    };
    /// <summary>
    /// Entries with an empty tag get no text in InitText. StartLocal fills those count fields (4, 6
    /// and 8) at run time.
    /// </summary>
    [NonSerialized]
    public static string[] textTag = new String[] {
        "#CONNECTING",
        "#GLOBAL",
        "#FRIENDS",
        "#LEVEL_POINTS",
        string.Empty,
        "#BEST_SCORE",
        string.Empty,
        "#GLOBAL_RANK",
        string.Empty,
        "#NEW_RECORD"
    };
    /// <summary>
    /// Sized 2 to match leaderboardRoot and leaderboardTag.
    /// </summary>
    private Transform[] root = new Transform[2];
    private ButtonEx[] leaderboardButton = new ButtonEx[2];
    private Vector3[] leaderboardButtonScale = new Vector3[2];
    private LeaderboardButtonMgr leaderboardButtonMgr;
    /// <summary>
    /// UnselectButton sets this once a drag begins to move, and OnStopDrag clears it. While it is
    /// set, UpdateLeaderboard skips the button manager's per-frame update.
    /// </summary>
    private bool disableButtonMgrUpdate;
    public Material[] entryBgMaterial = new Material[2];
    private ShopTextData[] textData = new ShopTextData[10];
    private LeaderboardEntry[] globalLeaderboard;
    private LeaderboardEntry[] friendsLeaderboard;
    [NonSerialized]
    public static float g_LeaderboardMgrTopOffset = 2f;
    [NonSerialized]
    public static float g_LeaderboardMgrBottomOffset = -6f;
    public float rowHeight = 1.15f;
    private bool touchInput;
    [NonSerialized]
    public static int visibleRowCount = 7;
    public int slot;
    public float snapMinDist = 0.65f;
    /// <summary>
    /// Smoothed drag velocity. During a drag it is blended toward each frame's movement, and after
    /// release it decays toward zero while it keeps moving the handler.
    /// </summary>
    public float meanScrollSpeed;
    /// <summary>
    /// True from OnStartDrag until OnStopDrag. It chooses between direct dragging and inertia in
    /// UpdateMouse.
    /// </summary>
    private bool dragCamera;
    /// <summary>
    /// The input position from the previous frame, stored at the end of UpdateList so
    /// UpdateMouseDrag can compute a per-frame delta.
    /// </summary>
    private Vector2 lastMouse = new Vector2(0, 0);
    private GameObject handlerGo;
    private Transform handlerTrans;
    /// <summary>
    /// The handler's local y at the end of the previous frame. UpdateRows shifts every row by the
    /// difference from the current value.
    /// </summary>
    private float prevHanlerPos;
    /// <summary>
    /// Transforms whose world y bounds both the shader clip area and the region where a drag can
    /// start.
    /// </summary>
    private Transform listLowerLimit;
    private Transform listUpperLimit;
    public float listBlendOffset = 0.5f;
    /// <summary>
    /// The array is sized here, but its elements stay null until InitRows creates them.
    /// UpdateMinMaxRow and UpdateRows read the elements without a null check, so they depend on
    /// InitRows having run.
    /// </summary>
    private LeaderboardItemData[] rowData = new LeaderboardItemData[visibleRowCount];
    /// <summary>
    /// Bounds that CheckDragLimits places on the handler's local y. The minimum is 0 and InitRows
    /// sets the maximum.
    /// </summary>
    private float maxHandlerHeight;
    private float minHandlerHeight;
    public float scrollSpeedSlowdown = 0.15f;
    private float startHandlePos;
    /// <summary>
    /// Set by Scroll2Slot and cleared by OnScrollComplete. While it is set, UpdateMouseDrag ignores
    /// input so a drag cannot fight the tween.
    /// </summary>
    private bool disableDrag;
    /// <summary>
    /// Indices into rowData of the rows with the lowest and the highest local y. They stay -1 until
    /// UpdateMinMaxRow finds a row with an entry.
    /// </summary>
    private int minRowIndex = -1;
    private int maxRowIndex = -1;
    /// <summary>
    /// The truncated absolute pixel movement added up since OnStartDrag. UpdateDragPos compares it
    /// with a threshold to drop the current selection.
    /// </summary>
    private int draggedPixels;

    /// <summary>
    /// Returns early after the first call, so it runs only once. It reuses a LeaderboardButtonMgr
    /// already on the object and calls Init only on one it had to add. Each button it finds is
    /// bound to that manager, has its scale saved, and is disabled and hidden until
    /// DoStartLeaderboard shows it.
    /// </summary>
    public virtual void InitButtons() {
        if(this.leaderboardButtonMgr != null) {
            return;
        }
        this.leaderboardButtonMgr = this.gameObject.GetComponent(typeof(LeaderboardButtonMgr)) as LeaderboardButtonMgr;
        if(this.leaderboardButtonMgr == null) {
            this.leaderboardButtonMgr = this.gameObject.AddComponent(typeof(LeaderboardButtonMgr)) as LeaderboardButtonMgr;
            if(this.leaderboardButtonMgr != null) {
                this.leaderboardButtonMgr.Init(this);
            }
        }
        int i = 0;
        while(i < 2) {
            this.leaderboardButton[i] = ButtonExMgr.FindButtonInHierarchy(this.trans, LeaderboardMgr.leaderboardTag[i]);
            if(this.leaderboardButton[i] != null) {
                this.leaderboardButton[i].SetButtonMgr(this.leaderboardButtonMgr);
                this.leaderboardButtonScale[i] = this.leaderboardButton[i].transform.localScale;
                this.leaderboardButton[i].buttonActive = false;
                this.leaderboardButton[i].buttonEnabled = false;
                this.leaderboardButton[i].gameObject.SetActive(false);
            }
            i += 1;
        }
    }

    /// <summary>
    /// Caches the transform that InitRoot, InitText and InitButtons search under, so it must run
    /// before any of them.
    /// </summary>
    public virtual void Awake() {
        LeaderboardMgr.instance = this;
        this.trans = this.transform;
    }

    /// <summary>
    /// Scrolling and the button manager run only in the two online modes. The clip area is
    /// refreshed every frame, but it takes effect only after InitRows has found the limit
    /// transforms.
    /// </summary>
    public virtual void Update() {
        LeaderboardMgrState stateValue = this.state;
        if(stateValue == LeaderboardMgrState.GLOBAL || stateValue == LeaderboardMgrState.FRIENDS) {
            this.UpdateLeaderboard();
        }
        this.UpdateListLimits();
    }

    public virtual void InitRoot() {
        int i = 0;
        while(i < 2) {
            this.root[i] = this.trans.Find(LeaderboardMgr.leaderboardRoot[i]);
            i += 1;
        }
    }

    /// <summary>
    /// Does nothing for a root that InitRoot did not find.
    /// </summary>
    public virtual void EnableRoot(LeaderboardRoot rootType, bool b) {
        if(this.root[(int)rootType] != null) {
            this.root[(int)rootType].gameObject.SetActive(b);
        }
    }

    /// <summary>
    /// Activates the root whose index equals the enum's integer value and deactivates the other.
    /// Unlike EnableRoot, it expects both roots to exist.
    /// </summary>
    public virtual void SwitchRoot(LeaderboardRoot rootType) {
        int i = 0;
        while(i < 2) {
            this.root[i].gameObject.SetActive(i == UnityBuiltins.parseInt((int)rootType));
            i += 1;
        }
    }

    /// <summary>
    /// An element that is not found leaves its textData slot null. StartLocal and ShowConnecting
    /// use fixed slots without checking, so those elements need to exist.
    /// </summary>
    public virtual void InitText() {
        int i = 0;
        while(i < LeaderboardMgr.textTypeElement.Length) {
            Transform element = this.trans.Find(LeaderboardMgr.textTypeElement[i]);
            if(element != null) {
                this.textData[i] = new ShopTextData(element, LeaderboardMgr.textTypeSize[i], LeaderboardMgr.textFontSize[i], LeaderboardMgr.multiLineCount[i]);
                if(LeaderboardMgr.textTag[i].Length > 0) {
                    this.textData[i].SetText(LocMgr.GetText(LeaderboardMgr.textTag[i]));
                }
            }
            i += 1;
        }
    }

    /// <summary>
    /// Does nothing without an entry prefab. StartNone runs up to its first yield before the switch
    /// below, so a mode chosen here changes `state` while StartNone is waiting. StartNone then sees
    /// that `state` is no longer NONE and leaves the roots active.
    /// </summary>
    public virtual void Init(LeaderboardMgrState state) {
        if(!this.leaderboardEntryPrefab) {
            return;
        }
        this.InitRoot();
        this.InitText();
        this.StartCoroutine_Auto(this.StartNone());
        LeaderboardMgrState stateValue = state;
        if(stateValue == LeaderboardMgrState.LOCAL) {
            this.StartLocal();
        } else if(stateValue == LeaderboardMgrState.GLOBAL) {
            this.StartCoroutine_Auto(this.StartOnline(state));
        } else if(stateValue == LeaderboardMgrState.FRIENDS) {
            this.StartCoroutine_Auto(this.StartOnline(state));
        }
    }

    public virtual void OnGlobal(ButtonEx button) {
        Debug.Log("\n\n OnGlobal");
        // The button is highlighted before the mode check, so pressing the active mode's button
        // still refreshes the highlight.
        this.leaderboardButtonMgr.SetHighlighted(button.buttonIndex);
        // Stopping every coroutine also ends the connecting animation and the range updater,
        // so it is skipped if this mode is already active.
        if(this.state != LeaderboardMgrState.GLOBAL) {
            this.StopAllCoroutines();
            this.StartCoroutine_Auto(this.StartOnline(LeaderboardMgrState.GLOBAL));
        }
    }

    public virtual void OnFriends(ButtonEx button) {
        Debug.Log("\n\n OnFriends");
        this.leaderboardButtonMgr.SetHighlighted(button.buttonIndex);
        if(this.state != LeaderboardMgrState.FRIENDS) {
            this.StopAllCoroutines();
            this.StartCoroutine_Auto(this.StartOnline(LeaderboardMgrState.FRIENDS));
        }
    }

    /// <summary>
    /// Sets `state` first so every running online coroutine sees the change and exits. It then
    /// waits for the tear-down and hides both roots only if nothing else has changed the state in
    /// the meantime.
    /// </summary>
    public virtual IEnumerator StartNone() {
        if(this.state != LeaderboardMgrState.NONE) {
            this.state = LeaderboardMgrState.NONE;
            yield return this.StartCoroutine(this.DoEndLeaderboard());
            if(this.state != LeaderboardMgrState.NONE) {
                yield break;
            }
            int i = 0;
            i = 0;
            while(i < 2) {
                this.EnableRoot((LeaderboardRoot)i, false);
                i += 1;
            }
        }
    }

    /// <summary>
    /// Does nothing if LOCAL is already active. The best-score pair is hidden in favour of the
    /// new-record text only when the points are strictly greater. For example, 1200 points against
    /// a best of 1000 shows the new-record text, and 1000 against 1000 shows the best score.
    /// </summary>
    public virtual void StartLocal() {
        if(this.state != LeaderboardMgrState.LOCAL) {
            this.state = LeaderboardMgrState.LOCAL;
            this.SwitchRoot(LeaderboardRoot.LOCAL_ROOT);
            int points = GlobalObj.instance.levelPoints.Get();
            this.textData[3].EnableText(true);
            this.textData[4].EnableText(true);
            this.textData[4].SetText(points.ToString());
            int bestScore = SaveData.instance.CurrentProfile().GetBestEndlessAssaultScore();
            if(points > bestScore) {
                this.textData[5].EnableText(false);
                this.textData[6].EnableText(false);
                this.textData[9].EnableText(true);
            } else {
                this.textData[5].EnableText(true);
                this.textData[6].EnableText(true);
                this.textData[6].SetText(bestScore.ToString());
                this.textData[9].EnableText(false);
            }
            // The rank pair is shown only if a local score exists and its rank is at least 1.
            // Otherwise both texts are hidden.
            UnityEngine.SocialPlatforms.IScore localScore = Leaderboard.GetEaLocalScore();
            if(!(RuntimeServices.EqualityOperator(localScore, null)) && localScore.rank >= 1) {
                this.textData[7].EnableText(true);
                this.textData[8].EnableText(true);
                this.textData[8].SetText(localScore.rank.ToString());
            } else {
                this.textData[7].EnableText(false);
                this.textData[8].EnableText(false);
            }
        }
    }

    /// <summary>
    /// Entering the mode that is already active does nothing. The state changes before the yield so
    /// older coroutines stop, and InitButtons runs after the tear-down because it hides the
    /// buttons.
    /// </summary>
    public virtual IEnumerator StartOnline(LeaderboardMgrState onlineState) {
        if(this.state != onlineState) {
            this.state = onlineState;
            this.lastOnlineMode = this.state;
            yield return this.StartCoroutine(this.DoEndLeaderboard());
            this.InitButtons();
            this.StartCoroutine_Auto(this.DoStartLeaderboard());
        }
    }

    /// <summary>
    /// Returns at once unless the rows are ready. Clearing the ready flag first stops UpdateRows
    /// from moving rows during the animation. Each entry starts its Out animation 0.02 s of real
    /// time after the previous one.
    /// </summary>
    public virtual IEnumerator DoEndLeaderboard() {
        if(!this.leaderboardReady) {
            yield break;
        }
        Debug.Log("\n\nDoEndLeaderboard");
        this.leaderboardReady = false;
        int i = 0;
        i = 0;
        while(i < LeaderboardMgr.visibleRowCount) {
            if(this.rowData[i].row) {
                LeaderboardEntry leaderboardEntry = this.rowData[i].leaderboardEntry;
                if(leaderboardEntry) {
                    leaderboardEntry.gameObject.SetActive(true);
                    this.StartCoroutine_Auto(leaderboardEntry.Out());
                    yield return this.StartCoroutine(Util.WaitForRealTime(0.02f));
                }
            }
            i += 1;
        }
        this.ShowButtons(false);
        // Checks every frame and destroys each entry whose Out animation has finished. Slots are
        // set to null so InitRows creates new entries next time, and the loop ends once no entry
        // is still animating.
        while(true) {
            bool bEnd = true;
            i = 0;
            while(i < LeaderboardMgr.visibleRowCount) {
                if(this.rowData[i].row && this.rowData[i].leaderboardEntry) {
                    if(this.rowData[i].leaderboardEntry.IsOut()) {
                        UnityEngine.Object.Destroy(this.rowData[i].leaderboardEntry.gameObject);
                        this.rowData[i].leaderboardEntry = null;
                    } else {
                        bEnd = false;
                    }
                }
                i += 1;
            }
            if(bEnd == true) {
                break;
            }
            yield return null;
        }
        // Moves the rows back to the world heights saved in InitRows, undoing the scroll offsets
        // that UpdateRows applied.
        this.RestoreRowHeight();
        Debug.Log("\n\n DoEndLeaderboard complete");
    }

    /// <summary>
    /// Falls back to the local view if the online leaderboard fails to initialise or either fetch
    /// fails. Each wait returns quietly if `state` changes from initState. The first fetch starts
    /// three ranks above the user, never below 1. For example, rank 10 gives 7, and ranks 2 or -1
    /// give 1.
    /// </summary>
    public virtual IEnumerator DoStartLeaderboard() {
        LeaderboardMgrState initState = this.state;
        if(!Leaderboard.InitEaLeaderboard()) {
            this.StartLocal();
            yield break;
        }
        Debug.Log("\n\nDoStartLeaderboard");
        this.SwitchRoot(LeaderboardRoot.ONLINE_ROOT);
        this.ShowButtons(false);
        this.ShowConnecting(true);
        Leaderboard.ScoreDataOp scoreOp = new Leaderboard.ScoreDataOp();
        int startRank = Mathf.Max(Leaderboard.GetEaLocalUserRank() - 3, 1);
        Leaderboard.UpdateEaLeaderboard(startRank, scoreOp, this.state == LeaderboardMgrState.FRIENDS);
        float startTime = Time.time;
        while(!scoreOp.IsReady()) {
            yield return null;
            if(this.state != initState) {
                yield break;
            }
        }
        if(scoreOp.state != Leaderboard.ScoreDataOp.State.SUCCESS) {
            this.StartLocal();
        } else {
            // The second phase fetches user IDs with the same operation object. It waits only
            // while the state is PENDING, unlike the first phase, which waits on IsReady.
            scoreOp.Reset();
            Leaderboard.UpdateEaUserIDs(scoreOp);
            while(scoreOp.state == Leaderboard.ScoreDataOp.State.PENDING) {
                yield return null;
                if(this.state != initState) {
                    yield break;
                }
            }
            if(scoreOp.state == Leaderboard.ScoreDataOp.State.SUCCESS) {
                // Pads the connecting time to g_minConnectingTime. With 0.4 s elapsed it waits 1.1
                // s, and with 2 s elapsed it does not wait.
                float elapsedTime = Time.time - startTime;
                yield return this.StartCoroutine(Util.WaitForRealTime(Mathf.Max(0, LeaderboardMgr.g_minConnectingTime - elapsedTime)));
                if(this.state != initState) {
                    yield break;
                }
                this.ShowConnecting(false);
                this.ShowButtons(true);
                LeaderboardMgrState stateValue = this.state;
                if(stateValue == LeaderboardMgrState.GLOBAL) {
                    if(this.leaderboardButton[0] != null) {
                        this.leaderboardButton[0].HighlightButton(true);
                    }
                } else if(stateValue == LeaderboardMgrState.FRIENDS) {
                    if(this.leaderboardButton[1] != null) {
                        this.leaderboardButton[1].HighlightButton(true);
                    }
                }
                // The ranking rows are built only after the buttons are visible.
                yield return this.StartCoroutine(this.InitRows());
            } else {
                this.StartLocal();
            }
        }
        Debug.Log("\n\n DoStartLeaderboard Complete");
    }

    /// <summary>
    /// Sends four heights to the global shader vector _ClipArea: the upper limit, the upper limit
    /// minus listBlendOffset, the lower limit plus listBlendOffset, and the lower limit. For
    /// example, an upper limit of 3, a lower limit of -5 and an offset of 0.5 give (3, 2.5, -4.5,
    /// -5).
    /// </summary>
    public virtual void UpdateListLimits() {
        if(this.listLowerLimit && this.listUpperLimit) {
            Shader.SetGlobalVector("_ClipArea", new Vector4(this.listUpperLimit.position.y, this.listUpperLimit.position.y - this.listBlendOffset, this.listLowerLimit.position.y + this.listBlendOffset, this.listLowerLimit.position.y));
        }
    }

    public virtual void UpdateLeaderboard() {
        if(this.leaderboardReady) {
            if(!this.disableButtonMgrUpdate) {
                this.leaderboardButtonMgr.UpdateButtons(Time.deltaTime);
            }
            this.UpdateList();
        }
    }

    /// <summary>
    /// AnimateConnecting loops while text 0 is enabled, so disabling that text also ends the
    /// animation at its next check.
    /// </summary>
    public virtual void ShowConnecting(bool b) {
        if(b) {
            this.textData[0].EnableText(true);
            this.StartCoroutine_Auto(this.AnimateConnecting());
        } else {
            this.textData[0].EnableText(false);
        }
    }

    /// <summary>
    /// Adds one dot per 0.33 s of real time, cycling through 1, 2, 3, then 0 dots. It reloads the
    /// localized base text on every tick.
    /// </summary>
    public virtual IEnumerator AnimateConnecting() {
        int dotCount = 0;
        int i = 0;
        string finalText = null;
        while(this.textData[0].IsEnabled()) {
            dotCount += 1;
            if(dotCount >= 4) {
                dotCount = 0;
            }
            finalText = LocMgr.GetText("#CONNECTING");
            i = 0;
            while(i < dotCount) {
                finalText = finalText + ".";
                i += 1;
            }
            this.textData[0].SetTextRaw(finalText);
            yield return this.StartCoroutine(Util.WaitForRealTime(0.33f));
        }
    }

    /// <summary>
    /// Unlike EnableButtons, this uses both buttons without a null check, so InitButtons must have
    /// found both of them.
    /// </summary>
    public virtual void ShowButtons(bool b) {
        int i = 0;
        while(i < 2) {
            this.leaderboardButton[i].buttonActive = b;
            this.leaderboardButton[i].buttonEnabled = b;
            this.leaderboardButton[i].gameObject.SetActive(b);
            i += 1;
        }
    }

    public virtual void EnableButtons(bool b) {
        int i = 0;
        while(i < 2) {
            if(this.leaderboardButton[i] != null) {
                this.leaderboardButton[i].buttonActive = b;
                this.leaderboardButton[i].buttonEnabled = b;
            }
            i += 1;
        }
    }

    /// <summary>
    /// Handlers for other menu events. The pause drop-down tears down only an online view, the
    /// title bar switches to local, and closing the shop reopens the last online mode.
    /// </summary>
    public virtual void OnPlanksHiddenCB() {
        GlobalObj.instance.menuPlankData.DestroyPlanksDownPrefab();
    }

    public virtual void StartPausedDropDownHideCB() {
        LeaderboardMgrState stateValue = this.state;
        if(stateValue == LeaderboardMgrState.LOCAL) {
            return;
        }
        if(stateValue == LeaderboardMgrState.FRIENDS || stateValue == LeaderboardMgrState.GLOBAL) {
            this.StartCoroutine_Auto(this.StartNone());
        }
    }

    public virtual void OnShowTitleBarCB() {
        this.StartLocal();
    }

    public virtual void OnCloseShopCB() {
        this.StartCoroutine_Auto(this.StartOnline(this.lastOnlineMode));
    }

    /// <summary>
    /// Uses integer division. For example, a range of 100 with 4 items per row gives 1 + 25 = 26
    /// slots.
    /// </summary>
    private int SlotCount() {
        return 1 + Leaderboard.GetEaMaxRange() / Shop.shopItemsPerRow;
    }

    /// <summary>
    /// Uses the world-space height recorded in InitRows. Rows that InitRows did not create are
    /// skipped.
    /// </summary>
    public virtual void RestoreRowHeight() {
        int i = 0;
        while(i < LeaderboardMgr.visibleRowCount) {
            if(this.rowData[i] != null && this.rowData[i].row) {
                float h = (float)this.rowData[i].height;
                Vector3 v = this.rowData[i].row.transform.position;
                v.y = h;
                this.rowData[i].row.transform.position = v;
            }
            i += 1;
        }
    }

    /// <summary>
    /// Each missing transform in the chain from the online root to "List" to "Handler" makes this
    /// return quietly. It positions the handler so the user's row sits three rows below the top.
    /// For example, player index 10 gives initIndex 7, rows 7 to 13, and a handler y of 7 × 1.15 =
    /// 8.05.
    /// </summary>
    public virtual IEnumerator InitRows() {
        int i = 0;
        if(this.leaderboardReady) {
            yield break;
        }
        Transform onlineRoot = this.root[1];
        if(!onlineRoot) {
            yield break;
        }
        Transform rowRoot = onlineRoot.Find("List");
        if(!rowRoot) {
            yield break;
        }
        this.handlerTrans = rowRoot.Find("Handler");
        if(!this.handlerTrans) {
            yield break;
        }
        this.listLowerLimit = rowRoot.Find("List_Lower_Limit");
        this.listUpperLimit = rowRoot.Find("List_Upper_Limit");
        this.handlerGo = this.handlerTrans.gameObject;
        int initIndex = 0;
        int playerIndex = Leaderboard.Rank2Index(Leaderboard.GetEaLocalUserRank());
        if(playerIndex >= 0) {
            // Center the list on the user position
            initIndex = Mathf.Max(0, playerIndex - 3);
        } else {
            initIndex = 0;
        }
        this.minHandlerHeight = 0;
        // The handler can scroll until five rows remain. A range of 50 with a row height of 1.15
        // gives 51.75, and a range of 5 or fewer gives 0.
        this.maxHandlerHeight = Mathf.Max(((Leaderboard.GetEaMaxRange() - 5) * this.rowHeight), 0f);
        float handlerY = initIndex * this.rowHeight;
        Vector3 v = this.handlerTrans.localPosition;
        v.y = handlerY;
        this.handlerTrans.localPosition = v;
        // Setting this together with the handler keeps the first UpdateRows from applying the move
        // as a scroll delta.
        this.prevHanlerPos = this.handlerTrans.localPosition.y;
        i = 0;
        while(i < LeaderboardMgr.visibleRowCount) {
            if(RuntimeServices.EqualityOperator(this.rowData[i], null)) {
                this.rowData[i] = new LeaderboardItemData();
            }
            this.rowData[i].rowIndex = initIndex + i;
            // Builds the names LeaderboardEntry_01 to LeaderboardEntry_07. The fixed "0" assumes a
            // one-digit count.
            string rowName = "LeaderboardEntry_0" + (i + 1);
            this.rowData[i].row = rowRoot.Find(rowName);
            if(this.rowData[i].row) {
                // Records the world height that RestoreRowHeight returns the row to after
                // scrolling.
                this.rowData[i].height = this.rowData[i].row.transform.position.y;
                LeaderboardEntry leaderboardEntry = null;
                leaderboardEntry = this.rowData[i].leaderboardEntry;
                if(leaderboardEntry == null) {
                    GameObject go = (GameObject)UnityEngine.Object.Instantiate(this.leaderboardEntryPrefab);
                    if(go != null) {
                        leaderboardEntry = (LeaderboardEntry)(go.GetComponent(typeof(LeaderboardEntry)));
                        go.name = "LeaderboardEntry";
                        go.transform.parent = this.rowData[i].row;
                        go.transform.localPosition = Vector3.zero;
                        go.transform.localEulerAngles = Vector3.zero;
                        go.transform.localScale = Vector3.one;
                    }
                }
                if(leaderboardEntry != null) {
                    this.rowData[i].leaderboardEntry = leaderboardEntry;
                    // Records each row's starting local position and rotation on its data object.
                    this.rowData[i].leaderboardEntryInitPos = new Vector2(this.rowData[i].row.localPosition.x, this.rowData[i].row.localPosition.y);
                    this.rowData[i].leaderboardEntryInitQuat = this.rowData[i].row.localRotation;
                    int leaderboardEntryIndex = initIndex + i;
                    leaderboardEntry.Initialize();
                    leaderboardEntry.SetIndex(leaderboardEntryIndex);
                    leaderboardEntry.gameObject.SetActive(true);
                    this.StartCoroutine_Auto(leaderboardEntry.In());
                    // Spaces the In animations 0.02 s of real time apart.
                    yield return this.StartCoroutine(Util.WaitForRealTime(0.02f));
                }
            }
            i += 1;
        }
        // The ready flag is set only after every row is in place. The range updater starts last
        // because it reads the row extremes.
        this.leaderboardReady = true;
        this.UpdateMinMaxRow();
        this.StartCoroutine_Auto(this.UpdateEaRange());
    }

    /// <summary>
    /// The order matters. Input moves the handler first, then UpdateRows shifts the rows by the
    /// change since prevHanlerPos, and only then are the previous position and input saved for the
    /// next frame.
    /// </summary>
    public virtual void UpdateList() {
        if(this.handlerTrans == null) {
            return;
        }
        if(this.touchInput) {
            this.UpdateTouch();
        } else {
            this.UpdateMouse();
        }
        this.UpdateRows();
        this.UpdateWheel();
        this.prevHanlerPos = this.handlerTrans.localPosition.y;
        this.lastMouse = this.leaderboardButtonMgr.GetInputPos();
    }

    public virtual void UpdateWheel() {}

    public virtual void UpdateTouch() {
        this.UpdateMouse();
    }

    /// <summary>
    /// Outside a drag, inertia keeps moving the handler. A new drag starts only when input is
    /// present inside the drag area.
    /// </summary>
    public virtual void UpdateMouse() {
        if(this.dragCamera) {
            this.UpdateMouseDrag();
        } else {
            this.UpdateMouseDragInertia();
            if(this.leaderboardButtonMgr.GetInput() && this.CheckInputInDragArea()) {
                this.OnStartDrag();
            }
        }
    }

    /// <summary>
    /// Accepts a world x between 84 and 109 inclusive and a y between the two limit transforms.
    /// Without a HUD camera, every input counts as inside the area.
    /// </summary>
    public virtual bool CheckInputInDragArea() {
        bool inArea = false;
        if(GlobalObj.instance.currentHudCam) {
            Vector3 mousePos = GlobalObj.instance.currentHudCam.ScreenToWorldPoint(this.leaderboardButtonMgr.GetInputPos());
            inArea = !(mousePos.x < 84f);
            if(inArea) {
                inArea = !(mousePos.x > 109f);
            }
            if(inArea) {
                inArea = !(mousePos.y < this.listLowerLimit.position.y);
            }
            if(inArea) {
                inArea = !(mousePos.y > this.listUpperLimit.position.y);
            }
        } else {
            inArea = true;
        }
        return inArea;
    }

    public virtual void OnInputRelease() {}

    public virtual void OnShopItemSelect(GameObject go) {
        Debug.Log("OnShopItemSelect");
    }

    public virtual bool GetMouseDragInput() {
        return Input.GetMouseButton(0);
    }

    /// <summary>
    /// A frame with no vertical movement halves the smoothed speed, so 4 becomes 2 and then 1.
    /// Releasing the input ends the drag.
    /// </summary>
    public virtual void UpdateMouseDrag() {
        if(this.disableDrag) {
            return;
        }
        if(this.GetMouseDragInput()) {
            Vector2 deltaMouse = this.leaderboardButtonMgr.GetInputPos() - this.lastMouse;
            if(deltaMouse.y != 0) {
                this.UpdateDragPos(deltaMouse.y);
            } else {
                this.meanScrollSpeed = Mathf.Lerp(this.meanScrollSpeed, 0f, 0.5f);
            }
        } else {
            this.OnStopDrag();
        }
    }

    /// <summary>
    /// Reduces the speed toward zero by scrollSpeedSlowdown per second and clamps it so it never
    /// changes sign. For example, 0.3 with a slowdown of 0.15 stops after 2 s. The result,
    /// multiplied by scrollSpeedOnRelease, moves the handler through UpdateDragPosEx.
    /// </summary>
    public virtual void UpdateMouseDragInertia() {
        if(this.meanScrollSpeed > 0) {
            this.meanScrollSpeed -= Time.deltaTime * this.scrollSpeedSlowdown;
            if(this.meanScrollSpeed < 0) {
                this.meanScrollSpeed = 0;
            }
        } else {
            if(this.meanScrollSpeed < 0) {
                this.meanScrollSpeed += Time.deltaTime * this.scrollSpeedSlowdown;
                if(this.meanScrollSpeed > 0) {
                    this.meanScrollSpeed = 0;
                }
            }
        }
        this.UpdateDragPosEx(this.meanScrollSpeed * this.scrollSpeedOnRelease);
    }

    /// <summary>
    /// Stops a running MoveToSlot tween so it does not fight the drag. A ScrollToSlot tween is not
    /// stopped here, but disableDrag blocks dragging while it runs.
    /// </summary>
    public virtual void OnStartDrag() {
        this.dragCamera = true;
        this.draggedPixels = 0;
        iTween.StopByName(this.handlerGo, "MoveToSlot");
        this.startHandlePos = this.handlerTrans.localPosition.y;
        this.leaderboardButtonMgr.onSelectEnabled = true;
    }

    public virtual void OnStopDrag() {
        this.leaderboardButtonMgr.onSelectEnabled = true;
        this.dragCamera = false;
        this.disableButtonMgrUpdate = false;
    }

    /// <summary>
    /// Clamps the target to the range from 0 to SlotCount() - 2. Selection stays disabled until
    /// OnTweenComplete, which the tween calls by name on this object.
    /// </summary>
    public virtual void SetTargetSlot(int newSlot) {
        newSlot = Mathf.Clamp(newSlot, 0, this.SlotCount() - 2);
        float newSlotPos = this.GetSlotPos(newSlot);
        this.leaderboardButtonMgr.onSelectEnabled = false;
        iTween.MoveTo(this.handlerGo, new Hashtable() {
            {
                "y",
                newSlotPos
            }, {
                "easeType",
                "spring"
            }, {
                "name",
                "MoveToSlot"
            }, {
                "time",
                0.66f
            }, {
                "oncomplete",
                "OnTweenComplete"
            }, {
                "onCompleteTarget",
                this.gameObject
            }, {
                "islocal",
                true
            }
        });
    }

    /// <summary>
    /// Does not clamp the slot, so callers such as Scroll must pass a valid one. Dragging stays
    /// disabled until OnScrollComplete.
    /// </summary>
    public virtual void Scroll2Slot(int newSlot) {
        this.disableDrag = true;
        this.leaderboardButtonMgr.onSelectEnabled = false;
        float newSlotPos = this.GetSlotPos(newSlot);
        iTween.MoveTo(this.handlerGo, new Hashtable() {
            {
                "y",
                newSlotPos
            }, {
                "easeType",
                "spring"
            }, {
                "name",
                "ScrollToSlot"
            }, {
                "time",
                0.66f
            }, {
                "oncomplete",
                "OnScrollComplete"
            }, {
                "onCompleteTarget",
                this.gameObject
            }, {
                "islocal",
                true
            }
        });
    }

    /// <summary>
    /// For example, slot 3 with a row height of 1.15 gives 3.45.
    /// </summary>
    public virtual float GetSlotPos(int slot) {
        return (float)(slot * this.rowHeight);
    }

    /// <summary>
    /// Adds half a row before truncating, which rounds to the nearest slot. For example, (3.0 +
    /// 0.575) / 1.15 ≈ 3.11 gives slot 3. The result is clamped to the range from 0 to SlotCount().
    /// </summary>
    public virtual int Pos2Slot(float pos) {
        return Mathf.Clamp(UnityBuiltins.parseInt((pos + this.rowHeight * 0.5f) / this.rowHeight), 0, this.SlotCount());
    }

    public virtual int GetCurrentSlot() {
        return this.Pos2Slot(this.handlerTrans.localPosition.y);
    }

    public virtual void OnTweenComplete() {
        this.leaderboardButtonMgr.onSelectEnabled = true;
    }

    public virtual void OnScrollComplete() {
        this.disableDrag = false;
        this.leaderboardButtonMgr.onSelectEnabled = true;
    }

    /// <summary>
    /// Considers only rows that have an entry. On a tie, the lower index wins because the
    /// comparisons are strict. If no row has an entry, the previous indices stay as they were.
    /// </summary>
    public virtual void UpdateMinMaxRow() {
        int i = 0;
        float y;
        float minY = float.MaxValue;
        float maxY = float.MinValue;
        for(i = 0; i < this.rowData.Length; i++) {
            if(this.rowData[i].leaderboardEntry != null) {
                y = this.rowData[i].row.localPosition.y;
                if(y < minY) {
                    minY = y;
                    this.minRowIndex = i;
                }
                if(y > maxY) {
                    maxY = y;
                    this.maxRowIndex = i;
                }
            }
        }
    }

    /// <summary>
    /// Shifts every row by the handler's movement this frame, then recycles rows that cross fixed
    /// local y thresholds. When scrolling up, a row above the upper threshold moves one rowHeight
    /// below the lowest row and takes the next rowIndex. When scrolling down, a row below the lower
    /// threshold moves above the highest row and takes the previous rowIndex.
    /// </summary>
    public virtual void UpdateRows() {
        if(!this.leaderboardReady) {
            return;
        }
        float offsetDelta = this.handlerTrans.localPosition.y - this.prevHanlerPos;
        int j = 0;
        this.UpdateMinMaxRow();
        for(j = 0; j < this.rowData.Length; j++) {
            float movedY = this.rowData[j].row.localPosition.y + offsetDelta;
            Vector3 movedPos = this.rowData[j].row.localPosition;
            movedPos.y = movedY;
            this.rowData[j].row.localPosition = movedPos;
        }
        for(j = 0; j < this.rowData.Length; j++) {
            if(offsetDelta > 0) {
                if(this.rowData[j].row.localPosition.y > 2.167731f) {
                    if(this.minRowIndex >= 0) {
                        float belowY = this.rowData[this.minRowIndex].row.localPosition.y - this.rowHeight;
                        Vector3 belowPos = this.rowData[j].row.localPosition;
                        belowPos.y = belowY;
                        this.rowData[j].row.localPosition = belowPos;
                    }
                    this.RecomputeRow(this.rowData[j], this.rowData[this.minRowIndex].rowIndex + 1);
                    // The moved row becomes the new lowest row at once, so several rows crossing
                    // in one frame stack one after another.
                    this.minRowIndex = j;
                    continue;
                }
            }
            if(offsetDelta < 0) {
                if(this.rowData[j].row.localPosition.y < -8.693027f) {
                    if(this.maxRowIndex >= 0) {
                        float aboveY = this.rowData[this.maxRowIndex].row.localPosition.y + this.rowHeight;
                        Vector3 abovePos = this.rowData[j].row.localPosition;
                        abovePos.y = aboveY;
                        this.rowData[j].row.localPosition = abovePos;
                    }
                    this.RecomputeRow(this.rowData[j], this.rowData[this.maxRowIndex].rowIndex - 1);
                    this.maxRowIndex = j;
                }
            }
        }
    }

    /// <summary>
    /// Passes the new list index to the row's entry through SetIndex. A row without an entry gets
    /// only its rowIndex updated.
    /// </summary>
    public virtual void RecomputeRow(LeaderboardItemData rowData, int newRow) {
        rowData.rowIndex = newRow;
        LeaderboardEntry leaderboardEntry = rowData.leaderboardEntry;
        if(leaderboardEntry) {
            int entryIndex = newRow;
            leaderboardEntry.SetIndex(entryIndex);
        }
    }

    /// <summary>
    /// Converts pixels to list units as scroll / Screen.height × rowHeight / 200 × 768. For
    /// example, 100 px on a 768 px screen gives 0.575, and the default scrollSpeed of 2 doubles
    /// that to 1.15, one row. Because the pixel count is truncated, any frame moving 1 px or more
    /// passes the 0.046 threshold and drops the selection.
    /// </summary>
    public virtual void UpdateDragPos(float scroll) {
        this.draggedPixels += UnityBuiltins.parseInt(Mathf.Abs(scroll));
        if(this.draggedPixels > this.rowHeight * 0.04f) {
            this.UnselectButton();
        }
        scroll /= Screen.height;
        scroll *= this.rowHeight / 200.0f * 768;
        this.meanScrollSpeed = Mathf.Lerp(this.meanScrollSpeed, scroll, 0.5f);
        float yPos = this.handlerTrans.localPosition.y + scroll * this.scrollSpeed;
        Vector3 handlerPos = this.handlerTrans.localPosition;
        handlerPos.y = yPos;
        this.handlerTrans.localPosition = handlerPos;
        this.CheckDragLimits();
    }

    /// <summary>
    /// Uses the same conversion as UpdateDragPos but leaves the selection and the smoothed speed
    /// unchanged. Inertia uses this path.
    /// </summary>
    public virtual void UpdateDragPosEx(float scroll) {
        scroll /= Screen.height;
        scroll *= this.rowHeight / 200.0f * 768;
        float yPos = this.handlerTrans.localPosition.y + scroll * this.scrollSpeed;
        Vector3 handlerPos = this.handlerTrans.localPosition;
        handlerPos.y = yPos;
        this.handlerTrans.localPosition = handlerPos;
        this.CheckDragLimits();
    }

    /// <summary>
    /// Lets the handler go one eighth of a row past either bound (0.14375 with the default row
    /// height), then clamps it there.
    /// </summary>
    public virtual void CheckDragLimits() {
        float overshoot = this.rowHeight * 0.125f;
        if(this.handlerTrans.localPosition.y > this.maxHandlerHeight + overshoot) {
            float maxY = this.maxHandlerHeight + overshoot;
            Vector3 maxPos = this.handlerTrans.localPosition;
            maxPos.y = maxY;
            this.handlerTrans.localPosition = maxPos;
        }
        if(this.handlerTrans.localPosition.y < this.minHandlerHeight - overshoot) {
            float minY = this.minHandlerHeight - overshoot;
            Vector3 minPos = this.handlerTrans.localPosition;
            minPos.y = minY;
            this.handlerTrans.localPosition = minPos;
        }
    }

    /// <summary>
    /// Checks every frame until the mode changes. The row with the highest y gives the lowest
    /// visible rank, and the row with the lowest y gives the highest. It fetches again with 10
    /// extra ranks on each side when no range has been fetched or the visible ranks come within
    /// leaderboardUpdateThres of an edge. For example, visible ranks 20 to 26 against a fetched
    /// range of 15 to 30 with a margin of 5 fetch 10 to 36.
    /// </summary>
    public virtual IEnumerator UpdateEaRange() {
        UnityEngine.SocialPlatforms.IScore score = Leaderboard.GetEaScore(0);
        Leaderboard.ScoreDataOp scoreOp = new Leaderboard.ScoreDataOp();
        Leaderboard.ScoreDataOp userOp = new Leaderboard.ScoreDataOp();
        LeaderboardMgrState initState = this.state;
        int maxRowRank;
        int minRowRank;
        while(true) {
            this.UpdateMinMaxRow();
            minRowRank = (this.maxRowIndex < 0 ? -1 : Leaderboard.Index2Rank(this.rowData[this.maxRowIndex].rowIndex));
            maxRowRank = (this.minRowIndex < 0 ? -1 : Leaderboard.Index2Rank(this.rowData[this.minRowIndex].rowIndex));
            minRowRank = Mathf.Max(1, minRowRank);
            maxRowRank = Mathf.Min(Leaderboard.GetEaMaxRange(), maxRowRank);
            if(Leaderboard.GetEaMinRank() < 0 || Leaderboard.GetEaMaxRank() < 0 || minRowRank < Leaderboard.GetEaMinRank() + this.leaderboardUpdateThres || maxRowRank > Leaderboard.GetEaMaxRank() - this.leaderboardUpdateThres) {
                Debug.Log("Updating leaderboard: ");
                Debug.Log("minRowRank: " + minRowRank);
                Debug.Log("Leaderboard.GetEaMinRank(): " + Leaderboard.GetEaMinRank());
                Debug.Log("maxRowRank: " + maxRowRank);
                Debug.Log("Leaderboard.GetEaMaxRank(): " + Leaderboard.GetEaMaxRank());
                Leaderboard.UpdateEaLeaderboard(Mathf.Max((minRowRank - 10), 1), (maxRowRank + 10), scoreOp, this.state == LeaderboardMgrState.FRIENDS);
                // This wait ends once the state leaves STARTED, whereas DoStartLeaderboard waits
                // on IsReady and PENDING.
                while(scoreOp.state == Leaderboard.ScoreDataOp.State.STARTED) {
                    yield return null;
                    if(this.state != initState) {
                        yield break;
                    }
                }
                Debug.Log("Leaderboard updated");
                if(scoreOp.state == Leaderboard.ScoreDataOp.State.SUCCESS) {
                    this.OnEaLeaderboardUpdated();
                    // The name fetch runs separately with its own operation object, so the range
                    // loop does not wait for it.
                    this.StartCoroutine_Auto(this.DoUpdateUserNames(userOp, initState));
                }
                scoreOp.Reset();
            }
            yield return null;
            if(this.state != initState) {
                break;
            }
        }
    }

    /// <summary>
    /// On success it reapplies every row's index so the entries show the new names. The operation
    /// is reset at the end so UpdateEaRange can pass it in again.
    /// </summary>
    public virtual IEnumerator DoUpdateUserNames(Leaderboard.ScoreDataOp userOp, LeaderboardMgrState initState) {
        this.UpdateMinMaxRow();
        Leaderboard.UpdateEaUserIDs(userOp);
        while(userOp.state == Leaderboard.ScoreDataOp.State.PENDING) {
            yield return null;
            if(this.state != initState) {
                yield break;
            }
        }
        if(userOp.state == Leaderboard.ScoreDataOp.State.SUCCESS) {
            Debug.Log("DoUpdateUserNames Success");
            this.OnEaLeaderboardUpdated();
        } else {
            Debug.Log("DoUpdateUserNames Failed");
        }
        userOp.Reset();
    }

    /// <summary>
    /// Sends each row's current rowIndex to its entry again so the entry can show newly fetched
    /// data. Null slots and rows without an entry are skipped.
    /// </summary>
    public virtual void OnEaLeaderboardUpdated() {
        int i;
        if(!RuntimeServices.EqualityOperator(this.rowData, null)) {
            for(i = 0; i < this.rowData.Length; i++) {
                if(!RuntimeServices.EqualityOperator(this.rowData[i], null) && this.rowData[i].leaderboardEntry != null) {
                    this.rowData[i].leaderboardEntry.SetIndex(this.rowData[i].rowIndex);
                }
            }
        }
    }

    /// <summary>
    /// Only buttons tagged "ShopItemSelect" are affected, and each is active only while its world y
    /// maps to slot 0.
    /// </summary>
    public virtual void UpdateButtonActiveState() {
        int i = 0;
        int slotPos;
        for(i = 0; i < this.leaderboardButtonMgr.buttonCount; i++) {
            if(this.leaderboardButtonMgr.buttonData[i].buttonTag == "ShopItemSelect") {
                slotPos = this.Pos2Slot(this.leaderboardButtonMgr.buttonData[i].transform.position.y);
                this.leaderboardButtonMgr.buttonData[i].buttonActive = slotPos == 0;
            }
        }
    }

    /// <summary>
    /// Also pauses the button manager's update until OnStopDrag resets the flag.
    /// </summary>
    public virtual void UnselectButton() {
        this.leaderboardButtonMgr.UnselectButton();
        this.disableButtonMgrUpdate = true;
    }

    /// <summary>
    /// A negative param moves one slot forward, up to SlotCount() - 2, and any other value moves
    /// one slot back, down to 0. For example, slot 0 with param -1 tweens to slot 1 at y 1.15.
    /// </summary>
    public virtual void Scroll(int param) {
        this.slot = this.Pos2Slot(this.handlerTrans.localPosition.y);
        if(param < 0) {
            if(this.slot < this.SlotCount() - 2) {
                this.slot += 1;
            }
            this.Scroll2Slot(this.slot);
        } else {
            if(this.slot > 0) {
                this.slot -= 1;
            }
            this.Scroll2Slot(this.slot);
        }
    }

    public virtual void Main() {}
}
