/*
 * Keeps a list of batch id records and converts it to and from a binary layout. The layout is an
 * Int32 count followed, for each record, by its id string, start time and end time. GetStreamSize
 * predicts that byte count, ToStream writes it and FromStream reads it back, using Serializer
 * helpers for each field, so all three must keep the same field order. Records are value structs
 * held in m_ResultList, which callers can also reach directly.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;

namespace Nordemex.Core.Data
{
    public class BatchIdList
    {
        /// <summary>
        /// This is a value type, so the list stores a copy, and changing a local struct after
        /// AddBatchId does not change the stored entry.
        /// </summary>
        public struct BatchIdStruct
        {
            public string m_strBatchId;
            public DateTime m_dtStart;
            public DateTime m_dtEnd;

            public void Init()
            {
                m_strBatchId = "";
                Serializer.SystemtimeInit(ref m_dtStart);
                Serializer.SystemtimeInit(ref m_dtEnd);
            }
        }

        public List<BatchIdStruct> m_ResultList;

        public BatchIdList()
        {
            m_ResultList = new List<BatchIdStruct>();
        }

        public int GetStreamSize()
        {
            // These are the four bytes of the Int32 count that ToStream writes first, so an empty
            // list sizes to exactly 4.
            int nSize = 4;//pocet

            foreach (BatchIdStruct batch in m_ResultList)
            {
                nSize += this.GetInfoStructSize(batch);
            }

            return nSize;
        }

        public void ToStream(ref MemoryStream stream)
        {
            if (stream == null)
            {
                // A null stream writes nothing and gives the caller no signal.
                return;
            }

            ASCIIEncoding encoding = new System.Text.ASCIIEncoding();
            BinaryWriter writer = new BinaryWriter(stream, encoding);

            writer.Write(m_ResultList.Count);

            foreach (BatchIdStruct batch in m_ResultList)
            {
                PutInfoStructToStream(ref stream, batch);
            }
        }

        public void FromStream(ref MemoryStream stream)
        {
            if (stream == null)
            {
                return;
            }

            ASCIIEncoding encoding = new System.Text.ASCIIEncoding();
            BinaryReader reader = new BinaryReader(stream, encoding);

            // Read entries are appended to m_ResultList without clearing it first, so existing
            // entries stay ahead of them, and a count of zero or less reads nothing more.
            int nCount = reader.ReadInt32();

            for (int i = 0; i <= nCount - 1; i++)
            {
                BatchIdStruct readItem = new BatchIdStruct();
                readItem.Init();

                this.GetInfoStructFromStream(ref stream, ref readItem);

                m_ResultList.Add(readItem);
            }
        }

        public void AddBatchId(BatchIdStruct batch)
        {
            m_ResultList.Add(batch);
        }

        public List<BatchIdStruct> GetBatchIdList() { return this.m_ResultList; }

        private int GetInfoStructSize(BatchIdStruct data)
        {
            int nSize = 0;

            nSize += Serializer.StringSize(data.m_strBatchId);
            nSize += Serializer.SystemtimeSize();
            nSize += Serializer.SystemtimeSize();

            return nSize;
        }

        private void PutInfoStructToStream(ref MemoryStream stream, BatchIdStruct data)
        {
            Serializer.StringToStream(data.m_strBatchId, stream);
            Serializer.SystemtimeToStream(data.m_dtStart, stream);
            Serializer.SystemtimeToStream(data.m_dtEnd, stream);

            return;
        }

        private void GetInfoStructFromStream(ref MemoryStream stream, ref BatchIdStruct data)
        {
            Serializer.StringFromStream(ref data.m_strBatchId, stream);
            Serializer.SystemtimeFromStream(ref data.m_dtStart, stream);
            Serializer.SystemtimeFromStream(ref data.m_dtEnd, stream);

            return;
        }
    }
}
