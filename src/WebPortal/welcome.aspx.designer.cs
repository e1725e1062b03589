namespace WebPortal
{
    public partial class welcome
    {
        protected global::System.Web.UI.WebControls.DropDownList stationList;
        protected global::System.Web.UI.WebControls.Button Go;
    }
}
