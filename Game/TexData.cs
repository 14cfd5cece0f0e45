/*
 * Serializable ScriptableObject asset storing an int array and a Vector4 array.
 */
using UnityEngine;

[System.Serializable]
public class TexData : ScriptableObject {
    public int[] index;
    public Vector4[] mask;
}
