/*
 * Answers a request for one batch definition with a result code and the definition itself. The
 * definition writes its own fields right after the four-byte result.
 */
using Nordemex.Core.Data;
using Nordemex.Core.Generation;

using System.IO;
using System.Text; // for UTF8Encoding

namespace Nordemex.RemoteCommand
{
    /// <summary>
    /// Antwortobjekt für Anfrage einer Batchdefinition
    /// </summary>
    public class ResultCmdDBatchGetBatchInfo : ResultCmd
    {
        /// <summary>
        /// Rückgabewert
        /// Err result;
        /// </summary>
        public Err result = Err.Undefined; // 19 als default, da 0 mit NORDEMEX_OK belegt ist.

        public DBatchBatchDefinition BatchDefInfo = new DBatchBatchDefinition();

        static Encoding encoding = new UTF8Encoding();

        public override int GetStreamSize()
        {
            // 4 for the result int; the definition reports its own size, which must match what its
            // ToStream writes.
            return 4 + BatchDefInfo.GetStreamSize();
        }

        public override void ToStream(MemoryStream stream)
        {
            if (stream != null)
            {
                BinaryWriter writer = new BinaryWriter(stream, encoding);
                writer.Write((int)result);
                BatchDefInfo.ToStream(writer);
            }
        }

        public override void FromStream(MemoryStream stream)
        {
            if (stream != null)
            {
                BinaryReader reader = new BinaryReader(stream, encoding);
                result = (Err)reader.ReadInt32();
                // The definition is read into the existing BatchDefInfo object rather than a new
                // one, directly after the result int.
                BatchDefInfo.FromStream(reader);
            }
        }
    }
}
