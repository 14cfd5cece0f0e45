// The engine's part of the start, for the example and the tests: the objects of the first scene, of
// the "Prefabs/GlobalObj" prefab and of the Menu_Main scene that the boot code looks up, carrying the
// game's own components with the inspector values that code reads, then the frame loop. Scenes and
// prefabs are engine data the files don't hold; only what Logos, LoadingScreen, GlobalObj.InitOnce
// and MainMenu find by name (or read without a null check) is made here. Art is a blank placeholder.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Boot
{
    // The level Logos.startUpLevel names: the only one a level load builds objects for.
    public const string MenuLevel = "Menu_Main";

    // The levels the game loaded that had objects to build, in order.
    public static readonly List<string> LevelsBuilt = new List<string>();

    // A fresh engine: saves in savesFolder, the GlobalObj prefab as a resource, Menu_Main as a level,
    // then the first scene, built as the engine builds the first level of the build (its objects wake).
    public static void Setup(string savesFolder)
    {
        EngineHost.Reset();
        SetScriptOrder();
        LevelsBuilt.Clear();
        EngineHost.SetPersistentDataPath(savesFolder);
        EngineHost.RegisterResource("Prefabs/GlobalObj", CreateGlobalObjPrefab());
        EngineHost.RegisterScene(MenuLevel, delegate { LevelsBuilt.Add(MenuLevel); CreateMenuMain(); });
        EngineHost.Build(CreateFirstScene);
    }

    // The project's script execution order (a project setting): Fortress starts before InputMgr
    // (which reads its position), and InputMgr updates before GlobalObj.
    public static void SetScriptOrder()
    {
        EngineHost.SetExecutionOrder(typeof(Fortress), -200);
        EngineHost.SetExecutionOrder(typeof(InputMgr), -100);
    }

    // Runs frames of 1/30 s until the main menu waits for a choice with the logo scene gone, or for
    // maxSeconds of game time; true if it got there.
    public static bool RunToMainMenu(float maxSeconds)
    {
        const float dt = 1f / 30f;
        for (int frame = 0; frame * dt < maxSeconds; frame++)
        {
            EngineHost.RunFrames(1, dt);
            if (MainMenuWaits()) return true;
        }
        return false;
    }

    public static bool MainMenuWaits()
    {
        return MainMenu.instance != null && MainMenu.instance.state == State.WAIT_FOR_SELECT && Logos.instance == null;
    }

    // ------------------------------------------------------------------ first scene

    // LoadingScreen on an object without a Camera (its Awake adds its own), and Logos on an object
    // with one (Logos.Start fades in only then); Logos.Awake makes GlobalObj from the prefab.
    public static void CreateFirstScene()
    {
        GameObject loadingScreen = new GameObject("LoadingScreen");
        LoadingScreen fade = loadingScreen.AddComponent<LoadingScreen>();
        fade.mat = Blank("LoadingScreen");
        fade.mat.SetColor("_Color", Color.black);

        GameObject logos = new GameObject("Logos");
        logos.AddComponent<Camera>();
        Logos logo = logos.AddComponent<Logos>();
        logo.logoMat = Blank("Logos");
        logo.logoMat.mainTexture = new Texture2D(1, 1);
    }

    // ------------------------------------------------------------------ Prefabs/GlobalObj

    // GlobalObj with its music source and listener; children AudioMgr (its sounds, and
    // OnLevelWasLoaded) and the three pool managers SetupPools finds by name and uses without a
    // check; constDataPrefab (ConstData, SaveData: ProfileLoad) and one HUD prefab for InitHUD.
    // planksTitlePrefab is an inspector list (every level load reads its Length): empty, not null.
    public static GameObject CreateGlobalObjPrefab()
    {
        GameObject root = EngineHost.CreatePrefab("GlobalObj");
        root.AddComponent<AudioSource>();
        root.AddComponent<AudioListener>();
        GlobalObj global = root.AddComponent<GlobalObj>();
        global.constDataPrefab = CreateConstDataPrefab();
        Aspect2Prefab hud = new Aspect2Prefab();
        hud.name = "16_9";
        hud.aspect = 16f / 9f;
        hud.prefab = CreateHudPrefab();
        global.aspect2Prefab = new Aspect2Prefab[] { hud };
        global.planksTitlePrefab = new GameObject[0];

        GameObject audio = Child(root, "AudioMgr");
        audio.AddComponent<AudioSource>();
        audio.AddComponent<AudioMgr>();

        Child(root, "DynamicPropMgr").AddComponent<SwarmItemManager>();
        Child(root, "FxMgr").AddComponent<SwarmItemManager>();
        Child(root, "PickObjMgr").AddComponent<PickObjMgr>();
        return root;
    }

    public static GameObject CreateConstDataPrefab()
    {
        GameObject constData = EngineHost.CreatePrefab("ConstData");
        constData.AddComponent<ConstData>();
        constData.AddComponent<SaveData>();
        return constData;
    }

    // A camera with HUD_Camera, and the HUD/InGame/{CurrentRock, PowerUp} that SetupHUD reads.
    public static GameObject CreateHudPrefab()
    {
        GameObject hudCamera = EngineHost.CreatePrefab("HUD_Camera_16_9");
        hudCamera.AddComponent<Camera>();
        hudCamera.AddComponent<HUD_Camera>();
        GameObject inGame = Child(Child(hudCamera, "HUD"), "InGame");
        Child(inGame, "CurrentRock");
        Child(inGame, "PowerUp");
        return hudCamera;
    }

    // ------------------------------------------------------------------ Menu_Main

    // What MainMenu.Start finds and then uses without a check: "Main Camera" (Camera.main for the
    // button raycasts), "Drakkar_Root" (SetupShields; Update reads its Drakkar_Into clip) with
    // "Drakkar", "Sea" (Update animates the sea materials it collects there, none here), and under
    // MainMenu the SignTitle and DropDownMenu animations with the buttons of the five ButtonData
    // slots (Play and Options stay, the menu hides the others; Rate's slot lights "Sign_Title").
    // buttonData and arms are inspector lists: the engine would never leave them null.
    public static void CreateMenuMain()
    {
        GameObject cameraObj = new GameObject("Main Camera");
        cameraObj.tag = "MainCamera";
        cameraObj.transform.position = new Vector3(0f, 0f, -10f);
        cameraObj.AddComponent<Camera>();

        GameObject drakkarRoot = new GameObject("Drakkar_Root");
        Clips(drakkarRoot, "Drakkar_Into", "Drakkar_Loop", "Drakkar_Outro");
        Child(drakkarRoot, "Drakkar").AddComponent<Drakkar>();

        new GameObject("Sea");

        GameObject menu = new GameObject("MainMenu");
        MainMenu mainMenu = menu.AddComponent<MainMenu>();
        mainMenu.buttonData = new ButtonData[Enum.GetValues(typeof(ButtonType)).Length];
        for (int i = 0; i < mainMenu.buttonData.Length; i++) mainMenu.buttonData[i] = new ButtonData();
        mainMenu.arms = new GameObject[0];

        GameObject signTitle = Child(menu, "SignTitle");
        Clips(signTitle, "Appear", "Hide");
        Child(signTitle, "Sign_Title").AddComponent<MeshRenderer>().sharedMaterial = Blank("Sign_Title");
        MenuButton(signTitle, "Rate", "Rate", new Vector3(0f, 3f, 0f));

        GameObject dropDown = Child(menu, "DropDownMenu");
        Clips(dropDown, "Appear", "Loop", "Hide");
        MenuButton(dropDown, "Play", "Play", new Vector3(0f, 1f, 0f));
        MenuButton(dropDown, "Options", "Options", new Vector3(0f, -1f, 0f));
        MenuButton(dropDown, "Facebook", "Facebook", new Vector3(-2f, -3f, 0f));
        MenuButton(dropDown, "Twitter", "Twitter", new Vector3(2f, -3f, 0f));
    }

    // A button the raycast hits: Button{buttonTag}, a box collider on the Items layer, a renderer.
    static GameObject MenuButton(GameObject parent, string name, string buttonTag, Vector3 position)
    {
        GameObject go = Child(parent, name);
        go.layer = LayerMask.NameToLayer("Items");
        go.transform.localPosition = position;
        go.AddComponent<Button>().buttonTag = buttonTag;
        go.AddComponent<BoxCollider>().size = new Vector3(3f, 1.5f, 0.5f);
        go.AddComponent<MeshRenderer>().sharedMaterial = Blank(name);
        return go;
    }

    // ------------------------------------------------------------------ helpers

    // A child made and parented before it gets components, so none wakes outside its scene.
    static GameObject Child(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent.transform;
        go.transform.localPosition = Vector3.zero;
        return go;
    }

    static void Clips(GameObject go, params string[] names)
    {
        Animation anim = go.AddComponent<Animation>();
        foreach (string name in names)
        {
            AnimationClip clip = new AnimationClip();
            clip.name = name;
            clip.length = 1f;
            anim.AddClip(clip, name);
        }
    }

    static Material Blank(string name)
    {
        Material mat = new Material(Shader.Find("Unlit/Texture"));
        mat.name = name;
        return mat;
    }
}
