/*
 * Lets the user choose among several report stations before entering the portal. The chosen
 * station's URL is kept in DRWeb.SelectedStation; if it equals this site's own URL the page goes
 * straight to the default page, otherwise the choice is reset and the list is filled. With one
 * station or fewer the page moves on to main.aspx, and without loaded data to the default page.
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

    public partial class welcome : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!this.IsPostBack)
            {
                // This site's address is the request URL with "welcome.aspx" removed, the same
                // trailing-slash form that Go_Click stores.
                String selfStation = HttpContext.Current.Request.Url.AbsoluteUri.Replace("welcome.aspx", "");
                if (DRWeb.SelectedStation.Length > 0 && DRWeb.SelectedStation == selfStation)
                {
                    DRWeb.RedirectDefault();
                    return;
                }
                DRWeb.SelectedStation = "";
                
                if (PortalDataManager.IsDataLoaded())
                {
                    PortalData data = PortalDataManager.GetPortalData();
                    int cnt = data.stations.GetCount();
                    if (cnt > 1)
                    {
                        Go.Text = DRWeb.GetLangString("GO_BUTTON");
                        Title = DRWeb.GetLangString("DREAM_REPORT_PORTAL");

                        for (int i = 0; i < cnt; i++)
                        {
                            SStation station = new SStation();
                            data.stations.GetStation(i, ref station);
                            // Items are added in station order, so SelectedIndex in Go_Click maps
                            // straight back to GetStation.
                            stationList.Items.Add(station.Name + " - " + station.URL);
                        }
                    }
                    else
                    {
                        Response.Redirect("main.aspx");
                    }
                    
                }
                else
                {
                    DRWeb.RedirectDefault();
                }
            }
        }

        protected void Go_Click(object sender, EventArgs e)
        {
            PortalData data = PortalDataManager.GetPortalData();
            SStation station = new SStation();

            data.stations.GetStation(stationList.SelectedIndex, ref station);
            String url = station.URL;
            // A trailing slash is appended when missing, so a later visit can compare the stored
            // URL with selfStation.
            if (url[url.Length - 1] != '/')
            {
                url += "/";
            }
            DRWeb.SelectedStation = url;
            Response.Redirect(DRWeb.SelectedStation, true);
        }
    }
}
