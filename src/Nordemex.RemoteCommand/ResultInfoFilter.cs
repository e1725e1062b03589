using System;
using System.Text;
using System.IO;
using System.Collections.Generic;
using Nordemex.Core.Data;

namespace Nordemex.RemoteCommand
{
    /// <summary>
    /// Info about filters.
    /// </summary>
    public class ResultInfoFilter : ResultCmd
    {
        /// <summary>
        /// The type decides which list goes on the wire; any value other than ResultNum is treated
        /// as text.
        /// </summary>
        public enum ResultType : int { ResultTxt, ResultNum }        

        public Int32 iResultType;
        public List<double> m_NumResultsList;
        public List<string> m_StrResultsList;

        public ResultInfoFilter()
        {
            this.iResultType = (Int32)ResultType.ResultTxt;
            this.m_NumResultsList = new List<double>();
            this.m_StrResultsList = new List<string>();
        }        

        /// <summary>
        /// Return size of stream for structure
        /// </summary>
        /// <returns>Structure stream size</returns>
        public override int GetStreamSize()
        {
            // Only the list chosen by iResultType is counted, matching ToStream. Example: three
            // doubles give 4 + 4 + 24 = 32 bytes.
            int iSize = 0;

            // send type only
            iSize += 4;

            if (iResultType == (Int32)ResultType.ResultNum)
            {
                // count list items
                iSize += 4;

                // number of items
                foreach (double value in m_NumResultsList)
                {
                    iSize += sizeof(double);
                }
            }
            else
            {
                // count list items
                iSize += 4;

                foreach (string sLine in m_StrResultsList)
                {
                    iSize += Serializer.StringSize(sLine);
                }
            }            

            return iSize;
        }

        /// <summary>
        /// Method writes data from structure into stream.
        /// </summary>
        /// <param name="stream">Stream where structure data is written.</param>
        public override void ToStream(MemoryStream stream)
        {
            if (stream == null)
                return;

            ASCIIEncoding encoding = new ASCIIEncoding();
            BinaryWriter writer = new BinaryWriter(stream, encoding);

            // write type of result ...
            writer.Write(iResultType);

            if (iResultType == (Int32)ResultType.ResultNum)
            {                
                // write count of list items
                writer.Write(m_NumResultsList.Count);

                // write items
                foreach (double value in m_NumResultsList)
                {
                    writer.Write(value);
                }
            }
            else
            {
                // write count of list items
                writer.Write(m_StrResultsList.Count);

                // write items ...
                foreach (string sLine in m_StrResultsList)
                {
                    Serializer.StringToStream(sLine, stream);
                }
            }            
        }

        /// <summary>
        /// Methods reads data from stream and overwrite data in memory structure.
        /// </summary>
        /// <param name="stream">Stream with data readed into structure.</param>
        public override void FromStream(MemoryStream stream)
        {
            if (stream == null)
                return;

            ASCIIEncoding encoding = new ASCIIEncoding();
            BinaryReader reader = new BinaryReader(stream, encoding);

            // read result type
            iResultType = reader.ReadInt32();

            // Items are appended without clearing first, so a reused instance keeps its earlier
            // items.
            if (iResultType == (Int32)ResultType.ResultNum)
            {
                // read count of list elements
                Int32 iItem_count = reader.ReadInt32();

                // read values
                for (Int32 i = 0; i < iItem_count; i++)
                {
                    double item_value = reader.ReadDouble();
                    m_NumResultsList.Add(item_value);
                }
            }
            else
            {
                // read count of list elements
                Int32 iItem_count = reader.ReadInt32();

                // read strings
                for (Int32 i = 0; i < iItem_count; i++)
                {
                    string sStr = "";
                    Serializer.StringFromStream(ref sStr, stream);
                    m_StrResultsList.Add(sStr);
                }
            }

        }
    }
}
