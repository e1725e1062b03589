/*
 * Requests a list of items from a data source, identified by its type, history type, name and an
 * address, with a flag for flat browsing. The wire layout is two ints (data source type, then
 * history type), then the flat-browse bool, then the name and address strings. GetStreamSize,
 * ToStream and FromStream all follow that order.
 */
using System;
using System.Text; // for UTF8Encoding
using System.IO;
using Nordemex.Core.Data;

namespace Nordemex.RemoteCommand
{
    public class CmdGetItemList : Cmd
    {
        // enum Parameter
        // +++ bool     FlatBrowse
        // +++ DsType   DataSourceType
        // +++ string   dsName
        // +++ string   Address

        private static UTF8Encoding m_encoding = new UTF8Encoding();
        private bool m_FlatBrowse;
        private DataSourceType m_dsType;
        private DataHistoryType m_dhType;
        private string m_dsName;
        private string m_Address;

        public CmdGetItemList()
            : base()
        {
            Type = CmdType.ItemList;
        }

        /// <summary>
        /// The properties pass values straight through. The constructor sets no defaults, so the
        /// name and address are null until assigned, and a null string is then handed to Serializer
        /// as it is.
        /// </summary>
        public string DsName
        {
            get { return m_dsName; }
            set { m_dsName = value; }
        }

        public DataSourceType DsType
        {
            get { return m_dsType; }
            set { m_dsType = value; }
        }

        public DataHistoryType DhType
        {
            get { return m_dhType; }
            set { m_dhType = value; }
        }

        public string Address
        {
            get { return m_Address; }
            set { m_Address = value; }
        }

        public bool FlatBrowse
        {
            get { return m_FlatBrowse; }
            set { m_FlatBrowse = value; }
        }

        /// <summary>
        /// Counts two 4-byte enum ints, one bool and two strings; with both strings empty the size
        /// is 8 + BoolSize() + 2 * StringSize("").
        /// </summary>
        public override int GetStreamSize()
        {
            int i = 4; // m_dsType;
            i += 4; // m_dhType;
            i += Serializer.BoolSize(); // m_FlatBrowse;
            i += Serializer.StringSize(m_dsName);
            i += Serializer.StringSize(m_Address);
            return i;
        }

        public override void ToStream(MemoryStream stream)
        {
            if (stream == null)
                return;
            BinaryWriter writer = new BinaryWriter(stream, m_encoding);
            writer.Write((int)m_dsType);
            writer.Write((int)m_dhType);
            Serializer.BoolToStream(m_FlatBrowse, stream);
            Serializer.StringToStream(m_dsName, stream);
            Serializer.StringToStream(m_Address, stream);
        }

        /// <summary>
        /// Overwrites every field from the stream; a null stream leaves the object unchanged.
        /// </summary>
        public override void FromStream(MemoryStream stream)
        {
            if (stream == null)
                return;

            BinaryReader reader = new BinaryReader(stream, m_encoding);
            m_dsType = (DataSourceType)reader.ReadInt32();
            m_dhType = (DataHistoryType)reader.ReadInt32();
            Serializer.BoolFromStream(ref m_FlatBrowse, stream);
            Serializer.StringFromStream(ref m_dsName, stream);
            Serializer.StringFromStream(ref m_Address, stream);
        }
    }
}
