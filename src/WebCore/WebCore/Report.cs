/*
 * Wraps a list of SReport objects and answers lookups by report id, by name, and by position
 * within each report's instance and file lists. Report ids are matched against SReport.id by
 * linear search, not used as list positions. Instance and file indices are positions in
 * ArInstances, ArReportFiles and ArInstanceFiles. Most accessors first call one of the IsOperation
 * checks, which confirm the list is set, the id exists, the nested list is non-null and the index
 * is in range. When a check fails the accessor returns 0, -1, an empty string or null, or leaves a
 * ref argument unchanged, instead of throwing. The list is held by reference, so changes made
 * through this class are visible to whoever supplied it.
 */
using System;
using System.Collections.Generic;

namespace WebCore
{
    public class Report
    {
        #region variables
        /// <summary>
        /// Null until SetReports or SetList is called; the IsOperation checks treat null as having
        /// no reports.
        /// </summary>
        protected List<SReport> listReports = null;
        public List<String> UMReports;
        #endregion

        #region constructors
        public Report()
        {
            listReports = null;
        }


        #endregion

        #region report-list related

        /// <summary>
        /// Stores the caller's list itself, with the same effect as SetList.
        /// </summary>
        public void SetReports(List<SReport> list)
        {
            this.listReports = list;
        }

        public List<SReport> GetReports()
        {
            return this.listReports;
        }
        #endregion
        
        #region instance-list related

        /// <summary>
        /// Attaches the given list by reference to the report with this id; an unknown id makes the
        /// call do nothing.
        /// </summary>
        public void SetInstanceList(int IndReport, List<SInstance> listInstances)
        {
            if (this.IsOperationReport(IndReport))
            {
                this.GetReport(IndReport).ArInstances = listInstances;
            }
        }

        /// <summary>
        /// Returns 0 both for an unknown report and for one whose instance list was never set.
        /// </summary>
        public int GetInstanceCount(int IndReport)
        {
            if (!this.IsOperationReport(IndReport))
            {
                return 0;
            }
            if(this.GetReport(IndReport).ArInstances == null)
            {
                return 0;
            }
            return this.GetReport(IndReport).ArInstances.Count;
        }

        /// <summary>
        /// Replaces an existing position only, so it cannot append; an out-of-range index or
        /// unknown report is ignored.
        /// </summary>
        public void SetInstance(int IndReport, int IndInstance, SInstance instance)
        {
            if (this.IsOperationInstance(IndReport, IndInstance))
            {
                this.GetReport(IndReport).ArInstances[IndInstance] = instance;
            }
        }

        public SInstance GetInstance(int IndReport, int IndInstance)
        {
            if (!IsOperationInstance(IndReport, IndInstance))
            {
                return null;
            }
            return this.GetReport(IndReport).ArInstances[IndInstance];
        }

        /// <summary>
        /// The name is compared with ==, an ordinal, case-sensitive match, and the first matching
        /// instance in list order is returned.
        /// </summary>
        public SInstance GetInstance(int IndReport, String instanceName)
        {
            if (!IsOperationReport(IndReport))
            {
                return null;
            }

            // A report with no instance list has no such instance, as in GetInstanceIdByName.
            if (GetReport(IndReport).ArInstances == null)
            {
                return null;
            }

            foreach (SInstance instance in GetReport(IndReport).ArInstances)
            {
                if (instance.strNameInstance == instanceName)
                {
                    return instance;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the instance's own index field, not its position in ArInstances, and -1 when the
        /// report, the list or the name is missing.
        /// </summary>
        public int GetInstanceIdByName(int reportId, String instanceName)
        {
            if (!IsOperationReport(reportId))
            {
                return -1;
            }
            
            if(GetReport(reportId).ArInstances == null)
            {
                return -1;
            }

            foreach (SInstance instance in GetReport(reportId).ArInstances)
            {
                if (instance.strNameInstance == instanceName)
                {
                    return instance.index;
                }
            }

            return -1;
        }
        #endregion
        
        #region report instance file list related

        public int GetReportFileInstanceCount(int IndReport, int IndInstance)
        {
            if (!this.IsOperationInstance(IndReport, IndInstance))
            {
                return 0;
            }
            if (this.GetReport(IndReport).ArInstances[IndInstance].ArInstanceFiles == null)
            {
                return 0;
            }
            return this.GetReport(IndReport).ArInstances[IndInstance].ArInstanceFiles.Count;
        }

        /// <summary>
        /// The ref argument is left unchanged when any index is invalid, so callers should set it
        /// beforehand to detect that case.
        /// </summary>
        public void GetReportFileInstance(int IndReport, int IndInstance, int IndReportFile, ref SReportFile reportFile)
 
        {
            if (this.IsOperationInstanceReportFile(IndReport, IndInstance, IndReportFile))
            {
                reportFile = this.GetReport(IndReport).ArInstances[IndInstance].ArInstanceFiles[IndReportFile];
            }
        }
        #endregion

        #region check indices
        /// <summary>
        /// Replaces the whole report list by reference, so any earlier list is no longer seen by
        /// these lookups.
        /// </summary>
        public void SetList(List<SReport> reports)
        {
            this.listReports = reports;
        }

        public bool IsReport(int index)
        {
            if (this.IsOperationReport(index))
            {
                return true;
            }
            return false;
        }

        public bool IsFileReport(int IndReport, int IndFileReport)
        {
            if (this.IsOperationReportFile(IndReport, IndFileReport))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// A list that was never set counts as zero reports.
        /// </summary>
        public int GetReportCount()
        {
            if (this.listReports == null)
            {
                return 0;
            }
            return this.listReports.Count;
        }
        #endregion
        
        #region retreive report

        /// <summary>
        /// An unknown id yields an empty string rather than null.
        /// </summary>
        public String GetNameReport(int index)
        {
            if (!this.IsOperationReport(index))
            {
                return "";
            }
            return this.GetReport(index).strNameReport;
        }
        #endregion
        
        #region report id

        /// <summary>
        /// Returns -1 when the list was never set, as IsOperationReport returns false.
        /// </summary>
        public int ReportIdByName(String name)
        {
            if (listReports == null)
            {
                return -1;
            }
            // When several reports share a name, the first one in list order wins.
            foreach (SReport report in listReports)
            {
                if (report.strNameReport == name)
                {
                    return report.id;
                }
            }

            return -1;
        }

        /// <summary>
        /// Linear search by id that returns null when nothing matches; it expects the list to be
        /// set, and the other members here call it only after IsOperationReport has confirmed that.
        /// </summary>
        public SReport GetReport(int index)
        {
            foreach (SReport rep in listReports)
            {
                if (rep.id == index)
                {
                    return rep;
                }
            }

            return null;
        }

        /// <summary>
        /// Resolves the name to an id and then searches again by id, so it makes two passes over
        /// the list.
        /// </summary>
        public SReport GetReport(String name)
        {
            int id = ReportIdByName(name);

            if (id >= 0)
            {
                return GetReport(id);
            }

            return null;
        }
        #endregion
        #region report file list related

        /// <summary>
        /// Returns 0 both for an unknown report and for one with no report file list.
        /// </summary>
        public int GetReportFileCount(int index)
        {
            if (!this.IsOperationReport(index))
            {
                return 0;
            }
            if (this.GetReport(index).ArReportFiles == null)
            {
                return 0;
            }
            return this.GetReport(index).ArReportFiles.Count;
        }

        public void AddReportFile(int indexReport, SReportFile file)
        {
            // Never creates ArReportFiles, so for a report whose list is still null the file is
            // not added.
            if (this.IsOperationReport(indexReport) && this.GetReport(indexReport).ArReportFiles != null)
            {
                this.GetReport(indexReport).ArReportFiles.Add(file);
            }
        }
        #endregion

        #region report file related

        /// <summary>
        /// Replaces an existing position only; invalid indices make the call do nothing.
        /// </summary>
        public void SetReportFile(int indReport, int indReportFile, SReportFile repFile)
        {
            if (this.IsOperationReportFile(indReport, indReportFile))
            {
                this.GetReport(indReport).ArReportFiles[indReportFile] = repFile;
            }
        }

        /// <summary>
        /// A negative instId selects report-level files and any other value selects a position in
        /// ArInstances, e.g. instId -1 reads ArReportFiles[indReportFile] and instId 0 reads
        /// ArInstances[0].ArInstanceFiles[indReportFile].
        /// </summary>
        public void GetReportFile(int indReport, int instId, int indReportFile, ref SReportFile repFile)
        {
            if (instId < 0)
            {
                if (this.IsOperationReportFile(indReport, indReportFile))
                {
                    repFile = this.GetReport(indReport).ArReportFiles[indReportFile];
                }
            }
            else
            {
                if (IsOperationInstanceReportFile(indReport, instId, indReportFile))
                {
                    repFile = GetReport(indReport).ArInstances[instId].ArInstanceFiles[indReportFile];
                }
            }
        }
        #endregion

        #region check indices
        /// <summary>
        /// Scans the whole list for a matching id, so each check costs time in proportion to the
        /// number of reports.
        /// </summary>
        public bool IsOperationReport(int index)
        {
            if (this.listReports == null)
            {
                return false;
            }
            foreach (SReport rep in listReports)
            {
                if (rep.id == index)
                {
                    return true;
                }
            }
            return false;
        }

        public bool IsOperationReportFile(int IndReport, int IndReportFile)
        {
            if (!this.IsOperationReport(IndReport))
            {
                return false;
            }
            if (this.GetReport(IndReport).ArReportFiles == null)
            {
                return false;
            }
            // File indices are positions, valid from 0 to Count - 1, e.g. with 3 files only 0, 1
            // and 2 pass.
            if (IndReportFile >= this.GetReport(IndReport).ArReportFiles.Count || IndReportFile < 0)
            {
                return false;
            }
            return true;
        }

        public bool IsOperationInstance(int IndReport, int IndInstance)
        {
            if (!this.IsOperationReport(IndReport))
            {
                return false;
            }
            if (this.GetReport(IndReport).ArInstances == null)
            {
                return false;
            }
            // Instance indices here are positions in ArInstances, not the index field stored on
            // each SInstance.
            if (IndInstance >= this.GetReport(IndReport).ArInstances.Count || IndInstance < 0)
            {
                return false;
            }
            return true;
        }

        public bool IsOperationInstanceReportFile(int IndReport, int IndInstance, int IndReportFile)
        {
            if (!this.IsOperationReport(IndReport))
            {
                return false;
            }
            if (!this.IsOperationInstance(IndReport, IndInstance))
            {
                return false;
            }
            if (this.GetReport(IndReport).ArInstances[IndInstance].ArInstanceFiles == null)
            {
                return false;
            }
            // Same bounds rule applied to the file list of the chosen instance.
            if (IndReportFile >= this.GetReport(IndReport).ArInstances[IndInstance].ArInstanceFiles.Count || IndReportFile < 0)
            {
                return false;
            }
            return true;
        }
        #endregion

    }
}
