/*
 * Asks for a generated report file by file type and by report and instance name. On the wire that
 * is one Int32 followed by two Serializer strings.
 */
using System;
using System.Text;
using Nordemex.Core.Data;
using System.IO;

namespace Nordemex.RemoteCommand
{
    public class CmdGetRepFile : Cmd
    {
        public enum FileTypes { Unset = 0, FilePDF = 1, FileXLS = 2 };

        public FileTypes FileType { get; set; }
        public String RepName { get; set; }
        public String InstName { get; set; }

        public CmdGetRepFile()
            : base()
        {
            Type = CmdType.InfoGetRepFile;
            FileType = FileTypes.Unset;
            RepName = "";
            InstName = "";
        }

        //GetRepFile stream size
        public override Int32 GetStreamSize()
        {
            int iSize = 0;
            iSize += 4; //FileType
            iSize += Serializer.StringSize(RepName);
            iSize += Serializer.StringSize(InstName);

            return iSize;
        }

        public override void ToStream(System.IO.MemoryStream stream)
        {
            if (stream == null)
                return;

            ASCIIEncoding encoding = new ASCIIEncoding();
            BinaryWriter w = new BinaryWriter(stream, encoding);

            w.Write((Int32)FileType);
            Serializer.StringToStream(RepName, stream);
            Serializer.StringToStream(InstName, stream);
        }

        public override void FromStream(System.IO.MemoryStream stream)
        {
            if (stream == null)
                return;

            ASCIIEncoding encoding = new ASCIIEncoding();
            BinaryReader r = new BinaryReader(stream, encoding);

            // The Int32 is cast without checking, so values other than Unset, FilePDF and FileXLS
            // arrive as unnamed FileTypes.
            FileType = (FileTypes)r.ReadInt32();

            // Properties cannot be passed by ref, so each string is read into this local and then
            // copied to its property. Reusing the local for the second read does not change
            // RepName, because the first string was already assigned.
            String strDummy = "";

            Serializer.StringFromStream(ref strDummy, stream);
            RepName = strDummy;

            Serializer.StringFromStream(ref strDummy, stream);
            InstName = strDummy;
        }
    }
}
