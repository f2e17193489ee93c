/// <summary>
/// Seven lobby states; ConnectingToLobby is zero, so it is the default.
/// </summary>
public enum LobbyState{
	ConnectingToLobby,
	Disconnected, 
	LogIn,
	Register,
	Game,
	LogInError,
	LoggingIn
}
