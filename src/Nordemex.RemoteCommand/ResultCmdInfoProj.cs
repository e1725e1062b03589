/*
 * Reply describing a project: its state, its session Guid and its backup state. The fixed 24 bytes
 * are a 4-byte state, the Guid's 16 raw bytes from ToByteArray and a 4-byte backup state.
 * FromStream reads them in the same order.
 */
using System;
using System.Text;
using System.IO;

namespace Nordemex.RemoteCommand
{
    public class ResultCmdInfoProj : ResultCmd
    {
        /// <summary>
        /// Backing field for SessionId. The properties below only get and set these three fields.
        /// </summary>
        private Guid m_SessionId;
        private CmdInfoProj.ProjectState m_ProjState;
        private CmdInfoProj.BackupState m_backupState;
        public ResultCmdInfoProj()
        {
        }

        // Implement the ResultCmd abstract Methods
        public override int GetStreamSize()
        {
            return 24; // 4 (m_ProjState) + 16 (m_SessionId) + 4 (m_backupState)
        }

        public override void ToStream(MemoryStream stream)
        {
            if (stream == null) return;

            System.Text.ASCIIEncoding ascii = new System.Text.ASCIIEncoding();
            BinaryWriter writer = new BinaryWriter(stream, ascii);

            // Written through the properties, in the same order GetStreamSize counts them.
            writer.Write((int)ProjectState);
            writer.Write(SessionId.ToByteArray());
            writer.Write((int)BackupState);
        }

        public override void FromStream(MemoryStream stream)
        {
            if (stream == null) return;

            System.Text.ASCIIEncoding ascii = new System.Text.ASCIIEncoding();
            BinaryReader reader = new BinaryReader(stream, ascii);
            ProjectState = (CmdInfoProj.ProjectState)reader.ReadInt32();
            // At the end of the stream ReadBytes returns fewer than 16 bytes, and the Guid
            // constructor then throws because it needs exactly 16.
            byte[] b = reader.ReadBytes(16);
            SessionId = new Guid(b);
            BackupState = (CmdInfoProj.BackupState)reader.ReadInt32();
        }

        //Implement the Command content
        public Guid SessionId
        {
            get { return m_SessionId; }
            set { m_SessionId = value; }
        }
        public CmdInfoProj.ProjectState ProjectState
        {
            get { return m_ProjState; }
            set { m_ProjState = value; }
        }
        public CmdInfoProj.BackupState BackupState
        {
            get { return m_backupState; }
            set { m_backupState = value; }
        }
    }
}
