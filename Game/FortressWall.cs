/*
 * Keeps the most recently awakened wall in a static instance and clears it on destroy only if it
 * is still that one; the other hooks are empty.
 */
using System;
using UnityEngine;

[System.Serializable]
public class FortressWall : MonoBehaviour
{
    static public FortressWall instance;

    // Use this for initialization
    public virtual void Awake()
    {
		instance = this;
    }

    public virtual void OnDestroy()
    {
        if (FortressWall.instance == this)
            FortressWall.instance = null;
    }

    public virtual void Start()
    {
    }

    public virtual void Update()
    {
    }

    public virtual void Main()
    {
    }
}
