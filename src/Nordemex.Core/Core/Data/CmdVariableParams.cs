/*
 * Holds name/value pairs in the order they are added, duplicates included. GetStreamSize counts 4
 * bytes for the count, plus each name's length-prefixed UTF-8 size and each value's own size, so
 * it matches the bytes ToStream writes.
 */
using System.IO;
using System.Collections.Generic;

namespace Nordemex.Core.Data
{
    /// <summary>
    /// Named web parameters of a generation request; on the stream: Int32 count, then name and
    /// value of each.
    /// </summary>
    public class CmdVariableParams : IStreamable
    {
        private List<KeyValuePair<string, NetValue>> items = new List<KeyValuePair<string, NetValue>>();

        public void Add(string name, NetValue value) { items.Add(new KeyValuePair<string, NetValue>(name, value)); }

        public int GetStreamSize()
        {
            int size = 4;
            foreach (KeyValuePair<string, NetValue> p in items) size += Serializer.StringSize(p.Key) + p.Value.GetStreamSize();
            return size;
        }

        public bool ToStream(BinaryWriter writer)
        {
            writer.Write(items.Count);
            foreach (KeyValuePair<string, NetValue> p in items)
            {
                Serializer.StringToStream(p.Key, writer);
                p.Value.ToStream(writer);
            }
            return true;
        }

        /// <summary>
        /// Clears the list before reading, so the stream replaces earlier contents. A stream that
        /// ends early throws from Serializer after some pairs are already added.
        /// </summary>
        public bool FromStream(BinaryReader reader)
        {
            int n = reader.ReadInt32();
            items.Clear();
            for (int i = 0; i < n; i++)
            {
                string name = "";
                Serializer.StringFromStream(ref name, reader);
                NetValue value = new NetValue();
                value.FromStream(reader);
                Add(name, value);
            }
            return true;
        }
    }
}
