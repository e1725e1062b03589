/*
 * A count-prefixed sequence of ReportInfoStruct entries, each written in its own fixed order.
 * GetReportList returns the live list, so entries callers add or remove are what ToStream writes.
 */
using System.IO;
using System.Collections.Generic;

namespace Nordemex.Core.Data
{
    /// <summary>
    /// List of report descriptions; on the stream: Int32 count and the entries.
    /// </summary>
    public class ReportInfoList : IStreamable
    {
        private List<ReportInfoStruct> reports = new List<ReportInfoStruct>();

        public List<ReportInfoStruct> GetReportList() { return reports; }

        public int GetStreamSize()
        {
            int size = 4;
            foreach (ReportInfoStruct r in reports) size += r.GetStreamSize();
            return size;
        }

        public bool ToStream(BinaryWriter writer)
        {
            writer.Write(reports.Count);
            foreach (ReportInfoStruct r in reports) r.ToStream(writer);
            return true;
        }

        /// <summary>
        /// Replaces the contents with what the stream holds. A count of zero or less leaves the
        /// list empty.
        /// </summary>
        public bool FromStream(BinaryReader reader)
        {
            int n = reader.ReadInt32();
            reports.Clear();
            for (int i = 0; i < n; i++)
            {
                ReportInfoStruct r = new ReportInfoStruct();
                r.FromStream(reader);
                reports.Add(r);
            }
            return true;
        }
    }
}
