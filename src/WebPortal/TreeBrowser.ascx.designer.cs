namespace WebPortal
{
    public partial class TreeBrowser
    {
        protected global::System.Web.UI.WebControls.Label CurrentPathLabel;
        protected global::TreeBrowserTable.TreeBrowserTable BrosweTable;
        protected global::System.Web.UI.WebControls.TableHeaderRow HeadRow;
        protected global::System.Web.UI.WebControls.TableHeaderCell NameCol;
        protected global::System.Web.UI.WebControls.TableHeaderCell FormatsCol;
        protected global::System.Web.UI.WebControls.TableHeaderCell DescCol;
        protected global::System.Web.UI.WebControls.TableHeaderCell LastGenCol;
        protected global::System.Web.UI.WebControls.TableHeaderCell NewCol;
    }
}
