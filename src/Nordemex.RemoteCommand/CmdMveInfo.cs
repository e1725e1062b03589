/*
 * Requests MVE information: an int operation code followed by a source name string. ToStream
 * writes the int through a BinaryWriter and then the string through Serializer on the same stream.
 * FromStream reads them in that order, so both sides must keep that order.
 */
using System;
using System.Text;
using System.IO;

using Nordemex.Core.Data;

namespace Nordemex.RemoteCommand
{
    public class CmdMveInfo : Cmd
    {
        public enum CommandTypes
        {
            MveDefined = 401,
            MveSrcList = 402,
            MveTagList = 403
        }

        /* Membres */
        public String m_strSrcName;
        /// <summary>
        /// Holds a CommandTypes value as a plain int. The constructor's 0 matches none of the
        /// listed codes.
        /// </summary>
        public int m_iOperationType;


        /* Constructeur */
        public CmdMveInfo()
            : base()
        {
            Type = CmdType.MveInfo;

            m_iOperationType = 0;
            // Starts as an empty string rather than null.
            m_strSrcName = "";
        }

        /* Serialisation */
        public override int GetStreamSize()
        {
            return 4 + Serializer.StringSize(m_strSrcName);
        }

        public override void ToStream(MemoryStream stream)
        {
            if (stream == null) return;
            System.Text.ASCIIEncoding ascii = new System.Text.ASCIIEncoding();
            BinaryWriter writer = new BinaryWriter(stream, ascii);
            writer.Write(m_iOperationType);
            Serializer.StringToStream(m_strSrcName, stream);
        }

        public override void FromStream(MemoryStream stream)
        {
            if (stream == null) return;
            System.Text.ASCIIEncoding ascii = new System.Text.ASCIIEncoding();
            BinaryReader reader = new BinaryReader(stream, ascii);
            m_iOperationType = reader.ReadInt32();

            Serializer.StringFromStream(ref m_strSrcName, stream);
        }
    }
}
