/*
 * Request for web project info that has no payload. It serializes to zero bytes, so only the Type
 * set in its constructor tells it apart.
 */
using System;

namespace Nordemex.RemoteCommand
{
    public class CmdInfoProjWeb : Cmd
    {
        public override int GetStreamSize()
        {
            return 0;
        }

        public override void ToStream(System.IO.MemoryStream stream)
        {
        }

        public override void FromStream(System.IO.MemoryStream stream)
        {
        }

        public CmdInfoProjWeb()
        {
            Type = CmdType.InfoProjWeb;
        }
    }
}// namespace Nordemex.RemoteCommand
