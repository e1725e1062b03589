/*
 * Drives the MobilePortal WCF JSON services over HTTP the way a phone would, against the portal
 * site and RTM server that MobileFixture supplies. Device keeps one cookie session per test; tests
 * that pass a user name first load the admit page so that session counts as logged in, while the
 * others stay unauthorized. Each service answer is unwrapped from its "d" member into dictionaries
 * and object arrays. Report generations are sent, then polled with WaitDone until complete, and
 * the file the server wrote under ReportsDir is read to check the report or period it was asked
 * for.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web.Script.Serialization;
using Xunit;

namespace Nordemex.Tests
{
    /// <summary>
    /// The mobile services served against the RTM stand-in and the lexicon data source that
    /// scripts/lexicon-odbc.sh builds, with one test page that admits its caller's session the way
    /// Session.Authorize admits a licensed login (the stand-in licenses no web client): the session
    /// in Global.authSessions, authorized, with its user.
    /// </summary>
    public sealed class MobileFixture : AdmittedSite
    {
        /// <summary>
        /// The page sets one authSessions entry and the three WebAPI session keys, taking the user
        /// from the query string, so the caller's later service calls in that session are
        /// authorized.
        /// </summary>
        public MobileFixture() : base(Built("src/MobilePortal", "bin/MobilePortal.dll"), "<%@ Page Language=\"C#\" %><%"
            + " MobilePortal.Global.authSessions[Session.SessionID] = Session.SessionID;"
            + " Session[\"WebAPIAuthorized\"] = true; Session[\"WebAPIAuthUser\"] = Request.QueryString[\"user\"];"
            + " Session[\"WebAPIAccessMask\"] = 0x22; %>admitted", rtm => rtm.Start(), true)
        {
        }
    }

    /// <summary>One mobile device: a session cookie and POSTs of JSON bodies keyed by parameter name.</summary>
    public sealed class Device
    {
        static readonly JavaScriptSerializer Json = new JavaScriptSerializer();
        /// <summary>
        /// The cookie container keeps the ASP.NET session cookie, so the admission done in the
        /// constructor carries over to every later Call on this device; each request may take up to
        /// two minutes.
        /// </summary>
        readonly HttpClient http = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() })
            { Timeout = TimeSpan.FromSeconds(120) };
        readonly string baseUrl;

        public Device(string baseUrl, string admitUser = null)
        {
            this.baseUrl = baseUrl;
            // Admission is optional: without a user the device stays an unauthorized session,
            // which several tests need.
            if (admitUser != null)
                Assert.Contains("admitted", http.GetStringAsync(baseUrl + MobileFixture.AdmitPage + "?user=" + admitUser).Result);
        }

        /// <summary>Calls WebAPI/service.svc/operation and returns the answer's "d".</summary>
        public object Call(string service, string operation, object args = null)
        {
            // A null args posts the empty JSON object {}; anonymous objects become bodies whose
            // member names are the operation's parameter names.
            var body = new StringContent(Json.Serialize(args ?? new { }), Encoding.UTF8, "application/json");
            using (HttpResponseMessage rs = http.PostAsync(baseUrl + "WebAPI/" + service + ".svc/" + operation, body).Result)
            {
                string text = rs.Content.ReadAsStringAsync().Result;
                // A failing HTTP status stops the test with the operation name and the server's
                // body text.
                Assert.True(rs.IsSuccessStatusCode, operation + ": " + text);
                // Mono's JavaScriptSerializer reads "\/Date(ms)\/" but not "\/Date(ms+0000)\/"
                var answer = (Dictionary<string, object>)Json.DeserializeObject(Regex.Replace(text, @"(Date\(-?\d+)[+-]\d{4}\)", "$1)"));
                // An answer without "d" gives null, which the tests take as a refused call.
                return answer.ContainsKey("d") ? answer["d"] : null;
            }
        }

        /// <summary>Polls GetRequestState or GetWebRequestState until the request is complete (3).</summary>
        public Dictionary<string, object> WaitDone(string operation, object rqId)
        {
            Assert.NotNull(rqId);
            // Polls every 200 ms for up to 30 seconds; past the deadline the last, unfinished
            // state is returned, so the caller's asserts on state or result then fail.
            for (DateTime end = DateTime.Now.AddSeconds(30); ; Thread.Sleep(200))
            {
                var state = (Dictionary<string, object>)Call("Report", operation, new { sRqId = rqId });
                if ((int)state["state"] == 3 || DateTime.Now > end)
                    return state;
            }
        }
    }

    public class MobileServiceTests : IClassFixture<MobileFixture>
    {
        const string Daily = "Daily Production", Batch = "Batch Quality", Entry = "Operator Entry";
        readonly MobileFixture fx;

        public MobileServiceTests(MobileFixture fx)
        {
            this.fx = fx;
        }

        Device Open(string admitUser = null)
        {
            return new Device(fx.Site.BaseUrl, admitUser);
        }

        static string[] Names(object items, string member)
        {
            // Each item must be a dictionary holding member as a string, or the casts throw.
            return ((object[])items).Select(i => (string)((Dictionary<string, object>)i)[member]).ToArray();
        }

        /// <summary>The text the stand-in wrote into a generated PDF (the request it was asked).</summary>
        string Generated(Dictionary<string, object> state)
        {
            // The generation must have result 0 before its pdfName is read as a file under
            // ReportsDir.
            Assert.Equal(0, state["result"]);
            return File.ReadAllText(Path.Combine(fx.Rtm.ReportsDir, (string)state["pdfName"]));
        }

        [Fact]
        public void GetLastError_TellsWhyTheLastCallFailed()
        {
            // No user is admitted, so the list is refused with null and the reason is kept for
            // GetLastError in the same session.
            Device d = Open();
            Assert.Null(d.Call("Report", "GetReportList", new { path = "/" }));
            Assert.Equal("Not authorized", d.Call("Global", "GetLastError"));
        }

        [Fact]
        public void ProjectSettings_NeedAuthWebAccessAndIdleTimeout()
        {
            Device d = Open();
            Assert.Equal(true, d.Call("Session", "NeedAuth"));
            Assert.Equal(true, d.Call("Session", "WebAccessEnabled"));
            Assert.Equal(60, d.Call("Session", "GetIdleTimeout"));
        }

        [Fact]
        public void Authorize_AnswersClientLimitWhileTheLicenceRefuses()
        {
            // A real login goes through Session.Authorize; with the fixture's licence it answers
            // 32 and leaves the session unauthorized, so here a session is authorized only through
            // the admit page.
            Device d = Open();
            Assert.Equal(32, d.Call("Session", "Authorize", new { username = "admin", password = "admin123" }));
            Assert.Equal(false, d.Call("Session", "IsAuthorized"));
        }

        [Fact]
        public void IsAuthorized_ForAnAdmittedSession()
        {
            // The user name given to the admit page is the one get_SessionAuthUser reports.
            Device d = Open("admin");
            Assert.Equal(true, d.Call("Session", "IsAuthorized"));
            Assert.Equal(4, d.Call("Session", "CheckRTM"));
            Assert.Equal("admin", d.Call("Session", "get_SessionAuthUser"));
        }

        [Fact]
        public void GetReportList_ListsFoldersAndReportsOfAPath()
        {
            Device d = Open("admin");
            object root = d.Call("Report", "GetReportList", new { path = "/" });
            // The root lists its folders and reports in the server's order; a subfolder starts
            // with a ".." entry, so Daily Production sits at index 3 after "..", Energy and
            // Quality.
            Assert.Equal(new[] { "Production", "Operations", "Shift Log" }, Names(root, "reportName"));
            object folder = d.Call("Report", "GetReportList", new { path = "/Production" });
            Assert.Equal(new[] { "..", "Energy", "Quality", Daily }, Names(folder, "reportName"));
            var report = (Dictionary<string, object>)((object[])folder)[3];
            Assert.Equal(5, report["format"]);
            Assert.Contains("Daily_Production.Line_A.20240305-000500.pdf", Names(report["reportFiles"], "name"));
        }

        [Fact]
        public void GetInstanceList_ListsTheInstancesWithTheirFiles()
        {
            object instances = Open("admin").Call("Report", "GetInstanceList", new { reportName = Daily });
            // Line B is the second entry, and its files include an xls of 4 March.
            Assert.Equal(new[] { "Line A", "Line B" }, Names(instances, "instanceName"));
            var lineB = (Dictionary<string, object>)((object[])instances)[1];
            Assert.Contains("Daily_Production.Line_B.20240304-000500.xls", Names(lineB["reportFiles"], "name"));
        }

        [Fact]
        public void GenerateStaticReport_CompletesWithTheFileOfTheAskedFormat()
        {
            Device d = Open("admin");
            // With formatMask 4 the finished state names an xls file and an empty pdfName, and
            // that file must exist under ReportsDir.
            object rqId = d.Call("Report", "GenerateStaticReport", new { reportName = Daily, instanceName = "Line A", formatMask = 4 });
            Dictionary<string, object> state = d.WaitDone("GetRequestState", rqId);
            Assert.Equal(3, state["state"]);
            Assert.Equal(0, state["result"]);
            Assert.Equal(Daily, state["reportName"]);
            Assert.Equal("", state["pdfName"]);
            Assert.StartsWith("Daily_Production.Line_A.", (string)state["xlsName"]);
            Assert.True(File.Exists(Path.Combine(fx.Rtm.ReportsDir, (string)state["xlsName"])));
        }

        [Fact]
        public void TimeOriginalAndBatchGenerations_SendTheAskedPeriod()
        {
            Device d = Open("admin");
            // Each key is the period line expected in that request's file, including the trailing
            // space on batch keys; all nine requests are sent before the first wait. Absolute
            // times are day first: "01/03/2024" is 1 March in the expected period. The original
            // time of 12:00 UTC shows only its date. Batch last with number 2 takes the last two
            // listed Mixer ids, MX-1002 and MX-1003, and current with number 1 takes MX-1003
            // alone.
            var asked = new Dictionary<string, object>
            {
                { "fixed 'last 1 day'", d.Call("Report", "GenerateFixedReport", new { reportName = Daily, instanceName = "Line A", timeDef = "last 1 day" }) },
                { "relative '2-00:00:00' to '1-00:00:00'", d.Call("Report", "GenerateRelativeReport", new { reportName = Daily, instanceName = "Line A", relTimeFrom = "2-00:00:00", relTimeTo = "1-00:00:00" }) },
                { "absolute: 2024-03-01 00:00:00 - 2024-03-02 06:00:00", d.Call("Report", "GenerateAbsoluteReport", new { reportName = Daily, instanceName = "Line B", timeFrom = "01/03/2024 00:00:00", timeTo = "02/03/2024 06:00:00" }) },
                { "original time 2024-03-04", d.Call("Report", "GenerateOriginalReport", new { reportName = Daily, instanceName = "Line B", origTime = new DateTime(2024, 3, 4, 12, 0, 0, DateTimeKind.Utc) }) },
                { "batch Mixer: MX-1002, MX-1003 ", d.Call("Report", "GenerateBatcLastReport", new { reportName = Batch, instanceName = "", batchName = "Mixer", batchNumber = 2 }) },
                { "batch Mixer: MX-1003 ", d.Call("Report", "GenerateBatchCurrentReport", new { reportName = Batch, instanceName = "", batchName = "Mixer", batchNumber = 1 }) },
                { "batch Mixer: MX-1002 ", d.Call("Report", "GenerateBatchGoldenReport", new { reportName = Batch, instanceName = "", batchName = "Mixer" }) },
                { "batch Dryer: DR-0501 ", d.Call("Report", "GenerateBatchAbsReport", new { reportName = Batch, instanceName = "", batchName = "Dryer", batchId = "DR-0501" }) },
                { "batch Mixer: MX-1001, MX-1002, MX-1003 ", d.Call("Report", "GenerateBatchIntervalReport", new { reportName = Batch, instanceName = "", batchName = "Mixer", fromId = "MX-1001", toId = "MX-1003" }) },
            };
            foreach (var a in asked)
                Assert.Contains("Period: " + a.Key, Generated(d.WaitDone("GetRequestState", a.Value)));
        }

        [Fact]
        public void RefusedGeneration_AnswersNullAndGetLastErrorTellsTheError()
        {
            Device d = Open("admin");
            // timeFrom, 2 March, lies after timeTo, 1 March; the call answers null, and
            // GetLastError gives the BadParam result of the refused request.
            Assert.Null(d.Call("Report", "GenerateAbsoluteReport", new { reportName = Daily, instanceName = "Line A", timeFrom = "02/03/2024 00:00:00", timeTo = "01/03/2024 00:00:00" }));
            Assert.Equal("Error generating request result=BadParam", d.Call("Global", "GetLastError"));
        }

        [Fact]
        public void GenerateWebReport_ThenGetWebRequestStateGivesTheFolder()
        {
            Device d = Open("admin");
            object rqId = d.Call("Report", "GenerateWebReport", new { reportName = Entry, instanceName = "" });
            // The first state is read without waiting and must still be 2; the finished state
            // gives a webPath whose last folder is the report name, with its space written as an
            // underscore.
            var first = (Dictionary<string, object>)d.Call("Report", "GetWebRequestState", new { sRqId = rqId });
            Assert.Equal(2, first["state"]);
            Dictionary<string, object> done = d.WaitDone("GetWebRequestState", rqId);
            Assert.Equal(0, done["result"]);
            Assert.Equal("Operator_Entry", Path.GetFileName((string)done["webPath"]));
        }

        [Fact]
        public void WebCmdOperations_AreAcceptedForTheWebForm()
        {
            Device d = Open("admin");
            // the form's moisture box (range 0..100); 120 is out of range: Err.OutOfRange (12)
            var el = new { Name = "Moisture", Tag = "Lab.Moisture", Value = new { ValueType = 3, StrVal = "7" }, id = new Guid("0e000000-0000-4000-8000-000000000002"), Time = DateTime.UtcNow, Qt = 0 };
            // bad copies el except for StrVal 120, so only the value decides the outcome.
            var bad = new { el.Name, el.Tag, Value = new { ValueType = 3, StrVal = "120" }, el.id, el.Time, el.Qt };
            var els = new[] { el };
            Assert.Equal(0, d.Call("WebCmd", "PerformValidation", new { triggerId = "", elem = el, reportName = Entry, instanceName = "", state = "" }));
            Assert.Equal(12, d.Call("WebCmd", "PerformValidation", new { triggerId = "", elem = bad, reportName = Entry, instanceName = "", state = "" }));
            Assert.Equal(0, d.Call("WebCmd", "PerformSubmitData", new { triggerId = "", elements = els, reportName = Entry, instanceName = "", state = "" }));
            // Submitting a list holding bad answers the same 12 as validating bad alone.
            Assert.Equal(12, d.Call("WebCmd", "PerformSubmitData", new { triggerId = "", elements = new[] { bad }, reportName = Entry, instanceName = "", state = "" }));
            Assert.Equal(0, d.Call("WebCmd", "PerformSubmitCorrection", new { triggerId = Guid.NewGuid().ToString(), elem = el, elements = els, reportName = Entry, instanceName = "", state = "s" }));
            foreach (string op in new[] { "PerformRefreshReport", "PerformResetReport" })
            {
                // Refresh and reset answer a dictionary whose request id, under the member name
                // resuestId, is polled through GetWebRequestState until its webPath ends in the
                // report's folder.
                var rs = (Dictionary<string, object>)d.Call("WebCmd", op, new { triggerId = "", elements = els, reportName = Entry, instanceName = "", state = "" });
                Assert.Equal(0, rs["result"]);
                Assert.EndsWith("Operator_Entry", (string)d.WaitDone("GetWebRequestState", rs["resuestId"])["webPath"]);
            }
            // the form's "Daily production PDF" button (the web report itself has no file format)
            var file = (Dictionary<string, object>)d.Call("WebCmd", "PerformGenerateFileReport", new { triggerId = "", elements = els, reportName = Daily, instanceName = "Line A", state = "", format = 1 });
            // The file request is polled with GetRequestState, as a file generation, and its file
            // must name Daily Production.
            Assert.Contains("Report: " + Daily, Generated(d.WaitDone("GetRequestState", file["resuestId"])));
        }

        [Fact]
        public void ReportRights_LimitListsAndOperationsToTheUsersReports()
        {
            Device d = Open("viewer");
            // The viewer sees only Production at the root; submitting to Operator Entry answers 1
            // with "Report not authorized", and a static generation of Daily Production gives
            // null.
            Assert.Equal(new[] { "Production" }, Names(d.Call("Report", "GetReportList", new { path = "/" }), "reportName"));
            Assert.Equal(1, d.Call("WebCmd", "PerformSubmitData", new { triggerId = "", elements = new object[0], reportName = Entry, instanceName = "", state = "" }));
            Assert.Equal("Report not authorized", d.Call("Global", "GetLastError"));
            Assert.Null(d.Call("Report", "GenerateStaticReport", new { reportName = Daily, instanceName = "Line A", formatMask = 1 }));
        }

        [Fact]
        public void GetStationList_ListsTheProjectsStations()
        {
            // The station list answers without admission and gives each station's name and URL in
            // the listed order.
            object stations = Open().Call("WebCmd", "GetStationList");
            Assert.Equal(new[] { "Boiler House", "Packing Hall" }, Names(stations, "stationName"));
            Assert.Equal(new[] { "http://127.0.0.1:8081/", "http://127.0.0.1:8082/" }, Names(stations, "stationURL"));
        }

        [Fact]
        public void GetBatchDefListAndGetBatchIdList_ListBatches()
        {
            Device d = Open("admin");
            // Batch definitions come as plain strings, while batch ids come as objects whose Id
            // member is read.
            Assert.Equal(new object[] { "Mixer", "Dryer" }, (object[])d.Call("WebCmd", "GetBatchDefList"));
            Assert.Equal(new[] { "MX-1001", "MX-1002", "MX-1003" }, Names(d.Call("WebCmd", "GetBatchIdList", new { batchName = "Mixer" }), "Id"));
        }

        [Fact]
        public void LoadLocale_GivesTheTranslatedTextsOfALanguage()
        {
            Device d = Open();
            // NO_SUCH_KEY has no entry in the answer: three keys are asked and two pairs come
            // back, in the order asked, for either language.
            var keys = new[] { "LOGIN", "PASSWORD", "NO_SUCH_KEY" };
            Assert.Equal(new[] { "Login", "Password" }, Names(d.Call("Lexicon", "LoadLocale", new { language = "English", keys }), "Value"));
            object french = d.Call("Lexicon", "LoadLocale", new { language = "French", keys });
            Assert.Equal(new[] { "LOGIN", "PASSWORD" }, Names(french, "Key"));
            Assert.Equal(new[] { "Connexion", "Mot de passe" }, Names(french, "Value"));
        }

        [Fact]
        public void SignOff_EndsTheAuthorization()
        {
            Device d = Open("admin");
            // The answer of SignOff is not checked; only the session losing its authorization is.
            d.Call("Session", "SignOff");
            Assert.Equal(false, d.Call("Session", "IsAuthorized"));
        }
    }
}
