/*
 * Renders a folder-style listing of reports for the folder named by the Path query value: a ".."
 * row unless at the root, one row per immediate subfolder, and one row per report whose level
 * equals that folder, followed by its instances when the report is marked open. The open state is
 * a list of report names kept in session under "OpenedReports" and changed through the OpenReport
 * and CloseReport query values on the first load. Page_Load builds BrowseEntry items through
 * CreateBrowserState and turns each into a table row.
 */
namespace WebPortal
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Web;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using System.Xml.Linq;
    using System.IO;

    using WebCore;

    public partial class TreeBrowser : System.Web.UI.UserControl
    {
        public static string CurrentPath()
        {
            return PortalDataManager.GetQueryString("Path");
        }
        public void Reset()
        {
            HttpContext.Current.Session["OpenedReports"] = null;
        }

        /// <summary>
        /// Removes the column at index 4 of the browse table; Page_Load calls this when the portal
        /// data says reports cannot be generated.
        /// </summary>
        public void HideGenerateColumn()
        {
            BrosweTable.RemoveColumn(4);
        }

        /// <summary>
        /// A session value that is not a string list is discarded and treated as no open reports.
        /// </summary>
        public static bool IsReportOpened(String name)
        {
            object v = HttpContext.Current.Session["OpenedReports"];
            if (v != null)
            {
                List<String> l = v as List<String>;
                if (l != null)
                {
                    return l.Contains(name);
                }
                HttpContext.Current.Session["OpenedReports"] = null;
                return false;
            }
            
            return false;
        }

        /// <summary>
        /// Adds the name once when state is true and removes it otherwise; the list is created on
        /// first use.
        /// </summary>
        public static void SetReportOpenedStatus(String name, bool state)
        {
            object v = HttpContext.Current.Session["OpenedReports"];
            if(v == null)
            {
                v = HttpContext.Current.Session["OpenedReports"] = new List<String>();
            }
            List<String> list = v as List<String>;
            if (state)
            {
                if(!list.Contains(name)) 
                {
                    list.Add(name);
                }
            }
            else
            {
                list.Remove(name);
            }
        }

        /// <summary>
        /// Adds a folder entry unless a Path-type entry with the same name is already present, so
        /// several reports in one subfolder yield a single row.
        /// </summary>
        protected void AddPathEntry(ref List<BrowseEntry> entries, String path)
        {
            foreach (BrowseEntry e in entries)
            {
                if (e.Type == BrowseEntry.EntryType.Path)
                {
                    if (e.Path == path) return;
                }
            }
            BrowseEntry entry = new BrowseEntry();
            entry.Path = path;
            entries.Add(entry);
        }
        /// <summary>
        /// Collects, for every report level below the current folder, its first segment under that
        /// folder. Both sides get a leading slash and the current folder a trailing one, so "Sales"
        /// matches "Sales/North/East" (giving "North") but neither "SalesArchive" nor "Sales"
        /// itself, which CreateBrowserStateItems lists. At the root the prefix is just "/", and a
        /// report with an empty level yields an empty segment, which is skipped.
        /// </summary>
        protected void CreateBrowserStatePaths(ref List<BrowseEntry> entries)
        {
            String curPath = "/" + CurrentPath();
            if (curPath.Length > 1)
            {
                curPath = curPath + "/";
            }
            foreach (SReport report in PortalDataManager.GetPortalData().reports.GetReports())
            {
                String level = "/" + report.reportInfo.m_strReportLevel;
                if (level.StartsWith(curPath))
                {
                    String subpath = level.Substring(curPath.Length);
                    String[] parts = subpath.Split('/');
                    if (parts[0].Length > 0)
                    {
                        AddPathEntry(ref entries, parts[0]);
                    }
                }
            }
        }

        /// <summary>
        /// Lists reports whose level equals the current path exactly, each followed by its
        /// instances when its name is in the open list.
        /// </summary>
        protected void CreateBrowserStateItems(ref List<BrowseEntry> entries)
        {
            String curPath = CurrentPath();
            foreach (SReport report in PortalDataManager.GetPortalData().reports.GetReports())
            {
                if (report.reportInfo.m_strReportLevel == curPath)
                {
                    BrowseEntry entry = new BrowseEntry();
                    entry.Report = report;
                    entries.Add(entry);
                    if (IsReportOpened(report.strNameReport))
                    {
                        foreach (SInstance instance in report.ArInstances)
                        {
                            entry = new BrowseEntry();
                            entry.Instance = instance;
                            entries.Add(entry);
                        }
                    }
                }
            }
        }

        protected List<BrowseEntry> CreateBrowserState()
        {
            List<BrowseEntry> entries = new List<BrowseEntry>();
            String path = CurrentPath();
            if (path.Length > 0)
            {
                BrowseEntry ent = new BrowseEntry();
                ent.Path = "..";
                entries.Add(ent);
            }
            CreateBrowserStatePaths(ref entries);
            CreateBrowserStateItems(ref entries);
            return entries;
        }

        /// <summary>
        /// All work happens only on the first request and only when portal data is loaded.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
		{
            if (!IsPostBack && PortalDataManager.IsDataLoaded())
            {
                
                String open = PortalDataManager.GetQueryString("OpenReport");
                if (open.Length > 0)
                {
                    SetReportOpenedStatus(open, true);
                }
                String close = PortalDataManager.GetQueryString("CloseReport");
                if (close.Length > 0)
                {
                    SetReportOpenedStatus(close, false);
                }

                String path = CurrentPath();
                CurrentPathLabel.Text = HttpUtility.HtmlEncode("/" + path);

                List<BrowseEntry> entries = CreateBrowserState();

                TableRow row = null;
                foreach (BrowseEntry entry in entries)
                {
                    row = null;
                    switch (entry.Type)
                    {
                        case BrowseEntry.EntryType.Path:
                            // Folder rows link to the full path: at the root just the name,
                            // otherwise "Sales" + "/" + "North". For ".." the last segment is cut
                            // off: "Sales/North" gives "Sales", and "Sales" has no slash
                            // (LastIndexOf -1, clamped to 0), giving the root "".
                            String fpath = entry.Path;
                            if (entry.Path != "..")
                            {
                                if (CurrentPath().Length > 0) fpath = CurrentPath() + "/" + entry.Path;
                            }
                            else
                            {
                                fpath = CurrentPath().Substring(0, Math.Max(0, CurrentPath().LastIndexOf('/')));
                            }
                            row = new TreeBrowserPathRow(entry.Path, fpath);
                            break;
                        case BrowseEntry.EntryType.Report:
                            row = new TreeBrowserReportRow(entry.Report);
                            break;
                        case BrowseEntry.EntryType.Instance:
                            row = new TreeBrowserInstanceRow(entry.Instance);
                            break;
                    }
                    if (row != null)
                        BrosweTable.Rows.Add(row);
                }
                if (!PortalDataManager.GetPortalData().CanGenerateReports())
                {
                    HideGenerateColumn();
                }
            }
		}
	}
}
