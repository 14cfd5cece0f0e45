/*
 * Fans each fade, white-out, burn-out, highlight, permanent-blend and alpha-range call out to one
 * MaterialFadeMgr per renderer, each built with automatic material backup. Init(GameObject)
 * gathers the renderers and is guarded by ready, so only its first call builds managers;
 * Init(Renderer[]) neither checks nor sets that flag. Update must run every frame to advance each
 * manager's timers.
 */
using UnityEngine;
using Boo.Lang;

/**
@class
Handle fading in/out, and color transition, on the materials of several renderers.
*/
[System.Serializable]
public class MultiMaterialFadeMgr
{
    // Renderers
    public MaterialFadeMgr[] materialFadeMgr;
    public bool ready;

    public MultiMaterialFadeMgr()
    {

    }

    virtual public void Init(GameObject obj)
    {
        // ready is set before the lookup, so a repeat call keeps the old managers even if children
        // have changed.
        if (ready) return;
        ready = true;
        // The search includes renderers on obj itself, and the Component array is copied into a
        // Renderer array for the other overload.
        Component[] renderers = obj.GetComponentsInChildren(typeof(Renderer));
        var r = new Renderer[renderers.Length];
        for (int i=0; i<r.Length; ++i)
            r[i] = renderers[i] as Renderer;

        Init(r);
    }

    virtual public void Init(Renderer[] renderers)
    {
        // One slot per input renderer, so manager indices match the array passed in.
        materialFadeMgr = new MaterialFadeMgr[renderers.Length];
        for (int i = 0; i < renderers.Length; ++i)
        {
            var render = renderers[i] as Renderer;
            if (render)
                materialFadeMgr[i] = new MaterialFadeMgr(render, true);
        }
    }

    virtual public void OnDestroy()
    {
        Reset();
    }

    virtual public void BackupMaterials()
    {
        for (int i = 0; i < materialFadeMgr.Length; ++i)
            materialFadeMgr[i].BackupMaterials();
    }

    virtual public void StartFadeOut()
    {
        for (int i = 0; i < materialFadeMgr.Length; ++i)
            materialFadeMgr[i].StartFadeOut();
    }

    virtual public void StartWhiteOut()
    {
        for (int i = 0; i < materialFadeMgr.Length; ++i)
            materialFadeMgr[i].StartWhiteOut();
    }

    virtual public void StartBurnOut()
    {
        // Passes 1 second; a manager falls back to its fadeOutTime only when the time is zero or
        // less.
        StartBurnOut(1);
    }

    virtual public void StartBurnOut(float time)
    {
        for (int i = 0; i < materialFadeMgr.Length; ++i)
            materialFadeMgr[i].StartBurnOut(time);
    }

    virtual public void StartHighlight()
    {
        StartHighlight(null, null, Color.white);
    }

    virtual public void StartHighlight(ICallable callback, object data, Color highlightColor)
    {
        for (int i = 0; i < materialFadeMgr.Length; ++i)
            materialFadeMgr[i].StartHighlight(callback, data, highlightColor);
    }

    virtual public void SetPermanentBlend(Color color)
    {
        for (int i = 0; i < materialFadeMgr.Length; ++i)
            materialFadeMgr[i].SetPermanentBlend(color);
    }

    virtual public void SetAlphaRange(float posX, Transform _trans, float targetTrans)
    {
        for (int i = 0; i < materialFadeMgr.Length; ++i)
            materialFadeMgr[i].SetAlphaRange(posX, _trans, targetTrans);
    }

    /// <summary>
    /// Each manager steps its own timer by Time.deltaTime and checks its alpha-range target.
    /// </summary>
    virtual public void Update()
    {
        for (int i=0; i<materialFadeMgr.Length; ++i)
            materialFadeMgr[i].Update();
    }

    /// <summary>
    /// Re-enables each renderer, clears any permanent blend and restores its standard shared
    /// material before going idle.
    /// </summary>
    virtual public void Reset()
    {
        for (int i=0; i<materialFadeMgr.Length; ++i)
            materialFadeMgr[i].Reset();
    }

    virtual public bool IsIdle()
    {
        for (int i = 0; i < materialFadeMgr.Length; ++i)
            if (materialFadeMgr[i].state != MaterialFadeMgr.MaterialFadeMgrState.IDLE &&
                materialFadeMgr[i].state != MaterialFadeMgr.MaterialFadeMgrState.PERMANENT_BLEND)
                return false;
        // An empty manager array also counts as idle.
        return true;
    }
}
