/*
 * Shows the player's coin count on a child text object. Awake caches this transform, which
 * Initialize relies on, so Awake must run first. Initialize looks up the named children, records
 * each one's starting scale, rotation and renderer, then calls InitText. InitText builds the text
 * wrapper and sets it to zero. After that, UpdateMoneyCounter rewrites the text only when the
 * count actually changes, and can optionally give it a punch animation.
 */
using UnityEngine;
using System;

using Boo.Lang.Runtime;

[System.Serializable]
public class InGameCoinCounter : MonoBehaviour
{   
    /// <summary>
    /// Names of the children searched under this transform; the per-element arrays below are sized
    /// 2 to match this list.
    /// </summary>
    private string[] shopShortcutElementName = {
        "Coin", "Price_Text"
    };

    /// <summary>
    /// Parallel static arrays with one entry per text element; InitText reads index 0 of each, so
    /// each needs at least one entry.
    /// </summary>
    [System.NonSerialized]
    public static ShopShortcutElement[] textTypeElement = {
        ShopShortcutElement.COIN_COUNT
    };

    [System.NonSerialized]
    public static float[] textTypeSize = {
        3.5f
    };

    [System.NonSerialized]
    public static float[] textFontSize = {
        0.3f
    };

    [System.NonSerialized]
    public static int[] multiLineCount = {
        1
    };

    private ShopTextData[] textData = new ShopTextData[1];
    private Renderer[] shopShortcutElementRenderer = new Renderer[2];
    private Transform[] shopShortcutElementTrans = new Transform[2];
    private Vector3[] shopShortcutElementInitScale = new Vector3[2];
    private Vector3[] shopShortcutElementInitLocalEuler = new Vector3[2];
    private Transform trans;

    public virtual void Awake()
    {
        trans = this.transform;
    }

    public virtual void Initialize()
    {
        int index = default(int);
index = 0;
        while (index < shopShortcutElementName.Length)
        {
            shopShortcutElementTrans[index] = trans.Find(shopShortcutElementName[index]);
            // A child that isn't found leaves its slots null or default and is skipped.
            if ((shopShortcutElementTrans[index]))
            {   
                shopShortcutElementInitScale[index] = shopShortcutElementTrans[index].localScale;
                shopShortcutElementInitLocalEuler[index] = shopShortcutElementTrans[index].localEulerAngles;
                shopShortcutElementRenderer[index] = shopShortcutElementTrans[index].gameObject.GetComponent(typeof(Renderer)) as Renderer;
            }
            index++;
        }

        InitText();
    }

    /// <summary>
    /// Starts at -1 so the UpdateMoneyCounter(0, false) call from InitText counts as a change and
    /// writes "0".
    /// </summary>
    private int currentCoins = -1;

    public virtual void InitText()
    {
        int index = default(int);
index = 0;
        while (index < 1)
        {
            // The enum value is cast to an int and used as an index into shopShortcutElementName.
            Transform element = trans.Find(shopShortcutElementName[(int)(textTypeElement[index])]);
            if (element != null) textData[index] = new ShopTextData(element, textTypeSize[index], textFontSize[index], multiLineCount[index]);
            index++;
        }
        
        UpdateMoneyCounter(0, false);
    }

    public virtual void UpdateMoneyCounter( int newCoins, bool punch )
    {
        // Example: calling with 5 twice updates the text once; the second call matches
        // currentCoins and does nothing, punch included.
        if (!RuntimeServices.EqualityOperator(textData[0], null) && newCoins != currentCoins)
        {
            currentCoins = newCoins;
            textData[0].SetText(currentCoins.ToString());
            if (punch)
            {
                // The punch is applied to both the text object and its parent.
                Shop.PunchRot(textData[0].main.transform.gameObject);
                Shop.PunchRot(textData[0].main.transform.parent.gameObject);
            }
        }
    }
}
