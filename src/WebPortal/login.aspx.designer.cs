namespace WebPortal
{
    public partial class login
    {
        protected global::System.Web.UI.WebControls.TextBox Login;

        protected global::System.Web.UI.WebControls.TextBox Password;

        protected global::System.Web.UI.WebControls.Label MessageLabel;

        protected global::System.Web.UI.WebControls.Button BtnLogin;
    }
}
