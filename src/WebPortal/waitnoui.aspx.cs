/*
 * A JSON polling endpoint for the session's background wait process. Each request reads the
 * process state from WaitPageProcessorCtl and moves it one step: Setup starts the process, Running
 * checks whether it has finished, and Done finalizes it and returns the web path. A cancel
 * parameter cancels it instead. Every reply is WaitResultJSON filled with a status code and a
 * message; only an unknown state redirects to the default page instead of replying.
 */
using System;
using System.Web.UI;
using WebCore;
using Snippets = WebPortal.Properties.Snippets;

namespace WebPortal
{
    public class waitnoui : Page
    {
        public const String CodeError = "ERROR";
        public const String CodeOK = "OK";
        public const String CodeWait = "WAIT";
        public const String CodeDone = "DONE";

        /// <summary>
        /// The data is inserted as given; only the exception path below escapes quotes first.
        /// </summary>
        protected void SendJSONResponse(String code, String data)
        {
            String resp = String.Format(Snippets.WaitResultJSON, code, data);
            Response.Write(resp);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                if (PortalDataManager.IsDataLoaded())
                {
                    // Any value, including the empty one in "cancel=", selects the cancel branch.
                    if (Request.QueryString["cancel"] == null)
                    {
                        try
                        {
                            switch (WaitPageProcessorCtl.GetProcessState())
                            {
                                case WaitPageProcessorCtl.ProcessState.Setup:
                                    // The process is keyed by this session's ID, so each browser
                                    // session polls its own process.
                                    if (WaitPageProcessorCtl.RunWaitProcess(Session.SessionID))
                                    {
                                        SendJSONResponse(CodeOK, "Process started");
                                    }
                                    else
                                    {
                                        SendJSONResponse(CodeError, "Can't start wait process");
                                    }
                                    break;
                                case WaitPageProcessorCtl.ProcessState.Running:
                                    // Whatever CheckProcessDone finds, the reply says running; a
                                    // later poll sees the Done state and finalizes.
                                    WaitPageProcessorCtl.CheckProcessDone(Session.SessionID);
                                    SendJSONResponse(CodeOK, "Process running");
                                    break;
                                case WaitPageProcessorCtl.ProcessState.Done:
                                    if (WaitPageProcessorCtl.FinalizeWaitProcess(Session.SessionID, false))
                                    {
                                        PortalData data = PortalDataManager.GetPortalData();
                                        // On completion the client receives the WebPath of the
                                        // portal's request data as the payload.
                                        SendJSONResponse(CodeDone, data.WebRequestData.WebPath);
                                    }
                                    else
                                    {
                                        SendJSONResponse(CodeError, "Can not finalize process");
                                    }
                                    break;
                                case WaitPageProcessorCtl.ProcessState.None:
                                    SendJSONResponse(CodeOK, "Process not setup yet");
                                    break;
                                case WaitPageProcessorCtl.ProcessState.Canceled:
                                    SendJSONResponse(CodeError, "Process was cancelled");
                                    break;
                                default:
                                    PortalDataManager.AddErrorMessage("No wait process found on start");
                                    DRWeb.RedirectDefault();
                                    break;
                            }
                        }
                        catch (Exception err)
                        {
                            // Double quotes in the exception message are escaped with a backslash
                            // before it is put into the reply.
                            SendJSONResponse(CodeError, err.Message.Replace("\"", "\\\""));
                        }
                    }
                    else
                    {
                        if (WaitPageProcessorCtl.CancelWaitProcess(Session.SessionID, true))
                        {
                            SendJSONResponse(CodeOK, "Process has been cancelled");
                            return;
                        }
                        else
                        {
                            SendJSONResponse(CodeError, "Wait process canceling failed");
                            return;
                        }
                    }
                }
                else
                {
                    SendJSONResponse(CodeError, "Portal data not loaded");
                }
            }
        }
    }
}
