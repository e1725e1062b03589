/*
 * Serializes a batch-ID list request as a batch definition name followed by a start time and an
 * end time. The constructor fills both times with one value from Serializer.SystemtimeInit, and
 * the size, write and read methods visit the three fields in the same order.
 */
using System;
using System.IO;
using Nordemex.Core.Data;

namespace Nordemex.RemoteCommand
{    
    /// <summary>
    /// Command requesting the list of batch IDs of a batch definition within a time range.
    /// </summary>
    public class CmdInfoBatchIdList : Cmd
    {
        public string BatchDefName
        {
            get;
            set;
        }

        public DateTime TimeStart
        {
            get;
            set;
        }

        public DateTime TimeEnd
        {
            get;
            set;
        }

        public CmdInfoBatchIdList()
            : base()
        {
            Type = CmdType.InfoBatchIdList;

            this.BatchDefName = "";

            DateTime date = new DateTime();
            Serializer.SystemtimeInit(ref date);
            this.TimeStart = this.TimeEnd = date;
        }

        /// <summary>
        /// Size is the name's string size plus two SystemtimeSize blocks, one for each bound.
        /// </summary>
        public override int GetStreamSize()
        {
            Int32 iSize = Serializer.StringSize(this.BatchDefName);
            iSize += Serializer.SystemtimeSize();
            iSize += Serializer.SystemtimeSize();

            return iSize;
        }

        public override void ToStream(MemoryStream stream)
        {
            if (stream == null)
                return;

            // BatchDefName
            Serializer.StringToStream(this.BatchDefName, stream);
            // TimeStart
            Serializer.SystemtimeToStream(TimeStart, stream);
            // TimeEnd
            Serializer.SystemtimeToStream(TimeEnd, stream);            
        }

        public override void FromStream(MemoryStream stream)
        {
            if (stream == null)
                return;

            // Properties cannot be passed by ref, so the string and the times are read into locals
            // and then assigned. The single date local can be reused because each
            // SystemtimeFromStream call overwrites it before it is copied into TimeStart or
            // TimeEnd.
            String sStr = "";
            DateTime date = new DateTime();
                        
            // BatchDefName
            Serializer.StringFromStream(ref sStr, stream);
            this.BatchDefName = sStr;
            // TimeStart
            Serializer.SystemtimeFromStream(ref date, stream);
            this.TimeStart = date;
            // TimeEnd
            Serializer.SystemtimeFromStream(ref date, stream);
            this.TimeEnd = date;            
        }
    }
}
