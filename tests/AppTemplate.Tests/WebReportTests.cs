/*
 * Drives the portal built from AppTemplate.dll through a Browser taken from the shared fixture,
 * using the sample project's "Operator Entry" web report. Most tests start from AtReport, which
 * generates the report through generate.aspx, waits out wait.aspx and then opens the report's own
 * page. The tests post values under the page's control names, which Ctl builds from element
 * numbers. They read the outcome from hidden inputs with Hidden or from select options with
 * Options. Regenerate posts a refresh or reset the way the page's script does and polls
 * waitnoui.aspx until it answers DONE. xUnit gives one fixture instance to every test in the
 * class, so files the tests write, such as uploads and generated reports, stay there for the tests
 * that run later.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace Nordemex.Tests
{
    /// <summary>The portal (built with AppTemplate.dll) served with the RTM stand-in writing its web reports into the served copy.</summary>
    public sealed class WebReportFixture : PortalSite
    {
        public WebReportFixture() : base("AppTemplate.dll", null)
        {
        }
    }

    /// <summary>The web report "Operator Entry" of the sample project (reports.ini), used from the portal.</summary>
    public class WebReportTests : IClassFixture<WebReportFixture>
    {
        /// <summary>
        /// Page is the report's folder, which is the report name with its space turned into an
        /// underscore and also appears as reportPath in the portal's webreport.aspx URL, followed
        /// by Default.aspx.
        /// </summary>
        const string Report = "Operator Entry", Page = "Operator_Entry/Default.aspx";
        /// <summary>
        /// After a submit, correction, validation or upload, the page's hidden DRAlertMessageValue
        /// holds one of these two values; after a list update it stays empty.
        /// </summary>
        const string Success = "MSG_HTTP_REQUEST_SUCCESS", Failed = "MSG_HTTP_REQUEST_FAILED";
        // the sample project's elements 0e000000-0000-4000-8000-0000000000nn and their controls
        static readonly string Moisture = Ctl(2), Transfer = Ctl(6), Shift = Ctl(7), Source = Ctl(8), Item = Ctl(9),
            Submit = Ctl(10), Correct = Ctl(11), Check = Ctl(12), Update = Ctl(13), Pdf = Ctl(14), Upload = Ctl(17);
        readonly WebReportFixture fx;

        public WebReportTests(WebReportFixture fx)
        {
            this.fx = fx;
        }

        /// <summary>generate.aspx with the query, then wait.aspx's timer until it leaves.</summary>
        static void Generate(Browser b, string query)
        {
            // The loop makes up to 60 postbacks of the wait timer, 500 ms apart, so it waits about
            // 30 s at most. It stops as soon as the URL leaves wait.aspx and returns without
            // failing if it never does, so a caller that needs the result checks b.Url itself.
            b.Get("generate.aspx?" + query);
            for (int i = 0; i < 60 && b.Url.Contains("wait.aspx"); i++)
            {
                Thread.Sleep(500);
                b.Postback("ctl00$MainContent$WaitTimer");
            }
        }

        /// <summary>The web report generated from the portal and its page opened (as its frame).</summary>
        Browser AtReport()
        {
            Browser b = fx.LoggedIn();
            Generate(b, "typeRep=7&RepName=" + Uri.EscapeDataString(Report));
            // The page is opened directly rather than through the webreport.aspx iframe. The
            // iframe's src, checked in the first test, may carry contextmenu 0 or 1.
            b.Get(Page + "?contextmenu=1");
            return b;
        }

        static string Ctl(int n)
        {
            // Ctl(2) gives "Ctl0e000000_0000_4000_8000_000000000002": the element's Guid with
            // dashes as underscores and n zero-padded to the 12 digits of the last group, which is
            // the form WebElementDef.Ctl builds.
            return "Ctl0e000000_0000_4000_8000_" + n.ToString("D12");
        }

        static string Hidden(string html, string id)
        {
            // Both patterns allow any text before and after the matched attribute, so attribute
            // order does not matter. The result is null when no such input exists. It is the empty
            // string when the input has no value attribute, because a failed inner match gives an
            // empty group, and the decoded value otherwise.
            Match m = Regex.Match(html, "<input[^>]*id=\"" + id + "\"[^>]*>");
            return m.Success ? WebUtility.HtmlDecode(Regex.Match(m.Value, "value=\"([^\"]*)\"").Groups[1].Value) : null;
        }

        static string Options(string html, string control)
        {
            // The select is found by its name and matched non-greedily up to its first closing
            // tag, across lines. The option values are joined with commas and are not
            // HTML-decoded. The result is "" when the select is missing or has no options.
            string list = Regex.Match(html, "<select[^>]*name=\"" + control + "\"[^>]*>(.*?)</select>", RegexOptions.Singleline).Groups[1].Value;
            return string.Join(",", Regex.Matches(list, "<option[^>]*value=\"([^\"]*)\"").Cast<Match>().Select(m => m.Groups[1].Value));
        }

        /// <summary>A refresh or reset posted as the page's script does, then waitnoui.aspx until DONE.</summary>
        static string Regenerate(Browser b, string verb)
        {
            // The event argument is "refresh||Operator Entry" or "reset||Operator Entry". Moisture
            // is posted as 42.5 so that the test can later see whether the regenerated page kept
            // it.
            b.Post("__EVENTTARGET", "", "__EVENTARGUMENT", verb + "||" + Report, Moisture, "42.5");
            // The answer's DRWaitProcess hidden input must hold 701 or 705 before polling starts.
            Assert.Matches("id=\"DRWaitProcess\" value=\"70[15]\"", b.Html);
            // The loop makes up to 30 polls of waitnoui.aspx; the half-second sleep runs in the
            // for's iterator, so it comes only after a poll that was not DONE. Every answer before
            // DONE must contain "OK" or the test fails at once, and after 30 polls a
            // TimeoutException names the verb.
            for (int i = 0; i < 30; i++, Thread.Sleep(500))
            {
                string json = b.Get("waitnoui.aspx");
                if (json.Contains("DONE"))
                    return json;
                Assert.Contains("\"OK\"", json);
            }
            throw new TimeoutException(verb);
        }

        [Fact]
        public void WebReportFromThePortalOpensItsPageInWebReport()
        {
            using (Browser b = fx.LoggedIn())
            {
                Generate(b, "typeRep=7&RepName=" + Uri.EscapeDataString(Report));
                // The URL the browser lands on spells the space in the report name as "+", while
                // the DONE data checked in the refresh test uses "%20".
                Assert.Contains("webreport.aspx?reportPath=Operator_Entry&reportName=Operator+Entry", b.Url);
                string src = Regex.Match(b.Html, "<iframe id=\"WebReportFrame\" src=\"([^\"]*)\"").Groups[1].Value;
                Assert.Matches("^http://127.0.0.1:\\d+/Operator_Entry/Default.aspx\\?contextmenu=[01]$", src);
                b.Get(src);
                Assert.Contains("name=\"" + Moisture + "\"", b.Html);
                // Before any list update, Shift offers only "Early"; after Update,
                // ListIsRefilledFromObjectValues expects "Early,Late,Night".
                Assert.Equal("Early", Options(b.Html, Shift));
            }
        }

        [Fact]
        public void RefreshKeepsTheValuesAndResetRegeneratesFromTheReport()
        {
            using (Browser b = AtReport())
            {
                Assert.Contains("{\"code\":\"DONE\",\"data\":\"" + fx.Site.BaseUrl + "webreport.aspx?reportPath=Operator_Entry&reportName=Operator%20Entry\"}", Regenerate(b, "refresh"));
                // Get returns the page's HTML, so the page must still show the 42.5 posted with
                // the refresh, and must no longer show it after the reset.
                Assert.Contains("value=\"42.5\"", b.Get(Page));
                Assert.Contains("\"DONE\"", Regenerate(b, "reset"));
                Assert.DoesNotContain("value=\"42.5\"", b.Get(Page));
            }
        }

        [Fact]
        public void SubmitDataIsCheckedByTheRtm()
        {
            using (Browser b = AtReport())
            {
                // 12.5 is accepted and 150 refused, so the moisture element's rule admits the
                // first and not the second.
                b.Post(Moisture, "12.5", Submit, "Submit");
                Assert.Equal(Success, Hidden(b.Html, "DRAlertMessageValue"));
                b.Post(Moisture, "150", Submit, "Submit");
                Assert.Equal(Failed, Hidden(b.Html, "DRAlertMessageValue"));
            }
        }

        [Fact]
        public void SubmitCorrectionNeedsTheTransferItCorrects()
        {
            using (Browser b = AtReport())
            {
                // With the same moisture, transfer id 3 is accepted and 0 is refused, so the
                // outcome depends only on the transfer id.
                b.Post(Moisture, "21", Transfer, "3", Correct, "Correct");
                Assert.Equal(Success, Hidden(b.Html, "DRAlertMessageValue"));
                b.Post(Moisture, "21", Transfer, "0", Correct, "Correct");
                Assert.Equal(Failed, Hidden(b.Html, "DRAlertMessageValue"));
                // an unreadable transfer id is also recorded for the portal's error page
                b.Post(Moisture, "21", Transfer, "x", Correct, "Correct");
                Assert.Contains("PerformSubmitCorrection", b.Get("error.aspx"));
            }
        }

        [Fact]
        public void ValidateChecksTheOneElement()
        {
            using (Browser b = AtReport())
            {
                // The value "abc" fails the check and 50 passes it; the same button is used both
                // times.
                b.Post(Moisture, "abc", Check, "Check moisture");
                Assert.Equal(Failed, Hidden(b.Html, "DRAlertMessageValue"));
                b.Post(Moisture, "50", Check, "Check moisture");
                Assert.Equal(Success, Hidden(b.Html, "DRAlertMessageValue"));
            }
        }

        [Fact]
        public void FileUploadLandsInTheControlsFolder()
        {
            using (Browser b = AtReport())
            {
                // The multipart field names are the upload control's name followed by
                // "$FileToUpload" and "$UploadBtn". The file must appear with the same text under
                // the project's Uploads/Operator_Entry folder.
                b.PostMultipart(Upload + "$FileToUpload", "sheet.txt", Encoding.ASCII.GetBytes("lab sheet"), Upload + "$UploadBtn", "Upload");
                Assert.Equal(Success, Hidden(b.Html, "DRAlertMessageValue"));
                Assert.Equal("lab sheet", File.ReadAllText(Path.Combine(fx.Rtm.ProjectDir, "Uploads", "Operator_Entry", "sheet.txt")));
            }
        }

        [Fact]
        public void FileReportFromThePageElementsIsGenerated()
        {
            using (Browser b = AtReport())
            {
                // Existing PDFs are counted first because the shared fixture's reports folder may
                // already hold some, and exactly one new PDF is expected.
                int before = Directory.GetFiles(fx.Rtm.ReportsDir, "Daily_Production.*.pdf").Length;
                b.Post(Moisture, "30", Pdf, "Daily production PDF");
                // Instead of generating the file report itself, the page returns a generate.aspx
                // URL in DRParentRedirectURL, and the test follows it by passing Generate only the
                // query after '?'.
                string url = Hidden(b.Html, "DRParentRedirectURL");
                Assert.Equal(fx.Site.BaseUrl + "generate.aspx?typeRep=1&RepName=Daily%20Production", url);
                Generate(b, url.Substring(url.IndexOf('?') + 1));
                Assert.Contains("filereport.aspx", b.Url);
                Assert.Equal(before + 1, Directory.GetFiles(fx.Rtm.ReportsDir, "Daily_Production.*.pdf").Length);
            }
        }

        [Fact]
        public void ListIsRefilledFromObjectValues()
        {
            using (Browser b = AtReport())
            {
                b.Post(Update, "Update lists");
                // Hidden returns null when the input is missing, so this also requires the alert
                // input to be present with no message.
                Assert.Equal("", Hidden(b.Html, "DRAlertMessageValue"));
                Assert.Equal("Early,Late,Night", Options(b.Html, Shift));
            }
        }

        [Fact]
        public void ItemBrowsingListsTheDataSourcesItems()
        {
            using (Browser b = AtReport())
            {
                // The Item list starts with no options and is filled only after the Source list
                // posts back with "Plant OPC".
                Assert.Equal("", Options(b.Html, Item));
                b.Postback(Source, Source, "Plant OPC");
                Assert.Equal("Boiler.Temperature,Boiler.Pressure,Line A.Count,Line B.Count", Options(b.Html, Item));
            }
        }
    }
}
