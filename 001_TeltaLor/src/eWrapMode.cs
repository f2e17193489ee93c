/// <summary>
/// Two wrap choices: ONCE, which is the zero default, or LOOP.
/// </summary>
public enum eWrapMode
{
	ONCE,
	LOOP
};
