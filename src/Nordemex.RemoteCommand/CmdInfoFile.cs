/*
 * Requests file information for a report instance within a time range. The request holds an
 * operation code, report and instance names, start and end times, and file name and body texts.
 * The layout is the int code, then the four strings, then the two times. GetStreamSize lists the
 * same parts in a different order, which gives the same sum.
 */
using System;
using System.IO;
using System.Text;
using Nordemex.Core.Data;

namespace Nordemex.RemoteCommand
{
    public class CmdInfoFile : Cmd
    {
        /// <summary>
        /// FileFind (361) is the only member. m_iOperationType is a plain int, so it holds this
        /// value as a number and also accepts any other int.
        /// </summary>
        public enum CommandTypes
        {
            FileFind = 361
        }

        public int m_iOperationType;

        public string m_strReportName;
        public string m_strInstanceName;

        public DateTime m_dtStartTime;
        public DateTime m_dtEndTime;

        public string m_strFileNameText;
        public string m_strFileBodyText;

        /// <summary>
        /// Both times are initialised through Serializer.SystemtimeInit rather than left at
        /// DateTime's default, and the strings start empty rather than null.
        /// </summary>
        public CmdInfoFile()
        {
            Type = CmdType.InfoFile;
            m_iOperationType = 0;
            m_strReportName = "";
            m_strInstanceName = "";
            Serializer.SystemtimeInit(ref m_dtStartTime);
            Serializer.SystemtimeInit(ref m_dtEndTime);
            m_strFileNameText = "";
            m_strFileBodyText = "";
        }

        public override int GetStreamSize()
        {
            return 4 + Serializer.StringSize(m_strReportName) + Serializer.StringSize(m_strInstanceName) +
                         Serializer.SystemtimeSize() + Serializer.SystemtimeSize() +
                         Serializer.StringSize(m_strFileNameText) + Serializer.StringSize(m_strFileBodyText);
        }

        /// <summary>
        /// The times go last, after all four strings, and FromStream reads them from this same
        /// position.
        /// </summary>
        public override void ToStream(MemoryStream stream)
        {
            if (stream == null)
                return;
            
            ASCIIEncoding enc = new ASCIIEncoding();
            BinaryWriter writer = new BinaryWriter(stream, enc);
            writer.Write(m_iOperationType);
            Serializer.StringToStream(m_strReportName, stream);
            Serializer.StringToStream(m_strInstanceName, stream);
            Serializer.StringToStream(m_strFileNameText, stream);
            Serializer.StringToStream(m_strFileBodyText, stream);
            Serializer.SystemtimeToStream(m_dtStartTime, stream);
            Serializer.SystemtimeToStream(m_dtEndTime, stream);
        }

        public override void FromStream(MemoryStream stream)
        {
            if (stream == null)
                return;
            
            ASCIIEncoding enc = new ASCIIEncoding();
            BinaryReader reader = new BinaryReader(stream, enc);
            m_iOperationType = reader.ReadInt32();
            Serializer.StringFromStream(ref m_strReportName, stream);
            Serializer.StringFromStream(ref m_strInstanceName, stream);
            Serializer.StringFromStream(ref m_strFileNameText, stream);
            Serializer.StringFromStream(ref m_strFileBodyText, stream);
            Serializer.SystemtimeFromStream(ref m_dtStartTime, stream);
            Serializer.SystemtimeFromStream(ref m_dtEndTime, stream);
        }
    }
}
