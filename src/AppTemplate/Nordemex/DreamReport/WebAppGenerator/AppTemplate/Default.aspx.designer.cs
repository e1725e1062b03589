namespace Nordemex.DreamReport.WebAppGenerator.AppTemplate
{
    public partial class Default
    {
        protected global::System.Web.UI.HtmlControls.HtmlHead DocumentHead;

        protected global::System.Web.UI.HtmlControls.HtmlForm frmMain;

        protected global::System.Web.UI.ScriptManager ReportFrameScriptManager;

        protected global::System.Web.UI.UpdatePanel BackgroundUpdatePanel;

        protected global::System.Web.UI.WebControls.Label DRLogLabel;

        protected global::System.Web.UI.WebControls.HiddenField DRAlertMessageValue;

        protected global::System.Web.UI.WebControls.HiddenField DRUTCOffsetHours;

        protected global::System.Web.UI.WebControls.HiddenField DRParentRedirectURL;
    }
}
