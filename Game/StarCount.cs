/*
 * Shows the current profile's star total on a text child and scales itself in or out. Initialize
 * must follow Awake, since it finds the children through the cached trans before InitText builds
 * and fills the text holder. UpdateStarCount rewrites the text only when the computed total
 * changes. Show-in and show-out share showState, and the show-out coroutine deactivates the object
 * only if no show-in began while it waited.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class StarCount : MonoBehaviour {
	public static float showTime = 0.5f;
	/// <summary>
	/// Parallel arrays indexed by text slot. The element value picks the child path from
	/// starCountElementName.
	/// </summary>
	public static StarCountElement[] textTypeElement = {  StarCountElement.STAR_COUNT };
	public static float[] textTypeSize = {  5 };
	public static float[] textFontSize = { 0.3f };
	public static int[] multiLineCount = { 1 };
	
	private ShowState showState;
	private string[] starCountElementName;
	private ShopTextData[] textData;
	private Renderer[] starCountElementRenderer;
	private Transform[] starCountElementTrans;
	private Vector3[] starCountElementInitScale;
	private Vector3[] starCountElementInitLocalEuler;
	
	// cache
	private Transform trans;
	
	// last state
	private int currentStars;
	
	public StarCount() {
		// COUNT matches neither show state, so the first Show call runs in either direction.
		showState = ShowState.COUNT;
		// The paths are relative to this transform, so Find looks below its Root child.
		starCountElementName = new string[] { "Root/Star", "Root/StarCount"};
		textData = new ShopTextData[1];
		starCountElementRenderer = new Renderer[2];
		starCountElementTrans = new Transform[2];
		starCountElementInitScale = new Vector3[2];
		starCountElementInitLocalEuler = new Vector3[2];
		// -1 forces the first UpdateStarCount to write the text.
		currentStars = -1;
	}
	
	public virtual void Awake() {
		trans = transform;
	}

	public virtual void Initialize() {
		for(int i = 0; i < 2; ++i) {
			starCountElementTrans[i] = trans.Find(starCountElementName[i]);
			if(starCountElementTrans[i]) {
				starCountElementInitScale[i] = starCountElementTrans[i].localScale;
				starCountElementInitLocalEuler[i] = starCountElementTrans[i].localEulerAngles;
				starCountElementRenderer[i] = starCountElementTrans[i].gameObject.GetComponent(typeof(Renderer)) as Renderer;
			}
		}
		
		InitText();
	}
	
	public virtual void InitText() {
		for(int i = 0; i < 1; ++i) {
			Transform t = trans.Find(starCountElementName[(int)textTypeElement[i]]);
			if(t != null)
				textData[i] = new ShopTextData(t, textTypeSize[i], textFontSize[i], multiLineCount[i]);
		}
		
		UpdateStarCount();
	}
	
	public virtual void UpdateStarCount() {
		if( textData[0] != null ) {
			Profile profile = SaveData.instance.CurrentProfile();
			int stars = profile.ComputeStarCount();
			if(stars != currentStars ) {
				currentStars = stars;
				textData[0].SetText(stars.ToString());
			}
		}	
	}

	public virtual void Punch() {
		// Punches the rotation of the whole object, not only the text.
		Shop.PunchRot(gameObject);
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
				// The text is refreshed at unit scale so it is laid out at full size, then the
				// tweened scale is restored.
				transform.localScale = Vector3.one;
				UpdateStarCount();
				transform.localScale = prev;
				
				StopCoroutine("DoShowIn");
				StartCoroutine("DoShowIn");
			}
		}
	}
	
	public virtual void DoShowIn() {
		gameObject.SetActive(true);
		iTween.Stop(gameObject);
		// Tweens to full size with a spring ease, ignoring the time scale.
		iTween.ScaleTo(gameObject, new Hashtable(){ {"x", 1}, {"y", 1}, {"z", 1}, {"easeType", "spring"}, {"time", showTime}, {"ignoretimescale", true} });
	}

	public virtual void StartShowOut() {
		// Unlike show-in, this has no ShowEnabled check, so hiding is not gated.
		if(showState != ShowState.SHOW_OUT) {
			showState = ShowState.SHOW_OUT;
			
			StopCoroutine("DoShowOut");
			StartCoroutine("DoShowOut");
		}
	}

	public virtual IEnumerator DoShowOut () {
		gameObject.SetActive(true);
		iTween.Stop(gameObject);
		iTween.ScaleTo(gameObject, new Hashtable(){ {"x", 0}, {"y", 0}, {"z", 0}, {"easeType", "easeInBack"}, {"time", showTime}, {"ignoretimescale", true} });
		yield return new WaitForSeconds(showTime);
		
		if(showState == ShowState.SHOW_OUT)
			gameObject.SetActive(false);
	}

	public virtual void ForceHide() {
		// Instant hide with no tween. showState is set to SHOW_OUT, so a later show-in is not ignored.
		showState = ShowState.SHOW_OUT;
		transform.localScale = Vector3.zero;
		gameObject.SetActive(false);
	}
}
