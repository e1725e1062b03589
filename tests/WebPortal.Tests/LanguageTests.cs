using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Text.RegularExpressions;
using Xunit;

namespace Nordemex.Tests
{
    /// <summary>
    /// The portal served against the RTM stand-in with the lexicon data source that
    /// scripts/lexicon-odbc.sh builds (or, with <c>lexicon</c> false, with no such data source).
    /// </summary>
    public abstract class LexiconSiteFixture : IDisposable
    {
        public readonly RtmStandIn Rtm;
        public readonly WebSite Site;
        readonly string odbcDir = Path.Combine(Path.GetTempPath(), "lexicon-" + Guid.NewGuid().ToString("N"));

        protected LexiconSiteFixture(bool lexicon)
        {
            string root = RepoRoot();
            if (lexicon)
                Run("bash", "\"" + Path.Combine(root, "scripts", "lexicon-odbc.sh") + "\" \"" + odbcDir + "\"");
            Rtm = new RtmStandIn();
            try
            {
                Site = new WebSite(Path.Combine(root, "009_WebPortal", "src"), Rtm, PortalFixture.AdmitPage,
                    "<%@ Page Language=\"C#\" %><% WebCore.PortalDataManager.AllowSession(Session.SessionID); %>admitted",
                    odbcIni: Path.Combine(odbcDir, "odbc.ini"));
            }
            catch
            {
                Rtm.Dispose();
                throw;
            }
        }

        static string RepoRoot()
        {
            for (var d = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); d != null; d = d.Parent)
                if (File.Exists(Path.Combine(d.FullName, "scripts", "lexicon-odbc.sh")))
                    return d.FullName;
            throw new DirectoryNotFoundException("scripts/lexicon-odbc.sh");
        }

        public static string Run(string file, string args)
        {
            var psi = new ProcessStartInfo(file, args) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            using (Process p = Process.Start(psi))
            {
                string output = p.StandardOutput.ReadToEnd() + p.StandardError.ReadToEnd();
                p.WaitForExit();
                Assert.True(p.ExitCode == 0, file + " " + args + ": " + output);
                return output;
            }
        }

        public void Dispose()
        {
            Site.Dispose();
            Rtm.Dispose();
            try { Directory.Delete(odbcDir, true); } catch (IOException) { }
        }
    }

    public sealed class LexiconFixture : LexiconSiteFixture { public LexiconFixture() : base(true) { } }
    public sealed class NoLexiconFixture : LexiconSiteFixture { public NoLexiconFixture() : base(false) { } }

    public class LanguageTests : IClassFixture<LexiconFixture>
    {
        readonly LexiconFixture fx;

        public LanguageTests(LexiconFixture fx)
        {
            this.fx = fx;
        }

        /// <summary>The admitted session at the login page (portal data loaded from the RTM), in the language chosen.</summary>
        Browser AtLoginIn(string language)
        {
            var b = new Browser(fx.Site.BaseUrl);
            b.Get(PortalFixture.AdmitPage);
            b.Get("Default.aspx");
            b.Postback("ctl00$MainContent$ReloadTimer");
            Assert.EndsWith("login.aspx", b.Url);
            Assert.Contains("<option selected=\"selected\" value=\"English\">English</option>", b.Html);
            Assert.Contains("<td>Password</td>", b.Html);
            b.Postback("ctl00$LangBox", "ctl00$LangBox", language);
            Assert.EndsWith("login.aspx", b.Url);
            Assert.Contains("<option selected=\"selected\" value=\"" + language + "\">", b.Html);
            return b;
        }

        [Fact]
        public void ChoosingFrenchShowsFrenchTexts()
        {
            using (Browser b = AtLoginIn("French"))
            {
                Assert.Contains("<td>Mot de passe</td>", b.Html);
                Assert.Contains("Saisissez votre nom d'utilisateur", b.Html);
                Assert.Contains("value=\"Valider\"", b.Html);
                // the session keeps the language
                b.Get("login.aspx");
                Assert.Contains("<td>Mot de passe</td>", b.Html);
            }
        }

        [Fact]
        public void LanguageWithoutTextsFallsBackToEnglish()
        {
            using (Browser b = AtLoginIn("German"))
            {
                Assert.Contains("<td>Password</td>", b.Html);
                Assert.Contains("value=\"Go\"", b.Html);
            }
        }

        static string Encoded(string html)
        {
            // the page decodes html once more after the form's own decoding
            return Uri.EscapeDataString(html);
        }

        [Fact]
        public void HtmlToPdfGeneratesAndReturnsThePdf()
        {
            string template = "pdf-" + Guid.NewGuid().ToString("N");
            Directory.CreateDirectory(Path.Combine(fx.Site.Dir, template));
            File.WriteAllText(Path.Combine(fx.Site.Dir, template, "style.css"), "h1 { color: #336699; }");
            using (var http = new HttpClient { BaseAddress = new Uri(fx.Site.BaseUrl), Timeout = TimeSpan.FromSeconds(120) })
            {
                string json = http.PostAsync("htmltopdf.aspx", new FormUrlEncodedContent(new Dictionary<string, string> {
                    { "mode", "generate" }, { "path", template }, { "name", "Daily Production" },
                    { "html", Encoded("<html><head><link rel=\"stylesheet\" href=\"style.css\"></head><body><h1>Daily Production</h1><p>Line A: 1250 units</p></body></html>") } }))
                    .Result.Content.ReadAsStringAsync().Result;
                Match m = Regex.Match(json, "^\\{\"result\":true,\"pdfid\":\"([0-9a-f-]{36})\",\"message\":\"ok\"\\}$");
                Assert.True(m.Success, json);

                HttpResponseMessage rs = http.GetAsync("htmltopdf.aspx?mode=get&pdfid=" + m.Groups[1].Value).Result;
                Assert.Equal("application/pdf", rs.Content.Headers.ContentType.MediaType);
                byte[] pdf = rs.Content.ReadAsByteArrayAsync().Result;
                string file = Path.Combine(Path.GetTempPath(), template + ".pdf");
                File.WriteAllBytes(file, pdf);
                try
                {
                    string text = LexiconSiteFixture.Run("pdftotext", "\"" + file + "\" -");
                    Assert.Contains("Daily Production", text);
                    Assert.Contains("Line A: 1250 units", text);
                }
                finally
                {
                    File.Delete(file);
                }
                // the pdf id is given out once, and its temporary folder is gone
                Assert.Contains("\"result\":false", http.GetStringAsync("htmltopdf.aspx?mode=get&pdfid=" + m.Groups[1].Value).Result);
                Assert.False(Directory.Exists(Path.Combine(Path.GetTempPath(), template)));
            }
        }

        [Fact]
        public void HtmlToPdfRefusesAPathWithDotDot()
        {
            using (var http = new HttpClient { BaseAddress = new Uri(fx.Site.BaseUrl), Timeout = TimeSpan.FromSeconds(120) })
                Assert.Equal("{\"result\":false,\"pdfid\":\"\",\"message\":\"invalid parameters\"}",
                    http.GetStringAsync("htmltopdf.aspx?mode=generate&path=..%2Fbin&name=x&html=" + Encoded(Encoded("<p>x</p>"))).Result);
        }
    }

    public class LanguageWithoutDataSourceTests : IClassFixture<NoLexiconFixture>
    {
        readonly NoLexiconFixture fx;

        public LanguageWithoutDataSourceTests(NoLexiconFixture fx)
        {
            this.fx = fx;
        }

        [Fact]
        public void SelectorIsHiddenAndTextsComeFromTheResources()
        {
            using (var b = new Browser(fx.Site.BaseUrl))
            {
                b.Get(PortalFixture.AdmitPage);
                b.Get("Default.aspx");
                b.Postback("ctl00$MainContent$ReloadTimer");
                Assert.EndsWith("login.aspx", b.Url);
                Assert.DoesNotContain("LangBox", b.Html);
                Assert.Contains("<p>Please enter your user name and password, then press Go</p>", b.Html);
                Assert.Contains("<td>Password</td>", b.Html);
            }
        }
    }
}
