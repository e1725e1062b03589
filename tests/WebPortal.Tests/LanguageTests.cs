/*
 * Checks the portal's language choice and its htmltopdf.aspx page. LexiconSiteFixture serves the
 * portal with or without the lexicon data source, and its two sealed subclasses give xunit one
 * fixture type for each case. The language tests reach login.aspx through the fixture, switch
 * language with a postback on ctl00$LangBox, and read the login texts. The PDF tests call
 * htmltopdf.aspx directly with HttpClient, generate a PDF, fetch it by its id, and read its text
 * with pdftotext.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using Xunit;

namespace Nordemex.Tests
{
    /// <summary>
    /// The portal served against the RTM stand-in with the lexicon data source that
    /// scripts/lexicon-odbc.sh builds (or, with <c>lexicon</c> false, with no such data source).
    /// </summary>
    public abstract class LexiconSiteFixture : PortalSite
    {
        protected LexiconSiteFixture(bool lexicon) : base("WebPortal.dll", rtm => rtm.Start(), lexicon)
        {
        }
    }

    /// <summary>
    /// A parameterless subclass, because xunit constructs each class fixture type with no
    /// arguments.
    /// </summary>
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
            // AtLogin returns after the reload timer postback, which should land on login.aspx
            // with English selected.
            Browser b = fx.AtLogin();
            Assert.EndsWith("login.aspx", b.Url);
            Assert.Contains("<option selected=\"selected\" value=\"English\">English</option>", b.Html);
            Assert.Contains("<td>Password</td>", b.Html);
            // The target names the dropdown to raise its change event, and the name/value pair
            // posts the chosen language as its value.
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
            // German is offered by the selector but has no texts, so the English label and the Go
            // button appear.
            using (Browser b = AtLoginIn("German"))
            {
                Assert.Contains("<td>Password</td>", b.Html);
                Assert.Contains("value=\"Go\"", b.Html);
            }
        }

        /// <summary>
        /// Escapes every reserved character, so the form body carries the HTML encoded twice: once
        /// here and once by FormUrlEncodedContent.
        /// </summary>
        static string Encoded(string html)
        {
            // the page decodes html once more after the form's own decoding
            return Uri.EscapeDataString(html);
        }

        [Fact]
        public void HtmlToPdfGeneratesAndReturnsThePdf()
        {
            // A unique folder under the site, so repeated runs never share a template.
            string template = "pdf-" + Guid.NewGuid().ToString("N");
            Directory.CreateDirectory(Path.Combine(fx.Site.Dir, template));
            // The stylesheet that the posted HTML links by a relative path.
            File.WriteAllText(Path.Combine(fx.Site.Dir, template, "style.css"), "h1 { color: #336699; }");
            using (var http = new HttpClient { BaseAddress = new Uri(fx.Site.BaseUrl), Timeout = TimeSpan.FromSeconds(120) })
            {
                string json = http.PostAsync("htmltopdf.aspx", new FormUrlEncodedContent(new Dictionary<string, string> {
                    { "mode", "generate" }, { "path", template }, { "name", "Daily Production" },
                    { "html", Encoded("<html><head><link rel=\"stylesheet\" href=\"style.css\"></head><body><h1>Daily Production</h1><p>Line A: 1250 units</p></body></html>") } }))
                    .Result.Content.ReadAsStringAsync().Result;
                // Expects exactly this JSON, with a 36-character GUID id, and captures the id for
                // the get call.
                Match m = Regex.Match(json, "^\\{\"result\":true,\"pdfid\":\"([0-9a-f-]{36})\",\"message\":\"ok\"\\}$");
                Assert.True(m.Success, json);

                HttpResponseMessage rs = http.GetAsync("htmltopdf.aspx?mode=get&pdfid=" + m.Groups[1].Value).Result;
                // mode=get answers with the PDF bytes under this content type.
                Assert.Equal("application/pdf", rs.Content.Headers.ContentType.MediaType);
                byte[] pdf = rs.Content.ReadAsByteArrayAsync().Result;
                string file = Path.Combine(Path.GetTempPath(), template + ".pdf");
                File.WriteAllBytes(file, pdf);
                try
                {
                    // With '-' as its output, pdftotext writes the text to standard output, which
                    // Run returns.
                    string text = LexiconSiteFixture.Run("pdftotext", "\"" + file + "\" -");
                    Assert.Contains("Daily Production", text);
                    Assert.Contains("Line A: 1250 units", text);
                }
                finally
                {
                    // Deleted in finally, so a failed assertion leaves no file in the temp folder.
                    File.Delete(file);
                }
                // the pdf id is given out once, and its temporary folder is gone
                Assert.Contains("\"result\":false", http.GetStringAsync("htmltopdf.aspx?mode=get&pdfid=" + m.Groups[1].Value).Result);
                // The wildcard covers any suffix after the template name in the temp path.
                Assert.Empty(Directory.GetDirectories(Path.GetTempPath(), template + "*"));
            }
        }

        [Fact]
        public void HtmlToPdfKeepsRequestsOnTheSameTemplateApart()
        {
            // An empty template folder: the HTML here links no stylesheet.
            string template = "pdf-" + Guid.NewGuid().ToString("N");
            Directory.CreateDirectory(Path.Combine(fx.Site.Dir, template));
            using (var http = new HttpClient { BaseAddress = new Uri(fx.Site.BaseUrl), Timeout = TimeSpan.FromSeconds(120) })
            {
                string[] lines = { "Line A: 1250 units", "Line B: 980 units" };
                // Both posts start before either result is read, so the two generations on one
                // template can overlap.
                var posts = lines.Select(line => http.PostAsync("htmltopdf.aspx", new FormUrlEncodedContent(new Dictionary<string, string> {
                    { "mode", "generate" }, { "path", template }, { "name", "Daily Production" }, { "html", Encoded("<p>" + line + "</p>") } }))).ToArray();
                for (int i = 0; i < lines.Length; i++)
                {
                    // Read in order; each id must give the PDF with its own line, not the other
                    // request's.
                    string json = posts[i].Result.Content.ReadAsStringAsync().Result;
                    string file = Path.Combine(Path.GetTempPath(), template + i + ".pdf");
                    File.WriteAllBytes(file, http.GetByteArrayAsync("htmltopdf.aspx?mode=get&pdfid=" + Regex.Match(json, "\"pdfid\":\"([0-9a-f-]{36})\"").Groups[1].Value).Result);
                    try
                    {
                        Assert.Contains(lines[i], LexiconSiteFixture.Run("pdftotext", "\"" + file + "\" -"));
                    }
                    finally
                    {
                        File.Delete(file);
                    }
                }
            }
        }

        [Fact]
        public void HtmlToPdfRefusesAPathWithDotDot()
        {
            // path decodes to ../bin. The HTML is escaped twice because a GET query, unlike the
            // form bodies above, gets no escaping from FormUrlEncodedContent.
            using (var http = new HttpClient { BaseAddress = new Uri(fx.Site.BaseUrl), Timeout = TimeSpan.FromSeconds(120) })
                Assert.Equal("{\"result\":false,\"pdfid\":\"\",\"message\":\"invalid parameters\"}",
                    http.GetStringAsync("htmltopdf.aspx?mode=generate&path=..%2Fbin&name=x&html=" + Encoded(Encoded("<p>x</p>"))).Result);
        }
    }

    /// <summary>
    /// Uses the fixture served without the lexicon data source.
    /// </summary>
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
            using (Browser b = fx.AtLogin())
            {
                Assert.EndsWith("login.aspx", b.Url);
                // Without the data source, the language selector is not rendered at all.
                Assert.DoesNotContain("LangBox", b.Html);
                Assert.Contains("<p>Please enter your user name and password, then press Go</p>", b.Html);
                Assert.Contains("<td>Password</td>", b.Html);
            }
        }
    }
}
