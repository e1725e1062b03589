/*
 * Serializes a reply holding a result code and a list of values, each value a string with a
 * timestamp and an Int32 quality. ToStream writes the 4-byte result and then hands the same stream
 * to MrcValuesList, which writes a count followed by each MrcValueStruct in list order. FromStream
 * mirrors this, so the size sum, the writes and the reads must keep one field order.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using Nordemex.Core.Data;

namespace Nordemex.RemoteCommand
{
    public class ResultCmdMrcData : ResultCmd
    {
        private static UTF8Encoding m_encoding = new UTF8Encoding();

        public Err m_Result;
        public MrcValuesList m_MrcValuesList;

        public ResultCmdMrcData()
        {
            // A new reply reports Err.Ok with an empty list, so it serializes as 8 bytes: the
            // result and a zero count.
            m_Result = Err.Ok;
            m_MrcValuesList = new MrcValuesList();
        }

        public override int GetStreamSize()
        {
            int iBytes = 4;
            iBytes += m_MrcValuesList.GetStreamSize();
            return iBytes;
        }

        public override void ToStream(MemoryStream stream)
        {
            if (stream == null)
                return;

            // BinaryWriter passes each write straight to the MemoryStream, so the result lands
            // before the list bytes that MrcValuesList then writes at the same stream position.
            BinaryWriter writer = new BinaryWriter(stream, m_encoding);

            //výsledek
            writer.Write((Int32)m_Result);

            //seznam hodnot
            m_MrcValuesList.ToStream(stream);
        }

        public override void FromStream(MemoryStream stream)
        {
            if (stream == null)
                return;

            BinaryReader reader = new BinaryReader(stream, m_encoding);

            //výsledek
            m_Result = (Err)reader.ReadInt32();

            //seznam hodnot
            m_MrcValuesList.FromStream(stream);
        }

        public struct MrcValueStruct
        {
            public string m_strVal;
            public DateTime m_Timestamp;
            public int m_iQuality;

            /// <summary>
            /// Each value costs its string size plus SystemtimeSize plus 4 for the quality. A reply
            /// with two values therefore needs 8 bytes plus both of those per-value sums.
            /// </summary>
            public int GetStreamSize()
            {
                int iBytes = Serializer.StringSize(m_strVal);
                iBytes += Serializer.SystemtimeSize();
                iBytes += 4;
                return iBytes;
            }

            public void ToStream(MemoryStream stream)
            {
                BinaryWriter writer = new BinaryWriter(stream, m_encoding);

                //string hodnota
                Serializer.StringToStream(m_strVal, stream);

                //čas
                Serializer.SystemtimeToStream(m_Timestamp, stream);

                //kvalita hodnoty
                writer.Write(m_iQuality);
            }

            /// <summary>
            /// Fills this struct's own fields in place, so it must be called on a variable rather
            /// than on a copy such as a foreach iteration value.
            /// </summary>
            public void FromStream(MemoryStream stream)
            {
                BinaryReader reader = new BinaryReader(stream, m_encoding);

                //string hodnota
                Serializer.StringFromStream(ref m_strVal, stream);

                //čas
                Serializer.SystemtimeFromStream(ref m_Timestamp, stream);

                //kvalita hodnoty
                m_iQuality = reader.ReadInt32();
            }

            private static UTF8Encoding m_encoding = new UTF8Encoding();
        }

        public class MrcValuesList
        {
            public List<MrcValueStruct> m_ValueList = new List<MrcValueStruct>();

            public int GetStreamSize()
            {
                int iBytes = 4;
                foreach (MrcValueStruct str in m_ValueList)
                {
                    iBytes += str.GetStreamSize();
                }
                return iBytes;
            }

            public void ToStream(MemoryStream stream)
            {
                BinaryWriter writer = new BinaryWriter(stream, m_encoding);

                //počet hodnot
                writer.Write(m_ValueList.Count);
                //samotné hodnoty
                foreach (MrcValueStruct str in m_ValueList)
                {
                    str.ToStream(stream);
                }
            }

            public void FromStream(MemoryStream stream)
            {
                // Clearing first means a repeated read replaces the list instead of appending to
                // it.
                m_ValueList.Clear();

                BinaryReader reader = new BinaryReader(stream, m_encoding);

                //počet hodnot
                int iCount = reader.ReadInt32();
                // A count of zero or below leaves the list empty. Each struct is filled before Add
                // because Add stores a copy of the value, and filling it afterwards would change
                // only the local.
                for (int i = 0; i < iCount; i++)
                {
                    MrcValueStruct valStr = new MrcValueStruct();
                    valStr.FromStream(stream);
                    m_ValueList.Add(valStr);
                }
            }

            private static UTF8Encoding m_encoding = new UTF8Encoding();
        }
    }
}
