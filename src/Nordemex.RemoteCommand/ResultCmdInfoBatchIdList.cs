/*
 * Reply listing batch ids: a result code, a count, then each BatchIdInfo written by Serializer.
 * GetStreamSize adds 4 for the code, 4 for the count and Serializer's size for each item, so three
 * items give 8 plus their three sizes. FromStream reads the count first and then that many items.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Nordemex.Core.Data;
using System.IO;

namespace Nordemex.RemoteCommand
{
    public class ResultCmdInfoBatchIdList : ResultCmd
    {
        public Err Rc { get; set; }
        public List<BatchIdInfo> IdList { get; set; } //uiCount + enough BatchIdInfo to fill up stream.

        public ResultCmdInfoBatchIdList()
        {
            Rc = Err.Ok;
            IdList = new List<BatchIdInfo>();
        }

        // Implement the abstract serialisation Methods
        public override int GetStreamSize()
        {
            int iSize = 0;

            iSize += sizeof(Int32); //(int)Rc
            iSize += sizeof(Int32); //uiCount

            foreach (BatchIdInfo item in IdList)
            {
                iSize += Serializer.BatchIdInfoStreamSize(item);
            }

            return iSize;
        }

        public override void ToStream(System.IO.MemoryStream stream)
        {
            if (stream == null) return;

            // ASCII only matters for text written by this writer, and it writes just the two ints.
            System.Text.ASCIIEncoding ascii = new System.Text.ASCIIEncoding();
            BinaryWriter writer = new BinaryWriter(stream, ascii);

            writer.Write((int)Rc);
            writer.Write(IdList.Count);

            foreach (BatchIdInfo item in IdList)
            {
                Serializer.BatchIdInfoToStream(stream, item);
            }
        }

        public override void FromStream(System.IO.MemoryStream stream)
        {
            if (stream == null) return;

            System.Text.ASCIIEncoding ascii = new System.Text.ASCIIEncoding();
            BinaryReader reader = new BinaryReader(stream, ascii);

            Rc = (Err)reader.ReadInt32();
            int cnt = reader.ReadInt32();
            // A count of zero or below reads no items.
            for (int i = 0; i < cnt; i++)
            {
                BatchIdInfo item = new BatchIdInfo();
                Serializer.BatchIdInfoFromStream(stream, ref item);
                // Items are appended, so any entries already in IdList stay ahead of those read.
                IdList.Add(item);
            }
        }
    }
}
