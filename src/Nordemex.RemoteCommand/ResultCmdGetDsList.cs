using System;
using System.Collections.Generic;
using System.Text;

using Nordemex.Core.Data;

namespace Nordemex.RemoteCommand
{
    /// <summary>
    /// Reply with a return code and a list of data source names.
    /// </summary>
    public class ResultCmdGetDsList : ResultCmd
    {

        /* Membres statiques*/
        private static System.Text.UTF8Encoding m_encoding = new System.Text.UTF8Encoding();

        /* Membres */
        public Err Rc { get; set; }
        public List<string> dsList = new List<string>();


        public ResultCmdGetDsList() : base()
        {
            Rc = Err.Ok;
        }


        /* Méthodes de serialisation */
        public override int GetStreamSize()
        {
            // Total size is 4 (count) + 4 (Rc) + each string's size. Example: an empty list gives
            // 8.
            int CountSize = 4;  // enough to stream the Count number (int)
            int iSize = CountSize; // plus the actual string items

            // reserve space for our result
            iSize += 4; //sizeof(Err::Rc)

            // add the size fo all elemen
            foreach (string s in dsList)
            {
                iSize += Serializer.StringSize(s);
            }

            return iSize;
        }

        public override void ToStream(System.IO.MemoryStream stream)
        {
            if (stream == null) return;
            System.IO.BinaryWriter writer = new System.IO.BinaryWriter(stream, m_encoding);

            //write the Result code
            writer.Write((int)Rc);

            //Write the number of item to stream
            writer.Write(dsList.Count);

            // Write each string item to the stream
            foreach (string s in dsList)
            {
                // Each string goes straight to the stream after the writer has written the int
                // fields. Their order must match FromStream: Rc, count, strings.
                Serializer.StringToStream(s, stream);
            }			
        }

        public override void FromStream(System.IO.MemoryStream stream)
        {
            if (stream == null) return;
            System.IO.BinaryReader reader = new System.IO.BinaryReader(stream, m_encoding);

            Rc = (Err)reader.ReadInt32();

            int iCount = reader.ReadInt32();

            // Names are appended to dsList without clearing it first.
            for (int i = 0; i < iCount; i++)
            {
                string s = "";
                Serializer.StringFromStream(ref s, stream);
                dsList.Add(s);
            }
        }
    }
}
