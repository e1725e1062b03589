// Stand-in for the report server's web-app generator: a web report request (generate or reset)
// gets a request id; its state polls answer in progress, then complete with the report's folder
// under the web folder as WebPath. The folder is only created here; its page comes from the
// web-app template (see the AppTemplate issue).
using System;
using System.Collections.Generic;
using System.IO;
using Nordemex;
using Nordemex.Core.Generation;
using Nordemex.Report;
using Nordemex.RemoteCommand;

namespace RtmServer
{
    class WebRequest
    {
        public CmdWebRep Cmd;
        public ReportDef Report;
        public int Polls;
        public string Folder = "";
    }

    partial class Rtm
    {
        readonly Dictionary<Guid, WebRequest> webRequests = new Dictionary<Guid, WebRequest>();

        ResultCmd WebRep(CmdWebRep cmd)
        {
            ResultCmdWebRep r = new ResultCmdWebRep();
            ReportDef def = Project.Report(cmd.ReportName);
            if (def == null || (cmd.InstanceName != "" && def.Instance(cmd.InstanceName) == null))
                r.Rc = Err.NotFound;
            else if ((def.Formats & FormatType.Web) == 0)
                r.Rc = Err.NotSupported;
            else if (cmd.OpType == CmdWebRep.OperationType.GenRep || cmd.OpType == CmdWebRep.OperationType.Reset)
            {
                r.Rc = Err.Ok;
                r.RqId = Guid.NewGuid();
                webRequests[r.RqId] = new WebRequest { Cmd = cmd, Report = def };
            }
            else // submit data, validate, submit correction: accepted
                r.Rc = Err.Ok;
            return r;
        }

        ResultCmd WebRepState(CmdGetWebRepRqState cmd)
        {
            ResultCmdGetWebRepRqState r = new ResultCmdGetWebRepRqState();
            WebRequest w;
            if (!webRequests.TryGetValue(cmd.RqId, out w))
            {
                r.RqState = RequestState.Invalid;
                r.Rc = Err.NotFound;
                return r;
            }
            r.Rc = Err.Ok;
            if (w.Polls++ == 0)
            {
                r.RqState = RequestState.InProgress;
                return r;
            }
            if (w.Folder == "")
                w.Folder = WebFolder(w);
            r.RqState = RequestState.Complete;
            r.WebPath = w.Folder;
            return r;
        }

        /// <summary>The folder of the web report's page: web folder / report name.</summary>
        string WebFolder(WebRequest w)
        {
            string folder = Path.Combine(Project.WebDir, Project.Key(w.Report.Name));
            Directory.CreateDirectory(folder);
            return folder;
        }
    }
}
