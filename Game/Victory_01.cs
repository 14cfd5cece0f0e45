/*
 * Drives a victory scene under pivotGO. On the first Update it starts six soldier animations at
 * staggered times and finds each soldier's head. After that it watches the princess animation each
 * frame, and each time the animation passes heartsTime it spawns fx on one soldier's head, taking
 * the soldiers in turn.
 */
using System;
using UnityEngine;
using Boo.Lang.Runtime;

[Serializable]
public class Victory_01 : Link2HUD
{
    public GameObject fx;
    
    private bool animReady;
    
    private AnimationState princessAnimState;
    
    private Transform[] soldiers;
    
    private int currentSoldier = 5;
    
    [NonSerialized]
    public static float heartsTime = 2.6f;
    
    private float prevTime;
    
    public virtual void Update()
    {
        if (!animReady)
        {
            // The flag is set before the lookups, so setup runs only once even when pivotGO is
            // missing.
            animReady = true;
            if (pivotGO)
            {
                princessAnimState = pivotGO.transform.Find("Root/Princess").animation["Take 001"];
                float time = 0f;
                float step = 0f;
                int i = 0;
                soldiers = new Transform[6];
                for (i = 1; i <= 6; i++)
                {
                    Transform soldier = pivotGO.transform.Find(RuntimeServices.op_Addition("Root/Soldiers_Pivot/Soldier_0", i));
                    if (soldier && soldier.animation)
                    {
                        soldier.animation.Play("Win_PrincessKiss_Soldier");
                        soldier.animation["Win_PrincessKiss_Soldier"].time = time;
                        // The step comes from the first soldier found: clip length / 6. Example: a
                        // 3 s clip gives 0.5 s, so the soldiers start at 0, 0.5, … 2.5 s. A
                        // missing soldier leaves a null head and adds no offset.
                        if (step <= 0f)
                            step = soldier.animation["Win_PrincessKiss_Soldier"].clip.length / 6f;
                        time += step;
                        soldiers[i - 1] = soldier.transform.Find("Root/Pelvis/Spine1/Spine2/Head");
                    }
                }
            }
        }
        if (princessAnimState != null)
            UpdateHearts();
    }
    
    public virtual void UpdateHearts()
    {
        // Wrapping the time lets the check work while the clip loops; the backward jump at the
        // wrap does not count as crossing heartsTime, so the effect fires once per loop.
        float time = princessAnimState.time % princessAnimState.clip.length;
        if (prevTime < heartsTime && time >= heartsTime)
        {
            Transform soldier = soldiers[currentSoldier];
            GameObject newFX = (GameObject)GameObject.Instantiate(fx);
            if (newFX)
            {
                newFX.transform.parent = soldier;
                newFX.transform.localPosition = Vector3.zero;
                newFX.transform.localRotation = Quaternion.identity;
                newFX.transform.localScale = Vector3.one;
                // Each heart effect is removed after 1.5 s.
                GameObject.Destroy(newFX, 1.5f);
            }
            // Soldiers are visited from the last one (index 5) down to 0, then back to the last.
            currentSoldier--;
            if (currentSoldier < 0)
                currentSoldier = soldiers.Length - 1;
        }
        prevTime = time;
    }
}
