/*
 * Reply to a report generation request. A result code goes out as a 4-byte int, then the request
 * Guid, and Serializer moves both in the same order on write and read.
 */
using System;

using Nordemex.Core.Data;

namespace Nordemex.RemoteCommand
{
    public class ResultCmdGenRep : ResultCmd
    {
        public ResultCmdGenRep()
        {
            Rc = Err.Ok;
            RqId = new Guid();
        }

        // Implement the abstract serialisation Methods
        public override int GetStreamSize()
        {
            return 4 + Serializer.GuidStreamSize(RqId);
        }

        public override void ToStream(System.IO.MemoryStream stream)
        {
            Serializer.ToStream(stream, (int)Rc);
            Serializer.GuidToStream(stream, RqId);
        }

        public override void FromStream(System.IO.MemoryStream stream)
        {
            int iRc = 0;
            Serializer.FromStream(stream, ref iRc);
            Rc = (Err)iRc;
            // A local is needed because RqId is a property and cannot be passed by ref.
            Guid gd = new Guid();
            Serializer.GuidFromStream(stream, ref gd);
            RqId = gd;
        }

        // Implement the access method regarding the events
        public Guid RqId { get; set; }
        public Err Rc { get; set; }
    }
}
