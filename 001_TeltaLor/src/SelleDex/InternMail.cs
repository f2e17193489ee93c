/*
 * Carries one internal mail: id, read flag, source, destination, linked group, subject, body and
 * date. The static constructor registers the uLink read/write pair the first time the type is
 * used, so no explicit registration call exists.
 */
using System;
using uLink;

namespace SelleDex {
    public class InternMail {
        public int id;
        public bool read;
        public string source;
        public string destination;
        public int groupLinked;
        public string mailObject;
        public string mailText;
        public DateTime date;

		public InternMail () {
			// -1 in id and groupLinked marks an unsaved mail and a mail linked to no group.
			id = -1;
			groupLinked = -1;
		}

		static InternMail(){
			BitStreamCodec.Add<InternMail>(ReadInternMail, WriteInternMail);
		}

		public static void WriteInternMail(BitStream stream, object value, params object[] codecOptions){
			InternMail mail = (InternMail)value;

			stream.WriteInt32(mail.id);
			stream.WriteBoolean(mail.read);
			stream.WriteString(mail.source);
			stream.WriteString(mail.destination);
			stream.WriteInt32(mail.groupLinked);
			stream.WriteString(mail.mailObject);
			stream.WriteString(mail.mailText);
			stream.WriteDateTime(mail.date);
		}

		public static InternMail ReadInternMail(BitStream stream, params object[] codecOptions){
			// The initializer reads fields in the same order WriteInternMail writes them.
			return new InternMail {
				id = stream.ReadInt32(),
				read = stream.ReadBoolean(),
				source = stream.ReadString(),
				destination = stream.ReadString(),
				groupLinked = stream.ReadInt32(),
				mailObject = stream.ReadString(),
				mailText = stream.ReadString(),
				date = stream.ReadDateTime()
			};
		}
	}
}
