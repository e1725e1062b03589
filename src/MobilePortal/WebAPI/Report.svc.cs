/*
 * Exposes report browsing and report generation to mobile clients as WCF operations. Each
 * operation first checks the caller through Session.Instance, in most cases via IsAuthReport. It
 * then either queries the report server through RtmClient or sends a command object to
 * RtmClient.DEFAULT_RTM_SRV_ADDRESS. Generation calls return a request ID as a string, which the
 * client passes to GetRequestState or GetWebRequestState to poll progress. Apart from
 * IsAuthReport, which has no catch, each operation turns errors and exceptions into a null result
 * and writes the reason to the shared Globals.LastErrorMessage. The Data namespace holds the
 * contracts these operations serialize.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Activation;
using WebCore;
using Nordemex.RemoteCommand;
using Nordemex.CommLib;

namespace MobilePortal.WebAPI
{
    /// <summary>
    /// Allowed compatibility lets the service run in the ASP.NET pipeline when the host turns it
    /// on, and SessionMode.Allowed accepts both sessionful and sessionless bindings.
    /// </summary>
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
    [ServiceContract(Namespace = "", SessionMode = SessionMode.Allowed)]
       public class Report
    {
        // ==================================================
        //             Reports information
        // ==================================================
        [OperationContract]
        public static bool IsAuthReport(string reportName)
        {
            // Only this method clears the shared message on entry; the other operations write it
            // only when they fail.
            Globals.LastErrorMessage = "";
            //check session authorized
            if (Session.Instance.NeedAuth())
            {
                if (Session.Instance.IsAuthorized() && Session.Instance.WebAccessEnabled())
                {
                    RtmClient rapi = new RtmClient();
                    //get authorized  report list
                    List<string> ReportNames = new List<string>();
                    // Fills ReportNames with the names the session user may open; a false return
                    // means the list could not be fetched, which is different from an empty list.
                    if (rapi.GetReportsUser(Session.Instance.SessionAuthUser, "", ref ReportNames))
                    {
                        foreach (var name in ReportNames)
                        {
                            // Plain string equality, so the match is exact and case-sensitive.
                            if (name == reportName)
                            {
                                return true;
                            }
                        }
                        Globals.LastErrorMessage = "Report not authorized";
                        return false;
                    }
                    else
                    {
                        Globals.LastErrorMessage = "Cant get authorized report list";
                        return false;
                    }
                }
                else
                {
                    Globals.LastErrorMessage = "Not authorized";
                    return false;
                }
            }
            else
            {
                // In this branch IsAuthorized is never consulted and no message is set, so a false
                // result leaves LastErrorMessage empty.
                return Session.Instance.WebAccessEnabled();
            }
        }

        [OperationContract]
        public Data.ReportItem[] GetInstanceList(string reportName)
        {
            try
            {
                // A false result here already carries IsAuthReport's message, so this branch
                // returns null without writing a new one.
                if (IsAuthReport(reportName))
                {
                    RtmClient rapi = new RtmClient();

                    //get report status
                    List<Nordemex.Core.Data.ReportInfoStruct> aReportInfo = new List<Nordemex.Core.Data.ReportInfoStruct>();
                    if (rapi.GetReportStatus(reportName, "", ref aReportInfo))
                    {
                        // Only the first status entry is used. An empty status list throws at the
                        // index, and the catch below turns that into null with the exception
                        // message.
                        SReport report = new SReport(aReportInfo[0], 0);

                        //get instance list
                        List<SInstance> aInstances = new List<SInstance>();
                        if (rapi.GetInstances(report, ref aInstances))
                        {
                            List<Data.ReportItem> aReportItems = new List<Data.ReportItem>();
                            //convert instances
                            foreach (var instance in aInstances)
                            {
                                // Each instance becomes an Instance-type item that also carries
                                // its parent report's name, level and format.
                                aReportItems.Add(new Data.ReportItem(instance));
                            }
                            return aReportItems.ToArray();
                        }
                        else
                        {
                            Globals.LastErrorMessage = "Cant get report instance list";
                            return null;

                        }
                    }
                    else
                    {
                        Globals.LastErrorMessage = "Cant get report status";
                        return null;

                    }
                }
                else
                {
                    return null;
                }

            }
            catch (System.Exception e)
            {
                // Exceptions from the report client, the list index or the conversions all end
                // here.
                Globals.LastErrorMessage = e.Message;
                return null;
            }
        }

        [OperationContract]
        public Data.ReportItem[] GetReportList(string path)
        {
            try
            {
                // Unlike IsAuthReport, this requires both IsAuthorized and WebAccessEnabled even
                // when NeedAuth is false.
                if (Session.Instance.IsAuthorized() && Session.Instance.WebAccessEnabled())
                {
                    RtmClient rapi = new RtmClient();

                    //get authorized  report list
                    List<SReport> ARreports = new List<SReport>();
                    List<SReport> ARauthorizedReports = new List<SReport>();
                    // Fetches every report first; the user filter below is applied in memory
                    // against this list.
                    if (rapi.GetReports(ref ARreports))
                    {
                        if (Session.Instance.NeedAuth())
                        {
                            List<string> ReportNames = new List<string>();
                            if (rapi.GetReportsUser(Session.Instance.SessionAuthUser, "", ref ReportNames))
                            {
                                // The outer loop follows the allowed names and the inner loop
                                // takes the first report with that name, so the result keeps the
                                // order of ReportNames. An allowed name with no matching report is
                                // silently skipped.
                                foreach (var name in ReportNames)
                                {
                                    foreach (var report in ARreports)
                                    {
                                        if (report.strNameReport == name)
                                        {
                                            ARauthorizedReports.Add(report);
                                            break;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                Globals.LastErrorMessage = "Cant get authorized report list";
                                return null;
                            }
                        }
                        else
                        {
                            // Without authentication the full list is used as is; this is the same
                            // list object, not a copy.
                            ARauthorizedReports = ARreports;
                        }
                        //create unified list of objects
                        List<Data.ReportItem> aReportItems = new List<Data.ReportItem>();
                        //add  current reportpath
                        if (path.Length > 1)
                        {
                            AddPathEntry(ref aReportItems, "..");
                            path = path + "/";
                        }

                        //enumerate path
                        foreach (var report in ARauthorizedReports)
                        {
                            // For example, level "Plant/Line1" with path "/Plant/" gives rPath
                            // "/Plant/Line1" and part "Line1", so folder "Line1" is listed. At
                            // root "/", level "A/B" lists folder "A".
                            string rPath = "/" + report.reportInfo.m_strReportLevel;
                            if (rPath.StartsWith(path))
                            {
                                string part = rPath.Substring(path.Length);
                                string[] parts = part.Split('/');
                                // An empty first segment means the report sits directly in this
                                // folder, as with level "" at root. No folder entry is added for
                                // it; the second pass lists it as a report instead.
                                if (parts[0].Length > 0)
                                    AddPathEntry(ref aReportItems, parts[0]);
                            }
                        }

                        //enumerate reports
                        foreach (var report in ARauthorizedReports)
                        {
                            // The second pass puts the level in the same "/level/" form as the
                            // adjusted path. Level "Plant" becomes "/Plant/" and matches path
                            // "/Plant/", and an empty level becomes "/" and matches the root. Only
                            // reports directly at this level are listed.
                            string rPath = report.reportInfo.m_strReportLevel;
                            if (rPath.Length > 0)
                            {
                                rPath = "/" + rPath + "/";
                            }
                            else
                            {
                                rPath = "/";
                            }
                            if (rPath == path)
                            {
                                aReportItems.Add(new Data.ReportItem(report));
                            }
                        }
                        // The result order is ".." first (if any), then folders in first-seen
                        // order, then reports in the order of the authorized list.
                        return aReportItems.ToArray();
                    }
                    else
                    {
                        Globals.LastErrorMessage = "Cant get report list";
                        return null;

                    }
                }
                else
                {
                    Globals.LastErrorMessage = "Not authorized";
                    return null;
                }

            }
            catch (System.Exception e)
            {
                Globals.LastErrorMessage = e.Message;
                return null;
            }
        }
        // ==================================================
        //           Generate static report
        // ==================================================
        [OperationContract]
        public string GenerateStaticReport(string reportName, string instanceName, int formatMask)
        {
            try
            {
                if (IsAuthReport(reportName))
                {
                    RtmClient rapi = new RtmClient();
                    //generate report
                    Guid rqId = Guid.Empty;
                    // A fixed selected time is passed for every static request; callers cannot
                    // choose it.
                    DateTime dtSelectedTime = new DateTime(1970, 02, 01);

                    // Calls the generation API directly instead of sending a command object.
                    // formatMask is cast to FormatType without any range check, so any integer is
                    // passed on. On success the API fills rqId through the ref argument.
                    int errorValue = Nordemex.RtmCli.Api.GenerateStaticReport(
                        RtmClient.DEFAULT_RTM_SRV_ADDRESS,
                        reportName,
                        instanceName,
                        Session.Instance.SessionAuthUser,
                        dtSelectedTime,
                        (Nordemex.Report.FormatType)(formatMask),
                        default(Nordemex.Report.TargetType),
                        null,
                        ref rqId);

                    // The API reports its outcome as an int, compared here with the Ok member of
                    // Nordemex.Err.
                    if (errorValue == (int)Nordemex.Err.Ok)
                    {
                        // This GUID string is what a client passes to GetRequestState to poll the
                        // result.
                        return rqId.ToString();
                    }
                    else
                    {
                        Globals.LastErrorMessage = "Can't generate static report result=" + errorValue;
                        return null;
                    }
                }
                else
                {
                    // This overwrites whatever IsAuthReport wrote, so the caller sees only this
                    // text.
                    Globals.LastErrorMessage = "No access to report" + reportName;
                    return null;
                }

            }
            catch (System.Exception e)
            {
                Globals.LastErrorMessage = e.Message;
                return null;
            }


        }

        // ==================================================
        //           Generate web report
        // ==================================================
        [OperationContract]
        public string GenerateWebReport(string reportName, string instanceName)
        {
            try
            {
                if (IsAuthReport(reportName))
                {
                    // The web-report request goes as a CmdWebRep command with the mobile template,
                    // instead of through the Api call used for static reports.
                    CmdWebRep cmdWR = new CmdWebRep();
                    cmdWR.OpType = CmdWebRep.OperationType.GenRep;
                    cmdWR.ReportName = reportName;
                    cmdWR.InstanceName = instanceName;
                    cmdWR.UserName = Session.Instance.SessionAuthUser;
                    cmdWR.TemplateType = Nordemex.Core.Data.WebTemplateType.Mobile;

                    ResultCmdWebRep res = new ResultCmdWebRep();
                    Nordemex.CommLib.Client cmdCli = new Nordemex.CommLib.Client(RtmClient.DEFAULT_RTM_SRV_ADDRESS);
                    // There are two result codes. cmdResult tells whether the command exchange
                    // with the server succeeded, and res.Rc carries the server's own result for
                    // the command; both must be Ok.
                    Nordemex.Err cmdResult = cmdCli.ExecuteCommand(cmdWR, res);
                    if (cmdResult == Nordemex.Err.Ok)
                    {
                        if (res.Rc == Nordemex.Err.Ok)
                        {
                            // Poll this ID with GetWebRequestState, not GetRequestState.
                            return res.RqId.ToString();
                        }
                        else
                        {
                            Globals.LastErrorMessage = "Error generating request result=" + res.Rc;
                            return null;
                        }
                    }
                    else
                    {
                        Globals.LastErrorMessage = "RTM request failed result=" + cmdResult;
                        return null;
                    }
                }
                else
                {
                    Globals.LastErrorMessage = "No access to web report" + reportName;
                    return null;
                }

            }
            catch (System.Exception e)
            {
                Globals.LastErrorMessage = e.Message;
                return null;
            }
        }

        // ==================================================
        //            Get request state
        // ==================================================

        [OperationContract]
        public Data.ReportState GetRequestState(string sRqId)
        {
            try
            {
                // Only session authorization is checked here; there is no per-report or web-access
                // check, so any authorized session that knows a request ID can read its state.
                if(Session.Instance.IsAuthorized())
                {
                    RtmClient rapi = new RtmClient();
                    //convert request id from string

                    Guid rqId = new Guid(sRqId);
                    //get request result
                    Nordemex.Core.Generation.RequestState reqState = Nordemex.Core.Generation.RequestState.WaitProcessing;
                    Data.ReportState repState = new Data.ReportState();
                    Nordemex.Core.Data.ReportFileStruct reportFileStruct = new Nordemex.Core.Data.ReportFileStruct();
                    int errorValue=-1;
                    // The call's return value is not used; the outcome is read only from
                    // errorValue, which the call writes through its ref argument.
                    Nordemex.RtmCli.Api.GetGenerationRequestStateEx(RtmClient.DEFAULT_RTM_SRV_ADDRESS, rqId, ref errorValue, ref reqState,ref reportFileStruct);
                    if (errorValue==(int)Nordemex.Err.Ok)
                    {
                         repState.reportName = reportFileStruct.m_strReportName;
                         repState.instanceName = reportFileStruct.m_strInstanceName;
                         repState.pdfName = reportFileStruct.m_strPdfFile;
                         repState.xlsName = reportFileStruct.m_strXlsFile;
                         // genTime takes the PDF timestamp when a PDF file name is present,
                         // otherwise the XLS timestamp, and otherwise stays empty. The DateTime is
                         // formatted with the server's current culture.
                         if (reportFileStruct.m_strPdfFile.Length > 0)
                         {
                             repState.genTime = reportFileStruct.m_dtPdfTimestamp.ToString();
                         }
                         else if (reportFileStruct.m_strXlsFile.Length > 0)
                         {
                             repState.genTime = reportFileStruct.m_dtXlsTimestamp.ToString();
                         }
                         
                         // Always Ok in this branch; the generation progress itself is carried in
                         // state.
                         repState.result = errorValue;
                         repState.state = (int)reqState;
                         // Echoes the caller's string rather than rqId.ToString(), so the client
                         // gets back exactly what it sent.
                         repState.rqId = sRqId;
                         return repState;
                    }
                    else
                    {
                        Globals.LastErrorMessage = "Can't get request state result=" + errorValue;
                        return null;
                    }
            
                }
                else
                {
                    Globals.LastErrorMessage = "Session not authorized to get report state";
                    return null;
                }

            }
            catch(System.Exception e)
            {
                Globals.LastErrorMessage = e.Message;
                return null;
            }
        }

        [OperationContract]
        public Data.ReportState GetWebRequestState(string sRqId)
        {
            try
            {
                if (Session.Instance.IsAuthorized())
                {
                    RtmClient rapi = new RtmClient();
                    //convert request id from string

                    Guid rqId = new Guid(sRqId);
                    //get request result
                    Nordemex.Core.Generation.RequestState reqState = Nordemex.Core.Generation.RequestState.WaitProcessing;
                    // This is the opposite of GetRequestState: here the API's return value decides
                    // success, and errorValue is only the request's own result, passed back to the
                    // client.
                    Nordemex.Err errorValue = Nordemex.Err.NotFound;
                    Data.ReportState repState = new Data.ReportState();
                    // The web path is written straight into the contract through its field, so the
                    // ref argument needs no temporary.
                    if (Nordemex.RtmCli.Api.GetGenWebRepRqState(RtmClient.DEFAULT_RTM_SRV_ADDRESS, rqId, ref reqState, ref errorValue, ref repState.webPath) == Nordemex.Err.Ok)
                    {
                        // result can be a non-Ok code even though this branch returns a state
                        // object.
                        repState.result = (int)errorValue;
                        repState.state = (int)reqState;
                        repState.rqId = sRqId;
                        return repState;
                    }
                    else
                    {
                        Globals.LastErrorMessage = "Can't get web request state";
                        return null;
                    }

                }
                else
                {
                    Globals.LastErrorMessage = "Session not authorized to get web report state";
                    return null;
                }

            }
            catch (System.Exception e)
            {
                Globals.LastErrorMessage = e.Message;
                return null;
            }
        }

        // ==================================================
        //           Private functions
        // ==================================================


        protected void AddPathEntry(ref List<Data.ReportItem> entries, string path)
        {
            // A linear scan over Path entries only, so a report item whose path text matches does
            // not block a folder entry. Each call costs O(n).
            foreach (var e in entries)
            {
                if (e.nodeType == Data.ReportItem.EntryType.Path)
                {
                    if (e.path == path)
                    {
                        return;
                    }
                }
            }
            // The entry is added only when no folder with this name is already listed, so one
            // folder appears once however many reports it contains.
            entries.Add(new Data.ReportItem(path));
        }


        // ==================================================
        //           Time branch reports
        // ==================================================
        private string RunTimeRep(CmdGenTimeRep cmd)
        {
            // RunTimeRep is the shared tail for the time-branch operations. It overwrites the
            // request source, format, user and item list, so callers set only the operation type,
            // names and times.
            cmd.m_nGenRequestSource = Nordemex.Report.GenRequestSource.Mobile;
            cmd.m_FormatMask = Nordemex.Report.FormatType.Pdf;
            cmd.UserName = Session.Instance.SessionAuthUser;
            cmd.itemList = null;
            ResultCmdGenRep res = new ResultCmdGenRep();
            Client cmdCli = new Client(RtmClient.DEFAULT_RTM_SRV_ADDRESS);
            // Same two-level result check as GenerateWebReport: both the exchange result and
            // res.Rc must be Ok.
            Nordemex.Err cmdResult = cmdCli.ExecuteCommand(cmd, res);

            if (cmdResult == Nordemex.Err.Ok)
            {
                if (res.Rc == Nordemex.Err.Ok)
                {
                    return res.RqId.ToString();
                }
                else
                {
                    Globals.LastErrorMessage = "Error generating request result=" + res.Rc;
                    return null;
                }
            }
            else
            {
                Globals.LastErrorMessage = "RTM request failed result=" + cmdResult;
                return null;
            }

        }
        // ==================================================
        //           Generate fixed time branch report
        // ==================================================
        [OperationContract]
        public string GenerateFixedReport(string reportName, string instanceName,string timeDef)
        {
            try
            {
                if (IsAuthReport(reportName))
                {
                    CmdGenTimeRep cmdGR = new CmdGenTimeRep();
                    cmdGR.OpType = CmdGenTimeRep.OperationType.TimeFixed;
                    cmdGR.m_strRepName = reportName;
                    cmdGR.m_strInstName = instanceName;
                    // The time definition string is passed through unparsed; its syntax is
                    // checked, if at all, by the server.
                    cmdGR.m_strFixTimeDef = timeDef;

                    return RunTimeRep(cmdGR);
                }
                else
                {
                    Globals.LastErrorMessage = "No access to web report" + reportName;
                    return null;
                }

            }
            catch (System.Exception e)
            {
                Globals.LastErrorMessage = e.Message;
                return null;
            }
        }
        // ==================================================
        //           Generate relative time branch report
        // ==================================================
        [OperationContract]
        public string GenerateRelativeReport(string reportName, string instanceName,string relTimeFrom, string relTimeTo)
        {
            try
            {
                if (IsAuthReport(reportName))
                {
                    CmdGenTimeRep cmdGR = new CmdGenTimeRep();
                    // The relative bounds go into the same start and end fields as the absolute
                    // variant; only OpType tells the server how to read them.
                    cmdGR.OpType = CmdGenTimeRep.OperationType.TimeRelative;
                    cmdGR.m_strRepName = reportName;
                    cmdGR.m_strInstName = instanceName;
                    cmdGR.m_strStartTime = relTimeFrom;
                    cmdGR.m_strEndTime = relTimeTo;

                    return RunTimeRep(cmdGR);
                }
                else
                {
                    Globals.LastErrorMessage = "No access to web report" + reportName;
                    return null;
                }

            }
            catch (System.Exception e)
            {
                Globals.LastErrorMessage = e.Message;
                return null;
            }
        }
        // ==================================================
        //           Generate absolute time branch report
        // ==================================================
        [OperationContract]
        public string GenerateAbsoluteReport(string reportName, string instanceName, string timeFrom, string timeTo)
        {
            try
            {
                if (IsAuthReport(reportName))
                {
                    CmdGenTimeRep cmdGR = new CmdGenTimeRep();
                    // The start and end strings are forwarded unparsed, so their format is
                    // whatever the server accepts.
                    cmdGR.OpType = CmdGenTimeRep.OperationType.TimeAbsolute;
                    cmdGR.m_strRepName = reportName;
                    cmdGR.m_strInstName = instanceName;
                    cmdGR.m_strStartTime = timeFrom;
                    cmdGR.m_strEndTime = timeTo;

                    return RunTimeRep(cmdGR);
                }
                else
                {
                    Globals.LastErrorMessage = "No access to web report" + reportName;
                    return null;
                }

            }
            catch (System.Exception e)
            {
                Globals.LastErrorMessage = e.Message;
                return null;
            }
        }
        // ==================================================
        //           Generate historical original report
        // ==================================================
        [OperationContract]
        public string GenerateOriginalReport(string reportName, string instanceName, DateTime origTime)
        {
            try
            {
                if (IsAuthReport(reportName))
                {
                    // This builds a CmdGenRep inline instead of using RunTimeRep, but applies the
                    // same defaults: mobile source, PDF format and the session user.
                    CmdGenRep cmdGR = new CmdGenRep();
                    cmdGR.m_iOperationType = CmdGenRep.OperationType.GenRep;
                    cmdGR.m_nGenRequestSource = Nordemex.Report.GenRequestSource.Mobile;
                    cmdGR.m_strRepName = reportName;
                    cmdGR.m_strInstName = instanceName;
                    cmdGR.m_FormatMask = Nordemex.Report.FormatType.Pdf;
                    cmdGR.UserName =Session.Instance.SessionAuthUser;
                    // The caller's origTime becomes the command's current time, which is the point
                    // in history the report is generated for.
                    cmdGR.currTime = origTime;
                    ResultCmdGenRep res = new ResultCmdGenRep();
                    Client cmdCli = new Client(RtmClient.DEFAULT_RTM_SRV_ADDRESS);
                    Nordemex.Err cmdResult = cmdCli.ExecuteCommand(cmdGR, res);

                    if (cmdResult == Nordemex.Err.Ok)
                    {
                        if (res.Rc == Nordemex.Err.Ok)
                        {
                            return res.RqId.ToString();
                        }
                        else
                        {
                            Globals.LastErrorMessage = "Error generating request result=" + res.Rc;
                            return null;
                        }
                    }
                    else
                    {
                        Globals.LastErrorMessage = "RTM request failed result=" + cmdResult;
                        return null;
                    }
                }
                else
                {
                    Globals.LastErrorMessage = "No access to web report" + reportName;
                    return null;
                }

            }
            catch (System.Exception e)
            {
                Globals.LastErrorMessage = e.Message;
                return null;
            }
        }
        // ==================================================
        //            Batch reports
        // ==================================================
        private string RunBatchRep(CmdGenBatchRep cmd )
        {
            // Same defaults and result handling as RunTimeRep, but for batch commands. It
            // overwrites source, format, user and item list on every call.
            cmd.m_nGenRequestSource = Nordemex.Report.GenRequestSource.Mobile;
            cmd.m_FormatMask = Nordemex.Report.FormatType.Pdf;
            cmd.UserName = Session.Instance.SessionAuthUser;
            cmd.itemList = null;
            ResultCmdGenRep res = new ResultCmdGenRep();
            Client cmdCli = new Client(RtmClient.DEFAULT_RTM_SRV_ADDRESS);
            Nordemex.Err cmdResult = cmdCli.ExecuteCommand(cmd, res);

            if (cmdResult == Nordemex.Err.Ok)
            {
                if (res.Rc == Nordemex.Err.Ok)
                {
                    return res.RqId.ToString();
                }
                else
                {
                    Globals.LastErrorMessage = "Error generating request result=" + res.Rc;
                    return null;
                }
            }
            else
            {
                Globals.LastErrorMessage = "RTM request failed result=" + cmdResult;
                return null;
            }
        }

        [OperationContract]
        public string GenerateBatcLastReport(string reportName, string instanceName, string batchName, int batchNumber)
        {
            try
            {
                if (IsAuthReport(reportName))
                {
                    CmdGenBatchRep cmdGR = new CmdGenBatchRep();
                    // This and GenerateBatchCurrentReport share OpType BatchRelative and differ
                    // only in the "last" or "current" definition string. batchNumber is passed as
                    // the batch count.
                    cmdGR.OpType = CmdGenBatchRep.OperationType.BatchRelative;
                    cmdGR.m_strRelBatchDef = "last";
                    cmdGR.m_strRepName = reportName;
                    cmdGR.m_strInstName = instanceName;
                    cmdGR.m_strBatchDefName = batchName;
                    cmdGR.m_iBatchCnt = batchNumber;
                    return RunBatchRep(cmdGR);
                }
                else
                {
                    Globals.LastErrorMessage = "No access to web report" + reportName;
                    return null;
                }

            }
            catch (System.Exception e)
            {
                Globals.LastErrorMessage = e.Message;
                return null;
            }
        }
        [OperationContract]
        public string GenerateBatchCurrentReport(string reportName, string instanceName, string batchName, int batchNumber)
        {
            try
            {
                if (IsAuthReport(reportName))
                {
                    CmdGenBatchRep cmdGR = new CmdGenBatchRep();
                    cmdGR.OpType = CmdGenBatchRep.OperationType.BatchRelative;
                    cmdGR.m_strRelBatchDef = "current";
                    cmdGR.m_strRepName = reportName;
                    cmdGR.m_strInstName = instanceName;
                    cmdGR.m_strBatchDefName = batchName;
                    cmdGR.m_iBatchCnt = batchNumber;
                    return RunBatchRep(cmdGR);
                }
                else
                {
                    Globals.LastErrorMessage = "No access to web report" + reportName;
                    return null;
                }

            }
            catch (System.Exception e)
            {
                Globals.LastErrorMessage = e.Message;
                return null;
            }
        }

        [OperationContract]
        public string GenerateBatchGoldenReport(string reportName, string instanceName, string batchName)
        {
            try
            {
                if (IsAuthReport(reportName))
                {
                    CmdGenBatchRep cmdGR = new CmdGenBatchRep();
                    // A golden-batch request names only the batch definition; no batch ID or count
                    // is set.
                    cmdGR.OpType = CmdGenBatchRep.OperationType.BatchGolden;
                    cmdGR.m_strRepName = reportName;
                    cmdGR.m_strInstName = instanceName;
                    cmdGR.m_strBatchDefName = batchName;
                    return RunBatchRep(cmdGR);
                }
                else
                {
                    Globals.LastErrorMessage = "No access to web report" + reportName;
                    return null;
                }

            }
            catch (System.Exception e)
            {
                Globals.LastErrorMessage = e.Message;
                return null;
            }
        }
        [OperationContract]
        public string GenerateBatchAbsReport(string reportName, string instanceName, string batchName, string batchId)
        {
            try
            {
                if (IsAuthReport(reportName))
                {
                    CmdGenBatchRep cmdGR = new CmdGenBatchRep();
                    cmdGR.OpType = CmdGenBatchRep.OperationType.BatchAbsolute;
                    cmdGR.m_strRepName = reportName;
                    cmdGR.m_strInstName = instanceName;
                    cmdGR.m_strBatchDefName = batchName;
                    // Start and end are set to the same ID, which asks for a single batch as an
                    // interval of one.
                    cmdGR.m_strBatchIDStart = batchId;
                    cmdGR.m_strBatchIDEnd = batchId;
                    return RunBatchRep(cmdGR);
                }
                else
                {
                    Globals.LastErrorMessage = "No access to web report" + reportName;
                    return null;
                }

            }
            catch (System.Exception e)
            {
                Globals.LastErrorMessage = e.Message;
                return null;
            }
        }

        [OperationContract]
        public string GenerateBatchIntervalReport(string reportName, string instanceName, string batchName, string fromId,string toId)
        {
            try
            {
                if (IsAuthReport(reportName))
                {
                    CmdGenBatchRep cmdGR = new CmdGenBatchRep();
                    // Uses the same OpType as GenerateBatchAbsReport, with different start and end
                    // IDs to span a range.
                    cmdGR.OpType = CmdGenBatchRep.OperationType.BatchAbsolute;
                    cmdGR.m_strRepName = reportName;
                    cmdGR.m_strInstName = instanceName;
                    cmdGR.m_strBatchDefName = batchName;
                    cmdGR.m_strBatchIDStart = fromId;
                    cmdGR.m_strBatchIDEnd = toId;
                    return RunBatchRep(cmdGR);
                }
                else
                {
                    Globals.LastErrorMessage = "No access to web report" + reportName;
                    return null;
                }

            }
            catch (System.Exception e)
            {
                Globals.LastErrorMessage = e.Message;
                return null;
            }
        }
    } 
}
 
    // ***********************************************
    //                  DATA
    // ***********************************************
    namespace MobilePortal.Data
    {
        // ==================================================
        //            Report info
        // ==================================================
        [DataContract]
        public class ReportItem
        {
            /// <summary>
            /// nodeType tells clients which of the three ReportItem constructors produced an item.
            /// </summary>
            [DataContract]
            public  enum EntryType{
                [EnumMember] Unknown = 0,
                [EnumMember] Path = 1,
                [EnumMember] Report = 2,
                [EnumMember] Instance = 3
            }
            /// <summary>
            /// A flags enum, so a report format can combine bits; for example, Pdf and Web together
            /// give 0x9. No member has the value 0x2.
            /// </summary>
            [DataContract, Flags]
            public enum ReportFormat{
             [EnumMember] Unknown=0,
             [EnumMember] Pdf         = 0x1,
             [EnumMember] Excel       = 0x4,
             [EnumMember] Web         = 0x8
            }
            
            [DataMember]
            public EntryType nodeType = EntryType.Unknown;
            [DataMember]
            public String reportName = "";
            [DataMember]
            public String instanceName = "";
            [DataMember]
            public String description = "";
            [DataMember]
            public String path = "";
            [DataMember]
            public String lastGenTime = "";
            [DataMember]
            public String nextGenTime = "";
            [DataMember]
            public int instances = 0;
            [DataMember]
            public ReportFormat format = ReportFormat.Unknown;
            /// <summary>
            /// Starts as an empty array rather than null, so clients get an empty list when there
            /// are no files.
            /// </summary>
            [DataMember]
            public ReportFile[] reportFiles = new ReportFile[0];

            //directory item
            public ReportItem(string rPath)
            {
                // A folder item stores its single segment name (for example, ".." or "Line1") in
                // both reportName and path, not the full folder path.
                nodeType = ReportItem.EntryType.Path;
                this.reportName = rPath;
                this.instanceName = "";
                this.path = rPath;
            }
            //report item
            public ReportItem(SReport report)
            {
                // The constructor first resets every field to its default, then overwrites the
                // ones taken from the report.
                nodeType = ReportItem.EntryType.Unknown;
                reportName = "";
                instanceName = "";
                description = "";
                path = "";
                lastGenTime = "";
                nextGenTime = "";
                instances = 0;
                format = ReportItem.ReportFormat.Unknown;
                reportFiles = new ReportFile[0];

                nodeType = ReportItem.EntryType.Report;
                reportName = report.strNameReport;
                instanceName = "";
                description = report.strDescReport;
                // Here path is the raw report level without a leading or trailing slash, unlike
                // the normalized form GetReportList compares.
                path = report.reportInfo.m_strReportLevel;
                // The server's format value is cast directly to the flags enum, so unknown bits
                // pass through unchanged.
                format = (ReportItem.ReportFormat)report.reportInfo.m_ReportFormat;
                // The unsigned instance count is cast to int; in C#'s default unchecked context,
                // values above int.MaxValue wrap to negative numbers.
                instances = (int)report.reportInfo.m_ulNumOfInstances;
                // DateTime.ToString uses the server's current culture, so the text format depends
                // on the host's settings.
                lastGenTime = report.dtLastGenerationTime.ToString();
                nextGenTime = report.dtNextGenerationTime.ToString();
                CopyFiles(report.ArReportFiles);


            }
            //instance report
            public ReportItem(SInstance instance)
            {
                nodeType = ReportItem.EntryType.Unknown;
                reportName = "";
                instanceName = "";
                description = "";
                path = "";
                lastGenTime = "";
                nextGenTime = "";
                instances = 0;
                format = ReportItem.ReportFormat.Unknown;
                reportFiles = new ReportFile[0];

                nodeType = ReportItem.EntryType.Instance;
                // An instance has no name or level of its own here, so the report name, level and
                // format come from its parent report.
                reportName = instance.parentReport.strNameReport;
                instanceName = instance.strNameInstance;
                description = instance.strDescInstance;
                path = instance.parentReport.reportInfo.m_strReportLevel;
                format = (ReportItem.ReportFormat)instance.parentReport.reportInfo.m_ReportFormat;
                lastGenTime = instance.dtLastGenerationTime.ToString();
                nextGenTime = instance.dtNextGenerationTime.ToString();
                // The instance count is 0 for instance items; only report items carry it.
                instances = 0;
                CopyFiles(instance.ArInstanceFiles);


            }
            protected void CopyFiles(List<SReportFile> itemFiles)
            {

                // A null file list keeps the empty array set above; otherwise every file is
                // converted in its original order.
                if (itemFiles != null)
                {
                    List<ReportFile> aRFiles = new List<ReportFile>();
                    foreach (var file in itemFiles)
                    {
                        aRFiles.Add(new ReportFile(file));
                    }
                    reportFiles = aRFiles.ToArray();
                }
            }
        }

        // ==================================================
        //            Get request state
        // ==================================================
        [DataContract]
        public class ReportState
        {
            /// <summary>
            /// state and result are sent as plain ints, so clients compare them with the numeric
            /// values of the server's enums.
            /// </summary>
            [DataMember]
            public int state = (int)Nordemex.Core.Generation.RequestState.WaitProcessing;
            [DataMember]
            public int result = (int)Nordemex.Err.Undefined;
            [DataMember]
            public String rqId = "";
            [DataMember]
            public String pdfName = "";
            [DataMember]
            public String xlsName = "";
            [DataMember]
            public String webPath = "";
            [DataMember]
            public String reportName = "";
            [DataMember]
            public String instanceName = "";
            [DataMember]
            public String genTime = "";
        }

        // ==================================================
        //            Generation result
        // ==================================================
        [DataContract]
        public class RequestResult
        {
            /// <summary>
            /// DataContractSerializer does not run constructors when it deserializes, so on that
            /// path these fields get their values only through the property setters.
            /// </summary>
            public RequestResult()
            {
                resultId = Nordemex.Err.Undefined;
                rqId = Guid.Empty;
            }
            /// <summary>
            /// resultId and rqId have no DataMember attribute, so they are serialized only through
            /// the result and resuestId properties.
            /// </summary>
            public Nordemex.Err resultId ;
            public Guid rqId;
            [DataMember]
            public int result
            {
                get { return (int)resultId ; }
                set { resultId=(Nordemex.Err)value; }
            }
            [DataMember]
            public string resuestId
            {
                get { return rqId.ToString(); }
                // Deserializing an empty or badly formed ID throws here, because new Guid rejects
                // text it cannot parse.
                set { rqId = new Guid(value); }
            }
        }

    }
