/*
 * Answers with JSON built from the CheckStateJSON format resource instead of page markup, filling
 * in whether portal data is loaded, whether the user is logged in, and the login name.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace WebPortal
{
    public partial class checkstate : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            string sJson = "";
            WebCore.PortalData portalData = WebCore.PortalDataManager.GetPortalData();
            if (portalData != null)
            {
                // The login flag is lower-cased because bool.ToString yields "True" or "False";
                // without data both flags are "false" and the login is empty.
                sJson = string.Format(WebPortal.Properties.Snippets.CheckStateJSON,
                    "true",
                    WebCore.PortalDataManager.IsLoggedIn().ToString().ToLower(),
                    portalData.AuthLogin);
            }
            else
            {
                sJson = string.Format(WebPortal.Properties.Snippets.CheckStateJSON,
                    "false",
                    "false",
                    "");
            }
                    
            Response.Write(sJson);
        }
    }
}
