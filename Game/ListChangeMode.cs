/*
 * Serializable enum of five list change modes, numbered zero to four in order.
 */
using UnityEngine;
using System;



[Serializable]
public enum ListChangeMode
{
	NO_CHANGE,
	RANDOM,
	RANDOM_FROM_LIST,
	SEQUENCE,
	SEQUENCE_LOOP
}
