using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Web.UI.WebControls;
using Nordemex.RemoteCommand;
using Nordemex.Tests;
using WebCore;
using Xunit;

namespace WebCore.Tests
{
    /// <summary>PortalData and Generate against the RTM stand-in and its sample project.</summary>
    public class PortalDataTests : IClassFixture<RunningBatchRtm>
    {
        readonly RtmStandIn rtm;
        readonly PortalData data;

        public PortalDataTests(RunningBatchRtm fx)
        {
            rtm = fx.Rtm;
            // RtmClient and Generate take the server from this static field (appSettings
            // DefaultRtmServerAddress); the stand-in's port is known only now.
            RtmClient.DEFAULT_RTM_SRV_ADDRESS = rtm.Address;
            data = new PortalData();
        }

        /// <summary>
        /// Turns each file into "Format fileName" so a whole list compares as strings in one
        /// assertion, e.g. "FORMAT_PDF Daily_Production.Line_B.20240304-000500.pdf".
        /// </summary>
        static List<string> Files(List<SReportFile> files)
        {
            return files.Select(f => f.Format + " " + f.fileName).ToList();
        }

        [Fact]
        public void InitDataAndCreateReportListGiveTheReportTree()
        {
            // The sample project is web-enabled, has user management defined, licenses no web
            // client and has two stations.
            Assert.True(data.InitData());
            Assert.True(data.bWebEnabled);
            Assert.True(data.bUmDef);
            Assert.Equal(0, data.WebClientCount);
            Assert.Equal(2, data.stations.GetCount());

            data.CreateReportList("admin", "admin123");
            // The admin login sees five reports.
            Assert.Equal(5, data.reports.GetReportCount());
            SReport daily = data.reports.GetReport("Daily Production");
            Assert.Equal("Production", daily.reportInfo.m_strReportLevel);
            Assert.Equal(new[] { "Line A", "Line B" }, daily.ArInstances.Select(i => i.strNameInstance));
            // Assert.Equal demands this order, PDF before Excel, and the file names carry the
            // instance with its space turned into an underscore.
            Assert.Equal(new[] { "FORMAT_PDF Daily_Production.Line_B.20240304-000500.pdf", "FORMAT_EXCEL Daily_Production.Line_B.20240304-000500.xls" },
                Files(daily.ArInstances[1].ArInstanceFiles));
            Assert.Contains("FORMAT_EXCEL Daily_Production.Line_A.20240305-000500.xls", Files(daily.ArInstances[0].ArInstanceFiles));
            // GetInstance looks up by report id and instance name and must return the very object
            // held in ArInstances.
            Assert.Same(daily.ArInstances[1], data.reports.GetInstance(daily.id, "Line B"));
            // Batch Quality and Shift Log files are read from the report-level ArReportFiles list
            // and have no instance part in their names.
            Assert.Contains("FORMAT_PDF Batch_Quality.20240304-120000.pdf", Files(data.reports.GetReport("Batch Quality").ArReportFiles));
            Assert.Equal(new[] { "FORMAT_EXCEL Shift_Log.20240305-140000.xls" }, Files(data.reports.GetReport("Shift Log").ArReportFiles));
        }

        [Fact]
        public void CreateReportListKeepsOnlyTheReportsOfTheLogin()
        {
            Assert.True(data.InitData());
            data.CreateReportList("operator", "op123");
            // The operator login gets three of the admin's five reports, in this order.
            Assert.Equal(new[] { "Daily Production", "Shift Log", "Operator Entry" }, data.reports.GetReports().Select(r => r.strNameReport));
        }

        [Fact]
        public void ReportTreeFindsReloadedReportsAndSorts()
        {
            Assert.True(data.InitData());
            data.CreateReportList("admin", "admin123");
            ReportTree tree = new ReportTree();
            // Nodes go in reversed, so only Sort can bring them into the expected order.
            foreach (SReport rep in data.reports.GetReports().AsEnumerable().Reverse())
            {
                ReportTreeNode node = new ReportTreeNode { Text = rep.strNameReport };
                node.report = rep;
                foreach (SInstance inst in rep.ArInstances)
                    node.ChildNodes.Add(new ReportTreeNode { instance = inst, Text = inst.strNameInstance });
                tree.Nodes.Add(node);
            }
            // A node with neither report nor instance goes in too, and the expected order puts it
            // first, ahead of the report nodes in alphabetical order.
            tree.Nodes.Add(new ReportTreeNode { Text = "Production" });
            tree.Sort();
            Assert.Equal(new[] { "Production", "Batch Quality", "Daily Production", "Energy Summary", "Operator Entry", "Shift Log" },
                tree.Nodes.Cast<TreeNode>().Select(n => n.Text));

            // A reloaded list has new objects: nodes are found by name.
            data.CreateReportList("admin", "admin123");
            SReport energy = data.reports.GetReport("Energy Summary");
            // After the sort, index 3 holds Energy Summary (Production, Batch Quality, Daily
            // Production, Energy Summary). FindNodeByReport must still reach it though energy is a
            // new object from the reload.
            Assert.Same(tree.Nodes[3], tree.FindNodeByReport(energy));
            // The instance lookup likewise matches the reloaded Compressor instance to the child
            // node built from the old list.
            ReportTreeNode compressor = tree.FindNodeByInstance(energy.ArInstances[1]);
            Assert.Equal(ReportTreeNode.NodeType.Instance, compressor.nodeType);
            Assert.Equal("Compressor", compressor.instance.strNameInstance);
        }

        [Fact]
        public void GetAuthUserAcceptsTheRightPasswordOnly()
        {
            Assert.True(data.InitData());
            // The mask and default report are passed by ref and filled by each call.
            ResultInfoUM.AccesMask mask = 0;
            string defaultReport = "";
            // Only the ACCESS_WEB_GENERATE bit is checked, whatever other bits the operator has,
            // and Operator Entry is that login's default report.
            Assert.True(data.GetAuthUser("operator", "op123", ref mask, ref defaultReport));
            Assert.Equal(ResultInfoUM.AccesMask.ACCESS_WEB_GENERATE, mask & ResultInfoUM.AccesMask.ACCESS_WEB_GENERATE);
            Assert.Equal("Operator Entry", defaultReport);

            // The portal refuses a login whose mask comes back empty.
            Assert.True(data.GetAuthUser("operator", "wrong", ref mask, ref defaultReport));
            // A wrong password still makes the call return true; the refusal shows only in the
            // mask, which becomes exactly ACCESS_ERROR.
            Assert.Equal(ResultInfoUM.AccesMask.ACCESS_ERROR, mask);
        }

        [Fact]
        public void CanGenerateReportsNeedsTheWebGenerateRight()
        {
            Assert.True(data.InitData());
            ResultInfoUM.AccesMask mask = 0;
            string defaultReport = "";
            // Before any login nothing may be generated.
            Assert.False(data.CanGenerateReports());
            data.GetAuthUser("viewer", "view123", ref mask, ref defaultReport);
            // LoggedIn stays true from here on and only the mask changes, so the result follows
            // the mask: the viewer's lacks the generate right and the operator's has it.
            data.LoggedIn = true;
            data.AuthAccessMask = mask;
            Assert.False(data.CanGenerateReports());
            data.GetAuthUser("operator", "op123", ref mask, ref defaultReport);
            data.AuthAccessMask = mask;
            Assert.True(data.CanGenerateReports());
        }

        /// <summary>
        /// Each row names one period kind and a piece of text that must appear in the generated
        /// PDF. The batch rows rely on the fixture's running DR-0503 and golden DR-0501.
        /// </summary>
        [Theory]
        [InlineData("static", "Period: current period \\(static report\\)")]
        [InlineData("fixed", "Period: fixed 'last 2 day': ")]
        [InlineData("relative", "Period: relative '1-6:0:0' to '0-6:0:0': ")]
        [InlineData("absolute", "Period: absolute: 2024-03-04 06:00:00 - 2024-03-05 06:00:00")]
        [InlineData("origtime", "Period: original time 2024-03-04 12:00:00")]
        [InlineData("last", "Period: batch Dryer: DR-0501, DR-0502 ")]
        [InlineData("current", "Period: batch Dryer: DR-0502, DR-0503 ")]
        [InlineData("golden_batch", "Period: batch Dryer: DR-0501 ")]
        [InlineData("abs_batch_id", "Period: batch Dryer: DR-0502 ")]
        [InlineData("interval", "Period: batch Dryer: DR-0501, DR-0502, DR-0503 ")]
        [InlineData("web", "")]
        public void GenerateRunsEachKindToItsEnd(string kind, string period)
        {
            Generate gen = new Generate { data = data, reportName = "Daily Production", instanceName = "Line A", authUserName = "admin" };
            // One BatchBased serves every batch kind, with strMode picking the kind. With iCount
            // 2, last expects the finished DR-0501 and DR-0502, while current shifts to DR-0502
            // and the running DR-0503.
            BatchBased batch = new BatchBased { strBatchName = "Dryer", strMode = kind, iCount = 2, strAbsoluteName = "DR-0502" };
            batch.specificBatchId.strBatchIdIntervalFrom = "DR-0501";
            batch.specificBatchId.strBatchIdIntervalTo = "DR-0503";
            Absolute abs = new Absolute();
            abs.SetFrom(new DateTime(2024, 3, 4, 6, 0, 0));
            abs.SetTo(new DateTime(2024, 3, 5, 6, 0, 0));
            bool done;
            switch (kind)
            {
                case "static": done = gen.GenerateStaticReport(); break;
                case "fixed": done = gen.GenerateDynFixedReport(new Fixed { strPeriod = "last", iValue = 2, strType = "day" }); break;
                // From 1 day 6 hours back to 0 days 6 hours back, which the PDF shows as '1-6:0:0'
                // to '0-6:0:0'.
                case "relative": done = gen.GenerateDynRelativeReport(new Relative { iFromDays = 1, iFromHours = 6, iToHours = 6 }); break;
                case "absolute": done = gen.GenerateDynAbsoluteReport(abs); break;
                case "origtime": done = gen.GenerateReportOrigTime(new OriginalTimePeriod { iYear = 2024, iMonth = 3, iDay = 4, iHour = 12 }); break;
                // A web report gives a folder under WebDir, named after the report with an
                // underscore, instead of PDF and Excel files. So this case checks that folder and
                // returns before the file checks.
                case "web":
                    gen.reportName = "Operator Entry";
                    gen.instanceName = "";
                    Assert.True(gen.GenerateWebReport(), gen.RunResultMessage);
                    Assert.True(Directory.Exists(Path.Combine(rtm.WebDir, gen.RunResult.webPath)));
                    Assert.Equal("Operator_Entry", gen.RunResult.webPath);
                    return;
                // Every batch kind runs against Batch Quality with no instance, and only interval
                // asks for the specific id range DR-0501 to DR-0503.
                default:
                    gen.reportName = "Batch Quality";
                    gen.instanceName = "";
                    batch.bSpecificBatchId = kind == "interval";
                    done = gen.GenerateBatchReport(batch);
                    break;
            }
            Assert.True(done);
            Assert.Equal(gen.reportName, gen.RunResult.reportName);
            // The PDF name starts with the report name with underscores, then the instance if
            // there is one, e.g. "Daily_Production.Line_A." or "Batch_Quality.".
            Assert.StartsWith(gen.reportName.Replace(' ', '_') + (gen.instanceName == "" ? "." : ".Line_A."), gen.RunResult.pdfName);
            // The PDF is read as text and must contain the row's period string, which the web row
            // never reaches.
            Assert.Contains(period, File.ReadAllText(Path.Combine(rtm.ReportsDir, gen.RunResult.pdfName)));
            Assert.True(File.Exists(Path.Combine(rtm.ReportsDir, gen.RunResult.xlsName)));
        }

        [Fact]
        public void GenerateEndsWithFalseWhenTheServerKnowsNoSuchRequest()
        {
            Generate gen = new Generate { data = data, reportName = "No Such Report", instanceName = "" };
            // A report the server does not know makes generation return false rather than throw.
            Assert.False(gen.GenerateDynFixedReport(new Fixed { strPeriod = "last", iValue = 1, strType = "day" }));
        }

        [Fact]
        public void RtmClientGivesTheServersAnswer()
        {
            RtmClient cli = new RtmClient();
            // Runs on a task with a ten-second limit, so a poll that never ends fails the test
            // instead of blocking it.
            Task<bool> unknown = Task.Run(() => cli.GetReportGenStatus(Guid.NewGuid()));
            Assert.True(unknown.Wait(10000), "polling a request the server does not know ends");
            Assert.False(unknown.Result);
            Guid rqId;
            // A request accepted through PortalData then reports its status as true when polled by
            // a separate RtmClient.
            Assert.True(data.GenDynFixedReport("Daily Production", "Line A", "admin", "last 1 day", null, out rqId));
            Assert.True(cli.GetReportGenStatus(rqId));

            ArrayList values = new ArrayList { new SMveData { Name = "Lab.Moisture", DblVal = 12.5 } };
            Assert.True(cli.MveUpdateDb("Lab Entry", values));
            Assert.False(cli.MveUpdateDb("Lab Entry", new ArrayList { new SMveData { Name = "Lab.Colour", DblVal = 3 } }));
        }
    }
}
