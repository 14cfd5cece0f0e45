using System;
using UnityEngine;

/// <summary>
/// Draw cam intersection.
/// DANGER!! This script shouldn't be used much. It works, but it's terribly inefficient.
/// This one is just to demonstrate how to get the corners of the camera's view cone.
/// After it does what it needs to, it destroys itself.
/// </summary>
[Serializable]
public class DrawCamIntersection : MonoBehaviour
{
    public DrawCamIntersection()
    {
    }

    // Destroy this script
    public virtual void Start()
    {
        // The component removes itself once play starts, so drawing happens through OnDrawGizmos
        // outside play.
        Destroy(this);
    }

    public static void DrawCamera(float depth)
    { //First we find the camera object
        // Needs an object named "Main Camera" with a camera; if none exists this line throws.
        Camera cam = GameObject.Find("Main Camera").camera; //I usually use a camera pre-added to the scene

        //Then we compute the vertical and horizontal field of view in radians.
        float deg2rad = cam.fieldOfView * (float)(2 * Math.PI) / 360.00f;

        // Horizontal FOV from vertical FOV and aspect: 60° at 16:9 gives 2·atan(tan 30°·1.778) ≈
        // 91.5°.
        float hFOV = (2 * Mathf.Atan(Mathf.Tan(deg2rad * 0.5f) * cam.aspect));
        Vector3 origin = cam.transform.position;

        float farFactor = cam.farClipPlane;
        // Half-width and half-height of the far-plane rectangle.
        float farFactorScreen = farFactor * Mathf.Tan(hFOV * 0.5f);
        float farFactorScreen2 = farFactor * Mathf.Tan(deg2rad * 0.5f);
        Vector3 farCenter = origin + cam.transform.forward * farFactor;
        Vector3 farCenterUp = farCenter + cam.transform.up * farFactorScreen2;
        Vector3 farCenterDn = farCenter - cam.transform.up * farFactorScreen2;

        Vector3 farTL = farCenterUp - cam.transform.right * farFactorScreen;
        Vector3 farTR = farCenterUp + cam.transform.right * farFactorScreen;
        Vector3 farBL = farCenterDn - cam.transform.right * farFactorScreen;
        Vector3 farBR = farCenterDn + cam.transform.right * farFactorScreen;

        //Now we draw the corners
        Debug.DrawLine(farTL, farTR);
        Debug.DrawLine(farTL, farBL);
        Debug.DrawLine(farTR, farBR);
        Debug.DrawLine(farBL, farBR);

        Debug.DrawLine(origin, farTL);
        Debug.DrawLine(origin, farBL);
        Debug.DrawLine(origin, farTR);
        Debug.DrawLine(origin, farBR);

        // Overwritten by each Raycast; a ray that misses the plane leaves its far-plane corner
        // unchanged.
        float length = 10000;

        // Plane at z = depth; the four corner rays are cut there to outline the view at that
        // depth.
        Plane plane = new Plane(new Vector3(0, 0, -1f), new Vector3(0, 0, depth));
        Ray ray = new Ray(origin, farTL - origin);
        if (plane.Raycast(ray, out length))
        {
            farTL = ray.GetPoint(length);
        }
        ray = new Ray(origin, farTR - origin);
        if (plane.Raycast(ray, out length))
        {
            farTR = ray.GetPoint(length);
        }
        ray = new Ray(origin, farBL - origin);
        if (plane.Raycast(ray, out length))
        {
            farBL = ray.GetPoint(length);
        }
        ray = new Ray(origin, farBR - origin);
        if (plane.Raycast(ray, out length))
        {
            farBR = ray.GetPoint(length);
        }

        //Now we draw the corners
        Debug.DrawLine(farTL, farTR);
        Debug.DrawLine(farTL, farBL);
        Debug.DrawLine(farTR, farBR);
        Debug.DrawLine(farBL, farBR);
    }

    public virtual void OnDrawGizmos()
    {
        DrawCamera(transform.position.z);
    }
}
