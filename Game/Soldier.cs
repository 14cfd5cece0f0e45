using System;

/// <summary>
/// Soldier.
/// Generic script for soldier characters.
/// </summary>
[Serializable]
public class Soldier : MovingObject
{
	/// -- Members --

    protected bool talking;

	/// -- Methods --

	/// <summary>
	/// Starts the talk animation.
	/// </summary>
	public virtual void StartTalk()
	{
        // We're talking now!
        talking = true;

        // Start speking animation
        CrossFade("Talk", 0.1f);
	}

    /// <summary>
    /// Ends the talk animation.
    /// </summary>
    public virtual void EndTalk()
    {
        // Only the flag is cleared; this method makes no animation call.
        if (talking)
            talking = false;
    }

    public virtual UnityEngine.Color GetTalkColor()
    {
        return UnityEngine.Color.white;
    }

    /// <summary>
    /// Every soldier reports the same speech sound; a subclass overrides this to use another.
    /// </summary>
    public virtual SoundType GetSpeechType()
    {
        return SoundType.SOLDIER_SPEECH_01;
    }
}
