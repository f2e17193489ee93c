/*
 * Holds one shared message: the author's id, name and class, its text and time, vote and
 * moderation flags, a vote count, a hide flag and five lists of ints. The uLink codec pair sends
 * the scalar fields in a fixed order, and RegisterCodec must run before a PartageMessage is sent
 * or received. The five lists are never written to the stream, so a message read from the network
 * always arrives with those lists empty.
 */
using System;
using System.Collections.Generic;
using uLink;

namespace GarmeRix
{
    public class PartageMessage
    {

        private int id;
        private int idAuthor;
        private string text;
        private DateTime time;
        /// <summary>
        /// Each list starts as an empty list at construction, so it is never null unless a setter
        /// assigns null.
        /// </summary>
        private List<int> voteList = new List<int>();
        private List<int> spoilerList = new List<int>();
        private List<int> hsList = new List<int>();
        private List<int> spamList = new List<int>();
        private List<int> hcList = new List<int>();
        private bool canModere;
        private int nbVote;
        private bool canVote;
        private TeltaLor.PlayerClassType authorClass;
        private string authorName;
        private bool hide;

        public PartageMessage() { }

        public int Id
        {
            get { return id; }
            set { id = value; }
        }

        public int IdAuthor
        {
            get { return idAuthor; }
            set { idAuthor = value; }
        }

        public string Text
        {
            get { return text; }
            set { text = value; }
        }

        public DateTime Time
        {
            get { return time; }
            set { time = value; }
        }

        public List<int> VoteList
        {
            get { return voteList; }
            set { voteList = value; }
        }

        public List<int> SpoilerList
        {
            get { return spoilerList; }
            set { spoilerList = value; }
        }

        public List<int> HsList
        {
            get { return hsList; }
            set { hsList = value; }
        }
        public List<int> SpamList
        {
            get { return spamList; }
            set { spamList = value; }
        }
        public List<int> HcList
        {
            get { return hcList; }
            set { hcList = value; }
        }

        public bool CanModere
        {
            get { return canModere; }
            set { canModere = value; }
        }

        public int NbVote
        {
            get { return nbVote; }
            set { nbVote = value; }
        }
        public bool CanVote
        {
            get { return canVote; }
            set { canVote = value; }
        }
        public TeltaLor.PlayerClassType AuthorClass
        {
            get { return authorClass; }
            set { authorClass = value; }
        }

        public string AuthorName
        {
            get { return authorName; }
            set { authorName = value; }
        }

        public bool Hide
        {
            get { return hide; }
            set { hide = value; }
        }



        #region Code reseau
        public static void RegisterCodec()
        {
			// Registers ReadPartageMessage and WritePartageMessage with uLink's BitStreamCodec,
			// including the array form. Without this call uLink cannot encode a PartageMessage.
			BitStreamCodec.AddAndMakeArray<PartageMessage>(ReadPartageMessage, WritePartageMessage);
        }

        public static void WritePartageMessage(BitStream stream, object value, 
            params object[] codecOptions)
        {
            PartageMessage partageMessage = (PartageMessage)value;
            // The stream has no field tags, so this order must match ReadPartageMessage exactly.
            // Adding or moving a field on one side only shifts every later read.
            stream.WriteInt32(partageMessage.id);
            stream.WriteInt32(partageMessage.idAuthor);
            stream.WriteString(partageMessage.text);
            stream.WriteDateTime(partageMessage.time);
            stream.WriteBoolean(partageMessage.canModere);
            stream.WriteBoolean(partageMessage.canVote);
            stream.WriteInt32(partageMessage.nbVote);
            // The class enum goes through the generic Write<T>, so the reader must use Read<T>
            // with the same enum type.
            stream.Write<TeltaLor.PlayerClassType>(partageMessage.authorClass);
            stream.WriteString(partageMessage.authorName);

            stream.WriteBoolean(partageMessage.hide);
        }

        public static PartageMessage ReadPartageMessage(BitStream stream, params object[] codecOptions)
        {
            // The parameterless constructor leaves the five lists empty. Nothing below fills them,
            // because the writer never sends them.
            PartageMessage partageMessage = new PartageMessage();
            partageMessage.id = stream.ReadInt32();
            partageMessage.idAuthor = stream.ReadInt32();
            partageMessage.text = stream.ReadString();
            partageMessage.time = stream.ReadDateTime();
            partageMessage.canModere = stream.ReadBoolean();
            partageMessage.canVote = stream.ReadBoolean();
            partageMessage.nbVote = stream.ReadInt32();
            partageMessage.authorClass = stream.Read<TeltaLor.PlayerClassType>();
            partageMessage.authorName = stream.ReadString();

            // hide is the last field on both sides; any new field must be appended after it in
            // both methods.
            partageMessage.hide = stream.ReadBoolean();


            return partageMessage;
        }
        #endregion
    }
}
