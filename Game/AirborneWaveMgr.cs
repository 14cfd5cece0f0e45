/*
 * Holds an inspector-set array of AirborneWave entries; its Start and Update do nothing.
 */
using System;
using UnityEngine;
using Boo.Lang;
using UnityScript.Lang;

[System.Serializable]
public class AirborneWaveMgr : UnityEngine.MonoBehaviour
{
    public AirborneWave[] airborneWaveDB;
    public virtual void Start()
    {
    }
    public virtual void Update()
    {
    }
}
