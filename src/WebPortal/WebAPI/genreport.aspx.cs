/*
 * Turns a report-generation request in the query string into a GenerateData object. The object is
 * stored in session under a new GUID, and the browser is redirected to WaitReport.aspx with that
 * GUID as the id parameter. If validation fails, a red message is shown on the page and no
 * redirect happens.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Drawing;
using Nordemex;
using Nordemex.Core.Data;
using System.Linq;
using System.Web.UI.HtmlControls;

namespace WebPortal.WebAPI
{
    /// <summary>
    /// Defaults here apply when the query omits format or target. Both times stay at DateTime's
    /// default until ParseStartStopTime fills them.
    /// </summary>
    public class GenerateData
    {
        public String DRReportName = "";
        public String DRInstanceName = "";
        public DateTime DRStartTime = new DateTime();
        public DateTime DRStopTime = new DateTime();
        public String DRPeriodType = "";
        public String DRReportFormat = "5";
        public String DRReportTarget = "0";
        public CmdVariableParams DRParameters = new CmdVariableParams();
        public Err result = Err.System;
        public String resultData = "";
        public String DRSessionId = "";
        public String DRUserName = "";
    }

    public class genreport : Page
    {
        protected HtmlForm MainForm;
        protected Label MessageText;

        private GenerateData data = new GenerateData();

        /// <summary>
        /// Returns an empty string instead of null for a missing key, so callers can test Length.
        /// </summary>
        private String GetSafeParam(String name)
        {
            if (Request.QueryString[name] != null)
            {
                return Request.QueryString[name];
            }
            return String.Empty;
        }

        /// <summary>
        /// Both values must match "yyyy-MM-dd HH:mm:ss" exactly, parsed with the current culture
        /// (null provider), and are written straight into data.
        /// </summary>
        protected Boolean ParseStartStopTime()
        {
            String start = GetSafeParam("start");
            String stop = GetSafeParam("stop");
            if (start.Length > 0 && stop.Length > 0)
            {
                if (DateTime.TryParseExact(start, "yyyy-MM-dd HH:mm:ss",
                    null, System.Globalization.DateTimeStyles.None, out data.DRStartTime))
                {
                    if (DateTime.TryParseExact(stop, "yyyy-MM-dd HH:mm:ss",
                        null, System.Globalization.DateTimeStyles.None, out data.DRStopTime))
                    {
                        return true;
                    }
                    else
                    {
                        ShowError("Invalid stop timestamp");
                        return false;
                    }
                }
                else
                {
                    ShowError("Invalid start timestamp");
                    return false;
                }
            }
            ShowError("Start and stop timestamps must be specified");
            return false;
        }
        protected Boolean ValidateParams()
        {
            // Besides the presence check below, this list only keeps these keys out of
            // DRParameters. Instance, format and target may be left out.
            String[] mandatories = {"report", "instance", "start", "stop", "ptype", "format", "target"};
            // Validate common data:
            if ((Request.QueryString["report"] != null) && (Request.QueryString["start"] != null) && 
                (Request.QueryString["stop"] != null) && (Request.QueryString["ptype"] != null))
            {
                data.DRReportName = GetSafeParam("report");

                data.DRPeriodType = GetSafeParam("ptype");
                // Only the absolute period type "abs" is accepted.
                switch (data.DRPeriodType)
                {
                    case "abs":
                        if (!ParseStartStopTime())
                        {
                            return false;
                        }
                        break;
                    default:
                        ShowError("Invalid period type");
                        return false;
                }

                data.DRInstanceName = GetSafeParam("instance");

                if (Request.QueryString["format"] != null)
                {
                    data.DRReportFormat = GetSafeParam("format");
                }
                if (Request.QueryString["target"] != null)
                {
                    data.DRReportTarget = GetSafeParam("target");
                }
                data.DRUserName = GetSafeParam("username");

                // Report variable parameters:
                foreach (var key in Request.QueryString.AllKeys)
                {
                        if (!mandatories.Contains(key))
                        {
                            data.DRParameters.Add(key, new NetValue(Request.QueryString[key]));
                        }
                }
                return true;
            }
            ShowError("Mandatory parameters missed");
            return false;
        }

        protected void RunGeneration()
        {
            String waitProcId = Guid.NewGuid().ToString();
            String redirecter = String.Format("WaitReport.aspx?id={0}", waitProcId);

            // The session key goes into the redirect URL, so the page at that URL receives the
            // prepared data through the same session.
            Session[waitProcId] = data;
            Response.Redirect(redirecter);
        }
        protected void ShowError(String msg)
        {
            MessageText.Text = msg;
            MessageText.ForeColor = Color.Red;
        }
        protected void Page_Load(object sender, EventArgs e)
        {
            // Runs only on the initial request, not on postbacks.
            if (!IsPostBack)
            {
                if (ValidateParams())
                {
                    RunGeneration();
                }
            }
        }
    }
}
