/*
 * Displays one report file chosen by the RepId, InstanceId, FileId and FormatType query
 * parameters, beside a tree of reports and an optional tree of the report's files. Page_Load first
 * sends visitors who aren't logged in, or whose data isn't loaded, back to the default page and
 * remembers the URL. On the first request it resolves the parameters into the DR* fields, then
 * sets the title, builds the trees and fills the links and the frame source. The two radio buttons
 * switch file labels between name and timestamp through session, and rebuild the file tree on
 * postback.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using WebCore;
using System.Web;

namespace WebPortal
{
    public class filereport : Page
    {
        protected HtmlTable idTableNames;
        protected HyperLink NewSRGLink;
        protected Label ReportName;
        protected Label ReportDescription;
        protected HyperLink NewDRGLink;
        protected Label ReportFile;
        protected Label ReportDate;
        protected ReportsTree reportsTree;
        protected Panel ReportFilesPanel;
        protected HtmlTable SearchRep;
        protected RadioButton radioRepTimestamp;
        protected RadioButton radioRepName;
        protected FileTree filesTree;

        // Parameters to display the report
        public int DRReportId = -1;
        public int DRInstanceId = -1;
        public String DRReportName = "";
        public String DRInstanceName = "";
        public SReportFile.EFormat DRFormat = SReportFile.EFormat.FORMAT_UNSET;

        /// <summary>
        /// DRFrameSrcPlain is the encoded file path under "files/", DRFrameSrcParams is the PDF
        /// viewer fragment, and DRFrameSrc joins the two; FixLinks fills all three.
        /// </summary>
        public String DRFrameSrc;
        public String DRFrameSrcParams;
        public String DRFrameSrcPlain;

        public int DRFileId;
        
        public SReportFile DRReportFile;
        public WebCore.SReport DRReport;
        public WebCore.SInstance DRreportInstance;

        // PDF file parameters:
        public static int showPDFtoolbar
        {
            get
            {
                return (DRWeb.showPDFtoolbar) ? 1 : 0;
            }
        }
        public static int showPDFnavpanes
        {
            get
            {
                return (DRWeb.showPDFnavpanes) ? 1 : 0;
            }
        }

        /// <summary>
        /// Checks the report first, then the optional instance, then the file: an explicit FileId
        /// is looked up directly, and without one the first file of the requested format is used
        /// and its id derived. Each failure adds an error message and returns false. Non-numeric
        /// ids make int.Parse throw.
        /// </summary>
        protected Boolean ResolveParams()
        {
            // Decode parameters from query string:
            if (Request.QueryString["RepId"] != null)
            {
                DRReportId = int.Parse(Request.QueryString["RepId"]);
                DRReport = PortalDataManager.GetPortalData().reports.GetReport(DRReportId);

                if (DRReport != null)
                {
                    DRReportName = PortalDataManager.GetPortalData().reports.GetNameReport(DRReportId);

                    if (Request.QueryString["InstanceId"] != null)
                    {
                        DRInstanceId = int.Parse(Request.QueryString["InstanceId"]);
                        DRreportInstance = PortalDataManager.GetPortalData().reports.GetInstance(DRReportId, DRInstanceId);
                        if (DRreportInstance != null)
                        {
                            DRInstanceName = DRreportInstance.strNameInstance;
                        }
                        else
                        {
                            // Wrong instance id:
                            PortalDataManager.AddErrorMessage("Invalid instance id");
                            // An InstanceId that names no instance is rejected rather than falling
                            // back to the report's own files.
                            return false;
                        }
                    }

                    if (Request.QueryString["FileId"] != null)
                    {
                        DRFileId = int.Parse(Request.QueryString["FileId"]);
                    }
                    else
                    {
                        DRFileId = -1;
                    }

                    if (Request.QueryString["FormatType"] != null)
                    {
                        DRFormat = (SReportFile.EFormat)(int.Parse(Request.QueryString["FormatType"]));
                    }
                    
                    // The branch is chosen by the instance name, not by DRreportInstance, so an
                    // instance whose name is empty is served from the report-level files.
                    if (DRInstanceName.Length > 0)
                    {
                        // Instance report file:
                        DRreportInstance = PortalDataManager.GetPortalData().reports.GetInstance(DRReportId, DRInstanceId);

                        if (DRFileId >= 0)
                        {
                            DRReportFile = DRreportInstance.GetFile(DRFileId);
                        }
                        else
                        {
                            // If no file id specified, try to find first file by format:
                            DRReportFile = DRreportInstance.GetFirstFile(DRFormat);
                            DRFileId = DRreportInstance.GetFileId(DRReportFile);
                        }
                    }
                    else
                    {
                        // Unique report file:
                        if (DRFileId >= 0)
                        {
                            DRReportFile = DRReport.GetFile(DRFileId);
                        }
                        else
                        {
                            // If no file id specified, try to find first file by format:
                            DRReportFile = DRReport.GetFirstFile(DRFormat);
                            if (DRReportFile != null)
                            {
                                DRFileId = DRReport.GetFileId(DRReportFile);
                            }
                            else
                            {
                                PortalDataManager.AddErrorMessage("No such file for specified format");
                                return false;
                            }
                        }
                    }
                    // This check also catches an explicit FileId that GetFile could not resolve.
                    if (DRReportFile != null)
                    {
                        // Ok all created:
                        return true;
                    }
                    else
                    {
                        // Wrong file id:
                        PortalDataManager.AddErrorMessage("Invalid file id");
                        return false;
                    }
                }
                else
                {
                    // Wrong report id:
                    PortalDataManager.AddErrorMessage("Invalid report id");
                    return false;
                }
            }
            PortalDataManager.AddErrorMessage("Not enough parameters");
            return false;
        }

        /// <summary>
        /// Picks the instance or the report by the same name test ResolveParams uses, so it needs
        /// ResolveParams to have set the DR* fields first.
        /// </summary>
        protected Int32 FindFileId(SReportFile file)
        {
            if (DRInstanceName.Length > 0)
            {
                SInstance instance = PortalDataManager.GetPortalData().reports.GetInstance(DRReportId, DRInstanceId);
                return instance.GetFileId(file);
            }
            else
            {
                SReport report = PortalDataManager.GetPortalData().reports.GetReport(DRReportId);
                return report.GetFileId(file);
            }
        }

        protected void CreateFileTree()
        {
            // A choice saved in session by the radio handlers overrides the control's default.
            if (Session["ShowFilesAs"] != null)
            {
                filesTree.ShowFilesAs = (FileTree.ShowReportFilesAs)Session["ShowFilesAs"];
            }
            // Any value other than Filename, Unset included, checks the timestamp radio.
            if (filesTree.ShowFilesAs == FileTree.ShowReportFilesAs.Filename)
            {
                radioRepTimestamp.Checked = false;
                radioRepName.Checked = true;
            }
            else
            {
                radioRepTimestamp.Checked = true;
                radioRepName.Checked = false;
            }
            // Needs the names and ids from ResolveParams, so it must run after it.
            filesTree.CreateFileTree(DRReportName, DRInstanceName);
            filesTree.SelectCurrentFile(DRReportId, DRInstanceId, DRFileId);
        }

        protected void CreateReportTree()
        {
            reportsTree.LoadTreeData();
            reportsTree.SelectCurrentReport(DRReportName, DRInstanceName);
        }

        protected void InitLang()
        {
            // Init common texts:
            if (DRreportInstance == null)
            {
                // ResolveParams returned true, so DRReport is set here.
                Page.Title = DRReport.strNameReport;
            }
            else
            {
                Page.Title = DRreportInstance.strNameInstance;
            }
        }

        protected void FixLinks()
        {
            if (!PortalDataManager.GetPortalData().CanGenerateReports())
            {
                NewSRGLink.Visible = false;
                NewDRGLink.Visible = false;
            }

            // UrlEncode turns spaces into "+", which a URL path doesn't read as a space. A literal
            // "+" is already encoded as %2B, so the replace only changes spaces: "Sales Q1.pdf"
            // becomes "Sales+Q1.pdf" and then "Sales%20Q1.pdf".
            DRFrameSrcPlain = "files/" + HttpUtility.UrlEncode(DRReportFile.fileName).Replace("+", "%20");
            // PDF viewers read these fragment parameters; with the toolbar on and nav panes off
            // this gives "#toolbar=1&navpanes=0".
            DRFrameSrcParams = String.Format("#toolbar={0}&navpanes={1}", showPDFtoolbar, showPDFnavpanes);
            DRFrameSrc = String.Format("{0}{1}", DRFrameSrcPlain, DRFrameSrcParams);

            // For RepId 3 and instance index 2 this ends up as
            // "generate.aspx?RepId=3&InstanceId=2&typeRep=1"; the drg link gets no typeRep.
            NewSRGLink.NavigateUrl = "generate.aspx?RepId=" + DRReportId;
            NewDRGLink.NavigateUrl = "drg.aspx?RepId=" + DRReportId;

            if (DRreportInstance != null)
            {
                // Table of names:
                ReportName.Text = DRreportInstance.strNameInstance;
                ReportDescription.Text = DRreportInstance.strDescInstance;

                // Links:
                NewSRGLink.NavigateUrl += "&InstanceId=" + DRreportInstance.index;
                NewDRGLink.NavigateUrl += "&InstanceId=" + DRreportInstance.index;
            }
            else
            {
                ReportName.Text = DRReportName;
                ReportDescription.Text = DRReport.strDescReport;
            }

            NewSRGLink.NavigateUrl += "&typeRep=1";
            ReportFile.Text = DRReportFile.fileName;
            ReportDate.Text = DRReportFile.fileTime.ToString();
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // The raw URL is kept before redirecting so the requested file can be reopened later,
            // and return stops the rest of the page setup.
            if (!PortalDataManager.IsLoggedIn() || !PortalDataManager.IsDataLoaded())
            {
                PortalDataManager.SetDelayedRedirectLink(HttpContext.Current.Request.RawUrl);
                DRWeb.RedirectDefault();
                return;
            }

            if (!IsPostBack)
            {
                if (ResolveParams())
                {
                    // Init text in page:
                    InitLang();

                    // Create report tree:
                    CreateReportTree();

                    // Create file tree:
                    if (DRWeb.showReportFiles)
                    {
                        CreateFileTree();
                    }
                    else
                    {
                        // When file listing is off, the panel is hidden and CreateFileTree is
                        // skipped.
                        ReportFilesPanel.Visible = false;
                    }

                    // Create links:
                    FixLinks();
                }
                else
                {
                    // Some problems restore to reports:
                    DRWeb.RedirectDefault();
                }
            }
        }

        //
        // Event handlers:
        //
        protected void radioRepTimestamp_CheckedChanged(object sender, EventArgs e)
        {
            // The DR* fields are plain fields and are not kept across postbacks, and Page_Load
            // skips setup on postback. That is why both handlers run ResolveParams again before
            // rebuilding the tree.
            if (radioRepTimestamp.Checked)
            {
                Session["ShowFilesAs"] = FileTree.ShowReportFilesAs.TimeStamp;
            }
            // Need to reinit:
            ResolveParams();

            // And describe tree:
            CreateFileTree();
        }

        protected void radioRepName_CheckedChanged(object sender, EventArgs e)
        {
            // Only the button that became checked writes to session; the one being unchecked
            // writes nothing.
            if (radioRepName.Checked)
            {
                Session["ShowFilesAs"] = FileTree.ShowReportFilesAs.Filename;
            }
            // Need to reinit:
            ResolveParams();

            // And describe tree:
            CreateFileTree();
        }
    }
}
