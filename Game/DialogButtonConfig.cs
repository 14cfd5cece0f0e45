/*
 * Serializable enum choosing which dialog buttons show: both, accept, cancel or none.
 */
using System;

[Serializable]
public enum DialogButtonConfig
{
	SHOW_BOTH,
	SHOW_ACCEPT,
	SHOW_CANCEL,
	SHOW_NONE
}
