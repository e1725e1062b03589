/*
 * Wraps one text in Serializer's string layout: the Int32 UTF-8 byte count, then the bytes. The
 * size is 4 plus the encoded length, and a null Text is written as empty.
 */
using System.IO;

namespace Nordemex.Core.Data
{
    /// <summary>
    /// One batch message; on the stream: its text.
    /// </summary>
    public class DBatchMessage : IStreamable
    {
        public string Text = "";

        public int GetStreamSize() { return Serializer.StringSize(Text); }

        public bool ToStream(BinaryWriter writer)
        {
            Serializer.StringToStream(Text, writer);
            return true;
        }

        public bool FromStream(BinaryReader reader)
        {
            Serializer.StringFromStream(ref Text, reader);
            return true;
        }
    }
}
