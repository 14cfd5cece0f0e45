/*
 * Serializable enum of three global manager kinds; MGR_COUNT equals three.
 */
using System;

[Serializable]
public enum GlobalMgrType
{
	DYNPROP_MGR,
	FX_MGR,
	PICK_OBJ_MGR,
	MGR_COUNT
}
