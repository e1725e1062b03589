/*
 * Holds a reply made of a 4-byte result code followed by the request GUID, with size, write and
 * read all kept in that order.
 */
using System.IO;
using System;
using Nordemex.Core.Data;

namespace Nordemex.RemoteCommand
{
    public class ResultCmdGetRepObjVal : ResultCmd
    {
        /// <summary>
        /// Stays Undefined until it is set or read from a stream.
        /// </summary>
        public Err Rc = Err.Undefined;
        public System.Guid RqId;

        public ResultCmdGetRepObjVal()
            : base()
        {
            RqId = new Guid();
        }

        public override int GetStreamSize()
        {
            Int32 iBytes = 4;
            iBytes += Serializer.GuidStreamSize(RqId);
            return iBytes;
        }

        public override void ToStream(MemoryStream stream)
        {
            if (stream != null)
            {
                Serializer.ToStream(stream, (Int32)Rc);
                Serializer.GuidToStream(stream, RqId);
            }
        }

        public override void FromStream(MemoryStream stream)
        {
            if (stream != null)
            {
                // An enum field cannot be passed as ref Int32, so the code is read into a local
                // and then cast. A value with no matching member is kept as a plain numeric Err.
                Int32 rc = 0;
                Serializer.FromStream(stream, ref rc);
                Rc = (Err)rc;
                Serializer.GuidFromStream(stream, ref RqId);
            }
        }
    }
}
