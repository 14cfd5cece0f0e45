/*
 * Subclass with no overrides, so both queries keep the base false results.
 */
using UnityEngine;

public class UtilPlugin_iOS : IUtilPlugin
{
	
}
