/*
 * Shows a logo through the shared LoadingScreen overlay while the start-up level loads underneath.
 * Start swaps in an aspect-corrected copy of logoMat and fades it in. The fade-in callback starts
 * DoFadeIn, which loads the level additively, waits, triggers the menu intro and fades out. The
 * fade-out callback destroys this object, and OnDestroy restores the overlay's previous material.
 */
using System;
using System.Collections;
using Boo.Lang.Runtime;
using UnityEngine;
using Object=UnityEngine.Object;

[Serializable]
public class Logos : MonoBehaviour
{
    [NonSerialized]
    public static Logos instance;
    
    public string startUpLevel;
    /// <summary>
    /// x is the minimum display time in seconds, y the maximum.
    /// </summary>
    public Vector2 logosShowTime;
    public float fadeTime;
    public Material logoMat;
    private Material logoCustomMat;
    private Material bakMaterial;
    
    public Logos()
    {
        startUpLevel = "Menu_Main";
        logosShowTime = new Vector2(2.5f, 5.0f);
        fadeTime = 0.33f;
    }
    
    public virtual void Awake()
    {
        instance = this;
        logoCustomMat = new Material(logoMat);
        // If no object named GlobalObj exists, one is created from the Resources prefab and given
        // that name.
        if (!(GameObject.Find("GlobalObj")))
            GameObject.Instantiate(Resources.Load("Prefabs/GlobalObj")).name = "GlobalObj";
        Application.targetFrameRate = 60;
    }
    
    public virtual void Start()
    {
        if ((LoadingScreen.instance) && (this.camera))
        {
            // For a square logo on a 16:9 camera, the ratio is 1, the scale is 1.778 and the
            // offset is (1 - 0.5625) * -0.5 = -0.219.
            float logoLength = (float)logoCustomMat.mainTexture.width / logoCustomMat.mainTexture.height;
            float scaleX = this.camera.aspect / logoLength;
            Vector2 _mainTextureScale = logoCustomMat.mainTextureScale;
            _mainTextureScale.x = scaleX;
            logoCustomMat.mainTextureScale = _mainTextureScale;
            float _x = (1 - logoLength / this.camera.aspect) * -0.5f;
            Vector2 _mainTextureOffset = logoCustomMat.mainTextureOffset;
            _mainTextureOffset.x = _x;
            logoCustomMat.mainTextureOffset = _mainTextureOffset;
            bakMaterial = LoadingScreen.instance.mat;
            LoadingScreen.instance.mat = logoCustomMat;
            // Alpha restarts at 0 so the logo fades in over fadeTime.
            LoadingScreen.instance.SetAlpha(0);
            LoadingScreen.instance.FadeIn(fadeTime, new Action<object>(this.OnFadeIn));
        }
    }
    
    public virtual void OnDestroy()
    {
        if ((logoCustomMat))
        {
            logoCustomMat.mainTextureScale = new Vector2(1, 1);
            logoCustomMat.mainTextureOffset = new Vector2(0, 0);
        }
        if ((LoadingScreen.instance))
            LoadingScreen.instance.mat = bakMaterial;
        instance = null;
    }
    
    public virtual void OnFadeIn(object obj)
    {
        StartCoroutine_Auto(DoFadeIn());
    }
    
    public virtual void OnFadeOut(object obj)
    {
        instance.CleanUpLogosScene();
    }
    
    public virtual IEnumerator DoFadeIn()
    {
        // Real time keeps the wait independent of time scale.
        float _startTime = Time.realtimeSinceStartup;
        GlobalObj.instance.mainMenuIntroState = MainMenuIntroState.WAITING_FOR_LOGO;
        Application.LoadLevelAdditive(startUpLevel);
        for (; ; )
        {
            float _showTime = Time.realtimeSinceStartup - _startTime;
            if (!(_showTime >= 0))
                break;
            // The wait ends once the minimum has passed and either the maximum has passed or
            // SaveData reports authentication finished; with authentication done at 1 second it
            // ends at 2.5, and without it at 5.
            if (!(_showTime < logosShowTime.x) && (_showTime >= logosShowTime.y || !RuntimeServices.EqualityOperator(SaveData.instance, null) && SaveData.instance.AuthenticationFinished()))
                break;
            yield return null;
        }
        MainMenu[] _mainMenu = (FindObjectsOfType(typeof(MainMenu)) as MainMenu[]);
        if (!RuntimeServices.EqualityOperator(_mainMenu, null) && _mainMenu.Length > 0)
            _mainMenu[0].FirstIntro();
        LoadingScreen.instance.FadeOut(fadeTime, new Action<object>(this.OnFadeOut));
        yield return null;
    }
    
    public virtual void CleanUpLogosScene()
    {
        Destroy(this.gameObject);
    }
    
    public virtual void Main()
    {
    }
}
