/*
 * Spawns a HUD element from pivotPrefab under the HUD camera and ties it to this object's
 * lifetime. FadeOut slides the element down and then destroys this object, and OnDestroy then
 * removes the spawned element.
 */
using UnityEngine;
using System.Collections;

public class Link2HUD : MonoBehaviour
{

    public GameObject pivotPrefab;
    protected GameObject pivotGO;
    /// <summary>
    /// Static, so every instance shares one fade time.
    /// </summary>
    [System.NonSerialized]
    public static float fadeOutTime = 1f;

    public virtual void Start()
    {
        pivotGO = (GameObject)(Instantiate(pivotPrefab));
        if (pivotGO)
        {
            // The prefab's local pose is saved first because assigning transform.parent keeps the
            // world pose; it is then reapplied relative to the HUD camera.
            Vector3 pos = pivotGO.transform.localPosition;
            Quaternion rot = pivotGO.transform.localRotation;
            Vector3 scale = pivotGO.transform.localScale;
            pivotGO.transform.parent = GlobalObj.instance.hudCamera.transform;
            pivotGO.transform.localPosition = pos;
            pivotGO.transform.localRotation = rot;
            pivotGO.transform.localScale = scale;
            InitAnims();
        }
    }

    public virtual void InitAnims()
    {
        Component[] animations = pivotGO.GetComponentsInChildren(typeof(Animation));
        for (int i = 0; i < animations.Length; i++)
        {
            Animation anim = (animations[i]) as Animation;
            // Sample applies each animation's current state at once, so the first rendered frame
            // shows its starting pose.
            if (anim) anim.Sample();
        }
    }

    public virtual void ScrollOut()
    {
        // Moves down 8 local units over fadeOutTime, with an overshoot at the end.
        iTween.MoveTo(pivotGO, (iTween.Hash(
        "y", pivotGO.transform.localPosition.y - 8f,
        "time", fadeOutTime,
        "easeType", "easeOutBack",
        "islocal", true)));
    }

    public virtual IEnumerator FadeOut()
    {
        ScrollOut();
        yield return new WaitForSeconds(fadeOutTime);
        Destroy(gameObject);
    }

    public virtual void ClearPivotGO()
    {
        if (pivotGO)
        {
            Destroy(pivotGO);
            pivotGO = null;
        }
    }

    public virtual void OnDestroy() => ClearPivotGO();
}
