// Stand-in for the report server's web-app generator and the web form side of the RTM: a web
// report request (generate or reset) gets a request id; its state polls answer in progress, then
// complete with the report's folder under the web folder as WebPath, written from the web-app
// template (AppTemplate, copied beside the exe by the build) with one Ctl<uuid> control per web
// element of the report (reports.ini "element" lines). Submit data, submit correction and validate
// are checked against the elements' rules; object values and their state answer the lists' values.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security;
using System.Text;
using Nordemex;
using Nordemex.Core.Data;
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

    /// <summary>One "element = uuid | control | text | options" line of a report.</summary>
    class WebElementDef
    {
        public Guid Id;
        public string Control, Text;
        public Dictionary<string, string> Options = new Dictionary<string, string>();

        public string Ctl { get { return "Ctl" + Id.ToString().Replace("-", "_"); } }

        public string Opt(string key)
        {
            string v;
            return Options.TryGetValue(key, out v) ? v : "";
        }

        public List<string> List(string key)
        {
            return Opt(key).Split(',').Select(s => s.Trim()).Where(s => s != "").ToList();
        }

        public static List<WebElementDef> Of(ReportDef r)
        {
            List<WebElementDef> list = new List<WebElementDef>();
            foreach (string line in r.Def.All("element"))
            {
                string[] p = line.Split('|').Select(s => s.Trim()).ToArray();
                WebElementDef e = new WebElementDef { Id = new Guid(p[0]), Control = p[1], Text = p.Length > 2 ? p[2] : "" };
                foreach (string o in (p.Length > 3 ? p[3] : "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    int eq = o.IndexOf('=');
                    e.Options[(eq < 0 ? o : o.Substring(0, eq)).Trim()] = eq < 0 ? "" : o.Substring(eq + 1).Trim();
                }
                list.Add(e);
            }
            return list;
        }
    }

    partial class Rtm
    {
        readonly Dictionary<Guid, WebRequest> webRequests = new Dictionary<Guid, WebRequest>();
        readonly Dictionary<Guid, WebElementList> objRequests = new Dictionary<Guid, WebElementList>();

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
            else if (cmd.OpType == CmdWebRep.OperationType.SubmitData || cmd.OpType == CmdWebRep.OperationType.ValidateData)
                r.Rc = Check(def, cmd.WebElements.GetElementList());
            else if (cmd.OpType == CmdWebRep.OperationType.SubmitCorrection)
                // a correction names the transfer it corrects (submit data sends -1, validate 0)
                r.Rc = cmd.TransferId < 1 ? Err.NotFound : Check(def, cmd.WebElements.GetElementList());
            else
                r.Rc = Err.NotSupported;
            return r;
        }

        /// <summary>The elements of the report's that have a range rule must meet it.</summary>
        static Err Check(ReportDef def, List<WebElement> elements)
        {
            List<WebElementDef> defs = WebElementDef.Of(def);
            foreach (WebElement el in elements)
            {
                WebElementDef d = defs.FirstOrDefault(x => x.Id == el.id);
                string[] range = d == null ? new string[0] : d.Opt("range").Split(new[] { ".." }, StringSplitOptions.None);
                double v;
                if (range.Length != 2)
                    continue;
                if (!double.TryParse(el.Value.StrVal, NumberStyles.Float, CultureInfo.InvariantCulture, out v))
                    return Err.BadType;
                if (v < double.Parse(range[0], CultureInfo.InvariantCulture) || v > double.Parse(range[1], CultureInfo.InvariantCulture))
                    return Err.OutOfRange;
            }
            return Err.Ok;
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

        /// <summary>Object values: the report's lists with values, of those the page sent.</summary>
        ResultCmd RepObjVal(CmdGetRepObjVal cmd)
        {
            ResultCmdGetRepObjVal r = new ResultCmdGetRepObjVal();
            ReportDef def = Project.Report(cmd.ReportName);
            if (def == null)
            {
                r.Rc = Err.NotFound;
                return r;
            }
            WebElementList answer = new WebElementList();
            foreach (WebElementDef d in WebElementDef.Of(def).Where(d => d.Opt("values") != ""))
            {
                WebElement sent = cmd.WebElements.GetElementList().FirstOrDefault(e => e.id == d.Id);
                if (sent == null)
                    continue;
                WebElement el = new WebElement { id = d.Id, Name = sent.Name, Tag = sent.Tag, Qt = Quality.Good, Time = DateTime.Now };
                el.Value.ValueType = Nordemex.Core.Data.ValueType.Array;
                el.Value.ToArray().AddRange(d.List("values").Select(v => new NetValue(v)));
                answer.AddElement(el);
            }
            r.Rc = Err.Ok;
            r.RqId = Guid.NewGuid();
            objRequests[r.RqId] = answer;
            return r;
        }

        ResultCmd RepObjValState(CmdGetRepObjValRqState cmd)
        {
            ResultCmdGetRepObjValRqState r = new ResultCmdGetRepObjValRqState();
            if (!objRequests.TryGetValue(cmd.RqId, out r.WebElements))
            {
                r.WebElements = new WebElementList();
                r.RqState = RequestState.Invalid;
                r.Rc = Err.NotFound;
                return r;
            }
            r.RqState = RequestState.Complete;
            r.Rc = Err.Ok;
            return r;
        }

        /// <summary>The folder of the web report's page: web folder / report name, with the page
        /// written from the template; a refresh keeps the values the request carries, a reset
        /// starts again from the report's.</summary>
        string WebFolder(WebRequest w)
        {
            string folder = Path.Combine(Project.WebDir, Project.Key(w.Report.Name));
            Directory.CreateDirectory(folder);
            string template = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AppTemplate");
            File.Copy(Path.Combine(template, "FileUploadCtl.ascx"), Path.Combine(folder, "FileUploadCtl.ascx"), true);
            List<WebElement> sent = w.Cmd.OpType == CmdWebRep.OperationType.Reset ? new List<WebElement>() : w.Cmd.WebElements.GetElementList();
            string page = Page(File.ReadAllLines(Path.Combine(template, "Default.aspx")), w.Report, sent);
            string path = Path.Combine(folder, "Default.aspx");
            if (!File.Exists(path) || File.ReadAllText(path) != page)
                File.WriteAllText(path, page);
            return folder;
        }

        static string Attr(string value)
        {
            return SecurityElement.Escape(value);
        }

        static string Literal(string value)
        {
            return "\"" + value.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
        }

        /// <summary>The template with the server script after its first line and the controls in
        /// place of its two element comments.</summary>
        string Page(string[] template, ReportDef r, List<WebElement> sent)
        {
            List<WebElementDef> defs = WebElementDef.Of(r);
            StringBuilder script = new StringBuilder();
            StringBuilder controls = new StringBuilder(), uploads = new StringBuilder();
            script.AppendLine("<script runat=\"server\">");
            script.AppendLine("    protected void Page_Init(object sender, EventArgs e)");
            script.AppendLine("    {");
            script.AppendLine("        DRReportName = " + Literal(r.Name) + ";");
            foreach (WebElementDef d in defs.Where(d => d.Opt("browse") != ""))
            {
                string[] b = d.Opt("browse").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                script.AppendLine(string.Format("        RegisterSourceCallback(\"Ctl{0}\", \"{1}\", {2}, {3});", new Guid(b[0]).ToString().Replace("-", "_"), d.Ctl, Literal(b[1]), Literal(b.Length > 2 ? b[2] : "")));
            }
            script.AppendLine("    }");
            foreach (WebElementDef d in defs)
            {
                string id = Attr(d.Ctl), tag = d.Opt("tag") == "" ? "" : " Tag=\"" + Attr(d.Opt("tag")) + "\"";
                string[] on = d.Opt("on").Split(new[] { ' ' }, 2);
                string arg = on.Length > 1 ? on[1].Trim() : "", call = null;
                WebElement value = sent.FirstOrDefault(e => e.id == d.Id);
                switch (on[0])
                {
                    case "submit": call = string.Format("PerformSubmitData(\"{0}\")", d.Id); break;
                    case "correct": call = string.Format("PerformSubmitCorrection(\"{0}\", {1})", d.Id, Literal(arg)); break;
                    case "validate": call = string.Format("PerformValidation(\"{0}\", {1})", d.Id, Literal(arg)); break;
                    case "update": call = string.Format("PerformUpdateObjects(\"{0}\")", d.Id); break;
                    case "pdf":
                    case "excel":
                    case "web": call = string.Format("PerformGenReport(\"{0}\", {1}, \"\", \"{2}\")", d.Id, Literal(arg), on[0]); break;
                    case "login": call = string.Format("PerformLogin(\"{0}\")", d.Id); break;
                    case "logout": call = string.Format("PerformLogout(\"{0}\")", d.Id); break;
                }
                string handler = d.Ctl + (d.Control == "Upload" ? "_FileUploaded" : "_Click");
                if (d.Control == "Upload")
                    call = string.Format("PerformFileUpload(\"{0}\", {1})", d.Id, d.Ctl);
                if (call != null)
                {
                    script.AppendLine("    protected void " + handler + "(object sender, EventArgs e)");
                    script.AppendLine("    {");
                    script.AppendLine("        " + call + ";");
                    script.AppendLine("    }");
                }
                switch (d.Control)
                {
                    case "Upload":
                        string upload = Path.Combine(Project.Dir, d.Opt("folder"));
                        Directory.CreateDirectory(upload);
                        uploads.AppendLine(string.Format("        <div><dr:FileUploadCtl ID=\"{0}\" runat=\"server\" UploadPath=\"{1}\" ButtonCaption=\"{2}\" OnFileUploaded=\"{3}\" /></div>",
                            id, Attr(upload), Attr(d.Text), handler));
                        break;
                    case "TextBox":
                    case "Label":
                        controls.AppendLine(string.Format("                <div><asp:{0} ID=\"{1}\" runat=\"server\"{2} Text=\"{3}\" /></div>",
                            d.Control, id, tag, Attr(value != null && d.Control == "TextBox" ? value.Value.StrVal : d.Text)));
                        break;
                    case "HyperLink":
                        controls.AppendLine(string.Format("                <div><asp:HyperLink ID=\"{0}\" runat=\"server\"{1} Text=\"{2}\" NavigateUrl=\"{3}\" /></div>",
                            id, tag, Attr(d.Text), on[0] == "refresh" || on[0] == "reset" ? string.Format("javascript:DR{0}Report('{1}')", on[0] == "refresh" ? "Refresh" : "Reset", d.Id) : Attr(arg)));
                        break;
                    case "Button":
                        controls.AppendLine(string.Format("                <div><asp:Button ID=\"{0}\" runat=\"server\"{1} Text=\"{2}\"{3} /></div>",
                            id, tag, Attr(d.Text), call == null ? "" : " OnClick=\"" + handler + "\""));
                        break;
                    default: // the lists: their items, the chosen ones selected
                        List<string> chosen = value == null ? new List<string> { d.Text }
                            : value.Value.ToArray().Count > 0 ? value.Value.ToArray().Select(v => v.StrVal).ToList() : new List<string> { value.Value.StrVal };
                        List<string> items = d.List("items").Union(chosen.Where(c => c != "")).ToList();
                        controls.AppendLine(string.Format("                <div><asp:{0} ID=\"{1}\" runat=\"server\"{2}{3}>", d.Control, id, tag, d.Control == "ListBox" ? " SelectionMode=\"Multiple\"" : ""));
                        foreach (string item in items)
                            controls.AppendLine(string.Format("                    <asp:ListItem Value=\"{0}\"{1}>{2}</asp:ListItem>", Attr(item), chosen.Contains(item) ? " Selected=\"True\"" : "", SecurityElement.Escape(item)));
                        controls.AppendLine(string.Format("                </asp:{0}></div>", d.Control));
                        break;
                }
            }
            script.AppendLine("</script>");
            StringBuilder page = new StringBuilder();
            page.AppendLine(template[0]);
            if (defs.Any(d => d.Control == "Upload"))
                page.AppendLine("<%@ Register TagPrefix=\"dr\" TagName=\"FileUploadCtl\" Src=\"FileUploadCtl.ascx\" %>");
            page.Append(script);
            foreach (string line in template.Skip(1))
            {
                if (line.Contains("<%-- the report's web elements"))
                    page.Append(controls);
                else if (line.Contains("<%-- the report's file upload elements"))
                    page.Append(uploads);
                else
                    page.AppendLine(line);
            }
            return page.ToString();
        }
    }
}
