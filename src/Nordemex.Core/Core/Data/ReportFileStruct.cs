/*
 * Records a report's name and instance plus the paths and timestamps of its PDF and Xls outputs,
 * and streams them in binary. The write and read order is name, instance, PDF path, PDF time, Xls
 * path, Xls time. GetStreamSize lists the fields in a different order but sums the same bytes.
 * Both stream methods turn any exception into a false result.
 */
using System;
using System.IO;

namespace Nordemex.Core.Data
{
    public class ReportFileStruct : IStreamable
    {
        public string m_strReportName;
        public string m_strInstanceName;

        public string m_strPdfFile;
        public string m_strXlsFile;

        public DateTime m_dtPdfTimestamp;
        public DateTime m_dtXlsTimestamp;

        /// <summary>
        /// The constructor calls this, so no string field starts out null.
        /// </summary>
        protected void Init()
        {
            m_strReportName = "";
            m_strInstanceName = "";

            m_strPdfFile = "";
            m_strXlsFile = "";

            Serializer.SystemtimeInit(ref m_dtPdfTimestamp);
            Serializer.SystemtimeInit(ref m_dtXlsTimestamp);
        }

        public ReportFileStruct()
        {
            Init();
        }

        public DateTime m_lastGenTime
        {
            get
            {
                // Returns the later of the two timestamps; for example, PDF at 10:00 and Xls at
                // 11:00 gives 11:00, and equal times return the PDF value.
                if (m_dtPdfTimestamp < m_dtXlsTimestamp)
                    return m_dtXlsTimestamp;
                else
                    return m_dtPdfTimestamp;
            }
        }

        public int GetStreamSize()
        {
            return Serializer.StringSize(m_strReportName) + Serializer.StringSize(m_strInstanceName) + Serializer.StringSize(m_strPdfFile) + 
                Serializer.StringSize(m_strXlsFile) + Serializer.SystemtimeSize() + Serializer.SystemtimeSize();
        }

        public bool ToStream(BinaryWriter writer)
        {
            try
            {
                Serializer.StringToStream(m_strReportName, writer);
                Serializer.StringToStream(m_strInstanceName, writer);

                Serializer.StringToStream(m_strPdfFile, writer);
                Serializer.SystemtimeToStream(m_dtPdfTimestamp, writer);

                Serializer.StringToStream(m_strXlsFile, writer);
                Serializer.SystemtimeToStream(m_dtXlsTimestamp, writer);

                return true;
            }
            catch
            {
                // Bytes written before the exception stay in the stream.
                return false;
            }
        }

        public bool FromStream(BinaryReader reader)
        {
            try
            {
                Serializer.StringFromStream(ref this.m_strReportName, reader);
                Serializer.StringFromStream(ref this.m_strInstanceName, reader);

                Serializer.StringFromStream(ref this.m_strPdfFile, reader);
                Serializer.SystemtimeFromStream(ref this.m_dtPdfTimestamp, reader);


                Serializer.StringFromStream(ref this.m_strXlsFile, reader);
                Serializer.SystemtimeFromStream(ref this.m_dtXlsTimestamp, reader);

                return true;
            }
            catch
            {
                // Fields read before the exception keep their newly read values.
                return false;
            }
        }

    }
}
