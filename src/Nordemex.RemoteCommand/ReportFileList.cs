using System;
using System.Collections.Generic;
using System.Text;
using Nordemex.Core.Data;
using System.IO;

namespace Nordemex.RemoteCommand
{
    /// <summary>
    /// Count-prefixed list of report files, as carried in a reply.
    /// </summary>
    public class ReportFileList
    {
        public List<ReportFileStruct> m_ResultList;
        public ReportFileList()
        {
            m_ResultList = new List<ReportFileStruct>();
        }

        // Implement the Serialization Methods

        public int GetStreamSize()
        {
            // Example: two files of 30 and 50 bytes give 4 + 30 + 50 = 84.
            int iSize = 4; // Header for "number of files" info


            foreach (ReportFileStruct file in m_ResultList)
            {
                iSize += file.GetStreamSize();
            }

            return iSize;
        }

        /// <summary>
        /// Writes a 4-byte count followed by each file in list order.
        /// </summary>
        public void ToStream(ref MemoryStream stream)
        {
            if (stream == null) return;

            System.Text.Encoding encoding = new System.Text.UTF8Encoding();
            BinaryWriter writer = new BinaryWriter(stream, encoding);

            // Store the Number of files in the Stream
            writer.Write(m_ResultList.Count);

            //Store each file in the Stream
            foreach (ReportFileStruct file in m_ResultList)
            {
                file.ToStream(writer);
            }
        }

        public void FromStream(ref MemoryStream stream)
        {
            if (stream == null) return;

            System.Text.Encoding encoding = new System.Text.UTF8Encoding();
            BinaryReader reader = new BinaryReader(stream, encoding);

            // Read the Number of files from the Stream
            int iCount = reader.ReadInt32();

            //Read each file from the Stream
            ReportFileStruct file;
            
            // The loop runs for the stored count even when a file fails to read. Failed entries
            // are skipped, so the list can end up shorter than the count.
            for (int i = 0; i < iCount; i++)
            {
                file = new ReportFileStruct();
                if(file.FromStream(reader))
                    AddFile(file);
            }
        }

        // Implement the Access methods
        public void AddFile(ReportFileStruct file)
        {
            m_ResultList.Add(file);
        }

        public List<ReportFileStruct> GetInfoFileList()
        {
            return m_ResultList;
        }
    }
}
