/*
 * Three-way status with Wait as the zero default, then Success or Error.
 */
using UnityEngine;

public enum AllLocationState
{
	Wait,
	Success,
	Error,
};
