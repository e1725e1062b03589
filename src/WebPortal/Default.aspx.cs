/*
 * Landing page that the other pages redirect to when a check fails. On first load it runs the
 * integrity, license, project-state, web-enabled and login checks in turn, then forwards to
 * login.aspx, error.aspx or the main page, or shows a message saying why it stays.
 * ReloadTimer_Tick then polls: with portal data present it reports the project state, and in
 * StateGL it reloads the data and redirects here so the first-load checks run again; without data
 * it tries to load it.
 */
using Nordemex.RemoteCommand;
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace WebPortal
{
    public partial class Default : System.Web.UI.Page
    {
        protected string LabelText = "";
        
        /// <summary>
        /// Sends the user to a stored delayed link when one exists, clearing it first so it is used
        /// only once, and otherwise to main.aspx.
        /// </summary>
        protected void RedirectMain()
        {
            string redirLink = WebCore.PortalDataManager.GetDelayedRedirectLink();
            if( redirLink.Length > 0 )
            {
                WebCore.PortalDataManager.ResetDelayedRedirectLink();
                Response.Redirect(redirLink);
            }
            else
            {
                Response.Redirect("main.aspx");
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                // Clears the session's selected station; the setter stores null for an empty
                // string.
                DRWeb.SelectedStation = "";

                Page.Title = DRWeb.GetLangString("DREAM_REPORT_PORTAL");

                DefaultMessage.Text = DRWeb.GetLangString("PLEASE_WAIT");

                DRWeb drWeb = this.Master as DRWeb;
                drWeb.GetToolBar().HideNavLinks();

                // The checks run only when data is already loaded and GetQueryString returns an
                // empty string for Reload; otherwise the wait message stays and ReloadTimer_Tick
                // takes over.
                if ( (WebCore.PortalDataManager.GetQueryString("Reload") == String.Empty) && WebCore.PortalDataManager.IsDataLoaded())
                {
                    string missingFile = "";
                    if (DRWeb.CheckWebPortalIntegrity(ref missingFile))
                    {
                        if (DRWeb.CheckLicenseAccess())
                        {
                            WebCore.PortalData portalData = WebCore.PortalDataManager.GetPortalData();
                            CmdInfoProj.ProjectState pState = CmdInfoProj.ProjectState.Unknown;
                            // When the state cannot be read or is not StateGL, nothing is changed
                            // here, so the wait message remains until the timer reports the state.
                            if (portalData.GetProjectState(ref pState))
                            {
                                if (pState == CmdInfoProj.ProjectState.StateGL)
                                {
                                    if (WebCore.PortalDataManager.IsWebEnabled())
                                    {
                                        if (WebCore.PortalDataManager.IsNeedAuth())
                                        {
                                            if (!WebCore.PortalDataManager.IsLoggedIn())
                                            {
                                                Response.Redirect("login.aspx");
                                            }
                                            else
                                            {
                                                if (WebCore.PortalDataManager.HasErrors())
                                                {
                                                    // Response.Redirect(string) ends the response, so
                                                    // RedirectMain below runs only when there are no
                                                    // errors.
                                                    Response.Redirect("error.aspx");
                                                }
                                                RedirectMain();
                                            }
                                        }
                                        else
                                        {
                                            if (WebCore.PortalDataManager.HasErrors())
                                            {
                                                Response.Redirect("error.aspx");
                                            }
                                            RedirectMain();
                                        }
                                    }
                                    else
                                    {
                                        DefaultMessage.Text = DRWeb.GetLangString("WEB_PORTAL_DISABLED");
                                    }
                                }
                            }
                        }
                        else
                        {
                            DefaultMessage.Text = DRWeb.GetLangString("WEB_PORTAL_TOO_MANY_USERS");
                        }
                    }
                    else
                    {
                        DefaultMessage.Text = missingFile + " - " + DRWeb.GetLangString("WEB_PORTAL_INTEGRITY_ERROR");
                    }
                }
            }
        }

        /// <summary>
        /// Maps the project state to a message. Only StateGL goes further: after the integrity and
        /// license checks pass, it reloads the portal data and redirects to Default.aspx so
        /// Page_Load's checks decide where to go. States not listed in the switch leave the message
        /// unchanged.
        /// </summary>
        protected void SetCurrentProjectState( WebCore.PortalData data)
        {
            CmdInfoProj.ProjectState pState = CmdInfoProj.ProjectState.Unknown;
            if (data.GetProjectState(ref pState))
            {
                switch (pState)
                {
                    case CmdInfoProj.ProjectState.StateE:
                        DefaultMessage.Text = DRWeb.GetLangString("PROJECT_NOT_RUNNING");
                        break;
                    case CmdInfoProj.ProjectState.StateG:
                        DefaultMessage.Text = DRWeb.GetLangString("PROJECT_STATE_G");
                        break;
                    case CmdInfoProj.ProjectState.StateL:
                        DefaultMessage.Text = DRWeb.GetLangString("PROJECT_STATE_L");
                        break;
                    case CmdInfoProj.ProjectState.StateGL:
                        {
                            string missingFile = "";
                            if (DRWeb.CheckWebPortalIntegrity(ref missingFile))
                            {
                                if (DRWeb.CheckLicenseAccess())
                                {
                                    DefaultMessage.Text = DRWeb.GetLangString("PROJECT_STATE_LOADING");
                                    if (DRWeb.ReloadPortalData())
                                    {
                                        Response.Redirect("Default.aspx", true);
                                    }
                                }
                                else
                                {
                                    DefaultMessage.Text = DRWeb.GetLangString("WEB_PORTAL_TOO_MANY_USERS");
                                }
                            }
                            else
                            {
                                DefaultMessage.Text = missingFile + " - " + DRWeb.GetLangString("WEB_PORTAL_INTEGRITY_ERROR");
                            }
                        } break;
                }
            }
            else
            {
                // A false return from GetProjectState is shown as a stopped runtime.
                DefaultMessage.Text = DRWeb.GetLangString("RUNTIME_STOPPED");
            }
        }

        /// <summary>
        /// Without portal data it tries a full load: success restarts this page, and failure shows
        /// the stopped message so the next tick tries again.
        /// </summary>
        protected void ReloadTimer_Tick(object sender, EventArgs e)
        {
            WebCore.PortalData portalData = WebCore.PortalDataManager.GetPortalData();
            if (portalData != null)
            {
                SetCurrentProjectState(portalData);
            }
            else
            {
                if (DRWeb.ReloadPortalData())
                {
                    Response.Redirect("Default.aspx", true);
                }
                else
                {
                    DefaultMessage.Text = DRWeb.GetLangString("RUNTIME_STOPPED");
                }
            }
        }
    }
}
