using System;
using System.Web.UI;
using System.Web.UI.WebControls;

using WebCore;

namespace WebPortal
{
    public partial class main : Page
    {
        /// <summary>
        /// Sends visitors without loaded data or a login back to the default page on first load.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                // main page title
                this.Page.Title = DRWeb.GetLangString("WELCOME");

                // if no data or no login - do redirect
                if (!PortalDataManager.IsDataLoaded() || !PortalDataManager.IsLoggedIn())
                {
                    DRWeb.RedirectDefault();
                    // Stops before ResetErrors so pending errors survive to the page redirected
                    // to.
                    return;
                }

                // previous errors has no sense in main page
                PortalDataManager.ResetErrors();
            }
        }
    }
}
