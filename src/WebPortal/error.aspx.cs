/*
 * Shows a logged-in user the error messages collected by PortalDataManager, one per line, and then
 * clears them so each appears once; with no stored errors the user is sent to the default page,
 * and a visitor who is not logged in gets the page unchanged.
 */
namespace WebPortal
{
    using System;
    using System.Web;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;

    using WebCore;

    public partial class error : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!this.IsPostBack)
            {
                if (PortalDataManager.IsLoggedIn())
                {
                    if (PortalDataManager.HasErrors())
                    {
                        this.ErrorMsg.Text = "";
                        foreach (String msg in PortalDataManager.GetErrors())
                        {
                            this.ErrorMsg.Text += msg + "<br />";
                        }
                        PortalDataManager.ResetErrors();
                    }
                    else
                    {
                        DRWeb.RedirectDefault();                        
                    }
                }
            }
        }
    }
}
