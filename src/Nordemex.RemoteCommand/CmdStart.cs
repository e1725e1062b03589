/*
 * Requests a start action, with an int operation code and an optional string parameter reached
 * through GetParam and SetParam. The stream holds the int first and the parameter string second.
 */
using System;
using System.IO;
using System.Text;
using Nordemex.Core.Data;

namespace Nordemex.RemoteCommand
{
    public class CmdStart : Cmd
    {
        public enum CommandTypes
        {
            StartProject = 102,
            StartProjectDirect = 103,
            StartLogger = 104,
            StartGenerator = 105
        }

        /// <summary>
        /// A plain int rather than CommandTypes, so a value such as StartProject is stored as the
        /// number 102.
        /// </summary>
        public int m_iOperationType;

        /// <summary>
        /// The constructor does not set this, so it is null until SetParam or FromStream assigns
        /// it. Until then GetStreamSize and ToStream pass null to Serializer.
        /// </summary>
        private string m_Param;

        public CmdStart()
            : base()
        {
            Type = CmdType.Start;
            m_iOperationType = 0;
        }

        public override int GetStreamSize()
        {
            return 4 + Serializer.StringSize(m_Param);
        }

        public override void ToStream(MemoryStream stream)
        {
            if (stream == null)
                return;

            ASCIIEncoding enc = new ASCIIEncoding();
            BinaryWriter writer = new BinaryWriter(stream, enc);
            writer.Write(m_iOperationType);
            Serializer.StringToStream(m_Param, stream);
        }

        public override void FromStream(MemoryStream stream)
        {
            if (stream == null)
                return;

            ASCIIEncoding enc = new ASCIIEncoding();
            BinaryReader reader = new BinaryReader(stream, enc);
            m_iOperationType = reader.ReadInt32();
            Serializer.StringFromStream(ref m_Param, stream);
        }

        public string GetParam()
        {
            return m_Param;
        }

        public void SetParam(string param)
        {
            m_Param = param;
        }
    }
}
