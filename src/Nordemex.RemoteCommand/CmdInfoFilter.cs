/*
 * Serializes a filter-info request as a 4-byte operation code followed by one string parameter, in
 * the same order for size, write and read.
 */
using System;
using System.IO;
using Nordemex.Core.Data;
using System.Text;

namespace Nordemex.RemoteCommand
{
    public class CmdInfoFilter : Cmd
    {
        public Int32 m_iOperationType;
        public string m_strFilterParam;

        /// <summary>
        /// These members are 331, 332 and 333. The constructor's default of 0 matches none of them,
        /// and because m_iOperationType is a plain Int32, any value goes out and comes back
        /// unchanged.
        /// </summary>
        public enum CommandTypes: int { FilterList = 331, ParamList = 332, ValueList = 333 }

        public CmdInfoFilter()
            : base()
        {
            Type = CmdType.InfoFilter;

            m_iOperationType = 0;
            m_strFilterParam = "";
        }

        public override int GetStreamSize()
        {
            int iBytes = 4; //operace
            iBytes += Serializer.StringSize(m_strFilterParam);

            return iBytes;
        }

        public override void ToStream(MemoryStream stream)
        {
            if (stream == null)
                return;

            // The ASCII encoding only governs char and string writes made through this writer, and
            // this writer writes just the Int32. The string goes through Serializer on the stream
            // itself.
            ASCIIEncoding encoding = new ASCIIEncoding();
            BinaryWriter writer = new BinaryWriter(stream, encoding);

            //operace
            writer.Write(m_iOperationType);
            //filtrační parametr
            Serializer.StringToStream(m_strFilterParam, stream);
        }

        public override void FromStream(MemoryStream stream)
        {
            if (stream == null)
                return;

            ASCIIEncoding encoding = new ASCIIEncoding();
            BinaryReader reader = new BinaryReader(stream, encoding);

            //operace
            m_iOperationType = reader.ReadInt32();
            //filtrační parametr
            Serializer.StringFromStream(ref m_strFilterParam, stream);
        }
    }
}
