/*
 * Lists four states for reporting how an AI search stands.
 */
using UnityEngine;

public enum AiSearchState
{
	NoTarget,
	Searching,
	Success,
	Failure
}
