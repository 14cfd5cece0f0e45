/*
 * A booster slot button that attaches itself under a lobby element, shows the chosen booster's
 * icon and optionally an "xN" count. Init decides whether to keep the count text, parents the
 * button and resets its local transform, then calls SetIcon, which rebuilds the icon only when the
 * booster index changes and shows none for indices outside 0 to 9.
 */
using UnityEngine;

[System.Serializable]
public class LobbyBoosterButton : ButtonEx {
    [System.Serializable]
    public enum TextData {
        COUNTER_TEXT = 0,
        COUNT        = 1
    }

    /// <summary>
    /// Single-entry parallel arrays that InitText reads with the same index.
    /// </summary>
    [System.NonSerialized]
    public static string[] textTypeElement = { "Count" };
    [System.NonSerialized]
    public static float[] textTypeSize = { 0.2f };
    [System.NonSerialized]
    public static float[] textFontSize = { 0.02f };
    [System.NonSerialized]
    public static int[] multiLineCount = { 1 };

    /// <summary>
    /// Child named BoosterHandler under which the icon is instantiated; Init only calls SetIcon
    /// when this child exists.
    /// </summary>
    private Transform iconHandler;

    private ShopTextData[] textData = new ShopTextData[1];

    private GameObject icon;

    public virtual void InitText() {
        for (int i = 0; i < 1; ++i) {
            textData[i] = new ShopTextData(transform.Find(textTypeElement[i]), 
                                         textTypeSize[i], 
                                         textFontSize[i],
                                         multiLineCount[i]);
        }
    }

    public virtual void Init(Transform root, int boosterIndex, int counter, ButtonExMgr mgr, string tag, BoosterIconAdjust.BoosterPlacement placement) {
        // The count text is kept only for a booster index from 0 to 9 and a positive counter; the
        // lobby passes 0, so there the Count child is destroyed and textData stays empty.
        if (boosterIndex >= 0 && boosterIndex < 10 && counter > 0) {
            InitText();
            EnableCount(true);
            SetCount (counter); 
        }
        else {
            for (int i = 0; i < textTypeElement.Length; ++i) {
                Transform t = transform.Find(textTypeElement[i]);
                if (t != null) {
                    Destroy(t.gameObject);
                }
            }
        }

        SetButtonMgr (mgr);
        buttonTag = tag;

        // Parenting
        transform.parent = root;
        // Zeroing the local transform places the button exactly on the element it was just
        // parented to.
        transform.localPosition = Vector3.zero;
        transform.localEulerAngles = Vector3.zero;
        transform.localScale = Vector3.one;

        iconHandler = transform.Find ("BoosterHandler");
        if (iconHandler != null) {
            SetIcon (boosterIndex, placement);
        }
    }

    public virtual GameObject GetIcon() {
        return icon;
    }

    public virtual void SetIconEnabled(bool b) {
        if (icon == null) return;
        Component[] crystalRenderers = icon.GetComponentsInChildren(typeof(Renderer));
        for (int i = 0; i < crystalRenderers.Length; ++i) {
            if (crystalRenderers[i] as Renderer != null) {
                Renderer r = crystalRenderers[i] as Renderer;
                if (r && r.sharedMaterial && r.sharedMaterial.HasProperty("_Saturation")) {
                    // A saturation of 0 greys the icon when disabled and 1 restores its colour;
                    // r.material gives each renderer its own material instance, so other icons
                    // sharing the material are unaffected.
                    r.material.SetFloat("_Saturation", !b ? 0.0f : 1.0f);
                }
            }
        }
    }

    /// <summary>
    /// -1 means no icon yet, so the first SetIcon call with any other index runs.
    /// </summary>
    private int currentBoosterIndex = -1;

    // Generic, boosterIndex from crystal code
    public virtual void SetIcon(int boosterIndex, BoosterIconAdjust.BoosterPlacement placement) {
        // Example: SetIcon(3) followed by SetIcon(10) destroys the icon for 3 and leaves none,
        // since 10 is outside 0 to 9; a repeated SetIcon(10) then does nothing.
        if (boosterIndex != currentBoosterIndex) { // Booster Changed? re-instantiate new one
            if (icon != null) {
                ClearIcon();
            }
            currentBoosterIndex = boosterIndex;

            if (currentBoosterIndex >= 0 && currentBoosterIndex < 10) {
                icon = ConstData.instance.InstantiateBoosterShopIcon(currentBoosterIndex, iconHandler, placement);
            }
        }
    }

    public virtual void ClearIcon() {
        if (icon != null) {
            Destroy(icon);
            icon = null;
        }
    }

    public virtual void SetCount(int count) {
        // Requires InitText to have created textData[0]; for example, a count of 4 shows "x4".
        textData[0].SetText("x" + count);
    }

    public virtual void EnableCount(bool b)
    {
        // Same precondition as SetCount.
        textData[0].EnableText(b);
    }
}
