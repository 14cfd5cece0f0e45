/*
 * Carries a search origin, range, best-found character and its distance.
 */
using UnityEngine;

[System.Serializable]
public class NearestCharData
{
    public ColObject nearestChar;
    public Vector2 pos;
    public float maxRange;
    public float minDist;

    public NearestCharData(Vector2 _pos, float _maxRange)
    {
        // MaxValue makes any real distance smaller.
        minDist = float.MaxValue;
        pos = _pos;
        maxRange = _maxRange;
    }
}
