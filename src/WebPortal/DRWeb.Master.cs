/*
 * Master page shared by the portal pages. It reads feature flags and limits from the settings
 * proxy and keeps per-session state: the station, the translator, the redirect base and the body
 * attributes. Content pages call its static helpers for license, file-integrity and user checks,
 * redirects and translated strings. Page_Init, on first load only, records posted credentials and
 * sets up the language box, toolbar and login panel. Page_Load sends any page other than
 * Default.aspx back there when the license or integrity check fails, and SessionCheckTimer_Tick
 * repeats those checks periodically, adding project-state, login and idle-time checks that
 * redirect to Default.aspx or logout.aspx.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI.WebControls;

namespace WebPortal
{
    public partial class DRWeb : System.Web.UI.MasterPage
    {
        /// <summary>
        /// Because the field is static, one settings proxy is shared by every request and page, and
        /// each configuration lookup below goes through its indexer.
        /// </summary>
        static WebCore.AppSettingsProxy AppSettings = new WebCore.AppSettingsProxy();
        
        // kept per session: the page that sets it (drg.aspx) is one user's
        public static string DRBodyAttrs
        {
            // Page_Init resets this to an empty string on each first (non-postback) load, so a
            // value set earlier in the session is cleared there.
            get { return HttpContext.Current.Session["DRBodyAttrs"] as string; }
            set { HttpContext.Current.Session["DRBodyAttrs"] = value; }
        }

        protected static string connStrLanguageDb
        {
            get
            {
                // An empty setting falls back to a fixed name, and the resulting string is passed
                // to Translator.Connect on every GetLangString call.
                string connStr = AppSettings["connectLanguageDb"];
                if (connStr != "")
                {
                    return connStr;
                }
                return "DR Lexicon Web";
            }
        }

        // properties
        public static string SelectedStation
        {
            get 
            { 
                // Reads return an empty string both without an HTTP context and when the session
                // holds no station; setting an empty string stores null, which also reads back as
                // empty.
                if (HttpContext.Current != null)
                {
                    string station = HttpContext.Current.Session["DRCurrentStation"] as string;
                    if (station != null)
                    {
                        return station; 
                    }
                    else
                    {
                        return "";
                    }
                }
                return "";
            }
            set
            {
                if (HttpContext.Current != null)
                {
                    if (value.Length > 0)
                    {
                        HttpContext.Current.Session["DRCurrentStation"] = value;
                    }
                    else
                    {
                        HttpContext.Current.Session["DRCurrentStation"] = null;
                    }
                }
            }
        }

        /// <summary>
        /// Each flag property below reads an integer setting where 1 means true and any other
        /// integer means false, and uses the given default when the setting is empty.
        /// </summary>
        public static bool useSkin
        {
            get
            {
                return GetConfigBoolValue("showImageBkg", true);
            }
        }

        public static bool showSRG
        {
            get
            {
                return GetConfigBoolValue("showGenerateStatic", true);
            }
        }

        public static bool showSearch
        {
            get
            {
                return GetConfigBoolValue("showSearchDetailPage", true);
            }
        }

        public static bool showReportFiles
        {
            get
            {
                return GetConfigBoolValue("showReportList", true);
            }
        }

        public static bool showNavigation
        {
            get
            {
                return GetConfigBoolValue("showDetailPane", true);
            }
        }

        public static bool showDRG
        {
            get
            {
                return GetConfigBoolValue("showDRG", true);
            }
        }

        public static bool useLanguageSelector
        {
            get
            {
                return GetConfigBoolValue("showLanguagesCombo", true);
            }
        }

        public static int logoutIdleTime
        {
            get
            {
                // Idle limit in seconds, 300 unless set; SessionCheckTimer_Tick logs the user out
                // once the idle value exceeds it.
                return GetConfigIntValue("sessionTimeOut", 300);
            }
        }

        public static int filereportRefreshTime
        {
            get
            {
                return GetConfigIntValue("detailSpecRefresh", -1);
            }
        }

        public static bool showPDFtoolbar
        {
            get
            {
                return GetConfigBoolValue("showPDFtoolbar", false);
            }
        }

        public static bool showPDFnavpanes
        {
            get
            {
                return GetConfigBoolValue("showPDFnavpanes", false);
            }
        }

        public static bool showContextMenu
        {
            get
            {
                return GetConfigBoolValue("showContextMenu", false);
            }
        }

        public static string showContextMenuStr
        {
            // Lower-case form of the same flag, "true" or "false", because bool.ToString gives
            // "True" or "False".
            get { return GetConfigBoolValue("showContextMenu", false).ToString().ToLower(); }
        }

        public string DefaultTextColor
        {
            get 
            {
                // Text is white when the image background is used, and a fixed blue otherwise.
                return useSkin ? "#ffffff" : "#496894";
            }
        }
       
        /// <summary>
        /// For example, "1" gives true, "0" or "2" give false, and an empty value gives def; a
        /// value that is not an integer makes Int32.Parse throw a FormatException to the caller.
        /// </summary>
        protected static bool GetConfigBoolValue(string key, bool def)
        {
            if (AppSettings[key] != "")
            {
                return Int32.Parse(AppSettings[key]) == 1;
            }
            return def;
        }

        protected static int GetConfigIntValue(string key, int def)
        {
            // Follows the same empty-means-default rule as GetConfigBoolValue, but returns the
            // parsed number itself.
            if (AppSettings[key] != "")
            {
                return Int32.Parse(AppSettings[key]);
            }
            return def;
        }

        // diagnostic labels
        public static string diagNumSessions
        {
            get { return WebCore.PortalDataManager.GetNumberOfSessions().ToString(); }
        }

        public static string diagNumHosts
        {
            get { return WebCore.PortalDataManager.GetNumberOfHosts().ToString(); }
        }

        public static string diagNumUsers
        {
            get { return WebCore.PortalDataManager.GetNumberOfRegisteredUsers().ToString(); }
        }

        public static string diagNumLicnseUsers
        {
            get
            {
                // Licensed client count, or "not loaded" while no portal data has been set.
                WebCore.PortalData portalData = WebCore.PortalDataManager.GetPortalData();
                if (portalData != null)
                {
                    return portalData.WebClientCount.ToString();
                }
                return "not loaded";
            }
        }

        public static string diagSessionId {
            get 
            {
                if (HttpContext.Current != null)
                {
                    return HttpContext.Current.Session.SessionID;
                }
                return "unknown";
            }
        }

        public static string diagIsSessionAllowed {
            get 
            {
                if (HttpContext.Current != null)
                {
                    // Reports, as "True" or "False", whether the license check has already
                    // admitted this session.
                    return WebCore.PortalDataManager.IsSessionAllowed(HttpContext.Current.Session.SessionID).ToString();
                }
                else
                {
                    return "no session";
                }
            }
        }

        public string DefaultReportName { get; set; }

        protected string DRPageName { get { return GetPageName(); } }

        protected static WebCore.Translator translator
        {
            get
            {
                // The translator is created lazily once per session, using portalLanguage, or
                // English when that setting is empty, and is stored so a later language change
                // lasts for the session.
                object sessionTranslator = HttpContext.Current.Session["Translator"];
                if (sessionTranslator == null)
                {
                    string portalLang = AppSettings["portalLanguage"];
                    if (portalLang.Length == 0)
                    {
                        portalLang = "English";
                    }
                    sessionTranslator = new WebCore.Translator(portalLang);
                    HttpContext.Current.Session["Translator"] = sessionTranslator; 
                }
                return sessionTranslator as WebCore.Translator;
            }
        }
        
        // atrization check
        public static bool CheckWebPortalIntegrity(ref string whichFile)
        {
            // Without an HTTP context the check fails and whichFile is left unchanged.
            if (HttpContext.Current != null)
            {
                // check files existence
                string[] files = {"checkstate.aspx", "Default.aspx", "drg.aspx", "error.aspx",
                    "filereport.aspx", "generate.aspx", "htmltopdf.aspx", "login.aspx", "logout.aspx",
                    "main.aspx", "wait.aspx", "webreport.aspx", "welcome.aspx", "Global.asax",
                    "Settings.config", "Web.config"};

                // Files are looked for in the folder of the page being requested, not in a fixed
                // portal folder.
                string webPortalDir = System.IO.Path.GetDirectoryName(HttpContext.Current.Request.PhysicalPath);

                foreach (string file in files)
                {
                    var filePath = System.IO.Path.Combine(webPortalDir, file);
                    // The first missing file in list order ends the check, and its full path is
                    // returned in whichFile.
                    if (!System.IO.File.Exists(filePath))
                    {
                        whichFile = filePath;
                        return false;
                    }
                }
                return true;
            }
            return false;
        }

        public static bool CheckLicenseAccess()
        {
            // A session admitted before passes at once, whatever the current counts.
            if (HttpContext.Current != null && WebCore.PortalDataManager.IsSessionAllowed( HttpContext.Current.Session.SessionID ))
            {
                return true;
            }

            WebCore.PortalData portalData = WebCore.PortalDataManager.GetPortalData();
            if ( portalData != null )
            {
                // New sessions are refused when registered users or hosts exceed WebClientCount:
                // with a count of 5, six users refuse the session, while exactly five still admit
                // it.
                if (WebCore.PortalDataManager.GetNumberOfRegisteredUsers() > portalData.WebClientCount ||
                    WebCore.PortalDataManager.GetNumberOfHosts() > portalData.WebClientCount)
                {
                    return false;
                }
                // Admitting the session records it, so later calls take the early return above.
                WebCore.PortalDataManager.AllowSession(HttpContext.Current.Session.SessionID);
                return true;
            }
            // Without portal data no new session is admitted.
            return false;
        }

        public static void RedirectDefault()
        {
            if (HttpContext.Current != null)
            {
                // Redirect with endResponse true ends the current request, so code after a call to
                // this helper does not run when a context exists.
                HttpContext.Current.Response.Redirect("Default.aspx", true);
            }
        }

        public static bool ReloadPortalData()
        {
            // Makes the configuration section be re-read on its next access before the data is
            // reinitialized.
            System.Configuration.ConfigurationManager.RefreshSection("configuration");

            WebCore.PortalData portalData = WebCore.PortalDataManager.GetPortalData();

            if (portalData == null)
            {
                // A new PortalData is registered before InitData runs, so the manager already
                // holds it while it initializes.
                portalData = new WebCore.PortalData();
                WebCore.PortalDataManager.SetPortalData(portalData);
            }

            if ( portalData.InitData() )
            {
                // The report list is built with the stored authentication login and password.
                WebCore.PortalDataManager.GetPortalData().CreateReportList(WebCore.PortalDataManager.GetAuthLogin(), WebCore.PortalDataManager.GetAuthPassword());
                return true;
            }
            else
            {
                // A failed init removes the data again, so GetPortalData returns null and
                // Default.aspx's ReloadTimer_Tick tries the load again.
                WebCore.PortalDataManager.SetPortalData(null);
                return false;
            }
        }

        /// <summary>
        /// Every path other than success clears the stored credentials and returns false, including
        /// the case where authentication is not required.
        /// </summary>
        public static bool AuthorizeUser(string login, string password, ref string DefaultReport)
        {
            if (HttpContext.Current != null)
            {
                if (WebCore.PortalDataManager.IsNeedAuth())
                {
                    if (WebCore.PortalDataManager.GetPortalData() != null)
                    {
                        // The mask starts at zero, so a lookup that sets no bits is rejected
                        // below.
                        Nordemex.RemoteCommand.ResultInfoUM.AccesMask mask = 0;
                        if (WebCore.PortalDataManager.GetPortalData().GetAuthUser(login, password, ref mask, ref DefaultReport))
                        {
                            // Disabled is checked before OK, so a mask with both ACCESS_OK and
                            // ACCESS_DISABLED set is rejected; only a mask with the ACCESS_OK bit
                            // stores the credentials and mask.
                            if (mask == 0 || Nordemex.RemoteCommand.ResultInfoUM.AccesMask.ACCESS_DISABLED == (mask & Nordemex.RemoteCommand.ResultInfoUM.AccesMask.ACCESS_DISABLED))
                            {
                                WebCore.PortalDataManager.ResetAuthCredentials();
                                return false;
                            }
                            if (Nordemex.RemoteCommand.ResultInfoUM.AccesMask.ACCESS_OK == (mask & Nordemex.RemoteCommand.ResultInfoUM.AccesMask.ACCESS_OK))
                            {
                                WebCore.PortalDataManager.SetAuthCredentials(login, password, mask);
                                return true;
                            }
                            WebCore.PortalDataManager.ResetAuthCredentials();
                            return false;
                        }
                        WebCore.PortalDataManager.ResetAuthCredentials();
                        return false;
                    }
                    WebCore.PortalDataManager.ResetAuthCredentials();
                    return false;
                }
                WebCore.PortalDataManager.ResetAuthCredentials();
                return false;
            }
            return false;
        }

        /// <summary>
        /// When authentication is not required, every report is accessible. Otherwise the user must
        /// be logged in and hold the ACCESS_WEB_GENERATE bit. The report list is fetched again on
        /// each call and matched by exact, case-sensitive name, and each refusal adds an error
        /// message.
        /// </summary>
        public static bool IsReportAccessible(string reportName)
        {
            if (WebCore.PortalDataManager.IsNeedAuth())
            {
                if (WebCore.PortalDataManager.IsLoggedIn())
                {
                    Nordemex.RemoteCommand.ResultInfoUM.AccesMask mask = WebCore.PortalDataManager.GetAuthAccessMask();
                    if ((mask & Nordemex.RemoteCommand.ResultInfoUM.AccesMask.ACCESS_WEB_GENERATE) == Nordemex.RemoteCommand.ResultInfoUM.AccesMask.ACCESS_WEB_GENERATE)
                    {
                        if (WebCore.PortalDataManager.GetPortalData().GetUmReports(WebCore.PortalDataManager.GetAuthLogin(), WebCore.PortalDataManager.GetAuthPassword()))
                        {
                            foreach (string allowedReport in WebCore.PortalDataManager.GetPortalData().reports.UMReports)
                            {
                                if (allowedReport == reportName)
                                {
                                    return true;
                                }
                            }
                            WebCore.PortalDataManager.AddErrorMessage("No access to report name=" + reportName);
                            return false;
                        }
                        else
                        {
                            WebCore.PortalDataManager.AddErrorMessage("Error getting report list");
                            return false;
                        }
                    }
                    else
                    {
                        WebCore.PortalDataManager.AddErrorMessage("No access to generate reports using web");
                        return false;
                    }
                }
                else
                {
                    WebCore.PortalDataManager.AddErrorMessage("Not logged in");
                    return false;
                }
            }
            return true;
        }

        public static string GetRedirectBase()
        {
            if (HttpContext.Current != null)
            {
                if (HttpContext.Current.Session["RedirectBase"] == null)
                {
                    string path = HttpContext.Current.Request.Url.AbsoluteUri;
                    string[] parts = path.Split('/');

                    string baseUrl = "";
                    for(int i = 0; i < parts.Count() - 1; ++i)
                    {
                        baseUrl += parts[i] + "/";
                    }
                    HttpContext.Current.Session["RedirectBase"] = baseUrl;
                }
                return HttpContext.Current.Session["RedirectBase"] as string;
            }
            return "";
        }

        public static void Redirect(string path)
        {
            if (HttpContext.Current != null)
            {
                HttpContext.Current.Response.Redirect(path, true);
            }
        }

        public static void RedirectToFileReport(string reportName, string instanceName)
        {
            if (HttpContext.Current != null)
            {
                // The report is resolved by name to its id. An empty instanceName links to the
                // report alone; otherwise the instance id looked up by name is added to the query.
                int repId = WebCore.PortalDataManager.GetPortalData().reports.GetReport(reportName).id;
                if( instanceName.Length > 0 )
                {
                    int instId = WebCore.PortalDataManager.GetPortalData().reports.GetInstanceIdByName(repId, instanceName);
                    Redirect(string.Format("filereport.aspx?RepId={0}&InstanceId={1}", repId, instId));
                }
                else
                {
                    Redirect(string.Format("filereport.aspx?RepId={0}", repId));
                }
            }
        }

        public static string GetPageName()
        {
            if (HttpContext.Current != null)
            {
                // Only the file name is kept, for example "main.aspx", and callers compare it
                // case-sensitively with literal page names.
                return System.IO.Path.GetFileName(HttpContext.Current.Request.PhysicalPath);
            }
            else
            {
                return "";
            }
        }
        
        /// <summary>
        /// Looks the key up in the compiled Lexicon resources and returns the key itself when it is
        /// absent or the lookup throws.
        /// </summary>
        protected static string GetResourceLangString(string key)
        {
            try
            {
                string val = Properties.Lexicon.ResourceManager.GetString(key);
                if (val != null)
                {
                    return val;
                }
                return key;
            }
            catch
            {
                return key;
            }
        }

        /// <summary>
        /// The database of the session's translator is tried first, with Connect called on every
        /// lookup. A result equal to the key counts as untranslated and falls back to the
        /// resources, and any exception returns the key unchanged.
        /// </summary>
        public static string GetLangString(string key)
        {
            try
            {
                if (translator != null )
                {
                    if (translator.Connect(connStrLanguageDb))
                    {
                        string translated = translator.GetString(key);
                        if (translated == key)
                        {
                            return GetResourceLangString(key);
                        }
                        else
                        {
                            return translated;
                        }
                    }
                    else
                    {
                        return GetResourceLangString(key);
                    }
                }
                else
                {
                    return GetResourceLangString(key);
                }
            }
            catch
            {
                return key;
            }
        }


        public static string GetLangString(string key, bool escape)
        {
            string sValue = GetLangString(key);
            if (escape)
            {
                // Only double quotes are escaped, so Say "OK" becomes Say \"OK\".
                return sValue.Replace("\"", "\\\"");
            }
            return sValue;
        }


        protected void InitLanguages()
        {
            // The list is fixed; the entry equal to the translator's current language is
            // preselected, and no entry is selected when none matches.
            string[] languages = { "English", "French", "German", "Hebrew", "Portuguese", "Russian", "Ukrainian", "Italiano", "Polish", "Japanese", "Chinese" };
            foreach (string lang in languages)
            {
                ListItem listItem = new ListItem(lang, lang);
                if (lang == translator.CurrentLanguage)
                {
                    listItem.Selected = true;
                }
                LangBox.Items.Add(listItem);
            }
        }

        protected void CheckLoginCredentials()
        {
            // taken from a posted form only: in a query string they would stay in logs, history and referrers
            string login = this.Request.Form["login"];
            string pass = this.Request.Form["pass"];

            // Credentials are stored only when both fields were posted; an empty string still
            // counts as present.
            if (login != null && pass != null)
            {
                WebCore.PortalDataManager.SetDelayedCredentials(login, pass);
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            string missingFile = "";
            // CheckLicenseAccess runs first and may admit the session as a side effect; when it
            // fails, the integrity check is skipped. Default.aspx is exempt so it can show why
            // access failed instead of redirecting to itself.
            if (!CheckLicenseAccess() || !CheckWebPortalIntegrity(ref missingFile))
            {
                if (GetPageName() != "Default.aspx")
                {
                    RedirectDefault();
                }
            }
        }

        protected void Page_Init(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                // The steps below run only on the first load, not on postbacks.
                CheckLoginCredentials();

                DRBodyAttrs = "";

                // Connect is attempted here. When it fails or the selector is turned off, the
                // language panel is hidden, but the list is still filled.
                if (!translator.Connect( connStrLanguageDb ) || !useLanguageSelector)
                {
                    LanguagePannel.Visible = false;
                }

                InitLanguages();

                if (showNavigation)
                {
                    ToolBar.ShowNavLinks();
                }
                else
                {
                    ToolBar.Visible = false;
                }
                
                CurDateLabel.Text = DateTime.Now.ToShortDateString();

                // The user name is shown only when authentication is required and a user is logged
                // in.
                if (WebCore.PortalDataManager.IsNeedAuth() && WebCore.PortalDataManager.IsLoggedIn())
                {
                    LoggedInPannel.Visible = true;
                    CurUserName.Text = WebCore.PortalDataManager.GetAuthLogin();
                }
            }
        }

        /// <summary>
        /// Sets the chosen language on the session's translator and reloads the current URL as a
        /// fresh request, so the page renders again with the new strings; without portal data the
        /// choice is ignored.
        /// </summary>
        protected void CurrentLang_SelectedIndexChanged(object sender, EventArgs e)
        {
            WebCore.PortalData portalData = WebCore.PortalDataManager.GetPortalData();
            if (portalData != null)
            {
                DropDownList list = sender as DropDownList;

                ListItem selItem = list.SelectedItem;

                translator.CurrentLanguage = selItem.Value;

                this.Response.Redirect(this.Request.RawUrl);
            }
        }

        /// <summary>
        /// Default.aspx and wait.aspx use this to hide the toolbar's navigation links.
        /// </summary>
        public ToolBar GetToolBar()
        {
            return ToolBar;
        }

        public DropDownList GetLangBox()
        {
            return LangBox;
        }

        /// <summary>
        /// Periodic check on every page except Default.aspx. It tests files, portal data, login,
        /// project state and then idle time, and any failure redirects to Default.aspx.
        /// </summary>
        protected void SessionCheckTimer_Tick(object sender, EventArgs e)
        {
            string pageName = GetPageName();
            if (pageName != "Default.aspx")
            {
                string missingFile = "";
                if (CheckWebPortalIntegrity(ref missingFile))
                {
                    WebCore.PortalData portalData = WebCore.PortalDataManager.GetPortalData();
                    if (portalData != null)
                    {
                        if (WebCore.PortalDataManager.IsLoggedIn())
                        {
                            Nordemex.RemoteCommand.CmdInfoProj.ProjectState pState = Nordemex.RemoteCommand.CmdInfoProj.ProjectState.Unknown;
                            if (portalData.GetProjectState(ref pState))
                            {
                                // Any project state other than StateGL sends the user back to
                                // Default.aspx, which shows that state.
                                if (pState != Nordemex.RemoteCommand.CmdInfoProj.ProjectState.StateGL)
                                {
                                    RedirectDefault();
                                }
                                else
                                {
                                    // Idle logout applies only outside wait.aspx, when session
                                    // timeout is enabled and bUmDef is set.
                                    if (pageName != "wait.aspx" &&  WebCore.PortalDataManager.SessionTimeoutEnabled &&
                                        portalData.bUmDef)
                                    {
                                        // The hidden field's value is parsed as seconds idle; with
                                        // the default limit of 300, a value of 301 logs out while
                                        // 300 does not.
                                        int seconds = Int32.Parse( SessionIdleTimerValue.Value );
                                        if ( seconds > logoutIdleTime )
                                        {
                                            Redirect("logout.aspx");
                                        }
                                    }
                                }
                            }
                            else
                            {
                                RedirectDefault();
                            }
                        }
                        else if (GetPageName() != "login.aspx" && GetPageName() != "welcome.aspx" )
                        {
                            // Users who are not logged in are sent back unless they are on
                            // login.aspx or welcome.aspx.
                            RedirectDefault();
                        }
                    }
                    else
                    {
                        RedirectDefault();
                    }
                }
                else
                {
                    RedirectDefault();
                }
            }
        }
    }
}
