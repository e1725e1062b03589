/*
 * Page shown while a per-session process controlled by WaitPageProcessorCtl runs. The first load
 * starts a process that is in Setup, showing its title and message, or simply waits if it is
 * already Running; any other state goes back to Default.aspx with an error. WaitTimer_Tick polls
 * the process: it finalizes it when Done and leaves for Default.aspx when it was canceled,
 * finished or is in an unexpected state. The Cancel button asks for confirmation before
 * cancelling.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace WebPortal
{
    public partial class wait : System.Web.UI.Page
    {
        public string WaitTitle { get { return Page.Title; } set { Page.Title = value; } }
        /// <summary>
        /// Setting the message also shows the label only when the text is non-empty.
        /// </summary>
        public string WaitMessage 
        {
            get { return WaitMessageLabel.Text; }
            set
            {
                WaitMessageLabel.Text = value;
                if ( WaitMessageLabel.Text.Length > 0 )
                {
                    WaitMessageLabel.Visible = true;
                }
                else
                {
                    WaitMessageLabel.Visible = false;
                }
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            DRWeb drWeb = this.Master as DRWeb;
            drWeb.GetToolBar().HideNavLinks();

            if (!IsPostBack)
            {
                CancelButton.Text = DRWeb.GetLangString("BTN_CANCEL");
                string text = DRWeb.GetLangString("MSG_CONFIRM_WAIT_CANCEL");
                if (text != null)
                {
                    // JavaScriptStringEncode escapes quotes and control characters so the text can
                    // sit inside the single-quoted confirm() argument; when confirm returns false,
                    // the click does not post back.
                    text = HttpUtility.JavaScriptStringEncode(text);
                }
                CancelButton.OnClientClick = string.Format("return confirm('{0}')", text);

                switch (WebCore.WaitPageProcessorCtl.GetProcessState())
                {
                    default:
                        // undefined state
                        WebCore.PortalDataManager.AddErrorMessage("No wait process found on start");
                        DRWeb.RedirectDefault();
                        break;
                    case WebCore.WaitPageProcessorCtl.ProcessState.Setup:
                        {// start the process
                            // Title and message come from the process set up for this session
                            // before it is started.
                            Title = WebCore.WaitPageProcessorCtl.GetProcessTitle(Session.SessionID);
                            WaitMessageLabel.Text = WebCore.WaitPageProcessorCtl.GetProcessMessage(Session.SessionID);
                            WaitMessageLabel.Visible = true;
                            // If the process cannot be started, it is reset and the user is sent
                            // back with an error.
                            if (!WebCore.WaitPageProcessorCtl.RunWaitProcess(Session.SessionID))
                            {
                                WebCore.WaitPageProcessorCtl.ResetWaitProcess(Session.SessionID);
                                WebCore.PortalDataManager.AddErrorMessage("Can't start wait process");
                                DRWeb.RedirectDefault();
                            }
                        } break;
                    case WebCore.WaitPageProcessorCtl.ProcessState.Running:
                        // just wait
                        break;
                }
            }
        }

        protected void WaitTimer_Tick(object sender, EventArgs e)
        {
            switch (WebCore.WaitPageProcessorCtl.CheckProcessDone(Session.SessionID))
            {
                case WebCore.WaitPageProcessorCtl.ProcessState.Done:
                    // A Done state only finalizes the process, with no redirect in this handler.
                    WebCore.WaitPageProcessorCtl.FinalizeWaitProcess(Session.SessionID, true);
                    break;
                case WebCore.WaitPageProcessorCtl.ProcessState.Canceled:
                case WebCore.WaitPageProcessorCtl.ProcessState.Finished:
                    // The handler is detached and the timer disposed before redirecting, so this
                    // page stops polling.
                    WaitTimer.Tick -= WaitTimer_Tick;
                    WaitTimer.Dispose();
                    // e.g. canceled or finished from another tab: nothing left to wait for here
                    DRWeb.RedirectDefault();
                    break;
                case WebCore.WaitPageProcessorCtl.ProcessState.Running:
                    break;
                default:
                    WebCore.PortalDataManager.AddErrorMessage("Unexpected wait process state");
                    DRWeb.RedirectDefault();
                    break;
            }
        }
        protected void CancelButton_Click(object sender, EventArgs e)
        {
            // A failed cancel is reported and the user returns to Default.aspx; on success nothing
            // more happens here, leaving WaitTimer_Tick to act on the new state.
            if (!WebCore.WaitPageProcessorCtl.CancelWaitProcess(Session.SessionID, true))
            {
                WebCore.PortalDataManager.AddErrorMessage("Wait process canceling failed");
                DRWeb.RedirectDefault();
            }
        }
}
}
