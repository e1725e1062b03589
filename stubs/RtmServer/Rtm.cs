// Stand-in for the report server's runtime (RTM): the commands, each decoded with the project's own
// Cmd class picked by its CmdType and answered from the project folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Nordemex;
using Nordemex.Core.Data;
using Nordemex.Core.License;
using Nordemex.RemoteCommand;

namespace RtmServer
{
    partial class Rtm
    {
        public Project Project;
        readonly string webDirArg;
        readonly object sync = new object();
        bool running = true;
        Guid session = Guid.NewGuid();

        public Rtm(string dir, string webDir)
        {
            webDirArg = webDir;
            Project = Project.Load(dir, webDir);
        }

        public static Cmd NewCmd(Cmd.CmdType type)
        {
            switch (type)
            {
                case Cmd.CmdType.Start: return new CmdStart();
                case Cmd.CmdType.Stop: return new CmdStop();
                case Cmd.CmdType.Reload: return new CmdReload();
                case Cmd.CmdType.GenTime: return new CmdGenTimeRep();
                case Cmd.CmdType.GenBatch: return new CmdGenBatchRep();
                case Cmd.CmdType.GetGenRqState: return new CmdGetGenRqState();
                case Cmd.CmdType.GenRep1: return new CmdGenRep();
                case Cmd.CmdType.InfoSys: return new CmdInfoSys();
                case Cmd.CmdType.InfoRep: return new CmdInfoRep();
                case Cmd.CmdType.InfoBatch: return new CmdInfoBatch();
                case Cmd.CmdType.InfoUM: return new CmdInfoUM();
                case Cmd.CmdType.InfoWeb: return new CmdInfoWeb();
                case Cmd.CmdType.InfoFile: return new CmdInfoFile();
                case Cmd.CmdType.InfoProj: return new CmdInfoProj();
                case Cmd.CmdType.InfoProjWeb: return new CmdInfoProjWeb();
                case Cmd.CmdType.InfoBatchIdList: return new CmdInfoBatchIdList();
                case Cmd.CmdType.MveInfo: return new CmdMveInfo();
                case Cmd.CmdType.MveData: return new CmdMveData();
                case Cmd.CmdType.InfoGetRepFile: return new CmdGetRepFile();
                case Cmd.CmdType.ItemList: return new CmdGetItemList();
                case Cmd.CmdType.WebRep: return new CmdWebRep();
                case Cmd.CmdType.WebRepRqState: return new CmdGetWebRepRqState();
                case Cmd.CmdType.GetRepObjVal: return new CmdGetRepObjVal();
                case Cmd.CmdType.GetRepObjValRqState: return new CmdGetRepObjValRqState();
                default: return null;
            }
        }

        /// <summary>Answers one command: returns the header rc; result is sent when it is 0.</summary>
        public int Execute(Cmd cmd, out ResultCmd result)
        {
            lock (sync)
            {
                result = null;
                switch (cmd.Type)
                {
                    case Cmd.CmdType.Start: return Start((CmdStart)cmd, out result);
                    case Cmd.CmdType.Stop: running = false; result = new ResultStop(); return 0;
                    case Cmd.CmdType.Reload: return Reload(out result);
                    case Cmd.CmdType.GenRep1:
                    case Cmd.CmdType.GenTime:
                    case Cmd.CmdType.GenBatch: result = Generate(cmd); return 0;
                    case Cmd.CmdType.GetGenRqState: result = GenState(((CmdGetGenRqState)cmd).RqId); return 0;
                    case Cmd.CmdType.InfoSys: result = SysInfo(); return 0;
                    case Cmd.CmdType.InfoRep: return InfoRep((CmdInfoRep)cmd, out result);
                    case Cmd.CmdType.InfoBatch: return InfoBatch((CmdInfoBatch)cmd, out result);
                    case Cmd.CmdType.InfoUM: result = InfoUM((CmdInfoUM)cmd); return 0;
                    case Cmd.CmdType.InfoWeb: result = InfoWeb(); return 0;
                    case Cmd.CmdType.InfoFile: result = FindFiles((CmdInfoFile)cmd); return 0;
                    case Cmd.CmdType.InfoProj: result = InfoProj(); return 0;
                    case Cmd.CmdType.InfoProjWeb: result = InfoProjWeb(); return 0;
                    case Cmd.CmdType.InfoBatchIdList: return BatchIds((CmdInfoBatchIdList)cmd, out result);
                    case Cmd.CmdType.MveInfo: return MveInfo((CmdMveInfo)cmd, out result);
                    case Cmd.CmdType.MveData: result = MveData((CmdMveData)cmd); return 0;
                    case Cmd.CmdType.InfoGetRepFile: return RepFile((CmdGetRepFile)cmd, out result);
                    case Cmd.CmdType.ItemList: result = ItemList((CmdGetItemList)cmd); return 0;
                    case Cmd.CmdType.WebRep: result = WebRep((CmdWebRep)cmd); return 0;
                    case Cmd.CmdType.WebRepRqState: result = WebRepState((CmdGetWebRepRqState)cmd); return 0;
                    case Cmd.CmdType.GetRepObjVal: result = RepObjVal((CmdGetRepObjVal)cmd); return 0;
                    case Cmd.CmdType.GetRepObjValRqState: result = RepObjValState((CmdGetRepObjValRqState)cmd); return 0;
                }
                return (int)Err.NotSupported;
            }
        }

        // ---- start, stop, reload, project state -------------------------------------------

        int Start(CmdStart cmd, out ResultCmd result)
        {
            result = null;
            string dir = cmd.GetParam();
            if (!string.IsNullOrEmpty(dir) && Path.GetFullPath(dir) != Project.Dir)
            {
                if (!File.Exists(Path.Combine(dir, "project.ini")))
                    return (int)Err.NotFound;
                Project = Project.Load(dir, webDirArg);
            }
            running = true;
            session = Guid.NewGuid();
            result = new ResultStart();
            return 0;
        }

        int Reload(out ResultCmd result)
        {
            Project = Project.Load(Project.Dir, webDirArg);
            running = true;
            result = new ResultReload();
            return 0;
        }

        ResultCmd InfoProj()
        {
            ResultCmdInfoProj r = new ResultCmdInfoProj();
            r.ProjectState = running ? CmdInfoProj.ProjectState.StateGL : CmdInfoProj.ProjectState.StateE;
            r.SessionId = session;
            r.BackupState = CmdInfoProj.BackupState.Active;
            return r;
        }

        ResultInfoSys SysInfo()
        {
            ResultInfoSys r = new ResultInfoSys();
            r.m_RtmState = new ResultInfoSys.SRtmState(Project.Name, Project.LogLevel, running, running);
            // No licence: nothing licensed, expired, no options.
            r.m_License = new ResultInfoSys.SLicense(0, 0, 0, 0, Project.NoTime, "", "", 0, "", "", Options.Empty);
            r.m_ProjectInfo = new ResultInfoSys.SProjectInfo(Project.Dir, "project.ini", Project.ReportsDir,
                Path.Combine(Project.Dir, "Logs"), "rtm.log", Project.WebDir, Path.Combine(Project.Dir, "Database"),
                Project.PortalAlias, Project.TimeDefDrgDefault);
            r.m_ProjectInfo.umEnabled = Project.UmEnabled ? 1 : 0;
            return r;
        }

        ResultCmd InfoProjWeb()
        {
            ResultCmdInfoProjWeb r = new ResultCmdInfoProjWeb();
            r.Rc = 0;
            r.WebEnabled = Project.WebEnabled;
            r.UmEnabled = Project.UmEnabled;
            r.MveEnabled = Project.MveEnabled;
            r.WebClientCount = 0; // no licence, no licensed web clients
            foreach (string[] s in Project.Stations)
                r.WebStnList.AddWebStation(new WebStationsList.WebStationStruct { m_strStnName = s[0], m_strStnUrl = s[1] });
            return r;
        }

        ResultCmd InfoWeb()
        {
            ResultInfoWeb r = new ResultInfoWeb();
            r.m_bWebEnabled = Project.WebEnabled;
            foreach (string[] s in Project.Stations)
                r.m_listWeb.AddWebStation(new WebStationsList.WebStationStruct { m_strStnName = s[0], m_strStnUrl = s[1] });
            return r;
        }

        // ---- reports, instances, files ----------------------------------------------------

        ReportInfoStruct Info(ReportDef r)
        {
            return new ReportInfoStruct
            {
                m_strNameReport = r.Name,
                m_strDescReport = r.Description,
                m_strReportLevel = r.Level,
                m_dtLastGenerationTime = Project.LastGeneration(r, null),
                m_dtNextGenerationTime = Project.NoTime,
                m_ulNumOfInstances = (ulong)r.Instances.Count,
                m_ReportFormat = r.Formats
            };
        }

        int InfoRep(CmdInfoRep cmd, out ResultCmd result)
        {
            ResultInfoRep r = new ResultInfoRep();
            result = r;
            if (cmd.m_iOperationType == CmdInfoRep.CommandTypes.ReportList)
            {
                foreach (ReportDef def in Project.Reports)
                    r.m_ReportInfoList.GetReportList().Add(Info(def));
                return 0;
            }
            ReportDef rep = Project.Report(cmd.m_strReportName);
            string inst = cmd.m_strInstanceName ?? "";
            if (rep == null || (inst != "" && rep.Instance(inst) == null))
                return (int)Err.NotFound;
            switch (cmd.m_iOperationType)
            {
                case CmdInfoRep.CommandTypes.InstanceList:
                    foreach (InstanceDef i in rep.Instances)
                        r.m_InstanceInfoList.AddInstance(new InstanceInfoList.InstanceInfoStruct { m_strInstanceName = i.Name, m_strInstanceDesc = i.Description, m_dtLastGenerationTime = Project.LastGeneration(rep, i.Name), m_dtNextGenerationTime = Project.NoTime });
                    return 0;
                case CmdInfoRep.CommandTypes.ReportFileList:
                    r.m_ReportFileList.m_ResultList.AddRange(Project.Files(rep, null, cmd.m_dtStartSearchTime, cmd.m_dtEndSearchTime));
                    return 0;
                case CmdInfoRep.CommandTypes.InstanceFileList:
                    r.m_ReportFileList.m_ResultList.AddRange(Project.Files(rep, inst, cmd.m_dtStartSearchTime, cmd.m_dtEndSearchTime));
                    return 0;
                case CmdInfoRep.CommandTypes.ReportStatus:
                    r.m_ReportInfoList.GetReportList().Add(Info(rep));
                    r.m_ReportFileList.m_ResultList.AddRange(Project.Files(rep, inst == "" ? null : inst, DateTime.MinValue, DateTime.MaxValue));
                    return 0;
            }
            return (int)Err.NotSupported;
        }

        /// <summary>Times at or before 1970-02-01 (unset) do not limit a search.</summary>
        static DateTime Limit(DateTime t, DateTime none)
        {
            return t <= Project.NoTime ? none : t;
        }

        ResultCmd FindFiles(CmdInfoFile cmd)
        {
            ResultInfoFile r = new ResultInfoFile();
            foreach (ReportDef rep in Project.Reports.Where(x => cmd.m_strReportName == "" || x.Name == cmd.m_strReportName))
                foreach (ReportFileStruct f in Project.Files(rep, cmd.m_strInstanceName == "" ? null : cmd.m_strInstanceName, Limit(cmd.m_dtStartTime, DateTime.MinValue), Limit(cmd.m_dtEndTime, DateTime.MaxValue)))
                {
                    string[] names = new[] { f.m_strPdfFile, f.m_strXlsFile }.Where(n => n != "").ToArray();
                    if (names.Any(n => n.IndexOf(cmd.m_strFileNameText, StringComparison.OrdinalIgnoreCase) >= 0)
                        && (cmd.m_strFileBodyText == "" || names.Any(n => File.ReadAllText(Path.Combine(Project.ReportsDir, n)).Contains(cmd.m_strFileBodyText))))
                        r.m_ReportFileList.AddFile(f);
                }
            return r;
        }

        int RepFile(CmdGetRepFile cmd, out ResultCmd result)
        {
            result = null;
            ReportDef rep = Project.Report(cmd.RepName);
            if (rep == null)
                return (int)Err.NotFound;
            bool xls = cmd.FileType == CmdGetRepFile.FileTypes.FileXLS;
            string name = Project.Files(rep, string.IsNullOrEmpty(cmd.InstName) ? null : cmd.InstName, DateTime.MinValue, DateTime.MaxValue)
                .Select(f => xls ? f.m_strXlsFile : f.m_strPdfFile != "" || cmd.FileType == CmdGetRepFile.FileTypes.FilePDF ? f.m_strPdfFile : f.m_strXlsFile)
                .FirstOrDefault(n => n != "");
            if (name == null)
                return (int)Err.NotFound;
            byte[] data = File.ReadAllBytes(Path.Combine(Project.ReportsDir, name));
            if (data.Length > 3 * 1024 * 1024 - 1024)
                return (int)Err.OutOfRange;
            result = new ResultCmdGetRepFile { Rc = 0, FileName = name, BufferSize = data.Length, Buffer = data };
            return 0;
        }

        // ---- users --------------------------------------------------------------------------

        ResultCmd InfoUM(CmdInfoUM cmd)
        {
            ResultInfoUM r = new ResultInfoUM();
            r.m_bUmEnabled = Project.UmEnabled;
            UserDef u = Project.User(cmd.m_strUserName);
            if (cmd.m_iOperationType == CmdInfoUM.CommandTypes.UmEnabled)
                return r;
            if (u == null)
            {
                r.m_iResult = (int)Err.NotFound;
                return r;
            }
            switch (cmd.m_iOperationType)
            {
                case CmdInfoUM.CommandTypes.LoginReq:
                    if (u.Password != cmd.m_strPassword)
                    {
                        r.m_iResult = (int)Err.AccessDenied;
                        break;
                    }
                    r.m_UserAccessMask = (ResultInfoUM.AccesMask)u.Mask;
                    r.UserDefaultReportName = u.DefaultReport;
                    break;
                // The report and instance lists are asked for without the password.
                case CmdInfoUM.CommandTypes.AuthRepList:
                    r.m_ResultList = Project.UserReports(u);
                    break;
                case CmdInfoUM.CommandTypes.AuthInstList:
                    ReportDef rep = Project.Report(cmd.m_strReportName);
                    if (rep == null)
                        r.m_iResult = (int)Err.NotFound;
                    else
                        r.m_ResultList = Project.UserInstances(u, rep);
                    break;
                default:
                    r.m_iResult = (int)Err.NotSupported;
                    break;
            }
            return r;
        }

        // ---- batches --------------------------------------------------------------------------

        int InfoBatch(CmdInfoBatch cmd, out ResultCmd result)
        {
            ResultInfoBatch r = new ResultInfoBatch();
            result = r;
            if (cmd.m_iOperationType == (int)CmdInfoBatch.CommandTypes.BatchDefList)
            {
                r.m_ResultList = Project.Batches.Select(b => b.Name).ToList();
                return 0;
            }
            BatchDef def = Project.Batch(cmd.m_strBatchDefName);
            if (cmd.m_iOperationType != (int)CmdInfoBatch.CommandTypes.BatchIdList)
                return (int)Err.NotSupported;
            if (def == null)
                return (int)Err.NotFound;
            r.m_ResultList = BatchesIn(def, cmd.m_dtStartSearchTime, cmd.m_dtEndSearchTime).Select(b => b.Id).ToList();
            return 0;
        }

        static IEnumerable<BatchIdInfo> BatchesIn(BatchDef def, DateTime from, DateTime to)
        {
            from = Limit(from, DateTime.MinValue);
            to = Limit(to, DateTime.MaxValue);
            return def.Ids.Where(b => b.TimeEnd >= from && b.TimeStart <= to);
        }

        int BatchIds(CmdInfoBatchIdList cmd, out ResultCmd result)
        {
            ResultCmdInfoBatchIdList r = new ResultCmdInfoBatchIdList();
            result = r;
            BatchDef def = Project.Batch(cmd.BatchDefName);
            if (def == null)
                return (int)Err.NotFound;
            r.Rc = Err.Ok;
            r.IdList = BatchesIn(def, cmd.TimeStart, cmd.TimeEnd).ToList();
            return 0;
        }

        // ---- data sources and manual value entry ---------------------------------------------

        ResultCmd ItemList(CmdGetItemList cmd)
        {
            ResultCmdGetItemList r = new ResultCmdGetItemList();
            List<string> items;
            if (!Project.DataSources.TryGetValue(cmd.DsName ?? "", out items))
            {
                r.Rc = Err.NotFound;
                return r;
            }
            r.Rc = Err.Ok;
            string prefix = string.IsNullOrEmpty(cmd.Address) ? "" : cmd.Address + ".";
            foreach (string item in items.Where(i => i.StartsWith(prefix)))
            {
                string rest = item.Substring(prefix.Length);
                int dot = rest.IndexOf('.');
                if (cmd.FlatBrowse || dot < 0)
                    r.itemList.Add(new BrowseItem { Name = cmd.FlatBrowse ? item : rest, Address = item, HType = BrowseItem.HierarchyType.Item });
                else if (!r.itemList.Any(b => b.Name == rest.Substring(0, dot)))
                    r.itemList.Add(new BrowseItem { Name = rest.Substring(0, dot), Address = prefix + rest.Substring(0, dot), HType = BrowseItem.HierarchyType.Branch });
            }
            return r;
        }

        int MveInfo(CmdMveInfo cmd, out ResultCmd result)
        {
            ResultMveInfo r = new ResultMveInfo();
            result = r;
            r.m_bMveEnabled = Project.MveEnabled;
            List<string> tags;
            if (cmd.m_iOperationType == (int)CmdMveInfo.CommandTypes.MveSrcList)
                r.m_ResultList = Project.MveSources.Keys.ToList();
            else if (cmd.m_iOperationType == (int)CmdMveInfo.CommandTypes.MveTagList)
            {
                if (!Project.MveSources.TryGetValue(cmd.m_strSrcName, out tags))
                    return (int)Err.NotFound;
                r.m_ResultList = tags.ToList();
            }
            return 0;
        }

        ResultCmd MveData(CmdMveData cmd)
        {
            // The values are checked against the source's tags and not kept.
            ResultMveData r = new ResultMveData();
            List<string> tags;
            if (!Project.MveEnabled || !Project.MveSources.TryGetValue(cmd.m_strSrcName, out tags))
                r.m_iResult = (int)Err.NotFound;
            else if (cmd.m_MveValuesList.GetValuesList().Any(v => !tags.Contains(v.m_strTagName)))
                r.m_iResult = (int)Err.BadParam;
            return r;
        }
    }
}
