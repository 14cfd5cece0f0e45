/*
 * A static table of render queue values that other code reads by index.
 */
using System;
using UnityEngine;
using Boo.Lang;
using UnityScript.Lang;

[System.Serializable]
public class LayerDefs : UnityEngine.MonoBehaviour
{
    [NonSerialized]
    public static int[] g_RenderLayerQueue = new int[]{3999, 3899, 2999, 2799, 2599, 2399};
}
