/*
 * Reads root motion from two independent animation curves, one per axis, and reports the clip
 * length as the later of the two curves' final key times.
 */
using UnityEngine;

[System.Serializable]
public class LocomotionCurve : ScriptableObject
{
	public AnimationCurve rootCurveX;
	public AnimationCurve rootCurveY;

	public Vector2 ComputeRootTrans(float _time)
	{
        Vector2 rootMotion;

        rootMotion.x = rootCurveX.Evaluate(_time);
        rootMotion.y = rootCurveY.Evaluate(_time);

        return rootMotion;
	}

    public float Length()
    {
        float lastClipTimeX = 0;
		float lastClipTimeY = 0;

		// An empty curve contributes 0, so two empty curves give length 0.
		if(rootCurveX.keys.Length > 0)
		{
			lastClipTimeX = rootCurveX.keys[rootCurveX.keys.Length - 1].time;
		}

		if(rootCurveY.keys.Length > 0)
		{
			lastClipTimeY = rootCurveY.keys[rootCurveY.keys.Length - 1].time;
		}

		return Mathf.Max(lastClipTimeX, lastClipTimeY);
    }
}
