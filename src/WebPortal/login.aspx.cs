/*
 * Runs the login page. On first load it sets localized labels and hides the toolbar home link. It
 * leaves the page when no authentication is needed, and replays delayed credentials when
 * PortalDataManager holds some. The button click and the delayed path both go through TryAuthorize
 * with an HTML-encoded login. Success disables the session, registers the login under the session
 * ID, may queue a report redirect, and then sends the user to Default.aspx.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

using Nordemex.RemoteCommand;

namespace WebPortal
{
    public partial class login : Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if(!IsPostBack)
            {
                // page title
                this.Page.Title = DRWeb.GetLangString("LOGIN");

                // labels
                BtnLogin.Text = DRWeb.GetLangString("GO_BUTTON");

                DRWeb dr = (DRWeb)this.Master;
                dr.GetToolBar().HomeLinkVisibility(false);

                // if there is not need for authentication
                if (!WebCore.PortalDataManager.IsNeedAuth())
                {
                    // Stored delayed credentials are cleared before redirecting so they are not
                    // replayed later.
                    WebCore.PortalDataManager.ResetDelayedCredentials();
                    DRWeb.RedirectDefault();
                }

                string login = "";
                string passwd = "";
                // The stored credentials are read, and then cleared before authorization, so a
                // failed attempt cannot be replayed on the next load.
                if (WebCore.PortalDataManager.GetDelayedCredentials(ref login, ref passwd))
                {
                    Login.Text = login;

                    WebCore.PortalDataManager.ResetDelayedCredentials();

                    // Only the login is HTML-encoded, to match BtnLogin_Click. The text box keeps
                    // the raw value.
                    TryAuthorize(Server.HtmlEncode(login), passwd);
                }
            }
        }

        protected void BtnLogin_Click(object sender, EventArgs e)
        {
            string login    = Server.HtmlEncode(Login.Text);
            string passwd   = Password.Text;

            TryAuthorize(login, passwd);
        }

        /// <summary>
        /// Signs in only when data is loaded and the server's project state reads StateGL; any
        /// other state redirects to the default page.
        /// </summary>
        private void TryAuthorize(string login, string password)
        {
            // if remote data has not be yet loaded, and user has tried to login,
            // we should load it firstly
            if (WebCore.PortalDataManager.IsDataLoaded())
            {
                // get state of remote server
                WebCore.PortalData portalData = WebCore.PortalDataManager.GetPortalData();
                // Starts as Unknown and is overwritten only when GetProjectState returns true.
                CmdInfoProj.ProjectState projState = CmdInfoProj.ProjectState.Unknown;
                if (portalData.GetProjectState(ref projState))
                {
                    if (projState == CmdInfoProj.ProjectState.StateGL)
                    {
                        string repName = "";
                        if (DRWeb.AuthorizeUser(login, password, ref repName))
                        {
                            // try to reload local data
                            if (DRWeb.ReloadPortalData())
                            {
                                // Both calls use the current SessionID, the same key under which
                                // Global's Session_Start recorded this visitor.
                                WebCore.PortalDataManager.DisableSession(Session.SessionID);
                                WebCore.PortalDataManager.RegisterUser(Session.SessionID, login);

                                // Example: a repName of Sales queues
                                // generate.aspx?typeRep=7&RepName=Sales. An empty repName queues
                                // nothing.
                                if (repName.Length > 0)
                                    WebCore.PortalDataManager.SetDelayedRedirectLink("generate.aspx?typeRep=7&RepName="+repName);

                                Response.Redirect("Default.aspx");
                            }
                            else
                                ShowError(DRWeb.GetLangString("ERROR_LOAD_DATA"));
                        }
                        else
                            ShowError(DRWeb.GetLangString("PLEASE_VALID_LOGIN"));
                    }
                    else
                        DRWeb.RedirectDefault();
                } 
                else
                    DRWeb.RedirectDefault();
            }
            else // curious case
            {
                WebCore.PortalDataManager.AddErrorMessage("Portal data not loaded");
                DRWeb.RedirectDefault();
            }
        }

        /// <summary>
        /// Makes the label visible as well as setting its text, so the message appears even when
        /// the label is hidden.
        /// </summary>
        protected void ShowError(string err)
        {
            MessageLabel.Visible    = true;
            MessageLabel.Text = err;
        }
    }
}
