/*
 * Queries report information such as report or instance lists, file lists or a status, filtered by
 * report name, instance name and a search time window. The stream holds the operation int, the two
 * search times, then the two names, and FromStream reads them back in the same order.
 */
using System;
using System.IO;
using System.Text;
using Nordemex.Core.Data;

namespace Nordemex.RemoteCommand
{
    public class CmdInfoRep : Cmd
    {
        public enum CommandTypes
        {
            ReportList = 311,
            InstanceList = 312,
            ReportFileList = 313,
            InstanceFileList = 314,
            ReportStatus = 315
        }

        public CommandTypes m_iOperationType;

        public string m_strReportName = "";
        public string m_strInstanceName = "";
        /// <summary>
        /// Both search times default to the current local time at the moment of construction.
        /// </summary>
        public DateTime m_dtStartSearchTime = DateTime.Now;
        public DateTime m_dtEndSearchTime = DateTime.Now;

        public CmdInfoRep()
        {
            Type = CmdType.InfoRep;
            m_iOperationType = 0;
        }

        /// <summary>
        /// 2 * 16 counts the two timestamps at 16 bytes each. This is a fixed figure rather than a
        /// Serializer.SystemtimeSize() call, so it must agree with what SystemtimeToStream writes.
        /// </summary>
        public override int GetStreamSize()
        {
            return 4 + Serializer.StringSize(m_strReportName) + Serializer.StringSize(m_strInstanceName) + 2 * 16;
        }

        public override void ToStream(MemoryStream stream)
        {
            if (stream == null)
                return;
            
            ASCIIEncoding enc = new ASCIIEncoding();
            BinaryWriter writer = new BinaryWriter(stream, enc);
            writer.Write((int)m_iOperationType);
            Serializer.SystemtimeToStream(m_dtStartSearchTime, stream);
            Serializer.SystemtimeToStream(m_dtEndSearchTime, stream);
            Serializer.StringToStream(m_strReportName, stream);
            Serializer.StringToStream(m_strInstanceName, stream);
        }

        public override void FromStream(MemoryStream stream)
        {
            if (stream == null)
                return;

            ASCIIEncoding enc = new ASCIIEncoding();
            BinaryReader reader = new BinaryReader(stream, enc);
            m_iOperationType = (CommandTypes)reader.ReadInt32();
            Serializer.SystemtimeFromStream(ref m_dtStartSearchTime, stream);
            Serializer.SystemtimeFromStream(ref m_dtEndSearchTime, stream);
            Serializer.StringFromStream(ref m_strReportName, stream);
            Serializer.StringFromStream(ref m_strInstanceName, stream);
        }
    }
}
