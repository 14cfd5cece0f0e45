/*
 * Forwards the intro and outro can-be-interrupted calls to the shared MainMenu instance, which
 * must exist when they arrive.
 */
using UnityEngine;
using System;


[System.Serializable]
public class DrakkarEventDispatcher : MonoBehaviour {
	public DrakkarEventDispatcher()  {
	}
	public virtual void  OnIntroCanBeInterrupted()  {
		MainMenu.instance.OnIntroCanBeInterrupted();
	}
	public virtual void  OnOutroCanBeInterrupted()  {
		MainMenu.instance.OnOutroCanBeInterrupted();
	}
	public virtual void  Main()  {
	}
}
