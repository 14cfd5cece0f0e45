/*
 * Drives a horizontal bar of jointed skinned meshes, where the right live joint slides between two
 * x limits to show the summed progress of up to g_MaxStateCount ProgressBarStateData entries.
 * Initialize must run first: it finds the joints and renderers the other methods use, sets the
 * joint to empty, adds one state and hides the bar. Each Update advances the states, sums their
 * percentages and moves the joint toward the target at a capped speed. The _Emission alpha fades
 * in when progress first appears, and once the clamped total reaches 1 the states pause, the bar
 * waits 1.5 seconds, then it fades out.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class ProgressBar : MonoBehaviour
{
	[System.NonSerialized]
	public static int g_MaxStateCount=2;
	/// <summary>
	/// Capacity is fixed from the static count when the instance is created, so changing
	/// g_MaxStateCount later does not resize existing bars.
	/// </summary>
	ProgressBarStateData[] state=new ProgressBarStateData[g_MaxStateCount];
	int stateCount;
	
	public float maxProgressBarDelta=0.01f;
	
	/// <summary>
	/// Sum of the states' final percentages, rebuilt every Update and capped by maxProgressBar when
	/// read through GetClampedPercentage.
	/// </summary>
	float currentPercentage=-1;
	float maxProgressBar=1;
	
	[System.NonSerialized]
	public static float progressBarMaxWidth=0.6f;
	
	public virtual int GetStateCount(){return (int)stateCount;}
	public virtual ProgressBarStateData GetState (int index){return ((index<0) || (index>=stateCount))?null:state[index];}

	public virtual void SetMaxProgress (float max){maxProgressBar=max;} 
	
	/// <summary>
	/// x holds the live joint's empty position, y its full position.
	/// </summary>
	Vector2 ProgressBarLimits;
	
	Transform ProgressBarBaseLeft;
	Transform ProgressBarBaseRight;
	Transform ProgressBarTransLeft;
	Transform ProgressBarTransRight;
	
	float progressBarTargetX=-1;
	
	public VisibilityState visibilityState=VisibilityState.NONE;

	SkinnedMeshRenderer ProgressBarRenderBG;
	SkinnedMeshRenderer ProgressBarRender;
	
	public virtual void Initialize ()
	{
		ProgressBarBaseLeft = transform.Find("Joint_BarBaseLeft");
		ProgressBarBaseRight = transform.Find("Joint_BarBaseRight");
		
		ProgressBarTransLeft = transform.Find("Joint_BarLiveLeft");
		ProgressBarTransRight = transform.Find("Joint_BarLiveRight");
		
		SetupProgressBarWidth();

		Transform bgBar=transform.Find("Live_Bar");
		if(bgBar) ProgressBarRenderBG=bgBar.gameObject.GetComponent(typeof(SkinnedMeshRenderer)) as SkinnedMeshRenderer;
		
		bgBar=transform.Find("Yellow_Bar");
		if(bgBar) ProgressBarRender=bgBar.gameObject.GetComponent(typeof(SkinnedMeshRenderer)) as SkinnedMeshRenderer;
		
		progressBarTargetX = ProgressBarLimits.x;
		
		ProgressBarTransRight.transform.localPosition = new Vector3(progressBarTargetX, ProgressBarTransRight.transform.localPosition.y, ProgressBarTransRight.transform.localPosition.z);
		
		AddState();
		
		StartOut();
		
		ShowProgressBar(false);
	}
	
	/// <summary>
	/// Each new state resets every weight to an equal share, so adding the second makes both 0.5.
	/// Returns the new index, or -1 when the array is full.
	/// </summary>
	public virtual int AddState (){
		if(stateCount<state.Length){
			int retval=stateCount;
			
			state[stateCount]=new ProgressBarStateData();
			
			stateCount++;
			
			float w=1f/(float)(stateCount);
			for(int i=0; i<stateCount; ++i){
				state[i].weight=w;
			}
			
			return retval;
		}
		
		return -1;
	}
	
	public virtual void SetupProgressBarWidth ()
	{
		// Both ends sit symmetric about x -0.008: with width 0.6 the left joints go to 0.292 and
		// the right joints to -0.308, so the bar fills toward negative x.
		float width=progressBarMaxWidth;
		
		//left
			ProgressBarBaseLeft.localPosition = new Vector3(-0.008f+width*0.5f, ProgressBarBaseLeft.localPosition.y, ProgressBarBaseLeft.localPosition.z);		
			
			ProgressBarTransLeft.localPosition = new Vector3(-0.008f+width*0.5f, ProgressBarTransLeft.localPosition.y, ProgressBarTransLeft.localPosition.z);
		
		//right
		
			ProgressBarBaseRight.localPosition = new Vector3(-0.008f-width*0.5f, ProgressBarBaseRight.localPosition.y, ProgressBarBaseRight.localPosition.z);
		
		
			ProgressBarTransRight.localPosition = new Vector3(-0.008f-width*0.5f, ProgressBarTransRight.localPosition.y, ProgressBarTransRight.localPosition.z);
		
			ProgressBarLimits.x=ProgressBarBaseLeft.localPosition.x;
			ProgressBarLimits.y=ProgressBarBaseRight.localPosition.x;
	}

	/// <summary>
	/// With maxProgressBar below 1 this never reaches 1, so Finished stays false.
	/// </summary>
	float GetClampedPercentage (){ return Mathf.Min(currentPercentage, maxProgressBar);}
		
	/// <summary>
	/// Only the joint moves; currentPercentage is untouched, so while progress is above zero the
	/// next Update snaps the joint back to the states' total.
	/// </summary>
	public virtual void FillBar ()
	{
		if(ProgressBarTransRight.gameObject!=null){
			ProgressBarTransRight.gameObject.transform.localPosition=new Vector3(ProgressBarLimits.y, ProgressBarTransRight.gameObject.transform.localPosition.y, ProgressBarTransRight.gameObject.transform.localPosition.z);
		}
	}
	
	public virtual void ShowProgressBar (bool b)
	{
		if(b){
			ProgressBarTransLeft.localScale=Vector3.one;
			ProgressBarTransRight.localScale=Vector3.one;
		}else{
			ProgressBarTransLeft.localScale=Vector3.zero;
			ProgressBarTransRight.localScale=Vector3.zero;
		}
	}
	
	public virtual bool Finished ()
	{
		if(GetClampedPercentage()<1) return false;
		return true;
	}
	
	public virtual void UpdatePercentage ()
	{
		// Unlike the smooth version, this places the joint at once and gates on the unclamped
		// value, so nothing happens at zero or below.
		if(currentPercentage>0){
			progressBarTargetX = Mathf.Lerp(ProgressBarLimits.x, ProgressBarLimits.y, GetClampedPercentage());
			
    		ProgressBarTransRight.transform.localPosition = new Vector3(progressBarTargetX, ProgressBarTransRight.transform.localPosition.y, ProgressBarTransRight.transform.localPosition.z);
			
			// Only the first call after StartOut fades in; later calls check completion, and only
			// when maxProgressBar is not capping the total.
			if(visibilityState==VisibilityState.NONE){
				//show progress bar
				
				ShowProgressBar(true);
				
				StartFadeIn();
			}else{
				//check for complete if progress bar is static
				if(currentPercentage==GetClampedPercentage()) CheckBarComplete();
			}
		}
	}
	
	public virtual void UpdatePercentageSmooth ()
	{
		if(GetClampedPercentage()>0){
			progressBarTargetX = Mathf.Lerp(ProgressBarLimits.x, ProgressBarLimits.y, GetClampedPercentage());
			
			// Skipped once the joint sits on target, so CheckBarComplete runs once per arrival
			// rather than every frame.
			if(progressBarTargetX!=ProgressBarTransRight.transform.localPosition.x){
							
				if(visibilityState==VisibilityState.NONE){
					//show progress bar
					
					ShowProgressBar(true);
					
					StartFadeIn();
					
				}
				
				//smoothed update
				float step=ProgressBarTransRight.transform.localPosition.x-progressBarTargetX;
				// Filling lowers x, so step is positive while the joint lags behind. The cap is
				// maxProgressBarDelta units per second: at 0.01 the 0.6-wide bar takes 60 seconds
				// to fill. A drop in progress gives a negative step and snaps at once.
				float maxStep=maxProgressBarDelta*Time.deltaTime;
				
				if(step>maxStep){
					float newX=ProgressBarTransRight.transform.localPosition.x-maxStep;
					
					ProgressBarTransRight.transform.localPosition = new Vector3(newX, ProgressBarTransRight.transform.localPosition.y, ProgressBarTransRight.transform.localPosition.z);	
				}else{
					ProgressBarTransRight.transform.localPosition = new Vector3(progressBarTargetX, ProgressBarTransRight.transform.localPosition.y, ProgressBarTransRight.transform.localPosition.z);	
					
					CheckBarComplete();
				}
				
				
			}
			
		}
	}
	
	public virtual void CheckBarComplete ()
	{
		// Each call starts a new coroutine; the guard in StartFadeOut turns repeat fade-outs into
		// no-ops.
		if(Finished()) StartCoroutine(StartWaitAndFade());
	}
	
	public virtual IEnumerator StartWaitAndFade()
	{
		for(int i=0; i<stateCount; ++i){
			state[i].Pause(true);
		}
			
		yield return new WaitForSeconds(1.5f);
		StartFadeOut();
	}
	
	public virtual void Update ()
	{
		for(int i=0; i<stateCount; ++i){
			state[i].Update();
		}
		
		currentPercentage=0;
		for(int i=0; i<stateCount; ++i){
			currentPercentage+=state[i].GetCurrentFinalPercentage();
		}
		
		UpdatePercentageSmooth();
	}
	

	public virtual void StartOut ()
	{
		// Sets alpha instantly, with no tween, and is the only place in this class that returns
		// the state to NONE, which lets later progress fade the bar in again.
		visibilityState=VisibilityState.NONE;
		ProgressBarRender.material.SetColor("_Emission", new Color(1,1,1,0));
		ProgressBarRenderBG.material.SetColor("_Emission", new Color(1,1,1,0));
	}
	
	public virtual void StartFadeIn ()
	{
		// The guard keeps repeated calls from restarting the one-second tween, and stopping each
		// renderer's tweens first keeps an unfinished fade-out from running against the fade-in.
		if(visibilityState!=VisibilityState.FADE_IN){
			visibilityState=VisibilityState.FADE_IN;
			
			iTween.Stop(ProgressBarRender.gameObject);
			iTween.ColorTo(ProgressBarRender.gameObject, new Hashtable{{"a", 1f}, {"time", 1.0f}, {"namedcolorvalue", "_Emission"}});	
			iTween.Stop(ProgressBarRenderBG.gameObject);
			iTween.ColorTo(ProgressBarRenderBG.gameObject, new Hashtable{{"a", 1f}, {"time", 1.0f}, {"namedcolorvalue", "_Emission"}});	
			
		}		
	}
	
	public virtual void StartFadeOut ()
	{
		if(visibilityState!=VisibilityState.FADE_OUT){
			visibilityState=VisibilityState.FADE_OUT;
			
			iTween.Stop(ProgressBarRender.gameObject);
			iTween.ColorTo(ProgressBarRender.gameObject, new Hashtable{{"a", 0f}, {"time", 1.0f}, {"namedcolorvalue", "_Emission"}});	
			iTween.Stop(ProgressBarRenderBG.gameObject);
			iTween.ColorTo(ProgressBarRenderBG.gameObject, new Hashtable{{"a", 0f}, {"time", 1.0f}, {"namedcolorvalue", "_Emission"}});	
		}		
	}
}
