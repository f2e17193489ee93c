/*
 * Tracks one running game instance: the lobby peer of its server, its location, and three parallel
 * lists of accounts, player names and lobby peers that AddPlayer and RemovePlayer change together,
 * one entry per call.
 */
using UnityEngine;
using uLobby;
using System.Collections.Generic;


public class RoomLobby{

    public GalvinorLocation roomLevel;

    public List<string> listPlayers;//POur la liste des connectés pour le client

    public uZone.GameInstance instance;

    public List<GalvinorAccount> connectedPlayers;

    public List<LobbyPeer> peers;
    public LobbyPeer server;

    private int nbPlayers;

    public RoomLobby(LobbyPeer server, GalvinorLocation roomLevel,uZone.GameInstance instance)
    {
        connectedPlayers = new List<GalvinorAccount>();
        listPlayers = new List<string>();
        peers = new List<LobbyPeer>();
        nbPlayers = 0;
        this.roomLevel = roomLevel;
        this.server = server;
        this.instance = instance;
    }

    public int NbPlayers
    {
        get
        {
            // The count comes from connectedPlayers, not from the private nbPlayers counter.
            return connectedPlayers.Count;
        }
    }

    public void AddPlayer(GalvinorAccount user)
    {
        connectedPlayers.Add(user);
        listPlayers.Add(user.player.Name);
        peers.Add(user.peerOnLobby);
        nbPlayers++;
    }

    public void RemovePlayer(GalvinorAccount user)
    {
        connectedPlayers.Remove(user);
        listPlayers.Remove(user.player.Name);
        peers.Remove(user.peerOnLobby);
        nbPlayers--;
    }

    public List<LobbyPeer> GetUserPeers()
    {
        // Returns the live list itself, so any change a caller makes alters this room's peers.
        return this.peers;
    }
}
