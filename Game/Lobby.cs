/*
 * Runs the lobby screen shown before a level: it finds six child elements by path, records each
 * one's rest scale, builds one to three booster slot buttons from the profile's Restraint
 * improvement, then shrinks every element to zero and pops them back in one after another.
 * lobbyState moves NONE → IN → READY → OUT → NONE, and the coroutines check it again after each
 * wait so that a newer transition cancels an older one. Button callbacks return early while
 * lobbyActive is false, which is the case while the shop is open. Leaving by back or start fades
 * out and destroys the lobby, while opening the shop fades out but keeps it for OnBackFromShop.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class Lobby : MonoBehaviour {
    /// <summary>
    /// Set by each Awake, so it refers to the lobby that woke last; OnBooster routes through it.
    /// </summary>
    [System.NonSerialized]
    public static Lobby instance = null;

    // Lobby Element Transforms -- [0]~[2] Booster Slot 01 ~ 03, [3] Start Hint, [4] Tap Here Button, [5] Start Text

    [System.NonSerialized]
    public static string[] lobbyElementName = { "Booster_Slot_Root/Booster_Slot_01",
                                                "Booster_Slot_Root/Booster_Slot_02",
                                                "Booster_Slot_Root/Booster_Slot_03",
                                                "SelectBoosters",
                                                "TapHere",
                                                "TapHere/Start_Text" };

    /// <summary>
    /// Cached transform; InitTexts searches for element paths under it.
    /// </summary>
    private Transform trans;
    [HideInInspector]
    public bool lobbyEnd = false;

    /// <summary>
    /// Index order follows lobbyElementName; an entry stays null when its path is not found.
    /// </summary>
    private Transform[] lobbyElementTrans = new Transform[6];
    private Vector3[] lobbyElementPos = new Vector3[6];
    /// <summary>
    /// Rest scale of each element, captured in Init before the elements are shrunk to zero; FadeIn
    /// and OnSpreadIn tween back to these values.
    /// </summary>
    private Vector3[] lobbyElementScale = new Vector3[6];

    /// <summary>
    /// Two text helpers, filled by InitTexts with the same index as textTypeElement.
    /// </summary>
    private ShopTextData[] textData = new ShopTextData[2];

    /// <summary>
    /// Each entry is cast to int and used as an index into lobbyElementName, and the four arrays
    /// below are read with the same index i, so all five must keep the same length and order.
    /// </summary>
    [System.NonSerialized]
    public static LobbyElement[] textTypeElement = { LobbyElement.SELECT_BOOSTER, LobbyElement.TAP_HERE_TEXT };
    [System.NonSerialized]
    public static float[] textTypeSize = { 13.5f, 9f }; // the width box size for a text
    [System.NonSerialized]
    public static float[] textFontSize = { 0.2f, 0.19f };
    [System.NonSerialized]
    public static int[] multiLineCount = { 0, 0 };
    [System.NonSerialized]
    public static string[] textMsg = { "#LOBBY_SELECT_BOOSTERS", "#LOBBY_TAP" };

    /// <summary>
    /// Moves NONE → IN (StartFadeIn) → READY (StartReady) → OUT (StartFadeOut) → NONE; Update only
    /// acts in READY.
    /// </summary>
    public LobbyState lobbyState = LobbyState.NONE;

    // Slot -> Element
    [System.NonSerialized]
    public static int[] g_slot_01 = { 1 };
    [System.NonSerialized]
    public static int[] g_slot_02 = { 0, 2 };
    [System.NonSerialized]
    public static int[] g_slot_03 = { 0, 1, 2 };

    /// <summary>
    /// Found or added in InitButtonMgr; it updates the lobby buttons each ready frame while the
    /// shop is closed.
    /// </summary>
    private LobbyButtonMgr buttonMgr;
    /// <summary>
    /// Parallel with boosterSlotButtonMgr, one entry per slot actually created; both are rebuilt by
    /// InitBoosterSlots and nulled by DestroyBoosterSlotButtonMgr.
    /// </summary>
    private LobbyBoosterButton[] boosterSlot;
    private LobbyBoosterButtonMgr[] boosterSlotButtonMgr;

    /// <summary>
    /// A created slot with index b gets lobbyTag[b] as its tag, and OnSpreadOut and OnSpreadIn
    /// compare buttonTag against lobbyTag[slot] so that the slot's own button is left alone.
    /// </summary>
    [System.NonSerialized]
    public static string[] lobbyTag = { "Booster_01", "Booster_02", "Booster_03", "Start" };

    // list of buttons that needs to be updated
    private ButtonEx[] lobbyButton = new ButtonEx[4];
    /// <summary>
    /// Maps each lobbyButton index to the element that InitButtons searches under and whose rest
    /// scale OnSpreadIn restores.
    /// </summary>
    [System.NonSerialized]
    public static LobbyElement[] lobbyButtonIndex = { LobbyElement.BOOSTER_SLOT_01, 
                                                      LobbyElement.BOOSTER_SLOT_02,
                                                      LobbyElement.BOOSTER_SLOT_03,
                                                      LobbyElement.TAP_HERE_BUTTON };

    public float fadeTime = 0.15f;  // time between objects popping out
    /// <summary>
    /// Length of each scale tween. With the defaults, six elements started 0.15 s apart give the
    /// last tween a start at 0.75 s and an end at 0.75 + 0.5 = 1.25 s; FadeOut's closing wait of
    /// 0.5 − 0.15 = 0.35 s after the loop's 0.9 s covers exactly that.
    /// </summary>
    public float fadeInSpeed = 0.5f;


    private int boosterCount = 0;

    /// <summary>
    /// One flag per booster slot, set by OnSpreadOut and cleared by OnSpreadIn; StartFadeOut
    /// collapses any slot still flagged.
    /// </summary>
    private bool[] spreadOut = new bool[3];
    /// <summary>
    /// Cleared by ShowLobby(false) when the shop opens and set again by ShowLobby(true).
    /// </summary>
    public bool lobbyActive = true; // whether the lobby is active
    public virtual void Awake () {       
        instance = this;
    }

	// Use this for initialization
    public virtual void Start () {
        Init();
	}

    // Hide general interface buttons
    public virtual void OnDestroy() {
        // Skipped when no GlobalObj instance exists.
        if (GlobalObj.instance != null) {
            GlobalObj.instance.ShowBackButton(false);
        }
    }

    public virtual void Init()
    {
        Profile p = SaveData.instance.CurrentProfile();
        GlobalObj.instance.DisableBackButton(false);

        // Clear up settings
        lobbyEnd = false;
        for (int i = 0; i < spreadOut.Length; ++i) {
            spreadOut[i] = false;
        }

        // Refreshes the profile's booster selection from GlobalObj's disabled-booster list before
        // InitBoosterSlots reads selectedBooster.
        SaveData.instance.CurrentProfile().SelectBoosters(GlobalObj.instance.GetDisableBoosters());

        // Get Transforms
        trans = transform;
        // Position and scale are stored before the zero-scale loop below; with the order reversed,
        // FadeIn would tween every element back to zero.
        for (int i = 0; i < 6; ++i) {
            lobbyElementTrans[i] = trans.Find(lobbyElementName[i]);
            if (lobbyElementTrans[i] != null) {
                lobbyElementPos[i] = lobbyElementTrans[i].localPosition;
                lobbyElementScale[i] = lobbyElementTrans[i].localScale;
            }
        }

        // Order matters: the booster slots fill their lobbyButton entries first, so InitButtons
        // only looks up the rest, and InitButtonsHighlight needs lobbyButton[3] from InitButtons.
        InitBoosterSlots();
        InitButtonMgr();
        InitButtons();
        InitButtonsHighlight();
        InitTexts();

        // Make all elements disapear
        for (int i = 0; i < 6; ++i) {
            // Booster slots are parented under these elements, so they disappear along with them.
            if (lobbyElementTrans[i] != null) {
                lobbyElementTrans[i].localScale = new Vector3(0, 0, 0);
            }
        }

        // The buttons only start updating once this coroutine reaches StartReady.
        StartCoroutine(StartFadeIn());

        GlobalObj.instance.ShowBackButton(true);

        GlobalObj.instance.SetNewMusic("Vikings_loop_Endmusic", true, 1.5f);
    }

    /// <summary>
    /// Each manager lives on the same instantiated GameObject as its LobbyBoosterButton, so
    /// destroying it removes the slot button as well; both arrays are then nulled for the next
    /// InitBoosterSlots.
    /// </summary>
    public virtual void DestroyBoosterSlotButtonMgr() {
        if (boosterSlotButtonMgr != null) {
            for (int i = 0; i < boosterSlotButtonMgr.Length; ++i) {
                // Unity's overloaded bool test also skips managers whose object has already been
                // destroyed.
                if (boosterSlotButtonMgr[i]) {
                    Destroy(boosterSlotButtonMgr[i].gameObject);
                }
            }
            boosterSlotButtonMgr = null;
            boosterSlot = null;
        }
    }

    public virtual void InitBoosterSlots() {
        DestroyBoosterSlotButtonMgr();

        Profile p = SaveData.instance.CurrentProfile();

        int[] slotIndices = null;
        int improvementLevel = p.GetImprovement ((int)Profile.Improvement.Restraint);
        // The Restraint level chooses the layout: level 0 uses g_slot_01 = {1}, one slot on the
        // second slot element; level 1 uses {0, 2}, the two outer elements; level 2 or more uses
        // {0, 1, 2}.
        if (improvementLevel == 0) {
            slotIndices = g_slot_01;
        }
        else if (improvementLevel == 1) {
            slotIndices = g_slot_02;
        }
        else {
            slotIndices = g_slot_03;
        }

        boosterSlot = new LobbyBoosterButton[slotIndices.Length];
        boosterSlotButtonMgr = new LobbyBoosterButtonMgr[slotIndices.Length];

        // b counts the slots actually created and serves as the selectedBooster index, the tag
        // index and the array position, while i only picks the element to attach to; a failed
        // Instantiate leaves b unchanged.
        int b = 0;

        for (int i = 0; i < slotIndices.Length; ++i) {
            int schemaIndex = (int)LobbyElement.BOOSTER_SLOT_01 + slotIndices[i];
            GameObject boosterSlotGO = (GameObject)Instantiate(GlobalObj.instance.boosterSlotPrefab);
            if (boosterSlotGO) {
                boosterSlotGO.name = "Slot" + b;
                boosterSlot[b] = (LobbyBoosterButton)boosterSlotGO.GetComponent(typeof(LobbyBoosterButton));
                if (boosterSlot[b] != null) {
                    // A counter of 0 is passed, so LobbyBoosterButton.Init removes the slot's
                    // count text.
                    boosterSlot[b].Init(lobbyElementTrans[schemaIndex], (int)p.selectedBooster[b], 0, (ButtonExMgr)buttonMgr, lobbyTag[b], BoosterIconAdjust.BoosterPlacement.OnLobby);
                    boosterSlot[b].buttonActive = true;
                    // Registering the slot here makes EnableButtons, OnSpreadOut and OnSpreadIn
                    // treat it like the other lobby buttons.
                    lobbyButton[(int)LobbyElement.BOOSTER_SLOT_01 + b] = boosterSlot[b];

                    boosterSlotButtonMgr[b] = boosterSlotGO.GetComponent(typeof(LobbyBoosterButtonMgr)) as LobbyBoosterButtonMgr;
                    if (boosterSlotButtonMgr[b] == null) {
                        // Added when the prefab has no manager of its own.
                        boosterSlotButtonMgr[b] = boosterSlotGO.AddComponent(typeof(LobbyBoosterButtonMgr)) as LobbyBoosterButtonMgr;
                    }
                    boosterSlotButtonMgr[b].Init(b);

                    boosterSlotButtonMgr[b].SetupBoosterButton();
                }

                ++b;
            }
        }
    }

    public virtual void InitButtonMgr() {
        if (buttonMgr == null) {
            buttonMgr = gameObject.GetComponent(typeof(LobbyButtonMgr)) as LobbyButtonMgr;
            if (buttonMgr == null) {
                buttonMgr = gameObject.AddComponent(typeof(LobbyButtonMgr)) as LobbyButtonMgr;
            }
        }
    }

    public virtual void InitButtons () {
        // Initialize Buttons
        for (int i = 0; i < 4; ++i) {
            if (lobbyButton[i] == null) {   // booster slots should have been initialized
                Transform elem = lobbyElementTrans[(int)lobbyButtonIndex[i]];
                if (elem != null && elem.gameObject != null) {
                    // Entries that are not found stay null, and every later loop over lobbyButton
                    // skips null entries.
                    lobbyButton[i] = elem.gameObject.GetComponentInChildren(typeof(ButtonEx)) as ButtonEx;
                    if (lobbyButton[i] != null) {
                        lobbyButton[i].SetButtonMgr(buttonMgr);
                        // Stays inactive until StartReady calls EnableButtons(true).
                        lobbyButton[i].buttonActive = false;
                    }
                }
            }
        }
    }

    public virtual void InitButtonsHighlight() {
        // Highlight start button
        if (lobbyButton[3] != null) {
            GlobalObj.instance.HighlightGO(lobbyButton[3].gameObject);
            lobbyButton[3].blinking = true;
        }
    }

    public virtual void EnableButtons(bool b)
    {
        for (int i = 0; i < 4; ++i) {
            if (lobbyButton[i] != null) {
                lobbyButton[i].buttonActive = b;
            }
        }
    }

    public virtual void SetupBoosterButtons () {
        // Requires InitBoosterSlots to have run; the array is null after
        // DestroyBoosterSlotButtonMgr.
        for (int i = 0; i < boosterSlotButtonMgr.Length; ++i) {
            boosterSlotButtonMgr[i].SetupBoosterButton();
        }
    }

    // ==== BUTTON CALLBACKS ======

    public virtual void OnShop () {
        if (!lobbyActive) return;   // ignore if not in control (for example, showing new booster)

        GlobalObj.instance.ShowBackButton(false);

        ShowLobby (false);
        // ShowLobby(false) has already cleared lobbyActive, so lobby input is ignored until
        // OnBackFromShop shows the lobby again.
        GlobalObj.instance.OnShopHit (ShopType.LOBBY_SHOP, ShopMode.BOOSTER_MODE);
    }

    public virtual void OnBooster (int slot) {
        if (!lobbyActive) return;
        
        // slot is the created-slot index b from InitBoosterSlots, not the element offset.
        LobbyBoosterButtonMgr sbm = boosterSlotButtonMgr[slot];

        // [ONLY] if selected booster is out of supply, does get to go shop.
        if (sbm != null && sbm.buttonCount <= 1) {
            instance.OnShop();
        }
    }

    public virtual void OnBoosterSelected (int slot, string boosterName) {
        if (!lobbyActive) return;
        Profile p = SaveData.instance.CurrentProfile();

        // Update icon, crystalCode
        int boosterIndex = ConstData.instance.FindBooster(boosterName);

        // Any negative result from FindBooster is treated as no booster for this slot.
        if (boosterIndex >= 0) {    // If a booster is selected this time
            p.selectedBooster[slot] = (Profile.Booster)boosterIndex;
            boosterSlot[slot].SetIcon(boosterIndex, BoosterIconAdjust.BoosterPlacement.OnLobby);
        }
        else {  // if no booster is selected this time
            p.selectedBooster[slot] = Profile.Booster.NONE; // NONE = 10
            boosterSlot[slot].SetIcon(10, BoosterIconAdjust.BoosterPlacement.OnLobby);  // None = 10 here!
        }

        // Every time a selection changes, all other slots are set dirty.
        for (int i = 0; i < boosterSlotButtonMgr.Length; ++i) {
            if (i != slot) {
                boosterSlotButtonMgr[i].SetDirty();
            }
        }
    }

    public virtual void InitTexts () {
        // Create objects for texts
        for (int i = 0; i < 2; ++i) {
            // textTypeElement supplies the element index, so by the element order i = 0 finds
            // SelectBoosters and i = 1 finds TapHere/Start_Text.
            Transform elem = trans.Find(lobbyElementName[(int)textTypeElement[i]]);
            if (elem != null) {
                // A missing element leaves textData[i] null.
                textData[i] = new ShopTextData(elem, textTypeSize[i], textFontSize[i], multiLineCount[i]);
                textData[i].SetText(LocMgr.GetText(textMsg[i]));
            }
        }
    }

	// Update is called once per frame
	public virtual void Update () {
        if (!lobbyActive) return;
        // Per-frame button updates run only after the fade-in has finished and while the lobby is
        // shown.
        if (lobbyState == LobbyState.READY) {
            UpdateLobbyReady();
        }
	}

    /// <summary>
    /// Does nothing if a fade-in is already running; spread is re-enabled on every slot before the
    /// elements pop in.
    /// </summary>
    public virtual IEnumerator StartFadeIn() {
        if (lobbyState != LobbyState.IN) {
            lobbyState = LobbyState.IN;

            for (int i = 0; i < boosterSlotButtonMgr.Length; ++i) {
                boosterSlotButtonMgr[i].disabledSpread = false;
            }
            yield return StartCoroutine(FadeIn(new LobbyElement[] { LobbyElement.SELECT_BOOSTER, 
                                                                    LobbyElement.BOOSTER_SLOT_01,
                                                                    LobbyElement.BOOSTER_SLOT_02,
                                                                    LobbyElement.BOOSTER_SLOT_03,
                                                                    LobbyElement.TAP_HERE_BUTTON,
                                                                    LobbyElement.TAP_HERE_TEXT }));

            // If ShowLobby or OnBack changed the state during the fade, StartReady is skipped so
            // that the newer transition wins.
            if (lobbyState != LobbyState.IN) yield break;

            StartReady();
        }
    }

    public virtual IEnumerator FadeIn(LobbyElement[] element) {
        // Captured so that the loop stops as soon as another transition changes lobbyState.
        LobbyState currentState = lobbyState;

        for (int i = 0; i < element.Length; ++i) {
            if (lobbyElementTrans[i] != null) {
                // Stopping any running tween first keeps a half-finished fade-out from fighting
                // this scale-up.
                iTween.Stop(lobbyElementTrans[i].gameObject);
                iTween.ScaleTo(lobbyElementTrans[i].gameObject, new Hashtable() { { "x", lobbyElementScale[i].x }, 
                                                                                  { "y", lobbyElementScale[i].y }, 
                                                                                  { "z", lobbyElementScale[i].z },
                                                                                  { "easeType", "spring"},
                                                                                  { "time", fadeInSpeed }
                });
            }
            // Stagger between elements: with fadeTime 0.15 the sixth element starts 0.75 s after
            // the first.
            yield return new WaitForSeconds(fadeTime);
            if (lobbyState != currentState) yield break;
        }
    }

    public virtual void OnBack () {
        if (!lobbyActive) return;
        lobbyEnd = true;

        if (GlobalObj.instance.IsEndlessAssault()) {
            GlobalObj.instance.EndEndlessAssault();
        }
        GlobalObj.instance.backPushed = true;
        GlobalObj.instance.ShowBackButton(false);

        if (GlobalObj.instance != null) {
            GlobalObj.instance.DestroyShopShortcut();
        }

        // Buttons are switched off before the fade so that no callback fires while the lobby is
        // leaving.
        EnableButtons(false);

        GlobalObj.instance.ShowTitleBar(true);

        // true means the lobby is destroyed once the fade-out completes.
        StartCoroutine(StartFadeOut(true));
    }

    public virtual IEnumerator StartFadeOut(bool destroyAtEnd) {
        // Does nothing if a fade-out is already running.
        if (lobbyState != LobbyState.OUT) {
            lobbyState = LobbyState.OUT;

            // Spread In any spread elements before fading out
            for (int i = 0; i < spreadOut.Length; ++i) {
                // Each slot still flagged as spread is told to spread in before the scale-out, so
                // the fade-out starts from the normal layout.
                if (spreadOut[i] && boosterSlotButtonMgr[i] != null) {
                    boosterSlotButtonMgr[i].StartSpreadIn();
                    OnSpreadIn(i);
                }
            }

            yield return StartCoroutine(FadeOut(new LobbyElement[] { LobbyElement.SELECT_BOOSTER, 
                                                                    LobbyElement.BOOSTER_SLOT_01,
                                                                    LobbyElement.BOOSTER_SLOT_02,
                                                                    LobbyElement.BOOSTER_SLOT_03,
                                                                    LobbyElement.TAP_HERE_BUTTON,
                                                                    LobbyElement.TAP_HERE_TEXT }));
            // Stops here if ShowLobby(true) started a fade-in in the meantime; otherwise the state
            // returns to NONE.
            if (lobbyState != LobbyState.OUT) yield break;
            lobbyState = LobbyState.NONE;
            // OnBack and OnStart pass true; the shop path passes false so that the lobby remains
            // for OnBackFromShop.
            if (destroyAtEnd && GlobalObj.instance != null) {
                GlobalObj.instance.DestroyLobby();
            }
        }
    }

    public virtual IEnumerator FadeOut(LobbyElement[] element) {
        LobbyState currentState = lobbyState;
        for (int i = 0; i < element.Length; ++i) {
            // Requires all six element transforms to exist.
            iTween.Stop(lobbyElementTrans[i].gameObject);
            iTween.ScaleTo(lobbyElementTrans[i].gameObject, new Hashtable() { { "x", 0 }, 
                                                                              { "y", 0 }, 
                                                                              { "z", 0 },
                                                                              { "easeType", "easeInBack"},
                                                                              { "time", fadeInSpeed }
            });
            yield return new WaitForSeconds(fadeTime);
            if (lobbyState != currentState) yield break;
        }
        // extra waiting time
        yield return new WaitForSeconds(fadeInSpeed - fadeTime);
    }

    /// <summary>
    /// Only the first call after another state takes effect: it turns on every lobby button and the
    /// shop shortcut.
    /// </summary>
    public virtual void StartReady() {
        if (lobbyState != LobbyState.READY) {
            ShowAds();
            lobbyState = LobbyState.READY;
            // Activate Buttons
            EnableButtons(true);

            ShowShopShortcut(true);
        }
    }

    public virtual void ShowShopShortcut(bool b) {
        // moved to outside so we can access with destroyed lobby.
        GlobalObj.instance.InitializeShopShortcut("LoobyShopShortcut");
        GlobalObj.instance.ShowShopShortcut(b);
    }

    public virtual void UpdateLobbyReady() {
        // Lobby buttons pause while the shop is open, but the booster slot managers are updated on
        // every ready frame.
        if (!GlobalObj.instance.GetShopActive()) {
            buttonMgr.UpdateButtons(Time.deltaTime);
        }

        for (int i = 0; i < boosterSlotButtonMgr.Length; ++i) {
            boosterSlotButtonMgr[i].UpdateButtons(Time.deltaTime);
        }
    }

    public virtual void OnStart () {
        if (!lobbyActive) return;

        // Run Away Baby !
        GlobalObj.instance.StopMusic(1.0f); 

        lobbyEnd = true;

        GlobalObj.instance.ShowBackButton(false);

        if (GlobalObj.instance != null) {
            GlobalObj.instance.DestroyShopShortcut();
        }

        EnableButtons(false);

        GlobalObj.instance.FadeinLoading();
        GlobalObj.instance.ShowTitleBar(true);
        
        // As with OnBack, the lobby is destroyed once the fade-out completes.
        StartCoroutine(StartFadeOut(true));

        Profile p = SaveData.instance.CurrentProfile();
        // Logs one OnSelectBooster event per filled slot and skips NONE; for example, selections
        // {A, NONE, B} log two events.
        for (int i = 0; i < p.selectedBooster.Length; ++i) {
            if (p.selectedBooster[i] != Profile.Booster.NONE) {
                Dictionary<string, string> VarDictionary = new Dictionary<string, string>();
                Profile.Booster Type = p.selectedBooster[i];
                VarDictionary.Add ("Type", Type.ToString ());
                GenericEvent.LogEvent("OnSelectBooster", VarDictionary);
            }
        }
        // Reports the level start under GlobalObj's event name.
        Umeng.GA.StartLevel (GlobalObj.instance.EventName ());
    }

    public virtual void OnSpreadOut(int slot) {
        if (!lobbyActive) return;
        // StartFadeOut reads this flag to collapse the slot when the lobby exits.
        spreadOut[slot] = true;

        // only tap here button expected
        for (int i = 0; i < lobbyButton.Length; ++i) {
            // Every other button, including the start button and the other slots, is disabled and
            // shrunk; only the tapped slot, which carries lobbyTag[slot], stays.
            if (lobbyButton[i] != null && lobbyButton[i].buttonTag != lobbyTag[slot]) {
                lobbyButton[i].buttonActive = false;
                iTween.Stop(lobbyButton[i].gameObject);
                iTween.ScaleTo(lobbyButton[i].gameObject, new Hashtable() { { "x", 0 }, 
                                                                            { "y", 0 }, 
                                                                            { "z", 0 },
                                                                            { "easeType", "easeInBack"},
                                                                            { "time", fadeInSpeed }
                });
            }
        }

        // make the header disappear
        iTween.Stop(lobbyElementTrans[3].gameObject);
        // Element 3 is the SelectBoosters header in lobbyElementName.
        iTween.ScaleTo(lobbyElementTrans[3].gameObject, new Hashtable() { { "x", 0 }, 
                                                                          { "y", 0 }, 
                                                                          { "z", 0 },
                                                                          { "easeType", "easeInBack"},
                                                                          { "time", fadeInSpeed }
        });

        // if there is a booster in one of the spread buttons.  close all the other buttons
        for (int i = 0; i < boosterSlotButtonMgr.Length; ++i) {
            if (i != slot) {
                // Keeps a second slot from spreading while this one is open.
                boosterSlotButtonMgr[i].disabledSpread = true;
            }
        }
    }

    public virtual void OnSpreadIn (int slot) {
        if (!lobbyActive) return;
        spreadOut[slot] = false;

        for (int i = 0; i < lobbyButton.Length; ++i) {
            // Restores each other button to its recorded rest scale through lobbyButtonIndex,
            // reversing OnSpreadOut.
            if (lobbyButton[i] != null && lobbyButton[i].buttonTag != lobbyTag[slot]) {
                lobbyButton[i].buttonActive = true;
                iTween.Stop(lobbyButton[i].gameObject);
                iTween.ScaleTo(lobbyButton[i].gameObject, new Hashtable() { { "x", lobbyElementScale[(int)lobbyButtonIndex[i]].x }, 
                                                                            { "y", lobbyElementScale[(int)lobbyButtonIndex[i]].y }, 
                                                                            { "z", lobbyElementScale[(int)lobbyButtonIndex[i]].z },
                                                                            { "easeType", "spring"},
                                                                            { "time", fadeInSpeed }
                });
            }
        }

        // make the header reappear
        iTween.Stop(lobbyElementTrans[3].gameObject);
        iTween.ScaleTo(lobbyElementTrans[3].gameObject, new Hashtable() { { "x", lobbyElementScale[3].x }, 
                                                                          { "y", lobbyElementScale[3].y }, 
                                                                          { "z", lobbyElementScale[3].z },
                                                                          { "easeType", "spring"},
                                                                          { "time", fadeInSpeed }
        });

        // currently selected booster, reactivate all spread buttons
        for (int i = 0; i < boosterSlotButtonMgr.Length; ++i) {
            boosterSlotButtonMgr[i].disabledSpread = false;
        }
    }

    public virtual void ShowLobby(bool b) {
        // Acts only on a real change, so repeated calls do not restart the fades.
        if (b != lobbyActive) {
            lobbyActive = b;

            // DIRECTLY show up or fade out
            if (lobbyActive) {
                // Reset all elements to its normal size
                for (int i = 0; i < boosterSlot.Length; ++i) {
                    // OnSpreadOut may have tweened the slots to zero, and FadeIn only rescales
                    // their parent elements, so the slots are reset to full size here.
                    boosterSlot[i].transform.localScale = Vector3.one;
                }
                StartCoroutine(StartFadeIn());
            }
            else { 
                // false keeps the lobby object alive while the shop is shown.
                StartCoroutine(StartFadeOut(false));
            }
        }
    }

    public virtual void OnBackFromShop() {
        // The selection is refreshed against the disabled boosters before the slots are rebuilt
        // from the profile.
        SaveData.instance.CurrentProfile().SelectBoosters(GlobalObj.instance.GetDisableBoosters());

        // Also update boosters
        Profile p = SaveData.instance.CurrentProfile();
        // The Restraint level is read again, so the number of slots can differ from before.
        InitBoosterSlots(); // Maybe updated configuration.

        GlobalObj.instance.ShowBackButton(true);
        GlobalObj.instance.ShowBriefingPlanks();

        // lobbyActive is still false from OnShop, so this call takes effect and fades the lobby
        // back in.
        ShowLobby (true);
        ShowShopShortcut (true);
    }

    public virtual void ShowAds() {
    }
}
