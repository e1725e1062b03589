/*
 * Serializes a report-info reply: a 4-byte result code followed by three lists, namely available
 * reports, timeslice report instances and report files, in that order. The size is the three
 * lists' sizes plus 4. ToStream and FromStream visit the lists in the same sequence, so the
 * reading side must match the writing side exactly.
 */
using System;
using System.IO;
using System.Text;
using Nordemex.Core.Data;

namespace Nordemex.RemoteCommand
{
    public class ResultInfoRep : ResultCmd
    {
        private static UTF8Encoding encoding = new UTF8Encoding();
        
        public Int32 m_iResult; //viz. enum Results

        //seznam dostupných reportů
        public ReportInfoList m_ReportInfoList;
        
        //seznam instancí timeslice reportů
        public InstanceInfoList m_InstanceInfoList;
        
        //informace k souborům timeslice reportů
        public ReportFileList m_ReportFileList;

        public ResultInfoRep()
        {
            m_iResult = 0;
            m_ReportInfoList = new ReportInfoList();
            m_InstanceInfoList = new InstanceInfoList();
            m_ReportFileList = new ReportFileList();
        }

        public override int GetStreamSize()
        {
            return m_ReportInfoList.GetStreamSize() + m_InstanceInfoList.GetStreamSize() + m_ReportFileList.GetStreamSize() + 4;
        }

        public override void ToStream(MemoryStream stream)
        {
            if (stream == null)
                return;

            // The report list gets this writer while the other two lists get the stream itself.
            // Both share one stream position because the writer passes each write straight to the
            // MemoryStream.
            BinaryWriter writer = new BinaryWriter(stream, encoding);
            
            //výsledek
            writer.Write(m_iResult);

            //reporty
            m_ReportInfoList.ToStream(writer);
            m_InstanceInfoList.ToStream(ref stream);
            m_ReportFileList.ToStream(ref stream);
        }

        public override void FromStream(MemoryStream stream)
        {
            if (stream == null)
                return;

            BinaryReader reader = new BinaryReader(stream, encoding);
            
            //výsledek
            m_iResult = reader.ReadInt32();

            //reporty
            m_ReportInfoList.FromStream(reader);
            m_InstanceInfoList.FromStream(ref stream);
            m_ReportFileList.FromStream(ref stream);
        }
    }
}
