/*
 * Serializable holder pairing a Transform with a float height.
 */
using UnityEngine;

[System.Serializable]
public class FindLowerInHierarchyData
{
    public Transform minTrans;
    public float minHeight;
}
