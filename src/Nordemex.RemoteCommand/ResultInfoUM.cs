/*
 * Answers a user-management query with the user's access rights, whether user management is on, a
 * numeric result, a list of strings and the user's default report name. The layout is the access
 * mask int, the bool, the result int, the list count, the strings, then the default report name.
 * FromStream reads them in that order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Nordemex.Core.Data;

namespace Nordemex.RemoteCommand
{
    public class ResultInfoUM : ResultCmd
    {
        /// <summary>
        /// Bit flags that combine by OR; for example ACCESS_OK | ACCESS_WEB is 0x22. ACCESS_ERROR
        /// is 0, which means no flag is set, and it is also the constructor's default.
        /// </summary>
        public enum AccesMask
        {
            ACCESS_ERROR = 0,
            ACCESS_DISABLED = 0x01, // 1
            ACCESS_OK = 0x02, // 2
            ACCESS_DESIGNER = 0x04, // 4
            ACCESS_RT = 0x08, // 8
            ACCESS_LOGGER = 0x10, // 16
            ACCESS_WEB = 0x20, // 32
            ACCESS_UM = 0x40, // 64
            ACCESS_RT_GENERATE = 0x80, // 128
            ACCESS_RT_STOP = 0x100, // 256
            ACCESS_WEB_GENERATE = 0x200, // 512
            ACCESS_DBATCH = 0x400, // 1024
        }

        public int m_iResult;
        public AccesMask m_UserAccessMask;
        public bool m_bUmEnabled;
        public List<string> m_ResultList;

        // defines the default report for this User or empty string when there's no default report specified
        public string UserDefaultReportName = "";

        public ResultInfoUM()
        {
            m_iResult = 0;
            m_UserAccessMask = AccesMask.ACCESS_ERROR;
            m_bUmEnabled = false;
            m_ResultList = new List<string>();
        }

        /// <summary>
        /// Counts the access mask, the result and the list count as 4 bytes each, plus the bool,
        /// every list string and the default report name.
        /// </summary>
        public override int GetStreamSize()
        {
            int iSize = 4;
            iSize += 4;
            iSize += Serializer.BoolSize();
            iSize += 4;
            foreach (string s in m_ResultList)
            {
                iSize += Serializer.StringSize(s);
            }
            iSize += Serializer.StringSize(UserDefaultReportName);
            return iSize;
        }

        public override void ToStream(MemoryStream stream)
        {
            if (stream == null)
                return;
            
            ASCIIEncoding enc = new ASCIIEncoding();
            BinaryWriter writer = new BinaryWriter(stream, enc);
            writer.Write((int)m_UserAccessMask);
            Serializer.BoolToStream(m_bUmEnabled, stream);
            writer.Write(m_iResult);
            writer.Write(m_ResultList.Count);
            foreach (string s in m_ResultList)
            {
                Serializer.StringToStream(s, stream);
            }
            Serializer.StringToStream(UserDefaultReportName, stream);
        }

        public override void FromStream(MemoryStream stream)
        {
            if (stream == null)
                return;

            ASCIIEncoding enc = new ASCIIEncoding();
            BinaryReader reader = new BinaryReader(stream, enc);
            m_UserAccessMask = (AccesMask)reader.ReadInt32();
            Serializer.BoolFromStream(ref m_bUmEnabled, stream);
            m_iResult = reader.ReadInt32();
            // i is the list count, and a count of 0 or less reads no strings. Each string read is
            // added to m_ResultList after whatever the list already holds.
            int i = reader.ReadInt32();
            for (int j = 0; j < i; j++)
            {
                string s = "";
                Serializer.StringFromStream(ref s, stream);
                m_ResultList.Add(s);
            }
            Serializer.StringFromStream(ref UserDefaultReportName, stream);
        }

    }
}
