/*
 * Logs the user out: clears the portal's login credentials, drops the portal data and abandons the
 * session, with the page title taken from the language strings.
 */
using System;
using System.Web.UI;
using WebCore;

namespace WebPortal
{
    public class logout : Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            Page.Title = DRWeb.GetLangString("LOGOUT");

            // Try to interrupt all auth credentials:
            PortalDataManager.ResetAuthCredentials();
            PortalDataManager.SetPortalData(null);

            Session.Abandon();
        }
    }
}
