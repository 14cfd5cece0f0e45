/*
 * Static hooks for startup, pause, enable and disable, content requests, preloading and custom
 * event reporting; every body is empty, so each call returns at once, with no shared state and no
 * required call order.
 */
using UnityEngine;
using System.Collections.Generic;
using UMGameAnalytics;

public class UpsightMgr {
	
	public UpsightMgr() {

	}

	public static void Init(bool pushNotifications) {
	}

	public static void OnApplicationPause (bool pauseStatus) {
	}

	public static void SendContentRequest(string placement, bool showsOverlayImmediately)
	{
	}

	public static void SendContentRequest(string placement, bool showsOverlayImmediately, bool shouldAnimate, string dimensions)
	{
	}

	/// <summary>
	/// The dictionary is neither read nor kept.
	/// </summary>
	public static void ReportCustomEvent(Dictionary<string, object> dict)
	{
	}

	public static void PreloadContentRequest(string request)
	{
	}

	public static void OnEnable()
	{
	}

	public static void OnDisable()
	{
	}

 }
