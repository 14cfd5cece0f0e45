/*
 * Draws a label-styled button that opens a one-column selection list, using immediate-mode GUI
 * with its own control ID. The caller keeps showList and listEntry across frames. In non-toggle
 * mode, mouse-up while the list is open reports done and closes it. In toggle mode, each click
 * inside the button only flips visibility.
 */
using UnityEngine;

public class Popup 
{
	private static int popupListHash = "PopupList".GetHashCode();
	
	public static bool List (Rect position, ref bool showList, ref int listEntry, GUIContent buttonContent, GUIContent[] listContent, GUIStyle listStyle, bool toggle) 
	{
		return List(position, ref showList, ref listEntry, buttonContent, listContent, "button", "box", listStyle, toggle);	
	}
	
	public static bool List (Rect position, ref bool showList, ref int listEntry, GUIContent buttonContent, GUIContent[] listContent, GUIStyle listStyle) 
	{
		return List(position, ref showList, ref listEntry, buttonContent, listContent, "button", "box", listStyle, false);	
	}
	
	public static bool List (Rect position, ref bool showList, ref int listEntry, GUIContent buttonContent, GUIContent[] listContent, GUIStyle buttonStyle, GUIStyle boxStyle, GUIStyle listStyle, bool toggle) 
	{
		int controlID = GUIUtility.GetControlID(popupListHash, FocusType.Passive);
		bool done = false;
		
		switch (Event.current.GetTypeForControl(controlID)) 
		{
			case EventType.mouseDown:
			{
				if (position.Contains(Event.current.mousePosition)) 
				{
					GUIUtility.hotControl = controlID;
					if(toggle)
					{
						showList = !showList;
					}
					else
					{
						showList = true;
					}
				}
				break;
			}
			
			case EventType.mouseUp:
			{
				if (GUIUtility.hotControl == controlID)
				{
					GUIUtility.hotControl = 0;
				}
				if(!toggle)
				{
					if (showList) 
					{
						done = true;	
					}
				}
				break;
			}
		}
			
		GUI.Label(position, buttonContent, buttonStyle);
		
		
		if (showList) 
		{
			// The list overlays the button at twice its width, one row per entry sized from the
			// first item, so listContent must be non-empty.
			Rect listRect = new Rect(position.x, position.y, position.width*2, listStyle.CalcHeight(listContent[0], 1.0f) * listContent.Length);
			
			GUI.Box(listRect, string.Empty, boxStyle);
			listEntry = GUI.SelectionGrid(listRect, listEntry, listContent, 1, listStyle);
		}
	
		// Closing after drawing lets the selection made on this event still reach listEntry.
		if (done) 
		{
			showList = false;
		}
		
		return done;
	}
}
