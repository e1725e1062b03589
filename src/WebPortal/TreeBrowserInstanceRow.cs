/*
 * Builds one table row for a report instance, with five cells: name, available formats,
 * description, last generation time and links for new reports. The constructor stores the
 * instance, sets the border and background, and calls InitCells. InitCells clears the cells first,
 * so it can be called again to rebuild them from the instance's current state. Cell markup comes
 * from format strings in Properties.Snippets, filled with the parent report's id and the instance
 * index. The links offered depend on the session's CanGenerateReports result and on the
 * DRWeb.showSRG and showDRG switches.
 */
using System.Drawing;
using System.Web.UI.WebControls;

using Nordemex.Report;

using WebCore;

namespace WebPortal
{
    public class TreeBrowserInstanceRow : TableRow
    {
        #region Public properties

        public SInstance Instance { get; set; }

        #endregion

        public TreeBrowserInstanceRow(SInstance instance)
        {
            Instance = instance;

            BorderWidth = 1;
            BackColor = Color.FromName("#c7d8ed");

            InitCells();
        }

        public void InitCells()
        {
            Cells.Clear();

            // Read once per rebuild from the current session's portal data. It gates both the
            // "new" links for Pdf and Excel and the whole Web format entry.
            bool bUIAllowGenerateReports = PortalDataManager.GetPortalData().CanGenerateReports();

            {
                TreeBrowserCell cell = new TreeBrowserCell();
                cell.VerticalAlign = VerticalAlign.Middle;
                cell.Text = string.Format(Properties.Snippets.InstanceCellName, Instance.strNameInstance);
                Cells.Add(cell);
            }

            {
                TreeBrowserCell cell = new TreeBrowserCell();
                cell.HorizontalAlign = HorizontalAlign.Center;

                // Format flags are tested bit by bit, so a parent report with both Pdf and Excel
                // set gets both entries appended, Pdf first. Each entry points to existing files,
                // else offers a generation link when that is allowed, else shows a placeholder.
                if ((Instance.parentReport.reportInfo.m_ReportFormat & FormatType.Pdf) == FormatType.Pdf)
                {
                    // Example: when PDF files exist, the snippet gets the report id, the instance
                    // index and the PDF file count. When there are none and generation is allowed
                    // with showSRG on, a new-PDF link is built without a count.
                    if (Instance.GetFirstFile(SReportFile.EFormat.FORMAT_PDF) != null)
                        cell.Text += string.Format(Properties.Snippets.InstanceCellFormatPDFLast, Instance.parentReport.id, Instance.index, Instance.GetFilesCount(SReportFile.EFormat.FORMAT_PDF));
                    else if(bUIAllowGenerateReports && DRWeb.showSRG)
                        cell.Text += string.Format(Properties.Snippets.InstanceCellFormatPDFNew, Instance.parentReport.id, Instance.index);
                    else
                        cell.Text += Properties.Snippets.InstanceCellFormatPDFNone;
                }
                if ((Instance.parentReport.reportInfo.m_ReportFormat & FormatType.Excel) == FormatType.Excel)
                {
                    if (Instance.GetFirstFile(SReportFile.EFormat.FORMAT_EXCEL) != null)
                        cell.Text += string.Format(Properties.Snippets.InstanceCellFormatXLSLast, Instance.parentReport.id, Instance.index, Instance.GetFilesCount(SReportFile.EFormat.FORMAT_EXCEL));
                    else if (bUIAllowGenerateReports && DRWeb.showSRG)
                        cell.Text += string.Format(Properties.Snippets.InstanceCellFormatXLSNew, Instance.parentReport.id, Instance.index);
                    else
                        cell.Text += Properties.Snippets.InstanceCellFormatXLSNone;
                        
                }
                // Unlike Pdf and Excel, the Web entry appears only when generation is allowed.
                // Without permission nothing is appended, and with permission but showSRG off a
                // placeholder is shown.
                if (bUIAllowGenerateReports && (Instance.parentReport.reportInfo.m_ReportFormat & FormatType.Web) == FormatType.Web)
                {
                    if (DRWeb.showSRG)
                        cell.Text += string.Format(Properties.Snippets.InstanceCellFormatWEB, Instance.parentReport.id, Instance.index);
                    else
                        cell.Text += Properties.Snippets.InstanceCellFormatWebNone;
                }

                Cells.Add(cell);
            }

            {
                TreeBrowserCell cell = new TreeBrowserCell();
                cell.Text = string.Format(Properties.Snippets.InstanceCellDescription, Instance.strDescInstance);
                Cells.Add(cell);
            }

            {
                TreeBrowserCell cell = new TreeBrowserCell();
                cell.HorizontalAlign = HorizontalAlign.Center;
                // An instance with no files shows the localized NO_REPORT_YET text instead of its
                // last generation time.
                if (Instance.ArInstanceFiles.Count != 0)
                    cell.Text = Instance.dtLastGenerationTime.ToString();
                else
                    cell.Text = DRWeb.GetLangString("NO_REPORT_YET");
                Cells.Add(cell);
            }

            {
                TreeBrowserCell cell = new TreeBrowserCell();
                cell.HorizontalAlign = HorizontalAlign.Center;
                // Equality, not a bit test, is used here. Only a format of exactly Web gets the
                // web-only text, while Web combined with Pdf or Excel still gets the new-report
                // links.
                if (Instance.parentReport.reportInfo.m_ReportFormat == FormatType.Web)
                    cell.Text = Properties.Snippets.ReportCellWebOnly;
                else
                {
                    string strNewSRG = "";
                    string strNewDRG = "";

                    // Each link stays empty when its switch is off, so the combined snippet can
                    // hold one link, both links or neither.
                    if (DRWeb.showSRG)
                        strNewSRG = string.Format(Properties.Snippets.InstanceCellNewSRG, Instance.parentReport.id, Instance.index, DRWeb.GetLangString("NEW_REP"));

                    if (DRWeb.showDRG)
                        strNewDRG = string.Format(Properties.Snippets.InstanceCellNewDRG, Instance.parentReport.id, Instance.index, DRWeb.GetLangString("NEW_DYN_REP"));

                    cell.Text += string.Format(Properties.Snippets.ReportCellNewReports, strNewSRG, strNewDRG);
                }
                Cells.Add(cell);
            }
        }
    }
}
