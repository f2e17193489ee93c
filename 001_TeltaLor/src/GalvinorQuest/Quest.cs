/*
 * Holds one quest definition with a bilingual name and description, plus its uLink codec. Only the
 * display fields are serialized, so a quest read on the client keeps default values for type,
 * availability flags and event links.
 */
using uLink;

namespace GalvinorQuest
{
    /// <summary>
    /// Définition d'une quête (table quete). Les textes ont deux cases : français puis anglais.
    /// </summary>
    public class Quest
    {
        public int id;
        public string[] name;
        public string[] description;
        public QuestType type;
        /// <summary>
        /// QuestManager.AddQuest indexes these four flags as an array by player class, in
        /// Aventurier, Erudit, Reporter, Techno order.
        /// </summary>
        public bool dispoAventurier;
        public bool dispoErudit;
        public bool dispoReporter;
        public bool dispoTechno;
        public int rewardedEcus;
        public int rewardedPrestige;
        /// <summary>
        /// A value of -1 means QuestManager.StartQuests offers the quest at start; otherwise the
        /// quest opens when this event is given to the player.
        /// </summary>
        public int requiredEvent;
        /// <summary>
        /// Receiving this event ends an ongoing quest, and ending a quest also gives this event to
        /// the player.
        /// </summary>
        public int goalEvent;
        public int requiredPrestige;
        public int requiredGroupSize;

        /// <summary>
        /// Both text arrays start with two empty entries so that ReadQuest can assign slots 0 and 1
        /// directly.
        /// </summary>
        public Quest()
        {
            name = new string[] { string.Empty, string.Empty };
            description = new string[] { string.Empty, string.Empty };
        }

        #region RPC Code
        public static void RegisterQuestCodec()
        {
            BitStreamCodec.Add<Quest>(ReadQuest, WriteQuest);
        }

        /// <summary>
        /// N'envoie que ce que le client affiche.
        /// </summary>
        public static void WriteQuest(BitStream stream, object value, params object[] codecOptions)
        {
            Quest quest = (Quest)value;
            stream.WriteInt32(quest.id);
            stream.WriteString(quest.name[0]);
            stream.WriteString(quest.name[1]);
            stream.WriteString(quest.description[0]);
            stream.WriteString(quest.description[1]);
            stream.WriteInt32(quest.rewardedEcus);
            stream.WriteInt32(quest.rewardedPrestige);
            stream.WriteInt32(quest.requiredPrestige);
            stream.WriteInt32(quest.requiredGroupSize);
        }

        /// <summary>
        /// Reads the fields in exactly WriteQuest's order, so any change to one must be mirrored in
        /// the other.
        /// </summary>
        public static Quest ReadQuest(BitStream stream, params object[] codecOptions)
        {
            Quest quest = new Quest();
            quest.id = stream.ReadInt32();
            quest.name[0] = stream.ReadString();
            quest.name[1] = stream.ReadString();
            quest.description[0] = stream.ReadString();
            quest.description[1] = stream.ReadString();
            quest.rewardedEcus = stream.ReadInt32();
            quest.rewardedPrestige = stream.ReadInt32();
            quest.requiredPrestige = stream.ReadInt32();
            quest.requiredGroupSize = stream.ReadInt32();
            return quest;
        }
        #endregion
    }
}
