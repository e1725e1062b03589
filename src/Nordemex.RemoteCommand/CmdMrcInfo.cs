/*
 * Requests MRC information. It holds one operation code that defaults to TagList and is sent as a
 * single 4-byte int, which is all ToStream and FromStream move.
 */
using System;
using System.Text;
using System.IO;

namespace Nordemex.RemoteCommand

{
    public class CmdMrcInfo : Cmd
    {
        public enum CommandTypes
        {
            /// <summary>
            /// The explicit number keeps the value sent over the stream fixed at 621.
            /// </summary>
            TagList = 621,
        }

        /* membres statics */
        private static System.Text.UTF8Encoding m_encoding = new System.Text.UTF8Encoding();

        /* Membres */
        public CommandTypes m_OperationType;

        /* Constructeur */
        public CmdMrcInfo()
            : base()
        {
            Type = CmdType.MrcInfo;
            m_OperationType = CommandTypes.TagList;
        }

        /* Serialisation */
        public override int GetStreamSize()
        {
            return sizeof(Int32);
        }

        public override void ToStream(MemoryStream stream)
        {
            if (stream == null) return;
            BinaryWriter writer = new BinaryWriter(stream, m_encoding);

            writer.Write((int)m_OperationType);
        }

        public override void FromStream(MemoryStream stream)
        {
            if (stream == null) return;
            BinaryReader reader = new BinaryReader(stream, m_encoding);

            // The cast accepts any int read, including one that names no member of CommandTypes.
            m_OperationType = (CommandTypes)reader.ReadInt32();
        }
    }
}
