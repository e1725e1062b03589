// Stand-in for the report server's generator: a request it can refuse at once gets an error code in
// its answer and no request id; each accepted request gets a request id, goes from waiting to in
// progress to complete and then writes one file per format into the reports folder
// (a small PDF and a plain SpreadsheetML file stating what was asked; no report is rendered).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Nordemex;
using Nordemex.Core.Data;
using Nordemex.Core.Generation;
using Nordemex.Report;
using Nordemex.RemoteCommand;

namespace RtmServer
{
    class GenRequest
    {
        public RequestState State = RequestState.WaitProcessing;
        public int GenRc;
        public ReportFileStruct Files = new ReportFileStruct();
    }

    partial class Rtm
    {
        readonly Dictionary<Guid, GenRequest> genRequests = new Dictionary<Guid, GenRequest>();
        const int WaitMs = 300, WorkMs = 700;

        ResultCmd Generate(Cmd cmd)
        {
            string rep, inst, user;
            FormatType formats;
            if (cmd is CmdGenRep)
            {
                CmdGenRep c = (CmdGenRep)cmd;
                rep = c.m_strRepName; inst = c.m_strInstName; user = c.UserName; formats = c.m_FormatMask;
            }
            else if (cmd is CmdGenTimeRep)
            {
                CmdGenTimeRep c = (CmdGenTimeRep)cmd;
                rep = c.m_strRepName; inst = c.m_strInstName; user = c.UserName; formats = c.m_FormatMask;
            }
            else
            {
                CmdGenBatchRep c = (CmdGenBatchRep)cmd;
                rep = c.m_strRepName; inst = c.m_strInstName; user = c.UserName; formats = c.m_FormatMask;
            }
            ResultCmdGenRep r = new ResultCmdGenRep();
            ReportDef def = Project.Report(rep);
            // Only the PDF and XLS bits make files: the requested ones the report has, else the
            // report's own.
            FormatType own = def == null ? 0 : def.Formats & (FormatType.Pdf | FormatType.Excel);
            FormatType wanted = formats & own;
            if (wanted == 0)
                wanted = own;
            // What can be told at once is refused in the answer, with no request id.
            string period = "";
            int rc = def == null || (inst ?? "") != "" && def.Instance(inst) == null ? (int)Err.NotFound
                : wanted == 0 ? (int)Err.NotSupported
                : Period(cmd, out period);
            if (rc != 0)
            {
                r.Rc = (Err)rc;
                return r;
            }
            GenRequest g = new GenRequest();
            g.Files.m_strReportName = rep;
            g.Files.m_strInstanceName = inst ?? "";
            r.Rc = Err.Ok;
            r.RqId = Guid.NewGuid();
            genRequests[r.RqId] = g;

            Project project = Project;
            new Thread(() =>
            {
                Thread.Sleep(WaitMs);
                lock (sync)
                    g.State = RequestState.InProgress;
                Thread.Sleep(WorkMs);
                lock (sync)
                {
                    g.GenRc = Write(project, def, g.Files, wanted, period, user);
                    g.State = RequestState.Complete;
                }
            }) { IsBackground = true }.Start();
            return r;
        }

        ResultCmd GenState(Guid rqId)
        {
            ResultCmdGetGenRqState r = new ResultCmdGetGenRqState();
            GenRequest g;
            if (!genRequests.TryGetValue(rqId, out g))
            {
                r.Rc = (int)Err.NotFound;
                r.RqState = RequestState.Invalid;
                return r;
            }
            r.Rc = 0;
            r.GenRc = g.GenRc;
            r.RqState = g.State;
            r.GenFiles = g.Files;
            return r;
        }

        /// <summary>Works out the period (or batches) a request asks for, as text for the output;
        /// returns an Err when the request cannot be met.</summary>
        int Period(Cmd cmd, out string period)
        {
            period = "";
            DateTime now = DateTime.Now;
            try
            {
                if (cmd is CmdGenRep)
                {
                    DateTime t = ((CmdGenRep)cmd).currTime;
                    period = t <= Project.NoTime ? "current period (static report)" : "original time " + Text(t);
                    return 0;
                }
                if (cmd is CmdGenTimeRep)
                {
                    CmdGenTimeRep c = (CmdGenTimeRep)cmd;
                    DateTime from, to;
                    switch ((int)c.OpType)
                    {
                        case (int)CmdGenTimeRep.OperationType.TimeFixed:
                            if (!Fixed(c, now, out from, out to))
                                return (int)Err.BadParam;
                            period = "fixed '" + c.m_strFixTimeDef + "': ";
                            break;
                        case (int)CmdGenTimeRep.OperationType.TimeAbsolute:
                            from = Absolute(c.m_strStartTime);
                            to = Absolute(c.m_strEndTime);
                            period = "absolute: ";
                            break;
                        case (int)CmdGenTimeRep.OperationType.TimeRelative:
                            from = Relative(c.m_strStartTime, now);
                            to = Relative(c.m_strEndTime, now);
                            period = "relative '" + c.m_strStartTime + "' to '" + c.m_strEndTime + "': ";
                            break;
                        default:
                            return (int)Err.NotSupported;
                    }
                    if (to < from)
                        return (int)Err.BadParam;
                    period += Text(from) + " - " + Text(to);
                    return 0;
                }
                return Batches((CmdGenBatchRep)cmd, out period);
            }
            catch (FormatException)
            {
                return (int)Err.BadParam;
            }
        }

        static string Text(DateTime t)
        {
            return t.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        }

        static int[] Numbers(string s, int count)
        {
            string[] parts = Regex.Split((s ?? "").Trim(), "[^0-9]+").Where(p => p != "").ToArray();
            if (parts.Length != count)
                throw new FormatException(s);
            return parts.Select(int.Parse).ToArray();
        }

        /// <summary>"dd/MM/yyyy HH:mm:ss", the year not necessarily padded.</summary>
        static DateTime Absolute(string s)
        {
            int[] n = Numbers(s, 6);
            try
            {
                return new DateTime(n[2], n[1], n[0], n[3], n[4], n[5]);
            }
            catch (ArgumentOutOfRangeException)
            {
                throw new FormatException(s);
            }
        }

        /// <summary>"days-h:m:s": the time of day, that many days before today (the clients
        /// write the days as 2 or -2 alike).</summary>
        static DateTime Relative(string s, DateTime now)
        {
            if (!Regex.IsMatch((s ?? "").Trim(), @"^-?\d+-\d+:\d+:\d+$"))
                throw new FormatException(s);
            int[] n = Numbers(s, 4);
            return now.Date.AddDays(-n[0]).AddHours(n[1]).AddMinutes(n[2]).AddSeconds(n[3]);
        }

        static readonly string[] Units = { "minute", "hour", "day", "week", "month", "quarter", "year" };

        static DateTime Add(DateTime t, int unit, int n)
        {
            switch (unit)
            {
                case 0: return t.AddMinutes(n);
                case 1: return t.AddHours(n);
                case 2: return t.AddDays(n);
                case 3: return t.AddDays(7 * n);
                case 4: return t.AddMonths(n);
                case 5: return t.AddMonths(3 * n);
                default: return t.AddYears(n);
            }
        }

        static DateTime Align(DateTime t, int unit)
        {
            switch (unit)
            {
                case 0: return new DateTime(t.Year, t.Month, t.Day, t.Hour, t.Minute, 0);
                case 1: return new DateTime(t.Year, t.Month, t.Day, t.Hour, 0, 0);
                case 2: return t.Date;
                case 3: return t.Date.AddDays(-(((int)t.DayOfWeek + 6) % 7));
                case 4: return new DateTime(t.Year, t.Month, 1);
                case 5: return new DateTime(t.Year, (t.Month - 1) / 3 * 3 + 1, 1);
                default: return new DateTime(t.Year, 1, 1);
            }
        }

        /// <summary>"&lt;last|current&gt; &lt;n&gt; &lt;unit&gt;" (any case, plural allowed): the n
        /// whole units before the current one, or the last n-1 and the current one; moved by the
        /// start offsets, and cut to the duration when one is given.</summary>
        static bool Fixed(CmdGenTimeRep c, DateTime now, out DateTime from, out DateTime to)
        {
            from = to = now;
            string[] w = (c.m_strFixTimeDef ?? "").Trim().ToLowerInvariant().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            int n, unit = w.Length == 3 ? Array.IndexOf(Units, w[2].TrimEnd('s')) : -1;
            if (unit < 0 || (w[0] != "last" && w[0] != "current") || !int.TryParse(w[1], out n) || n < 1)
                return false;
            DateTime start = Align(now, unit);
            from = Add(start, unit, w[0] == "last" ? -n : 1 - n);
            to = w[0] == "last" ? start : Add(start, unit, 1);
            TimeSpan offset = new TimeSpan(c.m_iOffsetDay, c.m_iOffsetHour, c.m_iOffsetMinute, c.m_iOffsetSecond);
            from += offset;
            to += offset;
            if (c.m_bDuration && c.m_iDurationUnit >= 1 && c.m_iDurationUnit <= 7)
            {
                // seconds, minutes, hours, days, weeks, months, years
                int cnt = c.m_iDurationCnt;
                DateTime end = c.m_iDurationUnit == 1 ? from.AddSeconds(cnt) : Add(from, new[] { 0, 0, 0, 1, 2, 3, 4, 6 }[c.m_iDurationUnit], cnt);
                to = end < to ? end : to;
            }
            return true;
        }

        int Batches(CmdGenBatchRep c, out string period)
        {
            period = "";
            BatchDef def = Project.Batch(c.m_strBatchDefName);
            if (def == null)
                return (int)Err.NotFound;
            List<BatchIdInfo> ids;
            switch ((int)c.OpType)
            {
                case (int)CmdGenBatchRep.OperationType.BatchRelative:
                    // "last": batches that have ended; "current": the running one included.
                    int n = Math.Max(1, c.m_iBatchCnt);
                    DateTime now = DateTime.Now;
                    ids = def.Ids.Where(b => c.m_strRelBatchDef == "current" || b.TimeEnd <= now).ToList();
                    ids = ids.Skip(Math.Max(0, ids.Count - n)).ToList();
                    break;
                case (int)CmdGenBatchRep.OperationType.BatchGolden:
                    ids = def.Ids.Where(b => b.Id == def.Golden).ToList();
                    break;
                case (int)CmdGenBatchRep.OperationType.BatchAbsolute:
                    int first = def.Ids.FindIndex(b => b.Id == c.m_strBatchIDStart);
                    int last = c.m_strBatchIDEnd == "" ? first : def.Ids.FindIndex(b => b.Id == c.m_strBatchIDEnd);
                    if (first < 0 || last < 0)
                        return (int)Err.NotFound;
                    ids = def.Ids.GetRange(Math.Min(first, last), Math.Abs(last - first) + 1);
                    break;
                default:
                    return (int)Err.NotSupported;
            }
            if (ids.Count == 0)
                return (int)Err.NotFound;
            period = "batch " + def.Name + ": " + string.Join(", ", ids.Select(b => b.Id))
                + " (" + Text(ids[0].TimeStart) + " - " + Text(ids[ids.Count - 1].TimeEnd) + ")";
            return 0;
        }

        /// <summary>Writes one file per format and enters them in the request's GenFiles.</summary>
        static int Write(Project project, ReportDef def, ReportFileStruct files, FormatType formats, string period, string user)
        {
            DateTime time = DateTime.Now;
            time = new DateTime(time.Ticks - time.Ticks % TimeSpan.TicksPerMillisecond);
            while (File.Exists(Path.Combine(project.ReportsDir, Project.FileName(def, files.m_strInstanceName, time, ".pdf")))
                || File.Exists(Path.Combine(project.ReportsDir, Project.FileName(def, files.m_strInstanceName, time, ".xls"))))
                time = time.AddMilliseconds(1);
            string[] lines =
            {
                "Report: " + def.Name,
                "Instance: " + (files.m_strInstanceName == "" ? "(none)" : files.m_strInstanceName),
                "Period: " + period,
                "User: " + (string.IsNullOrEmpty(user) ? "(none)" : user),
                "Generated: " + Text(time),
                "Written by the RTM stand-in, which states the request and renders no report."
            };
            if ((formats & FormatType.Pdf) != 0)
            {
                files.m_strPdfFile = Project.FileName(def, files.m_strInstanceName, time, ".pdf");
                files.m_dtPdfTimestamp = time;
                File.WriteAllBytes(Path.Combine(project.ReportsDir, files.m_strPdfFile), Pdf(lines));
            }
            if ((formats & FormatType.Excel) != 0)
            {
                files.m_strXlsFile = Project.FileName(def, files.m_strInstanceName, time, ".xls");
                files.m_dtXlsTimestamp = time;
                File.WriteAllText(Path.Combine(project.ReportsDir, files.m_strXlsFile), Xls(lines), Encoding.UTF8);
            }
            return 0;
        }

        /// <summary>A one-page PDF 1.4 showing the lines in Helvetica.</summary>
        public static byte[] Pdf(IEnumerable<string> lines)
        {
            StringBuilder text = new StringBuilder("BT /F1 12 Tf 50 780 Td 16 TL\n");
            foreach (string l in lines)
                text.Append("(" + Regex.Replace(new string(l.Select(ch => ch < 32 || ch > 126 ? '?' : ch).ToArray()), @"[()\\]", @"\$0") + ") Tj T*\n");
            text.Append("ET");
            string[] objects =
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 4 0 R >> >> /Contents 5 0 R >>",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>",
                "<< /Length " + text.Length + " >>\nstream\n" + text + "\nendstream"
            };
            StringBuilder pdf = new StringBuilder("%PDF-1.4\n% RTM stand-in output, in place of a rendered report\n");
            List<int> offsets = new List<int>();
            for (int i = 0; i < objects.Length; i++)
            {
                offsets.Add(pdf.Length);
                pdf.Append((i + 1) + " 0 obj\n" + objects[i] + "\nendobj\n");
            }
            int xref = pdf.Length;
            pdf.Append("xref\n0 " + (objects.Length + 1) + "\n0000000000 65535 f \n");
            foreach (int o in offsets)
                pdf.Append(o.ToString("D10") + " 00000 n \n");
            pdf.Append("trailer\n<< /Size " + (objects.Length + 1) + " /Root 1 0 R >>\nstartxref\n" + xref + "\n%%EOF\n");
            return Encoding.ASCII.GetBytes(pdf.ToString());
        }

        /// <summary>An XML Spreadsheet 2003 workbook, one "name | value" row per line.</summary>
        public static string Xls(IEnumerable<string> lines)
        {
            StringBuilder x = new StringBuilder("<?xml version=\"1.0\"?>\n<!-- RTM stand-in output, in place of a rendered report -->\n<Workbook xmlns=\"urn:schemas-microsoft-com:office:spreadsheet\" xmlns:ss=\"urn:schemas-microsoft-com:office:spreadsheet\">\n<Worksheet ss:Name=\"Report\"><Table>\n");
            foreach (string l in lines)
            {
                int colon = l.IndexOf(": ");
                x.Append("<Row>");
                foreach (string cell in colon < 0 ? new[] { l } : new[] { l.Substring(0, colon), l.Substring(colon + 2) })
                    x.Append("<Cell><Data ss:Type=\"String\">" + SecurityElement.Escape(cell) + "</Data></Cell>");
                x.Append("</Row>\n");
            }
            return x.Append("</Table></Worksheet>\n</Workbook>\n").ToString();
        }
    }
}
