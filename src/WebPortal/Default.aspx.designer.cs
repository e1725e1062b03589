namespace WebPortal
{
    public partial class Default
    {
        protected global::System.Web.UI.WebControls.Image WaitImage;

        protected global::System.Web.UI.UpdatePanel UpdPanel;

        protected global::System.Web.UI.Timer ReloadTimer;

        protected global::System.Web.UI.WebControls.Label DefaultMessage;
    }
}
