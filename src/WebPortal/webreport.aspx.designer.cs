namespace WebPortal
{
    public partial class webreport
    {
        protected global::System.Web.UI.HtmlControls.HtmlTable idTableNames;

        protected ReportsTree reportsTree;
    }
}
