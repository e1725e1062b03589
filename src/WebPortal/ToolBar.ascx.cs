/*
 * Shows and hides the toolbar panel and its navigation links. ShowNavLinks shows the panel and the
 * reload link, shows the home link except on main.aspx, and hides the logout link when no login is
 * needed or nobody is logged in. It never sets the logout link visible, so otherwise that link
 * keeps its markup state. HideNavLinks hides everything.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using WebCore;

namespace WebPortal
{
    public class ToolBar : UserControl
    {
        protected Panel ToolBarPanel;
        protected HyperLink HomeLink;
        protected HyperLink ReloadLink;
        protected HyperLink LogoutLink;
        protected HyperLink HyperLink1;
        protected HyperLink HyperLink2;
        protected HyperLink HyperLink3;

        /// <summary>
        /// An empty "showImageBkg" setting counts as true, "1" as true and any other integer as
        /// false. A value that isn't a number makes Int32.Parse throw.
        /// </summary>
        protected static bool useSkin
        {
            get
            {
                String showImageBkg = AppSettingsProxy.Instance["showImageBkg"];
                if (showImageBkg.Length > 0)
                {
                    return Int32.Parse(showImageBkg) == 1;
                }
                return true;
            }
        }

        public void ShowNavLinks()
        {
            // Logout link:
            if (!PortalDataManager.IsNeedAuth() || (PortalDataManager.IsNeedAuth() && !PortalDataManager.IsLoggedIn()))
            {
                LogoutLink.Visible = false;
            }

            // Home link:
            if (DRWeb.GetPageName() != "main.aspx")
            {
                HomeLink.Visible = true;
            }
            else
            {
                HomeLink.Visible = false;
            }

            // Reload link:
            ReloadLink.Visible = true;

            // Tool bar panel:
            ToolBarPanel.Visible = true;
        }

        public void HideNavLinks()
        {
            // Tool bar panel:
            ToolBarPanel.Visible = false;

            // Individual settings:
            LogoutLink.Visible = false;
            HomeLink.Visible = false;
            ReloadLink.Visible = false;
        }

        public void HomeLinkVisibility(Boolean visible)
        {
            HomeLink.Visible = visible;
        }
    }
}
