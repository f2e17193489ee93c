/*
 * Three-way answer state that defaults to Waiting, with Yes or No after it.
 */
using UnityEngine;

public enum ConversationState
{
	Waiting,
	Yes,
	No
};
