/*
 * Holds state for a debug GUI: one DropList per menu (rocks, arrows, waves, vehicles, spawns and
 * others), fields for averaging frame rate over updateInterval, a pause flag, and button sizes.
 * The scene-timer and wave-reset hooks and Main have empty bodies here. Because they are virtual,
 * subclasses can override them.
 */
using UnityEngine;
using System;

/// <summary>
/// State of one drop-down: its GUIContent entries, their style, an entry index, and the showList
/// and picked flags.
/// </summary>
[Serializable()]
public class DropList {
	public bool showList = false;
	public int listEntry;
	public GUIContent[] list;
	public GUIStyle listStyle;
	public bool picked;
}

[Serializable()]
public class GUI_Mgr : MonoBehaviour
{
	[NonSerialized()]
	public static GUI_Mgr instance = null;
		
	private DropList rockList = new DropList();
	private DropList arrowList = new DropList();
	private DropList waveList = new DropList();
	private DropList vehicleList = new DropList();
	private DropList spawnList = new DropList();
	private DropList debugList = new DropList();
	private DropList spawnPointList = new DropList();
	private DropList camData = new DropList();
	
	private DropList shop = new DropList();
	private DropList level = new DropList();
	
	private DropList[] shopItem;
	
	[HideInInspector()]
	public bool debugText = true;

	bool videoCaptureMode = false;
	bool cinematicMode = false;
	float bakMinCameraDist = -90;
	
	public virtual void  UpdateSceneTimers(float deltaTime)
	{
	}
	
	public virtual void  ResetLastWaveCreation()
	{
	}
	
	public virtual void  ResetLastWaveDestruction()
	{
	}

	public float updateInterval = 0.5f;
	private float accum   = 0; // FPS accumulated over the interval
	private int   frames  = 0; // Frames drawn over the interval
	private float timeleft; // Left time for current interval
	private int fps = 0;
	public bool paused = false;

	float buttonWidth = 50;
	public float buttonHeight = 20;

	public float buttonWidthOffset=0;
	public float buttonHeightOffset=0;


	
	public virtual void  Main()
    {
	}
}
