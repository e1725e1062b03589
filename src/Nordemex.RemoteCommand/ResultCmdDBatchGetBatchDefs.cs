/*
 * Answers the batch definition list request with a result code and a list of batch names. The
 * stream holds the result int, the name count, then each name as a Serializer string. FromStream
 * rebuilds the list from that count.
 */
using System;
using System.Collections.Generic;

using Nordemex.Core.Data;
using Nordemex.Core.Generation;

using System.IO;
using System.Text; // for UTF8Encoding

namespace Nordemex.RemoteCommand
{
    /// <summary>
    /// Antwortobjekt für Batchanfrage 
    /// </summary>
    public class ResultCmdDBatchGetBatchDefs : ResultCmd
    {
        /// <summary>
        /// Rückgabewert
        /// Err result;
        /// </summary>
        public Err result = Err.Undefined; // 19 als default, da 0 mit NORDEMEX_OK belegt ist.

        public List<string> BatchNameList = new List<string>();

        static Encoding encoding = new UTF8Encoding();

        public override int GetStreamSize()
        {
            // 2*4 covers the result int and the count int; two names, for example, add the
            // StringSize of each on top of those 8 bytes.
            int size = 2*4;
            foreach (string s in BatchNameList)
		    {
                size += Serializer.StringSize(s);
            }
            return size;
        }

        public override void ToStream(MemoryStream stream)
        {
            if (stream != null)
            {
                BinaryWriter writer = new BinaryWriter(stream, encoding);
                writer.Write((int)result);
                writer.Write(BatchNameList.Count);
                foreach (string s in BatchNameList)
                {
                    Serializer.StringToStream(s, stream);
                }
            }
        }

        public override void FromStream(MemoryStream stream)
        {
            if (stream != null)
            {
                BinaryReader reader = new BinaryReader(stream, encoding);
                result = (Err)reader.ReadInt32();
                int size = reader.ReadInt32();
                // The list is cleared first, so reading replaces earlier contents rather than
                // adding to them; a count of 0 leaves it empty.
                BatchNameList.Clear();
                for (int i = 0; i < size; i++)
                {
                    string s = "";
                    // This overload reads through the BinaryReader, while ToStream writes each
                    // name straight to the stream.
                    Serializer.StringFromStream(ref s, reader);
                    BatchNameList.Add(s);
                }
            }            
        }
    }
}
