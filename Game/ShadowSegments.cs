/// <summary>
/// Answers shadow queries for points against an array of ground segments. GetShadowSegment picks a
/// segment, GetShadowSegmentFactor turns it into a value from 0 to 1, and GetOccluded tests that
/// value against zero. GetShadowSegmentDist measures in 3D to the nearest segment.
/// </summary>
[System.Serializable]
public class SSData {
	public UnityEngine.Vector3 start;
	public UnityEngine.Vector3 end;
}

[System.Serializable]
public class ShadowSegments : UnityEngine.MonoBehaviour {

	public SSData[] shadowSegments;

	public float shadowFactor = 1.25f;
	public float shadowSegmentEndHeight = 6;

	public virtual void Start () {

		// Registers with GlobalObj, then deactivates itself, so its work is done by callers of its
		// methods.
		this.gameObject.name = "ShadowSegments";

		GlobalObj.instance.SetupShadows(this);

		this.gameObject.SetActive(false);
	}
	
	public virtual int GetShadowSegment (UnityEngine.Vector2 pos) {
		for (var i = 0; i < shadowSegments.Length; i++) {
			// The first segment in array order whose x range holds pos and where pos lies less than
			// shadowSegmentEndHeight above its ground line wins; later overlaps are never checked.
			if (pos.x >= shadowSegments[i].start.x && pos.x <= shadowSegments[i].end.x && pos.y < UnityEngine.Mathf.Lerp(shadowSegments[i].start.y, shadowSegments[i].end.y, 0.5f) + shadowSegmentEndHeight) return i;

		}

		return -1;
	}
	
	public virtual float GetShadowSegmentFactor (UnityEngine.Vector2 pos, int i) {
		var startX = shadowSegments[i].start.x;
		var endX = shadowSegments[i].end.x;
		var groundY = UnityEngine.Mathf.Lerp(shadowSegments[i].start.y, shadowSegments[i].end.y, 0.5f);

		// Fades in over 2 units inside each end. For startX=0 and pos.x=0.5, InverseLerp gives
		// 0.25.
		var a = UnityEngine.Mathf.Min(UnityEngine.Mathf.InverseLerp(startX, startX + 2, pos.x), 1 - UnityEngine.Mathf.InverseLerp(endX - 2, endX, pos.x));
		// Also fades in over the 2 units above the midpoint height.
		return UnityEngine.Mathf.Min(a, UnityEngine.Mathf.InverseLerp(groundY, groundY + 2, pos.y));
	}

	public virtual float GetShadowSegmentFactor (UnityEngine.Vector2 pos) {
		var i = GetShadowSegment(pos);
		// -1 means no segment matched, so the point gets the full factor of 1.
		return i < 0 ? 1 : GetShadowSegmentFactor(pos, i);		
	}

	public virtual bool GetOccluded (UnityEngine.Vector2 pos) {
		return !(GetShadowSegmentFactor(pos) > 0);
	}

	public virtual float GetShadowSegmentDist (UnityEngine.Vector3 pos) {
		var min = float.MaxValue;

		for (var i = 0; i < shadowSegments.Length; i++) {
			var ab = shadowSegments[i].end - shadowSegments[i].start;
			var ab2 = UnityEngine.Vector3.Dot(ab,ab);
			// Zero-length segments are skipped; with no usable segment, float.MaxValue is
			// returned.
			if (ab2 > 0) {
				var ap = pos - shadowSegments[i].start;
				// t is the projection onto the segment, clamped so the closest point stays between
				// its ends.
				var t = UnityEngine.Mathf.Clamp(UnityEngine.Vector3.Dot(ap, ab) / ab2, 0, 1);
				var closest = shadowSegments[i].start + t*ab;
				var dist = (pos - closest).magnitude;
				if (dist < min) min = dist;
			}
		}
		
		return min;
	}
}
