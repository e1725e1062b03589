using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace Nordemex.Tests
{
    /// <summary>The portal served against the RTM stand-in, which has one PDF of its own in its reports.</summary>
    public sealed class PortalFixture : PortalSite
    {
        /// <summary>
        /// The name has a report-name-then-stamp form, so the file tree groups it by the stamp's
        /// month.
        /// </summary>
        public const string PdfFile = "Daily_Production.20250102-030405.pdf";
        /// <summary>The password of the sample's extra user "guest".</summary>
        public const string GuestPassword = "Fish&Chip's";

        public PortalFixture() : base("WebPortal.dll", rtm =>
        {
            File.WriteAllText(Path.Combine(rtm.ReportsDir, PdfFile), "%PDF-1.4 daily production");
            // Appends a user section whose password holds & and ', to check that the password
            // survives form posting and is compared as typed.
            File.AppendAllText(Path.Combine(rtm.ProjectDir, "users.ini"), "\n[user guest]\npassword = " + GuestPassword + "\nmask = OK WEB\nreport = Shift Log\n");
            rtm.Start();
        })
        {
        }
    }

    public class PortalTests : IClassFixture<PortalFixture>
    {
        const string TooManyUsers = "Too many users";
        readonly PortalFixture fx;

        public PortalTests(PortalFixture fx)
        {
            this.fx = fx;
        }

        /// <summary>
        /// A browser with a new cookie session that has not been admitted.
        /// </summary>
        Browser Open()
        {
            return new Browser(fx.Site.BaseUrl);
        }

        /// <summary>Start page, then its reload timer, which loads the portal data from the RTM.</summary>
        static void Start(Browser b)
        {
            // The start page shows a wait message; its reload timer postback then loads the portal
            // data.
            Assert.Contains("Please wait", b.Get("Default.aspx"));
            b.Postback("ctl00$MainContent$ReloadTimer");
        }

        Browser AtLogin()
        {
            // Admits first, since without admission the start page stops at the Too many users
            // message.
            Browser b = Open();
            b.Get(PortalFixture.AdmitPage);
            Start(b);
            return b;
        }

        static void Login(Browser b, string user, string password)
        {
            // Posts the login form of the current page, so the browser must be on login.aspx.
            b.Post("ctl00$MainContent$Login", user, "ctl00$MainContent$Password", password, "ctl00$MainContent$BtnLogin", "Go");
        }

        Browser LoggedIn()
        {
            // Hands the fixture a session started by this class's AtLogin.
            return fx.LoggedIn(AtLogin());
        }

        [Fact]
        public void StartPageWithoutAdmissionShowsTooManyUsers()
        {
            using (Browser b = Open())
            {
                // Not admitted, the reload postback stays on Default.aspx with the licence
                // message, and main.aspx shows it too.
                Start(b);
                Assert.EndsWith("Default.aspx", b.Url);
                Assert.Contains(TooManyUsers, b.Html);
                b.Get("main.aspx");
                Assert.Contains(TooManyUsers, b.Html);
            }
        }

        [Fact]
        public void StartPageLeadsToLogin()
        {
            using (Browser b = AtLogin())
            {
                Assert.EndsWith("login.aspx", b.Url);
                Assert.Contains("ctl00$MainContent$Password", b.Html);
            }
        }

        [Fact]
        public void PagesDeclareUtf8()
        {
            // Charset comes from the Content-Type header of the last response, login.aspx here.
            using (Browser b = AtLogin())
                Assert.Equal("utf-8", b.Charset);
        }

        [Fact]
        public void WrongPasswordShowsMessage()
        {
            using (Browser b = AtLogin())
            {
                Login(b, "admin", "wrong");
                Assert.EndsWith("login.aspx", b.Url);
                Assert.Contains("Please enter a valid user name and password", b.Html);
            }
        }

        [Fact]
        public void LoginLeadsToMainWhenAdmitted()
        {
            using (Browser b = AtLogin())
            {
                Login(b, "admin", "admin123");
                // the licence check counts the signed-in user: refused until admitted again
                Assert.Contains(TooManyUsers, b.Html);
                // Admits the signed-in session; the start page then sends it on to main.aspx.
                b.Get(PortalFixture.AdmitPage);
                b.Get("Default.aspx");
                Assert.EndsWith("main.aspx", b.Url);
                Assert.Contains("Logged in as", b.Html);
                Assert.Contains("admin", b.Html);
            }
        }

        [Fact]
        public void LoginTakesPasswordsAsTypedAndCredentialsFromAFormNotFromTheUrl()
        {
            using (Browser b = AtLogin())
            {
                // The password with & and ' is posted form-encoded, and the login must take it
                // decoded.
                Login(b, "guest", PortalFixture.GuestPassword);
                Assert.Contains("\"loggedIn\":true,\"login\":\"guest\"", b.Get("checkstate.aspx"));
            }
            using (Browser b = AtLogin())
            {
                // Credentials in the query string are ignored.
                b.Get("login.aspx?login=admin&pass=admin123");
                Assert.Contains("\"loggedIn\":false", b.Get("checkstate.aspx"));
                // A bare form post to login.aspx with login and pass fields, and no view state,
                // does sign in.
                b.PostTo("login.aspx", "login", "admin", "pass", "admin123");
                Assert.Contains("\"loggedIn\":true,\"login\":\"admin\"", b.Get("checkstate.aspx"));
            }
        }

        [Fact]
        public void DrgBodyOnloadStaysOnTheDrgPage()
        {
            // Two sessions, to check that the drg page's onload attribute does not show up on
            // another session's page.
            using (Browser drg = LoggedIn(), other = AtLogin())
            {
                drg.Get("main.aspx?Path=Production/Quality");
                drg.Get(Regex.Match(drg.Html, "drg.aspx\\?RepId=\\d+").Value);
                Assert.Contains("<body onload=\"SwitchMode()\">", drg.Html);
                Login(other, "admin", "wrong");
                Assert.DoesNotContain("SwitchMode", other.Html);
            }
        }

        [Fact]
        public void ReportTreeAtRootAndInSubFolder()
        {
            using (Browser b = LoggedIn())
            {
                // At the root, folders are links and only root-level reports appear; Daily
                // Production sits in Production.
                Assert.Contains("href=\"main.aspx?Path=Production\"", b.Html);
                Assert.Contains("href=\"main.aspx?Path=Operations\"", b.Html);
                Assert.Contains("Shift Log", b.Html);
                Assert.DoesNotContain("Daily Production", b.Html);

                b.Get("main.aspx?Path=Production");
                Assert.Contains("Daily Production", b.Html);
                Assert.Contains("href=\"main.aspx?Path=Production/Energy\"", b.Html);
                // An empty Path is the link back up to the root.
                Assert.Contains("href=\"main.aspx?Path=\"", b.Html);
                Assert.DoesNotContain("Shift Log", b.Html);
                // Each format link shows the format name and a file count in parentheses.
                Assert.Matches("filereport.aspx\\?RepId=\\d+&amp;FormatType=0\">PDF \\(\\d+\\)", b.Html);
            }
        }

        [Fact]
        public void ReportInstancesOpenAndClose()
        {
            using (Browser b = LoggedIn())
            {
                b.Get("main.aspx?Path=Production");
                // A closed report offers OpenReport; once opened, it lists its instances and
                // offers CloseReport.
                Assert.Contains("OpenReport=Daily Production", b.Html);
                Assert.DoesNotContain("Line A", b.Html);
                b.Get("main.aspx?Path=Production&OpenReport=Daily Production");
                Assert.Contains("Line A", b.Html);
                Assert.Contains("Line B", b.Html);
                Assert.Contains("CloseReport=Daily Production", b.Html);
                // The open state stays in the session across plain requests.
                b.Get("main.aspx?Path=Production");
                Assert.Contains("Line A", b.Html);
                b.Get("main.aspx?Path=Production&CloseReport=Daily Production");
                Assert.DoesNotContain("Line A", b.Html);
            }
        }

        [Fact]
        public void TreeOffersOnlyTheLoginsInstances()
        {
            using (Browser b = AtLogin())
            {
                // Logs in as viewer, whose instances include Boiler but not Compressor.
                Login(b, "viewer", "view123");
                // Admitted again, since the signed-in session is counted anew.
                b.Get(PortalFixture.AdmitPage);
                b.Get("main.aspx?Path=Production/Energy&OpenReport=Energy Summary");
                Assert.Contains("Boiler", b.Html);
                Assert.DoesNotContain("Compressor", b.Html);
            }
        }

        [Fact]
        public void FileReportPostbackListsHundredsOfFiles()
        {
            // 300 stamped files an hour apart, so every name is unique. They stay in the fixture's
            // reports folder.
            for (int i = 0; i < 300; i++)
                File.WriteAllText(Path.Combine(fx.Rtm.ReportsDir, "Batch_Quality." + new System.DateTime(2023, 1, 1).AddHours(i).ToString("yyyyMMdd-HHmmss") + ".pdf"), "%PDF-1.4");
            using (Browser b = LoggedIn())
            {
                b.Get("main.aspx?Path=Production/Quality");
                // The link's &amp; is turned back into & before the request.
                b.Get(Regex.Match(b.Html, "filereport.aspx\\?RepId=\\d+&amp;FormatType=0").Value.Replace("&amp;", "&"));
                // The radio button's postback switches the file list to timestamps.
                b.Postback("ctl00$MainContent$radioRepTimestamp", "ctl00$MainContent$ShowFilesAs", "radioRepTimestamp");
                // the sample's own PDF and the 300, now by time
                Assert.Equal(301, Regex.Matches(b.Html, ">PDF: \\d").Count);
            }
        }

        [Fact]
        public void FileReportShowsFileInFrameWithTrees()
        {
            using (Browser b = LoggedIn())
            {
                b.Get("main.aspx?Path=Production");
                string link = Regex.Match(b.Html, "filereport.aspx\\?RepId=\\d+&amp;FormatType=0").Value.Replace("&amp;", "&");
                b.Get(link);
                // The frame src points at the fixture's file, with viewer options after #.
                Assert.Contains("<iframe id=\"ReportFrame\" src=\"files/" + PortalFixture.PdfFile + "#toolbar=0&navpanes=0\"", b.Html);
                // Line endings are normalised, so the check holds whichever newline the page is
                // served with.
                Assert.Contains("<title>\r\n\tDaily Production\r\n</title>".Replace("\r\n", "\n"), b.Html.Replace("\r\n", "\n"));
                Assert.Contains("Produced units per line and day", b.Html);
                // report tree (other reports, the current one selected) and file tree (by month)
                Assert.Contains("Shift Log", b.Html);
                Assert.Contains("<b class=\"selected\"><a href=\"filereport.aspx?RepId=", b.Html);
                Assert.Contains("2025-01", b.Html);
                Assert.Contains("PDF: " + PortalFixture.PdfFile, b.Html);
                // files/ serves the content the fixture wrote.
                Assert.Equal("%PDF-1.4 daily production", b.Get("files/" + PortalFixture.PdfFile));
            }
        }

        [Fact]
        public void LogoutEndsTheSession()
        {
            using (Browser b = LoggedIn())
            {
                b.Get("logout.aspx");
                Assert.Contains("\"loggedIn\":false", b.Get("checkstate.aspx"));
                b.Get("main.aspx");
                // Once logged out, main.aspx redirects to the start page.
                Assert.EndsWith("Default.aspx", b.Url);
                Assert.DoesNotContain("Shift Log", b.Html);
            }
        }

        [Fact]
        public void CheckStateAnswersJsonBeforeAndAfterLogin()
        {
            using (Browser b = Open())
            {
                // A bare session has neither portal data nor a login.
                Assert.Equal("{\"dataLoaded\":false,\"loggedIn\":false,\"login\":\"\"}", b.Get("checkstate.aspx"));
                b.Get(PortalFixture.AdmitPage);
                Start(b);
                Assert.Equal("{\"dataLoaded\":true,\"loggedIn\":false,\"login\":\"\"}", b.Get("checkstate.aspx"));
            }
            using (Browser b = LoggedIn())
                Assert.Equal("{\"dataLoaded\":true,\"loggedIn\":true,\"login\":\"admin\"}", b.Get("checkstate.aspx"));
        }

        [Fact]
        public void ErrorPageListsRuntimeErrors()
        {
            using (Browser b = LoggedIn())
            {
                // No report has id 9999, so the page redirects to error.aspx.
                b.Get("filereport.aspx?RepId=9999");
                Assert.EndsWith("error.aspx", b.Url);
                Assert.Contains("Invalid report id<br />", b.Html);
                // the list is emptied once shown
                b.Get("error.aspx");
                // With nothing left to list, error.aspx redirects to main.aspx.
                Assert.EndsWith("main.aspx", b.Url);
            }
        }

        [Fact]
        public void WelcomeOffersTheStationsAndGoesToTheChosenOne()
        {
            using (Browser b = LoggedIn())
            {
                b.Get("welcome.aspx");
                // Stations are listed as a name and an address.
                Assert.Contains(">Boiler House - http://127.0.0.1:8081/</option>", b.Html);
                Assert.Contains(">Packing Hall - http://127.0.0.1:8082/</option>", b.Html);
                // Choosing a station redirects off the site; Browser records the target in
                // ExternalRedirect without following it.
                b.Post("ctl00$MainContent$stationList", "Packing Hall - http://127.0.0.1:8082/", "ctl00$MainContent$Go", "Go");
                Assert.Equal("http://127.0.0.1:8082/", b.ExternalRedirect);
            }
        }
    }
}
