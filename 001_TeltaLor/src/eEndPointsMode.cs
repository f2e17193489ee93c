/// <summary>
/// Three endpoint modes: AUTO as the zero default, then AUTOCLOSED and EXPLICIT.
/// </summary>
public enum eEndPointsMode{
	AUTO,
	AUTOCLOSED,
	EXPLICIT
}
