/*
 * Drives on-demand report generation end to end through the served portal. Each test opens its own
 * logged-in Browser and requests generate.aspx or a WebAPI page with query parameters. It then
 * raises the wait page's timer by postback until the page redirects to the finished report, to
 * error.aspx, or to a JSON state. The one PortalFixture is shared by the class. Since the session
 * cookie binds generate.aspx, wait.aspx and waitnoui.aspx to the same generation, tests keep their
 * generations apart by using separate browsers. Expected period texts are read from the generated
 * file, fetched through the files/ path.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace Nordemex.Tests
{
    /// <summary>
    /// On-demand generation through the served portal (generate.aspx, wait.aspx, waitnoui.aspx,
    /// drg.aspx, webreport.aspx) and the WebAPI pages, against the RTM stand-in, with the session
    /// admitted by the fixture's test page.
    /// </summary>
    public class GenerationTests : IClassFixture<PortalFixture>
    {
        /// <summary>
        /// Postback target of wait.aspx's timer; the WebAPI wait page is driven with the bare name
        /// WaitTimer instead.
        /// </summary>
        const string WaitTimer = "ctl00$MainContent$WaitTimer";
        readonly PortalFixture fx;

        public GenerationTests(PortalFixture fx)
        {
            this.fx = fx;
        }

        /// <summary>Raises the page's timer until the page is left.</summary>
        static void TickUntilLeft(Browser b, string page, string timer)
        {
            // Polls every half second for at most 60 seconds. The condition reads b.Url, which
            // Browser updates after following redirects, so the loop ends as soon as a postback
            // lands on another page.
            for (DateTime end = DateTime.Now.AddSeconds(60); b.Url.Contains(page); Thread.Sleep(500))
            {
                // Fails with the stuck page's HTML, so a generation that never finishes shows its
                // last state.
                Assert.True(DateTime.Now < end, "still on " + page + ":\n" + b.Html);
                b.Postback(timer);
            }
        }

        /// <summary>
        /// Each row pairs a generate.aspx query for one typeRep with a text expected in the result.
        /// Mixer's batches run MX-1001 to MX-1003, so BatchType=0 with BatchCount=2 expects the two
        /// highest ids, and BatchType=4 with a From/To range expects the ids in that range.
        /// </summary>
        [Theory]
        [InlineData("typeRep=1&RepName=Daily Production", "Period: current period \\(static report\\)")]
        [InlineData("typeRep=2&RepName=Daily Production&FTimeMode=0&FTimeNb=2&FTimePeriod=2", "Period: fixed 'last 2 day': ")]
        [InlineData("typeRep=3&RepName=Daily Production&RDayFrom=2&RTimeFromH=6&RTimeFromM=0&RTimeFromS=0&RDayTo=1&RTimeToH=6&RTimeToM=30&RTimeToS=0", "Period: relative '2-6:0:0' to '1-6:30:0'")]
        [InlineData("typeRep=4&RepName=Daily Production&UTCTime=0&ADateFrom=01/03/2024&ATimeFromH=6&ATimeFromM=0&ATimeFromS=0&ADateTo=02/03/2024&ATimeToH=18&ATimeToM=30&ATimeToS=15", "Period: absolute: 2024-03-01 06:00:00 - 2024-03-02 18:30:15")]
        [InlineData("typeRep=5&RepName=Daily Production&InstName=Line A&OriginalDate=04/03/2024&OriginalH=12&OriginalM=5&OriginalS=0", "Period: original time 2024-03-04 12:05:00")]
        [InlineData("typeRep=6&RepName=Batch Quality&BatchName=Mixer&BatchType=0&BatchCount=2", "Period: batch Mixer: MX-1002, MX-1003 ")]
        [InlineData("typeRep=6&RepName=Batch Quality&BatchName=Mixer&BatchType=1&BatchCount=1", "Period: batch Mixer: MX-1003 ")]
        [InlineData("typeRep=6&RepName=Batch Quality&BatchName=Mixer&BatchType=2", "Period: batch Mixer: MX-1002 ")]
        [InlineData("typeRep=6&RepName=Batch Quality&BatchName=Mixer&BatchType=3&BatchAbsoluteID=MX-1001", "Period: batch Mixer: MX-1001 ")]
        [InlineData("typeRep=6&RepName=Batch Quality&BatchName=Mixer&BatchType=4&BatchSpecIdGen=1&BatchFrom=MX-1001&BatchTo=MX-1002", "Period: batch Mixer: MX-1001, MX-1002 ")]
        [InlineData("typeRep=7&RepName=Operator Entry", "src=\"http://127.0.0.1:{0}/Operator_Entry/Default.aspx?contextmenu=0\"")]
        public void GenerateLeadsThroughWaitToTheNewReport(string query, string expected)
        {
            // A new admitted, logged-in session per row, so one row's generation state is not seen
            // by the next.
            using (Browser b = fx.LoggedIn())
            {
                b.Get("generate.aspx?" + query);
                // generate.aspx answers with a redirect that Browser follows, so the URL is
                // already the wait page.
                Assert.EndsWith("wait.aspx", b.Url);
                Assert.Contains("Please wait", b.Html);
                TickUntilLeft(b, "wait.aspx", WaitTimer);
                // typeRep=7 ends on webreport.aspx, with an iframe instead of a file, and its
                // expected text is a format string.
                if (query.StartsWith("typeRep=7"))
                {
                    Assert.Contains("webreport.aspx?reportPath=Operator_Entry&reportName=Operator+Entry", b.Url);
                    // Fills {0} with the served site's port; a site on port 5000 would give an
                    // iframe src containing :5000/Operator_Entry/.
                    Assert.Contains(string.Format(expected, new Uri(fx.Site.BaseUrl).Port), b.Html);
                    return;
                }
                Assert.Contains("filereport.aspx?RepId=", b.Url);
                // Takes the file name from the report frame's src, stopping at '#' so the viewer
                // options after it are dropped.
                string file = Regex.Match(b.Html, "src=\"files/([^\"#]+)").Groups[1].Value;
                // Downloads the generated file as text; the period line is written inside it.
                Assert.Contains(expected, b.Get("files/" + file));
            }
        }

        [Fact]
        public void RefusedPeriodShowsTheGenerationErrorAndXlsOnlyReportGetsNoPdf()
        {
            using (Browser b = fx.LoggedIn())
            {
                // The From date is a day after the To date, so the generation fails and the wait
                // page leads to error.aspx.
                b.Get("generate.aspx?typeRep=4&RepName=Daily Production&UTCTime=0&ADateFrom=02/03/2024&ATimeFromH=6&ATimeFromM=0&ATimeFromS=0&ADateTo=01/03/2024&ATimeToH=6&ATimeToM=0&ATimeToS=0");
                TickUntilLeft(b, "wait.aspx", WaitTimer);
                Assert.EndsWith("error.aspx", b.Url);
                Assert.Contains("Report generation was completed with error.<br />", b.Html);

                // Shift Log is produced as XLS.
                b.Get("generate.aspx?typeRep=1&RepName=Shift Log");
                TickUntilLeft(b, "wait.aspx", WaitTimer);
                string file = Regex.Match(b.Html, "src=\"files/([^\"#]+)").Groups[1].Value;
                // The name is the report name with its space turned into an underscore, then an
                // 8-digit date, a dash, 6 to 9 more digits, and .xls.
                Assert.Matches("^Shift_Log\\.\\d{8}-\\d{6,9}\\.xls$", file);
                Assert.False(File.Exists(Path.Combine(fx.Rtm.ReportsDir, Path.ChangeExtension(file, ".pdf"))));
            }
        }

        /// <summary>
        /// Each query lacks one required parameter or names an unknown report; generate.aspx
        /// redirects straight to error.aspx without a wait page.
        /// </summary>
        [Theory]
        [InlineData("RepName=Daily Production", "Parameter error. No generation type specified.")]
        [InlineData("typeRep=2&RepName=Daily Production&FTimeMode=0&FTimeNb=1", "Parameter error. No FTimePeriod specified.")]
        [InlineData("typeRep=6&RepName=Batch Quality&BatchName=Mixer&BatchType=4&BatchSpecIdGen=1&BatchFrom=MX-1001", "Parameter error. No BatchFrom or BatchTo specified.")]
        [InlineData("typeRep=1&RepName=No Such Report", "Parameter error. Can't find report by name.")]
        public void MissingParameterShowsItsError(string query, string error)
        {
            using (Browser b = fx.LoggedIn())
            {
                b.Get("generate.aspx?" + query);
                Assert.EndsWith("error.aspx", b.Url);
                Assert.Contains(error + "<br />", b.Html);
            }
        }

        [Fact]
        public void CancelOnWaitReturnsToMainAndWaitNoUiAnswersJson()
        {
            using (Browser b = fx.LoggedIn())
            {
                // Before any generate.aspx call in this session, waitnoui.aspx reports that no
                // process is set up.
                Assert.Equal("{\"code\":\"OK\",\"data\":\"Process not setup yet\"}", b.Get("waitnoui.aspx"));
                b.Get("generate.aspx?typeRep=1&RepName=Daily Production");
                // Read straight after generate.aspx, while the generation is expected to be still
                // running.
                Assert.Equal("{\"code\":\"OK\",\"data\":\"Process running\"}", b.Get("waitnoui.aspx"));
                // Loads the wait page first, because Post sends the current page's form and hidden
                // fields.
                b.Get("wait.aspx");
                b.Post("ctl00$MainContent$CancelButton", "Cancel");
                Assert.EndsWith("main.aspx", b.Url);
                // After the cancel, the session keeps the cancelled state, which waitnoui.aspx
                // reports as ERROR.
                Assert.Equal("{\"code\":\"ERROR\",\"data\":\"Process was cancelled\"}", b.Get("waitnoui.aspx"));
            }
            // A session that never went through the start page has no portal data loaded.
            using (Browser b = new Browser(fx.Site.BaseUrl))
                Assert.Equal("{\"code\":\"ERROR\",\"data\":\"Portal data not loaded\"}", b.Get("waitnoui.aspx"));
        }

        [Fact]
        public void WaitPageInAnotherTabLeavesOnceTheGenerationIsCancelled()
        {
            // NewTab shares the cookie container, so both browsers hold one session and watch one
            // generation.
            using (Browser b = fx.LoggedIn())
            using (Browser tab = b.NewTab())
            {
                b.Get("generate.aspx?typeRep=1&RepName=Daily Production");
                tab.Get("wait.aspx");
                Assert.EndsWith("wait.aspx", tab.Url);
                b.Post("ctl00$MainContent$CancelButton", "Cancel");
                Assert.EndsWith("main.aspx", b.Url);
                // The tab's stale wait page sees the cancelled generation on its next tick and
                // leaves for main.aspx.
                tab.Postback(WaitTimer);
                Assert.EndsWith("main.aspx", tab.Url);
            }
        }

        [Fact]
        public void WebReportShowsTheReportOrInstanceItWasOpenedFor()
        {
            // Two sessions open different webreport.aspx targets. The first is then reopened for
            // the report itself, to show that each request shows what its own parameters name.
            using (Browser one = fx.LoggedIn(), other = fx.LoggedIn())
            {
                one.Get("webreport.aspx?reportPath=Operator_Entry&reportName=Daily Production&instanceName=Line A");
                Assert.Contains("<td>Filling line A</td>", one.Html);
                other.Get("webreport.aspx?reportPath=Operator_Entry&reportName=Operator Entry");
                Assert.Contains("<td>Operator Entry</td>", other.Html);
                Assert.Contains("<td>Manual entries of the operators (web form)</td>", other.Html);
                one.Get("webreport.aspx?reportPath=Operator_Entry&reportName=Operator Entry");
                Assert.Contains("<td>Operator Entry</td>", one.Html);
            }
        }

        [Fact]
        public void DrgListsBatchDefinitionsAndBatchIds()
        {
            using (Browser b = fx.LoggedIn())
            {
                b.Get("main.aspx?Path=Production/Quality");
                // Follows the first drg.aspx link in the Quality folder; the regex keeps only the
                // page and its RepId.
                b.Get(Regex.Match(b.Html, "drg.aspx\\?RepId=\\d+").Value);
                Assert.Contains("<body onload=\"SwitchMode()\">", b.Html);
                Assert.Contains("Batch Quality", b.Html);
                // Batch definitions are listed in name order, Dryer before Mixer.
                Assert.Matches("<option value=\"Dryer\">Dryer</option>\\s*<option value=\"Mixer\">Mixer</option>", b.Html);

                // Raised by batchBrowse with Mixer chosen in batchDef; the answer lists Mixer's
                // batch ids.
                b.Postback("ctl00$MainContent$batchBrowse", "ctl00$MainContent$batchDef", "Mixer");
                Assert.Matches(">MX-1001</option>\\s*<option value=\"[^\"]*\">MX-1002</option>\\s*<option value=\"[^\"]*\">MX-1003</option>", b.Html);
                // The time field writes day and month without zero padding.
                Assert.Contains("value=\"3.4.2024 06:00:00\"", b.Html);

                // A button postback: the button's name and value are posted instead of
                // __EVENTTARGET, with Dryer chosen.
                b.Post("ctl00$MainContent$batchDef", "Dryer", "ctl00$MainContent$btnBrowseAbsoluteId", "...");
                // Each option value is two numbers joined by '|'.
                Assert.Matches("<option value=\"\\d+\\|\\d+\">DR-0501</option>\\s*<option value=\"\\d+\\|\\d+\">DR-0502</option>", b.Html);
            }
        }

        [Fact]
        public void WebApiGeneratesAbsolutePeriodAndLeadsToTheFile()
        {
            // The WebAPI pages are used by a bare session, with no admission or login.
            using (Browser b = new Browser(fx.Site.BaseUrl))
            {
                // The stop parameter is missing, so genreport.aspx refuses the request.
                b.Get("WebAPI/genreport.aspx?report=Daily Production&start=2024-03-01 06:00:00&ptype=abs");
                Assert.Contains("Mandatory parameters missed", b.Html);

                b.Get("WebAPI/genreport.aspx?report=Daily Production&start=2024-03-01 06:00:00&stop=2024-03-02 06:00:00&ptype=abs&format=1");
                // With format=1, the result is a PDF, as the final .pdf URL checks.
                Assert.Contains("WebAPI/WaitReport.aspx?id=", b.Url);
                Assert.Contains("Generating, please wait...", b.Html);
                // Ends once the redirect to /files/ leaves WaitReport.aspx.
                TickUntilLeft(b, "WaitReport.aspx", "WaitTimer");
                Assert.Matches("/files/Daily_Production\\.\\d{8}-\\d{6,9}\\.pdf$", b.Url);
                Assert.Contains("Period: absolute: 2024-03-01 06:00:00 - 2024-03-02 06:00:00", b.Html);

                // Start after stop: the wait page stays and shows the failure text instead of
                // redirecting. It is therefore polled for that text up to 20 times, half a second
                // apart.
                b.Get("WebAPI/genreport.aspx?report=Daily Production&start=2024-03-02 06:00:00&stop=2024-03-01 06:00:00&ptype=abs&format=1");
                for (int i = 0; i < 20 && !b.Html.Contains("Generation failed: "); i++, Thread.Sleep(500))
                    b.Postback("WaitTimer");
                Assert.Contains("Generation failed: CmdGetGenRqState returns invalid state!", b.Html);
            }
        }
    }
}
