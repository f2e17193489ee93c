using System;
using System.Collections.Generic;
using GalvinorDialogue;
using uLink;

namespace TeltaLor
{
    /// <summary>
    /// Compte d'un joueur (table utilisateur), partagé par le lobby, les serveurs de jeu et le client.
    /// </summary>
    public class PlayerInfo
    {
        public int PlayerId;
        /// <summary>
        /// Login nettoyé (ULinkUtil.CleanString), sert de clé.
        /// </summary>
        public string Name;
        /// <summary>
        /// Login tel que tapé.
        /// </summary>
        public string LoginDisplay;
        public string Email;
        /// <summary>
        /// MD5 du mot de passe salé.
        /// </summary>
        public string Password;
        public string Ip;
        public string Description;
        /// <summary>
        /// -1 : pas de parrain.
        /// </summary>
        public int ParrainId;
        public int Prestige;
        public int Ecus;
        public PlayerClassType Type;
        public PlayerGender Gender;
        public PlayerColor Color;
        public int ChangeClasseNb;

        public bool IsChef;
        /// <summary>
        /// -1 : pas de groupe.
        /// </summary>
        public int GroupId;
        public string GroupeName;
        /// <summary>
        /// Groupe vivant du lobby, jamais envoyé.
        /// </summary>
        public Group Groupe;

        public int Room;
        public bool IsConnected;
        public DateTime LastPartageVote;
        public UnityEngine.Vector3 position;

        public int skin;
        public int hair;
        public int top;
        public int pants;
        public int shoes;

        /// <summary>
        /// Objets possédés, et en parallèle s'ils sont équipés.
        /// </summary>
        public List<int> objects;
        public List<bool> objectsFitted;

        /// <summary>
        /// Ids des événements réalisés.
        /// </summary>
        public List<int> events;
        public List<GalvinorQuest.EventOccured> eventsOccured;
        public List<GalvinorQuest.ActiveQuest> quests;

        /// <summary>
        /// Le nom qu'emploie le lobby pour events.
        /// </summary>
        public List<int> Events
        {
            get { return events; }
        }

        /// <summary>
        /// Constructeur vide
        /// </summary>
        public PlayerInfo()
        {
            ParrainId = -1;
            GroupId = -1;
            GroupeName = string.Empty;
            objects = new List<int>();
            objectsFitted = new List<bool>();
            events = new List<int>();
            eventsOccured = new List<GalvinorQuest.EventOccured>();
            quests = new List<GalvinorQuest.ActiveQuest>();
        }

        /// <summary>
        /// Nouveau compte.
        /// </summary>
        public PlayerInfo(string name, string loginDisplay, string mail, string password, string description,
            PlayerGender gender, PlayerClassType type, int parrainId, PlayerColor color, string ip, int room) : this()
        {
            Name = name;
            LoginDisplay = loginDisplay;
            Email = mail;
            Password = password;
            Description = description;
            Gender = gender;
            Type = type;
            ParrainId = parrainId;
            Color = color;
            Ip = ip;
            Room = room;
        }

        #region Dialogues
        /// <summary>
        /// Le noeud d'entrée par lequel le personnage ouvre la conversation avec ce joueur :
        /// le premier qui convient à sa classe, son genre et ses événements, sinon le premier.
        /// </summary>
        public DialogueNode GetIntroDialogue(GameCharacter c)
        {
            foreach (DialogueNode node in c.Intros)
            {
                if (IsForGender(node) && node.DispoPlayerClasses.Contains(Type)
                    && node.RequiredEvents.TrueForAll(events.Contains) && !events.Contains(node.DeactivateId))
                    return node;
            }
            return c.Intros.Count > 0 ? c.Intros[0] : null;
        }

        /// <summary>
        /// Les questions racines (valeur true) pour le genre du joueur ; Conversation filtre le reste.
        /// </summary>
        public Dictionary<DialogueNode, bool> GetRootsDialogue(GameCharacter c)
        {
            Dictionary<DialogueNode, bool> output = new Dictionary<DialogueNode, bool>();
            foreach (DialogueNode node in c.Roots)
            {
                if (IsForGender(node))
                    output[node] = true;
            }
            return output;
        }

        /// <summary>
        /// Les questions qui suivent n (valeur false) pour le genre du joueur ; Conversation filtre le reste.
        /// </summary>
        public Dictionary<DialogueNode, bool> GetNextDialogue(GameCharacter c, DialogueNode n)
        {
            Dictionary<DialogueNode, bool> output = new Dictionary<DialogueNode, bool>();
            foreach (DialogueNode node in n.Children)
            {
                if (node != null && IsForGender(node))
                    output[node] = false;
            }
            return output;
        }

        private bool IsForGender(DialogueNode node)
        {
            return !(node.OnlyMasc && Gender != PlayerGender.Homme) && !(node.OnlyFem && Gender != PlayerGender.Femme);
        }
        #endregion

        #region RPC Code
        /// <summary>
        /// Enregistre la manière dont PlayerInfo est encodé avec uLink (seul et en tableau).
        /// </summary>
        static PlayerInfo()
        {
            BitStreamCodec.AddAndMakeArray<PlayerInfo>(ReadPlayerInfo, WritePlayerInfo);
        }

        /// <summary>
        /// N'envoie ni le mot de passe, ni le groupe vivant, ni les quêtes (envoyées par InitQuests).
        /// </summary>
        public static void WritePlayerInfo(BitStream stream, object value, params object[] codecOptions)
        {
            PlayerInfo p = (PlayerInfo)value;
            stream.WriteInt32(p.PlayerId);
            stream.WriteString(p.Name);
            stream.WriteString(p.LoginDisplay);
            stream.WriteString(p.Description);
            stream.Write<PlayerClassType>(p.Type);
            stream.Write<PlayerGender>(p.Gender);
            stream.WriteInt32(p.Prestige);
            stream.WriteInt32(p.Ecus);
            stream.WriteBoolean(p.IsChef);
            stream.WriteInt32(p.GroupId);
            stream.WriteString(p.GroupeName);
            stream.WriteInt32(p.Room);
            stream.WriteVector3(p.position);
            stream.WriteInt32(p.skin);
            stream.WriteInt32(p.hair);
            stream.WriteInt32(p.top);
            stream.WriteInt32(p.pants);
            stream.WriteInt32(p.shoes);
            stream.WriteInt32(p.objects.Count);
            for (int i = 0; i < p.objects.Count; i++)
            {
                stream.WriteInt32(p.objects[i]);
                stream.WriteBoolean(p.objectsFitted[i]);
            }
            stream.WriteInt32(p.events.Count);
            for (int i = 0; i < p.events.Count; i++)
                stream.WriteInt32(p.events[i]);
        }

        public static PlayerInfo ReadPlayerInfo(BitStream stream, params object[] codecOptions)
        {
            PlayerInfo p = new PlayerInfo();
            p.PlayerId = stream.ReadInt32();
            p.Name = stream.ReadString();
            p.LoginDisplay = stream.ReadString();
            p.Description = stream.ReadString();
            p.Type = stream.Read<PlayerClassType>();
            p.Gender = stream.Read<PlayerGender>();
            p.Prestige = stream.ReadInt32();
            p.Ecus = stream.ReadInt32();
            p.IsChef = stream.ReadBoolean();
            p.GroupId = stream.ReadInt32();
            p.GroupeName = stream.ReadString();
            p.Room = stream.ReadInt32();
            p.position = stream.ReadVector3();
            p.skin = stream.ReadInt32();
            p.hair = stream.ReadInt32();
            p.top = stream.ReadInt32();
            p.pants = stream.ReadInt32();
            p.shoes = stream.ReadInt32();
            int count = stream.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                p.objects.Add(stream.ReadInt32());
                p.objectsFitted.Add(stream.ReadBoolean());
            }
            count = stream.ReadInt32();
            for (int i = 0; i < count; i++)
                p.events.Add(stream.ReadInt32());
            return p;
        }
        #endregion
    }
}
