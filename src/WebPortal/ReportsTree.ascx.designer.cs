namespace WebPortal
{
    public partial class ReportsTree
    {
        protected global::WebCore.ReportTree treeMain;
    }
}
