// Serves a built ASP.NET site for tests: a temp copy of the site folder (plus one extra page of the
// test's own) run by fastcgi-mono-server4 behind nginx on free loopback ports, with DefaultRtmServerAddress
// pointed at an RTM stand-in and files/ served from the stand-in's reports folder. A stand-in given
// before its Start is started here with the served copy as its web folder. Link it with RtmStandIn.cs.
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace Nordemex.Tests
{
    public sealed class WebSite : IDisposable
    {
        public string BaseUrl { get; private set; }
        /// <summary>The served copy of the site.</summary>
        public string Dir { get; private set; }

        readonly string root;
        readonly StringBuilder log = new StringBuilder();
        Process fastcgi, nginx;

        /// <param name="firstPage">Path below BaseUrl requested until the site answers (defaults to the extra page).</param>
        /// <param name="odbcIni">ODBCINI for the server (unixODBC's data sources, see scripts/lexicon-odbc.sh); null gives it none.</param>
        public WebSite(string siteDir, RtmStandIn rtm, string pageName = null, string pageContent = null, string firstPage = null, string odbcIni = null)
        {
            root = Path.Combine(Path.GetTempPath(), "website-" + Guid.NewGuid().ToString("N"));
            Dir = Path.Combine(root, "site");
            RtmStandIn.Copy(siteDir, Dir);
            if (rtm.Port == 0) // not started yet: it writes its web reports into the served copy
            {
                rtm.WebDir = Dir;
                rtm.Start();
            }
            if (pageName != null)
                File.WriteAllText(Path.Combine(Dir, pageName), pageContent);
            string config = Path.Combine(Dir, "Web.config");
            File.WriteAllText(config, Regex.Replace(File.ReadAllText(config),
                "(key=\"DefaultRtmServerAddress\"\\s+value=\")[^\"]*", "${1}" + rtm.Address));

            int httpPort = RtmStandIn.FreePort(), fcgiPort = RtmStandIn.FreePort();
            Directory.CreateDirectory(Path.Combine(root, "tmp"));
            File.WriteAllText(Path.Combine(root, "nginx.conf"), string.Format(@"
daemon off; master_process off; worker_processes 1; pid {0}/nginx.pid; error_log {0}/error.log;
events {{ worker_connections 64; }}
http {{
  include /etc/nginx/mime.types; access_log off;
  client_body_temp_path {0}/tmp/b; fastcgi_temp_path {0}/tmp/f; proxy_temp_path {0}/tmp/p;
  uwsgi_temp_path {0}/tmp/u; scgi_temp_path {0}/tmp/s;
  server {{
    listen 127.0.0.1:{1}; root {2}; index Default.aspx;
    location ~ /(bin|obj)(/|$) {{ return 404; }}
    location /files/ {{ alias {3}/; }}
    location / {{
      fastcgi_split_path_info ^(.+?\.(?:svc|asmx|aspx|ashx|axd))(/.*)$;
      include /etc/nginx/fastcgi_params;
      fastcgi_param SCRIPT_FILENAME $document_root$fastcgi_script_name;
      fastcgi_param PATH_INFO $fastcgi_path_info;
      fastcgi_pass 127.0.0.1:{4};
    }}
  }}
}}", root, httpPort, Dir, rtm.ReportsDir.TrimEnd('/'), fcgiPort));

            fastcgi = Start("fastcgi-mono-server4", "--applications=/:" + Dir + " --socket=tcp:127.0.0.1:" + fcgiPort, odbcIni ?? Path.Combine(root, "odbc.ini"));
            nginx = Start("nginx", "-p " + root + " -c " + root + "/nginx.conf");
            BaseUrl = "http://127.0.0.1:" + httpPort + "/";
            WaitForPage(firstPage ?? pageName ?? "");
        }

        void WaitForPage(string path)
        {
            DateTime end = DateTime.Now.AddSeconds(120);
            while (true)
            {
                try
                {
                    var rq = (HttpWebRequest)WebRequest.Create(BaseUrl + path);
                    rq.Timeout = 60000;
                    rq.AllowAutoRedirect = false;
                    using (rq.GetResponse()) return;
                }
                catch (WebException e)
                {
                    var rs = e.Response as HttpWebResponse;
                    if (rs != null && (int)rs.StatusCode < 500) return;
                    if (DateTime.Now > end || fastcgi.HasExited || nginx.HasExited)
                    {
                        Dispose();
                        throw new InvalidOperationException("site did not start: " + e.Message + "\n" + log);
                    }
                    Thread.Sleep(500);
                }
            }
        }

        Process Start(string file, string args, string odbcIni = null)
        {
            var p = new Process { StartInfo = new ProcessStartInfo(file, args)
                { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true } };
            if (odbcIni != null)
                p.StartInfo.EnvironmentVariables["ODBCINI"] = odbcIni;
            p.OutputDataReceived += (s, e) => { lock (log) log.AppendLine(e.Data); };
            p.ErrorDataReceived += (s, e) => { lock (log) log.AppendLine(e.Data); };
            p.Start();
            p.BeginOutputReadLine();
            p.BeginErrorReadLine();
            return p;
        }

        public void Dispose()
        {
            foreach (Process p in new[] { nginx, fastcgi })
            {
                try { if (p != null && !p.HasExited) { p.Kill(); p.WaitForExit(5000); } } catch (InvalidOperationException) { }
            }
            try { Directory.Delete(root, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
        }
    }

    /// <summary>
    /// A class fixture: the RTM stand-in and a site served against it with one test page (AdmitPage) that
    /// admits its caller's session the way the site admits a licensed one (the stand-in licenses no web
    /// client), and with the lexicon data source that scripts/lexicon-odbc.sh builds if asked.
    /// </summary>
    public abstract class AdmittedSite : IDisposable
    {
        public const string AdmitPage = "admit-test.aspx";
        public readonly RtmStandIn Rtm;
        public readonly WebSite Site;
        readonly string odbcDir;

        /// <param name="start">Prepares and starts the stand-in before the site; null: the site starts it with the served copy as its web folder.</param>
        protected AdmittedSite(string siteDir, string admitPage, Action<RtmStandIn> start, bool lexicon = false)
        {
            if (lexicon)
            {
                odbcDir = Path.Combine(Path.GetTempPath(), "lexicon-" + Guid.NewGuid().ToString("N"));
                Run("bash", "\"" + Path.Combine(RtmStandIn.RepoRoot(), "scripts", "lexicon-odbc.sh") + "\" \"" + odbcDir + "\"");
            }
            Rtm = new RtmStandIn(null, false);
            try
            {
                if (start != null)
                    start(Rtm);
                Site = new WebSite(siteDir, Rtm, AdmitPage, admitPage, odbcIni: lexicon ? Path.Combine(odbcDir, "odbc.ini") : null);
            }
            catch
            {
                Rtm.Dispose();
                throw;
            }
        }

        /// <summary>The built site folder dir (below the repository root) that holds the given file.</summary>
        protected static string Built(string dir, string file)
        {
            return Path.Combine(RtmStandIn.RepoRoot(Path.Combine(dir, file)), dir);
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
            if (odbcDir != null)
                try { Directory.Delete(odbcDir, true); } catch (IOException) { }
        }
    }
}
