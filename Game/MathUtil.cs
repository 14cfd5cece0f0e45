/*
 * Static helpers for projectile ballistics and plane geometry: range at a 45° launch, launch angle
 * and launch velocity to hit a point, flight time, and the velocity or gravity that fit a start, a
 * target and a duration. Heights are on y, and horizontal distance is on the xz plane where a
 * method zeroes y.
 */
using UnityEngine;

public class MathUtil 
{
    /// <summary>
    /// Calculate the maximum distance a projectile can fly on flat terrain
    /// </summary>
    /// <param name="g">Real or simulated gravity</param>
    /// <param name="y">y value of projectile start point</param>
    /// <param name="v">Starting velocity</param>
    /// <returns>Maximum range</returns>
    public static float CalculateMaximumRange(float g, float y, float v)
    {
        // Launch is fixed at 45 degrees, and Abs makes the range positive whichever sign g has.
        float angle  = 45 * Mathf.Deg2Rad;
        float vx = v * Mathf.Cos(angle);
        float vy = v * Mathf.Sin(angle);

        float sqroot = Mathf.Sqrt(vx * vx + 2 * g * y);
        return Mathf.Abs((vx / g) * (vy + sqroot));
    }

    public static float CalculateProjectileFiringSolution(Vector3 targetTransform, Vector3 barrelTransform, float v, float g, bool directFire)
    {
        // y is barrel height above target; both y components are then zeroed so d is horizontal
        // distance only.
        float y = barrelTransform.y - targetTransform.y;
        targetTransform.y = barrelTransform.y = 0;

        float d = (targetTransform - barrelTransform).magnitude;
       
        float firstPart = v * v*v*v;
        // Discriminant of the quadratic in tan(angle); direct fire takes the smaller root for the
        // flatter arc, and the returned angle is in radians.
        float secondPart = firstPart - g * (g * d * d + 2f * y * (v * v));

        secondPart = Mathf.Sqrt(Mathf.Abs(secondPart));

        if (directFire)
        {
            return Mathf.Atan((v * v - secondPart) / (g * d));
        }
        else
        {
            return Mathf.Atan((v * v + secondPart) / (g * d));
        }
    }

    public static float CalculateFlightTime(float angle, Vector3 targetTransform, Vector3 barrelTransform, float v)
    {
        float d = (targetTransform - barrelTransform).magnitude;

        // Here angle is in degrees, and 0 is treated as 45.
        angle = angle == 0 ? 45 : angle;

        float t = d / (v * Mathf.Cos(angle * Mathf.Deg2Rad));

        return t * 0.7f;
    }

    public static Vector3 GetThrowVel(float fAngle, Vector3 vTargetPos, Vector3 vSrcPos, float gravityY)
    {
        // heights
        Vector3 delta = (vTargetPos - vSrcPos);
        float vHeightDiff = delta.y;
        delta.y = 0;
        float distDiff = delta.magnitude;


        float cosAngle = Mathf.Cos(fAngle);
        float sinAngle = Mathf.Sin(fAngle);

        // velocity
        float gravity = gravityY;
        float nomirator = distDiff * distDiff;

        // Fits y = x·tanθ + gravityY·x²/(2v²cos²θ) solved for v², with fAngle in radians; the
        // speed is then split along the flattened delta and up.
        float denominator = cosAngle * cosAngle * ((sinAngle / cosAngle * distDiff - vHeightDiff) * (-2f / gravity));
        float fSpeed = 0;
        fSpeed = Mathf.Sqrt(Mathf.Abs(nomirator / denominator));

        return delta.normalized * cosAngle * fSpeed + Vector3.up * sinAngle * fSpeed;
    }

    public static Vector2 ComputeVelocity(Vector2 srcPos, Vector2 targetPos, float time, float gravY)
    {
        Vector2 velocity;

        velocity.x = (targetPos.x - srcPos.x) / time;
        // Solves target = src + v·t + ½·gravY·t² for v, so time must be nonzero.
        velocity.y = (targetPos.y - srcPos.y - 0.5f * gravY * time * time) / time;

        return velocity;
    }

    public static float ComputeGravity(float srcPos, float targetPos, float time, float velocity)
    {
        // Returns 2(src − target + v·t)/t²; src 0, target 0, velocity 10, time 2 gives 10.
        return (srcPos - targetPos + velocity * time) / (0.5f * time * time);
    }

    public static float SignedDistancePlanePoint(Vector3 planeNormal, Vector3 planePoint, Vector3 point)
    {
        return Vector3.Dot(planeNormal, (point - planePoint));
    }

    public static Vector3 SetVectorLength(Vector3 vector, float size)
    {
        Vector3 vectorNormalized = Vector3.Normalize(vector);

        vectorNormalized *= size;

        return vectorNormalized;
    }

    public static Vector3 ProjectPointOnPlane(Vector3 planeNormal, Vector3 planePoint, Vector3 point)
    {
        float distance;

        Vector3 translationVector;

        //First calculate the distance from the point to the plane:
        distance = SignedDistancePlanePoint(planeNormal, planePoint, point);

        //Reverse the sign of the distance
        distance *= -1;

        //Get a translation vector
        translationVector = SetVectorLength(planeNormal, distance);

        //Translate the point to form a projection
        return point + translationVector;
    }
}
