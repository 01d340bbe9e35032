/*
 * Enum of five run states, from isRunning through success.
 */
using UnityEngine;

public enum RunStateType
{
	isRunning,
	isReady,
	shouldClear,
	reset,
	success,
}
