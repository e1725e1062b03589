/*
 * Asks for the state of a web report request. The operation type goes out as a 4-byte int and the
 * request Guid follows through Serializer. FromStream reads the two back in that same order, and
 * GetStreamSize adds up the same two parts.
 */
using System;
using System.Text;

using Nordemex.Core.Data;

namespace Nordemex.RemoteCommand
{
    public class CmdGetWebRepRqState : Cmd
    {
        /* Membres */
        public CmdWebRep.OperationType OpType;
        /// <summary>
        /// This is a field rather than a property, so FromStream can pass it by ref to
        /// Serializer.GuidFromStream.
        /// </summary>
        public Guid RqId;


        /* Constructeur */
        public CmdGetWebRepRqState() : base()
        {
            Type = CmdType.WebRepRqState;
        }

        /* Méthodes de sérialisation */
        public override int GetStreamSize()
        {
            // Must match ToStream: 4 bytes for OpType plus whatever Serializer counts for the
            // Guid.
            return 4 + Serializer.GuidStreamSize(RqId);
        }

        public override void ToStream(System.IO.MemoryStream stream)
        {
            if (stream == null) return;
            System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
            System.IO.BinaryWriter writer = new System.IO.BinaryWriter(stream, encoding);

            writer.Write((int)OpType);

            Serializer.GuidToStream(RqId, writer);
        }

        public override void FromStream(System.IO.MemoryStream stream)
        {
            if (stream == null) return;
            System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
            System.IO.BinaryReader reader = new System.IO.BinaryReader(stream, encoding);

            OpType = (CmdWebRep.OperationType)reader.ReadInt32();

            Serializer.GuidFromStream(ref RqId, reader);
        }

    }
}
