/*
 * Serializes a batch-info request made of two strings, the batch ID and then the batch definition
 * name. The size, write and read paths all follow that order, so reordering one of them puts it
 * out of step with the other two.
 */
using System;
using System.IO;
using System.Text;
using Nordemex.Core.Data;

namespace Nordemex.RemoteCommand
{    
    public class CmdDBatchGetBatchInfo : Cmd
    {
        static Encoding encoding = new UTF8Encoding();

        public CmdDBatchGetBatchInfo()
            : base()
        {
            Type = CmdType.DBatchGetBatchInfo;

            BatchId = "";
            BatchDefName = "";
        }

        public string BatchDefName = "";
        public string BatchId = "";

        /// <summary>
        /// Payload size is the serialized size of BatchId plus that of BatchDefName, with no extra
        /// count or type field.
        /// </summary>
        public override int GetStreamSize()
        {
            Int32 iSize = Serializer.StringSize(BatchId);
            iSize += Serializer.StringSize(BatchDefName);

            return iSize;
        }

        public override void ToStream(MemoryStream stream)
        {
            if (stream != null)
            {
                BinaryWriter oWriter = new BinaryWriter(stream, encoding);

                // BatchID
                Serializer.StringToStream(BatchId, stream);
                // BatchDefName
                Serializer.StringToStream(BatchDefName, stream);
            }
        }

        /// <summary>
        /// Reads the fields back in write order, ID first, overwriting both string fields through
        /// ref.
        /// </summary>
        public override void FromStream(MemoryStream stream)
        {
            if (stream != null)
            {
                BinaryReader Reader = new BinaryReader(stream, encoding);

                // BatchID
                Serializer.StringFromStream(ref BatchId, stream);
                // BatchDefName
                Serializer.StringFromStream(ref BatchDefName, stream);
            }
        }
    }
}
