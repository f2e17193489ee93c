using uLink;

namespace GalvinorQuest
{
    /// <summary>
    /// Une quête d'un joueur et son état.
    /// </summary>
    public class ActiveQuest
    {
        public Quest quete;
        public QuestState etat;
        /// <summary>
        /// Le joueur n'a pas encore vu la fenêtre de nouvelle quête / de fin de quête.
        /// </summary>
        public bool active;
        /// <summary>
        /// Visible dans la liste des quêtes.
        /// </summary>
        public bool show;

        #region RPC Code
        public static void RegisterActiveQuestCodec()
        {
            BitStreamCodec.AddAndMakeArray<ActiveQuest>(ReadActiveQuest, WriteActiveQuest);
        }

        public static void WriteActiveQuest(BitStream stream, object value, params object[] codecOptions)
        {
            ActiveQuest quest = (ActiveQuest)value;
            Quest.WriteQuest(stream, quest.quete);
            stream.Write<QuestState>(quest.etat);
            stream.WriteBoolean(quest.active);
            stream.WriteBoolean(quest.show);
        }

        public static ActiveQuest ReadActiveQuest(BitStream stream, params object[] codecOptions)
        {
            return new ActiveQuest {
                quete = Quest.ReadQuest(stream),
                etat = stream.Read<QuestState>(),
                active = stream.ReadBoolean(),
                show = stream.ReadBoolean()
            };
        }
        #endregion
    }
}
