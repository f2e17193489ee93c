/// <summary>
/// Nine group outcome codes; AlreadyInGroup is value zero, so it is the default.
/// </summary>
public enum GroupError{
	AlreadyInGroup,
	GroupAlreadyExists,
	GroupCreated,
	JoinedGroup,
	OtherAlreadyInGroup,
	NoFreePlaceIngroup,
	TargetPlayerNotOnline,
	QuitNoGroup,
	QuitGroup
};
