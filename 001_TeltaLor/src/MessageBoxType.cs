/*
 * Button layouts for a message box, with NoButton as the zero default.
 */
using UnityEngine;

public enum MessageBoxType
{
	NoButton,
	YesNoButton,
	OkButton
};
