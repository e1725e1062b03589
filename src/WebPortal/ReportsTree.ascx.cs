/*
 * Builds a server-side tree of reports and their instances, with folder nodes made from each
 * report's slash-separated level path, and renders each node's text as an HTML snippet carrying
 * the name, per-format icons and a link. LoadTreeData clears the tree and calls AddReport for each
 * report; AddReport finds or creates the folder chain, then attaches instance children through
 * AddInstance. The text builders pick links from the report format flags, the web-report setting
 * and DRWeb.showSRG. SelectCurrentReport and LastSelectedNode locate nodes again in the current
 * tree, with the last selection kept in session state under "LastSelectedNode".
 */
namespace WebPortal
{
    using System;
    using System.Linq;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    using WebCore;

    public partial class ReportsTree : System.Web.UI.UserControl
    {
        /// <summary>
        /// Same signature as EventHandler, so a listener can be handed the tree's own sender and
        /// arguments unchanged.
        /// </summary>
        public delegate void OnSelectedNodeChanged(Object sender, EventArgs e);

        public ReportsTree()
        {
        }

        /// <summary>
        /// Returns the HTML shown for an instance node. The main link is chosen first, then an icon
        /// per format flag is appended, and whether a link was found picks ReportNodeStyle or the
        /// link-less ReportNodeStyleNone. repParams carries both RepId and InstanceId, so every
        /// link built here points at this instance.
        /// </summary>
        public string CreateSelectedInstanceText(SInstance instance)
		{
			SReport report = instance.parentReport;
            bool webEnabled = PortalDataManager.IsWebReportEnabled();
			String repURL = "";

			String repParams = "RepId=" + instance.parentReport.id + "&InstanceId=" + instance.index;

			// Equality, not a flag test: only a report whose format is Web alone takes this
			// branch, and only while web reports are enabled; a web-only report with web reports
			// disabled falls through to the file/generate choice below. Here a link exists only if
			// showSRG is set.
			if(report.reportInfo.m_ReportFormat == Nordemex.Report.FormatType.Web && webEnabled == true)
			{
				if(DRWeb.showSRG)
				{
					repURL = "generate.aspx?" + repParams + "&typeRep=7";
				}
			}
			else
			{
				// Existing instance files give a filereport.aspx link; with none, an on-demand
				// generate.aspx link (typeRep=1) needs both web reports and showSRG, otherwise
				// repURL stays empty.
				if(instance.ArInstanceFiles.Count != 0)
				{
					repURL = "filereport.aspx?" + repParams;
				}
				else
					if(webEnabled && DRWeb.showSRG)
					{
						repURL = "generate.aspx?" + repParams + "&typeRep=1";
					}
			}
			String tmpImgs = "";
			// Formats are bit flags, so PDF, Excel and Web can each add an icon. An icon links
			// only when a main link exists: stored files of that format go to filereport.aspx with
			// their count, otherwise to generate.aspx when showSRG is on. Example: Pdf|Excel with
			// 2 PDF files, 0 Excel files and showSRG on gives a PDF icon to filereport with
			// FormatType=0 and count 2, and an Excel icon to generate.aspx with FormatType=1 and
			// count 0.
			if((report.reportInfo.m_ReportFormat & Nordemex.Report.FormatType.Pdf) == Nordemex.Report.FormatType.Pdf)
			{
				if(repURL.Length > 0)
				{
                    int cnt = instance.GetFilesCount(SReportFile.EFormat.FORMAT_PDF);
                    if(cnt > 0)
                    {
                        tmpImgs += String.Format(Properties.Snippets.ReportFormatPDFStyle, "filereport.aspx?" + repParams + "&FormatType=0", cnt);
                    }
                    else
                        if(DRWeb.showSRG)
                        {
                            tmpImgs += String.Format(Properties.Snippets.ReportFormatPDFStyle, "generate.aspx?" + repParams + "&typeRep=1&FormatType=0", cnt);
                        }
                        else
                        {
                            tmpImgs += Properties.Snippets.ReportCellFormatPDFNone;
                        }
				}
				else
				{
					// No main link means no icon links either, so the instance-specific "None"
					// snippet is used.
					tmpImgs += Properties.Snippets.InstanceCellFormatPDFNone;
				}
			}
			if((report.reportInfo.m_ReportFormat & Nordemex.Report.FormatType.Excel) == Nordemex.Report.FormatType.Excel)
			{
				if(repURL.Length > 0)
				{
                    int cnt = instance.GetFilesCount(SReportFile.EFormat.FORMAT_EXCEL);
                    if(cnt > 0)
                    {
                        tmpImgs += String.Format(Properties.Snippets.ReportFormatXLSStyle, "filereport.aspx?" + repParams + "&FormatType=1", cnt);
                    }
                    else
					    if(DRWeb.showSRG)
					    {
                            tmpImgs += String.Format(Properties.Snippets.ReportFormatXLSStyle, "generate.aspx?" + repParams + "&typeRep=1&FormatType=1", cnt);
					    }
					    else
					    {
						    tmpImgs += Properties.Snippets.ReportCellFormatXLSNone;
					    }
				}
				else
				{
					tmpImgs += Properties.Snippets.InstanceCellFormatXLSNone;
				}
			}
			// The Web icon ignores repURL and depends only on web reports being enabled and
			// showSRG.
			if((report.reportInfo.m_ReportFormat & Nordemex.Report.FormatType.Web) == Nordemex.Report.FormatType.Web)
			{
				if(webEnabled && DRWeb.showSRG)
				{
					tmpImgs += String.Format(Properties.Snippets.ReportFormatWEBStyle, "generate.aspx?" + repParams + "&typeRep=7");
				}
				else
				{
					tmpImgs += Properties.Snippets.InstanceCellFormatWebNone;
				}
			}
            if (repURL.Length > 0)
            {
                return String.Format(Properties.Snippets.ReportNodeStyle, instance.strNameInstance, tmpImgs, repURL);
            }
            else
            {
                return String.Format(Properties.Snippets.ReportNodeStyleNone, instance.strNameInstance, tmpImgs);
            }
		}
        /// <summary>
        /// Yields the same text as the selected variant; the highlighted look of a selected node
        /// comes from SelectCurrentReport wrapping this text in SelectedContent.
        /// </summary>
        public String CreateSimpleInstanceText(SInstance instance)
        {
            return CreateSelectedInstanceText(instance);
        }


        /// <summary>
        /// Creates a child node for one instance under reportNode and returns it. Value holds the
        /// instance index, and the instance object is kept on the node for SelectCurrentReport and
        /// LastSelectedNode.
        /// </summary>
        public TreeNode AddInstance(ReportTreeNode reportNode, SInstance instance, bool selected)
        {
            ReportTreeNode node = new ReportTreeNode();
            node.instance = instance;
            node.ToolTip = instance.strDescInstance;
            node.Value = instance.index.ToString();
            if (selected)
            {
                node.Text = CreateSelectedInstanceText(instance);
            }
            else
            {
                node.Text = CreateSimpleInstanceText(instance);
            }
            // With no select action the node is not a postback selector; navigation goes through
            // the links inside the generated HTML.
            node.SelectAction = TreeNodeSelectAction.None;

            reportNode.ChildNodes.Add(node);
            return node;
        }

		/// <summary>
		/// Report-level counterpart of CreateSelectedInstanceText with the same link and icon
		/// rules, except that repParams carries only RepId, the file test uses the report's own
		/// file list, and missing links fall back to the ReportCell "None" snippets.
		/// </summary>
		public String CreateSelectedReportText(SReport report)
		{
            bool webEnabled = PortalDataManager.IsWebReportEnabled();
			String repURL = "";

			String repParams = "RepId=" + report.id;

			if(report.reportInfo.m_ReportFormat == Nordemex.Report.FormatType.Web && webEnabled == true)
			{
				if(DRWeb.showSRG)
				{
					repURL = "generate.aspx?" + repParams + "&typeRep=7";
				}
			}
			else
			{
				if(report.ArReportFiles.Count != 0)
				{
					repURL = "filereport.aspx?" + repParams;
				}
				else
					if(webEnabled && DRWeb.showSRG)
					{
						repURL = "generate.aspx?" + repParams + "&typeRep=1";
					}
			}
			String tmpImgs = "";
			if((report.reportInfo.m_ReportFormat & Nordemex.Report.FormatType.Pdf) == Nordemex.Report.FormatType.Pdf)
			{
				if(repURL.Length > 0)
				{
                    int cnt = report.GetFilesCount(SReportFile.EFormat.FORMAT_PDF);
					if(cnt > 0)
					{
                        tmpImgs += String.Format(Properties.Snippets.ReportFormatPDFStyle, "filereport.aspx?" + repParams + "&FormatType=0", cnt);
					}
					else
						if(DRWeb.showSRG)
						{
                            tmpImgs += String.Format(Properties.Snippets.ReportFormatPDFStyle, "generate.aspx?" + repParams + "&typeRep=1&FormatType=0", cnt);
						}
						else
						{
							tmpImgs += Properties.Snippets.ReportCellFormatPDFNone;
						}
				}
				else
				{
					tmpImgs += Properties.Snippets.ReportCellFormatPDFNone;
				}
			}
			if((report.reportInfo.m_ReportFormat & Nordemex.Report.FormatType.Excel) == Nordemex.Report.FormatType.Excel)
			{
				if(repURL.Length > 0)
				{
                    int cnt = report.GetFilesCount(SReportFile.EFormat.FORMAT_EXCEL);
					if(cnt > 0)
					{
                        tmpImgs += String.Format(Properties.Snippets.ReportFormatXLSStyle, "filereport.aspx?" + repParams + "&FormatType=1", cnt);
					}
					else
						if(DRWeb.showSRG)
						{
                            tmpImgs += String.Format(Properties.Snippets.ReportFormatXLSStyle, "generate.aspx?" + repParams + "&typeRep=1&FormatType=1", cnt);
						}
						else
						{
							tmpImgs += Properties.Snippets.ReportCellFormatXLSNone;
						}
				}
				else
				{
					tmpImgs += Properties.Snippets.ReportCellFormatXLSNone;
				}
			}
			if((report.reportInfo.m_ReportFormat & Nordemex.Report.FormatType.Web) == Nordemex.Report.FormatType.Web)
			{
				if(webEnabled && DRWeb.showSRG)
				{
					tmpImgs += String.Format(Properties.Snippets.ReportFormatWEBStyle, "generate.aspx?" + repParams + "&typeRep=7");
				}
				else
				{
					tmpImgs += Properties.Snippets.ReportCellFormatWebNone;
				}
			}
            if (repURL.Length > 0)
            {
                return String.Format(Properties.Snippets.ReportNodeStyle, report.strNameReport, tmpImgs, repURL);
            }
            else
            {
                return String.Format(Properties.Snippets.ReportNodeStyleNone, report.strNameReport, tmpImgs);
            }
		}

        public String CreateSimpleReportText(SReport report)
        {
            return CreateSelectedReportText(report);
        }

        /// <summary>
        /// Builds the report node, hangs it under the folder chain named by m_strReportLevel, or at
        /// the tree root when the level is empty, then adds its instances as children of a
        /// collapsed node.
        /// </summary>
        public ReportTreeNode AddReport(SReport report, bool selected)
        {
            String path = report.reportInfo.m_strReportLevel;

            ReportTreeNode node = new ReportTreeNode();
            node.report = report;
            node.ToolTip = report.strDescReport;
            node.Value = report.id.ToString();
            if (selected)
            {
                node.Text = CreateSelectedReportText(report);
            }
            else
            {
                node.Text = CreateSimpleReportText(report);
            }
            node.SelectAction = TreeNodeSelectAction.None;

			// FindOrCreateNodeByPath returns null only for an empty path, which is what sends the
			// report to the top level.
			ReportTreeNode parentNode = FindOrCreateNodeByPath(path, TreeControl );
			if(parentNode != null)
			{
				parentNode.ChildNodes.Add(node);
			}
			else
			{
                TreeControl.Nodes.Add(node);
			}

            if (report.ArInstances != null)
            {
                for (int i = 0; i < report.ArInstances.Count; i++)
                {
                    this.AddInstance(node, report.ArInstances[i], false);
                }
                node.Expanded = false;
            }

            return node;
        }

        /// <summary>
        /// Linear search of one level for a node whose Text equals the path segment; returns null
        /// when none matches. Each node in the collection is cast to ReportTreeNode.
        /// </summary>
        protected ReportTreeNode FindPathSubRoot(String name, TreeNodeCollection nodes)
        {
            foreach(ReportTreeNode node in nodes)
            {
                if(node.Text == name)
                {
                    return node;
                }
            }
            return null;
        }

        /// <summary>
        /// Walks the slash-separated path from the tree root, reusing existing folder nodes as far
        /// as they match and creating the rest as collapsed, non-selectable folders, then returns
        /// the deepest one. Example: with "Sales" present but not "North", "Sales/North" stops at
        /// i=1 with lastNode=Sales, so only North is created under Sales and returned.
        /// </summary>
        protected ReportTreeNode FindOrCreateNodeByPath(String path, TreeView treeView)
        {
			if(path != "")
			{
				String[] parts = path.Split('/');
                ReportTreeNode curNode = null;
                ReportTreeNode lastNode = null;

                TreeNodeCollection nodes = treeView.Nodes;

                int i = 0;
				for (i = 0; i < parts.Length; i++ )
				{
					// lastNode holds the node found in the previous step, so after a break it is
					// the deepest matching ancestor; after a full match it is the final node.
					lastNode = curNode;
                    curNode = FindPathSubRoot(parts[i], nodes);
                    if (curNode == null)
                    {
                        break;    
                    }
                    nodes = curNode.ChildNodes;
                    lastNode = curNode;  
				}
                // Not even the first segment matched: create it at the root and continue creating
                // from the second segment.
                if (lastNode == null)
                {
                    curNode = new ReportTreeNode();
                    curNode.SelectAction = TreeNodeSelectAction.None;
                    curNode.Expanded = false;
                    curNode.Text = parts[0];
                    treeView.Nodes.Add(curNode);
                    i = 1;
                }
                else
                {
                    curNode = lastNode;
                }
				for ( ; i < parts.Length; i++ )
				{
					ReportTreeNode newNode = new ReportTreeNode();
					newNode.SelectAction = TreeNodeSelectAction.None;
					newNode.Expanded = false;
					newNode.Text = parts[i];
					curNode.ChildNodes.Add(newNode);
					curNode = newNode;
				}
                return curNode;
			}
			return null;
		}

        /// <summary>
        /// Marks the node for a report name and optional instance name as selected; if the instance
        /// name does not resolve, the report node is used instead. Every ancestor is expanded so
        /// the node is visible, and its text is rebuilt wrapped in the SelectedContent snippet.
        /// </summary>
        public void SelectCurrentReport(String DRReportName, String DRInstanceName)
        {
            SReport report = PortalDataManager.GetPortalData().reports.GetReport(DRReportName);
            if (report != null)
            {
                SInstance instance = PortalDataManager.GetPortalData().reports.GetInstance(report.id, DRInstanceName);
                ReportTreeNode node = null;
                if (instance == null)
                {
                    node = TreeControl.FindNodeByReport(report);
                }
                else
                {
                    node = TreeControl.FindNodeByInstance(instance);
                }
                if (node != null)
                {
                    node.Select();

                    TreeNode curNode = node;
                    // expand the node and all its parents
                    curNode.Expand();
                    while (curNode.Parent != null)
                    {
                        curNode = curNode.Parent;
                        curNode.Expand();
                    }
                    switch (node.nodeType)
                    {
                        case ReportTreeNode.NodeType.Report:
                            {
                                node.Text = String.Format(Properties.Snippets.SelectedContent, CreateSelectedReportText(node.report));
                            }
                            break;
                        case ReportTreeNode.NodeType.Instance:
                            {
                                node.Text = String.Format(Properties.Snippets.SelectedContent, CreateSelectedInstanceText(node.instance));
                            }
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Wraps the designer field treeMain; assigning it replaces the tree that every other
        /// member works on.
        /// </summary>
        public ReportTree TreeControl
        {
            set{ treeMain = value; }
            get{ return treeMain ;}
        }

        public OnSelectedNodeChanged onSelectedNodeChanged;
        /// <summary>
        /// Records the newly selected node in session only when a listener is attached, and only
        /// after that listener has run.
        /// </summary>
        protected void treeMain_SelectedNodeChanged(object sender, EventArgs e)
        {
            if (onSelectedNodeChanged != null)
            {
                onSelectedNodeChanged.Invoke(sender, e);
                Session["LastSelectedNode"] = TreeControl.SelectedNode;
            }
        }

        /// <summary>
        /// A fresh, non-postback load forgets the previous selection.
        /// </summary>
        protected void treeMain_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                Session["LastSelectedNode"] = null;
            }
        }

        /// <summary>
        /// The node in session belongs to an earlier request's tree, so report and instance nodes
        /// are looked up again in the current tree by their report or instance; any other node type
        /// is returned as stored, and null comes back when nothing was stored.
        /// </summary>
        public ReportTreeNode LastSelectedNode()
        {
            ReportTreeNode node = Session["LastSelectedNode"] as ReportTreeNode;
            if (node != null)
            {
                switch (node.nodeType)
                {
                    case ReportTreeNode.NodeType.Report:
                        {
                            node = TreeControl.FindNodeByReport(node.report);
                        }
                        break;
                    case ReportTreeNode.NodeType.Instance:
                        {
                            node = TreeControl.FindNodeByInstance(node.instance);
                        }
                        break;
                }
            }
            return node;
        }

        /// <summary>
        /// Rebuilds the whole tree from the current portal data with every node unselected, then
        /// asks the tree to sort itself.
        /// </summary>
        public void LoadTreeData()
        {
            TreeControl.Nodes.Clear();
            foreach (SReport rep in PortalDataManager.GetPortalData().reports.GetReports())
            {
                this.AddReport(rep, false);
            }

            this.treeMain.Sort();
        }
    }
}
