namespace WebPortal
{
    public partial class main
    {
        protected TreeBrowser treeBrowser;
    }
}
