/*
 * Handlers that play sounds through AudioMgr when it exists; OnSuperStarArrived notifies
 * GlobalObj, then destroys this object.
 */
using UnityEngine;

public class SuperStar : MonoBehaviour
{
    public virtual void OnSuperStarArrived()
    {
        if (GlobalObj.instance) GlobalObj.instance.OnSuperStarArrived();
        Destroy(gameObject);
    }

    /// <summary>
    /// Whosh plays the airborne attack sound, Whosh2 the slingshot release, and OnPlayCombo the
    /// combo end.
    /// </summary>
    public virtual void OnPlayWhosh()
    {
        if (AudioMgr.instance) AudioMgr.instance.PlayClip(SoundType.AIRBORNE_ATTACK);
    }

    public virtual void OnPlayCombo1()
    {
        if (AudioMgr.instance) AudioMgr.instance.PlayClip(SoundType.COMBO_01);
    }

    public virtual void OnPlayCombo2()
    {
        if (AudioMgr.instance) AudioMgr.instance.PlayClip(SoundType.COMBO_02);
    }

    public virtual void OnPlayCombo3()
    {
        if (AudioMgr.instance) AudioMgr.instance.PlayClip(SoundType.COMBO_03);
    }

    public virtual void OnPlayWhosh2()
    {
        if (AudioMgr.instance) AudioMgr.instance.PlayClip(SoundType.SLINGSHOT_RELEASE);
    }

    public virtual void OnPlayCombo()
    {
        if (AudioMgr.instance) AudioMgr.instance.PlayClip(SoundType.COMBO_END);
    }
}
