/// <summary>
/// Six interactive object kinds, with PorteLegende first at value zero.
/// </summary>
public enum InteractiveObjectType
{
	PorteLegende,
	DetailImage,
	DetailSansImage,
	ChangementZone,
	EvenementSimple,
	AnimPnj
};
