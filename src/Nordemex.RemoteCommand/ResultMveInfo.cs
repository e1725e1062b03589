/*
 * Returns a return code, an enabled flag and a list of strings. On the stream the bool comes
 * first, then the return code, the count of strings and each string. FromStream reads them in the
 * same order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Nordemex.Core.Data;

namespace Nordemex.RemoteCommand
{
    public class ResultMveInfo : ResultCmd
    {
        public int m_iRetCode;
        public bool m_bMveEnabled;
        public List<string> m_ResultList;

        public ResultMveInfo()
        {
            m_iRetCode = 0;
            m_bMveEnabled = false;
            m_ResultList = new List<string>();
        }

        public override int GetStreamSize()
        {
            // A bool plus two 4-byte ints (return code and count) plus each string's Serializer
            // size; with an empty list this is BoolSize() + 8.
            int iSize = Serializer.BoolSize();
            iSize += 4;
            iSize += 4;
            foreach (string s in m_ResultList)
            {
                iSize += Serializer.StringSize(s);
            }
            return iSize;
        }

        public override void ToStream(MemoryStream stream)
        {
            if (stream == null)
                return;
            
            ASCIIEncoding enc = new ASCIIEncoding();
            BinaryWriter writer = new BinaryWriter(stream, enc);
            Serializer.BoolToStream(m_bMveEnabled, stream);
            writer.Write(m_iRetCode);
            writer.Write(m_ResultList.Count);
            foreach (string s in m_ResultList)
            {
                Serializer.StringToStream(s, stream);
            }
        }

        public override void FromStream(MemoryStream stream)
        {
            if (stream == null)
                return;
            
            ASCIIEncoding enc = new ASCIIEncoding();
            BinaryReader reader = new BinaryReader(stream, enc);
            Serializer.BoolFromStream(ref m_bMveEnabled, stream);
            m_iRetCode = reader.ReadInt32();
            // The count read here bounds the loop, and each string is added to m_ResultList after
            // any it already holds.
            int i = reader.ReadInt32();
            for (int j = 0; j < i; j++)
            {
                string s = "";
                Serializer.StringFromStream(ref s, stream);
                m_ResultList.Add(s);
            }
        }

    }
}
