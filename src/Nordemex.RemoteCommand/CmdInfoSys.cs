/*
 * Asks for one kind of system information, chosen by m_iOperationType; the only payload is that
 * value as a single four-byte int.
 */
using System;
using System.IO;
using System.Text;
using Nordemex.Core;

namespace Nordemex.RemoteCommand
{
    public class CmdInfoSys : Cmd
    {
        public enum CommandType
        {
            Undefined = 0,
            InfoSysRtmState = 301,
            InfoSysLicense = 302,
            InfoSysProject = 303,
        }

        public CommandType m_iOperationType;

        public CmdInfoSys()
        {
            Type = CmdType.InfoSys;
            m_iOperationType = CommandType.Undefined;
        }

        /// <summary>
        /// Matches the single Write(int) in ToStream; BinaryWriter writes an int as four
        /// little-endian bytes.
        /// </summary>
        public override int GetStreamSize()
        {
            return 4;
        }

        public override void ToStream(MemoryStream stream)
        {
            if (stream == null)
                return;
            ASCIIEncoding enc = new ASCIIEncoding();
            BinaryWriter writer = new BinaryWriter(stream, enc);
            writer.Write((int)m_iOperationType);
        }

        /// <summary>
        /// Any int read here is stored, even one that names no CommandType member.
        /// </summary>
        public override void FromStream(MemoryStream stream)
        {
            if (stream == null)
                return;
            ASCIIEncoding enc = new ASCIIEncoding();
            BinaryReader reader = new BinaryReader(stream, enc);
            m_iOperationType = (CommandType)reader.ReadInt32();
        }
    }
}
