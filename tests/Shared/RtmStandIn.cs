// Starts the RTM stand-in (stubs/RtmServer) for a test: a copy of its sample project in a new temp
// folder, two free loopback ports, "mono RtmServer.exe", stopped on Dispose.
// Link it with <Compile Include="../Shared/RtmStandIn.cs" /> and build the server first with
// <ProjectReference Include="../../stubs/RtmServer/RtmServer.csproj" ReferenceOutputAssembly="false" />.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Nordemex.Tests
{
    public sealed class RtmStandIn : IDisposable
    {
        Process process;

        public string ProjectDir { get; private set; }
        public string ReportsDir { get { return Path.Combine(ProjectDir, "Reports"); } }
        /// <summary>Where web reports go; set it before Start (default: the project's Web).</summary>
        public string WebDir { get; set; }
        public int Port { get; private set; }
        /// <summary>Set it before Start for a fixed port (0: a free one).</summary>
        public int GeneratorPort { get; set; }
        /// <summary>"127.0.0.1:port" of the RTM.</summary>
        public string Address { get { return "127.0.0.1:" + Port; } }

        public RtmStandIn() : this(null, true) { }

        /// <summary>Internal so that xunit sees one public constructor for class fixtures.</summary>
        internal RtmStandIn(string webDir, bool start = true)
        {
            string root = RepoRoot();
            ProjectDir = Path.Combine(Path.GetTempPath(), "rtm-" + Guid.NewGuid().ToString("N"));
            Copy(Path.Combine(root, "stubs", "RtmServer", "SampleProject"), ProjectDir);
            WebDir = webDir ?? Path.Combine(ProjectDir, "Web");
            if (start)
                Start();
        }

        public void Start()
        {
            string exe = Directory.GetFiles(Path.Combine(RepoRoot(), "stubs", "RtmServer", "bin"), "RtmServer.exe", SearchOption.AllDirectories)
                .OrderByDescending(File.GetLastWriteTimeUtc).First();
            do Port = FreePort(); while (Port == GeneratorPort);
            if (GeneratorPort == 0)
                do GeneratorPort = FreePort(); while (GeneratorPort == Port);
            ProcessStartInfo psi = new ProcessStartInfo(File.Exists("/usr/bin/mono") ? "/usr/bin/mono" : "mono",
                string.Format("\"{0}\" \"{1}\" {2} {3} \"{4}\"", exe, ProjectDir, Port, GeneratorPort, WebDir))
            { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            process = Process.Start(psi);
            process.OutputDataReceived += (s, e) => { };
            process.ErrorDataReceived += (s, e) => { };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            for (DateTime end = DateTime.Now.AddSeconds(30); ; Thread.Sleep(100))
            {
                if (process.HasExited || DateTime.Now > end)
                    throw new InvalidOperationException("RTM stand-in did not start: " + exe);
                try
                {
                    using (TcpClient a = new TcpClient(), b = new TcpClient())
                    {
                        a.Connect(IPAddress.Loopback, Port);
                        b.Connect(IPAddress.Loopback, GeneratorPort);
                        break;
                    }
                }
                catch (SocketException) { }
            }
        }

        public void Dispose()
        {
            if (process != null && !process.HasExited)
            {
                process.Kill();
                process.WaitForExit(5000);
            }
            try { Directory.Delete(ProjectDir, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
        }

        internal static int FreePort()
        {
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        /// <summary>The nearest folder above the test's bin that holds the given file or folder.</summary>
        internal static string RepoRoot(string holding = "stubs/RtmServer")
        {
            for (DirectoryInfo d = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); d != null; d = d.Parent)
                if (Directory.Exists(Path.Combine(d.FullName, holding)) || File.Exists(Path.Combine(d.FullName, holding)))
                    return d.FullName;
            throw new DirectoryNotFoundException(holding + " above " + AppDomain.CurrentDomain.BaseDirectory);
        }

        /// <summary>Copies a folder without its obj folders.</summary>
        internal static void Copy(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string f in Directory.GetFiles(from))
                File.Copy(f, Path.Combine(to, Path.GetFileName(f)));
            foreach (string d in Directory.GetDirectories(from))
                if (Path.GetFileName(d) != "obj")
                    Copy(d, Path.Combine(to, Path.GetFileName(d)));
        }
    }

    /// <summary>The stand-in with a Dryer batch still running, so that "last" and "current" differ,
    /// and DR-0501 as Dryer's golden batch.</summary>
    public sealed class RunningBatchRtm : IDisposable
    {
        public readonly RtmStandIn Rtm = new RtmStandIn(null, false);

        public RunningBatchRtm()
        {
            File.AppendAllText(Path.Combine(Rtm.ProjectDir, "batches.ini"), "id = DR-0503 | 2024-03-06 07:00:00 | 2099-12-31 00:00:00\ngolden = DR-0501\n");
            Rtm.Start();
        }

        public void Dispose() { Rtm.Dispose(); }
    }
}
