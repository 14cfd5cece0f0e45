/*
 * Holds game-wide settings and run-time state for one scene object: static tuning tables and name
 * lists, layer indices, and HUD, dialog, menu, shop, music and trophy bookkeeping, plus the
 * helpers below. ForceGlobalObjCreation returns the component on the scene object named
 * "GlobalObj", spawning it from a Resources prefab when none is found. The shadow and fog helpers
 * swap a material's shader for a variant found by name and then push that variant's parameters;
 * the instance SetupShadows records the segments and applies them to the matData materials that
 * already use a shadow shader. The texture helpers look up texCache entries by source texture, and
 * each instance builds its own trophy callbacks, one per Profile.Trophy value, during field
 * initialisation.
 */
using UnityEngine;

[System.Serializable]
public partial class GlobalObj : MonoBehaviour
{
    [System.NonSerialized]
    public static GlobalObj instance;

    public static string FLURRY_API = "YOUR_FLURRY_API_KEY";
    public static int maxLayerSlots = 50;
    public static string[] mgrName = new string[] { "DynamicPropMgr", "FxMgr", "PickObjMgr" };
    public static float msgSpeed = 0.4f;
    public static float msgShowTime = 1.5f;
    /// <summary>
    /// Three names, matching the three slots of dialogButtonData.
    /// </summary>
    public static string[] dialogButtonTypeName = new string[] { "Accept", "Accept_02", "Cancel" };
    public static Vector3 g_DefDialogPos = new Vector3(96f, 0f, 2f);
    public static float minHpBarWidth = 0.3f;
    public static int maxEventQueue = 128;
    public static float msgReadTime = 1f;
    public static int maxComboEventQueue = 32;
    /// <summary>
    /// comboCount2Text and comboCount2ComboLevel are read in parallel with six entries each, so
    /// position i of one goes with position i of the other; for example position 1 pairs
    /// "#SUPER_COMBO" with 4. Adding an entry to one table means adding one to the other.
    /// </summary>
    public static string[] comboCount2Text = new string[] { "#COMBO", "#SUPER_COMBO", "#MEGA_COMBO", "#ULTRA_COMBO", "#HIPER_COMBO", "#GIGA_COMBO" };
    public static int[] comboCount2ComboLevel = new int[] { 2, 4, 6, 8, 10, 12 };
    public static float buttonCoolDownSpeed = 4f;
    public static float buttonSelectBlinkFrequency = 2.5f;
    /// <summary>
    /// Twelve names in four groups of three, matching the twelve slots of profileButtonData.
    /// </summary>
    public static string[] profileButtonTypeName = new string[] { "Profile_01", "Profile_02", "Profile_03", "Inactive_Profile_01", "Inactive_Profile_02", "Inactive_Profile_03", "Stats_01", "Stats_02", "Stats_03", "Bin_01", "Bin_02", "Bin_03" };
    /// <summary>
    /// Eight names, matching the eight slots of settingsButtonData.
    /// </summary>
    public static string[] settingsButtonTypeName = new string[] { "Profiles", "Hand", "Info", "Achievements", "Leaderboards", "RestoreIAP", "Sound", "Disclaimer" };
    /// <summary>
    /// Six names, matching the six-slot GlobalButtonData instances used by the pause, lose, win,
    /// return and challenge-end menus.
    /// </summary>
    public static string[] dropDownButtonTypeName = new string[] { "Pause", "Resume", "Restart", "Menu", "MenuReturn", "Shop" };
    public static string[] inGamePauseTransName = new string[] { "Pause_NoJoints", "Skip_NoJoints" };
    public static int g_starGoalCount = 3;
    public static bool cheatsEnabled = true;
    /// <summary>
    /// Each trophy material array has one slot per Profile.Trophy value, and its elements stay null
    /// until something assigns them.
    /// </summary>
    public static Material[] trophyMaterial = new Material[(int)Profile.Trophy.TROPHY_COUNT];
    public static Material[] trophyCharLayerMaterial = new Material[(int)Profile.Trophy.TROPHY_COUNT];
    public static Material[] trophyHudMaterial = new Material[(int)Profile.Trophy.TROPHY_COUNT];
    public static int maxHighlightMeshCount = 32;
    public static int dissapearCount;

    public bool useBakedStages;
    /// <summary>
    /// -1 means no coin value is held back; any value of 0 or more is written back to the current
    /// profile by RestoreLockCoins.
    /// </summary>
    private int lockCoins = -1;
    [HideInInspector] public int groundLayer;
    [HideInInspector] public int vehicleLayer;
    [HideInInspector] public int barricadeLayer;
    [HideInInspector] public int charactersLayer;
    [HideInInspector] public int handlesLayer;
    [HideInInspector] public int debrisLayer;
    [HideInInspector] public int projectilesLayer;
    [HideInInspector] public int subProjectilesLayer;
    [HideInInspector] public int itemsLayer;
    [HideInInspector] public int boxLayer;
    [HideInInspector] public int slingshotAreaLayer;
    [HideInInspector] public int wallLayer;
    [HideInInspector] public int hudLayer;
    [HideInInspector] public int hudHandleLayer;
    [HideInInspector] public int menuButtonLayer;
    [HideInInspector] public int dialogButtonLayer;
    [HideInInspector] public int destroyedVehicleLayer;
    [HideInInspector] public MainMenuIntroState mainMenuIntroState = MainMenuIntroState.FIRST_INTRO;
    [HideInInspector] public int lastTutotial = -1;
    public bool touchInput;
    public bool showBriefing = true;
    public Profile currentProfile;
    public float timeSpeed = 1f;
    [HideInInspector] public float bakTimeSpeed = 1f;
    public Material profileInactiveMat;
    public Material profileInactiveShadowMat;
    public Material profileActiveMat;
    public Material profileActiveShadowMat;
    [HideInInspector] public bool firstTimeEventOffset = true;
    private string currentLevel = string.Empty;
    public int currentStageIndex = -1;
    public int currentLevelIndex = -1;
    [HideInInspector] public int frameCount;
    public GameObject constDataPrefab;
    public GameObject windPrefab;
    public GameObject superStarPrefab;
    public MatData[] matData;
    public Material[] clothMat = new Material[64];
    public int clothMatCount;
    public PreProcessTexData[] texCache;
    public bool RTT_Process = true;
    [HideInInspector] public bool mgrUpdate = true;
    [HideInInspector] public ShadowSegments shadowSegments;
    public GameObject vikingAnimMgr;
    public GameObject vikingCatapultAnimMgr;
    /// <summary>
    /// One manager slot per GlobalMgrType value, up to MGR_COUNT.
    /// </summary>
    [HideInInspector] public SwarmItemManager[] mgr = new SwarmItemManager[(int)GlobalMgrType.MGR_COUNT];
    private float accumulatedTime;
    private float lastResume;
    private AudioListener audioListener;
    private int backButtonPressedOnFrame = -1;
    private bool backButtonDisabled;
    [HideInInspector] public AsyncOperation asyncLoad;
    private int lastPlayedStage = -1;
    private int lastPlayedLevel = -1;
    public GameObject dialogPrefab;
    public HUD_State hudState;
    /// <summary>
    /// hudMsgName and hudMsgColor are paired by position with the HUD_MSG_COUNT-sized caches below,
    /// so the name, colour and cached objects at one index all describe the same HUD message.
    /// </summary>
    private string[] hudMsgName = new string[] { "PointsPivot", "Counter", "RadialCounter", "RadialCounterFrame", "InGameMsg", "PowerUp/BerserkerPowerUp", "PowerUp/DoubleArrowPowerUp", "PowerUp/FirecrakerPowerUp", "PowerUp/FlakPowerUp", "PowerUp/PowerArrowPowerUp", "PowerUp/TripleArrowPowerUp", "CurrentRock/Rock", "CurrentRock/Crusher", "CurrentRock/Hive", "CurrentRock/Rolling", "CurrentRock/Explosive", "CurrentRock/Pig", "CurrentRock/Rubble", "CurrentRock/Burning", "CurrentRock/Anvil", "CurrentRock/Ball", "CurrentRock/Bell", "CurrentRock/Cactus", "CurrentRock/Cake", "CurrentRock/Egg", "CurrentRock/Statue", "CurrentRock/Tomatoe", "Warning" };
    private Color[] hudMsgColor = new Color[] { Color.white, Color.white, Color.white, Color.white, Color.black, Color.white, Color.white, Color.white, Color.white, Color.white, Color.white, Color.white, Color.white, Color.white, Color.white, Color.white, Color.white, Color.white, Color.white, Color.white, Color.white, Color.white, Color.white, Color.white, Color.white, Color.white, Color.white, Color.white, Color.white };
    /// <summary>
    /// These caches are all indexed by the same HUD message index and are sized once, from
    /// HUD_Message.HUD_MSG_COUNT.
    /// </summary>
    private GameObject[] hudMsgGO = new GameObject[(int)HUD_Message.HUD_MSG_COUNT];
    private Renderer[] hudMsgRender = new Renderer[(int)HUD_Message.HUD_MSG_COUNT];
    private TextMesh[] hudMsgText = new TextMesh[(int)HUD_Message.HUD_MSG_COUNT];
    private float[] hudMsgTextMaxCharSize = new float[(int)HUD_Message.HUD_MSG_COUNT];
    private Vector3[] hudMsgShownPos = new Vector3[(int)HUD_Message.HUD_MSG_COUNT];
    private Vector3[] hudMsgHiddenPos = new Vector3[(int)HUD_Message.HUD_MSG_COUNT];
    private Vector3[] hudMsgDefScale = new Vector3[(int)HUD_Message.HUD_MSG_COUNT];
    private HUD_State[] hudMsgState = new HUD_State[(int)HUD_Message.HUD_MSG_COUNT];
    private bool hideCombo;
    public Aspect2Prefab[] aspect2Prefab;
    public int selectedAspect = -1;
    [HideInInspector] public Camera currentHudCam;
    [HideInInspector] public float currentHudCamAspect;
    [HideInInspector] public Transform hudRoot;
    [HideInInspector] public HUD_Camera hudCamera;
    [HideInInspector] public Transform inGameRoot;
    [HideInInspector] public Transform inGameCurrentRockRoot;
    [HideInInspector] public Transform inGameCurrentPowerUpRoot;
    [HideInInspector] public Transform inGamePauseRoot;
    [HideInInspector] public Transform menuPlanksRoot;
    [HideInInspector] public Transform pauseMenuRoot;
    [HideInInspector] public Transform pauseMenuLoseRoot;
    [HideInInspector] public Transform pauseMenuReturnRoot;
    [HideInInspector] public Transform pauseMenuReturn;
    [HideInInspector] public Transform pauseMenuWinRoot;
    [HideInInspector] public Transform pauseMenuChallengeEndRoot;
    [HideInInspector] public Transform lobbyBoosterRoot;
    [HideInInspector] private GlobalButtonData dialogButtonData = new GlobalButtonData(3);
    [HideInInspector] public GameObject dialog;
    [HideInInspector] public bool dialogAbort;
    private TextMesh dialogTM;
    private float initDialogCharSize;
    public bool dialogHudCameraWasActive;
    private Vector2 HPBarLimits;
    private Transform HP_BaseLeft;
    private Transform HP_BaseRight;
    private Transform HP_TransLeft;
    private Transform HP_TransRight;
    private Transform doorRoot;
    private Vector3 initDoorPos;
    private Quaternion initDoorRot;
    private SkinnedMeshRenderer HP_Render;
    private GameObject loading;
    private Transform shopShortcutRoot;
    private Transform starCountRoot;
    private float lastHP;
    private float HP_highlight;
    /// <summary>
    /// eventQueue and eventRewardQueue are filled in parallel and sized from maxEventQueue when the
    /// instance is built, so changing that static value later does not resize an existing queue.
    /// </summary>
    private SpecialEventType[] eventQueue = new SpecialEventType[maxEventQueue];
    private int[] eventRewardQueue = new int[maxEventQueue];
    /// <summary>
    /// Insert and process positions both start at 0.
    /// </summary>
    private int lastInsertedEventQueue;
    private int lastProcessedEventQueue;
    /// <summary>
    /// specialEventReward, specialEventCoinReward and specialEventText are read by position. For
    /// example, position 7 pairs "#SHEEP_RESCUED" with a reward of 75 and a false coin flag, and
    /// positions 11 to 14, the trophy texts, are the only ones whose coin flag is true.
    /// </summary>
    private int[] specialEventReward = new int[] { 5, 5, 20, 15, 15, 5, 15, 75, 0, 0, 0, 0, 0, 0, 0, 15, 0, 0, 0 };
    private bool[] specialEventCoinReward = new bool[] { false, false, false, false, false, false, false, false, false, false, false, true, true, true, true, false, false, false, false };
    private string[] specialEventText = new string[] { "#JUMP_KILL", "#BILLIARD_SHOT", "#SQUASH_KILL", "#LAST_SECOND_KILL", "#VIKING_PROJECTILE", "#GOAL", "#VEHICLE_KNOCKED_DOWN_EVENT", "#SHEEP_RESCUED", "#HOOP", "#HOOP_2X", "#HOOP_3X", "#TROPHY_EVENT", "#RARE_TROPHY_EVENT", "#XRARE_TROPHY_EVENT", "#LEGENDARY_TROPHY_EVENT", "#ANGRY_VIKING_KILL", "#ARCHER_REINFORCEMENTS", "#GUNNER_REINFORCEMENTS", "#REINFORCEMENTS" };
    private PointsEvent.AnimType[] specialEvent2AnimType = new PointsEvent.AnimType[] { PointsEvent.AnimType.JUMP_KILL, PointsEvent.AnimType.BILLIARD_SHOT, PointsEvent.AnimType.SQUASH_KILL, PointsEvent.AnimType.VIKING_CATAPULTED, PointsEvent.AnimType.VIKING_PROJECTILE, PointsEvent.AnimType.GOAL, PointsEvent.AnimType.VEHICLE_KNOCKED_DOWN_EVENT, PointsEvent.AnimType.VIKING_CATAPULTED, PointsEvent.AnimType.GOAL, PointsEvent.AnimType.SQUASH_KILL, PointsEvent.AnimType.VIKING_CATAPULTED, PointsEvent.AnimType.TROPHY_EVENT, PointsEvent.AnimType.RARE_TROPHY_EVENT, PointsEvent.AnimType.XRARE_TROPHY_EVENT, PointsEvent.AnimType.LEGENDARY_TROPHY_EVENT, PointsEvent.AnimType.VEHICLE_KNOCKED_DOWN_EVENT, PointsEvent.AnimType.REINFORCEMENTS, PointsEvent.AnimType.REINFORCEMENTS, PointsEvent.AnimType.REINFORCEMENTS, PointsEvent.AnimType.TROPHY_EVENT };
    /// <summary>
    /// Positions that hold STAT_COUNT instead of a named stat have no matching profile stat.
    /// </summary>
    private Profile.Stat[] specialEventStat = new Profile.Stat[] { Profile.Stat.JUMP_KILLS, Profile.Stat.BILLIARD_SHOTS, Profile.Stat.SQUASH_KILLS, Profile.Stat.LAST_SECOND_KILLS, Profile.Stat.VIKING_PROJECTILES, Profile.Stat.GOALS, Profile.Stat.VEHICLES_KNOCKED_DOWN, Profile.Stat.SHEEP_RESCUED, Profile.Stat.STAT_COUNT, Profile.Stat.STAT_COUNT, Profile.Stat.STAT_COUNT, Profile.Stat.STAT_COUNT, Profile.Stat.STAT_COUNT, Profile.Stat.STAT_COUNT, Profile.Stat.STAT_COUNT, Profile.Stat.ANGRY_VIKING_KILLS, Profile.Stat.STAT_COUNT, Profile.Stat.STAT_COUNT, Profile.Stat.STAT_COUNT, Profile.Stat.STAT_COUNT };
    private bool[] specialEventEnabled;
    private bool hideInGameMsg;
    /// <summary>
    /// comboQueue and comboPointsEvent are parallel and are sized from maxComboEventQueue when the
    /// instance is built.
    /// </summary>
    private ComboData[] comboQueue = new ComboData[maxComboEventQueue];
    private PointsEvent[] comboPointsEvent = new PointsEvent[maxComboEventQueue];
    private int lastInsertedComboEventQueue;
    private int lastProcessedComboEventQueue;
    private int[] comboReward = new int[] { 10, 10 };
    /// <summary>
    /// Points and coins for the level are kept in SecureInt rather than plain int.
    /// </summary>
    [HideInInspector] public SecureInt levelPoints = new SecureInt(0);
    [HideInInspector] public SecureInt levelCoins = new SecureInt(0);
    [HideInInspector] public bool pointsEnabled = true;
    [HideInInspector] public bool charPointsEnabled = true;
    private bool coinCounterEnabled;
    private bool progressBarEnabled;
    private DropDownMenuState dropDownMenuState;
    [HideInInspector] public GameObject dropDown;
    private GameObject[] dropDownArray = new GameObject[(int)DropDownType.DROP_DOWN_COUNT];
    private GameObject inGameDropDown;
    private Renderer pauseMeshRender;
    private Renderer playMeshRender;
    private GlobalButtonData buttonData;
    private GlobalButtonData buttonDataReturn = new GlobalButtonData(6);
    private GlobalButtonData buttonDataLose = new GlobalButtonData(6);
    private GlobalButtonData buttonDataPause = new GlobalButtonData(6);
    private GlobalButtonData buttonDataWin = new GlobalButtonData(6);
    private GlobalButtonData buttonDataChallengeEnd = new GlobalButtonData(6);
    private float buttonBlinkTime;
    [HideInInspector] public MenuPlankData menuPlankData;
    [HideInInspector] public int onWinInitPoints;
    private Profile.Improvement[] onWinReward = new Profile.Improvement[64];
    private int[] onWinRewardLevel = new int[64];
    private ConstData.LevelUpBooster[] onWinBooster = new ConstData.LevelUpBooster[32];
    private bool playBoosterTutorial;
    public int rewardCount;
    /// <summary>
    /// The count value ROCK_TYPE_COUNT is used as the starting value here rather than a real rock
    /// type; pauseButtonMode and pauseReason start the same way with their count values.
    /// </summary>
    private Rock.RockType newProjectileAvailable = Rock.RockType.ROCK_TYPE_COUNT;
    private bool superStarArrived;
    private float waitForBlinkTime;
    private int waitForBlinkButton = -1;
    [HideInInspector] public bool briefingShowing;
    [HideInInspector] public bool backPushed;
    private float pausedAnimTime;
    private bool dropDownShow = true;
    private bool menuPlanksShow = true;
    private float animSpeedMult = 1f;
    private Camera grabCam;
    private bool menuLoop;
    private OnPlanksHidden onPlanksHidden = OnPlanksHidden.WAIT_FOR_PAUSE;
    /// <summary>
    /// Twelve slots, one per entry of profileButtonTypeName.
    /// </summary>
    [HideInInspector] public GlobalButtonData profileButtonData = new GlobalButtonData(12);
    private int selectedForDeletionProfile = -1;
    private GlobalButtonData settingsButtonData = new GlobalButtonData(8);
    private int selectedButton = -1;
    private int pressedButton;
    [HideInInspector] public PauseButtonMode pauseButtonMode = PauseButtonMode.PAUSE_MODE_COUNT;
    [HideInInspector] public Transform[] inGamePauseTrans = new Transform[5];
    private bool skipRequested;
    private bool pauseRequested;
    private bool autoPauseEnabled;
    private bool victoryDropDownShown;
    private int consecutiveDefeats;
    private int coinReward;
    private float inGameHudLayerAlpha;
    private float inGameHudLayerAlphaSpeed = 0.5f;
    private InGameHudLayerState inGameHudLayerState = InGameHudLayerState.NONE;
    private float inGameHudLayerLastTime;
    [HideInInspector] public int[] initStats;
    [HideInInspector] public int[] initTransientStats;
    [HideInInspector] public int[] sceneLocalStats;
    private Vector2 lastInputPosition = new Vector2(-1f, -1f);
    private bool[] bakButtonEnabled;
    public CheatData[] cheatData;
    public bool gameplayEnabled = true;
    public bool autoLevelEnabled;
    public bool trophyChanceOverride;
    private bool bgMusicPlaying;
    private string lastMusic = string.Empty;
    private bool lastMusicLoop = true;
    private AssetBundle assetBundle;
    private string currentMusicName = string.Empty;
    private AudioSource musicAudioSource;
    private float lastMusicUpdateTime;
    private float musicSrcVolume;
    private float musicTargetVolume;
    private float musicFadeTime;
    private float musicFadeCounter;
    private bool musicFading;
    public GameObject[] planksTitlePrefab;
    public GameObject[] planksDownPrefabs;
    public int endlessAssaultDay = -1;
    [HideInInspector] public bool inGameEndlessAssaultMode;
    public float endlessAssaultDoorHP;
    public int currentChallenge = -1;
    public int[] trophyType2Points = new int[4];
    public TrophyData[] trophyData;
    private int trophyCbDataCount;
    /// <summary>
    /// Up to TROPHY_COUNT callbacks can be collected here, with trophyCbDataCount tracking the fill
    /// level.
    /// </summary>
    private TrophyCB[] trophyCbData = new TrophyCB[(int)Profile.Trophy.TROPHY_COUNT];
    /// <summary>
    /// Filled once per instance by CreateTrophyCallbacks during field initialisation, before Awake
    /// runs.
    /// </summary>
    private TrophyCB[] trophyDataCB = CreateTrophyCallbacks();
    private bool trophiesDisabled;
    private DropDownButtonData[] shopButtonData = new DropDownButtonData[4];
    public GameObject shopPrefab;
    [HideInInspector] public Shop shop;
    private ShopType selectedShopType = ShopType.CAREER_MODE_SHOP;
    private ShopMode selectedShopMode = ShopMode.UPGRADE_MODE;
    [HideInInspector] public bool shopActive;
    private ShopTextData shopItemCounterData;
    private GameObject shopCounter;
    public GameObject shopItemCounterPrefab;
    private int shopItemCount = -1;
    private HighlightMesh itemCounterHighlight;
    public GameObject lobbyPrefab;
    public GameObject boosterSlotPrefab;
    private Lobby lobby;
    public GameObject boosterMgrPrefab;
    public InGameBoosterButtonMgr boosterMgr;
    public GameObject fortressRepairPrefab;
    public FortressRepairAlert fortressRepair;
    public GameObject shopShortcutPrefab;
    public ShopShortcutButton shopShortcut;
    public GameObject inGameCoinCounterPrefab;
    public InGameCoinCounter inGameCoinCounter;
    private Transform inGameCoinCounterRoot;
    public GameObject progressBarPrefab;
    public ProgressBar progressBar;
    private Transform progressBarRoot;
    public GameObject starCountPrefab;
    public StarCount starCount;
    private HudButtonMgr hudButtonMgr;
    public GameObject highlighterPrefab;
    /// <summary>
    /// Fixed capacity of maxHighlightMeshCount, which is 32 unless that static value is changed
    /// before construction.
    /// </summary>
    private HighlightMesh[] highlighters = new HighlightMesh[maxHighlightMeshCount];
    private int highlighterCount;
    public Vector2 highlightDelay = new Vector2(2f, 4f);
    private float highlighterTime;
    private float lastHighlighterTime;
    private int currentHighlightMesh = -1;
    public GameObject handPrefab;
    protected GameObject handGO;
    public GameObject tutPrefab;
    private HudTutorial hudTut;
    public GameObject optInPrefab;
    public GameObject ratePrefab;
    private ButtonEx backButton;
    private bool appPaused;
    public GameObject lockedProjectilePrefab;
    private bool onLevelEndScreen;
    private WarningState warningState = WarningState.WARNING_OFF;
    private int warningSequenceNumber;
    public PauseReason pauseReason = PauseReason.COUNT;
    private float bakSpeed = -1f;

    /// <summary>
    /// Builds one callback per Profile.Trophy index, from 0 up to TROPHY_COUNT - 1. Trophies with
    /// special behaviour get their own subclass and all others get a plain TrophyCB built with
    /// their trophy value, so no slot is left null.
    /// </summary>
    private static TrophyCB[] CreateTrophyCallbacks()
    {
        TrophyCB[] callbacks = new TrophyCB[(int)Profile.Trophy.TROPHY_COUNT];
        for (int index = 0; index < callbacks.Length; ++index)
        {
            // The cast is done before the switch so the branches whose constructors take the
            // trophy can pass it in.
            Profile.Trophy trophy = (Profile.Trophy)index;
            switch (index)
            {
                case (int)Profile.Trophy.TROPHY_FAST_HELMET: callbacks[index] = new TrophyFastHelmet(); break;
                case (int)Profile.Trophy.TROPHY_AVIATOR_HELMET: callbacks[index] = new TrophyAviatorHelmet(); break;
                case (int)Profile.Trophy.TROPHY_DRAGON: callbacks[index] = new TrophyDragonEgg(); break;
                case (int)Profile.Trophy.TROPHY_BULL_HELMET: callbacks[index] = new TrophyBull(); break;
                case (int)Profile.Trophy.TROPHY_GIANT_HELMET: callbacks[index] = new TrophyGiant(); break;
                case (int)Profile.Trophy.TROPHY_CHICKEN_HELMET: callbacks[index] = new TrophyChicken(); break;
                case (int)Profile.Trophy.TROPHY_THOR_HAMMER: callbacks[index] = new TrophyThor(); break;
                case (int)Profile.Trophy.TROPHY_FLOAT: callbacks[index] = new TrophyFloat(); break;
                case (int)Profile.Trophy.TROPHY_DISCO: callbacks[index] = new TrophyDisco(); break;
                // Indices 21, 23 and 30 are matched by number rather than by name. C# rejects
                // duplicate case labels, so these numbers cannot equal any named trophy value
                // listed in this switch.
                case 21: callbacks[index] = new TrophyStorm(trophy); break;
                case 23: callbacks[index] = new TrophyRain(trophy); break;
                case (int)Profile.Trophy.TROPHY_SNAIL_HELMET: callbacks[index] = new TrophySnail(); break;
                case 30: callbacks[index] = new TrophyWind(trophy); break;
                default: callbacks[index] = new TrophyCB(trophy); break;
            }
        }
        return callbacks;
    }

    /// <summary>
    /// Writes the held-back coin value into the current profile and then returns lockCoins to the
    /// -1 "nothing held" state, so calling it a second time does nothing.
    /// </summary>
    private void RestoreLockCoins()
    {
        if (lockCoins >= 0)
        {
            SaveData.instance.CurrentProfile().SetCoins(lockCoins);
            lockCoins = -1;
        }
    }

    /// <summary>
    /// Returns the GlobalObj component on the scene object named "GlobalObj". If no such object
    /// exists, or it has no GlobalObj component, the method instantiates the "Prefabs/GlobalObj"
    /// prefab from Resources and returns the component on the new copy. It does not set the static
    /// instance field.
    /// </summary>
    public static GlobalObj ForceGlobalObjCreation()
    {
         GlobalObj g = GameObject.Find("GlobalObj") ? (GlobalObj)GameObject.Find("GlobalObj").GetComponent(typeof(GlobalObj)) : null;
         if (g == null)
         {
             Object originalPrefab = Resources.Load("Prefabs/GlobalObj");
             object tmp = (object)Instantiate(originalPrefab);
             GameObject gameObj = tmp as GameObject;
             // Instantiate names the copy with a "(Clone)" suffix, so the object is renamed to
             // make later lookups by name find it.
             gameObj.name = "GlobalObj";
             g = (GlobalObj)gameObj.GetComponent(typeof(GlobalObj));
         }
         
         return g;           
    }
    
    /// <summary>
    /// Does a linear search for the texCache entry whose srcTexture is the given texture. It
    /// returns that entry's index, or -1 when the cache is null or no entry matches.
    /// </summary>
    public virtual int FindTexCache (Texture2D tex)
    {
        if (texCache == null)
            return -1;
        for (int index = 0; index < texCache.Length; ++index)
        {
            if (texCache[index].srcTexture == tex)
                return index;
        }
        return -1;
    }
    
    /// <summary>
    /// Turns off the target texture of the cache entry for tex; when the texture is not cached,
    /// nothing happens.
    /// </summary>
    public virtual void DisableTargetTex (Texture2D tex)
    {
        int foundIdx = FindTexCache(tex);
        if(foundIdx >= 0)
            texCache[foundIdx].EnableTargetTexture(false);
    }
    
    /// <summary>
    /// Points the material at the shadow shader variant that matches the segment count, falling
    /// back to fewer segments when a variant is missing, then uploads one vector per segment used.
    /// Example: shader "X_shadow4" with 3 segments looks up "X_shadow3". If that is missing it
    /// tries "X_shadow2", and it stops trying once the candidate name equals the current shader
    /// name or no shader is found at 0 segments.
    /// </summary>
    public static void SetupShadows (global::ShadowSegments ss, Material mat)
    {
      // Removes "_shadow" and everything after it, so "X_shadow4" gives the base name "X"; names
      // without the suffix are used whole.
      int idx = mat.shader.name.IndexOf("_shadow");
      string shaderBaseName = null;
      if (idx >= 0)
        shaderBaseName = mat.shader.name.Substring(0, idx);
      else
        shaderBaseName = mat.shader.name;


      // Starts at the full segment count and only goes down from there, so every index used below
      // stays inside ss.shadowSegments.
      int segmentNum = ss.shadowSegments.Length;

      string newShadowShaderName = shaderBaseName + "_shadow" + segmentNum;
      // When the shader already matches the full count, the search is skipped and all segments are
      // uploaded.
      if (newShadowShaderName != mat.shader.name)
      {
        while (true)
        {
          global::UnityEngine.Shader shader = Shader.Find(newShadowShaderName);
          
          if (shader == null)
          {
            Debug.Log("WARNING: No Shadow shader found: " + newShadowShaderName);
            // At 0 segments with no shader found, the loop ends and segmentNum stays 0, so the
            // upload below is skipped.
            if (segmentNum > 0)
              --segmentNum;
            else
              break;
          }
          else
          {
            mat.shader = shader;
            break;
          }

          // If the smaller count names the shader already in use, the loop stops there without
          // another lookup, and segmentNum keeps that smaller count for the upload.
          newShadowShaderName = shaderBaseName + "_shadow" + segmentNum;
          if (newShadowShaderName == mat.shader.name)
            break;
        }
      }


    // Only the segments the chosen shader variant supports are written, as _Shadow_0 up to
    // _Shadow_(segmentNum-1).
    if (segmentNum > 0)
    {
        for (int index = 0; index < segmentNum; ++index)
        {
            // The vector holds the start x, the average of the start and end y plus
            // shadowSegmentEndHeight, the end x, and 0; for example, start (0,2) and end (5,4)
            // with an end height of 1 give (0, 4, 5, 0).
            global::UnityEngine.Vector4 shadowSegment = new global::UnityEngine.Vector4(ss.shadowSegments[index].start.x, global::UnityEngine.Mathf.Lerp(ss.shadowSegments[index].start.y, ss.shadowSegments[index].end.y, 0.5f) + ss.shadowSegmentEndHeight, ss.shadowSegments[index].end.x, 0.0f);
            mat.SetVector("_Shadow_" + index, shadowSegment);
        }
        mat.SetFloat("_ShadowFactor", ss.shadowFactor);
    }
}
    
    /// <summary>
    /// Stores ss even when it is null. When it is not null, re-runs the static SetupShadows on
    /// every matData material whose shader name already contains "_shadow"; other materials are
    /// left alone. matData must be non-null whenever ss is non-null.
    /// </summary>
    public virtual void SetupShadows (global::ShadowSegments ss)
    {
        shadowSegments = ss;
        if (shadowSegments != null)
        {
            for (int index = 0; index < matData.Length; ++index)
            {
                int idx = matData[index].srcMat.shader.name.IndexOf("_shadow");
                if (idx >= 0)
                    SetupShadows(shadowSegments, matData[index].srcMat);
            }
        }
    }
    
    /// <summary>
    /// Moves the material onto the fog variant of its shader when its shader name does not already
    /// contain "fog", then sets the fog colour and range. If no fog variant is found, the material
    /// keeps its shader and no fog values are set.
    /// </summary>
    public virtual void SetupFog (global::UnityEngine.Color fogColor, global::UnityEngine.Vector2 fogRange, Material mat)
    {
        global::UnityEngine.Shader shader = null;
        if (mat.shader.name.IndexOf("fog") == -1)
        {
            string shaderName = mat.shader.name;
            string dirName = System.IO.Path.GetDirectoryName(shaderName);
            // Builds the variant name from the shader's folder and file name; for example,
            // "Custom/Unlit" becomes "Custom/fog/fog_Unlit".
            string newShaderName = dirName + "/fog/fog_" + System.IO.Path.GetFileName(shaderName);
            shader = global::UnityEngine.Shader.Find(newShaderName);
            if (shader)
                mat.shader = shader;
            else
                Debug.Log("WARNING: No Fog shader found");
        }
        else
            shader = mat.shader;
        // Covers a failed lookup; shaders whose name already contains "fog" are taken as they are.
        if (!shader)
            return;
        mat.SetColor("_FogColor", fogColor);
        // Converting the Vector2 range to a Vector4 fills z and w with 0.
        mat.SetVector("_FogRange", (Vector4)fogRange);
    }
}
