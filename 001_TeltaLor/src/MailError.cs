/*
 * Mail outcome codes; MailSent is zero, so the default value reads as sent.
 */
using UnityEngine;

public enum MailError
{
	MailSent,
	WrongUser,
	TooManyDest,
	Unknown
};
