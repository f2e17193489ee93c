using uLink;

namespace GalvinorQuest
{
    /// <summary>
    /// Définition d'un événement (table evenement). Les textes ont deux cases : français puis anglais.
    /// </summary>
    public class Event
    {
        public int id;
        public string[] name;
        public string[] description;
        public EventType type;
        public int parametreInt;
        /// <summary>
        /// Méthode envoyée par SendMessage aux PNJ du client (type Animation).
        /// </summary>
        public string animation;

        public Event()
        {
            name = new string[] { string.Empty, string.Empty };
            description = new string[] { string.Empty, string.Empty };
        }

        #region RPC Code
        public static void RegisterEventCodec()
        {
            BitStreamCodec.Add<Event>(ReadEvent, WriteEvent);
        }

        /// <summary>
        /// N'envoie que ce que le client lit.
        /// </summary>
        public static void WriteEvent(BitStream stream, object value, params object[] codecOptions)
        {
            Event ev = (Event)value;
            stream.WriteInt32(ev.id);
            stream.WriteString(ev.description[0]);
            stream.WriteString(ev.description[1]);
            stream.Write<EventType>(ev.type);
            stream.WriteString(ev.animation);
        }

        public static Event ReadEvent(BitStream stream, params object[] codecOptions)
        {
            Event ev = new Event();
            ev.id = stream.ReadInt32();
            ev.description[0] = stream.ReadString();
            ev.description[1] = stream.ReadString();
            ev.type = stream.Read<EventType>();
            ev.animation = stream.ReadString();
            return ev;
        }
        #endregion
    }
}
