namespace WebPortal.WebAPI
{
    public partial class WaitReport
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm MainForm;
        protected global::System.Web.UI.ScriptManager ScriptManager;
        protected global::System.Web.UI.UpdatePanel TimerUpdPanel;
        protected global::System.Web.UI.Timer WaitTimer;
        protected global::System.Web.UI.UpdatePanel ContentUpdatePanel;
        protected global::System.Web.UI.WebControls.Image WaitImage;
        protected global::System.Web.UI.WebControls.Label MessageTex;
    }
}
