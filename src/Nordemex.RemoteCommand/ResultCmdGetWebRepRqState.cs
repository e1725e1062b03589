/*
 * Carries a request state, a result code and a web path, in that fixed order. Each enum is sent as
 * a 4-byte Int32 and the path as a string.
 */
using System;
using System.IO;
using Nordemex.Core.Data;
using Nordemex.Core.Generation;

namespace Nordemex.RemoteCommand
{
    /// <summary>
    /// WEB report request - result.
    /// </summary>
    public class ResultCmdGetWebRepRqState : ResultCmd
    {
        public RequestState RqState;
        public string WebPath = "";
        public Err Rc = Err.Undefined;

        public override int GetStreamSize()
        {
            // The two 4-byte enum fields make up the fixed 8 bytes; only WebPath varies in size.
            Int32 Size = 4;     // RqState
            Size += 4;          // Rc
            Size += Serializer.StringSize(WebPath);    // WebPath

            return Size;
        }

        public override void ToStream(MemoryStream stream)
        {
            if (stream != null)
            {
                Serializer.ToStream(stream, (Int32)RqState);
                Serializer.ToStream(stream, (Int32)Rc);
                Serializer.ToStream(stream, WebPath);
            }
        }

        public override void FromStream(MemoryStream stream)
        {
            if (stream != null)
            {
                // Enum fields cannot be passed by ref as Int32, so each is read into a local and
                // cast.
                Int32 rq = 0;
                Serializer.FromStream(stream, ref rq);
                RqState = (RequestState)rq;

                Int32 rc = 0;
                Serializer.FromStream(stream, ref rc);
                Rc = (Err)rc;

                Serializer.FromStream(stream, ref WebPath);
            }
        }
    }
}
