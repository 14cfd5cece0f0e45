/*
 * Drives the menu planks that drop over the game: a plank hierarchy found under "Menu_Planks",
 * plus a title-bar prefab and a "planks down" content prefab that are swapped in and out beneath
 * fixed parent paths. Initialize must run first, because it caches the shared root, the two
 * parents and any text meshes that already exist. SetupMenuPlanks then records a mode,
 * instantiates the matching down and title prefabs (each swap re-resolves its text meshes and
 * element transforms by path), and fills in goals, stars, profiles, settings, level-update or
 * challenge content. Every per-text table is indexed by MenuPlankText and must keep the enum's
 * order. Text writes mirror into optional shadow and highlight meshes and shrink to fit.
 */
using UnityEngine;

[System.Serializable]
public class MenuPlankData
{
	/// <summary>
	/// Root plank object. Initialize sets it from the shared menuPlanksRoot and deactivates it, the
	/// title-bar methods move its local y, and OnMenuPlanksButtonHit plays its legacy animations.
	/// </summary>
	public GameObject menuPlanks;

	// menu plank mode is the type of data displayed in the title bar
	// -- this is higher level than which plank is down (like settings, profile, level update, etc...)
	public MenuPlankMode menuPlankMode = MenuPlankMode.COUNT;

	/// <summary>
	/// Values index menuPlankModeName directly, so a new mode needs a matching entry in that table
	/// at the same position. COUNT is the "no mode yet" default. The alias below shares COUNT's
	/// neighbour value 6 with PLANK_CHALLENGE_SUCCESS_REWARD, so a switch cannot list both names as
	/// separate cases.
	/// </summary>
	[System.Serializable]
	public enum MenuPlankMode
	{
		PLANK_PAUSE = 0,
		PLANK_ENDLESS_ASSAULT_PAUSE,
		PLANK_CHALLENGE_BRIEFING,
		PLANK_CHALLENGE_PAUSE,
		PLANK_CHALLENGE_FAIL,
		PLANK_CHALLENGE_SUCCESS,
		PLANK_CHALLENGE_SUCCESS_REWARD,
		PLANK_LOSER,
		PLANK_LOSER_REWARD,
		PLANK_WINNER,
		PLANK_ENDLESS_ASSAULT_END,
		PLANK_ENDLESS_ASSAULT_NEXT_DAY,
		PLANK_BRIEFING, // stars unlocked
		PLANK_PROFILE, // player profiles
		PLANK_SETTINGS, // language and other setting
		PLANK_CREDITS, // not implemented yet
		PLANK_STATS, // not implemented yet
		PLANK_LEVEL_UPDATE, // level update data
		PLANK_SHOP,
		PLANK_RESTART,
		COUNT,
		// The name GlobalObj.OnWin uses for a won challenge with a coin reward.
		PLANK_CHALLENGE_REWARD = PLANK_CHALLENGE_SUCCESS_REWARD,
	}

	/// <summary>
	/// Localization keys indexed by (int)MenuPlankMode, with 20 entries covering PLANK_PAUSE
	/// through PLANK_RESTART and none for COUNT. SetupMenuPlanks passes several of them to
	/// string.Format with a day, stage or level number as the argument. The empty entries belong to
	/// modes whose titles are built from other keys, such as the "#CHALLENGE_..." keys, or that
	/// SetupMenuPlanks does not handle. PLANK_ENDLESS_ASSAULT_PAUSE reuses the next-day key.
	/// </summary>
	[System.NonSerialized]
	public static string[] menuPlankModeName = new string[] {
		"#PAUSE",									// PLANK_PAUSE
		"#ENDLESS_ASSAULT_NEXT_DAY",	// PLANK_ENDLESS_ASSAULT_PAUSE
		string.Empty,								// PLANK_CHALLENGE_BRIEFING
		string.Empty,								// PLANK_CHALLENGE_PAUSE
		string.Empty,								// PLANK_CHALLENGE_FAIL
		string.Empty,								// PLANK_CHALLENGE_SUCCESS
		string.Empty,								// PLANK_CHALLENGE_SUCCESS_REWARD
		"#LOSER",									// PLANK_LOSER
		"#LOSER",									// PLANK_LOSER_REWARD
		"#WINNER",									// PLANK_WINNER
		"#ENDLESS_ASSAULT_END",						// PLANK_ENDLESS_ASSAULT_END
		"#ENDLESS_ASSAULT_NEXT_DAY",				// PLANK_ENDLESS_ASSAULT_NEXT_DAY
		"#STAGE",									// PLANK_BRIEFING
		"#PROFILE",									// PLANK_PROFILE
		"#SETTINGS",								// PLANK_SETTINGS
		string.Empty,								// PLANK_CREDITS
		string.Empty,								// PLANK_STATS
		"#LEVEL_UPDATE",							// PLANK_LEVEL_UPDATE
		string.Empty,								// PLANK_SHOP
		string.Empty,								// PLANK_RESTART
	};

	/// <summary>
	/// Path, relative to the plank root, of the node that receives every instantiated down prefab.
	/// Initialize resolves it once into plank2RootParent. Text paths from index 1 onward run
	/// through this node and then into the prefab instance, whose name is Unity's default "(Clone)"
	/// suffix unless SetPlanksDownPrefab is given an instance name.
	/// </summary>
	[System.NonSerialized]
	public static string plank2RootName = "Planks_Up_01/Planks_Up_02/Planks_Down_02";

	/// <summary>
	/// Parent for planksDownPrefab. It is null until Initialize finds the plank root.
	/// </summary>
	[HideInInspector]
	public Transform plank2RootParent;

	/// <summary>
	/// Resolved into titleRoot. SetTitlePrefab renames each title instance to "Root" so that the
	/// title text path ".../Top_Handler/Root/Text" matches it.
	/// </summary>
	[System.NonSerialized]
	public static string titleRootName = "Planks_Up_01/Planks_Up_02/Top_Handler";

// type
	[System.Serializable]
	public enum MenuPlankText
	{
		/// <summary>
		/// Index into every per-text array, and PLANK_TEXT_COUNT (25) sizes them all. Index 0
		/// belongs to the title prefab and is re-resolved on its own by SetTitlePrefab, while
		/// indexes 1 and up belong to whichever down prefab is live. PLANK_TEXT_01 to 03,
		/// PROFILE_01 to 03, PROFILE_STAR_01 to 03 and PROFILE_TOWER_01 to 03 must each stay
		/// contiguous, because code reaches them as a base value plus a 0-based offset.
		/// </summary>
		TITLE_TEXT = 0,
		PLANK_TEXT_01, // challenge goal
		PLANK_TEXT_02, // challenge goal
		PLANK_TEXT_03, // challenge goal
		SETTINGS_PROFILES_TEXT,
		HAND_TEXT,
		PROFILE_01,
		PROFILE_02,
		PROFILE_03,
		PROFILE_STAR_01,
		PROFILE_STAR_02,
		PROFILE_STAR_03,
		PROFILE_TOWER_01,
		PROFILE_TOWER_02,
		PROFILE_TOWER_03,
		LEVEL_UPDATE_CURRENT_POINTS,
		LEVEL_UPDATE_CURRENT_POINTS_COUNT,
		LEVEL_UPDATE_NEXT_LEVEL,
		LEVEL_UPDATE_REWARD,
		ENDLESS_ASSAULT_CURRENT_POINTS,
		ENDLESS_ASSAULT_CURRENT_POINTS_COUNT,
		ENDLESS_ASSAULT_BEST_SCORE,
		ENDLESS_ASSAULT_BEST_SCORE_COUNT,
		ENDLESS_ASSAULT_NEW_RECORD,
		CHALLENGE_DESCRIPTION,
		PLANK_TEXT_COUNT // 25
	};

// size
	private float[] menuPlankTextInitHeight = new float[(int)MenuPlankText.PLANK_TEXT_COUNT];
	/// <summary>
	/// Together with the height array above, these hold each text transform's local pose as
	/// captured by InitializeMenuPlankTexts. SetTitleText restores the height, and PunchPlankText
	/// restores the scale and rotation before a new punch, so a punch starts from the captured pose
	/// rather than from one left mid-animation.
	/// </summary>
	private Vector3[] menuPlankTextInitLocalScale = new Vector3[(int)MenuPlankText.PLANK_TEXT_COUNT];
	private Vector3[] menuPlankTextInitLocalEuler = new Vector3[(int)MenuPlankText.PLANK_TEXT_COUNT];

	public Transform titleRoot;	// parent for the initial title prefab instance

// instance
	public TextMesh[] menuPlankText = new TextMesh[(int)MenuPlankText.PLANK_TEXT_COUNT];
	/// <summary>
	/// Shadow and highlight meshes are optional companions of the main text at the same index.
	/// Every setter null-checks them and copies the main mesh's final text and character size after
	/// wrapping, so all three layers read the same.
	/// </summary>
	public TextMesh[] menuPlankTextShadow = new TextMesh[(int)MenuPlankText.PLANK_TEXT_COUNT];
	public TextMesh[] menuPlankTextHighlight = new TextMesh[(int)MenuPlankText.PLANK_TEXT_COUNT];
	/// <summary>
	/// Character size captured from the freshly resolved mesh. Wrapping always starts from this
	/// value, so repeated text updates do not keep shrinking from a size that an earlier long
	/// string already reduced.
	/// </summary>
	public float[] menuPlankTextCharSize = new float[(int)MenuPlankText.PLANK_TEXT_COUNT];

	/// <summary>
	/// Paths relative to menuPlanksRoot, in MenuPlankText order. When a path isn't found,
	/// InitializeMenuPlankTexts leaves that slot holding whatever it held before. A slot whose
	/// object has been destroyed tests as false in Unity's null checks.
	/// </summary>
	[System.NonSerialized]
	public static string[] menuPlankTextName = new string[(int)MenuPlankText.PLANK_TEXT_COUNT] {
		"Planks_Up_01/Planks_Up_02/Top_Handler/Root/Text",
		"Planks_Up_01/Planks_Up_02/Planks_Down_02/StarMenu(Clone)/Text_Challenge_01",
		"Planks_Up_01/Planks_Up_02/Planks_Down_02/StarMenu(Clone)/Text_Challenge_02",
		"Planks_Up_01/Planks_Up_02/Planks_Down_02/StarMenu(Clone)/Text_Challenge_03",
		"Planks_Up_01/Planks_Up_02/Planks_Down_02/Settings/Profiles/Text_Profiles",
		"Planks_Up_01/Planks_Up_02/Planks_Down_02/Settings/Hand_Button/Text_Hand",
		"Planks_Up_01/Planks_Up_02/Planks_Down_02/Profiles(Clone)/Profile_01/Text_ProfileInactive",
		"Planks_Up_01/Planks_Up_02/Planks_Down_02/Profiles(Clone)/Profile_02/Text_ProfileInactive",
		"Planks_Up_01/Planks_Up_02/Planks_Down_02/Profiles(Clone)/Profile_03/Text_ProfileInactive",
		"Planks_Up_01/Planks_Up_02/Planks_Down_02/Profiles(Clone)/Profile_01/Profile_Active/Text_StarsAmount",
		"Planks_Up_01/Planks_Up_02/Planks_Down_02/Profiles(Clone)/Profile_02/Profile_Active/Text_StarsAmount",
		"Planks_Up_01/Planks_Up_02/Planks_Down_02/Profiles(Clone)/Profile_03/Profile_Active/Text_StarsAmount",
		"Planks_Up_01/Planks_Up_02/Planks_Down_02/Profiles(Clone)/Profile_01/Profile_Active/Text_LevelsAmount",
		"Planks_Up_01/Planks_Up_02/Planks_Down_02/Profiles(Clone)/Profile_02/Profile_Active/Text_LevelsAmount",
		"Planks_Up_01/Planks_Up_02/Planks_Down_02/Profiles(Clone)/Profile_03/Profile_Active/Text_LevelsAmount",
		"Planks_Up_01/Planks_Up_02/Planks_Down_02/LevelUpdate(Clone)/Text_Points",
		"Planks_Up_01/Planks_Up_02/Planks_Down_02/LevelUpdate(Clone)/Text_Points_Count",
		"Planks_Up_01/Planks_Up_02/Planks_Down_02/LevelUpdate(Clone)/Text_Next_Level",
		"Planks_Up_01/Planks_Up_02/Planks_Down_02/LevelUpdate(Clone)/Text_Reward",
		"Planks_Up_01/Planks_Up_02/Planks_Down_02/EndlessAssault(Clone)/Text_Points",
		"Planks_Up_01/Planks_Up_02/Planks_Down_02/EndlessAssault(Clone)/Text_Points_Count",
		"Planks_Up_01/Planks_Up_02/Planks_Down_02/EndlessAssault(Clone)/Text_Best_Score",
		"Planks_Up_01/Planks_Up_02/Planks_Down_02/EndlessAssault(Clone)/Text_BestScore_Count",
		"Planks_Up_01/Planks_Up_02/Planks_Down_02/EndlessAssault(Clone)/Text_New_Record",
		"Planks_Up_01/Planks_Up_02/Planks_Down_02/Challenge(Clone)/Description",
	};

	/// <summary>
	/// Shadow paths in the same order. They are looked up independently of the main text, so a
	/// shadow can be found even when the main mesh is not.
	/// </summary>
	[System.NonSerialized]
	public static string[] menuPlankTextShadowName = new string[(int)MenuPlankText.PLANK_TEXT_COUNT] {
		"Planks_Up_01/Planks_Up_02/Top_Handler/Root/Text/Text_Shadows",
		"Planks_Up_01/Planks_Up_02/Planks_Down_02/StarMenu(Clone)/Text_Challenge_01/Text_Challenge_01_Shadows",
		"Planks_Up_01/Planks_Up_02/Planks_Down_02/StarMenu(Clone)/Text_Challenge_02/Text_Challenge_02_Shadows",
		"Planks_Up_01/Planks_Up_02/Planks_Down_02/StarMenu(Clone)/Text_Challenge_03/Text_Challenge_03_Shadows",
		"Planks_Up_01/Planks_Up_02/Planks_Down_02/Settings/Profiles/Text_Profiles/Text_Profiles_Shadows",
		"Planks_Up_01/Planks_Up_02/Planks_Down_02/Settings/Hand_Button/Text_Hand/Text_Hand_Shadows",
		"Planks_Up_01/Planks_Up_02/Planks_Down_02/Profiles(Clone)/Profile_01/Text_ProfileInactive/Text_ProfileInactive_Shadows",
		"Planks_Up_01/Planks_Up_02/Planks_Down_02/Profiles(Clone)/Profile_02/Text_ProfileInactive/Text_ProfileInactive_Shadows",
		"Planks_Up_01/Planks_Up_02/Planks_Down_02/Profiles(Clone)/Profile_03/Text_ProfileInactive/Text_ProfileInactive_Shadows",
		"Planks_Up_01/Planks_Up_02/Planks_Down_02/Profiles(Clone)/Profile_01/Profile_Active/Text_StarsAmount/Text_StarsAmount_Shadows",
		"Planks_Up_01/Planks_Up_02/Planks_Down_02/Profiles(Clone)/Profile_02/Profile_Active/Text_StarsAmount/Text_StarsAmount_Shadows",
		"Planks_Up_01/Planks_Up_02/Planks_Down_02/Profiles(Clone)/Profile_03/Profile_Active/Text_StarsAmount/Text_StarsAmount_Shadows",
		"Planks_Up_01/Planks_Up_02/Planks_Down_02/Profiles(Clone)/Profile_01/Profile_Active/Text_LevelsAmount/Text_LevelsAmount_Shadows",
		"Planks_Up_01/Planks_Up_02/Planks_Down_02/Profiles(Clone)/Profile_02/Profile_Active/Text_LevelsAmount/Text_LevelsAmount_Shadows",
		"Planks_Up_01/Planks_Up_02/Planks_Down_02/Profiles(Clone)/Profile_03/Profile_Active/Text_LevelsAmount/Text_LevelsAmount_Shadows",
		"Planks_Up_01/Planks_Up_02/Planks_Down_02/LevelUpdate(Clone)/Text_Points/Shadow",
		"Planks_Up_01/Planks_Up_02/Planks_Down_02/LevelUpdate(Clone)/Text_Points_Count/Shadow",
		"Planks_Up_01/Planks_Up_02/Planks_Down_02/LevelUpdate(Clone)/Text_Next_Level/Shadow",
		"Planks_Up_01/Planks_Up_02/Planks_Down_02/LevelUpdate(Clone)/Text_Reward/Shadow",
		"Planks_Up_01/Planks_Up_02/Planks_Down_02/EndlessAssault(Clone)/Text_Points/Shadow",
		"Planks_Up_01/Planks_Up_02/Planks_Down_02/EndlessAssault(Clone)/Text_Points_Count/Shadow",
		"Planks_Up_01/Planks_Up_02/Planks_Down_02/EndlessAssault(Clone)/Text_Best_Score/Shadow",
		"Planks_Up_01/Planks_Up_02/Planks_Down_02/EndlessAssault(Clone)/Text_BestScore_Count/Shadow",
		"Planks_Up_01/Planks_Up_02/Planks_Down_02/EndlessAssault(Clone)/Text_New_Record/Shadow",
		"Planks_Up_01/Planks_Up_02/Planks_Down_02/Challenge(Clone)/Description/Shadow",
	};

	// id of the stars and stars backgrounds in the prefab
	[System.Serializable]
	public enum MenuPlankStar
	{
		/// <summary>
		/// Index shared by the three star renderer arrays and by goal numbers 0 to 2 in
		/// SetupMenuPlanks. For example, goal 1 drives Star_Middle.
		/// </summary>
		PLANK_STAR_01 = 0,
		PLANK_STAR_02 = 1,
		PLANK_STAR_03 = 2,
		PLANK_STAR_COUNT = 3,
	}

	/// <summary>
	/// Base paths for the stars. InitStartsPlanks appends "_Hole" and "_Semitransparent" to reach
	/// the hole and the semi-transparent renderers of the same star.
	/// </summary>
	[System.NonSerialized]
	public static string[] menuPlankStarName = new string[(int)MenuPlankStar.PLANK_STAR_COUNT] {
		"Planks_Up_01/Planks_Up_02/Planks_Down_02/StarMenu(Clone)/Star_Up",
		"Planks_Up_01/Planks_Up_02/Planks_Down_02/StarMenu(Clone)/Star_Middle",
		"Planks_Up_01/Planks_Up_02/Planks_Down_02/StarMenu(Clone)/Star_Down"
	};

	// instances
	public Renderer[] menuPlankStar = new Renderer[(int)MenuPlankStar.PLANK_STAR_COUNT];
	/// <summary>
	/// Holes and semi-transparent backgrounds are filled at the same star indexes as menuPlankStar.
	/// The SetupMenuPlanks star loop dereferences all three arrays without null checks.
	/// </summary>
	public Renderer[] menuPlankStarHole = new Renderer[(int)MenuPlankStar.PLANK_STAR_COUNT];
	public Renderer[] menuPlankStarSemi = new Renderer[(int)MenuPlankStar.PLANK_STAR_COUNT];

// type
	[System.Serializable]
	public enum SettingElement
	{
		/// <summary>
		/// SOUND_ON, SOUND_OFF and MUSIC_OFF are three alternative icons on one sound button, and
		/// SetAudioEnabled shows exactly one of them. There is no separate music-on icon, because
		/// SOUND_ON covers audio and music both on.
		/// </summary>
		LEFT_HAND = 0,
		RIGHT_HAND,
		SOUND_ON,
		SOUND_OFF,
		MUSIC_OFF,
		COUNT
	}

	/// <summary>
	/// Paths relative to the settings down prefab, not to the plank root. InitSettingsPlanks
	/// resolves them into settingElements.
	/// </summary>
	[System.NonSerialized]
	public static string[] menuPlankSettingElementName = new string[(int)SettingElement.COUNT] {
		"Hand_Button/Left_Hand",
		"Hand_Button/Right_Hand",
		"Sound_Button/Sound_On",
		"Sound_Button/Sound_Off",
		"Sound_Button/Music_Off",
	};

	// instances
	public Transform[] settingElements = new Transform[(int)SettingElement.COUNT]; // instance

// type
	[System.Serializable]
	public enum LevelUpdateElement
	{
		/// <summary>
		/// Index into levelUpdateElements, in the same order as menuPlankLevelUpdateElementName.
		/// REWARD_ROOT is the parent that EnableReward and EnableBooster activate, and LEVEL_BAR is
		/// the joint that SetLevelBar slides.
		/// </summary>
		REWARD_ROOT = 0,
		ARCHER,
		ARCHER_TRACE,
		ARCHER_CRONO,
		ARCHER_LINE_ARROW,
		ARCHER_TEXT,
		ARCHER_CHAIN,
		DOOR,
		DOOR_TOOLS,
		DOOR_LIVE_POSITION,
		GUNNER,
		GUNNER_CRONO,
		GUNNER_TEXT,
		RUNNER,
		RUNNER_1COIN,
		RUNNER_2RUBY,
		RUNNER_3COIN,
		RUNNER_CRONO,
		RUNNER_TEXT,
		SLINGSHOT,
		SLINGSHOT_ARROW,
		SLINGSHOT_LINE1,
		SLINGSHOT_LINE2,
		SLINGSHOT_LINE3,
		SLINGSHOT_LINE4,
		SLINGSHOT_SLINGSHOT,
		SLINGSHOT_LENGHT,
		SLINGSHOT_STONE,
		LEVEL_BAR_ROOT,
		LEVEL_BAR,
		COUNT
	}

	/// <summary>
	/// Paths relative to the level-update down prefab, resolved by InitLevelUpdatePlanks. An entry
	/// that is not found becomes null, and the methods that use these elements do not null-check
	/// them.
	/// </summary>
	[System.NonSerialized]
	public static string[] menuPlankLevelUpdateElementName = new string[(int)LevelUpdateElement.COUNT] {
		"Icons_Improvements",        			// root of all reward stuff
		"Icons_Improvements/Archer",                  			// archer reward
		"Icons_Improvements/Archer/Archer_Trace", 
		"Icons_Improvements/Archer/Crono_Archer", 
		"Icons_Improvements/Archer/LineArrow", 
		"Icons_Improvements/Archer/Text  +1", 
		"Icons_Improvements/Archer/Archer_Chain", 
		"Icons_Improvements/Door/Menu_Planks_LevelsIcons_Door",
		"Icons_Improvements/Door/Menu_Planks_LevelsIcons_Door/Door_Tools",
		"Icons_Improvements/Door/Menu_Planks_LevelsIcons_Door/DoorLive_Position",
		"Icons_Improvements/Gunner",                 			// gunner reward
		"Icons_Improvements/Gunner/Crono",
		"Icons_Improvements/Gunner/Text  +1",
		"Icons_Improvements/Runner",                  			// runner reward
		"Icons_Improvements/Runner/1-Coin",
		"Icons_Improvements/Runner/2-Rubi",
		"Icons_Improvements/Runner/3-Coin",
		"Icons_Improvements/Runner/Crono",
		"Icons_Improvements/Runner/Text  +1",
		"Icons_Improvements/Slingshot",      			// slingshot reward		
		"Icons_Improvements/Slingshot/Arrow",         			// arrow image to show level reward improvement
		"Icons_Improvements/Slingshot/Line_01",       			// arrow image to show level reward improvement
		"Icons_Improvements/Slingshot/Line_02",       			// arrow image to show level reward improvement
		"Icons_Improvements/Slingshot/Line_03",       			// arrow image to show level reward improvement
		"Icons_Improvements/Slingshot/Line_04",       			// arrow image to show level reward improvement
		"Icons_Improvements/Slingshot/Slingshot",     			// visual slingshot model to show the lenght improvement
		"Icons_Improvements/Slingshot/Slingshot_Lenght", 		// visual representation of slingshot lenght
		"Icons_Improvements/Slingshot/Slingshot_Stone",					// visual stone model to show the lenght improvement
		"Menu_Planks_ExperiencePoints",               			// the energy bar of the level update screen
		"Menu_Planks_ExperiencePoints/Experience_UpDown_Joint",	// controls the position of the bar
	};

	// instances
	public Transform[] levelUpdateElements = new Transform[(int)LevelUpdateElement.COUNT]; 

	/// <summary>
	/// Booster or gold icon instance created by EnableBooster. It is owned here: a new icon
	/// replaces and destroys the previous one, and DestroyCurrentReward releases it.
	/// </summary>
	GameObject currentReward;

	/// <summary>
	/// Transforms for one profile slot: the slot's "Profile_Active" node and its children, indexed
	/// by ProfileElement.
	/// </summary>
	[System.Serializable]
	public class ProfileData
	{
		public Transform profileRoot;
		public Transform[] elements;

		public ProfileData()
		{
			// Sized to ProfileElement.COUNT so that InitProfilePlanks can store each Find result
			// at its enum index. Elements that are not found stay null.
			elements = new Transform[(int)ProfileElement.COUNT];
		}
	}

	/// <summary>
	/// Index into ProfileData.elements and menuPlankProfileElementName. The names are child names
	/// looked up under each slot's profileRoot.
	/// </summary>
	[System.Serializable]
	public enum ProfileElement
	{
		PROFILE_STAR = 0,
		PROFILE_STAR_HOLE = 1,
		PROFILE_TOWER = 2,
		PROFILE_STATS = 3,
		PROFILE_BIN = 4,
		PROFILE_UNDERLINE = 5,
		COUNT = 6
	}

	[System.NonSerialized]
	public static string[] menuPlankProfileElementName = new string[(int)ProfileElement.COUNT] {
		"Star",
		"Star_Hole",
		"Tower",
		"Statistics",
		"Bin",
		"LineActive"
	};

	// instances
	public ProfileData[] profileData = new ProfileData[3]; // for instance access

	// used to determine the layout of the title bar texts
// type
	[System.Serializable]
	public enum TitleType
	{
		/// <summary>
		/// Index into GlobalObj.instance.planksTitlePrefab. TITLE_TYPE_COUNT means "no title" and
		/// is used by ClearTitlePrefab. VICTORY_01 to 04 and DEFEAT_01 to 02 must stay contiguous,
		/// because SetupMenuPlanks picks a random value between the first and last of each run.
		/// </summary>
		TEXT_TITLE = 0,
		VICTORY_01,
		VICTORY_02,
		VICTORY_03,
		VICTORY_04,
		DEFEAT_01,
		DEFEAT_02,
		TITLE_TYPE_COUNT
	}

	[System.NonSerialized]
	public static float titleBarShownTime = 1.0f;		// in seconds
	/// <summary>
	/// Local y of menuPlanks while the bar is shown. It is lower than the hidden height (7.9
	/// against 11.0), so hiding lifts the planks up.
	/// </summary>
	[System.NonSerialized]
	public static float titleBarShownHeight = 7.9f;
	[System.NonSerialized]
	public static float titleBarHiddenHeight = 11.0f;

	/// <summary>
	/// Starts at TITLE_TYPE_COUNT so that the first SetTitlePrefab with a real type sees a change
	/// and instantiates a title.
	/// </summary>
	TitleType currentTitleType = TitleType.TITLE_TYPE_COUNT;
	GameObject titlePrefab;	// instance of the title bar

// type (apart from MenuPlankMode, this controls which plank is down)
	[System.Serializable]
	public enum PlanksDownType
	{
		/// <summary>
		/// Index into GlobalObj.instance.planksDownPrefabs. It decides which content plank hangs
		/// below, independently of MenuPlankMode. Several modes share one type; for example
		/// PLANKS_STARS serves pause, briefing, win and lose.
		/// </summary>
		PLANKS_PROFILE = 0,
		PLANKS_SETTINGS,
		PLANKS_SETTINGS_IOS,
		PLANKS_SETTINGS_ANDROID,
		PLANKS_STARS,
		PLANKS_LEVEL_UPDATE,
		PLANKS_ENDLESS_ASSAULT,
		PLANKS_CHALLENGE,
		PLANKS_CHALLENGE_REWARD,
		PLANKS_EA_LEADERBOARD,
		PLANKS_SETTINGS_EGAME,
		PLANKS_DOWN_TYPE_COUNT
	}

	/// <summary>
	/// PLANKS_DOWN_TYPE_COUNT means no prefab. DestroyPlanksDownPrefab resets the value to it, so
	/// the next SetPlanksDownPrefab call always rebuilds.
	/// </summary>
	[HideInInspector]
	public PlanksDownType currentPlanksDownType = PlanksDownType.PLANKS_DOWN_TYPE_COUNT;
	[HideInInspector]
	public GameObject planksDownPrefab; // instance of the plank down

	/// <summary>
	/// Starts as true, so a first ShowTitleBar(true) or ForceTitleBar(true) does nothing even
	/// though Initialize leaves the planks inactive.
	/// </summary>
	bool titleBarShown = true;

	/// <summary>
	/// Shows the icon for one hand and hides the other, then sets the localized hand label. It
	/// needs settingElements filled by InitSettingsPlanks for the live settings prefab, and
	/// HAND_TEXT resolved from that same prefab.
	/// </summary>
	public virtual void SetRightHand(bool rightHand)
	{
		settingElements[(int)SettingElement.LEFT_HAND].gameObject.SetActive(!rightHand);
		settingElements[(int)SettingElement.RIGHT_HAND].gameObject.SetActive(rightHand);
		SetMenuPlankText(MenuPlankText.HAND_TEXT, LocMgr.GetText(rightHand ? "#SETTING_RIGHT_HANDED" : "#SETTING_LEFT_HANDED"));
	}

	/// <summary>
	/// Hides all three sound icons and then shows one. Audio off shows SOUND_OFF whatever the music
	/// flag says. Audio on with music on shows SOUND_ON, and audio on with music off shows
	/// MUSIC_OFF.
	/// </summary>
	public virtual void SetAudioEnabled(bool audioEnabled, bool musicEnabled)
	{
		settingElements[(int)SettingElement.SOUND_ON].gameObject.SetActive(false);
		settingElements[(int)SettingElement.MUSIC_OFF].gameObject.SetActive(false);
		settingElements[(int)SettingElement.SOUND_OFF].gameObject.SetActive(false);

		if (audioEnabled)
		{
			if (musicEnabled)
			{
				settingElements[(int)SettingElement.SOUND_ON].gameObject.SetActive(true);
			}
			else
			{
				settingElements[(int)SettingElement.MUSIC_OFF].gameObject.SetActive(true);
			}
		}
		else
		{
			settingElements[(int)SettingElement.SOUND_OFF].gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Activates the element before playing, since a legacy Animation on an inactive object does
	/// not run. Sample applies the clip's current pose at once, so the icon does not show one frame
	/// in its unanimated pose. Elements without an Animation are only activated.
	/// </summary>
	public virtual void ActivateAndPlayElement(LevelUpdateElement elem, string animName)
	{
		levelUpdateElements[(int)elem].gameObject.SetActive(true);
		if(levelUpdateElements[(int)elem].animation != null )
		{
			levelUpdateElements[(int)elem].animation.Play(animName);
			levelUpdateElements[(int)elem].animation.Sample();
		}
	}

	/// <summary>
	/// Builds the reward label from the key "#" plus the Improvement member name. ARCHER, GUNNER
	/// and RUNNER use the text as it is. The upgrade rewards, including DOOR_WALL, are formatted
	/// with rewardLevel as argument {0}. For example, ENERGY at level 2 becomes
	/// string.Format(GetText("#ENERGY"), "2"). Any other Improvement leaves the previous label text
	/// in place. The label is always punched.
	/// </summary>
	public virtual void SetRewardText(Profile.Improvement reward, int rewardLevel)
	{
		// enable the reward text
		EnableMenuPlankText(MenuPlankText.LEVEL_UPDATE_REWARD, true);

		switch(reward)
		{
			case Profile.Improvement.ARCHER:
			case Profile.Improvement.GUNNER:
			case Profile.Improvement.RUNNER:
			{
				// Enum.ToString returns the member name, so renaming an Improvement member changes
				// the localization key it looks up.
				SetMenuPlankText(MenuPlankText.LEVEL_UPDATE_REWARD, LocMgr.GetText("#" + reward.ToString()));
				break;
			}
			case Profile.Improvement.ENERGY:
			case Profile.Improvement.AUTO_FIRE_FREQ:
			case Profile.Improvement.DOOR_ENERGY:
			case Profile.Improvement.DAMAGE:
			case Profile.Improvement.KNIGHT_ARMOR:
			case Profile.Improvement.SLINGSHOT_RELOAD_TIME:
			case Profile.Improvement.SLINGSHOT_AUTOSHOOT:
			{
				SetMenuPlankText(MenuPlankText.LEVEL_UPDATE_REWARD, string.Format(LocMgr.GetText("#" + reward.ToString()), rewardLevel.ToString()));
				break;
			}
			case Profile.Improvement.DOOR_WALL:
			{
				SetMenuPlankText(MenuPlankText.LEVEL_UPDATE_REWARD, string.Format(LocMgr.GetText("#" + reward.ToString()), rewardLevel.ToString()));
				break;
			}
			default:
			{
				break;
			}
		}

		// cool punch for reward text
		Util.Punch(menuPlankText[(int)MenuPlankText.LEVEL_UPDATE_REWARD].gameObject,
			menuPlankText[(int)MenuPlankText.LEVEL_UPDATE_REWARD].gameObject.transform.localScale,
			menuPlankText[(int)MenuPlankText.LEVEL_UPDATE_REWARD].gameObject.transform.localEulerAngles,
			new Vector2(1, 1), new Vector2(1, 1), 0.75f, new Vector2(-20, 20), 1);
	}

	/// <summary>
	/// Sets the label, opens the reward root, and then activates the children that picture this
	/// improvement before animating the parent icon. Children are only switched on here (the
	/// slingshot cases also switch some off), so anything an earlier call activated stays visible
	/// until something else hides it. SetupLevelUpdate hides only the reward root.
	/// </summary>
	public virtual void EnableReward(Profile.Improvement reward, int rewardLevel)
	{
		// set the text first
		SetRewardText(reward, rewardLevel);

		// enable root
		levelUpdateElements[(int)LevelUpdateElement.REWARD_ROOT].gameObject.SetActive(true);

		switch (reward)
		{
			case Profile.Improvement.ARCHER:
			{
				levelUpdateElements[(int)LevelUpdateElement.ARCHER_TEXT].gameObject.SetActive(true);
				ActivateAndPlayElement(LevelUpdateElement.ARCHER, "Icon_Appear");
				break;
			}
			case Profile.Improvement.GUNNER:
			{
				levelUpdateElements[(int)LevelUpdateElement.GUNNER_TEXT].gameObject.SetActive(true);
				ActivateAndPlayElement(LevelUpdateElement.GUNNER, "Icon_Appear");
				break;
			}
			case Profile.Improvement.RUNNER:
			{
				levelUpdateElements[(int)LevelUpdateElement.RUNNER_1COIN].gameObject.SetActive(true);
				levelUpdateElements[(int)LevelUpdateElement.RUNNER_TEXT].gameObject.SetActive(true);
				ActivateAndPlayElement(LevelUpdateElement.RUNNER, "Icon_Appear");
				break;
			}
			case Profile.Improvement.ENERGY:
			{
				levelUpdateElements[(int)LevelUpdateElement.ARCHER_TRACE].gameObject.SetActive(true);
				levelUpdateElements[(int)LevelUpdateElement.ARCHER_LINE_ARROW].gameObject.SetActive(true);
				ActivateAndPlayElement(LevelUpdateElement.ARCHER, "Icon_Appear");
				break;
			}
			case Profile.Improvement.AUTO_FIRE_FREQ:
			{
				levelUpdateElements[(int)LevelUpdateElement.ARCHER_CRONO].gameObject.SetActive(true);
				ActivateAndPlayElement(LevelUpdateElement.ARCHER, "Icon_Appear");
				break;
			}
			case Profile.Improvement.DOOR_ENERGY:
			{
				levelUpdateElements[(int)LevelUpdateElement.RUNNER_1COIN].gameObject.SetActive(true);
				levelUpdateElements[(int)LevelUpdateElement.RUNNER_CRONO].gameObject.SetActive(true);
				ActivateAndPlayElement(LevelUpdateElement.RUNNER, "Icon_Appear");
				break;
			}
			case Profile.Improvement.DAMAGE:
			{
				levelUpdateElements[(int)LevelUpdateElement.RUNNER_1COIN].gameObject.SetActive(true);
				// Coins shown by level: level 0 shows one coin, level 1 adds the ruby, and level 2
				// or higher shows all three.
				if (rewardLevel >= 1)
					levelUpdateElements[(int)LevelUpdateElement.RUNNER_2RUBY].gameObject.SetActive(true);
				if (rewardLevel >= 2)
					levelUpdateElements[(int)LevelUpdateElement.RUNNER_3COIN].gameObject.SetActive(true);
				ActivateAndPlayElement(LevelUpdateElement.RUNNER, "Icon_Appear");
				break;
			}
			case Profile.Improvement.KNIGHT_ARMOR:
			{
				levelUpdateElements[(int)LevelUpdateElement.GUNNER_CRONO].gameObject.SetActive(true);
				ActivateAndPlayElement(LevelUpdateElement.GUNNER, "Icon_Appear");
				break;
			}
			case Profile.Improvement.DOOR_WALL:
			{
				levelUpdateElements[(int)LevelUpdateElement.DOOR_LIVE_POSITION].gameObject.SetActive(true);
				ActivateAndPlayElement(LevelUpdateElement.DOOR, "Door");
				break;
			}
			case Profile.Improvement.SLINGSHOT_RELOAD_TIME:
			{
				levelUpdateElements[(int)LevelUpdateElement.SLINGSHOT].gameObject.SetActive(true);
				// Reload time keeps the arrow, lines and length marker but hides the slingshot
				// model and the stone. Autoshoot below hides only the length marker.
				levelUpdateElements[(int)LevelUpdateElement.SLINGSHOT_SLINGSHOT].gameObject.SetActive(false);
				levelUpdateElements[(int)LevelUpdateElement.SLINGSHOT_STONE].gameObject.SetActive(false);
				ActivateAndPlayElement(LevelUpdateElement.SLINGSHOT, "Icon_Appear");
				break;
			}
			case Profile.Improvement.SLINGSHOT_AUTOSHOOT:
			{
				levelUpdateElements[(int)LevelUpdateElement.SLINGSHOT].gameObject.SetActive(true);
				levelUpdateElements[(int)LevelUpdateElement.SLINGSHOT_LENGHT].gameObject.SetActive(false);
				ActivateAndPlayElement(LevelUpdateElement.SLINGSHOT, "Icon_Appear");
				break;
			}
			default:
				break;
		}
	}

	/// <summary>
	/// Destroys the reward icon and clears the reference, so a second call does nothing.
	/// </summary>
	public virtual void DestroyCurrentReward()
	{
		if (currentReward != null)
		{
			Object.Destroy(currentReward);
			currentReward = null;
		}
	}

	// returns null if not successful
	public virtual GameObject EnableBooster(ConstData.LevelUpBooster boosterData)
	{
		// Chooses between a gold reward and a booster reward. A positive boosterData.gold is a
		// gold reward. Otherwise, a named booster (COUNT means none) whose enabled value is false
		// is turned into a gold reward worth its price. A booster that is already enabled takes
		// the booster branch. The icon that is created replaces currentReward and is returned;
		// null means nothing was shown and the previous icon stays in place.
		GameObject icon = null;

		// enable the reward text
		EnableMenuPlankText(MenuPlankText.LEVEL_UPDATE_REWARD, true);

		// gold
		int goldAmount = boosterData.gold;
		if ((goldAmount <= 0) &&
			(boosterData.booster != Profile.Booster.COUNT)
		)
		{
			Profile.BoosterData bd = ConstData.instance.booster[(int)boosterData.booster];
			if (!bd.enabled.GetValue())
			{
				goldAmount = bd.price.GetValue();
			}
		}

		// Picks the gold tier whose amount is nearest to goldAmount, skipping tiers whose amount
		// is not positive. Ties keep the earlier tier because the comparison is strict. For
		// example, with tier amounts 0, 100, 500 and 1200 and a goldAmount of 400, the differences
		// are 300, 100 and 800, so index 2 wins. If no tier is positive, index 1 is used.
		if (goldAmount > 0)
		{
			int goldIndex = 1;	// first index is empty
			int diffHighScore = int.MaxValue;
			for (int i = 0; i < ConstData.instance.GetGoldLength(); i++)
			{
				if (ConstData.instance.GetGoldData(i).GetGoldAmount() > 0)
				{
					// find the closest amount to what we want
					int diff = Mathf.Abs(ConstData.instance.GetGoldData(i).GetGoldAmount() - goldAmount);
					if (diff < diffHighScore)
					{
						diffHighScore = diff;
						goldIndex = i;
					}
				}
			}

			Profile.GoldData gd = ConstData.instance.GetGoldData(goldIndex);
			icon = (GameObject)Object.Instantiate(gd.shopIconPrefab);
			if (icon != null)
			{
				// The label shows the requested amount, not the tier's amount. The tier only
				// supplies the icon and the name key, so 400 gold with the 500 tier reads as
				// "<name>: +400".
				SetMenuPlankText(MenuPlankText.LEVEL_UPDATE_REWARD, LocMgr.GetText("#" + gd.name) + ": +" + goldAmount);
			}
		}
		else if (boosterData.booster != Profile.Booster.COUNT)
		{
			Profile.BoosterData bd = ConstData.instance.booster[(int)boosterData.booster];
			icon = (GameObject)Object.Instantiate(bd.shopIconPrefab);
			if (icon != null)
			{
				SetMenuPlankText(MenuPlankText.LEVEL_UPDATE_REWARD, LocMgr.GetText("#" + bd.name));
			}
		}

		// setup the icon
		if (icon != null)
		{
			// The old icon is destroyed only once a new one exists, so a failed lookup keeps the
			// previous reward on screen.
			DestroyCurrentReward();
			currentReward = icon;

			// Deactivates the whole reward subtree, hiding the class icons EnableReward may have
			// shown, and then reactivates only the root. The booster icon is then set up against
			// that root by InitializeBoosterIcon.
			Util.SetActiveRecursively(levelUpdateElements[(int)LevelUpdateElement.REWARD_ROOT].gameObject, false);
			levelUpdateElements[(int)LevelUpdateElement.REWARD_ROOT].gameObject.SetActive(true);

			ConstData.InitializeBoosterIcon(
				icon, 
				levelUpdateElements[(int)LevelUpdateElement.REWARD_ROOT], 
				BoosterIconAdjust.BoosterPlacement.COUNT);

			Util.Punch(icon, icon.transform.localScale, icon.transform.localEulerAngles,
				new Vector2(1, 1), new Vector2(1, 1), 0.75f, new Vector2(-20, 20), 1);
			Util.Punch(menuPlankText[(int)MenuPlankText.LEVEL_UPDATE_REWARD].gameObject,
				menuPlankText[(int)MenuPlankText.LEVEL_UPDATE_REWARD].gameObject.transform.localScale,
				menuPlankText[(int)MenuPlankText.LEVEL_UPDATE_REWARD].gameObject.transform.localEulerAngles,
				new Vector2(1, 1), new Vector2(1, 1), 0.75f, new Vector2(-20, 20), 1);
		}

		return icon;
	}

	/// <summary>
	/// Resolves every text slot, the title plus all plank texts.
	/// </summary>
	public virtual void InitializeMenuPlankTexts()
	{
		InitializeMenuPlankTexts(0, (int)MenuPlankText.PLANK_TEXT_COUNT);
	}

	/// <summary>
	/// Resolves text slots in the half-open range [start, end) by path from the shared plank root.
	/// For each slot it captures the pose, applies the font override and the line spacing from the
	/// static table, and records the character size. The highlight mesh is the main text's child
	/// named "Button", so it is only looked for when the main text exists. SetTitlePrefab calls
	/// this with (0, 1), and SetPlanksDownPrefab calls it with (1, COUNT).
	/// </summary>
	public virtual void InitializeMenuPlankTexts(int start, int end)
	{
		Transform tr = null;
		for (int i = start; i < end; i++)
		{
			// find initial heights to center text on the planks
			tr = GlobalObj.instance.menuPlanksRoot.Find(menuPlankTextName[i]);
			if (tr)
			{
				menuPlankTextInitHeight[i] = tr.localPosition.y;
				menuPlankTextInitLocalScale[i] = tr.localScale;
				menuPlankTextInitLocalEuler[i] = tr.localEulerAngles;

				// main text
				menuPlankText[i] = ConstData.instance.OverrideFont(tr.gameObject.GetComponent(typeof(TextMesh)) as TextMesh);
				if (menuPlankText[i])
				{
					// Line spacing is set before the character size is read, and it comes from the
					// static table rather than from the prefab.
					menuPlankText[i].lineSpacing = menuPlankTextLineSpacing[i];
					// getting the char size from the inspector is more reliable than looking at the current instance
					menuPlankTextCharSize[i] = menuPlankText[i].characterSize;
				}
			}

			// shadow text
			tr = GlobalObj.instance.menuPlanksRoot.Find(menuPlankTextShadowName[i]);
			if (tr)
			{
				menuPlankTextShadow[i] = ConstData.instance.OverrideFont(tr.gameObject.GetComponent(typeof(TextMesh)) as TextMesh);
				if (menuPlankTextShadow[i])
					menuPlankTextShadow[i].lineSpacing = menuPlankTextLineSpacing[i];
			}

			// highlight text
			if (menuPlankText[i])
			{
				tr = menuPlankText[i].transform.Find("Button");
				if (tr)
				{
					menuPlankTextHighlight[i] = ConstData.instance.OverrideFont(tr.gameObject.GetComponent(typeof(TextMesh)) as TextMesh);
					if (menuPlankTextHighlight[i])
						menuPlankTextHighlight[i].lineSpacing = menuPlankTextLineSpacing[i];
				}
			}
		}
	}

	/// <summary>
	/// Builds a fresh ProfileData for each of the three hard-coded slots; for slot 0 the path is
	/// "Profile_01/Profile_Active". SetupPlankProfile loops to Profile.profileCount over this
	/// three-entry array, so the two counts must agree. The buttons in the prefab are then bound to
	/// the profile button data.
	/// </summary>
	public virtual void InitProfilePlanks()
	{
		if (planksDownPrefab)
		{
			int i;
			int j;
			string str;
			for (i = 0; i < 3; i++)
			{
				profileData[i] = new ProfileData();

				profileData[i].profileRoot = planksDownPrefab.transform.Find("Profile_0" + (i + 1).ToString() + "/" + "Profile_Active");
				if (profileData[i].profileRoot)
				{
					for (j = 0; j < (int)ProfileElement.COUNT; j++)
						profileData[i].elements[j] = profileData[i].profileRoot.Find(menuPlankProfileElementName[j]);
				}
			}
			GlobalObj.instance.RecursiveInitializeCustomMenu(
				planksDownPrefab.transform, 
				GlobalObj.instance.profileButtonData.buttonData, 
				GlobalObj.profileButtonTypeName);
		}
	}

	/// <summary>
	/// Resolves the five settings icons against the live prefab, then binds its buttons to the
	/// settings button data. Elements not found stay null, and SetRightHand and SetAudioEnabled
	/// dereference them.
	/// </summary>
	public virtual void InitSettingsPlanks()
	{
		if (planksDownPrefab)
		{
			// initialize array of transforms for each settings element
			int i;
			for (i = 0; i < (int)SettingElement.COUNT; i++)
				settingElements[i] = planksDownPrefab.transform.Find(menuPlankSettingElementName[i]);
			GlobalObj.instance.RecursiveInitializeCustomMenu(
				planksDownPrefab.transform, 
				GlobalObj.instance.GetSettingsButtonData().buttonData, 
				GlobalObj.settingsButtonTypeName);
		}
	}
	/// <summary>
	/// Resolves the level-update element transforms against the live prefab. This must happen
	/// before SetupLevelUpdate, EnableReward or SetLevelBar touch them.
	/// </summary>
	public virtual void InitLevelUpdatePlanks()
	{
		if (planksDownPrefab)
		{
			// initialize array of transforms for each level update element
			int i;
			for (i = 0; i < (int)LevelUpdateElement.COUNT; i++)
			{
				levelUpdateElements[i] = planksDownPrefab.transform.Find(menuPlankLevelUpdateElementName[i]);
			}
		}
	}

	/// <summary>
	/// Reads planksDownPrefab without a null check; SetPlanksDownPrefab calls it only right after
	/// instantiating the reward prefab. The reward line is formatted with the current challenge's
	/// reward value and wrapped at width 12.5 on one line. The description uses a zero-padded
	/// 1-based key and wraps at width 16 on up to three lines. For example, challenge index 4 gives
	/// "#CHALLENGE_05_DESC".
	/// </summary>
	public virtual void InitPlanksChallengeReward()
	{
		TextMesh text = null;

		Transform reward = planksDownPrefab.transform.Find("Reward");
		if (reward != null)
		{
			text = ConstData.instance.OverrideFont(reward.gameObject.GetComponent(typeof(TextMesh)) as TextMesh);
			if (text != null)
			{
				int r = ConstData.instance.challengeData[GlobalObj.instance.currentChallenge].reward;
				text.text = string.Format(LocMgr.GetText("#CHALLENGE_REWARD"), r);
				
				// wrap text
				TextWrapper.WrapCharSize(text, 12.5f, text.characterSize, 1);
			}
		}

		Transform description = planksDownPrefab.transform.Find("Description");
		if (description != null)
		{
			text = ConstData.instance.OverrideFont(description.gameObject.GetComponent(typeof(TextMesh)) as TextMesh);
			if (text != null)
			{
				int r = ConstData.instance.challengeData[GlobalObj.instance.currentChallenge].reward;
				text.text = LocMgr.GetText("#CHALLENGE_" + (GlobalObj.instance.currentChallenge + 1).ToString("00") + "_DESC");
				
				// wrap text
				TextWrapper.WrapCharSize(text, 16.0f, text.characterSize, 3);
			}
		}
	}

	/// <summary>
	/// Reads menuPlankMode, so the mode must be set before the leaderboard prefab is created;
	/// SetupMenuPlanks assigns it first. In pause, the leaderboard starts global only when this
	/// run's points beat the profile's saved best, and local otherwise. Next-day and end always
	/// start global. Other modes leave the manager uninitialized.
	/// </summary>
	public virtual void InitEaLeaderboard()
	{
		if (planksDownPrefab)
		{
			LeaderboardMgr mgr = planksDownPrefab.GetComponent(typeof(LeaderboardMgr)) as LeaderboardMgr;
			switch (menuPlankMode)
			{
				case MenuPlankMode.PLANK_ENDLESS_ASSAULT_PAUSE:
				{
					// did we beat our best?
					int score = GlobalObj.instance.levelPoints.Get();
					int bestScore = SaveData.instance.CurrentProfile().GetBestEndlessAssaultScore();
					if (score > bestScore)
						mgr.Init(LeaderboardMgrState.GLOBAL); 
					else
						mgr.Init(LeaderboardMgrState.LOCAL);
					break;
				}
				case MenuPlankMode.PLANK_ENDLESS_ASSAULT_NEXT_DAY:
				case MenuPlankMode.PLANK_ENDLESS_ASSAULT_END:
				{
					mgr.Init(LeaderboardMgrState.GLOBAL);
					break;
				}
				default:
				break;
			}
		}
	}

	/// <summary>
	/// Resolves the star renderers by full path through "StarMenu(Clone)" from the plank root, and
	/// sets their starting look: stars hidden, holes shown, semi-transparent backgrounds hidden.
	/// The SetupMenuPlanks star loop then changes this per goal.
	/// </summary>
	public virtual void InitStartsPlanks()
	{
		int i;
		Transform tr = null;
		for (i = 0; i < (int)MenuPlankStar.PLANK_STAR_COUNT; i++)
		{
			// foreground
			tr = GlobalObj.instance.menuPlanksRoot.Find(menuPlankStarName[i]);
			if (tr)
			{
				menuPlankStar[i] = tr.gameObject.GetComponent(typeof(Renderer)) as Renderer;
				if (menuPlankStar[i])
					menuPlankStar[i].enabled = false;
			}

			// hole
			tr = GlobalObj.instance.menuPlanksRoot.Find(menuPlankStarName[i] + "_Hole");
			if (tr)
			{
				menuPlankStarHole[i] = tr.gameObject.GetComponent(typeof(Renderer)) as Renderer;
				if (menuPlankStarHole[i])
					menuPlankStarHole[i].enabled = true;
			}

			// semi-transparent background
			tr = GlobalObj.instance.menuPlanksRoot.Find(menuPlankStarName[i] + "_Semitransparent");
			if (tr)
			{
				menuPlankStarSemi[i] = tr.gameObject.GetComponent(typeof(Renderer)) as Renderer;
				if (menuPlankStarSemi[i])
					menuPlankStarSemi[i].enabled = false;
			}
		}
	}

	/// <summary>
	/// Must run before everything else. It publishes the "Menu_Planks" node as
	/// GlobalObj.instance.menuPlanksRoot, which later lookups start from. If the node is missing,
	/// nothing else is cached. Neither the title prefab nor a down prefab exists yet, so the text
	/// pass here fills only the slots already present in the scene hierarchy.
	/// </summary>
	public virtual void Initialize(Transform hudTrans)
	{
		GlobalObj.instance.menuPlanksRoot = hudTrans.Find("Menu_Planks");

		// setup menu planks
		if (GlobalObj.instance.menuPlanksRoot)
		{
			menuPlanks = GlobalObj.instance.menuPlanksRoot.gameObject;
			menuPlanks.SetActive(false);

			titleRoot = GlobalObj.instance.menuPlanksRoot.Find(titleRootName);
			InitializeMenuPlankTexts();

			plank2RootParent = menuPlanks.transform.Find(plank2RootName);
		}

	}

	/// <summary>
	/// Sets the level-update mode, prefab and title, with the caller's level as the format
	/// argument. Unlike the PLANK_LEVEL_UPDATE case in SetupMenuPlanks, it neither creates a title
	/// prefab nor calls SetupLevelUpdate. If no title text is resolved, SetTitleText does nothing.
	/// </summary>
	public virtual void SetupMenuPlanksLevelUpdate(int level)
	{
		menuPlankMode = MenuPlankMode.PLANK_LEVEL_UPDATE;
		SetPlanksDownPrefab(PlanksDownType.PLANKS_LEVEL_UPDATE);
		SetTitleText(string.Format(LocMgr.GetText(menuPlankModeName[(int)MenuPlankMode.PLANK_LEVEL_UPDATE]), level));
	}

	/// <summary>
	/// Requests TITLE_TYPE_COUNT, which destroys the current title. It creates no replacement as
	/// long as planksTitlePrefab has no entry at that index.
	/// </summary>
	public virtual void ClearTitlePrefab()
	{
		SetTitlePrefab(TitleType.TITLE_TYPE_COUNT);
	}

	/// <summary>
	/// When the type is unchanged it only reactivates the existing instance. Otherwise the old
	/// instance is removed with DestroyImmediate, not Destroy, so that the "Root" child is really
	/// gone before the text lookup. A deferred Destroy would leave the old instance under the same
	/// path during that lookup. The new instance is reset to the parent's origin at unit scale.
	/// </summary>
	public virtual void SetTitlePrefab(TitleType newTitleType)
	{
		if (currentTitleType != newTitleType)
		{
			if (titlePrefab)
			{
				Object.DestroyImmediate(titlePrefab);
				titlePrefab = null;
			}
			
			currentTitleType = newTitleType;
			
			if ((currentTitleType >= 0) && ((int)currentTitleType < GlobalObj.instance.planksTitlePrefab.Length))
			{
				titlePrefab = (GameObject)Object.Instantiate(GlobalObj.instance.planksTitlePrefab[(int)currentTitleType]);
				titlePrefab.name = "Root";
				titlePrefab.transform.parent = titleRoot;
				titlePrefab.transform.localPosition = Vector3.zero;
				titlePrefab.transform.localScale = Vector3.one;
				InitializeMenuPlankTexts(0, 1);
			}
		}
		else
		{
			if (titlePrefab)
				titlePrefab.SetActive(true);
		}
	}

	/// <summary>
	/// Asks the title instance to fade out through a message. A title without a handler ignores it.
	/// </summary>
	public virtual void FadeOutTitle()
	{
		if (titlePrefab != null)
			titlePrefab.SendMessage("FadeOut", null, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// Same as FadeOutTitle, but for the "ScrollOut" message.
	/// </summary>
	public virtual void ScrollOutTitle()
	{
		if (titlePrefab != null)
			titlePrefab.SendMessage("ScrollOut", null, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// An empty name keeps Unity's "(Clone)" instance name, which the prefab text paths expect.
	/// </summary>
	public virtual void SetPlanksDownPrefab(PlanksDownType newPlanksDownType)
	{
		SetPlanksDownPrefab(newPlanksDownType, string.Empty);
	}

	/// <summary>
	/// Resetting the type to COUNT makes the next SetPlanksDownPrefab call rebuild even for the
	/// same type. Nothing is reset when no prefab exists.
	/// </summary>
	public virtual void DestroyPlanksDownPrefab()
	{
		if (planksDownPrefab)
		{
			Object.Destroy(planksDownPrefab);
			planksDownPrefab = null;
			currentPlanksDownType = PlanksDownType.PLANKS_DOWN_TYPE_COUNT;
		}
	}

	/// <summary>
	/// Requesting the current type rebuilds nothing and only refreshes the leaderboard, so
	/// switching between endless-assault modes re-initializes it for the new mode. A new type
	/// destroys the old prefab, records the type even if it is out of range (in which case nothing
	/// is created), and parents the new prefab under plank2RootParent. It then resolves plank texts
	/// and runs the per-type setup. Settings is instantiated as "Settings" because its text paths
	/// use that name.
	/// </summary>
	public virtual void SetPlanksDownPrefab(PlanksDownType newPlanksDownType, string instanceName)
	{
		if (currentPlanksDownType != newPlanksDownType)
		{
			// destroy current prefab
			DestroyPlanksDownPrefab();
			
			// new type
			currentPlanksDownType = newPlanksDownType;

			if ((currentPlanksDownType >= 0) && ((int)currentPlanksDownType < GlobalObj.instance.planksDownPrefabs.Length))
			{
				// instantiate the new prefab
				planksDownPrefab = (GameObject)Object.Instantiate(GlobalObj.instance.planksDownPrefabs[(int)currentPlanksDownType]);

				// if needed
				if (instanceName != string.Empty)
					planksDownPrefab.name = instanceName;

				planksDownPrefab.transform.parent = plank2RootParent;
				planksDownPrefab.transform.localPosition = Vector3.zero;
				planksDownPrefab.transform.localScale = Vector3.one;
				planksDownPrefab.transform.localEulerAngles = Vector3.zero;

				// initialize the plank text (index starts at 1)
				InitializeMenuPlankTexts(1, (int)MenuPlankText.PLANK_TEXT_COUNT);
				
				switch (currentPlanksDownType)
				{
					// PLANKS_ENDLESS_ASSAULT, PLANKS_CHALLENGE and the other settings-free types
					// fall to the default case and need no extra transforms.
					case PlanksDownType.PLANKS_PROFILE:
					{
						InitProfilePlanks();
						break;
					}
					case PlanksDownType.PLANKS_SETTINGS:
					case PlanksDownType.PLANKS_SETTINGS_IOS:
					case PlanksDownType.PLANKS_SETTINGS_ANDROID:
					case PlanksDownType.PLANKS_SETTINGS_EGAME:
					{
						InitSettingsPlanks();
						break;
					}
					case PlanksDownType.PLANKS_STARS:
					{
						InitStartsPlanks();
						break;
					}
					case PlanksDownType.PLANKS_LEVEL_UPDATE:
					{
						InitLevelUpdatePlanks();
						break;
					}
					case PlanksDownType.PLANKS_EA_LEADERBOARD:
					{
						InitEaLeaderboard();
						break;
					}
					case PlanksDownType.PLANKS_CHALLENGE_REWARD:
					{
						InitPlanksChallengeReward();
						break;
					}
					default:
					{
						break;
					}
				}
			}
		}
		else
		{
			switch (currentPlanksDownType)
			{
				case PlanksDownType.PLANKS_EA_LEADERBOARD:
				{
					InitEaLeaderboard();
					break;
				}
				default:
				{
					break;
				}
			}
		}
	}

	/// <summary>
	/// Acts only on a real change. Running tweens on the planks are stopped first so an opposite
	/// move does not fight the new one. Showing plays the drop sound, sends OnShowTitleBarCB to the
	/// content prefab and springs down to the shown height over 0.4 s. Hiding plays the lift sound,
	/// sends OnHideTitleBarCB and eases up to the hidden height.
	/// </summary>
	public virtual void ShowTitleBar(bool b)
	{
		// if there a change
		if (b != titleBarShown)
		{
			titleBarShown = b;

			// stop the move thing
			iTween.Stop(menuPlanks);

			if (b)
			{
				AudioMgr.instance.PlayClip(SoundType.PLANKS_DROP_DOWN);
				if (planksDownPrefab)
					planksDownPrefab.SendMessage("OnShowTitleBarCB", null, SendMessageOptions.DontRequireReceiver);

				iTween.MoveTo(menuPlanks, iTween.Hash(
						"y", titleBarShownHeight, 
						"time", 0.4f, 
						"easeType", "spring", 
						"islocal", true));
			}
			else
			{
				AudioMgr.instance.PlayClip(SoundType.PLANKS_UP);
				if (planksDownPrefab)
					planksDownPrefab.SendMessage("OnHideTitleBarCB", null, SendMessageOptions.DontRequireReceiver);

				iTween.MoveTo(menuPlanks, iTween.Hash(
						"y", titleBarHiddenHeight, 
						"time", 0.4f, 
						"easeType", "easeInBack", 
						"islocal", true));
			}
		}
	}

	// use this instead - don't want the title bar animation triggered by the change
	public virtual void ForceTitleBar(bool b)
	{
		// Same state change as ShowTitleBar, but it snaps the local y at once, with no sound and
		// no prefab callbacks. It still updates titleBarShown, so a later ShowTitleBar compares
		// against the forced state.
		if (b != titleBarShown)
		{
			titleBarShown = b;

			// stop the move thing
			iTween.Stop(menuPlanks);

			float newY = b ? titleBarShownHeight : titleBarHiddenHeight;

			Vector3 p = menuPlanks.transform.localPosition;
			p.y = newY;
			menuPlanks.transform.localPosition = p;
		}
	}

	// depending on the mode, setup the appropriate prefabs and text
	public virtual void SetupMenuPlanks(MenuPlankMode mode)
	{
		// Works in two passes. The first stores the mode and chooses the down prefab, the title
		// prefab and the title text. The second fills mode-specific content into the prefab that
		// now exists. The mode is stored before any prefab call because InitEaLeaderboard reads
		// it. Title and plank prefabs may be set in either order, since their text resolves cover
		// separate slot ranges.
		int i;
		int s;
		Renderer r = null;

		// store what mode we're in
		menuPlankMode = mode;
		switch (mode)
		{
			case MenuPlankMode.PLANK_BRIEFING:		// briefing: new star
			{
				SetPlanksDownPrefab(PlanksDownType.PLANKS_STARS);
				SetTitlePrefab(TitleType.TEXT_TITLE);
				// Levels are 0-based, so currentLevelIndex 4 shows as stage 5.
				SetTitleText(string.Format(LocMgr.GetText(menuPlankModeName[(int)mode]), (GlobalObj.instance.currentLevelIndex + 1)));
				break;
			}
			case MenuPlankMode.PLANK_PAUSE:	// pause
			{
				SetTitlePrefab(TitleType.TEXT_TITLE);
				SetPlanksDownPrefab(PlanksDownType.PLANKS_STARS);
				SetTitleText(string.Format(LocMgr.GetText("#STAGE"), (GlobalObj.instance.currentLevelIndex + 1)));
				break;
			}
			case MenuPlankMode.PLANK_CHALLENGE_BRIEFING:
			case MenuPlankMode.PLANK_CHALLENGE_PAUSE:
			case MenuPlankMode.PLANK_CHALLENGE_FAIL:
			case MenuPlankMode.PLANK_CHALLENGE_SUCCESS:
			case MenuPlankMode.PLANK_CHALLENGE_SUCCESS_REWARD:
			{
				// Every challenge mode except the briefing freezes game time. Only the pause mode
				// records a challenge pause reason; fail and success pass COUNT.
				if (mode != MenuPlankMode.PLANK_CHALLENGE_BRIEFING)
				{
					GlobalObj.instance.SetPauseReason((mode == MenuPlankMode.PLANK_CHALLENGE_PAUSE) ? PauseReason.PAUSE_CHALLENGE : PauseReason.COUNT);
					GlobalObj.instance.timeSpeed = 0;
				}
				// Only the success-with-reward mode gets the reward plank; the other challenge
				// modes share the plain challenge plank.
				SetPlanksDownPrefab((mode == MenuPlankMode.PLANK_CHALLENGE_SUCCESS_REWARD) ? PlanksDownType.PLANKS_CHALLENGE_REWARD : PlanksDownType.PLANKS_CHALLENGE);
				SetTitlePrefab(TitleType.TEXT_TITLE);
				if (mode == MenuPlankMode.PLANK_CHALLENGE_PAUSE || mode == MenuPlankMode.PLANK_CHALLENGE_BRIEFING)
					SetTitleText(LocMgr.GetText("#CHALLENGE_" + (GlobalObj.instance.currentChallenge + 1).ToString("00") + "_NAME"));
				else if (mode == MenuPlankMode.PLANK_CHALLENGE_FAIL)
					SetTitleText(LocMgr.GetText("#CHALLENGE_FAIL"));
				else if (mode == MenuPlankMode.PLANK_CHALLENGE_SUCCESS || mode == MenuPlankMode.PLANK_CHALLENGE_SUCCESS_REWARD)
					SetTitleText(LocMgr.GetText("#CHALLENGE_SUCCESS"));
				break;
			}
			case MenuPlankMode.PLANK_ENDLESS_ASSAULT_NEXT_DAY:
			case MenuPlankMode.PLANK_ENDLESS_ASSAULT_PAUSE:
			case MenuPlankMode.PLANK_ENDLESS_ASSAULT_END:
			{
				SetPlanksDownPrefab(PlanksDownType.PLANKS_EA_LEADERBOARD);
				SetTitlePrefab(TitleType.TEXT_TITLE);
				// The endless-assault day is 0-based, so day 0 shows as 1.
				SetTitleText(string.Format(LocMgr.GetText(menuPlankModeName[(int)mode]), (GlobalObj.instance.endlessAssaultDay + 1)));
				break;
			}
			case MenuPlankMode.PLANK_LOSER:
			case MenuPlankMode.PLANK_LOSER_REWARD: 
			{
				SetPlanksDownPrefab(PlanksDownType.PLANKS_STARS);
				GlobalObj.instance.timeSpeed = 1;
				// The current title text is hidden before the defeat title is chosen. If the
				// random type equals the current one, SetTitlePrefab only reactivates the old
				// instance and this text stays hidden. Random.Range with integers excludes the
				// upper bound, so this picks DEFEAT_01 or DEFEAT_02.
				EnableMenuPlankText(MenuPlankText.TITLE_TEXT, false);
				SetTitlePrefab((TitleType)Random.Range((int)TitleType.DEFEAT_01, (int)TitleType.DEFEAT_02 + 1));
				SetTitleText(LocMgr.GetText(menuPlankModeName[(int)mode]));
				break;
			}
			case MenuPlankMode.PLANK_WINNER:
			{
				SetPlanksDownPrefab(PlanksDownType.PLANKS_STARS);
				EnableMenuPlankText(MenuPlankText.TITLE_TEXT, false);
				GlobalObj.instance.SetPauseReason(PauseReason.COUNT);
				GlobalObj.instance.timeSpeed = 1;
				// Random.Range(1, 6) yields 1 to 5, and Min folds 5 into VICTORY_04. VICTORY_04
				// therefore comes up 2 times in 5, and each other victory title 1 time in 5.
				SetTitlePrefab((TitleType)Mathf.Min(Random.Range((int)TitleType.VICTORY_01, (int)TitleType.VICTORY_04 + 2), (int)TitleType.VICTORY_04));
				SetTitleText(LocMgr.GetText(menuPlankModeName[(int)mode]));
				break;
			}
			case MenuPlankMode.PLANK_LEVEL_UPDATE:	// level update
			{
				SetPlanksDownPrefab(PlanksDownType.PLANKS_LEVEL_UPDATE);
				// A title prefab is created only when no title text is resolved, so a victory or
				// defeat title already on screen is kept and only its text changes. The player
				// level is 0-based, so the next level is shown as that level plus 1.
				if (menuPlankText[(int)MenuPlankText.TITLE_TEXT] == null)
					SetTitlePrefab(TitleType.TEXT_TITLE);
				SetTitleText(string.Format(LocMgr.GetText(menuPlankModeName[(int)mode]), (SaveData.instance.CurrentProfile().GetPlayerLevel() + 1)));
				break;
			}
			case MenuPlankMode.PLANK_PROFILE:	// profile
			{
				// Profile buttons are switched on before the prefab is built; SetupPlankProfile
				// then enables or disables them per slot.
				GlobalObj.instance.ActivateButtons(GlobalObj.instance.profileButtonData.buttonData);

				SetPlanksDownPrefab(PlanksDownType.PLANKS_PROFILE);
				SetTitlePrefab(TitleType.TEXT_TITLE);				
				SetTitleText(LocMgr.GetText(menuPlankModeName[(int)MenuPlankMode.PLANK_PROFILE]));

				break;
			}
			case MenuPlankMode.PLANK_SETTINGS:	// settings
			{
				// Settings always uses the eGame settings prefab, named "Settings" so the settings
				// text paths resolve.
				SetPlanksDownPrefab(PlanksDownType.PLANKS_SETTINGS_EGAME, "Settings");
				GlobalObj.instance.ActivateButtons(GlobalObj.instance.GetSettingsButtonData().buttonData);

				SetTitlePrefab(TitleType.TEXT_TITLE);
				SetTitleText(LocMgr.GetText(menuPlankModeName[(int)mode]));
				break;
			}
			default:
				break;
		}

		// setup stars for the briefing, pause, win and lose
		switch (mode)
		{
			// i runs over PLANK_TEXT_01 to 03 and s = i - PLANK_TEXT_01 gives goal and star 0 to
			// 2. For example, i = 2 gives s = 1, so goal 1's text goes to the second line and
			// Star_Middle. Only pause shows stars met during this run. Elsewhere, a star's
			// semi-transparent background is shown when the saved profile already holds that star
			// for the current stage and level. Each object's active state is set to match its
			// renderer.
			case MenuPlankMode.PLANK_BRIEFING:
			case MenuPlankMode.PLANK_PAUSE:
			case MenuPlankMode.PLANK_LOSER:
			case MenuPlankMode.PLANK_LOSER_REWARD:
			case MenuPlankMode.PLANK_WINNER:
			{
				for (i = (int)MenuPlankText.PLANK_TEXT_01; i <= (int)MenuPlankText.PLANK_TEXT_03; i++)
				{
					s = i - (int)MenuPlankText.PLANK_TEXT_01;
					SetMenuPlankText((MenuPlankText)i, GlobalObj.instance.GetGoalString(s));

					// show stars that match the goals when pausing
					if (mode == MenuPlankMode.PLANK_PAUSE)
						menuPlankStar[s].enabled = GlobalObj.instance.CheckGoal(s);
					else
						menuPlankStar[s].enabled = false;

					// override semi transparent background if the star is achieved
					if (menuPlankStar[s].enabled)
						menuPlankStarSemi[s].enabled = false;
					else
						menuPlankStarSemi[s].enabled = SaveData.instance.CurrentProfile().GetStarAchieved(GlobalObj.instance.currentStageIndex, GlobalObj.instance.currentLevelIndex, s);

					menuPlankStar[s].gameObject.SetActive(menuPlankStar[s].enabled);
					menuPlankStarSemi[s].gameObject.SetActive(menuPlankStarSemi[s].enabled);
					menuPlankStarHole[s].enabled = true;
				}
				break;
			}
			case MenuPlankMode.PLANK_LEVEL_UPDATE:
			{
				SetupLevelUpdate();
				break;
			}
			case MenuPlankMode.PLANK_PROFILE:
			{
				SetupPlankProfile();
				break;
			}
			case MenuPlankMode.PLANK_SETTINGS:
			{
				SetupPlankSettings();
				break;
			}
			case MenuPlankMode.PLANK_CHALLENGE_SUCCESS:
			case MenuPlankMode.PLANK_CHALLENGE_SUCCESS_REWARD:
			case MenuPlankMode.PLANK_CHALLENGE_FAIL:
			case MenuPlankMode.PLANK_CHALLENGE_PAUSE:
			case MenuPlankMode.PLANK_CHALLENGE_BRIEFING:
			{
				SetupChallengePlank(mode == MenuPlankMode.PLANK_CHALLENGE_FAIL);
				break;
			}
			default:
			{
				break;
			}
		}

		// OnWin runs last, after the planks are built, and only for a level win or a loss that
		// still earns a reward.
		if (mode == MenuPlankMode.PLANK_WINNER || mode == MenuPlankMode.PLANK_LOSER_REWARD)
			GlobalObj.instance.OnWin();
	}

	/// <summary>
	/// Reloads all profiles and restyles each slot that has a root. A slot is valid when its
	/// profile exists with valid &gt; 0. Valid slots show their star and tower counts, and the
	/// current profile gets the active animations, materials and underline. Empty slots show the
	/// numbered empty label. Buttons are addressed in groups of three: index 3 + i is save, plus
	/// groups at 0 + i, 6 + i and 9 + i. For slot 1 that means buttons 1, 4, 7 and 10.
	/// </summary>
	public virtual void SetupPlankProfile()
	{
		Renderer ren = null;

		int i;
		Transform tr = null;
		string str = null;

		Transform tr0 = null;
		DropDownButtonData ddbd0 = null;

		SaveData.instance.LoadAllProfiles();

		for (i = 0; i < Profile.profileCount; i++)
		{
			tr = profileData[i].profileRoot;
			if (tr)
			{
				Profile prof = SaveData.instance.GetProfile(i);
				bool valid = (prof != null) && (prof.valid > 0);
				// Reference comparison with the current profile object, so it relies on GetProfile
				// and CurrentProfile returning the same instance after the reload.
				bool currentProfile = SaveData.instance.CurrentProfile() == prof;

				// only display if there IS an actual profile
				(menuPlankText[i + (int)MenuPlankText.PROFILE_01].gameObject).SetActive(!valid);
				(menuPlankText[i + (int)MenuPlankText.PROFILE_STAR_01].gameObject).SetActive(valid);
				(menuPlankText[i + (int)MenuPlankText.PROFILE_TOWER_01].gameObject).SetActive(valid);

				for (int j = 0; j < (int)ProfileElement.COUNT; j++)
				{
					if (profileData[i].elements[j])
						(profileData[i].elements[j].gameObject).SetActive(valid);
				}

				if (valid)
				{
					// certain sprites are animated
					if (currentProfile)
					{
						profileData[i].elements[(int)ProfileElement.PROFILE_STAR].gameObject.animation.Play("StarActive");
						profileData[i].elements[(int)ProfileElement.PROFILE_TOWER].gameObject.animation.Play("TowerActive");
					} 
					else
					{
						profileData[i].elements[(int)ProfileElement.PROFILE_STAR].gameObject.animation.Stop();
						profileData[i].elements[(int)ProfileElement.PROFILE_TOWER].gameObject.animation.Stop();
					}

					// update profile stats
					SetMenuPlankText(MenuPlankText.PROFILE_STAR_01 + i, "x" + prof.ComputeStarCount());
					SetMenuPlankText(MenuPlankText.PROFILE_TOWER_01 + i, "x" + prof.ComputeLevelCount());


					// active text - shadow
					Transform ctrl;
					Texture2D tex;
					// Swaps in the active or inactive shared material but keeps the mesh's own
					// texture, such as its font page. When the new material's texture differs,
					// writing through .material gives this renderer its own material copy, so the
					// shared material's texture is left as it is. Child 0 is treated as the shadow
					// and styled the same way with the shadow materials.
					ren = menuPlankText[(int)MenuPlankText.PROFILE_STAR_01 + i].gameObject.GetComponent(typeof(Renderer)) as Renderer;
					if (ren)
					{
						tex = ren.sharedMaterial.mainTexture as Texture2D;
						ren.sharedMaterial = currentProfile ? GlobalObj.instance.profileActiveMat : GlobalObj.instance.profileInactiveMat;
						if (ren.sharedMaterial.mainTexture != tex)
						{
							ren.material.mainTexture = tex;
						}

						ctrl = menuPlankText[(int)MenuPlankText.PROFILE_STAR_01 + i].transform.GetChild(0);
						if (ctrl)
						{
							ren = ctrl.gameObject.GetComponent(typeof(Renderer)) as Renderer;
							if (ren)
							{
								tex = ren.sharedMaterial.mainTexture as Texture2D;
								ren.sharedMaterial = currentProfile ? GlobalObj.instance.profileActiveShadowMat : GlobalObj.instance.profileInactiveShadowMat;
								if (ren.sharedMaterial.mainTexture != tex)
								{
									ren.material.mainTexture = tex;
								}
							}
						}
					}

					ren = menuPlankText[(int)MenuPlankText.PROFILE_TOWER_01 + i].gameObject.GetComponent(typeof(Renderer)) as Renderer;
					if (ren)
					{
						tex = ren.sharedMaterial.mainTexture as Texture2D;
						ren.sharedMaterial = currentProfile ? GlobalObj.instance.profileActiveMat : GlobalObj.instance.profileInactiveMat;
						if (ren.sharedMaterial.mainTexture != tex)
						{
							ren.material.mainTexture = tex;
						}

						ctrl = menuPlankText[(int)MenuPlankText.PROFILE_TOWER_01 + i].transform.GetChild(0);
						if (ctrl)
						{
							ren = ctrl.gameObject.GetComponent(typeof(Renderer)) as Renderer;
							if (ren)
							{
								tex = ren.sharedMaterial.mainTexture as Texture2D;
								ren.sharedMaterial = currentProfile ? GlobalObj.instance.profileActiveShadowMat : GlobalObj.instance.profileInactiveShadowMat;
								if (ren.sharedMaterial.mainTexture != tex)
								{
									ren.material.mainTexture = tex;
								}
							}
						}
					}

					// Only the current profile's slot shows the underline.
					profileData[i].elements[(int)ProfileElement.PROFILE_UNDERLINE].gameObject.SetActive(currentProfile);					
					GlobalObj.instance.profileButtonData.buttonData[0 + i].active = true;
					GlobalObj.instance.profileButtonData.buttonData[9 + i].active = true;
					GlobalObj.instance.profileButtonData.buttonData[6 + i].active = true;
					GlobalObj.instance.DisableButton(GlobalObj.instance.profileButtonData.buttonData[3 + i]);	// save
				}
				else
				{
					GlobalObj.instance.profileButtonData.buttonData[3 + i].active = true; // save
					GlobalObj.instance.DisableButton(GlobalObj.instance.profileButtonData.buttonData[0 + i]);
					GlobalObj.instance.DisableButton(GlobalObj.instance.profileButtonData.buttonData[9 + i]);
					GlobalObj.instance.DisableButton(GlobalObj.instance.profileButtonData.buttonData[6 + i]);
					SetMenuPlankText(MenuPlankText.PROFILE_01 + i, string.Format(LocMgr.GetText("#EMPTY_PROFILE"), i + 1));
				}
			}
		}
	}

	// scroll the bar with the experience points of the player
	public virtual void SetLevelBar(float factor)
	{
		// scroll the bar
		float size = Mathf.Lerp(2.5f, -2.78f, factor);
		// Moves the bar joint along x from 2.5 at factor 0 to -2.78 at factor 1. Mathf.Lerp clamps
		// the factor to that range. For example, a factor of 0.4 gives 2.5 - 5.28 * 0.4 = 0.388.
		float newX = Mathf.Lerp(2.5f, -2.78f, factor);
		Vector3 p = levelUpdateElements[(int)LevelUpdateElement.LEVEL_BAR].localPosition;
		p.x = newX;
		levelUpdateElements[(int)LevelUpdateElement.LEVEL_BAR].localPosition = p;
	}

	// setup the level update plank
	public virtual void SetupLevelUpdate()
	{
		// Fills the points line and the next-level caption, then places the progress bar. With
		// three or more stars the shown points are halved, so 840 becomes 420. The bar uses the
		// points total after the win: at the maximum level it is full; otherwise it is the
		// fraction between the current level's start and the next level's start. For example, 1200
		// points between 1000 and 1500 gives 0.4. The reward root and reward text are hidden until
		// EnableReward or EnableBooster runs.
		if (planksDownPrefab)
		{
			// points earned from the previous episode
			SetMenuPlankText(MenuPlankText.LEVEL_UPDATE_CURRENT_POINTS, LocMgr.GetText("#LEVEL_POINTS"));
			int points = (int)GlobalObj.instance.levelPoints;
			int starCount = GlobalObj.instance.ComputeStarCount();
			// if three stars, we're the best score - change points back to normal
			if (starCount >= 3)
				points /= 2;
			SetMenuPlankText(MenuPlankText.LEVEL_UPDATE_CURRENT_POINTS_COUNT, points.ToString());

			// set text - "next level" basically says "Next Level:" - just localization
			SetMenuPlankText(MenuPlankText.LEVEL_UPDATE_NEXT_LEVEL, LocMgr.GetText("#NEXT_LEVEL_POINTS"));

			// enable the energy bar
			levelUpdateElements[(int)LevelUpdateElement.LEVEL_BAR].gameObject.SetActive(true);

			int pointsAfter = GlobalObj.instance.onWinInitPoints;
			int levelAfter = ConstData.instance.Points2Level(pointsAfter);
			float factor;
			if (levelAfter >= ConstData.instance.GetMaxPlayerLevel())
			{
				factor = 1;			
			}
			else
			{
				int levelStartPoints = ConstData.instance.Level2Points(levelAfter);
				int nextLevelPoints = ConstData.instance.Level2Points(levelAfter + 1);
				factor = Mathf.InverseLerp(levelStartPoints, nextLevelPoints, pointsAfter);
			}
			SetLevelBar(factor);	

			// setup text 3
			levelUpdateElements[(int)LevelUpdateElement.REWARD_ROOT].gameObject.SetActive(false);
			EnableMenuPlankText(MenuPlankText.LEVEL_UPDATE_REWARD, false);
		}
	}

	/// <summary>
	/// Reads the current profile's hand and sound preferences before the prefab check, so a current
	/// profile must exist even when no prefab is loaded. The settings elements must already be
	/// resolved by InitSettingsPlanks.
	/// </summary>
	public virtual void SetupPlankSettings()
	{
		string settingsFingerTypeStr = string.Empty;
		Transform tr = null;

		bool rightHanded = SaveData.instance.CurrentProfile().IsRightHanded();
		bool audioEnabled = SaveData.instance.CurrentProfile().AudioEnabled();
		bool musicEnabled = SaveData.instance.CurrentProfile().MusicEnabled();

		if (planksDownPrefab)
		{
			SetMenuPlankText(MenuPlankText.SETTINGS_PROFILES_TEXT, LocMgr.GetText("#SETTING_PROFILES"));

			// setup text
			SetRightHand(rightHanded);
			SetAudioEnabled(audioEnabled, musicEnabled);
		}
	}

	/// <summary>
	/// Toggles the main text together with its shadow and highlight. The companions are toggled
	/// only when the main mesh exists.
	/// </summary>
	public virtual void EnableMenuPlankText(MenuPlankText textIndex, bool b)
	{
		if (menuPlankText[(int)textIndex])
		{
			menuPlankText[(int)textIndex].gameObject.SetActive(b);
			if (menuPlankTextShadow[(int)textIndex])
				menuPlankTextShadow[(int)textIndex].gameObject.SetActive(b);
			if (menuPlankTextHighlight[(int)textIndex])
				menuPlankTextHighlight[(int)textIndex].gameObject.SetActive(b);
		}
	}

	/// <summary>
	/// Passing a wrap length of 0 falls back to the slot's width from the static table.
	/// </summary>
	public virtual void SetMenuPlankText( MenuPlankText textIndex, string textString )
	{
		SetMenuPlankText(textIndex, textString, 0);
	}

	/// <summary>
	/// Gathers the slot's mesh references and its table values, then hands them to the static
	/// worker.
	/// </summary>
	public virtual void SetMenuPlankText( MenuPlankText textIndex, string textString, float wrapLength )
	{
		SetMenuPlankText(
			menuPlankText[(int)textIndex],
			menuPlankTextShadow[(int)textIndex],
			menuPlankTextHighlight[(int)textIndex],
			menuPlankTextInitHeight[(int)textIndex],
			menuPlankTextMaxWidth[(int)textIndex],
			menuPlankTextMaxLineCount[(int)textIndex],
			menuPlankTextCharSize[(int)textIndex],
			textString,
			wrapLength);
	}
	
	/// <summary>
	/// The main mesh must be non-null; it is written before any check. An explicit wrap length
	/// wins. Otherwise the table width is used, and a width of 0 sets the text without wrapping or
	/// resizing. For example, PROFILE_STAR_01 has width 0. With a width, the text is wrapped from
	/// maxCharSize down to fit the line limit, and the companions copy the wrapped text and the
	/// final size because wrapping can insert breaks and shrink the text.
	/// </summary>
	public static void SetMenuPlankText(
		TextMesh menuPlankText, 
		TextMesh menuPlankTextShadow, 
		TextMesh menuPlankTextHighlight, 
		float menuPlankTextInitHeight,
		float menuPlankTextMaxWidth, 
		int menuPlankTextMaxLineCount,
		float maxCharSize,
		string textString, 
		float wrapLength)
	{
		menuPlankText.text = textString;
		if (menuPlankTextShadow)
			menuPlankTextShadow.text = textString;
		if (menuPlankTextHighlight)
			menuPlankTextHighlight.text = textString;
		
		float wl = wrapLength;
		if (wl <= 0)
			wl = menuPlankTextMaxWidth;
		if (wl > 0)
		{
			// wraps the code and adjusts size
			TextWrapper.WrapCharSize(menuPlankText, wl, maxCharSize, menuPlankTextMaxLineCount);
			
			// need to update shadows and highlights as well
			if (menuPlankTextShadow)
			{
				menuPlankTextShadow.text = menuPlankText.text;
				menuPlankTextShadow.characterSize = menuPlankText.characterSize;
			}
			if (menuPlankTextHighlight)
			{
				menuPlankTextHighlight.text = menuPlankText.text;
				menuPlankTextHighlight.characterSize = menuPlankText.characterSize;
			}
		}
	}

	/// <summary>
	/// Does nothing until a title text is resolved. The expected line count is what
	/// TextWrapper.GetNewLineCount reports for the unwrapped string. Each attempt sets a character
	/// size, wraps, and stops if the result is within that count; otherwise it restores the
	/// original text and retries at 0.8 times the size. Starting at 0.5, this tries 0.5, 0.4, 0.32
	/// and so on, about 11 attempts before the size drops below 0.05. If it never fits, the title
	/// keeps the original unwrapped text. The y position is reset to the captured height
	/// afterwards.
	/// </summary>
	public virtual void SetTitleText(string textString)
	{
		MenuPlankText textIndex = MenuPlankText.TITLE_TEXT;

		TextMesh tm = menuPlankText[(int)textIndex];
		if (tm == null)
			return;

		tm.text = textString;
		
		// need to update shadows and highlights as well
		if (menuPlankTextShadow[(int)textIndex])
			menuPlankTextShadow[(int)textIndex].text = textString;
		if (menuPlankTextHighlight[(int)textIndex])
			menuPlankTextHighlight[(int)textIndex].text = textString;
		
		float wl = menuPlankTextMaxWidth[(int)textIndex];
		if (wl > 0)
		{
			// let's go through a loop to resize the font until we get the right number of lines
			
			// get the max char size, go from there
			float charSize = menuPlankTextCharSize[(int)textIndex];
			
			// this is the line count we are expecting
			int expectedLineCount = TextWrapper.GetNewLineCount(tm.text);
			
			int lineCount;
			string originalText = tm.text;
			do
			{
				tm.characterSize = charSize;
				lineCount = TextWrapper.WrapTextMeshEx(tm, wl);
				if (lineCount <= expectedLineCount)
					break;
				else
					tm.text = originalText;
				
				charSize = charSize * 0.8f;
			} while (charSize >= 0.05f);
			
			float h = menuPlankTextInitHeight[(int)textIndex];
			Vector3 p = tm.transform.localPosition;
			p.y = h;
			tm.transform.localPosition = p;

			// need to update shadows and highlights as well
			if (menuPlankTextShadow[(int)textIndex])
			{
				menuPlankTextShadow[(int)textIndex].text = tm.text;
				menuPlankTextShadow[(int)textIndex].characterSize = charSize;
			}
			if (menuPlankTextHighlight[(int)textIndex])
			{
				menuPlankTextHighlight[(int)textIndex].text = tm.text;
				menuPlankTextHighlight[(int)textIndex].characterSize = charSize;
			}
		}
	}

	/// <summary>
	/// Restores the captured scale and rotation before punching, so the punch starts from the
	/// prefab pose rather than from one left by an earlier punch. It plays a sound with the punch
	/// and does nothing when the slot is unresolved.
	/// </summary>
	public virtual void PunchPlankText(MenuPlankText textIndex)
	{
		if (menuPlankText[(int)textIndex])
		{
			// restore to init local scale and euler
			menuPlankText[(int)textIndex].transform.localScale = menuPlankTextInitLocalScale[(int)textIndex];
			menuPlankText[(int)textIndex].transform.localEulerAngles = menuPlankTextInitLocalEuler[(int)textIndex];
			Util.Punch(menuPlankText[(int)textIndex].gameObject);
			AudioMgr.instance.PlayClip(SoundType.ROCK_VS_VEHICLE);
		}
	}

	/// <summary>
	/// Blends into the "Hit" clip over 0.1 s and queues "Loop" to follow it. Both speeds are reset
	/// to 1 so that an earlier speed change does not carry over.
	/// </summary>
	public virtual void OnMenuPlanksButtonHit()
	{
		AudioMgr.instance.PlayClip(SoundType.PLANKS_HIT);
		menuPlanks.animation.CrossFade("Hit", 0.1f);
		menuPlanks.animation["Hit"].speed = 1;
		menuPlanks.animation.CrossFadeQueued("Loop", 0.1f);
		menuPlanks.animation["Loop"].speed = 1;
	}

	/// <summary>
	/// On a defeat, a non-empty per-challenge override key replaces the description and ends the
	/// method. Otherwise the description uses the zero-padded 1-based challenge key, so challenge
	/// index 2 gives "#CHALLENGE_03_DESC". Nothing happens without a down prefab.
	/// </summary>
	public virtual void SetupChallengePlank(bool defeat)
	{
		if (planksDownPrefab)
		{
			string str = null;
			if (defeat)
			{
				string overrideText = ConstData.instance.challengeData[GlobalObj.instance.currentChallenge].defeatTextOverride;
				if (overrideText != string.Empty)
				{
					SetMenuPlankText(MenuPlankText.CHALLENGE_DESCRIPTION, LocMgr.GetText(overrideText));
					return;
				}
			}
				
			SetMenuPlankText(MenuPlankText.CHALLENGE_DESCRIPTION, LocMgr.GetText("#CHALLENGE_" + (GlobalObj.instance.currentChallenge + 1).ToString("00") + "_DESC"));
		}
	}

	/// <summary>
	/// Line spacing per slot in MenuPlankText order. InitializeMenuPlankTexts applies it to the
	/// main, shadow and highlight meshes. The three goal lines use tighter spacing than the rest.
	/// </summary>
	[System.NonSerialized]
	public static float[] menuPlankTextLineSpacing = new float[(int)MenuPlankText.PLANK_TEXT_COUNT] {
		0.75f,										// title text
		0.6f,										// PLANK_TEXT_01
		0.6f,										// PLANK_TEXT_02
		0.6f,										// PLANK_TEXT_03
		0.75f,										// SETTINGS_PROFILES_TEXT
		0.75f,										// HAND_TEXT
		0.75f,						 				// PROFILE_01
		0.75f,						 				// PROFILE_02
		0.75f,						 				// PROFILE_03
		0.75f,						 				// PROFILE_STAR_01
		0.75f,						 				// PROFILE_STAR_02
		0.75f,						 				// PROFILE_STAR_03
		0.75f,						 				// PROFILE_TOWER_01
		0.75f,						 				// PROFILE_TOWER_02
		0.75f,						 				// PROFILE_TOWER_03
		0.75f,										// LEVEL_UPDATE_CURRENT_POINTS
		0.75f,										// LEVEL_UPDATE_CURRENT_POINTS_COUNT
		0.75f,										// LEVEL_UPDATE_NEXT_LEVEL
		0.75f,										// LEVEL_UPDATE_REWARD
		0.75f,										// ENDLESS_ASSAULT_CURRENT_POINTS
		0.75f,										// ENDLESS_ASSAULT_CURRENT_POINTS_COUNT
		0.75f,										// ENDLESS_ASSAULT_BEST_SCORE
		0.75f,										// ENDLESS_ASSAULT_BEST_SCORE_COUNT
		0.75f,										// ENDLESS_ASSAULT_NEW_RECORD
		0.75f,										// CHALLENGE_DESCRIPTION
	};

	// number of lines to wrap text to
	[System.NonSerialized]
	public static int[] menuPlankTextMaxLineCount = new int[(int)MenuPlankText.PLANK_TEXT_COUNT] {
		1,											// title text
		2,											// PLANK_TEXT_01
		2,											// PLANK_TEXT_02
		2,											// PLANK_TEXT_03
		1,											// SETTINGS_PROFILES_TEXT
		1,											// HAND_TEXT
		1,											// PROFILE_01
		1,											// PROFILE_02
		1,											// PROFILE_03
		1,											// PROFILE_STAR_01
		1,											// PROFILE_STAR_02
		1,											// PROFILE_STAR_03
		1,											// PROFILE_TOWER_01
		1,											// PROFILE_TOWER_02
		1,											// PROFILE_TOWER_03
		1,											// LEVEL_UPDATE_CURRENT_POINTS
		1,											// LEVEL_UPDATE_CURRENT_POINTS_COUNT
		1,											// LEVEL_UPDATE_NEXT_LEVEL
		1,											// LEVEL_UPDATE_REWARD
		1,											// ENDLESS_ASSAULT_CURRENT_POINTS
		1,											// ENDLESS_ASSAULT_CURRENT_POINTS_COUNT
		1,											// ENDLESS_ASSAULT_BEST_SCORE
		1,											// ENDLESS_ASSAULT_BEST_SCORE_COUNT
		1,											// ENDLESS_ASSAULT_NEW_RECORD
		4,											// CHALLENGE_DESCRIPTION
	};

	// maximum width allowed for text
	[System.NonSerialized]
	public static float[] menuPlankTextMaxWidth = new float[(int)MenuPlankText.PLANK_TEXT_COUNT] {
		18.0f,										// title text
		15.0f,										// PLANK_TEXT_01
		15.0f,										// PLANK_TEXT_02
		15.0f,										// PLANK_TEXT_03
		10.8f,										// SETTINGS_PROFILES_TEXT
		14.6f,										// HAND_TEXT
		16.0f,										// PROFILE_01
		16.0f,										// PROFILE_02
		16.0f,										// PROFILE_03
		0,											// PROFILE_STAR_01
		0,											// PROFILE_STAR_02
		0,											// PROFILE_STAR_03
		0,											// PROFILE_TOWER_01
		0,											// PROFILE_TOWER_02
		0,											// PROFILE_TOWER_03
		8.2f,										// LEVEL_UPDATE_CURRENT_POINTS
		0,											// LEVEL_UPDATE_CURRENT_POINTS_COUNT
		8.8f,										// LEVEL_UPDATE_NEXT_LEVEL
		12.2f,										// LEVEL_UPDATE_REWARD
		8.4f,										// ENDLESS_ASSAULT_CURRENT_POINTS
		0,											// ENDLESS_ASSAULT_CURRENT_POINTS_COUNT
		8.4f,										// ENDLESS_ASSAULT_BEST_SCORE
		0,											// ENDLESS_ASSAULT_BEST_SCORE_COUNT
		16.0f,										// ENDLESS_ASSAULT_NEW_RECORD
		16.0f,										// CHALLENGE_DESCRIPTION
	};
}
