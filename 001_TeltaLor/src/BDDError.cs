/*
 * Result codes where Success is value three, so the zero default is Password.
 */
using UnityEngine;

public enum BDDError{
	Password,
	Pseudo,
	Unknown,
	Success,
	MultipleConnectionSameMail,
	MultipleConnection
};
