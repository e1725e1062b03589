/*
 * Carries a single request GUID as its whole payload. The stream size equals the GUID's serialized
 * size, and ToStream and FromStream each move just that one value through a binary writer or
 * reader wrapped around the stream.
 */
using System.IO;
using System;
using System.Text;
using Nordemex.Core.Data;

namespace Nordemex.RemoteCommand
{
    public class CmdGetRepObjValRqState : Cmd
    {
        public Guid RqId;
        
        public CmdGetRepObjValRqState()
            : base()
        {
            Type = CmdType.GetRepObjValRqState;
        }

        public override int GetStreamSize()
        {
            return Serializer.GuidStreamSize(RqId);
        }

        public override void ToStream(MemoryStream stream)
        {
            if (stream != null)
            {
                UTF8Encoding encoding = new UTF8Encoding();
                BinaryWriter writer = new BinaryWriter(stream, encoding);

                Serializer.GuidToStream(RqId, writer);
            }
        }

        /// <summary>
        /// RqId is a public field, which is what lets the reader fill it in place through ref.
        /// </summary>
        public override void FromStream(MemoryStream stream)
        {
            if (stream != null)
            {
                UTF8Encoding encoding = new UTF8Encoding();
                BinaryReader reader = new BinaryReader(stream, encoding);

                Serializer.GuidFromStream(ref RqId, reader);
            }
        }
    }
}
