using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Static overloads that forward event ids, optionally with string parameters, to Umeng analytics.
/// </summary>
public class GenericEvent{
	public static void LogEvent(string eventId){
		LogEvent(eventId, false); //can't use default parameter in UnityScript
	}
	
	public static void LogEvent(string eventId, bool timed){
		Umeng.Analytics.Event(eventId);
	}
	
	/// <summary>
	/// This is an overload rather than a default argument, for UnityScript callers.
	/// </summary>
	public static void LogEvent(string eventId, Dictionary<string, string> parameters){
		LogEvent(eventId, parameters, false);
	}
	
	public static void LogEvent(string eventId, Dictionary<string, string> parameters, bool timed){
		Umeng.Analytics.Event(eventId, parameters);
	}
}
