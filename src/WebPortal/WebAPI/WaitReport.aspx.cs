/*
 * Starts a report generation for a request prepared in session, runs it on a background thread and
 * reports the outcome through a polling timer. Page_Load takes the GenerateData stored under the
 * "id" query value and hands it to RunRequest, which knows only the "abs" period type.
 * GenerateAbsolute sends the generation command, polls its state, fetches the produced file name
 * and puts the finished data into a static dictionary keyed by session ID. WaitTimer_Tick collects
 * that entry and either redirects to the file or shows a message.
 */
namespace WebPortal.WebAPI
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Threading;
    using System.Drawing;

    using Nordemex;
    using WebPortal;
    using WebCore;
    using Nordemex.RemoteCommand;
    using Nordemex.Core.Generation;
    using Nordemex.Core.Data;

    public partial class WaitReport : System.Web.UI.Page
    {

        /// <summary>
        /// Shared by all requests and threads of the application, so every access is under
        /// lock(PrivateData). Keyed by session ID, it holds at most one finished result per
        /// session; a newer result replaces one not yet collected.
        /// </summary>
        private static Dictionary<string, GenerateData> PrivateData = new Dictionary<string, GenerateData>();

        /// <summary>
        /// Marks the request as failed with Err.System and keeps the message as resultData, which
        /// WaitTimer_Tick shows as the failure text.
        /// </summary>
        protected void SetResultError(GenerateData data, String msg)
        {
            data.result = Err.System;
            data.resultData = msg;
        }

        /// <summary>
        /// Runs on a worker thread with the GenerateData passed to Thread.Start. Any exception,
        /// including int.Parse failing on a non-numeric format or target mask, becomes an error
        /// result, and once the polling loop ends the data is stored in PrivateData whether it
        /// succeeded or not.
        /// </summary>
        protected void GenerateAbsolute(Object tdata)
        {
            GenerateData data = tdata as GenerateData;

            RtmClient client = new RtmClient();

			CmdGenTimeRep cmd = new CmdGenTimeRep();
			ResultCmdGenRep res = new ResultCmdGenRep();
			try
			{
				Absolute time = new Absolute();
				time.SetFrom(data.DRStartTime);
				time.SetTo(data.DRStopTime);

                cmd.OpType = CmdGenTimeRep.OperationType.TimeAbsolute;
                cmd.m_nGenRequestSource = Nordemex.Report.GenRequestSource.WEB;
                cmd.m_FormatMask = (Nordemex.Report.FormatType)int.Parse(data.DRReportFormat);
                cmd.m_TargetMask = (Nordemex.Report.TargetType)int.Parse(data.DRReportTarget);
                cmd.m_strStartTime = time.ToStringFrom();
                cmd.m_strEndTime = time.ToStringTo();
                cmd.m_strRepName = data.DRReportName;
                cmd.m_strInstName = data.DRInstanceName;
                cmd.m_webParams = data.DRParameters;
                cmd.UserName = data.DRUserName;
                                
                Nordemex.CommLib.Client dreamClient = client.GetClient();
                // The generation result supplies a request id, which is polled once a second until
                // the state is Complete or Invalid or the state command itself fails.
                if (dreamClient.ExecuteCommand(cmd, res) == Err.Ok)
                {
                    CmdGetGenRqState stateCmd = new CmdGetGenRqState();
                    stateCmd.RqId = res.RqId;
                    ResultCmdGetGenRqState stateRes = new ResultCmdGetGenRqState();
                    while (true)
                    {
                        if (dreamClient.ExecuteCommand(stateCmd, stateRes) == Err.Ok)
                        {
                            if (stateRes.RqState == RequestState.Complete)
                            {
      							data.result = Err.Ok;
								
                                CmdInfoRep infoCmd = new CmdInfoRep();
                                // Without an instance name the report's file list is queried,
                                // otherwise the instance's, limited to files from the last 24
                                // hours.
                                if (data.DRInstanceName.Length == 0)
                                {
                                    infoCmd.m_iOperationType = CmdInfoRep.CommandTypes.ReportFileList;
                                }
                                else
                                {
                                    infoCmd.m_iOperationType = CmdInfoRep.CommandTypes.InstanceFileList;
                                }
                                infoCmd.m_strReportName = data.DRReportName;
                                infoCmd.m_strInstanceName = data.DRInstanceName;
                                infoCmd.m_dtStartSearchTime = DateTime.Now - TimeSpan.FromDays(1);
                                infoCmd.m_dtEndSearchTime = DateTime.Now;
                                ResultInfoRep infoRes = new ResultInfoRep();
                                if (dreamClient.ExecuteCommand(infoCmd, infoRes) == Err.Ok)
                                {
                                    // Only the first listed result is used: its PDF file name if
                                    // present, otherwise its Excel file name. An empty list leaves
                                    // resultData empty, which the timer reports as no files
                                    // generated.
                                    if (infoRes.m_ReportFileList.m_ResultList.Count() > 0)
                                    {
                                        if (infoRes.m_ReportFileList.m_ResultList[0].m_strPdfFile.Length > 0)
                                        {
                                            data.resultData = infoRes.m_ReportFileList.m_ResultList[0].m_strPdfFile;
                                        }
                                        else
                                        {
                                            data.resultData = infoRes.m_ReportFileList.m_ResultList[0].m_strXlsFile;
                                        }
                                    }
                                    else
                                    {
                                        data.resultData = "";
                                    }
                                }
                                else
                                {
                                    SetResultError(data, "CmdInfoRep command execution failed!");
                                }
                                break;
                            }
                            else if (stateRes.RqState == RequestState.Invalid)
                            {
                                SetResultError(data, "CmdGetGenRqState returns invalid state!");
                                break;
                            }
                            else
                            {
                                Thread.Sleep(1000);
                            }
                        }
                        else
                        {
                            SetResultError(data, "CmdGetGenRqState command execution failed!");
                            break;
                        }
                    }
                }
                else
                {
                    SetResultError(data, "CmdGenTimeRep command execution failed!");
                }
            }
            catch (Exception e)
            {
                SetResultError(data, e.Message);
            }
            // Keyed by the session ID that Page_Load copied into data, so the tick of the same
            // session finds it.
            lock (PrivateData)
            {
                PrivateData[data.DRSessionId] = data;
            }
        }

        /// <summary>
        /// An unknown period type shows an error and starts no thread.
        /// </summary>
        protected void RunRequest(GenerateData data)
        {
            switch (data.DRPeriodType)
            {
                default:
                    {
                        ShowError("Unknow period type");
                        break;
                    }
                case "abs":
                    {
                        ShowText("Generating, please wait...");
                        Thread gen = new Thread(GenerateAbsolute);
                        gen.IsBackground = true;
                        gen.Start(data);
                        break;
                    }
            }
        }


		/// <summary>
		/// Session[rid] must hold a GenerateData object prepared earlier; a missing id or any other
		/// session value ends with an error message.
		/// </summary>
		protected void Page_Load(object sender, EventArgs e)
		{
            if (!IsPostBack)
            {
                String rid = Request.QueryString["id"];
                if (rid != null)
                {
                    if (Session[rid] is GenerateData)
                    {
                        GenerateData data = Session[rid] as GenerateData;
                        data.DRSessionId = Session.SessionID;
                        RunRequest(data);
                    }
                    else
                    {
                        ShowError("Invalid request id or outdated session data!");    
                    }
                }
                else
                {
                    ShowError("Request id not specified!");
                }
            }
		}

        protected void ShowText(String msg)
        {
            MessageTex.Text = msg;
            MessageTex.ForeColor = Color.Empty; 
        }

        /// <summary>
        /// Besides showing the message in red, disposes WaitTimer and hides the wait image.
        /// </summary>
        protected void ShowError(String msg)
        {
            WaitTimer.Dispose();
            MessageTex.Text = msg;
            MessageTex.ForeColor = Color.Red; 
		    WaitImage.Visible = false;
        }

        /// <summary>
        /// Takes this session's result out of PrivateData and removes it so it is handled once;
        /// while none is present the tick does nothing. The session entry for the request id is
        /// then cleared, so reloading with the same id gets the invalid-request error.
        /// </summary>
        protected void WaitTimer_Tick(object sender, EventArgs e)
        {
            GenerateData data = null;
            lock (PrivateData)
            {
                if (PrivateData.TryGetValue(Session.SessionID, out data))
                    PrivateData.Remove(Session.SessionID);
            }
            if(data != null)
            {
                WaitImage.Visible = false;
                WaitTimer.Dispose();
                String rid = Request.QueryString["id"];
                if (rid != null)
                {
                    Session[rid] = null;
                }

                if (data.result == Err.Ok)
                {
					// On success resultData is a file name under ../files and the browser is sent
					// there; on failure it holds the error text.
					if(data.resultData.Length == 0)
					{
						ShowText("Generation complete but no report files was generated.");
					}
					else
					{
						ShowText("File: " + data.resultData);
						Response.Redirect(String.Format("../files/{0}", data.resultData), true);
					}
                }
                else
                {
					ShowError( String.Format("Generation failed: {0}", data.resultData ) );
                }
                WaitImage.Visible = false;
				// Re-renders the content panel so the message and hidden image show in this
				// partial update.
				this.ContentUpdatePanel.Update();
            }
        }

    }
}
