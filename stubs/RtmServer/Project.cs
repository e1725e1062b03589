// Stand-in for the report server's runtime (RTM): the project it runs, read from the plain INI
// files of a project folder (see SampleProject/), and the report files in its reports folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Nordemex.Core.Data;
using Nordemex.Report;
using Nordemex.RemoteCommand;

namespace RtmServer
{
    /// <summary>One "[kind name]" section of an INI file with its "key = value" lines.</summary>
    class Section
    {
        public string Kind, Name;
        public List<KeyValuePair<string, string>> Lines = new List<KeyValuePair<string, string>>();

        public IEnumerable<string> All(string key)
        {
            return Lines.Where(l => l.Key == key).Select(l => l.Value);
        }

        public string Get(string key, string def = "")
        {
            return All(key).DefaultIfEmpty(def).First();
        }

        public static List<Section> Read(string path)
        {
            List<Section> list = new List<Section>();
            if (!File.Exists(path))
                return list;
            foreach (string raw in File.ReadAllLines(path))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                    continue;
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    string head = line.Substring(1, line.Length - 2).Trim();
                    int sp = head.IndexOf(' ');
                    list.Add(new Section { Kind = sp < 0 ? head : head.Substring(0, sp), Name = sp < 0 ? "" : head.Substring(sp + 1).Trim() });
                }
                else if (list.Count > 0 && line.Contains("="))
                {
                    int eq = line.IndexOf('=');
                    list[list.Count - 1].Lines.Add(new KeyValuePair<string, string>(line.Substring(0, eq).Trim(), line.Substring(eq + 1).Trim()));
                }
            }
            return list;
        }
    }

    class InstanceDef
    {
        public string Name, Description;
    }

    class ReportDef
    {
        public string Name, Description, Level;
        public FormatType Formats;
        public List<InstanceDef> Instances = new List<InstanceDef>();
        /// <summary>The whole section, for keys read by other parts (web elements).</summary>
        public Section Def;

        public InstanceDef Instance(string name)
        {
            return Instances.FirstOrDefault(i => i.Name == name);
        }
    }

    class UserDef
    {
        public string Name, Password, DefaultReport;
        public int Mask;
        public List<string> Reports = new List<string>();
        public List<string[]> Instances = new List<string[]>();
    }

    class BatchDef
    {
        public string Name, Golden;
        public List<BatchIdInfo> Ids = new List<BatchIdInfo>();
    }

    class Project
    {
        public string Dir, Name, ReportsDir, WebDir, LogLevel, PortalAlias, TimeDefDrgDefault;
        public bool WebEnabled, UmEnabled, MveEnabled;
        public List<string[]> Stations = new List<string[]>();
        public List<ReportDef> Reports = new List<ReportDef>();
        public List<UserDef> Users = new List<UserDef>();
        public List<BatchDef> Batches = new List<BatchDef>();
        public Dictionary<string, List<string>> DataSources = new Dictionary<string, List<string>>();
        public Dictionary<string, List<string>> MveSources = new Dictionary<string, List<string>>();

        /// <summary>The "unset" time the commands use (1970-02-01).</summary>
        public static readonly DateTime NoTime = new DateTime(1970, 2, 1);
        const string Stamp = "yyyyMMdd-HHmmss", StampMs = "yyyyMMdd-HHmmssfff";

        public static Project Load(string dir, string webDir)
        {
            Project p = new Project();
            p.Dir = Path.GetFullPath(dir);
            if (!File.Exists(Path.Combine(p.Dir, "project.ini")))
                throw new FileNotFoundException("no project.ini in " + p.Dir);
            foreach (Section s in Section.Read(Path.Combine(p.Dir, "project.ini")))
            {
                if (s.Kind == "project")
                {
                    p.Name = s.Name;
                    p.ReportsDir = Path.GetFullPath(Path.Combine(p.Dir, s.Get("reports", "Reports")));
                    p.WebDir = Path.GetFullPath(string.IsNullOrEmpty(webDir) ? Path.Combine(p.Dir, s.Get("web", "Web")) : webDir);
                    p.WebEnabled = s.Get("web_enabled") == "1";
                    p.UmEnabled = s.Get("um_enabled") == "1";
                    p.MveEnabled = s.Get("mve_enabled") == "1";
                    p.LogLevel = s.Get("log_level");
                    p.PortalAlias = s.Get("portal_alias");
                    p.TimeDefDrgDefault = s.Get("time_def_drg_default");
                }
                else if (s.Kind == "station")
                    p.Stations.Add(new[] { s.Name, s.Get("url") });
            }
            foreach (Section s in Section.Read(Path.Combine(p.Dir, "reports.ini")))
            {
                ReportDef r = new ReportDef { Name = s.Name, Description = s.Get("description"), Level = s.Get("folder").Trim('/'), Def = s };
                foreach (string f in s.Get("formats").ToUpperInvariant().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                    r.Formats |= f == "PDF" ? FormatType.Pdf : f == "XLS" ? FormatType.Excel : f == "WEB" ? FormatType.Web : 0;
                foreach (string i in s.All("instance"))
                    r.Instances.Add(new InstanceDef { Name = Part(i, 0), Description = Part(i, 1) });
                p.Reports.Add(r);
            }
            foreach (Section s in Section.Read(Path.Combine(p.Dir, "users.ini")))
            {
                UserDef u = new UserDef { Name = s.Name, Password = s.Get("password"), DefaultReport = s.Get("default_report") };
                foreach (string m in s.Get("mask").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                    u.Mask |= (int)Enum.Parse(typeof(ResultInfoUM.AccesMask), "ACCESS_" + m);
                u.Reports.AddRange(s.All("report"));
                u.Instances.AddRange(s.All("instance").Select(i => i.Split('/').Select(x => x.Trim()).ToArray()));
                p.Users.Add(u);
            }
            foreach (Section s in Section.Read(Path.Combine(p.Dir, "batches.ini")))
            {
                BatchDef b = new BatchDef { Name = s.Name, Golden = s.Get("golden") };
                foreach (string i in s.All("id"))
                    b.Ids.Add(new BatchIdInfo { Id = Part(i, 0), TimeStart = DateTime.Parse(Part(i, 1), CultureInfo.InvariantCulture), TimeEnd = DateTime.Parse(Part(i, 2), CultureInfo.InvariantCulture) });
                b.Ids.Sort((x, y) => x.TimeStart.CompareTo(y.TimeStart));
                p.Batches.Add(b);
            }
            foreach (Section s in Section.Read(Path.Combine(p.Dir, "datasources.ini")))
            {
                if (s.Kind == "datasource")
                    p.DataSources[s.Name] = s.All("item").ToList();
                else if (s.Kind == "mve")
                    p.MveSources[s.Name] = s.All("tag").ToList();
            }
            Directory.CreateDirectory(p.ReportsDir);
            Directory.CreateDirectory(p.WebDir);
            return p;
        }

        static string Part(string value, int i)
        {
            string[] parts = value.Split('|');
            return i < parts.Length ? parts[i].Trim() : "";
        }

        public ReportDef Report(string name)
        {
            return Reports.FirstOrDefault(r => r.Name == name);
        }

        public UserDef User(string name)
        {
            return Users.FirstOrDefault(u => u.Name == name);
        }

        public BatchDef Batch(string name)
        {
            return Batches.FirstOrDefault(b => b.Name == name);
        }

        public List<string> UserReports(UserDef u)
        {
            return Reports.Where(r => u.Reports.Contains("*") || u.Reports.Contains(r.Name)).Select(r => r.Name).ToList();
        }

        public List<string> UserInstances(UserDef u, ReportDef r)
        {
            if (!UserReports(u).Contains(r.Name))
                return new List<string>();
            List<string> listed = u.Instances.Where(i => i.Length == 2 && i[0] == r.Name).Select(i => i[1]).ToList();
            return listed.Count > 0 ? listed : r.Instances.Select(i => i.Name).ToList();
        }

        /// <summary>A name as it appears in file names: each run of other characters than letters
        /// and digits becomes "_".</summary>
        public static string Key(string name)
        {
            return Regex.Replace(name ?? "", "[^A-Za-z0-9]+", "_");
        }

        /// <summary>Files of a report (instance null: the report's own and all its instances'; ""
        /// the report's own), PDF and XLS of the same time paired, within [from, to], newest
        /// first.</summary>
        public List<ReportFileStruct> Files(ReportDef r, string instance, DateTime from, DateTime to)
        {
            Dictionary<string, ReportFileStruct> found = new Dictionary<string, ReportFileStruct>();
            foreach (string path in Directory.GetFiles(ReportsDir))
            {
                string file = Path.GetFileName(path), ext = Path.GetExtension(file).ToLowerInvariant();
                if (ext != ".pdf" && ext != ".xls")
                    continue;
                List<string> parts = Path.GetFileNameWithoutExtension(file).Split('.').ToList();
                DateTime time;
                if (parts.Count > 1 && DateTime.TryParseExact(parts[parts.Count - 1], new[] { Stamp, StampMs }, CultureInfo.InvariantCulture, DateTimeStyles.None, out time))
                    parts.RemoveAt(parts.Count - 1);
                else
                    time = File.GetLastWriteTime(path);
                if (parts.Count > 2 || parts[0] != Key(r.Name))
                    continue;
                InstanceDef inst = parts.Count == 2 ? r.Instances.FirstOrDefault(i => Key(i.Name) == parts[1]) : null;
                if ((parts.Count == 2 && inst == null) || (instance != null && instance != (inst == null ? "" : inst.Name)))
                    continue;
                if (time < from || time > to)
                    continue;
                string group = (inst == null ? "" : inst.Name) + "|" + time.Ticks;
                ReportFileStruct f;
                if (!found.TryGetValue(group, out f))
                    found[group] = f = new ReportFileStruct { m_strReportName = r.Name, m_strInstanceName = inst == null ? "" : inst.Name };
                if (ext == ".pdf")
                {
                    f.m_strPdfFile = file;
                    f.m_dtPdfTimestamp = time;
                }
                else
                {
                    f.m_strXlsFile = file;
                    f.m_dtXlsTimestamp = time;
                }
            }
            return found.Values.OrderByDescending(f => f.m_lastGenTime).ToList();
        }

        public DateTime LastGeneration(ReportDef r, string instance)
        {
            ReportFileStruct f = Files(r, instance, DateTime.MinValue, DateTime.MaxValue).FirstOrDefault();
            return f == null ? NoTime : f.m_lastGenTime;
        }

        /// <summary>Bare file name for a new file of the report, stamped with the time.</summary>
        public static string FileName(ReportDef r, string instance, DateTime time, string ext)
        {
            return Key(r.Name) + (string.IsNullOrEmpty(instance) ? "" : "." + Key(instance)) + "." + time.ToString(StampMs, CultureInfo.InvariantCulture) + ext;
        }
    }
}
