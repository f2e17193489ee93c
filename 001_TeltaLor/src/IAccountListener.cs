/*
 * Callbacks for account events: the initialization result, a login success or a failure with its
 * AccountError, a logout with its LobbyPeer, and a group login carrying an int-to-int map.
 */
using System.Collections.Generic;
using uLobby;

public interface IAccountListener
{
	void OnAccountManagerInitialized(bool success);
	void OnAccountLoggedIn(GalvinorAccount player);
	void OnLogInFailed(string pseudo, LobbyPeer user, AccountError error);
	void OnAccountLoggedOut(GalvinorAccount user, LobbyPeer peer);
	void OnLogInGroup(GalvinorAccount user, Dictionary<int,int> connected);
}
