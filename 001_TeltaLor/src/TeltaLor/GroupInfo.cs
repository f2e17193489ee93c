/*
 * GroupInfo is the group summary sent over uLink. Its four member slots are indexed by
 * PlayerClassType, and an empty string marks a free slot. Group is the server-side form: it keeps
 * GalvinorAccount references in the same four slots, a GroupInfo in data, and invitation lists.
 * Both creating constructors put the creator in the slot matching their class and make that class
 * the chef. RegisterGroupInfoCodec must run before GroupInfo travels over the network.
 */
using System;
using System.Collections.Generic;
using uLink;

namespace TeltaLor
{
    public class GroupInfo
    {
        /// <summary>
        /// Constructeur vide
        /// </summary>
        public GroupInfo()
        {
            // id -1 means no stored group. All four slots start as string.Empty, which GetCount
            // and IsFreePlace read as free, so an empty group counts 0.
            id = -1;
            listMembres = new string[] { string.Empty, string.Empty, string.Empty, string.Empty };
            listDemandes = new List<string>();
            listLog = new List<string>();
        }

        public GroupInfo(int id, string nom, string description, GalvinorAccount account)
        {
            this.id = id;
            name = nom;
            this.description = description;
            // The creator's class serves as both the chef value and the slot index. If the
            // creator's Type casts to 2, then chef is that type and listMembres[2] holds their
            // LoginDisplay. The group prestige starts as the creator's prestige.
            this.chef = account.player.Type;
            listMembres = new string[] { string.Empty, string.Empty, string.Empty, string.Empty };
            listMembres[(int)account.player.Type] = account.player.LoginDisplay;
            listDemandes = new List<string>();
            listLog = new List<string>();
            prestige = account.player.Prestige;
        }

        /// <summary>
        /// Nombre de membre dans le groupe.
        /// </summary>
        /// <returns>Un entier >= 0</returns>
        public int GetCount()
        {
            // Counts slots that are not string.Empty. For slots {"a", "", "b", ""} the result is
            // 2. A null slot is counted, since null != string.Empty.
            int toReturn = 0;
            if (listMembres[0] != string.Empty) toReturn++;
            if (listMembres[1] != string.Empty) toReturn++;
            if (listMembres[2] != string.Empty) toReturn++;
            if (listMembres[3] != string.Empty) toReturn++;
            return toReturn;
        }

        public int id;
        public string name;
        public string description;
        public int prestige;
        public int acte; //Cache de Eden2 (savoir où ils en sont dans le jeu)
        public int chapitre;//Cache de Eden2
        public PlayerClassType chef;
        public string[] listMembres;
        public List<string> listDemandes;
        public List<string> listLog;

        /// <summary>
        /// Indique si il y a une place pour le type de personnage voulu dans le groupe.
        /// </summary>
        /// <param name="type">Le type recherché.</param>
        /// <returns>True si il y a une place, false sinon.</returns>
        public bool IsFreePlace(PlayerClassType type)
        {
            // The class's int value must fall in 0..3, or the array index throws.
            return listMembres[(int)type] == string.Empty;
        }

        #region RPC Code
        /// <summary>
        /// Enregistre la manière dont GroupInfo est decode avec uLink
        /// </summary>
        public static void RegisterGroupInfoCodec()
        {
            BitStreamCodec.AddAndMakeArray<GroupInfo>(ReadGroupInfo, WriteGroupInfo);
        }

        /// <summary>
        /// Envoi le GroupInfo sur le reseau avec l'encodage uLink
        /// </summary>
        public static void WriteGroupInfo(BitStream stream, object value, 
            params object[] codecOptions)
        {
            GroupInfo group = (GroupInfo)value;
            // This order must match ReadGroupInfo. listLog is not written, so a received GroupInfo
            // has an empty log.
            stream.WriteInt32(group.id);
            stream.WriteString(group.name);
            stream.WriteString(group.description);
            stream.WriteInt32(group.prestige);
			stream.WriteInt32(group.acte);
			stream.WriteInt32(group.chapitre);
            stream.Write<PlayerClassType>(group.chef);
            stream.WriteString(group.listMembres[0]);
            stream.WriteString(group.listMembres[1]);
            stream.WriteString(group.listMembres[2]);
            stream.WriteString(group.listMembres[3]);
            // listDemandes goes through the ULinkUtil helper, and the reader passes an existing
            // list for it to fill.
            ULinkUtil.WriteStringListToStream(group.listDemandes, stream);
        }

        public static GroupInfo ReadGroupInfo(BitStream stream, params object[] codecOptions)
        {
            // The parameterless constructor provides the four-slot array and the empty lists that
            // the reads below fill.
            GroupInfo group = new GroupInfo();
            group.id = stream.ReadInt32();
            group.name = stream.ReadString();
            group.description = stream.ReadString();
            group.prestige = stream.ReadInt32();
            group.acte = stream.ReadInt32();
            group.chapitre = stream.ReadInt32();
            group.chef = stream.Read<PlayerClassType>();
            group.listMembres[0] = stream.ReadString();
            group.listMembres[1] = stream.ReadString();
            group.listMembres[2] = stream.ReadString();
            group.listMembres[3] = stream.ReadString();
            // group.listDemandes was allocated by the constructor above; the helper fills it in
            // place.
            ULinkUtil.ReadStringListFromStream(group.listDemandes, stream);
            return group;
        }
        #endregion
    }

    /// <summary>
    /// Donnees sur le groupe
    /// </summary>
    public class Group
    {
        /// <summary>
        /// Four account slots, indexed by PlayerClassType as in GroupInfo.listMembres; null marks a
        /// free slot.
        /// </summary>
        public GalvinorAccount[] membres;
        public PlayerClassType chef;
        public GroupInfo data;
        public DateTime derniereExclusion;
        public List<PlayerInfo> invitationRequests;
        public List<int> invitationRequestsID;
        public int nbMembers;
        public bool isMajorEventRunning;
        public bool isGroupActionRunning;

        /// <summary>
        /// Constructeur vide
        /// </summary>
        public Group()
        {
            invitationRequests = new List<PlayerInfo>();
            invitationRequestsID = new List<int>();
            data = new GroupInfo();
            membres = new GalvinorAccount[4];
            for (int i = 0; i < 4; i++)
                membres[i] = null;
        }

        public Group(int id, string nom, string description, GalvinorAccount account)
        {
            invitationRequests = new List<PlayerInfo>();
            invitationRequestsID = new List<int>();
            // data builds its own member list and chef from the same account, so both views start
            // consistent.
            this.data = new GroupInfo(id, nom, description, account);
            membres = new GalvinorAccount[4];
            for (int i = 0; i < 4; i++)
            {
                // Only the creator's class slot gets the account; the other three stay null.
                if (i == (int)account.player.Type)
                    membres[i] = account;
                else
                    membres[i] = null;
            }
            chef = account.player.Type;
        }

        /// <summary>
        /// Renvoie la liste des peers connectés du groupe.
        /// </summary>
        /// <returns>Liste de LobbyPeer</returns>
        public List<uLobby.LobbyPeer> GetUserPeers()
        {
            // Empty slots and accounts whose IsConnected() is false are skipped, so the list holds
            // 0 to 4 lobby peers.
            List<uLobby.LobbyPeer> peers = new List<uLobby.LobbyPeer>();
            for (int i = 0; i < 4; ++i)
            {
                if (membres[i] != null && membres[i].IsConnected())
                    peers.Add(membres[i].peerOnLobby);
            }
            return peers;
        }
    }
}
