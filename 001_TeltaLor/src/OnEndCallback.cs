/*
 * Parameterless void delegate type; any method with a matching signature can be passed as one.
 */
using UnityEngine;

public delegate void OnEndCallback();
