/*
 * Data types that hold report catalogue information for the web layer. SReport wraps a
 * ReportInfoStruct together with lists of report-level files and instances. Each SInstance holds
 * its own file list, and each SReportFile records one file's format, name and time along with a
 * reference to its owner. The lists start null and are assigned from outside these types. The
 * GetFile, GetFirstFile and GetFileId helpers use the lists directly, while GetFilesCount returns
 * 0 for a null list. Several small structs carry user, station, batch id, datasource and value
 * data.
 */
using System;
using System.Collections.Generic;

using Nordemex.RemoteCommand;
using Nordemex.Core.Data;
using Nordemex.Core.Generation;
using Nordemex.RtmCli;

namespace WebCore {
    public struct SUser
    {
        public String Login { get; set; }
        public String Password { get; set; }
    }

    public struct SStation
    {
        public String Name  { get; set; }
        public String URL { get; set; }
    }

    public struct SBatchId
    {
        public String batchID { get; set; }
        public DateTime start;
        public DateTime end;
    }

    public struct SDatasourceItem
    {
        public String Name { get; set; }
        public String value { get; set; }
        public long timestamp { get; set; }
    }

    /// <summary>
    /// Its fields include references to the parent report or instance, which are also marked
    /// Serializable, so serializing one file also serializes its owner graph.
    /// </summary>
    [Serializable]
    public class SReportFile
    {
        /// <summary>
        /// FORMAT_UNSET is what a new file starts with; GetFirstFile treats it as matching any
        /// format.
        /// </summary>
        public enum EFormat { FORMAT_PDF, FORMAT_EXCEL, FORMAT_UNSET };
        /// <summary>
        /// Only the report parent is set here and parentInstance stays null; the other constructor
        /// does the reverse.
        /// </summary>
        public SReportFile(SReport parent)
        {
            Format = EFormat.FORMAT_UNSET;
            parentReport = parent;
        }

        public SReportFile(SInstance parent)
        {
            Format = EFormat.FORMAT_UNSET;
            parentInstance = parent;
        }

        public EFormat Format { get; set; }
        public SReport parentReport;
        public SInstance parentInstance;
        public string fileName = string.Empty;
        public DateTime fileTime = DateTime.MinValue;

        /// <summary>
        /// Compares format, name and time but not the parent references, so equal files under
        /// different owners count as the same; GetFileId relies on this.
        /// </summary>
        public bool Same(SReportFile file)
        {
            if (file.Format == Format && file.fileName == fileName && file.fileTime == fileTime )
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }

    [Serializable]
    public class SInstance
    {
        /// <summary>
        /// Set from the constructor argument and returned by Report.GetInstanceIdByName; it is
        /// independent of the instance's position in its parent's list.
        /// </summary>
        public int index;
        public SReport parentReport;
        public DateTime dtLastGenerationTime;
        public DateTime dtNextGenerationTime;
        public List<SReportFile> ArInstanceFiles;

        public SInstance(SReport parent, int idx)
        {
            ArInstanceFiles = null;
            parentReport = parent;
            index = idx;
        }

        ~SInstance()
        {
            if (ArInstanceFiles != null) ArInstanceFiles.Clear();
        }

        public string strNameInstance { get; set; }
        public string strDescInstance { get; set; }

        /// <summary>
        /// Bounds-checks the index, but ArInstanceFiles must already be non-null.
        /// </summary>
        public SReportFile GetFile(int idx)
        {
            if (idx >= 0 && ArInstanceFiles.Count > idx)
            {
                return ArInstanceFiles[idx];
            }
            return null;
        }

        /// <summary>
        /// UNSET returns the first file of any format; otherwise the first file with that format is
        /// returned, e.g. a list holding PDF then EXCEL gives the second file for FORMAT_EXCEL and
        /// the first for FORMAT_UNSET.
        /// </summary>
        public SReportFile GetFirstFile(SReportFile.EFormat format)
        {
            if (format == SReportFile.EFormat.FORMAT_UNSET)
            {
                if (ArInstanceFiles.Count > 0)
                {
                    return ArInstanceFiles[0];
                }
                else return null;
            }

            for (int i = 0; i < ArInstanceFiles.Count; i++)
            {
                if (ArInstanceFiles[i].Format == format)
                    return ArInstanceFiles[i];
            }

            return null;
        }

        /// <summary>
        /// Returns the position of the first file equal by Same, or -1 when there is none.
        /// </summary>
        public int GetFileId(SReportFile file)
        {
            for (int i = 0; i < ArInstanceFiles.Count; i++)
            {
                if (ArInstanceFiles[i].Same(file))
                    return i;
            }

            return -1;
        }

        /// <summary>
        /// Unlike GetFirstFile, FORMAT_UNSET here counts only files whose format is still unset; a
        /// null list counts as 0.
        /// </summary>
        public int GetFilesCount(SReportFile.EFormat format)
        {
            if (ArInstanceFiles != null)
            {
                int count = 0;
                for (int i = 0; i < ArInstanceFiles.Count; i++)
                {
                    if (ArInstanceFiles[i].Format == format)
                    {
                        count++;
                    }
                }
                return count;
            }
            return 0;
        }

        /// <summary>
        /// Reads the parent report's configured format flags, not the files actually present, and
        /// needs parentReport to be non-null.
        /// </summary>
        public bool bPDF
        {
            get
            {
                if ((parentReport.reportInfo.m_ReportFormat & ReportFormat.USE_FILE_PDF) == ReportFormat.USE_FILE_PDF)
                {
                    return true;
                }
                else return false;
            }
        }

        public bool bXLS
        {
            get
            {
                if ((parentReport.reportInfo.m_ReportFormat & ReportFormat.USE_FILE_XLS) == ReportFormat.USE_FILE_XLS)
                {
                    return true;
                }
                else return false;
            }
        }

        public bool bWEB
        {
            get
            {
                if ((parentReport.reportInfo.m_ReportFormat & ReportFormat.USE_FILE_WEB) == ReportFormat.USE_FILE_WEB)
                {
                    return true;
                }
                else return false;
            }
        }
    } 
    #region SReport
    /// <summary>
    /// The report's lookup key is id, which Report matches by search rather than by list position.
    /// </summary>
    [Serializable]
    public class SReport{
        public int id;
        public ReportInfoStruct reportInfo;
        public List<SReportFile> ArReportFiles;
        public List<SInstance> ArInstances;

        public SReport(ReportInfoStruct ri, int idx)
        {
            reportInfo = ri;
            ArReportFiles = null;
            ArInstances = null;
            id = idx;
        }

        ~SReport()
        {
            // Only the references are dropped: the lists may be the caller's (Report.SetInstanceList,
            // PortalData), and clearing them would empty them for every other holder.
            ArReportFiles = null;
            ArInstances = null;
        }

        public string strNameReport
        {
            get
            {
                return reportInfo.m_strNameReport;
            }
        }

        public string strDescReport
        {
            get
            {
                return reportInfo.m_strDescReport;
            }
        }

        public DateTime dtLastGenerationTime
        {
            get
            {
                return reportInfo.m_dtLastGenerationTime;
            }
        }

        public DateTime dtNextGenerationTime
        {
            get
            {
                return reportInfo.m_dtNextGenerationTime;
            }
        }

        /// <summary>
        /// Taken from the server report info, independent of how many entries ArInstances holds.
        /// </summary>
        public ulong nInstanceCount
        {
            get
            {
               return reportInfo.m_ulNumOfInstances;
            }
        }

        public SReportFile GetFile(int idx)
        {
            if (idx >= 0 && ArReportFiles.Count > idx)
            {
                return ArReportFiles[idx];
            }
            return null;
        }

        /// <summary>
        /// Same selection rule as SInstance.GetFirstFile, applied to the report-level files.
        /// </summary>
        public SReportFile GetFirstFile(SReportFile.EFormat format)
        {
            if (format == SReportFile.EFormat.FORMAT_UNSET)
            {
                if (ArReportFiles.Count > 0)
                {
                    return ArReportFiles[0];
                }
                else return null;
            }
            for (int i = 0; i < ArReportFiles.Count; i++)
            {
                if (ArReportFiles[i].Format == format)
                    return ArReportFiles[i];
            }

            return null;
        }

        public int GetFileId(SReportFile file)
        {
            for (int i = 0; i < ArReportFiles.Count; i++)
            {
                if (ArReportFiles[i].Same(file))
                    return i;
            }

            return -1;
        }

        /// <summary>
        /// SInstance declares no Equals override, so only the same object matches; the result is a
        /// list position, not the instance's index field.
        /// </summary>
        public int GetInstanceId(SInstance inst)
        {
            for (int i = 0; i < ArInstances.Count; i++)
            {
                if (ArInstances[i].Equals(inst))
                    return i;
            }

            return -1;
        }

        /// <summary>
        /// A null file list counts as 0, and FORMAT_UNSET counts only files whose format is unset.
        /// </summary>
        public int GetFilesCount(SReportFile.EFormat format)
        {
            if (ArReportFiles != null)
            {
                int count = 0;
                for (int i = 0; i < ArReportFiles.Count; i++)
                {
                    if (ArReportFiles[i].Format == format)
                    {
                        count++;
                    }
                }
                return count;
            }
            return 0;
        }
    } 
    #endregion

    /// <summary>
    /// A default value of this struct leaves both strings null; Init sets them to empty strings and
    /// Timestamp to DateTime.MinValue.
    /// </summary>
    public struct SMveData
    {
        public string Name { get; set; }
        public Double DblVal { get; set; }
        public string StrVal { get; set; }
        public DateTime Timestamp { get; set; }

        public void Init()
        {
            Name = "";
            DblVal = 0.0;
            StrVal = "";
            Timestamp = DateTime.MinValue;
        }
    }
}
