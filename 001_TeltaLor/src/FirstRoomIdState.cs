/// <summary>
/// Status with Wait as the zero default, then Success or Error.
/// </summary>
public enum FirstRoomIdState
{
	Wait,
	Success,
	Error,
};
