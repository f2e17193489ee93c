/// <summary>
/// Two orientation choices, with NODE at zero and TANGENT at one.
/// </summary>
public enum eOrientationMode
{ 
	NODE,
	TANGENT
};
