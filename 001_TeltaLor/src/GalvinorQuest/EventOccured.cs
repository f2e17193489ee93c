/*
 * Bundles an event definition with the display login of the player who caused it and a timestamp.
 * The uLink codec is registered for arrays too, so whole lists of occurrences can be sent, as
 * QuestManager does with eventsOccured.ToArray().
 */
using System;
using uLink;

namespace GalvinorQuest
{
    /// <summary>
    /// Un événement arrivé à un joueur : lequel, quand, et par quel joueur (LoginDisplay).
    /// </summary>
    public class EventOccured
    {
        public Event evenement;
        public string joueurOrigine;
        public DateTime date;

        #region RPC Code
        public static void RegisterEventOccuredCodec()
        {
            BitStreamCodec.AddAndMakeArray<EventOccured>(ReadEventOccured, WriteEventOccured);
        }

        /// <summary>
        /// Nests Event.WriteEvent, so only the fields that writer sends travel. ReadEventOccured
        /// must read in the same order: event, then login, then date.
        /// </summary>
        public static void WriteEventOccured(BitStream stream, object value, params object[] codecOptions)
        {
            EventOccured ev = (EventOccured)value;
            Event.WriteEvent(stream, ev.evenement);
            stream.WriteString(ev.joueurOrigine);
            stream.WriteDateTime(ev.date);
        }

        public static EventOccured ReadEventOccured(BitStream stream, params object[] codecOptions)
        {
            return new EventOccured {
                evenement = Event.ReadEvent(stream),
                joueurOrigine = stream.ReadString(),
                date = stream.ReadDateTime()
            };
        }
        #endregion
    }
}
