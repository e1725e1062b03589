/*
 * Sends report-generation requests for one report and instance through a PortalData object, then
 * waits for the server to finish. The caller sets data, reportName, instanceName and authUserName,
 * then calls one Generate method. Each of these turns its time or batch parameters into the
 * argument form of the matching PortalData call and receives a request id. On success it passes
 * RunResult by ref to GetReportGenStatus, which polls the server and fills in the output file
 * names. RunResult.result is reassigned on every call, but its other fields keep values from
 * earlier runs unless the new run fills them. GenerateWebReport instead calls the server API once,
 * with no polling, and records only the web file name.
 */
using System;
using System.Text;

using System.Threading;

using Nordemex.Core.Data;
using Nordemex.RtmCli;

namespace WebCore
{
    public class Generate
    {
        #region internal structures
        /// <summary>
        /// Output record shared by all generation calls: result is the success flag, rqId the
        /// server request id, the three name fields are filled by GetReportGenStatus, and webPath
        /// is filled only by GenerateWebReport.
        /// </summary>
        public class ReportGenStatusData
        {
            public bool result = false;
            public Guid rqId = Guid.Empty;
            public String reportName = "";
            public String instanceName = "";
            public String pdfName = "";
            public String xlsName = "";
            public String webPath = "";
        }

        /// <summary>
        /// Each non-default value matches one Generate method here; Unknown (0) is what
        /// generateType holds until a caller assigns it.
        /// </summary>
        public enum ReportType { Unknown = 0, Static, Fixed, Relative, Absolute, OrigTime, Batch, Web }
        #endregion

        #region variables
        /// <summary>
        /// Must be assigned before any Generate method runs, since each of them dereferences it or
        /// its WebRequestData.
        /// </summary>
        public PortalData data;

        /// <summary>
        /// A single instance reused across calls, so it describes only the most recent generation.
        /// </summary>
        public ReportGenStatusData RunResult = new ReportGenStatusData();
        /// <summary>
        /// Written only when GenerateWebReport fails; the other methods report failure through
        /// RunResult.result alone.
        /// </summary>
        public String RunResultMessage = "";
        public String reportName { get; set; }
        public String instanceName { get; set; }

        public String authUserName = "";

        public ReportType generateType;

        /// <summary>
        /// The Generate methods take their parameters as arguments, which shadow these fields of
        /// the same names; the methods do not read these fields.
        /// </summary>
        public Fixed fixedData;
        public Relative relativeData;
        public Absolute absoluteData;
        public OriginalTimePeriod originalData;
        public BatchBased batchData;
        #endregion
        #region GenerateStatic Method
        /// <summary>
        /// Sends the trigger id and web element list held in data.WebRequestData along with the
        /// report and instance names.
        /// </summary>
        public bool GenerateStaticReport()
        {
            Guid rqId = Guid.Empty;

            this.RunResult.result = data.GenStaticInstance(this.reportName, this.instanceName, data.WebRequestData.TriggerId, this.authUserName, data.WebRequestData.WebElementList, null, out rqId);
            if (this.RunResult.result)
            {
                this.RunResult.rqId = rqId;
                // Blocks until the server reports the request complete or the status query fails,
                // and may set result back to false.
                this.GetReportGenStatus(ref this.RunResult);
			}
			// Runs whether or not the request succeeded, so the pending web request data is used
			// up by this call either way.
			this.data.WebRequestData.Reset();
            
            return this.RunResult.result;
        }
        #endregion
        #region GenerateFixed Method
        /// <summary>
        /// Joins the three fixed-period fields with single spaces, e.g. strPeriod "P", iValue 3 and
        /// strType "T" give "P 3 T"; a null string field appends nothing, leaving the surrounding
        /// spaces.
        /// </summary>
        public bool GenerateDynFixedReport(Fixed fixedData)
        {
            System.Text.StringBuilder strBuilder = new StringBuilder();
            strBuilder.Append(fixedData.strPeriod + " ");
            strBuilder.Append(fixedData.iValue);
            strBuilder.Append(" " + fixedData.strType);
            Guid rqId = Guid.Empty;
            this.RunResult.result = this.data.GenDynFixedReport(this.reportName, this.instanceName, this.authUserName, strBuilder.ToString(), null, out rqId);
            if (this.RunResult.result)
            {
                this.RunResult.rqId = rqId;
                this.GetReportGenStatus(ref this.RunResult);
            }
            return this.RunResult.result;
        }
        #endregion
        #region GenerateRelative Method
        public bool GenerateDynRelativeReport(Relative relativeData)
        {
            // Builds the start offset as days-hours:minutes:seconds with no zero padding, e.g. 1,
            // 2, 3, 4 gives "1-2:3:4" and all zeros give "0-0:0:0".
            System.Text.StringBuilder strBuilder = new StringBuilder();
            strBuilder.Append(relativeData.iFromDays);
            strBuilder.Append("-");
            strBuilder.Append(relativeData.iFromHours);
            strBuilder.Append(":");
            strBuilder.Append(relativeData.iFromMinutes);
            strBuilder.Append(":");
            strBuilder.Append(relativeData.iFromSeconds);
            // The end offset uses the same layout from the iTo fields, and the two strings go to
            // the server in from, to order.
            System.Text.StringBuilder strBuilder2 = new StringBuilder();
            strBuilder2.Append(relativeData.iToDays);
            strBuilder2.Append("-");
            strBuilder2.Append(relativeData.iToHours);
            strBuilder2.Append(":");
            strBuilder2.Append(relativeData.iToMinutes);
            strBuilder2.Append(":");
            strBuilder2.Append(relativeData.iToSeconds);
            Guid rqId = Guid.Empty;
            this.RunResult.result = this.data.GenDynRelativeReport(this.reportName, this.instanceName, this.authUserName, strBuilder.ToString(), strBuilder2.ToString(), null, out rqId);
            if (this.RunResult.result)
            {
                this.RunResult.rqId = rqId;
                this.GetReportGenStatus(ref this.RunResult);
            }
            return this.RunResult.result;
        }
        #endregion
        #region GenerateAbsolute Method
        public bool GenerateDynAbsoluteReport(Absolute absoluteData)
        {
            // The strings built by ToString(0) and ToString(1) are passed to the server in that
            // order, together with the useUTCTime flag.
            string strTimeFrom = absoluteData.ToString(0);
            string strTimeTo = absoluteData.ToString(1);
            Guid rqId = Guid.Empty;
            this.RunResult.result = this.data.GenDynAbsoluteReport(this.reportName, this.instanceName, this.authUserName, strTimeFrom, strTimeTo, null, absoluteData.useUTCTime, out rqId);

            if (this.RunResult.result)
            {
                this.RunResult.rqId = rqId;
                this.GetReportGenStatus(ref this.RunResult);
            }
            return this.RunResult.result;
        }
        #endregion
        #region GenerateBatch Method
        public bool GenerateBatchReport(BatchBased batchData)
        {
            // Reset first so that a null or unrecognized mode ends with false, without a server
            // call or a status poll.
            this.RunResult.result = false;
            Guid rqId = Guid.Empty;
            // A specific batch id interval overrides strMode completely; the mode is consulted
            // only when bSpecificBatchId is false.
            if (!batchData.bSpecificBatchId)
            {
                string strMode;
                if ((strMode = batchData.strMode) != null)
                {
                    // Mode names are matched exactly and case-sensitively: "last" and "current"
                    // also pass iCount, "golden_batch" passes only the batch name, and
                    // "abs_batch_id" adds strAbsoluteName.
                    if (!(strMode == "last"))
                    {
                        if (!(strMode == "current"))
                        {
                            if (!(strMode == "golden_batch"))
                            {
                                if (strMode == "abs_batch_id")
                                {
                                    this.RunResult.result = this.data.GenBatchAbsolute(this.reportName, this.instanceName, this.authUserName, batchData.strBatchName, batchData.strAbsoluteName, null, out rqId);
                                }
                            }
                            else
                            {
                                this.RunResult.result = this.data.GenBatchGolden(this.reportName, this.instanceName, this.authUserName, batchData.strBatchName, null, out rqId);
                            }
                        }
                        else
                        {
                            this.RunResult.result = this.data.GenBatchCurrent(this.reportName, this.instanceName, this.authUserName, batchData.strBatchName, batchData.iCount, null, out rqId);
                        }
                    }
                    else
                    {
                        this.RunResult.result = this.data.GenBatchLast(this.reportName, this.instanceName, this.authUserName, batchData.strBatchName, batchData.iCount, null, out rqId);
                    }
                }
            }
            else
            {
                this.RunResult.result = this.data.GenBatchSpecificInterval(this.reportName, this.instanceName, this.authUserName, batchData.strBatchName, batchData.specificBatchId.strBatchIdIntervalFrom, batchData.specificBatchId.strBatchIdIntervalTo, null, out rqId);
            }
            if (this.RunResult.result)
            {
                this.RunResult.rqId = rqId;
                this.GetReportGenStatus(ref this.RunResult);
            }
            return this.RunResult.result;
        }
        #endregion
        #region GenerateOrigTime Method
        public bool GenerateReportOrigTime(OriginalTimePeriod time)
        {
            DateTime date;
            Guid rqId = Guid.Empty;

            // When iYear is 0 a fixed date is sent instead, because DateTime rejects year 0 with
            // ArgumentOutOfRangeException; a nonzero year with an invalid month, day or time still
            // throws.
            if (time.iYear != 0)
            {
                date = new DateTime(time.iYear, time.iMonth, time.iDay,
                time.iHour, time.iMinute, time.iSecond);
            }
            else
            {
                date = new DateTime(1970, 2, 1);
            }
                this.RunResult.result = data.GenOriginalTimePeriod(this.reportName,
                   this.instanceName,
                   this.authUserName,
                   date,
                   null,
                   out rqId);
            if (this.RunResult.result)
            {
                this.RunResult.rqId = rqId;
                this.GetReportGenStatus(ref this.RunResult);
            }
            return this.RunResult.result;
        }
        #endregion
        #region GetReportGenStatus Method
        /// <summary>
        /// Polls once a second until Done with no timeout; a failed poll, or a request done with an
        /// error code, ends with result false. If the server never reaches Done this blocks the
        /// request thread forever.
        /// </summary>
        public void GetReportGenStatus(ref ReportGenStatusData rdata)
        {
            Nordemex.Core.Generation.RequestState state = Nordemex.Core.Generation.RequestState.WaitProcessing;
            ReportFileStruct name = new ReportFileStruct();
            int genRc = 0;

            // The first query runs before any sleep, so a request that is already complete returns
            // without waiting; its return value is not checked, only the state it writes.
            Nordemex.RtmCli.Api.GetGenerationRequestStateEx(RtmClient.DEFAULT_RTM_SRV_ADDRESS, rdata.rqId, ref genRc, ref state, ref name);
            while (state != Nordemex.Core.Generation.RequestState.Complete)
            {
                Thread.Sleep(1000);
                // A return of Invalid stops polling with result false and leaves the name fields
                // from any earlier run in place.
                if (Nordemex.RtmCli.Api.GetGenerationRequestStateEx(RtmClient.DEFAULT_RTM_SRV_ADDRESS, rdata.rqId, ref genRc, ref state, ref name) == Nordemex.Core.Generation.RequestState.Invalid)
                {
                    rdata.result = false;
                    return;
                }
            }
            // Copies the file names the server reported even when genRc is nonzero.
            rdata.reportName = name.m_strReportName;
            rdata.instanceName = name.m_strInstanceName;
            rdata.pdfName = name.m_strPdfFile;
            rdata.xlsName = name.m_strXlsFile;
            // Completion alone is not success: a request that finished with a nonzero generation
            // code yields false.
            rdata.result = genRc == 0;
        }
        #endregion
        #region GenerateWebReport Method
        public bool GenerateWebReport()
        {
            string webPath = "";
            // A single synchronous call that returns the generated web file path in webPath; no
            // request id is produced and GetReportGenStatus is not used.
            Nordemex.Err res = Nordemex.RtmCli.Api.GenerateWebRep(RtmClient.DEFAULT_RTM_SRV_ADDRESS, reportName, instanceName, authUserName, data.WebRequestData.TriggerId, data.WebRequestData.WebElementList, true, ref webPath );

            // Resets the pending web request data before the result is checked, so it is consumed
            // on failure as well as on success.
            data.WebRequestData.Reset();
            if (res == Nordemex.Err.Ok)
            {
                // Keeps only the file name part of the returned path, e.g. "dir\sub\page.htm"
                // becomes "page.htm".
                RunResult.webPath = System.IO.Path.GetFileName(webPath);
                RunResult.result = true;
            }
            else
            {
                // The Err value's enum name is appended, e.g. "Report generation failed - "
                // followed by that name.
                RunResultMessage = "Report generation failed - " + res.ToString();
                RunResult.result = false;
            }
            return RunResult.result;
        }
        #endregion
    }
}
