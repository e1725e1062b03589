using System.IO;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Nordemex.Core.Data
{
    /// <summary>
    /// Value of a web element: a type, a string value and, for arrays, the element values. On the
    /// stream: Int32 ValueType, StrVal, Int32 count and the elements.
    /// </summary>
    [DataContract()]
    public class NetValue : IStreamable
    {
        [DataMember()]
        public ValueType ValueType = ValueType.Empty;
        [DataMember()]
        public string StrVal = "";
        [DataMember()]
        private List<NetValue> array = new List<NetValue>();

        public NetValue()
        {
        }

        public NetValue(string value)
        {
            ValueType = ValueType.String;
            StrVal = value;
        }

        /// <summary>
        /// The live list of array elements (not a copy), so callers can add to it.
        /// </summary>
        public List<NetValue> ToArray() { return array ?? (array = new List<NetValue>()); }

        public int GetStreamSize()
        {
            int size = 4 + Serializer.StringSize(StrVal) + 4;
            foreach (NetValue v in ToArray()) size += v.GetStreamSize();
            return size;
        }

        public bool ToStream(BinaryWriter writer)
        {
            writer.Write((int)ValueType);
            Serializer.StringToStream(StrVal, writer);
            writer.Write(ToArray().Count);
            foreach (NetValue v in array) v.ToStream(writer);
            return true;
        }

        public bool FromStream(BinaryReader reader)
        {
            ValueType = (ValueType)reader.ReadInt32();
            Serializer.StringFromStream(ref StrVal, reader);
            int n = reader.ReadInt32();
            ToArray().Clear();
            for (int i = 0; i < n; i++)
            {
                NetValue v = new NetValue();
                v.FromStream(reader);
                array.Add(v);
            }
            return true;
        }
    }
}
