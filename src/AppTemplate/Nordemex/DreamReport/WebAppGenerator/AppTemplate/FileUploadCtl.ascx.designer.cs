namespace Nordemex.DreamReport.WebAppGenerator.AppTemplate
{
    public partial class FileUploadCtl
    {
        protected global::System.Web.UI.WebControls.Panel FileUploadPannel;
        protected global::System.Web.UI.WebControls.FileUpload FileToUpload;
        protected global::System.Web.UI.WebControls.TextBox FakeFileName;
        protected global::System.Web.UI.WebControls.Button UploadBtn;
    }
}
