/*
 * Defines a project-info command with an empty payload: GetStreamSize returns 0 and both stream
 * methods leave the stream untouched, while the nested enums only name backup and project states.
 */
using System;
using System.IO;
using Nordemex.Core.Data;

namespace Nordemex.RemoteCommand
{
    public class CmdInfoProj : Cmd
    {
        public CmdInfoProj()
            : base()
        {
            Type = CmdType.InfoProj;
        }

        public override int GetStreamSize()
        {
            return 0;
        }

        public override void ToStream(MemoryStream stream)
        {
        }

        public override void FromStream(MemoryStream stream)
        {
        }

        public enum BackupState { Unknown, Active, Passive };

        public enum ProjectState { Unknown, StateE, StateG, StateL, StateGL };
    }
}
