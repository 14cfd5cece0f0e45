/*
 * Holds arriving vikings as a group and releases them together. Release happens either when the
 * bucket is full and more than minWaitTime has passed, or when maxTime runs out, counted from the
 * first viking. timeLeft is both a countdown and a flag: OnAddViking starts it, Update counts it
 * down, and ReleaseVikings resets it. A release snapshots the vikings, removes them all, then
 * restarts the waiting ones one by one. Disabling the obstacle stops new arrivals, releases the
 * group and destroys the component.
 */
using System;
using UnityEngine;
using System.Collections;

[Serializable]
public class BucketObstacle : Obstacle {

	// Set in inspector:
    public int bucketCount = 5;
    public float maxTime = 10.0f;
    public float minWaitTime = 0;
    public bool notifyOnRelease = false; // Invoke SceneDefs when released.

    /// <summary>
    /// Negative means no countdown is running; the first added viking sets it to maxTime.
    /// </summary>
    private float timeLeft = -1;
    
    private RangeAttackObstacle rangeAttackObstacle;
    
    public override void Start()
    {
        rangeAttackObstacle = (RangeAttackObstacle)gameObject.GetComponent(typeof(RangeAttackObstacle));
        base.Start();
    }
    
    public override void OnDisabled()
    {
        acceptsVikings = false;
        enabled = true;
        
        // StartCoroutine cannot run on an inactive GameObject, so the release is only attempted
        // while it is active.
        if (gameObject.activeInHierarchy)
            StartCoroutine(ReleaseVikings(true));
    }
    
    public override void OnAddViking(Viking viking)
    {
        enabled = true;
        
        if (timeLeft < 0)
            timeLeft = maxTime;
        
        viking.OnAddedToObstacle(this);
        
        // With bucketCount 5, minWaitTime 2 and maxTime 10, a fifth viking arriving at timeLeft 7
        // (3s elapsed) releases at once; at timeLeft 9 (1s elapsed), Update releases once more
        // than 2s have passed.
        if (vikingCount >= bucketCount)
            if (maxTime - timeLeft > minWaitTime)
                StartCoroutine(ReleaseVikings(false));
    }
    
    public virtual void Update()
    {
        if (vikingCount > 0 && timeLeft > 0)
        {
            timeLeft -= Time.deltaTime;
            
            if (timeLeft <= 0 || (vikingCount >= bucketCount && maxTime-timeLeft > minWaitTime))
                StartCoroutine(ReleaseVikings(false));
        }
    }
    
    public virtual IEnumerator ReleaseVikings(bool destroyAtEnd)
    {
        if (notifyOnRelease)
            SceneDefs.instance.SendMessage("OnBucketObstacleRelease", this, SendMessageOptions.DontRequireReceiver);
            
        // The reset happens before the first yield, so Update's timeLeft > 0 guard keeps the next
        // frames from starting a second release.
        timeLeft = -1;
        
        int i;
        // The copy is taken first because RemoveViking changes vikings and vikingCount; removing
        // from the last index down avoids skipping entries if later ones shift.
        var tmpVikings = new Viking[vikingCount];
        int tmpVikingCount = vikingCount;
        for (i=0; i < vikingCount; i++)
            tmpVikings[i] = vikings[i];
            
        for (i=vikingCount-1; i>=0; i--)
            RemoveViking(vikings[i]);
        
        for (i=0; i < tmpVikingCount; i++)
            if (tmpVikings[i] && IsVikingWaitingForObstacle(tmpVikings[i]))
        {
            tmpVikings[i].lockedMovingSpeed = 0;
            tmpVikings[i].StartRunning();
            yield return new WaitForSeconds(0.05f);
        }
        
        if (destroyAtEnd)
            Destroy(this);
        else if (vikingCount == 0)
            enabled = false;
    }
    
    public override void OnVikingReady(Viking viking)
    {
        viking.StartObstacleWait(true);
    }
    
    public override bool AcceptsViking(Viking viking)
    {
        if (!base.AcceptsViking(viking))
            return false;
            
        // A RangeAttackObstacle on the same GameObject makes the bucket refuse range warriors.
        if (rangeAttackObstacle)
            if (viking.vikingType == VikingSpawnPoint.VikingType.RANGE_WARRIOR)
                return false;
                    
        return true;
    }

    public virtual void Main()
    {
    }

}
