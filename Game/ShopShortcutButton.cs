/*
 * Drives a shop shortcut button that shows the profile's coins and the number of buyable shop
 * items, and scales itself in and out. Initialize must run after Awake, because it finds child
 * transforms through the cached trans before building and filling the text holders. The update
 * methods compare against the last shown values, so text is rewritten, and optionally punched,
 * only on change. Show-in and show-out share showState, and each tween coroutine checks it when
 * its wait ends, so a reversed request wins.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class ShopShortcutButton : ButtonEx {
	public enum ShowState {
		SHOW_IN,
		SHOW_OUT,
		COUNT,
	}
	
	public enum ShopShortcutElement {
		COIN,
		COIN_COUNT,
		ITEM_COUNT,
		COUNT,
	}
	
	public enum ShopShortcutTextType {
		CURRENT_COINS,
		ITEM_COUNT_TEXT,
		COUNT,		
	}
	
	public static float showTime = 0.5f;
	/// <summary>
	/// Indexed by ShopShortcutTextType: coin text lives on the COIN_COUNT element and the
	/// buyable-item count on ITEM_COUNT. The three arrays below are parallel to it and feed
	/// ShopTextData.
	/// </summary>
	public static ShopShortcutElement[] textTypeElement = {  ShopShortcutElement.COIN_COUNT, ShopShortcutElement.ITEM_COUNT };
	public static float[] textTypeSize = {  5, 4 };
	public static float[] textFontSize = { 0.3f, 0.03f };
	public static int[] multiLineCount = { 1, 1 };
	
	private ShowState showState;
	private string[] shopShortcutElementName;
	private ShopTextData[] textData;
	private Renderer[] shopShortcutElementRenderer;
	private Transform[] shopShortcutElementTrans;
	private Vector3[] shopShortcutElementInitScale;
	private Vector3[] shopShortcutElementInitLocalEuler;
	
	// cache
	private Transform trans;
	
	// last state
	private int currentCoins;
	private int currentItemCount;
	
	// attachment
	private HighlightMesh highlight;
	
	public ShopShortcutButton() {
		// COUNT matches neither show state, so the first Show call runs in either direction.
		showState = ShowState.COUNT;
		// The order follows ShopShortcutElement, so COIN_COUNT (1) resolves to "Price_Text".
		shopShortcutElementName = new string[] { "Coin", "Price_Text", "Shop_Button_Count" };
		textData = new ShopTextData[2];
		shopShortcutElementRenderer = new Renderer[(int)ShopShortcutElement.COUNT];
		shopShortcutElementTrans = new Transform[(int)ShopShortcutElement.COUNT];
		shopShortcutElementInitScale = new Vector3[(int)ShopShortcutElement.COUNT];
		shopShortcutElementInitLocalEuler = new Vector3[(int)ShopShortcutElement.COUNT];
		// -1 marks nothing shown yet, so the first update writes the text for any count other than
		// -1.
		currentCoins = -1;
		currentItemCount = -1;
	}

	public virtual void Awake() {
		trans = transform;
	}
	
	public virtual void Initialize (ButtonExMgr mgr, string _buttonTag) {
		SetButtonMgr(mgr);
		buttonTag = _buttonTag;
		
		for(int i = 0; i < shopShortcutElementName.Length; ++i) {
			shopShortcutElementTrans[i] = trans.Find(shopShortcutElementName[i]);
			if(shopShortcutElementTrans[i]) {
				shopShortcutElementInitScale[i] = shopShortcutElementTrans[i].localScale;
				shopShortcutElementInitLocalEuler[i] = shopShortcutElementTrans[i].localEulerAngles;
				shopShortcutElementRenderer[i] = shopShortcutElementTrans[i].gameObject.GetComponent(typeof(Renderer)) as Renderer;
			}
		}
		
		InitText();
	}
	
	public virtual void InitText() {
		for(int i = 0; i < (int)ShopShortcutTextType.COUNT; ++i) {
			// A missing child leaves that text slot null, and the update methods skip null slots.
			Transform t = trans.Find(shopShortcutElementName[(int)textTypeElement[i]]);
			if(t != null)
				textData[i] = new ShopTextData(t, textTypeSize[i], textFontSize[i], multiLineCount[i]);
		}
		
		UpdateTexts();
	}
	
	public virtual void UpdateTexts() {
		UpdateTexts(false);
	}
	
	public virtual void UpdateTexts(bool punch) {
		UpdateMoneyCounter(punch);
		
		UpdateShopItemCounter(punch);
	}
	
	public virtual void UpdateMoneyCounter(bool punch) {
		if( textData[0] != null ) {
			Profile profile = SaveData.instance.CurrentProfile();
			int coins = profile.GetCoins();
			if(coins != currentCoins ) {
				currentCoins = coins;
				textData[0].SetText(profile.GetCoins().ToString());
				
				if(punch) {
					Shop.PunchRot(textData[0].main.transform.gameObject);
					Shop.PunchRot(textData[0].main.transform.parent.gameObject);
				}
			}
		}
	}
	
	public virtual void UpdateShopItemCounter(bool punch) {
		int count = 0;
		// The count is cached even when the count text is missing, so a later change is still
		// detected from this value.
		count = Shop.CheckBuyableItems();
		if(count != currentItemCount ) {
			currentItemCount = count;
			if( textData[1] != null ) {
				if(currentItemCount >= 1) {
					// The highlight follows buttonEnabled only while at least one item is buyable.
					// At zero, the highlight is removed and the count text is cleared and hidden.
					ShowHighlight(buttonEnabled);
					textData[1].EnableText(true);
					textData[1].SetText(count.ToString());
					
					if(punch) Shop.PunchRotScale(textData[1].main.transform.gameObject, textData[1].initRot, textData[1].initScale);
				} else {
					ShowHighlight(false);
					textData[1].SetText(string.Empty);
					textData[1].EnableText(false);
				}
			}
		}
	}
	
	public virtual void ShowHighlight(bool b) {
		// Creates the highlight only when none exists and destroys it only if one exists, so
		// repeated calls with the same value do nothing.
		if(b && highlight == null)
			highlight = GlobalObj.instance.HighlightGO(gameObject);	
		
		else if(!b && highlight != null) {
			Destroy(highlight.gameObject);
			highlight = null;
		}
	}
	
	public virtual void ForceHighlight() {
		if(highlight != null)
			GlobalObj.instance.ForceHighlight(highlight);
	}

	public virtual void Show(bool b) {
		if( b ) StartShowIn();
		else StartShowOut();
	}

	public virtual bool ShowEnabled() {
		return true;
	}

	public virtual void StartShowIn() {
		if(ShowEnabled()) {
			
			if(showState != ShowState.SHOW_IN) {
				showState = ShowState.SHOW_IN;
				
				gameObject.SetActive(true);
				
				// hack : fix button text size
				Vector3 prev = transform.localScale;
				// UpdateTexts runs at unit scale so the text is laid out at full size even when
				// the button is mid-tween or scaled to zero. The prior scale is then restored.
				transform.localScale = Vector3.one;
				UpdateTexts();
				transform.localScale = prev;
				
				// Restarting by name drops an earlier show-in wait. A running show-out is not
				// stopped; it sees the changed showState when its wait ends.
				StopCoroutine("DoShowIn");
				StartCoroutine("DoShowIn");
			}
		}
	}
	
	// hack
	public virtual IEnumerator DoShowIn() {
		gameObject.SetActive(true);
		iTween.Stop(gameObject);
		iTween.ScaleTo(gameObject, new Hashtable(){ {"x", 1}, {"y", 1}, {"z", 1}, {"easeType", "spring"}, {"time", showTime}, {"ignoretimescale", true} });
		yield return new WaitForSeconds(showTime);
		
		// Clicks are re-enabled only if no show-out began during the wait, and that is what makes
		// IsReady return true.
		if(showState == ShowState.SHOW_IN)
			buttonActive = true;
	}

	public virtual void StartShowOut() {
		if(showState != ShowState.SHOW_OUT) {
			showState = ShowState.SHOW_OUT;
			
			buttonActive = false; // disable Click
			
			gameObject.SetActive(true);
			StopCoroutine("DoShowOut");
			StartCoroutine("DoShowOut");
		}
	}

	public virtual IEnumerator DoShowOut () {
		gameObject.SetActive(true);
		iTween.Stop(gameObject);
		iTween.ScaleTo(gameObject, new Hashtable(){ {"x", 0}, {"y", 0}, {"z", 0}, {"easeType", "easeInBack"}, {"time", showTime}, {"ignoretimescale", true} });
		yield return new WaitForSeconds(showTime);
		
		// Deactivates only if a show-in has not started meanwhile.
		if(showState == ShowState.SHOW_OUT)
			gameObject.SetActive(false);
	}

	public virtual void ForceHide() {
		// No tween; showState becomes SHOW_OUT, so a following StartShowIn always runs.
		showState = ShowState.SHOW_OUT;
		transform.localScale = Vector3.zero;
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Reflects buttonActive, which this class sets after a show-in wait and clears on show-out.
	/// </summary>
	public virtual bool IsReady() {
		return buttonActive;
	}
}
