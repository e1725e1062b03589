/*
 * Answers a start command with a single int return code, written and read as four bytes, which is
 * all that GetStreamSize counts.
 */
using System.IO;
using System.Text;
using Nordemex.Core;

namespace Nordemex.RemoteCommand
{
    public class ResultStart : ResultCmd
    {
        public int m_iReturnCode;

        public ResultStart()
        {
            m_iReturnCode = 0;
        }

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
            writer.Write(m_iReturnCode);
        }

        /// <summary>
        /// A null stream leaves m_iReturnCode at its current value.
        /// </summary>
        public override void FromStream(MemoryStream stream)
        {
            if (stream == null)
                return;
            ASCIIEncoding enc = new ASCIIEncoding();
            BinaryReader reader = new BinaryReader(stream, enc);
            m_iReturnCode = reader.ReadInt32();
        }
    }
}
