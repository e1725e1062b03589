using System.Text;

using Nordemex.Core.Generation;
using Nordemex.Core.Data;

namespace Nordemex.RemoteCommand
{
    /// <summary>
    /// Reply with a generation request's codes, state and produced files.
    /// </summary>
    public class ResultCmdGetGenRqState : ResultCmd
    {
        public ResultCmdGetGenRqState()
        {
            // Rc and GenRc start at 0, with the state Invalid until a reply is read.
            Rc = 0;
            GenRc = 0;
            RqState = RequestState.Invalid;
        }

        // Implement the ResultCmd abstract Methods
        public override int GetStreamSize()
        {
            // Three 4-byte ints plus the file structure. Example: 12 + GenFiles size.
            int iSize = 0;

            // RqState
            iSize += 4; // sizeof(int)
            // Rc
            iSize += 4; // sizeof(int)
            // GenRc
            iSize += 4; // sizeof(int)
            // File list
            iSize += GenFiles.GetStreamSize();

            return iSize;
        }

        /// <summary>
        /// One shared UTF-32 encoding is used for both the writer and the reader of the file part,
        /// so both sides agree on how strings are encoded.
        /// </summary>
        private static System.Text.Encoding encoding = new System.Text.UTF32Encoding();
        public override void ToStream(System.IO.MemoryStream stream)
        {
            if (stream == null) return;

            // Rc
            Serializer.ToStream(stream, Rc);
            // GenRc
            Serializer.ToStream(stream, GenRc);
            // RqState
            Serializer.ToStream(stream, (int)RqState);
            //File list
            System.IO.BinaryWriter w = new System.IO.BinaryWriter(stream, encoding);
            GenFiles.ToStream(w);
        }

        public override void FromStream(System.IO.MemoryStream stream)
        {
            if (stream == null) return;

            // A single temporary is reused for each field. The assignment after each read captures
            // it before the next read overwrites it.
            int i = 0;
            // Rc
            Serializer.FromStream(stream, ref i);
            Rc = i;
            // GenRc
            Serializer.FromStream(stream, ref i);
            GenRc = i;
            // RqState
            Serializer.FromStream(stream, ref i);
            RqState = (RequestState)i;
            //File list
            System.IO.BinaryReader r = new System.IO.BinaryReader(stream, encoding);
            GenFiles.FromStream(r);
        }

        // Implement the access methods regarding the events fields
        public int Rc { get; set; }
        public int GenRc { get; set; }
        public RequestState RqState { get; set; }
        public ReportFileStruct GenFiles = new ReportFileStruct();
    }
}
