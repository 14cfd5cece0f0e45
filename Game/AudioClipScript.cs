using System;
using UnityEngine; 

/// <summary>
/// AudioClipScript
/// A script to tell DialogManager which clips are talking clips.
/// </summary>
[Serializable]
public class AudioClipScript : MonoBehaviour
{
    /// <summary>
    /// The clip.
    /// </summary>
    public AudioClip clip;
    /// <summary>
    /// Empty constructor; clip stays null until it is assigned.
    /// </summary>
    public AudioClipScript()
    {
    }

}
