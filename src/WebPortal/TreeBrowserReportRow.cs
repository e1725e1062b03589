/*
 * Builds one table row for a report, laid out like the instance row with five cells, but keyed
 * only by the report id. The constructor stores the report, sets a border and calls InitCells.
 * InitCells clears the cells first, so calling it again rebuilds the row from the report's current
 * state. The name cell also reflects whether the report has instances and whether TreeBrowser has
 * it expanded. Format and new-report links come from Properties.Snippets and depend on
 * CanGenerateReports and the DRWeb.showSRG and showDRG switches.
 */
using System.Web.UI.WebControls;

using Nordemex.Report;

using WebCore;

namespace WebPortal
{
    public class TreeBrowserReportRow : TableRow
    {
        #region Public properties

        public SReport Report { get; set; }

        #endregion

        public TreeBrowserReportRow(SReport report)
        {
            Report = report;

            BorderWidth = 1;

            InitCells();
        }

        public void InitCells()
        {
            Cells.Clear();

            // Fetched once per rebuild from the session's portal data. It controls the "new" links
            // for Pdf and Excel and whether any Web entry appears at all.
            bool bUIAllowGenerateReports = PortalDataManager.GetPortalData().CanGenerateReports();

            {
                TreeBrowserCell cell = new TreeBrowserCell();
                cell.VerticalAlign = VerticalAlign.Middle;
                // A report without instances gets a plain name. Otherwise the name becomes an
                // opened or closed toggle, chosen by TreeBrowser.IsReportOpened on the report
                // name, and carrying TreeBrowser.CurrentPath().
                if(Report.ArInstances.Count == 0)
                    cell.Text = string.Format(Properties.Snippets.ReportCellName, Report.strNameReport);
                else if(TreeBrowser.IsReportOpened(Report.strNameReport))
                    cell.Text = string.Format(Properties.Snippets.ReportCellInstanceOpened, Report.strNameReport, TreeBrowser.CurrentPath());
                else
                    cell.Text = string.Format(Properties.Snippets.ReportCellInstanceClosed, Report.strNameReport, TreeBrowser.CurrentPath());

                Cells.Add(cell);
            }

            {
                TreeBrowserCell cell = new TreeBrowserCell();
                cell.HorizontalAlign = HorizontalAlign.Center;

                // Flags are checked with a bitwise AND, so a report with both Pdf and Excel set
                // gets both entries appended, Pdf first.
                if ((Report.reportInfo.m_ReportFormat & FormatType.Pdf) == FormatType.Pdf)
                {
                    // Example: when Excel files exist, the snippet receives the report id and the
                    // Excel file count. When none exist and generation plus showSRG are allowed, a
                    // new-file link with only the id is built. Otherwise a fixed placeholder is
                    // used.
                    if (Report.GetFirstFile(SReportFile.EFormat.FORMAT_PDF) != null)
                        cell.Text += string.Format(Properties.Snippets.ReportCellFormatPDFLast, Report.id, Report.GetFilesCount(SReportFile.EFormat.FORMAT_PDF));
                    else if (bUIAllowGenerateReports && DRWeb.showSRG)
                        cell.Text += string.Format(Properties.Snippets.ReportCellFormatPDFNew, Report.id);
                    else
                        cell.Text += Properties.Snippets.ReportCellFormatPDFNone;
                }
                if ((Report.reportInfo.m_ReportFormat & FormatType.Excel) == FormatType.Excel)
                {
                    if (Report.GetFirstFile(SReportFile.EFormat.FORMAT_EXCEL) != null)
                        cell.Text += string.Format(Properties.Snippets.ReportCellFormatXLSLast, Report.id, Report.GetFilesCount(SReportFile.EFormat.FORMAT_EXCEL));
                    else if (bUIAllowGenerateReports && DRWeb.showSRG)
                        cell.Text += string.Format(Properties.Snippets.ReportCellFormatXLSNew, Report.id);
                    else
                        cell.Text += Properties.Snippets.ReportCellFormatXLSNone;
                }
                // Without generation permission the Web entry is skipped entirely rather than
                // shown as a placeholder.
                if (bUIAllowGenerateReports && (Report.reportInfo.m_ReportFormat & FormatType.Web) == FormatType.Web)
                {
                    if (DRWeb.showSRG)
                        cell.Text += string.Format(Properties.Snippets.ReportCellFormatWeb, Report.id);
                    else
                        cell.Text += Properties.Snippets.ReportCellFormatWebNone;
                }

                Cells.Add(cell);
            }

            {
                TreeBrowserCell cell = new TreeBrowserCell();
                cell.Text = string.Format(Properties.Snippets.ReportCellDescription, Report.strDescReport);
                Cells.Add(cell);
            }

            {
                TreeBrowserCell cell = new TreeBrowserCell();
                cell.HorizontalAlign = HorizontalAlign.Center;
                // A report with no files shows the localized NO_REPORT_YET text in place of a
                // generation time.
                if (Report.ArReportFiles.Count != 0)
                    cell.Text = Report.dtLastGenerationTime.ToString();
                else
                    cell.Text = DRWeb.GetLangString("NO_REPORT_YET");
                Cells.Add(cell);
            }

            {
                TreeBrowserCell cell = new TreeBrowserCell();
                cell.HorizontalAlign = HorizontalAlign.Center;
                // Exact comparison means only a pure Web format shows the web-only text. Any
                // combination that includes Pdf or Excel still offers the new-report links.
                if(Report.reportInfo.m_ReportFormat == FormatType.Web)
                    cell.Text = Properties.Snippets.ReportCellWebOnly;
                else
                {
                    string strNewSRG = "";
                    string strNewDRG = "";

                    // Each link is left empty when its switch is off, and both are passed into one
                    // combining snippet.
                    if (DRWeb.showSRG) 
                        strNewSRG = string.Format(Properties.Snippets.ReportCellNewSRG, Report.id, DRWeb.GetLangString("NEW_REP"));

                    if (DRWeb.showDRG) 
                        strNewDRG = string.Format(Properties.Snippets.ReportCellNewDRG, Report.id, DRWeb.GetLangString("NEW_DYN_REP"));

                    cell.Text += string.Format(Properties.Snippets.ReportCellNewReports, strNewSRG, strNewDRG);
                }
                Cells.Add(cell);
            }
        }
    }
}
