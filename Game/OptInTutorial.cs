/*
 * Adds no behaviour beyond what it inherits from HudTutorial.
 */
using UnityEngine;
using System;
using Boo.Lang;

[System.Serializable]
public class OptInTutorial : HudTutorial
{

}
