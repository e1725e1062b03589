/*
 * Carries a named tag value with an id, a time and a quality, usable both as a data contract and
 * through the binary IStreamable methods. The binary order is Name, Tag, the NetValue's own
 * stream, the Guid, the time, and the quality as Int32. GetStreamSize adds up the same parts.
 */
using System;
using System.IO;
using System.Runtime.Serialization;

namespace Nordemex.Core.Data
{
    [DataContract()]
    public class WebElement : IStreamable
    {
        [DataMember()]
        public string Name = "";
        [DataMember()]
        public string Tag = "";
        [DataMember()]
        public NetValue Value = new NetValue();
        [DataMember()]
        public Guid id = new Guid();
        [DataMember()]
        public DateTime Time = new DateTime();

        /// <summary>
        /// new Quality() is 0, which is Good, so an element counts as Good until a reader or caller
        /// sets Qt.
        /// </summary>
        [DataMember()]
        public Quality Qt = new Quality();

        public int GetStreamSize()
        {
            return Serializer.StringSize(Name) + Serializer.StringSize(Tag) + Value.GetStreamSize() + Serializer.GuidStreamSize(id) + Serializer.SystemtimeSize() + 4;
        }

        public bool ToStream(System.IO.BinaryWriter writer)
        {
            Serializer.StringToStream(Name, writer);
            Serializer.StringToStream(Tag, writer);
            Value.ToStream(writer);
            Serializer.GuidToStream(id, writer);
            Serializer.SystemtimeToStream(Time, writer);
            writer.Write((int)Qt);
            return true;
        }

        public bool FromStream(System.IO.BinaryReader reader)
        {
            Serializer.StringFromStream(ref Name, reader);
            Serializer.StringFromStream(ref Tag, reader);
            Value.FromStream(reader);
            Serializer.GuidFromStream(ref id, reader);
            Serializer.SystemtimeFromStream(ref Time, reader);
            Qt = (Quality)reader.ReadInt32();
            return true;
        }
    }
}
