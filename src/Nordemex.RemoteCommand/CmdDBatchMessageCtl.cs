/*
 * Carries a batch message request as a remote command and converts it to bytes and back. The
 * request is an operation code, an index and two strings. GetStreamSize, ToStream and FromStream
 * must agree on one field order: operation, index, batch definition name, then message.
 */
using System;
using System.Text;

namespace Nordemex.RemoteCommand
{
    using System.IO;
    using System.Text;
    
    using Nordemex.Core.Data;

    public class CmdDBatchMessageCtl : Cmd
    {
        public enum OperationType
        {
            Undefined = 0,
            GetMessages = 841,
            AddMessage  = 842,
            DeleteMessage   = 843
        };

        public CmdDBatchMessageCtl()
            : base()
        {
            Type = CmdType.DBatchMessageCtl;
        }

        public OperationType OpType;

        public int Index;

        public string BatchDefName = "";

        public string Message = "";

        /// <summary>
        /// The 8 covers the two Int32 fields, the operation code and the index. Each string adds
        /// whatever Serializer.StringSize reports for it.
        /// </summary>
        public override int GetStreamSize()
        {
            return 8 + Serializer.StringSize(BatchDefName) + Serializer.StringSize(Message);
        }

        public override void ToStream(MemoryStream stream)
        {
            if (null == stream)
                return;

            BinaryWriter writer = new BinaryWriter(stream, m_Enc);

            writer.Write((Int32)OpType);
            writer.Write(Index);

            Serializer.StringToStream(BatchDefName, writer);
            Serializer.StringToStream(Message, writer);
        }

        public override void FromStream(MemoryStream stream)
        {
            if (null == stream)
                return;

            BinaryReader reader = new BinaryReader(stream, m_Enc);

            // Any Int32 is accepted here. A value other than the declared codes becomes an unnamed
            // enum value instead of failing.
            OpType = (OperationType)reader.ReadInt32();
            Index = reader.ReadInt32();

            Serializer.StringFromStream(ref BatchDefName, reader);
            Serializer.StringFromStream(ref Message, reader);
        }

        /// <summary>
        /// Shared by every instance. The Int32 fields are written the same way whatever encoding is
        /// set here.
        /// </summary>
        static System.Text.Encoding m_Enc = new System.Text.UTF8Encoding();
    }
}
