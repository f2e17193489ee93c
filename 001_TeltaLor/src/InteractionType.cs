/// <summary>
/// Four interaction kinds, with PNJ as the zero default value.
/// </summary>
public enum InteractionType{
	PNJ,
	Legend,
	Detail,
	Zone
};
