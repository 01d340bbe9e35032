/*
 * Enum naming three prefab kinds: normal, repeat and ifelse.
 */
using UnityEngine;

public enum prefabType {
	normal,
	repeat,
	ifelse
}
