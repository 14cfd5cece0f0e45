/*
 * Places a HUD element horizontally against the left edge, right edge or centre of an orthographic
 * camera's view, keeping a stored offset. Start walks up the transform hierarchy to the nearest
 * object with a Camera, falling back to Camera.main, and Init then sets the x position once and
 * destroys the component. ComputeDesiredOffset does the reverse: it measures the current x against
 * a width fixed by refAspect and stores desiredOffset.x for InitEx to reapply at the real screen
 * aspect. HUD_Camera calls both, over its child anchors.
 */
using System;

using Boo.Lang.Runtime;

using UnityEngine;

using UnityScript.Lang;

[Serializable]
public class HUD_Anchor : MonoBehaviour
{
	public AnchorTypeH horizontalAnchor = AnchorTypeH.ALIGN_AUTO;

	/// <summary>
	/// Only x is read or written; ComputeDesiredOffset sets it and InitEx uses it as a distance
	/// from the chosen edge or centre.
	/// </summary>
	public Vector2 desiredOffset = new Vector2();

	/// <summary>
	/// Width-to-height ratio the offsets are measured against in ComputeDesiredOffset; static, so
	/// shared by all anchors.
	/// </summary>
	[NonSerialized]
	public static float refAspect = 4f / 3f;

	public virtual void Start()
	{
		Transform check = transform;
		Camera cam = check.gameObject.camera;
		// Climbs parents until one carries a Camera; without any, Camera.main is used.
		while (cam == null && check.parent != null)
		{
			check = check.parent;
			cam = check.gameObject.camera;
		}
		if (cam == null)
		{
			cam = Camera.main;
		}

		Init(cam);
	}

	public virtual void Init(Camera cam)
	{
		InitEx(cam);
		// Removes only this component after positioning, so the anchor is applied once per Start
		// or Init call.
		UnityEngine.Object.Destroy(this);
	}

	public virtual void InitEx(Camera cam)
	{
		// Converting width to float first keeps the division from being integer. Example:
		// 1920x1080 gives 1.777; orthographicSize 2 gives size 1 and x 1.777, so ALIGN_RIGHT with
		// offset 0.333 puts x at 1.444.
		float aspect = UnityBuiltins.parseFloat(Screen.width) / Screen.height;

		float size = cam.orthographicSize * 0.5f;
		float x = size * aspect;

		// ALIGN_AUTO and ALIGN_NONE match no case and leave the position unchanged.
		switch (horizontalAnchor)
		{
			case AnchorTypeH.ALIGN_LEFT:
			{
				Vector3 leftPos = transform.position;
				leftPos.x = (-x + desiredOffset.x + 2f * size * refAspect);
				transform.position = leftPos;
				break;
			}

			case AnchorTypeH.ALIGN_RIGHT:
			{
				Vector3 rightPos = transform.position;
				rightPos.x = (x - desiredOffset.x);
				transform.position = rightPos;
				break;
			}

			case AnchorTypeH.ALIGN_CENTER:
			{
				Vector3 centerPos = transform.position;
				centerPos.x = desiredOffset.x;
				transform.position = centerPos;
				break;
			}
		}
	}

	public virtual void ComputeDesiredOffset(Camera cam)
	{
		// ALIGN_NONE zeroes the offset and keeps the anchor type.
		if (horizontalAnchor == AnchorTypeH.ALIGN_NONE)
		{
			desiredOffset.x = 0;
			return;
		}

		float size = cam.orthographicSize * 0.5f;
		float x = size * refAspect;
		float xDist = transform.position.x;

		float rightDesired = -x + xDist;
		float leftDesired = x - xDist;
		float noneDesired = xDist;

		float dsLeft = Mathf.Abs(-x - xDist);
		float dsRight = Mathf.Abs(x - xDist);
		float dsCenter = Mathf.Abs(0 - xDist);

		// Default for any anchor the switch below does not match, including an ALIGN_AUTO resolved
		// to ALIGN_NONE.
		desiredOffset.x = rightDesired;

		// Resolves ALIGN_AUTO to the nearest edge or centre and overwrites horizontalAnchor, so
		// later calls keep that choice. Example: orthographicSize 2, x 1.333, position.x 1.0 gives
		// dsLeft 2.333, dsRight 0.333, dsCenter 1.0, so ALIGN_RIGHT and offset 0.333.
		if (horizontalAnchor == AnchorTypeH.ALIGN_AUTO)
		{
			if (dsLeft < dsRight)
			{
				if (dsLeft < dsCenter)
					horizontalAnchor = AnchorTypeH.ALIGN_LEFT;
				else
					horizontalAnchor = AnchorTypeH.ALIGN_CENTER;
			}
			else
			{
				if (dsRight < dsCenter)
					horizontalAnchor = AnchorTypeH.ALIGN_RIGHT;
				else horizontalAnchor = (dsCenter < rightDesired) ? AnchorTypeH.ALIGN_CENTER : AnchorTypeH.ALIGN_NONE;
			}
		}

		switch (horizontalAnchor)
		{

			case AnchorTypeH.ALIGN_LEFT:
			{
				desiredOffset.x = rightDesired;
				break;
			}

			case AnchorTypeH.ALIGN_RIGHT:
			{
				desiredOffset.x = leftDesired;
				break;
			}

			case AnchorTypeH.ALIGN_CENTER:
			{
				desiredOffset.x = noneDesired;
				break;
			}
		}
	}

	public virtual void Main()
	{
	}
}
