namespace WebPortal
{
    public partial class error
    {
        protected global::System.Web.UI.WebControls.Label ErrorMsg;
    }
}
