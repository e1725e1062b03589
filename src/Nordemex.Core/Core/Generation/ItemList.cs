/*
 * One data source's items: its type as an Int32, its name, and a count-prefixed list of strings,
 * read back in the same order. Items is a public live list, so whatever it holds when ToStream
 * runs is sent.
 */
using System.IO;
using System.Collections.Generic;
using Nordemex.Core.Data;

namespace Nordemex.Core.Generation
{
    /// <summary>
    /// Items of one data source for a generation request; on the stream: Int32 DsType, DsName,
    /// Int32 count and the item strings.
    /// </summary>
    public class ItemList : IStreamable
    {
        public List<string> Items = new List<string>();
        public DataSourceType DsType = DataSourceType.Invalid;
        public string DsName = "";

        /// <summary>
        /// Example: DsName "ab" (4+2) and items "x" and "yz" (5 and 6) give 4+6+4+5+6 = 25.
        /// </summary>
        public int GetStreamSize()
        {
            int size = 4 + Serializer.StringSize(DsName) + 4;
            foreach (string item in Items) size += Serializer.StringSize(item);
            return size;
        }

        public bool ToStream(BinaryWriter writer)
        {
            writer.Write((int)DsType);
            Serializer.StringToStream(DsName, writer);
            writer.Write(Items.Count);
            foreach (string item in Items) Serializer.StringToStream(item, writer);
            return true;
        }

        /// <summary>
        /// Any Int32 is cast to DataSourceType without a check. Items is cleared first, so the
        /// stream replaces earlier contents.
        /// </summary>
        public bool FromStream(BinaryReader reader)
        {
            DsType = (DataSourceType)reader.ReadInt32();
            Serializer.StringFromStream(ref DsName, reader);
            int n = reader.ReadInt32();
            Items.Clear();
            for (int i = 0; i < n; i++)
            {
                string item = "";
                Serializer.StringFromStream(ref item, reader);
                Items.Add(item);
            }
            return true;
        }
    }
}
