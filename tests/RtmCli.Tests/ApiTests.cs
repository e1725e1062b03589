/*
 * Exercises the static Api jobs of RtmCli against the RtmStandIn server and sample project of the
 * RunningBatchRtm fixture, which the whole class shares. Each call takes a host address, answers
 * an int or Err code and puts its payload in ref arguments, so the tests assert the code first and
 * then the values. Generation requests return a request id that WaitDone polls with
 * GetGenerationRequestStateEx until Complete. The written PDF is then read from ReportsDir and
 * looked up in the file list. Two tests use a freed local port to get the connect error, and one
 * runs its own server on the fixed generator port.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Nordemex.Core.Data;
using Nordemex.Core.Generation;
using Nordemex.Core.License;
using Nordemex.RemoteCommand;
using Nordemex.Report;
using Nordemex.RtmCli;
using Nordemex.Tests;
using Xunit;

namespace Nordemex.RtmCli.Tests
{
    /// <summary>The RtmCli Api jobs against the RTM stand-in and its sample project.</summary>
    public class ApiTests : IClassFixture<RunningBatchRtm>
    {
        readonly RtmStandIn rtm;
        /// <summary>
        /// H is the fixture server's address, passed as the host to the Api calls aimed at the
        /// shared server.
        /// </summary>
        string H { get { return rtm.Address; } }

        public ApiTests(RunningBatchRtm fx)
        {
            rtm = fx.Rtm;
        }

        [Fact]
        public void LoginAcceptsTheRightPasswordOnly()
        {
            // mask starts as ACCESS_ERROR; after the right password it carries ACCESS_OK. The
            // wrong password is not a failed call, since the code is still 0, but it sets the mask
            // back to ACCESS_ERROR and overwrites the earlier success.
            ResultInfoUM.AccesMask mask = ResultInfoUM.AccesMask.ACCESS_ERROR;
            Assert.Equal(0, Api.LoginReq(H, "operator", "op123", ref mask));
            Assert.True((mask & ResultInfoUM.AccesMask.ACCESS_OK) != 0);
            Assert.Equal(0, Api.LoginReq(H, "operator", "wrong", ref mask));
            Assert.Equal(ResultInfoUM.AccesMask.ACCESS_ERROR, mask);
        }

        [Fact]
        public void UserManagementListsAuthorizedReportsAndInstances()
        {
            bool um = false;
            List<string> reports = null, instances = null;
            // With user management on, operator is allowed three reports and, of Daily Production,
            // Line A only.
            Assert.Equal(0, Api.UmEnabled(H, ref um));
            Assert.True(um);
            Assert.Equal(0, Api.AuthReportList(H, "operator", ref reports));
            Assert.Equal(new[] { "Daily Production", "Shift Log", "Operator Entry" }, reports);
            Assert.Equal(0, Api.AuthInstanceList(H, "operator", "Daily Production", ref instances));
            Assert.Equal(new[] { "Line A" }, instances);
        }

        [Fact]
        public void ReportListGivesFoldersFormatsAndInstanceCounts()
        {
            List<ReportInfoStruct> list = null;
            // There are five reports in all; a report's level is its folder path, and the instance
            // count is an unsigned long.
            Assert.Equal(0, Api.ReportList(H, ref list));
            Assert.Equal(5, list.Count);
            ReportInfoStruct energy = list.Single(r => r.m_strNameReport == "Energy Summary");
            Assert.Equal("Production/Energy", energy.m_strReportLevel);
            Assert.Equal(FormatType.Pdf, energy.m_ReportFormat);
            Assert.Equal(2UL, energy.m_ulNumOfInstances);
            Assert.Equal(FormatType.Web, list.Single(r => r.m_strNameReport == "Operator Entry").m_ReportFormat);
        }

        [Fact]
        public void InstanceListOfAnUnknownReportGivesTheServersErrorCode()
        {
            List<InstanceInfoList.InstanceInfoStruct> list = null;
            // An unknown report gives the server's NotFound code as the return value rather than
            // an empty list.
            Assert.Equal(0, Api.InstanceList(H, "Daily Production", ref list));
            Assert.Equal(new[] { "Line A", "Line B" }, list.Select(i => i.m_strInstanceName));
            Assert.Equal("Filling line B", list[1].m_strInstanceDesc);
            Assert.Equal((int)Err.NotFound, Api.InstanceList(H, "No Such Report", ref list));
        }

        [Fact]
        public void ReportStatusGivesTheReportFirstAndItsFilesNewestFirst()
        {
            List<ReportInfoStruct> info = null;
            List<ReportFileStruct> files = null;
            // An empty instance name asks about the report alone. With an instance, info starts
            // with the report and files lists the newest first: 5 March before 4 March.
            Assert.Equal(0, Api.ReportStatus(H, "Shift Log", "", ref info));
            Assert.Equal("Shift Log", info.Single().m_strNameReport);
            Assert.Equal(0, Api.ReportStatusInfoFile(H, "Daily Production", "Line A", ref info, ref files));
            Assert.Equal("Daily Production", info[0].m_strNameReport);
            Assert.Equal(new[] { "Daily_Production.Line_A.20240305-000500.pdf", "Daily_Production.Line_A.20240304-000500.pdf" }, files.Select(f => f.m_strPdfFile));
            Assert.Equal("Daily_Production.Line_A.20240305-000500.xls", files[0].m_strXlsFile);
        }

        [Fact]
        public void FileListKeepsToTheTimeWindow()
        {
            List<ReportFileStruct> files = null;
            // The 4 March window from midnight to 23:00 holds one file of each line, in no set
            // order; Line B has none between 5 and 6 March.
            Assert.Equal(0, Api.ReportFileList(H, "Daily Production", "", new DateTime(2024, 3, 4), new DateTime(2024, 3, 4, 23, 0, 0), ref files));
            Assert.Equal(new[] { "Line A", "Line B" }, files.Select(f => f.m_strInstanceName).OrderBy(n => n));
            Assert.Equal(0, Api.ReportFileList(H, "Daily Production", "Line B", new DateTime(2024, 3, 5), new DateTime(2024, 3, 6), ref files));
            Assert.Empty(files);
        }

        [Fact]
        public void GetRepFileFetchesTheNewestFileFromPort10779()
        {
            // ApiImpl.GetRepFile always goes to port 10779, so this test's stand-in listens there.
            using (RtmStandIn gen = new RtmStandIn(null, false) { GeneratorPort = 10779 })
            {
                // This server belongs to the test and is disposed at the end of the using block,
                // apart from the fixture's shared server.
                gen.Start();
                string dir = Path.Combine(gen.ProjectDir, "fetched"), path = "";
                // The newest PDF of Line A lands in dir under its own name with the same bytes;
                // asking for Shift Log gives NotFound.
                Assert.Equal(0, Api.GetRepFile(gen.Address, CmdGetRepFile.FileTypes.FilePDF, "Daily Production", "Line A", dir, ref path));
                Assert.Equal(Path.Combine(dir, "Daily_Production.Line_A.20240305-000500.pdf"), path);
                Assert.Equal(File.ReadAllBytes(Path.Combine(gen.ReportsDir, "Daily_Production.Line_A.20240305-000500.pdf")), File.ReadAllBytes(path));
                Assert.Equal((int)Err.NotFound, Api.GetRepFile(gen.Address, CmdGetRepFile.FileTypes.FilePDF, "Shift Log", "", dir, ref path));
            }
        }

        [Theory]
        [InlineData("static", "Period: current period \\(static report\\)")]
        [InlineData("original", "Period: original time 2024-03-04 06:00:00")]
        [InlineData("fixed", "Period: fixed 'last 2 day': ")]
        [InlineData("absolute", "Period: absolute: 2024-03-01 00:00:00 - 2024-03-02 00:00:00")]
        [InlineData("relative", "Period: relative '-2-00:00:00' to '-1-00:00:00': ")]
        [InlineData("batch last", "Period: batch Dryer: DR-0502 ")]
        [InlineData("batch current", "Period: batch Dryer: DR-0503 ")]
        [InlineData("batch id", "Period: batch Dryer: DR-0501 ")]
        [InlineData("batch interval", "Period: batch Dryer: DR-0501, DR-0502, DR-0503 ")]
        public void GenerationCompletesAndItsFileIsListed(string kind, string period)
        {
            // before lies a second back and the window end a second ahead, so the new file's time
            // falls inside the ReportFileList window.
            DateTime before = DateTime.Now.AddSeconds(-1);
            Guid rqId = Guid.Empty;
            FormatType pdf = FormatType.Pdf;
            TargetType none = TargetType.Unset;
            // Batch kinds use Batch Quality with no instance; the others use Line B of Daily
            // Production.
            string rep = kind.StartsWith("batch") ? "Batch Quality" : "Daily Production", inst = rep == "Batch Quality" ? "" : "Line B";
            int rc = -1;
            switch (kind)
            {
                case "static":
                    rc = Api.GenerateStaticReport(H, rep, inst, "operator", new DateTime(1970, 2, 1), pdf, none, null, ref rqId);
                    break;
                case "original":
                    TimePeriodStruct.SOriginalTime orig = new TimePeriodStruct.SOriginalTime();
                    orig.Init();
                    orig.m_dtChangeTime = new DateTime(2024, 3, 4, 6, 0, 0);
                    rc = Api.GenerateOriginalTimeReport(H, rep, inst, "operator", pdf, none, orig, null, ref rqId);
                    break;
                case "fixed":
                    TimePeriodStruct.SFixed fix = new TimePeriodStruct.SFixed();
                    fix.Init();
                    // Days with a count of 2 gives the period text "fixed 'last 2 day'".
                    fix.m_Period = TimePeriodStruct.SFixed.EPeriod.days;
                    fix.m_iCount = 2;
                    rc = Api.GenerateFixedReport(H, rep, inst, "operator", pdf, none, fix, null, ref rqId);
                    break;
                case "absolute":
                case "relative":
                    TimePeriodStruct.SAbsoluteRelative ar = new TimePeriodStruct.SAbsoluteRelative();
                    ar.Init();
                    bool abs = kind == "absolute";
                    // Absolute kinds turn 1 and 2 March into timestamps, and relative kinds turn
                    // the day offsets -2 and -1 into timestamps, both against today; the expected
                    // periods show "2024-03-01 00:00:00" and "'-2-00:00:00'". The argument after
                    // ar is 0 for absolute and 1 for relative.
                    ar.m_StartPeriod.m_strTimestamp = abs ? Api.AbsoluteToString(new DateTime(2024, 3, 1), DateTime.Today) : Api.RelativeToString(-2, DateTime.Today);
                    ar.m_EndPeriod.m_strTimestamp = abs ? Api.AbsoluteToString(new DateTime(2024, 3, 2), DateTime.Today) : Api.RelativeToString(-1, DateTime.Today);
                    rc = Api.GenerateAbsRelReport(H, rep, inst, "operator", pdf, none, ar, abs ? 0 : 1, null, ref rqId);
                    break;
                default:
                    TimePeriodStruct.SBatchBased b = new TimePeriodStruct.SBatchBased();
                    b.Init();
                    b.m_strBatchName = "Dryer";
                    // Every batch case fills the same id and interval fields; only m_Mode and
                    // m_bTimeInterval differ. Last gives DR-0502 and Current gives DR-0503; batch
                    // id gives DR-0501 alone. Batch interval also uses AbsoluteBatchID but sets
                    // the interval flag, and its period lists DR-0501 through DR-0503.
                    b.m_Mode = kind == "batch last" ? TimePeriodStruct.SBatchBased.EMode.Last : kind == "batch current" ? TimePeriodStruct.SBatchBased.EMode.Current : TimePeriodStruct.SBatchBased.EMode.AbsoluteBatchID;
                    b.m_strAbsBatchId = "DR-0501";
                    b.m_bTimeInterval = kind == "batch interval";
                    b.m_TimeInterval.m_strBatchFrom = "DR-0501";
                    b.m_TimeInterval.m_strBatchTo = "DR-0503";
                    rc = Api.GenerateBatchReport(H, rep, inst, "operator", pdf, none, b, null, ref rqId);
                    break;
            }
            // 0 here only means the request was accepted; the generation's own result comes back
            // from WaitDone as genRc.
            Assert.Equal(0, rc);
            int genRc;
            ReportFileStruct done = WaitDone(rqId, out genRc);
            Assert.Equal(0, genRc);
            Assert.Equal(rep, done.m_strReportName);
            // The PDF written for the request holds the report name, the requesting user and the
            // period, each checked as plain text.
            string text = File.ReadAllText(Path.Combine(rtm.ReportsDir, done.m_strPdfFile));
            Assert.Contains("Report: " + rep, text);
            Assert.Contains("User: operator", text);
            Assert.Contains(period, text);
            List<ReportFileStruct> files = null;
            Assert.Equal(0, Api.ReportFileList(H, rep, inst, before, DateTime.Now.AddSeconds(1), ref files));
            Assert.Contains(done.m_strPdfFile, files.Select(f => f.m_strPdfFile));
        }

        [Fact]
        public void RefusedGenerationGetsItsErrorAndNoRequestId()
        {
            TimePeriodStruct.SFixed fix = new TimePeriodStruct.SFixed();
            fix.Init();
            fix.m_Type = (TimePeriodStruct.SFixed.EType)7; // sent as "wrong type ..."
            Guid rqId = Guid.Empty;
            // The refused request answers BadParam and leaves rqId at Guid.Empty; a random id
            // unknown to the server gives NotFound from the state query.
            Assert.Equal((int)Err.BadParam, Api.GenerateFixedReport(H, "Shift Log", "", "operator", FormatType.Excel, TargetType.Unset, fix, null, ref rqId));
            Assert.Equal(Guid.Empty, rqId);
            int genRc = 0;
            RequestState state = RequestState.Invalid;
            Assert.Equal((int)Err.NotFound, Api.GetGenerationRequestState(H, Guid.NewGuid(), ref genRc, ref state));
        }

        [Fact]
        public void GenerationWithNoRtmAtTheAddressGetsTheConnectError()
        {
            // Starting and stopping a listener yields a loopback port that has just been freed.
            TcpListener closed = new TcpListener(IPAddress.Loopback, 0);
            closed.Start();
            string host = "127.0.0.1:" + ((IPEndPoint)closed.LocalEndpoint).Port;
            closed.Stop();
            Guid rqId = Guid.Empty;
            int genRc = 0;
            RequestState state = RequestState.Invalid;
            // -2: the connection was refused
            Assert.Equal(-2, Api.GenerateStaticReport(host, "Daily Production", "Line A", "operator", new DateTime(1970, 2, 1), FormatType.Pdf, TargetType.Unset, null, ref rqId));
            // The state query fails the same way, so neither call gets a server's code here.
            Assert.Equal(-2, Api.GetGenerationRequestState(host, Guid.NewGuid(), ref genRc, ref state));
        }

        /// <summary>
        /// Polls at most 200 times, 50 ms apart, for about ten seconds, and fails if the state ever
        /// goes back or if Complete is never reached; genRc and the file struct are those of the
        /// last poll.
        /// </summary>
        ReportFileStruct WaitDone(Guid rqId, out int genRc)
        {
            RequestState state = RequestState.Invalid, last = RequestState.Invalid;
            ReportFileStruct files = new ReportFileStruct();
            genRc = -1;
            for (int i = 0; i < 200 && state != RequestState.Complete; i++, Thread.Sleep(50))
            {
                Api.GetGenerationRequestStateEx(H, rqId, ref genRc, ref state, ref files);
                Assert.True(state >= last, "state went back from " + last + " to " + state);
                last = state;
            }
            Assert.Equal(RequestState.Complete, state);
            return files;
        }

        [Fact]
        public void WebReportRequestIsPolledToItsFolder()
        {
            Guid rqId = Guid.Empty;
            RequestState state = RequestState.Invalid;
            Err resultRc = Err.Undefined;
            string folder = "";
            // The request form only starts the web report, so its first state is InProgress;
            // GenerateWebRep then gives the folder under WebDir named Operator_Entry, which must
            // exist.
            Assert.Equal(Err.Ok, Api.DoGenerateWebRepRq(H, "Operator Entry", "", "operator", "", null, ref rqId));
            Assert.Equal(Err.Ok, Api.GetGenWebRepRqState(H, rqId, ref state, ref resultRc, ref folder));
            Assert.Equal(RequestState.InProgress, state);
            Assert.Equal(Err.Ok, Api.GenerateWebRep(H, "Operator Entry", "", "operator", "", null, true, ref folder));
            Assert.Equal(Path.Combine(rtm.WebDir, "Operator_Entry"), folder);
            Assert.True(Directory.Exists(folder));
        }

        [Fact]
        public void BatchDefinitionsAndTheirIds()
        {
            List<string> defs = null, ids = null;
            Assert.Equal(0, Api.BatchDefList(H, ref defs));
            Assert.Equal(new[] { "Mixer", "Dryer" }, defs);
            Assert.Equal(0, Api.BatchIdList(H, "Mixer", ref ids));
            Assert.Equal(new[] { "MX-1001", "MX-1002", "MX-1003" }, ids);
            // Asking for the ids of an unknown batch definition gives NotFound.
            Assert.Equal((int)Err.NotFound, Api.BatchIdList(H, "Oven", ref ids));
        }

        [Fact]
        public void SystemInfoCarriesTheProjectAndARefusingLicence()
        {
            ResultInfoSys info = new ResultInfoSys();
            ResultInfoSys.SLicense licence = new ResultInfoSys.SLicense();
            ResultInfoSys.SProjectInfo project = new ResultInfoSys.SProjectInfo();
            Assert.Equal(0, Api.GetRtmSysInfo(H, ref info));
            Assert.Equal("Sample Plant", info.m_RtmState.m_strProjectName);
            // The licence the server reports is empty and already expired: no web clients, no tags
            // and no options. The project's folders match the fixture's ReportsDir and WebDir.
            Assert.Equal(0, Api.GetLicense(H, ref licence));
            Assert.Equal(0UL, licence.ulWebClients);
            Assert.Equal(0UL, licence.ulTags);
            Assert.Equal(Options.Empty, licence.options);
            Assert.True(licence.dtExpirationDate < DateTime.Now);
            Assert.Equal(0, Api.GetProjectInfo(H, ref project));
            Assert.Equal(rtm.ReportsDir, project.m_strReportsFolderPath);
            Assert.Equal(rtm.WebDir, project.m_strWebFolderPath);
        }

        [Fact]
        public void StopStartAndReloadChangeTheProjectState()
        {
            Guid session = Guid.Empty;
            CmdInfoProj.ProjectState state = CmdInfoProj.ProjectState.Unknown;
            CmdInfoProj.BackupState backup = CmdInfoProj.BackupState.Unknown;
            ResultInfoSys.SRtmState rtmState = new ResultInfoSys.SRtmState();
            // Order matters here, because each state check reads what the call before it left.
            // Stopping leaves the project out of StateGL with the generator off, and starting
            // returns it to StateGL under a new session id. A stop followed by ReloadProject also
            // ends in StateGL, so the project ends up running.
            Assert.Equal(0, Api.ShutProject(H));
            Assert.Equal(0, Api.RtmInfo(H, ref session, ref state, ref backup));
            Assert.NotEqual(CmdInfoProj.ProjectState.StateGL, state);
            Assert.Equal(0, Api.RtmState(H, ref rtmState));
            Assert.False(rtmState.m_bGeneratorState);
            Guid stopped = session;
            Assert.Equal(0, Api.StartProject(H, ""));
            Assert.Equal(0, Api.RtmInfo(H, ref session, ref state, ref backup));
            Assert.Equal(CmdInfoProj.ProjectState.StateGL, state);
            Assert.NotEqual(stopped, session);
            Assert.Equal(0, Api.ShutProject(H));
            Assert.Equal(0, Api.ReloadProject(H));
            Assert.Equal(0, Api.ReloadReport(H));
            Assert.Equal(0, Api.RtmInfo(H, ref session, ref state, ref backup));
            Assert.Equal(CmdInfoProj.ProjectState.StateGL, state);
        }
    }
}
