namespace WebPortal
{
    public partial class wait
    {
        protected global::System.Web.UI.WebControls.Image WaitImage;

        protected global::System.Web.UI.WebControls.Label WaitMessageLabel;

        protected global::System.Web.UI.WebControls.Button CancelButton;

        protected global::System.Web.UI.UpdatePanel UpdPanel;

        protected global::System.Web.UI.Timer WaitTimer;
    }
}
