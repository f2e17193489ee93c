/*
 * Keeps one player's lobby-side session around a PlayerInfo: the connected peer, current room,
 * pending group requests and a list of other accounts. Connect and Deconnect always set the
 * connection flag and the peer together. The two "running" flags are stored on the player's group
 * when there is one, so every member of that group reads and writes the same value.
 */
using System.Collections;
using System.Collections.Generic;
using TeltaLor;
using uLobby;

public class GalvinorAccount {
	public LobbyPeer peerOnLobby;
	public RoomLobby currentRoom;
	public ArrayList groupRequests;

	public PlayerInfo player;
	public List<GalvinorAccount> filleuls;

	public bool connectedOnLobby;
	public string roomEntrance;

	public bool updatedMajorEventList;
	public List<int> majorEventList;

	private bool isMajorEventRunning;
	private bool isGroupActionRunning;

	/// <summary>
	/// While the player has a group, only the group's flag is used; once Groupe is null again, the
	/// getter falls back to whatever this private field last held.
	/// </summary>
	public bool IsMajorEventRunning {
		get {
			if (player.Groupe == null)
				return isMajorEventRunning;
			return player.Groupe.isMajorEventRunning;
		}
		set {
			if (player.Groupe == null) {
				isMajorEventRunning = value;
				return;
			}
			player.Groupe.isMajorEventRunning = value;
		}
	}

	public bool IsGroupActionRunning {
		get {
			if (player.Groupe == null)
				return isGroupActionRunning;
			return player.Groupe.isGroupActionRunning;
		}
		set {
			if (player.Groupe == null) {
				isGroupActionRunning = value;
				return;
			}
			player.Groupe.isGroupActionRunning = value;
		}
	}

	/// <summary>
	/// groupRequests starts with room for 5 entries but grows as needed.
	/// </summary>
	public GalvinorAccount(PlayerInfo player, string roomEntrance = "start") {
		groupRequests = new ArrayList(5);
		this.player = player;
		connectedOnLobby = false;
		this.roomEntrance = roomEntrance;
		filleuls = new List<GalvinorAccount>();
		majorEventList = new List<int>();
	}

	/// <summary>
	/// room.roomLevel must be set, because its LevelID is copied into the player info.
	/// </summary>
	public void SetRoom(RoomLobby room) {
		currentRoom = room;
		player.Room = room.roomLevel.LevelID;
	}

	/// <summary>
	/// Stores the caller's list itself, so later Add and Remove calls change that same list.
	/// </summary>
	public void SetGroupRequest(ArrayList groupRequests) {
		this.groupRequests = groupRequests;
	}

	public bool IsConnected() {
		return connectedOnLobby;
	}

	public void Connect(LobbyPeer peer) {
		connectedOnLobby = true;
		peerOnLobby = peer;
	}

	public void Deconnect() {
		connectedOnLobby = false;
		peerOnLobby = null;
	}

	public void AddGroupRequest(string groupId) {
		groupRequests.Add(groupId);
	}

	public void RemoveGroupRequest(string groupId) {
		groupRequests.Remove(groupId);
	}

	public override int GetHashCode() {
		return base.GetHashCode();
	}
}
