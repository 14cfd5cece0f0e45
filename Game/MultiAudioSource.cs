/*
 * Plays a random clip from a Resources folder through this object's AudioSource. Start loads every
 * clip under resourcePath, and GetSound picks the next one for PlayOneShot or Play; both skip
 * playing when the profile has audio turned off.
 */
using System;
using UnityEngine;
using Boo.Lang.Runtime;
using UnityScript.Lang;

[Serializable]
public class MultiAudioSource : MonoBehaviour
{
    public string resourcePath;
    
    private object[] soundArray;
    
    // history
    private int lastSound;
    
    public virtual void Start()
    {
        soundArray = Resources.LoadAll(resourcePath, typeof(AudioClip));
    }
    
    public virtual AudioClip GetSound()
    {
        int n = soundArray.Length;
        // The offset runs from 0 to n − 1 and can be 0, so a clip may repeat. Example: n = 3,
        // lastSound 2 and offset 2 give 4, which wraps to 1.
        lastSound += UnityEngine.Random.Range(0, n);
        if (lastSound >= n)
            lastSound -= n;
        return soundArray[lastSound] as AudioClip;
    }
    
    public virtual void PlayOneShot()
    {
        if (!SaveData.instance.CurrentProfile().AudioEnabled())
            return;
        this.audio.PlayOneShot(GetSound(), this.audio.volume);
    }
    
    public virtual void Play()
    {
        if (!SaveData.instance.CurrentProfile().AudioEnabled())
            return;
        this.audio.clip = GetSound();
        this.audio.Play();
    }
    
    /// <summary>
    /// Stop runs whatever the audio setting is.
    /// </summary>
    public virtual void Stop()
    {
        this.audio.Stop();
    }
    
    public virtual void Main()
    {
    }
}
