/*
 * Drives scene changes, the HUD and modal dialog boxes for the game manager. Menu handlers such as
 * OnStageSelect, OnLevelSelect, OnChallengeMode and OnEndlessAssaultMode first check star
 * requirements, then call LoadLevel. LoadLevel records currentLevel and either starts the briefing
 * coroutine or fades the loading screen in and hands off to OnLoadNewLevel. OnLoadNewLevel tears
 * down pools and the shop, saves, and performs the scene load; OnLevelWasLoaded then fades back
 * out and re-enables pausing. InitHUD finds or builds the HUD camera and wires up its children
 * through SetupHUD. Dialogs run as a coroutine: InitDialog spawns the box and tweens it in,
 * DoUpdateDialog polls buttons each frame and reports through a callback, and HideDialog tweens it
 * out.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


// Global game manager, singleton
public partial class GlobalObj:MonoBehaviour{
    /// <summary>
    /// Same as OnLoadNewLevel(object) except that it passes showBrief true, so the HUD renderer
    /// stays on; the object argument is ignored and only matches the callback signature LoadLevel
    /// uses.
    /// </summary>
    public virtual void OnLoadNewLevelSB(object obj){OnLoadNewLevel(true,true);} //NOT OBSOLETE!! Since it changes state
    public virtual void OnLoadNewLevel(object obj){OnLoadNewLevel(false,true);}
    /// <summary>
    /// Loads the empty scene first, then lets OnLoadNewLevel load currentLevel, which RestartLevel
    /// set to the running scene.
    /// </summary>
    public virtual void OnRestartLevel(object obj){Application.LoadLevel("00_Empty");OnLoadNewLevel(false,true);}
    /// <summary>
    /// Does nothing when currentLevel is empty. Otherwise the order matters: pools and shop are
    /// torn down and progress is saved while the old scene still exists. currentProfile is re-read
    /// after the save. The HUD is disabled unless a briefing is on screen, and only then is the new
    /// scene requested.
    /// </summary>
    public virtual void OnLoadNewLevel(bool showBrief,bool destroyPools){

        if(currentLevel.Length>0){
            if(destroyPools) DestroyPools();
            DestroyShop();
            if(menuPlankData!=null) menuPlankData.SetTitlePrefab(MenuPlankData.TitleType.TEXT_TITLE);//Set default title of in-game menu plank
            OnSave();
            currentProfile= SaveData.instance.CurrentProfile();

            instance.mgrUpdate=true;

            if(!briefingShowing)instance.SetHudMode(HudMode.HUD_DISABLED);
            // Without a briefing the HUD camera stops rendering during the load; with one it stays
            // visible.
            if(!showBrief&& hudCamera)hudCamera.EnableRenderer(false);
            

            // With RTT_Process the scene loads asynchronously and asyncLoad keeps the operation.
            // Otherwise the empty scene is loaded before the target. A garbage collection runs
            // first in both cases.
            if(RTT_Process){
                System.GC.Collect();
                asyncLoad = Application.LoadLevelAsync(currentLevel);
            }else{
                System.GC.Collect();
                Application.LoadLevel("00_Empty");
                Application.LoadLevel(currentLevel);
            }
        }
    }
    /// <summary>
    /// Clears only the first three entries of mgr, which must hold at least three.
    /// </summary>
    public virtual void DestroyPools(){
        var a = default(int);
        for(a=0;a< 3; ++a)
            mgr[a].Clear();
    }
    /// <summary>
    /// Fade-out callback: it turns the pause button back on only if it is still in the disabled
    /// mode set by OnLevelWasLoaded, so a mode chosen elsewhere during the fade is kept.
    /// </summary>
    public virtual void inGameFadeOutFinishCB(object _object){
        if(instance.pauseButtonMode==PauseButtonMode.PAUSE_PAUSE_DISABLED)
            instance.SetPauseMode(PauseButtonMode.PAUSE_PAUSE);

    }
    /// <summary>
    /// Unity calls this after each scene load. The pause button stays disabled until the loading
    /// screen has faded out and inGameFadeOutFinishCB turns it back on.
    /// </summary>
    public virtual void OnLevelWasLoaded(int level){

        frameCount = 0;
        AudioMgr.instance.OnLevelWasLoaded();
        autoPauseEnabled=true;
        instance.SetPauseMode(PauseButtonMode.PAUSE_PAUSE_DISABLED);
        // it is the responsibility of the loading screen to fade in/out
        LoadingScreen.instance.FadeOut(LoadingScreen.instance.DefFadeOutTime(), (inGameFadeOutFinishCB), null);

    }

    /// <summary>
    /// Both short overloads hand OnLoadNewLevel(object) to the fade, which ends in
    /// OnLoadNewLevel(false, true): pools are destroyed and the HUD renderer is hidden.
    /// </summary>
    public virtual void LoadLevel(string newLevel){LoadLevel(newLevel,false,new NewLevelDlgt(this.OnLoadNewLevel));} //OBSOLETE
    public virtual void LoadLevel(string newLevel, bool showBrief){LoadLevel(newLevel,showBrief,new NewLevelDlgt(this.OnLoadNewLevel));}
    /// <summary>
    /// Stores newLevel in currentLevel for the later load step. When a briefing is requested and
    /// ShowBriefing allows it, asyncLoad is cleared and BriefingShowAsync is started by name.
    /// Otherwise callback, re-wrapped as Action&lt;object&gt;, or null when there is none, goes to
    /// the loading screen's FadeIn.
    /// </summary>
    public virtual void LoadLevel(string newLevel, bool showBrief, NewLevelDlgt callback){
        currentLevel = newLevel;
        if(showBrief&& instance.ShowBriefing()){
            asyncLoad=null;
            StartCoroutine("BriefingShowAsync");
        }else LoadingScreen.instance.FadeIn(callback != null ? new Action<object>(callback) : null);
    }
    /// <summary>
    /// Reloads the scene that is running now through OnRestartLevel; the briefing is requested for
    /// normal levels and skipped in challenges.
    /// </summary>
    public virtual void RestartLevel(){
        menuPlankData.menuPlankMode = MenuPlankData.MenuPlankMode.PLANK_RESTART;        
        LoadLevel(Application.loadedLevelName,!IsChallenge(),(new NewLevelDlgt(this.OnRestartLevel)));
    }

    /// <summary>
    /// Returns STAGE_WAIT_ASSETLOAD while the endless-assault dependency check fails, and
    /// NOT_ENOUGH_STARS when the profile total is below endlessAssaultModeMinStars; for example, 40
    /// stars against a minimum of 50 stops here. Neither path changes any state. Only past both
    /// checks are the planks, the music and the mode touched.
    /// </summary>
    public virtual StageState OnEndlessAssaultMode(){
        if(!ConstData.instance.CheckEaDependency()) return StageState.STAGE_WAIT_ASSETLOAD;
        int stars = SaveData.instance.CurrentProfile().ComputeStarCount();
        if(stars < ConstData.instance.endlessAssaultModeMinStars)
        {
            Debug.Log("Not enough stars!");
            return StageState.NOT_ENOUGH_STARS;
        }

        if(menuPlankData.currentPlanksDownType == MenuPlankData.PlanksDownType.PLANKS_EA_LEADERBOARD)
          menuPlankData.DestroyPlanksDownPrefab();

        StopMusic(); //stop music

        InitializeEndlessAssaultMode();
        InGameEndlessAssaultMode(false);

        
        // Important! This must be called BEFORE LoadEndlessFirstAssault()
        UpsightMgr.SendContentRequest("endless_select", false);
        LoadEndlessFirstAssault();
        return StageState.STAGE_SELECT_GOTOLEVEL;
    }
    /// <summary>
    /// Uses the scene of the first endlessAssaultData entry, or a fixed scene name when the table
    /// is empty, and loads it with the briefing requested.
    /// </summary>
    public virtual void LoadEndlessFirstAssault(){
        string fisrtLevel = null;

        if(ConstData.instance.endlessAssaultData.Length > 0)
            fisrtLevel = ConstData.instance.endlessAssaultData[0].sceneName;
        else
            fisrtLevel = "Baked_EndlessAssault_01";

        LoadLevel(fisrtLevel,true);
    }

    /// <summary>
    /// The gate reads only the first challenge entry's minStars, so challengeData must not be
    /// empty.
    /// </summary>
    public virtual bool OnChallengeMode(){
        int stars = SaveData.instance.CurrentProfile().ComputeStarCount();
        if(stars < ConstData.instance.challengeData[0].minStars)
        {
            Debug.Log("Not enough stars!");
            return false;
        }
        
        LoadChallengeSelect();
        return true;
    }
    /// <summary>
    /// Ends any running challenge before loading the selection scene, which is loaded without a
    /// briefing.
    /// </summary>
    public virtual void LoadChallengeSelect(){
        EndChallenge();
        LoadLevel("Baked_03_ChallengeSelect",false);
    }

    // Trophy room
    public virtual void OnTrophyRoom(){
        Debug.Log("Loading trophy room");        
        LoadLevel("Baked_04_TrophyRoom");
        GenericEvent.LogEvent("OnTrophyRoom", false);
    }

    /// <summary>
    /// Shorthand that logs the event as untimed.
    /// </summary>
    public static void LogCustomEvent(string eventName) { LogCustomEvent(eventName, false); }
    public static void LogCustomEvent(string eventName, bool bTimed) { GenericEvent.LogEvent(eventName, bTimed); }

    // Only shows shop, does not load it.
    public virtual void OnShowShop(ShopType shopType){OnShowShop(shopType,ShopMode.UPGRADE_MODE);} 

    /// <summary>
    /// Shows the HUD and stores the chosen type and mode. It opens the paused drop-down plank for
    /// the three listed shop types: the stage-select shop passes false as the third flag, where
    /// lobby and level-select pass true. It then starts the shop with the stored values. Any other
    /// ShopType gets no drop-down but still reaches StartShopShow.
    /// </summary>
    public virtual void OnShowShop(ShopType shopType,ShopMode shopMode){
        if(hudCamera)hudCamera.Init();
        SetHudRootActive(true);
        selectedShopType = shopType;
        selectedShopMode = shopMode;
        switch(shopType){
            case ShopType.STAGE_SELECT_SHOP:{
                StartPausedDropDownShow(MenuPlankData.MenuPlankMode.PLANK_SHOP,1,false,true,false);
                break;
            }
            case ShopType.LOBBY_SHOP:
            case ShopType.LEVEL_SELECT_SHOP:{
                StartPausedDropDownShow(MenuPlankData.MenuPlankMode.PLANK_SHOP,1,true,true,false);
                break;
            }
        }
        StartShopShow(selectedShopType,selectedShopMode);
    }
    /// <summary>
    /// Returns STAGE_IS_LOCKED for a negative minStars, and also when ConstData is missing or the
    /// index is past stageData. Returns NOT_ENOUGH_STARS when the profile has fewer stars than
    /// needed, for example 12 against 15. Otherwise it sends the content requests and loads the
    /// stage's level-select scene.
    /// </summary>
    public virtual StageState OnStageSelect(int stage){
        if(ConstData.instance && stage<ConstData.instance.stageData.Length){            
            int starsNeeded=ConstData.instance.stageData[stage].minStars;
            
            //negative star count means the stage is locked, entirely.
            if(starsNeeded<0){
                Debug.Log("The stage is locked");
                return StageState.STAGE_IS_LOCKED;
            }
            else{
                int playerStars = SaveData.instance.CurrentProfile().ComputeStarCount();
                if(playerStars<starsNeeded){
                    Debug.Log("Not enough stars!");
                    // This path returns NOT_ENOUGH_STARS, so callers can tell the player why the
                    // stage won't open.
                    return StageState.NOT_ENOUGH_STARS;
                }            
            }

            UpsightMgr.SendContentRequest("area_select", false);
            UpsightMgr.PreloadContentRequest("level_select");
            
            LoadLevelSelect(stage);

            return StageState.STAGE_SELECT_GOTOLEVEL;
        }
        return StageState.STAGE_IS_LOCKED; //Well, actually it could be no data... but it is really odd to happen so let's consider locked stage as no data error..
    }
    public virtual void LoadLevelSelect(){LoadLevelSelect(currentStageIndex);}

    public virtual string GetStageSelectLevelName(){ return "02_Stage_Select_6_Opt"; }
    // assumes current index is updated to the level desired to be loaded.
    public virtual void LoadStageSelect(){
        UpsightMgr.PreloadContentRequest("area_select");
        instance.LoadLevel(GetStageSelectLevelName());  //GO TO STAGE SELECT
        currentStageIndex = (-1);
    }
    /// <summary>
    /// Builds the name from the stage number plus five, zero-padded to two digits, and the stage
    /// name: stageIndex 0 gives Baked_05_ and stageIndex 7 gives Baked_12_, each followed by the
    /// stage name and _Assault_Select. The stage name is read at currentStageIndex, which
    /// LoadLevelSelect sets to stageIndex before calling.
    /// </summary>
    public virtual string GetLevelSelectName(int stageIndex){
        return "Baked_"+(stageIndex+5).ToString("00")+"_"+ConstData.instance.stageData[currentStageIndex].stageName+"_Assault_Select";
    }
    /// <summary>
    /// The star counter is hidden first in both cases. A negative index goes back to stage select.
    /// Any other index becomes currentStageIndex, which GetLevelSelectName and later OnLevelSelect
    /// read.
    /// </summary>
    public virtual void LoadLevelSelect(int stageIndex){

        ShowStarCount(false);
        currentStageIndex=stageIndex;
        if(currentStageIndex<0){                        
            LoadStageSelect();
        }
        else{ // assumes current index is updated to the level desired to be loaded.

            string levelSelectName = GetLevelSelectName(stageIndex);
            Debug.Log("Loading assault select: "+levelSelectName);
            LoadLevel(levelSelectName);

         
        }
    }
    /// <summary>
    /// The scene name comes from currentStageIndex, set earlier by LoadLevelSelect, and the new
    /// currentLevelIndex, with useBakedStages passed through. The level loads with the briefing
    /// requested.
    /// </summary>
    public virtual void OnLevelSelect(int level){
        StopMusic();
        currentLevelIndex=level;
        string levelToBeLoaded = ConstData.instance.ComputeSceneName(currentStageIndex, currentLevelIndex, useBakedStages);

        Debug.Log("Loading assault: "+levelToBeLoaded);

        UpsightMgr.SendContentRequest("level_select", false);
        instance.LoadLevel(levelToBeLoaded, true);

    }

    public virtual bool ShowBriefing(){
        return showBriefing;
    }

    /// <summary>
    /// Indexes hudMsgGO by the enum's integer value, so HUD_Message order must match the hudMsgName
    /// order InitInGameHUD fills it from; entries whose object was not found are not filled there.
    /// </summary>
    public virtual GameObject GetHudMsgGO(HUD_Message hudMsg){
        return hudMsgGO[(int)hudMsg];
    }

    public virtual AspectType GetAspectType(){
        // Falls back to 16:9 when no aspect prefab is selected or no HUD_Camera component is
        // cached.
        return (selectedAspect<0 || hudCamera==null)?AspectType.ASPECT_16_9:hudCamera.aspectType;
    }
    public virtual string GetCurrentAspectName(){
        // Empty when selectedAspect is negative, as InitHUD leaves it when no prefab could be
        // chosen.
        return selectedAspect>=0?instance.aspect2Prefab[selectedAspect].name:string.Empty;
    }

    // creates the hud from loaded prefabs
	public virtual void InitHUD(){if(Camera.main)InitHUD(Camera.main.aspect);}
	/// <summary>
	/// With a HUD camera already cached, only the message state and the right HP joint are reset,
	/// with the joint's x set to HPBarLimits.y. Otherwise an object named HUD_Camera that has a HUD
	/// child is reused as it is, and the method returns before the component lookup and the
	/// DontDestroyOnLoad call at the end. Failing that, the prefab with the nearest aspect is
	/// instantiated.
	/// </summary>
	public virtual void InitHUD(float aspect){
		if(currentHudCam){
            SetupInitialMsgState();
            if(HP_TransRight!=null){
                float newX=HPBarLimits.y;                
                HP_TransRight.localPosition = (new Vector3(newX,HP_TransRight.localPosition.y,HP_TransRight.localPosition.z));
            }
        }
        else{
		    GameObject go=null;
		    go = GameObject.Find("HUD_Camera");
		    if(go)currentHudCam = go.camera;

            if(currentHudCam){ 			    
                hudRoot=currentHudCam.transform.Find("HUD"); 
                // Already has HUD camera on scene.
			    if(hudRoot!=null){SetupHUD();return;}
            }

		    // Picks the entry with the smallest absolute aspect difference; ties keep the earlier
		    // entry because equal values are skipped. For aspect 1.6 with entries 1.333 and 1.778,
		    // the differences are 0.267 and 0.178, so the second wins. An empty aspect2Prefab
		    // leaves selectedAspect at -1 and no HUD is made.
		    var closestAspectFound = float.MaxValue;
		    selectedAspect = (-1);
		    var aspectTest = default(int);
		    for(aspectTest=0;aspectTest<aspect2Prefab.Length;++aspectTest){
			    var testValue = Mathf.Abs(aspect2Prefab[aspectTest].aspect-aspect);
			    if(testValue>=closestAspectFound)continue;
			    closestAspectFound=testValue;
			    selectedAspect = aspectTest;
		    }
		    if(selectedAspect<0)return;		    
		    var obj = (GameObject)Instantiate(aspect2Prefab[selectedAspect].prefab);
		    // The name lets the GameObject.Find lookup above locate this instance on later calls.
		    obj.name="HUD_Camera";
		    currentHudCam = obj.camera;
		    hudRoot=currentHudCam.transform.Find("HUD");		
		    if(hudRoot){
			    SetupHUD();
			    hudState = HUD_State.HUD_ENTER;
		    }

		    if(currentHudCam){
                hudCamera = currentHudCam.GetComponent("HUD_Camera") as HUD_Camera;
                Util.RecursiveDontDestroyOnLoad(currentHudCam.transform);
            }

	    }
    }
    // Convenience dialog creation which shows a dialog box at
    // the default position which is right in front of the default camera.
    public virtual void InitDialog(string text,DialogButtonConfig buttonConf)
    {
        // The box starts 2 units further along world z than the HUD camera and flies to
        // g_DefDialogPos. No button polling is started here, unlike ShowDialog.
        Vector3 dialogPos = hudCamera.transform.position;
        dialogPos.z += 2;
        InitDialog(text,dialogPos,buttonConf,g_DefDialogPos,menuButtonLayer,dialogPrefab);
    }

    // Convenience dialog shower which loads the default dialog,shows it at the default HUD pos 
    // " " (same as above).
    public virtual void ShowDialog(string text,DelegateDialogSelect onSelect,object onSelectData, DialogButtonConfig buttonConf)
    {
        // InitHUD must run first because hudCamera is read next.
        instance.InitHUD();//make sure HUD is initialized
            
        Vector3 dialogPos = hudCamera.transform.position;
        dialogPos.z += 2;
        ShowDialog(text,dialogPos,onSelect,onSelectData,buttonConf);
    }
    // Convenience dialog shower which shows a coroutine solely from the defaults
    public virtual void ShowDialog(string text,Vector3 dialogPos,
                    DelegateDialogSelect onSelect,object onSelectData, 
                    DialogButtonConfig buttonConf){
        ShowDialog(text,dialogPos,onSelect,onSelectData,buttonConf,g_DefDialogPos);
    }
    // " " (same as above)
    public virtual void ShowDialog(string text,Vector3 dialogPos,
                    DelegateDialogSelect onSelect,object onSelectData, 
                    DialogButtonConfig buttonConf, Vector3 targetPos){
        ShowDialog(text,dialogPos,onSelect,onSelectData,buttonConf,targetPos,menuButtonLayer);
    }
    // " " (same as above but with a specific collision layer for the button colliders). 
    public virtual void ShowDialog(string text,Vector3 dialogPos,
                    DelegateDialogSelect onSelect,object onSelectData,
                    DialogButtonConfig buttonConf, Vector3 targetPos,int colLayer){
       // Returns at once; the dialog's lifetime is handled by the started coroutine.
       StartCoroutine_Auto(ShowDialog(text,dialogPos,onSelect,onSelectData
                                        ,buttonConf,targetPos,colLayer,dialogPrefab));
    }
    // This shows a dialog box specifying all the requiste parameters. 
    // " "
    public virtual System.Collections.IEnumerator ShowDialog(string text, Vector3 dialogPos, 
                        DelegateDialogSelect onSelect, object onSelectData, 
                        DialogButtonConfig buttonConf, Vector3 targetPos,
                        int colLayer, GameObject prefab){
        
        // The box flies from dialogPos to targetPos and waits in DoUpdateDialog until a result is
        // reported or the dialog is aborted. HideDialog then sends it back toward dialogPos.
        InitDialog(text,dialogPos,buttonConf,targetPos,colLayer,prefab);

        yield return StartCoroutine(DoUpdateDialog(onSelect,onSelectData));

        HideDialog(dialogPos);

    }    
    public virtual void InitDialog(string text, Vector3 dialogPos, DialogButtonConfig buttonConf, 
                                    Vector3 targetPos, int colLayer, GameObject prefab){
        if(prefab==null)prefab=dialogPrefab;// Use default dialog box prefab if prefab is not specified
        
        // An open dialog is reused: only its text and buttons change, and the new position,
        // target, layer and prefab are ignored.
        if(dialog!=null){
            SetDialogText(text);
            DialogSetButtonConfig(buttonConf);
        }
        else{
            instance.InitHUD();//make sure HUD is initialized
            // Records whether the HUD camera was active before the HUD is forced on for the
            // dialog.
            dialogHudCameraWasActive = currentHudCam.gameObject.activeInHierarchy; 
            if(!dialogHudCameraWasActive)
                SetHudRootActive(true);//show dialog;
            dialog=(GameObject)Instantiate(prefab);            
       
            if(dialog){                
                dialogAbort = false;
                //initialize custom menu for the dialog box
                RecursiveInitializeCustomMenu(dialog.transform, dialogButtonData.buttonData, dialogButtonTypeName);
                ActivateButtons(dialogButtonData.buttonData);


                //initialize text
                Transform dialogTextTrans = dialog.transform.Find("Dialog");
                if(dialogTextTrans){
                    // initDialogCharSize keeps the TextMesh's starting size, which SetDialogText
                    // passes to the wrapper on every text change.
                    dialogTM=ConstData.instance.OverrideFont((dialogTextTrans.gameObject.GetComponent(typeof(TextMesh))) as TextMesh);
                    if(dialogTM){
                        initDialogCharSize=dialogTM.characterSize;
                        SetDialogText(text);
                    }
                }

                //for blocking input
                dialogTextTrans=dialog.transform.Find("MenuButtonBlocker");
                // The blocker is moved to colLayer, the layer the caller chose for button
                // collisions.
                if(dialogTextTrans) dialogTextTrans.gameObject.layer=colLayer;
                
                DialogSetButtonConfig(buttonConf);
                
                // set intial rot and pos
                dialog.transform.position=dialogPos;
                // From zero scale and a tilted rotation, the box springs to full size and upright
                // over 0.33 s. ignoretimescale keeps the tweens running while the time scale is
                // zero. The move tween sets only x and y, so z stays at dialogPos.z.
                dialog.transform.localScale=Vector3.zero;//initial state = 0
                dialog.transform.localEulerAngles=new Vector3(0,180,25);
                
                //tween scale,
                iTween.ScaleTo(dialog,  iTween.Hash("x",1,"y",1,"z",1
                                                , "easeType","spring"
                                                , "time",0.33f,"ignoretimescale",true));

                //tween rotation
                iTween.RotateTo(dialog, iTween.Hash("x",0,"y",180f,"z",0,
                                               "easeType","spring",
                                               "time",0.33f,"ignoretimescale", true));

                //tween pos
                iTween.MoveTo(dialog, iTween.Hash("x", targetPos.x, "y", targetPos.y, 
                                            "time",0.3f,
                                            "ignoretimescale", true));
                
            }
        }       
    }
    public virtual void SetDialogText(string text){
        // The box is set to unit scale while the text is assigned and wrapped, then its previous
        // scale is put back, so the wrapper runs at full size even during the scale tween that
        // starts from zero.
        Vector3 localRot=instance.dialog.transform.localScale;
        dialog.transform.localScale=Vector3.one;
        dialogTM.text=text;
        TextWrapper.WrapCharSize(dialogTM,9f,initDialogCharSize,3);
        dialog.transform.localScale=localRot;
    }

    // Does not set the callback. Just initializes the buttons that will appear on screen.
    public virtual void DialogSetButtonConfig(DialogButtonConfig buttonConf){
        // When only one button is shown, it is moved to the midpoint of both buttons' current x
        // positions: with Accept at -1 and Cancel at 1, the lone button goes to 0. Both children
        // must exist. A config not listed changes nothing.
        Transform acceptButton = dialog.transform.Find("Accept");
        Transform cancelButton = dialog.transform.Find("Cancel");
        float blP = (acceptButton.localPosition.x + cancelButton.localPosition.x) /2.0f;
        
        switch(buttonConf){
            case(DialogButtonConfig.SHOW_BOTH):{
                
                acceptButton.gameObject.SetActive(true);
                cancelButton.gameObject.SetActive(true);
                
                break;
            }
            case(DialogButtonConfig.SHOW_NONE):{
                acceptButton.gameObject.SetActive(false);
                cancelButton.gameObject.SetActive(false);
                break;
            }
            case(DialogButtonConfig.SHOW_ACCEPT):{
                acceptButton.gameObject.SetActive(true);
                cancelButton.gameObject.SetActive(false);
                Vector3 blpAccept1 = acceptButton.localPosition;
                blpAccept1.x = (blP);
                acceptButton.localPosition=blpAccept1;
                break;
            }
            case(DialogButtonConfig.SHOW_CANCEL):{
                acceptButton.gameObject.SetActive(false);
                cancelButton.gameObject.SetActive(true);
                Vector3 blpCancel1 = cancelButton.localPosition;
                blpCancel1.x = (blP);
                cancelButton.localPosition=blpCancel1;
                break;
            }
        }
    }
    /// <summary>
    /// Loops until one outcome occurs. The back button, which is also processed, reports NONE.
    /// Button index 0, 1 or 2 reports accept, cancel or NONE. A dialogAbort flag set elsewhere is
    /// cleared and ends the loop without a callback. Any other frame yields and polls again.
    /// onSelect may be null. Only colliders on dialogButtonLayer count; layer 8 gives mask 256.
    /// </summary>
    public virtual System.Collections.IEnumerator DoUpdateDialog(DelegateDialogSelect onSelect, object onSelectData){
        bool exit=false;
        while(!exit){   
            if(instance.BackButtonPressed()){                
                instance.ProcessBackButton();
                if(onSelect!=null)onSelect(DialogSelectResult.NONE,onSelectData);
            }else{
                int pressedButton = UpdateButtons(Time.deltaTime,dialogButtonData,(1<<instance.dialogButtonLayer));
                switch(pressedButton){
                    case 0:{
                        if(onSelect!=null)onSelect(DialogSelectResult.SELECT_ACCEPT,onSelectData);
                        break;
                    }
                    case 1:{
                        if(onSelect!=null)onSelect(DialogSelectResult.SELECT_CANCEL,onSelectData);
                        break;
                    }
                    case 2:{
                        if(onSelect!=null)onSelect(DialogSelectResult.NONE,onSelectData);
                        break;
                    }
                    default:{
                        // Both this break and a reported button fall through to exit=true; only
                        // the continue path keeps looping.
                        if(dialogAbort) {dialogAbort=false;break;}//a way to trigger return from outside of DoUpdateDialog
                        else {yield return null;continue;}
                    }
                }
            }
            exit=true;
        }
    }

    //hide the dialog box if we ever tap in 3d on the GOs listed in HUD_Camera script    
    public virtual void HideDialog(){
        if(dialog!=null){
            // Uses the same spot in front of the HUD camera that InitDialog(text, buttonConf)
            // starts from.
            Vector3 dialogPos = hudCamera.transform.position;
            dialogPos.z += 2;
            HideDialog(dialogPos);
        }
    }
    public virtual void HideDialog(Vector3 dialogPos){
        if(dialog!=null){
            // Stops running tweens, then flies the box to dialogPos while shrinking and spinning
            // it, with DestroyOnTweenComplete named as the rotation's completion call.
            iTween.Stop(dialog);
            iTween.MoveTo(dialog, iTween.Hash("x", dialogPos.x, "y", dialogPos.y        
                                        , "time",0.5f
                                        , "ignoretimescale",true));
            
            iTween.ScaleTo(dialog,  iTween.Hash("x",0,"y",0,"z",0, "time",0.5f,"ignoretimescale",true));            
            iTween.RotateTo(dialog, iTween.Hash("x",0,"y",180,"z",270f,
                                              "time",0.6f,
                                              "oncomplete", "DestroyOnTweenComplete",
                                              "ignoretimescale", true));
            // The fields are cleared at once, so WaitForDialog ends and a new InitDialog builds a
            // fresh box while this one is still animating out.
            dialog=null;
            dialogTM=null;
        }
    }
    public virtual System.Collections.IEnumerator WaitForDialog(){
        // Yields each frame until HideDialog clears dialog.
        while(dialog!=null)
            yield return null;
    }

    
    public virtual void HideHUD(){
        if(currentHudCam)
            currentHudCam.gameObject.SetActive(false);
    }

    /// <summary>
    /// HP_TransRight is found by InitInGameHUD; these read and write only its local x.
    /// </summary>
    public virtual float GetHpTransRightPos(){return HP_TransRight.localPosition.x;}
    public virtual void SetHpTransRightPos(float pos){
            HP_TransRight.localPosition = 
                    (new Vector3(pos,HP_TransRight.localPosition.y,HP_TransRight.localPosition.z));
    }

    public virtual void SetupHUD(){        
        // Attaches hudRoot to the HUD camera with an identity local transform, then runs the init
        // steps, most of which search children of hudRoot.
        hudRoot.parent=currentHudCam.transform;
        hudRoot.localPosition = Vector3.zero;
        hudRoot.localRotation = Quaternion.identity;
        hudRoot.localScale = Vector3.one;
        InitLoading();
        InitDropDownMenu();
        InitInGameHUD();
        InitSettingsHUD();

        //shortcut
        InitShopMenu();
        
        //Star Count
        InitStarCount();
    }
 
    public virtual void InitLoading(){
        Transform loadingTran = hudRoot.Find("Loading");
        if(loadingTran!=null){
            loading=loadingTran.gameObject;
            // Starts fully transparent and inactive; FadeinLoading raises alpha from here.
            loading.renderer.material.color = loading.renderer.material.color.WithAlpha(0);

            TextMesh tm=ConstData.instance.OverrideFont((loading.GetComponent(typeof(TextMesh))) as TextMesh);
            if(tm!=null) tm.text=LocMgr.GetText("#LOADING");
            EnableLoading(false);
        }
    }
    public virtual void FadeoutLoadingEnd(){
        EnableLoading(false);
    }
    public virtual void FadeoutLoading(){
        // Stops any fade-in by name so the two tweens don't fight over alpha. After 1.05 s the
        // completion call to FadeoutLoadingEnd goes to this object, which deactivates the text.
        iTween.StopByName(loading, "FadeinLoading");

        iTween.ColorTo(loading, iTween.Hash(
                                    "a",0f,
                                    "name","FadeoutLoading",
                                    "time",1.05f,
                                    "oncomplete","FadeoutLoadingEnd",
                                    "onCompleteTarget",gameObject
                                    ));
    }
    public virtual void FadeinLoading(){
        // Stopping the fade-out first keeps its completion call from deactivating the text after
        // it has been shown; the text is then activated and tweened to alpha 1 over 0.4 s.
        iTween.StopByName(loading, "FadeoutLoading");
        EnableLoading(true);
		iTween.ColorTo(loading, iTween.Hash("a",1f
                                        ,"name","FadeinLoading"
										,"time",0.4f)
										);
    }
    public virtual void EnableLoading(bool b){
        if(loading!=null) loading.SetActive(b);
    }

    public virtual Transform GetShopShortcutRoot(){return shopShortcutRoot;}
    public virtual void InitShopMenu(){
        // Looked up once; an already cached root is kept when the HUD is set up again.
        if(shopShortcutRoot==null)
            shopShortcutRoot = hudRoot.Find("ShopShortcut");
    }

    public virtual Transform GetStarCountRoot(){ return starCountRoot; }
    public virtual void InitStarCount(){
        // Same caching rule as the shop shortcut root.
        if(starCountRoot==null)
            starCountRoot = hudRoot.Find("StarCount");            
    }

    public virtual void InitSettingsHUD()
    {
    }
    
    public virtual void InitInGameHUD(){        
        // Requires an InGame child under hudRoot.
        inGameRoot = hudRoot.Find("InGame");

        inGameCurrentRockRoot = inGameRoot.Find("CurrentRock");        
        inGameCurrentPowerUpRoot = inGameRoot.Find("PowerUp");


        InitInGameCoinRoot();
        InitProgressBarRoot();

        inGamePauseRoot=hudRoot.Find("Pause_NoJoints");
        if(inGamePauseRoot){
            ScreenModePauseMenuSetup(inGamePauseRoot);
            var j = default(int);
            // inGamePauseTrans is filled by index from inGamePauseTransName, so the name array
            // must be at least as long.
            for(j=0;j<inGamePauseTrans.Length;++j)
                inGamePauseTrans[j]=
                    inGamePauseRoot.Find(inGamePauseTransName[j]);
            SetPauseMode(PauseButtonMode.PAUSE_PAUSE);
            // customized menu
            RecursiveInitializeCustomMenu(inGamePauseRoot, buttonDataPause.buttonData, dropDownButtonTypeName);
            inGameDropDown = inGamePauseRoot.gameObject;
            // The pause drop-down is built but starts hidden.
            inGameDropDown.SetActive(false);
        }
        lobbyBoosterRoot=hudRoot.Find("Lobby_Booster_Slot");
        if(lobbyBoosterRoot){               
            ScreenModePauseMenuSetup(lobbyBoosterRoot);
            // Small screens pin the booster slot at local y 3.6.
            if(ConstData.instance.smallScreenMode){
                Vector3 boosterPos = lobbyBoosterRoot.localPosition;
                boosterPos.y = 3.6f;
                lobbyBoosterRoot.localPosition = boosterPos;
            }
        }


        
        // Rock Door (During Gameplay) 
        // prepare not only door but door health variables while we are at it.
        doorRoot = inGameRoot.Find("HUD_Door");
        if(doorRoot){
            // The door's world pose is recorded before anything moves it.
            initDoorPos=doorRoot.position;
            initDoorRot=doorRoot.rotation;
            HP_BaseLeft = doorRoot.Find("Joint_BarBaseLeft");
            HP_BaseRight = doorRoot.Find("Joint_BarBaseRight");
            HP_TransLeft = doorRoot.Find("Joint_BarLiveLeft");
            HP_TransRight = doorRoot.Find("Joint_BarLiveRight");

            SetupDoorHpWidth();          
            
            Transform baseTran = doorRoot.Find("Live_Bar");
            // other variables are necessary (?). Use this one for now.            
            if(baseTran) HP_Render=(baseTran.gameObject.GetComponent(typeof(SkinnedMeshRenderer))) as SkinnedMeshRenderer;

        }

        var i = default(int);
        // Each name in hudMsgName is looked up under InGame, and missing ones are skipped. The
        // per-message arrays share its index and must be at least as long.
        for(i=0;i<hudMsgName.Length;++i)
        {
            Transform tempTran =inGameRoot.Find(hudMsgName[i]);
            if(tempTran!=null)
            {
                //store the state                
                hudMsgDefScale[i]=tempTran.localScale;
                hudMsgShownPos[i] = tempTran.localPosition;
                hudMsgHiddenPos[i] = hudMsgShownPos[i];
                // The hidden position is 1.5 units left of the shown one; a shown x of 2 gives a
                // hidden x of 0.5.
                hudMsgHiddenPos[i].x-=1.5f;
                //store the Obj
                hudMsgGO[i]=tempTran.gameObject;
                hudMsgRender[i] = (Renderer)hudMsgGO[i].GetComponentInChildren(typeof(Renderer));

                //if there's no custom color chosen, use the original color of the text prefab
                if(hudMsgColor[i]!=Color.black)
                    hudMsgRender[i].material.color = hudMsgColor[i];
                
                hudMsgText[i]=ConstData.instance.OverrideFont(hudMsgGO[i].GetComponentInChildren(typeof(TextMesh)) as TextMesh);
                
                // The maximum size falls back to 0 when the message has no TextMesh.
                hudMsgTextMaxCharSize[i] = (hudMsgText[i]==null)?(0):(hudMsgText[i].characterSize);
            }
        }
        // Everything under InGame is made transparent, messages are put in their start state, and
        // the root is deactivated.
        if(inGameRoot)
            UpdateLayerAlpha( inGameRoot,0);
        SetupInitialMsgState();
        inGameRoot.gameObject.SetActive(false);
        
    }


}
