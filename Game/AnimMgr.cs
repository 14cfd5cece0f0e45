/*
 * Maps animation clip names to Locomotion entries. Initialize walks the clips of one Animation and
 * records each clip whose name matches a locomotionAnim entry, and GetLocomotion later looks
 * entries up by clip name.
 */
using System;
using System.Collections;
using UnityEngine;
using Boo.Lang.Runtime;
using UnityScript.Lang;

[Serializable]
public class AnimMgr : MonoBehaviour
{
    // Animation manager keeps track of Locomotion data by animation name
    
    public Locomotion[] locomotionAnim;
    
    public Hashtable animData;
    
    public virtual void Start()
    {
        // The object deactivates itself as soon as Start runs.
        this.gameObject.SetActive(false);
    }
    
    // initialize hashtable
    public virtual void Initialize(Animation anim)
    {
        // The table is built only on the first call, so later calls keep the result from the first
        // Animation passed in.
        if (RuntimeServices.EqualityOperator(animData, null))
        {
            AnimationState state = null;
            int j = 0;
            this.animData = new Hashtable();
            System.Collections.IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(anim);
            while (enumerator.MoveNext())
            {
                state = (AnimationState)enumerator.Current;
                // When several locomotionAnim entries share a name, the first one wins; clips with
                // no match get no key.
                for (j = 0; j < locomotionAnim.Length; j++)
                    if (state.clip.name == locomotionAnim[j].name)
                    {
                        this.animData[state.clip.name] = locomotionAnim[j];
                        UnityRuntimeServices.Update(enumerator, state);
                        break;
                    }
            }
        }
    }
    
    public virtual Locomotion GetLocomotion(string animName)
    {
        // Initialize must have run first, because animData stays null until then; an unknown name
        // gives null.
        return (Locomotion)animData[animName];
    }
    
    public virtual void Main()
    {
    }
}
