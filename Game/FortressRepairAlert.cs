/*
 * Shows a warning that grows and reddens as the fortress door loses HP, and turns a tap on it into
 * a repair offer, paid with coins or an in-app purchase, while time is paused. Each frame Update
 * rescales and recolours the warning from the door HP, then CheckToggle reports a finished tap.
 * That tap leads OnFortressRepairWarningHit to pause time and open the combined coin/IAP dialog
 * built in RequestGoldAndIAP. Dialog choices return through DoGoldIap (or
 * DoPurchaseBooster/DoIapBooster for the single-option dialogs), and those paths finish in
 * OnFortressRepairEnd, which unpauses and resets state to READY. The warning animation is tracked
 * by warningState plus a sequence counter, so a delayed hide can tell whether it has been
 * superseded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class FortressRepairAlert : ButtonExMgr
{

    public GameObject freeFortressRepairPrefab;
    public GameObject buyFortressRepairPrefab_AS;
    public GameObject buyFortressRepairPrefab_HG;
    public GameObject buyGoldPrefab;
    public GameObject hgPrefab;

    /// <summary>
    /// True while a press that CheckToggle accepted is still held; the tap is reported on the frame
    /// input stops with this still true.
    /// </summary>
    private bool pressed = false;
    private Animation anim;
    private Transform warningTrans;
    private bool repairEnabled = true;
    /// <summary>
    /// Fraction of door HP lost at which the warning appears.
    /// </summary>
    public GameVersionFloat warningMinFactor = new GameVersionFloat(.25f);
    /// <summary>
    /// Fraction of door HP lost at which scale and colour reach their maximum.
    /// </summary>
    public GameVersionFloat warningMaxFactor = new GameVersionFloat(.9f);
    /// <summary>
    /// x is the warning scale at warningMinFactor, y the scale at warningMaxFactor.
    /// </summary>
    public Vector2 alertScale = new Vector2(.5f, 1f);
    public Color alertMinColor = new Color(1f, 1f, 0f, 1f);
    public Color alertMaxColor = new Color(1f, 0f, 0f, 1f);
    private Renderer warningRender;
    public FortressRepairAlertState state = FortressRepairAlertState.READY;
    /// <summary>
    /// Starts at -1 so the first UpdateSizeAndMaterial sees a change for any real HP value.
    /// </summary>
    private int lastHP = -1;
    private WarningState warningState = WarningState.WARNING_OFF;
    /// <summary>
    /// Bumped on every real warning state change; DelayedDisableWarning compares it to learn
    /// whether the state moved during its wait.
    /// </summary>
    private int warningSequenceNumber;
    public float minCoolDownTime = 3f;
    /// <summary>
    /// One entry per DialogTextType, rebuilt from the open dialog's children each time a dialog is
    /// filled.
    /// </summary>
    private ShopTextData[] textData = new ShopTextData[(int)DialogTextType.COUNT];
    /// <summary>
    /// These four arrays are parallel and indexed by DialogTextType: child path under the dialog,
    /// text area size, font size and line count.
    /// </summary>
    static public string[] textTypeElement = { "Dialog", "Current_Coins/Price_Text", "Dialog_02", "Accept/Price_Text", "Accept_02/Price_Text" };
    static public float[] textTypeSize = { 15f, 4.1f, 12f, 6.7f, 6.7f };
    static public float[] textFontSize = { .4f, .3f, .3f, .3f, .3f };
    static public int[] multiLineCount = { 1, 1, 1, 1, 1 };
    private HighlightMesh highlight;
    private GameObject dialog;

    public enum DialogTextType
    {
        DIALOG,
        CURRENT_GOLD,
        DIALOG_02,
        ACCEPT,
        ACCEPT_02,
        COUNT,
    };

    public enum FortressRepairAlertState
    {
        READY,
        PRESSED,
        COUNT,
    }

    public enum WarningState
    {
        WARNING_OFF,
        WARNING_IN,
        WARNING_OUT,
    }

    GameObject GetBuyGoldFortressRepair() { return buyGoldPrefab; }
    GameObject GetBuyFortressRepair() { return buyFortressRepairPrefab_HG; }

    /// <summary>
    /// Disabling hides the warning at once, but enabling does not show it again until the door HP
    /// next changes, since UpdateSizeAndMaterial only acts on a change.
    /// </summary>
    virtual public void SetEnabled(bool b)
    {
        repairEnabled = b;

        if (!repairEnabled) {
            HideWarning();
        }
    }

    virtual public void Init()
    {
        InitWarning();
    }

	// Use this for initialization
	virtual public void Start()
    {
        // Takes the first Animation and Renderer found on this object or its children.
        anim = gameObject.GetComponentInChildren(typeof(Animation)) as Animation;
        warningRender = gameObject.GetComponentInChildren(typeof(Renderer)) as Renderer;
        warningTrans = transform.Find("Warning");

        // The warning starts invisible until ShowWarning enables the renderer.
        if (warningRender)
            warningRender.enabled = false;
	}

	// Update is called once per frame
    virtual public void Update()
    {
        // Size and visibility are refreshed first, so IsWarning in CheckToggle reflects the
        // current HP.
        UpdateSizeAndMaterial();
        if (CheckToggle()) {
            OnFortressRepairWarningHit();
        }
    }

    virtual public void UpdateSizeAndMaterial()
    {
        if (Fortress.instance != null) {
            int newHP = Fortress.instance.GetDoorHP();
            // Work is done only when HP changes, so scale and colour are not reapplied every
            // frame.
            if (newHP != lastHP) {
                lastHP = newHP;
                float mhp = Profile.GetFortressHP();
                // Example: max HP 1000 and door HP 200 give 0.8 lost; with factors .25 and .9,
                // InverseLerp gives (0.8-0.25)/0.65 ≈ 0.85, so the scale is about 0.5+0.5×0.85 ≈
                // 0.92.
                float factorDecreased = 1f - Mathf.Clamp01((float)lastHP / mhp);
                // Written as "not less than", so the warning also shows when exactly
                // warningMinFactor of the HP is lost.
                if (!(factorDecreased < warningMinFactor.GetValue())) {

                    ShowWarning();

                    float factor = Mathf.Clamp01(Mathf.InverseLerp(warningMinFactor.GetValue(), warningMaxFactor.GetValue(), factorDecreased));
                    float scale = Mathf.Lerp(alertScale.x, alertScale.y, factor);
                    if (warningTrans)
                        warningTrans.localScale = new Vector3(scale, scale, scale);

                    if (warningRender)
                        warningRender.material.SetColor("_Emission", Color.Lerp(alertMinColor, alertMaxColor, factor));

                } else {
                    HideWarning();
                }
            }
        }
    }

    virtual public bool CheckToggle()
    {
        // Any of these conditions clears a held press, so releasing later cannot fire a tap.
        if (!repairEnabled || !IsWarning() || Fortress.instance.IsInvaded() || Time.timeScale == 0) {
            pressed = false;
            return false;
        }
        if (GetInput()) {
            //no collider
            if (!collider) {
                pressed = true;
                return false;
            }
            Ray r = GlobalObj.instance.currentHudCam.ScreenPointToRay(GetInputPos());
            RaycastHit hit = new RaycastHit();
            // Once a dialog is open, a raycast against all colliders is used, so the press counts
            // only when this alert is the nearest thing hit.
            if (state == FortressRepairAlertState.PRESSED) {
                pressed = Physics.Raycast(r, out hit, Mathf.Infinity);
                if (pressed) {
                    pressed = hit.transform && hit.transform == transform;
                } else {
                    pressed = !pressed;
                }
            } else {
                // In READY, only this alert's own collider is tested, so objects in front of it do
                // not block the press.
                pressed = collider.Raycast(r, out hit, Mathf.Infinity);
            }
        } else if (pressed){
            pressed = false;
            return true;
        }
        return false;
    }

    /// <summary>
    /// n &gt; 0 means accept; the repair is attempted and the flow ends whether or not the coins
    /// covered it.
    /// </summary>
    virtual public void DoPurchaseBooster(int n, object param)
    {
        if (n > 0)
            OnPayAndRepair();

        OnFortressRepairEnd();
    }

    /// <summary>
    /// param is the product id passed as onSelectData when the dialog was opened.
    /// </summary>
    virtual public void DoIapBooster(int n, object param)
    {
        if (n > 0) {
            string productID = param as string;
            StartCoroutine(OnIapPayAndRepair(productID));
        } else {
            OnFortressRepairEnd();
        }
    }

    /// <summary>
    /// The cost comes from entry 8 of the booster table; if Pay fails, the fortress is not repaired
    /// and nothing is saved.
    /// </summary>
    virtual public bool OnPayAndRepair()
    {
        int purchaseCost = ConstData.instance.booster[8].price.GetValue();
        Profile profile = SaveData.instance.CurrentProfile();
        if (profile.Pay(purchaseCost)) {
            Fortress.instance.OnFortressRepair();
            SaveData.instance.Save();
            return true;
        }
        return false;
    }

    virtual public void DoAccept(int n, object param)
    {
        OnFortressRepairEnd();
    }

    /// <summary>
    /// After the purchase coroutine finishes, the repair still goes through OnPayAndRepair, so it
    /// only happens if the coins then cover the cost.
    /// </summary>
    virtual public IEnumerator OnIapPayAndRepair(string productID)
    {
        IAP.VGPResult result = new IAP.VGPResult();
        yield return StartCoroutine(IAP.instance.OnVGP(productID, 1, result));
        if (result.Failed() || !OnPayAndRepair()) {
            // Time stays paused until this error dialog is accepted, when DoAccept ends the repair
            // flow.
            ShowDialog(LocMgr.GetText("#INCORRECT_PURCHASE"), DoAccept, null, DialogButtonConfig.SHOW_ACCEPT, null);
        }
		else
			OnFortressRepairEnd();
    }

    virtual public void ShowDialog(string finalText, DelegateDialogSelect onSelect, object onSelectData, DialogButtonConfig buttonConf, GameObject prefab)
    {
        ShowDialog(finalText, onSelect, onSelectData, buttonConf, prefab, string.Empty);
    }

    /// <summary>
    /// The HP-transform right position read before the dialog opens is written back afterwards.
    /// </summary>
    virtual public void ShowDialog(string finalText, DelegateDialogSelect onSelect, object onSelectData, DialogButtonConfig buttonConf, GameObject prefab, string dialog2Text)
    {
        float savedRightPos = GlobalObj.instance.GetHpTransRightPos();
        Vector3 viewPos = transform.position;
        viewPos.z = GlobalObj.instance.hudCamera.transform.position.z + 1.5f;
        // StartCoroutine runs the dialog routine only up to its first yield before returning, so
        // the dialog may not exist yet on the next line.
        StartCoroutine(GlobalObj.instance.ShowDialog(string.Empty, viewPos, onSelect, onSelectData, buttonConf, GlobalObj.g_DefDialogPos, GlobalObj.instance.hudHandleLayer, prefab));
        if (GlobalObj.instance.dialog != null)
            InitDialog(finalText, SaveData.instance.CurrentProfile().GetCoins(), dialog2Text);
        GlobalObj.instance.SetHpTransRightPos(savedRightPos);
        ForceHighlight();
    }

    virtual public void RequestPayAndRepair(int purchaseCost)
    {
        GameObject _buyFortressRepairInstance = GetBuyFortressRepair();
        Profile profile = SaveData.instance.CurrentProfile();
        // purchaseCost fills the localized format strings' placeholder.
        string finalText = string.Format(LocMgr.GetText("#REPAIR_CONFIRMATION"), purchaseCost);
        string finalText_02 = string.Format(LocMgr.GetText("#REPAIR_GOLD"), purchaseCost);
        ShowDialog(finalText, DoPurchaseBooster, null, DialogButtonConfig.SHOW_BOTH, _buyFortressRepairInstance, finalText_02);
    }

    /// <summary>
    /// Picks the smallest gold pack that covers the cost. Example: packs of 50, 120 and 300 with
    /// cost 100 give index 1, and that pack's SKU becomes the dialog's select data.
    /// </summary>
    virtual public void RequestIapAndRepair(int purchaseCost)
    {
        GameObject _buyFortressRepairInstance = GetBuyGoldFortressRepair();
        Profile.GoldData[] validSets = ConstData.instance.GetGold();
        if (validSets != null) {
            int minPurchaseIndex = -1;
            int minPurchasePack = int.MaxValue;
            for (int i = 0; i < validSets.Length; ++i) {
                if (validSets[i].goldAmount >= 0 && validSets[i].goldAmount >= purchaseCost && validSets[i].goldAmount < minPurchasePack) {
                    minPurchaseIndex = i;
                    minPurchasePack = validSets[i].goldAmount;
                }
            }
            string finalText = string.Format(LocMgr.GetText("#REPAIR_CONFIRMATION"), purchaseCost);
            string finalText_02 = string.Format(LocMgr.GetText("#REPAIR_IAP"), IAP.GetProductPriceValue(minPurchaseIndex));
            ShowDialog(finalText, DoIapBooster, IAP.purchaseSku[minPurchaseIndex], DialogButtonConfig.SHOW_BOTH, _buyFortressRepairInstance, finalText_02);
        }
    }

    virtual public void OnFortressRepairWarningHit()
    {
        if(!repairEnabled)
            return;

        // The state check stops a second dialog from opening while one is already showing.
        if (state != FortressRepairAlertState.PRESSED) {
            state = FortressRepairAlertState.PRESSED;

            // Time is paused before the dialog is built.
            OnFortressRepairStart();

            int purchaseCost = ConstData.instance.booster[8].price.GetValue();
            Profile profile = SaveData.instance.CurrentProfile();
            RequestGoldAndIAP(purchaseCost);
        }
    }

    virtual public void OnFortressRepairStart()
    {
        GlobalObj.instance.PauseTime(PauseReason.FORTRESS_REPAIR_POPUP);
    }

    /// <summary>
    /// Resetting to READY lets the next tap open a dialog again.
    /// </summary>
    virtual public void OnFortressRepairEnd()
    {
        GlobalObj.instance.UnPauseTime();
        state = FortressRepairAlertState.READY;
    }

    virtual public bool IsWarning() 
    {
        return warningState == WarningState.WARNING_IN;
    }

    virtual public void ShowWarning()
    {
        if (warningState != WarningState.WARNING_IN) {
            SetWarningState(WarningState.WARNING_IN);

            if (warningRender)
                warningRender.enabled = true;

            if (anim) {
                // The start clip is sampled at once so its first pose shows this frame; the loop
                // clip is queued to follow it.
                anim.CrossFade("start", .1f);
                anim.Sample();
                anim.CrossFadeQueued("loop", .1f);
            }
        }
    }

    virtual public void HideWarning()
    {
        // Hiding acts only from WARNING_IN; the renderer is switched off later by
        // DelayedDisableWarning.
        if (warningState == WarningState.WARNING_IN) {
            SetWarningState(WarningState.WARNING_OUT);
            if (gameObject) {
                if (anim)
                    anim.CrossFade("end", .1f);
                StartCoroutine(DelayedDisableWarning());
            }
        }
    }

    virtual public void SetWarningState(WarningState newState)
    {
        // The counter moves only on a real change, so setting the same state again does not cancel
        // a pending disable.
        if (warningState != newState) {
            warningState = newState;
            warningSequenceNumber++;
        }
    }

    virtual public IEnumerator DelayedDisableWarning()
    {
        // If the warning is shown again during the wait, the sequence number changes and the
        // disable is skipped. Without an Animation there is no wait, and the disable happens in
        // the same call.
        int initSequenceNumber = warningSequenceNumber;
        if (anim)
            yield return new WaitForSeconds(anim["end"].clip.length);
        if (warningSequenceNumber == initSequenceNumber)
            DisableWarning();
    }

    virtual public void DisableWarning()
    {
        if (warningState != WarningState.WARNING_OFF) {
            SetWarningState(WarningState.WARNING_OFF);

            if (warningRender)
                warningRender.enabled = false;
        }
    }

    virtual public void InitWarning()
    {
        // Sets the state only and does not touch the renderer or the animation.
        SetWarningState(WarningState.WARNING_OFF);
    }

    virtual public void InitDialog(string dialogText, int currentGold, string dialog2Text)
    {
        if (GlobalObj.instance.dialog != null) {
            Transform dialog = GlobalObj.instance.dialog.transform;
            // Entries whose child path is missing in this dialog keep whatever a previous dialog
            // left in textData.
            for (int i = 0; i < (int)DialogTextType.COUNT; ++i) {
                Transform textHolder = dialog.Find(textTypeElement[i]);
                if (textHolder != null) {
                    textData[i] = new ShopTextData(textHolder, textTypeSize[i], textFontSize[i], multiLineCount[i]);
                }
            }
            Vector3 originalScale = GlobalObj.instance.dialog.transform.localScale;
            // Text is set with the dialog at unit scale, and the original scale is put back
            // afterwards.
            GlobalObj.instance.dialog.transform.localScale = Vector3.one;
            if (textData[(int)DialogTextType.DIALOG].main != null)
                textData[(int)DialogTextType.DIALOG].SetText(dialogText);
            if (currentGold >= 0 && textData[(int)DialogTextType.CURRENT_GOLD] != null && textData[(int)DialogTextType.CURRENT_GOLD].main != null)
                textData[(int)DialogTextType.CURRENT_GOLD].SetText(currentGold.ToString());
            if (textData[(int)DialogTextType.DIALOG_02] != null && textData[(int)DialogTextType.DIALOG_02].main != null)
                textData[(int)DialogTextType.DIALOG_02].SetText(dialog2Text);

            Transform buttonYes = dialog.Find("Accept");
            // ShowHighlight creates a highlight only when none exists, so an older one is reused.
            if (buttonYes) ShowHighlight(buttonYes.gameObject, true);

            GlobalObj.instance.dialog.transform.localScale = originalScale;
        }
    }

    /// <summary>
    /// Keeps at most one highlight object; passing false destroys it and clears the reference.
    /// </summary>
    virtual public void ShowHighlight(GameObject go, bool b)
    {
        if (b) {
            if (!highlight) {
                highlight = GlobalObj.instance.HighlightGO(go);
            }
        } else {
            if (highlight) {
                MonoBehaviour.Destroy(highlight.gameObject);
                highlight = null;
            }
        }
    }

    virtual public void ForceHighlight()
    {
        if (highlight != null)
            GlobalObj.instance.ForceHighlight(highlight);
    }

    //Gold/Iap
    virtual public void RequestGoldAndIAP(int purchaseCost)
    {
        // Builds the dialog that offers both coin payment and the smallest covering gold pack,
        // using the same pack selection as RequestIapAndRepair, with the dialog text filled
        // inline.
        Profile.GoldData[] validSets = ConstData.instance.GetGold();
        if (validSets != null) {
            int minPurchaseIndex = -1;
            int minPurchasePack = int.MaxValue;
            for (int i = 0; i < validSets.Length; ++i) {
                if (validSets[i].goldAmount >= 0 && validSets[i].goldAmount >= purchaseCost && validSets[i].goldAmount < minPurchasePack) {
                    minPurchaseIndex = i;
                    minPurchasePack = validSets[i].goldAmount;
                }
            }
            string finalText = string.Format(LocMgr.GetText("#REPAIR_CONFIRMATION"), purchaseCost);
            string finalText_02 = string.Format(LocMgr.GetText("#REPAIR_GOLD"), purchaseCost);
            string finalText_03 = string.Format(LocMgr.GetText("#REPAIR_IAP"), IAP.GetProductPriceValue(minPurchaseIndex));

            float savedRightPos = GlobalObj.instance.GetHpTransRightPos();
            Vector3 viewPos = transform.position;
            viewPos.z = GlobalObj.instance.hudCamera.transform.position.z + 1.5f;
            // The chosen pack's SKU goes to the dialog as its select data and comes back as param
            // in DoGoldIap.
            StartCoroutine(GlobalObj.instance.ShowDialog(string.Empty, viewPos, DoGoldIap, IAP.purchaseSku[minPurchaseIndex], DialogButtonConfig.SHOW_BOTH, GlobalObj.g_DefDialogPos, GlobalObj.instance.hudHandleLayer, hgPrefab));

            if (GlobalObj.instance.dialog != null) {
                Transform dialog = GlobalObj.instance.dialog.transform;
                for (int i = 0; i < (int)DialogTextType.COUNT; ++i) {
                    Transform textHolder = dialog.Find(textTypeElement[i]);
                    if (textHolder != null) {
                        textData[i] = new ShopTextData(textHolder, textTypeSize[i], textFontSize[i], multiLineCount[i]);
                    }
                }
                int currentGold = SaveData.instance.CurrentProfile().GetCoins();
                Vector3 originalScale = GlobalObj.instance.dialog.transform.localScale;
                GlobalObj.instance.dialog.transform.localScale = Vector3.one;
                if (textData[(int)DialogTextType.DIALOG].main != null)
                    textData[(int)DialogTextType.DIALOG].SetText(finalText);
                if (currentGold >= 0 && textData[(int)DialogTextType.CURRENT_GOLD] != null && textData[(int)DialogTextType.CURRENT_GOLD].main != null)
                    textData[(int)DialogTextType.CURRENT_GOLD].SetText(currentGold.ToString());
                // The ACCEPT text shows the coin price and ACCEPT_02 shows the pack's store price.
                if (textData[(int)DialogTextType.ACCEPT] != null && textData[(int)DialogTextType.ACCEPT].main != null)
                    textData[(int)DialogTextType.ACCEPT].SetText(finalText_02);
                if (textData[(int)DialogTextType.ACCEPT_02] != null && textData[(int)DialogTextType.ACCEPT_02].main != null)
                    textData[(int)DialogTextType.ACCEPT_02].SetText(finalText_03);

                Transform buttonIAP = dialog.Find("Accept");
                if (buttonIAP) {
                    // When coins fall short of the cost, the coin button's collider is turned off
                    // and its materials desaturated, but the button stays visible.
                    if (currentGold < purchaseCost) {
                        //disable collider
                        Collider c = (Collider)
                            ((GameObject)buttonIAP.gameObject).GetComponentInChildren(typeof(Collider));
                        if (c != null) c.enabled = false;

                        //de-saturate all renderers
                        Component[] renders = buttonIAP.gameObject.GetComponentsInChildren(typeof(Renderer));
                        for (int i = 0; i < renders.Length; i++) {
                            Renderer r = renders[i] as Renderer;
                            // Checks sharedMaterial first so that materials are only instanced for
                            // renderers that have the _Saturation property.
                            if (r && r.sharedMaterial != null && r.sharedMaterial.HasProperty("_Saturation"))
                                r.material.SetFloat("_Saturation", 0);
                        }

                    }
                    // The button renderer is switched on in both cases, affordable or not.
                    buttonIAP.gameObject.renderer.enabled = true;
                }
                Transform buttonIAPshader = dialog.Find("Accept_02");
                if (buttonIAPshader) buttonIAPshader.gameObject.renderer.enabled = true;

                GlobalObj.instance.dialog.transform.localScale = originalScale;

            }
            GlobalObj.instance.SetHpTransRightPos(savedRightPos);
        }
    }

    virtual public void DoGoldIap(int n, object param)
    {
        // 1 pays with coins and ends the flow whether or not the payment went through; 2 starts
        // the IAP path with the SKU; any other value cancels and unpauses.
        int value = n;
        if (value == 1) {
            OnPayAndRepair();
            OnFortressRepairEnd();
        } else if (value == 2) {
            string productID = param as string;
            StartCoroutine(OnIapPayAndRepair(productID));
        } else {
            OnFortressRepairEnd();
        }
    }
}
