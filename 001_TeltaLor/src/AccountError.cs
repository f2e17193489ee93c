/*
 * Five outcome codes for an account step; NoError is zero, so it is the default value.
 */
using UnityEngine;

public enum AccountError
{
	NoError,
	Error,
	MultipleConnection,
	Password,
	MultipleConnectionSameMail
};
