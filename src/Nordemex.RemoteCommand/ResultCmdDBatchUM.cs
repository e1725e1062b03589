/*
 * Reply carrying a result code, an access mask and two flags, each sent as a 4-byte int for 16
 * bytes in all. Booleans become 1 or 0 through Convert.ToInt32. On reading, any nonzero int counts
 * as true.
 */
using System;
using System.Text;
using Nordemex.Core.Data;
using System.IO;

namespace Nordemex.RemoteCommand
{
    public class ResultCmdDBatchUM : ResultCmd
    {
        public ResultCmdDBatchUM()
            : base()
        {
        }

        // Implement the ResultCmd abstract Methods
        public override int GetStreamSize()
        {
            return 16; // (4 * uint)
        }

        /// <summary>
        /// Static and shared. Only ints are written, so it plays no part in the bytes.
        /// </summary>
        private static System.Text.Encoding encoding = new System.Text.UTF8Encoding();
        public override void ToStream(MemoryStream stream)
        {
            if (stream == null) return;

            BinaryWriter w = new BinaryWriter(stream, encoding);

            // This is the wire order, and FromStream must match it: result, accessMask,
            // DBatchIsRunning, DBatchUM.
            w.Write((int)result);
            w.Write((int)accessMask);
            w.Write(Convert.ToInt32(DBatchIsRunning));
            w.Write(Convert.ToInt32(DBatchUM));
        }

        public override void FromStream(MemoryStream stream)
        {
            if (stream == null) return;

            BinaryReader r = new BinaryReader(stream, encoding);

            result = (Err)r.ReadInt32();
            accessMask = (CmdDBatchUM.AccessMask)r.ReadInt32();
            DBatchIsRunning = Convert.ToBoolean(r.ReadInt32());
            DBatchUM = Convert.ToBoolean(r.ReadInt32());
        }

        //Implement the Command content
        public Err result = Err.TimeOut;
        public CmdDBatchUM.AccessMask accessMask;
        public bool DBatchIsRunning;
        public bool DBatchUM;
    }
}
