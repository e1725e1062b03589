namespace WebPortal
{
    public partial class DRWeb
    {
        protected global::System.Web.UI.HtmlControls.HtmlHead MainHead;

        protected global::System.Web.UI.WebControls.ContentPlaceHolder HeadContent;

        protected global::System.Web.UI.HtmlControls.HtmlForm MainForm;

        protected global::System.Web.UI.ScriptManager MasterScriptManager;

        protected global::System.Web.UI.WebControls.Label CurDateLabel;

        protected global::System.Web.UI.WebControls.Panel LoggedInPannel;

        protected global::System.Web.UI.WebControls.Label CurUserName;

        protected global::System.Web.UI.WebControls.Panel LanguagePannel;

        protected global::System.Web.UI.WebControls.DropDownList LangBox;

        protected global::System.Web.UI.WebControls.ContentPlaceHolder ManualPannel;

        protected ToolBar ToolBar;

        protected global::System.Web.UI.WebControls.ContentPlaceHolder MainContent;

        protected global::System.Web.UI.UpdatePanel UpdPanel;

        protected global::System.Web.UI.WebControls.HiddenField SessionIdleTimerValue;

        protected global::System.Web.UI.Timer SessionCheckTimer;
    }
}
