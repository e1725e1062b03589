/*
 * Reply to a stop command with no payload: its size is zero and it writes and reads nothing.
 */
using Nordemex.Core.Generation;
using Nordemex.Core.Data;

namespace Nordemex.RemoteCommand
{
    public class ResultStop : ResultCmd
    {
        // Implement the ResultCmd abstract Methods
        public override int GetStreamSize() { return 0; }
        public override void ToStream(System.IO.MemoryStream stream) { }
        public override void FromStream(System.IO.MemoryStream stream) { }
    }
}
