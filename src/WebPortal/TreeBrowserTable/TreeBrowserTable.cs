/*
 * Table control that renders its first row as a header. Before rendering, it moves row 0 into the
 * header section and uses reflection on WebControl's private tag field to make each cell of that
 * row render as a th element. RemoveColumn drops the cell at the given index from every row.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace TreeBrowserTable
{
    public class TreeBrowserTable : Table
    {
        protected override void OnPreRender(EventArgs e)
        {
            if (this.Rows.Count > 0)
            {
                this.Rows[0].TableSection = TableRowSection.TableHeader;
                System.Reflection.FieldInfo fi = typeof(System.Web.UI.WebControls.WebControl).GetField("tagKey", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic) ?? typeof(System.Web.UI.WebControls.WebControl).GetField("tag", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic); // Mono names it "tag"
                foreach (TableCell cell in this.Rows[0].Cells) fi.SetValue(cell, HtmlTextWriterTag.Th);
            }
            base.OnPreRender(e);
        }
        public void RemoveColumn(int num)
        {
            foreach (TableRow r in this.Rows) r.Cells.RemoveAt(num);
        }
    }
}
