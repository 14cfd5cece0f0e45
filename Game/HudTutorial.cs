/*
 * Runs a HUD tutorial overlay parented to the HUD camera, made of a background filter, a princess
 * figure that slides in from off-screen, a text block and an OK button. Start calls Initialize,
 * which places the overlay for the screen aspect, sets up the buttons, fades the filter's material
 * to zero alpha, moves the princess 18 units out of view, builds the text and then calls the empty
 * OnTutorial hook. Sequencing methods such as InitPrincess, ShowText, PrincessTalk, ShowOkButton
 * and WaitForOkButton are coroutines or tweens that run on real time. Button presses reach
 * OnButtonPressed through HudTutorialButtonMgr, which Update ticks each frame, and set okPressed.
 * HideAndDestroy slides the princess away and destroys the object, and OnDestroy notifies
 * GlobalObj and stops any looping speech.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Boo.Lang.Runtime;

[Serializable]
public class HudTutorial : MonoBehaviour
{	
	/// <summary>
	/// Layout values for each text block, read by InitTexts at index i, so each array needs at
	/// least as many entries as textData.
	/// </summary>
	[NonSerialized]
	public static float[] textTypeSize = new float[] {
		22
		};
	
	
	[NonSerialized]
	public static float[] textFontSize = new float[] {
		0.12f
		};
	
	
	[NonSerialized]
	public static int[] multiLineCount = new int[] {
		5
		};
	
	
	/// <summary>
	/// Layout values for the label under each button's "Price_Text" child, passed to ShopTextData
	/// by InitButton.
	/// </summary>
	[NonSerialized]
	public static float buttonTextTypeSize = 6;
	
	[NonSerialized]
	public static float buttonTextFontSize = 0.18f;
	
	[NonSerialized]
	public static int buttonMultiLineCount = 1;
	
	protected Transform filter;
	
	/// <summary>
	/// Initialize overwrites this with the filter's shared material alpha before it sets the
	/// instance material alpha to zero.
	/// </summary>
	protected float filterInitAlpha = 0.7607843f;
	
	protected Collider filterCol;
	
	protected Transform princess;
	
	protected Animation princessAnim;
	
	/// <summary>
	/// World position that InitPrincess tweens back to; HidePrincess aims 18 units left of it.
	/// </summary>
	protected Vector3 princessInitPos;
	
	protected bool princessReversed;
	
	protected bool shopHit;
	
	protected HudTutorialButtonMgr buttonMgr;
	
	/// <summary>
	/// Lets InitPrincess and HidePrincess skip a repeated call instead of restarting the same
	/// tween.
	/// </summary>
	private PrincessState princessState = PrincessState.NONE;
	
	/// <summary>
	/// Set on the first HideAndDestroy call so that later calls exit at once.
	/// </summary>
	private bool hideAndDestroyRequested;
	
	protected ShopTextData[] textData = new ShopTextData[1];
	
	protected Transform textRoot;
	
	protected HudTutButtonData okButton;
	
	protected bool okPressed;
	
	private HighlightMesh highlight;
	
	/// <summary>
	/// -1 means no speech loop is playing; StopSpeech resets it to -1.
	/// </summary>
	protected int speechHandle = -1;
	
	public virtual void OnDestroy()
	{
		if (GlobalObj.instance)
			GlobalObj.instance.OnHudTutEnd();
		StopSpeech();
	}
	
		
	/// <summary>
	/// Resets the local transform under the HUD camera, then shifts x by the aspect ratio: 4:3
	/// gives -1.4 (or +1.4 when reversed), 3:2 gives -1 (or +1), and any other aspect stays at 0.
	/// </summary>
	public virtual void InitTrans()
	{
		// base position
		gameObject.transform.parent = GlobalObj.instance.hudCamera.transform;
		gameObject.transform.localPosition = Vector3.zero;
		gameObject.transform.localEulerAngles = Vector3.zero;
		gameObject.transform.localScale = Vector3.one;
		AspectType aspectType = GlobalObj.instance.GetAspectType();
		if (aspectType == AspectType.ASPECT_4_3)
		{
			float offset = -1.4f * (!princessReversed ? 1 :-1);
			Vector3 localPosition = gameObject.transform.localPosition;
			localPosition.x = offset;
			gameObject.transform.localPosition = localPosition;
		}
		else if (aspectType == AspectType.ASPECT_3_2)
		{
			float offset = -1 * (!princessReversed ? 1 :-1);
			Vector3 localPosition = gameObject.transform.localPosition;
			localPosition.x = offset;
			gameObject.transform.localPosition = localPosition;
		}
		else
		{
		}
	}
	
		
	public virtual void Start()
	{
		// Initialize does its work only while filter is null, so an earlier Initialize(true) that
		// found "FilterBG" keeps its reversed setting.
		Initialize(princessReversed);
	}
	
		
	public virtual void EnableFilterCol(bool b)
	{
		if (filterCol)
			filterCol.enabled = b;
	}
	
		
	public virtual void Initialize(bool reversed)
	{
		if (filter == null)
		{
			princessReversed = reversed;
			InitTrans();
			InitButtons();
			filter = transform.Find("FilterBG");
			if (filter)
			{
				filterCol = (Collider)filter.gameObject.GetComponent(typeof(Collider));
				MeshRenderer filterRenderer = (MeshRenderer)filter.gameObject.GetComponent(typeof(MeshRenderer));
				// InitTexts and OnTutorial run only when the filter, its MeshRenderer and
				// "Princess" are all found.
				if (filterRenderer)
				{
					filterInitAlpha = filterRenderer.sharedMaterial.color.a;
					float originalAlpha = 0;
					Color color = filterRenderer.material.color;
					color.a = originalAlpha;
					filterRenderer.material.color = color;
					princess = transform.Find("Princess");
					if (princess)
					{
						princessAnim = (Animation)princess.animation;
						// Reversed mode mirrors the princess's local x and flips her x scale so
						// she faces the other way, then starts her 18 units left. Normal mode
						// starts her 18 units right. Each branch saves the on-screen position
						// first.
						if (princessReversed)
						{
							float offset = -princess.transform.localPosition.x;
							Vector3 localPosition = princess.transform.localPosition;
							localPosition.x = offset;
							princess.transform.localPosition = localPosition;
							float princessScaleX = princess.transform.localScale.x * -1;
							Vector3 localScale = princess.transform.localScale;
							localScale.x = princessScaleX;
							princess.transform.localScale = localScale;
							princessInitPos = princess.transform.position;
							float x0 = princess.transform.position.x - 18;
							Vector3 position = princess.transform.position;
							position.x = x0;
							princess.transform.position = position;
						}
						else
						{
							princessInitPos = princess.transform.position;
							float x = princess.transform.position.x + 18;
							Vector3 position = princess.transform.position;
							position.x = x;
							princess.transform.position = position;
						}
						InitTexts();
						OnTutorial();
					}
				}
			}
		}
	}
	
		
	public virtual void OnTutorial()
	{
	}
	
		
	public virtual void InitPrincess()
	{
		InitPrincess(0.4f);
	}
	
		
	public virtual void InitPrincess(float showTime)
	{
		// The tween ignores time scale, so the princess still slides in while the game is paused.
		if (princessState != PrincessState.SHOWN)
		{
			princessState = PrincessState.SHOWN;
			princess.gameObject.SetActive(true);
			GameObject gameObject = princess.gameObject;
			Hashtable args = new Boo.Lang.Hash();
			args.Add("x", princessInitPos.x);
			args.Add("time", showTime);
			args.Add("ignoretimescale", true);
			iTween.MoveTo(gameObject, args);
		}
	}
	
		
	public virtual void HidePrincess()
	{
		HidePrincess(0.4f);
	}
	
		
	public virtual void HidePrincess(float tweenTime)
	{
		if (princessState != PrincessState.HIDDEN)
		{
			princessState = PrincessState.HIDDEN;
			if (princess)
			{
				GameObject gameObject = princess.gameObject;
				Hashtable args = new Boo.Lang.Hash();
				args.Add("x", princessInitPos.x - 18);
				args.Add("time", tweenTime);
				args.Add("ignoretimescale", true);
				iTween.MoveTo(gameObject, args);
			}
		}
	}
	
		
	/// <summary>
	/// A negative delay skips the first wait. The destroy waits max(0.5, tweenTime): 0.4 gives 0.5
	/// seconds and 1.0 gives 1.0.
	/// </summary>
	public virtual System.Collections.IEnumerator HideAndDestroy(float delay, float tweenTime)
	{
		if (hideAndDestroyRequested)
			yield break;
		hideAndDestroyRequested = true;
		
		if (!(delay < 0))
			yield return new WaitForSeconds(delay);
		HidePrincess(tweenTime);
		yield return new WaitForSeconds(Mathf.Max(0.5f, tweenTime));
		UnityEngine.Object.Destroy(gameObject);
	}
	
		
	protected virtual Vector3 GetTextOffset()
	{
		return Vector3.zero;
	}
	
	private void InitTexts()
	{
		// The loop bound of 1 matches the single textData slot, and "Text" is expected under this
		// object.
		if (textRoot == null && princess != null)
		{
			textRoot = transform.Find("Text");
			Vector3 txtOffset = GetTextOffset();
			textRoot.transform.position = textRoot.transform.position + txtOffset;
			{
				var array = textData;
				for (int i = 0; i < 1; i++)
					array[i] = new ShopTextData(textRoot, textTypeSize[i], textFontSize[i], multiLineCount[i]);
			}
		}
	}
	
		
	/// <summary>
	/// Resets the scale, sets the text and punches it, then waits for the read time from
	/// TextWrapper or for a touch, whichever comes first.
	/// </summary>
	public virtual IEnumerator ShowText(string newText)
	{
		ShopTextData text = textData[0];
		text.main.transform.localScale = text.initScale;
		text.SetText(newText);
		PunchRotScaleText();
		yield return StartCoroutine(Util.WaitForSecondsOrTouch(TextWrapper.ComputeReadTime(newText)));
	}
	
		
	/// <summary>
	/// Springs the text back to its initial scale over 0.5 s, undoing HideText's shrink to zero.
	/// </summary>
	public virtual void ShowText()
	{
		ShopTextData text = textData[0];
		GameObject gameObject = text.main.gameObject;
		Hashtable args = new Boo.Lang.Hash();
		args.Add("x", text.initScale.x);
		args.Add("y", text.initScale.y);
		args.Add("z", text.initScale.z);
		args.Add("easeType", "spring");
		args.Add("time", 0.5f);
		iTween.ScaleTo(gameObject, args);
	}
	
		
	public virtual void HideText()
	{
		ShopTextData text = textData[0];
		GameObject gameObject = text.main.gameObject;
		Hashtable args = new Boo.Lang.Hash();
		args.Add("x", 0);
		args.Add("y", 0);
		args.Add("z", 0);
		args.Add("time", 0.5f);
		iTween.ScaleTo(gameObject, args);
	}
	
		
	/// <summary>
	/// Stops earlier punches by name so that repeated calls do not stack, and resets scale and
	/// rotation. It then punches scale by a random 0.66–1.33 and rotation by ±20° on z. The return
	/// value is the 0.75 s rotation duration.
	/// </summary>
	public virtual float PunchRotScaleText()
	{
		ShopTextData text = textData[0];
		GameObject gameObject = text.main.gameObject;
		iTween.StopByName(gameObject, "PunchScale");
		iTween.StopByName(gameObject, "PunchRot");
		Vector3 v = new Vector3();
		Vector3 initScale = text.initScale;
		v.x = UnityEngine.Random.Range(0.66f, 1.33f);
		v.y = UnityEngine.Random.Range(0.66f, 1.33f);
		v.z = 0;
		gameObject.transform.localScale = initScale;
		Hashtable scaleArgs = new Boo.Lang.Hash();
		scaleArgs.Add("x", v.x);
		scaleArgs.Add("y", v.x);
		scaleArgs.Add("name", "PunchScale");
		scaleArgs.Add("time", 0.5f);
		iTween.PunchScale(gameObject, scaleArgs);
		v.x = 0;
		v.y = 0;
		v.z = UnityEngine.Random.Range(-20f, 20f);
		gameObject.transform.localEulerAngles = Vector3.zero;
		Hashtable rotArgs = new Boo.Lang.Hash();
		rotArgs.Add("z", v.z);
		rotArgs.Add("name", "PunchRot");
		rotArgs.Add("time", 0.75f);
		iTween.PunchRotation(gameObject, rotArgs);
		return 0.75f;
	}
	
		
	public virtual void PrincessIdle()
	{
		PrincessIdle(0.3f);
	}
	
		
	public virtual void PrincessIdle(float blend)
	{
		princessAnim.CrossFade("Idle", blend);
	}
	
		
	public virtual void PrincessTalk()
	{
		PrincessTalk(true);
	}
	
		
	/// <summary>
	/// Stopping by name before starting means only one DoPrincessTalk runs, because the coroutine
	/// is started by name.
	/// </summary>
	public virtual void PrincessTalk(bool speech)
	{
		if (speech)
			StartSpeech();
		StopCoroutine("DoPrincessTalk");
		StartCoroutine("DoPrincessTalk");
	}
	
		
	/// <summary>
	/// Plays Talk for 3.5 s of real time, then blends back to Idle.
	/// </summary>
	public virtual IEnumerator DoPrincessTalk()
	{
		princessAnim.CrossFadeQueued("Talk", 0.3f, QueueMode.PlayNow, PlayMode.StopSameLayer);
		yield return StartCoroutine_Auto(Util.WaitForRealTime(3.5f));
		princessAnim.CrossFade("Idle", 0.3f);
	}
	
		
	public virtual void InitButtons()
	{
		InitOkButton();
	}
	
		
	public virtual void InitOkButton()
	{
		// Creates the OK button data only once, so repeated InitButtons calls keep the existing
		// button.
		if (RuntimeServices.EqualityOperator(okButton, null))
		{
			okButton = new HudTutButtonData();
			InitButton(okButton, "OkButton", LocMgr.GetText("#OK_BUTTON"));
		}
	}
	
		
	public virtual void InitButtonMgr()
	{
		// Reuses a HudTutorialButtonMgr already on this object, or adds one, and links it back to
		// this tutorial.
		if (buttonMgr == null)
		{
			buttonMgr = (HudTutorialButtonMgr)(HudTutorialButtonMgr)gameObject.GetComponent(typeof(HudTutorialButtonMgr));
			if (!buttonMgr)
				buttonMgr = (HudTutorialButtonMgr)(HudTutorialButtonMgr)gameObject.AddComponent(typeof(HudTutorialButtonMgr));
			if (buttonMgr)
				buttonMgr.Init(this);
		}
	}
	
		
	/// <summary>
	/// Returns false, leaving buttonData.button null, when the root or its ButtonEx is missing;
	/// ShowButton and HideButton then do nothing. On success it stores the initial scale and hides
	/// the button at zero scale, inactive and disabled.
	/// </summary>
	public virtual bool InitButton(HudTutButtonData buttonData, string rootName, string text)
	{
		Transform root = transform.Find(rootName);
		if (root)
		{
			InitButtonMgr();
			buttonData.button = (ButtonEx)(ButtonEx)root.gameObject.GetComponent(typeof(ButtonEx));
			if (buttonData.button)
			{
				buttonData.button.SetButtonMgr(buttonMgr);
				Transform textRoot = root.Find("Price_Text");
				buttonData.textData = new ShopTextData(textRoot, buttonTextTypeSize, buttonTextFontSize, buttonMultiLineCount);
				buttonData.textData.SetText(text);
				buttonData.buttonInitScale = buttonData.button.transform.localScale;
				buttonData.button.transform.localScale = Vector3.zero;
				buttonData.button.gameObject.SetActive(false);
				buttonData.button.SetEnabled(false);
				return true;
			}
		}
		return false;
	}
	
		
	public virtual void ShowOkButton()
	{
		StartCoroutine_Auto(ShowButton(okButton));
	}
	
		
	/// <summary>
	/// The button stays disabled during the 0.25 s real-time spring grow, so no press can land
	/// mid-animation. Only after that is it enabled and the highlight added.
	/// </summary>
	public virtual IEnumerator ShowButton(HudTutButtonData  buttonData)
	{
		if (buttonData.button)
		{
			iTween.Stop(buttonData.button.gameObject);
			buttonData.button.gameObject.SetActive(true);
			buttonData.button.SetEnabled(false);
			float time = 0.25f;
			GameObject gameObject = buttonData.button.gameObject;
			Hashtable args = new Boo.Lang.Hash();
			args.Add("x", buttonData.buttonInitScale.x);
			args.Add("y", buttonData.buttonInitScale.y);
			args.Add("z", buttonData.buttonInitScale.z);
			args.Add("easeType", "spring");
			args.Add("time", time);
			args.Add("ignoretimescale", true);
			iTween.ScaleTo(gameObject, args);
			yield return StartCoroutine_Auto(Util.WaitForRealTime(time));
			buttonData.button.SetEnabled(true);
			ShowHighlight(true);
		}
	}
	
		
	public virtual void HideOkButton()
	{
		StartCoroutine_Auto(HideButton(okButton));
	}
	
		
	/// <summary>
	/// Removes the highlight and disables the button first, shrinks it over 0.33 s of real time,
	/// then deactivates it.
	/// </summary>
	public virtual IEnumerator HideButton(HudTutButtonData buttonData)
	{
		if (buttonData.button)
		{
			ShowHighlight(false);
			iTween.Stop(buttonData.button.gameObject);
			buttonData.button.gameObject.SetActive(true);
			buttonData.button.SetEnabled(false);
			float time = 0.33f;
			GameObject gameObject = buttonData.button.gameObject;
			Hashtable args = new Boo.Lang.Hash();
			args.Add("x", 0);
			args.Add("y", 0);
			args.Add("z", 0);
			args.Add("time", time);
			args.Add("ignoretimescale", true);
			iTween.ScaleTo(gameObject, args);
			yield return StartCoroutine_Auto(Util.WaitForRealTime(time));
			buttonData.button.gameObject.SetActive(false);
		}
	}
	
		
	/// <summary>
	/// Returns at once when there is no OK button. Otherwise it polls each frame and then clears
	/// okPressed, so the next wait needs a new press, while a press made before the wait is still
	/// counted.
	/// </summary>
	public virtual IEnumerator WaitForOkButton()
	{
		if (okButton.button)
		{
			while (!okPressed)
				yield return null;
			okPressed = false;
		}
	}
	
		
	public virtual void OnOK()
	{
		okPressed = true;
	}
	
		
	public virtual void ShowHighlight(bool b)
	{
		// Creates the highlight only when none exists and destroys it only when one does, so
		// repeated calls with the same value do nothing.
		if (b && !highlight)
			highlight = GlobalObj.instance.HighlightGO(gameObject);
		else if (!b && highlight)
		{
			UnityEngine.Object.Destroy(highlight.gameObject);
			highlight = null;
		}
	}
	
		
	public virtual void Update()
	{
		// The manager's button animation and input updates are driven only from here.
		if (buttonMgr)
			buttonMgr.UpdateButtons(Time.deltaTime);
	}
	
		
	public virtual void OnButtonPressed(ButtonEx button)
	{
		// Every button routed here counts as OK.
		OnOK();
	}
	
		
	protected virtual void StopSpeech()
	{
		if (speechHandle >= 0 && AudioMgr.instance)
		{
			AudioMgr.instance.StopLoop(speechHandle);
			speechHandle = -1;
		}
	}
	
		
	protected virtual void StartSpeech()
	{
		// Stopping first keeps at most one speech loop tracked by speechHandle.
		StopSpeech();
		if (AudioMgr.instance)
			speechHandle = AudioMgr.instance.PlayLoopEx(SoundType.PRINCESS_SPEECH, null, 1, AudioMgr.soundFrameDelay, false, true);
	}
	
		
	public virtual void OnShopHit()
	{
		shopHit = true;
	}
	
		
	public virtual void Main()
	{
	}
}
