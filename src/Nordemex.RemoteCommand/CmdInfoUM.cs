/*
 * Carries a user-management query, such as a login request, report or instance authorisation
 * lists, or whether user management is on. It holds an operation code, a user name, a password and
 * a report name. The operation int comes first, then the three strings in the order user name,
 * password, report name, both for writing and for reading.
 */
using System;
using System.IO;
using System.Text;
using Nordemex.Core.Data;

namespace Nordemex.RemoteCommand
{
    public class CmdInfoUM : Cmd
    {
        public enum CommandTypes
        {
            LoginReq = 341,
            AuthRepList = 342,
            AuthInstList = 343,
            UmEnabled = 344
        }

        public CommandTypes m_iOperationType;

        public string m_strUserName;
        public string m_strPassword;
        public string m_strReportName;
        
        public CmdInfoUM()
        {
            Type = CmdType.InfoUM;
            // 0 matches no CommandTypes member, so a new object has no valid operation until one
            // is assigned.
            m_iOperationType = 0;
            m_strUserName = "";
            m_strPassword = "";
            m_strReportName = "";
        }

        /// <summary>
        /// 4 for the operation int plus the Serializer size of each of the three strings.
        /// </summary>
        public override int GetStreamSize()
        {
            return 4 + Serializer.StringSize(m_strUserName) + Serializer.StringSize(m_strPassword) +
                       Serializer.StringSize(m_strReportName);
        }

        public override void ToStream(MemoryStream stream)
        {
            if (stream == null)
                return;
            
            ASCIIEncoding enc = new ASCIIEncoding();
            BinaryWriter writer = new BinaryWriter(stream, enc);
            writer.Write((int)m_iOperationType);
            Serializer.StringToStream(m_strUserName, stream);
            Serializer.StringToStream(m_strPassword, stream);
            Serializer.StringToStream(m_strReportName, stream);
        }

        public override void FromStream(MemoryStream stream)
        {
            if (stream == null)
                return;
            
            ASCIIEncoding enc = new ASCIIEncoding();
            BinaryReader reader = new BinaryReader(stream, enc);
            m_iOperationType = (CommandTypes)reader.ReadInt32();
            Serializer.StringFromStream(ref m_strUserName, stream);
            Serializer.StringFromStream(ref m_strPassword, stream);
            Serializer.StringFromStream(ref m_strReportName, stream);
        }
    }
}
