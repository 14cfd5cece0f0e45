/*
 * When a viking arrives and passes the type and state filter, it plays a random start clip on it,
 * fires its skate events, and sets its radius by screen mode. It then marks an optional trophy
 * prop, schedules a delayed random sound, and switches the viking to kinematic. DoPlay and
 * IsValidViking are virtual, so subclasses can change the sound timing or the filter.
 */
using System;
using UnityEngine;
using System.Collections;

[Serializable]
public class AnimObstacle : Obstacle {
    
    public CharTrophyData.CharTrophyProp trophyProp;
    
    public AudioClip[] audioClip;
    public float audioDelay = 0;
    
    public AnimClipData[] animStartClip;
    
    public VikingSpawnPoint.VikingType[] validViking;
    public Viking.VikingState[] validVikingState;
    
    [Serializable]
    public class AnimClipData {
        public String name;
    }
    
    public AnimObstacle()
    {
        // COUNT means no trophy: OnVikingArrived skips SetProp while the field keeps this value.
        trophyProp = CharTrophyData.CharTrophyProp.COUNT;
    }
    
    public override void OnVikingArrived(Viking viking)
    {
        if (!IsValidViking(viking))
            return;
        
        // The integer Random.Range excludes its upper bound, so the index runs from 0 to Length-1;
        // animStartClip needs at least one entry.
        viking.CrossFade(animStartClip[UnityEngine.Random.Range(0, animStartClip.Length)].name, 0.1f);

        viking.SkateEvents();
        
        if (ConstData.instance.smallScreenMode)
            viking.SetRadius(2.1f);
        else
    		viking.SetRadius(1.2f);
        
        if (trophyProp != CharTrophyData.CharTrophyProp.COUNT)
            viking.charTrophyData.SetProp(trophyProp, 1);

        if (audio && audioClip.Length>0)
            StartCoroutine(DoPlay());            
                
        viking.StartKinematic();
    }
    
    public virtual IEnumerator DoPlay()
    {
        // The sound starts audioDelay seconds after arrival, while the viking is already
        // kinematic.
        yield return new WaitForSeconds(audioDelay);
        int audioIndex = UnityEngine.Random.Range(0, audioClip.Length);
        audio.PlayOneShot(audioClip[audioIndex]);
    }
    
    public virtual bool IsValidViking(Viking viking)
    {
        // Find the viking in the list of valid ones
        for (int i=0; i < validViking.Length; i++)
            if (validViking[i] == viking.vikingType)
            {
                // A viking passes only if both its type and its state are listed and it has
                // neither a ram nor a vehicle; an empty list in either array rejects everything.
                for (int j=0; j < validVikingState.Length; j++)
                    if (viking.state == validVikingState[j])
                        return viking.ram==null && viking.vehicle==null;
            }
            
        return false;
    }
}
