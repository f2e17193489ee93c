using System;
using System.Collections.Generic;
using System.Linq;
using uLink;

/// <summary>
/// Cette classe contient des informations sur des niveaux definis dans la base de donnees.
/// </summary>
[Serializable()]
public class GalvinorLocation {
	private int levelID;
	private string gameInstance; //the link between the leveld and the game instance, feel free to change it.
	private RoomType type;
	private int maxPlayers;
	private List<RoomLobby> instances;
	private int mdl;
	private int trigger;

	public string[] name;
	public string[] monument;

	/// <summary>
	/// Constructeur idle.
	/// </summary>
	public GalvinorLocation() {
		instances = new List<RoomLobby>(20); //generousely assume that less than 20 position per level won't be hit. (stats!!!!)
		name = new string[2];
		monument = new string[2];
	}

	/// <summary>
	/// Constructeur.
	/// </summary>
	/// <param name="levelID">ID du level tel qu'il est enregistre dans SQL.</param>
	/// <param name="gameInstance">Instance de jeu sur laquelle le level se trouve. Par exemple s0_server pour Disc</param>
	/// <param name="type">Type de level (RoomType).</param>
	/// <param name="maxPlayers">Nombre maximal de joueurs.</param>
	public GalvinorLocation(int levelID, string gameInstance, RoomType type, int maxPlayers) {
		this.levelID = levelID;
		this.gameInstance = gameInstance;
		this.type = type;
		this.maxPlayers = maxPlayers;
		this.instances = new List<RoomLobby>(20); //generousely assume that less than 20 position per level won't be hit. (stats!!!!)
	}

	public int LevelID { get { return levelID; } set { levelID = value; } }
	public int Trigger { get { return trigger; } set { trigger = value; } }
	public string GameInstance { get { return gameInstance; } set { gameInstance = value; } }
	public int MaxPlayers { get { return maxPlayers; } set { maxPlayers = value; } }
	public List<RoomLobby> Instances { get { return instances; } set { instances = value; } }
	public RoomType Type { get { return type; } set { type = value; } }
	public int Mdl { get { return mdl; } set { mdl = value; } }

	#region Network-Oriented Code

	/// <summary>
	/// Enregistre un GalvinorLocation. Va permettre de ne plus devoir serialiser les GalvinorLocation en tant que DataStrucure,
	/// mais de le serialiser comme un type defini par ULink.
	/// </summary>
	public static void RegisterGalvinorLocCodec() {
        BitStreamCodec.AddAndMakeArray<GalvinorLocation>(ReadGalvinorLoc, WriteGalvinorLoc);
	}

	/// <summary>
	/// Ecrit un GalvinorLocation sur un flux de donnees pour le reseau
	/// </summary>
	/// <param name="stream">DataStructure reseau</param>
	/// <param name="value">GalvinorLocation</param>
	/// <param name="codecOptions"></param>
	public static void WriteGalvinorLoc(BitStream stream, object value, params object[] codecOptions) {
        GalvinorLocation loc = (GalvinorLocation)value;

        stream.WriteInt32(loc.levelID);

		stream.WriteInt32(loc.mdl);

		stream.WriteString(loc.name[0]);
		stream.WriteString(loc.name[1]);
		stream.WriteString(loc.monument[0]);
		stream.WriteString(loc.monument[1]);

        //connectedUsers are sent localy by the server, shouldn't be sent over the network.
	}

	/// <summary>
	/// Lis un GalvinorLocation depuis un flux de donnees reseau
	/// </summary>
	/// <param name="stream">DataStructure reseau</param>
	/// <param name="codecOptions"></param>
	/// <returns>GalvinorLocation</returns>
    public static GalvinorLocation ReadGalvinorLoc(BitStream stream, params object[] codecOptions) {
        GalvinorLocation loc = new GalvinorLocation();
        loc.levelID = stream.ReadInt32();

		loc.mdl = stream.ReadInt32();
		loc.name[0] = stream.ReadString();
		loc.name[1] = stream.ReadString();
		loc.monument[0] = stream.ReadString();
		loc.monument[1] = stream.ReadString();
        return loc;
	}

	/// <summary>
	/// Compute the game instance name from the level id
	/// </summary>
	/// <param name="levelID">Level id</param>
	/// <returns></returns>
    public static string ComputeGameInstanceName(int levelID) {
		return "s" + levelID + "_server";
	}

	/// <summary>
	/// Compute and store oneself game instance name from current level id.
	/// </summary>
    public void GenerateGameInstanceName() {
		this.gameInstance = ComputeGameInstanceName(this.levelID);
	}

	/// <summary>
	/// A player will be able to get when people form the same group are joining other instances.
	/// </summary>
	/// <param name="player"></param>
	/// <returns>Dictionary(roomLobby -&gt; playerId)</returns>
    public Dictionary<RoomLobby, int> GetGroupMembersOnInstances(TeltaLor.PlayerInfo player, RoomLobby room) {
        Dictionary<RoomLobby, int> members = new Dictionary<RoomLobby,int>();

		foreach (RoomLobby instance in instances) {
			List<GalvinorAccount> accounts = instance.connectedPlayers;
			for (int i = 0; i < accounts.Count; ++i) {
				TeltaLor.PlayerInfo connectedPlayer = accounts[i].player;

				if (player.PlayerId != connectedPlayer.PlayerId //not the same player
					&& player.GroupId == connectedPlayer.GroupId //same group
					&& room.instance.id != instance.instance.id) { //not the same instance
					members[instance] = connectedPlayer.PlayerId;
				}
			}
		}

		return members;
	}

	#endregion
}
