/*
 * Fans a set of buttons out along an arc and pulls them back to the centre, using iTween with time
 * scale ignored. StartSpreadIn and StartSpreadOut restart their coroutine by name. Each coroutine
 * counts the leading non-null buttons, sets spreadState, and tweens the buttons one after another
 * with a stagger. It then waits for the last tween and hands over to StartSpreadNone or
 * StartSpreadReady. Both loops recheck spreadState around every wait, so starting the opposite
 * spread makes the running one stop launching tweens.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang.Runtime;

[Serializable]
public class FanSpreadButtonMgr : SpreadButtonMgr {
    /// <summary>
    /// Radius and icon scale are interpolated across the buttons from the Start to the End values;
    /// the angles are in degrees.
    /// </summary>
    public float radiusStart = 1.0f;
    public float radiusEnd = 2.0f;
    public float iconScaleStart = 1.0f;
    public float iconScaleEnd = 1.0f;
    public float startAngle = 0.0f;
    public float endAngle = 360.0f;
    public float iconSpreadTime = 0.5f;
    public float iconSpreadDelay = 0.05f;
    /// <summary>
    /// Caps the total stagger. When iconCount * iconSpreadDelay exceeds this value, the per-icon
    /// delay shrinks to maxTotalDelay / iconCount.
    /// </summary>
    public float maxTotalDelay = 1.0f;
    public string moveEaseType = "spring";
    public string rotateEaseType = "spring";
    public string scaleEaseType = "easeOutQuad";
    public float iconsDepth = -0.1f;
    public Vector3 startIconEuler = new Vector3(0, 0, 0);
    
    override public void StartSpreadIn() {
        // The coroutine is started by name so that this StopCoroutine call can halt a run already
        // in progress.
        StopCoroutine("DoSpreadIn");
        StartCoroutine("DoSpreadIn");
    }
    
    virtual public IEnumerator DoSpreadIn() {
        // If the state is already SPREAD_IN, the new run returns at once without tweening.
        if (spreadState != SpreadState.SPREAD_IN) {
            int iconCount = 0;
            // Counting stops at the first null entry, so buttons after a gap are never animated.
            for (int i = 0; i < buttonCount; i++) {
                if (buttonData[i] == null) break;
                iconCount++;
            }
            if (iconCount > 0) {
                spreadState = SpreadState.SPREAD_IN;
                OnStartSpreadIn();
                EnableButtons(false);
                float estimatedTime = iconCount * iconSpreadDelay;
                // Example: 30 icons at 0.05 give 1.5 seconds, above the 1.0 cap, so each step
                // waits 1.0 / 30 ≈ 0.033 seconds. With 10 icons the total is 0.5, so the delay
                // stays 0.05.
                float delay = (estimatedTime <= maxTotalDelay) ? iconSpreadDelay : maxTotalDelay / iconCount;
                // Collapses from the last button back to the first, the reverse of the spread-out
                // order.
                for (int i = iconCount - 1; i >= 0; i--) {
                    if (spreadState != SpreadState.SPREAD_IN)
                        break;
                    SpreadIn(buttonData[i].gameObject);
                    yield return StartCoroutine(Util.WaitForRealTime(delay));
                    if (spreadState != SpreadState.SPREAD_IN)
                        break;
                }
                // Waits one tween duration so the last button finishes. The state is then cleared
                // only if no other spread took over in the meantime.
                yield return StartCoroutine(Util.WaitForRealTime(iconSpreadTime));
                if (spreadState == SpreadState.SPREAD_IN)
                    StartSpreadNone();
            }
        }
    }
    
    /// <summary>
    /// iTween.Stop cancels tweens still running on the object so they do not fight the new ones.
    /// The button then moves to the local origin, turns to startIconEuler and shrinks to zero.
    /// </summary>
    virtual public void SpreadIn(GameObject go){
        go.SetActive(true);
        iTween.Stop(go);
        iTween.MoveTo(go, new Hashtable { {"x", 0}, {"y",0}, {"easeType", "easeOutBack"}, {"time", iconSpreadTime}, {"islocal",true}, {"ignoretimescale",true}});
        iTween.RotateTo(go, new Hashtable { {"x", startIconEuler.x}, {"y", startIconEuler.y}, {"z", startIconEuler.z}, {"easeType", "easeOutBack"}, {"time", iconSpreadTime}, {"islocal",true}, {"ignoretimescale",true}});
        iTween.ScaleTo(go, new Hashtable { {"x", 0}, {"y", 0},{"z", 0}, {"easeType", "easeOutBack"}, {"time", iconSpreadTime} , {"islocal",true}, {"ignoretimescale",true}});
    }
    
    override public void StartSpreadOut() {
        StopCoroutine("DoSpreadOut");
        StartCoroutine("DoSpreadOut");
    }
    
    virtual public IEnumerator DoSpreadOut() {
        if (spreadState != SpreadState.SPREAD_OUT) {
            int iconCount = 0;
            for (int i = 0; i < buttonCount; i++) {
                if (buttonData[i] == null) break;
                iconCount++;
            }
            if (iconCount > 0) {
                spreadState = SpreadState.SPREAD_OUT;
                OnStartSpreadOut();
                EnableButtons(true);
                float estimatedTime = iconCount * iconSpreadDelay;
                float delay = (estimatedTime <= maxTotalDelay) ? iconSpreadDelay : maxTotalDelay / iconCount;
                // The step divides by iconCount rather than iconCount - 1, which leaves the last
                // button one step short of endAngle. With the defaults 0 to 360 and 4 buttons the
                // step is 90 degrees, giving 0, 90, 180 and 270, so the last button does not land
                // on the first.
                float angleDelta = Mathf.Deg2Rad * (endAngle - startAngle) / iconCount;
                float currentAngle = Mathf.Deg2Rad * startAngle;
                for (int i = 0; i < iconCount; i++) {
                    // factor runs from 0 up to (iconCount - 1) / iconCount. With 4 buttons and the
                    // default radii 1 and 2, the radii are 1, 1.25, 1.5 and 1.75.
                    float factor = (float)i / iconCount;
                    float radius = Mathf.Lerp(radiusStart, radiusEnd, factor);
                    float targetIconScaleFactor = Mathf.Lerp(iconScaleStart, iconScaleEnd, factor);
                    Vector3 targetIconScale = new Vector3(targetIconScaleFactor, targetIconScaleFactor, targetIconScaleFactor);
                    Vector3 targetOffset = new Vector3();
                    targetOffset.x = Mathf.Cos(currentAngle) * radius;
                    targetOffset.y = Mathf.Sin(currentAngle) * radius;
                    targetOffset.z = iconsDepth;
                    currentAngle += angleDelta;
                    if (spreadState != SpreadState.SPREAD_OUT)
                        break;
                    SpreadOut(buttonData[i].gameObject, targetOffset, Vector3.zero, targetIconScale);
                    yield return StartCoroutine(Util.WaitForRealTime(delay));
                    if (spreadState != SpreadState.SPREAD_OUT)
                        break;
                }
                yield return StartCoroutine(Util.WaitForRealTime(iconSpreadTime));
                if (spreadState == SpreadState.SPREAD_OUT)
                    StartSpreadReady();
            }
        }
    }
    
    /// <summary>
    /// Position is tweened only on x and y. Rotation and scale use all three axes, and each tween
    /// uses its own configurable ease type.
    /// </summary>
    virtual public void SpreadOut(GameObject go, Vector3 targetOffset, Vector3 targetRotation, Vector3 targetScale){
        go.SetActive(true);
        iTween.Stop(go);
        iTween.MoveTo(go, new Hashtable { {"x", targetOffset.x}, {"y", targetOffset.y}, {"easeType", moveEaseType}, {"time", iconSpreadTime}, {"islocal", true}, {"ignoretimescale",true}});
        iTween.RotateTo(go, new Hashtable { {"x", targetRotation.x}, {"y", targetRotation.y}, {"z", targetRotation.z}, {"easeType", rotateEaseType}, {"time", iconSpreadTime}, {"islocal",true}, {"ignoretimescale",true}});
        iTween.ScaleTo(go, new Hashtable { {"x", targetScale.x}, {"y", targetScale.y}, {"z",targetScale.z}, {"easeType", scaleEaseType}, {"time", iconSpreadTime}, {"islocal",true}, {"ignoretimescale",true}});
    }
}
