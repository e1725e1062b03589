// Example of the RtmCli Api facade: system info, the report list, a generation polled to its end,
// and the newest file of the report fetched from the generator port (host port 10779).
// Usage: mono RtmCliExample.exe [host:port] [report] [instance]
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Nordemex.Core.Data;
using Nordemex.Core.Generation;
using Nordemex.RemoteCommand;
using Nordemex.Report;
using Nordemex.RtmCli;

static class Program
{
    static int Main(string[] args)
    {
        string host = args.Length > 0 ? args[0] : "127.0.0.1:10777";
        string report = args.Length > 1 ? args[1] : "Daily Production";
        string instance = args.Length > 2 ? args[2] : "Line A";

        ResultInfoSys info = new ResultInfoSys();
        // Any nonzero code is taken to mean no runtime at that host. The example exits with 1 and
        // sends nothing more.
        int rc = Api.GetRtmSysInfo(host, ref info);
        if (rc != 0)
        {
            Console.WriteLine("No RTM at {0} (code {1}).", host, rc);
            return 1;
        }
        Console.WriteLine("Project '{0}', generator running: {1}, licensed web clients: {2}",
            info.m_RtmState.m_strProjectName, info.m_RtmState.m_bGeneratorState, info.m_License.ulWebClients);

        List<ReportInfoStruct> reports = new List<ReportInfoStruct>();
        Api.ReportList(host, ref reports);
        foreach (ReportInfoStruct r in reports)
            Console.WriteLine("  /{0}: {1} - {2} [{3}], {4} instance(s)", r.m_strReportLevel, r.m_strNameReport, r.m_strDescReport, r.m_ReportFormat, r.m_ulNumOfInstances);

        Guid rqId = Guid.Empty;
        // rqId stays Guid.Empty unless the request is accepted. TargetType.Unset and a null item
        // list leave target and data items to the server's defaults.
        rc = Api.GenerateStaticReport(host, report, instance, "example", new DateTime(1970, 2, 1), FormatType.Pdf, TargetType.Unset, null, ref rqId);
        Console.WriteLine("Generation of {0}/{1}: code {2}, request {3}", report, instance, rc, rqId);
        int genRc = 0;
        RequestState state = RequestState.Invalid;
        ReportFileStruct files = new ReportFileStruct();
        // Polls at most 60 times, 250 ms apart, so about 15 seconds, and stops early on Complete.
        // No polling happens when the request failed, and genRc and files then keep their initial
        // values.
        for (int i = 0; rc == 0 && i < 60 && state != RequestState.Complete; i++)
        {
            Thread.Sleep(250);
            Api.GetGenerationRequestStateEx(host, rqId, ref genRc, ref state, ref files);
            Console.WriteLine("  state {0}", state);
        }
        Console.WriteLine("Done: code {0}, PDF '{1}', XLS '{2}'", genRc, files.m_strPdfFile, files.m_strXlsFile);

        string path = "";
        // Saves the newest PDF of the report instance under a temp subfolder, and path receives
        // the saved file name. This call's code becomes the process exit code.
        rc = Api.GetRepFile(host, CmdGetRepFile.FileTypes.FilePDF, report, instance, Path.Combine(Path.GetTempPath(), "RtmCliExample"), ref path);
        Console.WriteLine("Newest PDF: code {0}, saved as {1}", rc, path);
        return rc;
    }
}
