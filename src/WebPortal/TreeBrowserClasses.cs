/*
 * Table row and cell types for the tree browser: cells draw a 1px solid border, and a folder row
 * shows a linked name cell built from the PathCellName snippet with the HTML-encoded full path and
 * display name.
 */
namespace WebPortal
{
    using System;
    using System.Web;
    using System.Web.UI.WebControls;

    using WebCore;

    public class TreeBrowserCell : TableCell
    {
        public TreeBrowserCell()
        {
            this.BorderStyle = BorderStyle.Solid;
            this.BorderWidth = new Unit("1px");
        }
    }

    public class TreeBrowserPathRow : TableRow
    {
        public String Path { set; get; } 

        public TreeBrowserPathRow(String path, String fullPath)
        {
            this.Path = path;
            TreeBrowserCell cell = new TreeBrowserCell();
            cell.Text = String.Format(WebPortal.Properties.Snippets.PathCellName, HttpUtility.HtmlEncode(fullPath), HttpUtility.HtmlEncode(path));
            Cells.Add(cell);
            // Four blank cells fill the remaining columns.
            for (int i = 0; i < 4; i++)
            {
                cell = new TreeBrowserCell();
                cell.Text = "&nbsp;";
                Cells.Add(cell);
            }
        }
    }
}
