/*
 * Requests the list of batch definitions; the request carries no data beyond its command type, so
 * its size is zero and both stream methods leave the stream untouched.
 */
using System;

using System.IO;
using Nordemex.Core.Data;    // for Nordemex.Core.Data.Serializer

namespace Nordemex.RemoteCommand
{
    /// <summary>
    /// Klasse fuer Anfrage einer Batchdefinitionsliste
    /// </summary>
    public class CmdDBatchGetBatchDefs : Cmd
    {
        public CmdDBatchGetBatchDefs()
        {
            Type = CmdType.DBatchGetBatchDefs;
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
    }
}
