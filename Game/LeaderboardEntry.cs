/*
 * Drives one leaderboard row. Awake must run before Initialize, because Initialize finds the rank,
 * user ID, points and background children under the cached transform, caches their scale, rotation
 * and renderer, and wraps the three text children in ShopTextData. SetIndex fills the row for a
 * rank index from Leaderboard and picks a text material for the local player, a friend or anyone
 * else, while SetState decides which parts are active. In and Out animate the background and texts
 * with iTween in real time and share a sequence counter, so a newer call makes an older one that
 * is still running stop at its next check.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class LeaderboardEntry : PunchOnSelectButton
{
    [System.Serializable]
    public enum ShowState
    {NONE,IN,OUT,IDLE}
    
    ShowState showState;
    /// <summary>
    /// Incremented by every SetShowState call. In and Out keep the value they received and stop
    /// once it changes, so a later call cancels an earlier animation.
    /// </summary>
    int showStateSequence;

    [NonSerialized]
    public static int maxSlotCount = 4;
    [System.Serializable]
    public enum LeaderboardEntryState
    {
	  OFF,
	  EMPTY,
      PLAYER,
	  FRIEND,
	  OTHER,
	  OUT,	  
	  COUNT
	}

    public LeaderboardEntryState leaderboardEntryButtonState = LeaderboardEntryState.EMPTY;

    [System.Serializable]
    public enum LeaderboardEntryElement
    {RANK,
	ID,
    POINTS,
    BG,
    COUNT
	}

    /// <summary>
    /// These child names are searched in LeaderboardEntryElement order, so index i of each cached
    /// array below refers to element i.
    /// </summary>
    string[] leaderboardEntryElementName ={"Text_Rank",
	"Text_UserID",
    "Text_Points",
	"Bg"};

    UnityEngine.Renderer [] leaderboardEntryElementRenderer = new UnityEngine.Renderer[(int)LeaderboardEntryElement.COUNT];    

    Transform [] leaderboardEntryElementTrans = new Transform[(int)LeaderboardEntryElement.COUNT];
    Vector3[] leaderboardEntryElementInitScale = new Vector3[(int)LeaderboardEntryElement.COUNT];
    Vector3[] leaderboardEntryElementInitLocalEuler = new Vector3[(int)LeaderboardEntryElement.COUNT];
    Transform trans;
    
    // TEXT
    [System.Serializable]
    public enum LeaderboardEntryTextType
    {RANK_TEXT,
	ID_TEXT,
    POINTS_TEXT,
    COUNT}
    
    [NonSerialized]
    public static float textAppearDelay = 0.05f;
    [NonSerialized] 
    public static float textAppearTime = 0.2f; 
    /// <summary>
    /// Maps each text type to the element whose transform holds its text. This array and the size,
    /// font size and line count arrays below are all indexed by text type, so each must keep three
    /// entries in the same order.
    /// </summary>
    [NonSerialized] 
    public static LeaderboardEntryElement[] textTypeElement = {
        LeaderboardEntryElement.RANK,
	LeaderboardEntryElement.ID,		    
    LeaderboardEntryElement.POINTS};
    [NonSerialized] 
    public static float [] textTypeSize = {3.2f,9f,4f};
    [NonSerialized] 
    public static float [] textFontSize ={0.14f,0.14f,0.14f};

[NonSerialized]
public static int[] multiLineCount ={
    1,
    1,
    1};
    	
    ShopTextData[] textData = new ShopTextData[(int)LeaderboardEntryTextType.COUNT];

    /// <summary>
    /// Returns the incremented sequence number, which the caller keeps as its token for
    /// interruption checks.
    /// </summary>
    int SetShowState(ShowState newShowState)
    {
	showState = newShowState;
	showStateSequence++;    
    
	return showStateSequence;
    }
    
    public virtual bool IsOut(){
	return leaderboardEntryButtonState==LeaderboardEntryState.OUT;
    }

    public virtual void Awake()
    {
	trans = transform;
    }

    /// <summary>
    /// If a child is not found, that element's slot stays null in every cached array, and for a
    /// text element the null transform is passed to ShopTextData.
    /// </summary>
    public virtual void Initialize()
    {
	for(int i = 0; i<leaderboardEntryElementName.Length; i++){
	    leaderboardEntryElementTrans[i] = trans.Find(leaderboardEntryElementName[i]);	    
	    if(leaderboardEntryElementTrans[i]){
		leaderboardEntryElementInitScale[i] = leaderboardEntryElementTrans[i].localScale;
		leaderboardEntryElementInitLocalEuler[i] = leaderboardEntryElementTrans[i].localEulerAngles;
		leaderboardEntryElementRenderer[i] = leaderboardEntryElementTrans[i].gameObject.GetComponent(typeof(UnityEngine.Renderer)) as UnityEngine.Renderer;		
	    }
	}


	for(int i =0; i<(int)LeaderboardEntryTextType.COUNT; i++){	    	
	    textData[i] = new ShopTextData(leaderboardEntryElementTrans[(int)textTypeElement[i]],textTypeSize[i],textFontSize[i],multiLineCount[i]);
	}
    }

    public virtual void SetIndex(int rankIndex)
    {	
	// An index outside the range Leaderboard reports, or a negative min or max rank, means there
	// is no data for this row, so only the background is shown.
	if(rankIndex < 0 || 
	   rankIndex >= Leaderboard.GetEaMaxRange() ||
	   Leaderboard.GetEaMinRank() < 0 ||
	   Leaderboard.GetEaMaxRank() < 0
	   ){
	    SetState(LeaderboardEntryState.EMPTY);
	    return;
	}	

	// display rank
	for(int i = 0; i<(int) LeaderboardEntryTextType.COUNT; i++){
	    EnableText((LeaderboardEntryTextType)i,true);	    
	}

	SetText(LeaderboardEntryTextType.RANK_TEXT,Leaderboard.Index2Rank(rankIndex).ToString());

	// This is the position in the loaded score list. For example, rank index 12 with the loaded
	// block starting at index 10 gives score index 2.
	int scoreIndex = rankIndex-Leaderboard.Rank2Index(Leaderboard.GetEaMinRank());	

	UnityEngine.SocialPlatforms.IScore localScore = Leaderboard.GetEaLocalScore();

	String userName = null;
	
	// The local player's row is matched by rank rather than through the score list, so it uses the
	// local score and material 1 even when it lies outside the loaded block.
	if(rankIndex ==Leaderboard.Rank2Index(localScore.rank)){
	    // own player name	    
	    userName = Leaderboard.GetLocalUserName();	    
	    SetTextMaterial(LeaderboardEntryTextType.ID_TEXT,LeaderboardMgr.instance.textMaterial[1]);
	    SetTextMaterial(LeaderboardEntryTextType.RANK_TEXT,LeaderboardMgr.instance.textMaterial[1]);

	    // The local name is cut to 15 characters plus "...", while other players' names below are
	    // cut to 16 plus "...".
	    if(userName.Length>16){
		userName = userName.Substring(0,15)+"...";				
	    }
	    SetText(LeaderboardEntryTextType.ID_TEXT,userName);
	    SetText(LeaderboardEntryTextType.POINTS_TEXT,ProcessFormattedText(localScore.formattedValue));	    	    	    
	}
	else if(scoreIndex<0 || scoreIndex >= Leaderboard.GetEaScoreCount()){
	    SetTextMaterial(LeaderboardEntryTextType.ID_TEXT,LeaderboardMgr.instance.textMaterial[0]);
	    SetTextMaterial(LeaderboardEntryTextType.RANK_TEXT,LeaderboardMgr.instance.textMaterial[0]);

	    // unknown
	    SetText(LeaderboardEntryTextType.ID_TEXT,"????????");
	    SetText(LeaderboardEntryTextType.POINTS_TEXT,"???");
	}
	else{
	    SetTextMaterial(LeaderboardEntryTextType.RANK_TEXT,LeaderboardMgr.instance.textMaterial[0]);

	    UnityEngine.SocialPlatforms.IScore score = Leaderboard.GetEaScore(scoreIndex);
	    UnityEngine.SocialPlatforms.IUserProfile profile = Leaderboard.Id2UserProfile(score.userID);
	    // others
	    if(profile == null) {
		// unknown
		SetTextMaterial(LeaderboardEntryTextType.ID_TEXT,LeaderboardMgr.instance.textMaterial[0]);
		SetText(LeaderboardEntryTextType.ID_TEXT,"????????");						
	    }
	    else{
		userName = profile.userName;
		if(userName.Length>16){
		    userName = userName.Substring(0,16)+"...";				
		}
		SetText(LeaderboardEntryTextType.ID_TEXT,userName);
		// Friends get material 2, and everyone else gets material 0.
		SetTextMaterial(LeaderboardEntryTextType.ID_TEXT,LeaderboardMgr.instance.textMaterial[profile.isFriend?2:0]);		
	    }
	    SetText(LeaderboardEntryTextType.POINTS_TEXT,ProcessFormattedText(score.formattedValue));	    		    
	}

	ShowElement(LeaderboardEntryElement.BG,true);
    }

    /// <summary>
    /// Cuts the text at the first suffix found, checking them in list order, so "1,200 Points"
    /// becomes "1,200". Text without any listed suffix is returned unchanged.
    /// </summary>
    public virtual string ProcessFormattedText(string inText)
    {
	// remove suffix
	String[] suffix = {" Points"," Point"," Puntos"," Punto"};
	String outText = inText;
	int pos;
	for(int i = 0; i<suffix.Length; i++){
	    pos = outText.IndexOf(suffix[i]);
	    if(pos>=0){		
		outText = outText.Substring(0,pos);
		break;
	    }
	}
	return outText;	
    }


    public virtual void SetText(LeaderboardEntryTextType textType, String name)
    {	
	textData[(int)textType].SetText(name);
    }

    public virtual void SetTextMaterial(LeaderboardEntryTextType textType, UnityEngine.Material mat)
    {
	textData[(int)textType].SetMaterial(mat);
    }

    public virtual void EnableText(LeaderboardEntryTextType textType, bool b)
    {	
	textData[(int)textType].EnableText(b);
    }
    
    public virtual void DisableAllTexts()
    {
	for (int i =0; i<textData.Length; i++){
	    textData[i].EnableText(false);
	}
    }

    /// <summary>
    /// OUT changes nothing visible and leaves the row as Out's animation left it. PLAYER, FRIEND,
    /// OTHER and COUNT activate every element. Because ShowAll always turns the texts off, they
    /// stay hidden until SetIndex or TextIn enables them.
    /// </summary>
    public virtual void SetState(LeaderboardEntryState state)
    {
	leaderboardEntryButtonState = state;
	switch(leaderboardEntryButtonState){
	    case LeaderboardEntryState.OFF:		
		ShowAll(false);
		break;
	    case LeaderboardEntryState.EMPTY:
		ShowAll(false);
		ShowElement(LeaderboardEntryElement.BG,true);
		break;
	    case LeaderboardEntryState.OUT:
		break;
	    default:
		ShowAll(true);
		break;
	}	    
    }
    
    /// <summary>
    /// Only elements that have a renderer are toggled. Every text is turned off whatever the value
    /// of b.
    /// </summary>
    public virtual void ShowAll(bool b)
    {
	for(int i=0; i<leaderboardEntryElementRenderer.Length; i++){
	    if(leaderboardEntryElementRenderer[i] != null)	    
		leaderboardEntryElementRenderer[i].gameObject.SetActive(b);
	}	
	DisableAllTexts();
    }

    public virtual void ShowElement(LeaderboardEntryElement elem, bool b)
    {
	if(leaderboardEntryElementRenderer[(int)elem])
	    leaderboardEntryElementRenderer[(int)elem].gameObject.SetActive(b);
    }

    /// <summary>
    /// Does nothing if the row is already entering or shown. The background starts scaling without
    /// waiting, then the texts pop in one after another. The state reaches IDLE only if no other
    /// SetShowState call happened in the meantime.
    /// </summary>
    public virtual IEnumerator In()
    {
	if(showState==ShowState.IN ||
	   showState==ShowState.IDLE
	   ) yield break;	

	int currentSequence = SetShowState(ShowState.IN);	
	
	ElementIn(LeaderboardEntryElement.BG);
	
	for(int i = 0; i<(int)LeaderboardEntryTextType.COUNT; i++){
	    yield return StartCoroutine(TextIn(i));
	    if(showStateSequence != currentSequence) yield break; // interrupted
	}
	
	SetShowState(ShowState.IDLE);	

    }
    
    /// <summary>
    /// The text springs from zero to the scale ShopTextData recorded, and then this waits
    /// textAppearDelay in real time. The next text therefore starts 0.05 s later while this 0.2 s
    /// tween is still running.
    /// </summary>
    public virtual IEnumerator TextIn(int i){
	if(textData==null || i>=textData.Length || textData[i]==null) yield break;
	
	Transform textTrans = textData[i].GetTransform();
	GameObject trGO = textTrans.gameObject;
	Vector3 initScale = textData[i].initScale;

	textTrans.localScale = Vector3.zero;	

	textData[i].EnableText(true);
	
	iTween.Stop(trGO);
	iTween.ScaleTo(trGO,new Hashtable{
	    {"x",initScale.x},
	    {"y",initScale.y},
	    {"z",initScale.z},	    
	    {"easeType","spring"},
	    {"time",textAppearTime},
	    {"ignoretimescale",true}});	
	
	yield return StartCoroutine(Util.WaitForRealTime(textAppearDelay));
    }
    
    /// <summary>
    /// Does nothing if the row is already leaving or hidden. The object is reactivated because
    /// Unity coroutines need an active object. Texts shrink first, then the background, and only a
    /// run that is not interrupted resets the state to NONE and marks the entry OUT.
    /// </summary>
    public virtual IEnumerator Out()
    {
	if(showState==ShowState.OUT ||
	   showState==ShowState.NONE
	   ) yield break;
	
	int currentSequence = SetShowState(ShowState.OUT);	
	
	gameObject.SetActive(true);

	for(int i = 0; i<(int)LeaderboardEntryTextType.COUNT; i++){
	    yield return StartCoroutine(TextOut(i));
	    if(currentSequence != showStateSequence) yield break; // interrupted
	}      	

	yield return StartCoroutine(ElementOut(LeaderboardEntryElement.BG));
	if(currentSequence != showStateSequence) yield break; // interrupted    

	SetShowState(ShowState.NONE);		
	SetState (LeaderboardEntryState.OUT);

    }
    
    /// <summary>
    /// Only x and y are tweened to zero, and z keeps its current value.
    /// </summary>
    public virtual IEnumerator TextOut(int i)
    {
	Transform textTrans = textData[i].GetTransform();
	GameObject trGO = textTrans.gameObject;
	
	iTween.Stop(trGO);	
	iTween.ScaleTo(trGO,new Hashtable{
	    {"x",0f},
	    {"y",0f},
	    {"easeType","spring"},
	    {"time",textAppearTime},
	    {"ignoretimescale",true}});        	
	    
	yield return StartCoroutine(Util.WaitForRealTime(textAppearDelay));
    }

    /// <summary>
    /// Enables the renderer rather than activating the game object, then springs the element from
    /// zero up to the scale cached in Initialize. Unlike the other tweens, it does not wait.
    /// </summary>
    public virtual void ElementIn(LeaderboardEntryElement elem)
    {
	if(leaderboardEntryElementRenderer[(int)elem])
	    leaderboardEntryElementRenderer[(int)elem].enabled = true;
	
	Vector3 origScale = leaderboardEntryElementInitScale[(int)elem];
	
	GameObject elemGO = leaderboardEntryElementTrans[(int)elem].gameObject;
	elemGO.transform.localScale = Vector3.zero;
	iTween.Stop(elemGO);
	iTween.ScaleTo(elemGO,new Hashtable{
	    {"x",origScale.x},
	    {"y",origScale.y},
	    {"z",origScale.z},
	    {"easeType","spring"},
	    {"time",textAppearTime},
	    {"ignoretimescale",true}});	
    }

    public virtual IEnumerator ElementOut(LeaderboardEntryElement elem)
    {

	GameObject elemGO = leaderboardEntryElementTrans[(int)elem].gameObject;
	
	iTween.Stop(elemGO);	
	iTween.ScaleTo(elemGO,new Hashtable{
	    {"x",0f},
	    {"y",0f},
	    {"easeType","spring"},
	    {"time",textAppearTime},
	    {"ignoretimescale",true}});        	
	
	yield return StartCoroutine(Util.WaitForRealTime(textAppearDelay));
    }
}
