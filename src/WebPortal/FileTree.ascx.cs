/*
 * Builds and manages a tree of report files, grouped under top-level nodes for "this week", "this
 * month" and each year-month, so one file can appear in up to three groups. CreateFileTree clears
 * the tree and fills it from either a report's own files or one instance's files, looked up by
 * name. SelectCurrentFile then selects and expands the node for one file, and ShowFilesAs decides
 * whether node labels show the file name or its timestamp. Selection changes are passed to the
 * onSelectedNodeChanged delegate and saved in session under "FileLastSelectedNode".
 * LastSelectedNode maps that saved node back onto the tree of the current request.
 */
using System;
using System.Web.UI;
using System.Collections.Generic;
using System.Web.UI.WebControls;
using WebCore;

using Snippets = WebPortal.Properties.Snippets;

using System.Linq;

namespace WebPortal
{
    public class FileTree : UserControl
    {
        protected WebCore.FileTree treeMain;
        protected Button Button1;

        /// <summary>
        /// Gives the hosting page direct access to the inner tree control, which all the methods
        /// below read and fill.
        /// </summary>
        public WebCore.FileTree TreeControl { get { return treeMain; } set { treeMain = value; } }
        
        public delegate void OnSelectedNodeChanged(object sender, EventArgs e);
        /// <summary>
        /// treeMain_SelectedNodeChanged saves the selection to session only while this delegate has
        /// a subscriber.
        /// </summary>
        public OnSelectedNodeChanged onSelectedNodeChanged;

        /// <summary>
        /// CreateNodeText treats Unset the same as Filename.
        /// </summary>
        public enum ShowReportFilesAs
        {
            Unset,
            Filename,
            TimeStamp
        }
        /// <summary>
        /// Starts as Filename; filereport replaces it from session before it builds the tree.
        /// </summary>
        public ShowReportFilesAs ShowFilesAs = ShowReportFilesAs.Filename;

        protected void Page_Load(object sender, EventArgs e)
        {
        }

        protected void treeMain_SelectedNodeChanged(object sender, EventArgs e)
        {
            if (onSelectedNodeChanged != null)
            {
                onSelectedNodeChanged(sender, e);
                // Saved after the subscriber has run, so a handler that reads LastSelectedNode
                // still sees the previous selection.
                Session["FileLastSelectedNode"] = treeMain.SelectedNode;
            }
        }

        protected void treeMain_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                // Cleared on the first load of a page so a selection from an earlier page isn't
                // carried over.
                Session["FileLastSelectedNode"] = null;
            }
        }

        /// <summary>
        /// The saved node may belong to a tree built in an earlier request, so it is found again in
        /// the current tree through its reportFile. Returns null when nothing was saved.
        /// </summary>
        public FileTreeNode LastSelectedNode()
        {
            FileTreeNode lastNode = Session["FileLastSelectedNode"] as FileTreeNode;
            if (lastNode != null)
            {
                // Otherwise returns whatever FindNodeByFile finds for that file in the current
                // tree.
                return treeMain.FindNodeByFile(lastNode.reportFile);
            }
            return lastNode;
        }
        public void ClearTree()
        {
            treeMain.Nodes.Clear();
        }

        /// <summary>
        /// A non-empty instanceName selects that instance's files, and an empty one selects the
        /// report-level files. If the report or instance isn't found, the tree stays empty after
        /// the clear.
        /// </summary>
        public void CreateFileTree(String reportName, String instanceName)
        {
            ClearTree();

            List<SReportFile> allFilesForSelected = null;

            // Determining what report was selected:
            if (instanceName.Length > 0)
            {
                Int32 repId = PortalDataManager.GetPortalData().reports.ReportIdByName(reportName);
                WebCore.SInstance reportInstance = PortalDataManager.GetPortalData().reports.GetInstance(repId, instanceName);
                if (reportInstance != null)
                {
                    allFilesForSelected = reportInstance.ArInstanceFiles;
                }
            }
            else
            {
                WebCore.SReport report = PortalDataManager.GetPortalData().reports.GetReport(reportName);
                if (report != null)
                {
                    allFilesForSelected = report.ArReportFiles;
                }
            }

            if (allFilesForSelected != null)
            {
                foreach (SReportFile file in allFilesForSelected)
                {
                    // Each file goes into every time group it matches, so a file from two days ago
                    // in the current month ends up under three group nodes.
                    AddFileTreeNode(file);

                }
            }
        }

        public void SelectCurrentFile(Int32 repId, Int32 instId, Int32 fileId)
        {
            // Selecting current tree node:
            WebCore.SReportFile currFile = null;
            // currFile is filled through ref and stays null when no file matches the ids, in which
            // case nothing is selected.
            PortalDataManager.GetPortalData().reports.GetReportFile(repId, instId, fileId, ref currFile);
            if (currFile != null)
            {
                FileTreeNode fileNode = treeMain.FindNodeByFile(currFile);
                if (fileNode != null)
                {
                    fileNode.Select();
                    // The file node is expanded first, then every ancestor up to the root, so the
                    // selected node is visible when the page renders.
                    TreeNode parentNode = fileNode;
                    parentNode.Expand();
                    for (; parentNode.Parent != null; )
                    {
                        parentNode = parentNode.Parent;
                        parentNode.Expand();
                    }
                    // The label is rebuilt from the file with CreateNodeText and then wrapped,
                    // rather than wrapping the current Text, so calling this again does not wrap
                    // it twice.
                    fileNode.Text = String.Format(Snippets.SelectedContent, CreateNodeText(fileNode.reportFile) );
                }
            }
        }

        /// <summary>
        /// Report-level files (no parentInstance) are formatted with three arguments: label, report
        /// id and the file's index in the report. Instance files get four: label, report id,
        /// instance index and the file's index in the instance. Any format other than PDF or Excel
        /// returns "FORMAT UNSET", whatever ShowFilesAs is.
        /// </summary>
        public String CreateNodeText(SReportFile file)
        {
            if (file.parentInstance == null)
            {
                Int32 fileId = file.parentReport.GetFileId(file);
                String formatText = "";
                switch (file.Format)
                {
                    case SReportFile.EFormat.FORMAT_PDF:
                        formatText = Snippets.FileFormatPDFReport;
                        break;
                    case SReportFile.EFormat.FORMAT_EXCEL:
                        formatText = Snippets.FileFormatXLSReport;
                        break;
                    default:
                        return "FORMAT UNSET";
                }
                    
                // Only TimeStamp shows the time, and every other value, Unset included, shows the
                // file name.
                switch (ShowFilesAs)
                {
                    case ShowReportFilesAs.TimeStamp:
                        return String.Format(formatText, file.fileTime.ToString(), file.parentReport.id, fileId);
                    case ShowReportFilesAs.Filename:
                    default:
                        return String.Format(formatText, file.fileName, file.parentReport.id, fileId);
                }
            }
            else
            {
                Int32 fileId = file.parentInstance.GetFileId(file);
                String formatText = "";
                switch (file.Format)
                {
                    case SReportFile.EFormat.FORMAT_PDF:
                        formatText = Snippets.FileFormatPDFInstance;
                        break;
                    case SReportFile.EFormat.FORMAT_EXCEL:
                        formatText = Snippets.FileFormatXLSInstance;
                        break;
                    default:
                        return "FORMAT UNSET";
                }

                switch (ShowFilesAs)
                {
                    case ShowReportFilesAs.TimeStamp:
                        // Here the DateTime itself is passed, so a format specifier in the
                        // snippet's first placeholder would apply in this branch, whereas the
                        // report branch above passes a string that is already formatted.
                        return String.Format(formatText, file.fileTime, file.parentInstance.parentReport.id, file.parentInstance.index, fileId);
                    case ShowReportFilesAs.Filename:
                    default:
                        return String.Format(formatText, file.fileName, file.parentInstance.parentReport.id, file.parentInstance.index, fileId);
                }

            }
        }

        /// <summary>
        /// This is a rolling seven-day window, not a calendar week: a file 6 days 23 hours old
        /// counts, one exactly 7 days old doesn't. A future time gives a negative delta and also
        /// counts.
        /// </summary>
        public static bool IsCurrentWeek(DateTime date)
        {
            TimeSpan delta = DateTime.Now - date;

            if (delta < TimeSpan.FromDays(7))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Compares the calendar month and year in local time, so a file from three days ago in the
        /// previous month is in the week group but not the month group.
        /// </summary>
        protected bool IsCurrentMonth(DateTime date)
        {
            if (date.Month == DateTime.Now.Month && date.Year == DateTime.Now.Year)
            {
                return true;
            }
            return false;
        }
        protected string GetCurrentYearMonth(DateTime date)
        {
            // Produces a four-digit year, a hyphen and a two-digit month, which serves as both the
            // group label and the key for GetTreeNode.
            return date.ToString("yyyy-MM");
        }
        
        protected void AddFileTreeNode(SReportFile file)
        {
            // The week and month labels come from the language strings, so GetTreeNode matches
            // them by their translated text.
            if (IsCurrentWeek(file.fileTime))
            {
                AddTreeNodeToParent(GetTreeNode(DRWeb.GetLangString("DETAIL_TREE_THIS_WEEK")), file);
            }
            if (IsCurrentMonth(file.fileTime))
            {
                AddTreeNodeToParent(GetTreeNode(DRWeb.GetLangString("DETAIL_TREE_THIS_MONTH")), file);
            }
            AddTreeNodeToParent(GetTreeNode(GetCurrentYearMonth(file.fileTime)), file);
        }
        

        /// <summary>
        /// Finds a group by comparing Text against the top-level nodes only, and appends a new
        /// collapsed group when none matches. Groups therefore appear in the order their first file
        /// was added.
        /// </summary>
        protected FileTreeNode GetTreeNode(String path)
        {
            foreach (FileTreeNode node in treeMain.Nodes)
            {
                if (node.Text == path)
                {
                    return node;
                }
            }

            FileTreeNode root = new FileTreeNode();
            
            root.Text = path;
            root.Value = path;
            // Clicking a group toggles it open or closed instead of selecting it.
            root.SelectAction = TreeNodeSelectAction.Expand;
            root.Expanded = false;

            treeMain.Nodes.Add(root);

            return root;
        }

        protected void AddTreeNodeToParent(FileTreeNode parent, SReportFile file)
        {
            FileTreeNode child = new FileTreeNode();

            child.Text = CreateNodeText(file);
            child.Value = file.fileName;
            // Keeps the file object on the node so FindNodeByFile can locate the node later.
            child.reportFile = file;
            // File nodes are rendered without a select action, so clicking one causes no selection
            // postback.
            child.SelectAction = TreeNodeSelectAction.None;
            child.ToolTip = file.fileTime.ToString();
            
            parent.ChildNodes.Add(child);
        }


    }
}
