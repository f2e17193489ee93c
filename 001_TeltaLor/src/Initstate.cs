/// <summary>
/// Six init stages, where players and groups each have an OK and an Error variant.
/// </summary>
public enum Initstate
{
	Start,
	AllPlayersOK,
	AllPlayersError,
	AllGroupsOK,
	AllGroupsError,
	EndInit
};
