// Stand-in for the report server's runtime (RTM) and its report generator, which the clients reach
// through CommLib on host:10777 and host:10779. The real RTM is the maker's host program and cannot
// be had; this console program answers the commands the clients send from a sample project folder
// (plain INI files and a reports folder), holds no licence and always refuses it.
//
// Usage: mono RtmServer.exe [projectFolder] [rtmPort] [generatorPort] [webFolder]
// Listens on 127.0.0.1 only. Defaults: the SampleProject folder beside the exe (or in the source
// tree), 10777, 10779, the project's web folder.
using System;
using System.IO;
using System.Threading;

namespace RtmServer
{
    static class Program
    {
        static int Main(string[] args)
        {
            string dir = args.Length > 0 && args[0].Length > 0 ? args[0] : DefaultProject();
            int port = args.Length > 1 ? int.Parse(args[1]) : 10777;
            int genPort = args.Length > 2 ? int.Parse(args[2]) : 10779;
            string webDir = args.Length > 3 ? args[3] : null;

            Rtm rtm = new Rtm(dir, webDir);
            new Listener(rtm, port, false).Start();
            new Listener(rtm, genPort, true).Start();
            Console.WriteLine("RTM stand-in: project '{0}' from {1}", rtm.Project.Name, rtm.Project.Dir);
            Console.WriteLine("reports folder {0}, web folder {1}", rtm.Project.ReportsDir, rtm.Project.WebDir);
            Console.WriteLine("listening on 127.0.0.1:{0} (RTM) and 127.0.0.1:{1} (generator)", port, genPort);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }

        static string DefaultProject()
        {
            string exeDir = AppDomain.CurrentDomain.BaseDirectory;
            string beside = Path.Combine(exeDir, "SampleProject");
            if (Directory.Exists(beside))
                return beside;
            // bin/<Configuration>/net48 below the project folder
            return Path.GetFullPath(Path.Combine(exeDir, "..", "..", "..", "SampleProject"));
        }
    }
}
