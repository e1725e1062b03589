/*
 * One report entry in a fixed field order: three length-prefixed strings, two 16-byte SYSTEMTIMEs,
 * an 8-byte instance count and a 4-byte format. FromStream reads them back in the same order, so
 * reordering either method alone breaks the wire format.
 */
using System;
using System.IO;
using Nordemex.Report;

namespace Nordemex.Core.Data
{
    /// <summary>
    /// Report description as listed by the runtime; on the stream: name, description, level,
    /// last and next generation time, UInt64 instance count and Int32 format flags.
    /// </summary>
    [Serializable]
    public class ReportInfoStruct : IStreamable
    {
        public string m_strNameReport = "";
        public string m_strDescReport = "";
        public string m_strReportLevel = "";
        public DateTime m_dtLastGenerationTime;
        public DateTime m_dtNextGenerationTime;
        public ulong m_ulNumOfInstances;
        public FormatType m_ReportFormat;

        /// <summary>
        /// Example: name "A" (4+1), empty description and level (4 each), two times (32), count (8)
        /// and format (4) give 5+4+4+32+8+4 = 57.
        /// </summary>
        public int GetStreamSize()
        {
            return Serializer.StringSize(m_strNameReport) + Serializer.StringSize(m_strDescReport) + Serializer.StringSize(m_strReportLevel)
                + 2 * Serializer.SystemtimeSize() + 8 + 4;
        }

        public bool ToStream(BinaryWriter writer)
        {
            Serializer.StringToStream(m_strNameReport, writer);
            Serializer.StringToStream(m_strDescReport, writer);
            Serializer.StringToStream(m_strReportLevel, writer);
            // Times pass through Serializer's SYSTEMTIME form: sub-millisecond ticks and
            // DateTime.Kind are lost, and an invalid stored time reads back as DateTime.MinValue.
            Serializer.SystemtimeToStream(m_dtLastGenerationTime, writer);
            Serializer.SystemtimeToStream(m_dtNextGenerationTime, writer);
            writer.Write(m_ulNumOfInstances);
            writer.Write((int)m_ReportFormat);
            return true;
        }

        public bool FromStream(BinaryReader reader)
        {
            Serializer.StringFromStream(ref m_strNameReport, reader);
            Serializer.StringFromStream(ref m_strDescReport, reader);
            Serializer.StringFromStream(ref m_strReportLevel, reader);
            Serializer.SystemtimeFromStream(ref m_dtLastGenerationTime, reader);
            Serializer.SystemtimeFromStream(ref m_dtNextGenerationTime, reader);
            m_ulNumOfInstances = reader.ReadUInt64();
            // The Int32 is cast to FormatType without a check, so unknown flag values are kept as
            // they are.
            m_ReportFormat = (FormatType)reader.ReadInt32();
            return true;
        }
    }
}
