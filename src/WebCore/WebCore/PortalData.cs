/*
 * Keeps one session's portal state and sends every server query through the RtmClient field.
 * InitData loads the web settings, including bUmDef, which CreateReportList, KeepUserInstances and
 * CanGenerateReports read to decide whether user filtering applies, so it comes before them. The
 * report list is built once and can later be refreshed per report with GetInstancesList. The Gen*
 * methods pass generation requests straight to the client and hand back the request id.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Nordemex.RemoteCommand;
using Nordemex.Core.Data;
using Nordemex.Core.Generation;

namespace WebCore
{
    /// <summary>
    /// One session's portal state: the project's web settings, the report list, the login and the
    /// pending web request. Every server query goes through the RtmClient held here.
    /// </summary>
    public class PortalData
    {
        #region internal structures
        /// <summary>
        /// What a generated web-report page hands over for the next generation (trigger and
        /// elements), and the folder of the web report made for it.
        /// </summary>
        public class SWebRequestData
        {
            /// <summary>
            /// TriggerId and WebPath start empty and WebElementList starts null. Reset puts all
            /// three back to these values.
            /// </summary>
            public String TriggerId = "";
            public WebElementList WebElementList = null;
            public String WebPath = "";

            public void Reset()
            {
                TriggerId = "";
                WebElementList = null;
                WebPath = "";
            }
        }
        #endregion

        #region variables
        public Report reports = new Report();
        public Station stations = new Station();

        /// <summary>
        /// Set by InitData from the client's result, so it records whether the last settings load
        /// succeeded.
        /// </summary>
        public bool bResultLoadData = false;
        public bool bUmDef = false;
        public bool bWebEnabled = false;
        public int WebClientCount = 0;

        public bool LoggedIn = false;
        public String AuthLogin = "";
        public String AuthPassword = "";
        /// <summary>
        /// Zero means no rights. CanGenerateReports tests this mask only when user management is
        /// on.
        /// </summary>
        public ResultInfoUM.AccesMask AuthAccessMask = 0;

        public List<String> RuntimeErrors = new List<String>();
        public SWebRequestData WebRequestData = new SWebRequestData();

        /// <summary>
        /// One client per PortalData, shared by every query this session makes.
        /// </summary>
        protected RtmClient rtmClient = new RtmClient();
        #endregion

        #region project data
        /// <summary>
        /// Reads the project's web settings and stations; false when the server did not answer.
        /// </summary>
        public bool InitData()
        {
            bool mveEnabled = false;
            ArrayList stationList = null;
            // mveEnabled is received and dropped. The station list is passed to stations even when
            // the call reports failure, holding whatever the client left in it.
            this.bResultLoadData = rtmClient.GetInfoProjWeb(ref this.bWebEnabled, ref this.WebClientCount, ref mveEnabled, ref this.bUmDef, ref stationList);
            this.stations.SetList(stationList);
            return this.bResultLoadData;
        }

        /// <summary>
        /// Loads the reports with their instances and files. With user management on, only the
        /// reports and instances the given login may use are kept.
        /// </summary>
        public void CreateReportList(String login, String password)
        {
            // GetReports fills the list. Under user management, GetUmReports stores the login's
            // permitted names in reports.UMReports, and every report whose name is not among them
            // is removed before its instances are loaded.
            List<SReport> list = null;
            rtmClient.GetReports(ref list);
            if (this.bUmDef)
            {
                this.GetUmReports(login, password);
                list.RemoveAll(rep => !this.reports.UMReports.Contains(rep.strNameReport));
            }
            foreach (SReport rep in list)
            {
                List<SInstance> instances = null;
                rtmClient.GetInstances(rep, ref instances);
                // Instances are fetched for each remaining report, then filtered for the login
                // before being attached to the report, so the stored list never holds forbidden
                // instances.
                this.KeepUserInstances(login, password, rep, instances);
                rep.ArInstances = instances;
            }
            this.reports.SetReports(list);
        }

        /// <summary>
        /// With user management on, keeps only the instances of the report the login may use.
        /// </summary>
        private void KeepUserInstances(String login, String password, SReport rep, List<SInstance> instances)
        {
            // Without user management the list is left as the server sent it, indexes included.
            if (!this.bUmDef)
            {
                return;
            }
            ArrayList userInstances = null;
            rtmClient.GetInstancesUser(login, password, rep.strNameReport, ref userInstances);
            // Keeps only instances whose name the server lists for this login and report. Example:
            // server instances A, B, C with user list [C, A] leave A and C, in the server's order.
            instances.RemoveAll(inst => !userInstances.Contains(inst.strNameInstance));
            // links and lookups take an instance's index as its position in the list
            for (int i = 0; i < instances.Count; i++)
            {
                // Renumbers after filtering, so the example's A and C get indexes 0 and 1.
                instances[i].index = i;
            }
        }

        public bool GetProjectState(ref CmdInfoProj.ProjectState state)
        {
            // The session id the call returns is discarded; only the project state is handed back.
            Guid sessionId = Guid.Empty;
            return rtmClient.GetInfoProject(ref sessionId, ref state);
        }

        /// <summary>
        /// Reloads the instances of one report into the report list.
        /// </summary>
        public bool GetInstancesList(int reportId, ref List<SInstance> instances)
        {
            // An unknown report id returns false without asking the server.
            if (!this.reports.IsReport(reportId))
            {
                return false;
            }
            bool result = rtmClient.GetInstances(this.reports.GetReport(reportId), ref instances);
            // Filters with the stored AuthLogin and AuthPassword, not with arguments. The list is
            // stored into the report even when the client call returned false, and that call's
            // result is what this method returns.
            this.KeepUserInstances(this.AuthLogin, this.AuthPassword, this.reports.GetReport(reportId), instances);
            this.reports.SetInstanceList(reportId, instances);
            return result;
        }

        public bool GetBatchDefList(ref ArrayList batchDefList)
        {
            return rtmClient.GetBatchDefList(ref batchDefList);
        }

        public bool GetBatchIdInfoList(String batchDefName, DateTime start, DateTime end, ref List<BatchIdInfo> infoList)
        {
            return rtmClient.GetBatchIdInfoList(batchDefName, start, end, ref infoList);
        }
        #endregion

        #region user management
        public bool GetAuthUser(String login, String password, ref ResultInfoUM.AccesMask accessMask, ref String defaultReport)
        {
            return rtmClient.AuthUser(login, password, ref accessMask, ref defaultReport);
        }

        /// <summary>
        /// Fills reports.UMReports with the names of the reports the login may use.
        /// </summary>
        public bool GetUmReports(String login, String password)
        {
            // reports.UMReports is replaced with whatever list the client returns, even when the
            // call fails.
            List<String> list = null;
            bool result = rtmClient.GetReportsUser(login, password, ref list);
            this.reports.UMReports = list;
            return result;
        }

        /// <summary>
        /// Without user management everyone may generate, as PortalDataManager grants every right
        /// then; otherwise the logged-in mask must hold ACCESS_WEB_GENERATE.
        /// </summary>
        public bool CanGenerateReports()
        {
            if (!this.bUmDef)
            {
                return true;
            }
            // Needs both a login and every bit of ACCESS_WEB_GENERATE in the mask. Example: a mask
            // holding other rights but not that flag gives false.
            return this.LoggedIn && (this.AuthAccessMask & ResultInfoUM.AccesMask.ACCESS_WEB_GENERATE) == ResultInfoUM.AccesMask.ACCESS_WEB_GENERATE;
        }
        #endregion

        #region generation requests
        /// <summary>
        /// rqId is cleared before the call, so a caller sees Guid.Empty unless the client fills in
        /// an id. The other Gen* methods follow the same pattern.
        /// </summary>
        public bool GenStaticInstance(String reportName, String instanceName, String triggerId, String userName, WebElementList weList, ItemList itemList, out Guid rqId)
        {
            rqId = Guid.Empty;
            return rtmClient.GenStaticInstance(reportName, instanceName, triggerId, userName, weList, itemList, ref rqId);
        }

        public bool GenOriginalTimePeriod(String reportName, String instanceName, String userName, DateTime time, ItemList itemList, out Guid rqId)
        {
            rqId = Guid.Empty;
            return rtmClient.GenOriginalTimePeriod(reportName, instanceName, userName, time, itemList, ref rqId);
        }

        public bool GenDynFixedReport(String reportName, String instanceName, String userName, String timeDef, ItemList itemList, out Guid rqId)
        {
            rqId = Guid.Empty;
            return rtmClient.GenDynFixedReport(reportName, instanceName, userName, timeDef, itemList, ref rqId);
        }

        public bool GenDynAbsoluteReport(String reportName, String instanceName, String userName, String timeFrom, String timeTo, ItemList itemList, bool utcTime, out Guid rqId)
        {
            rqId = Guid.Empty;
            return rtmClient.GenDynAbsoluteReport(reportName, instanceName, userName, timeFrom, timeTo, itemList, utcTime, ref rqId);
        }

        public bool GenDynRelativeReport(String reportName, String instanceName, String userName, String timeFrom, String timeTo, ItemList itemList, out Guid rqId)
        {
            rqId = Guid.Empty;
            return rtmClient.GenDynRelativeReport(reportName, instanceName, userName, timeFrom, timeTo, itemList, ref rqId);
        }

        public bool GenBatchLast(String reportName, String instanceName, String userName, String batchName, int nCountBatch, ItemList itemList, out Guid rqId)
        {
            rqId = Guid.Empty;
            return rtmClient.GenBatchLast(reportName, instanceName, userName, batchName, nCountBatch, itemList, ref rqId);
        }

        public bool GenBatchCurrent(String reportName, String instanceName, String userName, String batchName, int nCountBatch, ItemList itemList, out Guid rqId)
        {
            rqId = Guid.Empty;
            return rtmClient.GenBatchCurrent(reportName, instanceName, userName, batchName, nCountBatch, itemList, ref rqId);
        }

        public bool GenBatchGolden(String reportName, String instanceName, String userName, String batchName, ItemList itemList, out Guid rqId)
        {
            rqId = Guid.Empty;
            return rtmClient.GenBatchGolden(reportName, instanceName, userName, batchName, itemList, ref rqId);
        }

        public bool GenBatchAbsolute(String reportName, String instanceName, String userName, String batchName, String batchID, ItemList itemList, out Guid rqId)
        {
            rqId = Guid.Empty;
            return rtmClient.GenBatchAbsolute(reportName, instanceName, userName, batchName, batchID, itemList, ref rqId);
        }

        public bool GenBatchSpecificInterval(String reportName, String instanceName, String userName, String batchName, String startBatchID, String endBatchID, ItemList itemList, out Guid rqId)
        {
            rqId = Guid.Empty;
            return rtmClient.GenBatchSpecificInterval(reportName, instanceName, userName, batchName, startBatchID, endBatchID, itemList, ref rqId);
        }
        #endregion
    }
}
