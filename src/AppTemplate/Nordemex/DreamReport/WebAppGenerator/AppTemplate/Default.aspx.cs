/*
 * Hosts a generated report page that talks to a runtime service through command objects, with a
 * new client created for each call. A postback argument of the form "op|triggerId|reportName" arms
 * a wait process. Once that process starts, a background thread sends a generate or reset command,
 * polls its request state once a second, and leaves the outcome in RefreshResult; OnDone turns
 * that outcome into a webreport.aspx address stored in the session's portal data. Other handlers
 * send one-shot commands to submit, validate or correct data, save uploads, or pass a target
 * address back through the DRParentRedirectURL hidden field, while results and errors land in
 * DRAlertMessageValue and DRLogLabel. The values sent to the service are gathered by reflection
 * from page fields named "Ctl" plus a uuid with underscores, each read into a WebElement. List
 * controls can also be registered as sources whose selection change reloads dependent lists from
 * the service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Threading;
using System.IO;
using System.Reflection;

using Nordemex.CommLib;
using Nordemex.Core.Data;
using Nordemex.Core.Generation;
using Nordemex.RemoteCommand;
using WebCore;
using System.Web.UI.HtmlControls;

namespace Nordemex.DreamReport.WebAppGenerator.AppTemplate
{
    public partial class Default : Page, IWaitPageProcessor, IPostBackEventHandler
    {
        #region "Public variables"
        /// <summary>
        /// Page_Load overwrites this from the session entry "RedirectBase"; on a postback with no
        /// such entry the "/" default stays, giving addresses such as "/generate.aspx".
        /// </summary>
        public string DRRedirectBase = "/"; //default value

        //Report related
        public string DRReportName = ""; //default value
        /// <summary>
        /// Passed unchanged as SerializedState in every web-report command built on this page.
        /// </summary>
        public string DRSerializedState = ""; //default value
        /// <summary>
        /// Instance name sent with each command; RaisePostBackEvent sets it to empty for refresh
        /// and reset.
        /// </summary>
        public string DRInstanceName = ""; //default value
        /// <summary>
        /// Trigger id for the refresh thread, set by PerformRefreshReport or PerformResetReport
        /// before the thread reads it.
        /// </summary>
        public string DRTriggerId = ""; //default value

        #endregion
        #region "Protected properties"
        /// <summary>
        /// Translator kept in the session under "Translator". It is null when there is no current
        /// HTTP context, no entry, or an entry of another type, and GetLangString then falls back
        /// to the raw key.
        /// </summary>
        protected static Translator translator
        {
            get
            {
                if (HttpContext.Current != null)
                {
                    Object obj = HttpContext.Current.Session["Translator"];
                    if (obj == null)
                        return null;
                    return obj as Translator;
                }
                return null;
            }
        }
        /// <summary>
        /// True whenever the query string carries a "mobile" key with a value, whatever that value
        /// is, so "?mobile=0" also counts as mobile.
        /// </summary>
        protected bool IsMobile
        {
            get
            {
                if (HttpContext.Current.Request.QueryString["mobile"] != null)
                    return true;
                else
                    return false;

            }
        }
        /// <summary>
        /// Returned as the text "true" or "false" rather than a bool. An absent key gives "true",
        /// "1" gives "true", any other integer such as "0" gives "false", and a non-numeric value
        /// makes int.Parse throw a FormatException.
        /// </summary>
        protected string showContextMenuStr
        {
            get
            {
                if (HttpContext.Current.Request.QueryString["contextmenu"] != null)
                {
                    int param = int.Parse(HttpContext.Current.Request.QueryString["contextmenu"]);
                    if (param == 1)
                        return "true";
                    else
                        return "false";
                }
                else
                    return "true";

            }
        }
        #endregion


        #region "Protected variables"
        /// <summary>
        /// Outcome of the background refresh. Result false means failure; WebPath and ReportName
        /// are only filled on success, by PerformCmdAction.
        /// </summary>
        protected struct CmdResult
        {
            public bool Result;
            public string WebPath;
            public string ReportName;
        }

        /// <summary>
        /// Written on the refresh thread and read by OnDone once IsDone reports that the thread has
        /// finished.
        /// </summary>
        protected CmdResult RefreshResult;
        /// <summary>
        /// Thread running RefreshTrhreadBody. It is null until OnStart creates it and again after
        /// OnCancel, and IsDone treats null as not finished.
        /// </summary>
        protected Thread RefreshThread = null;
        /// <summary>
        /// Portal data of the current session, looked up in Page_Load by session id and looked up
        /// again by the refresh thread. LogError appends each error to its RuntimeErrors when it is
        /// set.
        /// </summary>
        private PortalData LocalPortalData;

        #endregion
        #region"Protected methods"
        /// <summary>
        /// Operation the refresh thread sends, GenRep or Reset, set by PerformRefreshReport or
        /// PerformResetReport.
        /// </summary>
        public CmdWebRep.OperationType DROPType;
        /// <summary>
        /// A new client is made for every command run; none is kept between calls or shared across
        /// threads.
        /// </summary>
        protected Client CreateRTMClient()
        {
            return new RtmClient().GetClient();
        }
        //UI utility functions

        protected void LogMessage(string msg)
        {
            // Each entry is prefixed with its kind and the local time and ends with a newline, so
            // the label grows by one line per message.
            msg = "MSG[" + DateTime.Now.ToString() + "]: " + msg;
            DRLogLabel.Text += msg + "\n";
        }
        protected void LogError(string msg)
        {
            msg = "ERROR[" + DateTime.Now.ToString() + "]: " + msg;
            DRLogLabel.Text += msg + "\n";
            // Besides the label, the message goes to the session's runtime error list, which
            // Page_Load empties on each first, non-postback load.
            if (LocalPortalData != null)
                LocalPortalData.RuntimeErrors.Add(msg);
        }
        /// <summary>
        /// Returns the name of the folder holding the requested page on disk, with each double
        /// quote escaped by a backslash so it can sit in a double-quoted string literal. For the
        /// physical path "C:\site\na\default.aspx" the result is "na".
        /// </summary>
        protected string CurrentTemplatePath()
        {
            string templateFolder = Path.GetDirectoryName(HttpContext.Current.Request.PhysicalPath);
            string currTemplatePath = Path.GetFileName(templateFolder);
            return currTemplatePath.Replace(@"""", @"\""");
        }
        /// <summary>
        /// Applies the same double-quote escaping as CurrentTemplatePath, only when escape is true;
        /// a name a"b becomes a\"b.
        /// </summary>
        protected string GetReportName(bool escape)
        {
            if (escape)
                return DRReportName.Replace(@"""", @"\""");
            return DRReportName;
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // A postback reads only the redirect base and the portal data, dispatches its event
            // and returns. The log, alert and runtime-error resets and the session-timeout switch
            // further down run on first loads only.
            if (IsPostBack)
            {
                // The handlers below and the refresh started here build their URLs on the portal
                // base and record errors in the session's portal data, so both are read first.
                DRRedirectBase = Session["RedirectBase"] as string ?? DRRedirectBase;
                LocalPortalData = PortalDataManager.GetPortalData(Session.SessionID);
                /* Eventual parameter will be passed as param so it can be forwarded to IPostBackEventHandler virtual function*/
                RaisePostBackEvent(this.Request.Params[postEventArgumentID]);
                return;
            }
            if (Session["RedirectBase"] == null) //try recreate from URL path
            {
                LogMessage("Page_Load() RedirectBase not set, trying to recover from current location");
                string url = Request.Url.AbsoluteUri;  //.e.g http://localhost/Report3.1.40.0_WebApp/na/default.aspx
                string[] parts = url.Split('/');//cut into parts
                string part = "";
                for (int i = 0; i < parts.Count() - 2; i++)
                    part += parts[i] + "/";

                Session["RedirectBase"] = part; //  http://localhost/Report3.1.40.0_WebApp/
            }
            DRRedirectBase = Session["RedirectBase"] as string;
            LogMessage("Page_Load() RedirectBase='" + DRRedirectBase + "' UTC offset=" + DRUTCOffsetHours.Value);

            // Each first load starts with no pending alert and an empty runtime-error list for the
            // session.
            DRAlertMessageValue.Value = "";
            LocalPortalData = PortalDataManager.GetPortalData(Session.SessionID);
            if (LocalPortalData != null)
                LocalPortalData.RuntimeErrors.Clear();

            // This is a static switch on PortalDataManager; ReloadTagList and ReloadBatchIdList
            // turn it off around their service calls and back on afterwards.
            PortalDataManager.SessionTimeoutEnabled = true; //Activate session timeout checking

        }
        #region"Command handlers"
        /// <summary>
        /// Runs on the refresh thread after the service reports Complete. GenRep and Reset copy the
        /// produced web path and the command's report name into RefreshResult for OnDone, and any
        /// other operation marks the refresh as failed.
        /// </summary>
        protected void PerformCmdAction(CmdWebRep cmd, ResultCmdGetWebRepRqState resRqState)
        {
            LogMessage("Perform action on " + cmd.OpType + " RqState=" + resRqState.RqState + " CompletionState=" + resRqState.CompletionState);
            switch (cmd.OpType)
            {
                case CmdWebRep.OperationType.GenRep://This is result of loading web report
                case CmdWebRep.OperationType.Reset://This is result of loading web report
                    RefreshResult.Result = true;
                    RefreshResult.WebPath = resRqState.WebPath;
                    RefreshResult.ReportName = cmd.ReportName;
                    break;
                default:
                    RefreshResult.Result = false;
                    break;
            }

        }
        /// <summary>
        /// The hidden field carries the message back to the browser; a later call in the same
        /// request replaces the earlier text.
        /// </summary>
        protected void ShowResultMessage(string msg)
        {
            DRAlertMessageValue.Value = msg;
        }
        /// <summary>
        /// Maps a service result code to a localized text by key. Without a translator the key
        /// itself, such as "MSG_HTTP_REQUEST_SUCCESS", is shown, and codes not listed fall to the
        /// generic failure key.
        /// </summary>
        protected void ShowResultMessage(Err rc)
        {
            switch (rc)
            {
                case Err.Ok:
                    DRAlertMessageValue.Value = GetLangString("MSG_HTTP_REQUEST_SUCCESS", false);
                    break;
                case Err.DuplicateErr:
                    DRAlertMessageValue.Value = GetLangString("MSG_HTTP_REQUEST_FAILED_DUPLICATE", false);
                    break;
                case Err.System:
                    DRAlertMessageValue.Value = GetLangString("MSG_HTTP_REQUEST_FAILED_SYSTEM", false);
                    break;
                case Err.Undefined:
                    DRAlertMessageValue.Value = GetLangString("MSG_HTTP_REQUEST_FAILED_UNDEFINED", false);
                    break;
                default:
                    DRAlertMessageValue.Value = GetLangString("MSG_HTTP_REQUEST_FAILED", false);
                    break;
            }
        }
        /// <summary>
        /// Makes one round trip with no polling. A non-Ok return from ExecuteCommand is reported as
        /// Err.System; otherwise the result code the service put into resRqId is shown.
        /// </summary>
        protected void RunCmdWebSync(CmdWebRep cmd)
        {
            LogMessage("RunCmdWebSync Type=" + cmd.Type + " OpType='" + cmd.OpType + "' TransferId='" + cmd.TransferId + "' ReporName='" + cmd.ReportName + "' InstName='" + cmd.InstanceName + "' Elements='" + cmd.WebElements.GetElementList().Count + "'");
            ResultCmdWebRep resRqId = new ResultCmdWebRep();
            Client rtmclient = CreateRTMClient();
            Err err = rtmclient.ExecuteCommand(cmd, resRqId);
            if (err == Err.Ok)
            {
                ShowResultMessage(resRqId.Rc);
            }
            else
                ShowResultMessage(Err.System);
        }

        /// <summary>
        /// Sends the command, then polls its request id with CmdGetWebRepRqState until one of four
        /// things happens: the state is Complete, the state is Invalid, a poll call fails, or the
        /// in-progress count passes 600. Only the Complete path hands over to PerformCmdAction.
        /// </summary>
        protected void RunCmdWebRepRqState(CmdWebRep cmd)
        {
            LogMessage("RunCmdWebRepRqState Type=" + cmd.Type + " OpType='" + cmd.OpType + "' TransferId='" + cmd.TransferId + "' ReporName='" + cmd.ReportName + "' InstName='" + cmd.InstanceName + "' Elements='" + cmd.WebElements.GetElementList().Count + "'");
            try
            {
                ResultCmdWebRep resRqId = new ResultCmdWebRep();
                Client rtmclient = CreateRTMClient();
                Err err;

                err = rtmclient.ExecuteCommand(cmd, resRqId);
                if (err == Err.Ok)
                {
                    //create a command to ask for state, start it and sleep till done
                    CmdGetWebRepRqState cmdGetWebRepRqState = new CmdGetWebRepRqState();
                    ResultCmdGetWebRepRqState resRqState = new ResultCmdGetWebRepRqState();

                    cmdGetWebRepRqState.RqId = resRqId.RqId;
                    cmdGetWebRepRqState.OpType = cmd.OpType;
                    int respTimeout = 0;
                    while (resRqState.RqState != RequestState.Complete)
                    {
                        err = rtmclient.ExecuteCommand(cmdGetWebRepRqState, resRqState);

                        if (err == Err.Ok)
                        {
                            switch (resRqState.RqState)
                            {
                                case RequestState.Invalid:
                                    LogError("ExecuteCommand(CmdGetWebRepRqState) has returned Invalid state");
                                    RefreshResult.Result = false;
                                    return;
                                case RequestState.Complete:
                                    LogMessage("Got result: "+resRqState.ToString());
                                    PerformCmdAction(cmd, resRqState); //deserialize and show results
                                    if (!RefreshResult.Result)
                                    {
                                        LogError(string.Format("PerformCmdAction failed for CmdWebRep operation {0}", cmd.OpType.ToString()));
                                    }
                                    return;
                                case RequestState.InProgress:
                                    // The count is compared before it grows. In-progress replies
                                    // seen with counts 0 to 600 each sleep one second, and the
                                    // next one gives up: about 601 seconds of waiting, logged as
                                    // 602.
                                    if (respTimeout++ > 600)
                                    {
                                        LogError("ExecuteCommand(CmdGetWebRepRqState) timed out after " + respTimeout + " seconds");
                                        RefreshResult.Result = false;
                                        return;
                                    }
                                    LogMessage("Still processing - " + respTimeout);
                                    Thread.Sleep(1000);
                                    break;
                            }
                        }
                        else
                        {
                            LogError("ExecuteCommand(CmdGetWebRepRqState) error code: " + err);
                            return;
                        }
                    }
                }
                else
                {
                    // A refused first call is reported in the alert field as well as the log.
                    LogError("ExecuteCommand(ResultCmdWebRep) error code: " + err);
                    ShowResultMessage(string.Format("ExecuteCommand(ResultCmdWebRep) returned {0}", err));
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged together with its stack trace and also shown in the
                // alert field.
                LogError("RunCmdWebRep Exception: " + ex.Message + "\nStack:\n" + ex.StackTrace);
                ShowResultMessage(string.Format("RunCmdWebRepRqState Exception: {0}", ex.Message));
            }
        }
        //Perform specific report actions
        protected void PerformGenReport(string triggerId, string repName, string instName, string repFormat)
        {
            // The generate.aspx address is built on the redirect base. "pdf" and "excel" both map
            // to the static report type and "web" maps to the web type; any other format,
            // including a different case such as "PDF", stops with an error before portal data is
            // touched.
            string redirectURL = DRRedirectBase + "generate.aspx";
            int typeRep;
            PortalData portalData;
            //turn format from HTML into integer report type

            switch (repFormat)
            {
                case "pdf":
                case "excel":
                    typeRep = (int)Generate.ReportType.Static;
                    break;
                case "web":
                    typeRep = (int)Generate.ReportType.Web;
                    break;
                default: //print error message
                    LogError("Unknown target format - '" + repFormat + "'");
                    ShowResultMessage(string.Format("Unknown target format - '{0}'", repFormat));
                    return;
            }
            // The parameterless overload is used here, unlike the session-id lookups elsewhere.
            // The trigger id and the current element list are stored in its WebRequestData before
            // the address is handed over.
            portalData = PortalDataManager.GetPortalData();
            if (portalData != null)
            {
                portalData.WebRequestData.TriggerId = triggerId;
                portalData.WebRequestData.WebElementList =  GetWebElementList() ;
                redirectURL += "?typeRep=" + typeRep;
                // Names are escaped as query data, so '&' or '#' in a name stays part of it.
                redirectURL += "&RepName=" + Uri.EscapeDataString(repName);
                // instName must not be null; an empty one leaves InstName out. A report named
                // "A&B" with no instance gives an address ending in "&RepName=A%26B".
                if (instName.Length > 0)
                    redirectURL += "&InstName=" + Uri.EscapeDataString(instName);
                // The address only lands in a hidden field sent back with the response; this
                // method performs no redirect itself.
                DRParentRedirectURL.Value = redirectURL;
            }
            else
            {
                string msg = "Internal error. Can't get portal data while preparing report generation request.";
                LogError(msg);
                ShowResultMessage(msg);
            }
 
        }
        protected void PerformLogin(string triggerId)
        {
            PerformLogout(triggerId); //we are going through logout since Login item is just embedded text page
        }
        protected void PerformLogout(string triggerId)
        {
            // Like PerformGenReport, this only sets the hidden field, here to the logout address
            // with the trigger id as its query.
            string redirectURL = DRRedirectBase + "logout.aspx?triggerId="+ triggerId;
            DRParentRedirectURL.Value = redirectURL;
        }
        protected void PerformRefreshReport(string triggerId)
        {
            // SetupWaitProcess is given this page as the IWaitPageProcessor. Only when it succeeds
            // are DROPType and DRTriggerId set; the thread created in OnStart reads them later.
            if (WaitPageProcessorCtl.SetupWaitProcess(this))
            {
                DROPType = CmdWebRep.OperationType.GenRep;
                DRTriggerId = triggerId;
            }
            else
                DRAlertMessageValue.Value = GetLangString("ERROR_CANT_SETUP_WAIT", false);
        }
        /// <summary>
        /// Same as PerformRefreshReport except that the operation is Reset; PerformCmdAction treats
        /// both results alike.
        /// </summary>
        protected void PerformResetReport(string triggerId)
        {
            if (WaitPageProcessorCtl.SetupWaitProcess(this))
            {
                DROPType = CmdWebRep.OperationType.Reset;
                DRTriggerId = triggerId;
            }
            else
                DRAlertMessageValue.Value = GetLangString("ERROR_CANT_SETUP_WAIT", false);

        }
        /// <summary>
        /// The uuid names the control whose value holds the transfer id. That string must parse as
        /// an int, or the FormatException is caught below and shown. All page elements are sent,
        /// not only that one.
        /// </summary>
        protected void PerformSubmitCorrection(string triggerId, string uuid) //perform correction
        {
            LogMessage("PerformSubmitCorrection()");
            try
            {
                WebElement elem = GetWebElementByUuid(uuid);
                if (elem != null)
                {
                    CmdWebRep cmd = new CmdWebRep();
                    cmd.OpType = CmdWebRep.OperationType.SubmitCorrection;
                    cmd.TransferId = int.Parse(elem.Value.StrVal);
                    cmd.WebElements = GetWebElementList();
                    cmd.ReportName = DRReportName;
                    cmd.InstanceName = DRInstanceName;
                    cmd.TriggerId = triggerId;

                    // The user comes from PortalDataManager.GetAuthLogin here, whereas the refresh
                    // thread takes AuthLogin from the portal data it looked up.
                    cmd.UserName = PortalDataManager.GetAuthLogin();
                    cmd.SerializedState = DRSerializedState;
                    RunCmdWebSync(cmd);
                }
                else
                {
                    LogError("PerformSubmitCorrection can not find WebElement id=" + uuid);
                    ShowResultMessage(string.Format("PerformSubmitCorrection can not find WebElement id={0} check report integrity", uuid));
                }

            }
            catch (Exception ex)
            {
                LogError("Error while processing PerformSubmitCorrection for uuid=" + uuid + ": " + ex.Message);
                ShowResultMessage(string.Format("Error while processing PerformSubmitCorrection for uuid={0}: {1}", uuid, ex.Message));
            }
        }
        /// <summary>
        /// Sends every Ctl element of the page in one synchronous SubmitData command. Exceptions
        /// raised while reading controls or calling the service end up in the alert field.
        /// </summary>
        protected void PerformSubmitData(string triggerId) //perform submit
        {
            LogMessage("PerformSubmitData()");
            try
            {
                CmdWebRep cmd = new CmdWebRep();
                cmd.OpType = CmdWebRep.OperationType.SubmitData;
                cmd.WebElements = GetWebElementList();
                cmd.ReportName = DRReportName;
                cmd.InstanceName = DRInstanceName;
                cmd.TriggerId = triggerId;
                cmd.UserName = PortalDataManager.GetAuthLogin();
                cmd.SerializedState = DRSerializedState;
                RunCmdWebSync(cmd);
            }
            catch (Exception ex)
            {
                LogError("Error while processing PerformSubmitData: " + ex.Message);
                ShowResultMessage(string.Format("Error while processing PerformSubmitData: {0}", ex.Message));
            }
        }
        /// <summary>
        /// Unlike submit and correction, only the one element named by uuid goes into the list, and
        /// the transfer id is fixed at 0.
        /// </summary>
        protected void PerformValidation(string triggerId, string uuid) //perform validation
        {
            LogMessage("PerformValidation()");
            try
            {
                WebElement elem = GetWebElementByUuid(uuid);
                if (elem != null)
                {
                    CmdWebRep cmd = new CmdWebRep();
                    cmd.OpType = CmdWebRep.OperationType.ValidateData;
                    cmd.TransferId = 0;//not used
                    WebElementList wel = new WebElementList();
                    wel.AddElement(elem);
                    cmd.WebElements = wel;
                    cmd.ReportName = DRReportName;
                    cmd.InstanceName = DRInstanceName;
                    cmd.TriggerId = triggerId;
                    cmd.UserName = PortalDataManager.GetAuthLogin();
                    cmd.SerializedState = DRSerializedState;
                    RunCmdWebSync(cmd);
                }
                else
                {
                    LogError("PerformValidation can not find WebElement id=" + uuid);
                    ShowResultMessage(string.Format("PerformValidation can not find WebElement id={0} check report integrity", uuid));
                }

            }
            catch (Exception ex)
            {
                LogError("Error while processing PerformValidation for uuid=" + uuid + ": " + ex.Message);
                ShowResultMessage(string.Format("Error while processing PerformValidation for uuid={0}: {1}", uuid, ex.Message));
            }
        }
        protected void PerformFileUpload(string triggerId, FileUploadCtl fuCtl)
        {
            try
            { 
                if (fuCtl.UploadPath.Length > 0) // store fuCtl.UploadedFile to fuCtl.UploadPath
                {
                    // Path.GetFileName drops any folders from the sent name, so "..\x.txt" is
                    // stored as "x.txt".
                    string fileName = Path.GetFileName(fuCtl.UploadFileName);
                    string uploadFolder = Path.GetFullPath(fuCtl.UploadPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                    string savePath = string.IsNullOrEmpty(fileName) ? string.Empty : Path.GetFullPath(Path.Combine(fuCtl.UploadPath, fileName));
                    string saveFolder = savePath.Length > 0 ? (Path.GetDirectoryName(savePath) ?? string.Empty).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) : string.Empty;
                    if (savePath.Length == 0 || !string.Equals(saveFolder, uploadFolder, StringComparison.OrdinalIgnoreCase))
                    {
                        string msg = string.Format("Can't upload file. Invalid file name for uuid={0}.", triggerId);
                        LogError(msg);
                        ShowResultMessage(msg);
                        return;
                    }
                    fuCtl.UploadedFile.SaveAs(savePath);
                    ShowResultMessage(Err.Ok);
                }
                else
                {
                    string msg = string.Format("Can't upload file. Destination path not specified for uuid={0}. Check report upload element settings.", triggerId);
                    LogError(msg);
                    ShowResultMessage(msg);
                }
            }
            catch (Exception ex)
            {
                string msg = string.Format("Error while uploading file for uuid={0}: {1}", triggerId, ex.Message);
                LogError(msg);
                ShowResultMessage(msg);
            }
        }
        //Perform process of refreshing/updating all objects
        protected void PerformUpdateObjects(string triggerId)
        {
            LogMessage("PerformUpdateObjects()");
            try
            {
                // Sends every page element and lets the service return new values, which
                // RunCmdGetRepObjVal writes back into the list controls.
                WebElementList wel = GetWebElementList();
                if (wel != null)
                {
                    CmdGetRepObjVal cmd = new CmdGetRepObjVal();
                    cmd.WebElements = wel;
                    cmd.ReportName = DRReportName;
                    cmd.InstanceName = DRInstanceName;
                    cmd.TriggerId = triggerId;

                    RunCmdGetRepObjVal(cmd);
                }
                else
                {
                    LogError("PerformUpdateObjects can't loade WebElementList");
                    ShowResultMessage("PerformUpdateObjects can't loade WebElementList");
                }
            }
            catch (Exception ex)
            {
                string msg = string.Format("Error while processing PerformUpdateObjects {0}", ex.Message);
                LogError(msg);
                ShowResultMessage(msg);
            }
        }
        /// <summary>
        /// Starts the request, then polls it once a second with no limit on attempts; only an
        /// Invalid or Complete state or a failing poll call ends the loop. Failures after the
        /// request is accepted show as Err.System, while a refused request shows the service's own
        /// code.
        /// </summary>
        protected void RunCmdGetRepObjVal(CmdGetRepObjVal cmd)
        {
            ResultCmdGetRepObjVal resRqId = new ResultCmdGetRepObjVal();
            Client rtmclient = CreateRTMClient();
            Err err = rtmclient.ExecuteCommand(cmd, resRqId);

            if (err == Err.Ok)
            {
                if (resRqId.Rc == Err.Ok)
                {
                    //create a command to ask for state, start it and sleep till done
                    CmdGetRepObjValRqState cmdGetRepObjValRqState = new CmdGetRepObjValRqState();
                    cmdGetRepObjValRqState.RqId = resRqId.RqId;
                    ResultCmdGetRepObjValRqState resRqState = new ResultCmdGetRepObjValRqState();
                
                    while (true)
                    {
                        err = rtmclient.ExecuteCommand(cmdGetRepObjValRqState, resRqState);

                        if (err == Err.Ok)
                        {
                            switch (resRqState.RqState)
                            {
                                case RequestState.Invalid:
                                    ShowResultMessage(Err.System);
                                    return;
                                case RequestState.Complete:
                                    // On Complete, the returned elements are pushed into their
                                    // controls and the polling ends.
                                    UpdateObjectsVal(resRqState.WebElements);
                                    return;
                                case RequestState.InProgress:
                                    Thread.Sleep(1000);
                                    break;
                            }
                        }
                        else
                        {
                            ShowResultMessage(Err.System);
                            return;
                        }
                    }
                }
                else
                {
                    ShowResultMessage(resRqId.Rc);
                    return;
                }
            }
            else
            {
                ShowResultMessage(Err.System);
            }
        }

        // Changing control objects mill traverse elements array and call updating appropriate control
        // Ctl<id#wit-underscores> have an array of NetValue elements with right values
        protected void UpdateObjectsVal(WebElementList elements)
        {
            int updated = 0;

            // these would be direct form controls, we will use Reflection ot get them by Name from this.GetType().GetField(name_uuidWithUnderscores"

            foreach (WebElement webEl in elements.GetElementList())
            {
                //find ctl for webEl.id
                string ctlName = GetCtlNameByUuid(webEl.id.ToString());
                // The element id maps back to a field name, for example uuid "ab-cd" to
                // "Ctlab_cd". If no such field exists, or the field is not a WebControl, the whole
                // update stops with a message.
                WebControl webCtl = GetWebControlByName(ctlName);
                if (webCtl != null)
                {
                    // Only list controls fed an Array value are updated. The first element of
                    // another kind stops the loop with a message, and controls updated before it
                    // keep their new items.
                    if (webCtl is ListControl)
                    {
                        if (webEl.Value.ValueType == Nordemex.Core.Data.ValueType.Array)
                        {
                            UpdateListControlObj(webCtl as ListControl, webEl.Value);
                            updated++;
                        }
                        else
                        {
                            ShowResultMessage(String.Format("Error updating elements values: WebElement value type do not match WebControl type (expecting Array) '{0}'", webEl.id.ToString()));
                            return;
                        }
                    }
                    else
                    {
                        ShowResultMessage(string.Format("Error updating elements values: unsupported WebElement type '{0}'", webCtl.GetType().ToString()));
                        return;
                    }
                }
                else
                {
                    ShowResultMessage(String.Format("Error updating elements values: WebElement not found by id '{0}'", webEl.id.ToString()));
                    return;
                }
            }
        }

        /// <summary>
        /// Replaces all items with one item per array entry. The ListItem text constructor makes
        /// each item's value the same string as its text.
        /// </summary>
        protected void UpdateListControlObj(ListControl listCtl, NetValue element)
        {
            listCtl.Items.Clear();

            List<NetValue> items = element.ToArray(); //array at net value exposes as- is

            foreach (NetValue nv in items)
            {
                listCtl.Items.Add(new ListItem(nv.StrVal));
            }
        }
        #endregion
        #region "Element Utility functions"

        /// <summary>
        /// Control fields are named "Ctl" plus the uuid with dashes turned into underscores, so
        /// "ab-cd" becomes "Ctlab_cd".
        /// </summary>
        protected string GetCtlNameByUuid(string uuid)
        {
            return "Ctl" + uuid.Replace("-", "_");
        }
        /// <summary>
        /// Inverse of GetCtlNameByUuid: "Ctlab_cd" gives "ab-cd". The name needs at least three
        /// characters or Substring throws.
        /// </summary>
        protected string GetUuidByCtl(string ctlName)
        {
            //Ctl part is out
            return ctlName.Substring(3).Replace("_", "-");
        }
        /*This function loads date - is relavant for element as well as for referential element as defined in target TID xml file config*/
        private DateTime GetDateByRefObj(WebControl wc)
        {
            // The DateType attribute picks the source. "Reference" parses the string value of the
            // element named by RefDateObjId, "Current" is the local now, and "Absolute" parses the
            // AbsDate attribute. Every failure and every unknown type is logged and yields
            // default(DateTime), which is DateTime.MinValue.
            string DateType = wc.Attributes["DateType"];
            string refObjId;
            WebElement refObj;
            DateTime retVal;

            switch (DateType)
            {
                case "Reference":
                    refObjId = wc.Attributes["RefDateObjId"];
                    // The referenced element is read through GetWebElementByName, so its own
                    // DateType and TimeType attributes are resolved the same way while it is
                    // built.
                    refObj = GetWebElementByUuid(refObjId);
                    if (refObj != null)
                    {
                        try
                        {
                            LogMessage("Parsing date for " + wc.ID + " from " + refObj.Name + " as " + refObj.Value.StrVal);
                            // DateTime.Parse follows the current culture, so the same text can
                            // parse differently, or fail, under another culture setting.
                            retVal = DateTime.Parse(refObj.Value.StrVal);
                        }
                        catch (Exception exc)
                        {
                            LogError("Can not parse date from reference object " + refObjId + ": " + exc.Message);
                            return default(DateTime);
                        }
                        return retVal;
                    }
                    else
                    {
                        LogError("Can not find reference object - " + refObjId);
                        return default(DateTime);
                    }
                case "Current":
                    LogMessage("Setting current date to " + wc.ID);
                    return DateTime.Now;
                case "Absolute":
                    try
                    {
                        LogMessage("Setting absolute date for " + wc.ID + " as " + wc.Attributes["AbsDate"]);
                        retVal = DateTime.Parse(wc.Attributes["AbsDate"]);
                    }
                    catch (Exception exc)
                    {
                        LogError("Can not parse absolute time: " + exc.Message);
                        return default(DateTime);
                    }
                    return retVal;
                default:
                    LogError("Unknown date type: " + DateType);
                    return default(DateTime);
            }
        }
        private DateTime GetTimeByRefObj(WebControl wc)
        {
            // Follows the same scheme as GetDateByRefObj but uses RefTimeObjId, and only
            // "Reference" and "Current" exist; no absolute time is supported.
            string TimeType = wc.Attributes["TimeType"];
            string refObjId;
            WebElement refObj;
            DateTime retVal;

            switch (TimeType)
            {
                case "Reference":
                    refObjId = wc.Attributes["RefTimeObjId"];
                    refObj = GetWebElementByUuid(refObjId);
                    if (refObj != null)
                    {
                        try
                        {
                            LogMessage("Parsing time for " + wc.ID + " from " + refObj.Name + " as " + refObj.Value.StrVal);
                            retVal = DateTime.Parse(refObj.Value.StrVal);
                        }
                        catch (Exception exc)
                        {
                            LogError("Can not parse time from reference object " + refObjId + ": " + exc.Message);
                            return default(DateTime);
                        }
                        return retVal;
                    }
                    else
                    {
                        LogError("Can not find reference object - " + refObjId);
                        return default(DateTime);
                    }
                case "Current":
                    LogMessage("Setting current time to " + wc.ID);
                    return DateTime.Now;
                default:
                    LogError("Unknown time type: " + TimeType);
                    return default(DateTime);
            }
        }

        /// <summary>
        /// Keeps the date part of the date result and the hour, minute and second of the time
        /// result. Date D and time 14:30:05.250 combine to D at 14:30:05, with milliseconds
        /// dropped. With TimeType alone the date is that of DateTime.MinValue; with neither
        /// attribute the result is DateTime.MinValue.
        /// </summary>
        protected DateTime GetDateTimeByRefObj(WebControl wc)
        {
            DateTime retval = default(DateTime);
            if (wc.Attributes["DateType"] != null)
            {
                retval = GetDateByRefObj(wc);

            }
            if (wc.Attributes["TimeType"] != null)
            {
                DateTime time = GetTimeByRefObj(wc);
                retval = new DateTime(retval.Year, retval.Month, retval.Day, time.Hour, time.Minute, time.Second);

            }
            return retval;
        }
        //Tag's have different meaning for different controls
        protected string GetWebControlTag(WebControl wc)
        {
            // An absent Tag attribute yields an empty string, never null.
            string tag = wc.Attributes["Tag"];

            if (tag != null)
                return tag;
            else
                return "";
        }
        protected WebControl GetWebControlByName(string name)
        {
            // Looks the name up among non-public instance fields of the runtime page type, which
            // covers the protected control fields. A missing field, or a value that is not a
            // WebControl, gives null.
            FieldInfo field = this.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);

            if (field != null)
            {
                return field.GetValue(this) as WebControl;
            }
            return null;
        }
        protected WebElement GetWebElementByName(string name)
        {
            // Builds a WebElement only if the field exists, holds a WebControl and has a name
            // starting with "Ctl"; every other case returns null.
            FieldInfo field = this.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);

            if (field != null)
            {
                WebControl webCtl = field.GetValue(this) as WebControl;
                if (webCtl != null)
                {
                    WebElement webEl = new WebElement();
                    // The name must be at least three characters long for Substring, and the rest
                    // must form a valid Guid or the Guid constructor throws.
                    if (name.Substring(0, 3) == "Ctl")
                    {
                        webEl.id = new Guid(GetUuidByCtl(name));
                        webEl.Time = GetDateTimeByRefObj(webCtl);
                        webEl.Qt = Nordemex.Core.Data.Quality.Good;
                        webEl.Tag = GetWebControlTag(webCtl);
                        webEl.Name = name;

                        //Get element value from actual control
                        switch (field.FieldType.ToString())
                        {
                            // The full name of the declared field type decides how the value is
                            // read. A field declared as a subclass of these controls matches no
                            // case and is dropped.
                            case "System.Web.UI.WebControls.Button":
                                Button bitem = webCtl as Button;
                                webEl.Value.StrVal = bitem.Text;
                                break;
                            case "System.Web.UI.WebControls.Label":
                                Label litem = webCtl as Label;
                                webEl.Value.StrVal = litem.Text;
                                break;
                            case "System.Web.UI.WebControls.HyperLink":
                                HyperLink hlitem = webCtl as HyperLink;
                                webEl.Value.StrVal = hlitem.Text;
                                break;
                            case "System.Web.UI.WebControls.RadioButtonList":
                                RadioButtonList rblitem = webCtl as RadioButtonList;
                                // When nothing is selected, StrVal is left unset.
                                if (rblitem.SelectedItem != null)
                                    webEl.Value.StrVal = rblitem.SelectedItem.Value;
                                break;
                            case "System.Web.UI.WebControls.DropDownList":
                                DropDownList ddlitem = webCtl as DropDownList;
                                if (ddlitem.SelectedItem != null)
                                    webEl.Value.StrVal = ddlitem.SelectedItem.Value;
                                break;
                            case "System.Web.UI.WebControls.TextBox":
                                TextBox tbitem = webCtl as TextBox;
                                webEl.Value.StrVal = tbitem.Text;
                                break;
                            case "System.Web.UI.WebControls.CheckBoxList":
                                // Each selected item's value is added as one entry to the array
                                // value, in item order; with nothing selected no entry is added.
                                CheckBoxList cbitem = webCtl as CheckBoxList;
                                foreach (ListItem li in cbitem.Items)
                                {
                                    if (li.Selected)
                                    {
                                        NetValue el = new NetValue();
                                        el.StrVal = li.Value;
                                        webEl.Value.ToArray().Add(el);
                                    }
                                }
                                break;
                            case "System.Web.UI.WebControls.ListBox":
                                ListBox lbitem = webCtl as ListBox;
                                // GetSelectedIndices gives the positions of the selected items, so
                                // selections at 0 and 2 add the first and third item values.
                                int[] selInd = lbitem.GetSelectedIndices();
                                for (int i = 0; i < selInd.Length; i++)
                                {
                                    int ind = selInd[i];
                                    NetValue el = new NetValue();
                                    el.StrVal = lbitem.Items[ind].Value;
                                    webEl.Value.ToArray().Add(el);
                                }
                                break;
                            default:
                                // Other control types return null, which keeps them out of
                                // GetWebElementList.
                                return null;
                        }
                        return webEl;
                    }
                }

            }
            return null;
        }

        protected WebElement GetWebElementByUuid(string uuid)
        {
            //These are actual reactive component names as in aspx file e.g. private TextBox Ctl436a6f98_c4c9_11df_ab47_38606490e626;
            string ctlName = GetCtlNameByUuid(uuid);

            return GetWebElementByName(ctlName);
        }
        protected WebElementList GetWebElementList()
        {
            // Every non-public instance field is tried, and GetWebElementByName filters out those
            // that are not Ctl controls of a supported type. Reflection gives no guaranteed field
            // order, so the order of elements in the list is not fixed.
            Type thisType = this.GetType();
            FieldInfo[] fields = thisType.GetFields(BindingFlags.NonPublic | BindingFlags.Instance); //searching for fields whose names start with Ctl e.g. private TextBox Ctl436a6f98_c4c9_11df_ab47_38606490e626;

            WebElementList elementlist = new WebElementList();

            foreach (FieldInfo nfld in fields)
            {
                WebElement webEl = GetWebElementByName(nfld.Name);
                if (webEl != null)
                {
                    elementlist.AddElement(webEl);
                }
            }
            return elementlist;
        }
        #endregion
        #region "Method from IWaitPageProcessor" Used for refreshing report
        //retrive localized string via default method for translation
        protected string GetLangString(string key, bool escape)
        {
            // Without a translator the key itself is returned and no escaping is applied. With
            // one, escape turns each double quote into backslash-quote.
            if (translator != null)
            {
                string str = translator.GetString(key);
                if (escape)
                    return str.Replace(@"""", @"\""");
                else
                    return str;

            }
            return key;
        }
        protected void RefreshTrhreadBody(object param)
        {
            // Runs on the thread started in OnStart, which passes the session id as its argument,
            // and looks portal data up by that id. The command is rebuilt from DROPType,
            // DRTriggerId and the report fields set during the request.
            string sessionID = param as string;
            LocalPortalData = PortalDataManager.GetPortalData(sessionID);
            if (LocalPortalData != null)
            {
                try
                {
                    CmdWebRep cmd = new CmdWebRep();
                    cmd.OpType = DROPType;
                    cmd.WebElements = GetWebElementList();
                    cmd.ReportName = DRReportName; // send triger name Dataset name is deduced from  original Dataset name when request is submitted
                    cmd.InstanceName = DRInstanceName;
                    // The user name is taken from the portal data found for the session id.
                    cmd.UserName = LocalPortalData.AuthLogin;
                    cmd.TriggerId = DRTriggerId;
                    cmd.SerializedState = DRSerializedState;
                    RunCmdWebRepRqState(cmd);
                }
                catch (Exception exc)
                {
                    LogError(string.Format("Error while processing RefreshTrhreadBody: {0}", exc.Message));
                    // An exception here and a missing portal data entry both leave Result false,
                    // which OnDone answers with a redirect to Default.aspx.
                    RefreshResult.Result = false;
                }
            }
            else
                RefreshResult.Result = false;
        }

        #region IWaitPageProcessor members
        //Method from IWaitPageProcessor , take title and message from portal data
        public string GetMessage(string sessionId)
        {
            // Both texts go through GetLangString, so without a translator the keys themselves are
            // shown; sessionId is not used.
            return GetLangString("MSG_REFRESHING_WEB_REPORT", false);
        }

        public string GetTitle(string sessionId)
        {
            return GetLangString("TITLE_WEB_REPORT_GENERATOR", false);
        }

        public bool IsDone(string sessionId)
        {
            // True only once OnStart has created the thread and that thread has ended. Before
            // that, and after OnCancel clears the field, it stays false.
            return RefreshThread != null && !RefreshThread.IsAlive;
        }

        public void OnDone(string sessionId)
        {
            // On success, "webreport.aspx?reportPath=" plus the last segment of WebPath and
            // "&reportName=" plus the escaped file name of the report name is written to the
            // session's portal data; only the report name is escaped. WebPath "C:\out\rep1" gives
            // reportPath=rep1.
            if (RefreshResult.Result)
            {
                /*hm what's the point in that monsters, just use webRedirectURI property of portal data object - ah I see, it is used in master redirect func later if all webrequest data has been set in portal data object          */
                string redirectURL = string.Format("{0}webreport.aspx?reportPath={1}&reportName={2}", DRRedirectBase, Path.GetFileName(RefreshResult.WebPath), Uri.EscapeDataString(Path.GetFileName(RefreshResult.ReportName)));
                PortalData portalData = PortalDataManager.GetPortalData(sessionId);
                if (portalData != null)
                    portalData.WebRequestData.WebPath = redirectURL;
            }
            else
                HttpContext.Current.Response.Redirect("Default.aspx", true);

        }

        public void OnCancel(string sessionId)
        {
            // Aborts a running refresh thread and ignores any exception from Abort. It then clears
            // the field so a later OnStart can create a new thread.
            if (RefreshThread != null && RefreshThread.IsAlive)
            {
                try
                {
                    RefreshThread.Abort();
                }
                catch { }
                RefreshThread = null;
            }
        }

        public void OnStart(string sessionId)
        {
            // Only one refresh thread exists per page instance; a call made while the field is set
            // does nothing.
            if (RefreshThread == null)
            {
                RefreshThread = new Thread(RefreshTrhreadBody);
                RefreshThread.Start(sessionId);
            }
        }

        public string CancelReturnURL(string sessionId)
        {
            // A relative address, resolved against the folder of the current page.
            return "main.aspx";
        }
        #endregion

        #endregion
        #region "Service-Report-Service-Autoupdate" feature

        /// <summary>
        /// Maps a source control's field name to the targets that are reloaded when its selection
        /// changes. The map lives on the page instance, so registrations must be made again on each
        /// request that should react.
        /// </summary>
        Dictionary<string, List<TargetReloadInfo>> SourceDependedElements = new Dictionary<string, List<TargetReloadInfo>>();

        /// <summary>
        /// Describes one dependent control: the kind of list to load into it and the history type
        /// used for tag lists.
        /// </summary>
        struct TargetReloadInfo
        {
            public WebControl webControl;
            public string reloadType;
            public Nordemex.Core.Data.DataHistoryType dhType;

        }
        /// <summary>
        /// Both ids are field names resolved by reflection, and nothing is registered unless both
        /// are WebControl fields. The first registration for a ListControl source turns on
        /// AutoPostBack and subscribes SourceChangeHandler once; later targets for that source only
        /// join its list.
        /// </summary>
        protected void RegisterSourceCallback(string sourceId, string targetId, string sourceType, string dhType)
        {
            WebControl wcSource = GetWebControlByName(sourceId);


            if (wcSource != null)
            {
                WebControl wcTarget = GetWebControlByName(targetId);
                if (wcTarget != null)
                {
                    List<TargetReloadInfo> targets = null;
                    //make it delegate callaback to source if not given
                    if (SourceDependedElements.ContainsKey(sourceId))
                    {
                        targets = SourceDependedElements[sourceId];
                    }
                    else
                    {
                        targets = new List<TargetReloadInfo>();
                        SourceDependedElements.Add(sourceId, targets);
                        ListControl lc = wcSource as ListControl;
                        if (lc != null)
                        {
                            lc.AutoPostBack = true;
                            lc.SelectedIndexChanged += new EventHandler(SourceChangeHandler);
                        }
                    }
                    TargetReloadInfo tl;
                    tl.webControl = wcTarget;
                    tl.reloadType = sourceType;
                    // Any text other than "Local" or "External", including a different case,
                    // becomes Invalid.
                    switch (dhType)
                    {
                        case "Local":
                            tl.dhType = Nordemex.Core.Data.DataHistoryType.Local;
                            break;
                        case "External":
                            tl.dhType = Nordemex.Core.Data.DataHistoryType.External;
                            break;
                        default:
                            tl.dhType = Nordemex.Core.Data.DataHistoryType.Invalid;
                            break;
                    }

                    targets.Add(tl);
                }
            }

        }
        //This handler will check sender against dependancy table and change dependent controls accordingly
        protected void SourceChangeHandler(object sender, EventArgs e)
        {
            // Targets are looked up by the sender's ID, so they are found only when that control
            // ID equals the field name used in RegisterSourceCallback. A sender that is not a
            // ListControl is ignored.
            ListControl source = sender as ListControl;
            if (source != null)
            {

                List<TargetReloadInfo> affectedTargets = SourceDependedElements[source.ID];
                if (affectedTargets != null)
                {
                    foreach (TargetReloadInfo tl in affectedTargets)
                    {
                        ListItemCollection targetList = null;
                        // Matches the exact runtime type name. Other controls, including
                        // subclasses of these four, get no targetList and are skipped.
                        switch (tl.webControl.GetType().Name) //type
                        {
                            case "CheckBoxList":
                                targetList = (tl.webControl as CheckBoxList).Items;
                                break;
                            case "RadioButtonList":
                                targetList = (tl.webControl as RadioButtonList).Items;
                                break;
                            case "DropDownList":
                                targetList = (tl.webControl as DropDownList).Items;
                                break;
                            case "ListBox":
                                targetList = (tl.webControl as ListBox).Items;
                                break;
                        }
                        //Update tl.control with reloadcallback
                        if (targetList != null)
                        {
                            // "TagList" and "BatchIDList" are matched exactly. Anything else shows
                            // an unsupported-type message, and the loop goes on with the next
                            // target.
                            switch (tl.reloadType)
                            {
                                case "TagList": //fill it up from the browser
                                    ReloadTagList(source, targetList, tl.dhType);
                                    break;
                                case "BatchIDList": //fill it up from the browser
                                    ReloadBatchIdList(source, targetList);
                                    break;
                                default:
                                    ShowResultMessage(string.Format("Unsupported source type - {0} for destination object {1}", tl.reloadType, tl.webControl.ID));
                                    break;
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Session timeout checking is switched off while the service is queried and switched back
        /// on at the end.
        /// </summary>
        protected void ReloadTagList(ListControl source, ListItemCollection targetList, DataHistoryType dhType)
        {
            //Retive list items from RTM
            WebCore.PortalDataManager.SessionTimeoutEnabled = false;
            // The target is emptied first, so a failed call leaves it empty. The data source name
            // is the selected item's text, so a selection must exist.
            targetList.Clear();
            string dsname = source.SelectedItem.Text;


            Client rtmclient = CreateRTMClient();

            CmdGetItemList cmd = new CmdGetItemList();
            cmd.Address = string.Empty;
            cmd.DsName = dsname;
            cmd.DhType = dhType;
            // Local history is logged from the real-time items, external history comes from the
            // historical items, and anything else is sent as Invalid.
            switch (dhType)
            {
                case Nordemex.Core.Data.DataHistoryType.Local:
                    cmd.DsType = Nordemex.Core.Data.DataSourceType.RtItem;
                    break;
                case Nordemex.Core.Data.DataHistoryType.External:
                    cmd.DsType = Nordemex.Core.Data.DataSourceType.HdaItem;
                    break;
                default:
                    cmd.DsType = Nordemex.Core.Data.DataSourceType.Invalid;
                    break;
            }
            cmd.FlatBrowse = true;
            ResultCmdGetItemList resRqItemList = new ResultCmdGetItemList();
            Err err = rtmclient.ExecuteCommand(cmd, resRqItemList);

            if (err == Err.Ok)
            {
                if (resRqItemList.Rc == Err.Ok)
                {
                    // Each returned item's Name becomes both the text and the value of a new list
                    // entry.
                    foreach (BrowseItem def in resRqItemList.itemList)
                    {
                        targetList.Add(new ListItem(def.Name, def.Name)); //we just need ext name having full path
                    }
                }
                else
                {
                    ShowResultMessage(string.Format("Error getting item list for source {0} result {1}", dsname, resRqItemList.Rc));
                }
            }
            else
            {
                ShowResultMessage(string.Format("Can not get item list for source {0}", dsname));
            }
            WebCore.PortalDataManager.SessionTimeoutEnabled = true;
        }

        /// <summary>
        /// Follows the same flow as ReloadTagList, with the selected item's text used as the batch
        /// definition name. Both time bounds are left at default(DateTime), and each returned id
        /// becomes both text and value.
        /// </summary>
        protected void ReloadBatchIdList(ListControl source, ListItemCollection targetList)
        {
            WebCore.PortalDataManager.SessionTimeoutEnabled = false;
            targetList.Clear();
            string batchDef = source.SelectedItem.Text;

            Client rtmClient = CreateRTMClient();

            CmdInfoBatchIdList cmd = new CmdInfoBatchIdList();
            ResultCmdInfoBatchIdList resRqIdList = new ResultCmdInfoBatchIdList();
            cmd.BatchDefName = batchDef;
            cmd.TimeStart = new DateTime(); //Not supportet yet
            cmd.TimeEnd = new DateTime(); //not supported yet

            Err err = rtmClient.ExecuteCommand(cmd, resRqIdList);
            if (err == Err.Ok)
            {
                if (resRqIdList.Rc == Err.Ok)
                {
                    foreach (BatchIdInfo idInfo in resRqIdList.IdList)
                    {
                        targetList.Add(new ListItem(idInfo.Id,idInfo.Id));
                    }
                }
                else
                {
                    ShowResultMessage(string.Format("Error getting batch list for batch def {0} result {1}", batchDef, resRqIdList.Rc));
                }
            }
            else
            {
                ShowResultMessage(string.Format("Can not get batch list for batch def {0}", batchDef));
            }
            WebCore.PortalDataManager.SessionTimeoutEnabled = true;
        }    
        #endregion
        #endregion


        //This is a general purpose callback that web controls send to.
        public void RaisePostBackEvent(string parameters)
        {
            // The argument has the form "op|triggerId|reportName". "refresh|t1|Sales" clears the
            // instance name, sets the report name to "Sales" and calls PerformRefreshReport("t1");
            // "reset" does the same through PerformResetReport, and other operations are ignored.
            if (parameters != null)
            {
                string[] param = parameters.Split('|');
                if (param[0] == "refresh")
                {
                    DRInstanceName = "";
                    DRReportName = param[2];
                    PerformRefreshReport(param[1]);
                }
                if (param[0] == "reset")
                {
                    DRInstanceName = "";
                    DRReportName = param[2];

                    PerformResetReport(param[1]);
                }
            }
        }
    }
}
