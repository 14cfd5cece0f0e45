/*
 * Shows the current profile's coin count on a "Price_Text" child and rewrites it when the count
 * changes, checking every frame from Update.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class GoldDuplicatorConsumable : MonoBehaviour {
    /// <summary>
    /// These three one-entry arrays hold the settings, at index 0, passed to the ShopTextData built
    /// for the price text.
    /// </summary>
    [NonSerialized]
    public static float[] textTypeSize = new float[] {5.0f};
    [NonSerialized]
    public static float[] textFontSize = new float[] {0.3f};
    [NonSerialized]
    public static int[] multiLineCount = new int[] {1};
    
    private String[] goldDuplicatorConsumableElementName = new String[] {"Price_Text"};
    private ShopTextData[] textData = new ShopTextData[1];
    private Transform trans;
    /// <summary>
    /// Starting at -1 makes the first update write the text for any non-negative coin count.
    /// </summary>
    private int currentCoins = -1;
    
	public virtual void Awake() {
		trans = transform;
	}
	public virtual void Start() {
        Transform tr = trans.Find("Price_Text");
        // Without this child, textData[0] stays null and every update does nothing.
        if (tr != null)
            textData[(0)] = new ShopTextData(tr, textTypeSize[(0)], textFontSize[(0)], multiLineCount[(0)]);
        UpdateTexts();
	}
    
    public virtual void UpdateTexts() {
        UpdateTexts(false);
    }
    
    public virtual void UpdateTexts(bool punch) {
        UpdateMoneyCounter(punch);
    }
    
	public virtual void UpdateMoneyCounter(bool punch) {
		if (!RuntimeServices.EqualityOperator(textData[(0)], null)){
			Profile profile = SaveData.instance.CurrentProfile();
			int coins = profile.GetCoins();
			if (coins != currentCoins){
				currentCoins = coins;
				textData[(0)].SetText(profile.GetCoins().ToString());
				// When punch is set, Shop.PunchRot is applied to both the text and its parent.
				if (punch) {
					Shop.PunchRot(textData[(0)].main.transform.gameObject);
					Shop.PunchRot(textData[(0)].main.transform.parent.gameObject);
				}
			}
		}
	}
	
	public virtual void Update() {
		UpdateTexts();
	}
}
