using System;
using System.IO;

namespace Nordemex.Core.Data
{
    /// <summary>
    /// One queued generation request; on the stream: its request id.
    /// </summary>
    public class InfoGenRq : IStreamable
    {
        public Guid RqId = Guid.Empty;

        public int GetStreamSize() { return Serializer.GuidStreamSize(RqId); }

        public bool ToStream(BinaryWriter writer)
        {
            Serializer.GuidToStream(RqId, writer);
            return true;
        }

        public bool FromStream(BinaryReader reader)
        {
            Serializer.GuidFromStream(ref RqId, reader);
            return true;
        }
    }
}
