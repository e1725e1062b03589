/*
 * Shows a web report named in the query string next to the reports tree. ResolveParams checks
 * reportName and reportPath, plus an optional instanceName, against the loaded report list and
 * records an error message on each failure. It builds the frame address from the session's
 * redirect base, the encoded report path and a contextmenu flag. Page_Load then shows the tree
 * with the current report selected when the user is logged in and may open the report, and
 * otherwise sends the user to Default.aspx with an error.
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
    public partial class webreport : System.Web.UI.Page
    {
        /// <summary>
        /// The resolved report and optional instance; both stay null until ResolveParams fills
        /// them.
        /// </summary>
        protected WebCore.SReport DRReport;
        protected WebCore.SInstance DRInstance;

        /// <summary>
        /// The shown name and description prefer the instance over the report, and are empty when
        /// neither was resolved.
        /// </summary>
        protected string ShownName
        {
            get
            {
                if (DRInstance != null)
                {
                    return DRInstance.strNameInstance;
                }
                else if (DRReport != null)
                {
                    return DRReport.strNameReport;
                }
                return "";
            }
        }

        protected string ShownDescription
        {
            get
            {
                if (DRInstance != null)
                {
                    return DRInstance.strDescInstance;
                }
                else if (DRReport != null)
                {
                    return DRReport.strDescReport;
                }
                return "";
            }
        }

        /// <summary>
        /// Filled by ResolveParams; they keep their empty values when resolution stops early.
        /// </summary>
        public string DRFrameSrc = "";
        public string DRReportPath = "";
        public string DRInstanceName = "";

        protected bool ResolveParams()
        {
            // Both parameters must be present; an empty reportPath is caught further down as an
            // invalid path.
            if (Request.QueryString["reportName"] != null && Request.QueryString["reportPath"] != null)
            {
                if (WebCore.PortalDataManager.IsDataLoaded())
                {
                    DRReport = WebCore.PortalDataManager.GetPortalData().reports.GetReport(Request.QueryString["reportName"]);
                    if (DRReport != null)
                    {
                        DRReportPath = WebCore.PortalDataManager.GetQueryString("reportPath");
                        if (DRReportPath.Length > 0)
                        {
                            DRFrameSrc = DRWeb.GetRedirectBase() + EncodeUrlPath(DRReportPath) + "/Default.aspx";
                            if (!DRWeb.showContextMenu)
                            {
                                DRFrameSrc += "?contextmenu=0";
                            }
                            else
                            {
                                DRFrameSrc += "?contextmenu=1";
                            }
                            this.Page.Title = DRReport.strNameReport;

                            if (Request.QueryString["instanceName"] != null)
                            {
                                string instanceName = Request.QueryString["instanceName"];
                                // An empty instanceName is treated as no instance, leaving
                                // DRInstance null and DRInstanceName empty.
                                if (instanceName.Length == 0)
                                {
                                    return true;
                                }

                                // The instance is looked up within the resolved report by its id.
                                DRInstance = WebCore.PortalDataManager.GetPortalData().reports.GetInstance(DRReport.id, 
                                                                                    Request.QueryString["instanceName"]);
                                if (DRInstance == null)
                                {
                                    WebCore.PortalDataManager.AddErrorMessage("Can't find instance by name '" + instanceName + "'");
                                    return false;
                                }
                                DRInstanceName = DRInstance.strNameInstance;
                                return true;
                            }
                            else
                            {
                                return true;
                            }
                        }
                        else
                        {
                            WebCore.PortalDataManager.AddErrorMessage("invalid web report path");
                            return false;
                        }
                    }
                    else
                    {
                        WebCore.PortalDataManager.AddErrorMessage("invalid report name");
                        return false;
                    }

                }
                WebCore.PortalDataManager.AddErrorMessage("data not loaded");
                return false;
            }
            WebCore.PortalDataManager.AddErrorMessage("invalid parameters");
            return false;
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                if (ResolveParams())
                {
                    if (!IsPostBack)
                    {
                        // A login is required here even when IsReportAccessible passes because
                        // authentication is not needed.
                        if (WebCore.PortalDataManager.IsLoggedIn() && DRWeb.IsReportAccessible(DRReport.strNameReport))
                        {
                            CreateReportTree();
                            // Selection uses the report name and the instance name, which is empty
                            // when no instance was given.
                            reportsTree.SelectCurrentReport(DRReport.strNameReport, DRInstanceName);
                        }
                        else
                        {
                            WebCore.PortalDataManager.AddErrorMessage("report not accessible or not logged in");
                            DRWeb.RedirectDefault();
                        }
                    }
                }
                else
                {
                    // redirect back
                    WebCore.PortalDataManager.AddErrorMessage("not enough parameters");
                    DRWeb.RedirectDefault();
                }
            }
        }

        protected void CreateReportTree()
        {
            reportsTree.LoadTreeData();
        }

        /// <summary>
        /// Escapes each segment separately so the slashes stay as path separators; for example,
        /// "Reports/Daily Sales" becomes "Reports/Daily%20Sales".
        /// </summary>
        private static string EncodeUrlPath(string path)
        {
            string[] segments = path.Split('/');
            for (int i = 0; i < segments.Length; ++i)
            {
                segments[i] = Uri.EscapeDataString(segments[i]);
            }
            return string.Join("/", segments);
        }
 
    }
}
