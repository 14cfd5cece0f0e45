/*
 * Serializable enum of highlighter states: none, ready, highlight; COUNT equals three.
 */
using System;

[Serializable]
public enum HighlighterState
{
	NONE,
	READY,
	HIGHLIGHT,
	COUNT
}
