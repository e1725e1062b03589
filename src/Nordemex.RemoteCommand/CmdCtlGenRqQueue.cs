/*
 * Serializes a queue command whose payload is a 4-byte operation code followed by a request GUID.
 * GetStreamSize, ToStream and FromStream all walk these two fields in the same order, so the size
 * and both directions stay in step.
 */
using System;
using System.IO;
using System.Text;
using Nordemex.Core.Data;

namespace Nordemex.RemoteCommand
{
    /// <summary>
    /// Request for RTM generator state / control.
    /// </summary>
    public class CmdCtlGenRqQueue : Cmd
    {
        static Encoding encoding = new UTF8Encoding();
        
        /// <summary>
        /// GetQueue is 901 and RqRemove follows at 902. A new command keeps Undefined (0) until
        /// OpType is set, and FromStream casts the Int32 it reads straight to this enum.
        /// </summary>
        public enum OperationType : int { Undefined, GetQueue = 901, RqRemove };

        public OperationType OpType;
        public Guid RqId = new Guid();

        public CmdCtlGenRqQueue()
            : base()
        {
            this.Type = CmdType.CtlGenRqQueue;
        }

        public override int GetStreamSize()
        {
            Int32 iSize = 4;    // OpType

            iSize += Serializer.GuidStreamSize(RqId); // RqId

            return iSize;
        }

        public override void ToStream(MemoryStream stream)
        {
            if (stream != null)
            {
                BinaryWriter writer = new BinaryWriter(stream, encoding);

                // OpType
                writer.Write((Int32)OpType);

                // RqId
                Serializer.GuidToStream(RqId, writer);
            }
        }

        public override void FromStream(MemoryStream stream)
        {
            if (stream != null)
            {
                BinaryReader reader = new BinaryReader(stream, encoding);

                // OpType
                OpType = (OperationType)reader.ReadInt32();

                // RqId
                Serializer.GuidFromStream(stream, ref  RqId);
            }
        }
    }
}
