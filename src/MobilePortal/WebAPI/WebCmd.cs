/*
 * Exposes service operations that turn mobile requests into report, batch and station commands for
 * the RTM server. Report operations first check Report.IsAuthReport. They then fill a CmdWebRep or
 * CmdGenRep with the caller's elements, the report and instance names, and the user name from
 * Session.Instance, and send it through a fresh Client from CreateRTMClient. Synchronous
 * operations return the server's Err code; queued ones return a RequestResult that carries the
 * server's request id on success. Batch lookups require Session.Instance.IsAuthorized instead, and
 * return null on refusal or failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.ServiceModel.Activation;
using System.Collections;
using System.Web;
using System.ServiceModel.Channels;

using Nordemex;
using Nordemex.Core;
using Nordemex.Core.Data;
using Nordemex.CommLib;
using Nordemex.RemoteCommand;
using static Nordemex.RemoteCommand.WebStationsList;
using Nordemex.Report;

using WebCore;

using MobilePortal.Data;

namespace MobilePortal.WebAPI
{
    [AspNetCompatibilityRequirements(RequirementsMode=AspNetCompatibilityRequirementsMode.Allowed)]
    [ServiceContract(Namespace = "", SessionMode = SessionMode.Allowed)]
    public class WebCmd
    {
        protected static Client CreateRTMClient()
        {
            // A new client is made for every command and is not kept between calls.
            return new Client(RtmClient.DEFAULT_RTM_SRV_ADDRESS);
        }

        /// <summary>
        /// A transport failure becomes System; otherwise the server's own result code is
        /// passed through unchanged.
        /// </summary>
        protected Err RunCmdWebSync(CmdWebRep cmd)
        {
            ResultCmdWebRep result = new ResultCmdWebRep();
            Client client = CreateRTMClient();

            // ExecuteCommand fills the result object, and its Rc is read only after the transport
            // reports Ok.
            if (client.ExecuteCommand(cmd, result) == Err.Ok)
                return result.Rc;

            return Err.System;
        }

        [OperationContract]
        public Err PerformValidation(string triggerId, WebElement elem, string reportName, string instanceName, string state)
        {
            // Any exception becomes Err.System. For example, Session.Instance is null outside a
            // request, so reading the user name throws and is caught here.
            try
            {
                // Each report operation first checks access to the named report and returns
                // AccessDenied before any command is built.
                if (Report.IsAuthReport(reportName))
                {
                    CmdWebRep cmdValidate = new CmdWebRep();
                    cmdValidate.OpType = CmdWebRep.OperationType.ValidateData;
                    // Validation carries no transfer id and sends only the single element that
                    // triggered it, wrapped in a one-item list.
                    cmdValidate.TransferId = 0;
                    WebElementList lstWebElements = new WebElementList();
                    lstWebElements.AddElement(elem);
                    cmdValidate.WebElements = lstWebElements;
                    cmdValidate.ReportName = reportName;
                    cmdValidate.InstanceName = instanceName;
                    cmdValidate.TriggerId = triggerId;
                    // The user name comes from the session, not from the request, so a session
                    // that never logged in sends an empty name.
                    cmdValidate.UserName = Session.Instance.SessionAuthUser;
                    cmdValidate.SerializedState = state;
                    cmdValidate.TemplateType = WebTemplateType.Mobile;

                    return RunCmdWebSync(cmdValidate);
                }
                return Err.AccessDenied;
            }
            catch (Exception e)
            {
                return Err.System;
            }
        }

        [OperationContract]
        public Err PerformSubmitCorrection(string triggerId, WebElement elem, WebElement[] elements, string reportName, string instanceName, string state)
        {
            try
            {
                if (Report.IsAuthReport(reportName))
                {
                    CmdWebRep cmdSubmitCorrection = new CmdWebRep();
                    cmdSubmitCorrection.OpType = CmdWebRep.OperationType.SubmitCorrection;
                    // The trigger element's string value carries the transfer id; text that is not
                    // an integer throws and ends up as System.
                    cmdSubmitCorrection.TransferId = Int32.Parse(elem.Value.StrVal);
                    // The trigger element supplies only the transfer id. The list sent to the
                    // server holds just the elements array.
                    cmdSubmitCorrection.WebElements = new WebElementList(elements);
                    cmdSubmitCorrection.ReportName = reportName;
                    cmdSubmitCorrection.InstanceName = instanceName;
                    cmdSubmitCorrection.TriggerId = triggerId;
                    cmdSubmitCorrection.UserName = Session.Instance.SessionAuthUser;
                    cmdSubmitCorrection.SerializedState = state;
                    cmdSubmitCorrection.TemplateType = WebTemplateType.Mobile;
                    return RunCmdWebSync(cmdSubmitCorrection);
                }
                return Err.AccessDenied;
            }
            catch (Exception e)
            {
                return Err.System;
            }
        }

        [OperationContract]
        public Err PerformSubmitData(string triggerId, WebElement[] elements, string reportName, string instanceName, string state)
        {
            try
            {
                if (Report.IsAuthReport(reportName))
                {
                    CmdWebRep cmdSubmitData = new CmdWebRep();
                    // Unlike a correction, no transfer id is set here, so TransferId keeps the
                    // value CmdWebRep starts with.
                    cmdSubmitData.OpType = CmdWebRep.OperationType.SubmitData;
                    cmdSubmitData.WebElements = new WebElementList(elements);
                    cmdSubmitData.TemplateType = WebTemplateType.Mobile;
                    cmdSubmitData.ReportName = reportName;
                    cmdSubmitData.InstanceName = instanceName;
                    cmdSubmitData.TriggerId = triggerId;
                    cmdSubmitData.UserName = Session.Instance.SessionAuthUser;
                    cmdSubmitData.SerializedState = state;
                    return RunCmdWebSync(cmdSubmitData);
                }
                return Err.AccessDenied;
            }
            catch (Exception e)
            {
                return Err.System;
            }
        }

        /// <summary>
        /// Shared by refresh, reset and generate. The command is queued on the server, and a
        /// request id is returned only when both the transport and the server report Ok.
        /// </summary>
        private RequestResult PerformWebReportAction(string triggerId, WebElement[] elements, string reportName, string instanceName, string state, CmdWebRep.OperationType action)
        {
            // Created before the try so the catch can return it. After an exception it holds only
            // the fields that were set before the throw.
            RequestResult reqAsyncRes = new RequestResult();

            try
            {
                if (Report.IsAuthReport(reportName))
                {
                    CmdWebRep cmdWebReport = new CmdWebRep();
                    cmdWebReport.OpType = action;
                    cmdWebReport.WebElements = new WebElementList(elements);
                    cmdWebReport.ReportName = reportName;
                    cmdWebReport.InstanceName = instanceName;
                    cmdWebReport.TriggerId = triggerId;
                    cmdWebReport.UserName = Session.Instance.SessionAuthUser;
                    cmdWebReport.TemplateType = WebTemplateType.Mobile;
                    cmdWebReport.SerializedState = state;

                    ResultCmdWebRep result = new ResultCmdWebRep();
                    Client client = CreateRTMClient();

                    // A transport failure maps to System. With a transport Ok, the server's code
                    // is passed through, and rqId is filled only when that code is Ok, so a
                    // refused request carries no id.
                    if (client.ExecuteCommand(cmdWebReport, result) == Err.Ok)
                    {
                        reqAsyncRes.resultId = result.Rc;
                        if (result.Rc == Err.Ok)
                            reqAsyncRes.rqId = result.RqId;
                    }
                    else
                        reqAsyncRes.resultId = Err.System;
                }
                else
                    reqAsyncRes.resultId = Err.AccessDenied;

                 return reqAsyncRes;
            }
            catch (Exception e)
            {
                return reqAsyncRes;
            }
        }

        [OperationContract]
        public RequestResult PerformRefreshReport(string triggerId, WebElement[] elements, string reportName, string instanceName, string state)
        {
            return PerformWebReportAction(triggerId, elements, reportName, instanceName, state, CmdWebRep.OperationType.GenRep);
        }

        [OperationContract]
        public RequestResult PerformResetReport(string triggerId, WebElement[] elements, string reportName, string instanceName, string state)
        {
            // Reset goes through the same shared path and differs only in the operation type.
            return PerformWebReportAction(triggerId, elements, reportName, instanceName, state, CmdWebRep.OperationType.Reset);
        }

        [OperationContract]
        public RequestResult PerformGenerateWebReport(string triggerId, WebElement[] elements, string reportName, string instanceName, string state)
        {
            return PerformWebReportAction(triggerId, elements, reportName, instanceName, state, CmdWebRep.OperationType.GenRep);
        }
        
        [OperationContract]
        public RequestResult PerformGenerateFileReport(string triggerId, WebElement[] elements, string reportName, string instanceName, string state, FormatType format)
        {
            RequestResult reqAsyncRes = new RequestResult();

            try
            {
                if (Report.IsAuthReport(reportName))
                {
                    // Files are requested with CmdGenRep rather than CmdWebRep. The source is
                    // marked WEB, the format mask selects the output, and no serialized state or
                    // template type is sent.
                    CmdGenRep cmdGenRep = new CmdGenRep();
                    cmdGenRep.m_iOperationType = CmdGenRep.OperationType.GenRep;
                    cmdGenRep.m_nGenRequestSource = GenRequestSource.WEB;
                    cmdGenRep.m_strRepName = reportName;
                    cmdGenRep.m_strInstName = instanceName;
                    cmdGenRep.m_FormatMask = format;
                    cmdGenRep.TriggerId = triggerId;
                    cmdGenRep.UserName = Session.Instance.SessionAuthUser;

                    cmdGenRep.WebElements = new WebElementList(elements);

                    ResultCmdGenRep result = new ResultCmdGenRep();
                    Client client = CreateRTMClient();

                    // Result handling matches PerformWebReportAction: System on transport failure,
                    // otherwise the server's code, with rqId set only when that code is Ok.
                    if (client.ExecuteCommand(cmdGenRep, result) == Err.Ok)
                    {
                        reqAsyncRes.resultId = result.Rc;
                        if (result.Rc == Err.Ok)
                            reqAsyncRes.rqId = result.RqId;
                    }
                    else
                        reqAsyncRes.resultId = Err.System;
                }
                else
                    reqAsyncRes.resultId = Err.AccessDenied;

                return reqAsyncRes;
            }
            catch (Exception e)
            {
                // As in PerformWebReportAction, an exception returns the partially filled result.
                return reqAsyncRes;
            }
        }

        [OperationContract]
        public StationEntry[] GetStationList()
        {
            // The station lookup checks neither report access nor session authorization.
            CmdInfoProjWeb cmdInfoProjWeb = new CmdInfoProjWeb();
            ResultCmdInfoProjWeb result = new ResultCmdInfoProjWeb();
            Client client = CreateRTMClient();

            if (client.ExecuteCommand(cmdInfoProjWeb, result) == Err.Ok)
            {
                List<StationEntry> stationsList = new List<StationEntry>();
                // Each server entry becomes a StationEntry holding its name and URL, in the
                // server's order. An empty server list yields an empty array, while a transport
                // failure yields null.
                foreach (WebStationStruct element in result.WebStnList.GetWebStationsList())
                {
                    StationEntry st = new StationEntry();
                    st.stationName = element.m_strStnName;
                    st.stationURL = element.m_strStnUrl;
                    stationsList.Add(st);
                }
                return stationsList.ToArray();
            }
            return null;
        }

        [OperationContract]
        public string[] GetBatchDefList() 
        {
            // IsAuthorized may itself mark the session authorized when no login is required. Null
            // is returned both when access is refused and when the server query fails.
            if (Session.Instance.IsAuthorized())
            {
                ArrayList batchList = new ArrayList();
                RtmClient rtm = new RtmClient();

                if (rtm.GetBatchDefList(ref batchList))
                {
                   string[] sBatchList = new string[batchList.Count];
                   for (int i = 0; i < batchList.Count; i++)
                       sBatchList[i] = batchList[i] as string;

                   return sBatchList;
                }
                
            }
            return null;
        }

        [OperationContract]
        public BatchIdInfo[] GetBatchIdList(string batchName) 
        {
            // new DateTime() is DateTime.MinValue, and it is passed for both bounds.
            return GetBatchIdListEx(batchName, new DateTime(), new DateTime());
        }

        [OperationContract]
        public BatchIdInfo[] GetBatchIdListEx(string batchName, DateTime start, DateTime end)
        {
            // Same authorization rule as GetBatchDefList. A refused or failed lookup gives null
            // rather than an empty array.
            if (Session.Instance.IsAuthorized())
            {
                RtmClient rtm = new RtmClient();
                List<BatchIdInfo> lstBatchInfo = new List<BatchIdInfo>();

                if (rtm.GetBatchIdInfoList(batchName, start, end, ref lstBatchInfo))
                    return lstBatchInfo.ToArray();
            }
            return null;
        }
    }
}
