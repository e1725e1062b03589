/*
 * Serializes a browse entry made of a name, an address and a hierarchy kind in binary form.
 * ToStream and FromStream pass both strings through Serializer on the MemoryStream underlying the
 * writer or reader, then handle the hierarchy kind as an Int32, in the same order.
 */
using System;
using System.IO;

namespace Nordemex.Core.Data
{
    public class BrowseItem : IStreamable
    {
        public enum HierarchyType { Item = 1, Branch = 2, BranchItem = 3 };

        public HierarchyType HType
        {
            get { return hierarchyType; }
            set { hierarchyType = value; }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public string Address
        {
            get { return address; }
            set { address = value; }
        }

        private string address;
        private string name;
        /// <summary>
        /// Entries stay leaf items until a caller sets HType.
        /// </summary>
        private HierarchyType hierarchyType = HierarchyType.Item;

        public int GetStreamSize()
        {
            int size = 4; //nItemType serialized as Int32
            size += Serializer.StringSize(name);
            size += Serializer.StringSize(address);
            return size;
        }

        public bool ToStream(BinaryWriter writer)
        {
            Serializer.StringToStream(name, writer.BaseStream as MemoryStream);
            Serializer.StringToStream(address, writer.BaseStream as MemoryStream);
            // This value is written after both strings, and FromStream reads it from that same
            // position, so moving this line breaks round trips.
            writer.Write((int)(this.hierarchyType));
            return true;
        }

        public bool FromStream(BinaryReader reader)
        {
            Serializer.StringFromStream(ref name, reader.BaseStream as MemoryStream);
            Serializer.StringFromStream(ref address, reader.BaseStream as MemoryStream);
            hierarchyType = (HierarchyType)reader.ReadInt32();
            return true;
        }
    }
}
